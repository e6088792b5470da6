using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Reports;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;

namespace WINAPP.Module.Win
{
    /// <summary>
    /// Shows the stored "Project Task Summary" report over the data of the view's object space.
    /// </summary>
    public partial class ProjectTaskSummaryForm : Form
    {
        public ProjectTaskSummaryForm(DevExpress.ExpressApp.View view, XafApplication application)
        {
            InitializeComponent();
            ReportData reportData = view.ObjectSpace.Session.FindObject<ReportData>(new BinaryOperator("Name", "Project Task Summary"));
            reportPreview.Report = reportData.LoadXtraReport(view.ObjectSpace);
        }
    }
}
