/*
 * Tests Permission_Save, the invoice check, by building lines from passing defaults, breaking one
 * field, and reading what comes back: whether it refused, the texts of the boxes it showed and the
 * column of the focused cell. Check answers those boxes in order through Modal.Answer. Later tests
 * call the row-level closures directly, with tables loaded the way the check loads them. Some
 * tests change shared rows such as the RECEIVE config and stock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using Xunit;
using static Lib1.Tests.Dialogs;

namespace Lib1.Tests
{
    /// <summary>
    /// RefusedAndTexts keeps Check's refusal and joined texts, RefusedAndCell its refusal and
    /// focused column, so an assert compares just two parts.
    /// </summary>
    internal static class CheckResult
    {
        public static (bool, string) RefusedAndTexts(this (bool, string, string) result) => (result.Item1, result.Item2);
        public static (bool, string) RefusedAndCell(this (bool, string, string) result) => (result.Item1, result.Item3);
    }

    public class InSaveTests
    {
        private const string PI = "Purchase Inventory", GL = "Apply to GL Account";

        /// <summary>
        /// Defaults that pass every check; Line writes them first and the given pairs after, so a
        /// pair for the same column overrides its default.
        /// </summary>
        private static readonly (string, object)[] GoodItem = { ("Item Id", "IT-A"), ("Location Id", "MAIN"), ("Class Id", "ADM"), ("Uom Id", "PCS"), ("Quantity", 4), ("FOC_Quantity", 1), ("Line_No", 1) };
        private static readonly (string, object)[] GoodAccount = { ("Account Id", "5000"), ("Class Id", "ADM"), ("Amount", 10) };

        private static void Line(AP_IN form, params (string, object)[] values)
        {
            var r = form.DGV.Rows[form.DGV.Rows.Add()];
            // The default set follows the current type, so C_TYPE must be set before lines are
            // added.
            foreach (var (l_col, l_value) in (form.C_TYPE.Text == PI ? GoodItem : GoodAccount).Concat(values))
                r.Cells[l_col].Value = l_value;
        }

        // Runs the check as the start program does, without the new row; answers its boxes; gives
        // the result, the texts shown (joined by |) and the current cell's column.
        private static (bool, string, string) Check(AP_IN form, string action, params Action<Form>[] answers)
        {
            bool l_refused = false;
            // With the new row gone an empty invoice has zero rows, so the empty-lines refusal can
            // fire.
            form.DGV.AllowUserToAddRows = false;
            // Permission_Save returns true when it refuses; the boxes it raises are answered in
            // order by answers.
            var l_texts = Modal.Answer(() => l_refused = form.Permission_Save(form.C_TYPE.Text, action), answers);
            // With no current cell the column is null.
            return (l_refused, string.Join("|", l_texts), form.DGV.CurrentCell?.OwningColumn.Name);
        }

        /// <summary>
        /// Each case gets a fresh invoice of the given type, disposed after the check, so no case
        /// sees another's lines.
        /// </summary>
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
                // A pass shows no text at all; POST passes on the same lines.
                Assert.Equal((false, ""), Check(l_form, "SAVE").RefusedAndTexts());
                Assert.False(Check(l_form, "POST").Item1);
            }
            // Read after the form is disposed: the staging rows written during the checks are
            // expected gone.
            Assert.Equal(0, CustomModule.GetTable("ame_sys_tem_stock", "int_line").Rows.Count);
            Assert.False(Check(GL, f => { Line(f, ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "2")); Line(f, ("Account Id", "5100")); }).Item1);
        }

        [Fact]
        public void The_start_programs_save_keeps_every_line_while_the_new_row_is_current()
        {
            using (var l_form = Invoice(GL))
            {
                // MyInvoice wires the menu; its first item is Save, clicked while the empty new
                // row, index 2, is current.
                Start.Program.MyInvoice(l_form);
                Line(l_form);
                Line(l_form, ("Account Id", "5100"));
                l_form.DGV.CurrentCell = l_form.DGV.Rows[2].Cells[0];
                Assert.Equal(new[] { "Save: all checks passed." }, Modal.Answer(() => l_form.MainMenuStrip.Items[0].PerformClick()));
                // Both lines survive and the new row is still last, with a null first cell.
                Assert.Equal(new object[] { "5000", "5100", null }, l_form.DGV.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value).ToArray());
            }
        }

        [Fact]
        public void Header_checks_refuse_with_their_message()
        {
            // Each setup breaks one thing on an otherwise good invoice and expects a refusal with
            // exactly that message.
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
            // The period case adds a line first; with no lines the empty-lines refusal would come
            // instead.
            foreach (var (l_setup, l_message) in l_cases)
                Assert.Equal((true, l_message), Check(PI, l_setup).RefusedAndTexts());
        }

        [Fact]
        public void Line_checks_refuse_with_their_message_and_focus_the_bad_cell()
        {
            // Each case is (type, setup, message, column): a null message expects a refusal with
            // no text, and a null column skips the focus assert.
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
                // The message, or else the column, labels a failing assert so the case can be told
                // apart.
                Assert.True(l_refused, l_message ?? l_column);
                Assert.Equal(l_message ?? "", l_texts);
                if (l_column != null)
                    Assert.Equal(l_column, l_cell);
            }
        }

        [Fact]
        public void With_receive_off_lines_must_match_an_open_order()
        {
            // RECEIVE is a shared config row; the finally block sets it back to TRUE even when an
            // assert fails.
            CustomModule.UpdateTable("ame_sys_config", new object[] { "var_id", "=", "RECEIVE" }, new object[] { "var_name", "FALSE" });
            try
            {
                // With receive off, a line with no order is refused on Order, and one whose
                // location differs from the order line's is refused on Item Id.
                Assert.Equal((true, "Order"), Check(PI, f => Line(f)).RefusedAndCell());
                Assert.Equal((true, "Item Id"), Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Location Id", "STORE"))).RefusedAndCell());
                Assert.False(Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"))).Item1);
                // Lines with a Report are matched against the purchase orders instead.
                Assert.Equal((true, "Order"), Check(PI, f => Line(f, ("Order", "PR-001"), ("Order_Line", "1"), ("Report", "R1"))).RefusedAndCell());
                // The PR-001 line passes without a Report but not with one; with a Report, PO-001
                // matches.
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
            // The −5 line leaves −3 CAN of IT-B at MAIN; POST refuses outright.
            Assert.Equal((true, l_below), Check(PI, l_return, "POST").RefusedAndTexts());
            // SAVE only warns: Yes lets it through, No refuses, and the question is appended to
            // the same text.
            Assert.Equal((false, l_below + "Do you want to continue?"), Check(PI, l_return, "SAVE", Modal.Reply(DialogResult.Yes)).RefusedAndTexts());
            Assert.True(Check(PI, l_return, "SAVE", Modal.Reply(DialogResult.No)).Item1);
            // Yes goes on to the open-period check.
            Assert.Equal((true, l_below + "Do you want to continue?|The period is closed up to 2025-12-31."), Check(PI, f => { l_return(f); f.T_DOCDATE.Value = new DateTime(2025, 12, 1); }, "SAVE", Modal.Reply(DialogResult.Yes)).RefusedAndTexts());

            // IN-T7 received 10 IT-B at STORE, of which 8 are sold: a repost of 10 leaves 2, a delete post -8.
            CustomModule.InsertTable("ame_ic_stock", new object[] { "var_doctype", "AP-IN", "var_docid", "IN-T7", "var_itemid", "IT-B", "var_locid", "STORE", "var_uomid", "CAN", "var_lotnum", "", "dou_qty", 10 });
            CustomModule.InsertTable("ame_ic_stock", new object[] { "var_doctype", "SALE", "var_docid", "SO-T7", "var_itemid", "IT-B", "var_locid", "STORE", "var_uomid", "CAN", "var_lotnum", "", "dou_qty", -8 });
            // Line_Amount_LC 120 gives the cost rows a value for REPOST and DELETEPOST to check.
            Action<AP_IN> l_received = f => { f.T_ID.Text = "IN-T7"; Line(f, ("Item Id", "IT-B"), ("Location Id", "STORE"), ("Uom Id", "CAN"), ("Quantity", 10), ("FOC_Quantity", 0), ("Line_Amount_LC", 120)); };
            Assert.Equal((false, ""), Check(PI, l_received, "REPOST").RefusedAndTexts());
            Assert.Equal((true, "The stock goes below zero:\r\nIT-B at STORE: -8 CAN\r\n"), Check(PI, l_received, "DELETEPOST").RefusedAndTexts());
            // Whatever the outcome, the staging rows in ame_sys_tem_ap_in are expected to be
            // cleared.
            Assert.Equal(0, CustomModule.GetTable("ame_sys_tem_ap_in", "int_id").Rows.Count);
        }
    
        private static DataTable Keyed(DataTable table, int keys)
        {
            // Sets the first keys columns as primary key so rows can be found by key.
            table.PrimaryKey = table.Columns.Cast<DataColumn>().Take(keys).ToArray();
            return table;
        }

        [Fact]
        public void Row_lookup_checks_read_the_invoice_grid_by_its_indices()
        {
            // The id IN-001 is the document the order loads and saved-line reads below refer to.
            using (var l_form = Invoice(id: "IN-001"))
            {
                Line(l_form, ("Order", "PR-001"), ("Order_Line", "1"), ("Quantity", 9), ("FOC_Quantity", 3), ("Amount", 22.5), ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "1"));
                Line(l_form, ("Item Id", "IT-B"), ("Order", "PO-001"), ("Order_Line", "1"), ("Uom Id", "CAN"), ("Quantity", 10.5), ("FOC_Quantity", 2), ("Job No.", "J001"), ("Job Task No.", "10"), ("Job Planning Line No.", "1"));
                Line(l_form, ("Item Id", "IT-L"), ("Location Id", "NOWHERE"), ("Class Id", "XX"), ("Uom Id", "PCS"), ("Job No.", "J009"), ("Lot", 0));
                var l_rows = l_form.DGV.Rows.Cast<DataGridViewRow>().ToList();
                // The inner closure reads rows through Parent's Owner form and looks them up in
                // Table, which each section below replaces.
                var c = new AP_IN.RowCheckClosure.RowLookupClosure { Parent = new AP_IN.RowCheckClosure { Owner = l_form, RefNo = "IN-001" } };
                // The grid's new row comes last and is never flagged.
                bool[] Flags(Func<DataGridViewRow, bool> check) => l_rows.Select(check).ToArray();

                // Orders as Permission_Save loads them; the invoice's own saved lines don't use up PR-001.
                c.Table = Keyed(CustomModule.GetProcedure("AME_PRO_LOAD_ORDER", "P1", "AP-IN-PR-PI", "P2", "'PR-001','PO-001'", "P3", "IN-001", "P4", "USD").Tables[0], 6);
                // The table is keyed on six columns; row 0 finds its request row, whose available
                // FOC is 2 PCS, so 3 is refused with that message.
                Assert.True(c.HasRequestRow(l_rows[0]));
                Assert.Equal("The FOC purchase cannot bigger than FOC purchase request.\r\n- Available FOC for purchasing : 2 PCS\r\n- Actually FOC you were input : 3 PCS\r\nOperation not allowed!",
                    Modal.Answer(() => Assert.True(c.IsRequestFocExceeded(l_rows[0]))).Single());
                c.Table = Keyed(CustomModule.GetProcedure("AME_PRO_LOAD_ORDER", "P1", "AP-IN-PO-PI", "P2", "'PO-001'", "P3", "IN-001", "P4", "USD").Tables[0], 6);
                l_rows[1].Cells["Item Id"].Value = "IT-A";
                l_rows[1].Cells["Uom Id"].Value = "PCS";
                Assert.Equal(new[] { false, true, false, false }, Flags(c.HasOrderRow));
                // Quantity 10.5 exceeds that order line and raises one message, while FOC 2 stays
                // within it.
                Assert.Single(Modal.Answer(() => Assert.True(c.IsOrderQtyExceeded(l_rows[1]))));
                Assert.False(c.IsOrderFocExceeded(l_rows[1]));

                // Saved lines of the invoice, as the order quantity check reads them: 10 + 2 FOC on line 1.
                c.Table = Keyed(CustomModule.GetTable("ame_ap_in_det T1", "COALESCE(T1.int_poline, 0) AS `int_poline`, COALESCE(T1.var_itemid, '') AS `var_itemid`, COALESCE(T1.var_locid, '') AS `var_locid`, COALESCE(T1.var_uomid, '') AS `var_uomid`, T1.dou_orderqty, T1.dou_orderfoc", "T1.int_line", new object[] { "var_id", "=", "IN-001" }), 4);
                // Keyed on order line, item, location and unit: rows 0 and 1 now share (1, IT-A,
                // MAIN, PCS) and both find the saved line of 10 + 2 FOC.
                Assert.Equal(new[] { true, true, false, false }, Flags(c.HasReturnRow));
                // 9 is under the saved 10, so row 0 is refused; row 1's 10.5 is not, and FOC 3 and
                // 2 are not under 2.
                Assert.StartsWith("The quantity purchase cannot less than quantity returned.", Modal.Answer(() => Assert.True(c.IsQtyBelowReturned(l_rows[0]))).Single());
                Assert.False(c.IsQtyBelowReturned(l_rows[1]) || c.IsFocBelowReturned(l_rows[0]) || c.IsFocBelowReturned(l_rows[1]));

                c.Table = Keyed(CustomModule.GetTable("ame_mt_ite", "var_id, tin_lot"), 1);
                // Only row 2, lotted IT-L with Lot 0, counts as lacking a lot.
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsLotMissing));
                l_rows[2].Cells["Item Id"].Value = "IT-ZZ";
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsItemMissing));
                c.Table = Keyed(CustomModule.GetTable("ame_mt_loc", "var_id"), 1);
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsLocationMissing));
                c.Table = Keyed(CustomModule.GetTable("ame_mt_cla", "var_id"), 1);
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsClassMissing));
                c.Table = Keyed(CustomModule.GetTable("ame_mt_ite_uom", "var_id, var_uomid"), 2);
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsItemUnitMissing));
                c.Table = Keyed(CustomModule.GetTable("ame_jc_job", "var_id", null, new object[] { "var_status", "<>", "Deleted" }), 1);
                Assert.Equal(new[] { false, false, true, false }, Flags(c.IsRefMissing));
                l_rows[1].Cells["Item Id"].Value = "IT-B";
                c.Table = Keyed(CustomModule.GetTable("ame_jc_job_2 T1", "T1.var_jobid, COALESCE(T1.int_taskid, ''), COALESCE(T1.int_planline, ''), COALESCE(T1.var_type, ''), COALESCE(T1.var_itemid, '')"), 3);
                Assert.Equal(new[] { false, true, false, false }, Flags(c.IsRefItemMissing));

                c.AddRefRow(l_rows[0]);
                // The reference row takes line number, document, item, amount 22.5, job, task and
                // plan line, the last two as numbers although the grid held text.
                Assert.Equal(new object[] { 1, "IN-001", "IT-A", 22.5, "J001", 10, 1 }, l_form.Ds1.Tables[0].Rows[0].ItemArray.Take(7).ToArray());
                var l_params = new AP_IN.ParamClosure { Gen = new SYS_GEN() };
                l_params.AddParam("J001");
                // The second closure wraps the first and shares its Gen, so both calls append to
                // one Param list in call order.
                new AP_IN.ParamClosure(l_params).AddParam(10);
                Assert.Equal(new object[] { "J001", 10 }, (List<object>)l_params.Gen.Param);
            }
        }
    }
}
