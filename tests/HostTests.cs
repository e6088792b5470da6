/*
 * Drives the Windows host through its real forms after logon. Each test builds a TestApp, seeds
 * records through an ObjectSpace, opens MainForm and list views, clicks toolbar items by Name, and
 * reads grid cells and editor text back. The helpers wrap every control access in UI.Run. A click
 * that opens a message box is instead posted with UI.Post, answered, and then awaited with
 * UI.Wait. Detail forms are found by waiting for a visible DetailViewForm of the wanted type.
 * Saved data is checked through a fresh ObjectSpace, so the asserts see the store rather than the
 * open form.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.BaseImpl;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;
using WINAPP.Module;
using WINAPP.Module.Win;
using Xunit;

namespace WINAPP.Tests
{
    /// <summary>The Windows host after logon: navigation, lists, detail views, actions, permissions.</summary>
    public class HostTests
    {
        static MainForm Main(TestApp app) { return UI.Run(() => { MainForm main = new MainForm(app.Application); main.Show(); return main; }); }
        /// <summary>
        /// The item is looked up by its Name key; ToolStripItemCollection gives null for an unknown
        /// key, so a wrong name fails here with a NullReferenceException.
        /// </summary>
        static void Click(ToolStrip bar, string name) { UI.Run(() => bar.Items[name].PerformClick()); }
        /// <summary>
        /// Posted rather than run because the click waits on a modal message box. The caller
        /// answers that box next and only then waits on the returned task.
        /// </summary>
        static System.Threading.Tasks.Task PostClick(ToolStrip bar, string name) { return UI.Post(() => bar.Items[name].PerformClick()); }
        /// <summary>
        /// Clicks one entry of a drop-down action button, such as a filter or a menu item. It is
        /// posted for the same reason as PostClick, because the entry may open a message box.
        /// </summary>
        static System.Threading.Tasks.Task PostChoose(ToolStrip bar, string action, string item)
        {
            return UI.Post(() => ((ToolStripDropDownButton)bar.Items[action]).DropDownItems[item].PerformClick());
        }
        static DetailViewForm Detail(Type type)
        {
            // Waits for a visible detail form showing the given object type. The Visible check
            // keeps a form that was shown and then hidden from matching.
            return (DetailViewForm)UI.WaitForForm(f => f is DetailViewForm && f.Visible && ((DetailViewForm)f).View.ObjectType == type);
        }
        static PropertyEditor Editor(DetailViewForm form, string property)
        {
            // SingleOrDefault throws if two editors share a property. A missing editor is reported
            // with the view id, so the failure names the view.
            PropertyEditor editor = form.Editors.SingleOrDefault(e => e.PropertyName == property);
            if (editor == null) throw new InvalidOperationException(form.View.Id + " has no editor for " + property);
            return editor;
        }
        static string[] Choices(DetailViewForm form, string property)
        {
            // Returns the combo box texts in list order. The tests use it to see which
            // parent-filtered choices are offered, including the blank first entry.
            return UI.Run(() => ((ChoicePropertyEditor)Editor(form, property)).ComboBox.Items.Cast<EditorChoice>().Select(c => c.Text).ToArray());
        }
        static void Choose(DetailViewForm form, string property, string text)
        {
            // Text must match exactly once: Single throws on no match and on two items with the
            // same text.
            UI.Run(() => { ComboBox box = ((ChoicePropertyEditor)Editor(form, property)).ComboBox; box.SelectedItem = box.Items.Cast<EditorChoice>().Single(c => c.Text == text); });
        }
        static void Type(DetailViewForm form, string property, string text) { UI.Run(() => Editor(form, property).Control.Text = text); }
        static string[] Column(ListViewControl list, int column)
        {
            // Reads one grid column in row order. A null cell yields null, but a cell holding a
            // non-string value makes the cast throw.
            return UI.Run(() => list.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[column].Value).ToArray());
        }

        [Fact]
        public void NavigationGroupsEveryClassAndEachItemOpensItsRootListView()
        {
            using (TestApp app = new TestApp())
            {
                MainForm main = Main(app);
                // Groups are sorted by caption and their items by node Name. Each array is the
                // caption followed by its items, so the asserts below do not depend on tree order.
                string[][] groups = UI.Run(() => main.Navigation.Nodes.Cast<TreeNode>().OrderBy(g => g.Text)
                    .Select(g => new[] { g.Text }.Concat(g.Nodes.Cast<TreeNode>().Select(n => n.Name).OrderBy(n => n)).ToArray()).ToArray());
                Assert.Equal(new[] { "Filtering", "FilteringCustomer", "FilteringProject", "FilteringProjectManager" }, groups[0]);
                Assert.Equal(new[] { "Main", "Customer", "Project", "ProjectManager" }, groups[1]);
                Assert.Equal(new[] { "Others", "Contact", "Task" }, groups[2]);
                Assert.Equal(new[] { "Reports", "ReportData" }, groups[3]);
                // The fifth group is checked only by size: its caption plus 12 items.
                Assert.Equal(13, groups[4].Length);
                Assert.Equal(new[] { "Users and Roles", "Role", "User" }, groups[5]);
                // Each item's Tag holds the class it opens. Opening it must give that class's root
                // list view, whose id is the class name plus _ListView.
                foreach (Type type in UI.Run(() => main.Navigation.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(n => (Type)n.Tag).ToList()))
                    Assert.Equal(type.Name + "_ListView", UI.Run(() => main.ShowListView(type).View.Id));
            }
        }

        [Fact]
        public void AListShowsItsFilteredObjectsAndCreatesOpensAndDeletesRecords()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                // Seeded and committed before the form opens, so the list starts with one row.
                new ProjectManager(os.Session) { ProjectManagerID = "PM1", ProjectManagerName = "Alice" };
                os.CommitChanges();
                ListViewControl list = UI.Run(() => Main(app).ShowListView(typeof(ProjectManager)));
                // The grid has exactly these two columns in this order, so column 1 in the asserts
                // below holds the names.
                Assert.Equal(new[] { "Project Manager ID", "Project Manager Name" }, UI.Run(() => list.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray()));
                Click(list.Toolbar, "New");
                DetailViewForm created = Detail(typeof(ProjectManager));
                Assert.Equal("ProjectManager_DetailView", created.View.Id);
                Type(created, "ProjectManagerID", "PM2");
                Type(created, "ProjectManagerName", "Bob");
                // Save and Close stores the new record and closes the form. The list then shows
                // the new record beside the seeded one, with the seeded one first.
                Click(created.Toolbar, "Save and Close");
                Assert.Equal(new[] { "Alice", "Bob" }, Column(list, 1));
                // A named criterion on the collection source narrows the grid to the matching row.
                // Clearing all criteria below brings both rows back before Open acts on the first
                // row.
                UI.Run(() => list.View.CollectionSource.Criteria["Bob"] = CriteriaOperator.Parse("[ProjectManagerName] = 'Bob'"));
                Assert.Equal(new[] { "Bob" }, Column(list, 1));
                UI.Run(() => list.View.CollectionSource.Criteria.Clear());
                Click(list.Toolbar, "Open");
                DetailViewForm opened = Detail(typeof(ProjectManager));
                Assert.Equal("Alice", UI.Run(() => Editor(opened, "ProjectManagerName").Control.Text));
                Click(opened.Toolbar, "Close");
                // Posted because Delete asks for confirmation in a modal box. Answering Yes lets
                // the delete run.
                System.Threading.Tasks.Task deleting = PostClick(list.Toolbar, "Delete");
                Assert.Equal("Delete the selected record(s)?", UI.AnswerMessageBox(DialogResult.Yes));
                UI.Wait(deleting);
                Assert.Equal(new[] { "Bob" }, Column(list, 1));
                // A fresh object space reads the store, which shows the delete was committed and
                // not only removed from the grid.
                Assert.Equal("Bob", app.NewObjectSpace().GetObjects<ProjectManager>().Single().ProjectManagerName);
            }
        }

        [Fact]
        public void ControllersShowTheirActionsWhereTheyFitAndAFailingActionIsReported()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                new Project(os.Session) { ProjectName = "Bridge", Customer = new Customer(os.Session) { CustomerID = "C1" } };
                // The criterion ends after '=' and cannot be parsed. It exists to make the
                // Filtering Project action fail.
                new FilteringProject(os.Session) { Description = "Broken", Criterion = "[ProjectName] = " };
                os.CommitChanges();
                MainForm main = Main(app);
                ListViewControl projects = UI.Run(() => main.ShowListView(typeof(Project)));
                // The project list carries four drop-down actions, compared by caption after
                // sorting.
                Assert.Equal(new[] { "Filtering Project", "Import Data", "Standard Reports", "Support" },
                    UI.Run(() => projects.Toolbar.Items.OfType<ToolStripDropDownButton>().Select(b => b.Text).OrderBy(t => t).ToArray()));
                // The filter menu offers an ALL entry first and then each stored filtering project
                // by its Description.
                Assert.Equal(new[] { "-- ALL --", "Broken" }, UI.Run(() => ((ToolStripDropDownButton)projects.Toolbar.Items["Filtering Project"]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                System.Threading.Tasks.Task failing = PostChoose(projects.Toolbar, "Filtering Project", "Broken");
                // A failing filter is reported in a message box rather than thrown to the test.
                // The list stays unfiltered, so it still shows the one project.
                Assert.Contains("Cannot parse criteria", UI.AnswerMessageBox());
                UI.Wait(failing);
                Assert.Equal(new[] { "Bridge" }, Column(projects, 0));

                ListViewControl customers = UI.Run(() => main.ShowListView(typeof(Customer)));
                Click(customers.Toolbar, "Open");
                // Open acts on the only customer. Its detail view holds a nested list named
                // Projects.
                ListViewControl nested = Detail(typeof(Customer)).NestedLists.Single(l => l.Name == "Projects");
                Assert.Equal("Customer_Projects_ListView", nested.View.Id);
                // The nested project list carries only two of the four actions that the root
                // project list has.
                Assert.Equal(new[] { "Standard Reports", "Support" }, UI.Run(() => nested.Toolbar.Items.OfType<ToolStripDropDownButton>().Select(b => b.Text).OrderBy(t => t).ToArray()));
            }
        }

        [Fact]
        public void DetailViewsFilterTheAddressChainAndEditProjectsThroughTheirEditors()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                MyCountry malaysia = new MyCountry(os.Session) { CountryCode = "MY", CountryName = "Malaysia" };
                new MyCountry(os.Session) { CountryCode = "SG", CountryName = "Singapore" };
                Province selangor = new Province(os.Session) { ProvinceCode = "SEL", ProvinceName = "Selangor", MyCountry = malaysia };
                City pj = new City(os.Session) { CityCode = "PJ", CityName = "Petaling Jaya", Province = selangor };
                new District(os.Session) { DistrictCode = "SS2", DistrictName = "SS2", City = pj };
                os.CommitChanges();
                MainForm main = Main(app);
                Click(UI.Run(() => main.ShowListView(typeof(Customer))).Toolbar, "New");
                DetailViewForm customer = Detail(typeof(Customer));
                // Before a country is picked, the province lookup offers only the blank entry.
                Assert.Equal(new[] { "" }, Choices(customer, "Province"));
                Choose(customer, "MyCountry", "Malaysia");
                // Picking a country limits provinces to that country's. The other seeded country
                // has none.
                Assert.Equal(new[] { "", "Selangor" }, Choices(customer, "Province"));
                Choose(customer, "Province", "Selangor");
                Choose(customer, "City", "Petaling Jaya");
                Choose(customer, "District", "SS2");
                // Switching to a country that the chosen province does not belong to clears
                // province, city and district together.
                Choose(customer, "MyCountry", "Singapore");
                Assert.Equal(new[] { "", "", "" }, new[] { "Province", "City", "District" }.Select(p => UI.Run(() => Editor(customer, p).Control.Text)));
                Type(customer, "CustomerID", "C1");
                Click(customer.Toolbar, "Save");
                // After Save the form shows the stamped user name in an editor that cannot be
                // changed.
                Assert.Equal("administrator", UI.Run(() => Editor(customer, "LastUpdateUser").Control.Text));
                Assert.False(UI.Run(() => Editor(customer, "LastUpdateUser").Control.Enabled));
                Assert.Equal("Singapore", app.NewObjectSpace().Session.GetObjectByKey<Customer>("C1").MyCountry.CountryName);

                Click(UI.Run(() => main.ShowListView(typeof(Project))).Toolbar, "New");
                DetailViewForm project = Detail(typeof(Project));
                // ConfirmDateTime gets the program's own date editor, and MasterScheduleStart gets
                // a mask showing the day first, then the time to the minute.
                Assert.IsType<MyDatePropertyEditor>(Editor(project, "ConfirmDateTime"));
                Assert.Equal("dd/MM/yyyy HH:mm", ((DateEdit)Editor(project, "MasterScheduleStart").Control).EditMask);
                // The text is read day first, so the date stored below has day 5 and month 3, at
                // 9:30.
                Type(project, "MasterScheduleStart", "05/03/2025 09:30");
                Type(project, "ProjectName", "Bridge");
                ListViewControl tasks = project.NestedLists.Single(l => l.Name == "Tasks");
                // The task is added through the project's nested Tasks list while the project is
                // still unsaved. Both are stored by the two Save and Close clicks.
                Click(tasks.Toolbar, "New");
                DetailViewForm task = Detail(typeof(Task));
                Type(task, "TargetStartDate", "20/03/2025");
                Type(task, "Cost", "250");
                Click(task.Toolbar, "Save and Close");
                Click(project.Toolbar, "Save and Close");
                Project stored = app.NewObjectSpace().GetObjects<Project>().Single();
                Assert.Equal(new DateTime(2025, 3, 5, 9, 30, 0), stored.MasterScheduleStart);
                // TargetStartDate was never typed on the project. It comes from its tasks: with
                // one task starting on day 20 of month 3, that is the project's value.
                Assert.Equal(new DateTime(2025, 3, 20), stored.TargetStartDate);
                Click(UI.Run(() => main.ShowListView(typeof(Project))).Toolbar, "Open");
                DetailViewForm reopened = Detail(typeof(Project));
                Assert.Equal("20/03/2025", UI.Run(() => Editor(reopened, "TargetStartDate").Control.Text));
                // TotalCost sums the task costs, so a single task of 250 gives 250.
                Assert.Equal("250", UI.Run(() => Editor(reopened, "TotalCost").Control.Text));
            }
        }

        [Fact]
        public void UsersRoleCannotDeleteNorReachUsersAndRoles()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                new Customer(os.Session) { CustomerID = "C1" };
                os.CommitChanges();
                // Switches to the restricted user before the form opens, so navigation and
                // toolbars are built for that role.
                app.LogOnClerk();
                MainForm main = Main(app);
                Assert.DoesNotContain(UI.Run(() => main.Navigation.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()), g => g == "Users and Roles");
                ListViewControl customers = UI.Run(() => main.ShowListView(typeof(Customer)));
                // Only New, Open and Refresh remain on the list toolbar, in that order. Delete is
                // absent.
                Assert.Equal(new[] { "New", "Open", "Refresh" }, UI.Run(() => customers.Toolbar.Items.OfType<ToolStripButton>().Select(b => b.Name).ToArray()));
                Click(customers.Toolbar, "Open");
                DetailViewForm customer = Detail(typeof(Customer));
                // The indexer gives null for a missing item, which shows that the detail form
                // offers no Delete while Save stays.
                Assert.Null(UI.Run(() => customer.Toolbar.Items["Delete"]));
                Assert.NotNull(UI.Run(() => customer.Toolbar.Items["Save"]));
            }
        }

        [Fact]
        public void SupportAboutShowsTheTrialMessage()
        {
            using (TestApp app = new TestApp())
            {
                ListViewControl list = UI.Run(() => Main(app).ShowListView(typeof(Task)));
                System.Threading.Tasks.Task about = PostChoose(list.Toolbar, "Support", "About");
                // Posted because About shows a modal box. The test checks only the start of its
                // text.
                Assert.StartsWith("This program is for trial only.", UI.AnswerMessageBox());
                UI.Wait(about);
            }
        }

        [Fact]
        public void OpeningAStoredReportShowsItsPreview()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                new Customer(os.Session) { CustomerID = "C1", CustomerName = "Acme" };
                os.CommitChanges();
                ListViewControl reports = UI.Run(() => Main(app).ShowListView(typeof(ReportData)));
                UI.Run(() =>
                {
                    // Clears any selection first, so that Open acts only on the Customer List row.
                    reports.Grid.ClearSelection();
                    reports.Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Customer List").Selected = true;
                });
                Click(reports.Toolbar, "Open");
                // The preview is a form titled with the report's name. The grid of its preview
                // control shows the seeded customer's name in the second cell of the first row.
                Form preview = UI.WaitForForm(f => f.Text == "Customer List");
                Assert.Equal("Acme", UI.Run(() => (string)UI.FindControl<ReportPreviewControl>(preview).Rows[0].Cells[1].Value));
            }
        }
    }
}
