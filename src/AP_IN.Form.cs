/*
 * Builds the AP invoice form: header fields over a grid whose columns follow the type selector's
 * three choices. A small button rides on the current cell, with its Tag set to that column's name.
 * Clicking it, or pressing F2 while editing, first turns the placeholder row into a real one and
 * then runs BTN_GRID_Click for that column. Edits to columns 6 to 10 of inventory lines are
 * recalculated through Calculate_Detail.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CustomClass;
using MySql.Data.MySqlClient;

namespace Lib1
{
    // The AP invoice screen's controls, layout and grid events.
    public partial class AP_IN : Form
    {
        internal TextBox T_ID = new TextBox();
        internal ComboBox C_TYPE = new ComboBox();
        internal TextBox T_VEN = new TextBox();
        internal TextBox T_CUR = new TextBox { Width = 50 };
        internal TextBox T_CURRATE = new TextBox { Width = 70, Text = "1" };
        internal TextBox T_TERM = new TextBox();
        internal TextBox T_CLA = new TextBox();
        internal TextBox T_EMP = new TextBox();
        internal DateTimePicker T_DOCDATE = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        internal DataGridView DGV = new DataGridView();
        internal Button BTN_GRID = new Button { Text = "...", Width = 22, TabStop = false };
        internal TextBox TXT_GRID;
        internal MySqlDataAdapter[] Da;
        internal DataSet Ds;
        // The stock staging rows Permission_Save writes before AME_FUN_ITEM_NEG reads them.
        internal MySqlDataAdapter[] Da1;
        internal DataSet Ds1;
        internal int RecordBy;
        internal double P_DEC_AMT_FOR = 2;
        internal int P_DEC_QTY_FUN = 2;
        internal int P_DEC_COST_FOR = 4;

        public AP_IN()
        {
            InitializeComponent();
            // Ds1 is bound to ame_sys_tem_stock rows filtered by var_id.
            Da1 = CustomModule.MySqlDataAdapter(new[] { "ame_sys_tem_stock" }, "AP_IN_STOCK", new[] { "var_id = @var_id" }, ref Ds1);
        }

        private void InitializeComponent()
        {
            Text = "AP Invoice";
            var l_header = FormLayout.Frame(this, C_TYPE, DGV, FormLayout.PurchaseInventory, "Additional Costing", FormLayout.GlAccount);
            FormLayout.Field(l_header, "Invoice No.", T_ID);
            FormLayout.Field(l_header, "Date", T_DOCDATE);
            FormLayout.Field(l_header, "Vendor", T_VEN);
            FormLayout.Field(l_header, "Currency", T_CUR);
            FormLayout.Field(l_header, "Rate", T_CURRATE);
            FormLayout.Field(l_header, "Payment Term", T_TERM);
            FormLayout.Field(l_header, "Class", T_CLA);
            FormLayout.Field(l_header, "Employee", T_EMP);
            DGV.Controls.Add(BTN_GRID);
            C_TYPE.SelectedIndexChanged += (s, e) => MyColumns();
            C_TYPE.SelectedIndex = 0;
            DGV.CellEnter += DGV_CellEnter;
            DGV.CurrentCellChanged += DGV_CellEnter;
            DGV.Scroll += DGV_CellEnter;
            DGV.CellEndEdit += (s, e) =>
            {
                if (C_TYPE.Text == FormLayout.PurchaseInventory && e.ColumnIndex >= 6 && e.ColumnIndex <= 10)
                    Calculate_Detail(e.ColumnIndex, e.RowIndex);
            };
            DGV.EditingControlShowing += DGV_EditingControlShowing;
            BTN_GRID.Click += MyNewLine;
            BTN_GRID.Click += BTN_GRID_Click;
        }

        private void MyColumns()
        {
            switch (C_TYPE.Text)
            {
                case FormLayout.PurchaseInventory:
                    // Inventory lines get the shared inventory columns plus these named ones. Any
                    // type other than inventory or GL, including Additional Costing, falls to the
                    // default layout.
                    FormLayout.Columns(DGV, FormLayout.InventoryColumns, new[] { "Order", "Order_Line", "Order_Ser", "Report", "Lot", "Lot Number", "Account Id", "Job No.", "Job Task No.", "Job Planning Line No.", "Account Name", "Job_Line", "Services", "Line_No", "Line_Amount_LC" });
                    break;
                case FormLayout.GlAccount:
                    FormLayout.Columns(DGV, FormLayout.GlColumns);
                    break;
                default:
                    FormLayout.Columns(DGV, new[] { "Item Id", "Item Name", "Description", "Location Id", "Class Id", "Batch No", "AC Id", "AC Name", "Amount" });
                    break;
            }
        }

        /// <summary>Stands BTN_GRID at the right edge of the current cell, its Tag naming the cell's column; hidden while no cell is current or in view.</summary>
        private void DGV_CellEnter(object sender, EventArgs e)
        {
            var l_cell = DGV.CurrentCell;
            // With no current cell, or one scrolled out of view, the rectangle is empty and its
            // zero width hides the button.
            var l_rect = l_cell == null ? Rectangle.Empty : DGV.GetCellDisplayRectangle(l_cell.ColumnIndex, l_cell.RowIndex, false);
            BTN_GRID.Tag = l_cell?.OwningColumn.Name;
            BTN_GRID.SetBounds(l_rect.Right - BTN_GRID.Width, l_rect.Top, BTN_GRID.Width, l_rect.Height);
            BTN_GRID.Visible = l_rect.Width > 0;
            // Keeps the button above the cell's editing control.
            BTN_GRID.BringToFront();
        }

        /// <summary>F2 in an editing cell commits the text and opens the cell's lookup.</summary>
        private void OnKeyDownCell(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.F2)
                return;
            e.Handled = true;
            var l_cell = DGV.CurrentCell;
            // Ending the edit commits the typed text. The current cell is then set again from the
            // saved indices, and the same two handlers run in the order BTN_GRID.Click calls them.
            DGV.EndEdit();
            DGV.CurrentCell = DGV.Rows[l_cell.RowIndex].Cells[l_cell.ColumnIndex];
            MyNewLine(BTN_GRID, EventArgs.Empty);
            BTN_GRID_Click(BTN_GRID, EventArgs.Empty);
        }

        // A lookup on the grid's new row first makes that row a line, so the values it fills stay.
        private void MyNewLine(object sender, EventArgs e)
        {
            if (DGV.CurrentCell == null || !DGV.CurrentCell.OwningRow.IsNewRow)
                return;
            int l_col = DGV.CurrentCell.ColumnIndex;
            // Rows.Add inserts a row above the placeholder and returns its index; the current cell
            // moves to the same column of that row.
            DGV.CurrentCell = DGV.Rows[DGV.Rows.Add()].Cells[l_col];
        }
    }
}
