using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// Runs SQL for the Data menu's export and remove dialogs on the log store that databaseinfo
    /// selects, routed as the history views route it: every databaseinfo row with statu "1" and
    /// type "mysql" or "mssql" goes to that server, every other row to the local C:\pdu.mdb.
    /// SQL is written with positional ? placeholders; MySQL and MSSQL get them as @p0, @p1, ...
    /// </summary>
    internal static class logstore
    {
        /// <summary>
        /// The rows of every selected store in one table; null when an external store failed.
        /// </summary>
        public static DataTable Select(string sql, params object[] values)
        {
            DataTable table = new DataTable("log");
            if (Run(sql, values, table) < 0)
            {
                return null;
            }
            return table;
        }

        /// <summary>
        /// The number of rows changed in all selected stores; -1 when an external store failed.
        /// </summary>
        public static int Execute(string sql, params object[] values)
        {
            return Run(sql, values, null);
        }

        /// <summary>
        /// Reads the local file only (userinfo, databaseinfo).
        /// </summary>
        public static DataTable Local(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            RunLocal(sql, values, table);
            return table;
        }

        private static int RunLocal(string sql, object[] values, DataTable table)
        {
            int count = 0;
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            OleDbCommand cmd = new OleDbCommand(sql, conn);
            foreach (object v in values)
            {
                cmd.Parameters.AddWithValue("?", v);
            }
            if (table == null)
            {
                count = cmd.ExecuteNonQuery();
            }
            else
            {
                new OleDbDataAdapter(cmd).Fill(table);
            }
            conn.Close();
            return count;
        }

        /// <summary>
        /// Lists in box the addresses of the active groups' devices, once each.
        /// </summary>
        public static void Devices(ComboBox box)
        {
            foreach (DataRow r in Local("SELECT groupname,devicename FROM userinfo where statu='1'").Rows)
            {
                foreach (string ip in r[1].ToString().Split(','))
                {
                    if (ip != "" && !box.Items.Contains(ip))
                    {
                        box.Items.Add(ip);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the CSV file; the path stays editable in box.
        /// </summary>
        public static void ChooseFile(TextBox box)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV files (*.csv)|*.csv";
            dialog.FileName = box.Text;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                box.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// The removal dialogs' job: counts the rows of sql (" FROM ... WHERE ...") in every selected
        /// store, asks under title, deletes them and says how many went.
        /// </summary>
        public static void Remove(string sql, object[] values, string title)
        {
            DataTable counts = Select("SELECT COUNT(*)" + sql, values);
            if (counts == null)
            {
                return;
            }
            int n = 0;
            foreach (DataRow r in counts.Rows)
            {
                n += Convert.ToInt32(r[0]);
            }
            if (n == 0)
            {
                MessageBox.Show("No records in this range");
                return;
            }
            if (MessageBox.Show("Remove " + n + " records?", title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            n = Execute("DELETE" + sql, values);
            if (n >= 0)
            {
                MessageBox.Show(n + " records removed");
            }
        }

        /// <summary>
        /// Writes the table as CSV with a header row; a field holding a comma, quote or line break
        /// is quoted, its quotes doubled. A file that cannot be written is reported and gives false.
        /// </summary>
        public static bool WriteCsv(DataTable table, string path)
        {
            StringBuilder csv = new StringBuilder();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                csv.Append((i > 0 ? "," : "") + Field(table.Columns[i].ColumnName));
            }
            csv.Append("\r\n");
            foreach (DataRow r in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    csv.Append((i > 0 ? "," : "") + Field(r[i]));
                }
                csv.Append("\r\n");
            }
            try
            {
                File.WriteAllText(path, csv.ToString());
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot write " + path + ": " + ex.Message);
                return false;
            }
        }

        private static string Field(object value)
        {
            string s = value.ToString();
            if (s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
            {
                s = "\"" + s.Replace("\"", "\"\"") + "\"";
            }
            return s;
        }

        /// <summary>
        /// Fills table (a select) or executes (table null, the changed rows counted) in each store.
        /// </summary>
        private static int Run(string sql, object[] values, DataTable table)
        {
            int count = 0;
            foreach (DataRow r in Local("SELECT * FROM databaseinfo").Rows)
            {
                if (r[5].ToString() == "1")
                {
                    if (r[0].ToString() != "mysql" && r[0].ToString() != "mssql")
                    {
                        continue;
                    }
                    string connectionString = "server=" + r[1].ToString() + ";uid=" + r[3].ToString() + ";pwd=" + r[4].ToString() + ";database=" + r[2].ToString();
                    string named = "";
                    int n = 0;
                    foreach (char c in sql)
                    {
                        named += c == '?' ? "@p" + n++ : c.ToString();
                    }
                    try
                    {
                        if (r[0].ToString() == "mysql")
                        {
                            MySqlConnection conn = new MySqlConnection(connectionString);
                            conn.Open();
                            MySqlCommand cmd = new MySqlCommand(named, conn);
                            for (int i = 0; i < values.Length; i++)
                            {
                                cmd.Parameters.AddWithValue("@p" + i, values[i]);
                            }
                            if (table == null)
                            {
                                count += cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                new MySqlDataAdapter(cmd).Fill(table);
                            }
                            conn.Close();
                        }
                        else
                        {
                            SqlConnection conn = new SqlConnection(connectionString);
                            conn.Open();
                            SqlCommand cmd = new SqlCommand(named, conn);
                            for (int i = 0; i < values.Length; i++)
                            {
                                cmd.Parameters.AddWithValue("@p" + i, values[i]);
                            }
                            if (table == null)
                            {
                                count += cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                new SqlDataAdapter(cmd).Fill(table);
                            }
                            conn.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        DialogResult answer = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (answer == DialogResult.Yes)
                        {
                            databassetting settings = new databassetting();
                            settings.TopLevel = true;
                            settings.Show();
                        }
                        return -1;
                    }
                }
                else
                {
                    count += RunLocal(sql, values, table);
                }
            }
            return count;
        }
    }
}
