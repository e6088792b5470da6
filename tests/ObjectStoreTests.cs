/*
 * Checks the business classes at object level, without forms. Records are created in one
 * ObjectSpace, committed, and reread through a fresh one to see what was stored. Make and the
 * reflection helpers Get and Set let one test body run over several types. Make sets the XPO key
 * member only when it is a string. The tests cover save stamps, the address, category and year
 * chains that clear dependent links, project roll-ups from tasks, and attachment stamps.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using WINAPP.Module;
using Xunit;
using Task = WINAPP.Module.Task;

namespace WINAPP.Tests
{
    /// <summary>Records saved, loaded, linked and found through the business classes.</summary>
    public class ObjectStoreTests
    {
        /// <summary>
        /// Creates the object through the object space. A string key member gets the given key; for
        /// any other key type the key argument is ignored and left to the store.
        /// </summary>
        static T Make<T>(ObjectSpace os, string key) where T : PersistentBase
        {
            T obj = (T)os.CreateObject(typeof(T));
            XPMemberInfo keyMember = XPClassInfo.Get(typeof(T)).KeyMember;
            if (keyMember.MemberType == typeof(string)) keyMember.SetValue(obj, key);
            return obj;
        }

        /// <summary>
        /// Reads a property by name through reflection. A property the type lacks makes GetProperty
        /// return null, so the call throws.
        /// </summary>
        static object Get(object obj, string property) { return obj.GetType().GetProperty(property).GetValue(obj, null); }
        static void Set(object obj, string property, object value) { obj.GetType().GetProperty(property).SetValue(obj, value, null); }

        [Fact]
        public void EverySaveStampsTheLoggedOnUserAndTime()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                DateTime before = DateTime.Now.AddSeconds(-1);
                // Picks every type of the business assembly that has a LastUpdateUser property.
                // Pinning the count at 17 makes a new stamped class fail here until the number is
                // raised.
                Type[] stamped = typeof(Project).Assembly.GetTypes().Where(t => t.GetProperty("LastUpdateUser") != null).ToArray();
                Assert.Equal(17, stamped.Length);
                foreach (Type type in stamped)
                {
                    object obj = os.CreateObject(type);
                    XPMemberInfo key = XPClassInfo.Get(type).KeyMember;
                    // One object per type, so Single below expects exactly one stored record of
                    // each type after the commit.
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
                // Customer and Contact both carry the address chain. Keys get the type name
                // appended, so the two passes do not collide in one store.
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
                    // Setting the same province again does not clear the city or district below
                    // it, as the next assert shows.
                    Set(holder, "Province", province);
                    Assert.Same(district, Get(holder, "District"));
                    os.CommitChanges();

                    ObjectSpace reloaded = app.NewObjectSpace();
                    object loaded = reloaded.Session.GetObjectByKey(type, "H1");
                    // The reloaded holder still has its district, so loading the stored chain does
                    // not set off the clearing seen next.
                    Assert.Equal("D-" + type.Name, ((District)Get(loaded, "District")).DistrictCode);
                    // Clearing the city clears the district below it.
                    Set(loaded, "City", null);
                    Assert.Null(Get(loaded, "District"));
                    // A country the province does not belong to clears both province and city.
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
                // Assigning the same main category keeps the category. Only a different main
                // category clears category and subcategory.
                loaded.MainCategory = loaded.MainCategory;
                Assert.NotNull(loaded.Category);
                loaded.MainCategory = loaded.Session.GetObjectByKey<MainCategory>("M2");
                Assert.Null(loaded.Category);
                Assert.Null(loaded.SubCategory);
                // A different project year clears the master project that belonged to the old
                // year.
                loaded.ProjectYear = loaded.Session.GetObjectByKey<ProjectYear>("2011");
                Assert.Null(loaded.MasterProject);
            }
        }

        /// <summary>
        /// DateTime.MinValue stands for an unset date in these tasks.
        /// </summary>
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
                // The roll-ups over these three tasks work out as follows. Target starts are days
                // 3, unset and 1, so the earliest is 1. Target ends are days 5, 9 and unset, so
                // the latest is 9. Actual starts are unset, 2 and 4, so the earliest is 2, and the
                // only actual end is 8. Mandays sum 2.5+3+1=6.5 and costs 100+50+25=175.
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
                // A project without tasks has null dates and zero totals.
                Assert.Null(tunnel.TargetStartDate);
                Assert.Null(tunnel.ActualEndDate);
                Assert.Equal(0, tunnel.TotalCost);

                // Moving a task updates the old project at once, before any commit. Its target
                // start becomes day 3 and its mandays 2.5+3=5.5. The new project's values are
                // checked after the commit.
                moved.Project = tunnel;
                Assert.Equal(new DateTime(2010, 3, 3), bridge.TargetStartDate);
                Assert.Equal(5.5, bridge.TotalManday);
                os.CommitChanges();
                Assert.Equal(new DateTime(2010, 3, 1), tunnel.TargetStartDate);
                Assert.Equal(25, tunnel.TotalCost);

                Project reloaded = app.NewObjectSpace().Session.GetObjectByKey<Project>(bridge.Oid);
                // The reloaded project is rebuilt from its two remaining tasks: target start day
                // 3, actual start day 2, and cost 100+50=150.
                Assert.Equal(new DateTime(2010, 3, 3), reloaded.TargetStartDate);
                Assert.Equal(new DateTime(2010, 3, 2), reloaded.ActualStartDate);
                Assert.Equal(150, reloaded.TotalCost);
                Assert.Equal(2, reloaded.Tasks.Count);

                // Deleting the manday-3 task leaves 2.5 mandays and no actual start. After the
                // commit, the target end falls back to day 5 and the cost to 100.
                reloaded.Session.Delete(reloaded.Tasks.Cast<Task>().Single(t => t.Manday == 3));
                Assert.Equal(2.5, reloaded.TotalManday);
                Assert.Null(reloaded.ActualStartDate);
                reloaded.Session.CommitChanges();
                Project afterDelete = app.NewObjectSpace().Session.GetObjectByKey<Project>(bridge.Oid);
                Assert.Equal(new DateTime(2010, 3, 5), afterDelete.TargetEndDate);
                Assert.Equal(100, afterDelete.TotalCost);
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
                // UpdatedBy stays empty until the first commit.
                Assert.Equal("", projectFile.UpdatedBy);
                Assert.Equal("", customerFile.UpdatedBy);
                os.CommitChanges();
                // The stamp is the user name, then " at : ", then a date written as two, two and
                // four digits, then hours and minutes.
                string stamp = "^administrator at : \\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d$";
                Assert.Matches(stamp, projectFile.UpdatedBy);
                Assert.Matches(stamp, customerFile.UpdatedBy);
                Project reloaded = app.NewObjectSpace().Session.GetObjectByKey<Project>(project.Oid);
                Assert.Equal("plan", reloaded.FileAttachment.Single().Remarks);
                // The stamp is stored, so a reload shows the same text.
                Assert.Equal(projectFile.UpdatedBy, reloaded.FileAttachment[0].UpdatedBy);

                reloaded.FileAttachment[0].Remarks = "plan B";
                CustomerAttachment customerReloaded = reloaded.Session.GetObjectByKey<CustomerAttachment>(customerFile.Oid);
                customerReloaded.Remarks = "contract";
                // Edits made to both attachment kinds through the reloaded session are saved by
                // one commit.
                reloaded.Session.CommitChanges();
                ObjectSpace afterEdit = app.NewObjectSpace();
                Assert.Equal("plan B", afterEdit.GetObjects<ProjectAttachment>().Single().Remarks);
                Assert.Equal("contract", afterEdit.GetObjects<CustomerAttachment>().Single().Remarks);
            }
        }
    }
}
