/*
 * Tests the saved-filter choice actions on the Project, Customer and Project Manager list views.
 * Each test stores objects and filter records, commits, then calls Choose once per filter. Choose
 * opens a fresh root list view over a new object space, so earlier choices don't carry over. The
 * returned names are sorted before comparison.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using WINAPP.Module;
using Xunit;

namespace WINAPP.Tests
{
    /// <summary>Filtering Project / Customer / Project Manager on their list views.</summary>
    public class SavedFilterTests
    {
        /// <summary>Opens the type's root list view with the program's controllers, chooses the
        /// filter of that caption and returns the rows the list then holds.</summary>
        static string[] Choose(TestApp app, Type type, string action, string filter, Func<object, string> name)
        {
            ListView view = new ListView(new CollectionSource(app.NewObjectSpace(), type), true);
            // Only active controllers are searched. Single throws InvalidOperationException unless
            // exactly one action has the caption.
            SingleChoiceAction filtering = app.Application.CreateControllers(view).Where(c => c.Active).SelectMany(c => c.Actions)
                .OfType<SingleChoiceAction>().Single(a => a.Caption == action);
            Assert.Equal("-- ALL --", filtering.Items[0].Caption);
            // Items.Single throws InvalidOperationException when no item has the caption; the
            // Project test relies on this for a customer filter.
            filtering.DoExecute(filtering.Items.Single(i => i.Caption == filter));
            // Sorting makes the result independent of the order the view returns.
            return view.CollectionSource.GetObjects().Select(name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void FilteringProjectShowsOnlyTheProjectsThatFit()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                Customer acme = new Customer(os.Session) { CustomerID = "C1", CustomerName = "Acme" };
                new Project(os.Session) { ProjectName = "Bridge", ReferenceNo = "R-2010-1", Customer = acme, EstimatedCost = 5000 };
                new Project(os.Session) { ProjectName = "Tunnel", ReferenceNo = "R-2011-1", Customer = acme, EstimatedCost = 500 };
                new Project(os.Session) { ProjectName = "Shed", ReferenceNo = "R-2010-2" };
                new FilteringProject(os.Session) { Description = "Of 2010", Criterion = "Contains([ReferenceNo], '2010')" };
                new FilteringProject(os.Session) { Description = "Big for Acme", Criterion = "[Customer.CustomerName] = 'Acme' And [EstimatedCost] > 1000" };
                new FilteringCustomer(os.Session) { Description = "Customer filter", Criterion = "[CustomerName] = 'Acme'" };
                os.CommitChanges();
                Func<object, string> name = p => ((Project)p).ProjectName;
                // "R-2010-1" and "R-2010-2" contain 2010, so Bridge and Shed pass; Tunnel's
                // "R-2011-1" does not.
                Assert.Equal(new[] { "Bridge", "Shed" }, Choose(app, typeof(Project), "Filtering Project", "Of 2010", name));
                // Bridge passes: customer Acme and 5000 > 1000. Tunnel fails at 500, and Shed has
                // no customer.
                Assert.Equal(new[] { "Bridge" }, Choose(app, typeof(Project), "Filtering Project", "Big for Acme", name));
                Assert.Equal(new[] { "Bridge", "Shed", "Tunnel" }, Choose(app, typeof(Project), "Filtering Project", "-- ALL --", name));
                // The FilteringCustomer record is not offered in the Project action, so no item
                // matches and Single throws.
                Assert.Throws<InvalidOperationException>(() => Choose(app, typeof(Project), "Filtering Project", "Customer filter", name));
            }
        }

        [Fact]
        public void FilteringCustomerShowsOnlyTheCustomersThatFit()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                MyCountry malaysia = new MyCountry(os.Session) { CountryCode = "MY", CountryName = "Malaysia" };
                new Customer(os.Session) { CustomerID = "C1", CustomerName = "Acme", MyCountry = malaysia };
                new Customer(os.Session) { CustomerID = "C2", CustomerName = "Bolt" };
                new FilteringCustomer(os.Session) { Description = "In Malaysia", Criterion = "[MyCountry.CountryName] = 'Malaysia'" };
                new FilteringCustomer(os.Session) { Description = "Broken", Criterion = "[CustomerName] = " };
                os.CommitChanges();
                // Bolt has no country, so it is left out.
                Assert.Equal(new[] { "Acme" }, Choose(app, typeof(Customer), "Filtering Customer", "In Malaysia", c => ((Customer)c).CustomerName));
                // The incomplete criterion is expected to fail to parse when chosen.
                Assert.Throws<CriteriaParserException>(() => Choose(app, typeof(Customer), "Filtering Customer", "Broken", c => ""));
            }
        }

        [Fact]
        public void FilteringProjectManagerShowsOnlyTheManagersThatFit()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                new ProjectManager(os.Session) { ProjectManagerID = "PM1", ProjectManagerName = "Alice" };
                new ProjectManager(os.Session) { ProjectManagerID = "PM2", ProjectManagerName = "Bob" };
                new FilteringProjectManager(os.Session) { Description = "Not Alice", Criterion = "Not ([ProjectManagerName] = 'Alice')" };
                os.CommitChanges();
                // Only Bob is not Alice.
                Assert.Equal(new[] { "Bob" }, Choose(app, typeof(ProjectManager), "Filtering Project Manager", "Not Alice", m => ((ProjectManager)m).ProjectManagerName));
            }
        }
    }
}
