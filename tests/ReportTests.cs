/*
 * Tests the Standard Reports action and the stored reports. Each test gets a fresh TestApp, stores
 * its data through one object space and commits, then reads it through another. A report form
 * opened on the UI thread is read and closed inside one UI.Run. A refused report is started with
 * UI.Post because its message box blocks until UI.AnswerMessageBox clicks it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.BaseImpl;
using DevExpress.XtraReports.UI;
using WINAPP.Module;
using WINAPP.Module.Win;
using Xunit;
using Task = WINAPP.Module.Task;
using ListView = DevExpress.ExpressApp.ListView;

namespace WINAPP.Tests
{
    /// <summary>Standard Reports → Project Task Summary, and the stored reports' preview.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Single throws unless exactly one "Standard Reports" choice action is found among the
        /// controllers created for this view.
        /// </summary>
        static SingleChoiceAction StandardReports(TestApp app, ListView view)
        {
            return app.Application.CreateControllers(view).SelectMany(c => c.Actions).OfType<SingleChoiceAction>()
                .Single(a => a.Caption == "Standard Reports" && a.FitsView(view));
        }

        /// <summary>
        /// Stores one status and two projects with three tasks. Survey has a status and a start
        /// date, Build has neither and no dates, and Dig has only an end date, so the report's
        /// empty cells can be checked.
        /// </summary>
        static void AddProjects(ObjectSpace os)
        {
            TaskStatus open = new TaskStatus(os.Session) { TaskStatusID = "O", TaskStatusName = "Open" };
            Project bridge = new Project(os.Session) { ProjectName = "Bridge" }, tunnel = new Project(os.Session) { ProjectName = "Tunnel" };
            new Task(os.Session) { Project = bridge, TaskName = "Survey", TaskStatus = open, TargetStartDate = new DateTime(2010, 3, 1), Manday = 2.5, Cost = 100 };
            new Task(os.Session) { Project = bridge, TaskName = "Build", Manday = 10, Cost = 900 };
            new Task(os.Session) { Project = tunnel, TaskName = "Dig", TargetEndDate = new DateTime(2011, 12, 31), Manday = 4, Cost = 300 };
            os.CommitChanges();
        }

        [Fact]
        public void ProjectTaskSummaryShowsOneRowPerTask()
        {
            using (TestApp app = new TestApp())
            {
                AddProjects(app.NewObjectSpace());
                ListView view = new ListView(new CollectionSource(app.NewObjectSpace(), typeof(Project)), true);
                SingleChoiceAction reports = StandardReports(app, view);
                // Run waits until DoExecute returns; the summary form is then looked for
                // separately.
                UI.Run(() => reports.DoExecute(reports.Items.Single(i => i.Caption == "Project Task Summary")));
                Form form = UI.WaitForForm(f => f is ProjectTaskSummaryForm);
                string[][] rows = UI.Run(() =>
                {
                    // The preview control is read as a DataGridView.
                    DataGridView grid = UI.FindControl<ReportPreviewControl>(form);
                    // Every cell value is cast to string, so a cell holding another type would
                    // throw here. The rows are copied before the form closes.
                    string[][] cells = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToArray();
                    // Closing inside the same Run leaves no form open for the next test.
                    form.Close();
                    return cells;
                });
                Assert.Equal("Project Task Summary", form.Text);
                // There is one row per task, and Build is included even though it has no dates.
                Assert.Equal(3, rows.Length);
                // DateTime(2010, 3, 1) shows as "01-Mar-2010". The three cells after it are empty,
                // and Manday 2.5 and Cost 100 follow.
                Assert.Equal(new[] { "Bridge", "Survey", "Open", "01-Mar-2010", "", "", "", "2.5", "100" }, rows.Single(r => r[1] == "Survey"));
                // Only the first five cells are compared: the empty status and start date, then
                // the end date in the fifth cell.
                Assert.Equal(new[] { "Tunnel", "Dig", "", "", "31-Dec-2011" }, rows.Single(r => r[1] == "Dig").Take(5));
            }
        }

        [Fact]
        public void ProjectTaskSummaryIsRefusedWithoutTheReportRole()
        {
            using (TestApp app = new TestApp())
            {
                // The clerk holds only the role Users.
                app.LogOnClerk();
                ListView view = new ListView(new CollectionSource(app.NewObjectSpace(), typeof(Customer)), true);
                SingleChoiceAction reports = StandardReports(app, view);
                // Items.Single means the Customer view offers exactly one report. Post is used
                // because the refusal message box is modal.
                System.Threading.Tasks.Task refused = UI.Post(() => reports.DoExecute(reports.Items.Single()));
                Assert.Equal("You do not have permission to access this report.", UI.AnswerMessageBox());
                // This returns once the dismissed message box lets DoExecute finish, and rethrows
                // anything it threw.
                UI.Wait(refused);
                Assert.DoesNotContain(UI.Run(() => Application.OpenForms.Cast<Form>().ToArray()), f => f is ProjectTaskSummaryForm);
            }
        }

        [Fact]
        public void StoredReportsListTheirDataTypesObjects()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                new Customer(os.Session) { CustomerID = "C1", CustomerName = "Acme", CompanyPhone = "03-1234" };
                new ProjectManager(os.Session) { ProjectManagerID = "PM1", ProjectManagerName = "Alice" };
                os.CommitChanges();
                ObjectSpace reading = app.NewObjectSpace();
                XtraReport customers = reading.Session.FindObject<ReportData>(new BinaryOperator("Name", "Customer List")).LoadXtraReport(reading);
                // The single customer row has six cells, and the three fields not set come back
                // empty.
                Assert.Equal(new[] { "C1", "Acme", "03-1234", "", "", "" }, customers.GetRows().Single());
                XtraReport managers = reading.Session.FindObject<ReportData>(new BinaryOperator("Name", "Project Manager List")).LoadXtraReport(reading);
                Assert.Equal(new[] { "ID", "Name", "Description" }, managers.Columns.Select(c => c.Caption));
                Assert.Equal("Alice", managers.GetRows().Single()[1]);
            }
        }
    }
}
