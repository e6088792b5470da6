// Stand-in for the DevExpress.ExpressApp.Win main window; written for WINAPP; not the vendor's code.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>The navigation (one node per navigation group, one item per class the user may
    /// navigate to) at the left; the chosen class's root list view, in an object space of its own,
    /// at the right.</summary>
    public class MainForm : Form
    {
        readonly WinApplication application;
        readonly Panel content = new Panel { Name = "Content", Dock = DockStyle.Fill };

        public MainForm(WinApplication application)
        {
            this.application = application;
            Text = application.ApplicationName;
            Size = new Size(1100, 720);
            StartPosition = FormStartPosition.CenterScreen;
            Navigation = new TreeView { Name = "Navigation", Dock = DockStyle.Left, Width = 210, HideSelection = false };
            // The application's own groups first, then the framework's (users and roles, reports).
            foreach (IGrouping<string, Type> group in application.GetNavigationItems().OrderBy(g => g.All(t => t.Assembly == typeof(XafApplication).Assembly)))
            {
                TreeNode groupNode = Navigation.Nodes.Add(group.Key, group.Key);
                foreach (Type type in group) groupNode.Nodes.Add(new TreeNode(ViewInfo.Caption(type)) { Name = type.Name, Tag = type });
            }
            Navigation.ExpandAll();
            Navigation.AfterSelect += (s, e) =>
            {
                Type type = e.Node.Tag as Type;
                if (type != null && (CurrentListView == null || CurrentListView.View.ObjectType != type))
                    ViewActions.Guard(application, () => ShowListView(type));
            };
            Controls.Add(content);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(Navigation);
        }

        public TreeView Navigation { get; private set; }
        /// <summary>The root list view shown now, or null.</summary>
        public ListViewControl CurrentListView { get; private set; }

        /// <summary>Shows the class's root list view (id &lt;Class&gt;_ListView) in a new object space,
        /// in place of the one shown before.</summary>
        public ListViewControl ShowListView(Type type)
        {
            if (CurrentListView != null)
            {
                content.Controls.Remove(CurrentListView);
                CurrentListView.Dispose();
                CurrentListView = null;
            }
            ObjectSpace objectSpace = application.CreateObjectSpace();
            CurrentListView = new ListViewControl(application, new ListView(new CollectionSource(objectSpace, type), true), null) { Dock = DockStyle.Fill };
            content.Controls.Add(CurrentListView);
            Navigation.SelectedNode = Navigation.Nodes.Find(type.Name, true).FirstOrDefault(n => type.Equals(n.Tag));
            return CurrentListView;
        }
    }
}
