/*
 * Offers saved filter definitions as choices on the ProjectManager list view and narrows the list
 * to the chosen one. Each activation rebuilds the choices from stored FilteringProjectManager
 * objects. Executing a choice replaces the collection's criteria with that item's criterion,
 * parsed against ProjectManager.
 */
using System;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace WINAPP.Module
{
	public partial class FilteringProjectManagerController : ViewController
	{
		public FilteringProjectManagerController()
		{
            InitializeComponent();
            RegisterActions(components);           
		}

		private void FilteringProjectManagerController_Activated(object sender, EventArgs e) {

			// The list is cleared first so that repeated activations do not duplicate items. The
			// first item carries no criterion data.
			this.FilteringProjectManagerAction.Items.Clear(); 
			this.FilteringProjectManagerAction.Items.Add(new ChoiceActionItem("-- ALL --",null));
			
				foreach(FilteringProjectManager item in (this.View as ListView).ObjectSpace.GetObjects<FilteringProjectManager>(null))
				{
					this.FilteringProjectManagerAction.Items.Add(new ChoiceActionItem(item.Description, item.Criterion));
				}
			this.FilteringProjectManagerAction.SelectedIndex = 0; 
		}

           /// <summary>
           /// Only one filter applies at a time: all criteria are removed, then the parsed one is
           /// stored under the choice's caption as its key.
           /// </summary>
           private void FilteringProjectManagerAction_Execute(object sender, DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventArgs e) {
            (this.View as ListView).CollectionSource.Criteria.Clear();
            (this.View as ListView).CollectionSource.Criteria[e.SelectedChoiceActionItem.Caption] = CriteriaEditorHelper.GetCriteriaOperator(e.SelectedChoiceActionItem.Data as string, typeof(WINAPP.Module.ProjectManager), View.ObjectSpace);
        }

	}
}
