/*
 * Row predicates and closures that check the lines of the AP_IN form's grid. Small static helpers
 * tell real rows from the grid's trailing new-entry row, read cell values, and test VAT and WHT
 * flags or whether dou_ columns on a DataRow are above zero. RowLookupClosure holds one DataTable
 * and looks grid rows up in it through Rows.Find. Its limit checks show an exclamation message box
 * and return true when an entered value breaks the stored limit. Its Parent's Owner supplies
 * decimal settings and the Ds1 dataset, and its Parent's RefNo is written by AddRefRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Lib1
{
	public partial class AP_IN : Form
	{
		/// <summary>
		/// True for any row except the grid's new-entry row; IsDataRowB through IsDataRowH apply
		/// the same test.
		/// </summary>
		private static bool IsDataRowA(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		private static bool IsDataRowB(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		/// <summary>
		/// Returns the raw value of the column named "Line", which may be null.
		/// </summary>
		private static object GetLineValue(DataGridViewRow r)
		{
			return r.Cells["Line"].Value;
		}

		private static bool IsDataRowC(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		/// <summary>
		/// Uses a late-bound Visual Basic comparison with binary text compare, so dou_fundisdol
		/// must hold a value comparable with the number 0.
		/// </summary>
		private static bool HasFunDiscount(DataRow r3)
		{
			return Operators.ConditionalCompareObjectGreater(r3["dou_fundisdol"], 0, false);
		}

		private static bool HasFunTax(DataRow r3)
		{
			return Operators.ConditionalCompareObjectGreater(r3["dou_funtaxdol"], 0, false);
		}

		private static bool HasFunTax1(DataRow r3)
		{
			return Operators.ConditionalCompareObjectGreater(r3["dou_funtaxdol1"], 0, false);
		}

		/// <summary>
		/// Adds the DataRow's ItemArray as cell values in column order, so the DataRow's column
		/// order must match the order of the DGV columns.
		/// </summary>
		private void AddRowToGrid(DataRow r)
		{
			this.DGV.Rows.Add(r.ItemArray);
		}

		private static bool IsDataRowD(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		private static bool IsDataRowE(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		private static bool IsDataRowF(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		/// <summary>
		/// True only for a non-new row whose VAT cell equals true. AndObject evaluates both
		/// operands before the result is converted to bool.
		/// </summary>
		private static bool IsVatRowA(DataGridViewRow r)
		{
			return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["VAT"].Value, true, false)));
		}

		/// <summary>
		/// Same test as IsVatRowA, but on the WHT cell.
		/// </summary>
		private static bool IsWhtRowA(DataGridViewRow r)
		{
			return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["WHT"].Value, true, false)));
		}

		private static bool IsDataRowG(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		/// <summary>
		/// Reads by position, so this depends on which column is first in the grid.
		/// </summary>
		private static object GetFirstCellValue(DataGridViewRow r)
		{
			return r.Cells[0].Value;
		}

		private static bool IsDataRowH(DataGridViewRow r)
		{
			return !r.IsNewRow;
		}

		private static bool IsVatRowB(DataGridViewRow r)
		{
			return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["VAT"].Value, true, false)));
		}

		private static bool IsWhtRowB(DataGridViewRow r)
		{
			return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["WHT"].Value, true, false)));
		}

		/// <summary>
		/// Lets a caller append values to the Param list of a shared SYS_GEN instance.
		/// </summary>
		internal class ParamClosure
		{
			public CustomClass.SYS_GEN Gen;

			public ParamClosure()
			{
			}

			/// <summary>
			/// Copies only the Gen reference, so both closures then share one SYS_GEN. A null
			/// argument leaves Gen unset.
			/// </summary>
			public ParamClosure(AP_IN.ParamClosure other)
			{
				if (other != null)
				{
					this.Gen = other.Gen;
				}
			}

			/// <summary>
			/// Casts Param directly to List&lt;object&gt;, so the call throws if Param holds any
			/// other type.
			/// </summary>
			public void AddParam(object v)
			{
				((List<object>)this.Gen.Param).Add(RuntimeHelpers.GetObjectValue(v));
			}
		}

		internal partial class RowCheckClosure
		{
			/// <summary>
			/// Written into the second column of each row that AddRefRow adds.
			/// </summary>
			public string RefNo;

			/// <summary>
			/// Provides P_DEC_QTY_FUN, P_DEC_AMT_FOR and Ds1 to the nested lookups.
			/// </summary>
			public AP_IN Owner;

			public RowCheckClosure()
			{
			}

			/// <summary>
			/// Copies Owner and RefNo only when another instance is given.
			/// </summary>
			public RowCheckClosure(AP_IN.RowCheckClosure other)
			{
				if (other != null)
				{
					this.Owner = other.Owner;
					this.RefNo = other.RefNo;
				}
			}

			internal partial class RowLookupClosure
			{
				/// <summary>
				/// Each method passes Rows.Find a key array of its own shape: six parts, four
				/// parts, three parts, two parts or one value. Table therefore needs a primary key
				/// with the same columns in the same order as the method being used.
				/// </summary>
				public DataTable Table;

				/// <summary>
				/// The copy constructor below copies only Table, so Parent must be assigned
				/// separately before any method that reads the Owner or RefNo through it.
				/// </summary>
				public AP_IN.RowCheckClosure Parent;

				public RowLookupClosure()
				{
				}

				public RowLookupClosure(AP_IN.RowCheckClosure.RowLookupClosure other)
				{
					if (other != null)
					{
						this.Table = other.Table;
					}
				}

				/// <summary>
				/// Finds the "AP-PR" row keyed by Order, Order_Line and cells 0, 3 and 5. The
				/// result is read without a null check, so a match must exist; HasRequestRow tests
				/// for one.
				/// </summary>
				public bool IsRequestFocExceeded(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						"AP-PR",
						RuntimeHelpers.GetObjectValue(r.Cells["Order"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					});
					bool result;
					if (CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_foc"]), this.Parent.Owner.P_DEC_QTY_FUN) < CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN))
					{
						// The message lists the available and the entered amounts, each followed
						// by the value of cell 5.
						Interaction.MsgBox(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("The FOC purchase cannot bigger than FOC purchase request.\r\n- Available FOC for purchasing : " + Conversions.ToString(CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_foc"]), this.Parent.Owner.P_DEC_QTY_FUN)) + " ", r.Cells[5].Value), "\r\n"), "- Actually FOC you were input : "), CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN)), " "), r.Cells[5].Value), "\r\n"), "Operation not allowed!"), MsgBoxStyle.Exclamation, CustomClass.CustomModule.AppMsg);
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}

				/// <summary>
				/// Uses the same six-part key as the AP-PO checks below. It does not test IsNewRow.
				/// </summary>
				public bool HasOrderRow(DataGridViewRow r)
				{
					return this.Table.Rows.Find(new object[]
					{
						"AP-PO",
						RuntimeHelpers.GetObjectValue(r.Cells["Order"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					}) != null;
				}

				/// <summary>
				/// The receiving-quantity check works like IsRequestFocExceeded, but it uses the
				/// "AP-PO" key and compares dou_qty with cell 6. It also needs a match to exist,
				/// which HasOrderRow confirms.
				/// </summary>
				public bool IsOrderQtyExceeded(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						"AP-PO",
						RuntimeHelpers.GetObjectValue(r.Cells["Order"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					});
					bool result;
					if (CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_qty"]), this.Parent.Owner.P_DEC_QTY_FUN) < CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[6].Value), this.Parent.Owner.P_DEC_QTY_FUN))
					{
						Interaction.MsgBox(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("The quantity receive cannot bigger than quantity ordered.\r\n- Available quantity for receiving : " + Conversions.ToString(CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_qty"]), this.Parent.Owner.P_DEC_QTY_FUN)) + " ", r.Cells[5].Value), "\r\n"), "- Actually quantity you were input : "), CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[6].Value), this.Parent.Owner.P_DEC_QTY_FUN)), " "), r.Cells[5].Value), "\r\n"), "Operation not allowed!"), MsgBoxStyle.Exclamation, CustomClass.CustomModule.AppMsg);
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}

				/// <summary>
				/// The same AP-PO lookup, comparing dou_foc with cell 12.
				/// </summary>
				public bool IsOrderFocExceeded(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						"AP-PO",
						RuntimeHelpers.GetObjectValue(r.Cells["Order"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					});
					bool result;
					if (CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_foc"]), this.Parent.Owner.P_DEC_QTY_FUN) < CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN))
					{
						Interaction.MsgBox(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("The FOC receive cannot bigger than FOC ordered.\r\n- Available FOC for receiving : " + Conversions.ToString(CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_foc"]), this.Parent.Owner.P_DEC_QTY_FUN)) + " ", r.Cells[5].Value), "\r\n"), "- Actually FOC you were input : "), CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN)), " "), r.Cells[5].Value), "\r\n"), "Operation not allowed!"), MsgBoxStyle.Exclamation, CustomClass.CustomModule.AppMsg);
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}

				/// <summary>
				/// Uses a four-part key with no document-type prefix. Because &amp; does not
				/// short-circuit, Find runs even for the new-entry row.
				/// </summary>
				public bool HasReturnRow(DataGridViewRow r)
				{
					bool flag = !r.IsNewRow;
					return flag & this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					}) != null;
				}

				/// <summary>
				/// The direction is reversed here: the check fails when the returned quantity is
				/// greater than the entered one. For example, dou_orderqty 3 and 2 in cell 6 gives
				/// true, while 3 and 3 gives false. HasReturnRow must confirm the match first.
				/// </summary>
				public bool IsQtyBelowReturned(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					});
					bool result;
					if (CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_orderqty"]), this.Parent.Owner.P_DEC_QTY_FUN) > CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[6].Value), this.Parent.Owner.P_DEC_QTY_FUN))
					{
						Interaction.MsgBox(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("The quantity purchase cannot less than quantity returned.\r\n- Quantity Returned : " + Conversions.ToString(CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_orderqty"]), this.Parent.Owner.P_DEC_QTY_FUN)) + " ", r.Cells[5].Value), "\r\n"), "- Quantity Purchase : "), CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[6].Value), this.Parent.Owner.P_DEC_QTY_FUN)), " "), r.Cells[5].Value), "\r\n"), "Operation not allowed!"), MsgBoxStyle.Exclamation, CustomClass.CustomModule.AppMsg);
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}

				/// <summary>
				/// The same lower-bound rule, comparing dou_orderfoc with the FOC value in cell 12.
				/// </summary>
				public bool IsFocBelowReturned(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					});
					bool result;
					if (CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_orderfoc"]), this.Parent.Owner.P_DEC_QTY_FUN) > CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN))
					{
						Interaction.MsgBox(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("The FOC purchase cannot less than FOC returned.\r\n- FOC Returned : " + Conversions.ToString(CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(dataRow["dou_orderfoc"]), this.Parent.Owner.P_DEC_QTY_FUN)) + " ", r.Cells[5].Value), "\r\n"), "- FOC Purchase : "), CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[12].Value), this.Parent.Owner.P_DEC_QTY_FUN)), " "), r.Cells[5].Value), "\r\n"), "Operation not allowed!"), MsgBoxStyle.Exclamation, CustomClass.CustomModule.AppMsg);
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}

				/// <summary>
				/// Missing means the row is non-new, cell 22 is not empty after NullOK, and no
				/// table row has cell 22 as its key. Find is still called when cell 22 is empty,
				/// because &amp; evaluates both sides.
				/// </summary>
				public bool IsRefMissing(DataGridViewRow r)
				{
					bool hasRef = !r.IsNewRow & Operators.CompareString(CustomClass.CustomModule.NullOK(RuntimeHelpers.GetObjectValue(r.Cells[22].Value)), "", false) != 0;
					return hasRef & this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells[22].Value)
					}) == null;
				}

				/// <summary>
				/// Looks up the three-part key made of cells 22, 23 and 24.
				/// </summary>
				public bool IsRefItemMissing(DataGridViewRow r)
				{
					DataRow dataRow = this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells[22].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[23].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[24].Value)
					});
					// A found row does not count when its column 3 is "Item" and its column 4
					// differs from the item in cell 0.
					if (dataRow != null && Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(dataRow[3], "Item", false), Operators.CompareObjectNotEqual(dataRow[4], CustomClass.CustomModule.NullOK(RuntimeHelpers.GetObjectValue(r.Cells[0].Value)), false))))
					{
						dataRow = null;
					}
					// The reference counts as missing only for a non-new row with a non-empty cell
					// 24.
					return !r.IsNewRow & Operators.CompareString(CustomClass.CustomModule.NullOK(RuntimeHelpers.GetObjectValue(r.Cells[24].Value)), "", false) != 0 & dataRow == null;
				}

				public void AddRefRow(DataGridViewRow r)
				{
					this.Parent.Owner.Ds1.Tables[0].Rows.Add(new object[]
					{
						checked(r.Index + 1),
						this.Parent.RefNo,
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[8].Value), checked((int)Math.Round(this.Parent.Owner.P_DEC_AMT_FOR))),
						CustomClass.CustomModule.NullOK(RuntimeHelpers.GetObjectValue(r.Cells[22].Value)),
						CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[23].Value), 0),
						CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[24].Value), 0)
					});
				}

				/// <summary>
				/// Looks the row up by cell 0 alone, and IsNothing is true when Find returns null.
				/// </summary>
				public bool IsItemMissing(DataGridViewRow r)
				{
					return !r.IsNewRow & Information.IsNothing(this.Table.Rows.Find(RuntimeHelpers.GetObjectValue(r.Cells[0].Value)));
				}

				/// <summary>
				/// When the item's column 1 equals 1, cell 19 must be non-zero; a value of 0
				/// returns true. The Find result is indexed without a null check, so the item must
				/// exist, which IsItemMissing tests.
				/// </summary>
				public bool IsLotMissing(DataGridViewRow r)
				{
					if (!r.IsNewRow)
					{
						if (Operators.ConditionalCompareObjectEqual(this.Table.Rows.Find(RuntimeHelpers.GetObjectValue(r.Cells[0].Value))[1], 1, false))
						{
							return CustomClass.CustomModule.ToDouble(RuntimeHelpers.GetObjectValue(r.Cells[19].Value), 0) == 0.0;
						}
					}
					return false;
				}

				/// <summary>
				/// Looks the row up by cell 3 alone, the position used as the second key part
				/// elsewhere.
				/// </summary>
				public bool IsLocationMissing(DataGridViewRow r)
				{
					return !r.IsNewRow & Information.IsNothing(this.Table.Rows.Find(RuntimeHelpers.GetObjectValue(r.Cells[3].Value)));
				}

				/// <summary>
				/// Looks the row up by the value of cell 4.
				/// </summary>
				public bool IsClassMissing(DataGridViewRow r)
				{
					return !r.IsNewRow & Information.IsNothing(this.Table.Rows.Find(RuntimeHelpers.GetObjectValue(r.Cells[4].Value)));
				}

				/// <summary>
				/// Uses a two-part key of cell 0 and cell 5.
				/// </summary>
				public bool IsItemUnitMissing(DataGridViewRow r)
				{
					bool flag = !r.IsNewRow;
					return flag & this.Table.Rows.Find(new object[]
					{
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					}) == null;
				}

				/// <summary>
				/// Checks that a match exists for the "AP-PR" key read by IsRequestFocExceeded. It
				/// does not test IsNewRow.
				/// </summary>
				public bool HasRequestRow(DataGridViewRow r)
				{
					return this.Table.Rows.Find(new object[]
					{
						"AP-PR",
						RuntimeHelpers.GetObjectValue(r.Cells["Order"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells["Order_Line"].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[0].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[3].Value),
						RuntimeHelpers.GetObjectValue(r.Cells[5].Value)
					}) != null;
				}
			}
		}
	}
}
