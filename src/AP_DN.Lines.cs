/*
 * Checks and converts the debit note grid's rows. Small predicates pick committed rows and rows
 * ticked for VAT or WHT. LookupValidator, its ChildValidator and AccountValidator flag rows whose
 * key cells have no match in a keyed DataTable. PostingContext carries the running tax balances,
 * the exchange rate and the owning form, and InventoryLineWriter.AddInventoryLine turns one grid
 * row into a detail row of Ds.Tables[0], drawing VAT and WHT down from those balances. Rows must
 * be written in grid order, with LastVatRow and LastWhtRow naming the final ticked rows, because
 * the remainder of each balance lands on that row.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CustomClass;
using static CustomClass.CustomModule;
namespace Lib1
{
    public partial class AP_DN : System.Windows.Forms.Form
    {
        /// <summary>
        /// Copies the DataRow's values by position, so its table's column order has to match the
        /// grid's column order.
        /// </summary>
        private void AddGridRow(DataRow r)
        {
            DGV.Rows.Add(r.ItemArray);
        }

        /// <summary>
        /// Leaves out the grid's blank placeholder row at the bottom, which holds no line.
        /// </summary>
        private static bool IsNotNewRow(DataGridViewRow r)
        {
            return !r.IsNewRow;
        }

        private static bool IsNotNewRow2(DataGridViewRow r)
        {
            return !r.IsNewRow;
        }

        private static bool IsNotNewRow3(DataGridViewRow r)
        {
            return !r.IsNewRow;
        }

        /// <summary>
        /// True for a committed row whose VAT cell equals true under Visual Basic comparison; a
        /// null cell compares as false, so it counts as not ticked.
        /// </summary>
        private static bool IsVatRow(DataGridViewRow r)
        {
            return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["VAT"].Value, true, false)));
        }

        /// <summary>
        /// Same test as IsVatRow, on the WHT cell.
        /// </summary>
        private static bool IsWhtRow(DataGridViewRow r)
        {
            return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["WHT"].Value, true, false)));
        }

        private static bool IsNotNewRow4(DataGridViewRow r)
        {
            return !r.IsNewRow;
        }

        /// <summary>
        /// Returns the row's first cell, the cell that NotFoundByCell0 uses as its key.
        /// </summary>
        private static object FirstCellValue(DataGridViewRow r)
        {
            return r.Cells[0].Value;
        }

        private static bool IsNotNewRow5(DataGridViewRow r)
        {
            return !r.IsNewRow;
        }

        private static bool IsVatRow2(DataGridViewRow r)
        {
            return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["VAT"].Value, true, false)));
        }

        private static bool IsWhtRow2(DataGridViewRow r)
        {
            return Conversions.ToBoolean(Operators.AndObject(!r.IsNewRow, Operators.CompareObjectEqual(r.Cells["WHT"].Value, true, false)));
        }

        /// <summary>
        /// Each NotFound method is true for a committed row whose key cells have no row in Lookup.
        /// Rows.Find searches Lookup's primary key, so Lookup must have one whose columns match the
        /// number and order of the values passed.
        /// </summary>
        internal class LookupValidator
        {
            public DataTable Lookup;

            public LookupValidator()
            {
            }

            public LookupValidator(LookupValidator other)
            {
                if (other is object)
                {
                    Lookup = other.Lookup;
                }
            }

            public bool NotFoundByCell4(DataGridViewRow r)
            {
                // The & operator evaluates both sides, so Find also runs on the new row; only its
                // result is masked by the new-row test.
                return !r.IsNewRow & (Lookup.Rows.Find(r.Cells[4].Value) == null);
            }

            public bool NotFoundByCells0And5(DataGridViewRow r)
            {
                var notNew = !r.IsNewRow;
                var found = Lookup.Rows.Find(new object[] { r.Cells[0].Value, r.Cells[5].Value });
                return notNew & (found == null);
            }

            public bool NotFoundByCell17(DataGridViewRow r)
            {
                // A blank cell 17 means no value was entered, so the row passes whatever the
                // lookup returns.
                var hasKey = !r.IsNewRow & !string.IsNullOrEmpty(NullOK(r.Cells[17].Value));
                var found = Lookup.Rows.Find(new object[] { r.Cells[17].Value });
                return hasKey & (found == null);
            }

            public bool NotFoundByCells17And18And20(DataGridViewRow r)
            {
                DataRow found = Lookup.Rows.Find(new object[] { r.Cells[17].Value, r.Cells[18].Value, r.Cells[20].Value });
                if (found != null)
                {
                    // A match whose column 3 is "Item" counts only when its column 4 equals the
                    // row's cell 0; for example, found[4] = "A" with cell 0 = "B" is treated as
                    // not found.
                    if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(found[3], "Item", false), Operators.CompareObjectNotEqual(found[4], NullOK(r.Cells[0].Value), false))))
                    {
                        found = null;
                    }
                }

                // A blank cell 20 passes, whatever the lookup returned.
                return !r.IsNewRow & !string.IsNullOrEmpty(NullOK(r.Cells[20].Value)) & (found == null);
            }

            public bool NotFoundByCell0(DataGridViewRow r)
            {
                return !r.IsNewRow & (Lookup.Rows.Find(r.Cells[0].Value) == null);
            }

            public bool NotFoundByCell3(DataGridViewRow r)
            {
                return !r.IsNewRow & (Lookup.Rows.Find(r.Cells[3].Value) == null);
            }

            /// <summary>
            /// Checks cells 0, 3 and 15 against Lookup's three-part key, and uses Parent.Lookup to
            /// decide whether cell 16 is required for the row's cell 0.
            /// </summary>
            internal class ChildValidator
            {
                public DataTable Lookup;
                public LookupValidator Parent;

                public ChildValidator()
                {
                }

                public ChildValidator(ChildValidator other)
                {
                    if (other is object)
                    {
                        Lookup = other.Lookup;
                    }
                }

                public bool IsInvalid(DataGridViewRow r)
                {
                    if (!r.IsNewRow)
                    {
                        bool hasCell16 = !string.IsNullOrEmpty(NullOK(r.Cells[16].Value));
                        var found = Lookup.Rows.Find(new object[] { r.Cells[0].Value, r.Cells[3].Value, r.Cells[15].Value });
                        // A filled cell 16 with no matching key combination makes the row invalid.
                        if (hasCell16 & (found == null))
                        {
                            return true;
                        }

                        // When the parent row for cell 0 has 1 in column 1, cell 16 becomes
                        // mandatory; cell 0 must exist in Parent.Lookup, because the found row is
                        // indexed directly.
                        if (Operators.ConditionalCompareObjectEqual(Parent.Lookup.Rows.Find(r.Cells[0].Value)[1], 1, false))
                        {
                            return string.IsNullOrEmpty(NullOK(r.Cells[16].Value));
                        }
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Same pattern as LookupValidator for account rows, keyed on cells 0, 2 and 10 and on the
        /// combination of cells 10, 11 and 13.
        /// </summary>
        internal class AccountValidator
        {
            public DataTable Lookup;

            public AccountValidator()
            {
            }

            public AccountValidator(AccountValidator other)
            {
                if (other is object)
                {
                    Lookup = other.Lookup;
                }
            }

            public bool NotFoundByCell0(DataGridViewRow r)
            {
                return !r.IsNewRow & (Lookup.Rows.Find(r.Cells[0].Value) == null);
            }

            public bool NotFoundByCell2(DataGridViewRow r)
            {
                return !r.IsNewRow & (Lookup.Rows.Find(r.Cells[2].Value) == null);
            }

            public bool NotFoundByCell10(DataGridViewRow r)
            {
                var hasKey = !r.IsNewRow & !string.IsNullOrEmpty(NullOK(r.Cells[10].Value));
                var found = Lookup.Rows.Find(new object[] { r.Cells[10].Value });
                return hasKey & (found == null);
            }

            public bool NotFoundByCells10And11And13(DataGridViewRow r)
            {
                DataRow found = Lookup.Rows.Find(new object[] { r.Cells[10].Value, r.Cells[11].Value, r.Cells[13].Value });
                if (found != null)
                {
                    // A match typed "Account" in column 3 counts only when its column 4 equals the
                    // row's cell 0.
                    if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(found[3], "Account", false), Operators.CompareObjectNotEqual(found[4], NullOK(r.Cells[0].Value), false))))
                    {
                        found = null;
                    }
                }

                return !r.IsNewRow & !string.IsNullOrEmpty(NullOK(r.Cells[13].Value)) & (found == null);
            }
        }

        internal partial class PostingContext
        {
            /// <summary>
            /// Stamped into the first column of every detail row written.
            /// </summary>
            public string DocumentNo;
            /// <summary>
            /// Foreign-currency VAT still to allocate; every ticked row except the last lowers it,
            /// and the last row takes what is left.
            /// </summary>
            public double VatBalance;
            public double WhtBalance;
            /// <summary>
            /// The row that receives the leftover VAT; while it is null, no row gets any VAT.
            /// </summary>
            public DataGridViewRow LastVatRow;
            public DataGridViewRow LastWhtRow;
            /// <summary>
            /// Multiplies foreign figures into the functional values of each line.
            /// </summary>
            public double ExchangeRate;
            /// <summary>
            /// Functional-currency balances, each lowered by every written line's converted value.
            /// </summary>
            public double DiscountBalanceFun;
            public double VatBalanceFun;
            public double WhtBalanceFun;
            public AP_DN DebitNote;

            public PostingContext(PostingContext other)
            {
                if (other is object)
                {
                    ExchangeRate = other.ExchangeRate;
                    DebitNote = other.DebitNote;
                    WhtBalanceFun = other.WhtBalanceFun;
                    LastVatRow = other.LastVatRow;
                    VatBalanceFun = other.VatBalanceFun;
                    DocumentNo = other.DocumentNo;
                    WhtBalance = other.WhtBalance;
                    LastWhtRow = other.LastWhtRow;
                    DiscountBalanceFun = other.DiscountBalanceFun;
                    VatBalance = other.VatBalance;
                }
            }

            public PostingContext()
            {
            }

            internal class InventoryLineWriter
            {
                /// <summary>
                /// Last line number handed out; rows with a zero Line cell get the next one.
                /// </summary>
                public int LineCounter;
                public PostingContext Context;

                public InventoryLineWriter()
                {
                }

                public InventoryLineWriter(InventoryLineWriter other)
                {
                    if (other is object)
                    {
                        LineCounter = other.LineCounter;
                    }
                }

                public void AddInventoryLine(DataGridViewRow r)
                {
                    var dn = Context.DebitNote;
                    // The decimal settings are doubles, so they are rounded to int before they are
                    // used as digit counts.
                    int amtFor = (int)Math.Round(dn.P_DEC_AMT_FOR);
                    int amtFun = (int)Math.Round(dn.P_DEC_AMT_FUN);

                    // Tax base: with Tax_Bf_Disc it is the gross amount in cell 8; otherwise it is
                    // the amount less the discount in cell 10, for example 100.00 - 10.00 = 90.00.
                    double taxBase = dn.Tax_Bf_Disc
                        ? ToDouble(r.Cells[8].Value, amtFor)
                        : ToDouble(ToDouble(r.Cells[8].Value, amtFor) - ToDouble(r.Cells[10].Value, amtFor), amtFor);

                    double vatPercent, vatAmount, whtPercent, whtAmount;
                    // A zero base skips all tax, which also keeps the last row's percent from
                    // dividing by zero.
                    if (taxBase == 0d)
                    {
                        vatPercent = 0d;
                        vatAmount = 0d;
                        whtPercent = 0d;
                        whtAmount = 0d;
                    }
                    else
                    {
                        if (Conversions.ToBoolean(Operators.AndObject(Context.LastVatRow != null, Operators.CompareObjectEqual(r.Cells["VAT"].Value, true, false))))
                        {
                            // The last ticked row absorbs the remaining balance and its percent is
                            // worked back from it, so rounding differences end up there; a balance
                            // of 7.01 on a base of 100 gives 7.01 percent.
                            if (r.Index == Context.LastVatRow.Index)
                            {
                                vatPercent = ToDouble(Context.VatBalance * 100d / taxBase, CustomModule.P_DEC_PER_SYS);
                                vatAmount = Context.VatBalance;
                            }
                            else
                            {
                                // Other rows use the note's VAT percent from TXT_HIDE[1]. For
                                // example, 7 percent of 33.33 is 2.3331, stored as 2.33 with two
                                // decimals, and a balance of 7.00 falls to 4.67.
                                vatPercent = ToDouble(dn.TXT_HIDE[1].Text.Trim(), CustomModule.P_DEC_PER_SYS);
                                vatAmount = ToDouble(vatPercent / 100d * taxBase, amtFor);
                                Context.VatBalance = ToDouble(Context.VatBalance - vatAmount, amtFor);
                            }
                        }
                        else
                        {
                            vatPercent = 0d;
                            vatAmount = 0d;
                        }

                        // WHT follows the same rules as VAT, using WhtBalance, LastWhtRow and the
                        // percent in TXT_HIDE[2].
                        if (Conversions.ToBoolean(Operators.AndObject(Context.LastWhtRow != null, Operators.CompareObjectEqual(r.Cells["WHT"].Value, true, false))))
                        {
                            if (r.Index == Context.LastWhtRow.Index)
                            {
                                whtPercent = ToDouble(Context.WhtBalance * 100d / taxBase, CustomModule.P_DEC_PER_SYS);
                                whtAmount = Context.WhtBalance;
                            }
                            else
                            {
                                whtPercent = ToDouble(dn.TXT_HIDE[2].Text.Trim(), CustomModule.P_DEC_PER_SYS);
                                whtAmount = ToDouble(whtPercent / 100d * taxBase, amtFor);
                                Context.WhtBalance = ToDouble(Context.WhtBalance - whtAmount, amtFor);
                            }
                        }
                        else
                        {
                            whtPercent = 0d;
                            whtAmount = 0d;
                        }
                    }

                    // Writing the number back into the grid cell keeps it fixed if the same rows
                    // are written again.
                    if (ToDouble(r.Cells["Line"].Value, 2) == 0d)
                    {
                        LineCounter = LineCounter + 1;
                        r.Cells["Line"].Value = LineCounter;
                    }

                    // Functional values convert the foreign figure by ExchangeRate and round to
                    // the functional decimals; for example, 100.00 at a rate of 35.5 gives
                    // 3550.00. The source cells are first rounded to the foreign cost decimals.
                    double costFun = ToDouble(ToDouble(r.Cells[7].Value, dn.P_DEC_COST_FOR) * Context.ExchangeRate, dn.P_DEC_COST_FUN);
                    double amountFun = ToDouble(ToDouble(r.Cells[8].Value, dn.P_DEC_COST_FOR) * Context.ExchangeRate, amtFun);
                    double discountFun = ToDouble(ToDouble(r.Cells[10].Value, dn.P_DEC_COST_FOR) * Context.ExchangeRate, amtFun);
                    double vatFun = ToDouble(vatAmount * Context.ExchangeRate, amtFun);
                    double whtFun = ToDouble(whtAmount * Context.ExchangeRate, amtFun);
                    // Functional balances are lowered on every line, with no last-row adjustment
                    // like the one the foreign VAT and WHT get.
                    Context.DiscountBalanceFun = ToDouble(Context.DiscountBalanceFun - discountFun, amtFun);
                    Context.VatBalanceFun = ToDouble(Context.VatBalanceFun - vatFun, amtFun);
                    Context.WhtBalanceFun = ToDouble(Context.WhtBalanceFun - whtFun, amtFun);

                    var rows = dn.Ds.Tables[0].Rows;
                    // Values are positional and must follow Ds.Tables[0]'s column order. The third
                    // value is the 1-based grid position, and the lot id is written only when a
                    // Lot Number is shown, otherwise 0.
                    rows.Add(new object[]
                    {
                        Context.DocumentNo,
                        "Purchase Inventory",
                        r.Index + 1,
                        r.Cells[0].Value,
                        r.Cells[2].Value,
                        r.Cells[3].Value,
                        r.Cells[4].Value,
                        r.Cells[5].Value,
                        ToDouble(r.Cells[6].Value, dn.P_DEC_QTY_FUN),
                        ToDouble(r.Cells[7].Value, dn.P_DEC_COST_FOR),
                        ToDouble(r.Cells[8].Value, amtFor),
                        ToDouble(r.Cells[9].Value, CustomModule.P_DEC_PER_SYS),
                        ToDouble(r.Cells[10].Value, amtFor),
                        vatPercent,
                        vatAmount,
                        whtPercent,
                        whtAmount,
                        ToDouble(r.Cells[11].Value, amtFor),
                        ToDouble(r.Cells[12].Value, dn.P_DEC_QTY_FUN),
                        ToBoolean(r.Cells[13].Value),
                        ToBoolean(r.Cells[14].Value),
                        costFun,
                        amountFun,
                        discountFun,
                        vatFun,
                        whtFun,
                        ToDouble(amountFun - discountFun, amtFun),
                        string.IsNullOrEmpty(NullOK(r.Cells["Lot Number"].Value)) ? 0d : ToDouble(r.Cells["Lot"].Value, 0),
                        NullOK(r.Cells[17].Value),
                        ToDouble(r.Cells[18].Value, 0),
                        r.Cells["Line"].Value,
                        ToDouble(r.Cells[20].Value, 0)
                    });
                }
            }

            internal partial class LineCounterClosure
            {
                /// <summary>
                /// Holds the same state as InventoryLineWriter; its copy constructor carries over
                /// only LineCounter.
                /// </summary>
                public int LineCounter;
                public PostingContext Context;

                public LineCounterClosure()
                {
                }

                public LineCounterClosure(LineCounterClosure other)
                {
                    if (other is object)
                    {
                        LineCounter = other.LineCounter;
                    }
                }
            }
        }
    }
}
