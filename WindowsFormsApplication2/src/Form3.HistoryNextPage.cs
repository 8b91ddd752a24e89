/*
 * Loads the next page of stored readings into dataGridView4 when the next-page button is pressed,
 * and counts the pages shown in the page label. A settings table in a local Access file lists the
 * databases. Each settings row chooses a MySQL, SQL Server or local Access query, and each row
 * that loads a page rebinds the grid and increments page. Loading stops once page reaches the
 * value in countoage. Level "0" pages group totals from groupinfo, level "1" pages device readings
 * from pduinfo, and level "2" pages outlet readings from pduinfo2. The helper outletheaders labels
 * an outlet page the way its first page is labelled.
 */
namespace WindowsFormsApplication2
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Drawing.Printing;
    using System.Management.Instrumentation;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    public partial class Form3 : Form
    {
        /// <summary>
        /// Handles the next-page button. It loads the next page of readings into dataGridView4 and
        /// advances the page counter shown in page. Level "0" pages group readings by groupname.
        /// Level "1" pages one device's readings, matched on its ip column, and level "2" the
        /// readings of its outlet lv3name.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            // The wait cursor is set before any database work, because each branch below can open
            // several connections in a row.
            Cursor.Current = Cursors.WaitCursor;
            string selectQuery;
            // Any level other than "0", "1" or "2" makes the click do nothing beyond setting the
            // cursor.
            if (this.level == "0")
            {
                // An empty groupname skips the whole group path, so nothing is loaded and page
                // keeps its value.
                if (this.groupname != "")
                {
                    // The heading label shows the group being paged, or the text "All Device" when
                    // no group filter applies.
                    this.label32.Text = "Hotname:         " + this.groupname;
                    // Open is called before the try block, so a failure to open the settings file
                    // is not caught by the handler below and leaves the click handler.
                    OleDbConnection connection = new OleDbConnection {
                        ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb"
                    };
                    connection.Open();
                    try
                    {
                        OleDbCommand command = new OleDbCommand {
                            CommandType = CommandType.Text,
                            Connection = connection,
                            CommandText = "SELECT * FROM databaseinfo "
                        };
                        // The reader columns are used by position in this loop: 0 is the database
                        // kind, 1 the server, 2 the database name, 3 the user, 4 the password and
                        // 5 a flag.
                        OleDbDataReader reader = command.ExecuteReader();
                        DataTable table = new DataTable();
                        int fieldCount = reader.FieldCount;
                        for (int j = 0; j < fieldCount; j++)
                        {
                            string name = reader.GetName(j);
                            table.Columns.Add(name);
                        }
                        // Every settings row is visited, and each row that passes its checks loads
                        // a page and increments page, so the counter rises once for each such row.
                        while (reader.Read())
                        {
                            // A flag of "1" sends the row to a remote server, chosen by kind. Any
                            // other flag falls through to the local Access query further down.
                            if (reader[5].ToString() == "1")
                            {
                                // A MySQL row is handled here and always ends in the continue
                                // below, so it never reaches the SQL Server or Access code.
                                if (reader[0].ToString() == "mysql")
                                {
                                    // The page is loaded only while page is below countoage. For
                                    // example, with page "4" and countoage "4" the row is skipped.
                                    // A non-numeric label makes int.Parse throw, and the outer
                                    // catch reports it.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {
                                        MySqlConnection conn = null;
                                        try
                                        {
                                            // The connection string is assembled from columns 1,
                                            // 4, 3 and 2 of the same settings row, in the server,
                                            // uid, pwd and database slots.
                                            string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                            conn = new MySqlConnection(connectionString);
                                            MySqlCommand command2 = conn.CreateCommand();
                                            // The connection is opened before the adapter is
                                            // built, and the Fill call below reuses this open
                                            // connection.
                                            conn.Open();
                                            string commandText = "";
                                            // The group name "All Device" stands for every group,
                                            // so its query has no groupname filter and gets no
                                            // parameter.
                                            if (this.groupname == "All Device")
                                            {
                                                // The next page starts after page size times page
                                                // rows: MySQL's "LIMIT offset,count" form, with the
                                                // page size from comboBox2 as count. comboBox2 must
                                                // have a selection, or SelectedItem is null and
                                                // ToString throws.
                                                if (this.page.Text == "1")
                                                {
                                                    commandText = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem.ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                                }
                                                else
                                                {
                                                    // Worked example: with a page size of 10 and page
                                                    // "3", the text ends "LIMIT 30,10", which returns
                                                    // rows 31 to 40 by grouptime. On page "1" the branch
                                                    // above gives "LIMIT 10,10", the same as 10 × 1.
                                                    commandText = "Select  * from groupinfo    ORDER BY grouptime LIMIT " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                                }
                                            }
                                            else if (this.page.Text == "1")
                                            {
                                                // The group filter is sent as the @groupname
                                                // parameter, so the group name is never spliced into
                                                // the SQL text.
                                                commandText = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem.ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                            }
                                            else
                                            {
                                                commandText = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                            }
                                            MySqlDataAdapter adapter = new MySqlDataAdapter(commandText, conn);
                                            // The parameter is added only when the text contains
                                            // @groupname, which mirrors the branch that built the
                                            // text.
                                            if (this.groupname != "All Device")
                                            {
                                                adapter.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            }
                                            DataTable table2 = new DataTable("log");
                                            // Fill copies every returned row into table2. An empty
                                            // result still binds an empty grid with its columns.
                                            adapter.Fill(table2);
                                            conn.Close();
                                            // The headers below index the first three grid
                                            // columns, so they rely on groupinfo returning at
                                            // least three columns.
                                            this.dataGridView4.DataSource = table2;
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            // The three widths are 293, 293 and 294 in decimal,
                                            // 880 in all. This is the same split that
                                            // outletheaders uses for three columns.
                                            this.dataGridView4.Columns[0].Width = 0x125;
                                            this.dataGridView4.Columns[1].Width = 0x125;
                                            this.dataGridView4.Columns[2].Width = 0x126;
                                            // The counter moves forward only after the grid was
                                            // rebound. If an exception is thrown earlier, the
                                            // catch runs and page keeps its old value.
                                            this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception exception)
                                        {
                                            // conn is null only when the connection string or
                                            // constructor threw, so the close is guarded.
                                            if (conn != null)
                                            {
                                                conn.Close();
                                            }
                                            // The whole exception text, stack included, is placed
                                            // before the question. Only Yes and No can come back
                                            // from a YesNo box, and each is handled below.
                                            DialogResult result = MessageBox.Show(exception.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                // The settings form opens without blocking, and the
                                                // loop goes on to the next settings row while it is
                                                // shown.
                                                databassetting setting = new databassetting {
                                                    TopLevel = true
                                                };
                                                setting.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                // Choosing No closes this form after the farewell
                                                // message.
                                                base.Close();
                                            }
                                        }
                                    }
                                    // This continue is reached whether the MySQL page loaded or
                                    // was skipped by the page limit.
                                    continue;
                                }
                                // A row flagged "1" whose kind is neither "mysql" nor "mssql"
                                // loads nothing and is skipped.
                                if (reader[0].ToString() != "mssql")
                                {
                                    continue;
                                }
                                // This is the same page limit as the MySQL branch, written as an
                                // early continue.
                                if (int.Parse(this.page.Text) >= int.Parse(this.countoage.Text))
                                {
                                    continue;
                                }
                                SqlConnection connection4 = null;
                                try
                                {
                                    // The string uses the same column positions as the MySQL row,
                                    // passed to SqlConnection instead.
                                    string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                    connection4 = new SqlConnection(connectionString);
                                    SqlCommand command4 = connection4.CreateCommand();
                                    connection4.Open();
                                    // The inner TOP uses size × page, so it excludes every row
                                    // that earlier pages already showed.
                                    if (this.groupname == "All Device")
                                    {
                                        // SQL Server here uses TOP with NOT IN instead of LIMIT.
                                        // It skips the first size×page rows, oldest first as on
                                        // the first page. For example, with page size 10 on page
                                        // 2, it skips the 20 oldest grouptime values and takes the
                                        // next 10. Rows skipped this way are matched by grouptime
                                        // alone.
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                    }
                                    else
                                    {
                                        // @groupname appears twice in the text. SqlClient binds by
                                        // name, so the single parameter added below fills both
                                        // places.
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname AND  [grouptime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [grouptime] from groupinfo where groupname= @groupname ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                    }
                                    SqlDataAdapter adapter4 = new SqlDataAdapter(selectQuery, connection4);
                                    if (this.groupname != "All Device")
                                    {
                                        adapter4.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                    }
                                    DataTable table4 = new DataTable("log");
                                    // Fill runs on the connection opened above. The close that
                                    // follows comes only after a successful fill, and otherwise
                                    // the catch closes it.
                                    adapter4.Fill(table4);
                                    connection4.Close();
                                    // The headers and widths match the MySQL branch, so both back
                                    // ends give the grid the same look.
                                    this.dataGridView4.DataSource = table4;
                                    this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 0x125;
                                    this.dataGridView4.Columns[1].Width = 0x125;
                                    this.dataGridView4.Columns[2].Width = 0x126;
                                    // The counter is incremented here only after a successful SQL
                                    // Server load.
                                    this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                }
                                catch (Exception exception4)
                                {
                                    if (connection4 != null)
                                    {
                                        connection4.Close();
                                    }
                                    // This is the same Yes and No handling as the MySQL catch: Yes
                                    // opens the settings form and No closes this form.
                                    DialogResult result4 = MessageBox.Show(exception4.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result4 == DialogResult.Yes)
                                    {
                                        databassetting setting4 = new databassetting {
                                            TopLevel = true
                                        };
                                        setting4.Show();
                                    }
                                    if (result4 == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        base.Close();
                                    }
                                }
                                // The continue ends the SQL Server row, so only rows not flagged
                                // "1" reach the Access code below.
                                continue;
                            }
                            // Settings rows with any flag other than "1" page from the local
                            // Access file, under the same page limit.
                            if (int.Parse(this.page.Text) >= int.Parse(this.countoage.Text))
                            {
                                continue;
                            }
                            selectQuery = "";
                            // The Access query reads the same local file that holds the settings
                            // table, through its own second connection.
                            string provider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                            if (this.groupname == "All Device")
                            {
                                // Jet has no LIMIT clause, so the same TOP and NOT IN form as SQL
                                // Server is used. The brackets quote the column name.
                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY [grouptime]";
                            }
                            else
                            {
                                // OleDb binds parameters by position, not by name. The two "?"
                                // take the parameters added below, whatever name they are given.
                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? AND  [grouptime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [grouptime] from groupinfo where groupname= ? ORDER BY [grouptime] ) ORDER BY [grouptime]";
                            }
                            // A new connection is used because the settings reader still holds the
                            // first connection open while this loop runs.
                            OleDbConnection connection2 = new OleDbConnection(provider);
                            OleDbCommand selectCommand = new OleDbCommand(selectQuery, connection2);
                            if (this.groupname != "All Device")
                            {
                                // The parameters are added only for the filtered text. An extra
                                // unmatched parameter would throw at execution.
                                selectCommand.Parameters.AddWithValue("?", this.groupname);
                                selectCommand.Parameters.AddWithValue("?", this.groupname);
                            }
                            // The connection opens only after the text and its parameters are
                            // fully set up.
                            connection2.Open();
                            selectCommand.CommandType = CommandType.Text;
                            OleDbDataAdapter adapter3 = new OleDbDataAdapter(selectCommand);
                            DataTable table3 = new DataTable();
                            // The adapter fills through the command's own connection, which is
                            // already open here.
                            adapter3.Fill(table3);
                            connection2.Close();
                            this.dataGridView4.DataSource = table3;
                            // These are the same three headers and widths as the server branches.
                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                            this.dataGridView4.Columns[1].HeaderText = "Time";
                            this.dataGridView4.Columns[2].HeaderText = "Current";
                            this.dataGridView4.Columns[0].Width = 0x125;
                            this.dataGridView4.Columns[1].Width = 0x125;
                            this.dataGridView4.Columns[2].Width = 0x126;
                            // The counter is incremented once for this Access row, in addition to
                            // any earlier rows in the same loop that loaded a page.
                            this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                        }
                        // The reader and connection are closed only after all settings rows were
                        // handled.
                        reader.Close();
                        connection.Close();
                    }
                    catch (Exception exception3)
                    {
                        // Errors that no inner catch handles land here: failures in the Access
                        // path, a bad page number, or reader errors. This catch shows only the
                        // message and offers no settings dialog.
                        connection.Close();
                        MessageBox.Show(exception3.Message);
                    }
                }
            }
            else if ((this.level == "1") || (this.level == "2"))
            {
                // The device path mirrors the group path above. Rows are matched on the ip column
                // against deviceid, and a fixed set of seven reading columns is selected (an
                // outlet's pduinfo2 columns for level "2").
                if (this.deviceid != "")
                {
                    // An empty deviceid skips the device path entirely, just as an empty groupname
                    // does for groups.
                    this.label32.Text = "Hotname:         " + this.deviceid;
                    // An outlet (level "2") pages its own pduinfo2 rows, in the columns its first page
                    // shows.
                    string outlet = "pduname,pdutime,curent";
                    // For level "2", pduadd is called with deviceid. Any result other than "N/A"
                    // widens the outlet query from three columns to seven.
                    if ((this.level == "2") && (this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.deviceid) != "N/A"))
                    {
                        outlet = "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf";
                    }
                    // As in the group path, the opening of the settings file is outside the try
                    // block below it.
                    OleDbConnection connection3 = new OleDbConnection {
                        ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb"
                    };
                    connection3.Open();
                    try
                    {
                        OleDbCommand command3 = new OleDbCommand {
                            CommandType = CommandType.Text,
                            Connection = connection3,
                            CommandText = "SELECT * FROM databaseinfo "
                        };
                        // The same column layout of databaseinfo drives the device loop: kind,
                        // server, database, user, password and flag.
                        OleDbDataReader reader3 = command3.ExecuteReader();
                        DataTable table5 = new DataTable();
                        int num4 = reader3.FieldCount;
                        for (int k = 0; k < num4; k++)
                        {
                            string name = reader3.GetName(k);
                            table5.Columns.Add(name);
                        }
                        while (reader3.Read())
                        {
                            // A flag of "1" selects a remote server by kind, and any other flag
                            // uses the local Access query at the end of the loop.
                            if (reader3[5].ToString() == "1")
                            {
                                if (reader3[0].ToString() == "mysql")
                                {
                                    // The device pages stop at countoage, in the same way as group
                                    // pages.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {
                                        MySqlConnection connection5 = null;
                                        try
                                        {
                                            // The connection string is built from the same
                                            // settings columns as in the group path.
                                            string connectionString = "server=" + reader3[1].ToString() + ";uid=" + reader3[3].ToString() + ";pwd=" + reader3[4].ToString() + ";database=" + reader3[2].ToString();
                                            connection5 = new MySqlConnection(connectionString);
                                            MySqlCommand command5 = connection5.CreateCommand();
                                            connection5.Open();
                                            string commandText = "";
                                            // On page "1" the offset equals the page size, the
                                            // same as size × 1 in the other branch.
                                            if (this.page.Text == "1")
                                            {
                                                commandText = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + this.comboBox2.SelectedItem.ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                            }
                                            else
                                            {
                                                commandText = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                            }
                                            // Level "2" replaces the device text with an outlet
                                            // query. It always uses size × page as the offset, and
                                            // it sorts newest first, unlike the oldest-first
                                            // device pages.
                                            if (this.level == "2")
                                            {
                                                commandText = "Select " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY pdutime DESC LIMIT " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                            }
                                            MySqlDataAdapter adapter5 = new MySqlDataAdapter(commandText, connection5);
                                            // @deviceid is bound on every device query, because
                                            // both the pduinfo and the pduinfo2 text filter on ip.
                                            adapter5.SelectCommand.Parameters.AddWithValue("@deviceid", this.deviceid);
                                            if (this.level == "2")
                                            {
                                                // The outlet name is added only for level "2", whose
                                                // text alone has @pduname.
                                                adapter5.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            }
                                            DataTable table6 = new DataTable("log");
                                            adapter5.Fill(table6);
                                            connection5.Close();
                                            // The grid takes whatever columns the query returned,
                                            // either three or seven for outlets and seven for
                                            // devices.
                                            this.dataGridView4.DataSource = table6;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (this.level == "2")
                                            {
                                                // Outlet pages in this branch use 170 for the name
                                                // column and 120 for the time column.
                                                outletheaders(table6, 170, 120);
                                                this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                                // The continue skips the device headers below and
                                                // moves to the next settings row.
                                                continue;
                                            }
                                            // The seven headers follow the order of the selected
                                            // columns, from pdudate to pduhumidity.
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // The device widths 170, 120, 150, 140 and three of
                                            // 100 add up to 880, the same total width as the group
                                            // grid.
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                            // The counter is incremented here only after a
                                            // successful device load.
                                            this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception exception5)
                                        {
                                            if (connection5 != null)
                                            {
                                                connection5.Close();
                                            }
                                            // This is the same Yes and No prompt as in the group
                                            // path, so a failed device load can also open the
                                            // settings form or close this form.
                                            DialogResult result5 = MessageBox.Show(exception5.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result5 == DialogResult.Yes)
                                            {
                                                databassetting setting5 = new databassetting {
                                                    TopLevel = true
                                                };
                                                setting5.Show();
                                            }
                                            if (result5 == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                base.Close();
                                            }
                                        }
                                    }
                                    // MySQL rows always stop here, whether or not a page was
                                    // loaded.
                                    continue;
                                }
                                // Flagged rows of any other kind are skipped without a load.
                                if (reader3[0].ToString() != "mssql")
                                {
                                    continue;
                                }
                                // This is the SQL Server page limit for devices, matching the
                                // other branches.
                                if (int.Parse(this.page.Text) >= int.Parse(this.countoage.Text))
                                {
                                    continue;
                                }
                                SqlConnection connection6 = null;
                                try
                                {
                                    // The SQL Server connection string is built from the same
                                    // settings columns as the MySQL one.
                                    string connectionString = "server=" + reader3[1].ToString() + ";uid=" + reader3[3].ToString() + ";pwd=" + reader3[4].ToString() + ";database=" + reader3[2].ToString();
                                    connection6 = new SqlConnection(connectionString);
                                    SqlCommand command6 = connection6.CreateCommand();
                                    connection6.Open();
                                    // Pages are skipped by pdudate. For example, with page size 25
                                    // on page 3, the device's 75 oldest pdudate values are
                                    // excluded and the next 25 are taken.
                                    selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid AND  [pdudate] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdudate] from pduinfo where ip= @deviceid ORDER BY [pdudate] ) ORDER BY [pdudate]";
                                    // The outlet text replaces the device text for level "2".
                                    if (this.level == "2")
                                    {
                                        // Worked example: with a page size of 25 and page "2", the
                                        // 50 newest pdutime values of that outlet are excluded and
                                        // the next 25 are returned, newest first.
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname AND [pdutime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdutime] from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY [pdutime] DESC ) ORDER BY [pdutime] DESC";
                                    }
                                    SqlDataAdapter adapter6 = new SqlDataAdapter(selectQuery, connection6);
                                    // @deviceid and @pduname each appear twice in the text, and
                                    // one named parameter fills both places.
                                    adapter6.SelectCommand.Parameters.AddWithValue("@deviceid", this.deviceid);
                                    if (this.level == "2")
                                    {
                                        adapter6.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                    }
                                    DataTable table7 = new DataTable("log");
                                    adapter6.Fill(table7);
                                    connection6.Close();
                                    // The grid is rebound before the headers are set, because
                                    // outletheaders and the lines below index the new grid
                                    // columns.
                                    this.dataGridView4.DataSource = table7;
                                    // An outlet's page has the headers and widths of its first page.
                                    if (this.level == "2")
                                    {
                                        // This call passes the same 170 and 120 name and time
                                        // widths as the MySQL outlet branch.
                                        outletheaders(table7, 170, 120);
                                        this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        // The continue skips the device headers and goes to the
                                        // next settings row.
                                        continue;
                                    }
                                    // The device headers match the select list order in the query.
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
                                    // The counter is incremented here only when the SQL Server
                                    // load succeeded.
                                    this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                }
                                catch (Exception exception6)
                                {
                                    if (connection6 != null)
                                    {
                                        connection6.Close();
                                    }
                                    // This is the same Yes and No handling as the other server
                                    // catches.
                                    DialogResult result6 = MessageBox.Show(exception6.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result6 == DialogResult.Yes)
                                    {
                                        databassetting setting6 = new databassetting {
                                            TopLevel = true
                                        };
                                        setting6.Show();
                                    }
                                    if (result6 == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        base.Close();
                                    }
                                }
                                // The continue ends the SQL Server row, so only rows not flagged
                                // "1" go on to the Access query.
                                continue;
                            }
                            // The Access path for devices runs for each settings row not flagged
                            // "1", under the page limit.
                            if (int.Parse(this.page.Text) >= int.Parse(this.countoage.Text))
                            {
                                continue;
                            }
                            string provider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                            // The device text has two "?": one for the outer ip and one for the ip
                            // in the subquery.
                            selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND  [pdudate] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdudate] from pduinfo where ip= ? ORDER BY [pdudate] ) ORDER BY [pdudate]";
                            if (this.level == "2")
                            {
                                // The outlet text has four "?" in order of appearance: outer ip,
                                // subquery ip, subquery pduname, then outer pduname. The
                                // parameters below are added in that order.
                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= ? AND [pdutime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdutime] from pduinfo2 where ip= ? AND pduname= ? ORDER BY [pdutime] DESC ) AND pduname= ? ORDER BY [pdutime] DESC";
                            }
                            // This connection is separate from connection3, whose reader stays
                            // open while the loop runs.
                            OleDbConnection connection = new OleDbConnection(provider);
                            OleDbCommand command = new OleDbCommand(selectQuery, connection);
                            // Its position is what binds it to each "?" in the text.
                            command.Parameters.AddWithValue("?", this.deviceid);
                            // The second deviceid fills the second "?", which is the ip inside the
                            // subquery.
                            command.Parameters.AddWithValue("?", this.deviceid);
                            if (this.level == "2")
                            {
                                // The two outlet names fill the third and fourth "?" (the subquery
                                // pduname and the outer pduname), so they must be added after both
                                // deviceid values.
                                command.Parameters.AddWithValue("?", this.lv3name);
                                command.Parameters.AddWithValue("?", this.lv3name);
                            }
                            // Opening after the parameters are added lets the adapter fill through
                            // this open connection.
                            connection.Open();
                            command.CommandType = CommandType.Text;
                            OleDbDataAdapter adapter = new OleDbDataAdapter(command);
                            DataTable table = new DataTable();
                            adapter.Fill(table);
                            connection.Close();
                            // The grid columns now come from the Access result, three or seven for
                            // outlets and seven for devices.
                            this.dataGridView4.DataSource = table;
                            // An outlet's page has the headers and widths of its first page.
                            if (this.level == "2")
                            {
                                // This call passes 120 for the name column and 170 for the time
                                // column.
                                outletheaders(table, 120, 170);
                                this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                // The continue skips the device headers and ends this settings
                                // row.
                                continue;
                            }
                            // These are the same seven device headers as the server branches.
                            this.dataGridView4.Columns[0].HeaderText = "Date";
                            this.dataGridView4.Columns[1].HeaderText = "Current";
                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                            this.dataGridView4.Columns[4].HeaderText = "PF";
                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                            // The same widths as the server branches keep the device grid at 880
                            // wide.
                            this.dataGridView4.Columns[0].Width = 170;
                            this.dataGridView4.Columns[1].Width = 120;
                            this.dataGridView4.Columns[2].Width = 150;
                            this.dataGridView4.Columns[3].Width = 140;
                            this.dataGridView4.Columns[4].Width = 100;
                            this.dataGridView4.Columns[5].Width = 100;
                            this.dataGridView4.Columns[6].Width = 100;
                            // The counter is incremented once for this Access load.
                            this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                        }
                        // The settings reader and its connection close only after the loop over
                        // all rows.
                        reader3.Close();
                        connection3.Close();
                    }
                    catch (Exception exception7)
                    {
                        // As in the group path, this catch shows only the message and offers no
                        // settings dialog.
                        connection3.Close();
                        MessageBox.Show(exception7.Message);
                    }
                }
            }
        }

        // An outlet's page gets the headers and widths of its first page: the seven columns of a
        // metering load, or the three of an outlet.
        void outletheaders(DataTable table, int namewidth, int timewidth)
        {
            // The column count of the result picks the labels. Seven columns get the metering set,
            // and any other count gets the three outlet labels.
            string[] names = (table.Columns.Count == 7) ? new string[] { "Name", "Time", "Kw", "Kwh", "V", "A", "PF" } : new string[] { "Name", "Time", "Current" };
            // The seven-column widths use the caller's name and time widths plus fixed widths for
            // the rest. The three-column set is 293, 293 and 294, the same as the group grid.
            int[] widths = (table.Columns.Count == 7) ? new int[] { namewidth, timewidth, 150, 140, 100, 100, 100 } : new int[] { 293, 293, 294 };
            // The loop indexes dataGridView4 directly, so the grid must already be bound to a
            // table with at least as many columns as there are names.
            for (int c = 0; c < names.Length; c++)
            {
                dataGridView4.Columns[c].HeaderText = names[c];
                dataGridView4.Columns[c].Width = widths[c];
            }
        }
    }
}
