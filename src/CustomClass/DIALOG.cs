/*
 * Shows a read-only grid filled from a stored procedure and closes with OK on a chosen row, Yes
 * for Add New, or Cancel. Load reads Pro_ProcedureName, Pro_Param and Pro_AddNew, so they must be
 * set before the form is shown; the selection stays in dgv once it closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CustomClass
{
    /// <summary>
    /// A lookup: lists the rows of Pro_ProcedureName called with Pro_Param (P1, P2, ... in that
    /// order). OK answers DialogResult.OK on the selected row; Add New, shown when Pro_AddNew is
    /// set, answers DialogResult.Yes.
    /// </summary>
    public class DIALOG : Form
    {
        public bool Pro_AddNew;
        public string Pro_ProcedureName;
        public List<object> Pro_Param = new List<object>();
        public DataGridView dgv = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        /// <summary>
        /// Has no DialogResult of its own: MyChoose decides whether a click closes the form.
        /// </summary>
        private readonly Button BTN_OK = new Button { Text = "OK" };
        private readonly Button BTN_NEW = new Button { Text = "Add New", DialogResult = DialogResult.Yes };
        private readonly Button BTN_CANCEL = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public DIALOG()
        {
            var l_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            l_buttons.Controls.AddRange(new Control[] { BTN_CANCEL, BTN_OK, BTN_NEW });
            Controls.Add(dgv);
            Controls.Add(l_buttons);
            Text = "Lookup";
            Width = 520;
            Height = 380;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = BTN_OK;
            CancelButton = BTN_CANCEL;
            BTN_OK.Click += (s, e) => MyChoose();
            dgv.CellDoubleClick += (s, e) => MyChoose();
            Load += DIALOG_Load;
        }

        private void DIALOG_Load(object sender, System.EventArgs e)
        {
            BTN_NEW.Visible = Pro_AddNew;
            // Pairs each value with a 1-based name, so Pro_Param { "J001", 10 } becomes { "P1",
            // "J001", "P2", 10 }; an empty list passes no arguments.
            var l_param = Pro_Param.SelectMany((v, i) => new[] { "P" + (i + 1), v }).ToArray();
            dgv.DataSource = CustomModule.GetProcedure(Pro_ProcedureName, l_param).Tables[0];
        }

        private void MyChoose()
        {
            // With no selected row, OK or a double click leaves the dialog open instead of
            // answering OK on nothing.
            if (dgv.SelectedRows.Count > 0)
                DialogResult = DialogResult.OK;
        }
    }
}
