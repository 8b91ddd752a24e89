/*
 * Loads history and event records into the form's grids and rebuilds the device tree. Each load or
 * search first reads every row of the databaseinfo table in C:\pdu.mdb; for each row it sends one
 * query to MySQL, SQL Server or the Access file itself, then binds the result to dataGridView4 for
 * history or dataGridView5 for events. The form fields level, groupname, deviceid and lv3name
 * decide the table and filters: groupinfo for a group, pduinfo for a unit, pduinfo2 for one
 * outlet. The tree rebuild reads userinfo, can ask each address for its name over SNMP, and passes
 * every device's position to pduload.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Data.SqlClient;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SnmpSharpNet;
using System.Data.OleDb;
using MySql.Data.MySqlClient;



namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {

        /// <summary>
        /// CheckedChanged fires both when radioButton3 becomes checked and when it becomes
        /// unchecked. The handler never reads Checked, so it applies the same enabled states on
        /// either change.
        /// </summary>
        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing this option enables the third and fourth pickers and disables the first
            // two, so only one date mode can be edited at a time.
            dateTimePicker1.Enabled = false;
            dateTimePicker2.Enabled = false;
            dateTimePicker3.Enabled = true;
            dateTimePicker4.Enabled = true;
        }
 
        /// <summary>
        /// Refills a grid for the tab just selected. The choice is made in three steps: tab index,
        /// then level, then the engine named by each configuration row. Each data branch opens,
        /// fills and closes its own connection. The reader on dbCon stays open over the
        /// configuration rows until the loop ends.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The paging fields are reset to "1" on every tab change, so any listing opened here
            // always starts from its first page.
            page.Text= "1";
            // Both paging fields are set before any tab check, so tabs other than history and
            // events still get the reset.
            countoage.Text = "1";
            // SelectedIndex is compared as text: "2" is the history tab and "3" is the events tab.
            // Any other tab only resets the paging fields.
            if (tabControl1.SelectedIndex.ToString() == "2")
            {
                // level is a string: "0" selects a group, "1" a whole unit and "2" one outlet of a
                // unit. The three checks are separate ifs, but only one can match because level
                // holds a single value.
                if (level == "0")
                {
                    // With an empty group name nothing is queried, and dataGridView4 keeps
                    // whatever it showed before. A null name passes this check and is sent as ""
                    // below.
                    if(groupname!="")
                    {
                        // The label is written before the database is touched, so it shows the new
                        // group name even when the query after it fails or returns nothing.
                        label32.Text = "Hotname:         " + groupname;
                        // dbCon serves only the databaseinfo read. Its reader stays active for the
                        // whole loop, which is why each data branch below opens a separate
                        // connection instead of reusing this one.
                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
                            // A missing or locked C:\pdu.mdb fails here, inside the try, and the catch
                            // below shows it. The Jet 4.0 provider only loads in a 32-bit process.
                            dbCon.Open();
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = dbCon;
                            // The query has no WHERE clause, so flagged and unflagged
                            // configuration rows are both visited, each in the order the provider
                            // returns them.
                            cmd.CommandText = "SELECT * FROM databaseinfo  ";
                            // databaseinfo is read by column position: 0 is the engine ("mysql" or
                            // "mssql"), 1 the server, 2 the database, 3 the user, 4 the password
                            // and 5 the enabled flag. Changing that table's column order changes
                            // every branch below.
                            OleDbDataReader reader = cmd.ExecuteReader();
                            DataTable dt = new DataTable();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string fieldName = reader.GetName(i);
                                dt.Columns.Add(fieldName);
                            }
                            // Every row of databaseinfo is processed and each one refills the same
                            // grid, so the last row read decides what is shown. If the table has
                            // no rows, the grid is left unchanged.
                            while (reader.Read())
                            {
                                // Only a flag of exactly "1" selects a server. Any other value,
                                // including an empty cell, makes that row load from the local
                                // Access file instead.
                                if (reader[5].ToString() == "1")
                                {
                                    // A flagged row whose engine is neither "mysql" nor "mssql"
                                    // loads nothing at all.
                                    if (reader[0].ToString() == "mysql")
                                    {
                                        // This inner try keeps a server failure local. After the
                                        // prompt, the while loop goes on to the next databaseinfo
                                        // row instead of leaving through the outer catch.
                                        try
                                        {
                                            // The connection string is built by plain
                                            // concatenation, so a ';' inside any stored field
                                            // splits it into extra keywords.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            // The connection comes from the current configuration
                                            // row only. Two flagged rows can therefore point at
                                            // two different servers, and each one fills the grid
                                            // in turn.
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            // CreateCommand ties the command to this connection.
                                            // The adapter built from the command below runs on
                                            // that same connection and carries the parameters
                                            // added to the command.
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            // output starts empty and is always given one of two
                                            // texts before the adapter runs, depending on whether
                                            // groupname is the reserved "All Device" name.
                                            string output = "";
                                            // "All Device" is a reserved name meaning every group.
                                            // It takes no parameter and has no ORDER BY, so rows
                                            // come back in whatever order the server returns them.
                                            if (groupname == "All Device")
                                            {
                                                output = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                output = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                                // ?? "" turns a null group name into an empty
                                                // string. A null name therefore matches only rows
                                                // whose groupname is empty instead of sending a null
                                                // value.
                                                cmdMYSQL.Parameters.AddWithValue("@groupname", groupname ?? "");
                                            }
                                            // The text is set after the parameter. Parameters are
                                            // bound only when the adapter executes, so this order
                                            // has no effect.
                                            cmdMYSQL.CommandText = output;

                                            //指定存取哪個資料庫的資料
                                            MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            // The DataTable holds its rows after the connection
                                            // closes, so closing before binding does not affect
                                            // what the grid shows.
                                            dbConMYSQL.Close();
                                            this.dataGridView4.DataSource = data;
                                            // Headers and widths are set by index, so they rely on
                                            // the first three groupinfo columns being name, time
                                            // and current. If the result has fewer than three
                                            // columns, this throws and the prompt below is shown.
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            // The three widths add up to 880 (293 + 293 + 294),
                                            // the same total the other history layouts use.
                                            this.dataGridView4.Columns[0].Width = 293;
                                            this.dataGridView4.Columns[1].Width = 293;
                                            this.dataGridView4.Columns[2].Width = 294;
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure anywhere in this branch (connect, query or
                                            // grid setup) ends up here. The message shows the full
                                            // exception text, which includes the stack trace.
                                            DialogResult result;
                                            // MessageBox.Show is modal, so the read loop pauses
                                            // until the user answers. With several failing flagged
                                            // rows, the prompt can appear once for each of them.
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                // Yes opens the settings window without waiting for
                                                // it, so the new settings only take effect the next
                                                // time this tab is selected.
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

                                            }
                                            if (result == DialogResult.No)
                                            {
                                                // No closes the main form, but the surrounding read
                                                // loop still runs over any remaining databaseinfo
                                                // rows before the handler returns.
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }

                                    }
                                    else if (reader[0].ToString() == "mssql")
                                    {
                                        // Follows the MySQL branch step for step with SqlClient
                                        // types. The query, headers and widths are written out
                                        // again, so a change to one branch has to be made in the
                                        // other too.
                                        try
                                        {
                                            // This uses the same concatenated fields as the MySQL
                                            // branch, so the stored server, database, user and
                                            // password must also suit SQL Server's
                                            // connection-string keywords.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            // dbConMYSQL holds a SqlConnection in this branch and
                                            // cmdMYSQL a SqlCommand, despite sharing names with
                                            // the MySQL branch.
                                            SqlConnection dbConMYSQL = new SqlConnection(constring);
                                            SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            string output = "";
                                            if (groupname == "All Device")
                                            {
                                                output = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                output = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                                // SqlClient binds @groupname by name, as MySQL does,
                                                // so the null-to-empty rule for groupname works the
                                                // same here.
                                                cmdMYSQL.Parameters.AddWithValue("@groupname", groupname ?? "");
                                            }
                                            cmdMYSQL.CommandText = output;

                                            //指定存取哪個資料庫的資料
                                            SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            // This binding replaces whatever an earlier
                                            // configuration row left in dataGridView4.
                                            this.dataGridView4.DataSource = data;
                                            this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                            this.dataGridView4.Columns[1].HeaderText = "Time";
                                            this.dataGridView4.Columns[2].HeaderText = "Current";
                                            this.dataGridView4.Columns[0].Width = 293;
                                            this.dataGridView4.Columns[1].Width = 293;
                                            this.dataGridView4.Columns[2].Width = 294;
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            // Same Yes/No prompt as the MySQL branch. Every Yes
                                            // creates a new databassetting window, so repeated
                                            // failures in one pass can open several.
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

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
                                    // This is the local branch, used for any databaseinfo row
                                    // whose flag is not "1". It opens a second connection to the
                                    // same file as the configuration reader.
                                    string output = "";
                                    // The Access connection string is written out again rather
                                    // than taken from dbCon. It names the same C:\pdu.mdb file.
                                    string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    if (groupname == "All Device")
                                    {
                                        output = "Select * from groupinfo";
                                    }
                                    else
                                    {
                                        // OLE DB uses positional '?' markers. The parameter name
                                        // added below is ignored; only the order in which
                                        // parameters are added matters.
                                        output = "Select * from groupinfo where groupname= ? ORDER BY grouptime DESC";
                                    }

                                    //指定存取哪個資料庫的資料
                                    OleDbConnection conn = new OleDbConnection(constring);
                                    // The command gets its text here and its parameter below. The
                                    // parameter step tests groupname again rather than inspecting
                                    // the text, so the two tests must stay identical.
                                    OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                    // This must mirror the condition above. Adding a parameter
                                    // when the query has no '?' would not match the command text.
                                    if (groupname != "All Device")
                                    {
                                        cmdACX.Parameters.AddWithValue("@groupname", groupname ?? "");
                                    }
                                    // The connection opens after the parameter setup. The adapter
                                    // finds it already open and leaves it open, which is why
                                    // conn.Close() follows the Fill.
                                    conn.Open();
                                    cmdACX.CommandType = System.Data.CommandType.Text;
                                    // The adapter runs cmdACX as its select command, so the
                                    // positional value added above travels with it.
                                    OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                    DataTable data = new DataTable();
                                    Oda.Fill(data);
                                    conn.Close();
                                    // This local block has no try of its own. A failure here
                                    // escapes to the outer catch, which skips the remaining
                                    // databaseinfo rows.
                                    this.dataGridView4.DataSource = data;
                            
                                    // All three engines use SELECT * on groupinfo, so these
                                    // index-based headers assume the same column order in every
                                    // engine's copy of the table.
                                    this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 293;
                                    this.dataGridView4.Columns[1].Width = 293;
                                    this.dataGridView4.Columns[2].Width = 294;
                            
                                }
                                
                        
                        
                            }
                            // Reached only when no exception escaped from the loop to the outer
                            // catch.
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            // Errors from the configuration read and from the local Access
                            // branches land here with only the message text. The remote branches
                            // handle their own errors first.
                            dbCon.Close();
                            // Only ex.Message is shown here, while the server prompts show
                            // ex.ToString() and offer the settings window.
                            MessageBox.Show(ex.Message);
                        }

                    }
                    
                }

                // Checked after the level "0" block has run. level does not change in between, so
                // at most one of the three blocks does any work.
                if (level == "1")
                {
                    // A unit is identified by deviceid, which is bound to the ip column. An empty
                    // id loads nothing and leaves the grid as it was.
                    if (deviceid != "")
                    {
                        // For units, the label shows deviceid, the value bound to the ip column
                        // below.
                        label32.Text = "Hotname:         " + deviceid;
                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
                            // As in the group view, this configuration connection stays open for
                            // the whole read loop while each data branch opens its own.
                            dbCon.Open();
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = dbCon;
                            cmd.CommandText = "SELECT * FROM databaseinfo ";
                            OleDbDataReader reader = cmd.ExecuteReader();
                            DataTable dt = new DataTable();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string fieldName = reader.GetName(i);
                                dt.Columns.Add(fieldName);
                            }
                            while (reader.Read())
                            {
                                // Same routing as the group view: exactly "1" in column 5 sends
                                // this row's query to a server, and anything else sends it to the
                                // Access file.
                                if (reader[5].ToString() == "1")
                                {
                                    if (reader[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            // The seven selected columns match the seven headers
                                            // set below by position, with the newest reading
                                            // first.
                                            string output = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            // @ip is the only placeholder in this text, and
                                            // deviceid fills it. A null deviceid is sent as an
                                            // empty string because of ?? "".
                                            cmdMYSQL.CommandText = output;
                                            cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");

                                            //指定存取哪個資料庫的資料
                                            MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            // After binding, the grid has exactly the seven
                                            // selected columns, so Columns[0] to Columns[6] below
                                            // exist whenever the query succeeds.
                                            this.dataGridView4.DataSource = data;
                                            // Headers follow the SELECT list: pdudate, pducurrent,
                                            // pduv, pdufreq, pdupf, pdutemp and pduhumidity map to
                                            // Date, Current, Voltage, Freq., PF, Temp. and
                                            // Humidity.
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // These widths add up to 880: 170 + 120 + 150 + 140 +
                                            // 100 + 100 + 100.
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }

                                    }
                                    else if (reader[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            // The SQL Server branch reads the same four
                                            // configuration columns and uses the same key names as
                                            // the MySQL branch.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            SqlConnection dbConMYSQL = new SqlConnection(constring);
                                            SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            // Same text as the MySQL branch. Sorting by pdudate
                                            // DESC is left to the server, so the newest reading
                                            // comes first.
                                            string output ="Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            cmdMYSQL.CommandText = output;
                                            cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                            //指定存取哪個資料庫的資料
                                            SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            this.dataGridView4.DataSource = data;
                                            this.dataGridView4.Columns[0].HeaderText = "Date";
                                            this.dataGridView4.Columns[1].HeaderText = "Current";
                                            this.dataGridView4.Columns[2].HeaderText = "Voltage";
                                            this.dataGridView4.Columns[3].HeaderText = "Freq.";
                                            this.dataGridView4.Columns[4].HeaderText = "PF";
                                            this.dataGridView4.Columns[5].HeaderText = "Temp.";
                                            this.dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // These widths repeat the MySQL branch, so the grid
                                            // looks the same whichever engine served the data.
                                            this.dataGridView4.Columns[0].Width = 170;
                                            this.dataGridView4.Columns[1].Width = 120;
                                            this.dataGridView4.Columns[2].Width = 150;
                                            this.dataGridView4.Columns[3].Width = 140;
                                            this.dataGridView4.Columns[4].Width = 100;
                                            this.dataGridView4.Columns[5].Width = 100;
                                            this.dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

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
                                    // The local unit query mirrors the server query with a '?' in
                                    // place of @ip.
                                    string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    string output = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate DESC";

                                    //指定存取哪個資料庫的資料
                                    OleDbConnection conn = new OleDbConnection(constring);
                                    OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                    // This is the only '?' in this query, so the unit id fills it
                                    // regardless of the "@ip" name.
                                    cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                    // Opening the Access file can fail if it is locked or missing.
                                    // That failure goes to the outer catch and ends the loop.
                                    conn.Open();
                                    cmdACX.CommandType = System.Data.CommandType.Text;
                                    OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                    DataTable data = new DataTable();
                                    Oda.Fill(data);
                                    conn.Close();
                                    // The local result replaces whatever an earlier configuration
                                    // row bound to the grid.
                                    this.dataGridView4.DataSource = data;
                                   
                                    // The same seven headers apply because this SELECT list
                                    // matches the server queries column for column.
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
                        
                        
                            }
                            // The reader is closed before dbCon, ending the configuration read for
                            // this level.
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            dbCon.Close();
                            MessageBox.Show(ex.Message);
                        }

                    }
                }

                // The outlet view reads pduinfo2 and adds lv3name as a second filter, alongside
                // deviceid on the ip column.
                if (level == "2")
                {
                    // The outlet view needs both deviceid and lv3name. Only deviceid is checked,
                    // so a null lv3name is sent as "" and matches only rows with an empty pduname.
                    if (deviceid != "")
                    {
                        // As in the unit view, the label shows deviceid and not the outlet name
                        // lv3name.
                        label32.Text = "Hotname:         " + deviceid;

                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
                            dbCon.Open();
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = dbCon;
                            // Same configuration read as the group and unit views, with one outlet
                            // query per row.
                            cmd.CommandText = "SELECT * FROM databaseinfo ";
                            OleDbDataReader reader = cmd.ExecuteReader();
                            DataTable dt = new DataTable();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string fieldName = reader.GetName(i);
                                dt.Columns.Add(fieldName);
                            }
                            while (reader.Read())
                            {
                                // Each flagged row of type mysql or mssql runs the outlet query
                                // against its own server, and the last one to succeed decides the
                                // grid.
                                if (reader[5].ToString() == "1")
                                {
                                    if (reader[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            // The server connection is opened before the pduadd
                                            // check and stays open while pduadd runs. If pduadd
                                            // throws, this branch's catch shows the database
                                            // prompt.
                                            dbConMYSQL.Open();
                                            //如果是舊的設備要秀的欄位不一樣
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                // The parameters are named here, so the order in
                                                // which they are added does not matter for MySQL or
                                                // SQL Server. It does matter in the Access branch.
                                                string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                // deviceid and lv3name both fall back to an empty
                                                // string when null. An empty lv3name then matches
                                                // only rows whose pduname is empty.
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                // The grid gets the seven-column power layout only
                                                // here, in SELECT order: pduname, pdutime, pdukw,
                                                // pdukwh, pduv, pdua, pdupf.
                                                this.dataGridView4.DataSource = data;
                                                this.dataGridView4.Columns[0].HeaderText = "Name";
                                                this.dataGridView4.Columns[1].HeaderText = "Time";
                                                this.dataGridView4.Columns[2].HeaderText = "Kw";
                                                this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                                this.dataGridView4.Columns[4].HeaderText = "V";
                                                this.dataGridView4.Columns[5].HeaderText = "A";
                                                this.dataGridView4.Columns[6].HeaderText = "PF";
                                                // Name and time swap widths compared with the unit
                                                // view (120 and 170), and the total stays 880.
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
                                                // The column really is spelled "curent" in pduinfo2,
                                                // and this query must match that spelling.
                                                string output = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                // Only three columns come back here, so the code
                                                // below touches only Columns[0] to Columns[2].
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                this.dataGridView4.DataSource = data;
                                                this.dataGridView4.Columns[0].HeaderText = "Name";
                                                this.dataGridView4.Columns[1].HeaderText = "Time";
                                                this.dataGridView4.Columns[2].HeaderText = "Current";
                                                this.dataGridView4.Columns[0].Width = 293;
                                                this.dataGridView4.Columns[1].Width = 293;
                                                this.dataGridView4.Columns[2].Width = 294;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }

                                    }
                                    else if (reader[0].ToString() == "mssql")
                                    {
                                        try
                                        {
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            SqlConnection dbConMYSQL = new SqlConnection(constring);
                                            SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            // As in the MySQL branch, pduadd runs after this
                                            // connection is open, and its answer picks both the
                                            // query and the header layout.
                                            dbConMYSQL.Open();

                                            //如果是舊的設備要秀的欄位不一樣
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                // Same seven-column query as the MySQL branch.
                                                // SqlClient also binds @ip and @pduname by name, so
                                                // their add order does not matter.
                                                string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                this.dataGridView4.DataSource = data;
                                                this.dataGridView4.Columns[0].HeaderText = "Name";
                                                this.dataGridView4.Columns[1].HeaderText = "Time";
                                                this.dataGridView4.Columns[2].HeaderText = "Kw";
                                                this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                                this.dataGridView4.Columns[4].HeaderText = "V";
                                                this.dataGridView4.Columns[5].HeaderText = "A";
                                                this.dataGridView4.Columns[6].HeaderText = "PF";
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
                                                // Taken when pduadd answers "N/A", the same
                                                // condition that picks the three-column query in the
                                                // MySQL branch.
                                                string output = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                this.dataGridView4.DataSource = data;
                                                this.dataGridView4.Columns[0].HeaderText = "Name";
                                                this.dataGridView4.Columns[1].HeaderText = "Time";
                                                this.dataGridView4.Columns[2].HeaderText = "Current";
                                                this.dataGridView4.Columns[0].Width = 293;
                                                this.dataGridView4.Columns[1].Width = 293;
                                                this.dataGridView4.Columns[2].Width = 294;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting set = new databassetting();
                                                set.TopLevel = true;
                                                set.Show();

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
                                    // The Access path also queries pduinfo2, so the local file
                                    // must hold an outlet table with the same columns as the
                                    // servers.
                                    string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    // This check is made once per local configuration row. Its
                                    // result picks both the query and the header layout, which
                                    // must stay in step.
                                    if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                    {
                                        // Two positional markers: the first '?' stands for ip, the
                                        // second for pduname.
                                        string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? ORDER BY pdutime DESC";
                                        //指定存取哪個資料庫的資料
                                        OleDbConnection conn = new OleDbConnection(constring);
                                        OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                        // ip must be added before pduname, because the two '?'
                                        // markers are bound strictly in that order.
                                        cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                        cmdACX.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                        // The connection opens only after both values are in
                                        // place. Nothing is sent until Fill runs.
                                        conn.Open();
                                        cmdACX.CommandType = System.Data.CommandType.Text;
                                        OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                        DataTable data = new DataTable();
                                        Oda.Fill(data);
                                        conn.Close();
                                        // This binding replaces any earlier configuration row's
                                        // result in dataGridView4.
                                        this.dataGridView4.DataSource = data;
                                    
                                        this.dataGridView4.Columns[0].HeaderText = "Name";
                                        this.dataGridView4.Columns[1].HeaderText = "Time";
                                        this.dataGridView4.Columns[2].HeaderText = "Kw";
                                        this.dataGridView4.Columns[3].HeaderText = "Kwh";
                                        this.dataGridView4.Columns[4].HeaderText = "V";
                                        this.dataGridView4.Columns[5].HeaderText = "A";
                                        this.dataGridView4.Columns[6].HeaderText = "PF";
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
                                        // When pduadd answers "N/A", the local query returns only
                                        // name, time and curent.
                                        string output = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? ORDER BY pdutime DESC";
                                        //指定存取哪個資料庫的資料
                                        OleDbConnection conn = new OleDbConnection(constring);
                                        OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                        // ip is added first here too, matching the first '?'
                                        // marker; pduname follows for the second.
                                        cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                        cmdACX.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                        conn.Open();
                                        cmdACX.CommandType = System.Data.CommandType.Text;
                                        OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                        DataTable data = new DataTable();
                                        Oda.Fill(data);
                                        conn.Close();
                                        this.dataGridView4.DataSource = data;
                                
                                        this.dataGridView4.Columns[0].HeaderText = "Name";
                                        this.dataGridView4.Columns[1].HeaderText = "Time";
                                        this.dataGridView4.Columns[2].HeaderText = "Current";
                                        this.dataGridView4.Columns[0].Width = 293;
                                        this.dataGridView4.Columns[1].Width = 293;
                                        this.dataGridView4.Columns[2].Width = 294;
                                    }
                                }
                        
                        
                            }
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            // The outer catch also receives exceptions from pduadd in the Access
                            // branch, because that call sits outside any inner try.
                            dbCon.Close();
                            MessageBox.Show(ex.Message);
                        }
                

                    }
                }

            }
            // The events tab lists the whole events table, newest first, with no filter on the
            // selected group, unit or outlet.
            if (tabControl1.SelectedIndex.ToString() == "3")
            {
                // The events tab has its own configuration connection, and it reads none of level,
                // groupname, deviceid or lv3name.
                OleDbConnection dbCon = new OleDbConnection();
                dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                try
                {
                    dbCon.Open();
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = dbCon;
                    // Same configuration read as the history tab. Each row decides whether events
                    // come from MySQL, SQL Server or the Access file.
                    cmd.CommandText = "Select * from databaseinfo ";
                    OleDbDataReader reader = cmd.ExecuteReader();
                    DataTable dt = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string fieldName = reader.GetName(i);
                        dt.Columns.Add(fieldName);
                    }
                    while (reader.Read())
                    {
                        if (reader[5].ToString() == "1")
                        {
                            if (reader[0].ToString() == "mysql")
                            {
                                try
                                {
                                    string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                    MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                    MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                    dbConMYSQL.Open();

                                    // The query has no filter, so it needs no parameters. The
                                    // adapter below is built straight from this text and the open
                                    // connection.
                                    string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                                    //指定存取哪個資料庫的資料
                                    MySqlDataAdapter adp = new MySqlDataAdapter(output, dbConMYSQL);
                                    DataTable data = new DataTable("log");   //自訂DataTable名稱
                                    adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                    dbConMYSQL.Close();
                                    // Binding to dataGridView5 leaves dataGridView4 as it was. The
                                    // history tab and the events tab keep separate grids.
                                    this.dataGridView5.DataSource = data;
                                    this.dataGridView5.Columns[0].HeaderText = "Time";
                                    this.dataGridView5.Columns[1].HeaderText = "IP";
                                    this.dataGridView5.Columns[2].HeaderText = "PDU";
                                    // The header text "Evevt" is what users see for the event
                                    // column.
                                    this.dataGridView5.Columns[3].HeaderText = "Evevt";
                                    // These widths add up to 910 (220 + 160 + 100 + 430), wider
                                    // than the 880 used by the history grid.
                                    this.dataGridView5.Columns[0].Width = 220;
                                    this.dataGridView5.Columns[1].Width = 160;
                                    this.dataGridView5.Columns[2].Width = 100;
                                    this.dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ex)
                                {
                                    DialogResult result;
                                    result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result == DialogResult.Yes)
                                    {
                                        databassetting set = new databassetting();
                                        set.TopLevel = true;
                                        set.Show();

                                    }
                                    if (result == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }

                            }
                            else if (reader[0].ToString() == "mssql")
                            {
                                try
                                {
                                    string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                    SqlConnection dbConMYSQL = new SqlConnection(constring);
                                    SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                    dbConMYSQL.Open();

                                    // Same unfiltered query for SQL Server. The column order
                                    // eventtime, ip, pdu, event matches the four headers set by
                                    // index below.
                                    string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                                    //指定存取哪個資料庫的資料
                                    SqlDataAdapter adp = new SqlDataAdapter(output, dbConMYSQL);
                                    DataTable data = new DataTable("log");   //自訂DataTable名稱
                                    adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                    dbConMYSQL.Close();
                                    this.dataGridView5.DataSource = data;
                                    this.dataGridView5.Columns[0].HeaderText = "Time";
                                    this.dataGridView5.Columns[1].HeaderText = "IP";
                                    this.dataGridView5.Columns[2].HeaderText = "PDU";
                                    this.dataGridView5.Columns[3].HeaderText = "Evevt";
                                    this.dataGridView5.Columns[0].Width = 220;
                                    this.dataGridView5.Columns[1].Width = 160;
                                    this.dataGridView5.Columns[2].Width = 100;
                                    this.dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ex)
                                {
                                    DialogResult result;
                                    result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result == DialogResult.Yes)
                                    {
                                        databassetting set = new databassetting();
                                        set.TopLevel = true;
                                        set.Show();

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
                            // Every unflagged configuration row reloads the full local events
                            // table into dataGridView5.
                            string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                            // The local events query has no '?' markers, so no parameter is added
                            // before Fill.
                            string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                            //指定存取哪個資料庫的資料
                            OleDbConnection conn = new OleDbConnection(constring);
                            OleDbCommand cmdACX = new OleDbCommand(output, conn);
                            // The connection opens before the adapter runs and closes right after
                            // Fill. The adapter leaves an already open connection open.
                            conn.Open();
                            cmdACX.CommandType = System.Data.CommandType.Text;
                            OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                            DataTable data = new DataTable();
                            Oda.Fill(data);
                            conn.Close();
                            this.dataGridView5.DataSource = data;
                            this.dataGridView5.Columns[0].HeaderText = "Time";
                            this.dataGridView5.Columns[1].HeaderText = "IP";
                            this.dataGridView5.Columns[2].HeaderText = "PDU";
                            this.dataGridView5.Columns[3].HeaderText = "Evevt";
                            this.dataGridView5.Columns[0].Width = 220;
                            this.dataGridView5.Columns[1].Width = 160;
                            this.dataGridView5.Columns[2].Width = 100;
                            this.dataGridView5.Columns[3].Width = 430;
                        }
                        
                        
                    }
                    reader.Close();
                    dbCon.Close();


                }
                catch (Exception ex)
                {
                    dbCon.Close();
                    MessageBox.Show(ex.Message);
                }


            }
            
        }

        /// <summary>
        /// Empty handler: changing comboBox1's selection runs nothing here.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Runs the date-filtered form of the history query for the current level. radioButton5
        /// picks month mode with dateTimePicker7, or range mode from dateTimePicker5 to
        /// dateTimePicker6. For each databaseinfo row, the text is built for that row's engine,
        /// filled and bound to dataGridView4. Dates and months are written into the query text;
        /// only the group, unit and outlet values go as parameters.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)
        {
            
            // StartDateTime holds either a two-digit month ("MM") or a day ("yyyy/MM/dd"),
            // depending on radioButton5. It is formatted again in every branch, so a value from
            // one branch never carries into another.
            string StartDateTime = "";
            // EndDateTime is assigned only in range mode. In month mode it stays empty and is not
            // part of the text.
            string EndDateTime = "";
            // Level "0" runs only when a group is selected. An empty groupname skips the whole
            // block and leaves the grid as it was.
            if(level=="0")
            {
                if (groupname != "")
                {
                    // objConnection only reads databaseinfo. Each query below opens a connection
                    // of its own.
                    OleDbConnection objConnection = new OleDbConnection();
                    objConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                    try
                    {
                        // A C:\pdu.mdb that cannot be opened fails here, and the MessageBox in the catch
                        // below shows it.
                        objConnection.Open();


                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = objConnection;
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        // The reader keeps objConnection busy until it is closed after the loop,
                        // so the data queries cannot share it.
                        OleDbDataReader reader = objCommand.ExecuteReader();

                        DataTable objTable = new DataTable();

                        // The column names are copied from the databaseinfo reader, but rows are
                        // never added to objTable. The loop below reads the values straight from
                        // the reader instead.
                        for (int f = 0; f < reader.FieldCount; f++)
                        {

                            string name = reader.GetName(f);
                            objTable.Columns.Add(name);
                        }


                        // Every databaseinfo row runs its own query and assigns its own table to
                        // the grid. When there are several rows, the grid ends up showing the
                        // result of the last row that succeeds.
                        while (reader.Read())
                        {
                            // Column 5 of databaseinfo is the switch that selects an external
                            // server. Only the exact string "1" uses the MySQL or SQL Server
                            // settings; any other value reads from the local Access file.
                            if (reader[5].ToString() == "1")
                            {
                                // Column 0 chooses the server type. It must be exactly "mysql" or
                                // "mssql". Any other value on an enabled row runs no query for
                                // that row.
                                if (reader[0].ToString() == "mysql")
                                {
                                    // msconn is created before the try so the catch can close it.
                                    // Closing a connection that never opened does nothing.
                                    MySqlConnection msconn = new MySqlConnection();
                                    try
                                    {
                                        // The connection string is built from databaseinfo columns
                                        // 1 (server), 2 (database), 3 (uid) and 4 (pwd). The
                                        // reader's column order must stay in that layout.
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        MySqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        string SelectCmd = "";
                                        // "All Device" is a reserved group name that means no
                                        // groupname filter, so every group's rows are returned.
                                        if (groupname == "All Device")
                                        {


                                            // radioButton5 is read inside each branch. When it is
                                            // checked, dateTimePicker7 is used and the range
                                            // pickers are ignored.
                                            if (radioButton5.Checked)
                                            {

                                                // "MM" gives two digits, for example "03". After
                                                // concatenation the filter reads month(grouptime)
                                                // =03, which the server parses as the number 3. Only
                                                // the month is compared, so rows from that month in
                                                // any year match.
                                                StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                SelectCmd = "Select * from groupinfo where month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                            }
                                            else
                                            {
                                                // The end is widened by one day. For a pick of the
                                                // 5th to the 10th, the query becomes BETWEEN the
                                                // 5th and the 11th. A bare date means
                                                // midnight, so without the extra day the readings
                                                // taken during the last picked day would fall
                                                // outside the range.
                                                StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                // Both dates are wrapped in single quotes, and the
                                                // server parses them itself. In a .NET custom
                                                // format, "/" becomes the current culture's date
                                                // separator, so the text sent depends on the
                                                // machine's regional settings.
                                                SelectCmd = "Select * from groupinfo where  grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                            }


                                        }
                                        else
                                        {
                                            // With a named group, both modes put groupname=
                                            // @groupname ahead of the same date filter used for
                                            // "All Device".
                                            if (radioButton5.Checked)
                                            {

                                                StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                // Only the group name is a bound parameter. The
                                                // two-digit month is appended to the text itself.
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                            }
                                            else
                                            {
                                                 StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                 EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                            }

                                        }
                                        // The @groupname parameter is added even when the "All
                                        // Device" text has no @groupname placeholder. In that case
                                        // the text has nothing to bind it to.
                                        MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                        msda.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                        DataTable my = new DataTable("log");
                                        // Fill finds msconn already open and leaves it open, so it
                                        // is closed on the next line.
                                        msda.Fill(my);
                                        msconn.Close();
                                        // No headers or widths are set after this binding, so the
                                        // grid shows the groupinfo column names as the server
                                        // returns them.
                                        dataGridView4.DataSource = my;
                                    }
                                    catch (Exception ex)
                                    {
                                        // ex.ToString() includes the exception type and stack trace
                                        // ahead of the question. Yes opens the settings form
                                        // non-modally and the query is not retried. No closes this
                                        // form.
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // Same flow as the MySQL branch using SqlClient. msconn is
                                    // again created before the try so the catch can close it.
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        
                                        string SelectCmd = "";
                                        if (groupname == "All Device")
                                        {


                                             if (radioButton5.Checked)
                                             {
                                                 StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                 // month() is passed through to the server, and with
                                                 // no year in the filter, rows from that month in any
                                                 // year match.
                                                 SelectCmd = "Select * from groupinfo where month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                             }
                                             else
                                             {
                                                 StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                 EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                 SelectCmd = "Select * from groupinfo where grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                             }
                                           

                                        }
                                        else
                                        {
                                            if (radioButton5.Checked)
                                            {
                                                StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                            }
                                            else
                                            {
                                                 StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                 EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                            }

                                        }

                                        SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                        dateadp.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                        DataTable my = new DataTable("log");
                                        dateadp.Fill(my);
                                        msconn.Close();
                                        dataGridView4.DataSource = my;
                                    }

                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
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
                                

                                // The Access path is fixed at C:\pdu.mdb, the same file that holds
                                // databaseinfo.
                                string DBConnectString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                // SelectCmd starts empty and is always set by one of the four
                                // branches below before it is used.
                                string SelectCmd = "";
                                if (groupname == "All Device")
                                {


                                     if (radioButton5.Checked)
                                     {
                                         StartDateTime = dateTimePicker7.Value.ToString("MM");
                                         // The Access text builds the month filter the same way,
                                         // by appending the two-digit month to the text.
                                         SelectCmd = "Select * from groupinfo where  month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                     }
                                     else
                                     {
                                         StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                         EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                         SelectCmd = "Select * from groupinfo where  grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                     }
                                }
                                else
                                {
                                     if (radioButton5.Checked)
                                     {
                                         StartDateTime = dateTimePicker7.Value.ToString("MM");
                                         // OleDb binds "?" placeholders by position, not by name.
                                         // The single value added below fills this first "?".
                                         SelectCmd = "Select * from groupinfo where groupname= ? AND month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                     }
                                     else
                                     {
                                         StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                         EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                         SelectCmd = "Select * from groupinfo where groupname= ? AND grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                     }
                                }
                                
                                // This connection is separate from objConnection, whose reader is
                                // still active over the configuration rows.
                                OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                // The "All Device" texts contain no "?", so no parameter is added
                                // for them. Adding one anyway would leave a value with no
                                // placeholder.
                                if (groupname != "All Device")
                                {
                                    // The name "?" is not used for binding. Position decides which
                                    // marker the value fills, and these texts have one marker.
                                    myCommand.Parameters.AddWithValue("?", groupname);
                                }
                                // The connection is opened before Fill. Because it is already
                                // open, the adapter leaves it open afterward, and it is closed after the Fill.
                                myDB.Open();
                                myCommand.CommandType = CommandType.Text;
                                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                DataTable WsTable = new DataTable();
                                // Fill finds the open connection and leaves it open, so the Close
                                // below is still needed.
                                myDataAdapter.Fill(WsTable);
                                myDB.Close();

                                // As in the server branches, the local result replaces the grid's
                                // contents without renaming columns.
                                dataGridView4.DataSource = WsTable;
                            }

                        }
                        reader.Close();
                        objConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        // Only the message is shown here, without the stack trace. The failure may
                        // come from the Access lookup or from a local query.
                        objConnection.Close();
                        MessageBox.Show(ex.Message);
                    }

                }
            }
            // Level "1" filters by unit. deviceid is used as the ip value in pduinfo, and an empty
            // deviceid skips the block.
            if (level == "1")
            {
                if (deviceid != "")
                {
                    OleDbConnection objConnection = new OleDbConnection();
                    objConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                    try
                    {
                        objConnection.Open();


                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = objConnection;
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader reader = objCommand.ExecuteReader();

                        DataTable objTable = new DataTable();

                        for (int f = 0; f < reader.FieldCount; f++)
                        {

                            string name = reader.GetName(f);
                            objTable.Columns.Add(name);
                        }


                        while (reader.Read())
                        {
                            // Same column 5 test as the group level: "1" sends the query to the
                            // engine named in column 0.
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {
                                    MySqlConnection msconn = new MySqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        MySqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        string SelectCmd = "";
                                        if (radioButton5.Checked)
                                        {
                                            StartDateTime = dateTimePicker7.Value.ToString("MM");
                                            // Only these seven columns are selected. The grid
                                            // keeps their names as headers because this level does
                                            // not rename columns.
                                            SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity  from pduinfo where ip= @ip AND month(pdudate) =" + StartDateTime + " ORDER BY pdudate DESC";
                                        }
                                        else
                                        {
                                            StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                            EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                            // The end sent is the day after dateTimePicker6, and
                                            // pdudate is compared with the quoted dates as the
                                            // server parses them.
                                            SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip AND pdudate BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdudate DESC";
                                        }
                                        MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                        // deviceid is bound as @ip for both MySQL and SQL Server.
                                        // SqlClient and MySql.Data both accept the "@" named form
                                        // used here.
                                        msda.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                        DataTable my = new DataTable("log");
                                        msda.Fill(my);
                                        msconn.Close();
                                        dataGridView4.DataSource = my;
                                    }
                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // SqlClient version of the unit search, with the same SELECT
                                    // list, the same two modes and the same @ip binding.
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                    

                                        string SelectCmd = "";
                                        if (radioButton5.Checked)
                                        {
                                            StartDateTime = dateTimePicker7.Value.ToString("MM");
                                            SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip AND month(pdudate) =" + StartDateTime + " ORDER BY pdudate DESC";
                                        }
                                        else
                                        {
                                            StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                            EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                            SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip AND pdudate BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdudate DESC";
                                        }

                                        SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                        dateadp.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                        DataTable my = new DataTable("log");
                                        dateadp.Fill(my);
                                        msconn.Close();
                                        dataGridView4.DataSource = my;
                                    }

                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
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
                                string DBConnectString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                string SelectCmd = "";
                                if (radioButton5.Checked)
                                {
                                    StartDateTime = dateTimePicker7.Value.ToString("MM");
                                    // In the Access text, the '?' for ip comes before the month
                                    // value, which is already written into the string.
                                    SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND month(pdudate) =" + StartDateTime + " ORDER BY pdudate DESC";
                                }
                                else
                                {
                                    StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                    EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                    // Both date bounds are literals in the text, so the single '?'
                                    // for ip is the only value to supply.
                                    SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND pdudate BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdudate DESC";
                                }
                                OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                // Exactly one "?" appears in the pduinfo texts, and deviceid fills
                                // it.
                                myCommand.Parameters.AddWithValue("?", deviceid);
                                myDB.Open();
                                myCommand.CommandType = CommandType.Text;
                                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                DataTable WsTable = new DataTable();
                                myDataAdapter.Fill(WsTable);
                                myDB.Close();

                                dataGridView4.DataSource = WsTable;
                            }
                        }
                        reader.Close();
                        objConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        objConnection.Close();
                        MessageBox.Show(ex.Message);
                    }

                }
            }
            // Level "2" reads pduinfo2, filtered by unit address and outlet name, in one of two
            // layouts chosen by pduadd for each configuration row.
            if (level == "2")
            {
                if (deviceid != "")
                {
                    // The label is set before any database work, so it shows the new deviceid even
                    // if the query below fails.
                    label32.Text = "Hotname:         " + deviceid;
                    OleDbConnection objConnection = new OleDbConnection();
                    objConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                    try
                    {
                        objConnection.Open();


                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = objConnection;
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader reader = objCommand.ExecuteReader();

                        DataTable objTable = new DataTable();

                        for (int f = 0; f < reader.FieldCount; f++)
                        {

                            string name = reader.GetName(f);
                            objTable.Columns.Add(name);
                        }


                        while (reader.Read())
                        {
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {
                                    MySqlConnection msconn = new MySqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        MySqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        // The pduadd result for this OID selects the layout. Any
                                        // answer other than "N/A" gives the seven-column power
                                        // layout (kW, kWh, V, A, PF). "N/A" gives the three-column
                                        // current-only layout. The check runs once per
                                        // databaseinfo row, after the server connection is already
                                        // open.
                                        if(pduadd(".1.3.6.1.4.1.17420.2.2.9.1",deviceid)!="N/A")
                                        {
                                        // SelectCmd is local to this branch, and the "N/A" branch
                                        // declares its own.
                                        string SelectCmd = "";
                                        if(radioButton5.Checked)
                                     {
                                         StartDateTime = dateTimePicker7.Value.ToString("MM");
                                         // Rows are matched on both the unit ip and the outlet
                                         // name. lv3name supplies @pduname.
                                         SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                     }
                                     else
                                     {
                                         StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                         EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                         SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                     }

                                        // Both parameters are added by name, so MySQL matches @ip
                                        // and @pduname whatever order they are added in.
                                        MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                        msda.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                        msda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                        DataTable my = new DataTable("log");
                                        msda.Fill(my);
                                        msconn.Close();
                                        dataGridView4.DataSource = my;
                                        // Headers and widths are set by index, so they depend on
                                        // the column order in the SELECT above. Reordering the
                                        // SELECT would mislabel the columns. With fewer than seven
                                        // columns, Columns[6] would throw, and the catch would
                                        // treat that as a database failure.
                                        dataGridView4.Columns[0].HeaderText = "Name";
                                        dataGridView4.Columns[1].HeaderText = "Time";
                                        dataGridView4.Columns[2].HeaderText = "Kw";
                                        dataGridView4.Columns[3].HeaderText = "Kwh";
                                        dataGridView4.Columns[4].HeaderText = "V";
                                        dataGridView4.Columns[5].HeaderText = "A";
                                        dataGridView4.Columns[6].HeaderText = "PF";
                                        // The widths add up to 880 (120+170+150+140+100+100+100),
                                        // the same total as the three-column layout below
                                        // (293+293+294). The grid therefore keeps one overall
                                        // width whichever layout is chosen.
                                        dataGridView4.Columns[0].Width = 120;
                                        dataGridView4.Columns[1].Width = 170;
                                        dataGridView4.Columns[2].Width = 150;
                                        dataGridView4.Columns[3].Width = 140;
                                        dataGridView4.Columns[4].Width = 100;
                                        dataGridView4.Columns[5].Width =100;
                                        dataGridView4.Columns[6].Width = 100;
                                        }
                                        else
                                        {
                                            string SelectCmd = "";
                                             if (radioButton5.Checked)
                                             {
                                                 StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                 // The column is spelled "curent" exactly as it is in
                                                 // pduinfo2. Renaming it here would fail against that
                                                 // table.
                                                 SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                             }
                                             else
                                             {
                                                 // The end is widened by one day, as in the other
                                                 // branches, so that the last day's stamps fall inside.
                                                 StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                 EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                 SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                             }

                                            // The three-column query is filled on the same open
                                            // msconn and closed right after.
                                            MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                            msda.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                            msda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            DataTable my = new DataTable("log");
                                            msda.Fill(my);
                                            msconn.Close();
                                            dataGridView4.DataSource = my;
                                            dataGridView4.Columns[0].HeaderText = "Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";
                                            // The three columns share the 880 width: 293 + 293 +
                                            // 294.
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // SqlClient version of the outlet search. In month mode it
                                    // keeps the month text in a separate local, month, instead of
                                    // StartDateTime.
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        // month holds only the "MM" text for the month query.
                                        string month = "";
                                        
                                            // pduadd is called while the server connection is
                                            // already open, as in the MySQL branch. An exception
                                            // from it reaches this branch's catch.
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                string SelectCmd = "";
                                                if (radioButton5.Checked)
                                                {
                                                    // This value feeds month(pdutime) directly, for
                                                    // example "07" compares as 7.
                                                    month = dateTimePicker7.Value.ToString("MM");
                                                    SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND month(pdutime) =" + month + " ORDER BY pdutime DESC";
                                                }
                                                else
                                                {
                                                    // Range mode still uses StartDateTime and
                                                    // EndDateTime, so only month mode leaves
                                                    // StartDateTime unchanged in this branch.
                                                    StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                    EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                    SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                                }

                                                SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                                dateadp.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                dateadp.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                                DataTable my = new DataTable("log");
                                                dateadp.Fill(my);
                                                msconn.Close();
                                                dataGridView4.DataSource = my;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Kw";
                                                dataGridView4.Columns[3].HeaderText = "Kwh";
                                                dataGridView4.Columns[4].HeaderText = "V";
                                                dataGridView4.Columns[5].HeaderText = "A";
                                                dataGridView4.Columns[6].HeaderText = "PF";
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
                                                string SelectCmd = "";
                                                if (radioButton5.Checked)
                                                {
                                                    month = dateTimePicker7.Value.ToString("MM");
                                                    SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname AND month(pdutime) =" + month + " ORDER BY pdutime DESC";
                                                }
                                                else
                                                {
                                                    StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                    EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                    SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                                }

                                                SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                                dateadp.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                dateadp.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                                DataTable my = new DataTable("log");
                                                dateadp.Fill(my);
                                                msconn.Close();
                                                dataGridView4.DataSource = my;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Current";
                                                dataGridView4.Columns[0].Width = 293;
                                                dataGridView4.Columns[1].Width = 293;
                                                dataGridView4.Columns[2].Width = 294;
                                            }
                                      
                                    }

                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (result == DialogResult.Yes)
                                        {
                                            databassetting databass = new databassetting();
                                            databass.TopLevel = true;
                                            databass.Show();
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
                                string DBConnectString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                // In the Access branch, pduadd is still called with deviceid. The
                                // layout choice therefore depends on that call even when no
                                // external server is enabled.
                                if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                {
                                    string SelectCmd = "";
                                    if (radioButton5.Checked)
                                    {
                                        StartDateTime = dateTimePicker7.Value.ToString("MM");
                                        SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                    }
                                    else
                                    {
                                        StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                        EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                        SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                    }
                                    OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                    OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                    // The positional order must match the text: deviceid fills the
                                    // first "?" (ip) and lv3name fills the second (pduname).
                                    // Swapping these two lines would swap the filters.
                                    myCommand.Parameters.AddWithValue("?", deviceid);
                                    myCommand.Parameters.AddWithValue("?", lv3name);
                                    myDB.Open();
                                    myCommand.CommandType = CommandType.Text;
                                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                    DataTable WsTable = new DataTable();
                                    myDataAdapter.Fill(WsTable);
                                    myDB.Close();

                                    dataGridView4.DataSource = WsTable;
                                    // The Access SELECT lists the same seven columns in the same
                                    // order, so the same index-based headers and widths apply
                                    // here.
                                    dataGridView4.Columns[0].HeaderText = "Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Kw";
                                    dataGridView4.Columns[3].HeaderText = "Kwh";
                                    dataGridView4.Columns[4].HeaderText = "V";
                                    dataGridView4.Columns[5].HeaderText = "A";
                                    dataGridView4.Columns[6].HeaderText = "PF";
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
                                    string SelectCmd = "";
                                    if (radioButton5.Checked)
                                    {
                                        StartDateTime = dateTimePicker7.Value.ToString("MM");
                                        // Month mode here writes the month into StartDateTime,
                                        // unlike the SQL Server branch, which uses month.
                                        SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                    }
                                    else
                                    {
                                        StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                        EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                        SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                    }
                                    OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                    OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                    // The order is the same as the power branch: ip first, then
                                    // pduname.
                                    myCommand.Parameters.AddWithValue("?", deviceid);
                                    myCommand.Parameters.AddWithValue("?", lv3name);
                                    myDB.Open();
                                    myCommand.CommandType = CommandType.Text;
                                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                    DataTable WsTable = new DataTable();
                                    myDataAdapter.Fill(WsTable);
                                    myDB.Close();

                                    // This binding replaces any earlier result before the three
                                    // headers and widths are applied.
                                    dataGridView4.DataSource = WsTable;
                                    dataGridView4.Columns[0].HeaderText = "Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";
                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;
                                }
                                
                            }
                        }
                        reader.Close();
                        objConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        // Reached for failures outside the per-server try blocks, such as the
                        // databaseinfo read, pduadd, or a local Access query.
                        objConnection.Close();
                        MessageBox.Show(ex.Message);
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds the device tree from the database. The detail thread and both timers are
        /// stopped first so nothing else touches the tree while it is cleared and refilled.
        /// </summary>
        private void changeDeviceNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            // Abort is requested only when the thread exists and is still running. A finished or
            // never-started thread is left alone.
            if (threadpduinfo != null && threadpduinfo.IsAlive)
            {
                // Abort raises a ThreadAbortException inside threadpduinfo.
                threadpduinfo.Abort();

            }
            
            timer1.Enabled = false;
            timer2.Enabled = false;
            endstatusthreads();


            // iprow counts devices across all groups, and indexrow counts them within the current
            // group. Both go to pduload, so a device's position depends on the order of rows and
            // addresses.
            int iprow = 0;
            staracc = "0";
            string namedevice = "";
            // Clearing drops every node, so indexes start again: "All Device" becomes node 0 and
            // groups follow from index 1.
            treeView1.Nodes.Clear();
            // The root label "All Device" is the same text that the history queries treat as every
            // group.
            treeView1.Nodes.Add("All Device");

            //connect to DB
            OleDbConnection con;
            con = new OleDbConnection();
            // The verbatim pieces join into the same C:\pdu.mdb connection string used by the
            // other handlers.
            con.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb" + "";
     
            // One try covers reading userinfo, building every node and flipping the toggle. An
            // exception that escapes the inner SNMP try skips all remaining rows.
            try
            {
                con.Open();
                // rows is the tree index of the current group node. It starts at 1 because node 0
                // is "All Device".
                int rows = 1;

                OleDbCommand cmd;
                OleDbDataReader dr;
                cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                // Only userinfo rows with statu = '1' become groups, in the order the provider
                // returns them. That order fixes rows, indexrow and iprow for every device.
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'  ";

                dr = cmd.ExecuteReader();
                DataTable table = new DataTable();
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    string name = dr.GetName(i);
                    table.Columns.Add(name);
                }
                while (dr.Read())
                {

                    // groupname and devicename are form fields, not locals. After the loop they
                    // hold the last row read, and the history handlers in this file query that
                    // groupname.
                    groupname = dr[0].ToString();               
                    // For a row with an empty group, devicename keeps its previous value. Such a
                    // row is skipped below, so that value is not used for it.
                    devicename = groupname != "" ? dr[1].ToString() : devicename;
               
                    // Rows with an empty group name add no node and leave rows unchanged, which
                    // keeps rows in step with the nodes added.
                    if (groupname != "")
                    {
                        // Adding the group node here keeps Nodes[rows] pointing at it until rows
                        // is incremented at the end of this block.
                        treeView1.Nodes.Add(groupname);

                        if (devicename != "" )
                        {
                            // The devicename column holds a comma-separated list of addresses. For
                            // example, "a,b" gives two devices in this group.
                            string[] addresses = devicename.Split(',');
                            // indexrow restarts at 0 for each group, while iprow keeps counting.
                            // For groups "a,b" then "c", the three addresses get (indexrow, iprow)
                            // = (0,0), (1,1) and (0,2).
                            int indexrow = 0;
                            foreach (string address in addresses)
                            {
                                // button6's text is a toggle, not a label. When it is "1", every
                                // address is asked for its name over SNMP. It is flipped after the
                                // loop, so names are fetched only on every other refresh.
                                if (button6.Text == "1")
                                {
                                    // ip is a form field, overwritten for every address, so after
                                    // the loop it holds the last address processed.
                                    ip = address;
                                    OctetString community = new OctetString("public");

                                    AgentParameters param = new AgentParameters(community);
                                    // SNMP version 1 is requested, which is why the reply is cast
                                    // to SnmpV1Packet below.
                                    param.Version = SnmpVersion.Ver1;

                                    IpAddress agent = new IpAddress(ip);

                                    // This targets port 161 with a 1000 ms timeout and no retries,
                                    // so an unreachable device holds the UI thread for about a
                                    // second.
                                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                                    // A single Get request is made, carrying the one OID added
                                    // next.
                                    Pdu pdu = new Pdu(PduType.Get);
                                    // This is the standard MIB-II sysName object.
                                    pdu.VbList.Add(".1.3.6.1.2.1.1.5.0");


                                    // The try covers the request, both node adds and pduload. If
                                    // pduload throws, the catch also adds the address, so the
                                    // device shows both its name and its address.
                                    try
                                    {
                                        // The cast expects a version 1 reply. An exception from
                                        // the request, the cast or the value read falls to the
                                        // catch below.
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        // Only the first variable binding is read, which is the
                                        // single OID requested.
                                        namedevice = result.Pdu.VbList[0].Value.ToString();
                                        // Each device appears twice, under its own group and under
                                        // "All Device".
                                        treeView1.Nodes[rows].Nodes.Add(namedevice);
                                        treeView1.Nodes[0].Nodes.Add(namedevice);
                                        // Details are loaded only when the name query succeeds. A
                                        // device that does not answer is listed by its address,
                                        // and its details are not loaded on this pass.
                                        pduload(ip, rows, indexrow, iprow);

                                    }

                                    catch (Exception)
                                    {
                                        
                                        // On any SNMP failure, the address itself is shown under
                                        // the group and under "All Device", and pduload is not
                                        // called for it.
                                        treeView1.Nodes[rows].Nodes.Add(ip);
                                        treeView1.Nodes[0].Nodes.Add(ip);

                                    }

                                    // Dispose runs after either path of the inner try, releasing
                                    // the target before the next address.
                                    target.Dispose();
                                    // Both counters advance whether the name query succeeded or
                                    // not, so positions stay tied to the address order.
                                    indexrow++;
                                    iprow++;
                                }
                                else
                                {
                                    // On passes without SNMP, the address is used as the label and
                                    // details are always loaded.
                                    ip = address;
                                    // Nodes[0] is filled before Nodes[rows] here, the reverse of
                                    // the SNMP path. The two collections are separate, so the tree
                                    // ends up the same.
                                    treeView1.Nodes[0].Nodes.Add(ip);
                                    treeView1.Nodes[rows].Nodes.Add(ip);
                                    // pduload has no inner try here, so an exception from it
                                    // reaches the outer catch and ends the rebuild.
                                    pduload(ip, rows, indexrow, iprow);
                                    indexrow++;
                                    iprow++;
                                }

                                

                            }



                        }

                        // rows advances once per group node added, so it always equals the index
                        // of the next group node.
                        rows++;
                    }

                }
                // The toggle flips only if every row was read without an exception.
                if (button6.Text == "0")
                {
                    button6.Text = "1";
                }
                else
                {
                    button6.Text = "0";
                }


                dr.Close();
                cmd.Dispose();
                con.Close();
            }

            catch (Exception ex)
            {
                // A failure shows only the message. The tree may be left partly filled, and
                // button6 keeps its old text because the toggle comes after the loop.
                MessageBox.Show(ex.Message);
            }
            // This runs whether or not the rebuild failed.
            form1_Load(sender, e);
        }

        private void changeDeviceNameToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // This menu item is an alias for the same rebuild.
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }
        /// <summary>
        /// Another menu entry that forwards to the same tree rebuild.
        /// </summary>
        private void changeDeviceNameToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Searches the events table by month (radioButton7 with dateTimePicker10) or by date range
        /// (dateTimePicker8 to dateTimePicker9) and binds the result to dataGridView5. Unlike the
        /// history search, the month and dates always go in as parameters, never as text.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            // startOrMonth holds a two-digit month or a start date, depending on radioButton7.
            // Every branch assigns it before use.
            string startOrMonth = "";
            // endDate is assigned only in range mode, and only range mode reads it.
            string endDate = "";
            OleDbConnection configConnection = new OleDbConnection();
            configConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            try
            {
                configConnection.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = configConnection;
                cmd.CommandText = "SELECT * FROM databaseinfo ";
                OleDbDataReader dr;
                dr = cmd.ExecuteReader();


                while (dr.Read())
                {

                    if (dr[5].ToString() == "1")
                    {
                        if (dr[0].ToString() == "mysql")
                        {
                            try
                            {
                                string connectionString = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                MySqlConnection connection = new MySqlConnection(connectionString);
                                connection.Open();
                                string showeventlog = "";

                                if (radioButton7.Checked)
                                {
                                    // Month mode matches the month number only, so events from
                                    // that month in every year are returned; "MM" gives e.g. "03",
                                    // which is parsed to 3 below.
                                    startOrMonth = dateTimePicker10.Value.ToString("MM");
                                    // month(eventtime) is compared with @month, which receives an
                                    // int, so the server compares numbers.
                                    showeventlog = "Select * from events where  month(eventtime) = @month ORDER BY eventtime DESC ";
                                }
                                else
                                {
                                    // The end is widened by one day before BETWEEN. For
                                    // 2024/05/10 to 2024/05/12 the query uses 2024/05/10 to
                                    // 2024/05/13, so events on both picked days are included even
                                    // though a bare date compares as midnight.
                                    startOrMonth = dateTimePicker8.Value.ToString("yyyy/MM/dd");
                                    endDate = dateTimePicker9.Value.AddDays(1).ToString("yyyy/MM/dd");
                                    // @start and @end receive date strings, which the server
                                    // converts when comparing them with eventtime.
                                    showeventlog = "Select * from events where  eventtime BETWEEN @start AND @end ORDER BY eventtime DESC";
                                }
                                MySqlDataAdapter msda = new MySqlDataAdapter(showeventlog, connection);
                                if (radioButton7.Checked)
                                {
                                    // int.Parse turns the two-digit text into a number, for
                                    // example "03" into 3. ToString("MM") always gives two digits,
                                    // so this parse has valid input.
                                    msda.SelectCommand.Parameters.AddWithValue("@month", int.Parse(startOrMonth));
                                }
                                else
                                {
                                    msda.SelectCommand.Parameters.AddWithValue("@start", startOrMonth);
                                    msda.SelectCommand.Parameters.AddWithValue("@end", endDate);
                                }
                                DataTable dtevent = new DataTable("log");
                                msda.Fill(dtevent);
                                connection.Close();
                                // No headers or widths are set, so dataGridView5 shows the events
                                // table's own column names from SELECT *.
                                dataGridView5.DataSource = dtevent;

                            }
                            catch (Exception ex)
                            {
                                // On a connection or query failure the user either opens the
                                // settings form or, on No, the main form is closed.
                                DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    databassetting da = new databassetting();
                                    da.TopLevel = true;
                                    da.Show();
                                }
                                if (result == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    this.Close();
                                }
                            }
                        }
                        else if (dr[0].ToString() == "mssql")
                        {
                            try
                            {

                                string connectionString = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();

                                SqlConnection connection = new SqlConnection(connectionString);
                                connection.Open();
                                string showeventlog = "";

                                if (radioButton7.Checked)
                                {
                                    startOrMonth = dateTimePicker10.Value.ToString("MM");
                                    showeventlog = "Select * from events where  month(eventtime) = @month ORDER BY eventtime DESC";
                                }
                                else
                                {
                                    startOrMonth = dateTimePicker8.Value.ToString("yyyy/MM/dd");
                                    endDate = dateTimePicker9.Value.AddDays(1).ToString("yyyy/MM/dd");
                                    showeventlog = "Select * from events where  eventtime BETWEEN @start AND @end ORDER BY eventtime DESC";
                                }
                                SqlDataAdapter msda = new SqlDataAdapter(showeventlog, connection);
                                if (radioButton7.Checked)
                                {
                                    msda.SelectCommand.Parameters.AddWithValue("@month", int.Parse(startOrMonth));
                                }
                                else
                                {
                                    msda.SelectCommand.Parameters.AddWithValue("@start", startOrMonth);
                                    msda.SelectCommand.Parameters.AddWithValue("@end", endDate);
                                }
                                DataTable dtevent = new DataTable("log");
                                msda.Fill(dtevent);
                                connection.Close();
                                dataGridView5.DataSource = dtevent;

                            }
                            catch (Exception ex)
                            {
                                DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    databassetting da = new databassetting();
                                    da.TopLevel = true;
                                    da.Show();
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
                        // Any configuration row not flagged "1" reads events from the Access file
                        // with the same two modes.
                        string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        string showeventlog = "";
                        if (radioButton7.Checked)
                        {
                            startOrMonth = dateTimePicker10.Value.ToString("MM");
                            // The single '?' here receives the integer month.
                            showeventlog = "Select * from events where  month(eventtime) = ? ORDER BY eventtime DESC";
                        }
                        else
                        {
                            startOrMonth = dateTimePicker8.Value.ToString("yyyy/MM/dd");
                            endDate = dateTimePicker9.Value.AddDays(1).ToString("yyyy/MM/dd");
                            // Two '?' markers: the first takes the start date, the second the end
                            // date widened by one day.
                            showeventlog = "Select * from events where eventtime BETWEEN ? AND ? ORDER BY eventtime DESC";
                        }
                        OleDbConnection AccessCon = new OleDbConnection(connectionString);
                        //创建SQL命令
                        OleDbCommand AccessCmd = new OleDbCommand(showeventlog, AccessCon);
                        if (radioButton7.Checked)
                        {
                            // OleDb ignores parameter names and binds by position, so the two "?"
                            // values must be added in start then end order.
                            AccessCmd.Parameters.AddWithValue("?", int.Parse(startOrMonth));
                        }
                        else
                        {
                            AccessCmd.Parameters.AddWithValue("?", startOrMonth);
                            AccessCmd.Parameters.AddWithValue("?", endDate);
                        }
                        AccessCon.Open();
                        AccessCmd.CommandType = CommandType.Text;
                        //创建数据适配器
                        OleDbDataAdapter AccessDataApt = new OleDbDataAdapter(AccessCmd);
                        //创建数据表
                        DataTable dtevent = new DataTable();
                        //把查询的数据添加到table中
                        AccessDataApt.Fill(dtevent);
                        AccessCon.Close();

                        dataGridView5.DataSource = dtevent;
                    }
                }
                dr.Close();
                configConnection.Close();
            }
            catch (Exception ex)
            {
                configConnection.Close();
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Month mode for the events search: only dateTimePicker10 stays editable. Like the other
        /// picker handlers, it does not read Checked.
        /// </summary>
        private void radioButton7_CheckedChanged(object sender, EventArgs e)
        {
            // A single picker is used for this choice, and the 8/9 pair for the other.
            dateTimePicker10.Enabled = true;
            dateTimePicker8.Enabled = false;
            dateTimePicker9.Enabled = false;
        }

        /// <summary>
        /// Range mode for the events search: dateTimePicker8 and dateTimePicker9 become editable
        /// and dateTimePicker10 is disabled, so only one mode's pickers can be edited.
        /// </summary>
        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker10.Enabled = false;
            dateTimePicker8.Enabled = true;
            dateTimePicker9.Enabled = true;
        }

        /// <summary>
        /// Empty handler: typing in textBox1 runs nothing here.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
  
        }

        /// <summary>
        /// Calls form1_Load directly, passing this menu item's sender and arguments.
        /// </summary>
        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            form1_Load(sender, e);
        }

        /// <summary>
        /// Forwards to the device tree rebuild with the same sender and arguments.
        /// </summary>
        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click( sender,  e);
        }

        /// <summary>
        /// Forwards to editPDUConfigToolStripMenuItem_Click with the same sender and arguments.
        /// </summary>
        private void dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editPDUConfigToolStripMenuItem_Click(sender,e);
        }

        /// <summary>
        /// Empty handler: e.Cancel is left unchanged, so the menu opens as usual.
        /// </summary>
        private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
        {

        }


    }
}
