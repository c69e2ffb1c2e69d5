/*
 * A modal box for editing a multi-line description: the text passed in fills T_DESC, and T_DESC is
 * read back after OK.
 */
using System.Windows.Forms;

namespace CustomClass
{
    /// <summary>Edits a line's description in T_DESC; OK answers DialogResult.OK.</summary>
    public class DESC : Form
    {
        public TextBox T_DESC = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };

        public DESC(string description)
        {
            var l_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var l_ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var l_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            l_buttons.Controls.AddRange(new Control[] { l_cancel, l_ok });
            Controls.Add(T_DESC);
            Controls.Add(l_buttons);
            Text = "Description";
            Width = 420;
            Height = 260;
            StartPosition = FormStartPosition.CenterParent;
            // No AcceptButton is set, so Enter inserts a line break in the multiline box; only an
            // OK click answers OK, while Esc maps to Cancel.
            CancelButton = l_cancel;
            T_DESC.Text = description;
        }
    }
}
