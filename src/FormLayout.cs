using System.Windows.Forms;

namespace Lib1
{
    /// <summary>The screens' common layout: header fields with captions and the per-type grid columns.</summary>
    internal static class FormLayout
    {
        internal const string PurchaseInventory = "Purchase Inventory";
        internal const string GlAccount = "Apply to GL Account";

        // Columns 0-14 of every Purchase Inventory layout.
        internal static readonly string[] InventoryColumns = { "Item Id", "Item Name", "Description", "Location Id", "Class Id", "Uom Id", "Quantity", "Price", "Amount", "Disc %", "Discount", "Net Amount", "FOC_Quantity", "VAT", "WHT" };

        // The Apply to GL Account layout: account 0, class 2, amount 4, discount 6, job 10, task 11, plan line 13.
        internal static readonly string[] GlColumns = { "Account Id", "Account Name", "Class Id", "Description", "Amount", "Disc %", "Discount", "Net Amount", "VAT", "WHT", "Job No.", "Job Task No.", "Job_Line", "Job Planning Line No." };

        /// <summary>Rebuilds the grid's columns from its first column; VAT and WHT are check boxes.</summary>
        internal static void Columns(DataGridView grid, params string[][] parts)
        {
            // Back to the first column, then no current cell, so nothing of the old layout is painted.
            if (grid.RowCount > 0)
                grid.CurrentCell = grid[0, 0];
            grid.CurrentCell = null;
            grid.Rows.Clear();
            grid.Columns.Clear();
            foreach (string[] l_part in parts)
                foreach (string l_name in l_part)
                {
                    DataGridViewColumn l_col = l_name == "VAT" || l_name == "WHT" ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    l_col.Name = l_col.HeaderText = l_name;
                    grid.Columns.Add(l_col);
                }
        }

        /// <summary>Adds a caption and its control to the header panel.</summary>
        internal static T Field<T>(Control panel, string caption, T control) where T : Control
        {
            panel.Controls.Add(new Label { Text = caption, AutoSize = true, Margin = new Padding(6, 7, 2, 0) });
            panel.Controls.Add(control);
            return control;
        }

        /// <summary>The type combo over the given types, header panel and grid, docked on the form.</summary>
        internal static FlowLayoutPanel Frame(Form form, ComboBox type, DataGridView grid, params string[] types)
        {
            var l_header = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64 };
            type.DropDownStyle = ComboBoxStyle.DropDownList;
            type.Items.AddRange(types);
            Field(l_header, "Transaction Type", type).Width = 160;
            grid.Dock = DockStyle.Fill;
            form.Controls.Add(grid);
            form.Controls.Add(l_header);
            form.Width = 1000;
            form.Height = 560;
            return l_header;
        }
    }
}
