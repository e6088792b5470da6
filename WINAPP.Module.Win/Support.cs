/*
 * Adds a Support action, available in any view, whose items either open web pages through the
 * shell or show an About box built from a license file. The constructor creates the action in
 * InitializeComponent, registers it, then appends five items. Execute dispatches on the item
 * caption, so the captions set there and the switch labels must match. The About path reads the
 * file, passes its first line to mySecurity.decryptIT keyed by the application name, and shows
 * part of the result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Win.Editors;
using System.Windows.Forms;
using System.Reflection;


namespace WINAPP.Module.Win
{
    public class Support : ViewController
    {
        ChoiceActionItem choiceActionHomePage;
        ChoiceActionItem choiceActionDocsPage;
        ChoiceActionItem choiceActionStorePage;
        ChoiceActionItem choiceActionCustomerPage;
        ChoiceActionItem choiceActionAbout;

        private System.ComponentModel.IContainer components;

        public Support()
        {
            // InitializeComponent must run first, because it creates singleChoiceActionSupport,
            // which the item additions below rely on.
            InitializeComponent();
            RegisterActions(components);

            choiceActionHomePage = new ChoiceActionItem();
            choiceActionHomePage.Caption = "Our Website";
            choiceActionHomePage.ImageName = "BO_Localization";
            singleChoiceActionSupport.Items.Add(choiceActionHomePage);

            choiceActionDocsPage = new ChoiceActionItem();
            choiceActionDocsPage.Caption = "Online Documentation";
            choiceActionDocsPage.ImageName = "BO_Contract";
            singleChoiceActionSupport.Items.Add(choiceActionDocsPage);

            choiceActionStorePage = new ChoiceActionItem();
            choiceActionStorePage.Caption = "Online Store";
            choiceActionStorePage.ImageName = "BO_Order";
            singleChoiceActionSupport.Items.Add(choiceActionStorePage);

            choiceActionCustomerPage = new ChoiceActionItem();
            choiceActionCustomerPage.Caption = "Customer Service Login";
            choiceActionCustomerPage.ImageName = "BO_MyDetails";
            singleChoiceActionSupport.Items.Add(choiceActionCustomerPage);

            choiceActionAbout = new ChoiceActionItem();
            choiceActionAbout.Caption = "About";
            choiceActionAbout.ImageName = "Action_AboutInfo";
            singleChoiceActionSupport.Items.Add(choiceActionAbout);
        }
        private void singleChoiceActionSupport_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // A caption with no matching case falls through, and nothing happens.
            switch (e.SelectedChoiceActionItem.Caption)
            {
                case "Our Website":
                    OpenWebsite("http://www.vendor.example"); break;
                case "Online Documentation":
                    OpenWebsite("http://docs.vendor.example"); break;
                case "Online Store":
                    OpenWebsite("http://www.vendor.example/store"); break;
                case "Customer Service Login":
                    OpenWebsite("http://customer.vendor.example"); break;
                case "About":
                    OpenAbout(); break;
            }
        }
        private void OpenWebsite(string websiteName)
        {
            try
            {
                // Process.Start hands the string to the shell; any failure, such as no registered
                // handler, is ignored, so the item simply does nothing.
                System.Diagnostics.Process.Start(websiteName);
            }
            catch
            {

            }
        }
        private void OpenAbout()
        {


            // The path is relative, so the file is looked up in the process's current working
            // directory.
            string licenseFilePath = "license.config";

            mySecurity ms = new mySecurity();
            string trialMessage = "This program is for trial only. Please purchase the license to use for production from our website http://www.vendor.example.";

            try
            {
                // A missing file or an empty first line shows the trial notice. The outer catch
                // absorbs any exception without showing a message.
                if (File.Exists(licenseFilePath))
                {
                    StreamReader sr = null;
                    sr = new StreamReader(licenseFilePath);


                    string data = sr.ReadLine();

                    // If the file has no lines, ReadLine returns null and this Length access
                    // throws, which ends the method silently through the catch.
                    if (data.Length > 0)
                    {
                        string aboutMessage;

                        short ctr = 0; List<string> dCtx = new List<string>();

                        StringReader sre = null;


                        // The application name is the key, so the same file decodes differently
                        // under another ApplicationName.
                        string pD = ms.decryptIT(Application.ApplicationName, data);
                        sre = new StringReader(pD);


                        string dCt = null;
                        // This loop splits the decoded text into lines and counts them in ctr.
                        while ((dCt = sre.ReadLine()) != null)
                        {
                            dCtx.Add(dCt);
                            ctr++;
                        }

                        // Only exactly ten lines produce a message: the first line, a blank line,
                        // then the second and third lines. Any other count shows nothing.
                        if (ctr == 10)
                        {

                            aboutMessage = dCtx[0] + "\n\n"
                                            + dCtx[1] + "\n" + dCtx[2];


                            MessageBox.Show(aboutMessage, "About " + Application.ApplicationName);

                        }
                    }
                    else
                    {
                        MessageBox.Show(trialMessage, "About " + Application.ApplicationName);
                    }


                }
                else
                {
                    MessageBox.Show(trialMessage, "About " + Application.ApplicationName);
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Disposing the container also disposes the Support action it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.singleChoiceActionSupport = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
            // 
            // singleChoiceActionSupport
            // 
            this.singleChoiceActionSupport.Caption = "Support";
            this.singleChoiceActionSupport.Category = "";
            this.singleChoiceActionSupport.ConfirmationMessage = null;
            this.singleChoiceActionSupport.EmptyItemsBehavior = DevExpress.ExpressApp.Actions.EmptyItemsBehavior.None;
            this.singleChoiceActionSupport.Id = "singleChoiceActionSupport";
            this.singleChoiceActionSupport.ImageName = "dialogquestion";
            this.singleChoiceActionSupport.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
            this.singleChoiceActionSupport.Shortcut = null;
            this.singleChoiceActionSupport.Tag = null;
            this.singleChoiceActionSupport.TargetObjectsCriteria = null;
            this.singleChoiceActionSupport.TargetViewId = null;
            this.singleChoiceActionSupport.TargetViewNesting = DevExpress.ExpressApp.Nesting.Any;
            this.singleChoiceActionSupport.ToolTip = "MelnoVel Support";
            this.singleChoiceActionSupport.TypeOfView = null;
            this.singleChoiceActionSupport.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.singleChoiceActionSupport_Execute);

        }

        #endregion

        private SingleChoiceAction singleChoiceActionSupport;

    }

    class mySecurity
    {

        /// <summary>
        /// Each three-character group of the input is parsed as a decimal number, and the code of
        /// key character i % 10 is subtracted from it to give one output character. The key is sKey
        /// followed by 32 fixed characters, so only its first ten characters take part, and a name
        /// shorter than ten lets some fixed characters take part too. For example, a key character
        /// with code 65 at position 0 turns the group "172" into code 107, which is 'k'. A
        /// non-numeric group makes Convert.ToInt16 throw.
        /// </summary>
        public string decryptIT(string sKey, string encryptedtext)
        {

            string MainKey = sKey + "12345678901234567890123456789012";
            // The integer division happens before the conversion to double, so 10 input characters
            // give 3 groups and the trailing partial group is ignored.
            double nME = encryptedtext.Length / 3;
            short nMEX = (short)Math.Floor(nME);
            string pText = "";

            for (int i = 0; i < nMEX; i++)
            {
                Convert.ToInt16(encryptedtext.Substring(i, 3));
                double mChar = (i % 10);
                short mNum = (short)Math.Floor(mChar);
                string rChar = MainKey.Substring(mNum, 1);
                int nHead = i * 3;
                short nHeadNum = Convert.ToInt16(encryptedtext.Substring(nHead, 3));
                // MainKey always has at least 32 characters because of the fixed suffix, so this
                // Substring does not go out of range. Encoding.ASCII turns any non-ASCII character
                // of the name into code 63.
                byte[] TD = Encoding.ASCII.GetBytes(MainKey.Substring(0, 32));
                int dT = nHeadNum - (TD[mNum]);
                pText = pText + (char)dT;
            }


            return pText;
        }
    }
}
