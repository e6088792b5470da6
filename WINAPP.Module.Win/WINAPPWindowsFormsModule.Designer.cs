namespace WINAPP.Module.Win
{
    partial class WINAPPWindowsFormsModule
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
            //
            // WINAPPWindowsFormsModule
            //
            this.RequiredModuleTypes.Add(typeof(WINAPP.Module.WINAPPModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule));
        }
    }
}
