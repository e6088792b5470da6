namespace WINAPP.Module
{
	partial class FilteringProjectManagerController
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.FilteringProjectManagerAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
			// 
			// FilteringProjectManagerAction
			// 
			this.FilteringProjectManagerAction.Caption = "Filtering Project Manager";
			this.FilteringProjectManagerAction.ConfirmationMessage = null;
			this.FilteringProjectManagerAction.Id = "FilteringProjectManagerAction";
			this.FilteringProjectManagerAction.ImageName = null;
			this.FilteringProjectManagerAction.Shortcut = null;
			this.FilteringProjectManagerAction.Tag = null;
			this.FilteringProjectManagerAction.TargetObjectsCriteria = null;
			this.FilteringProjectManagerAction.TargetViewId = null;
			this.FilteringProjectManagerAction.ToolTip = null;
			this.FilteringProjectManagerAction.TypeOfView = null;
			this.FilteringProjectManagerAction.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.FilteringProjectManagerAction_Execute);
			// 
			// FilteringProjectManagerController
			// 
			this.TargetViewId = "ProjectManager_ListView";
			this.Activated += new System.EventHandler(this.FilteringProjectManagerController_Activated);
		}

		private DevExpress.ExpressApp.Actions.SingleChoiceAction FilteringProjectManagerAction;
	}
}
