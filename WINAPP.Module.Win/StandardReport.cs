/*
 * Adds a Project Task Summary item to the report action created in the designer partial, and
 * checks the current user's roles before opening the summary form when that item runs. The
 * constructor must call InitializeComponent before registering actions and adding items, because
 * the action is created there. Dispatch matches on the selected item's caption, so the caption set
 * in the constructor and the switch label must stay identical.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using System.Windows.Forms;
using DevExpress.Persistent.BaseImpl;

namespace WINAPP.Module.Win
{
    public partial class StandardReport : ViewController
    {
        ChoiceActionItem choiceActionProjectTaskSummary;

        public StandardReport()
        {
            InitializeComponent();

            RegisterActions(components);

            choiceActionProjectTaskSummary = new ChoiceActionItem();
            choiceActionProjectTaskSummary.Caption = "Project Task Summary";
            choiceActionProjectTaskSummary.ImageName = "editprofile";
            singleChoiceActionReport.Items.Add(choiceActionProjectTaskSummary);
        }
        private void singleChoiceActionReport_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // The permission check runs before dispatch, so a caption that passes the check but
            // has no case does nothing.
            if (SecurityPass(e.SelectedChoiceActionItem.Caption))
            {
                switch (e.SelectedChoiceActionItem.Caption)
                {
                    case "Project Task Summary":
                        ProjectTaskSummary(e); break;
                }
            }
            else
            {
                MessageBox.Show("You do not have permission to access this report.");
            }
        }
        private void ProjectTaskSummary(SingleChoiceActionExecuteEventArgs e)
        {
            ProjectTaskSummaryForm appForm = new ProjectTaskSummaryForm(View, Application); appForm.Show();
        }
        private Boolean SecurityPass(string reportName)
        {
            // The current user is cast to User, so it must be of that type. Access is granted when
            // any role name compares equal to "REPORT:" plus the caption, for example
            // "REPORT:Project Task Summary", or to "Administrators".
            foreach (Role rp in ((User)SecuritySystem.CurrentUser).Roles)
            {
                if (rp.Name.CompareTo("REPORT:" + reportName) == 0 || rp.Name.CompareTo("Administrators") == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
