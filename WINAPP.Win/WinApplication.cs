using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl;

namespace WINAPP.Win
{
    /// <summary>
    /// The WINAPP application: the framework's system, Windows and reports modules, the two WINAPP
    /// modules, and complex security with standard authentication over User and Role.
    /// </summary>
    public partial class WINAPPWindowsFormsApplication : WinApplication
    {
        public WINAPPWindowsFormsApplication()
        {
            InitializeComponent();
        }

        private void WINAPPWindowsFormsApplication_DatabaseVersionMismatch(object sender, DatabaseVersionMismatchEventArgs e)
        {
            e.Updater.Update();
            e.Handled = true;
        }
    }
}
