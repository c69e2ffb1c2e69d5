/*
 * Exercises the debit note form's row validators and its inventory line writer on a real AP_DN
 * grid filled by column position. Each validator gets a DataTable from CustomModule, keyed by
 * Keyed, and Flags runs it over every grid row, one flag per row. The writer test sets amounts,
 * seeds a PostingContext with document totals and last taxed rows, then reads the form's first
 * DataSet table.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using Xunit;

namespace Lib1.Tests
{
    public class DnTests
    {
        /// <summary>
        /// Making the first keys columns the primary key lets rows be found by key; with 2 keys,
        /// (var_id, var_uomid) pairs are matched together.
        /// </summary>
        private static DataTable Keyed(DataTable table, int keys)
        {
            table.PrimaryKey = table.Columns.Cast<DataColumn>().Take(keys).ToArray();
            return table;
        }

        // Shaped as Permission_Save reads them: job, task, plan line, type and item as text.
        private static DataTable JobLines() => CustomModule.GetTable("ame_jc_job_2 T1", "T1.var_jobid, COALESCE(T1.int_taskid, ''), COALESCE(T1.int_planline, ''), COALESCE(T1.var_type, ''), COALESCE(T1.var_itemid, '')");

        /// <summary>
        /// Runs the check on every row, including the grid's trailing new row, which is why four
        /// lines give five flags and the last is expected false.
        /// </summary>
        private static bool[] Flags(DataGridView grid, System.Func<DataGridViewRow, bool> check) => grid.Rows.Cast<DataGridViewRow>().Select(check).ToArray();

        // Purchase Inventory line: item, location, class, uom, lot, lot number, job, task, plan line.
        private static void Line(DataGridView grid, string item, string loc, string cla, string uom, string lot = "", string lotnum = "", string job = "", string task = "", string plan = "")
        {
            int i = grid.Rows.Add();
            // Cells 1 and 2 stay null; 0 and 3 to 5 take item, location, class and uom, the
            // positions the cell-numbered checks read.
            var l_values = new object[] { item, null, null, loc, cla, uom };
            for (int c = 0; c < l_values.Length; c++)
                grid.Rows[i].Cells[c].Value = l_values[c];
            grid.Rows[i].Cells[15].Value = lot;
            grid.Rows[i].Cells[16].Value = lotnum;
            grid.Rows[i].Cells[17].Value = job;
            grid.Rows[i].Cells[18].Value = task;
            grid.Rows[i].Cells[20].Value = plan;
        }

        [Fact]
        public void Inventory_validators_flag_the_rows_their_keys_miss()
        {
            using (var l_form = new AP_DN())
            {
                var g = l_form.DGV;
                Line(g, "IT-A", "MAIN", "ADM", "PCS", job: "J001", task: "10", plan: "1");
                Line(g, "IT-L", "MAIN", "XX", "BOX", "1", "LOT-2026-01", "J001", "10", "2");
                Line(g, "IT-L", "NOWHERE", "OPS", "KG", "", "", "J009", "10", "");
                Line(g, "IT-Z", "STORE", "ADM", "PCS", "9", "LOT-X", "J001", "10", "9");
                var l_items = Keyed(CustomModule.GetTable("ame_mt_ite", "var_id, tin_lot"), 1);
                var v = new AP_DN.LookupValidator { Lookup = l_items };
                // Only row 3, item IT-Z, is missing from the item table.
                Assert.Equal(new[] { false, false, false, true, false }, Flags(g, v.NotFoundByCell0));
                v.Lookup = Keyed(CustomModule.GetTable("ame_mt_loc", "var_id"), 1);
                Assert.Equal(new[] { false, false, true, false, false }, Flags(g, v.NotFoundByCell3));
                v.Lookup = Keyed(CustomModule.GetTable("ame_mt_cla", "var_id"), 1);
                Assert.Equal(new[] { false, true, false, false, false }, Flags(g, v.NotFoundByCell4));
                v.Lookup = Keyed(CustomModule.GetTable("ame_mt_ite_uom", "var_id, var_uomid"), 2);
                Assert.Equal(new[] { false, true, false, true, false }, Flags(g, v.NotFoundByCells0And5));
                v.Lookup = Keyed(CustomModule.GetTable("ame_jc_job", "var_id", null, new object[] { "var_status", "<>", "Deleted" }), 1);
                Assert.Equal(new[] { false, false, true, false, false }, Flags(g, v.NotFoundByCell17));
                // Plan line 2 is an Account line, so an item line may use it; plan line 1 is the item IT-A's.
                v.Lookup = Keyed(JobLines(), 3);
                Assert.Equal(new[] { false, false, false, true, false }, Flags(g, v.NotFoundByCells17And18And20));
                g.Rows[0].Cells[0].Value = "IT-B";
                // Same job, task and plan line but another item now fails, so the check also
                // compares the line's item with the plan line's.
                Assert.True(v.NotFoundByCells17And18And20(g.Rows[0]));

                // A lot number must be in stock for the item and location; an item flagged tin_lot needs one.
                var l_child = new AP_DN.LookupValidator.ChildValidator
                {
                    Lookup = Keyed(CustomModule.GetTable("ame_ic_stock", "var_itemid, var_locid, var_lotnum", null, null, "var_itemid, var_locid, var_lotnum"), 3),
                    Parent = new AP_DN.LookupValidator { Lookup = l_items },
                };
                // The rows become IT-B, lotted IT-L at MAIN, IT-L with no lot, and IT-A with a lot
                // at STORE.
                g.Rows.RemoveAt(3);
                Line(g, "IT-A", "STORE", "ADM", "PCS", "1", "LOT-2026-01");
                // Row 2 fails for having no lot number, row 3 because (IT-A, STORE, its lot) is
                // not a stock key.
                Assert.Equal(new[] { false, false, true, true, false }, Flags(g, l_child.IsInvalid));
            }
        }

        [Fact]
        public void Account_validator_flags_unknown_accounts_classes_jobs_and_plan_lines_of_another_account()
        {
            using (var l_form = new AP_DN())
            {
                l_form.C_TYPE.Text = "Apply to GL Account";
                var g = l_form.DGV;
                // By position: 0 account, 2 class, 10 job, 11 task, 13 plan line.
                g.Rows.Add("5000", "", "ADM", "", "10", "", "0", "", false, false, "J001", "10", "", "2");
                g.Rows.Add("9999", "", "XX", "", "10", "", "0", "", false, false, "J009", "10", "", "1");
                g.Rows.Add("5100", "", "OPS", "", "10", "", "0", "", false, false, "", "", "", "");
                var v = new AP_DN.AccountValidator { Lookup = Keyed(CustomModule.GetTable("ame_mt_acc", "var_id"), 1) };
                // Row 1 carries every bad value (account 9999, class XX, job J009), so each check
                // below flags only it.
                Assert.Equal(new[] { false, true, false, false }, Flags(g, v.NotFoundByCell0));
                v.Lookup = Keyed(CustomModule.GetTable("ame_mt_cla", "var_id"), 1);
                Assert.Equal(new[] { false, true, false, false }, Flags(g, v.NotFoundByCell2));
                v.Lookup = Keyed(CustomModule.GetTable("ame_jc_job", "var_id", null, new object[] { "var_status", "<>", "Deleted" }), 1);
                Assert.Equal(new[] { false, true, false, false }, Flags(g, v.NotFoundByCell10));
                v.Lookup = Keyed(JobLines(), 3);
                Assert.Equal(new[] { false, true, false, false }, Flags(g, v.NotFoundByCells10And11And13));
                g.Rows[0].Cells[0].Value = "5100";
                Assert.True(v.NotFoundByCells10And11And13(g.Rows[0]));
            }
        }

        private static void Amounts(DataGridViewRow r, double qty, double cost, double amount, double discount, bool vat, bool wht, int line)
        {
            // Column 11 gets the net, amount minus discount; 13 and 14 flag VAT and WHT, and 21 is
            // the line number, where row 0's 0 is later replaced by 1.
            foreach (var (c, v) in new (int, object)[] { (6, qty), (7, cost), (8, amount), (9, 0), (10, discount), (11, amount - discount), (12, 0), (13, vat), (14, wht), (21, line) })
                r.Cells[c].Value = v;
        }

        [Fact]
        public void Inventory_lines_go_to_the_detail_table_with_the_tax_balance_on_the_last_taxed_line()
        {
            using (var l_form = new AP_DN())
            {
                var g = l_form.DGV;
                Line(g, "IT-A", "MAIN", "ADM", "PCS");
                Line(g, "IT-L", "MAIN", "OPS", "KG", "1", "LOT-2026-01", "J001", "10", "2");
                Amounts(g.Rows[0], 2, 10, 20, 2, true, true, 0);
                Amounts(g.Rows[1], 1, 10, 10, 0, true, false, 7);
                // TXT_HIDE[1] is the VAT rate: 6 gives 1.08 on row 0's net 18.
                l_form.TXT_HIDE[1].Text = "6";
                l_form.TXT_HIDE[2].Text = "2";
                // The balances are totals to spread; the Last rows take whatever remains, so the
                // parts add up to the totals exactly.
                var l_ctx = new AP_DN.PostingContext { DebitNote = l_form, DocumentNo = "DN-1", ExchangeRate = 2, VatBalance = 2.5, WhtBalance = 0.4, LastVatRow = g.Rows[1], LastWhtRow = g.Rows[0] };
                var l_writer = new AP_DN.PostingContext.InventoryLineWriter { Context = l_ctx };
                l_writer.AddInventoryLine(g.Rows[0]);
                l_writer.AddInventoryLine(g.Rows[1]);

                var l_rows = l_form.Ds.Tables[0].Rows;
                // Each call appends one row; rate 2 doubles the local columns, so amount 20,
                // discount 2, VAT 1.08 and net 18 read 40, 4, 2.16 and 36.
                Assert.Equal(2, l_rows.Count);
                // Tax after discount: 6 % of 18 = 1.08; the last WHT line takes the whole 0.4 (2.22 % of 18).
                Assert.Equal(new object[] { "DN-1", "Purchase Inventory", 1, "IT-A", 6.0, 1.08, 2.22, 0.4, 40.0, 4.0, 2.16, 36.0, 1 },
                    new[] { 0, 1, 2, 3, 13, 14, 15, 16, 22, 23, 24, 26, 30 }.Select(c => l_rows[0][c]).ToArray());
                Assert.Equal(1, g.Rows[0].Cells["Line"].Value);
                // The last VAT line takes the balance 2.5 - 1.08 = 1.42 (14.2 % of 10); its line number 7 stays.
                Assert.Equal(new object[] { 14.2, 1.42, 0.0, 0.0, 1, "J001", 10, 7, 2 }, new[] { 13, 14, 15, 16, 27, 28, 29, 30, 31 }.Select(c => l_rows[1][c]).ToArray());
                // The context balance ends at 1.42, the amount the last VAT line took.
                Assert.Equal(1.42, l_ctx.VatBalance, 10);

                // Tax before discount takes 6 % of the amount 20.
                l_form.Tax_Bf_Disc = true;
                l_ctx.LastWhtRow = null;
                l_writer.AddInventoryLine(g.Rows[0]);
                // 1.2 is 6 % of 20, the amount before the discount of 2.
                Assert.Equal(1.2, l_rows[2][14]);
                Assert.Equal(0.0, l_rows[2][16]);
            }
        }
    }
}
