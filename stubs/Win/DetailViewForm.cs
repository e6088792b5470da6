// Stand-in for the DevExpress.ExpressApp.Win detail view window; written for WINAPP; not the
// vendor's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>One record in a window: an editor per member (a nested list per collection), and
    /// Save, Save and Close, Close, Delete and the actions of the active controllers. A window with
    /// its own object space commits on Save; one opened from a nested list shares its owner's
    /// object space, and the owner's Save commits. [ImmediatePostData] members are written as soon
    /// as their editor changes, then every editor reads again; the others are written on Save.</summary>
    public class DetailViewForm : Form
    {
        readonly WinApplication application;
        readonly bool commits;
        readonly Action saved;
        readonly List<PropertyEditor> editors = new List<PropertyEditor>();
        readonly List<ListViewControl> nestedLists = new List<ListViewControl>();
        bool reading, closing;

        /// <summary>commits: whether Save commits the object space (and Close drops it); saved runs
        /// after each save or delete.</summary>
        public DetailViewForm(WinApplication application, ObjectSpace objectSpace, object obj, bool commits, Action saved)
        {
            this.application = application;
            this.commits = commits;
            this.saved = saved;
            Type type = obj.GetType();
            View = new DetailView(objectSpace, obj, true);
            Editable = SecuritySystem.IsGranted(type, ObjectAccess.Write);
            Width = 760;
            Height = 680;
            StartPosition = FormStartPosition.CenterScreen;
            Toolbar = new ToolStrip { Name = "Toolbar", GripStyle = ToolStripGripStyle.Hidden, ShowItemToolTips = false };
            if (Editable)
            {
                AddButton("Save", () => Save());
                AddButton("Save and Close", () => { if (Save()) Close(); });
            }
            AddButton("Close", Close);
            if (SecuritySystem.IsGranted(type, ObjectAccess.Delete)) AddButton("Delete", Delete);

            List<KeyValuePair<string, Control>> items = new List<KeyValuePair<string, Control>>();
            foreach (PropertyInfo property in ViewInfo.Members(type))
            {
                string caption = new Model.ModelMemberViewItem(property).Caption;
                if (typeof(XPCollection).IsAssignableFrom(property.PropertyType))
                {
                    XPCollection collection = (XPCollection)property.GetValue(obj, null);
                    ListView nestedView = new ListView(new PropertyCollectionSource(objectSpace, collection.ObjectClassInfo, obj, property.Name), false);
                    ListViewControl nested = new ListViewControl(application, nestedView, this) { Name = property.Name, Height = 180 };
                    nestedLists.Add(nested);
                    items.Add(new KeyValuePair<string, Control>(caption, nested));
                    continue;
                }
                PropertyEditor editor = PropertyEditorFactory.Create(application, objectSpace, type, property);
                if (editor == null) continue;
                editor.CurrentObject = obj;
                editor.AllowEdit = Editable && editor.Model.AllowEdit;
                editor.Control.Name = property.Name;
                editor.ValueChanged += OnEditorValueChanged;
                editors.Add(editor);
                items.Add(new KeyValuePair<string, Control>(caption, editor.Control));
            }
            Controls.Add(new LayoutManager().LayoutControls(items, ClientSize.Width));
            Controls.Add(Toolbar);
            ReadEditors(true);
            Controllers = ViewActions.CreateControllers(application, View, Toolbar);
            FormClosing += (s, e) => closing = true;
        }

        public DetailView View { get; private set; }
        public IList<ViewController> Controllers { get; private set; }
        public ToolStrip Toolbar { get; private set; }
        public IList<PropertyEditor> Editors { get { return editors; } }
        public IList<ListViewControl> NestedLists { get { return nestedLists; } }
        /// <summary>Whether the user may change the record (Write permission on its class).</summary>
        public bool Editable { get; private set; }

        /// <summary>Every editor reads its member again (except one the user changed and that is not
        /// written yet), the reference drop-downs their candidates, and the nested lists their objects.</summary>
        public void ReadEditors() { ReadEditors(false); }

        void ReadEditors(bool all)
        {
            reading = true;
            try
            {
                foreach (PropertyEditor editor in editors.Where(e => all || !IsPending(e))) editor.ReadValue();
            }
            finally { reading = false; }
            foreach (ListViewControl nested in nestedLists) nested.Reload();
            Text = ViewInfo.Caption(View.ObjectType) + " - " + ViewInfo.ObjectText(View.CurrentObject);
        }

        static bool IsPending(PropertyEditor editor)
        {
            try { return editor.AllowEdit && editor.IsModified; }
            catch (FormatException) { return true; }
        }

        void OnEditorValueChanged(object sender, EventArgs e)
        {
            PropertyEditor editor = (PropertyEditor)sender;
            if (reading || closing || !editor.Model.ImmediatePostData || !IsPending(editor)) return;
            try
            {
                editor.WriteValue();
                View.ObjectSpace.SetModified(View.CurrentObject);
            }
            catch (Exception ex) { application.HandleException(ex); }
            ReadEditors();
        }

        void AddButton(string caption, Action command) { ViewActions.AddButton(application, Toolbar, caption, command); }

        /// <summary>Writes the changed editors, then commits (in a window of its own). False when it failed.</summary>
        bool Save()
        {
            try
            {
                foreach (PropertyEditor editor in editors.Where(IsPending).ToList()) editor.WriteValue();
                View.ObjectSpace.SetModified(View.CurrentObject);
                if (commits) View.ObjectSpace.CommitChanges();
            }
            catch (Exception ex)
            {
                application.HandleException(ex);
                return false;
            }
            ReadEditors();
            if (saved != null) saved();
            return true;
        }

        void Delete()
        {
            if (MessageBox.Show("Delete this record?", application.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            View.ObjectSpace.Delete(View.CurrentObject);
            if (commits) View.ObjectSpace.CommitChanges();
            if (saved != null) saved();
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ViewActions.DisposeControllers(Controllers);
            View.Dispose();
            if (commits) View.ObjectSpace.Dispose();
            base.OnFormClosed(e);
        }
    }
}
