using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace WINAPP.Win
{
    static class Program
    {
        /// <summary>
        /// Reads the connection string from App.config, with the data file beside the program, sets
        /// the application up and starts it.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            WINAPPWindowsFormsApplication winApplication = new WINAPPWindowsFormsApplication();
            winApplication.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            try
            {
                winApplication.Setup();
                winApplication.Start();
            }
            catch (Exception e)
            {
                winApplication.HandleException(e);
            }
        }
    }
}
