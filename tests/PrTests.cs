/*
 * Drives the AP_PR form through xUnit tests. Open shows the form and then sets C_TYPE, so each
 * test starts from a loaded form in the chosen layout. The tests check the icon, the column
 * layouts, the stock fields shown on cell entry, and the rounding of row sums through RowSumState
 * and RowSumState2.
 */
using System.Windows.Forms;
using CustomClass;
using Xunit;

namespace Lib1.Tests
{
    public class PrTests
    {
        /// <summary>
        /// Show runs the form's Load before the type is set, so the text change then switches the
        /// layout on a loaded form.
        /// </summary>
        private static AP_PR Open(string type)
        {
            var l_form = new AP_PR();
            l_form.Show();
            l_form.C_TYPE.Text = type;
            return l_form;
        }

        [Fact]
        public void Load_sets_the_icon_through_MyIcon_and_the_type_switches_the_layout()
        {
            using (var l_form = Open("Purchase Inventory"))
            {
                // A second form given its icon by MyIcon must end up with the very same Icon
                // instance as the loaded form.
                var l_other = new Form();
                CustomModule.MyIcon(l_other);
                Assert.Same(l_other.Icon, l_form.Icon);
                Assert.Equal("Amount", l_form.DGV.Columns[8].Name);
                l_form.C_TYPE.Text = "Apply to GL Account";
                Assert.Equal("Amount", l_form.DGV.Columns[4].Name);
                Assert.Equal("Discount", l_form.DGV.Columns[6].Name);
            }
        }

        [Fact]
        public void Entering_a_cell_shows_quantity_on_hand_from_the_stock_rows_only_on_inventory_lines()
        {
            using (var l_form = Open("Purchase Inventory"))
            {
                l_form.DGV.Rows.Add("IT-A", "", "", "STORE", "", "PCS");
                l_form.DGV.Rows.Add("IT-L", "", "", "MAIN", "", "KG");
                // On an inventory row, column 3 supplies T_LOC ("STORE") and the form fills in the
                // on-hand figures for that row and for all locations.
                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells[2];
                Assert.Equal(new[] { "STORE", "All Locations", "20", "132" }, new[] { l_form.T_LOC.Text, l_form.T_LOC_ALL.Text, l_form.T_QOH.Text, l_form.T_QOH_ALL.Text });
                l_form.DGV.CurrentCell = l_form.DGV.Rows[1].Cells[2];
                Assert.Equal(new[] { "MAIN", "50", "50" }, new[] { l_form.T_LOC.Text, l_form.T_QOH.Text, l_form.T_QOH_ALL.Text });

                // After the switch to GL lines, T_QOH is expected to keep the earlier "50", so
                // entering a GL cell leaves the stock fields untouched.
                l_form.C_TYPE.Text = "Apply to GL Account";
                l_form.DGV.Rows.Add("5000");
                l_form.DGV.CurrentCell = l_form.DGV.Rows[0].Cells[1];
                Assert.Equal("50", l_form.T_QOH.Text);
            }
        }

        [Fact]
        public void Row_sums_round_halves_of_the_amounts_as_typed_away_from_zero()
        {
            using (var l_form = Open("Purchase Inventory"))
            {
                var l_sum = new AP_PR.RowSumState { Owner = l_form };
                // The test reads the typed text, not the double, so 10.005 → 10.01, 1.005 → 1.01
                // and 0.125 → 0.13 give a total of 11.15.
                foreach (var l_amount in new[] { "10.005", "1.005", "0.125" })
                    l_sum.AddColumn8(l_form.DGV.Rows[l_form.DGV.Rows.Add("", "", "", "", "", "", "", "", l_amount)]);
                Assert.Equal(11.15, l_sum.Total, 10);
            }
        }

        [Fact]
        public void Row_sums_round_each_cell_and_the_running_total_and_may_go_below_zero()
        {
            using (var l_form = Open("Purchase Inventory"))
            {
                // Column 8 rounds each cell: 0.005 → 0.01 and 0.004 → 0.00. Column 10 is
                // subtracted, so the net is 0.01 − 0 + 0.00 − 1.2 = −1.19.
                l_form.DGV.Rows.Add("IT-A", "", "", "", "", "", "", "", "0.005", "", "0");
                l_form.DGV.Rows.Add("IT-A", "", "", "", "", "", "", "", "0.004", "", "1.2");
                var l_sum = new AP_PR.RowSumState { Owner = l_form };
                var l_net = new AP_PR.RowSumState2 { Owner = l_form };
                for (int i = 0; i < 2; i++)
                {
                    l_sum.AddColumn8(l_form.DGV.Rows[i]);
                    l_net.AddColumn8LessColumn10(l_form.DGV.Rows[i]);
                }
                Assert.Equal(0.01, l_sum.Total);
                Assert.Equal(-1.19, l_net.Total, 10);

                l_form.C_TYPE.Text = "Apply to GL Account";
                l_form.DGV.Rows.Add("5000", "", "", "", "10.125", "", "0.333");
                // The new state is expected to start from the seed's Total of 1. Column 4 then
                // gives 1 + 10.13 = 11.13, and the net is 10.13 − 0.33 = 9.80.
                var l_gl = new AP_PR.RowSumState(new AP_PR.RowSumState { Owner = l_form, Total = 1 });
                var l_glnet = new AP_PR.RowSumState2 { Owner = l_form };
                l_gl.AddColumn4(l_form.DGV.Rows[0]);
                l_glnet.AddColumn4LessColumn6(l_form.DGV.Rows[0]);
                Assert.Equal(11.13, l_gl.Total, 10);
                Assert.Equal(9.8, l_glnet.Total, 10);
            }
        }
    }
}
