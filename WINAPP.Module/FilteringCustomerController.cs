/*
 * Adds a drop-down action to the Customer list view that applies one stored FilteringCustomer
 * criterion at a time. Its items are rebuilt from the database each time the controller activates.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;

namespace WINAPP.Module {
    public class FilteringCustomerController : ViewController {
		private System.ComponentModel.IContainer components;
		private SingleChoiceAction FilteringCustomerAction;
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.FilteringCustomerAction = new SingleChoiceAction(this.components);
			this.FilteringCustomerAction.Caption = "Filtering Customer";
			this.FilteringCustomerAction.ConfirmationMessage = null;
			this.FilteringCustomerAction.Id = "FilteringCustomerAction";
			this.FilteringCustomerAction.ImageName = null;
			this.FilteringCustomerAction.Shortcut = null;
			this.FilteringCustomerAction.Tag = null;
			this.FilteringCustomerAction.TargetObjectsCriteria = null;
			this.FilteringCustomerAction.TargetViewId = null;
			this.FilteringCustomerAction.ToolTip = null;
			this.FilteringCustomerAction.TypeOfView = null;
			this.FilteringCustomerAction.Execute += new SingleChoiceActionExecuteEventHandler(this.FilteringCustomerAction_Execute);
			this.TargetViewId = "Customer_ListView";
			this.Activated += new EventHandler(this.FilteringCustomerController_Activated);
		}
        public FilteringCustomerController() {
            InitializeComponent();
			// Registration must come after InitializeComponent, which creates the container that
			// holds the action.
			RegisterActions(components);
        }
		private void FilteringCustomerController_Activated(object sender, EventArgs e) {
			FilteringCustomerAction.Items.Clear();
			FilteringCustomerAction.Items.Add(new ChoiceActionItem("-- ALL --", null));
			// The cast holds because TargetViewId limits the controller to Customer_ListView. Each
			// stored filter becomes an item whose Data is its criterion string.
			foreach(FilteringCustomer item in ((ListView)View).ObjectSpace.GetObjects<FilteringCustomer>()) {
				FilteringCustomerAction.Items.Add(new ChoiceActionItem(item.Description, item.Criterion));
			}
			FilteringCustomerAction.SelectedIndex = 0;
		}
		/// <summary>
		/// Clearing first removes every entry in the collection source's criteria. Only the chosen
		/// item's parsed criterion, keyed by its caption, stays applied.
		/// </summary>
		private void FilteringCustomerAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e) {
			((ListView)View).CollectionSource.Criteria.Clear();
			((ListView)View).CollectionSource.Criteria[e.SelectedChoiceActionItem.Caption] = 
				CriteriaEditorHelper.GetCriteriaOperator(e.SelectedChoiceActionItem.Data as string, typeof(Customer), View.ObjectSpace);
		}
   } 
}
