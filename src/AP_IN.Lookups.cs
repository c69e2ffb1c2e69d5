/*
 * Runs the grid's per-column lookups. BTN_GRID_Click reads the column name from BTN_GRID.Tag and
 * opens a DIALOG backed by a named procedure, passing the cell's current value and any filtering
 * cells as parameters. It then copies the chosen row's columns back into the current row, and some
 * columns pull defaults, prices or related cells along. An OK result takes the selection, while
 * Yes on dialogs opened with Pro_AddNew hands the row to a MyAddNew routine. Lot numbers are read
 * and written in ame_sys_lot directly. DGV_EditingControlShowing wires F2 on the editing text box
 * so the same lookup runs from the keyboard.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
namespace Lib1
{
  public partial class AP_IN : Form
  {
    public void BTN_GRID_Click(object sender, EventArgs e)
    {
      try
      {
        // With no current cell this throws, and the catch below shows the message instead of
        // failing the click.
        var r_cell = DGV.Rows[DGV.CurrentCell.RowIndex];
        // Tag is the column name set by DGV_CellEnter; a name with no case only commits the edit.
        switch (Conversions.ToString(BTN_GRID.Tag))
        {
          case "Item Id":
            {
              var f2 = new CustomClass.DIALOG();
              // Pro_AddNew goes with the Yes branch below, which calls MyAddNewItem for this row.
              f2.Pro_AddNew = true;
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_MT_ITE";
              f2.Pro_Param.Add(r_cell.Cells["Item Id"].Value);
              f2.Pro_Param.Add("TRUE");
              f2.ShowDialog();
              switch (f2.DialogResult)
              {
                case DialogResult.OK:
                  {
                    // The chosen row's column 0 is the id and column 1 the name.
                    var r = f2.dgv.SelectedRows[0];
                    r_cell.Cells["Item Id"].Value = r.Cells[0].Value;
                    r_cell.Cells["Item Name"].Value = r.Cells[1].Value;
                    // Inventory lines take the item's default description, unit, VAT and WHT flags
                    // from the first list entry and its price from the second. They are then
                    // recalculated as if column 7 had been edited.
                    if (Operators.CompareString(C_TYPE.Text.Trim(), "Purchase Inventory", false) == 0)
                    {
                      var l_list = MyDefUomAndPrice(Conversions.ToString(r_cell.Cells["Item Id"].Value), "");
                      var r_def = l_list[0] as DataRow;
                      r_cell.Cells["Description"].Value = r_def["DEF_DESC"];
                      r_cell.Cells["Uom Id"].Value = r_def["DEF_UOM"];
                      r_cell.Cells["VAT"].Value = r_def["DEF_VAT"];
                      r_cell.Cells["WHT"].Value = r_def["DEF_WHT"];
                      r_cell.Cells[7].Value = l_list[1];
                      Calculate_Detail(7, r_cell.Index);
                    }

                    // The first row takes the header's class. Later rows copy the class from the
                    // row above, plus the AC id and name for Additional Costing, or the location
                    // otherwise.
                    if (r_cell.Index == 0)
                      r_cell.Cells["Class Id"].Value = T_CLA.Text.Trim();
                    else
                    {
                      var rold = DGV.Rows[DGV.CurrentCell.RowIndex - 1];
                      r_cell.Cells["Class Id"].Value = rold.Cells["Class Id"].Value;
                      if (Operators.CompareString(C_TYPE.Text.Trim(), "Additional Costing", false) == 0)
                      {
                        r_cell.Cells["AC Id"].Value = rold.Cells["AC Id"].Value;
                        r_cell.Cells["AC Name"].Value = rold.Cells["AC Name"].Value;
                      }
                      else
                        r_cell.Cells["Location Id"].Value = rold.Cells["Location Id"].Value;
                    }

                    if (Operators.CompareString(C_TYPE.Text.Trim(), "Additional Costing", false) == 0)
                    {
                      // Additional Costing then overwrites batch and location with the pair
                      // BatchLoc returns for the picked item.
                      var l_batch = BatchLoc(Conversions.ToString(r.Cells[0].Value));
                      r_cell.Cells["Batch No"].Value = l_batch[0];
                      r_cell.Cells["Location Id"].Value = l_batch[1];
                    }
                    break;
                  }
                case DialogResult.Yes:
                  {
                    MyAddNewItem(true, r_cell);
                    break;
                  }
              }

              f2.Dispose();
              // Each case disposes its dialog before leaving, whatever the result.
              f2 = null;
              break;
            }

          case "AC Id":
            {
              var f2 = new CustomClass.DIALOG();
              // The additional-cost lookup has no add-new option, so only OK changes the row.
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_SYS_ADD_COST";
              f2.Pro_Param.Add(r_cell.Cells["AC Id"].Value);
              f2.Pro_Param.Add("TRUE");
              if (f2.ShowDialog() == DialogResult.OK)
              {
                {
                  var r = f2.dgv.SelectedRows[0];
                  r_cell.Cells["AC Id"].Value = r.Cells[0].Value;
                  r_cell.Cells["AC Name"].Value = r.Cells[1].Value;
                }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Batch No":
            {
              var f2 = new CustomClass.DIALOG();
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_SL_IC_BATCH";
              f2.Pro_Param.Add(r_cell.Cells["Batch No"].Value);
              // The batch list is filtered by the row's item, and the picked batch brings its
              // location along.
              f2.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Item Id"].Value));
              if (f2.ShowDialog() == DialogResult.OK)
              {
                {
                  var r = f2.dgv.SelectedRows[0];
                  r_cell.Cells["Batch No"].Value = r.Cells[0].Value;
                  r_cell.Cells["Location Id"].Value = r.Cells[1].Value;
                }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Description":
            {
              var r_current = DGV.Rows[DGV.CurrentCell.RowIndex].Cells["Description"];
              // The description is edited in a separate box, with trailing spaces trimmed on the
              // way in and on the way out.
              var f1 = new CustomClass.DESC(CustomClass.CustomModule.NullOK(r_current.Value).TrimEnd());
              if (f1.ShowDialog() == DialogResult.OK)
                r_current.Value = f1.T_DESC.Text.TrimEnd();
              f1.Dispose();
              break;
            }

          case "Location Id":
            {
              // The location list opens with the row's item id as its first parameter.
              var f2 = new CustomClass.DIALOG();
              f2.Pro_AddNew = true;
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_MT_LOC";
              f2.Pro_Param.Add(r_cell.Cells["Item Id"].Value);
              f2.Pro_Param.Add("TRUE");
              f2.ShowDialog();
              switch (f2.DialogResult)
              {
                case DialogResult.OK:
                  {
                    var r = f2.dgv.SelectedRows[0];
                    r_cell.Cells["Location Id"].Value = r.Cells[0].Value;
                    break;
                  }
                case DialogResult.Yes:
                  {
                    MyAddNewLocation(r_cell);
                    break;
                  }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Class Id":
            {
              var f2 = new CustomClass.DIALOG();
              f2.Pro_AddNew = true;
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_MT_CLA";
              f2.Pro_Param.Add(r_cell.Cells["Class Id"].Value);
              f2.Pro_Param.Add("TRUE");
              f2.ShowDialog();
              switch (f2.DialogResult)
              {
                case DialogResult.OK:
                  {
                    var r = f2.dgv.SelectedRows[0];
                    r_cell.Cells["Class Id"].Value = r.Cells[0].Value;
                    break;
                  }
                case DialogResult.Yes:
                  {
                    MyAddNewClass(r_cell);
                    break;
                  }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Uom Id":
            {
              var f2 = new CustomClass.DIALOG();
              f2.Pro_AddNew = true;
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_MT_ITE_UOM";
              // NullOK turns the cells into strings for the parameters.
              f2.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Uom Id"].Value));
              f2.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Item Id"].Value));
              f2.ShowDialog();
              switch (f2.DialogResult)
              {
                case DialogResult.OK:
                  {
                    var r = f2.dgv.SelectedRows[0];
                    r_cell.Cells["Uom Id"].Value = r.Cells[0].Value;
                    if (Operators.CompareString(C_TYPE.Text.Trim(), "Purchase Inventory", false) == 0)
                    {
                      // Choosing a unit reprices inventory lines from MyDefUomAndPrice for that
                      // item and unit, then recalculates from column 7.
                      var l_list = MyDefUomAndPrice(Conversions.ToString(r_cell.Cells["Item Id"].Value), Conversions.ToString(r_cell.Cells["Uom Id"].Value));
                      r_cell.Cells[7].Value = l_list[1];
                      Calculate_Detail(7, r_cell.Index);
                    }

                    break;
                  }
                case DialogResult.Yes:
                  {
                    // Yes here calls MyAddNewItem with false, where the item lookup passes true.
                    MyAddNewItem(false, r_cell);
                    break;
                  }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Account Id":
            {
              var f2 = new CustomClass.DIALOG();
              f2.Pro_AddNew = true;
              f2.Pro_ProcedureName = "AME_PRO_DIALOG_MT_ACC";
              f2.Pro_Param.Add(r_cell.Cells["Account Id"].Value);
              f2.Pro_Param.Add("TRUE");
              f2.ShowDialog();
              switch (f2.DialogResult)
              {
                case DialogResult.OK:
                  {
                    var r = f2.dgv.SelectedRows[0];
                    r_cell.Cells["Account Id"].Value = r.Cells[0].Value;
                    r_cell.Cells["Account Name"].Value = r.Cells[1].Value;
                    // The class is filled the same way as after an item pick.
                    if (r_cell.Index == 0)
                      r_cell.Cells["Class Id"].Value = T_CLA.Text.Trim();
                    else
                    {
                      var rold = DGV.Rows[DGV.CurrentCell.RowIndex - 1];
                      r_cell.Cells["Class Id"].Value = rold.Cells["Class Id"].Value;
                    }

                    break;
                  }
                case DialogResult.Yes:
                  {
                    MyAddNewAccount(r_cell);
                    break;
                  }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Lot Number":
            {
              var f2 = new AP_IN_LOT();
              // A blank Lot Number marks a new lot with Tag 0; otherwise Tag holds the lot id from
              // the Lot column. The title follows from Tag.
              if (Operators.CompareString(CustomClass.CustomModule.NullOK(r_cell.Cells["Lot Number"].Value), "", false) == 0)
                f2.T_ID.Tag = 0;
              else
                f2.T_ID.Tag = CustomClass.CustomModule.ToDouble(r_cell.Cells["Lot"].Value, 0);
              if (Operators.ConditionalCompareObjectEqual(f2.T_ID.Tag, 0, false))
                f2.Text = "Add Lot Number";
              else
                f2.Text = "Edit Lot Number";
              string l_table = "ame_sys_lot";
              string l_field = @"COALESCE(var_name, '') AS `var_name`, COALESCE(dat_from, DATE(NOW())) AS `dat_from`, COALESCE(dat_to, DATE(NOW())) AS `dat_to`, COALESCE(var_desc, '') AS `var_desc`";
              // The lot row, with blanks replaced by empty text and missing dates by today's date,
              // fills the form only when the id finds one.
              var l_list = CustomClass.CustomModule.GetTable(l_table, l_field, null, new object[] { "int_lotid", "=", f2.T_ID.Tag }, null, null);
              if (l_list.Rows.Count > 0)
              {
                f2.T_ID.Text = Conversions.ToString(l_list.AsEnumerable().ElementAtOrDefault(0)["var_name"]);
                f2.D_DATE.Value = Conversions.ToDate(l_list.AsEnumerable().ElementAtOrDefault(0)["dat_from"]);
                f2.D_EXPIRY.Value = Conversions.ToDate(l_list.AsEnumerable().ElementAtOrDefault(0)["dat_to"]);
                f2.T_DESC.Text = Conversions.ToString(l_list.AsEnumerable().ElementAtOrDefault(0)["var_desc"]);
              }

              // Nothing is saved unless the lot form returns OK, and the grid cells change only
              // after the table write.
              if (f2.ShowDialog() == DialogResult.OK)
              {
                if (Operators.ConditionalCompareObjectEqual(f2.T_ID.Tag, 0, false))
                {
                  // A new lot id is the highest existing id plus one, or 1 when the table is
                  // empty; with ids up to 7 the new lot is 8.
                  int l_lot = Conversions.ToInteger(CustomClass.CustomModule.GetTable("ame_sys_lot T1", "COALESCE(MAX(T1.int_lotid), 0) + 1", null, null, null, null).AsEnumerable().ElementAtOrDefault(0)[0]);
                  // Each date keeps the picked day but takes the current clock time, so saving at
                  // 14:30 stores the chosen day at 14:30.
                  CustomClass.CustomModule.InsertTable("ame_sys_lot", new object[] { "int_lotid", l_lot, "var_name", f2.T_ID.Text.Trim(), "dat_from", f2.D_DATE.Value.Date.Add(Microsoft.VisualBasic.DateAndTime.Now.TimeOfDay), "dat_to", f2.D_EXPIRY.Value.Date.Add(Microsoft.VisualBasic.DateAndTime.Now.TimeOfDay), "var_desc", f2.T_DESC.Text.Trim() });
                  r_cell.Cells["Lot"].Value = l_lot;
                  r_cell.Cells["Lot Number"].Value = f2.T_ID.Text.Trim();
                }
                else
                {
                  // An existing lot is updated in place, and the row keeps its id.
                  CustomClass.CustomModule.UpdateTable("ame_sys_lot", new object[] { "int_lotid", "=", f2.T_ID.Tag }, new object[] { "var_name", f2.T_ID.Text.Trim(), "dat_from", f2.D_DATE.Value.Date.Add(Microsoft.VisualBasic.DateAndTime.Now.TimeOfDay), "dat_to", f2.D_EXPIRY.Value.Date.Add(Microsoft.VisualBasic.DateAndTime.Now.TimeOfDay), "var_desc", f2.T_DESC.Text.Trim() });
                  r_cell.Cells["Lot"].Value = f2.T_ID.Tag;
                  r_cell.Cells["Lot Number"].Value = f2.T_ID.Text.Trim();
                }
              }

              f2.Dispose();
              f2 = null;
              break;
            }

          case "Job No.":
            {
              var f1 = new CustomClass.DIALOG();
              f1.Pro_ProcedureName = "AME_PRO_DIALOG_JC_JOB";
              f1.Pro_Param.Add(r_cell.Cells["Job No."].Value);
              // The job list opens on the row's current job.
              var l_Res = f1.ShowDialog();
              if (l_Res == DialogResult.OK)
              {
                var r = f1.dgv.SelectedRows[0];
                // Picking a different job clears the task and planning line, which are looked up
                // per job; picking the same job again keeps them.
                if (Operators.CompareString(CustomClass.CustomModule.NullOK(r_cell.Cells["Job No."].Value), CustomClass.CustomModule.NullOK(r.Cells[0].Value), false) != 0)
                {
                  r_cell.Cells["Job Task No."].Value = "";
                  r_cell.Cells["Job Planning Line No."].Value = "";
                }

                r_cell.Cells["Job No."].Value = r.Cells[0].Value;
              }

              f1.Dispose();
              f1 = null;
              break;
            }

          case "Job Task No.":
            {
              var f1 = new CustomClass.DIALOG();
              f1.Pro_ProcedureName = "AME_PRO_DIALOG_JC_TASK";
              // Tasks are listed for the row's job.
              f1.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Job Task No."].Value));
              f1.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Job No."].Value));
              var l_Res = f1.ShowDialog();
              if (l_Res == DialogResult.OK)
              {
                var r = f1.dgv.SelectedRows[0];
                // A different task likewise clears the planning line.
                if (Operators.CompareString(CustomClass.CustomModule.NullOK(r_cell.Cells["Job Task No."].Value), CustomClass.CustomModule.NullOK(r.Cells[0].Value), false) != 0)
                  r_cell.Cells["Job Planning Line No."].Value = "";
                r_cell.Cells["Job Task No."].Value = r.Cells[0].Value;
              }

              f1.Dispose();
              f1 = null;
              break;
            }

          case "Job Planning Line No.":
            {
              var f1 = new CustomClass.DIALOG();
              // The planning-line list is filtered by job and task, with "BUDGET" as a further
              // fixed argument.
              f1.Pro_ProcedureName = "AME_PRO_DIALOG_JC_JPL";
              f1.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Job Planning Line No."].Value));
              f1.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Job No."].Value));
              f1.Pro_Param.Add(CustomClass.CustomModule.NullOK(r_cell.Cells["Job Task No."].Value));
              f1.Pro_Param.Add("BUDGET");
              var l_Res = f1.ShowDialog();
              if (l_Res == DialogResult.OK)
              {
                var r = f1.dgv.SelectedRows[0];
                r_cell.Cells["Job Planning Line No."].Value = r.Cells[0].Value;
              }

              f1.Dispose();
              f1 = null;
              break;
            }
        }

        // Commits the values written into the row and returns focus from the dialog to the grid.
        DGV.EndEdit();
        DGV.Select();
      }
      catch (Exception ex)
      {
        // Any failure in a lookup is shown through Loading_Message with the exception text.
        CustomClass.CustomModule.Loading_Message(CustomClass.CustomModule.MSG_TYPE.Error, CustomClass.CustomModule.MSG_KEY.Error_Message, new string[] { ex.Message });
      }
    }

    /// <summary>
    /// The grid raises this whenever a cell starts editing; TXT_GRID keeps the current editing text
    /// box.
    /// </summary>
    public void DGV_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      TXT_GRID = e.Control as TextBox;
      // The grid reuses its editing controls, so the handler is removed before being added, which
      // keeps a single F2 handler per text box.
      if (TXT_GRID.IsHandleCreated)
        TXT_GRID.KeyDown -= OnKeyDownCell;
      TXT_GRID.KeyDown += OnKeyDownCell;
    }

  }
}
