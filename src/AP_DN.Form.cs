/*
 * Lays out the debit note form. A type selector switches the grid between the purchase inventory
 * columns, plus the extra names listed, and the GL account columns. The constructor binds Ds to
 * ame_ap_dn_det rows filtered by var_id.
 */
using System.Data;
using System.Windows.Forms;
using CustomClass;
using MySql.Data.MySqlClient;

namespace Lib1
{
    // The debit note screen's controls and layout; Ds.Tables[0] is its detail table, loaded empty.
    public partial class AP_DN : Form
    {
        internal ComboBox C_TYPE = new ComboBox();
        internal DataGridView DGV = new DataGridView();
        // Hidden values of the note: [1] VAT percent, [2] WHT percent.
        internal TextBox[] TXT_HIDE = { new TextBox { Visible = false }, new TextBox { Visible = false }, new TextBox { Visible = false } };
        internal MySqlDataAdapter[] Da;
        internal DataSet Ds;
        internal bool Tax_Bf_Disc;
        internal double P_DEC_AMT_FOR = 2;
        internal double P_DEC_AMT_FUN = 2;
        internal int P_DEC_COST_FOR = 4;
        internal int P_DEC_COST_FUN = 4;
        internal int P_DEC_QTY_FUN = 2;

        public AP_DN()
        {
            InitializeComponent();
            Da = CustomModule.MySqlDataAdapter(new[] { "ame_ap_dn_det" }, "AP_DN", new[] { "var_id = @var_id" }, ref Ds);
        }

        /// <summary>
        /// The handler is attached before the index is set, so the startup selection already builds
        /// the grid's columns.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Debit Note";
            FormLayout.Frame(this, C_TYPE, DGV, FormLayout.PurchaseInventory, FormLayout.GlAccount).Controls.AddRange(TXT_HIDE);
            C_TYPE.SelectedIndexChanged += (s, e) =>
            {
                if (C_TYPE.Text == FormLayout.PurchaseInventory)
                    FormLayout.Columns(DGV, FormLayout.InventoryColumns, new[] { "Lot", "Lot Number", "Job No.", "Job Task No.", "Job_Line", "Job Planning Line No.", "Line" });
                else
                    FormLayout.Columns(DGV, FormLayout.GlColumns);
            };
            C_TYPE.SelectedIndex = 0;
        }
    }
}
