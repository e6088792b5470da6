namespace WINAPP.Win
{
    partial class WINAPPWindowsFormsApplication
    {
        private void InitializeComponent()
        {
            this.ApplicationName = "WINAPP";
            this.Modules.Add(new DevExpress.ExpressApp.SystemModule.SystemModule());
            this.Modules.Add(new DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule());
            this.Modules.Add(new DevExpress.ExpressApp.Reports.ReportsModule());
            this.Modules.Add(new WINAPP.Module.WINAPPModule());
            this.Modules.Add(new WINAPP.Module.Win.WINAPPWindowsFormsModule());
            this.Security = new DevExpress.ExpressApp.Security.SecurityComplex(typeof(DevExpress.Persistent.BaseImpl.User),
                typeof(DevExpress.Persistent.BaseImpl.Role), new DevExpress.ExpressApp.Security.AuthenticationStandard(typeof(DevExpress.Persistent.BaseImpl.User)));
            this.DatabaseVersionMismatch += new System.EventHandler<DevExpress.ExpressApp.DatabaseVersionMismatchEventArgs>(this.WINAPPWindowsFormsApplication_DatabaseVersionMismatch);
        }
    }
}
