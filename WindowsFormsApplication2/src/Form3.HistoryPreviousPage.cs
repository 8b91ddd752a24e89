/*
 * Pages a history grid back by one page, reading its rows from whichever database the settings
 * point to. It first reads the databaseinfo table in the local Jet file C:\pdu.mdb, and the first
 * row decides the source: a MySQL or SQL Server database named in that row, or the Jet file
 * itself. The page number lives in the page text box and the page size in comboBox2. The handler
 * lowers the page, rebuilds the query for the new page, fills a DataTable, binds it to
 * dataGridView4 and sets fixed headers and widths. The fields level, groupname, deviceid and
 * lv3name, which this handler only reads, decide which table is paged. MySQL skips earlier pages
 * with LIMIT offset,count, while SQL Server and Jet use a NOT IN subquery over TOP.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Net.Mail;
using System.Data.OleDb;
using System.Data.SqlClient;


using System.Security.Cryptography;
using SnmpSharpNet;
namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {

        
        /// <summary>
        /// Moves the history grid back one page. The grid and page number change only when the page
        /// text is above 1 and a query path runs. The level "0" block and the level "1"/"2" block
        /// are separate if statements, but level holds one value, so at most one of them runs.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            // Set once for the whole handler. The queries below run synchronously inside this
            // click handler, so the wait cursor shows while they block.
            Cursor.Current = Cursors.WaitCursor; 
            // Level "0" pages through group totals in groupinfo. Level "1" pages through one
            // unit's readings in pduinfo, keyed by ip, level "2" through its outlet's pduinfo2 rows.
            if (level == "0")
            {
                // An empty groupname means no group is chosen, and level "0" then does nothing at
                // all.
                if (groupname != "")
                {
                    // The label is updated before any query, even when the page is already 1 and
                    // nothing else changes.
                    label32.Text = "Hotname:         " + groupname;


                    OleDbConnection DBConnection = new OleDbConnection();
                    DBConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";

                    // The settings table is always read from the local Jet file, even when the
                    // history is on a remote server. Open sits outside the try below, so a missing
                    // or locked file raises out of the handler and does not reach its message box.
                    DBConnection.Open();
                    try
                    {

                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Connection = DBConnection;
                        // Column positions are relied on below: 0 is the backend kind, 1 the
                        // server, 2 the database, 3 the user, 4 the password and 5 the flag.
                        cmd.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                        OleDbDataReader reader = cmd.ExecuteReader();
                        DataTable dbSchemaTable = new DataTable();
                        int FieldCount = reader.FieldCount;
                        for (int i = 0; i < FieldCount; i++)
                        {

                            string name = reader.GetName(i);
                            dbSchemaTable.Columns.Add(name);

                        }
                        // With no databaseinfo rows the loop body never runs, so the grid and page
                        // are left as they were.
                        while (reader.Read())
                        {
                            // Only databaseinfo rows whose sixth column is "1" select a remote
                            // server. Every other row falls through to the local Jet file. The
                            // active row sorts first, and the loop ends after the first row.
                            if (reader[5].ToString() == "1")
                            {
                                // The kind in column 0 is compared exactly. A flagged row whose
                                // kind is neither "mysql" nor "mssql" does nothing, and there is
                                // no fall back to Jet.
                                if (reader[0].ToString() == "mysql")
                                {
                                    // int.Parse throws on a non-numeric page text. That happens
                                    // outside the inner try, so only the outer catch's plain
                                    // message is shown.
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            string myConnectionString;
                                            myConnectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";

                                            MySqlConnection cnn = new MySqlConnection(myConnectionString);
                                            MySqlCommand cmd1 = cnn.CreateCommand();
                                            cnn.Open();
                                            string stringSQL = "";


                                            // Lowered before the query is built because the offset
                                            // uses the new page. Open has already succeeded by
                                            // now, so a failed connection leaves the page
                                            // unchanged, while a failure in the query itself comes
                                            // after the change.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            if (groupname == "All Device")
                                            {
                                                // Page 1 gets a plain LIMIT n, because its offset
                                                // would be 0.
                                                if (page.Text == "1")
                                                {
                                                    stringSQL = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString();
                                                }
                                                else
                                                {
                                                    // LIMIT offset,count skips whole earlier pages. For
                                                    // example, page size 20 and new page 3 give LIMIT
                                                    // 40,20, which is rows 41 to 60 in grouptime order.
                                                    stringSQL = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();
                                                }

                                            }
                                            else
                                            {
                                                if (page.Text == "1")
                                                {
                                                    // The group name is a named parameter. Only the page
                                                    // size and offset are concatenated into the text,
                                                    // and they come from comboBox2 and the page number.
                                                    stringSQL = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString() + "";
                                                }
                                                else
                                                {
                                                    // Page size 10 and new page 4 give LIMIT 30,10
                                                    // within the chosen group's rows.
                                                    stringSQL = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString() + "";
                                                }
                                            }

                                            MySqlDataAdapter da1 = new MySqlDataAdapter(stringSQL, cnn);
                                            // This parameter is added for the All Device texts
                                            // too, where no @groupname appears in the SQL.
                                            da1.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            DataTable t1 = new DataTable("log");
                                            da1.Fill(t1);
                                            cnn.Close();
                                            // Indexes 0 to 2 require the groupinfo result to have
                                            // at least three columns. With fewer, the indexer
                                            // throws, and the catch below reports the error.
                                            dataGridView4.DataSource = t1;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            // The three widths add up to 880.
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;
                                        }

                                        catch (Exception ex)
                                        {
                                            // Any failure in connecting or querying offers to open
                                            // the settings form. ex.ToString() includes the stack
                                            // trace, and the question text follows it with no
                                            // separator.
                                            DialogResult re = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (re == DialogResult.Yes)
                                            {

                                                // Show is modeless, so this handler goes on and
                                                // returns while the settings form stays open.
                                                databassetting dat = new databassetting();
                                                dat.TopLevel = true;
                                                dat.Show();

                                            }
                                            if (re == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                // Answering No closes this form. The loop's break
                                                // and the reader close below still run afterwards.
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {


                                    // Moving back is only allowed above page 1, as on the other
                                    // paths.
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            string myConnectionString;
                                            // The same settings columns as on the MySQL path are
                                            // passed to SqlClient.
                                            myConnectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();

                                            SqlConnection cnn = new SqlConnection(myConnectionString);
                                            SqlCommand cmd1 = cnn.CreateCommand();
                                            cnn.Open();
                                            string stringSQL = "";
                                            if (groupname == "All Device")
                                            {
                                                // The first page, as the page size shows it.
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";
                                            }
                                            else
                                            {
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname ORDER BY grouptime ";
                                            }
                                            // The page is lowered after the first-page text is
                                            // built but before the choice below, which tests the
                                            // new page number.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();

                                            if (page.Text == "1")
                                            {

                                            }
                                            else if (groupname == "All Device")
                                            {
                                                // SQL Server TOP takes no offset, so earlier pages
                                                // are removed with NOT IN over the first grouptime
                                                // values. Page size 20 and new page 3 exclude TOP 40
                                                // grouptime values and take the next 20. In this All
                                                // Device text, rows of every group count toward the
                                                // skip.
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY grouptime ";
                                            }
                                            else
                                            {
                                                // The inner query filters on the same group, so the
                                                // skip counts only that group's rows. @groupname
                                                // appears twice in the text.
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname AND  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo where groupname= @groupname ORDER BY [grouptime] ) ORDER BY grouptime ";
                                            }
                                            SqlDataAdapter da1 = new SqlDataAdapter(stringSQL, cnn);
                                            // SqlClient binds parameters by name, so this single
                                            // @groupname fills both places it appears.
                                            da1.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            DataTable t1 = new DataTable("log");
                                            da1.Fill(t1);
                                            cnn.Close();
                                            dataGridView4.DataSource = t1;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;
                                        }

                                        catch (Exception ex)
                                        {
                                            DialogResult re = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (re == DialogResult.Yes)
                                            {

                                                databassetting dat = new databassetting();
                                                dat.TopLevel = true;
                                                dat.Show();

                                            }
                                            if (re == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }

                                    }




                                }

                            }
                            else
                            {
                                if (int.Parse(page.Text) > 1)
                                {
                                    string commandText = "";
                                    // No server settings apply on this path. The connection goes
                                    // to the same fixed Jet file as the settings table.
                                    string strConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";

                                    if (groupname == "All Device")
                                    {
                                        // Jet SQL has no LIMIT, so TOP returns the first page in
                                        // ascending grouptime order.
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";
                                    }
                                    else
                                    {
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? ORDER BY grouptime ";
                                    }

                                    // The query above is the first page. It is used as built only
                                    // when the new page is 1; any other page replaces it below
                                    // using the new number.
                                    page.Text = (int.Parse(page.Text) - 1).ToString();
                                    // An empty branch means the first-page query built above is
                                    // kept unchanged.
                                    if (page.Text == "1")
                                    {

                                    }
                                    else if (groupname == "All Device")
                                    {
                                        // Page size 10 and new page 2 give NOT IN (Select TOP 10
                                        // ...), so the rows after the first ten grouptime values
                                        // are shown.
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY grouptime ";
                                    }
                                    else
                                    {
                                        // This text holds two ? placeholders, one in the outer
                                        // filter and one in the subquery, so the loop below binds
                                        // the group name twice.
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? AND  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo where groupname= ? ORDER BY [grouptime] ) ORDER BY grouptime ";
                                    }
                                    OleDbConnection cnn = new OleDbConnection(strConnection);
                                    OleDbCommand cmd2 = new OleDbCommand(commandText, cnn);
                                    // In the All Device queries there is no ? placeholder, so the
                                    // group name is added once for every one present. OLE DB binds
                                    // parameters by position, not by name, so the "?" name here
                                    // carries no meaning.
                                    for (int q = commandText.IndexOf('?'); q >= 0; q = commandText.IndexOf('?', q + 1))
                                    {
                                        cmd2.Parameters.AddWithValue("?", groupname);
                                    }
                                    // The connection is opened before the adapter runs. Fill
                                    // leaves an open connection open, so the Close below is what
                                    // ends it.
                                    cnn.Open();
                                    cmd2.CommandType = System.Data.CommandType.Text;
                                    OleDbDataAdapter oda = new OleDbDataAdapter(cmd2);
                                    DataTable table = new DataTable();
                                    oda.Fill(table);
                                    cnn.Close();
                                    // The Jet result gets the same three headers and the same 880
                                    // total width as the remote paths.
                                    dataGridView4.DataSource = table;
                                    dataGridView4.Columns[0].HeaderText = "Group Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";

                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;

                                }



                            }

                            // This break also runs when a remote path did nothing because the page
                            // was already 1.
                            break;
                        }
                        reader.Close();
                        DBConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        // Errors not caught by the inner try blocks end up here and show only
                        // their message. Examples are a bad page number, a missing page size
                        // selection or any Jet query failure.
                        MessageBox.Show(ex.Message);

                    }

                    
                }
            }


            // The single | evaluates both comparisons. For these plain string tests the result is
            // the same as with ||.
            if (level == "1"|level=="2")
            {
                // deviceid is the ip value that every query below filters on. When it is empty,
                // nothing is done.
                if (deviceid != "")
                {
                    // The label shows deviceid for both the unit and outlet levels.
                    label32.Text = "Hotname:         " + deviceid;
                    // An outlet (level "2") pages its own pduinfo2 rows, newest first, in the
                    // columns its first page shows.
                    string outlet = "pduname,pdutime,curent";
                    // The && means pduadd is called only for level "2". Any answer other than
                    // "N/A" switches to the seven-column outlet list. The call happens before the
                    // settings table is read.
                    if (level == "2" && pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                    {
                        // With the short list only three columns come back. outletheaders receives
                        // whichever table results.
                        outlet = "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf";
                    }


                    // Repeats the settings lookup from the level 0 block, with the same column
                    // positions and the same Open outside the try.
                    OleDbConnection DBConnection = new OleDbConnection();
                    DBConnection.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";


                    DBConnection.Open();
                    try
                    {

                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Connection = DBConnection;
                        cmd.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";

                        OleDbDataReader reader = cmd.ExecuteReader();
                        DataTable dbSchemaTable = new DataTable();
                        int FieldCount = reader.FieldCount;
                        for (int i = 0; i < FieldCount; i++)
                        {

                            string name = reader.GetName(i);
                            dbSchemaTable.Columns.Add(name);

                        }
                        while (reader.Read())
                        {


                            // The same flag test as in the level 0 block. An unflagged first row
                            // uses Jet.
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            string myConnectionString;
                                            myConnectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString() + "";

                                            MySqlConnection cnn = new MySqlConnection(myConnectionString);
                                            MySqlCommand cmd1 = cnn.CreateCommand();
                                            cnn.Open();
                                            string stringSQL = "";
                                            // Lowered before the text is built, so both the offset
                                            // and the page 1 test use the new number.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            if (page.Text == "1")
                                            {
                                                // Unit readings come back oldest first by pdudate,
                                                // in seven columns whose order the headers below
                                                // follow.
                                                stringSQL = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + comboBox2.SelectedItem.ToString() + "";
                                            }
                                            else
                                            {
                                                // Page size 50 and new page 2 give LIMIT 50,50,
                                                // which is rows 51 to 100 for this ip.
                                                stringSQL = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString() + "";
                                            }



                                            if (level == "2")
                                            {
                                                // Replaces the pduinfo text for outlets. The offset
                                                // formula applies even on page 1, where it gives
                                                // LIMIT 0,size. Rows come newest first, unlike the
                                                // unit's ascending order.
                                                stringSQL = "Select " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY pdutime DESC LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();
                                            }
                                            MySqlDataAdapter da1 = new MySqlDataAdapter(stringSQL, cnn);
                                            da1.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid);
                                            if (level == "2")
                                            {
                                                // Only the pduinfo2 text has @pduname, so lv3name is
                                                // bound just for level "2".
                                                da1.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            }
                                            DataTable t1 = new DataTable("log");
                                            da1.Fill(t1);
                                            cnn.Close();
                                            dataGridView4.DataSource = t1;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (level == "2")
                                            {
                                                outletheaders(t1, 170, 120);
                                                // break leaves the databaseinfo loop at once and
                                                // skips the seven unit headers below. The reader and
                                                // settings connection are then closed after the loop
                                                // as usual.
                                                break;
                                            }
                                            // Indexes 0 to 6 match the seven selected columns in
                                            // order. Fewer columns make the indexer throw into the
                                            // catch below.
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";

                                            // The widths total 880, the same as the group view:
                                            // 170 + 120 + 150 + 140 + 100 + 100 + 100.
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }

                                        catch (Exception ex)
                                        {
                                            DialogResult re = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (re == DialogResult.Yes)
                                            {

                                                databassetting dat = new databassetting();
                                                dat.TopLevel = true;
                                                dat.Show();

                                            }
                                            if (re == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }


                                else if (reader[0].ToString() == "mssql")
                                {

                                    if (int.Parse(page.Text) > 1)
                                    {

                                        try
                                        {
                                            string myConnectionString;
                                            myConnectionString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();

                                            SqlConnection cnn = new SqlConnection(myConnectionString);
                                            SqlCommand cmd1 = cnn.CreateCommand();
                                            cnn.Open();
                                            // Built for page 1 before the page number is lowered,
                                            // and kept as it is when the new page is 1.
                                            string stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate ";
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            if (page.Text == "1")
                                            {


                                            }
                                            else
                                            {
                                                // SQL Server TOP has no offset, so earlier pages are
                                                // skipped by excluding the device's first pdudate
                                                // values in ascending order. Page size 20 and new
                                                // page 3 exclude TOP 40 and show the next 20.
                                                // Repeated pdudate values are excluded together.
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid AND  [pdudate] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdudate] from pduinfo where ip= @deviceid ORDER BY [pdudate] ) ORDER BY pdudate ";
                                            }
                                            if (level == "2")
                                            {
                                                // The outlet text builds its own skip inline: none
                                                // on page 1, otherwise NOT IN over the newest
                                                // pdutime values, since both orders are DESC. Page
                                                // size 20 and new page 2 exclude the 20 latest
                                                // pdutime values for this ip and pduname.
                                                stringSQL = "Select TOP " + comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname" + (page.Text == "1" ? "" : " AND [pdutime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdutime] from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY [pdutime] DESC )") + " ORDER BY pdutime DESC";
                                            }
                                            SqlDataAdapter da1 = new SqlDataAdapter(stringSQL, cnn);
                                            // @deviceid and @pduname each appear twice when the
                                            // subquery is present, and one named binding fills
                                            // both uses.
                                            da1.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid);
                                            if (level == "2")
                                            {
                                                da1.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            }
                                            DataTable t1 = new DataTable("log");
                                            da1.Fill(t1);
                                            cnn.Close();
                                            dataGridView4.DataSource = t1;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (level == "2")
                                            {
                                                outletheaders(t1, 170, 120);
                                                break;
                                            }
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

                                        catch (Exception ex)
                                        {
                                            DialogResult re = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (re == DialogResult.Yes)
                                            {

                                                databassetting dat = new databassetting();
                                                dat.TopLevel = true;
                                                dat.Show();

                                            }
                                            if (re == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }


                                    }

                                }
                            }

                            else
                            {
                                if (int.Parse(page.Text) > 1)
                                {
                                    string strConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                                    // The first-page text for Jet. Its single ? takes the device
                                    // id by position.
                                    string commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate ";
                                    page.Text = (int.Parse(page.Text) - 1).ToString();
                                    if (page.Text == "1")
                                    {


                                    }
                                    else
                                    {
                                        // Jet has no offset either, so the same NOT IN skip is
                                        // used. Page size 20 and new page 2 skip TOP 20 pdudate
                                        // values.
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND  [pdudate] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdudate] from pduinfo where ip= ? ORDER BY [pdudate] ) ORDER BY pdudate ";
                                    }
                                    if (level == "2")
                                    {
                                        // The outlet text for Jet has two ? placeholders on page 1
                                        // and four when the skip is added, always in ip, pduname
                                        // order.
                                        commandText = "Select TOP " + comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= ? AND pduname= ?" + (page.Text == "1" ? "" : " AND [pdutime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdutime] from pduinfo2 where ip= ? AND pduname= ? ORDER BY [pdutime] DESC )") + " ORDER BY pdutime DESC";
                                    }
                                    OleDbConnection cnn = new OleDbConnection(strConnection);
                                    OleDbCommand cmd2 = new OleDbCommand(commandText, cnn);
                                    // The device id is bound once for every ? present; an
                                    // outlet's texts take its name for every second one.
                                    for (int q = commandText.IndexOf('?'), k = 0; q >= 0; q = commandText.IndexOf('?', q + 1), k++)
                                    {
                                        // For an outlet on a later page, k runs from 0 to 3 and
                                        // binds deviceid, lv3name, deviceid and lv3name to ip,
                                        // pduname, ip and pduname. For a unit, level is not "2",
                                        // so every ? gets deviceid.
                                        cmd2.Parameters.AddWithValue("?", (level == "2" && k % 2 == 1) ? lv3name : deviceid);
                                    }
                                    cnn.Open();
                                    cmd2.CommandType = System.Data.CommandType.Text;
                                    OleDbDataAdapter oda = new OleDbDataAdapter(cmd2);
                                    DataTable table = new DataTable();
                                    oda.Fill(table);
                                    cnn.Close();
                                    dataGridView4.DataSource = table;
                                    // An outlet's page has the headers and widths of its first page.
                                    if (level == "2")
                                    {
                                        outletheaders(table, 120, 170);
                                        // Leaves the loop here as on the remote paths, so the
                                        // fixed unit headers below are not applied to the outlet
                                        // table.
                                        break;
                                    }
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


                            }

                            // Ends the loop after the first settings row, whichever branch ran.
                            break;
                        }
                        reader.Close();
                        DBConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        // Reports failures outside the remote try blocks, including every Jet
                        // query error, with the message only.
                        MessageBox.Show(ex.Message);

                    }
                    
                }
            }
        }
    }
}
