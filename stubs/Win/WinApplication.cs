// Stand-in for the DevExpress.ExpressApp.Win application: it updates the database when needed,
// shows the logon form, then the main window. Written for WINAPP from how the project's start
// uses it; not the vendor's code.
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp.Security;

namespace DevExpress.ExpressApp.Win
{
    public class WinApplication : XafApplication
    {
        /// <summary>The main window, once the user has logged on.</summary>
        public Form MainForm { get; private set; }

        /// <summary>Sets up when needed, updates the database on a version mismatch, asks for a
        /// logon and runs the main window until it closes. Cancel at the logon ends the program.</summary>
        public void Start()
        {
            if (DataLayer == null) Setup();
            CheckCompatibility();
            using (LogonForm logon = new LogonForm(this))
                if (logon.ShowDialog() != DialogResult.OK) return;
            MainForm = new MainForm(this);
            System.Windows.Forms.Application.Run(MainForm);
        }

        public void HandleException(Exception exception)
        {
            MessageBox.Show(exception.Message, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>User name, password, Log On and Cancel. A refused logon shows a message and keeps the form.</summary>
    public class LogonForm : Form
    {
        public LogonForm(WinApplication application)
        {
            Text = "Logon - " + application.ApplicationName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(320, 130);
            TextBox userName = new TextBox { Name = "UserName", Left = 110, Top = 15, Width = 190 };
            TextBox password = new TextBox { Name = "Password", Left = 110, Top = 45, Width = 190, UseSystemPasswordChar = true };
            Button logOn = new Button { Name = "LogOn", Text = "Log On", Left = 110, Top = 85, Width = 90 };
            Button cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 210, Top = 85, Width = 90, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] {
                new Label { Text = "User Name:", Left = 15, Top = 18, Width = 90 }, userName,
                new Label { Text = "Password:", Left = 15, Top = 48, Width = 90 }, password, logOn, cancel });
            AcceptButton = logOn;
            CancelButton = cancel;
            logOn.Click += (s, e) =>
            {
                try
                {
                    application.Logon(userName.Text, password.Text);
                    DialogResult = DialogResult.OK;
                }
                catch (AuthenticationException ex)
                {
                    MessageBox.Show(ex.Message, Text);
                    password.Text = "";
                }
            };
        }
    }
}
