/*
 * Gives the Project list view a single-choice action whose items are the stored FilteringProject
 * records. A leading -- ALL -- entry carries no criterion.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;

namespace WINAPP.Module {
    public class FilteringProjectController : ViewController {
		private System.ComponentModel.IContainer components;
		private SingleChoiceAction FilteringProjectAction;
        public FilteringProjectController() {
            InitializeComponent();
			// InitializeComponent must run first, because it fills the container that
			// RegisterActions reads.
			RegisterActions(components);
        }
		private void FilteringProjectController_Activated(object sender, EventArgs e) {
			FilteringProjectAction.Items.Clear();
			// The item list is cleared and rebuilt on every activation, so newly stored
			// FilteringProject records appear the next time the view activates. The selection
			// returns to the first entry.
			FilteringProjectAction.Items.Add(new ChoiceActionItem("-- ALL --", null));
			foreach(FilteringProject item in ((ListView)View).ObjectSpace.GetObjects<FilteringProject>()) {
				FilteringProjectAction.Items.Add(new ChoiceActionItem(item.Description, item.Criterion));
			}
			FilteringProjectAction.SelectedIndex = 0;
		}
		/// <summary>
		/// The criterion string is parsed against the Project type in the view's object space. The
		/// result replaces all existing collection-source criteria.
		/// </summary>
		private void FilteringProjectAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e) {
			((ListView)View).CollectionSource.Criteria.Clear();
			((ListView)View).CollectionSource.Criteria[e.SelectedChoiceActionItem.Caption] = 
				CriteriaEditorHelper.GetCriteriaOperator(e.SelectedChoiceActionItem.Data as string, typeof(Project), View.ObjectSpace);
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.FilteringProjectAction = new SingleChoiceAction(this.components);
			this.FilteringProjectAction.Caption = "Filtering Project";
			this.FilteringProjectAction.ConfirmationMessage = null;
			this.FilteringProjectAction.Id = "FilteringProjectAction";
			this.FilteringProjectAction.ImageName = null;
			this.FilteringProjectAction.Shortcut = null;
			this.FilteringProjectAction.Tag = null;
			this.FilteringProjectAction.TargetObjectsCriteria = null;
			this.FilteringProjectAction.TargetViewId = null;
			this.FilteringProjectAction.ToolTip = null;
			this.FilteringProjectAction.TypeOfView = null;
			this.FilteringProjectAction.Execute += new SingleChoiceActionExecuteEventHandler(this.FilteringProjectAction_Execute);
			this.TargetViewId = "Project_ListView";
			this.Activated += new EventHandler(this.FilteringProjectController_Activated);
		}
   } 
}
