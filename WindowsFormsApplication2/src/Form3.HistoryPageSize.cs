/*
 * Reloads the history grid dataGridView4 from one of three database engines each time the
 * rows-per-page choice in comboBox2 changes. The engine is picked by reading the databaseinfo
 * table of a local Access file and using only its first row in statu order: an active row of type
 * mysql or mssql sends the query to that server, and any other row sends it back to the Access
 * file itself. The form fields level, groupname, deviceid and lv3name decide the table, the filter
 * and the column layout, while the choice decides whether a row cap is added. Every path fills a
 * new DataTable, binds it to the grid, and then names and sizes the columns by index.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Management;
using System.Data.OleDb;
using SnmpSharpNet;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Compression;

namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Reloads dataGridView4 when the rows-per-page choice changes. It first sets the page
        /// count and resets to page 1, then picks a query by the value of level. A level of "0"
        /// reads group rows from groupinfo; "1" reads device rows by deviceid. The choice "ALL"
        /// removes the row cap but also changes which queries run. Level "2" always gets its own
        /// outlet query against pduinfo2, capped by a numeric choice.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This runs before the page count is worked out, so RowCount below reflects the grid
            // as button12_Click leaves it. It does not reflect the rows this method loads
            // afterwards.
            button12_Click(sender, e);
            // page holds the current page number as text. Writing "1" on every call means a new
            // page size is shown from the first page, whatever page was open before.
            page.Text = "1";
            // The choice is read with SelectedItem.ToString() each time it is used. With no item
            // selected, SelectedItem is null and this line throws NullReferenceException before
            // any count or query is made.
            if (comboBox2.SelectedItem.ToString() != "ALL"){
                // Page count is a ceiling division of the current grid row count by the page size.
                // For example, 45 rows at 20 per page gives 45 % 20 = 5, which is above 0, so 45 /
                // 20 + 1 = 3 pages. With 40 rows the remainder is 0, so the count is 40 / 20 = 2.
                // Every item other than "ALL" must be integer text, or int.Parse throws.
                if (dataGridView4.RowCount % int.Parse(comboBox2.SelectedItem.ToString()) > 0)
                {
                    // Integer division drops the partial last page, and the +1 adds it back. A
                    // page-size item of "0" never gets here, because the modulo above throws
                    // DivideByZeroException first.
                    countoage.Text = (dataGridView4.RowCount / int.Parse(comboBox2.SelectedItem.ToString()) + 1).ToString();
                }

                else
                {
                    // The zero-remainder branch also covers an empty grid. With 0 rows at 20 per
                    // page, 0 % 20 = 0 and then 0 / 20 = 0, so countoage shows "0", not "1".
                    countoage.Text = (dataGridView4.RowCount / int.Parse(comboBox2.SelectedItem.ToString())).ToString();
                }
            
            
            }

            else
            {
                // With "ALL" every row is on one page, so the count is fixed at 1 whatever
                // RowCount is.
                countoage.Text = "1";
            }
            // The numeric item chosen here is pasted into the SQL text as the LIMIT or TOP value,
            // not bound as a parameter. Because of that it must stay plain integer text.
            // An outlet (level "2") always takes the second path, which limits its own query.
            if ((comboBox2.SelectedItem.ToString() != "ALL") && (level != "2"))
            {
                // Level "0" is the group view, keyed by groupname.
                if (level == "0")
                {
                    // With an empty groupname nothing is queried, and the grid keeps what
                    // button12_Click left in it.
                    if (groupname != "")
                    {

                        // This is reached only when level is exactly "0". A level other than "0",
                        // "1" or "2" loads nothing, and the grid keeps its earlier contents. The
                        // label is written before any database work, so it names the group even
                        // when every query below fails.
                        label32.Text = "Hotname:         " + groupname;
                        // thisConnection serves only the databaseinfo lookup. Each data query
                        // opens its own connection, so the Access fallback holds a second
                        // connection to the same file while this one and its reader are still
                        // open.
                        OleDbConnection thisConnection = new OleDbConnection();
                        // The local Access file holds the databaseinfo settings table, and it is
                        // also the fallback data source.
                        thisConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                        // The connection must stay open for the whole reader loop, because an
                        // OleDbDataReader reads its rows through an open connection. It is closed
                        // only after the reader, at the end of the try.
                        thisConnection.Open();
                        // If anything in this try throws outside the inner catches, control jumps
                        // straight to the catch below. On that path the reader and connection
                        // Close calls at the end of the try are not reached.
                        try
                        {
                            // The command is attached to thisConnection, which is already open, so
                            // ExecuteReader can run without another Open call.
                            OleDbCommand databaseconfig = new OleDbCommand();
                            databaseconfig.CommandType = CommandType.Text;
                            databaseconfig.Connection = thisConnection;
                            // The databaseinfo columns are read by position. Index 0 is the engine
                            // type ("mysql" or "mssql"), 1 is the server, 2 the database, 3 the
                            // user id, 4 the password, and 5 the active flag.
                            databaseconfig.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                            // ExecuteReader runs the settings query and returns a forward-only
                            // reader. No row is available until Read is called in the loop below.
                            OleDbDataReader readdatabase = databaseconfig.ExecuteReader();
                            // schemaTable only collects the reader's column names, and nothing
                            // below reads it.
                            DataTable schemaTable = new DataTable();

                            // The loop bound is the column count of databaseinfo. The branches
                            // below index the reader up to [5], so the table needs at least six
                            // columns, or those reads throw IndexOutOfRangeException.
                            int cloumnc = readdatabase.FieldCount;
                            for (int i = 0; i < cloumnc; i++)
                            {
                                // GetName gives the column name at position i, so schemaTable ends
                                // up with the same columns in the same order as databaseinfo.
                                string column = readdatabase.GetName(i);
                                schemaTable.Columns.Add(column);
                            }
                            // The active row ("1") sorts first, and the loop ends after the first
                            // row, so one row decides what the grid shows. An inactive row runs
                            // the local Access query instead.
                            while (readdatabase.Read())
                            {
                                // Only a flag value of exactly "1" sends the query to a remote
                                // server; any other value falls through to the local Access file.
                                if (readdatabase[5].ToString() == "1")
                                {
                                    // The engine name is compared with ==, which is exact and
                                    // case-sensitive. A type such as "MySQL" or "mysql " matches
                                    // neither engine test, and the break below then ends the loop
                                    // with the grid left as it was.
                                    if (readdatabase[0].ToString() == "mysql")
                                    {
                                        // This inner try keeps a failed remote query away from the
                                        // outer catch. After its prompt, control goes on to the
                                        // mssql test and the break, so no later databaseinfo row
                                        // is ever tried.
                                        try
                                        {
                                            // The connection string is built by joining the stored
                                            // fields. A value that contains ';' or '=' would
                                            // therefore change how the string is parsed.
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            // Creating the connection only parses the string.
                                            // Nothing is sent to the server until Open is called.
                                            MySql.Data.MySqlClient.MySqlConnection connect = new MySql.Data.MySqlClient.MySqlConnection(MyConString);
                                            MySql.Data.MySqlClient.MySqlCommand Mysqldatabaseconfig = connect.CreateCommand();
                                            // Opening before Fill means the adapter finds the
                                            // connection already open and leaves it open. The
                                            // explicit Close after Fill is therefore what ends it.
                                            connect.Open();
                                            // str starts empty and is always replaced by one of
                                            // the two branches below before the adapter uses it.
                                            string str = "";
                                            // "All Device" means no group filter. The @groupname
                                            // parameter is still added below, and the command text
                                            // simply does not use it.
                                            if (groupname == "All Device")
                                            {
                                                // MySQL caps rows with LIMIT, while the SQL Server
                                                // and Access branches use TOP. All three order by
                                                // grouptime ascending.
                                                str = "Select * from groupinfo ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString();
                                            }
                                            else
                                            {
                                                // Example: groupname "Rack A" with 20 chosen gives
                                                // "Select * from groupinfo where groupname=
                                                // @groupname ORDER BY grouptime LIMIT 20". The value
                                                // "Rack A" is bound to @groupname rather than
                                                // written into the text.
                                                str = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString();
                                            }

                                            // The adapter is built from the query text and the
                                            // already open connection. Its SelectCommand is the
                                            // object that receives the parameter on the next line.
                                            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                            // AddWithValue takes its type from groupname, a
                                            // string, so the value is sent as text.
                                            adapter.SelectCommand.Parameters.AddWithValue("@groupname", groupname);

                                            // A new table is made on every call, so rows from an
                                            // earlier selection never mix with these.
                                            DataTable data = new DataTable("log");
                                            // Fill runs the select and copies every returned row
                                            // into data. Because of the LIMIT, at most the chosen
                                            // number of rows come back, and fewer when the group
                                            // has fewer.
                                            adapter.Fill(data);
                                            // The rows now live in memory in data, so the
                                            // connection can close before the grid is bound. The
                                            // grid never reads from the connection.
                                            connect.Close();
                                            // Rebinding DataSource regenerates the columns, so the
                                            // header and width settings below must come after it.
                                            dataGridView4.DataSource = data;
                                            // These indexes depend on groupinfo returning its
                                            // columns in the order group name, time, current.
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            // The three widths add up to 293 + 293 + 294 = 880.
                                            // The other layouts total 880 too.
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;


                                        }

                                        catch (Exception er)
                                        {

                                            // Any exception from connecting, querying or
                                            // formatting lands here. The full exception text is
                                            // shown, followed by a yes/no prompt.
                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            // With MessageBoxButtons.YesNo the result is Yes or
                                            // No, so exactly one of the two tests below matches.
                                            if (dr == DialogResult.Yes)
                                            {
                                                // The settings form is shown modeless. This handler
                                                // does not wait for it or retry the query.
                                                databassetting databassetting = new databassetting();
                                                // TopLevel true makes the settings form a window of
                                                // its own rather than a child control inside another
                                                // form.
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                // This message box is modal, so this.Close() runs
                                                // only after the user dismisses it.
                                                MessageBox.Show("Good bye");
                                                // Choosing No closes this form, but the reader loop
                                                // is still running at this point.
                                                this.Close();
                                            }

                                        }


                                    }
                                    // This is a separate if rather than else-if, so a row matches
                                    // at most one engine only because its type text cannot equal
                                    // both strings.
                                    if (readdatabase[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // The SQL Server branch builds exactly the same key
                                            // string as the MySQL branch, from the same reader
                                            // positions.
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            // The SqlConnection takes the same
                                            // server/uid/pwd/database key layout that was built
                                            // for MySQL.
                                            SqlConnection m = new SqlConnection(MyConString);
                                            SqlCommand Sqldatabaseconfig = m.CreateCommand();
                                            // As with MySQL, the connection is opened before Fill,
                                            // so Fill leaves it open, and it is closed explicitly
                                            // after Fill.
                                            m.Open();
                                            string str = "";
                                            // The group test is exact. Only the text "All Device"
                                            // removes the filter; any other value, including the
                                            // same words in different case, is treated as a group
                                            // name.
                                            if (groupname == "All Device")
                                            {
                                                // TOP with ORDER BY grouptime ascending returns the
                                                // oldest rows up to the page size.
                                                str = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo" + " ORDER BY grouptime ";
                                            }
                                            else
                                            {
                                                // Example: with 50 chosen the text becomes "Select
                                                // TOP 50 * from groupinfo where groupname=
                                                // @groupname ORDER BY grouptime ", which returns the
                                                // 50 oldest rows of that group.
                                                str = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname" + " ORDER BY grouptime ";
                                            }
                                            // The parameter is bound by its name, @groupname, so
                                            // an unused parameter does no harm here.
                                            SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                            adapter.SelectCommand.Parameters.AddWithValue("@groupname", groupname);

                                            DataTable data = new DataTable("log");
                                            // If Fill throws, DataSource is never reassigned
                                            // below, so the grid keeps its earlier rows while the
                                            // prompt in the catch is shown.
                                            adapter.Fill(data);
                                            m.Close();
                                            // This binding replaces whatever button12_Click or an
                                            // earlier query left in the grid.
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;

                                        }

                                        catch (Exception er)
                                        {

                                            // This is the same prompt as in the MySQL branch: the
                                            // full exception text, then a choice between opening
                                            // the settings form and closing this form.
                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // This branch runs when the first databaseinfo row is not
                                    // marked active, whatever its engine type says.
                                    string str = "";
                                    // This fallback reads groupinfo from the same local Access
                                    // file as the settings table.
                                    string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";

                                    // This test decides both the query text and whether a
                                    // parameter is added further down, so the two checks must stay
                                    // in step.
                                    if (groupname == "All Device")
                                    {
                                        // Example: with 50 chosen the text is "Select TOP 50 *
                                        // from groupinfo ORDER BY grouptime ", which returns the
                                        // 50 oldest rows across all groups.
                                        str = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo" + " ORDER BY grouptime ";
                                    }

                                    else
                                    {
                                        // OleDb binds '?' placeholders by position, not by name.
                                        // This is why the parameter is added only when the
                                        // placeholder exists.
                                        str = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ?" + " ORDER BY grouptime ";
                                    }
                                    // objConn is separate from thisConnection, which still holds
                                    // the open settings reader.
                                    OleDbConnection objConn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(str, objConn);
                                    // Adding a parameter for "All Device" would leave a value with
                                    // no placeholder to bind it to.
                                    if (groupname != "All Device")
                                    {
                                        cmd.Parameters.AddWithValue("?", groupname);
                                    }
                                    // The connection is opened before Fill, so Fill leaves it
                                    // open, and the Close after Fill is what ends it.
                                    objConn.Open();
                                    // CommandType.Text makes the provider treat str as a SQL
                                    // statement. It only needs to be set before Fill runs the
                                    // command.
                                    cmd.CommandType = CommandType.Text;
                                    // The adapter uses cmd, with its text and any positional
                                    // value, as its select command.
                                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                    // The Access path fills an unnamed table, while the remote
                                    // paths name theirs "log". The grid is bound the same way in
                                    // both cases.
                                    DataTable dt = new DataTable();
                                    // This branch has no inner try, so a failure in Fill goes to
                                    // the outer catch, which shows only the message and offers no
                                    // settings prompt.
                                    adapter.Fill(dt);
                                    objConn.Close();

                                    // The header and width setup below has to run after binding,
                                    // just as in the remote branches.
                                    dataGridView4.DataSource = dt;
                                 
                                    dataGridView4.Columns[0].HeaderText = "Group Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";
                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;


                                }
                                // If databaseinfo has no rows, Read returns false at once, this
                                // break is never reached, and nothing is loaded.
                                break;
                            }
                            // The reader is closed before its connection. This point is reached
                            // only when nothing above threw past the inner catches.
                            readdatabase.Close();
                            thisConnection.Close();
                        }


                        catch (Exception er)
                        {

                            // The outer catch shows only the message. thisConnection is opened
                            // before this try, so a failure to open it is not caught here.
                            MessageBox.Show(er.Message);

                        }

                    }

                }
                // The single | evaluates both comparisons. With plain strings this gives the same
                // result as ||. Level "2" does not reach this paged path (see above).
                if (level == "1" | level == "2")
                {
                    // With an empty deviceid nothing is queried.
                    if (deviceid != "")
                    {

                        // The label shows deviceid, which is also bound as @ip below.
                        label32.Text = "Hotname:         " + deviceid;
                        // As in the group path, this connection serves only the databaseinfo
                        // lookup. The pduinfo query opens its own connection.
                        OleDbConnection thisConnection = new OleDbConnection();
                        thisConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                        thisConnection.Open();
                        try
                        {
                            OleDbCommand databaseconfig = new OleDbCommand();
                            databaseconfig.CommandType = CommandType.Text;
                            databaseconfig.Connection = thisConnection;
                            databaseconfig.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                            OleDbDataReader readdatabase = databaseconfig.ExecuteReader();
                            DataTable schemaTable = new DataTable();

                            int cloumnc = readdatabase.FieldCount;
                            for (int i = 0; i < cloumnc; i++)
                            {
                                string column = readdatabase.GetName(i);
                                schemaTable.Columns.Add(column);
                            }
                            // Only the first settings row is used here too. The break at the end
                            // of the body stops the loop whatever that row contains.
                            while (readdatabase.Read())
                            {
                                // The flag is compared after ToString, so a stored number 1 and
                                // the text "1" both match. A value such as "01" or "True" does
                                // not.
                                if (readdatabase[5].ToString() == "1")
                                {
                                    // The MySQL engine gets the pduinfo query with LIMIT. The SQL
                                    // Server and Access branches below apply the same cap with
                                    // TOP.
                                    if (readdatabase[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            MySql.Data.MySqlClient.MySqlConnection connect = new MySql.Data.MySqlClient.MySqlConnection(MyConString);
                                            MySql.Data.MySqlClient.MySqlCommand Mysqldatabaseconfig = connect.CreateCommand();
                                            // The connection is opened before the query text is
                                            // built. If Open fails, the catch below shows its
                                            // prompt and no query runs.
                                            connect.Open();
                                            // Column order here fixes the headers below: date,
                                            // current, voltage, frequency, power factor,
                                            // temperature, humidity.
                                            string str = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate LIMIT " + comboBox2.SelectedItem.ToString();

                                            // Example: with 20 chosen the text ends in "ORDER BY
                                            // pdudate LIMIT 20", so the 20 oldest readings for the
                                            // ip held in deviceid are loaded.
                                            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                            // deviceid is bound to @ip, so the device is matched
                                            // on the ip column of pduinfo.
                                            adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable data = new DataTable("log");
                                            // Fill returns at most the chosen number of rows, and
                                            // fewer when the device has fewer readings.
                                            adapter.Fill(data);
                                            connect.Close();
                                            // Binding replaces any earlier layout's columns, so
                                            // the seven device columns below start from a fresh
                                            // set.
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // The widths add up to 170 + 120 + 150 + 140 + 100 +
                                            // 100 + 100 = 880.
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }


                                    }
                                    // A row of type mssql skips the MySQL block above and runs
                                    // this one. Its own inner try keeps a failure here away from
                                    // the outer catch.
                                    if (readdatabase[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            SqlConnection m = new SqlConnection(MyConString);
                                            SqlCommand Sqldatabaseconfig = m.CreateCommand();
                                            // Opening here means Fill leaves the connection open,
                                            // which is why m is closed explicitly right after
                                            // Fill.
                                            m.Open();
                                            // SQL Server takes TOP n with ascending pdudate, so
                                            // the oldest n readings for the device come back.
                                            string str = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate ";

                                            SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                            // SqlClient binds @ip by name, so where the parameter
                                            // appears in the text does not matter.
                                            adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable data = new DataTable("log");
                                            adapter.Fill(data);
                                            m.Close();
                                            // The rows are already in data, so binding works after
                                            // m has been closed.
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {

                                    // The fallback reads pduinfo from the same Access file that
                                    // holds databaseinfo.
                                    string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                                    // Access takes TOP n as well. The single '?' placeholder is
                                    // bound to deviceid.
                                    string str = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate ";
                                    // This is a second connection to the Access file, separate
                                    // from thisConnection and its open reader.
                                    OleDbConnection objConn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(str, objConn);
                                    // There is exactly one placeholder, so exactly one positional
                                    // value is added.
                                    cmd.Parameters.AddWithValue("?", deviceid);
                                    // The connection is opened after the parameter is added. Both
                                    // only have to happen before Fill runs the command.
                                    objConn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                    DataTable dt = new DataTable();
                                    // This branch has no inner try either, so a Fill failure goes
                                    // to the outer catch and shows only the message.
                                    adapter.Fill(dt);
                                    objConn.Close();

                                    // Binding replaces the earlier grid contents with the Access
                                    // rows, and the seven headers and widths are set after it.
                                    dataGridView4.DataSource = dt;
                                    dataGridView4.Columns[0].HeaderText = "Date";
                                    dataGridView4.Columns[1].HeaderText = "Current";
                                    dataGridView4.Columns[2].HeaderText = "Voltage";
                                    dataGridView4.Columns[3].HeaderText = "Freq.";
                                    dataGridView4.Columns[4].HeaderText = "PF";
                                    dataGridView4.Columns[5].HeaderText = "Temp.";
                                    dataGridView4.Columns[6].HeaderText = "Humidity";
                                    dataGridView4.Columns[0].Width = 170;
                                    dataGridView4.Columns[1].Width = 120;
                                    dataGridView4.Columns[2].Width = 150;
                                    dataGridView4.Columns[3].Width = 140;
                                    dataGridView4.Columns[4].Width = 100;
                                    dataGridView4.Columns[5].Width = 100;
                                    dataGridView4.Columns[6].Width = 100;


                                }
                                // After this break the reader is closed, so at most one device
                                // query runs per call.
                                break;
                            }
                            readdatabase.Close();
                            thisConnection.Close();
                        }


                        catch (Exception er)
                        {

                            MessageBox.Show(er.Message);

                        }

                    }

                }
            }
            else
            {
                // The "ALL" branch drops the row cap. Filtered group queries sort newest first
                // with DESC, while "All Device" queries have no ORDER BY.
                if (level == "0")
                {
                    if (groupname != "")
                    {

                        // The "ALL" group path sets the same label before any query, so it shows
                        // the group even if loading fails.
                        label32.Text = "Hotname:         " + groupname;
                        OleDbConnection thisConnection = new OleDbConnection();
                        thisConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                        // As in the paged path, the settings connection is opened before the try
                        // and stays open through the reader loop.
                        thisConnection.Open();
                        try
                        {
                            OleDbCommand databaseconfig = new OleDbCommand();
                            databaseconfig.CommandType = CommandType.Text;
                            databaseconfig.Connection = thisConnection;
                            // The trailing spaces in the command text make no difference to the
                            // query.
                            databaseconfig.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                            OleDbDataReader readdatabase = databaseconfig.ExecuteReader();
                            DataTable schemaTable = new DataTable();

                            int cloumnc = readdatabase.FieldCount;
                            for (int i = 0; i < cloumnc; i++)
                            {
                                string column = readdatabase.GetName(i);
                                schemaTable.Columns.Add(column);
                            }
                            // With "ALL" the engine is still chosen from the first settings row
                            // only, in statu DESC order.
                            while (readdatabase.Read())
                            {
                                if (readdatabase[5].ToString() == "1")
                                {
                                    // The engine test is again exact text. A type that matches
                                    // neither "mysql" nor "mssql" loads nothing.
                                    if (readdatabase[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            MySql.Data.MySqlClient.MySqlConnection connect = new MySql.Data.MySqlClient.MySqlConnection(MyConString);
                                            MySql.Data.MySqlClient.MySqlCommand Mysqldatabaseconfig = connect.CreateCommand();
                                            // The connection is opened first, so Fill leaves it
                                            // open, and it is closed by hand after Fill.
                                            connect.Open();
                                            string str = "";
                                            // With "ALL" the group filter still depends on this
                                            // exact text. A named group is filtered and sorted,
                                            // while "All Device" is neither.
                                            if (groupname == "All Device")
                                            {
                                                // Unfiltered and unsorted, so the row order is
                                                // whatever the engine returns.
                                                str = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                // DESC puts the newest grouptime first. This is the
                                                // reverse of the ascending TOP queries used in the
                                                // paged branch.
                                                str = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                            }

                                            // Neither text has a LIMIT, so every matching row is
                                            // loaded into the grid at once, however large
                                            // groupinfo is.
                                            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                            // The parameter is added for both texts. In "Select *
                                            // from groupinfo" nothing refers to it.
                                            adapter.SelectCommand.Parameters.AddWithValue("@groupname", groupname);

                                            DataTable data = new DataTable("log");
                                            adapter.Fill(data);
                                            connect.Close();
                                            // Binding the full result means the grid row count is
                                            // the whole group history, not a page of it.
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;

                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }


                                    }
                                    // This engine test runs even after a MySQL failure has been
                                    // handled above, but a type string can match only one of the
                                    // two.
                                    if (readdatabase[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            SqlConnection m = new SqlConnection(MyConString);
                                            SqlCommand Sqldatabaseconfig = m.CreateCommand();
                                            m.Open();
                                            string str = "";
                                            // The same exact "All Device" test as in the MySQL
                                            // branch picks between the unfiltered and the filtered
                                            // text.
                                            if (groupname == "All Device")
                                            {
                                                str = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                str = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                            }
                                            // The texts match the MySQL branch, and neither has
                                            // TOP, so SQL Server returns every matching row.
                                            SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                            adapter.SelectCommand.Parameters.AddWithValue("@groupname", groupname);

                                            DataTable data = new DataTable("log");
                                            adapter.Fill(data);
                                            m.Close();
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;

                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // This branch runs for an inactive first settings row. The
                                    // Access file then serves groupinfo with no TOP.
                                    string str = "";
                                    string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";

                                    if (groupname == "All Device")
                                    {
                                        str = "Select * from groupinfo";
                                    }

                                    else
                                    {
                                        // Example: group "Rack A" gives "Select * from groupinfo
                                        // where groupname= ? ORDER BY grouptime DESC", and "Rack
                                        // A" is bound to the ? so the newest rows of that group
                                        // come first.
                                        str = "Select * from groupinfo where groupname= ? ORDER BY grouptime DESC";
                                    }
                                    // This is a separate connection from thisConnection, which
                                    // still holds the open settings reader.
                                    OleDbConnection objConn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(str, objConn);
                                    // The positional placeholder exists only for a named group, so
                                    // the parameter is added only then.
                                    if (groupname != "All Device")
                                    {
                                        cmd.Parameters.AddWithValue("?", groupname);
                                    }
                                    // Opening before Fill makes Fill leave the connection open, so
                                    // the Close after it is needed.
                                    objConn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                    DataTable dt = new DataTable();
                                    // A Fill failure here has no inner catch, so only the message
                                    // is shown, by the outer catch.
                                    adapter.Fill(dt);
                                    objConn.Close();

                                    dataGridView4.DataSource = dt;
                                    dataGridView4.Columns[0].HeaderText = "Group Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";
                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;

                                }
                                // After this break the reader and settings connection are closed,
                                // so one group query at most runs per call.
                                break;
                            }
                            readdatabase.Close();
                            thisConnection.Close();
                        }


                        catch (Exception er)
                        {

                            MessageBox.Show(er.Message);

                        }

                    }

                }
                // Level "1" loads pduinfo here and level "2" pduinfo2 below, the latter for every
                // page size.
                if (level == "1")
                {
                    if (deviceid != "")
                    {

                        // The "ALL" device path labels the grid with deviceid before any query, as
                        // the paged path does.
                        label32.Text = "Hotname:         " + deviceid;
                        OleDbConnection thisConnection = new OleDbConnection();
                        thisConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                        // The settings connection is opened before the try, as in the other paths.
                        thisConnection.Open();
                        try
                        {
                            OleDbCommand databaseconfig = new OleDbCommand();
                            databaseconfig.CommandType = CommandType.Text;
                            databaseconfig.Connection = thisConnection;
                            databaseconfig.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                            OleDbDataReader readdatabase = databaseconfig.ExecuteReader();
                            DataTable schemaTable = new DataTable();

                            int cloumnc = readdatabase.FieldCount;
                            for (int i = 0; i < cloumnc; i++)
                            {
                                string column = readdatabase.GetName(i);
                                schemaTable.Columns.Add(column);
                            }
                            // Only the first settings row is used; the break at the end of the
                            // body ends the loop.
                            while (readdatabase.Read())
                            {
                                // Only a flag that reads exactly "1" after ToString sends this
                                // query to a remote server.
                                if (readdatabase[5].ToString() == "1")
                                {
                                    if (readdatabase[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            MySql.Data.MySqlClient.MySqlConnection connect = new MySql.Data.MySqlClient.MySqlConnection(MyConString);
                                            MySql.Data.MySqlClient.MySqlCommand Mysqldatabaseconfig = connect.CreateCommand();
                                            // The connection is opened before Fill, so it is
                                            // closed explicitly after Fill.
                                            connect.Open();
                                            // No row cap, newest pdudate first.
                                            string str = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";

                                            // With no LIMIT the adapter returns every reading for
                                            // the ip, newest first, so the grid holds the device's
                                            // full history.
                                            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                            // deviceid is matched on the ip column through the
                                            // named parameter @ip.
                                            adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable data = new DataTable("log");
                                            adapter.Fill(data);
                                            connect.Close();
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }


                                    }
                                    // An mssql row runs this block instead of the MySQL one, with
                                    // its own inner try and prompt.
                                    if (readdatabase[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            SqlConnection m = new SqlConnection(MyConString);
                                            SqlCommand Sqldatabaseconfig = m.CreateCommand();
                                            m.Open();
                                            // This text uses neither TOP nor LIMIT, so it is the
                                            // same string the MySQL branch sends.
                                            string str = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";

                                            SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                            // SqlClient binds @ip by name to deviceid.
                                            adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable data = new DataTable("log");
                                            adapter.Fill(data);
                                            m.Close();
                                            dataGridView4.DataSource = data;
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {

                                    // The fallback reads the full pduinfo history from the same
                                    // Access file that holds databaseinfo.
                                    string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                                    // Same column list as the paged Access query, but with no TOP
                                    // and with DESC order.
                                    string str = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate DESC";
                                    OleDbConnection objConn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(str, objConn);
                                    // deviceid fills the only ? in the text, which is the ip
                                    // filter.
                                    cmd.Parameters.AddWithValue("?", deviceid);
                                    objConn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                    DataTable dt = new DataTable();
                                    // A failure here goes to the outer catch and shows only the
                                    // message.
                                    adapter.Fill(dt);
                                    objConn.Close();

                                    dataGridView4.DataSource = dt;
                                    dataGridView4.Columns[0].HeaderText = "Date";
                                    dataGridView4.Columns[1].HeaderText = "Current";
                                    dataGridView4.Columns[2].HeaderText = "Voltage";
                                    dataGridView4.Columns[3].HeaderText = "Freq.";
                                    dataGridView4.Columns[4].HeaderText = "PF";
                                    dataGridView4.Columns[5].HeaderText = "Temp.";
                                    dataGridView4.Columns[6].HeaderText = "Humidity";
                                    dataGridView4.Columns[0].Width = 170;
                                    dataGridView4.Columns[1].Width = 120;
                                    dataGridView4.Columns[2].Width = 150;
                                    dataGridView4.Columns[3].Width = 140;
                                    dataGridView4.Columns[4].Width = 100;
                                    dataGridView4.Columns[5].Width = 100;
                                    dataGridView4.Columns[6].Width = 100;

                                }
                                // After this break the reader is closed, so at most one device
                                // query runs per call.
                                break;
                            }
                            readdatabase.Close();
                            thisConnection.Close();
                        }


                        catch (Exception er)
                        {

                            MessageBox.Show(er.Message);

                        }

                    }

                }
                // Level "2" lists outlet readings from pduinfo2, filtered by both the device ip
                // and lv3name.
                if (level == "2")
                {
                    // An empty deviceid skips the whole outlet load, including every pduadd call.
                    if (deviceid != "")
                    {
                        // A page size other than "ALL" takes that many of the outlet's rows, newest first.
                        string top = (comboBox2.SelectedItem.ToString() != "ALL") ? ("TOP " + comboBox2.SelectedItem.ToString() + " ") : "";
                        // Example: with 20 chosen, top is "TOP 20 " with a trailing space so it
                        // sits before the column list, and limit is " LIMIT 20" with a leading
                        // space so it follows DESC. With "ALL" both are empty and the queries load
                        // every matching row.
                        string limit = (comboBox2.SelectedItem.ToString() != "ALL") ? (" LIMIT " + comboBox2.SelectedItem.ToString()) : "";

                        // The label shows deviceid, not the outlet name in lv3name.
                        label32.Text = "Hotname:         " + deviceid;
                        OleDbConnection thisConnection = new OleDbConnection();
                        thisConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                        // The settings connection is opened before the try here as well, and it
                        // stays open through the reader loop.
                        thisConnection.Open();
                        try
                        {
                            OleDbCommand databaseconfig = new OleDbCommand();
                            databaseconfig.CommandType = CommandType.Text;
                            databaseconfig.Connection = thisConnection;
                            databaseconfig.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                            OleDbDataReader readdatabase = databaseconfig.ExecuteReader();
                            DataTable schemaTable = new DataTable();

                            int cloumnc = readdatabase.FieldCount;
                            for (int i = 0; i < cloumnc; i++)
                            {
                                string column = readdatabase.GetName(i);
                                schemaTable.Columns.Add(column);
                            }
                            // Only the first settings row decides the engine, so at most one
                            // outlet query runs per call.
                            while (readdatabase.Read())
                            {
                                // Only a flag that reads exactly "1" sends the outlet query to a
                                // remote server.
                                if (readdatabase[5].ToString() == "1")
                                {
                                    // The MySQL text takes the limit suffix, while the SQL Server
                                    // and Access texts take the top prefix, so each engine gets
                                    // its own form of the cap.
                                    if (readdatabase[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            MySql.Data.MySqlClient.MySqlConnection connect = new MySql.Data.MySqlClient.MySqlConnection(MyConString);
                                            MySql.Data.MySqlClient.MySqlCommand Mysqldatabaseconfig = connect.CreateCommand();
                                            // The connection is opened before pduadd is called and
                                            // before the text is built, so Fill later finds it
                                            // open and leaves it open.
                                            connect.Open();

                                            // The layout depends on what pduadd returns for this
                                            // OID and deviceid. Any value other than "N/A" selects
                                            // the seven-column kW/kWh layout; "N/A" selects the
                                            // three-column current layout. The call happens inside
                                            // the try, so an exception from it gets the same
                                            // database-failure prompt.
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                // Two named parameters, @ip and @pduname, are bound
                                                // separately below.
                                                string str = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip" + " AND pduname= @pduname" + " ORDER BY pdutime DESC" + limit;


                                                // Example: with 20 chosen the text ends in "ORDER BY
                                                // pdutime DESC LIMIT 20", which returns the 20
                                                // newest rows for that ip and outlet name. With
                                                // "ALL" the suffix is empty and every row comes
                                                // back.
                                                MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                                // deviceid binds to @ip and lv3name to @pduname.
                                                // MySQL matches them by name, so their order here
                                                // does not matter.
                                                adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                adapter.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);

                                                DataTable data = new DataTable("log");
                                                // Fill returns at most the cap, or every matching
                                                // row with "ALL".
                                                adapter.Fill(data);
                                                connect.Close();
                                                // Binding rebuilds the columns, so the seven kW/kWh
                                                // headers and widths below are applied to the new
                                                // set.
                                                dataGridView4.DataSource = data;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Kw";
                                                dataGridView4.Columns[3].HeaderText = "Kwh";
                                                dataGridView4.Columns[4].HeaderText = "V";
                                                dataGridView4.Columns[5].HeaderText = "A";
                                                dataGridView4.Columns[6].HeaderText = "PF";
                                                dataGridView4.Columns[0].Width = 170;
                                                dataGridView4.Columns[1].Width = 120;
                                                dataGridView4.Columns[2].Width = 150;
                                                dataGridView4.Columns[3].Width = 140;
                                                dataGridView4.Columns[4].Width = 100;
                                                dataGridView4.Columns[5].Width = 100;
                                                dataGridView4.Columns[6].Width = 100;



                                            }

                                            else
                                            {
                                                // The column name curent must match pduinfo2 exactly
                                                // as spelled here.
                                                string str = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip" + " AND pduname= @pduname" + " ORDER BY pdutime DESC" + limit;
                                                // This uses the same filter and limit as the kW
                                                // layout; only the column list differs.
                                                MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(str, connect);
                                                adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                adapter.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);

                                                DataTable data = new DataTable("log");
                                                adapter.Fill(data);
                                                connect.Close();
                                                // After binding, the three-column layout replaces
                                                // any seven-column layout an earlier load left.
                                                dataGridView4.DataSource = data;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Current";
                                                // The widths add up to 293 + 293 + 294 = 880,
                                                // matching the other three-column layouts.
                                                dataGridView4.Columns[0].Width = 293;
                                                dataGridView4.Columns[1].Width = 293;
                                                dataGridView4.Columns[2].Width = 294;

                                            }

                                        }

                                        catch (Exception er)
                                        {

                                            // This prompt covers failures from the connection,
                                            // from pduadd and from the query alike.
                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }


                                    }
                                    // An mssql row runs this block. A type string cannot also have
                                    // matched the MySQL test above.
                                    if (readdatabase[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            string MyConString = "server=" + readdatabase[1].ToString() + ";uid=" + readdatabase[3].ToString() + ";pwd=" + readdatabase[4].ToString() + ";database=" + readdatabase[2].ToString();
                                            SqlConnection m = new SqlConnection(MyConString);
                                            SqlCommand Sqldatabaseconfig = m.CreateCommand();
                                            // The connection is opened here, so it is closed
                                            // explicitly after Fill.
                                            m.Open();
                                            // Same layout test as the MySQL branch. It runs after
                                            // the SQL Server connection is opened, so a connection
                                            // failure prompts before pduadd is called.
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {


                                                // Example: with 20 chosen the text starts "Select
                                                // TOP 20 pduname,pdutime,...", which returns the 20
                                                // newest rows for that ip and outlet. With "ALL" it
                                                // starts "Select pduname,..." and every row is
                                                // returned.
                                                string str = "Select " + top + "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip" + " AND pduname= @pduname" + " ORDER BY pdutime DESC";
                                                // SqlClient binds @ip and @pduname by name, so the
                                                // two AddWithValue calls may come in either order.
                                                SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                                adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                adapter.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);

                                                DataTable data = new DataTable("log");
                                                adapter.Fill(data);
                                                m.Close();
                                                dataGridView4.DataSource = data;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Kw";
                                                dataGridView4.Columns[3].HeaderText = "Kwh";
                                                dataGridView4.Columns[4].HeaderText = "V";
                                                dataGridView4.Columns[5].HeaderText = "A";
                                                dataGridView4.Columns[6].HeaderText = "PF";
                                                dataGridView4.Columns[0].Width = 170;
                                                dataGridView4.Columns[1].Width = 120;
                                                dataGridView4.Columns[2].Width = 150;
                                                dataGridView4.Columns[3].Width = 140;
                                                dataGridView4.Columns[4].Width = 100;
                                                dataGridView4.Columns[5].Width = 100;
                                                dataGridView4.Columns[6].Width = 100;

                                            }
                                            else
                                            {
                                                // This uses the same top prefix and filter as the
                                                // kW/kWh text, but reads only the three current
                                                // columns.
                                                string str = "Select " + top + "pduname,pdutime,curent from pduinfo2 where ip= @ip" + " AND pduname= @pduname" + " ORDER BY pdutime DESC";
                                                SqlDataAdapter adapter = new SqlDataAdapter(str, m);
                                                adapter.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                adapter.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);

                                                DataTable data = new DataTable("log");
                                                adapter.Fill(data);
                                                // The rows are already in data, so closing m before
                                                // binding loses nothing.
                                                m.Close();
                                                dataGridView4.DataSource = data;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Current";
                                                dataGridView4.Columns[0].Width = 293;
                                                dataGridView4.Columns[1].Width = 293;
                                                dataGridView4.Columns[2].Width = 294;
                                            }
                                        }

                                        catch (Exception er)
                                        {

                                            DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dr == DialogResult.Yes)
                                            {
                                                databassetting databassetting = new databassetting();
                                                databassetting.TopLevel = true;
                                                databassetting.Show();

                                            }

                                            if (dr == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {

                                    // The Access fallback also decides between the two outlet
                                    // layouts by calling pduadd.
                                    string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                                    // The local fallback makes the same pduadd test, once per
                                    // inactive databaseinfo row.
                                    if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                    {
                                        // Two positional placeholders are used, so the two
                                        // AddWithValue calls must stay in this order: ip first,
                                        // then pduname.
                                        string str = "Select " + top + "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ?" + " AND pduname= ?" + " ORDER BY pdutime DESC";
                                        // This is a separate connection to the Access file from
                                        // thisConnection, which still holds the open settings
                                        // reader.
                                        OleDbConnection objConn = new OleDbConnection(connectionString);
                                        OleDbCommand cmd = new OleDbCommand(str, objConn);
                                        // This value binds to the first '?', ip, and lv3name binds
                                        // to the second.
                                        cmd.Parameters.AddWithValue("?", deviceid);
                                        cmd.Parameters.AddWithValue("?", lv3name);
                                        // The connection is opened after both values are added;
                                        // both only have to happen before Fill.
                                        objConn.Open();
                                        cmd.CommandType = CommandType.Text;
                                        OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                        DataTable dt = new DataTable();
                                        adapter.Fill(dt);
                                        objConn.Close();

                                        // Binding comes before the header and width lines, because
                                        // binding rebuilds the columns.
                                        dataGridView4.DataSource = dt;
                                        dataGridView4.Columns[0].HeaderText = "Name";
                                        dataGridView4.Columns[1].HeaderText = "Time";
                                        dataGridView4.Columns[2].HeaderText = "Kw";
                                        dataGridView4.Columns[3].HeaderText = "Kwh";
                                        dataGridView4.Columns[4].HeaderText = "V";
                                        dataGridView4.Columns[5].HeaderText = "A";
                                        dataGridView4.Columns[6].HeaderText = "PF";
                                        // This branch puts 120 on column 0 and 170 on column 1,
                                        // where the remote seven-column layouts use 170 then 120.
                                        // The total is still 880.
                                        dataGridView4.Columns[0].Width = 120;
                                        dataGridView4.Columns[1].Width = 170;
                                        dataGridView4.Columns[2].Width = 150;
                                        dataGridView4.Columns[3].Width = 140;
                                        dataGridView4.Columns[4].Width = 100;
                                        dataGridView4.Columns[5].Width = 100;
                                        dataGridView4.Columns[6].Width = 100;
                                    }
                                    else
                                    {

                                        // Same positional order applies: deviceid first, then
                                        // lv3name.
                                        string str = "Select " + top + "pduname,pdutime,curent from pduinfo2 where ip= ?" + " AND pduname= ?" + " ORDER BY pdutime DESC";
                                        // The three-column Access query opens its own connection,
                                        // just as the seven-column one does.
                                        OleDbConnection objConn = new OleDbConnection(connectionString);
                                        OleDbCommand cmd = new OleDbCommand(str, objConn);
                                        cmd.Parameters.AddWithValue("?", deviceid);
                                        cmd.Parameters.AddWithValue("?", lv3name);
                                        objConn.Open();
                                        cmd.CommandType = CommandType.Text;
                                        OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);

                                        DataTable dt = new DataTable();
                                        adapter.Fill(dt);
                                        objConn.Close();

                                        // After binding, the three headers and the 293/293/294
                                        // widths are applied to the new columns.
                                        dataGridView4.DataSource = dt;
                                        dataGridView4.Columns[0].HeaderText = "Name";
                                        dataGridView4.Columns[1].HeaderText = "Time";
                                        dataGridView4.Columns[2].HeaderText = "Current";
                                        dataGridView4.Columns[0].Width = 293;
                                        dataGridView4.Columns[1].Width = 293;
                                        dataGridView4.Columns[2].Width = 294;


                                    }


                                }
                                // After this break the reader and settings connection are closed,
                                // so one outlet query at most runs per call.
                                break;
                            }
                            // The reader is closed before its connection. This point is reached
                            // only when nothing above threw past the inner catches.
                            readdatabase.Close();
                            thisConnection.Close();
                        }


                        catch (Exception er)
                        {

                            // Only the exception message is shown here, and no settings prompt is
                            // offered.
                            MessageBox.Show(er.Message);

                        }

                    }

                }
            }
        }
    }
}
