/*
 * Drives the invoice form's grid lookups as a user would, through the modal windows they open.
 * Modal.Answer and the Lookup helper run an action while answering each window in turn with Pick,
 * Type or Reply; the window texts they return are asserted, along with the cells the answers
 * filled. The add-new and lot cases are checked against the tables as well as the grid.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CustomClass;
using Xunit;
using static Lib1.Tests.Dialogs;

namespace Lib1.Tests
{
    public class InLookupTests
    {
        private static object Cell(AP_IN form, int row, string column) => form.DGV.Rows[row].Cells[column].Value;

        [Fact]
        public void Entering_a_cell_stands_the_button_there_and_F2_in_an_editing_cell_opens_its_lookup()
        {
            using (var l_form = Invoice())
            {
                Assert.False(l_form.BTN_GRID.Visible);
                // Setting CurrentCell raises CellEnter, which is expected to place BTN_GRID at the
                // right edge of the cell's display rectangle, tagged with the column name.
                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells["Location Id"];
                var l_rect = l_form.DGV.GetCellDisplayRectangle(3, 0, false);
                Assert.Equal("Location Id", l_form.BTN_GRID.Tag);
                Assert.Equal(l_rect.Right, l_form.BTN_GRID.Right);
                Assert.Equal(l_rect.Top, l_form.BTN_GRID.Top);
                // The grid scrolls right to Account Id and the button with it; a new type starts at column 0 with no button.
                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells["Account Id"];
                // Column 21 is off to the right, so the grid scrolls and the button follows the
                // new rectangle.
                Assert.Equal(l_form.DGV.GetCellDisplayRectangle(21, 0, false).Right, l_form.BTN_GRID.Right);
                l_form.C_TYPE.Text = "Apply to GL Account";
                // Changing the type rebuilds the columns: the button is hidden and column 0 is 100
                // pixels wide.
                Assert.Equal((false, 100), (l_form.BTN_GRID.Visible, l_form.DGV.GetCellDisplayRectangle(0, 0, false).Width));
                l_form.C_TYPE.Text = "Purchase Inventory";

                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells["Item Id"];
                // F2 counts only while editing: BeginEdit shows TXT_GRID, the typed text marks the
                // cell dirty, and OnKeyDown is protected on Control, hence the reflection call.
                l_form.DGV.BeginEdit(true);
                l_form.TXT_GRID.Text = "IT";
                l_form.DGV.NotifyCurrentCellDirty(true);
                var l_keydown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                // Pick answers the one window, a DIALOG titled Lookup, by choosing IT-B.
                var l_texts = Modal.Answer(() => l_keydown.Invoke(l_form.TXT_GRID, new object[] { new KeyEventArgs(Keys.F2) }), Pick("IT-B"));
                Assert.Equal(new[] { "Lookup" }, l_texts);
                Assert.Equal("IT-B", Cell(l_form, 0, "Item Id"));
            }
        }

        [Fact]
        public void The_item_lookup_fills_defaults_price_and_amounts_and_the_next_line_takes_class_and_location()
        {
            using (var l_form = Invoice())
            {
                l_form.DGV.Rows.Add();
                l_form.DGV.Rows[0].Cells["Quantity"].Value = 4;
                // Quantity is set before the pick, so the price of 12 gives amount 4 × 12 = 48,
                // with the net and local amounts equal to it.
                Lookup(l_form, 0, "Item Id", Pick("IT-B"));
                Assert.Equal(new object[] { "IT-B", "Paint", "White paint", "CAN", true, true, 12.0, 48.0, 48.0, 48.0, "ADM" },
                    new[] { "Item Id", "Item Name", "Description", "Uom Id", "VAT", "WHT", "Price", "Amount", "Net Amount", "Line_Amount_LC", "Class Id" }.Select(c => Cell(l_form, 0, c)).ToArray());
                l_form.DGV.Rows[0].Cells["Location Id"].Value = "STORE";
                l_form.DGV.Rows[0].Cells["Class Id"].Value = "OPS";
                // A typed discount sets the percent; rate 4 for a foreign currency.
                l_form.T_CUR.Text = "EUR";
                l_form.T_CURRATE.Text = "4";
                l_form.DGV.Rows[0].Cells["Discount"].Value = 12;
                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells["Discount"];
                l_form.DGV.BeginEdit(false);
                // EndEdit commits the discount: 12 of 48 is 25 %, net 48 − 12 = 36, and rate 4
                // gives 36 × 4 = 144 local.
                l_form.DGV.EndEdit();
                Assert.Equal(new object[] { 25.0, 36.0, 144.0 }, new[] { "Disc %", "Net Amount", "Line_Amount_LC" }.Select(c => Cell(l_form, 0, c)).ToArray());

                // The new line's Class and Location come from row 0's edited values, OPS and
                // STORE, not from the item.
                Lookup(l_form, 1, "Item Id", Pick("IT-A"));
                Assert.Equal(new object[] { "OPS", "STORE", 2.5 }, new[] { "Class Id", "Location Id", "Price" }.Select(c => Cell(l_form, 1, c)).ToArray());
                l_form.DGV.Rows[1].Cells["Quantity"].Value = 2;
                // The unit change reprices the line: 240 per BOX, amount 2 × 240 = 480, local 480
                // × 4 = 1920.
                Lookup(l_form, 1, "Uom Id", Pick("BOX"));
                Assert.Equal(new object[] { "BOX", 240.0, 480.0, 1920.0 }, new[] { "Uom Id", "Price", "Amount", "Line_Amount_LC" }.Select(c => Cell(l_form, 1, c)).ToArray());
            }
        }

        [Fact]
        public void Each_lookup_fills_the_cells_its_case_names_and_a_cancelled_one_changes_nothing()
        {
            using (var l_form = Invoice())
            {
                l_form.DGV.Rows.Add("IT-A");
                Lookup(l_form, 0, "Location Id", Pick("STORE"));
                Lookup(l_form, 0, "Class Id", Pick("OPS"));
                Lookup(l_form, 0, "Job No.", Pick("J001"));
                Lookup(l_form, 0, "Job Task No.", Pick(10));
                Lookup(l_form, 0, "Job Planning Line No.", Pick(1));
                Lookup(l_form, 0, "Description", Type("Bolts for the new racks"));
                Lookup(l_form, 0, "Account Id", Pick("5100"));
                Assert.Equal(new object[] { "STORE", "ADM", "J001", 10, 1, "Bolts for the new racks", "5100", "Freight" },
                    new[] { "Location Id", "Class Id", "Job No.", "Job Task No.", "Job Planning Line No.", "Description", "Account Id", "Account Name" }.Select(c => Cell(l_form, 0, c)).ToArray());
                // Cancel still shows one Lookup window, yet the cell keeps STORE.
                Assert.Equal(new[] { "Lookup" }, Lookup(l_form, 0, "Location Id", Modal.Reply(DialogResult.Cancel)));
                Assert.Equal("STORE", Cell(l_form, 0, "Location Id"));

                l_form.C_TYPE.Text = "Apply to GL Account";
                Lookup(l_form, 0, "Account Id", Pick("5000"));
                Assert.Equal(new object[] { "5000", "Purchases", "ADM" }, new[] { "Account Id", "Account Name", "Class Id" }.Select(c => Cell(l_form, 0, c)).ToArray());

                l_form.C_TYPE.Text = "Additional Costing";
                // Under Additional Costing the item pick also sets Batch No 7 and Location MAIN;
                // picking batch 1 afterward leaves the location as it was.
                Lookup(l_form, 0, "Item Id", Pick("IT-A"));
                Lookup(l_form, 0, "AC Id", Pick("FRT"));
                Assert.Equal(new object[] { 7, "MAIN", "FRT", "Freight In" }, new[] { "Batch No", "Location Id", "AC Id", "AC Name" }.Select(c => Cell(l_form, 0, c)).ToArray());
                Lookup(l_form, 0, "Batch No", Pick(1));
                Assert.Equal("MAIN", Cell(l_form, 0, "Location Id"));
            }
        }

        [Fact]
        public void Add_new_creates_the_master_row_and_fills_the_line_and_a_taken_id_is_reported()
        {
            // Reply(Yes) answers the lookup with Add New's Yes; each Type then fills the next
            // entry form, id first and name second.
            var l_yes = Modal.Reply(DialogResult.Yes);
            using (var l_form = Invoice())
            {
                Lookup(l_form, 0, "Item Id", l_yes, Type("IT-NEW"), Type("New Widget"));
                Lookup(l_form, 0, "Uom Id", l_yes, Type("SET"));
                Lookup(l_form, 0, "Location Id", l_yes, Type("YARD"), Type("Yard"));
                Lookup(l_form, 0, "Class Id", l_yes, Type("NEWC"), Type("New Class"));
                Assert.Equal(new object[] { "IT-NEW", "New Widget", "SET", "YARD", "NEWC" }, new[] { "Item Id", "Item Name", "Uom Id", "Location Id", "Class Id" }.Select(c => Cell(l_form, 0, c)).ToArray());
                // The new unit is stored as a row keyed by item and unit, not just shown in the
                // grid.
                Assert.Equal(1, CustomModule.GetTable("ame_mt_ite_uom", "var_uomid", null, new object[] { "var_id", "=", "IT-NEW", "AND", "var_uomid", "=", "SET" }).Rows.Count);
                Assert.Equal("Yard", CustomModule.GetTable("ame_mt_loc", "var_name", null, new object[] { "var_id", "=", "YARD" }).Rows[0][0]);

                // Reusing IT-A as a new id makes the last window report a duplicate, and the cell
                // keeps IT-NEW.
                var l_texts = Lookup(l_form, 0, "Item Id", l_yes, Type("IT-A"), Type("Twin"));
                Assert.Contains("Duplicate entry", l_texts.Last());
                Assert.Equal("IT-NEW", Cell(l_form, 0, "Item Id"));

                l_form.C_TYPE.Text = "Apply to GL Account";
                Lookup(l_form, 0, "Account Id", l_yes, Type("6100"), Type("Repairs"));
                Assert.Equal(new object[] { "6100", "Repairs" }, new[] { "Account Id", "Account Name" }.Select(c => Cell(l_form, 0, c)).ToArray());
            }
        }

        [Fact]
        public void Lot_number_adds_a_lot_then_edits_the_lines_lot()
        {
            using (var l_form = Invoice())
            {
                l_form.DGV.Rows.Add("IT-L");
                // With no lot on the line, the lookup opens the Add Lot Number form instead of a
                // list; the lot's id from ame_sys_lot lands in Lot and its name in Lot Number.
                var l_texts = Lookup(l_form, 0, "Lot Number", Type("LOT-NEW"));
                int l_id = (int)CustomModule.GetTable("ame_sys_lot", "int_lotid", null, new object[] { "var_name", "=", "LOT-NEW" }).Rows[0][0];
                Assert.Equal(new[] { "Add Lot Number" }, l_texts);
                Assert.True(l_id > 1);
                Assert.Equal(new object[] { l_id, "LOT-NEW" }, new[] { "Lot", "Lot Number" }.Select(c => Cell(l_form, 0, c)).ToArray());

                // Once Lot is set, the same column opens Edit Lot Number with T_ID showing the
                // current name, and the rename updates the row with the same int_lotid.
                l_texts = Lookup(l_form, 0, "Lot Number", f => { Assert.Equal("LOT-NEW", ((AP_IN_LOT)f).T_ID.Text); Type("LOT-RENAMED")(f); });
                Assert.Equal(new[] { "Edit Lot Number" }, l_texts);
                Assert.Equal("LOT-RENAMED", CustomModule.GetTable("ame_sys_lot", "var_name", null, new object[] { "int_lotid", "=", l_id }).Rows[0][0]);
                Assert.Equal("LOT-RENAMED", Cell(l_form, 0, "Lot Number"));
            }
        }
    }
}
