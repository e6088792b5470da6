namespace WINAPP.Module.Win {
    partial class StandardReport {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;



        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.singleChoiceActionReport = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
            // 
            // singleChoiceActionReport
            // 
            this.singleChoiceActionReport.Caption = "Standard Reports";
            this.singleChoiceActionReport.ConfirmationMessage = null;
            this.singleChoiceActionReport.EmptyItemsBehavior = DevExpress.ExpressApp.Actions.EmptyItemsBehavior.None;
            this.singleChoiceActionReport.Id = "singleChoiceActionReport";
            this.singleChoiceActionReport.ImageName = "Action_Export_Chart";
            this.singleChoiceActionReport.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
            this.singleChoiceActionReport.Shortcut = null;
            this.singleChoiceActionReport.Tag = null;
            this.singleChoiceActionReport.TargetObjectsCriteria = null;
            this.singleChoiceActionReport.TargetViewId = null;
            this.singleChoiceActionReport.TargetViewNesting = DevExpress.ExpressApp.Nesting.Any;
            this.singleChoiceActionReport.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
            this.singleChoiceActionReport.ToolTip = "Standard Reports";
            this.singleChoiceActionReport.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
            this.singleChoiceActionReport.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.singleChoiceActionReport_Execute);

        }

        #endregion

        private DevExpress.ExpressApp.Actions.SingleChoiceAction singleChoiceActionReport;

    }
}
