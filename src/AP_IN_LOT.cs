/*
 * Builds a fixed-size lot dialog: four labelled inputs stacked top-down in one panel, then OK and
 * Cancel. It keeps no state beyond its controls, so whoever opens it reads T_ID, the two dates and
 * T_DESC back once it closes with OK.
 */
using System.Windows.Forms;

namespace Lib1
{
    /// <summary>Adds or edits a lot number: its name (T_ID, whose Tag holds the lot id, 0 for a new lot), dates and description.</summary>
    public class AP_IN_LOT : Form
    {
        internal TextBox T_ID = new TextBox { Width = 200 };
        internal DateTimePicker D_DATE = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 200 };
        internal DateTimePicker D_EXPIRY = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 200 };
        internal TextBox T_DESC = new TextBox { Width = 200 };

        public AP_IN_LOT()
        {
            var l_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            FormLayout.Field(l_panel, "Lot Number", T_ID);
            FormLayout.Field(l_panel, "Date", D_DATE);
            FormLayout.Field(l_panel, "Expiry", D_EXPIRY);
            FormLayout.Field(l_panel, "Description", T_DESC);
            // Each button carries a DialogResult, so a click closes a modal showing with that
            // result without any handler; AcceptButton and CancelButton map Enter and Esc to the
            // same two.
            var l_ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var l_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            l_panel.Controls.Add(l_ok);
            l_panel.Controls.Add(l_cancel);
            Controls.Add(l_panel);
            AcceptButton = l_ok;
            CancelButton = l_cancel;
            Width = 260;
            Height = 330;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
