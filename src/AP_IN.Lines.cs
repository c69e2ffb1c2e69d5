using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using Microsoft.VisualBasic;

namespace Lib1
{
    // What the AP invoice's lookups and checks call: item defaults, line amounts, batches, new masters, the open period.
    public partial class AP_IN : Form
    {
        /// <summary>
        /// The item's defaults (DEF_DESC, DEF_UOM, DEF_VAT, DEF_WHT) as a row, and the price of the
        /// given UOM, or of the default UOM when none is given.
        /// </summary>
        private object[] MyDefUomAndPrice(string l_item, string l_uom)
        {
            DataRow l_def = CustomModule.GetTable("ame_mt_ite", "var_desc AS `DEF_DESC`, var_uomid AS `DEF_UOM`, tin_vat AS `DEF_VAT`, tin_wht AS `DEF_WHT`", null, new object[] { "var_id", "=", l_item }).AsEnumerable().FirstOrDefault();
            if (l_uom == "" && l_def != null)
                l_uom = CustomModule.NullOK(l_def["DEF_UOM"]);
            object l_price = CustomModule.GetTable("ame_mt_ite_uom", "dou_price", null, new object[] { "var_id", "=", l_item, "AND", "var_uomid", "=", l_uom }).AsEnumerable().Select(x => x[0]).FirstOrDefault();
            return new object[] { l_def, CustomModule.ToDouble(l_price, P_DEC_COST_FOR) };
        }

        /// <summary>
        /// Works out a Purchase Inventory line: amount = quantity x price, the discount from its
        /// percent (or the percent from a discount typed in column 10), the net amount, and the net
        /// in local currency through the rate.
        /// </summary>
        private void Calculate_Detail(int l_col, int l_row)
        {
            var r = DGV.Rows[l_row];
            int l_dec = (int)Math.Round(P_DEC_AMT_FOR);
            double l_amount = CustomModule.ToDouble(CustomModule.ToDouble(r.Cells[6].Value, P_DEC_QTY_FUN) * CustomModule.ToDouble(r.Cells[7].Value, P_DEC_COST_FOR), l_dec);
            double l_disc = CustomModule.ToDouble(r.Cells[10].Value, l_dec);
            if (l_col == 10)
                r.Cells[9].Value = l_amount == 0 ? 0 : CustomModule.ToDouble(l_disc * 100 / l_amount, CustomModule.P_DEC_PER_SYS);
            else
                l_disc = CustomModule.ToDouble(l_amount * CustomModule.ToDouble(r.Cells[9].Value, CustomModule.P_DEC_PER_SYS) / 100, l_dec);
            double l_rate = string.Equals(CustomModule.LC_Cur, T_CUR.Text.Trim()) ? 1 : CustomModule.SysCurNum(T_CURRATE.Text.Trim());
            r.Cells[8].Value = l_amount;
            r.Cells[10].Value = l_disc;
            r.Cells[11].Value = CustomModule.ToDouble(l_amount - l_disc, l_dec);
            r.Cells["Line_Amount_LC"].Value = CustomModule.ToDouble((l_amount - l_disc) * l_rate, l_dec);
        }

        /// <summary>The newest batch of the item still in stock, and its location; blanks when there is none.</summary>
        private object[] BatchLoc(string l_item)
        {
            DataTable l_batch = CustomModule.GetProcedure("AME_PRO_DIALOG_SL_IC_BATCH", "P1", "", "P2", l_item).Tables[0];
            return l_batch.Rows.Count == 0 ? new object[] { "", "" } : new[] { l_batch.Rows[0][0], l_batch.Rows[0][1] };
        }

        // Asks for an id and a name, then adds the master row; null when no id is given.
        private string[] MyAddNewMaster(string l_table, string l_caption, params object[] l_more)
        {
            string l_id = Interaction.InputBox("New " + l_caption + " Id", CustomModule.AppMsg).Trim();
            if (l_id == "")
                return null;
            string l_name = Interaction.InputBox(l_caption + " Name", CustomModule.AppMsg, l_id).Trim();
            CustomModule.InsertTable(l_table, new object[] { "var_id", l_id, "var_name", l_name }.Concat(l_more).ToArray());
            return new[] { l_id, l_name };
        }

        /// <summary>With true adds a new item to the line; with false adds a new UOM to the line's item.</summary>
        private void MyAddNewItem(bool l_item, DataGridViewRow r)
        {
            if (l_item)
            {
                var l_new = MyAddNewMaster("ame_mt_ite", "Item");
                if (l_new == null)
                    return;
                r.Cells["Item Id"].Value = l_new[0];
                r.Cells["Item Name"].Value = l_new[1];
                return;
            }
            string l_itemid = CustomModule.NullOK(r.Cells["Item Id"].Value);
            string l_uom = Interaction.InputBox("New Unit of Measure for " + l_itemid, CustomModule.AppMsg).Trim();
            if (l_uom == "")
                return;
            CustomModule.InsertTable("ame_mt_ite_uom", new object[] { "var_id", l_itemid, "var_uomid", l_uom });
            r.Cells["Uom Id"].Value = l_uom;
        }

        private void MyAddNewLocation(DataGridViewRow r)
        {
            var l_new = MyAddNewMaster("ame_mt_loc", "Location");
            if (l_new != null)
                r.Cells["Location Id"].Value = l_new[0];
        }

        private void MyAddNewClass(DataGridViewRow r)
        {
            var l_new = MyAddNewMaster("ame_mt_cla", "Class");
            if (l_new != null)
                r.Cells["Class Id"].Value = l_new[0];
        }

        private void MyAddNewAccount(DataGridViewRow r)
        {
            var l_new = MyAddNewMaster("ame_mt_acc", "Account", "var_cur", T_CUR.Text.Trim());
            if (l_new == null)
                return;
            r.Cells["Account Id"].Value = l_new[0];
            r.Cells["Account Name"].Value = l_new[1];
        }

        /// <summary>
        /// True, after its message, when the document date is not after the closing date (the
        /// CLOSING_DATE setting) moved on by the given days.
        /// </summary>
        private bool MyEditVendor(int l_days)
        {
            string l_closing = CustomModule.NullOK(CustomModule.GetTable("ame_sys_config", "var_name", null, new object[] { "var_id", "=", "CLOSING_DATE" }).AsEnumerable().Select(x => x[0]).FirstOrDefault());
            if (l_closing == "" || T_DOCDATE.Value.Date > DateTime.Parse(l_closing).AddDays(l_days))
                return false;
            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Period_Closed, l_closing);
            T_DOCDATE.Focus();
            return true;
        }
    }
}
