/*
 * Lays out the purchase request screen: a type box picks which column set the grid shows, and a
 * bottom strip holds labels captioned Location and QOH.
 */
using System.Windows.Forms;

namespace Lib1
{
    // The purchase request screen's controls and layout.
    public partial class AP_PR : Form
    {
        internal ComboBox C_TYPE = new ComboBox();
        internal DataGridView DGV = new DataGridView();
        internal Label T_LOC = new Label { AutoSize = true, Margin = new Padding(0, 7, 8, 0) };
        internal Label T_LOC_ALL = new Label { AutoSize = true, Margin = new Padding(0, 7, 8, 0) };
        internal Label T_QOH = new Label { AutoSize = true, Margin = new Padding(0, 7, 8, 0) };
        internal Label T_QOH_ALL = new Label { AutoSize = true, Margin = new Padding(0, 7, 8, 0) };
        internal double P_DEC_AMT_FOR = 2;

        public AP_PR()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The type handler is attached before SelectedIndex = 0, so the first type's columns are
        /// built at once; the purchase inventory text selects InventoryColumns, any other text
        /// GlColumns.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Purchase Request";
            FormLayout.Frame(this, C_TYPE, DGV, FormLayout.PurchaseInventory, FormLayout.GlAccount);
            var l_qoh = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 28 };
            FormLayout.Field(l_qoh, "Location:", T_LOC);
            FormLayout.Field(l_qoh, "QOH:", T_QOH);
            FormLayout.Field(l_qoh, "", T_LOC_ALL);
            FormLayout.Field(l_qoh, "QOH:", T_QOH_ALL);
            Controls.Add(l_qoh);
            C_TYPE.SelectedIndexChanged += (s, e) => FormLayout.Columns(DGV, C_TYPE.Text == FormLayout.PurchaseInventory ? FormLayout.InventoryColumns : FormLayout.GlColumns);
            C_TYPE.SelectedIndex = 0;
            Load += AP_PR_Load;
            DGV.CellEnter += DGV_CellEnter;
        }
    }
}
