/*
 * Declares the application module; its constructor runs the designer setup that adds SystemModule
 * and BusinessClassLibraryCustomizationModule as required modules.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Reports;
using DevExpress.Persistent.BaseImpl;
using DevExpress.XtraReports.UI;

namespace WINAPP.Module {
    public sealed partial class WINAPPModule : ModuleBase {
        public WINAPPModule()
        {
            InitializeComponent();
        }
    }
}
