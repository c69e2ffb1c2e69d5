using System;
using CustomClass;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Lib1
{
    public partial class AP_PR : Form
    {
        /// <summary>
        /// Owner has no default value, so calling an Add method before Owner is assigned throws
        /// NullReferenceException.
        /// </summary>
        internal class RowSumState
        {
            public double Total;
            public AP_PR Owner;
            public RowSumState()
            {
            }

            public RowSumState(AP_PR.RowSumState other)
            {
                // A null source leaves the defaults: Total is 0 and Owner is null.
                if (other != null)
                {
                    Owner = other.Owner;
                    Total = other.Total;
                }
            }

            public void AddColumn8(DataGridViewRow r)
            {
                // Math.Round uses banker's rounding, so a P_DEC_AMT_FOR of 2.5 passes 2 and a
                // value of 3.5 passes 4.
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[8].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn8LessColumn10(DataGridViewRow r)
            {
                // Cell 10 is subtracted from cell 8 of the same row before the sum is taken. For
                // example, cells of 100 and 30 add 70 to Total.
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[8].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)) - CustomModule.ToDouble(r.Cells[10].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn4(DataGridViewRow r)
            {
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[4].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn4LessColumn6(DataGridViewRow r)
            {
                // This works like the column 8 less column 10 method, but uses cells 4 and 6.
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[4].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)) - CustomModule.ToDouble(r.Cells[6].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }
        }

        /// <summary>
        /// It has the same fields and Add methods as RowSumState, so a change to one needs the same
        /// change in the other.
        /// </summary>
        internal class RowSumState2
        {
            public double Total;
            public AP_PR Owner;
            public RowSumState2()
            {
            }

            public RowSumState2(AP_PR.RowSumState2 other)
            {
                if (other != null)
                {
                    Total = other.Total;
                    Owner = other.Owner;
                }
            }

            public void AddColumn8(DataGridViewRow r)
            {
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[8].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn8LessColumn10(DataGridViewRow r)
            {
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[8].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)) - CustomModule.ToDouble(r.Cells[10].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn4(DataGridViewRow r)
            {
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[4].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }

            public void AddColumn4LessColumn6(DataGridViewRow r)
            {
                Total = CustomModule.ToDouble(Total + CustomModule.ToDouble(r.Cells[4].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)) - CustomModule.ToDouble(r.Cells[6].Value, (int)Math.Round(Owner.P_DEC_AMT_FOR)), (int)Math.Round(Owner.P_DEC_AMT_FOR));
            }
        }

        /// <summary>
        /// The members run from 0 through 9 in declaration order.
        /// </summary>
        public enum CTRL_KEYPRESS
        {
            T_ID = 0,
            T_EMP = 1,
            T_VEN = 2,
            T_CLA = 3,
            T_CLA_DET = 4,
            T_ITE = 5,
            T_LOC = 6,
            T_ITE_UOM = 7,
            T_ACC_DET = 8,
            T_AC = 9,
        }
    }
}
