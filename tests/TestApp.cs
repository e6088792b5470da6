using System;
using System.IO;
using DevExpress.ExpressApp;
using WINAPP.Win;

namespace WINAPP.Tests
{
    /// <summary>
    /// The program's own application class over a data file of its own in the temp folder: set up,
    /// database updated as on a first start, and (by default) administrator logged on.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public readonly string FileName = Path.Combine(Path.GetTempPath(), "winapp-test-" + Guid.NewGuid().ToString("N") + ".xml");
        public readonly WINAPPWindowsFormsApplication Application;

        public TestApp(bool logon = true)
        {
            Application = Create();
            Application.Setup();
            Application.CheckCompatibility();
            if (logon) Application.Logon("administrator", "000000");
        }

        public WINAPPWindowsFormsApplication Create()
        {
            return new WINAPPWindowsFormsApplication { ConnectionString = "XpoProvider=XmlDataSet;Data Source=" + FileName };
        }

        public ObjectSpace NewObjectSpace() { return Application.CreateObjectSpace(); }

        public void Dispose()
        {
            UI.CloseAll();
            SecuritySystem.CurrentUser = null;
            File.Delete(FileName);
        }
    }
}
