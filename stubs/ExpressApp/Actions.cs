// Stand-in for the DevExpress.ExpressApp actions, written for WINAPP from how the project calls
// them; not the vendor's code.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.ExpressApp.Actions
{
    public abstract class ActionBase : Component
    {
        protected ActionBase(IContainer container) { container.Add(this); }
        public Controller Controller { get; internal set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ConfirmationMessage { get; set; }
        public string Id { get; set; }
        public string ImageName { get; set; }
        public string Shortcut { get; set; }
        public object Tag { get; set; }
        public string TargetObjectsCriteria { get; set; }
        public string TargetViewId { get; set; }
        public string ToolTip { get; set; }
        public Type TypeOfView { get; set; }
        public ViewType TargetViewType { get; set; }
        public Nesting TargetViewNesting { get; set; }

        /// <summary>Whether the action shows in this view: its view type, nesting and id fit.</summary>
        public bool FitsView(View view)
        {
            return (TypeOfView == null || TypeOfView.IsInstanceOfType(view))
                && (TargetViewType == ViewType.Any || (TargetViewType == ViewType.ListView) == (view is ListView))
                && (TargetViewNesting == Nesting.Any || (TargetViewNesting == Nesting.Root) == view.IsRoot)
                && (string.IsNullOrEmpty(TargetViewId) || TargetViewId == view.Id);
        }
    }

    public enum EmptyItemsBehavior { None, Deactivate, Disable }
    public enum SingleChoiceActionItemType { ItemIsMode, ItemIsOperation }

    public class ChoiceActionItem
    {
        public ChoiceActionItem() { }
        public ChoiceActionItem(string caption, object data)
        {
            Caption = caption;
            Data = data;
        }
        public string Caption { get; set; }
        public string ImageName { get; set; }
        public object Data { get; set; }
        public override string ToString() { return Caption; }
    }

    public class SingleChoiceActionExecuteEventArgs : EventArgs
    {
        public SingleChoiceActionExecuteEventArgs(ChoiceActionItem selectedChoiceActionItem) { SelectedChoiceActionItem = selectedChoiceActionItem; }
        public ChoiceActionItem SelectedChoiceActionItem { get; private set; }
    }

    public delegate void SingleChoiceActionExecuteEventHandler(object sender, SingleChoiceActionExecuteEventArgs e);

    /// <summary>An action with a list of items; choosing one raises Execute with it.</summary>
    public class SingleChoiceAction : ActionBase
    {
        readonly Collection<ChoiceActionItem> items = new Collection<ChoiceActionItem>();
        public SingleChoiceAction(IContainer container) : base(container) { }
        public Collection<ChoiceActionItem> Items { get { return items; } }
        public EmptyItemsBehavior EmptyItemsBehavior { get; set; }
        public SingleChoiceActionItemType ItemType { get; set; }
        /// <summary>The marked item (for ItemIsMode actions), or -1.</summary>
        public int SelectedIndex { get; set; }
        public ChoiceActionItem SelectedItem { get { return SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null; } }
        public event SingleChoiceActionExecuteEventHandler Execute;

        /// <summary>
        /// This stub raises Execute directly. DevExpress actions also raise Executing, which a
        /// handler can cancel, before Execute and Executed after it; handlers of those events never
        /// run here.
        /// </summary>
        public void DoExecute(ChoiceActionItem item)
        {
            if (ItemType == SingleChoiceActionItemType.ItemIsMode) SelectedIndex = items.IndexOf(item);
            if (Execute != null) Execute(this, new SingleChoiceActionExecuteEventArgs(item));
        }
    }
}
