/*
 * Checks an accounts-payable document on this form before it is saved or posted, and returns true
 * as soon as any check fails so that the caller stops. Header checks run first: transaction type,
 * vendor and currency, optional payment term, class and employee, and a non-empty line grid. The
 * switch then runs per-line checks against master tables for the chosen type. For Purchase
 * Inventory it also checks lines against orders, stages quantities through a second dataset and
 * asks the database about negative stock. On REPOST or DELETEPOST it also rewrites cost rows.
 * Every path that gets through ends with the vendor period check.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Lib1
{
    public partial class AP_IN : System.Windows.Forms.Form
    {

        /// <summary>
        /// Returns true to stop the save and false when every check passes; most failures move the
        /// grid's current cell to the first offending cell. Type selects which line checks run, and
        /// Action picks the negative-stock mode and decides whether cost rows are reposted. Only
        /// the first failing row of each check is reported, because each query ends in
        /// FirstOrDefault.
        /// </summary>
        public bool Permission_Save(string Type, string Action)
        {
            // Please select Biling Type.
            if (CustomModule.InvalidComboBox(C_TYPE, new[] { "Transaction Type" }))
                return true;
            // Please check Vendor.
            if (CustomModule.InvalidTextBoxDatabase(T_VEN, new[] { "Vendor" }, "ame_mt_ven", "var_id", "var_id", "=", T_VEN.Text.Trim(), "AND", "tin_inactive", "=", 0))
                return true;
            // Please check Currency.
            if (CustomModule.InvalidTextBoxDatabase(T_VEN, new[] { "Currency" }, "ame_mt_ven", "var_id", "var_id", "=", T_VEN.Text.Trim(), "AND", "var_cur", "=", T_CUR.Text.Trim()))
                return true;
            // Please check Term. 
            if (!string.Equals(T_TERM.Text.Trim(), "") && CustomModule.InvalidTextBoxDatabase(T_TERM, new[] { "Payment Term" }, "ame_mt_pmt_term", "var_id", "var_id", "=", T_TERM.Text.Trim(), "AND", "tin_inactive", "=", 0))
                return true;
            // Please check class.
            if (CustomModule.SysClass(T_CLA.Text.Trim()) && CustomModule.InvalidTextBoxDatabase(T_CLA, new[] { "Class" }, "ame_mt_cla", "var_id", "var_id", "=", T_CLA.Text.Trim(), "AND", "tin_inactive", "=", 0))
                return true;

            // Employee is optional: a blank box skips the lookup, and only a non-blank id must
            // match an active employee.
            if (!string.Equals(T_EMP.Text.Trim(), "") && CustomModule.InvalidTextBoxDatabase(T_EMP, new[] { "Employee" }, "ame_mt_emp", "var_id", "var_id", "=", T_EMP.Text.Trim(), "AND", "tin_inactive", "=", 0))
                return true;

            // Line item cannot be empty.
            if (CustomModule.InvalidLineNumber(DGV, CustomModule.MyOperator.Count))
                return true;

            // EndEdit commits the value still being typed in the active cell, so the row checks
            // below see it and not the last committed value.
            DGV.EndEdit();
            DGV.Select();

            string strTypeName = C_TYPE.Text.Trim();
            if (string.Equals(strTypeName, "Purchase Inventory"))
            {
                // The adapter set depends on the type text in the combo box, not on the Type
                // argument. The Purchase Inventory set names two tables, and the repost step below
                // writes through index 1 of Da and Ds.
                Da = CustomModule.MySqlDataAdapter(new[] { "ame_ap_in_det", "ame_sys_tem_ap_in" }, "AP_IN_PI", new[] { "var_id = @var_id", "int_line = @int_line" }, ref Ds);
            }
            else if (string.Equals(strTypeName, "Additional Costing"))
            {
                Da = CustomModule.MySqlDataAdapter(new[] { "ame_ap_in_det" }, "AP_IN_AC", new[] { "var_id = @var_id" }, ref Ds);
            }
            else if (string.Equals(strTypeName, "Apply to GL Account"))
            {
                Da = CustomModule.MySqlDataAdapter(new[] { "ame_ap_in_det" }, "AP_IN_GL", new[] { "var_id = @var_id" }, ref Ds);
            }

            // A null Type is treated as empty and matches no case, like "Additional Costing", so
            // only the header checks above and the period check at the end apply.
            switch (Type ?? "")
            {
                case "Purchase Inventory":
                    {
                        // Permission - start
                        // Get Items from Item Master
                        var _Item_ = DGV.Rows.Cast<DataGridViewRow>().Where(x => !CustomModule.EnableServices || CustomModule.NullCheckString(x.Cells["Services"].Value, "") == "").Select(row => CustomModule.NullCheckString(row.Cells["Item Id"].Value, "")).ToArray();
                        // Loads only active items whose ids appear on non-service lines, with
                        // tin_lot coalesced to 0 so a missing lot flag reads as "no lot".
                        DataTable _DT_Item = CustomModule.GetTable("ame_mt_ite", "var_id, COALESCE(tin_lot, 0) AS `tin_lot`", null, new object[] { "tin_inactive", "=", 0, "AND", "var_id", "IN", _Item_ });
                        // Keying on var_id lets Rows.Find look up each grid item id directly.
                        _DT_Item.PrimaryKey = new[] { _DT_Item.Columns[0] };

                        // When services are enabled, rows with any Services value are skipped.
                        // Every other row must name an item that was loaded above, that is, an
                        // active one.
                        DataGridViewCell invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => (!CustomModule.EnableServices || CustomModule.NullCheckString(x.Cells["Services"].Value, "") == "") && _DT_Item.Rows.Find(CustomModule.NullCheckString(x.Cells["Item Id"].Value, "")) == null).Select(X => X.Cells["Item Id"]).FirstOrDefault();
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Item");
                            // Pointing CurrentCell at the failing cell puts the user straight on
                            // the value to correct.
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Permission - end

                        // Lot permission - start
                        if (CustomModule.System_EnableLotNumber)
                        {
                            // This runs only when lot numbers are enabled. A non-service row whose
                            // item has tin_lot = 1 must carry a Lot value. Find can return a row
                            // here because the item check above has already rejected every
                            // non-service row whose item was not loaded, under the same Services
                            // filter.
                            invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => (!CustomModule.EnableServices || CustomModule.NullCheckString(x.Cells["Services"].Value, "") == "") && Convert.ToInt32(CustomModule.NullCheck(_DT_Item.Rows.Find(CustomModule.NullCheckString(x.Cells["Item Id"].Value, ""))["tin_lot"], 0)) == 1 && CustomModule.NullCheckString(x.Cells["Lot"].Value, "") == "").Select(X => X.Cells["Item Id"]).FirstOrDefault();
                            if (!object.ReferenceEquals(invalidCell, null))
                            {
                                // {0} does not exist.
                                CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Lot Number");
                                DGV.CurrentCell = invalidCell;
                                return true;
                            }
                        }

                        // Lot permission - end

                        // Location - start
                        // Get only active Locations
                        var _DT_Location_ = CustomModule.GetTable("ame_mt_loc", "var_id", null, new object[] { "tin_inactive", "=", 0 });
                        _DT_Location_.PrimaryKey = new[] { _DT_Location_.Columns[0] };

                        // Non-service rows must name an active location. Service rows skip this
                        // check, just as they skip the item check.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => (!CustomModule.EnableServices || CustomModule.NullCheckString(x.Cells["Services"].Value, "") == "") && _DT_Location_.Rows.Find(CustomModule.NullCheckString(x.Cells["Location Id"].Value, "")) == null).Select(X => X.Cells["Location Id"]).FirstOrDefault();
                        // Location Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Location");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Location - end

                        // Class - start
                        // Get only Classes that are present in Master
                        DataTable _DT_Class_ = CustomModule.GetTable("ame_mt_cla", "var_id", null, new object[] { "tin_inactive", "=", 0 });
                        _DT_Class_.PrimaryKey = new[] { _DT_Class_.Columns[0] };

                        // Class is optional per line: only non-blank class ids are looked up among
                        // active classes.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Class Id"].Value, "") != "" && _DT_Class_.Rows.Find(CustomModule.NullCheckString(x.Cells["Class Id"].Value, "")) == null).Select(X => X.Cells["Class Id"]).FirstOrDefault();
                        // Class Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // Only the first unknown class is examined. If SysClass returns false
                            // for it, the check passes without a message, and no later row is
                            // tested.
                            if (CustomModule.SysClass(CustomModule.NullOK(invalidCell.Value)))
                            {
                                // {0} does not exist.
                                CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Class");
                                DGV.CurrentCell = invalidCell;
                                return true;
                            }
                        }

                        // Class - end

                        // UOM - start

                        // Lets check UOM and Item UOM in DB
                        // Don't ask why we used Item UOM instead of UOM. There is logical thinking behind the code. Please don't change.
                        DataTable _DT_Item_UOM = CustomModule.GetTable("ame_mt_ite_uom", "var_id, var_uomid");
                        // Composite key (item id, UOM id) so Find matches a pair, not a UOM alone.
                        _DT_Item_UOM.PrimaryKey = new[] { _DT_Item_UOM.Columns[0], _DT_Item_UOM.Columns[1] };
                        // A non-blank UOM must be set up for that row's item. Example: if item A
                        // has UOMs PCS and BOX, a row A/KG fails, while A/BOX passes even when
                        // another item also uses BOX.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Uom Id"].Value, "") != "" && _DT_Item_UOM.Rows.Find(new object[] { CustomModule.NullCheckString(x.Cells["Item Id"].Value, ""), CustomModule.NullCheckString(x.Cells["Uom Id"].Value, "") }) == null).Select(X => X.Cells["Uom Id"]).FirstOrDefault();
                        // UOM Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Unit of Measure");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // UOM - end

                        var _DT_RW = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Item Id"].Value, "") != "").ToList();

                        // orderExists does a linear scan of the table for a var_id equal to the
                        // row's Order cell. Both sides go through NullCheckString, so null cells
                        // compare as "".
                        Func<DataTable, DataGridViewRow, bool> orderExists = (table, x) => table.AsEnumerable().Any(s => CustomModule.NullCheckString(s["var_id"], "") == CustomModule.NullCheckString(x.Cells["Order"].Value, ""));
                        Func<DataTable, DataGridViewRow, bool> lineExists = (table, x) => table.AsEnumerable().Any(s => CustomModule.NullCheckString(s["var_id"], "") == CustomModule.NullCheckString(x.Cells["Order"].Value, "")
                            && CustomModule.NullCheckString(s["int_poline"], "") == CustomModule.NullCheckString(x.Cells["Order_Line"].Value, "")
                            && CustomModule.NullCheckString(s["var_itemid"], "") == CustomModule.NullCheckString(x.Cells["Item Id"].Value, "")
                            && CustomModule.NullCheckString(s["var_locid"], "") == CustomModule.NullCheckString(x.Cells["Location Id"].Value, "")
                            && CustomModule.NullCheckString(s["var_uomid"], "") == CustomModule.NullCheckString(x.Cells["Uom Id"].Value, ""));

                        // PO In Permission - start
                        if (_DT_RW.Count > 0)
                        {
                            // The order checks below run only when ame_sys_config has a RECEIVE
                            // row whose var_name is FALSE; otherwise the code goes straight to the
                            // quantity checks.
                            if (CustomModule.GetTable("ame_sys_config T1", "T1.var_id", null, new object[] { "T1.var_id", "=", "RECEIVE", "AND", "T1.var_name", "=", "FALSE" }).Rows.Count > 0)
                            {
                                // get matching item between In and PO
                                DataTable _DT_Supply = CustomModule.GetProcedure("AME_PRO_LOAD_ORDER", "P1", "AP-IN-PR-PI", "P2", "'" + string.Join("','", _DT_RW.Select(x => Convert.ToString(x.Cells["Order"].Value).Replace("'", "''")).Distinct().ToList()) + "'", "P3", T_ID.Text.Trim(), "P4", T_CUR.Text.Trim()).Tables[0];
                                // Setting a primary key on a DataTable requires unique values, so
                                // two procedure rows with the same six key values would make this
                                // assignment throw.
                                _DT_Supply.PrimaryKey = new[] { _DT_Supply.Columns["NumType"], _DT_Supply.Columns["var_id"], _DT_Supply.Columns["int_poline"], _DT_Supply.Columns["var_itemid"], _DT_Supply.Columns["var_locid"], _DT_Supply.Columns["var_uomid"] };

                                // The P2 argument above is the distinct order numbers, each
                                // quoted, with any single quote doubled. Example: orders PO1, PO1
                                // and O'B become 'PO1','O''B'. Rows with an empty Report cell are
                                // checked against the AP-IN-PR-PI result.
                                var pendingRows = _DT_RW.Where(x => CustomModule.NullCheckString(x.Cells["Report"].Value, "") == "").ToList();
                                invalidCell = pendingRows.Where(x => !orderExists(_DT_Supply, x)).Select(row => row.Cells["Order"]).FirstOrDefault();
                                // Permission
                                if (!object.ReferenceEquals(invalidCell, null))
                                {
                                    // This failure moves the focus only; no message is shown in
                                    // this method.
                                    DGV.CurrentCell = invalidCell;
                                    return true;
                                }

                                // The order exists, but no supply row matches this line's order
                                // line, item, location and UOM together, so the Item Id cell is
                                // focused.
                                invalidCell = pendingRows.Where(x => !lineExists(_DT_Supply, x)).Select(row => row.Cells["Item Id"]).FirstOrDefault();
                                // Permission
                                if (!object.ReferenceEquals(invalidCell, null))
                                {
                                    DGV.CurrentCell = invalidCell;
                                    return true;
                                }

                                // get matching item between In and Row
                                _DT_Supply = CustomModule.GetProcedure("AME_PRO_LOAD_ORDER", "P1", "AP-IN-PO-PI", "P2", "'" + string.Join("','", _DT_RW.Select(x => Convert.ToString(x.Cells["Order"].Value).Replace("'", "''")).Distinct().ToList()) + "'", "P3", T_ID.Text.Trim(), "P4", T_CUR.Text.Trim()).Tables[0];
                                // The same six-column key is applied to the AP-IN-PO-PI result,
                                // with the same uniqueness rule.
                                _DT_Supply.PrimaryKey = new[] { _DT_Supply.Columns["NumType"], _DT_Supply.Columns["var_id"], _DT_Supply.Columns["int_poline"], _DT_Supply.Columns["var_itemid"], _DT_Supply.Columns["var_locid"], _DT_Supply.Columns["var_uomid"] };

                                // Rows that have a Report value are checked against the second
                                // procedure result instead, so each item row is tested against
                                // exactly one of the two results.
                                var reportedRows = _DT_RW.Where(x => CustomModule.NullCheckString(x.Cells["Report"].Value, "") != "").ToList();

                                // The order number must appear in the AP-IN-PO-PI result.
                                invalidCell = reportedRows.Where(x => !orderExists(_DT_Supply, x)).Select(row => row.Cells["Order"]).FirstOrDefault();
                                // Permission
                                if (!object.ReferenceEquals(invalidCell, null))
                                {
                                    DGV.CurrentCell = invalidCell;
                                    return true;
                                }

                                // The full five-value line match for reported rows. As above, the
                                // user gets focus but no message.
                                invalidCell = reportedRows.Where(x => !lineExists(_DT_Supply, x)).Select(row => row.Cells["Item Id"]).FirstOrDefault();
                                // Permission
                                if (!object.ReferenceEquals(invalidCell, null))
                                {
                                    DGV.CurrentCell = invalidCell;
                                    return true;
                                }
                            }
                        }
                        // To Check Order Quantity
                        var _DT_PO_InDet = CustomModule.GetTable("ame_ap_in_det T1", "COALESCE(T1.int_poline, 0) AS `int_poline`, COALESCE(T1.var_itemid, '') AS `var_itemid`, COALESCE(T1.var_locid, '') AS `var_locid`, COALESCE(T1.var_uomid, '') AS `var_uomid`, T1.dou_orderqty, T1.dou_orderfoc", "T1.int_line", new object[] { "var_id", "=", T_ID.Text.Trim() });
                        // Keyed on order line, item, location and UOM of the lines already saved
                        // for this document id. The COALESCE calls turn nulls into 0 or '' so that
                        // they can be part of the key. The order number is not in the key.
                        _DT_PO_InDet.PrimaryKey = new[] { _DT_PO_InDet.Columns[0], _DT_PO_InDet.Columns[1], _DT_PO_InDet.Columns[2], _DT_PO_InDet.Columns[3] };

                        // Only rows that carry an order number take part in the quantity limits.
                        var orderRows = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Order"].Value, "") != "").ToList();
                        // Rows that match no saved line are skipped, so new lines pass. Example:
                        // saved dou_orderqty 10 and grid Quantity 12 fails, while Quantity 10
                        // passes.
                        invalidCell = orderRows.Where(x =>
                        {
                            DataRow saved = _DT_PO_InDet.Rows.Find(new object[] { CustomModule.NullCheckString(x.Cells["Order_Line"].Value, ""), CustomModule.NullCheckString(x.Cells["Item Id"].Value, ""), CustomModule.NullCheckString(x.Cells["Location Id"].Value, ""), CustomModule.NullCheckString(x.Cells["Uom Id"].Value, "") });
                            return saved != null && CustomModule.SysCurNum(x.Cells["Quantity"].Value) > CustomModule.SysCurNum(saved["dou_orderqty"]);
                        }).Select(X => X.Cells["Quantity"]).FirstOrDefault();
                        // In Quantity is increasing the PO Quantity
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // The quantity limit also fails without a message and only moves the
                            // focus.
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // The same limit for FOC quantity against the saved dou_orderfoc; this
                        // failure also focuses the Quantity cell.
                        invalidCell = orderRows.Where(x =>
                        {
                            DataRow saved = _DT_PO_InDet.Rows.Find(new object[] { CustomModule.NullCheckString(x.Cells["Order_Line"].Value, ""), CustomModule.NullCheckString(x.Cells["Item Id"].Value, ""), CustomModule.NullCheckString(x.Cells["Location Id"].Value, ""), CustomModule.NullCheckString(x.Cells["Uom Id"].Value, "") });
                            return saved != null && CustomModule.SysCurNum(x.Cells["FOC_Quantity"].Value) > CustomModule.SysCurNum(saved["dou_orderfoc"]);
                        }).Select(X => X.Cells["Quantity"]).FirstOrDefault();
                        // In FOC Quantity is increasing the PO FOC Quantity
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // To Check Order Quantity - End

                        // Job Number - start
                        // Get only jobs that are already in DB. Deleted Job is Not included because it will be added in Indent
                        DataTable _DT_Job = CustomModule.GetTable("ame_jc_job T1", "T1.var_id", null, new[] { "T1.var_status", "<>", "Deleted" });
                        // Loads every job whose status is not Deleted, keyed by id for Find.
                        _DT_Job.PrimaryKey = new[] { _DT_Job.Columns[0] };

                        // Job is optional per line; only a non-blank job number must exist.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Job No."].Value, "") != "" && !(_DT_Job.Rows.Find(CustomModule.NullCheckString(x.Cells["Job No."].Value, "")) != null)).Select(X => X.Cells["Job No."]).FirstOrDefault();
                        // Job Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Job");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Job - end

                        // Job Planning Line - Start
                        // Get only Job Planning lines that present here
                        var _DT_Job_Plan_Line = CustomModule.GetTable("ame_jc_job_2 T1", "T1.var_jobid, COALESCE(T1.int_taskid, ''), COALESCE(T1.int_planline, ''), COALESCE(T1.var_type, ''), COALESCE(T1.var_itemid, '')", null, new object[] { "T1.var_type", "IN", new[] { "Item", "Text" } });
                        // Only Item and Text planning lines are loaded. The key is (job, task,
                        // planning line), with task and line coalesced to '' so blank values can
                        // still be keys.
                        _DT_Job_Plan_Line.PrimaryKey = new[] { _DT_Job_Plan_Line.Columns[0], _DT_Job_Plan_Line.Columns[1], _DT_Job_Plan_Line.Columns[2] };

                        // This check applies only when both job and planning line are filled in. A
                        // blank task is looked up as "", so it matches only planning lines with no
                        // task.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Job No."].Value, "") != "" && CustomModule.NullCheckString(x.Cells["Job Planning Line No."].Value, "") != "" && !(_DT_Job_Plan_Line.Rows.Find(new object[] { CustomModule.NullCheckString(x.Cells["Job No."].Value, ""), CustomModule.NullCheckString(x.Cells["Job Task No."].Value, ""), CustomModule.NullCheckString(x.Cells["Job Planning Line No."].Value, "") }) != null)).Select(X => X.Cells["Job Planning Line No."]).FirstOrDefault();
                        // Job Planning Line Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Job Planning Line");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Job Planning Line - End

                        Ds1.Tables[0].Rows.Clear();
                        // Ds1.Tables[0] was emptied just above and is rebuilt with one row per
                        // grid line that has an item id.
                        DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Item Id"].Value, "") != "").ToList().ForEach((r) =>
                        {
                            DataRow dr = Ds1.Tables[0].NewRow();
                            // Line_No must convert to an int; Convert.ToInt32 turns a null cell
                            // into 0.
                            dr["int_line"] = Convert.ToInt32(r.Cells["Line_No"].Value);
                            dr["var_itemid"] = CustomModule.NullCheckString(r.Cells["Item Id"].Value, "");
                            dr["var_locid"] = CustomModule.NullCheckString(r.Cells["Location Id"].Value, "");
                            dr["var_lotnum"] = CustomModule.NullCheckString(r.Cells["Lot"].Value, "");
                            dr["var_uomid"] = CustomModule.NullCheckString(r.Cells["Uom Id"].Value, "");
                            // Ordered and free quantities are added together. Example: Quantity 5
                            // and FOC 1 give 6, and a null cell counts as 0.
                            dr["dou_qty"] = Convert.ToDecimal(r.Cells["Quantity"].Value) + Convert.ToDecimal(r.Cells["FOC_Quantity"].Value);
                            Ds1.Tables[0].Rows.Add(dr);
                        });
                        // The command builder generates the SQL for the adapter. Rows.Clear
                        // removed the old rows without marking them Deleted, so Update only
                        // inserts the newly added rows. This write happens before the
                        // negative-stock function is called.
                        var com = new MySqlCommandBuilder(Da1[0]);
                        Da1[0].Update(Ds1.Tables[0]);


                        // SAVE asks for the PURCHASE_SAVE mode and any other Action asks for
                        // PURCHASE_POST. An empty result means there is nothing to report.
                        string strNegative = Convert.ToString(CustomModule.GetFunction("AME_FUN_ITEM_NEG", "P1", "AP-IN", "P2", T_ID.Text.Trim(), "P3", string.Equals(Action, "SAVE") ? "PURCHASE_SAVE" : "PURCHASE_POST"));
                        if (!string.Equals(strNegative, ""))
                        {
                            string[] NegativePart = strNegative.Split(';');
                            // The result is split on ';': part 0 is the text shown to the user and
                            // part 1 is a flag, and "0" stops the save.
                            if (string.Equals(NegativePart[1], "0"))
                            {
                                Interaction.MsgBox(NegativePart[0], MsgBoxStyle.Exclamation, CustomModule.AppMsg);
                                return true;
                            }
                            // A message without a "0" flag is only a warning. The user may go on:
                            // No returns true, Yes goes on to the checks below.
                            if (Interaction.MsgBox(NegativePart[0] + "Do you want to continue?", MsgBoxStyle.YesNo | MsgBoxStyle.Question, CustomModule.AppMsg) == MsgBoxResult.No)
                                return true;
                        }

                        // Cost rows are rewritten only when the document is being reposted or its
                        // posting deleted; a plain SAVE or POST skips this block.
                        if ((string.Equals(Action, "REPOST") || string.Equals(Action, "DELETEPOST")))
                        {
                            // Stays -1 when the document has no saved detail lines yet. Otherwise
                            // it takes the batch number of the lowest int_line.
                            int BatchNo = -1;

                            DataTable dt = CustomModule.GetTable("ame_ap_in_det", "int_batchno", "int_line LIMIT 1", new object[] { "var_id", "=", T_ID.Text.Trim() });
                            if (dt.Rows.Count > 0)
                                BatchNo = Convert.ToInt32(dt.AsEnumerable().ElementAtOrDefault(0)[0]);

                            // Ds.Tables[1] is emptied and refilled, so only the current grid lines
                            // are sent to Da[1].
                            Ds.Tables[1].Rows.Clear();
                            DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Item Id"].Value, "") != "").ToList().ForEach((r) =>
                            {
                                DataRow dr = Ds.Tables[1].NewRow();
                                // A row with a null Order_Ser gets 0 as its order batch number.
                                int PoBatchNO = 0;
                                if (r.Cells["Order_Ser"].Value != null)
                                {
                                    PoBatchNO = Convert.ToInt32(r.Cells["Order_Ser"].Value);
                                }

                                dr["Batch_No"] = BatchNo;
                                dr["Batch_No_Inv"] = PoBatchNO;
                                dr["int_line"] = Convert.ToInt32(r.Cells["Line_No"].Value);
                                // These three assignments write back into the grid, replacing each
                                // cell with its int value. A null cell becomes 0, and non-numeric
                                // text throws.
                                r.Cells["Order_Line"].Value = Convert.ToInt32(r.Cells["Order_Line"].Value);
                                r.Cells["Job_Line"].Value = Convert.ToInt32(r.Cells["Job_Line"].Value);
                                r.Cells["Job Planning Line No."].Value = Convert.ToInt32(r.Cells["Job Planning Line No."].Value);
                                dr["var_docunum"] = T_ID.Text.Trim();
                                dr["var_itemid"] = CustomModule.NullCheckString(r.Cells["Item Id"].Value, "");
                                dr["var_locid"] = CustomModule.NullCheckString(r.Cells["Location Id"].Value, "");
                                dr["var_lotnum"] = CustomModule.NullCheckString(r.Cells["Lot"].Value, "");
                                dr["dou_qty"] = Convert.ToDecimal(r.Cells["Quantity"].Value) + Convert.ToDecimal(r.Cells["FOC_Quantity"].Value);
                                dr["dte_trnsdate"] = Convert.ToDateTime(T_DOCDATE.Value).Date;
                                dr["var_uomid"] = CustomModule.NullCheckString(r.Cells["Uom Id"].Value, "");
                                // Stores the account's var_name, not its id, with one query per
                                // row. An unknown or blank account gives "".
                                dr["var_actnum"] = CustomModule.NullCheckString(CustomModule.GetTable("ame_mt_acc T1", "T1.var_name", null, new object[] { "T1.var_id", "=", CustomModule.NullCheckString(r.Cells["Account Id"].Value, "") }).AsEnumerable().Select(X => X[0]).FirstOrDefault(), "");
                                dr["var_jobnum"] = CustomModule.NullCheckString(r.Cells["Job No."].Value, "");
                                dr["var_tasknum"] = CustomModule.NullCheckString(r.Cells["Job Task No."].Value, "");
                                dr["var_plansrl"] = CustomModule.NullCheckString(r.Cells["Job Planning Line No."].Value, "");
                                dr["var_classid"] = CustomModule.NullCheckString(r.Cells["Class Id"].Value, "");
                                // Employee, vendor and currency are read from the saved header row
                                // in ame_ap_in, not from the text boxes, at three more queries per
                                // row.
                                dr["var_empid"] = CustomModule.NullCheckString(CustomModule.GetTable("ame_ap_in", "var_empid", null, new object[] { "var_id", "=", T_ID.Text.Trim() }).AsEnumerable().Select(X => X[0]).FirstOrDefault(), "");
                                dr["var_venid"] = CustomModule.NullCheckString(CustomModule.GetTable("ame_ap_in", "var_venid", null, new object[] { "var_id", "=", T_ID.Text.Trim() }).AsEnumerable().Select(X => X[0]).FirstOrDefault(), "");
                                dr["var_curcode"] = CustomModule.NullCheckString(CustomModule.GetTable("ame_ap_in", "var_cur", null, new object[] { "var_id", "=", T_ID.Text.Trim() }).AsEnumerable().Select(X => X[0]).FirstOrDefault(), "");
                                dr["var_recordby"] = RecordBy;
                                dr["dat_recordtime"] = DateTime.Now;
                                dr["var_comp_prefix"] = CustomModule.System_CompPrefix;
                                dr["var_costtype"] = "AP-Actual";
                                if (CustomModule.EnableServices)
                                {
                                    // When services are enabled, the row's Services value becomes
                                    // the source, with "PU" as the fallback.
                                    dr["var_source"] = CustomModule.NullCheckString(r.Cells["Services"].Value, "PU");
                                }
                                else
                                {
                                    dr["var_source"] = "PU";
                                }

                                dr["dte_updatetime"] = DateTime.Now;
                                // Converts the local-currency line amount back to document
                                // currency. It divides by 1 when the document is already in local
                                // currency, and by T_CURRATE otherwise. Example: 370 at rate 3.7
                                // gives 100; a non-numeric rate throws.
                                dr["dec_curramt"] = Convert.ToDecimal(r.Cells["Line_Amount_LC"].Value) / (string.Equals(CustomModule.LC_Cur, T_CUR.Text.Trim()) ? 1 : Convert.ToDecimal(T_CURRATE.Text.Trim()));
                                Ds.Tables[1].Rows.Add(dr);
                            });
                            // The command builder supplies the SQL for Da[1], so the added cost
                            // rows are inserted into the table behind Ds.Tables[1].
                            var com1 = new MySqlCommandBuilder(Da[1]);
                            Da[1].Update(Ds.Tables[1]);

                            // After the cost rows are written, SysNegativeMsg gets the document
                            // and Action, and a true result stops the save.
                            if (CustomModule.SysNegativeMsg("AP-IN", T_ID.Text.Trim(), Action))
                                return true;
                        }
                        break;
                    }

                case "Apply to GL Account":
                    {
                        // In this branch the account is optional per line, and a non-blank id must
                        // be an active account.
                        var _DT_Account_ = CustomModule.GetTable("ame_mt_acc", "var_id", null, new object[] { "tin_inactive", "=", 0 });
                        _DT_Account_.PrimaryKey = new[] { _DT_Account_.Columns[0] };
                        DataGridViewCell invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Account Id"].Value, "").Length > 0 && !(_DT_Account_.Rows.Find(CustomModule.NullCheckString(x.Cells["Account Id"].Value, "")) != null)).Select(X => X.Cells["Account Id"]).FirstOrDefault();
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Account");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Check Class

                        var _DT_Class_ = CustomModule.GetTable("ame_mt_cla", "var_id", null, new object[] { "tin_inactive", "=", 0 });
                        _DT_Class_.PrimaryKey = new[] { _DT_Class_.Columns[0] };
                        // Non-blank classes must be active. As in the inventory branch, SysClass
                        // decides for the first unknown class whether it is reported.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Class Id"].Value, "").Length > 0 && !(_DT_Class_.Rows.Find(CustomModule.NullCheckString(x.Cells["Class Id"].Value, "")) != null)).Select(X => X.Cells["Class Id"]).FirstOrDefault();
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // If SysClass returns false for this class, the branch goes on with no
                            // class error.
                            if (CustomModule.SysClass(CustomModule.NullOK(invalidCell.Value)))
                            {
                                // {0} does not exist.
                                CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Class");
                                DGV.CurrentCell = invalidCell;
                                return true;
                            }
                        }

                        // Disallow multi currency
                        var accountIds = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Account Id"].Value, "") != "").Select(row => CustomModule.NullCheckString(row.Cells["Account Id"].Value, "").Replace("'", "''")).ToList();
                        // The account ids are quoted and joined the same way as the order list,
                        // for example 'A1','A2'. A true result means the accounts clash with the
                        // document currency, and the save stops.
                        if (CustomModule.MyDisallowMultiCurrency(CustomModule.Enum_People.Account, T_CUR.Text.Trim(), "'" + string.Join("','", accountIds) + "'"))
                            return true;
                        // A line that names a job must also name an account; the reverse is not
                        // required.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Job No."].Value, "") != "" && CustomModule.NullCheckString(x.Cells["Account Id"].Value, "") == "").Select(X => X.Cells["Account Id"]).FirstOrDefault();
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // Please check all job postings have an account number
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Account_Permission);
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }
                        // Job Number - start
                        // Get only jobs that are already in DB. Deleted Job is Not included because it will be added in Indent
                        var _DT_Job = CustomModule.GetTable("ame_jc_job T1", "T1.var_id", null, new[] { "T1.var_status", "<>", "Deleted" });
                        // This is the same set of non-Deleted jobs as in the inventory branch,
                        // keyed by id.
                        _DT_Job.PrimaryKey = new[] { _DT_Job.Columns[0] };

                        // Only non-blank job numbers are looked up.
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => CustomModule.NullCheckString(x.Cells["Job No."].Value, "") != "" && !(_DT_Job.Rows.Find(CustomModule.NullCheckString(x.Cells["Job No."].Value, "")) != null)).Select(X => X.Cells["Job No."]).FirstOrDefault();
                        // Job Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Job");
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }
                        // Job - end

                        // Job Planning Line - Start
                        // Get only Job Planning lines that present here
                        var _DT_Job_Plan_Line = CustomModule.GetTable("ame_jc_job_2 T1", "T1.var_jobid, COALESCE(T1.int_taskid, ''), COALESCE(T1.int_planline, ''), COALESCE(T1.var_type, ''), COALESCE(T1.var_itemid, '')", null, new object[] { "T1.var_type", "IN", new[] { "Account", "Text" } });
                        // This branch allows Account and Text planning lines, whereas the
                        // inventory branch allows Item and Text.
                        _DT_Job_Plan_Line.PrimaryKey = new[] { _DT_Job_Plan_Line.Columns[0], _DT_Job_Plan_Line.Columns[1], _DT_Job_Plan_Line.Columns[2] };

                        // Unlike the inventory branch, a job or a task is enough to trigger this
                        // lookup, as long as a planning line is given; blanks are looked up as "".
                        invalidCell = DGV.Rows.Cast<DataGridViewRow>().Where(x => (CustomModule.NullCheckString(x.Cells["Job No."].Value, "") != "" || CustomModule.NullCheckString(x.Cells["Job Task No."].Value, "") != "") && CustomModule.NullCheckString(x.Cells["Job Planning Line No."].Value, "") != "" && !(_DT_Job_Plan_Line.Rows.Find(new object[] { CustomModule.NullCheckString(x.Cells["Job No."].Value, ""), CustomModule.NullCheckString(x.Cells["Job Task No."].Value, ""), CustomModule.NullCheckString(x.Cells["Job Planning Line No."].Value, "") }) != null)).Select(X => X.Cells["Job Planning Line No."]).FirstOrDefault();
                        // Job Planning Line Permission
                        if (!object.ReferenceEquals(invalidCell, null))
                        {
                            // {0} does not exist.
                            CustomModule.Loading_Message(CustomModule.MSG_TYPE.Exclamation, CustomModule.MSG_KEY.Enter_Valid, "Job Planning Line");
                            // Focus goes to the planning line number cell, since that is the value
                            // with no match.
                            DGV.CurrentCell = invalidCell;
                            return true;
                        }

                        // Job Planning Line - End
                        break;
                    }
            }

            // Check Open Period
            if (MyEditVendor(0))
                return true;

            // Reaching here means every check for this type passed and the period check found no
            // problem.
            return false;
        }
    }
}
