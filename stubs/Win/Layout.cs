// Stand-in for DevExpress.ExpressApp.Layout; written for WINAPP; not the vendor's code.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Layout
{
    /// <summary>Lays out a detail view's items in one column: a caption at the left of each
    /// control, the control stretched over the rest of the width, in the order given.</summary>
    public class LayoutManager
    {
        public const int CaptionWidth = 150;

        public Panel LayoutControls(IEnumerable<KeyValuePair<string, Control>> items, int width)
        {
            Panel panel = new Panel { AutoScroll = true, Dock = DockStyle.Fill, Width = width };
            int top = 8, controlWidth = width - CaptionWidth - 32;
            foreach (KeyValuePair<string, Control> item in items)
            {
                panel.Controls.Add(new Label { Text = item.Key + ":", Location = new Point(8, top + 3), Width = CaptionWidth - 12, AutoEllipsis = true });
                Control control = item.Value;
                control.Location = new Point(CaptionWidth, top);
                control.Width = controlWidth;
                control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                panel.Controls.Add(control);
                top += control.Height + 6;
            }
            return panel;
        }
    }
}
