/*
 * When the type box reads "Purchase Inventory", entering a grid cell passes that row's location,
 * item and unit ids, with four labels, to a shared quantity-on-hand loader.
 */
using System;
using CustomClass;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace Lib1
{
	public partial class AP_PR : Form
	{
		public void AP_PR_Load(object sender, EventArgs e)
		{
			CustomModule.MyIcon(this);
		}

		public void DGV_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			// Header cells report index -1 and are skipped, and the trimmed type text must match
			// exactly, case included.
			if (e.RowIndex != -1 & e.ColumnIndex != -1 && Operators.CompareString(C_TYPE.Text.Trim(), "Purchase Inventory", false) == 0)
			{
				DataGridViewRow dataGridViewRow = DGV.Rows[e.RowIndex];
				string Locid = CustomModule.NullOK(dataGridViewRow.Cells["Location Id"].Value);
				string ItemID = CustomModule.NullOK(dataGridViewRow.Cells["Item Id"].Value);
				string UomID = CustomModule.NullOK(dataGridViewRow.Cells["Uom Id"].Value);
				CustomModule.MyLoadQOH(Locid, ItemID, UomID, new Label[] { T_LOC, T_LOC_ALL, T_QOH, T_QOH_ALL });
			}
		}
	}
}
