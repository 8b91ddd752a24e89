/*
 * Reloads the history grid or the events grid whenever the user switches tabs, reading which
 * group, unit or outlet to show from the form fields level, groupname, deviceid and lv3name, which
 * must already hold the current selection. For each row of the databaseinfo configuration table in
 * the local Access file, it either queries a configured MySQL or SQL Server database or falls back
 * to the Access file itself. It then binds the result to dataGridView4 or dataGridView5 and
 * applies fixed headers and widths by column index. Remote failures get a Yes/No prompt that can
 * open the databassetting window or close the form. Failures in the configuration read or the
 * local branches end at an outer catch that shows only the message.
 */
using SnmpSharpNet;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using MySql.Data.MySqlClient;
using System.ServiceProcess;
namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {

        /// <summary>
        /// Runs on the UI thread each time the selected tab changes, so every configuration read
        /// and data query below blocks the form until it returns. It returns nothing. Its only
        /// effects are on page, countoage, label32, and the contents and column layout of
        /// dataGridView4 or dataGridView5, plus the prompt or settings window when a remote load
        /// fails.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The paging fields are reset to "1" on every tab change, so any listing opened here
            // always starts from its first page.
            page.Text= "1";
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
                        // The label is set before any query runs, so it shows the new group name
                        // even when the load below fails or databaseinfo has no rows.
                        label32.Text = "Hotname:         " + groupname;
                        // This connection only serves the configuration reader. It stays open
                        // together with that reader for the whole while loop, and each branch
                        // below opens its own connection for the actual data.
                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
                            // A missing or locked C:\pdu.mdb fails here, inside the try, and the catch
                            // below shows it. The Jet 4.0 provider only loads in a 32-bit process.
                            dbCon.Open();
                            // A bare command bound to dbCon. The configuration query is the only
                            // statement ever run on this connection.
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = dbCon;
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
                                        // This inner try keeps a remote failure local to the
                                        // current configuration row, so after the prompt the while
                                        // loop goes on to the next row instead of jumping to the
                                        // outer catch. For example, rows (flag "1", mysql, server
                                        // down) then (flag "0") show the prompt once and still
                                        // fill the grid from the Access file.
                                        try
                                        {
                                            // The connection string is built by plain
                                            // concatenation, so a ';' inside any stored field
                                            // splits it into extra keywords.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            // The command is created from the connection before
                                            // Open, so it is already bound to it. Its text and
                                            // parameters are filled in only after the connection
                                            // is open.
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            // One of the two branches below always reassigns
                                            // output, so the empty start value is never executed.
                                            string output = "";
                                            // "All Device" is a reserved name meaning every group.
                                            // It takes no parameter and has no ORDER BY, so rows
                                            // come back in whatever order the server returns them.
                                            if (groupname == "All Device")
                                            {
                                                // This text has no marker, so no parameter is added
                                                // on this path and the command's parameter list
                                                // stays empty.
                                                output = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                output = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                                // The group name is bound as a value rather than
                                                // spliced into the text, so quotes in a name do not
                                                // change the query. A name such as "Rack A" returns
                                                // only that group's rows, newest grouptime first.
                                                cmdMYSQL.Parameters.AddWithValue("@groupname", groupname ?? "");
                                            }
                                            // The text is set after the parameter is added. Only
                                            // the final pair matters, because the command runs
                                            // inside Fill.
                                            cmdMYSQL.CommandText = output;

                                            //指定存取哪個資料庫的資料
                                            MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            // The connection was opened explicitly, so Fill leaves
                                            // it open, and on the success path this Close is what
                                            // releases it.
                                            dbConMYSQL.Close();
                                            // Binding a new table replaces whatever the grid
                                            // showed before. The columns now come from this
                                            // result, so the header and width settings below are
                                            // needed after every bind.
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
                                            // The exception text runs straight into the question
                                            // with no separator. Only Yes and No are offered, so
                                            // exactly one of the two checks below matches.
                                            result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                // Yes opens the settings window without waiting for
                                                // it, so the new settings only take effect the next
                                                // time this tab is selected.
                                                databassetting set = new databassetting();
                                                // TopLevel makes the settings window stand on its
                                                // own rather than sit inside this form as a child
                                                // control.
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
                                        // The SQL Server branch repeats the MySQL branch step for
                                        // step, so the two must be changed together to keep the
                                        // grid layout the same for either engine.
                                        try
                                        {
                                            // This uses the same concatenated fields as the MySQL
                                            // branch, so the stored server, database, user and
                                            // password must also suit SQL Server's
                                            // connection-string keywords.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            SqlConnection dbConMYSQL = new SqlConnection(constring);
                                            SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            // Open sits inside the inner try, so an unreachable or
                                            // refused SQL Server gets the same Yes/No prompt as a
                                            // failed MySQL connection.
                                            dbConMYSQL.Open();

                                            string output = "";
                                            // The reserved name is matched with case-sensitive
                                            // string equality, so "all device" counts as an
                                            // ordinary group name and is queried with a parameter.
                                            if (groupname == "All Device")
                                            {
                                                output = "Select * from groupinfo";
                                            }
                                            else
                                            {
                                                output = "Select * from groupinfo where groupname= @groupname ORDER BY grouptime DESC";
                                                // SqlClient binds @groupname by name to the marker
                                                // in the text above, and a null groupname again
                                                // becomes an empty string.
                                                cmdMYSQL.Parameters.AddWithValue("@groupname", groupname ?? "");
                                            }
                                            cmdMYSQL.CommandText = output;

                                            //指定存取哪個資料庫的資料
                                            SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            // The grid gets the same three-column layout as on the
                                            // MySQL path, so the user sees no difference between
                                            // the engines.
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
                                            // The prompt and its two outcomes are identical to the
                                            // MySQL branch, including a non-modal settings window
                                            // on Yes.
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
                                    // No inner try guards this branch. An Access failure here
                                    // leaves the while loop for the outer catch, so any later
                                    // configuration rows are not processed.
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
                                    // The command is built from the chosen text and bound to conn
                                    // before conn is opened. Binding does not need an open
                                    // connection.
                                    OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                    // This must mirror the condition above. Adding a parameter
                                    // when the query has no '?' would not match the command text.
                                    if (groupname != "All Device")
                                    {
                                        cmdACX.Parameters.AddWithValue("@groupname", groupname ?? "");
                                    }
                                    // Opening after the parameter is added is only a matter of
                                    // ordering, because the command executes later, inside Fill.
                                    conn.Open();
                                    // Text is set before Fill, which is the point at which the
                                    // command actually runs.
                                    cmdACX.CommandType = System.Data.CommandType.Text;
                                    OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                    // An unnamed table is used here, unlike the remote branches.
                                    // The table name plays no part in the grid layout.
                                    DataTable data = new DataTable();
                                    Oda.Fill(data);
                                    // conn was opened before Fill, so Fill leaves it open and this
                                    // explicit Close releases it.
                                    conn.Close();
                                    // A second unflagged configuration row runs this same query
                                    // again and rebinds the grid with the same result.
                                    this.dataGridView4.DataSource = data;
                            
                                    // These indexes assume that groupinfo in the Access file has
                                    // the same leading column order as the remote tables.
                                    this.dataGridView4.Columns[0].HeaderText = "Group Name";
                                    this.dataGridView4.Columns[1].HeaderText = "Time";
                                    this.dataGridView4.Columns[2].HeaderText = "Current";
                                    this.dataGridView4.Columns[0].Width = 293;
                                    this.dataGridView4.Columns[1].Width = 293;
                                    this.dataGridView4.Columns[2].Width = 294;
                            
                                }
                                
                        
                        
                            }
                            // Reached only when every configuration row finished without a local
                            // failure. Remote failures were already absorbed by the inner catch
                            // blocks.
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            // Errors from the configuration read and from the local Access
                            // branches land here with only the message text. The remote branches
                            // handle their own errors first.
                            dbCon.Close();
                            // Only the message is shown here, unlike the remote prompt, which
                            // shows the full exception and offers the settings window.
                            MessageBox.Show(ex.Message);
                        }

                    }
                    
                }

                // level "1" shows the readings of one unit, filtered by its id rather than by a
                // group name.
                if (level == "1")
                {
                    // A unit is identified by deviceid, which is bound to the ip column. An empty
                    // id loads nothing and leaves the grid as it was.
                    if (deviceid != "")
                    {
                        // In this view the label shows the unit id, not a group name.
                        label32.Text = "Hotname:         " + deviceid;
                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
                            dbCon.Open();
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = dbCon;
                            cmd.CommandText = "SELECT * FROM databaseinfo ";
                            // Each view reads the configuration table afresh. The same flag and
                            // engine rules as in the group view pick the data source for every
                            // row.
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
                                            // The string is built the same way as in the group
                                            // view, from columns 1 to 4 of the current
                                            // configuration row.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            dbConMYSQL.Open();

                                            // The seven selected columns match the seven headers
                                            // set below by position, with the newest reading
                                            // first.
                                            string output = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            // Unlike the group view, this query always carries a
                                            // parameter and has no "All Device" case. An id of
                                            // "All Device" is sent as an ordinary ip value.
                                            cmdMYSQL.CommandText = output;
                                            // A null deviceid passes the check above and is sent
                                            // here as an empty ip, which matches only rows whose
                                            // ip column is empty.
                                            cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");

                                            //指定存取哪個資料庫的資料
                                            MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            // The select list names seven columns, so after a
                                            // successful Fill indexes 0 to 6 below always exist.
                                            this.dataGridView4.DataSource = data;
                                            // Header order follows the select list: pdudate,
                                            // pducurrent, pduv, pdufreq, pdupf, pdutemp and
                                            // pduhumidity map to Date through Humidity.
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
                                            // A failure in connecting, querying or laying out the
                                            // grid gives the same Yes/No prompt as in the group
                                            // view.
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
                                            // As in the MySQL branch, the connection is opened
                                            // before the command text is set. Both steps are
                                            // inside the inner try.
                                            dbConMYSQL.Open();

                                            // The text is identical to the MySQL query, because
                                            // both providers accept a named @ip marker.
                                            string output ="Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @ip ORDER BY pdudate DESC";
                                            cmdMYSQL.CommandText = output;
                                            // As in every branch, a null deviceid becomes an empty
                                            // string before it is bound.
                                            cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                            //指定存取哪個資料庫的資料
                                            SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                            DataTable data = new DataTable("log");   //自訂DataTable名稱
                                            adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                            dbConMYSQL.Close();
                                            // This rebinds the same grid, so a later configuration
                                            // row overwrites what this SQL Server load showed.
                                            this.dataGridView4.DataSource = data;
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
                                        catch (Exception ex)
                                        {
                                            DialogResult result;
                                            // The prompt is the same as in every remote branch.
                                            // Yes leaves the form open, and the grid keeps
                                            // whatever it held before.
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
                                    // This is the same local file the configuration connection
                                    // already has open.
                                    string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    // The columns are the same as in the remote query, but a
                                    // positional marker replaces @ip.
                                    string output = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate DESC";

                                    //指定存取哪個資料庫的資料
                                    OleDbConnection conn = new OleDbConnection(constring);
                                    OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                    // This is the only '?' in this query, so the unit id fills it
                                    // regardless of the "@ip" name.
                                    cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                    // The connection opens only after the single parameter is in
                                    // place. The query itself runs inside Fill.
                                    conn.Open();
                                    cmdACX.CommandType = System.Data.CommandType.Text;
                                    OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                    DataTable data = new DataTable();
                                    // This fill has no inner handler. If it fails, the loop stops
                                    // at the outer catch, which shows only the message.
                                    Oda.Fill(data);
                                    conn.Close();
                                    // Rebinding here replaces any grid content left by an earlier
                                    // configuration row.
                                    this.dataGridView4.DataSource = data;
                                   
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
                            // Reached only when the loop ran to completion. A local failure skips
                            // this and goes to the outer catch.
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            // The outer catch of the unit view behaves like the group view's: it
                            // closes the configuration connection and shows only the message.
                            dbCon.Close();
                            MessageBox.Show(ex.Message);
                        }

                    }
                }

                // level "2" shows one outlet: rows of pduinfo2 that match both the unit's ip and
                // the outlet name held in lv3name.
                if (level == "2")
                {
                    // The outlet view needs both deviceid and lv3name. Only deviceid is checked,
                    // so a null lv3name is sent as "" and matches only rows with an empty pduname.
                    if (deviceid != "")
                    {
                        // The label shows the unit id even in the outlet view. lv3name is never
                        // displayed there.
                        label32.Text = "Hotname:         " + deviceid;

                        OleDbConnection dbCon = new OleDbConnection();
                        dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        try
                        {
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
                                if (reader[5].ToString() == "1")
                                {
                                    if (reader[0].ToString() == "mysql")
                                    {
                                        try
                                        {
                                            // The string is built the same way as in the other
                                            // views, from the current configuration row.
                                            string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                            MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                            MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                            // The connection is opened before pduadd is called, so
                                            // whatever time pduadd takes is spent with this
                                            // connection held open.
                                            dbConMYSQL.Open();
                                            //如果是舊的設備要秀的欄位不一樣
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                // The parameters are named here, so the order in
                                                // which they are added does not matter for MySQL or
                                                // SQL Server. It does matter in the Access branch.
                                                string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                // A null lv3name is bound as an empty outlet name,
                                                // so only rows with an empty pduname can match.
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                // This rebinds the shared history grid, so the
                                                // outlet listing replaces any group or unit listing
                                                // shown before.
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
                                                // Only three columns are selected on this path, so
                                                // the grid below must use the three-column layout.
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                MySqlDataAdapter adp = new MySqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                // With three columns, only indexes 0 to 2 are set.
                                                // Their widths match the group view's 293, 293 and
                                                // 294.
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
                                            // A failure in the pduadd call, the connection or the
                                            // query all end up in this prompt.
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
                                            // Like the MySQL branch, this one opens the connection
                                            // first and then lets the pduadd result choose the
                                            // query.
                                            dbConMYSQL.Open();

                                            //如果是舊的設備要秀的欄位不一樣
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                // The text is identical to the MySQL seven-column
                                                // query, so both engines must have the same pduinfo2
                                                // column names.
                                                string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                // The seven headers map in select-list order:
                                                // pduname to Name, pdutime to Time, pdukw to Kw,
                                                // pdukwh to Kwh, pduv to V, pdua to A and pdupf to
                                                // PF.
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
                                                // The same three-column fallback as on MySQL, with
                                                // the same pduinfo2 spelling requirement.
                                                string output = "Select pduname,pdutime,curent from pduinfo2 where ip= @ip AND pduname=@pduname ORDER BY pdutime DESC";
                                                cmdMYSQL.CommandText = output;
                                                cmdMYSQL.Parameters.AddWithValue("@ip", deviceid ?? "");
                                                cmdMYSQL.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                                //指定存取哪個資料庫的資料
                                                SqlDataAdapter adp = new SqlDataAdapter(cmdMYSQL);
                                                DataTable data = new DataTable("log");   //自訂DataTable名稱
                                                adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                                dbConMYSQL.Close();
                                                // This rebinds the grid with the three-column
                                                // result, replacing the previous layout.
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
                                            // The prompt and its outcomes are the same as in the
                                            // other remote branches.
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
                                    // No inner try guards this branch. An exception from pduadd or
                                    // from the Access query ends the loop at the outer catch.
                                    string constring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    // This check is made once per local configuration row. Its
                                    // result picks both the query and the header layout, which
                                    // must stay in step.
                                    if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                    {
                                        // The two positional markers are filled by the two
                                        // AddWithValue calls below, in the order they are added.
                                        string output = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? ORDER BY pdutime DESC";
                                        //指定存取哪個資料庫的資料
                                        OleDbConnection conn = new OleDbConnection(constring);
                                        OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                        // ip must be added before pduname, because the two '?'
                                        // markers are bound strictly in that order.
                                        cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                        cmdACX.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                        conn.Open();
                                        cmdACX.CommandType = System.Data.CommandType.Text;
                                        OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                        // Each local load fills a fresh table, so nothing carries
                                        // over from an earlier configuration row.
                                        DataTable data = new DataTable();
                                        Oda.Fill(data);
                                        conn.Close();
                                        // Rebinding happens before the headers are set, because
                                        // the column indexes only exist once this table is bound.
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
                                        // The three-column local query also uses two positional
                                        // markers, filled in ip, pduname order.
                                        string output = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? ORDER BY pdutime DESC";
                                        //指定存取哪個資料庫的資料
                                        OleDbConnection conn = new OleDbConnection(constring);
                                        OleDbCommand cmdACX = new OleDbCommand(output, conn);
                                        // The same order rule holds here: ip first, then pduname.
                                        // Swapping the two lines would bind the outlet name to ip.
                                        cmdACX.Parameters.AddWithValue("@ip", deviceid ?? "");
                                        cmdACX.Parameters.AddWithValue("@pduname", lv3name ?? "");
                                        conn.Open();
                                        cmdACX.CommandType = System.Data.CommandType.Text;
                                        OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                                        DataTable data = new DataTable();
                                        Oda.Fill(data);
                                        conn.Close();
                                        // This rebinds the grid with three columns, so only
                                        // indexes 0 to 2 are configured below.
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
                            // Reached only when every configuration row was handled without a
                            // local failure.
                            reader.Close();
                            dbCon.Close();

                        }
                        catch (Exception ex)
                        {
                            // As in the other history views, the configuration connection is
                            // closed and the message text is shown.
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
                // The events tab ignores level, groupname and deviceid and leaves label32
                // unchanged. Only the configuration rows decide what is loaded.
                OleDbConnection dbCon = new OleDbConnection();
                dbCon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                try
                {
                    dbCon.Open();
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = dbCon;
                    // The same configuration table drives this tab, read by the same column
                    // positions as in the history views.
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
                        // The same source choice applies: a flag of exactly "1" selects a remote
                        // server, and any other value selects the local file.
                        if (reader[5].ToString() == "1")
                        {
                            if (reader[0].ToString() == "mysql")
                            {
                                try
                                {
                                    // The string is built the same way as in the history views.
                                    string constring = "server="+reader[1].ToString()+";uid="+reader[3].ToString()+";pwd="+reader[4].ToString()+";database="+reader[2].ToString();
                                    MySqlConnection dbConMYSQL = new MySqlConnection(constring);
                                    MySqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                    // The connection is opened explicitly, so the adapter below
                                    // finds it already open and leaves it open.
                                    dbConMYSQL.Open();

                                    // There are no parameters, so every event is returned, newest
                                    // eventtime first. The four named columns are exactly the four
                                    // indexes used below.
                                    string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                                    //指定存取哪個資料庫的資料
                                    MySqlDataAdapter adp = new MySqlDataAdapter(output, dbConMYSQL);
                                    // The adapter here is built from the query text and the
                                    // connection, so the command created above is never given
                                    // text.
                                    DataTable data = new DataTable("log");   //自訂DataTable名稱
                                    adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                    dbConMYSQL.Close();
                                    // This binds to dataGridView5, so the history grid keeps its
                                    // own content.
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
                                    // The events tab uses the same prompt and outcomes as the
                                    // history views.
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
                                    // The events query goes to SQL Server through the same
                                    // concatenated connection string.
                                    SqlConnection dbConMYSQL = new SqlConnection(constring);
                                    SqlCommand cmdMYSQL = dbConMYSQL.CreateCommand();
                                    dbConMYSQL.Open();

                                    // The text is the same as for MySQL, so both engines need an
                                    // events table with these four column names.
                                    string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                                    //指定存取哪個資料庫的資料
                                    SqlDataAdapter adp = new SqlDataAdapter(output, dbConMYSQL);
                                    // The adapter again takes the text and connection directly,
                                    // and the command created above stays unused in this path.
                                    DataTable data = new DataTable("log");   //自訂DataTable名稱
                                    adp.Fill(data);    //SqlDataAdapter中的Fill方法，用於填滿DataTable的表格
                                    dbConMYSQL.Close();
                                    // This rebinds dataGridView5 and replaces events shown by any
                                    // earlier configuration row.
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
                                    // The prompt is the same as in the other remote branches.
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
                            // The local query has the same four columns and ordering as the remote
                            // one.
                            string output = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";

                            //指定存取哪個資料庫的資料
                            OleDbConnection conn = new OleDbConnection(constring);
                            // Unlike the history views, no parameters are added. The command runs
                            // with the query text alone.
                            OleDbCommand cmdACX = new OleDbCommand(output, conn);
                            // The second connection to the local file is opened while the
                            // configuration reader still holds the first.
                            conn.Open();
                            cmdACX.CommandType = System.Data.CommandType.Text;
                            OleDbDataAdapter Oda = new OleDbDataAdapter(cmdACX);
                            DataTable data = new DataTable();
                            // This fill has no inner handler. If it fails, the loop stops and the
                            // outer catch shows only the message.
                            Oda.Fill(data);
                            conn.Close();
                            // The events grid is rebound, so the header and width settings below
                            // are applied to the new columns.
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
                    // Reached only after every configuration row loaded without a local failure.
                    reader.Close();
                    dbCon.Close();


                }
                catch (Exception ex)
                {
                    // The events tab's outer catch closes the configuration connection and shows
                    // only the message, like the history views.
                    dbCon.Close();
                    MessageBox.Show(ex.Message);
                }


            }
            
        }

    }
}
