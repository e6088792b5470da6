namespace WINAPP.Module.Win
{
    partial class ProjectTaskSummaryForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.reportPreview = new DevExpress.XtraReports.UI.ReportPreviewControl();
            // 
            // reportPreview
            // 
            this.reportPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportPreview.Name = "reportPreview";
            // 
            // ProjectTaskSummaryForm
            // 
            this.ClientSize = new System.Drawing.Size(900, 500);
            this.Controls.Add(this.reportPreview);
            this.Name = "ProjectTaskSummaryForm";
            this.Text = "Project Task Summary";
        }

        private DevExpress.XtraReports.UI.ReportPreviewControl reportPreview;
    }
}
