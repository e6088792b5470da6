/*
 * Tests the program's start: the database update, the logon form and the main window. Start runs
 * on the shared UI thread through UI.Post, because it blocks until the main form closes. LogOn
 * then fills the logon form from the test thread. AssertDatabase checks exact counts, so the same
 * check also shows whether a repeated update added duplicates.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win;
using DevExpress.Persistent.BaseImpl;
using WINAPP.Win;
using Xunit;

namespace WINAPP.Tests
{
    /// <summary>The program's start: database update, logon form, main window.</summary>
    public class StartTests
    {
        /// <summary>
        /// The click is posted, not run, because it can open a modal message box or the main
        /// window. Its failure surfaces through the next UI wait.
        /// </summary>
        static void LogOn(string userName, string password)
        {
            Form logon = UI.WaitForForm(f => f is LogonForm);
            UI.Run(() =>
            {
                UI.FindControl<TextBox>(logon, t => t.Name == "UserName").Text = userName;
                UI.FindControl<TextBox>(logon, t => t.Name == "Password").Text = password;
            });
            UI.Post(() => UI.FindControl<Button>(logon, b => b.Name == "LogOn").PerformClick());
        }

        /// <summary>
        /// Single and the fixed counts fail if the update stored any user, role or report twice.
        /// </summary>
        static void AssertDatabase(ObjectSpace os)
        {
            User admin = os.GetObjects<User>().Single();
            Assert.Equal("administrator", admin.UserName);
            Assert.Equal("Administrators", admin.Roles.Single().Name);
            Role users = os.GetObjects<Role>().Single(r => r.Name == "Users");
            Assert.Equal(2, os.GetObjects<Role>().Single(r => r.Name == "Administrators").PersistentPermissions.Count);
            Assert.Equal(6, users.PersistentPermissions.Count);
            Assert.Equal(new[] { "Customer List", "Project Manager List", "Project Task Summary" }, os.GetObjects<ReportData>().Select(r => r.Name).OrderBy(n => n));
        }

        [Fact]
        public void StartUpdatesTheDatabaseThenLogsTheAdministratorOn()
        {
            using (TestApp files = new TestApp(false))
            {
                // Deleting the file makes this start begin with no data file.
                System.IO.File.Delete(files.FileName);
                WINAPPWindowsFormsApplication application = files.Create();
                // The task completes only after the main form closes.
                System.Threading.Tasks.Task started = UI.Post(() => { application.Setup(); application.Start(); });
                LogOn("administrator", "000000");
                Form main = UI.WaitForForm(f => f is MainForm);
                Assert.Equal("WINAPP", UI.Run(() => main.Text));
                Assert.Equal("administrator", SecuritySystem.CurrentUser.ToString());
                UI.Run(() => main.Close());
                UI.Wait(started);
                // A new application over the same file reads back what the start stored.
                AssertDatabase(files.Create().CreateObjectSpaceAfterSetup());
            }
        }

        [Fact]
        public void ARepeatedUpdateDuplicatesNothing()
        {
            using (TestApp app = new TestApp())
            {
                // This second application uses a file the TestApp constructor already updated;
                // running the updater again must add nothing.
                WINAPPWindowsFormsApplication again = app.Create();
                again.Setup();
                again.CheckCompatibility();
                new DatabaseUpdater(again).Update();
                AssertDatabase(again.CreateObjectSpace());
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheLogonFormStays()
        {
            using (TestApp files = new TestApp(false))
            {
                WINAPPWindowsFormsApplication application = files.Create();
                application.Setup();
                // A direct Logon with the wrong password throws and leaves no current user.
                Assert.Throws<AuthenticationException>(() => application.Logon("administrator", "123456"));
                Assert.Null(SecuritySystem.CurrentUser);
                System.Threading.Tasks.Task started = UI.Post(application.Start);
                LogOn("administrator", "123456");
                // The same password through the form shows a message box, then the logon form
                // again.
                Assert.Contains("Login failed", UI.AnswerMessageBox());
                Form logon = UI.WaitForForm(f => f is LogonForm);
                // Cancel ends Start without opening a main form.
                UI.Run(() => UI.FindControl<Button>(logon, b => b.Name == "Cancel").PerformClick());
                UI.Wait(started);
                Assert.Null(SecuritySystem.CurrentUser);
                Assert.Null(application.MainForm);
            }
        }
    }

    static class ApplicationExtensions
    {
        /// <summary>
        /// Setup must run before an object space can be created.
        /// </summary>
        public static ObjectSpace CreateObjectSpaceAfterSetup(this XafApplication application)
        {
            application.Setup();
            return application.CreateObjectSpace();
        }
    }
}
