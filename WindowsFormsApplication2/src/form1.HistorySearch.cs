/*
 * Fills dataGridView4 with logged readings for the current tree level, using the form fields
 * level, groupname, deviceid and lv3name together with the date controls. For each level the
 * handler first reads every row of databaseinfo from the local Access file. For each row it then
 * either logs in to a MySQL or SQL Server instance using that row's columns, or queries the same
 * Access file directly. The date filter comes from radioButton5: when checked it is one month from
 * dateTimePicker7, and otherwise it is a day range from dateTimePicker5 to dateTimePicker6. Each
 * successful query replaces the grid's DataSource, and at level 2 the result of pduadd chooses a
 * seven-column or a three-column layout, which is then labelled by position. A failure against an
 * external server offers to open the databassetting form or to close this form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SnmpSharpNet;
using System.IO.Ports;
using System.Windows.Forms.DataVisualization.Charting;
using System.Management;
using System.ServiceProcess;
using MySql.Data.MySqlClient;
namespace WindowsFormsApplication2
{
     public partial class form1 : Form
    {
        #region getSQL
        /// <summary>
        /// Fills dataGridView4 with logged readings for the selected tree level: level "0" is a
        /// device group (groupinfo), level "1" is one unit by IP (pduinfo), and level "2" is one
        /// outlet of a unit (pduinfo2). Each level first reads the databaseinfo table from the
        /// local Access file to decide which database holds the readings.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)
        {
            
            // StartDateTime holds either a two-digit month ("MM") or a day ("yyyy/MM/dd"),
            // depending on radioButton5. It is formatted again in every branch, so a value from
            // one branch never carries into another.
            string StartDateTime = "";
            // EndDateTime is assigned only in range mode. In month mode it keeps whatever an
            // earlier branch of the same click left in it, but no month query reads it, so that
            // leftover value never reaches the SQL.
            string EndDateTime = "";
            // Level "0" runs only when a group is selected. An empty groupname skips the whole
            // block and leaves the grid as it was.
            if(level=="0")
            {
                // groupname is a form field that this handler only reads. Apart from a real group
                // name it may hold the reserved text "All Device", which each branch below handles
                // with a query that has no group filter.
                if (groupname != "")
                {
                    // This connection is used only to read databaseinfo. It stays open, together
                    // with its reader, while every row's queries run. It is closed after the loop,
                    // or in the outer catch if an exception escapes.
                    OleDbConnection objConnection = new OleDbConnection();
                    // The Jet 4.0 OLE DB provider opens .mdb files. The path is absolute, so the
                    // file must exist at the root of drive C before any level can show data.
                    objConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                    // This try covers the settings read and every local Access query. The
                    // external-server queries have their own inner try blocks, so their failures
                    // are handled there and never reach this outer catch.
                    try
                    {
                        // A C:\pdu.mdb that cannot be opened fails here, and the MessageBox in the catch
                        // below shows it.
                        objConnection.Open();


                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = objConnection;
                        // SELECT * returns the columns in table order, which is what lets the loop
                        // below read them by index 0 to 5. databaseinfo needs at least six
                        // columns, or reader[5] throws and the outer catch shows the message.
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        // The reader stays open for the whole loop. The local Access queries
                        // inside the loop therefore open their own new connection (myDB) rather
                        // than reuse this one.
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
                                    // The connection is declared before the try so the catch can
                                    // reach it and close it, whether the failure came before or
                                    // after Open.
                                    MySqlConnection msconn = new MySqlConnection();
                                    // Any failure in this block is handled by the catch below,
                                    // from opening the server to binding the grid. Execution then
                                    // continues with the next databaseinfo row.
                                    try
                                    {
                                        // The connection string is built from databaseinfo columns
                                        // 1 (server), 2 (database), 3 (uid) and 4 (pwd). The
                                        // reader's column order must stay in that layout.
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        MySqlCommand cmdd = msconn.CreateCommand();
                                        // Opening before the adapter is built means an unreachable
                                        // server or a rejected login fails before any SQL text is
                                        // prepared. The adapter then finds the connection already
                                        // open and leaves it open for the explicit Close after
                                        // Fill.
                                        msconn.Open();
                                        // SelectCmd starts empty, and each of the four group and
                                        // date cases below assigns it, so the adapter always
                                        // receives one complete statement.
                                        string SelectCmd = "";
                                        // "All Device" is a reserved group name that means no
                                        // groupname filter, so every group's rows are returned.
                                        if (groupname == "All Device")
                                        {


                                            // The two range pickers are read independently. A
                                            // start date later than the end date gives a BETWEEN
                                            // with its bounds reversed, which matches no rows, so
                                            // the grid shows an empty table.
                                            if (radioButton5.Checked)
                                            {

                                                // "MM" gives two digits, for example "03". After
                                                // concatenation the filter reads month(grouptime)
                                                // =03, which the server parses as the number 3. Only
                                                // the month is compared, so rows from that month in
                                                // any year match.
                                                StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                // ORDER BY grouptime DESC puts the newest reading in
                                                // the first grid row. The same ordering is used in
                                                // every query of this handler, each on its own
                                                // table's time column.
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
                                                // In a .NET format string, "/" stands for the
                                                // current culture's date separator. The quoted text
                                                // therefore carries whatever separator that culture
                                                // uses, and the server has to read that text as a
                                                // date to compare it with grouptime.
                                                SelectCmd = "Select * from groupinfo where  grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                            }


                                        }
                                        else
                                        {
                                            // For a named group the same two date modes apply, but
                                            // the group name is passed as a bound parameter
                                            // instead of being joined into the SQL text.
                                            if (radioButton5.Checked)
                                            {

                                                StartDateTime = dateTimePicker7.Value.ToString("MM");
                                                // Only the group filter is bound. The month digits
                                                // are still joined into the text, so the statement
                                                // differs for each chosen month.
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND month(grouptime) =" + StartDateTime + " ORDER BY grouptime DESC";
                                            }
                                            else
                                            {
                                                 StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                 EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                // This range keeps the one-day widening of the end
                                                // date used by the All Device range, so both group
                                                // cases cover the same days for the same picks.
                                                SelectCmd = "Select * from groupinfo where groupname= @groupname AND grouptime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY grouptime DESC";
                                            }

                                        }
                                        // The @groupname parameter is added even when the "All
                                        // Device" text has no @groupname placeholder. In that case
                                        // the text has nothing to bind it to.
                                        MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                        msda.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                        // "log" is only the DataTable's own name. The grid binds
                                        // to the table object itself, so this name never appears
                                        // in the display.
                                        DataTable my = new DataTable("log");
                                        // Fill adds one column for each selected field and one row
                                        // for each result row. With no matching rows the table
                                        // still gets its columns, so the grid shows headers with
                                        // no rows.
                                        msda.Fill(my);
                                        // The connection is closed before binding because the grid
                                        // reads from the filled DataTable in memory, not from the
                                        // connection.
                                        msconn.Close();
                                        // This assignment replaces whatever an earlier
                                        // databaseinfo row, or an earlier click, had bound to the
                                        // grid.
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
                                        // The dialog offers only Yes and No, so exactly one of the
                                        // two following branches runs.
                                        if (result == DialogResult.Yes)
                                        {
                                            // A new databassetting instance is created on every
                                            // Yes. Several failing rows in one click can therefore
                                            // open several settings windows.
                                            databassetting databass = new databassetting();
                                            // With TopLevel set to true, the settings form is its
                                            // own window and is not hosted as a child control of
                                            // this form.
                                            databass.TopLevel = true;
                                            // Show returns at once. This handler goes on to the
                                            // next databaseinfo row while the settings window
                                            // stays open.
                                            databass.Show();
                                        }
                                        if (result == DialogResult.No)
                                        {
                                            // This farewell box is modal, so the user acknowledges
                                            // it before this form is asked to close.
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // The SQL Server path follows the MySQL path step for step
                                    // using the SqlClient types. The connection string uses the
                                    // same key names, and SqlClient accepts server, uid, pwd and
                                    // database as keys.
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        // No integrated-security key is given. The login therefore
                                        // uses SQL Server authentication with the user and
                                        // password from columns 3 and 4.
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        // An unreachable instance or a rejected login fails here,
                                        // before any query text is built, and goes straight to the
                                        // catch for this row.
                                        msconn.Open();
                                        
                                        string SelectCmd = "";
                                        // The four query shapes are the same as in the MySQL
                                        // branch. month() and BETWEEN are both valid in SQL
                                        // Server, so the same text runs unchanged.
                                        if (groupname == "All Device")
                                        {


                                             if (radioButton5.Checked)
                                             {
                                                 StartDateTime = dateTimePicker7.Value.ToString("MM");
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

                                        // The adapter receives the SQL text and the connection
                                        // that is already open. Fill leaves that connection open,
                                        // which is why it is closed explicitly two lines later.
                                        SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                        dateadp.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                        DataTable my = new DataTable("log");
                                        dateadp.Fill(my);
                                        msconn.Close();
                                        // The result is bound only after a successful Fill. A
                                        // failure before this point leaves the grid showing its
                                        // earlier contents.
                                        dataGridView4.DataSource = my;
                                    }

                                    catch (Exception ex)
                                    {
                                        // This catch offers the same recovery prompt as the MySQL
                                        // branch: show the exception text, then open the settings
                                        // form or close this form.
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
                                // The local path involves no server login. A failure here skips
                                // the inner recovery prompt and reaches the outer catch, which
                                // shows only ex.Message.
                                string SelectCmd = "";
                                if (groupname == "All Device")
                                {


                                     if (radioButton5.Checked)
                                     {
                                         StartDateTime = dateTimePicker7.Value.ToString("MM");
                                         // Jet also provides a month() function, so the same month
                                         // filter works against the .mdb file.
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
                                
                                // Each local query opens a fresh connection to the Access file.
                                // objConnection cannot be reused because it is still busy with the
                                // open databaseinfo reader.
                                OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                // The "All Device" texts contain no "?", so no parameter is added
                                // for them. Adding one anyway would leave a value with no
                                // placeholder.
                                if (groupname != "All Device")
                                {
                                    myCommand.Parameters.AddWithValue("?", groupname);
                                }
                                // The connection is opened before Fill. Because it is already
                                // open, the adapter leaves it open afterward, and it is closed after the Fill.
                                myDB.Open();
                                // Text is also the default CommandType, so this line restates the
                                // default and does not change the query.
                                myCommand.CommandType = CommandType.Text;
                                // The adapter wraps the prepared command, parameter included,
                                // instead of building a new command from the SQL text.
                                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                DataTable WsTable = new DataTable();
                                myDataAdapter.Fill(WsTable);
                                // The closing that the adapter does not do for an already open
                                // connection is done here.
                                myDB.Close();

                                // The grid is bound after the connection is closed, because the
                                // filled DataTable holds all the rows.
                                dataGridView4.DataSource = WsTable;
                            }

                        }
                        // The reader is closed before its connection. If an exception leaves the
                        // try, neither line runs, and only the connection is closed in the catch
                        // below.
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
                // deviceid is a form field that is read here, not set. At this level it is
                // compared with the ip column of pduinfo.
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
                        // This is the same databaseinfo lookup as at level 0, run again. Each
                        // level therefore chooses its database afresh on every click.
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader reader = objCommand.ExecuteReader();

                        DataTable objTable = new DataTable();

                        for (int f = 0; f < reader.FieldCount; f++)
                        {

                            string name = reader.GetName(f);
                            objTable.Columns.Add(name);
                        }


                        // As at level 0, each databaseinfo row runs one query, and the grid keeps
                        // the result of the last row that succeeds.
                        while (reader.Read())
                        {
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {
                                    MySqlConnection msconn = new MySqlConnection();
                                    try
                                    {
                                        // The connection string is built in the same way as at
                                        // level 0, from columns 1 to 4 of the current databaseinfo
                                        // row.
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        MySqlCommand cmdd = msconn.CreateCommand();
                                        msconn.Open();
                                        string SelectCmd = "";
                                        // Level 1 has no "All Device" case. Every query here
                                        // filters on the single ip held in deviceid.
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
                                            // pdudate is the time column of pduinfo. As at level
                                            // 0, the end of the range is widened by one day so
                                            // that readings taken during the last picked day are
                                            // included.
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
                                        // No headers or widths are set at this level. The grid
                                        // regenerates its columns from the seven selected names.
                                        dataGridView4.DataSource = my;
                                    }
                                    catch (Exception ex)
                                    {
                                        msconn.Close();
                                        // This is the same recovery prompt as at level 0. Yes
                                        // opens the settings form and No closes this form after
                                        // the farewell box.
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
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        // The SQL Server login opens here. A failure goes to this
                                        // row's catch, and the loop continues with the next
                                        // databaseinfo row.
                                        msconn.Open();
                                    

                                        string SelectCmd = "";
                                        if (radioButton5.Checked)
                                        {
                                            StartDateTime = dateTimePicker7.Value.ToString("MM");
                                            // The text is the same as the MySQL month query, with
                                            // @ip bound from deviceid below.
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
                                        // The grid shows the SQL Server result. It keeps the seven
                                        // raw column names, just as in the MySQL branch.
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
                                // This is the local Access fallback for level 1. It is used for
                                // any databaseinfo row whose column 5 is not exactly "1".
                                string DBConnectString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                string SelectCmd = "";
                                if (radioButton5.Checked)
                                {
                                    StartDateTime = dateTimePicker7.Value.ToString("MM");
                                    // The ip filter uses the positional "?" placeholder, because
                                    // OleDb does not bind parameters by name.
                                    SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND month(pdudate) =" + StartDateTime + " ORDER BY pdudate DESC";
                                }
                                else
                                {
                                    StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                    EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                    SelectCmd = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND pdudate BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdudate DESC";
                                }
                                OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                // Exactly one "?" appears in the pduinfo texts, and deviceid fills
                                // it.
                                myCommand.Parameters.AddWithValue("?", deviceid);
                                // The connection is opened before Fill, so the adapter leaves it
                                // open until the Close after Fill.
                                myDB.Open();
                                myCommand.CommandType = CommandType.Text;
                                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                DataTable WsTable = new DataTable();
                                myDataAdapter.Fill(WsTable);
                                myDB.Close();

                                // The result is bound after the local connection is closed. A
                                // later row in the loop can still replace it.
                                dataGridView4.DataSource = WsTable;
                            }
                        }
                        // The settings reader and its connection are released only after every
                        // databaseinfo row has been processed.
                        reader.Close();
                        objConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        objConnection.Close();
                        // Only the exception message is shown here. This covers the settings read
                        // and the local queries, with no offer to change the database settings.
                        MessageBox.Show(ex.Message);
                    }

                }
            }
            // Level 2 narrows the query to one name within one unit. deviceid is matched against
            // ip, and lv3name against pduname in pduinfo2.
            if (level == "2")
            {
                // Only deviceid is checked before running. lv3name is bound as it stands, with no
                // test of its own.
                if (deviceid != "")
                {
                    // The label is set before any database work, so it shows the new deviceid even
                    // if the query below fails.
                    label32.Text = "Hotname:         " + deviceid;
                    // From here to the layout check, level 2 follows the same sequence as levels 0
                    // and 1.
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
                                        // The server connection is opened before pduadd is called.
                                        // A failed Open therefore goes to the catch without
                                        // calling pduadd for this row.
                                        msconn.Open();
                                        // The pduadd result for this OID selects the layout. Any
                                        // answer other than "N/A" gives the seven-column power
                                        // layout (kW, kWh, V, A, PF). "N/A" gives the three-column
                                        // current-only layout. The check runs once per
                                        // databaseinfo row, after the server connection is already
                                        // open.
                                        if(pduadd(".1.3.6.1.4.1.17420.2.2.9.1",deviceid)!="N/A")
                                        {
                                        // This is the seven-column layout, reading the pdukw,
                                        // pdukwh, pduv, pdua and pdupf fields with the name and
                                        // time.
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
                                         // pdutime is the time column of pduinfo2. The range uses
                                         // the same widened end as the other levels.
                                         SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                     }

                                        // Both @ip and @pduname appear in both SQL texts, so each
                                        // value added below has a placeholder to bind to.
                                        MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                        msda.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                        // lv3name is read when the query is built, so the name
                                        // selected before the click is the one that is queried.
                                        msda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                        DataTable my = new DataTable("log");
                                        msda.Fill(my);
                                        msconn.Close();
                                        // Binding regenerates the grid's columns from the new
                                        // table. This is why headers and widths are set again
                                        // after every bind, and why they are not kept from an
                                        // earlier result.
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
                                            // This is the current-only layout. It reads just the
                                            // name, the time and the curent column.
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

                                            MySqlDataAdapter msda = new MySqlDataAdapter(SelectCmd, msconn);
                                            msda.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                            msda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            DataTable my = new DataTable("log");
                                            // Fill runs with the connection already open. The
                                            // Close on the next line releases it.
                                            msda.Fill(my);
                                            msconn.Close();
                                            // After this bind the grid has three columns, so only
                                            // indexes 0 to 2 are touched below.
                                            dataGridView4.DataSource = my;
                                            // Column 2 holds the curent field and is shown under
                                            // the header Current.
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
                                        // The catch is the same as in the other server branches.
                                        // It also handles failures in pduadd and in the header and
                                        // width settings for this row.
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
                                    // This is the SQL Server version of the level 2 query. The
                                    // layout choice, the columns and the parameters match the
                                    // MySQL branch.
                                    SqlConnection msconn = new SqlConnection();
                                    try
                                    {
                                        string connectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";
                                        msconn.ConnectionString = connectionString;
                                        SqlCommand cmdd = msconn.CreateCommand();
                                        // pduadd runs only after this Open succeeds. An
                                        // unreachable instance skips the layout check for this row
                                        // and shows the recovery prompt.
                                        msconn.Open();
                                        // month holds only the "MM" text for the month query.
                                        string month = "";
                                        
                                            // The result is compared only with the text "N/A". Any
                                            // other value, including an empty one, selects the
                                            // seven-column layout.
                                            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                                            {
                                                string SelectCmd = "";
                                                if (radioButton5.Checked)
                                                {
                                                    // This value feeds month(pdutime) directly, for
                                                    // example "07" compares as 7.
                                                    month = dateTimePicker7.Value.ToString("MM");
                                                    // The month is joined as text, for example "07",
                                                    // which month(pdutime) compares as the number 7.
                                                    SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND month(pdutime) =" + month + " ORDER BY pdutime DESC";
                                                }
                                                else
                                                {
                                                    // The range branch uses StartDateTime and
                                                    // EndDateTime, while the month branch above uses
                                                    // month. The two never share a value within this
                                                    // branch.
                                                    StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                                    EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                                    SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= @ip AND pduname=@pduname AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                                }

                                                SqlDataAdapter dateadp = new SqlDataAdapter(SelectCmd, msconn);
                                                // @ip comes from deviceid and @pduname from lv3name,
                                                // which is the same binding as in the MySQL branch.
                                                dateadp.SelectCommand.Parameters.AddWithValue("@ip", deviceid);
                                                dateadp.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                                DataTable my = new DataTable("log");
                                                dateadp.Fill(my);
                                                msconn.Close();
                                                // Binding regenerates seven columns. The fixed
                                                // headers that follow depend on the SELECT order
                                                // pduname, pdutime, pdukw, pdukwh, pduv, pdua,
                                                // pdupf.
                                                dataGridView4.DataSource = my;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Kw";
                                                dataGridView4.Columns[3].HeaderText = "Kwh";
                                                dataGridView4.Columns[4].HeaderText = "V";
                                                dataGridView4.Columns[5].HeaderText = "A";
                                                dataGridView4.Columns[6].HeaderText = "PF";
                                                // These widths use the same plan as the MySQL power
                                                // layout and add up to 880.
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
                                                    // This is the current-only text. The month is joined
                                                    // after both named placeholders.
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
                                                // After this bind there are three columns, so the
                                                // index-based settings below stop at column 2.
                                                dataGridView4.DataSource = my;
                                                dataGridView4.Columns[0].HeaderText = "Name";
                                                dataGridView4.Columns[1].HeaderText = "Time";
                                                dataGridView4.Columns[2].HeaderText = "Current";
                                                // These are the same three widths as the MySQL
                                                // current-only layout and add up to 880.
                                                dataGridView4.Columns[0].Width = 293;
                                                dataGridView4.Columns[1].Width = 293;
                                                dataGridView4.Columns[2].Width = 294;
                                            }
                                      
                                    }

                                    catch (Exception ex)
                                    {
                                        // On failure the connection is closed before the prompt,
                                        // so an open login is not left behind while the dialog
                                        // waits.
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
                                    // This is the seven-column local query, with two positional
                                    // placeholders.
                                    string SelectCmd = "";
                                    if (radioButton5.Checked)
                                    {
                                        StartDateTime = dateTimePicker7.Value.ToString("MM");
                                        // The month digits are joined after both "?" marks, so
                                        // they do not change the positions of the placeholders.
                                        SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                    }
                                    else
                                    {
                                        StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                        EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                        SelectCmd = "Select pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf from pduinfo2 where ip= ? AND pduname=? AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                    }
                                    // This is a separate connection to the Access file, opened
                                    // below, because objConnection is still busy with the
                                    // databaseinfo reader.
                                    OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                    OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                    // The positional order must match the text: deviceid fills the
                                    // first "?" (ip) and lv3name fills the second (pduname).
                                    // Swapping these two lines would swap the filters.
                                    myCommand.Parameters.AddWithValue("?", deviceid);
                                    myCommand.Parameters.AddWithValue("?", lv3name);
                                    // The connection opens after the parameters are added. The
                                    // order does not matter here, because binding happens when
                                    // Fill runs the command.
                                    myDB.Open();
                                    myCommand.CommandType = CommandType.Text;
                                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                    DataTable WsTable = new DataTable();
                                    // Fill runs the command with its two positional values and
                                    // leaves the already open connection open.
                                    myDataAdapter.Fill(WsTable);
                                    myDB.Close();

                                    // The grid is bound to the local result. The header and width
                                    // settings below assume the seven columns of this SELECT.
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
                                    // These widths use the same plan as the server branches and
                                    // add up to 880.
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
                                    // This is the current-only local query. It has the same two
                                    // placeholders as the power query but selects only three
                                    // columns.
                                    string SelectCmd = "";
                                    if (radioButton5.Checked)
                                    {
                                        StartDateTime = dateTimePicker7.Value.ToString("MM");
                                        // As in the power query, the month text follows the
                                        // placeholders, so ip and pduname keep positions one and
                                        // two.
                                        SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? AND month(pdutime) =" + StartDateTime + " ORDER BY pdutime DESC";
                                    }
                                    else
                                    {
                                        StartDateTime = dateTimePicker5.Value.ToString("yyyy/MM/dd");
                                        EndDateTime = dateTimePicker6.Value.AddDays(1).ToString("yyyy/MM/dd");
                                        SelectCmd = "Select pduname,pdutime,curent from pduinfo2 where ip= ? AND pduname=? AND pdutime BETWEEN '" + StartDateTime + "' AND '" + EndDateTime + "' ORDER BY pdutime DESC";
                                    }
                                    // A fresh connection for the current-only query, opened only
                                    // after the command and its parameters are set up.
                                    OleDbConnection myDB = new OleDbConnection(DBConnectString);
                                    OleDbCommand myCommand = new OleDbCommand(SelectCmd, myDB);
                                    // The order is the same as the power branch: ip first, then
                                    // pduname.
                                    myCommand.Parameters.AddWithValue("?", deviceid);
                                    myCommand.Parameters.AddWithValue("?", lv3name);
                                    // The connection is opened before Fill, as in the other local
                                    // queries, and closed explicitly afterward.
                                    myDB.Open();
                                    myCommand.CommandType = CommandType.Text;
                                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                                    DataTable WsTable = new DataTable();
                                    // With no matching rows the table still gets its three
                                    // columns, so the header and width settings below still find
                                    // indexes 0 to 2.
                                    myDataAdapter.Fill(WsTable);
                                    myDB.Close();

                                    // This bind replaces any earlier layout. The grid regenerates
                                    // three columns from the local result.
                                    dataGridView4.DataSource = WsTable;
                                    // These are the same three headers as in the server branches,
                                    // set by position after the bind.
                                    dataGridView4.Columns[0].HeaderText = "Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";
                                    // These are the same widths as in the server branches, 293 +
                                    // 293 + 294, which add up to 880.
                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;
                                }
                                
                            }
                        }
                        // The settings reader is closed only after the loop has processed every
                        // databaseinfo row.
                        reader.Close();
                        // This releases the Access connection that was used for the databaseinfo
                        // lookup at this level.
                        objConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        // Reached for failures outside the per-server try blocks, such as the
                        // databaseinfo read, pduadd, or a local Access query.
                        objConnection.Close();
                        // Only the message text is shown. The grid keeps whatever the last
                        // successful row bound before the failure.
                        MessageBox.Show(ex.Message);
                    }

                }
            }
        }
        #endregion
    }
}
