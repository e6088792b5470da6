using System;
using DevExpress.ExpressApp;

namespace WINAPP.Module.Win
{
    /// <summary>
    /// The Windows module: its assembly holds the Import Data, Standard Reports and Support
    /// controllers, the date property editor and this module's Updater.
    /// </summary>
    public sealed partial class WINAPPWindowsFormsModule : ModuleBase
    {
        public WINAPPWindowsFormsModule()
        {
            InitializeComponent();
        }
    }
}
