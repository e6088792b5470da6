/*
 * Imports spreadsheets written on the fly through the Import Data action of a root list view.
 * Workbook writes a temporary .xls or .xlsx with NPOI, one header row and then data rows per
 * sheet. RootListView builds the list view with the application's controllers and picks the Import
 * Data action that fits it. Import posts the chosen item, answers the file dialog with the file,
 * collects the closing message and waits for the action to end. The tests read results through
 * fresh object spaces; parents are always imported before the records that link to them.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.BaseImpl;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using WINAPP.Module;
using Xunit;

namespace WINAPP.Tests
{
    /// <summary>Import Data on root list views: real .xls files, the real file dialog and message box.</summary>
    public class ImportDataTests
    {
        /// <summary>
        /// Defaults to the older binary .xls format through HSSFWorkbook.
        /// </summary>
        static string Workbook(params Tuple<string, object[][]>[] sheets) { return Workbook(new HSSFWorkbook(), ".xls", sheets); }

        /// <summary>Writes a workbook whose sheets each have a header row and then the given rows.</summary>
        static string Workbook(IWorkbook workbook, string extension, params Tuple<string, object[][]>[] sheets)
        {
            foreach (Tuple<string, object[][]> sheet in sheets)
            {
                ISheet created = workbook.CreateSheet(sheet.Item1);
                // Row 0 holds a single header cell, and data rows start at index 1.
                created.CreateRow(0).CreateCell(0).SetCellValue("Key");
                for (int r = 0; r < sheet.Item2.Length; r++)
                {
                    IRow row = created.CreateRow(r + 1);
                    for (int c = 0; c < sheet.Item2[r].Length; c++)
                    {
                        object value = sheet.Item2[r][c];
                        // DateTime values become date cells, and every other non-null value is
                        // cast to string. A number here would throw, while null leaves the cell
                        // absent.
                        if (value is DateTime) row.CreateCell(c).SetCellValue((DateTime)value);
                        else if (value != null) row.CreateCell(c).SetCellValue((string)value);
                    }
                }
            }
            // A GUID in the file name keeps files of separate tests apart. The files are not
            // deleted here.
            string path = Path.Combine(Path.GetTempPath(), "winapp-import-" + Guid.NewGuid().ToString("N") + extension);
            using (FileStream stream = File.Create(path)) workbook.Write(stream);
            return path;
        }

        static Tuple<string, object[][]> Sheet(string name, params object[][] rows) { return Tuple.Create(name, rows); }
        static object[] Row(params object[] cells) { return cells; }

        /// <summary>The root list view of the type, as the host opens it, with the program's controllers.</summary>
        static ListView RootListView(TestApp app, Type type, out SingleChoiceAction import)
        {
            ListView view = new ListView(new CollectionSource(app.NewObjectSpace(), type), true);
            import = app.Application.CreateControllers(view).SelectMany(c => c.Actions).OfType<SingleChoiceAction>()
                .Single(a => a.Caption == "Import Data" && a.FitsView(view));
            return view;
        }

        /// <summary>Chooses the item, answers the file dialog with the file and returns the closing message.</summary>
        static string Import(TestApp app, Type type, string item, string file)
        {
            SingleChoiceAction import;
            RootListView(app, type, out import);
            // Posted because the action opens a file dialog and then a message box, both answered
            // from the test thread.
            System.Threading.Tasks.Task running = UI.Post(() => import.DoExecute(import.Items.Single(i => i.Caption == item)));
            // The returned dialog title is checked on every import, including the cancelled one
            // further down.
            Assert.EndsWith("Excel File for Data Import", UI.AnswerFileDialog(file));
            string message = UI.AnswerMessageBox();
            UI.Wait(running);
            return message;
        }

        [Fact]
        public void AnAddressChainThenCustomersImportLinked()
        {
            using (TestApp app = new TestApp())
            {
                string file = Workbook(
                    Sheet("MyCountry", Row("MY", "Malaysia")),
                    Sheet("Province", Row("SEL", "Selangor", "MY")),
                    Sheet("City", Row("PJ", "Petaling Jaya", "SEL")),
                    Sheet("District", Row("SS2", "Section SS2", "PJ")),
                    Sheet("Customer", Row("C1", "Acme", "MY", "SEL", "PJ", "SS2", "03-1234", "03-5678", "acme.example", "info@acme.example"),
                        Row("C2", "Bolt", "MY", "XX")));
                // Sheets are imported from parent to child, so the code in each row's third cell
                // already exists when that row is read.
                Assert.Equal("Data Import Completed", Import(app, typeof(MyCountry), "Country", file));
                Import(app, typeof(Province), "Province", file);
                Import(app, typeof(City), "City", file);
                Import(app, typeof(District), "District", file);
                SingleChoiceAction import;
                ListView customers = RootListView(app, typeof(Customer), out import);
                // The customer list is empty before its own import, so the two customers asserted
                // at the end come from this file alone.
                Assert.Empty(customers.CollectionSource.GetObjects());
                Assert.Equal("Data Import Completed", Import(app, typeof(Customer), "Customer", file));

                Customer acme = app.NewObjectSpace().Session.GetObjectByKey<Customer>("C1");
                Assert.Equal("Section SS2", acme.District.DistrictName);
                Assert.Equal("Petaling Jaya", acme.District.City.CityName);
                Assert.Equal("SEL", acme.City.Province.ProvinceCode);
                Assert.Equal("Malaysia", acme.Province.MyCountry.CountryName);
                Assert.Equal("info@acme.example", acme.CompanyEMail);
                // Imported records get the same user stamp as records saved by hand.
                Assert.Equal("administrator", acme.LastUpdateUser);
                Customer bolt = app.NewObjectSpace().Session.GetObjectByKey<Customer>("C2");
                Assert.Equal("MY", bolt.MyCountry.CountryCode);
                Assert.Null(bolt.Province);
                Assert.Equal(2, RootListView(app, typeof(Customer), out import).CollectionSource.GetObjects().Count);
            }
        }

        [Fact]
        public void ASecondImportUpdatesTheSameRecords()
        {
            using (TestApp app = new TestApp())
            {
                Import(app, typeof(ProjectManager), "Project Manager", Workbook(Sheet("ProjectManager", Row("PM1", "Alice"), Row("PM2", "Bob"))));
                // The second file lists only PM1. Rows are matched by key, so PM1 is renamed, PM2
                // stays, and no third record appears.
                Import(app, typeof(ProjectManager), "Project Manager", Workbook(Sheet("ProjectManager", Row("PM1", "Alice Tan"))));
                ObjectSpace os = app.NewObjectSpace();
                Assert.Equal(new[] { "Alice Tan", "Bob" }, os.GetObjects<ProjectManager>().Select(m => m.ProjectManagerName).OrderBy(n => n));
            }
        }

        [Fact]
        public void AnXlsxSheetImportsAndASheetWithAFailingRowSavesNothing()
        {
            using (TestApp app = new TestApp())
            {
                // The same import reads the newer .xlsx format written by XSSFWorkbook.
                string xlsx = Workbook(new XSSFWorkbook(), ".xlsx", Sheet("ProjectManager", Row("PM1", "Alice")));
                Assert.Equal("Data Import Completed", Import(app, typeof(ProjectManager), "Project Manager", xlsx));
                // The second row puts a date where the name belongs. The import fails as a whole,
                // so PM2 from the first row is not saved either.
                string dateAsName = Workbook(Sheet("ProjectManager", Row("PM2", "Bob"), Row("PM3", new DateTime(2025, 3, 20))));
                Assert.StartsWith("Data Import Failed: ", Import(app, typeof(ProjectManager), "Project Manager", dateAsName));
                Assert.Equal(new[] { "Alice" }, app.NewObjectSpace().GetObjects<ProjectManager>().Select(m => m.ProjectManagerName));
            }
        }

        [Fact]
        public void ProjectsAreCreatedWithTheirCategoriesAndConfirmDate()
        {
            using (TestApp app = new TestApp())
            {
                string file = Workbook(
                    Sheet("MainCategory", Row("CIV", "Civil")),
                    Sheet("Category", Row("ROAD", "Roads", "CIV")),
                    Sheet("SubCategory", Row("BRG", "Bridges", "ROAD")),
                    Sheet("Project", Row("new-1", "Bridge", "REF-2010", new DateTime(2010, 3, 5, 9, 30, 0), "CIV", "ROAD", "BRG")));
                Import(app, typeof(MainCategory), "Main Category", file);
                Import(app, typeof(Category), "Category", file);
                Import(app, typeof(SubCategory), "Sub Category", file);
                Import(app, typeof(Project), "Project", file);
                Project bridge = app.NewObjectSpace().GetObjects<Project>().Single();
                Assert.Equal("REF-2010", bridge.ReferenceNo);
                Assert.Equal(new DateTime(2010, 3, 5, 9, 30, 0), bridge.ConfirmDateTime);
                Assert.Equal("Bridges", bridge.SubCategory.SubCategoryName);
                Assert.Equal("ROAD", bridge.Category.CategoryID);
                Assert.Equal("Civil", bridge.MainCategory.MainCategoryName);

                // The update row is keyed by the stored project's Oid and leaves the category and
                // subcategory codes blank. The name changes, but the stored subcategory is kept.
                string update = Workbook(Sheet("Project", Row(bridge.Oid.ToString(), "Bridge 2", "REF-2011", new DateTime(2011, 1, 2), "CIV", "", "")));
                Import(app, typeof(Project), "Project", update);
                Project updated = app.NewObjectSpace().GetObjects<Project>().Single();
                Assert.Equal("Bridge 2", updated.ProjectName);
                Assert.Equal("BRG", updated.SubCategory.SubCategoryID);
            }
        }

        [Fact]
        public void UsersWithoutTheImportRoleAreRefusedAndCancelDoesNothing()
        {
            using (TestApp app = new TestApp())
            {
                // The clerk's role grants only IMPORT:Project Manager. Importing customers is
                // refused with a message before any file dialog opens.
                app.LogOnClerk("IMPORT:Project Manager");

                SingleChoiceAction import;
                RootListView(app, typeof(Customer), out import);
                System.Threading.Tasks.Task refused = UI.Post(() => import.DoExecute(import.Items.Single(i => i.Caption == "Customer")));
                Assert.Equal("You do not have permission to access this function.", UI.AnswerMessageBox());
                UI.Wait(refused);

                RootListView(app, typeof(ProjectManager), out import);
                System.Threading.Tasks.Task cancelled = UI.Post(() => import.DoExecute(import.Items.Single(i => i.Caption == "Project Manager")));
                // Answering null cancels the dialog. No message box follows, and nothing is
                // stored.
                Assert.Equal("Select Project Manager Excel File for Data Import", UI.AnswerFileDialog(null));
                UI.Wait(cancelled);
                Assert.Empty(app.NewObjectSpace().GetObjects<ProjectManager>());
            }
        }
    }
}
