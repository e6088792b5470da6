// Stand-in for the DevExpress.ExpressApp.Win main window; written for WINAPP; not the vendor's code.
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win
{
    public class MainForm : Form
    {
        public MainForm(WinApplication application)
        {
            Text = application.ApplicationName;
        }
    }
}
