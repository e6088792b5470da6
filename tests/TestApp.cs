using System;
using System.IO;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.BaseImpl;
using WINAPP.Win;

namespace WINAPP.Tests
{
    /// <summary>
    /// The program's own application class over a data file of its own in the temp folder: set up,
    /// database updated as on a first start, and (by default) administrator logged on.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public readonly string FileName = Path.Combine(Path.GetTempPath(), "winapp-test-" + Guid.NewGuid().ToString("N") + ".xml");
        public readonly WINAPPWindowsFormsApplication Application;

        public TestApp(bool logon = true)
        {
            Application = Create();
            Application.Setup();
            Application.CheckCompatibility();
            if (logon) Application.Logon("administrator", "000000");
        }

        public WINAPPWindowsFormsApplication Create()
        {
            return new WINAPPWindowsFormsApplication { ConnectionString = "XpoProvider=XmlDataSet;Data Source=" + FileName };
        }

        public ObjectSpace NewObjectSpace() { return Application.CreateObjectSpace(); }

        /// <summary>Stores the user "clerk" (password "pw") with the role Users and new roles of the
        /// given names, and logs the clerk on.</summary>
        public void LogOnClerk(params string[] roles)
        {
            ObjectSpace os = NewObjectSpace();
            User clerk = new User(os.Session) { UserName = "clerk" };
            clerk.SetPassword("pw");
            clerk.Roles.Add(os.Session.FindObject<Role>(new BinaryOperator("Name", "Users")));
            foreach (string role in roles) clerk.Roles.Add(new Role(os.Session) { Name = role });
            os.CommitChanges();
            Application.Logon("clerk", "pw");
        }

        public void Dispose()
        {
            UI.CloseAll();
            SecuritySystem.CurrentUser = null;
            File.Delete(FileName);
        }
    }
}
