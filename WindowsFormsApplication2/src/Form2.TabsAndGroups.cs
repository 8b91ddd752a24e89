/*
 * Fills the grids on two tabs from stored logs, and polls a power unit over SNMP to total its
 * outlet currents and record the total. Every query and insert first reads the databaseinfo table
 * from the local Access file. A row whose column 5 is "1" and whose column 0 is "mysql" or "mssql"
 * sends the work to that server, using the connection details in columns 1 to 4; any other row
 * uses the Access file itself. The tab handler chooses its query from the fields level, groupname,
 * deviceid and devicename, while groupload reads values through pduadd and keeps a running total
 * in label19 across calls. A server failure asks whether to open the databassetting form or close
 * this one, and the two menu handlers open add and edit forms only when label1 reads "1".
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using SnmpSharpNet;
using System.Net;
namespace WindowsFormsApplication2
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Runs on every tab change but acts only on tab indexes 2 and 3. Index 2 fills
        /// dataGridView4: with groupinfo rows when level is "0", or with pduinfo readings when
        /// level is "1" or "2". Index 3 fills dataGridView5 with events rows. Each case loops over
        /// every databaseinfo row and rebinds its grid once per row. With several rows, the last
        /// query that completes decides what the grid shows.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {

            // SelectedIndex is compared as text, so "2" matches the third tab only. The index 3
            // check further down is a separate if, not an else.
            if (tabControl1.SelectedIndex.ToString() == "2")
            {

                // Level "0" selects the group view. An empty groupname loads nothing, and the grid
                // keeps whatever it showed before.
                if (level == "0")
                {
                    if (groupname != "")
                    {

                        // The label is set before any query runs, so it shows the new group name
                        // even when loading then fails.
                        label32.Text = "Hotname:         " + groupname;
                        OleDbConnection m = new OleDbConnection();
                        m.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        // The open happens before the try. A failure to open the local file
                        // therefore leaves the handler, and the message box at the end of this
                        // block never sees it.
                        m.Open();
                        try
                        {
                            OleDbCommand OleDbcmd = new OleDbCommand();
                            OleDbcmd.CommandType = CommandType.Text;
                            OleDbcmd.Connection = m;
                            OleDbcmd.CommandText = "SELECT * FROM databaseinfo ";
                            // The rows of databaseinfo are read by column position: 0 is the kind,
                            // 1 the server, 2 the database, 3 the user, 4 the password and 5 the
                            // enabled flag.
                            OleDbDataReader OleDbDataReader = OleDbcmd.ExecuteReader();
                            DataTable schemaTable1 = new DataTable();
                            int countColumns = OleDbDataReader.FieldCount;
                            for (int i = 0; i < countColumns; i++)
                            {
                                string fieldName = OleDbDataReader.GetName(i);
                                DataColumn myDataColumn = new DataColumn(fieldName);
                                schemaTable1.Columns.Add(myDataColumn);
                            }
                            // One pass per databaseinfo row. Each pass repeats the groupinfo query
                            // against that row's store and rebinds dataGridView4.
                            while (OleDbDataReader.Read())
                            {

                                // The flag is compared as text, so the value must print exactly as
                                // "1". A Yes/No field that prints "True" falls to the Access path
                                // in the else branch.
                                if (OleDbDataReader[5].ToString() == "1" && (OleDbDataReader[0].ToString() == "mysql" || OleDbDataReader[0].ToString() == "mssql"))
                                {
                                    if (OleDbDataReader[0].ToString() == "mysql")
                                    {

                                        try
                                        {
                                            // Builds key=value pairs from columns 1, 3, 4 and 2 in
                                            // that order. With server "db1", database "pdu", user
                                            // "u" and password "p" it reads
                                            // "server=db1;uid=u;pwd=p;database=pdu".
                                            string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                            MySqlConnection conn = new MySqlConnection(constr);

                                            MySqlCommand cmd = conn.CreateCommand();

                                            conn.Open();
                                            string squlall = "";
                                            // "All Device" is a literal group name. It drops the
                                            // where clause and loads every groupinfo row.
                                            if (groupname == "All Device")
                                            {
                                                squlall = "Select * from groupinfo";

                                            }
                                            else
                                            {
                                                squlall = "Select * from groupinfo where groupname= @groupname";
                                            }

                                            MySqlDataAdapter da2 = new MySqlDataAdapter(squlall, conn);
                                            // This test must match the one above. The parameter is
                                            // added only when the query text contains @groupname.
                                            if (groupname != "All Device")
                                            {
                                                da2.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            }

                                            DataTable st2 = new DataTable("log");

                                            // Fill runs the select on the connection that is
                                            // already open, and Close follows once the grid is
                                            // bound.
                                            da2.Fill(st2);
                                            // Binding replaces the grid's contents, including a
                                            // result loaded from an earlier databaseinfo row in
                                            // this same loop.
                                            dataGridView4.DataSource = st2;
                                            conn.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            // The full exception text, stack trace included, comes
                                            // before the question. Yes opens databassetting as a
                                            // separate non-modal window, and the loop goes on to
                                            // the next row. No shows a farewell and closes this
                                            // form.
                                            DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (mypic == DialogResult.Yes)
                                            {
                                                databassetting con = new databassetting();
                                                con.TopLevel = true;
                                                con.Show();
                                            }
                                            if (mypic == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                    else if (OleDbDataReader[0].ToString() == "mssql")
                                    {
                                        // Same flow as the MySQL branch, using the SqlClient types
                                        // and the same connection string layout.
                                        try
                                        {
                                            string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                            SqlConnection conn = new SqlConnection(constr);

                                            SqlCommand cmd = conn.CreateCommand();

                                            conn.Open();
                                            string squlall = "";
                                            if (groupname == "All Device")
                                            {
                                                squlall = "Select * from groupinfo";

                                            }
                                            else
                                            {
                                                squlall = "Select * from groupinfo where groupname= @groupname";
                                            }
                                            SqlDataAdapter da2 = new SqlDataAdapter(squlall, conn);
                                            if (groupname != "All Device")
                                            {
                                                // Named parameter, as in the MySQL branch. It is
                                                // added only when the where clause is present.
                                                da2.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            }

                                            DataTable st2 = new DataTable("log");

                                            da2.Fill(st2);
                                            dataGridView4.DataSource = st2;
                                            conn.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (mypic == DialogResult.Yes)
                                            {
                                                databassetting con = new databassetting();
                                                con.TopLevel = true;
                                                con.Show();
                                            }
                                            if (mypic == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {


                                    // This is the local Access path, used when column 5 is
                                    // anything but "1" or column 0 names no server.
                                    string squlall = "";
                                    // A second connection to the same file, opened while the first
                                    // connection still serves the databaseinfo reader.
                                    string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=C:\\pdu.mdb";
                                    if (groupname == "All Device")
                                    {
                                        squlall = "Select * from groupinfo";

                                    }
                                    else
                                    {
                                        // OLE DB matches "?" placeholders by position. The name
                                        // passed to AddWithValue below therefore has no effect;
                                        // only the order of the Add calls counts.
                                        squlall = "Select * from groupinfo where groupname= ?";
                                    }
                                    OleDbConnection conn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(squlall, conn);
                                    if (groupname != "All Device")
                                    {
                                        cmd.Parameters.AddWithValue("?", groupname);
                                    }
                                    conn.Open();
                                    // Setting CommandType after Open still applies, because the
                                    // command is read only when Fill executes it.
                                    cmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable st = new DataTable();
                                    da.Fill(st);
                                    dataGridView4.DataSource = st;
                                }
                            }
                        }

                        catch (Exception ex) { MessageBox.Show(ex.Message); }

                    }

                }
                // Uses the non-short-circuit | on two string comparisons, which gives the same
                // result as ||. Level holds one value at a time, so at most one of the level
                // blocks runs.
                if (level == "1" | level == "2")
                {
                    // deviceid is matched against the ip column of pduinfo. An empty id loads
                    // nothing and leaves the grid as it was.
                    if(deviceid != "")
                    {

                        // This view labels the tab with deviceid rather than a group name.
                        label32.Text = "Hotname:         " + deviceid;
                        OleDbConnection m = new OleDbConnection();
                        m.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        m.Open();
                        try
                        {
                            OleDbCommand OleDbcmd = new OleDbCommand();
                            OleDbcmd.CommandType = CommandType.Text;
                            OleDbcmd.Connection = m;
                            OleDbcmd.CommandText = "SELECT * FROM databaseinfo ";
                            OleDbDataReader OleDbDataReader = OleDbcmd.ExecuteReader();
                            DataTable schemaTable1 = new DataTable();
                            int countColumns = OleDbDataReader.FieldCount;
                            for (int i = 0; i < countColumns; i++)
                            {
                                string fieldName = OleDbDataReader.GetName(i);
                                DataColumn myDataColumn = new DataColumn(fieldName);
                                schemaTable1.Columns.Add(myDataColumn);
                            }
                            // Same per-row dispatch as the group view. Only the query and the
                            // header renaming differ.
                            while (OleDbDataReader.Read())
                            {

                                if (OleDbDataReader[5].ToString() == "1" && (OleDbDataReader[0].ToString() == "mysql" || OleDbDataReader[0].ToString() == "mssql"))
                                {
                                    if (OleDbDataReader[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                            MySqlConnection conn = new MySqlConnection(constr);

                                            MySqlCommand cmd = conn.CreateCommand();

                                            conn.Open();
                                            // The eight columns listed here are the ones renamed
                                            // by index after binding. Adding or reordering a
                                            // column shifts those labels onto the wrong data.
                                            string squlall = "Select pdudate,pdutime,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip";



                                            MySqlDataAdapter da2 = new MySqlDataAdapter(squlall, conn);
                                            // The device id is passed as the ip filter, so only
                                            // that unit's readings are loaded.
                                            da2.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable st2 = new DataTable("log");

                                            da2.Fill(st2);
                                            dataGridView4.DataSource = st2;
                                            conn.Close();
                                            // Headers are renamed only after DataSource is set,
                                            // because that is when the grid's columns come from
                                            // the bound table. If fewer than eight columns exist,
                                            // these index calls throw and the catch below handles
                                            // it.
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            dataGridView4.Columns[3].HeaderText = "Voltage";
                                            dataGridView4.Columns[4].HeaderText = "Freq.";
                                            dataGridView4.Columns[5].HeaderText = "PF";
                                            dataGridView4.Columns[6].HeaderText = "Temp.";
                                            dataGridView4.Columns[7].HeaderText = "Humidity";
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (mypic == DialogResult.Yes)
                                            {
                                                databassetting con = new databassetting();
                                                con.TopLevel = true;
                                                con.Show();
                                            }
                                            if (mypic == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                    else if (OleDbDataReader[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // Same connection string layout as the MySQL branch:
                                            // server, user, password, then database.
                                            string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                            SqlConnection conn = new SqlConnection(constr);

                                            SqlCommand cmd = conn.CreateCommand();

                                            conn.Open();
                                            string squlall = "Select pdudate,pdutime,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip";

                                            SqlDataAdapter da2 = new SqlDataAdapter(squlall, conn);
                                            // Named parameter for SqlClient. The ip column is
                                            // compared with deviceid.
                                            da2.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                            DataTable st2 = new DataTable("log");

                                            da2.Fill(st2);
                                            dataGridView4.DataSource = st2;
                                            conn.Close();
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            dataGridView4.Columns[3].HeaderText = "Voltage";
                                            dataGridView4.Columns[4].HeaderText = "Freq.";
                                            dataGridView4.Columns[5].HeaderText = "PF";
                                            dataGridView4.Columns[6].HeaderText = "Temp.";
                                            dataGridView4.Columns[7].HeaderText = "Humidity";
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (mypic == DialogResult.Yes)
                                            {
                                                databassetting con = new databassetting();
                                                con.TopLevel = true;
                                                con.Show();
                                            }
                                            if (mypic == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }

                                        }
                                    }
                                }
                                else
                                {

                                    string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=C:\\pdu.mdb";
                                    // The single "?" takes deviceid by position.
                                    string squlall = "Select pdudate,pdutime,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ?";

                                    OleDbConnection conn = new OleDbConnection(connectionString);
                                    OleDbCommand cmd = new OleDbCommand(squlall, conn);
                                    cmd.Parameters.AddWithValue("?", deviceid);
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                    DataTable st = new DataTable();
                                    da.Fill(st);
                                    dataGridView4.DataSource = st;
                                    // Same renaming as in the server branches, applied to the
                                    // Access result after binding.
                                    dataGridView4.Columns[0].HeaderText = "Date";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";
                                    dataGridView4.Columns[3].HeaderText = "Voltage";
                                    dataGridView4.Columns[4].HeaderText = "Freq.";
                                    dataGridView4.Columns[5].HeaderText = "PF";
                                    dataGridView4.Columns[6].HeaderText = "Temp.";
                                    dataGridView4.Columns[7].HeaderText = "Humidity";
                                    
                                }
                            }
                        }

                        catch (Exception ex) { MessageBox.Show(ex.Message); }

                    }

                }
            }
            // Separate check for the events tab. Unlike tab 2, this one runs whatever the value of
            // level.
            if (tabControl1.SelectedIndex.ToString() == "3")
            {
                // The guard tests devicename, while the label and the query below use deviceid.
                // Both need to be set for a meaningful result.
                if (devicename != "")
                {

                    // This tab writes to label38, again showing deviceid.
                    label38.Text = "Hotname:         " + deviceid;
                    OleDbConnection m = new OleDbConnection();
                    m.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    m.Open();
                    try
                    {
                        OleDbCommand OleDbcmd = new OleDbCommand();
                        OleDbcmd.CommandType = CommandType.Text;
                        OleDbcmd.Connection = m;
                        OleDbcmd.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader OleDbDataReader = OleDbcmd.ExecuteReader();
                        DataTable schemaTable1 = new DataTable();
                        int countColumns = OleDbDataReader.FieldCount;
                        for (int i = 0; i < countColumns; i++)
                        {
                            string fieldName = OleDbDataReader.GetName(i);
                            DataColumn myDataColumn = new DataColumn(fieldName);
                            schemaTable1.Columns.Add(myDataColumn);
                        }
                        while (OleDbDataReader.Read())
                        {


                            if (OleDbDataReader[5].ToString() == "1" && (OleDbDataReader[0].ToString() == "mysql" || OleDbDataReader[0].ToString() == "mssql"))
                            {
                                if (OleDbDataReader[0].ToString() == "mysql")
                                {

                                    try
                                    {
                                        string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                        MySqlConnection conn = new MySqlConnection(constr);

                                        MySqlCommand cmd = conn.CreateCommand();

                                        conn.Open();
                                        // Loads every column of events for the device's ip. No
                                        // headers are renamed, so the grid shows the table's own
                                        // column names.
                                        string squlall = "Select*  from events where ip= @ip";



                                        MySqlDataAdapter da2 = new MySqlDataAdapter(squlall, conn);
                                        da2.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                        DataTable st2 = new DataTable("log");

                                        da2.Fill(st2);
                                        // Events go to dataGridView5, not the grid used on tab 2.
                                        dataGridView5.DataSource = st2;
                                        conn.Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (mypic == DialogResult.Yes)
                                        {
                                            databassetting con = new databassetting();
                                            con.TopLevel = true;
                                            con.Show();
                                        }
                                        if (mypic == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }

                                    }
                                }
                                else if (OleDbDataReader[0].ToString() == "mssql")
                                {
                                    try
                                    {
                                        string constr = "server=" + OleDbDataReader[1].ToString() + ";uid=" + OleDbDataReader[3].ToString() + ";pwd=" + OleDbDataReader[4].ToString() + ";database=" + OleDbDataReader[2].ToString() + "";

                                        SqlConnection conn = new SqlConnection(constr);

                                        SqlCommand cmd = conn.CreateCommand();

                                        conn.Open();
                                        // Same events query through SqlClient, with the same named
                                        // ip parameter.
                                        string squlall = "Select*  from events where ip= @ip";

                                        SqlDataAdapter da2 = new SqlDataAdapter(squlall, conn);
                                        da2.SelectCommand.Parameters.AddWithValue("@ip", deviceid);

                                        DataTable st2 = new DataTable("log");

                                        da2.Fill(st2);
                                        dataGridView5.DataSource = st2;
                                        conn.Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (mypic == DialogResult.Yes)
                                        {
                                            databassetting con = new databassetting();
                                            con.TopLevel = true;
                                            con.Show();
                                        }
                                        if (mypic == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }

                                    }
                                }
                            }
                            else
                            {

                                string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=C:\\pdu.mdb";
                                // Positional placeholder again; deviceid is its only value.
                                string squlall = "Select*  from events where ip= ?";

                                OleDbConnection conn = new OleDbConnection(connectionString);
                                OleDbCommand cmd = new OleDbCommand(squlall, conn);
                                cmd.Parameters.AddWithValue("?", deviceid);
                                conn.Open();
                                cmd.CommandType = CommandType.Text;
                                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                                DataTable st = new DataTable();
                                da.Fill(st);
                                // As on tab 2, each databaseinfo row rebinds the grid, so the last
                                // row processed decides what is shown.
                                dataGridView5.DataSource = st;
                            }
                        }
                    }

                    catch (Exception ex) { MessageBox.Show(ex.Message); }

                }
            }
        }

        /// <summary>
        /// Reads the outlet count and then each outlet's current from the unit at ip through
        /// pduadd. It adds a row for the unit to dataGridView3, adds the unit's current to the
        /// running total in label19, and writes a groupinfo record with label40's text and that
        /// total to each store listed in databaseinfo. If the first read of the outlet count
        /// returns "iperror", the method does nothing further.
        /// </summary>
        private void groupload(string ip)
        {


            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);

            // Set SNMP version to 2
            param.Version = SnmpVersion.Ver2;
            // Construct the agent address object
            // IpAddress class is easy to use here because
            //  it will try to resolve constructor parameter if it doesn't
            //  parse to an IP address
            IpAddress agent = new IpAddress(ip);

            // Construct target
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            // The count is requested twice: once to test for "iperror", and again to read the
            // value. The unit is asked two times, and the second answer can differ from the first.
            if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip) != "iperror")
            {
                string totaloutlets = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip);
                char[] separator = { ',' };
                // Splits the reply on commas. A reply with no comma becomes field 0 as a whole.
                string[] countFields = totaloutlets.Split(separator);
                // Only the first comma-separated field is read, and it sets the outlet count. If
                // the agent answered with an error status, pduadd returns "N/A", which counts as 0
                // outlets. A count of 0 leaves the loops empty, so the row and the insert below
                // still happen with a current of "0".
                int outletCount = countFields[0] != "N/A" && countFields[0] != "iperror" ? int.Parse(countFields[0]) : 0;
                //Pdu
                Pdu pdusr = new Pdu(PduType.Get);

                // One slot per outlet. With a count of 0 the array is empty and both loops below
                // are skipped.
                string[] currents = new string[outletCount];


                {
                    // Each outlet costs one SNMP request, sent one after another on the UI thread.
                    // An outlet that gets no answer waits out pduadd's timeout before the next
                    // request starts.
                    for (int i = 1; i <= outletCount; i++)
                    {
                        // Outlet indexes in the OID are 1-based, while currents is 0-based, so
                        // outlet n lands in currents[n - 1]. A failure ("iperror" or "N/A") counts
                        // as "0".
                        currents[i - 1] = pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".11.0", ip);
                        if (currents[i - 1] == "N/A" || currents[i - 1] == "iperror")
                        {
                            currents[i - 1] = "0";
                        }
                    }
                }

                // Adding to this collection shows the new row in the grid at once.
                DataGridViewRowCollection rows = dataGridView3.Rows;
                string unitCurrent="0";
                // Each reading is divided by 10 before it is added, so readings "105" and "100"
                // contribute 10.5 and 10.0.
                for (int i = 1; i <= outletCount; i++)
                {
                    // label19 must already hold text that float.Parse accepts. If it shows "3"
                    // before this call, the readings above raise it to "23.5". The sum is written
                    // back as text at each step and parsed again on the next, which keeps it
                    // consistent under the current culture.
                    label19.Text = (float.Parse(label19.Text) + float.Parse(currents[i - 1]) / 10).ToString();
                    // unitCurrent starts at "0" on each call, so it holds only this device's sum.
                    // label19 holds the total across calls. With the readings above, unitCurrent
                    // becomes "20.5".
                    unitCurrent = (float.Parse(unitCurrent) + float.Parse(currents[i - 1]) / 10).ToString();
                }
                // Five values fill the grid's first five cells: two blanks, the ip, a fixed status
                // text with a leading space, and this unit's own current.
                rows.Add("", "", ip, " Normal", unitCurrent);

                // The time is taken once, so every insert made in the loop below carries the same
                // time.
                DateTime dt = DateTime.Now;

              
                OleDbConnection conn2 = new OleDbConnection();
                conn2.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                // Opened before the try, like the reader connection in the tab handler.
                conn2.Open();
                try
                {

                    OleDbCommand OleDbcmd2 = new OleDbCommand();
                    OleDbcmd2.CommandType = CommandType.Text;
                    OleDbcmd2.Connection = conn2;
                    OleDbcmd2.CommandText = "SELECT * FROM databaseinfo ";
                    OleDbDataReader OleDbDataReader2 = OleDbcmd2.ExecuteReader();
                    DataTable schemaTable2 = new DataTable();
                    int countColumns = OleDbDataReader2.FieldCount;
                    for (int i = 0; i < countColumns; i++)
                    {
                        string fieldName = OleDbDataReader2.GetName(i);
                        DataColumn myDataColumn = new DataColumn(fieldName);
                        schemaTable2.Columns.Add(myDataColumn);
                        ;
                    }
                    // Each databaseinfo row gets its own insert, as the existing comment below
                    // describes. A failure on one row does not undo inserts already made for
                    // earlier rows.
                    while (OleDbDataReader2.Read())
                    {

                        // Column 5 works as an "enabled" flag. Only the literal "1" with the kind
                        // "mysql" or "mssql" sends the insert to MySQL or SQL Server; any other row
                        // writes to the local Access file instead. Every row in databaseinfo is
                        // handled, so several rows give several inserts.
                        if (OleDbDataReader2[5].ToString() == "1" && (OleDbDataReader2[0].ToString() == "mysql" || OleDbDataReader2[0].ToString() == "mssql"))
                        {
                            if (OleDbDataReader2[0].ToString() == "mysql")
                            {
                                try
                                {
                                    string constr = "server=" + OleDbDataReader2[1].ToString() + ";uid=" + OleDbDataReader2[3].ToString() + ";pwd=" + OleDbDataReader2[4].ToString() + ";database=" + OleDbDataReader2[2].ToString() + "";

                                    MySqlConnection conn = new MySqlConnection(constr);

                                    MySqlCommand cmd = conn.CreateCommand();

                                    conn.Open();

                                    try
                                    {
                                        // Parameters here are bound by name, so their Add order
                                        // does not matter, unlike in the Access insert below.
                                        cmd.CommandText = "insert into groupinfo(groupname,grouptime,curent) values (@groupname,@grouptime,@curent)";
                                        cmd.Parameters.AddWithValue("@groupname", label40.Text);
                                        // "HH" writes the hour on a 24-hour clock.
                                        cmd.Parameters.AddWithValue("@grouptime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                        // The stored current is label19, the running total across
                                        // calls, not unitCurrent for this device alone.
                                        cmd.Parameters.AddWithValue("@curent", label19.Text);
                                        // The affected row count it returns is not used.
                                        cmd.ExecuteNonQuery();
                                    }
                                    finally
                                    {
                                        // The finally block closes the connection whether the
                                        // insert succeeds or throws. An exception still travels on
                                        // to the catch below.
                                        conn.Close();
                                    }


                                }
                                catch (Exception ex)
                                {
                                    // On failure the user chooses between the settings form and
                                    // closing this form, as in the tab handler.
                                    DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (mypic == DialogResult.Yes)
                                    {
                                        databassetting con = new databassetting();
                                        con.TopLevel = true;
                                        con.Show();
                                    }
                                    if (mypic == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }

                                }
                            }
                            else if (OleDbDataReader2[0].ToString() == "mssql")
                            {
                                // Same insert through SqlClient, with the same three named values.
                                try
                                {
                                    string constr = "server=" + OleDbDataReader2[1].ToString() + ";uid=" + OleDbDataReader2[3].ToString() + ";pwd=" + OleDbDataReader2[4].ToString() + ";database=" + OleDbDataReader2[2].ToString() + "";

                                    SqlConnection conn = new SqlConnection(constr);

                                    SqlCommand cmd = conn.CreateCommand();

                                    conn.Open();

                                    try
                                    {
                                        // Same column list and parameter names as the MySQL
                                        // insert, so both stores receive identical records.
                                        cmd.CommandText = "insert into groupinfo(groupname,grouptime,curent) values (@groupname,@grouptime,@curent)";
                                        cmd.Parameters.AddWithValue("@groupname", label40.Text);
                                        cmd.Parameters.AddWithValue("@grouptime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                        cmd.Parameters.AddWithValue("@curent", label19.Text);
                                        cmd.ExecuteNonQuery();
                                    }
                                    finally
                                    {
                                        conn.Close();
                                    }


                                }
                                catch (Exception ex)
                                {
                                    DialogResult mypic = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (mypic == DialogResult.Yes)
                                    {
                                        databassetting con = new databassetting();
                                        con.TopLevel = true;
                                        con.Show();
                                    }
                                    if (mypic == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }

                                }
                            }
                        }
                        else
                        {



                            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=C:\\pdu.mdb");
                            // Three positional placeholders. The Add calls below must keep the
                            // column order: name, time, current.
                            string strSql = "insert into groupinfo(groupname,grouptime,curent) values (?,?,?)";
                            try
                            {
                                conn.Open();
                                OleDbCommand cmd = new OleDbCommand(strSql, conn);
                                cmd.Parameters.AddWithValue("?", label40.Text);
                                cmd.Parameters.AddWithValue("?", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                cmd.Parameters.AddWithValue("?", label19.Text);

                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // An error in the Access insert shows only its message. The loop
                                // then goes on to the remaining databaseinfo rows.
                                MessageBox.Show(ex.Message);
                            }
                            finally
                            {
                                conn.Close();
                            }
                        }

                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
            }
            
        }
        /// <summary>
        /// Sends one SNMP version 1 Get for a single OID to port 161 of pduip, waiting 1000 ms with
        /// one retry, and returns the value as text. It returns "N/A" when the agent answers with a
        /// nonzero error status, and "iperror" when the request throws, such as on a timeout.
        /// Callers test for these two strings before parsing the result. The method is static and
        /// reads no form state.
        /// </summary>
        private static string pduadd(string addpdu, string pduip)
        {
            string reply = "";
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);

            // Set SNMP version to 1
            param.Version = SnmpVersion.Ver1;
            // Construct the agent address object
            // IpAddress class is easy to use here because
            //  it will try to resolve constructor parameter if it doesn't
            //  parse to an IP address
            IpAddress agent = new IpAddress(pduip);

            // Construct target
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 1);
            // Pdu class used for all requests
            Pdu pdus = new Pdu(PduType.Get);
            // The request carries exactly this one OID, which is why only the first binding of the
            // reply is read.
            pdus.VbList.Add(addpdu);
            try
            {
                // The cast matches the version set above: a version 1 request is answered with a
                // version 1 packet.
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdus, param);

                // A nonzero ErrorStatus means the agent replied but could not return the value,
                // for example for an OID it does not hold.
                if (result.Pdu.ErrorStatus != 0)
                {
                    reply = "N/A";
                    
                }
                else
                {

                    // The value's own ToString gives the text. For a numeric value that is its
                    // digits, which the callers then parse.
                    reply = result.Pdu.VbList[0].Value.ToString();
                    
                }
            }
            catch (Exception)
            {
                // Every exception, whether a timeout or any other failure during the request,
                // collapses into this one marker.
                reply = "iperror";
                
            }
            return reply;

        }
        /// <summary>
        /// label1 holding "1" acts as the edit permission, and any other text shows a refusal. The
        /// add form opens non-modally. Form2_Load is attached to its FormClosed event, so this form
        /// reloads when the add form closes.
        /// </summary>
        private void addDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (label1.Text == "1")
            { 
            deviceadddevice addForm = new deviceadddevice();
            addForm.TopLevel = true;
            addForm.Show();
            // Each click creates a new add form with its own handler. Closing each one runs
            // Form2_Load once.
            addForm.FormClosed += new FormClosedEventHandler(Form2_Load);
            }
          else
                {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }

        /// <summary>
        /// Needs the same permission plus level "1", which this code treats as a device being
        /// selected. The edit form receives the selected node's text and its parent's text joined
        /// by a comma, for example "pdu1,Group A", and is shown modally.
        /// </summary>
        private void editDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (label1.Text == "1")
            {
                if (level == "1")
                {
                    deviceeditdevice editForm = new deviceeditdevice();
                    // This relies on level "1" meaning that the selected node has a parent node,
                    // whose text is added after the comma.
                    editForm.TextBoxMsg = treeView1.SelectedNode.Text + "," + treeView1.SelectedNode.Parent.Text;
                    editForm.FormClosed += new FormClosedEventHandler(Form2_Load);
                    // ShowDialog blocks until the dialog closes. By then FormClosed has already
                    // run Form2_Load, whatever the dialog result, and the OK branch adds nothing
                    // further.
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                    }
                }
                else
                {
                    // Any level other than "1" counts as a non-device selection, so no edit form
                    // is opened.
                    MessageBox.Show("Selection is not a Device");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }
    }
}
