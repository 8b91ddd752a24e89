/*
 * Refills the history grid, dataGridView4, whenever the page-size combo changes. The handler first
 * calls button12_Click, resets page to "1" and computes countoage from the grid as it stands. It
 * then reads databaseinfo from C:\pdu.mdb and lets the first row returned choose MySQL, SQL Server
 * or the local Jet file. The form fields level, groupname, deviceid and lv3name pick the table,
 * the filter and one of the column layouts, and the combo text becomes either a row limit or no
 * limit. Each successful branch binds a new DataTable to the grid and names and sizes its columns
 * by index.
 */
namespace WindowsFormsApplication2
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using System.Timers;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;
    using MySql.Data.MySqlClient;

    public partial class form1 : Form
    {

        /// <summary>
        /// Reloads dataGridView4 when the page size changes. It resets to page 1, recomputes the
        /// page count, then reads the first row of databaseinfo in the local Jet file to decide which
        /// store to query. "ALL" loads every matching row; any other item is used as a row limit.
        /// level picks what is shown: "0" is a group, "1" is a device, and "2" is an outlet named
        /// by lv3name. Level "2" always takes the "ALL" path, which reads the outlet's pduinfo2
        /// rows, with the row limit when one is chosen.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // button12_Click runs first, so whatever it leaves in dataGridView4 is what the page
            // count on the next lines is computed from. Moving this call below the count changes
            // the number shown in countoage.
            this.button12_Click(sender, e);
            // Paging restarts at the first page because every query below reads from the start of
            // its ordering. None of them skips rows, so in this handler page only labels the view.
            this.page.Text = "1";
            // "ALL" means a single page and a query with no row limit.
            if (this.comboBox2.SelectedItem.ToString() != "ALL")
            {
                // The page count is the ceiling of the grid's row count over the page size. For
                // example, 45 rows at 20 per page gives 45 % 20 = 5, so 45 / 20 + 1 = 3 pages, and
                // 40 rows gives exactly 2. The row count is read here, before any branch below
                // rebinds dataGridView4, so it counts whatever the grid held after button12_Click
                // ran. A page size of "0" would throw DivideByZeroException, and any item other
                // than "ALL" that is not an integer makes int.Parse throw FormatException. Both
                // happen outside every try block, so they leave this handler uncaught.
                this.countoage.Text = (this.dataGridView4.RowCount % int.Parse(this.comboBox2.SelectedItem.ToString()) > 0) ? ((this.dataGridView4.RowCount / int.Parse(this.comboBox2.SelectedItem.ToString()) + 1).ToString()) : ((this.dataGridView4.RowCount / int.Parse(this.comboBox2.SelectedItem.ToString())).ToString());
            }
            else
            {
                // With no limit every row fits on one page, whatever the row count.
                this.countoage.Text = "1";
            }
            // The same test is repeated here to choose between limited queries and full queries.
            // Its result matches the test above, because SelectedItem is not changed in between.
            // An outlet (level "2") always takes the second path, which limits its own query.
            if ((this.comboBox2.SelectedItem.ToString() != "ALL") && (this.level != "2"))
            {
                // Level "0" is the group view. It reads groupinfo rows and shows them under the
                // three headers "Group Name", "Time" and "Current".
                if (this.level == "0")
                {
                    // An empty groupname skips the whole load. The grid keeps whatever
                    // button12_Click left and label32 is not changed, although page and countoage
                    // were already set above.
                    if (this.groupname != "")
                    {
                        string[] connectionParts;
                        // The label text "Hotname:" is kept as shown, padded with spaces, and
                        // followed by the group name.
                        this.label32.Text = "Hotname:         " + this.groupname;
                        OleDbConnection connection = new OleDbConnection();
                        connection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + @"pdu.mdb";
                        // Open runs before the try block, so a missing or locked C:\pdu.mdb throws
                        // out of this handler instead of reaching the message box in the catch
                        // below.
                        connection.Open();
                        // This try covers the databaseinfo read and the Jet branch. The remote
                        // branches catch their own failures first, so those answer with the
                        // settings prompt and never reach this catch.
                        try
                        {
                            OleDbCommand command1 = new OleDbCommand();
                            command1.CommandType = CommandType.Text;
                            command1.Connection = connection;
                            // databaseinfo is read through a reader that stays open on this
                            // connection for the whole loop. Each remote query below uses its own
                            // separate connection.
                            command1.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                            // The reader is forward-only. The loop sees databaseinfo rows one at a
                            // time, in ORDER BY order, and cannot step back to an earlier row.
                            OleDbDataReader reader = command1.ExecuteReader();
                            // table receives only column definitions copied from the reader. The
                            // loop below reads values by index straight from the reader, not from
                            // this table.
                            DataTable table = new DataTable();
                            // FieldCount and GetName can be read right after ExecuteReader, before
                            // the first Read, because the result's columns are known as soon as
                            // the reader opens.
                            int fieldCount = reader.FieldCount;
                            for (int i = 0; i < fieldCount; i++)
                            {
                                string str5 = reader.GetName(i);
                                table.Columns.Add(str5);
                            }
                            // The active row ("1") sorts first, and the loop ends after the first
                            // row, so one row decides what dataGridView4 shows.
                            while (reader.Read())
                            {
                                // Column 5 of databaseinfo equal to "1" selects a remote store.
                                // Column 0 names its kind ("mysql" or "mssql"), column 1 the
                                // server, column 2 the database, column 3 the user and column 4
                                // the password, as laid out in the connection string below. Any
                                // other value in column 5 falls back to the local Jet file. A
                                // value of "1" with a kind other than these two loads nothing for
                                // that row.
                                if (reader[5].ToString() == "1")
                                {
                                    // The kind test is an exact, case-sensitive string match, so a
                                    // value written as "MySQL" takes neither remote branch.
                                    if (reader[0].ToString() == "mysql")
                                    {
                                        // This inner try keeps a remote failure inside the branch.
                                        // The prompt below answers it, and then the loop breaks
                                        // instead of the error passing to the outer catch.
                                        try
                                        {
                                            // The connection string puts server, user, password
                                            // and database into fixed positions. A value
                                            // containing ";" would change how the string is split
                                            // into fields.
                                            connectionParts = new string[] { "server=", reader[1].ToString(), ";uid=", reader[3].ToString(), ";pwd=", reader[4].ToString(), ";database=", reader[2].ToString() };
                                            // For example, columns 1 to 4 holding "h", "d", "u"
                                            // and "p" give "server=h;uid=u;pwd=p;database=d". The
                                            // server comes first, then the user and password, with
                                            // the database from column 2 last.
                                            string connectionString = string.Concat(connectionParts);
                                            MySqlConnection conn = new MySqlConnection(connectionString);
                                            MySqlCommand command = conn.CreateCommand();
                                            // The connection is opened before the query text is
                                            // chosen. An unreachable server or a rejected login
                                            // throws here and is answered by this branch's prompt,
                                            // not by a grid error.
                                            conn.Open();
                                            string selectQuery = "";
                                            // "All Device" is a reserved group name that drops the
                                            // groupname filter and loads rows for every group.
                                            if (this.groupname == "All Device")
                                            {
                                                // MySQL takes the row limit as LIMIT at the end,
                                                // while SQL Server and Jet take it as TOP after
                                                // SELECT. The page-size text goes into the SQL text
                                                // itself, because only the group name is passed as a
                                                // parameter. All three order by grouptime
                                                // ascending.
                                                selectQuery = "Select * from groupinfo ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem.ToString();
                                            }
                                            else
                                            {
                                                // With "20" selected this text ends "where
                                                // groupname= @groupname ORDER BY grouptime LIMIT
                                                // 20", so the first 20 rows of the group by
                                                // ascending grouptime are returned.
                                                selectQuery = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem.ToString();
                                            }
                                            MySqlDataAdapter adapter = new MySqlDataAdapter(selectQuery, conn);
                                            // The parameter is added even for "All Device", whose
                                            // query has no @groupname placeholder.
                                            adapter.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            DataTable dt = new DataTable("log");
                                            // conn is already open, so Fill runs the query and
                                            // leaves the connection open afterwards. That is why
                                            // the next line closes it.
                                            adapter.Fill(dt);
                                            // The filled DataTable keeps its rows in memory, so
                                            // the grid still shows them after the connection
                                            // closes.
                                            conn.Close();
                                            // Assigning DataSource replaces whatever the grid
                                            // showed before, including the rows countoage was
                                            // computed from. When the grid generates its columns
                                            // from the table, they follow the SELECT order, and
                                            // the index-based lines below rely on that order.
                                            this.dataGridView4.DataSource = dt;
                                            // These header and width assignments assume the query
                                            // returns at least three columns in this order. They
                                            // use positional indexes, so a schema with fewer
                                            // columns throws ArgumentOutOfRangeException, which
                                            // the surrounding catch reports.
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            // 0x125 is 293 and 0x126 is 294, so the three columns
                                            // total 880 pixels, the same width as the seven-column
                                            // layouts (170 + 120 + 150 + 140 + 3 × 100 = 880).
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                        catch (Exception exception3)
                                        {
                                            // The full exception text, including the stack trace,
                                            // goes into the prompt. Yes opens databassetting
                                            // without blocking, and the loop ends after this row.
                                            // No closes this form, but the rest of the handler
                                            // still runs.
                                            DialogResult result = MessageBox.Show(exception3.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            // A YesNo box returns only Yes or No, so exactly one
                                            // of this if and the next one runs.
                                            if (result == DialogResult.Yes)
                                            {
                                                // A new databassetting instance is created on every
                                                // failure, so repeated failures open several
                                                // settings windows at once.
                                                databassetting setting1 = new databassetting();
                                                setting1.TopLevel = true;
                                                setting1.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                // After Close the handler keeps going: the catch
                                                // ends, the loop breaks, and the outer try still
                                                // closes the reader and its connection.
                                                this.Close();
                                            }
                                        }
                                    }
                                    else if (reader[0].ToString() == "mssql")
                                    {
                                        // These are the same steps as the MySQL branch, using
                                        // SqlClient types. A failure here gets the same prompt and
                                        // the same Close on No.
                                        try
                                        {
                                            // SQL Server uses the same connection-string layout as
                                            // MySQL, with the same databaseinfo columns.
                                            connectionParts = new string[] { "server=", reader[1].ToString(), ";uid=", reader[3].ToString(), ";pwd=", reader[4].ToString(), ";database=", reader[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            SqlConnection connection4 = new SqlConnection(connectionString);
                                            SqlCommand command4 = connection4.CreateCommand();
                                            // Opening before the query is built means a login or
                                            // network error appears as the settings prompt, and
                                            // the grid is left untouched.
                                            connection4.Open();
                                            string selectQuery = "";
                                            if (this.groupname == "All Device")
                                            {
                                                // TOP takes the page size directly from the combo
                                                // box text, just as LIMIT does in the MySQL branch.
                                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";
                                            }
                                            else
                                            {
                                                // With "20" this becomes "Select TOP 20 * from
                                                // groupinfo where groupname= @groupname ORDER BY
                                                // grouptime ", the same first 20 rows by ascending
                                                // grouptime that LIMIT 20 gives in MySQL.
                                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname ORDER BY grouptime ";
                                            }
                                            // SqlClient binds parameters by name, so the
                                            // "@groupname" text in the query and the parameter
                                            // name on the next line must be spelled the same.
                                            SqlDataAdapter adapter4 = new SqlDataAdapter(selectQuery, connection4);
                                            adapter4.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            DataTable table4 = new DataTable("log");
                                            adapter4.Fill(table4);
                                            // Fill leaves a connection it found open still open,
                                            // so this Close is what releases it.
                                            connection4.Close();
                                            // The grid is rebound before the headers are set,
                                            // because the header and width lines below need the
                                            // new columns to exist.
                                            this.dataGridView4.DataSource = table4;
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                        catch (Exception exception5)
                                        {
                                            // This prompt is identical to the MySQL branch's
                                            // prompt. Only the exception text shows which kind of
                                            // server failed.
                                            DialogResult result = MessageBox.Show(exception5.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting2 = new databassetting();
                                                setting2.TopLevel = true;
                                                setting2.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The Jet branch has no inner try block. A failure here goes
                                    // to the outer catch, which shows only the message.
                                    string cmdText = "";
                                    // The local store is always the fixed path C:\pdu.mdb opened
                                    // through the Jet 4.0 provider.
                                    string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + "pdu.mdb";
                                    if (this.groupname == "All Device")
                                    {
                                        // With "50" this is "Select TOP 50 * from groupinfo ORDER
                                        // BY grouptime ", which returns the 50 rows with the
                                        // earliest grouptime across every group.
                                        cmdText = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";
                                    }
                                    else
                                    {
                                        // Jet placeholders are positional "?" markers, bound in
                                        // the order the parameters are added, not by name.
                                        cmdText = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? ORDER BY grouptime ";
                                    }
                                    // A second connection to C:\pdu.mdb opens while the
                                    // databaseinfo reader is still open on the first one. The data
                                    // is read through this new connection.
                                    OleDbConnection selectConnection = new OleDbConnection(connectionString);
                                    OleDbCommand selectCommand = new OleDbCommand(cmdText, selectConnection);
                                    selectConnection.Open();
                                    selectCommand.CommandType = CommandType.Text;
                                    // The parameter is added only when the query has a "?" to
                                    // bind. Adding it for "All Device" would leave Jet with a
                                    // value and no placeholder for it.
                                    if (this.groupname != "All Device")
                                    {
                                        selectCommand.Parameters.AddWithValue("?", this.groupname);
                                    }
                                    // The adapter wraps the prepared command, so the "?" parameter
                                    // added above goes with it when Fill runs.
                                    OleDbDataAdapter adapter3 = new OleDbDataAdapter(selectCommand);
                                    DataTable table3 = new DataTable();
                                    adapter3.Fill(table3);
                                    // Closed right after Fill, because the filled table no longer
                                    // needs the connection.
                                    selectConnection.Close();
                                    this.dataGridView4.DataSource = table3;
                                    this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 0x125;
                                    this.dataGridView4.Columns[1].Width = 0x125;
                                    this.dataGridView4.Columns[2].Width = 0x126;
                                }
                                // The break runs after every branch, even one whose remote load
                                // failed, so a later databaseinfo row is never tried as a
                                // fallback.
                                break;
                            }
                            // The reader is closed before its connection. Both lines run only when
                            // no exception has passed to the outer catch.
                            reader.Close();
                            connection.Close();
                        }
                        catch (Exception exception7)
                        {
                            // Only the exception message is shown here, while the inner catches
                            // show the full ToString text and offer the settings dialog.
                            MessageBox.Show(exception7.Message);
                        }
                    }
                }
                // "|" evaluates both comparisons. Because both are simple string compares with no
                // side effects, this behaves the same as "||". Level "2" does not reach this paged
                // path (see above), so this is the device query.
                if ((this.level == "1") | (this.level == "2"))
                {
                    // An empty deviceid loads nothing and leaves the grid as it was, but countoage
                    // and page have already been updated above.
                    if (this.deviceid != "")
                    {
                        // As in the group branch, this is filled only by the two remote branches.
                        string[] connectionParts;
                        // For device levels the label shows deviceid instead of the group name.
                        this.label32.Text = "Hotname:         " + this.deviceid;
                        // The device view repeats the databaseinfo lookup on its own connection
                        // and reuses nothing from the group branch, so any change to the store
                        // selection must be made in both blocks.
                        OleDbConnection connection3 = new OleDbConnection();
                        connection3.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + @"pdu.mdb";
                        // Opened before the try, so a failure to open C:\pdu.mdb leaves this
                        // handler here just as it does in the group branch.
                        connection3.Open();
                        try
                        {
                            OleDbCommand command2 = new OleDbCommand();
                            command2.CommandType = CommandType.Text;
                            command2.Connection = connection3;
                            // When several rows have statu "1", the first one returned decides the
                            // store, because the loop breaks after that row.
                            command2.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                            OleDbDataReader reader2 = command2.ExecuteReader();
                            DataTable table2 = new DataTable();
                            int num3 = reader2.FieldCount;
                            for (int j = 0; j < num3; j++)
                            {
                                string str6 = reader2.GetName(j);
                                table2.Columns.Add(str6);
                            }
                            // At most one row is handled, because every path through the body ends
                            // at the break below.
                            while (reader2.Read())
                            {
                                // Column 5 chooses between remote and local, and column 0 chooses
                                // the remote kind, exactly as in the group branch.
                                if (reader2[5].ToString() == "1")
                                {
                                    if (reader2[0].ToString() == "mysql")
                                    {
                                        // This inner try works as in the group branch: a remote
                                        // failure gets the settings prompt and does not reach the
                                        // outer catch.
                                        try
                                        {
                                            // The string is built in the same order, server, uid,
                                            // pwd, then database, from columns 1, 3, 4 and 2.
                                            connectionParts = new string[] { "server=", reader2[1].ToString(), ";uid=", reader2[3].ToString(), ";pwd=", reader2[4].ToString(), ";database=", reader2[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            MySqlConnection conn2 = new MySqlConnection(connectionString);
                                            MySqlCommand command3 = conn2.CreateCommand();
                                            // Opened before the query is built, so a connection
                                            // failure goes to the prompt below before any query
                                            // runs.
                                            conn2.Open();
                                            // The column order here must match the seven headers
                                            // and widths set below: date, current, voltage,
                                            // frequency, power factor, temperature, humidity.
                                            string selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate LIMIT " + this.comboBox2.SelectedItem.ToString();
                                            // With "20" the statement ends "ORDER BY pdudate LIMIT
                                            // 20", which returns the device's 20 earliest readings
                                            // by date.
                                            MySqlDataAdapter adapter2 = new MySqlDataAdapter(selectQuery, conn2);
                                            // The device is keyed by its ip column, matched
                                            // against deviceid.
                                            adapter2.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            DataTable table5 = new DataTable("log");
                                            // Fill leaves the already open connection open, and
                                            // the Close on the next line releases it.
                                            adapter2.Fill(table5);
                                            conn2.Close();
                                            // The seven columns of the new table replace whatever
                                            // layout the grid showed before, whether group rows or
                                            // an earlier device page.
                                            this.dataGridView4.DataSource = table5;
                                            // Seven columns are indexed here, which matches the
                                            // seven fields selected in the query above.
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception exception9)
                                        {
                                            // Same prompt and same Yes and No outcomes as the
                                            // group branch's MySQL catch.
                                            DialogResult result = MessageBox.Show(exception9.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting3 = new databassetting();
                                                setting3.TopLevel = true;
                                                setting3.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                    else if (reader2[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // The same connection-string layout as the other
                                            // remote branches, taken from the same databaseinfo
                                            // columns.
                                            connectionParts = new string[] { "server=", reader2[1].ToString(), ";uid=", reader2[3].ToString(), ";pwd=", reader2[4].ToString(), ";database=", reader2[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            SqlConnection connection8 = new SqlConnection(connectionString);
                                            SqlCommand command5 = connection8.CreateCommand();
                                            // Opened before the query is built, as in the MySQL
                                            // branch, so connection errors reach this branch's
                                            // prompt.
                                            connection8.Open();
                                            // SQL Server and Jet order the page by pdudate
                                            // ascending, so a limited page holds the oldest
                                            // readings. The "ALL" path sorts descending instead.
                                            string selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate ";
                                            // With "20" the text is "Select TOP 20 pdudate,...
                                            // from pduinfo where ip= @ip ORDER BY pdudate ", which
                                            // selects the same earliest 20 readings that LIMIT 20
                                            // picks in MySQL.
                                            SqlDataAdapter adapter8 = new SqlDataAdapter(selectQuery, connection8);
                                            // SqlClient binds @ip by name, so the placeholder in
                                            // the query and this parameter name must match.
                                            adapter8.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            DataTable table8 = new DataTable("log");
                                            adapter8.Fill(table8);
                                            // Fill found the connection open and left it open, so
                                            // it is closed here.
                                            connection8.Close();
                                            this.dataGridView4.DataSource = table8;
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception exception11)
                                        {
                                            // Same prompt and outcomes as the other remote
                                            // catches.
                                            DialogResult result = MessageBox.Show(exception11.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting4 = new databassetting();
                                                setting4.TopLevel = true;
                                                setting4.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The local store is the same fixed Jet path that the
                                    // databaseinfo connection uses.
                                    string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + "pdu.mdb";
                                    // The single "?" is bound by position to deviceid on the next
                                    // parameter line.
                                    string cmdText = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate ";
                                    // A separate connection to the same file, opened while reader2
                                    // is still open on connection3.
                                    OleDbConnection conn = new OleDbConnection(strConn);
                                    OleDbCommand cmd = new OleDbCommand(cmdText, conn);
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    cmd.Parameters.AddWithValue("?", this.deviceid);
                                    // The adapter carries the prepared command, with its single
                                    // bound parameter, into Fill.
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable dt = new DataTable();
                                    da.Fill(dt);
                                    // Closed once Fill has copied the rows into dt.
                                    conn.Close();
                                    // Rebinding replaces the grid's columns with the seven
                                    // selected fields, which the index-based headers below depend
                                    // on.
                                    this.dataGridView4.DataSource = dt;
                                    this.dataGridView4.Columns[0].HeaderText = "Date";
                                    this.dataGridView4.Columns[1].HeaderText = "Current";
                                    this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                    this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                    this.dataGridView4.Columns[4].HeaderText = "PF";
                                    this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                    this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                    this.dataGridView4.Columns[0].Width = 170;
                                    this.dataGridView4.Columns[1].Width = 120;
                                    this.dataGridView4.Columns[2].Width = 150;
                                    this.dataGridView4.Columns[3].Width = 140;
                                    this.dataGridView4.Columns[4].Width = 100;
                                    this.dataGridView4.Columns[5].Width = 100;
                                    this.dataGridView4.Columns[6].Width = 100;
                                }
                                // Ends the loop after the first databaseinfo row, whichever branch
                                // ran.
                                break;
                            }
                            // The reader is closed before its connection, as in the group branch.
                            // Both lines are skipped when an exception reaches the catch below.
                            reader2.Close();
                            connection3.Close();
                        }
                        catch (Exception exception13)
                        {
                            MessageBox.Show(exception13.Message);
                        }
                    }
                }
            }
            else
            {
                // The "ALL" path loads every matching row. Named groups and devices are sorted
                // newest first. An outlet's rows come here for every page size.
                if (this.level == "0")
                {
                    // An empty groupname loads nothing here either. By this point page and
                    // countoage both already read "1".
                    if (this.groupname != "")
                    {
                        string[] connectionParts;
                        // label32 is set before the store is opened, so it shows the group name
                        // even when the load below fails.
                        this.label32.Text = "Hotname:         " + this.groupname;
                        OleDbConnection connection5 = new OleDbConnection();
                        connection5.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + @"pdu.mdb";
                        // Opened outside the try, as in the paged branches.
                        connection5.Open();
                        try
                        {
                            OleDbCommand command6 = new OleDbCommand();
                            command6.CommandType = CommandType.Text;
                            command6.Connection = connection5;
                            // The same first-row rule picks the store as in the paged path. Only
                            // the queries below differ.
                            command6.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                            OleDbDataReader reader4 = command6.ExecuteReader();
                            DataTable table4 = new DataTable();
                            int num5 = reader4.FieldCount;
                            for (int k = 0; k < num5; k++)
                            {
                                string str9 = reader4.GetName(k);
                                table4.Columns.Add(str9);
                            }
                            // The body runs at most once, because every path ends at the break
                            // after the store branches.
                            while (reader4.Read())
                            {
                                if (reader4[5].ToString() == "1")
                                {
                                    if (reader4[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            // The same server, uid, pwd, database layout, taken
                                            // from columns 1, 3, 4 and 2.
                                            connectionParts = new string[] { "server=", reader4[1].ToString(), ";uid=", reader4[3].ToString(), ";pwd=", reader4[4].ToString(), ";database=", reader4[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            MySqlConnection conn = new MySqlConnection(connectionString);
                                            MySqlCommand command = conn.CreateCommand();
                                            // Opened before the query text is chosen, so a
                                            // connection failure goes straight to the prompt
                                            // below.
                                            conn.Open();
                                            string selectQuery = "";
                                            // With no row limit, "All Device" is read unsorted,
                                            // while a named group is sorted by grouptime
                                            // descending.
                                            if (this.groupname == "All Device")
                                            {
                                                // This query has no ORDER BY, so the row order is
                                                // whatever the server returns.
                                                selectQuery = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                // A named group is read in full, newest first. For
                                                // example, a group with 500 rows loads all 500 into
                                                // the grid, on one page.
                                                selectQuery = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                            }
                                            MySqlDataAdapter adapter7 = new MySqlDataAdapter(selectQuery, conn);
                                            adapter7.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            DataTable dt = new DataTable("log");
                                            // Fill leaves the already open connection open, so it
                                            // is closed next.
                                            adapter7.Fill(dt);
                                            conn.Close();
                                            // The full result replaces the grid. With "ALL" the
                                            // grid holds every matching row while countoage stays
                                            // "1".
                                            this.dataGridView4.DataSource = dt;
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                        catch (Exception exception15)
                                        {
                                            DialogResult result = MessageBox.Show(exception15.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting5 = new databassetting();
                                                setting5.TopLevel = true;
                                                setting5.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                    else if (reader4[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // The same connection-string layout as the MySQL
                                            // branch.
                                            connectionParts = new string[] { "server=", reader4[1].ToString(), ";uid=", reader4[3].ToString(), ";pwd=", reader4[4].ToString(), ";database=", reader4[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            SqlConnection connection7 = new SqlConnection(connectionString);
                                            SqlCommand command7 = connection7.CreateCommand();
                                            // Opened before the query is chosen, as in the other
                                            // remote branches.
                                            connection7.Open();
                                            string selectQuery = "";
                                            if (this.groupname == "All Device")
                                            {
                                                // As in the MySQL branch, an "All Device" load has
                                                // no ordering.
                                                selectQuery = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                // Newest first and unlimited, the same text the
                                                // MySQL branch uses. With no row limit, no TOP is
                                                // needed.
                                                selectQuery = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                            }
                                            SqlDataAdapter adapter5 = new SqlDataAdapter(selectQuery, connection7);
                                            // Bound by name, and added in both cases, as in the
                                            // MySQL branch.
                                            adapter5.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            DataTable dt = new DataTable("log");
                                            adapter5.Fill(dt);
                                            // Closed after Fill, because Fill does not close a
                                            // connection it found open.
                                            connection7.Close();
                                            this.dataGridView4.DataSource = dt;
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                        catch (Exception exception17)
                                        {
                                            // Same prompt and outcomes as the other remote
                                            // catches.
                                            DialogResult result = MessageBox.Show(exception17.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting6 = new databassetting();
                                                setting6.TopLevel = true;
                                                setting6.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The local Jet branch, taken whenever column 5 of the first
                                    // databaseinfo row is not "1".
                                    string cmdText = "";
                                    string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + "pdu.mdb";
                                    if (this.groupname == "All Device")
                                    {
                                        // The Jet query for "All Device" has no placeholder, which
                                        // is why the parameter is added only in the else case
                                        // further down.
                                        cmdText = "Select * from groupinfo";
                                    }
                                    else
                                    {
                                        // Jet's single "?" is filled by the parameter that is
                                        // added only in the non-"All Device" case below.
                                        cmdText = "Select * from groupinfo where groupname= ? ORDER BY grouptime DESC";
                                    }
                                    // Opened while reader4 is still open on connection5. Both
                                    // connections point at the same file.
                                    OleDbConnection selectConnection = new OleDbConnection(connectionString);
                                    OleDbCommand selectCommand = new OleDbCommand(cmdText, selectConnection);
                                    selectConnection.Open();
                                    selectCommand.CommandType = CommandType.Text;
                                    if (this.groupname != "All Device")
                                    {
                                        selectCommand.Parameters.AddWithValue("?", this.groupname);
                                    }
                                    OleDbDataAdapter adapter6 = new OleDbDataAdapter(selectCommand);
                                    DataTable table6 = new DataTable();
                                    // Fills table6 with every matching row, because this query has
                                    // no TOP.
                                    adapter6.Fill(table6);
                                    selectConnection.Close();
                                    this.dataGridView4.DataSource = table6;
                                    this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 0x125;
                                    this.dataGridView4.Columns[1].Width = 0x125;
                                    this.dataGridView4.Columns[2].Width = 0x126;
                                }
                                // Breaks after the first databaseinfo row, whichever branch ran or
                                // failed.
                                break;
                            }
                            // Reached only if nothing has passed to the catch below.
                            reader4.Close();
                            connection5.Close();
                        }
                        catch (Exception exception19)
                        {
                            MessageBox.Show(exception19.Message);
                        }
                    }
                }
                // In the "ALL" path only level "1" uses the device table. Level "2" is handled
                // separately below, against pduinfo2.
                if (this.level == "1")
                {
                    // An empty deviceid leaves the grid unchanged in this path as well.
                    if (this.deviceid != "")
                    {
                        string[] connectionParts;
                        // As in the group branch, label32 names the device before the load, so it
                        // changes even if the load fails.
                        this.label32.Text = "Hotname:         " + this.deviceid;
                        OleDbConnection connection6 = new OleDbConnection();
                        connection6.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + @"pdu.mdb";
                        // Opened outside the try, so a failure to open the local file is not shown
                        // by the catch below.
                        connection6.Open();
                        try
                        {
                            OleDbCommand command8 = new OleDbCommand();
                            command8.CommandType = CommandType.Text;
                            command8.Connection = connection6;
                            // The same databaseinfo lookup again, on this branch's own connection.
                            command8.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                            OleDbDataReader reader5 = command8.ExecuteReader();
                            DataTable table5 = new DataTable();
                            int num7 = reader5.FieldCount;
                            for (int m = 0; m < num7; m++)
                            {
                                string str11 = reader5.GetName(m);
                                table5.Columns.Add(str11);
                            }
                            // The body runs at most once, because of the break at its end.
                            while (reader5.Read())
                            {
                                // Column 5 equal to "1" selects a remote store. Any other value
                                // reads the local Jet file.
                                if (reader5[5].ToString() == "1")
                                {
                                    if (reader5[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            // Server, uid, pwd and database come from columns 1,
                                            // 3, 4 and 2, as in every remote branch.
                                            connectionParts = new string[] { "server=", reader5[1].ToString(), ";uid=", reader5[3].ToString(), ";pwd=", reader5[4].ToString(), ";database=", reader5[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            MySqlConnection conn2 = new MySqlConnection(connectionString);
                                            MySqlCommand command3 = conn2.CreateCommand();
                                            // Opened before the query text is built, so connection
                                            // errors reach the prompt below.
                                            conn2.Open();
                                            // Sorted by pdudate descending, so the newest reading
                                            // is first.
                                            string selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            MySqlDataAdapter adapter2 = new MySqlDataAdapter(selectQuery, conn2);
                                            // The device is matched by comparing its ip column
                                            // with deviceid, the same key the paged path uses.
                                            adapter2.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            DataTable table6 = new DataTable("log");
                                            // Fill keeps the open connection open, so it is closed
                                            // next.
                                            adapter2.Fill(table6);
                                            conn2.Close();
                                            // Every reading for the device is bound. In this path
                                            // countoage stays "1", whatever the row count.
                                            this.dataGridView4.DataSource = table6;
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception exception21)
                                        {
                                            // Same Yes and No outcomes as the other remote
                                            // catches.
                                            DialogResult result = MessageBox.Show(exception21.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting7 = new databassetting();
                                                setting7.TopLevel = true;
                                                setting7.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                    else if (reader5[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // The same connection-string layout as the MySQL
                                            // branch.
                                            connectionParts = new string[] { "server=", reader5[1].ToString(), ";uid=", reader5[3].ToString(), ";pwd=", reader5[4].ToString(), ";database=", reader5[2].ToString() };
                                            string connectionString = string.Concat(connectionParts);
                                            SqlConnection connection9 = new SqlConnection(connectionString);
                                            SqlCommand command9 = connection9.CreateCommand();
                                            // Opened before the query text, as in the other
                                            // branches.
                                            connection9.Open();
                                            // SQL Server sorts device readings newest first, the
                                            // same as MySQL in this path.
                                            string selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            SqlDataAdapter adapter9 = new SqlDataAdapter(selectQuery, connection9);
                                            // The @ip name here must match the placeholder,
                                            // because SqlClient binds by name.
                                            adapter9.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            DataTable table9 = new DataTable("log");
                                            adapter9.Fill(table9);
                                            // Closed after Fill, which leaves an already open
                                            // connection open.
                                            connection9.Close();
                                            this.dataGridView4.DataSource = table9;
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception exception23)
                                        {
                                            DialogResult result = MessageBox.Show(exception23.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting setting8 = new databassetting();
                                                setting8.TopLevel = true;
                                                setting8.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The local Jet file, at the same fixed path as the
                                    // databaseinfo connection.
                                    string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + "pdu.mdb";
                                    // The Jet device query matches the remote ones, with deviceid
                                    // bound by position to the single "?".
                                    string cmdText = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate DESC";
                                    // Opened while reader5 still holds connection6 open. Both
                                    // connections read the same file.
                                    OleDbConnection conn = new OleDbConnection(strConn);
                                    OleDbCommand cmd = new OleDbCommand(cmdText, conn);
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    cmd.Parameters.AddWithValue("?", this.deviceid);
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable dt = new DataTable();
                                    // The query has no TOP, so every reading for the device is
                                    // loaded.
                                    da.Fill(dt);
                                    conn.Close();
                                    this.dataGridView4.DataSource = dt;
                                    this.dataGridView4.Columns[0].HeaderText = "Date";
                                    this.dataGridView4.Columns[1].HeaderText = "Current";
                                    this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                    this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                    this.dataGridView4.Columns[4].HeaderText = "PF";
                                    this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                    this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                    this.dataGridView4.Columns[0].Width = 170;
                                    this.dataGridView4.Columns[1].Width = 120;
                                    this.dataGridView4.Columns[2].Width = 150;
                                    this.dataGridView4.Columns[3].Width = 140;
                                    this.dataGridView4.Columns[4].Width = 100;
                                    this.dataGridView4.Columns[5].Width = 100;
                                    this.dataGridView4.Columns[6].Width = 100;
                                }
                                // Stops after the first databaseinfo row in every case.
                                break;
                            }
                            // Skipped when an exception reaches the catch below.
                            reader5.Close();
                            connection6.Close();
                        }
                        catch (Exception exception25)
                        {
                            MessageBox.Show(exception25.Message);
                        }
                    }
                }
                // Levels other than "2" stop here. Levels "0" and "1" have already loaded above,
                // and any other level value loads nothing in the "ALL" path.
                if (this.level != "2")
                {
                    return;
                }
                // The outlet view needs both deviceid and lv3name. Only deviceid is checked for
                // empty, so an empty lv3name runs the query and matches only rows whose pduname is
                // empty.
                if (this.deviceid != "")
                {
                    // Filled only by the two remote branches below. The Jet branch uses its own
                    // fixed string.
                    string[] connectionParts;
                    // A page size other than "ALL" takes that many of the outlet's rows, newest first.
                    string top = (this.comboBox2.SelectedItem.ToString() != "ALL") ? ("TOP " + this.comboBox2.SelectedItem.ToString() + " ") : "";
                    // For "20", top above is "TOP 20 " and this line gives " LIMIT 20". The
                    // trailing and leading spaces keep the words apart from the column list and
                    // from DESC. With "ALL" both strings are empty and the queries have no limit.
                    string limit = (this.comboBox2.SelectedItem.ToString() != "ALL") ? (" LIMIT " + this.comboBox2.SelectedItem.ToString()) : "";
                    // Set before the store is read, so label32 shows the device even if the load
                    // fails. It names deviceid, not lv3name.
                    this.label32.Text = "Hotname:         " + this.deviceid;
                    OleDbConnection connection4 = new OleDbConnection();
                    connection4.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + @"pdu.mdb";
                    // Opened before the try, like every databaseinfo connection in this handler.
                    connection4.Open();
                    try
                    {
                        OleDbCommand command10 = new OleDbCommand();
                        command10.CommandType = CommandType.Text;
                        command10.Connection = connection4;
                        // The first row returned decides the store, as at the other levels.
                        command10.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                        OleDbDataReader reader3 = command10.ExecuteReader();
                        DataTable table3 = new DataTable();
                        int num6 = reader3.FieldCount;
                        for (int m = 0; m < num6; m++)
                        {
                            string str10 = reader3.GetName(m);
                            table3.Columns.Add(str10);
                        }
                        // Runs at most once, because every path ends at the break.
                        while (reader3.Read())
                        {
                            // Column 5 equal to "1" chooses a remote store. Any other value uses
                            // the Jet file.
                            if (reader3[5].ToString() == "1")
                            {
                                if (reader3[0].ToString() == "mysql")
                                {
                                    try
                                    {
                                        // Server, uid, pwd and database come from columns 1, 3, 4
                                        // and 2, as in the other remote branches.
                                        connectionParts = new string[] { "server=", reader3[1].ToString(), ";uid=", reader3[3].ToString(), ";pwd=", reader3[4].ToString(), ";database=", reader3[2].ToString() };
                                        string connectionString = string.Concat(connectionParts);
                                        MySqlConnection conn2 = new MySqlConnection(connectionString);
                                        MySqlCommand command3 = conn2.CreateCommand();
                                        // Opened before pduadd runs, so a connection failure is
                                        // reported before any layout is chosen.
                                        conn2.Open();
                                        // pduadd is called with this OID and deviceid for the
                                        // databaseinfo row, after the remote connection is already
                                        // open. Any result other than "N/A" selects the
                                        // seven-column power layout. "N/A" selects the
                                        // three-column name, time and current layout. Both queries
                                        // read pduinfo2 filtered by ip and pduname.
                                        if (this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.deviceid) != "N/A")
                                        {
                                            // The column order must match the seven headers that
                                            // follow: name, time, kW, kWh, V, A, PF.
                                            string selectQuery = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname= @pduname ORDER BY pdutime DESC" + limit;
                                            MySqlDataAdapter adapter2 = new MySqlDataAdapter(selectQuery, conn2);
                                            // MySQL binds by name, so the order in which the two
                                            // parameters are added does not matter here, unlike in
                                            // the Jet branch.
                                            adapter2.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            // lv3name picks the outlet within the device, and both
                                            // filters must match for a row to be returned.
                                            adapter2.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            DataTable table6 = new DataTable("log");
                                            // Fill leaves the open connection open, and Close
                                            // follows.
                                            adapter2.Fill(table6);
                                            conn2.Close();
                                            // Rebinding swaps in the seven outlet columns, and the
                                            // headers below follow the SELECT order.
                                            this.dataGridView4.DataSource = table6;
                                            this.dataGridView4.Columns[0].HeaderText = "Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Kw";
                                            this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                            this.dataGridView4.Columns[4].HeaderText = "V";
                                            this.dataGridView4.Columns[5].HeaderText = "A";
                                            this.dataGridView4.Columns[6].HeaderText = "PF";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        else
                                        {
                                            // The column is named curent in this query, and that
                                            // name has to match the pduinfo2 schema exactly for
                                            // the query to run.
                                            string selectQuery = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname= @pduname ORDER BY pdutime DESC" + limit;
                                            // The same filters and limit as the seven-column
                                            // query. Only the selected columns differ.
                                            MySqlDataAdapter adapter2 = new MySqlDataAdapter(selectQuery, conn2);
                                            adapter2.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            adapter2.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            DataTable table6 = new DataTable("log");
                                            adapter2.Fill(table6);
                                            // Closed after Fill, as in the other layout.
                                            conn2.Close();
                                            this.dataGridView4.DataSource = table6;
                                            this.dataGridView4.Columns[0].HeaderText = "Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            // The three-column layout reuses the 293/293/294
                                            // widths, for a total of 880 pixels.
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                    }
                                    catch (Exception exception27)
                                    {
                                        // Same prompt and outcomes as the other remote catches.
                                        // Any exception thrown by the pduadd call inside this try
                                        // also lands here.
                                        DialogResult result = MessageBox.Show(exception27.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting setting9 = new databassetting();
                                            setting9.TopLevel = true;
                                            setting9.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                                else if (reader3[0].ToString() == "mssql")
                                {
                                    try
                                    {
                                        // The same connection-string layout as the other remote
                                        // branches.
                                        connectionParts = new string[] { "server=", reader3[1].ToString(), ";uid=", reader3[3].ToString(), ";pwd=", reader3[4].ToString(), ";database=", reader3[2].ToString() };
                                        string connectionString = string.Concat(connectionParts);
                                        SqlConnection connection10 = new SqlConnection(connectionString);
                                        SqlCommand command11 = connection10.CreateCommand();
                                        // Opened before pduadd runs, as in the MySQL branch.
                                        connection10.Open();
                                        // This decides the layout in the same way as the MySQL
                                        // branch: the full power columns unless pduadd returns
                                        // "N/A".
                                        if (this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.deviceid) != "N/A")
                                        {
                                            // With "20" this starts "Select TOP 20
                                            // pduname,pdutime,...". With "ALL" it starts "Select
                                            // pduname,...". The space at the end of top keeps
                                            // TOP's number apart from the first column.
                                            string selectQuery = "Select " + top + "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname= @pduname ORDER BY pdutime DESC";
                                            SqlDataAdapter adapter10 = new SqlDataAdapter(selectQuery, connection10);
                                            adapter10.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            // @ip and @pduname are bound by name, so the order
                                            // they are added in does not matter.
                                            adapter10.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            DataTable table6 = new DataTable("log");
                                            // Fill keeps connection10 open, so it is closed next.
                                            adapter10.Fill(table6);
                                            connection10.Close();
                                            this.dataGridView4.DataSource = table6;
                                            this.dataGridView4.Columns[0].HeaderText = "Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Kw";
                                            this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                            this.dataGridView4.Columns[4].HeaderText = "V";
                                            this.dataGridView4.Columns[5].HeaderText = "A";
                                            this.dataGridView4.Columns[6].HeaderText = "PF";
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        else
                                        {
                                            // The outlet current layout for SQL Server reads the
                                            // same three columns as in MySQL.
                                            string selectQuery = "Select " + top + "pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname= @pduname ORDER BY pdutime DESC";
                                            // Uses the same top prefix, so the row limit applies
                                            // to this layout too.
                                            SqlDataAdapter adapter10 = new SqlDataAdapter(selectQuery, connection10);
                                            adapter10.SelectCommand.Parameters.AddWithValue("@ip", this.deviceid);
                                            adapter10.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            DataTable table6 = new DataTable("log");
                                            adapter10.Fill(table6);
                                            // Closed after Fill, which left the open connection
                                            // open.
                                            connection10.Close();
                                            this.dataGridView4.DataSource = table6;
                                            this.dataGridView4.Columns[0].HeaderText = "Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                        }
                                    }
                                    catch (Exception exception29)
                                    {
                                        // Same prompt and outcomes as the other remote catches.
                                        DialogResult result = MessageBox.Show(exception29.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting setting10 = new databassetting();
                                            setting10.TopLevel = true;
                                            setting10.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The local branch uses the fixed Jet path for both layouts below.
                                string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\" + "pdu.mdb";
                                // pduadd is called before the local connection is opened, so the
                                // same check decides the Jet layout.
                                if (this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.deviceid) != "N/A")
                                {
                                    // With "20" this starts "Select TOP 20 pduname,...". With
                                    // "ALL" there is no TOP and every matching row loads.
                                    string cmdText = "Select " + top + "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname= ? ORDER BY pdutime DESC";
                                    OleDbConnection conn = new OleDbConnection(strConn);
                                    OleDbCommand cmd = new OleDbCommand(cmdText, conn);
                                    // Opened while reader3 is still open on connection4. Both
                                    // connections point at the same file.
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    // The two "?" placeholders bind by position, so deviceid must
                                    // be added before lv3name to match "ip= ? AND pduname= ?".
                                    cmd.Parameters.AddWithValue("?", this.deviceid);
                                    cmd.Parameters.AddWithValue("?", this.lv3name);
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable dt = new DataTable();
                                    // Fill copies the rows into dt, after which the connection can
                                    // be closed.
                                    da.Fill(dt);
                                    conn.Close();
                                    // The new table replaces the grid, and its column order
                                    // matches the SELECT list above.
                                    this.dataGridView4.DataSource = dt;
                                    this.dataGridView4.Columns[0].HeaderText = "Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Kw";
                                    this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                    this.dataGridView4.Columns[4].HeaderText = "V";
                                    this.dataGridView4.Columns[5].HeaderText = "A";
                                    this.dataGridView4.Columns[6].HeaderText = "PF";
                                    // The first two widths are swapped compared with the remote
                                    // branches (120 then 170). The total is still 880 pixels.
                                    this.dataGridView4.Columns[0].Width = 120;
                                    this.dataGridView4.Columns[1].Width = 170;
                                    this.dataGridView4.Columns[2].Width = 150;
                                    this.dataGridView4.Columns[3].Width = 140;
                                    this.dataGridView4.Columns[4].Width = 100;
                                    this.dataGridView4.Columns[5].Width = 100;
                                    this.dataGridView4.Columns[6].Width = 100;
                                }
                                else
                                {
                                    // Uses the same top prefix and the same two positional filters
                                    // as the seven-column query.
                                    string cmdText = "Select " + top + "pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname= ? ORDER BY pdutime DESC";
                                    OleDbConnection conn = new OleDbConnection(strConn);
                                    OleDbCommand cmd = new OleDbCommand(cmdText, conn);
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    // As above, the order of these two lines must follow the
                                    // placeholder order: ip first, then pduname.
                                    cmd.Parameters.AddWithValue("?", this.deviceid);
                                    cmd.Parameters.AddWithValue("?", this.lv3name);
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable dt = new DataTable();
                                    // Fills dt with at most the chosen number of rows, or with all
                                    // of them for "ALL".
                                    da.Fill(dt);
                                    conn.Close();
                                    this.dataGridView4.DataSource = dt;
                                    this.dataGridView4.Columns[0].HeaderText = "Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 0x125;
                                    this.dataGridView4.Columns[1].Width = 0x125;
                                    this.dataGridView4.Columns[2].Width = 0x126;
                                }
                            }
                            // Stops after the first databaseinfo row in every case.
                            break;
                        }
                        // Reached only when no exception has passed to the catch below.
                        reader3.Close();
                        connection4.Close();
                    }
                    catch (Exception exception31)
                    {
                        // Any failure while reading databaseinfo, or any error in the Jet
                        // branches, ends the loop here with only the message shown.
                        MessageBox.Show(exception31.Message);
                    }
                }
            }
        }
    }
}
