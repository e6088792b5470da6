// Stand-in for the DevExpress.ExpressApp.Win list view host (a grid with its toolbar) and for
// how the host shows the controllers' actions; written for WINAPP; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>Creates a view's controllers and shows the actions of the active ones that fit the view.</summary>
    public static class ViewActions
    {
        public static IList<ViewController> CreateControllers(WinApplication application, View view, ToolStrip toolbar)
        {
            IList<ViewController> controllers = application.CreateControllers(view);
            // This stub gives a toolbar button only to SingleChoiceAction instances of the active
            // controllers; XAF also shows a view's simple, parametrized and popup-window actions.
            foreach (ViewController controller in controllers.Where(c => c.Active))
                foreach (SingleChoiceAction action in controller.Actions.OfType<SingleChoiceAction>().Where(a => a.FitsView(view)))
                {
                    ToolStripDropDownButton button = new ToolStripDropDownButton(action.Caption) { Name = action.Caption };
                    FillItems(application, action, button);
                    button.DropDownOpening += (s, e) => FillItems(application, action, button);
                    toolbar.Items.Add(button);
                }
            return controllers;
        }

        /// <summary>One menu item per action item; ItemIsMode shows the selected item checked.
        /// Choosing an item runs it; an exception goes to HandleException.</summary>
        static void FillItems(WinApplication application, SingleChoiceAction action, ToolStripDropDownButton button)
        {
            bool mode = action.ItemType == SingleChoiceActionItemType.ItemIsMode;
            button.DropDownItems.Clear();
            foreach (ChoiceActionItem item in action.Items.ToList())
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption) { Name = item.Caption, Tag = item, Checked = mode && item == action.SelectedItem };
                menuItem.Click += (s, e) =>
                {
                    try { action.DoExecute(item); }
                    catch (Exception ex) { application.HandleException(ex); }
                    foreach (ToolStripMenuItem other in button.DropDownItems.OfType<ToolStripMenuItem>())
                        other.Checked = mode && other.Tag == action.SelectedItem;
                };
                button.DropDownItems.Add(menuItem);
            }
        }

        public static void DisposeControllers(IList<ViewController> controllers)
        {
            foreach (ViewController controller in controllers)
            {
                controller.Deactivate();
                controller.Dispose();
            }
        }

        /// <summary>A toolbar button named after its caption that runs the command through Guard.</summary>
        public static void AddButton(WinApplication application, ToolStrip toolbar, string caption, Action command)
        {
            toolbar.Items.Add(new ToolStripButton(caption, null, (s, e) => Guard(application, command)) { Name = caption });
        }

        /// <summary>Runs a user command; an exception goes to HandleException.</summary>
        public static void Guard(WinApplication application, Action command)
        {
            try { command(); }
            catch (Exception ex) { application.HandleException(ex); }
        }
    }

    /// <summary>A list view: a read-only grid of the view's objects and a toolbar. A root list has
    /// New, Open, Delete and Refresh, each record opening in its own window and object space; a
    /// nested list (a collection in a detail view) works in its owner's object space, with New,
    /// Open and Delete for one-to-many and Link and Unlink for many-to-many. Then come the actions.</summary>
    public class ListViewControl : UserControl
    {
        readonly WinApplication application;
        readonly DetailViewForm owner;
        readonly IList<PropertyInfo> columns;

        /// <summary>A root list view when owner is null, else a nested one in the owner's detail view.</summary>
        public ListViewControl(WinApplication application, ListView view, DetailViewForm owner)
        {
            this.application = application;
            this.owner = owner;
            View = view;
            columns = ViewInfo.ListColumns(view.ObjectType);
            Toolbar = new ToolStrip { Name = "Toolbar", GripStyle = ToolStripGripStyle.Hidden, ShowItemToolTips = false };
            Grid = new DataGridView
            {
                Name = "Grid", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = SystemColors.Window
            };
            foreach (PropertyInfo column in columns) Grid.Columns.Add(column.Name, new ModelMemberViewItem(column).Caption);
            Controls.Add(Grid);
            Controls.Add(Toolbar);

            Type type = view.ObjectType;
            bool manyToMany = IsNested && ((PropertyCollectionSource)view.CollectionSource).Collection.IsManyToMany;
            bool ownerEditable = !IsNested || owner.Editable;
            if (!manyToMany)
            {
                if (ownerEditable && SecuritySystem.IsGranted(type, ObjectAccess.Create)) AddButton("New", New);
                AddButton("Open", Open);
                if (ownerEditable && SecuritySystem.IsGranted(type, ObjectAccess.Delete)) AddButton("Delete", Delete);
            }
            else if (ownerEditable)
            {
                AddButton("Link", Link);
                AddButton("Unlink", Unlink);
            }
            if (!IsNested) AddButton("Refresh", () => View.ObjectSpace.Refresh());
            Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && !manyToMany) ViewActions.Guard(application, Open); };
            Grid.SelectionChanged += (s, e) => View.CurrentObject = SelectedObjects.FirstOrDefault();
            view.CollectionSource.CriteriaApplied += OnDataChanged;
            view.ObjectSpace.Refreshed += OnDataChanged;
            Reload();
            Controllers = ViewActions.CreateControllers(application, view, Toolbar);
        }

        public ListView View { get; private set; }
        public IList<ViewController> Controllers { get; private set; }
        public DataGridView Grid { get; private set; }
        public ToolStrip Toolbar { get; private set; }
        public bool IsNested { get { return owner != null; } }
        public IList<object> SelectedObjects { get { return Grid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => r.Tag).ToList(); } }

        /// <summary>Reads the view's objects again into the grid.</summary>
        public void Reload()
        {
            Grid.Rows.Clear();
            foreach (object obj in View.CollectionSource.GetObjects())
            {
                DataGridViewRow row = Grid.Rows[Grid.Rows.Add(columns.Select(c => (object)ViewInfo.Text(c.GetValue(obj, null), new ModelMemberViewItem(c))).ToArray())];
                row.Tag = obj;
            }
            Grid.ClearSelection();
            if (Grid.Rows.Count > 0) Grid.Rows[0].Selected = true;
        }

        void OnDataChanged(object sender, EventArgs e) { Reload(); }

        void AddButton(string caption, Action command) { ViewActions.AddButton(application, Toolbar, caption, command); }

        void New()
        {
            if (IsNested)
            {
                object created = View.ObjectSpace.CreateObject(View.ObjectType);
                ((PropertyCollectionSource)View.CollectionSource).Collection.Add(created);
                ShowNested(created, true);
                return;
            }
            ObjectSpace objectSpace = application.CreateObjectSpace();
            ShowDetail(new DetailViewForm(application, objectSpace, objectSpace.CreateObject(View.ObjectType), true, () => View.ObjectSpace.Refresh()));
        }

        void Open()
        {
            object selected = SelectedObjects.FirstOrDefault();
            if (selected == null) return;
            if (IsNested) { ShowNested(selected, false); return; }
            if (selected is ReportData) { ((ReportData)selected).LoadXtraReport(View.ObjectSpace).ShowPreview(); return; }
            ObjectSpace objectSpace = application.CreateObjectSpace();
            ShowDetail(new DetailViewForm(application, objectSpace, objectSpace.GetObject(selected), true, () => View.ObjectSpace.Refresh()));
        }

        /// <summary>Opens an element in the owner's object space; the owner's Save commits it. A new
        /// element closed without Save is dropped.</summary>
        void ShowNested(object element, bool isNew)
        {
            bool kept = !isNew;
            DetailViewForm detail = new DetailViewForm(application, View.ObjectSpace, element, false, () => { kept = true; AfterNestedChange(); });
            detail.FormClosed += (s, e) => ViewActions.Guard(application, () =>
            {
                if (!kept) View.ObjectSpace.Delete(element);
                AfterNestedChange();
            });
            ShowDetail(detail);
        }

        void AfterNestedChange()
        {
            if (!IsDisposed) owner.ReadEditors();
        }

        /// <summary>Shows the window over this one; a nested one a little below and right of its owner.</summary>
        void ShowDetail(DetailViewForm detail)
        {
            detail.Owner = FindForm();
            if (IsNested)
            {
                detail.StartPosition = FormStartPosition.Manual;
                detail.Location = detail.Owner.Location + new Size(30, 30);
            }
            detail.Show();
        }

        void Delete()
        {
            IList<object> selected = SelectedObjects;
            if (selected.Count == 0 || MessageBox.Show("Delete the selected record(s)?", application.ApplicationName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            if (IsNested)
            {
                foreach (object obj in selected) View.ObjectSpace.Delete(obj);
                View.ObjectSpace.SetModified(owner.View.CurrentObject);
                AfterNestedChange();
                return;
            }
            ObjectSpace objectSpace = application.CreateObjectSpace();
            foreach (object obj in selected) objectSpace.Delete(objectSpace.GetObject(obj));
            objectSpace.CommitChanges();
            View.ObjectSpace.Refresh();
        }

        /// <summary>Links objects of the element type that are not linked yet, picked in a dialog.</summary>
        void Link()
        {
            XPCollection collection = ((PropertyCollectionSource)View.CollectionSource).Collection;
            List<object> candidates = View.ObjectSpace.GetObjects(View.ObjectType, null).Where(o => !collection.Contains(o)).ToList();
            using (Form dialog = new Form { Name = "Link", Text = "Link " + ViewInfo.Caption(View.ObjectType), ClientSize = new Size(320, 300), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                ListBox list = new ListBox { Name = "Candidates", Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, DisplayMember = "Text" };
                list.Items.AddRange(candidates.Select(c => (object)new Editors.EditorChoice(c, ViewInfo.ObjectText(c))).ToArray());
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                Button cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                dialog.Controls.Add(list);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
                foreach (Editors.EditorChoice choice in list.SelectedItems) collection.Add(choice.Value);
            }
            View.ObjectSpace.SetModified(owner.View.CurrentObject);
            AfterNestedChange();
        }

        void Unlink()
        {
            XPCollection collection = ((PropertyCollectionSource)View.CollectionSource).Collection;
            foreach (object obj in SelectedObjects) collection.Remove(obj);
            View.ObjectSpace.SetModified(owner.View.CurrentObject);
            AfterNestedChange();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Controllers != null)
            {
                View.CollectionSource.CriteriaApplied -= OnDataChanged;
                View.ObjectSpace.Refreshed -= OnDataChanged;
                ViewActions.DisposeControllers(Controllers);
                View.Dispose();
                if (!IsNested) View.ObjectSpace.Dispose();
                Controllers = null;
            }
            base.Dispose(disposing);
        }
    }
}
