using System;
using System.Linq;
using System.Windows.Forms;
using CustomClass;

namespace Lib1.Tests
{
    /// <summary>Answers for the screens' own dialogs, handed to Modal.Answer.</summary>
    internal static class Dialogs
    {
        // Chooses the lookup row whose first cell is the value, and presses OK.
        public static Action<Form> Pick(object value) => f =>
        {
            var l_dialog = (DIALOG)f;
            l_dialog.dgv.ClearSelection();
            l_dialog.dgv.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[0].Value) == Convert.ToString(value)).Selected = true;
            l_dialog.DialogResult = DialogResult.OK;
        };

        // Types the text into the box's text box (InputBox, DESC, AP_IN_LOT) and presses OK.
        public static Action<Form> Type(string text) => f =>
        {
            Control l_box = f is DESC l_desc ? l_desc.T_DESC : f is AP_IN_LOT l_lot ? l_lot.T_ID : f.Controls.OfType<TextBox>().First();
            l_box.Text = text;
            f.DialogResult = DialogResult.OK;
        };

        public static AP_IN Invoice(string type = "Purchase Inventory", string id = "IN-T1")
        {
            var l_form = new AP_IN();
            l_form.Show();
            l_form.C_TYPE.Text = type;
            l_form.T_ID.Text = id;
            l_form.T_VEN.Text = "V001";
            l_form.T_CUR.Text = "USD";
            l_form.T_TERM.Text = "N30";
            l_form.T_CLA.Text = "ADM";
            l_form.T_EMP.Text = "E01";
            l_form.T_DOCDATE.Value = new DateTime(2026, 3, 1);
            return l_form;
        }

        // Enters the cell (which stands BTN_GRID there) and presses the lookup button.
        public static System.Collections.Generic.List<string> Lookup(AP_IN form, int row, string column, params Action<Form>[] answers)
        {
            form.DGV.CurrentCell = form.DGV.Rows[row].Cells[column];
            return Modal.Answer(() => form.BTN_GRID.PerformClick(), answers);
        }
    }
}
