using System;
using System.Drawing;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using WINAPP.Module;
using Xunit;
using Task = WINAPP.Module.Task;

namespace WINAPP.Tests
{
    /// <summary>Records saved, loaded, linked and found through the business classes.</summary>
    public class ObjectStoreTests
    {
        static T Make<T>(ObjectSpace os, string key) where T : PersistentBase
        {
            T obj = (T)os.CreateObject(typeof(T));
            XPMemberInfo keyMember = XPClassInfo.Get(typeof(T)).KeyMember;
            if (keyMember.MemberType == typeof(string)) keyMember.SetValue(obj, key);
            return obj;
        }

        static object Get(object obj, string property) { return obj.GetType().GetProperty(property).GetValue(obj, null); }
        static void Set(object obj, string property, object value) { obj.GetType().GetProperty(property).SetValue(obj, value, null); }

        [Fact]
        public void EverySaveStampsTheLoggedOnUserAndTime()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                DateTime before = DateTime.Now.AddSeconds(-1);
                Type[] stamped = typeof(Project).Assembly.GetTypes().Where(t => t.GetProperty("LastUpdateUser") != null).ToArray();
                Assert.Equal(17, stamped.Length);
                foreach (Type type in stamped)
                {
                    object obj = os.CreateObject(type);
                    XPMemberInfo key = XPClassInfo.Get(type).KeyMember;
                    if (key.MemberType == typeof(string)) key.SetValue(obj, "K1");
                }
                os.CommitChanges();
                ObjectSpace reloaded = app.NewObjectSpace();
                foreach (Type type in stamped)
                {
                    object obj = reloaded.GetObjects(type, null).Single();
                    Assert.Equal("administrator", Get(obj, "LastUpdateUser"));
                    Assert.InRange((DateTime)Get(obj, "LastUpdateTime"), before, DateTime.Now);
                }
            }
        }

        [Fact]
        public void AddressChainClearsWhatNoLongerFitsButNotWhileLoading()
        {
            using (TestApp app = new TestApp())
            {
                foreach (Type type in new[] { typeof(Customer), typeof(Contact) })
                {
                    ObjectSpace os = app.NewObjectSpace();
                    MyCountry country = Make<MyCountry>(os, "MY-" + type.Name), other = Make<MyCountry>(os, "SG-" + type.Name);
                    Province province = Make<Province>(os, "P-" + type.Name);
                    province.MyCountry = country;
                    City city = Make<City>(os, "C-" + type.Name);
                    city.Province = province;
                    District district = Make<District>(os, "D-" + type.Name);
                    district.City = city;
                    object holder = os.CreateObject(type);
                    XPClassInfo.Get(type).KeyMember.SetValue(holder, "H1");
                    Set(holder, "MyCountry", country);
                    Set(holder, "Province", province);
                    Set(holder, "City", city);
                    Set(holder, "District", district);
                    Set(holder, "Province", province);
                    Assert.Same(district, Get(holder, "District"));
                    os.CommitChanges();

                    ObjectSpace reloaded = app.NewObjectSpace();
                    object loaded = reloaded.Session.GetObjectByKey(type, "H1");
                    Assert.Equal("D-" + type.Name, ((District)Get(loaded, "District")).DistrictCode);
                    Set(loaded, "City", null);
                    Assert.Null(Get(loaded, "District"));
                    Set(loaded, "MyCountry", reloaded.Session.GetObjectByKey<MyCountry>("SG-" + type.Name));
                    Assert.Null(Get(loaded, "Province"));
                    Assert.Null(Get(loaded, "City"));
                }
            }
        }

        [Fact]
        public void ProjectCategoryAndYearChainsClearWhatNoLongerFits()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                MainCategory main = Make<MainCategory>(os, "M1"), otherMain = Make<MainCategory>(os, "M2");
                Category category = Make<Category>(os, "C1");
                category.MainCategory = main;
                SubCategory sub = Make<SubCategory>(os, "S1");
                sub.Category = category;
                ProjectYear year = Make<ProjectYear>(os, "2010"), otherYear = Make<ProjectYear>(os, "2011");
                MasterProject master = Make<MasterProject>(os, "MP1");
                master.ProjectYear = year;
                Project project = new Project(os.Session) { MainCategory = main, Category = category, SubCategory = sub, ProjectYear = year, MasterProject = master };
                os.CommitChanges();

                Project loaded = app.NewObjectSpace().Session.GetObjectByKey<Project>(project.Oid);
                Assert.Equal("S1", loaded.SubCategory.SubCategoryID);
                Assert.Equal("MP1", loaded.MasterProject.MasterProjectID);
                loaded.MainCategory = loaded.MainCategory;
                Assert.NotNull(loaded.Category);
                loaded.MainCategory = loaded.Session.GetObjectByKey<MainCategory>("M2");
                Assert.Null(loaded.Category);
                Assert.Null(loaded.SubCategory);
                loaded.ProjectYear = loaded.Session.GetObjectByKey<ProjectYear>("2011");
                Assert.Null(loaded.MasterProject);
            }
        }

        static Task AddTask(ObjectSpace os, Project project, DateTime targetStart, DateTime targetEnd, DateTime actualStart, DateTime actualEnd, double manday, double cost)
        {
            return new Task(os.Session) { Project = project, TargetStartDate = targetStart, TargetEndDate = targetEnd, ActualStartDate = actualStart, ActualEndDate = actualEnd, Manday = manday, Cost = cost };
        }

        [Fact]
        public void ProjectRollUpsFollowItsTasks()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                DateTime unset = DateTime.MinValue;
                Project bridge = new Project(os.Session) { ProjectName = "Bridge" }, tunnel = new Project(os.Session) { ProjectName = "Tunnel" };
                AddTask(os, bridge, new DateTime(2010, 3, 3), new DateTime(2010, 3, 5), unset, unset, 2.5, 100);
                AddTask(os, bridge, unset, new DateTime(2010, 3, 9), new DateTime(2010, 3, 2), new DateTime(2010, 3, 8), 3, 50);
                Task moved = AddTask(os, bridge, new DateTime(2010, 3, 1), unset, new DateTime(2010, 3, 4), unset, 1, 25);
                os.CommitChanges();
                Assert.Equal(new DateTime(2010, 3, 1), bridge.TargetStartDate);
                Assert.Equal(new DateTime(2010, 3, 9), bridge.TargetEndDate);
                Assert.Equal(new DateTime(2010, 3, 2), bridge.ActualStartDate);
                Assert.Equal(new DateTime(2010, 3, 8), bridge.ActualEndDate);
                Assert.Equal(6.5, bridge.TotalManday);
                Assert.Equal(175, bridge.TotalCost);
                Assert.Null(tunnel.TargetStartDate);
                Assert.Null(tunnel.ActualEndDate);
                Assert.Equal(0, tunnel.TotalCost);

                moved.Project = tunnel;
                Assert.Equal(new DateTime(2010, 3, 3), bridge.TargetStartDate);
                Assert.Equal(5.5, bridge.TotalManday);
                os.CommitChanges();
                Assert.Equal(new DateTime(2010, 3, 1), tunnel.TargetStartDate);
                Assert.Equal(25, tunnel.TotalCost);

                Project reloaded = app.NewObjectSpace().Session.GetObjectByKey<Project>(bridge.Oid);
                Assert.Equal(new DateTime(2010, 3, 3), reloaded.TargetStartDate);
                Assert.Equal(new DateTime(2010, 3, 2), reloaded.ActualStartDate);
                Assert.Equal(150, reloaded.TotalCost);
                Assert.Equal(2, reloaded.Tasks.Count);
            }
        }

        [Fact]
        public void AttachmentsTellWhoUpdatedThem()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                Project project = new Project(os.Session);
                Customer customer = Make<Customer>(os, "C1");
                ProjectAttachment projectFile = new ProjectAttachment(os.Session) { Project = project, Remarks = "plan" };
                CustomerAttachment customerFile = new CustomerAttachment(os.Session) { Customer = customer };
                Assert.Equal("", projectFile.UpdatedBy);
                Assert.Equal("", customerFile.UpdatedBy);
                os.CommitChanges();
                string stamp = "^administrator at : \\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d$";
                Assert.Matches(stamp, projectFile.UpdatedBy);
                Assert.Matches(stamp, customerFile.UpdatedBy);
                Project reloaded = app.NewObjectSpace().Session.GetObjectByKey<Project>(project.Oid);
                Assert.Equal("plan", reloaded.FileAttachment.Single().Remarks);
                Assert.Equal(projectFile.UpdatedBy, reloaded.FileAttachment[0].UpdatedBy);
            }
        }

        [Fact]
        public void RecordsSurviveARestart()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                MyCountry country = Make<MyCountry>(os, "MY");
                country.CountryName = "Malaysia";
                Customer customer = Make<Customer>(os, "C1");
                customer.MyCountry = country;
                Contact contact = Make<Contact>(os, "K1");
                contact.Customer = customer;
                contact.ContactPhoto = new Bitmap(7, 5);
                Project project = new Project(os.Session) { ProjectName = "Bridge", Customer = customer, ConfirmDateTime = new DateTime(2010, 5, 6, 7, 8, 0) };
                new Task(os.Session) { Project = project, TaskName = "Survey", Manday = 2 };
                os.CommitChanges();

                UnitOfWork restarted = new UnitOfWork(new XmlFileDataLayer("XpoProvider=XmlDataSet;Data Source=" + app.FileName));
                Customer loaded = restarted.GetObjectByKey<Customer>("C1");
                Assert.Equal("Malaysia", loaded.MyCountry.CountryName);
                Contact loadedContact = (Contact)loaded.Contact[0];
                Assert.Equal(new Size(7, 5), loadedContact.ContactPhoto.Size);
                Project loadedProject = (Project)loaded.Projects.Cast<Project>().Single();
                Assert.Equal(new DateTime(2010, 5, 6, 7, 8, 0), loadedProject.ConfirmDateTime);
                Assert.Equal("Survey", ((Task)loadedProject.Tasks[0]).TaskName);
                Assert.Equal(2, loadedProject.TotalManday);
            }
        }

        [Fact]
        public void KeysDeletionAndLinksFollowTheStoreRules()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                Assert.Null(os.Session.GetObjectByKey<Project>("not-a-guid"));
                Assert.Null(os.Session.GetObjectByKey<Customer>("nobody"));
                Customer customer = Make<Customer>(os, "C1");
                Contact contact = Make<Contact>(os, "K1");
                contact.Customer = customer;
                Project project = new Project(os.Session) { Customer = customer };
                Task task = new Task(os.Session) { Project = project };
                new ProjectAttachment(os.Session) { Project = project };
                Role role = new Role(os.Session) { Name = "Clerks" };
                User user = new User(os.Session) { UserName = "clerk" };
                user.Roles.Add(role);
                user.Roles.Add(role);
                Assert.Equal(1, user.Roles.Count);
                Assert.Same(user, role.Users.Single());
                os.CommitChanges();

                ObjectSpace second = app.NewObjectSpace();
                Assert.Equal(1, second.Session.GetObjectByKey<User>(user.Oid).Roles.Count);
                Project loaded = second.Session.GetObjectByKey<Project>(project.Oid);
                second.Delete(loaded);
                Assert.Empty(second.Session.GetObjectByKey<Customer>("C1").Projects);
                Assert.Empty(second.GetObjects<Task>());
                second.Delete(second.Session.GetObjectByKey<Customer>("C1"));
                second.Delete(second.Session.GetObjectByKey<Role>(role.Oid));
                second.CommitChanges();

                ObjectSpace third = app.NewObjectSpace();
                Assert.Empty(third.GetObjects<Project>());
                Assert.Empty(third.GetObjects<ProjectAttachment>());
                Assert.Null(third.Session.GetObjectByKey<Contact>("K1").Customer);
                Assert.Empty(third.Session.GetObjectByKey<User>(user.Oid).Roles);
            }
        }
    }
}
