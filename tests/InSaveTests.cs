using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using Xunit;
using static Lib1.Tests.Dialogs;

namespace Lib1.Tests
{
    internal static class CheckResult
    {
        public static (bool, string) Item1_2(this (bool, string, string) result) => (result.Item1, result.Item2);
        public static (bool, string) Item1_3(this (bool, string, string) result) => (result.Item1, result.Item3);
    }

    public class InSaveTests
    {
        private const string PI = "Purchase Inventory", GL = "Apply to GL Account";

        private static readonly (string, object)[] GoodItem = { ("Item Id", "IT-A"), ("Location Id", "MAIN"), ("Class Id", "ADM"), ("Uom Id", "PCS"), ("Quantity", 4), ("FOC_Quantity", 1), ("Line_No", 1) };
        private static readonly (string, object)[] GoodAccount = { ("Account Id", "5000"), ("Class Id", "ADM"), ("Amount", 10) };

        private static void Line(AP_IN form, params (string, object)[] values)
        {
            var r = form.DGV.Rows[form.DGV.Rows.Add()];
            foreach (var (l_col, l_value) in (form.C_TYPE.Text == PI ? GoodItem : GoodAccount).Concat(values))
                r.Cells[l_col].Value = l_value;
        }

        // Runs the check as the start program does, without the new row; answers its boxes; gives
        // the result, the texts shown (joined by |) and the current cell's column.
        private static (bool, string, string) Check(AP_IN form, string action, params Action<Form>[] answers)
        {
            bool l_refused = false;
            form.DGV.AllowUserToAddRows = false;
            var l_texts = Modal.Answer(() => l_refused = form.Permission_Save(form.C_TYPE.Text, action), answers);
            return (l_refused, string.Join("|", l_texts), form.DGV.CurrentCell?.OwningColumn.Name);
        }

        private static (bool, string, string) Check(string type, Action<AP_IN> setup, string action = "SAVE", params Action<Form>[] answers)
        {
            using (var l_form = Invoice(type))
            {
                setup(l_form);
                return Check(l_form, action, answers);
            }
        }

        [Fact]
        public void Good_invoices_pass_save_and_post_and_the_staged_rows_are_read_and_gone()
        {
            using (var l_form = Invoice())
            {
                Line(l_form);
                Line(l_form, ("Item Id", "IT-B"), ("Location Id", "STORE"), ("Uom Id", "CAN"), ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "1"), ("Line_No", 2));
                Assert.Equal((false, ""), Check(l_form, "SAVE").Item1_2());
                Assert.False(Check(l_form, "POST").Item1);
            }
            Assert.Equal(0, CustomModule.GetTable("ame_sys_tem_stock", "int_line").Rows.Count);
            Assert.False(Check(GL, f => { Line(f, ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "2")); Line(f, ("Account Id", "5100")); }).Item1);
        }

        [Fact]
        public void Header_checks_refuse_with_their_message()
        {
            var l_cases = new (Action<AP_IN>, string)[]
            {
                (f => f.C_TYPE.SelectedIndex = -1, "Please select Transaction Type."),
                (f => f.T_VEN.Text = "V999", "Please check Vendor."),
                (f => f.T_CUR.Text = "EUR", "Please check Currency."),
                (f => f.T_TERM.Text = "N99", "Please check Payment Term."),
                (f => f.T_CLA.Text = "XX", "Please check Class."),
                (f => f.T_EMP.Text = "E99", "Please check Employee."),
                (f => { }, "Line item cannot be empty."),
                (f => { Line(f); f.T_DOCDATE.Value = new DateTime(2025, 12, 31); }, "The period is closed up to 2025-12-31."),
            };
            foreach (var (l_setup, l_message) in l_cases)
                Assert.Equal((true, l_message), Check(PI, l_setup).Item1_2());
        }

        [Fact]
        public void Line_checks_refuse_with_their_message_and_focus_the_bad_cell()
        {
            var l_cases = new (string, Action<AP_IN>, string, string)[]
            {
                (PI, f => Line(f, ("Item Id", "IT-ZZ")), "Item does not exist.", "Item Id"),
                (PI, f => Line(f, ("Item Id", "IT-L"), ("Uom Id", "KG")), "Lot Number does not exist.", "Item Id"),
                (PI, f => Line(f, ("Location Id", "NOWHERE")), "Location does not exist.", "Location Id"),
                (PI, f => Line(f, ("Class Id", "XX")), "Class does not exist.", "Class Id"),
                (PI, f => Line(f, ("Uom Id", "CAN")), "Unit of Measure does not exist.", "Uom Id"),
                // IN-001 saved 10 + 2 FOC on PR-001 line 1.
                (PI, f => { f.T_ID.Text = "IN-001"; Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Quantity", 12)); }, null, "Quantity"),
                (PI, f => { f.T_ID.Text = "IN-001"; Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Quantity", 10), ("FOC_Quantity", 3)); }, null, "Quantity"),
                (PI, f => Line(f, ("Job No.", "J009")), "Job does not exist.", "Job No."),
                (PI, f => Line(f, ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "2")), "Job Planning Line does not exist.", "Job Planning Line No."),
                (GL, f => Line(f, ("Account Id", "9999")), "Account does not exist.", "Account Id"),
                (GL, f => Line(f, ("Class Id", "XX")), "Class does not exist.", "Class Id"),
                (GL, f => { Line(f); Line(f, ("Account Id", "5200")); }, "Account 5200 is in currency EUR, not USD.", null),
                (GL, f => Line(f, ("Account Id", null), ("Job No.", "J001")), "Please check all job postings have an account number", "Account Id"),
                (GL, f => Line(f, ("Job No.", "J009")), "Job does not exist.", "Job No."),
                (GL, f => Line(f, ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "1")), "Job Planning Line does not exist.", "Job Planning Line No."),
            };
            foreach (var (l_type, l_setup, l_message, l_column) in l_cases)
            {
                var (l_refused, l_texts, l_cell) = Check(l_type, l_setup);
                Assert.True(l_refused, l_message ?? l_column);
                Assert.Equal(l_message ?? "", l_texts);
                if (l_column != null)
                    Assert.Equal(l_column, l_cell);
            }
        }

        [Fact]
        public void With_receive_off_lines_must_match_an_open_order()
        {
            CustomModule.UpdateTable("ame_sys_config", new object[] { "var_id", "=", "RECEIVE" }, new object[] { "var_name", "FALSE" });
            try
            {
                Assert.Equal((true, "Order"), Check(PI, f => Line(f)).Item1_3());
                Assert.Equal((true, "Item Id"), Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Location Id", "STORE"))).Item1_3());
                Assert.False(Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"))).Item1);
                // Lines with a Report are matched against the purchase orders instead.
                Assert.Equal((true, "Order"), Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Report", "R1"))).Item1_3());
                Assert.False(Check(PI, f => Line(f, ("Order", "PO-001"), ("Order_Line", "1"), ("Report", "R1"))).Item1);
            }
            finally
            {
                CustomModule.UpdateTable("ame_sys_config", new object[] { "var_id", "=", "RECEIVE" }, new object[] { "var_name", "TRUE" });
            }
        }

        [Fact]
        public void Negative_stock_stops_a_post_warns_on_save_and_checks_the_cost_rows_on_repost_and_delete_post()
        {
            const string l_below = "The stock goes below zero:\r\nIT-B at MAIN: -3 CAN\r\n";
            Action<AP_IN> l_return = f => Line(f, ("Item Id", "IT-B"), ("Uom Id", "CAN"), ("Quantity", -5), ("FOC_Quantity", 0));
            Assert.Equal((true, l_below), Check(PI, l_return, "POST").Item1_2());
            Assert.Equal((false, l_below + "Do you want to continue?"), Check(PI, l_return, "SAVE", Modal.Reply(DialogResult.Yes)).Item1_2());
            Assert.True(Check(PI, l_return, "SAVE", Modal.Reply(DialogResult.No)).Item1);

            // IN-T7 received 10 IT-B at STORE, of which 8 are sold: a repost of 10 leaves 2, a delete post -8.
            CustomModule.InsertTable("ame_ic_stock", new object[] { "var_doctype", "AP-IN", "var_docid", "IN-T7", "var_itemid", "IT-B", "var_locid", "STORE", "var_uomid", "CAN", "dou_qty", 10 });
            CustomModule.InsertTable("ame_ic_stock", new object[] { "var_doctype", "SALE", "var_docid", "SO-T7", "var_itemid", "IT-B", "var_locid", "STORE", "var_uomid", "CAN", "dou_qty", -8 });
            Action<AP_IN> l_received = f => { f.T_ID.Text = "IN-T7"; Line(f, ("Item Id", "IT-B"), ("Location Id", "STORE"), ("Uom Id", "CAN"), ("Quantity", 10), ("FOC_Quantity", 0), ("Line_Amount_LC", 120)); };
            Assert.Equal((false, ""), Check(PI, l_received, "REPOST").Item1_2());
            Assert.Equal((true, "The stock goes below zero:\r\nIT-B at STORE: -8 CAN\r\n"), Check(PI, l_received, "DELETEPOST").Item1_2());
            Assert.Equal(0, CustomModule.GetTable("ame_sys_tem_ap_in", "int_id").Rows.Count);
        }
    }
}
