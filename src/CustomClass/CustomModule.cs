using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MySql.Data.MySqlClient;

namespace CustomClass
{
    /// <summary>
    /// The screens' shared module: values, data access on MariaDB, checks and messages. Every value
    /// in a where array or a field list goes to the server as a parameter.
    /// </summary>
    public static class CustomModule
    {
        public enum MSG_TYPE { Exclamation, Error }

        public enum MSG_KEY { Enter_Valid, Account_Permission, Error_Message, Select_Valid, Check_Valid, Line_Empty, Multi_Currency, Period_Closed }

        public enum MyOperator { Count }

        public enum Enum_People { Account }

        public const string AppMsg = "Accounts Payable";

        /// <summary>The host sets it; by default it is the "AP" connection string of the program's config.</summary>
        public static string ConnectionString = ConfigurationManager.ConnectionStrings["AP"]?.ConnectionString;

        private static readonly Dictionary<MSG_KEY, string> Messages = new Dictionary<MSG_KEY, string>
        {
            { MSG_KEY.Enter_Valid, "{0} does not exist." },
            { MSG_KEY.Account_Permission, "Please check all job postings have an account number" },
            { MSG_KEY.Error_Message, "{0}" },
            { MSG_KEY.Select_Valid, "Please select {0}." },
            { MSG_KEY.Check_Valid, "Please check {0}." },
            { MSG_KEY.Line_Empty, "Line item cannot be empty." },
            { MSG_KEY.Multi_Currency, "{0} {1} is in currency {2}, not {3}." },
            { MSG_KEY.Period_Closed, "The period is closed up to {0}." },
        };

        private static Icon AppIcon;

        // Settings are rows of ame_sys_config: var_id is the name, var_name the value.
        private static string Config(string l_id)
        {
            return NullOK(GetTable("ame_sys_config", "var_name", null, new object[] { "var_id", "=", l_id }).AsEnumerable().Select(x => x[0]).FirstOrDefault());
        }

        public static bool EnableServices => Config("ENABLE_SERVICES") == "TRUE";

        public static bool System_EnableLotNumber => Config("ENABLE_LOT") == "TRUE";

        public static string LC_Cur => Config("LC_CUR");

        public static string System_CompPrefix => Config("COMP_PREFIX");

        public static int P_DEC_PER_SYS => (int)ToDouble(Config("DEC_PER_SYS"), 0);

        public static string NullOK(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object NullCheck(object value, object l_default)
        {
            return value == null || value is DBNull ? l_default : value;
        }

        /// <summary>The trimmed text of the value, or the default when it is null or blank.</summary>
        public static string NullCheckString(object value, string l_default)
        {
            string l_text = NullOK(value).Trim();
            return l_text == "" ? l_default : l_text;
        }

        /// <summary>The number a value holds; text may carry thousands separators, and what is not a number is 0.</summary>
        public static double SysCurNum(object value)
        {
            if (value == null || value is DBNull || value is string)
            {
                double.TryParse(NullOK(value).Replace(",", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out double l_num);
                return l_num;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The number rounded half away from zero, so 0.005 to 2 places is 0.01.</summary>
        public static double ToDouble(object value, int decimals)
        {
            return (double)Math.Round((decimal)SysCurNum(value), decimals, MidpointRounding.AwayFromZero);
        }

        public static bool ToBoolean(object value)
        {
            return NullOK(value).Trim() != "" && Conversions.ToBoolean(value);
        }

        // Appends " WHERE field op @pN connector ..." from (field, op, value, connector, ...); IN takes an array.
        private static string MyWhere(object[] l_where, List<object> l_values)
        {
            if (l_where == null || l_where.Length == 0)
                return "";
            var l_sql = new StringBuilder(" WHERE");
            for (int i = 0; i < l_where.Length; i += 4)
            {
                l_sql.Append(" ").Append(l_where[i]).Append(" ").Append(l_where[i + 1]).Append(" ");
                if (l_where[i + 2] is IEnumerable l_list && !(l_where[i + 2] is string))
                {
                    var l_names = l_list.Cast<object>().Select(v => MyParam(v, l_values)).ToList();
                    l_sql.Append("(").Append(l_names.Count == 0 ? "NULL" : string.Join(", ", l_names)).Append(")");
                }
                else
                    l_sql.Append(MyParam(l_where[i + 2], l_values));
                if (i + 3 < l_where.Length)
                    l_sql.Append(" ").Append(l_where[i + 3]);
            }
            return l_sql.ToString();
        }

        private static string MyParam(object value, List<object> l_values)
        {
            l_values.Add(value);
            return "@p" + (l_values.Count - 1);
        }

        private static MySqlCommand MyCommand(string l_sql, IList<object> l_values, IList<string> l_names = null)
        {
            var l_cmd = new MySqlCommand(l_sql, new MySqlConnection(ConnectionString));
            for (int i = 0; i < l_values.Count; i++)
                l_cmd.Parameters.AddWithValue(l_names == null ? "@p" + i : "@" + l_names[i], l_values[i] ?? DBNull.Value);
            return l_cmd;
        }

        private static DataSet MyFill(MySqlCommand l_cmd)
        {
            var l_ds = new DataSet();
            using (l_cmd.Connection)
                new MySqlDataAdapter(l_cmd).Fill(l_ds);
            return l_ds;
        }

        private static object MyExecute(MySqlCommand l_cmd, bool l_scalar)
        {
            using (l_cmd.Connection)
            {
                l_cmd.Connection.Open();
                return l_scalar ? l_cmd.ExecuteScalar() : l_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>SELECT fields FROM table [WHERE ...] [GROUP BY group] [ORDER BY order] [LIMIT limit].</summary>
        public static DataTable GetTable(string table, string fields, string order = null, object[] where = null, string group = null, string limit = null)
        {
            var l_values = new List<object>();
            string l_sql = "SELECT " + fields + " FROM " + table + MyWhere(where, l_values)
                + (group == null ? "" : " GROUP BY " + group) + (order == null ? "" : " ORDER BY " + order) + (limit == null ? "" : " LIMIT " + limit);
            return MyFill(MyCommand(l_sql, l_values)).Tables[0];
        }

        // (name, value, name, value, ...) in the routine's parameter order.
        private static MySqlCommand MyRoutine(string l_format, string name, object[] param)
        {
            var l_names = Enumerable.Range(0, param.Length / 2).Select(i => Convert.ToString(param[2 * i])).ToList();
            var l_values = Enumerable.Range(0, param.Length / 2).Select(i => param[2 * i + 1]).ToList();
            return MyCommand(string.Format(l_format, name, string.Join(", ", l_names.Select(x => "@" + x))), l_values, l_names);
        }

        public static DataSet GetProcedure(string name, params object[] param)
        {
            return MyFill(MyRoutine("CALL {0}({1})", name, param));
        }

        public static object GetFunction(string name, params object[] param)
        {
            return MyExecute(MyRoutine("SELECT {0}({1})", name, param), true);
        }

        /// <summary>Inserts one row from (field, value, field, value, ...).</summary>
        public static void InsertTable(string table, object[] values)
        {
            var l_values = new List<object>();
            var l_fields = Enumerable.Range(0, values.Length / 2).Select(i => values[2 * i]).ToList();
            var l_names = Enumerable.Range(0, values.Length / 2).Select(i => MyParam(values[2 * i + 1], l_values)).ToList();
            MyExecute(MyCommand("INSERT INTO " + table + " (" + string.Join(", ", l_fields) + ") VALUES (" + string.Join(", ", l_names) + ")", l_values), false);
        }

        /// <summary>Sets (field, value, ...) on the rows the where array selects.</summary>
        public static void UpdateTable(string table, object[] where, object[] values)
        {
            var l_values = new List<object>();
            var l_set = Enumerable.Range(0, values.Length / 2).Select(i => values[2 * i] + " = " + MyParam(values[2 * i + 1], l_values)).ToList();
            MyExecute(MyCommand("UPDATE " + table + " SET " + string.Join(", ", l_set) + MyWhere(where, l_values), l_values), false);
        }

        /// <summary>
        /// One adapter per table, each selecting the table's rows by its where clause. The clause's
        /// parameters start out null, so every table is loaded empty into the data set, with its
        /// columns, ready for new rows.
        /// </summary>
        public static MySqlDataAdapter[] MySqlDataAdapter(string[] tables, string name, string[] where, ref DataSet ds)
        {
            ds = new DataSet(name);
            var l_da = new MySqlDataAdapter[tables.Length];
            for (int i = 0; i < tables.Length; i++)
            {
                var l_cmd = new MySqlCommand("SELECT * FROM " + tables[i] + " WHERE " + where[i], new MySqlConnection(ConnectionString));
                foreach (string l_name in Regex.Matches(where[i], @"@\w+").Cast<Match>().Select(m => m.Value).Distinct())
                    l_cmd.Parameters.AddWithValue(l_name, DBNull.Value);
                l_da[i] = new MySqlDataAdapter(l_cmd);
                l_da[i].Fill(ds, tables[i]);
            }
            return l_da;
        }

        public static void Loading_Message(MSG_TYPE type, MSG_KEY key, params string[] args)
        {
            MessageBox.Show(string.Format(Messages[key], args), AppMsg, MessageBoxButtons.OK, type == MSG_TYPE.Error ? MessageBoxIcon.Error : MessageBoxIcon.Exclamation);
        }

        // Shows the message, puts the focus on the control and answers true.
        private static bool MyInvalid(Control control, MSG_KEY key, params string[] args)
        {
            Loading_Message(MSG_TYPE.Exclamation, key, args);
            control.Focus();
            return true;
        }

        /// <summary>True, after "Please select ...", when the combo's text is none of its items.</summary>
        public static bool InvalidComboBox(ComboBox combo, string[] caption)
        {
            return combo.FindStringExact(combo.Text.Trim()) < 0 && MyInvalid(combo, MSG_KEY.Select_Valid, caption);
        }

        /// <summary>True, after "Please check ...", when the table has no row for the where array.</summary>
        public static bool InvalidTextBoxDatabase(Control box, string[] caption, string table, string field, params object[] where)
        {
            return GetTable(table, field, null, where).Rows.Count == 0 && MyInvalid(box, MSG_KEY.Check_Valid, caption);
        }

        /// <summary>With Count, true after "Line item cannot be empty." when the grid has no line.</summary>
        public static bool InvalidLineNumber(DataGridView grid, MyOperator op)
        {
            return grid.Rows.Cast<DataGridViewRow>().Count(x => !x.IsNewRow) == 0 && MyInvalid(grid, MSG_KEY.Line_Empty);
        }

        /// <summary>True when classes are in use (the USE_CLASS setting) and a class is given.</summary>
        public static bool SysClass(string value)
        {
            return Config("USE_CLASS") == "TRUE" && value.Trim() != "";
        }

        /// <summary>
        /// True, after its message, when one of the quoted ids ('A','B') has a currency other than
        /// the document's.
        /// </summary>
        public static bool MyDisallowMultiCurrency(Enum_People people, string currency, string ids)
        {
            var l_ids = Regex.Matches(ids, "'((?:[^']|'')*)'").Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'")).ToArray();
            DataRow l_row = GetTable("ame_mt_acc", "var_id, var_cur", null, new object[] { "var_id", "IN", l_ids, "AND", "COALESCE(var_cur, '')", "NOT IN", new[] { "", currency } }).AsEnumerable().FirstOrDefault();
            if (l_row == null)
                return false;
            Loading_Message(MSG_TYPE.Exclamation, MSG_KEY.Multi_Currency, people.ToString(), NullOK(l_row[0]), NullOK(l_row[1]), currency);
            return true;
        }

        /// <summary>
        /// Runs the negative-stock check on the cost rows staged for the document; its "message;flag"
        /// answer blocks on flag 0 and otherwise asks whether to go on.
        /// </summary>
        public static bool SysNegativeMsg(string type, string document, string action)
        {
            string l_answer = Convert.ToString(GetFunction("AME_FUN_ITEM_NEG", "P1", type, "P2", document, "P3", action));
            if (l_answer == "")
                return false;
            string[] l_part = l_answer.Split(';');
            if (l_part[1] == "0")
            {
                Interaction.MsgBox(l_part[0], MsgBoxStyle.Exclamation, AppMsg);
                return true;
            }
            return Interaction.MsgBox(l_part[0] + "Do you want to continue?", MsgBoxStyle.YesNo | MsgBoxStyle.Question, AppMsg) == MsgBoxResult.No;
        }

        /// <summary>Fills location, all locations, quantity on hand there and everywhere from the stock rows.</summary>
        public static void MyLoadQOH(string location, string item, string uom, Label[] labels)
        {
            var l_where = new List<object> { "var_itemid", "=", item, "AND", "var_uomid", "=", uom };
            labels[0].Text = location;
            labels[1].Text = "All Locations";
            labels[2].Text = Convert.ToString(SysCurNum(GetTable("ame_ic_stock", "COALESCE(SUM(dou_qty), 0)", null, l_where.Concat(new object[] { "AND", "var_locid", "=", location }).ToArray()).Rows[0][0]));
            labels[3].Text = Convert.ToString(SysCurNum(GetTable("ame_ic_stock", "COALESCE(SUM(dou_qty), 0)", null, l_where.ToArray()).Rows[0][0]));
        }

        /// <summary>Gives the form the module's icon: a blank placeholder, as the art is missing.</summary>
        public static void MyIcon(Form form)
        {
            form.Icon = AppIcon ?? (AppIcon = Icon.FromHandle(new Bitmap(16, 16).GetHicon()));
        }
    }
}
