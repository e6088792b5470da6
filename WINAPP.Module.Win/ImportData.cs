/*
 * Adds one action to root list views that imports reference and project data from Excel workbooks
 * into the application's persistent objects. Picking an item from the action runs
 * singleChoiceActionImport_Execute, which checks the current user's roles through SecurityPass and
 * then routes by the item's caption to one import method per entity. Each import method asks for a
 * file, loads it with NPOI, walks one named sheet from the row after FirstRowNum, and either
 * updates the object whose key matches column 0 or creates a new one. All rows of a file are
 * committed together at the end, and any exception refreshes the object space instead of
 * committing. Related objects are found only if an earlier import stored them, so parents such as
 * countries have to be imported before their children.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;

using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

using WINAPP.Module;

namespace WINAPP.Module.Win
{
	/// <summary>
	/// A ViewController whose behaviour sits in a single SingleChoiceAction. Every import works
	/// against the current View's ObjectSpace, so the created and updated objects belong to that
	/// view's object space and session.
	/// </summary>
	public class ImportData : ViewController
	{
		/// <summary>
		/// The items are kept in fields, but the Execute handler identifies the chosen item by its
		/// Caption string, not by these fields. The caption is therefore what ties an item to its
		/// import method and to its role name.
		/// </summary>
		private ChoiceActionItem choiceActionImportProject;
		private ChoiceActionItem choiceActionImportCustomer;
        private ChoiceActionItem choiceActionImportProjectManager;
        private ChoiceActionItem choiceActionImportMainCategory;
        private ChoiceActionItem choiceActionImportCategory;
        private ChoiceActionItem choiceActionImportSubCategory;
        private ChoiceActionItem choiceActionImportMasterProject;
        private ChoiceActionItem choiceActionImportMyCountry;
        private ChoiceActionItem choiceActionImportProvince;
        private ChoiceActionItem choiceActionImportCity;
        private ChoiceActionItem choiceActionImportDistrict;
        private ChoiceActionItem choiceActionImportProjectYear;
        private ChoiceActionItem choiceActionImportProjectStatus;
        private ChoiceActionItem choiceActionImportProjectType;
        private ChoiceActionItem choiceActionImportTaskStatus;
        private ChoiceActionItem choiceActionImportContact;
        /// <summary>
        /// Container created in InitializeComponent. It owns singleChoiceActionImport, is passed to
        /// RegisterActions, and is released in Dispose together with the action.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The action this controller exposes. Its Items list is filled in the constructor, and its
        /// Execute event is wired to singleChoiceActionImport_Execute in InitializeComponent.
        /// </summary>
        private SingleChoiceAction singleChoiceActionImport;

		/// <summary>
		/// Builds the action and then appends one choice item per importable entity. The order of
		/// the Add calls below is the order of the action's Items collection.
		/// </summary>
		public ImportData()
		{
			// InitializeComponent has to run first because it creates both components and
			// singleChoiceActionImport. Without it, RegisterActions and the Items.Add calls below
			// would meet null references.
			InitializeComponent();
			RegisterActions(components);
            
            // Project
            choiceActionImportProject = new ChoiceActionItem();
            // The caption does three jobs: it is the text shown, the switch key in
            // singleChoiceActionImport_Execute, and the suffix of the role name SecurityPass looks
            // for, here IMPORT:Project. Changing it here without the matching case label makes the
            // item do nothing, and changing the role name makes it refuse every non-administrator.
            choiceActionImportProject.Caption = "Project";
            // ImageName picks an image by name, and several items below reuse the same name, such
            // as editprofile and sitemap.
            choiceActionImportProject.ImageName = "project";
            singleChoiceActionImport.Items.Add(choiceActionImportProject);

            // Customer
            choiceActionImportCustomer = new ChoiceActionItem();
            choiceActionImportCustomer.Caption = "Customer";
            choiceActionImportCustomer.ImageName = "people";
            singleChoiceActionImport.Items.Add(choiceActionImportCustomer);

            // Project Manager
            choiceActionImportProjectManager = new ChoiceActionItem();
            // The caption has a space, so the role must be named IMPORT:Project Manager. The
            // import method, however, reads a sheet named ProjectManager without a space.
            choiceActionImportProjectManager.Caption = "Project Manager";
            choiceActionImportProjectManager.ImageName = "myaccount";
            singleChoiceActionImport.Items.Add(choiceActionImportProjectManager);

            // Main Category
            choiceActionImportMainCategory = new ChoiceActionItem();
            // Main Category, Category and Sub Category form a chain. A Category row refers to a
            // MainCategory key and a SubCategory row to a Category key, so the references are only
            // filled when these are imported in that order.
            choiceActionImportMainCategory.Caption = "Main Category";
            choiceActionImportMainCategory.ImageName = "editprofile";
            singleChoiceActionImport.Items.Add(choiceActionImportMainCategory);

            // Category
            choiceActionImportCategory = new ChoiceActionItem();
            choiceActionImportCategory.Caption = "Category";
            choiceActionImportCategory.ImageName = "editprofile";
            singleChoiceActionImport.Items.Add(choiceActionImportCategory);

            // Sub Category
            choiceActionImportSubCategory = new ChoiceActionItem();
            choiceActionImportSubCategory.Caption = "Sub Category";
            choiceActionImportSubCategory.ImageName = "editprofile";
            singleChoiceActionImport.Items.Add(choiceActionImportSubCategory);

            // Master Project
            choiceActionImportMasterProject = new ChoiceActionItem();
            // Master Project rows refer to Project Year keys. Project Year therefore has to be
            // imported before Master Project for that reference to be set.
            choiceActionImportMasterProject.Caption = "Master Project";
            choiceActionImportMasterProject.ImageName = "taskassignedto";
            singleChoiceActionImport.Items.Add(choiceActionImportMasterProject);

            // Country
            choiceActionImportMyCountry = new ChoiceActionItem();
            // The caption Country maps to ImportMyCountry, which reads a sheet named MyCountry.
            // The role name still uses the caption: IMPORT:Country.
            choiceActionImportMyCountry.Caption = "Country";
            choiceActionImportMyCountry.ImageName = "sitemap";
            singleChoiceActionImport.Items.Add(choiceActionImportMyCountry);

            // Province
            choiceActionImportProvince = new ChoiceActionItem();
            // Country, Province, City and District are chained the same way: each row names its
            // parent's key. Customer rows name all four.
            choiceActionImportProvince.Caption = "Province";
            choiceActionImportProvince.ImageName = "sitemap";
            singleChoiceActionImport.Items.Add(choiceActionImportProvince);

            // City
            choiceActionImportCity = new ChoiceActionItem();
            choiceActionImportCity.Caption = "City";
            choiceActionImportCity.ImageName = "sitemap";
            singleChoiceActionImport.Items.Add(choiceActionImportCity);

            // District
            choiceActionImportDistrict = new ChoiceActionItem();
            choiceActionImportDistrict.Caption = "District";
            choiceActionImportDistrict.ImageName = "sitemap";
            singleChoiceActionImport.Items.Add(choiceActionImportDistrict);

            // Project Year
            choiceActionImportProjectYear = new ChoiceActionItem();
            choiceActionImportProjectYear.Caption = "Project Year";
            choiceActionImportProjectYear.ImageName = "calendartoday";
            singleChoiceActionImport.Items.Add(choiceActionImportProjectYear);

            // Project Status
            choiceActionImportProjectStatus = new ChoiceActionItem();
            // Project Status, Project Type and Task Status, like Project Year and Contact, have no
            // references to other entities. Each of their sheets holds only a key and a name.
            choiceActionImportProjectStatus.Caption = "Project Status";
            choiceActionImportProjectStatus.ImageName = "statusunknown";
            singleChoiceActionImport.Items.Add(choiceActionImportProjectStatus);

            // Project Type
            choiceActionImportProjectType = new ChoiceActionItem();
            choiceActionImportProjectType.Caption = "Project Type";
            choiceActionImportProjectType.ImageName = "sitemap";
            singleChoiceActionImport.Items.Add(choiceActionImportProjectType);

            // Task Status
            choiceActionImportTaskStatus = new ChoiceActionItem();
            choiceActionImportTaskStatus.Caption = "Task Status";
            choiceActionImportTaskStatus.ImageName = "statusunknown";
            singleChoiceActionImport.Items.Add(choiceActionImportTaskStatus);

            // Contact
            choiceActionImportContact = new ChoiceActionItem();
            choiceActionImportContact.Caption = "Contact";
            choiceActionImportContact.ImageName = "people";
            // Contact is the last of the sixteen items. Another entity would need a caption here,
            // a case label with the same text in the switch, and its own import method.
            singleChoiceActionImport.Items.Add(choiceActionImportContact);

		}
        /// <summary>
        /// Runs when the user picks an item. The permission check comes before the switch, so a
        /// refused user sees a message and no file dialog opens.
        /// </summary>
        private void singleChoiceActionImport_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // SecurityPass receives the caption. For example, choosing Customer requires a role
            // named IMPORT:Customer or Administrators among the current user's roles.
            if (SecurityPass(e.SelectedChoiceActionItem.Caption) == false)
            {
                MessageBox.Show("You do not have permission to access this function.");
                return;
            }
            // The case labels must match the constructor's captions character for character. A
            // caption with no matching label falls through the switch with no message and no
            // import.
            switch (e.SelectedChoiceActionItem.Caption)
            {
                case "Project":
                    ImportProject(e);
                    break;
                case "Customer":
                    ImportCustomer(e);
                    break;
                case "Project Manager":
                    ImportProjectManager(e);
                    break;
                case "Main Category":
                    ImportMainCategory(e);
                    break;
                case "Category":
                    ImportCategory(e);
                    break;
                case "Sub Category":
                    ImportSubCategory(e);
                    break;
                case "Master Project":
                    ImportMasterProject(e);
                    break;
                case "Country":
                    ImportMyCountry(e);
                    break;
                case "Province":
                    ImportProvince(e);
                    break;
                case "City":
                    ImportCity(e);
                    break;
                case "District":
                    ImportDistrict(e);
                    break;
                case "Project Year":
                    ImportProjectYear(e);
                    break;
                case "Project Status":
                    ImportProjectStatus(e);
                    break;
                case "Project Type":
                    ImportProjectType(e);
                    break;
                case "Task Status":
                    ImportTaskStatus(e);
                    break;
                case "Contact":
                    ImportContact(e);
                    break;
            }
        }
		/// <summary>
		/// Imports the Project sheet. Unlike the other imports, a new Project takes no key from
		/// column 0. That column is used only to find an existing Project to update, and a row
		/// whose key is empty or not found creates a new Project. Column 3 holds a date, and
		/// columns 4 to 6 hold the keys of its MainCategory, Category and SubCategory.
		/// </summary>
		private void ImportProject(SingleChoiceActionExecuteEventArgs e) 
		{
			// A new dialog is created for each call. It is disposed on both the success and
			// failure paths below, after the file has been read.
			OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
			// Filter entries come in pairs of a label and a pattern, separated by |. The first
			// pair lists both .xls and .xlsx; the second lets any file be chosen, and a file that
			// is not a workbook then fails in WorkbookFactory.Create.
			ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
			ExcelOpenFileDialog.Title = "Select Project Excel File for Data Import";
			// Cancelling the dialog skips the whole import, so nothing is read, committed or
			// shown.
			if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
			{
			   // FileMode.Open sits outside the try block. A missing file, a file locked by
			   // another program or a file that is no workbook throws out of this method, before
			   // anything is saved. WorkbookFactory reads an .xls or an .xlsx whole into memory.
			   // That is why the stream is closed here while the sheet is still read afterwards.
			   IWorkbook workbook;
			   using (FileStream fileStreamProject = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
			       workbook = WorkbookFactory.Create(fileStreamProject);
				try
				{
				// GetSheet matches the sheet by name. If the workbook has no sheet with this name,
				// the sheet is null, the next line throws, and the catch below ends the import
				// with nothing saved.
				ISheet sheet = workbook.GetSheet("Project");
                // The +1 skips the header row. For example, a header in row 0 plus five data rows
                // gives LastRowNum = 5, so i runs from 1 to 5. A blank row between them does not
                // exist in the sheet, so GetRow returns null for it and the row is skipped.
                for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
				{
					if (sheet.GetRow(i) == null) continue;
                    // The key column is read with ToString rather than StringCellValue, so a key
                    // typed as a number is accepted as well as one typed as text. The other text
                    // columns are read with StringCellValue and must hold text cells.
                    string columnID = "";
                    if (sheet.GetRow(i).GetCell(0) != null)
                        columnID = sheet.GetRow(i).GetCell(0).ToString();
                    // Each text column starts as an empty string, so a missing cell gives an empty
                    // value rather than null to the assignments further down.
                    string columnProjectName = "";
                    if (sheet.GetRow(i).GetCell(1) != null)
                        columnProjectName = sheet.GetRow(i).GetCell(1).StringCellValue;
                    string columnReferenceNo = "";
                    if (sheet.GetRow(i).GetCell(2) != null)
                        columnReferenceNo = sheet.GetRow(i).GetCell(2).StringCellValue;
                    // A row without a date cell keeps DateTime.MinValue, and that value is written
                    // to ConfirmDateTime on both the create and the update path.
                    DateTime columnConfirmDateTime = DateTime.MinValue;
                    if (sheet.GetRow(i).GetCell(3) != null)
                        columnConfirmDateTime = sheet.GetRow(i).GetCell(3).DateCellValue;
                    string columnMainCategory = "";
                    if (sheet.GetRow(i).GetCell(4) != null)
                        columnMainCategory = sheet.GetRow(i).GetCell(4).StringCellValue;
                    string columnCategory = "";
                    if (sheet.GetRow(i).GetCell(5) != null)
                        columnCategory = sheet.GetRow(i).GetCell(5).StringCellValue;
                    string columnSubCategory = "";
                    if (sheet.GetRow(i).GetCell(6) != null)
                        columnSubCategory = sheet.GetRow(i).GetCell(6).StringCellValue;
                    // With an empty key no lookup is made, and the row goes straight to the create
                    // branch.
                    Project aProject = null;
					// The test is against the empty default set above. A key cell holding only
					// spaces is not empty and is passed to GetObjectByKey as it stands.
					if (columnID != "")
                        aProject = View.ObjectSpace.Session.GetObjectByKey<Project>(columnID);
					if (aProject == null)
					{
					   // The new object is created in the same session the lookups use. It is
					   // written together with the rest of the file by CommitChanges after the
					   // loop.
					   Project newProject = new WINAPP.Module.Project(View.ObjectSpace.Session);
					   // Generate ID automatically
                       newProject.ProjectName = columnProjectName;
                       newProject.ReferenceNo = columnReferenceNo;
                       newProject.ConfirmDateTime = columnConfirmDateTime;
                       // A related object is attached only when its key is found. An empty or
                       // unknown key leaves the property unset rather than failing the row, so
                       // MainCategory, Category and SubCategory need importing before Project for
                       // these links to appear.
                       MainCategory aMainCategory = View.ObjectSpace.Session.GetObjectByKey<MainCategory>(columnMainCategory);
                       if (aMainCategory != null)
                           newProject.MainCategory = aMainCategory;
                       Category aCategory = View.ObjectSpace.Session.GetObjectByKey<Category>(columnCategory);
                       if (aCategory != null)
                           newProject.Category = aCategory;
                       SubCategory aSubCategory = View.ObjectSpace.Session.GetObjectByKey<SubCategory>(columnSubCategory);
                       if (aSubCategory != null)
                           newProject.SubCategory = aSubCategory;

					   newProject.Save();
					}
					else
					{
                        // The update branch overwrites the plain fields from the sheet even when a
                        // cell is missing. An existing Project whose name and reference cells are
                        // absent ends up with an empty ProjectName and ReferenceNo.
                        aProject.ProjectName = columnProjectName;
                        aProject.ReferenceNo = columnReferenceNo;
                        aProject.ConfirmDateTime = columnConfirmDateTime;
                        // Related objects are handled differently from the plain fields. An empty
                        // or unknown key leaves the current MainCategory, Category or SubCategory
                        // in place instead of clearing it.
                        MainCategory aMainCategory = View.ObjectSpace.Session.GetObjectByKey<MainCategory>(columnMainCategory);
                        if (aMainCategory != null)
                            aProject.MainCategory = aMainCategory;
                        Category aCategory = View.ObjectSpace.Session.GetObjectByKey<Category>(columnCategory);
                        if (aCategory != null)
                            aProject.Category = aCategory;
                        SubCategory aSubCategory = View.ObjectSpace.Session.GetObjectByKey<SubCategory>(columnSubCategory);
                        if (aSubCategory != null)
                            aProject.SubCategory = aSubCategory;
                        // Save is also called on the existing object, so its changes go into the
                        // same CommitChanges as the newly created rows.
                        aProject.Save();
					}

				}
				}
				catch (Exception ex)
				{
					// A failing row, such as a text column holding a number, ends the import:
					// Refresh drops every row read so far, so nothing is saved, and the error is
					// shown.
					ExcelOpenFileDialog.Dispose();
					View.ObjectSpace.Refresh();
					MessageBox.Show("Data Import Failed: " + ex.Message, "Project");
					return;
				}
				// This code runs only when every row was read.
				ExcelOpenFileDialog.Dispose();
				// Every row created or changed in the loop is written by this one CommitChanges
				// call, so a file is imported as a whole or not at all.
				View.ObjectSpace.CommitChanges();
				// Refresh comes after the commit, so the list view reloads and shows the imported
				// objects. In the reverse order, Refresh would drop the unsaved rows, as it does
				// on the failure path.
				View.ObjectSpace.Refresh();
				MessageBox.Show("Data Import Completed","Project");
			}
		}

        /// <summary>
        /// Imports the Customer sheet. Column 0 is the key, 1 the name, 2 to 5 the keys of country,
        /// province, city and district, and 6 to 9 phone, fax, web site and e-mail. Columns 1 to 9
        /// are all read as text.
        /// </summary>
        private void ImportCustomer(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Customer Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamCustomer = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamCustomer);
                try
                {
                    ISheet sheet = workbook.GetSheet("Customer");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnCustomerName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnCustomerName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnMyCountry = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnMyCountry = sheet.GetRow(i).GetCell(2).StringCellValue;
                        string columnProvince = "";
                        if (sheet.GetRow(i).GetCell(3) != null)
                            columnProvince = sheet.GetRow(i).GetCell(3).StringCellValue;
                        string columnCity = "";
                        if (sheet.GetRow(i).GetCell(4) != null)
                            columnCity = sheet.GetRow(i).GetCell(4).StringCellValue;
                        string columnDistrict = "";
                        if (sheet.GetRow(i).GetCell(5) != null)
                            columnDistrict = sheet.GetRow(i).GetCell(5).StringCellValue;
                        string columnCompanyPhone = "";
                        if (sheet.GetRow(i).GetCell(6) != null)
                            columnCompanyPhone = sheet.GetRow(i).GetCell(6).StringCellValue;
                        string columnCompanyFax = "";
                        if (sheet.GetRow(i).GetCell(7) != null)
                            columnCompanyFax = sheet.GetRow(i).GetCell(7).StringCellValue;
                        string columnCompanyWebSite = "";
                        if (sheet.GetRow(i).GetCell(8) != null)
                            columnCompanyWebSite = sheet.GetRow(i).GetCell(8).StringCellValue;
                        string columnCompanyEMail = "";
                        if (sheet.GetRow(i).GetCell(9) != null)
                            columnCompanyEMail = sheet.GetRow(i).GetCell(9).StringCellValue;
                        Customer aCustomer = null;
                        if (columnID != "")
                            aCustomer = View.ObjectSpace.Session.GetObjectByKey<Customer>(columnID);
                        if (aCustomer == null)
                        {
                            Customer newCustomer = new Customer(View.ObjectSpace.Session);
                            // Unlike ImportProject, the new Customer takes column 0 as its
                            // CustomerID, the same value that was passed to GetObjectByKey above.
                            newCustomer.CustomerID = columnID;
                            newCustomer.CustomerName = columnCustomerName;
                            // The four location keys are looked up independently. Nothing checks
                            // that the province belongs to the country or the city to the
                            // province; each reference is set if found.
                            MyCountry aMyCountry = View.ObjectSpace.Session.GetObjectByKey<MyCountry>(columnMyCountry);
                            if (aMyCountry != null)
                                newCustomer.MyCountry = aMyCountry;
                            Province aProvince = View.ObjectSpace.Session.GetObjectByKey<Province>(columnProvince);
                            if (aProvince != null)
                                newCustomer.Province = aProvince;
                            City aCity = View.ObjectSpace.Session.GetObjectByKey<City>(columnCity);
                            if (aCity != null)
                                newCustomer.City = aCity;
                            District aDistrict = View.ObjectSpace.Session.GetObjectByKey<District>(columnDistrict);
                            if (aDistrict != null)
                                newCustomer.District = aDistrict;
                            newCustomer.CompanyPhone = columnCompanyPhone;
                            newCustomer.CompanyFax = columnCompanyFax;
                            newCustomer.CompanyWebSite = columnCompanyWebSite;
                            newCustomer.CompanyEMail = columnCompanyEMail;
                            newCustomer.Save();
                        }
                        else
                        {
                            // CustomerID is not reassigned on update; it stays the value the
                            // object was found by.
                            aCustomer.CustomerName = columnCustomerName;
                            MyCountry aMyCountry = View.ObjectSpace.Session.GetObjectByKey<MyCountry>(columnMyCountry);
                            if (aMyCountry != null)
                                aCustomer.MyCountry = aMyCountry;
                            Province aProvince = View.ObjectSpace.Session.GetObjectByKey<Province>(columnProvince);
                            if (aProvince != null)
                                aCustomer.Province = aProvince;
                            City aCity = View.ObjectSpace.Session.GetObjectByKey<City>(columnCity);
                            if (aCity != null)
                                aCustomer.City = aCity;
                            District aDistrict = View.ObjectSpace.Session.GetObjectByKey<District>(columnDistrict);
                            if (aDistrict != null)
                                aCustomer.District = aDistrict;
                            // Phone, fax, web site and e-mail are overwritten even when blank, so
                            // an empty phone cell clears CompanyPhone on an existing Customer.
                            aCustomer.CompanyPhone = columnCompanyPhone;
                            aCustomer.CompanyFax = columnCompanyFax;
                            aCustomer.CompanyWebSite = columnCompanyWebSite;
                            aCustomer.CompanyEMail = columnCompanyEMail;
                            aCustomer.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    // The message box title names the entity. ex.Message is the text of the
                    // exception that ended the loop, so only the first failing row is reported.
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Customer");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                // Same order as in ImportProject: commit first, then refresh, so the imported rows
                // are kept and shown.
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Customer");
            }
        }

        /// <summary>
        /// Imports the ProjectManager sheet, which has two columns: the key and the name.
        /// </summary>
        private void ImportProjectManager(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Project Manager Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamProjectManager = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamProjectManager);
                try
                {
                    // The sheet name has no space, unlike the caption Project Manager used for
                    // dispatch and for the role name.
                    ISheet sheet = workbook.GetSheet("ProjectManager");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnProjectManagerName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnProjectManagerName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        ProjectManager aProjectManager = null;
                        if (columnID != "")
                            aProjectManager = View.ObjectSpace.Session.GetObjectByKey<ProjectManager>(columnID);
                        if (aProjectManager == null)
                        {
                            ProjectManager newProjectManager = new ProjectManager(View.ObjectSpace.Session);
                            newProjectManager.ProjectManagerID = columnID;
                            newProjectManager.ProjectManagerName = columnProjectManagerName;
                            newProjectManager.Save();
                        }
                        else
                        {
                            // Only the name is updated. A missing name cell sets
                            // ProjectManagerName to an empty string.
                            aProjectManager.ProjectManagerName = columnProjectManagerName;
                            aProjectManager.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    // The title uses the caption with its space, even though the sheet name has
                    // none.
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Project Manager");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Project Manager");
            }
        }

        /// <summary>
        /// Imports the MainCategory sheet: key and name. Its keys are what the Category and Project
        /// sheets refer to, so this import needs to run before those for their links to be set.
        /// </summary>
        private void ImportMainCategory(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Main Category Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamMainCategory = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamMainCategory);
                try
                {
                    ISheet sheet = workbook.GetSheet("MainCategory");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnMainCategoryName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnMainCategoryName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        MainCategory aMainCategory = null;
                        if (columnID != "")
                            aMainCategory = View.ObjectSpace.Session.GetObjectByKey<MainCategory>(columnID);
                        if (aMainCategory == null)
                        {
                            MainCategory newMainCategory = new MainCategory(View.ObjectSpace.Session);
                            newMainCategory.MainCategoryID = columnID;
                            newMainCategory.MainCategoryName = columnMainCategoryName;
                            newMainCategory.Save();
                        }
                        else
                        {
                            aMainCategory.MainCategoryName = columnMainCategoryName;
                            aMainCategory.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Main Category");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Main Category");
            }
        }

        /// <summary>
        /// Imports the Category sheet: key, name and, in column 2, the key of the MainCategory it
        /// belongs to.
        /// </summary>
        private void ImportCategory(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Category Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamCategory = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamCategory);
                try
                {
                    ISheet sheet = workbook.GetSheet("Category");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnCategoryName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnCategoryName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnMainCategory = "";
                        // This key is read with StringCellValue, so it must be a text cell here,
                        // even if the same key was a numeric cell in the MainCategory sheet's
                        // column 0.
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnMainCategory = sheet.GetRow(i).GetCell(2).StringCellValue;
                        Category aCategory = null;
                        if (columnID != "")
                            aCategory = View.ObjectSpace.Session.GetObjectByKey<Category>(columnID);
                        if (aCategory == null)
                        {
                            Category newCategory = new Category(View.ObjectSpace.Session);
                            newCategory.CategoryID = columnID;
                            newCategory.CategoryName = columnCategoryName;
                            // An unknown MainCategory key leaves the new Category without a main
                            // category, and the row is still saved.
                            MainCategory aMainCategory = View.ObjectSpace.Session.GetObjectByKey<MainCategory>(columnMainCategory);
                            if (aMainCategory != null)
                                newCategory.MainCategory = aMainCategory;
                            newCategory.Save();
                        }
                        else
                        {
                            aCategory.CategoryName = columnCategoryName;
                            // On update, an empty or unknown key keeps the Category's current
                            // MainCategory.
                            MainCategory aMainCategory = View.ObjectSpace.Session.GetObjectByKey<MainCategory>(columnMainCategory);
                            if (aMainCategory != null)
                                aCategory.MainCategory = aMainCategory;
                            aCategory.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Category");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Category");
            }
        }

        /// <summary>
        /// Imports the SubCategory sheet: key, name and, in column 2, the key of its Category.
        /// Category therefore needs to be imported first for the link to be set.
        /// </summary>
        private void ImportSubCategory(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Sub Category Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamSubCategory = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamSubCategory);
                try
                {
                    ISheet sheet = workbook.GetSheet("SubCategory");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnSubCategoryName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnSubCategoryName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnCategory = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnCategory = sheet.GetRow(i).GetCell(2).StringCellValue;
                        SubCategory aSubCategory = null;
                        if (columnID != "")
                            aSubCategory = View.ObjectSpace.Session.GetObjectByKey<SubCategory>(columnID);
                        if (aSubCategory == null)
                        {
                            SubCategory newSubCategory = new SubCategory(View.ObjectSpace.Session);
                            newSubCategory.SubCategoryID = columnID;
                            newSubCategory.SubCategoryName = columnSubCategoryName;
                            Category aCategory = View.ObjectSpace.Session.GetObjectByKey<Category>(columnCategory);
                            if (aCategory != null)
                                newSubCategory.Category = aCategory;
                            newSubCategory.Save();
                        }
                        else
                        {
                            aSubCategory.SubCategoryName = columnSubCategoryName;
                            Category aCategory = View.ObjectSpace.Session.GetObjectByKey<Category>(columnCategory);
                            if (aCategory != null)
                                aSubCategory.Category = aCategory;
                            aSubCategory.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Sub Category");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Sub Category");
            }
        }

        /// <summary>
        /// Imports the MasterProject sheet: key, name and, in column 2, the key of a ProjectYear.
        /// </summary>
        private void ImportMasterProject(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Master Project Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamMasterProject = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamMasterProject);
                try
                {
                    ISheet sheet = workbook.GetSheet("MasterProject");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnMasterProjectName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnMasterProjectName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        // The year key is read with StringCellValue, so it must be a text cell. A
                        // year typed as a plain number, such as 2020, is a numeric cell and makes
                        // the row throw, which cancels the whole file.
                        string columnProjectYear = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnProjectYear = sheet.GetRow(i).GetCell(2).StringCellValue;
                        MasterProject aMasterProject = null;
                        if (columnID != "")
                            aMasterProject = View.ObjectSpace.Session.GetObjectByKey<MasterProject>(columnID);
                        if (aMasterProject == null)
                        {
                            MasterProject newMasterProject = new MasterProject(View.ObjectSpace.Session);
                            newMasterProject.MasterProjectID = columnID;
                            newMasterProject.MasterProjectName = columnMasterProjectName;
                            ProjectYear aProjectYear = View.ObjectSpace.Session.GetObjectByKey<ProjectYear>(columnProjectYear);
                            if (aProjectYear != null)
                                newMasterProject.ProjectYear = aProjectYear;
                            newMasterProject.Save();
                        }
                        else
                        {
                            aMasterProject.MasterProjectName = columnMasterProjectName;
                            ProjectYear aProjectYear = View.ObjectSpace.Session.GetObjectByKey<ProjectYear>(columnProjectYear);
                            if (aProjectYear != null)
                                aMasterProject.ProjectYear = aProjectYear;
                            aMasterProject.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Master Project");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Master Project");
            }
        }

        /// <summary>
        /// Imports the Country entity, whose key column fills CountryCode and whose second column
        /// fills CountryName.
        /// </summary>
        private void ImportMyCountry(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Country Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamMyCountry = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamMyCountry);
                try
                {
                    // The sheet name is MyCountry, not the caption Country.
                    ISheet sheet = workbook.GetSheet("MyCountry");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnCountryName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnCountryName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        MyCountry aMyCountry = null;
                        if (columnID != "")
                            aMyCountry = View.ObjectSpace.Session.GetObjectByKey<MyCountry>(columnID);
                        if (aMyCountry == null)
                        {
                            MyCountry newMyCountry = new MyCountry(View.ObjectSpace.Session);
                            newMyCountry.CountryCode = columnID;
                            newMyCountry.CountryName = columnCountryName;
                            newMyCountry.Save();
                        }
                        else
                        {
                            // Only CountryName changes on update. CountryCode stays the value the
                            // row was found by.
                            aMyCountry.CountryName = columnCountryName;
                            aMyCountry.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Country");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Country");
            }
        }

        /// <summary>
        /// Imports the Province sheet. Column 2 holds the key of its country, so countries must
        /// already be stored for the link to be set.
        /// </summary>
        private void ImportProvince(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Province Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamProvince = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamProvince);
                try
                {
                    ISheet sheet = workbook.GetSheet("Province");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnProvinceName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnProvinceName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnMyCountry = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnMyCountry = sheet.GetRow(i).GetCell(2).StringCellValue;

                        Province aProvince = null;
                        if (columnID != "")
                            aProvince = View.ObjectSpace.Session.GetObjectByKey<Province>(columnID);
                        if (aProvince == null)
                        {
                            Province newProvince = new Province(View.ObjectSpace.Session);
                            newProvince.ProvinceCode = columnID;
                            newProvince.ProvinceName = columnProvinceName;
                            // An unknown country key leaves MyCountry unset on a new Province, and
                            // on update the existing country is kept.
                            MyCountry aMyCountry = View.ObjectSpace.Session.GetObjectByKey<MyCountry>(columnMyCountry);
                            if (aMyCountry != null)
                                newProvince.MyCountry = aMyCountry;
                            newProvince.Save();
                        }
                        else
                        {
                            aProvince.ProvinceName = columnProvinceName;
                            MyCountry aMyCountry = View.ObjectSpace.Session.GetObjectByKey<MyCountry>(columnMyCountry);
                            if (aMyCountry != null)
                                aProvince.MyCountry = aMyCountry;
                            aProvince.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Province");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Province");
            }
        }

        /// <summary>
        /// Imports the City sheet. Column 2 holds the key of its Province.
        /// </summary>
        private void ImportCity(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select City Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamCity = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamCity);
                try
                {
                    ISheet sheet = workbook.GetSheet("City");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnCityName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnCityName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnProvince = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnProvince = sheet.GetRow(i).GetCell(2).StringCellValue;
                        City aCity = null;
                        if (columnID != "")
                            aCity = View.ObjectSpace.Session.GetObjectByKey<City>(columnID);
                        if (aCity == null)
                        {
                            City newCity = new City(View.ObjectSpace.Session);
                            newCity.CityCode = columnID;
                            newCity.CityName = columnCityName;
                            Province aProvince = View.ObjectSpace.Session.GetObjectByKey<Province>(columnProvince);
                            if (aProvince != null)
                                newCity.Province = aProvince;
                            newCity.Save();
                        }
                        else
                        {
                            aCity.CityName = columnCityName;
                            Province aProvince = View.ObjectSpace.Session.GetObjectByKey<Province>(columnProvince);
                            if (aProvince != null)
                                aCity.Province = aProvince;
                            aCity.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "City");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "City");
            }
        }

        /// <summary>
        /// Imports the District sheet. Column 2 holds the key of its City. Running Country,
        /// Province, City and District in that order lets each import find the parents the previous
        /// one committed.
        /// </summary>
        private void ImportDistrict(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select District Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamDistrict = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamDistrict);
                try
                {
                    ISheet sheet = workbook.GetSheet("District");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnDistrictName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnDistrictName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        string columnCity = "";
                        if (sheet.GetRow(i).GetCell(2) != null)
                            columnCity = sheet.GetRow(i).GetCell(2).StringCellValue;
                        District aDistrict = null;
                        if (columnID != "")
                            aDistrict = View.ObjectSpace.Session.GetObjectByKey<District>(columnID);
                        if (aDistrict == null)
                        {
                            District newDistrict = new District(View.ObjectSpace.Session);
                            newDistrict.DistrictCode = columnID;
                            newDistrict.DistrictName = columnDistrictName;
                            // A City key that is not found leaves the District's City unset on
                            // create and unchanged on update.
                            City aCity = View.ObjectSpace.Session.GetObjectByKey<City>(columnCity);
                            if (aCity != null)
                                newDistrict.City = aCity;
                            newDistrict.Save();
                        }
                        else
                        {
                            aDistrict.DistrictName = columnDistrictName;
                            City aCity = View.ObjectSpace.Session.GetObjectByKey<City>(columnCity);
                            if (aCity != null)
                                aDistrict.City = aCity;
                            aDistrict.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "District");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "District");
            }
        }

        /// <summary>
        /// Imports the ProjectYear sheet: key and name. These keys are what column 2 of the
        /// MasterProject sheet refers to.
        /// </summary>
        private void ImportProjectYear(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Project Year Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamProjectYear = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamProjectYear);
                try
                {
                    ISheet sheet = workbook.GetSheet("ProjectYear");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnProjectYearName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnProjectYearName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        ProjectYear aProjectYear = null;
                        if (columnID != "")
                            aProjectYear = View.ObjectSpace.Session.GetObjectByKey<ProjectYear>(columnID);
                        if (aProjectYear == null)
                        {
                            ProjectYear newProjectYear = new ProjectYear(View.ObjectSpace.Session);
                            newProjectYear.ProjectYearID = columnID;
                            newProjectYear.ProjectYearName = columnProjectYearName;
                            newProjectYear.Save();
                        }
                        else
                        {
                            aProjectYear.ProjectYearName = columnProjectYearName;
                            aProjectYear.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Project Year");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Project Year");
            }
        }

        /// <summary>
        /// Imports the ProjectStatus sheet, with only a key and a name per row.
        /// </summary>
        private void ImportProjectStatus(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Project Status Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamProjectStatus = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamProjectStatus);
                try
                {
                    ISheet sheet = workbook.GetSheet("ProjectStatus");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnProjectStatusName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnProjectStatusName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        ProjectStatus aProjectStatus = null;
                        if (columnID != "")
                            aProjectStatus = View.ObjectSpace.Session.GetObjectByKey<ProjectStatus>(columnID);
                        if (aProjectStatus == null)
                        {
                            ProjectStatus newProjectStatus = new ProjectStatus(View.ObjectSpace.Session);
                            newProjectStatus.ProjectStatusID = columnID;
                            newProjectStatus.ProjectStatusName = columnProjectStatusName;
                            newProjectStatus.Save();
                        }
                        else
                        {
                            aProjectStatus.ProjectStatusName = columnProjectStatusName;
                            aProjectStatus.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Project Status");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Project Status");
            }
        }

        /// <summary>
        /// Imports the ProjectType sheet, with only a key and a name per row.
        /// </summary>
        private void ImportProjectType(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Project Type Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamProjectType = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamProjectType);
                try
                {
                    ISheet sheet = workbook.GetSheet("ProjectType");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnProjectTypeName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnProjectTypeName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        ProjectType aProjectType = null;
                        if (columnID != "")
                            aProjectType = View.ObjectSpace.Session.GetObjectByKey<ProjectType>(columnID);
                        if (aProjectType == null)
                        {
                            ProjectType newProjectType = new ProjectType(View.ObjectSpace.Session);
                            newProjectType.ProjectTypeID = columnID;
                            newProjectType.ProjectTypeName = columnProjectTypeName;
                            newProjectType.Save();
                        }
                        else
                        {
                            aProjectType.ProjectTypeName = columnProjectTypeName;
                            aProjectType.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Project Type");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Project Type");
            }
        }

        /// <summary>
        /// Imports the TaskStatus sheet, with only a key and a name per row.
        /// </summary>
        private void ImportTaskStatus(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Task Status Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamTaskStatus = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamTaskStatus);
                try
                {
                    ISheet sheet = workbook.GetSheet("TaskStatus");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnTaskStatusName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnTaskStatusName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        TaskStatus aTaskStatus = null;
                        if (columnID != "")
                            aTaskStatus = View.ObjectSpace.Session.GetObjectByKey<TaskStatus>(columnID);
                        if (aTaskStatus == null)
                        {
                            TaskStatus newTaskStatus = new TaskStatus(View.ObjectSpace.Session);
                            newTaskStatus.TaskStatusID = columnID;
                            newTaskStatus.TaskStatusName = columnTaskStatusName;
                            newTaskStatus.Save();
                        }
                        else
                        {
                            aTaskStatus.TaskStatusName = columnTaskStatusName;
                            aTaskStatus.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Task Status");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Task Status");
            }
        }

        /// <summary>
        /// Imports the Contact sheet, with only a key and a name per row. Contact is also the last
        /// case in the switch.
        /// </summary>
        private void ImportContact(SingleChoiceActionExecuteEventArgs e)
        {
            OpenFileDialog ExcelOpenFileDialog = new OpenFileDialog();
            ExcelOpenFileDialog.Filter = "Excel File (*.xls,*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            ExcelOpenFileDialog.Title = "Select Contact Excel File for Data Import";
            if (ExcelOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                IWorkbook workbook;
                using (FileStream fileStreamContact = new FileStream(ExcelOpenFileDialog.FileName, FileMode.Open))
                    workbook = WorkbookFactory.Create(fileStreamContact);
                try
                {
                    ISheet sheet = workbook.GetSheet("Contact");
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        if (sheet.GetRow(i) == null) continue;
                        string columnID = "";
                        if (sheet.GetRow(i).GetCell(0) != null)
                            columnID = sheet.GetRow(i).GetCell(0).ToString();
                        string columnContactName = "";
                        if (sheet.GetRow(i).GetCell(1) != null)
                            columnContactName = sheet.GetRow(i).GetCell(1).StringCellValue;
                        Contact aContact = null;
                        if (columnID != "")
                            aContact = View.ObjectSpace.Session.GetObjectByKey<Contact>(columnID);
                        if (aContact == null)
                        {
                            Contact newContact = new Contact(View.ObjectSpace.Session);
                            newContact.ContactID = columnID;
                            newContact.ContactName = columnContactName;
                            newContact.Save();
                        }
                        else
                        {
                            aContact.ContactName = columnContactName;
                            aContact.Save();
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExcelOpenFileDialog.Dispose();
                    View.ObjectSpace.Refresh();
                    MessageBox.Show("Data Import Failed: " + ex.Message, "Contact");
                    return;
                }
                ExcelOpenFileDialog.Dispose();
                View.ObjectSpace.CommitChanges();
                View.ObjectSpace.Refresh();
                MessageBox.Show("Data Import Completed", "Contact");
            }
        }

        /// <summary>
        /// Returns true when a role of the current user is named IMPORT: followed by the chosen
        /// caption, or is named Administrators. For the Project Type item, the role must be named
        /// IMPORT:Project Type.
        /// </summary>
        private bool SecurityPass(string importName)
        {
            // CurrentUser is cast to the BaseImpl User type to reach its Roles. The loop returns
            // at the first matching role.
            foreach (DevExpress.Persistent.BaseImpl.Role theRole in ((DevExpress.Persistent.BaseImpl.User)DevExpress.ExpressApp.SecuritySystem.CurrentUser).Roles)
            {
                // CompareTo returning 0 means the names are equal under a culture-aware,
                // case-sensitive comparison, so a role named import:Customer does not grant
                // IMPORT:Customer.
                if (theRole.Name.CompareTo("IMPORT:" + importName) == 0 || theRole.Name.CompareTo("Administrators") == 0)
                    return true;
            }
            // A user with no roles, or with neither kind of role above, falls through to false,
            // and the Execute handler stops before any dialog opens.
            return false;
        }

        /// <summary>
        /// When disposing is true, the container and the action it owns are released before the
        /// base controller is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container and the action, and sets where the action appears. TargetViewType
        /// ListView with TargetViewNesting Root limits it to top-level list views, and
        /// ItemIsOperation makes each item a command to run rather than a mode to keep selected.
        /// The Execute handler is attached here, so the constructor only adds items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.singleChoiceActionImport = new SingleChoiceAction(this.components);
            // singleChoiceActionImport
            this.singleChoiceActionImport.Caption = "Import Data";
            this.singleChoiceActionImport.ConfirmationMessage = null;
            this.singleChoiceActionImport.Id = "singleChoiceActionImport";
            this.singleChoiceActionImport.ImageName = "documentimport";
            this.singleChoiceActionImport.ItemType = SingleChoiceActionItemType.ItemIsOperation;
            this.singleChoiceActionImport.Shortcut = null;
            this.singleChoiceActionImport.Tag = null;
            this.singleChoiceActionImport.TargetObjectsCriteria = null;
            this.singleChoiceActionImport.TargetViewId = null;
            this.singleChoiceActionImport.TargetViewNesting = Nesting.Root;
            this.singleChoiceActionImport.TargetViewType = ViewType.ListView;
            this.singleChoiceActionImport.ToolTip = "Import Data from Excel";
            this.singleChoiceActionImport.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
            this.singleChoiceActionImport.Execute += new SingleChoiceActionExecuteEventHandler(this.singleChoiceActionImport_Execute);
        }
	}
}
