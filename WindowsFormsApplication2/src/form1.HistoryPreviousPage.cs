/*
 * Pages the history grid back by one page. Each click reads the database settings from the local
 * Access file, picks MySQL, SQL Server or Access from the active settings row, decrements the page
 * number held as text in the page label, and refills dataGridView4 with one page of rows. The
 * level, groupname, deviceid and lv3name fields decide what is paged: group readings, a device's
 * readings, or one outlet of a device. The page size is the selected item of comboBox2. Every path
 * builds its own query text, binds its parameters, fills a DataTable, binds it to the grid and
 * then sets the column headers and widths.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Security.Principal;
using SnmpSharpNet;
using System.Management;
using System.ServiceProcess;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Runtime;

namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {

        /// <summary>
        /// Handles a click on the previous-page button. The two level tests run one after the
        /// other, but level holds one value, so at most one block does any work. A level other than
        /// "0", "1" or "2" leaves the grid, the label and the page number unchanged.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            // The wait cursor stays on while the settings read and the page query run on the UI
            // thread; this handler never sets the cursor back itself.
            Cursor.Current = Cursors.WaitCursor;

            // Level "0" pages through group readings from groupinfo; level "1" pages through
            // per-device readings from pduinfo, level "2" through the outlet's rows in pduinfo2.
            if (level == "0")
            {
                // An empty groupname leaves the grid and the page label untouched.
                if (groupname != "")
                {
                    // The label is rewritten before the page check, so it shows the group name
                    // even when the page is already 1 and no query runs.
                    this.label32.Text = "Hotname:         " + this.groupname;

                    // This connection is used only to read databaseinfo. It stays open until after
                    // the loop, while the page query runs on its own connection.
                    OleDbConnection myconnect = new OleDbConnection();
                    // The local Access file holds the databaseinfo table, which says where the
                    // readings live. When no external database is marked active, the readings are
                    // also read from this file.
                    myconnect.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
                    // The connection is opened before the try, so a failure to open the settings
                    // file is not caught by the handler at the end of this block.
                    myconnect.Open();
                    try
                    {
                        // The settings query is plain text with no parameters.
                        OleDbCommand settingsCommand = new OleDbCommand();
                        settingsCommand.CommandType = CommandType.Text;
                        settingsCommand.Connection = myconnect;
                        // databaseinfo columns are read by position: 0 is the engine ("mysql" or
                        // "mssql"), 1 the server, 2 the database name, 3 the user, 4 the password
                        // and 5 the active flag.
                        settingsCommand.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                        // The reader stays open for the whole pass, because the connection values
                        // are read from dr by index while the external connection string is built.
                        OleDbDataReader dr = settingsCommand.ExecuteReader();

                        //loadding DataReader object to DataTable
                        DataTable dt = new DataTable();
                        // Only the reader's column names are copied into dt. The settings values
                        // themselves are taken from dr by position below.
                        int iFieldCount = dr.FieldCount;
                        for (int i = 0; i < iFieldCount; ++i)
                        {
                            string strFieldName = dr.GetName(i);
                            dt.Columns.Add(strFieldName);
                        }
                        // The active row ("1") sorts first, and the loop ends after the first row,
                        // so the page is decremented and the grid refilled once per click.
                        while (dr.Read())
                        {

                            // A flag of "1" sends the query to the configured MySQL or SQL Server.
                            // Any other value reads from the local Access file instead.
                            if (dr[5].ToString() == "1")
                            {

                                // The engine name is compared exactly and case-sensitively. An
                                // active row whose engine is neither "mysql" nor "mssql" runs no
                                // query, but the loop still breaks after it.
                                if (dr[0].ToString() == "mysql")
                                {
                                    // Paging back stops at page 1. On page 1 or lower nothing is
                                    // queried and the page number is left as is.
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        // Failures inside this try go to the catch below, which
                                        // offers the settings window. Failures outside it, such as
                                        // parsing page.Text, go to the outer catch and show only
                                        // the message.
                                        try
                                        {
                                            // Columns 1 to 4 of the active row fill the server,
                                            // user id, password and database keys, in that order.
                                            string MyConString = "server=" + dr[1] + ";" + "uid=" + dr[3] + ";" + "pwd=" + dr[4] + ";" + "database=" + dr[2];
                                            MySqlConnection mycon = new MySqlConnection(MyConString);
                                            MySqlCommand mycom = mycon.CreateCommand();
                                            // The connection is opened before the query is built.
                                            // A bad server or login therefore fails here, and
                                            // page.Text is still undecremented.
                                            mycon.Open();
                                            string selectQuery = "";


                                            // The page number is decremented before the query is
                                            // built, so the offset below refers to the target
                                            // page. For example, going from page 3 with 20 rows
                                            // per page gives page 2 and "LIMIT 20,20", which skips
                                            // 20 rows and takes 20.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            // The exact name "All Device" pages every groupinfo
                                            // row regardless of its groupname. Any other name
                                            // pages only that group's rows.
                                            if (groupname == "All Device")
                                            {
                                                // The page is compared as text after the decrement.
                                                // From page 2 the new text is "1", which takes the
                                                // offset-free query.
                                                if (page.Text == "1")
                                                {
                                                    // The first page needs no offset, so only the row
                                                    // count is given.
                                                    selectQuery = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString();

                                                }
                                                else
                                                {
                                                    // The MySQL LIMIT offset is rows-per-page times
                                                    // (page - 1). For example, page 4 at 50 rows gives
                                                    // "LIMIT 150,50".
                                                    selectQuery = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();

                                                }

                                            }
                                            else
                                            {
                                                if (page.Text == "1")
                                                {
                                                    // This query is for a single group's first page. The
                                                    // rows are ordered by grouptime ascending, so page 1
                                                    // holds the group's oldest readings.
                                                    selectQuery = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + comboBox2.SelectedItem.ToString();

                                                }
                                                else
                                                {
                                                    // The offset here is the same as in the "All Device"
                                                    // query. For example, from page 3 at 10 rows the new
                                                    // page is 2, which gives "LIMIT 10,10".
                                                    selectQuery = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();
                                                }

                                            }
                                            // The adapter reuses the already open mycon, so Fill
                                            // runs on that connection and leaves it open; it is
                                            // closed explicitly right after.
                                            MySqlDataAdapter mda = new MySqlDataAdapter(selectQuery, mycon);
                                            // The parameter is added even when the query has no
                                            // @groupname, as in the "All Device" query.
                                            mda.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            DataTable table = new DataTable("log");
                                            // Fill loads all the rows that the LIMIT allows. A
                                            // page past the last row gives an empty table, and
                                            // that empty table still replaces the grid's contents.
                                            mda.Fill(table);
                                            mycon.Close();
                                            // Binding a new table rebuilds the grid's columns from
                                            // the table. Indexing columns 0 to 2 below needs
                                            // groupinfo to have at least three columns; otherwise
                                            // the exception reaches the catch.
                                            dataGridView4.DataSource = table;
                                            // Only the first three grid columns get headers and
                                            // widths. The widths add up to 880 pixels.
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;
                                        }
                                        catch (Exception ee)
                                        {
                                            // The prompt shows the full exception text, stack
                                            // trace included, followed by the question. The two
                                            // answers below either open the settings window or
                                            // close this form.
                                            DialogResult dialogResult = MessageBox.Show(ee.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                // The settings form is shown modelessly with Show,
                                                // so this handler continues and returns without
                                                // waiting for new settings. The next click reads
                                                // databaseinfo again.
                                                databassetting a = new databassetting();
                                                a.TopLevel = true;


                                                a.Show();
                                            }
                                            if (dialogResult == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");


                                                // Close closes form1, but the rest of the handler
                                                // still runs. The loop breaks, and the reader and
                                                // settings connection are closed afterwards.
                                                Close();
                                            }

                                        }
                                    }

                                }
                                else if (dr[0].ToString() == "mssql")
                                {
                                    // SQL Server has no LIMIT, so paging skips earlier rows with
                                    // "TOP n ... NOT IN (SELECT TOP skip grouptime ... ORDER BY
                                    // grouptime) ORDER BY grouptime".
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            // The same key names are given to SqlClient, which
                                            // accepts uid and pwd as synonyms for user id and
                                            // password.
                                            string MyConString = "server=" + dr[1] + ";" + "uid=" + dr[3] + ";" + "pwd=" + dr[4] + ";" + "database=" + dr[2];
                                            SqlConnection mycon = new SqlConnection(MyConString);
                                            SqlCommand mycom = mycon.CreateCommand();
                                            mycon.Open();
                                            string selectQuery = "";
                                            // This first-page query is built before the decrement
                                            // and survives only when the new page is "1".
                                            if (groupname == "All Device")
                                            {
                                                // This query is the first page, as the page size
                                                // shows it.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";

                                            }
                                            else
                                            {
                                                // The TOP count is the raw text of the selected page
                                                // size, pasted straight into the query.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname ORDER BY grouptime ";

                                            }
                                            // The decrement happens after the first query is
                                            // built. It is kept as is only when the new page is 1.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();

                                            // This empty branch keeps the first-page query built
                                            // above. For example, a click on page 2 makes the page
                                            // 1 and lists the first n rows by grouptime.
                                            if (page.Text == "1")
                                            {


                                            }
                                            else if (groupname == "All Device")
                                            {
                                                // Rows are skipped through a NOT IN subquery on
                                                // grouptime. For example, from page 4 at 25 rows the
                                                // new page is 3, so the 50 earliest grouptime values
                                                // are excluded and the next 25 rows are taken.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY grouptime ";
                                            }
                                            else
                                            {
                                                // For pages above 1 the query skips rows-per-page
                                                // times (new page - 1) of the group's rows. From page
                                                // 3 at 20 rows the new page is 2, so 20 rows are
                                                // skipped.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= @groupname AND  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo where groupname= @groupname ORDER BY [grouptime] ) ORDER BY grouptime ";

                                            }
                                            // The group query uses @groupname twice, in the outer
                                            // query and in the subquery. The one SqlParameter
                                            // added next supplies both, because SqlClient binds
                                            // parameters by name.
                                            SqlDataAdapter mda = new SqlDataAdapter(selectQuery, mycon);
                                            mda.SelectCommand.Parameters.AddWithValue("@groupname", groupname);
                                            DataTable table = new DataTable("log");
                                            // As in the MySQL branch, Fill runs on the connection
                                            // that is already open, and the connection is closed
                                            // explicitly afterwards.
                                            mda.Fill(table);
                                            mycon.Close();
                                            // A successful query always replaces the grid source.
                                            // If the new table has fewer than three columns, the
                                            // indexing below fails and the exception goes to the
                                            // catch.
                                            dataGridView4.DataSource = table;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;
                                        }
                                        catch (Exception ee)
                                        {
                                            // This failure path matches the MySQL branch: Yes
                                            // opens the settings form modelessly, and No closes
                                            // form1 after a farewell box.
                                            DialogResult dialogResult = MessageBox.Show(ee.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                databassetting a = new databassetting();
                                                a.TopLevel = true;


                                                a.Show();
                                            }
                                            if (dialogResult == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");


                                                Close();
                                            }

                                        }
                                    }

                                }



                            }
                            else
                            {

                                // This is the Access path. It uses the same TOP / NOT IN paging as
                                // SQL Server, with a positional "?" parameter.
                                if (int.Parse(page.Text) > 1)
                                {
                                    // The query text starts empty and is always set by one of the
                                    // two assignments below before use.
                                    string selectQuery = "";

                                    // The query connects to the same Access file that the settings
                                    // were read from, through a second connection, while myconnect
                                    // is still open.
                                    String oleDBConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    if (groupname == "All Device")
                                    {
                                        // The "All Device" query has no placeholder, so the
                                        // binding loop below adds no parameters for it.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo ORDER BY grouptime ";

                                    }
                                    else
                                    {
                                        // This query has one "?", so a single group-name parameter
                                        // is bound.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? ORDER BY grouptime ";

                                    }
                                    // As in the SQL Server branch, the query built above is kept
                                    // only when the new page is 1. Otherwise it is replaced below.
                                    page.Text = (int.Parse(page.Text) - 1).ToString();

                                    // An empty branch keeps the first-page query, the same as in
                                    // the SQL Server path.
                                    if (page.Text == "1")
                                    {


                                    }
                                    else if (groupname == "All Device")
                                    {
                                        // For example, from page 3 at 15 rows the new page is 2.
                                        // The subquery takes the 15 earliest grouptime values, and
                                        // the outer TOP 15 returns the rows after them.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY grouptime ";
                                    }
                                    else
                                    {
                                        // This text has two placeholders, one in the outer filter
                                        // and one in the subquery, and both take the group name.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " * from groupinfo where groupname= ? AND  [grouptime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [grouptime] from groupinfo where groupname= ? ORDER BY [grouptime] ) ORDER BY grouptime ";

                                    }


                                    OleDbConnection conn;
                                    OleDbCommand cmd;
                                    OleDbDataAdapter da;
                                    DataTable dtResult;

                                    conn = new OleDbConnection(oleDBConnString);
                                    // The command is built on a closed connection, and parameters
                                    // are added before it is opened.
                                    cmd = new OleDbCommand(selectQuery, conn);
                                    // The "All Device" queries have no placeholder, so the group
                                    // name is added once for every "?" present.
                                    for (int q = selectQuery.IndexOf('?'); q >= 0; q = selectQuery.IndexOf('?', q + 1))
                                    {
                                        // OleDb binds parameters by position, not by name, so the
                                        // "?" name has no effect. Only the order of parameters
                                        // matters.
                                        cmd.Parameters.AddWithValue("?", groupname);
                                    }
                                    // The connection is opened only after all parameters are in
                                    // place, and it is closed straight after Fill.
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    da = new OleDbDataAdapter(cmd);
                                    dtResult = new DataTable();
                                    // Errors here, including a mismatch between placeholders and
                                    // parameters, are not caught locally. They reach the outer
                                    // catch, which shows only the message.
                                    da.Fill(dtResult);
                                    conn.Close();

                                    // The same three headers and widths as the external branches
                                    // are set, so a group page looks the same whatever the engine.
                                    dataGridView4.DataSource = dtResult;
                                    dataGridView4.Columns[0].HeaderText = "Group Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";

                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;
                                }
                            }
                            // This unconditional break limits the work to the first settings row,
                            // which is the active one when it exists, so the page moves back at
                            // most once per click.
                            break;
                        }
                        // The reader is closed before its connection. Both closes run after any
                        // break out of the loop.
                        dr.Close();
                        myconnect.Close();
                    }
                    catch (Exception ee)
                    {

                        // Only the exception message is shown here, with no offer to change
                        // settings, unlike the catches around the external queries.
                        MessageBox.Show(ee.Message);


                    }

                }

            }

            // The non-short-circuit | is harmless here, because both operands are plain string
            // comparisons.
            if (level == "1" | level == "2")
            {
                // An empty deviceid leaves the grid and the page label untouched.
                if (deviceid != "")
                {
                    // As for groups, the device label is set before the page check and changes
                    // even when no query runs.
                    this.label32.Text = "Hotname:         " + this.deviceid;
                    // An outlet (level "2") pages its own pduinfo2 rows, newest first, in the
                    // columns its first page shows.
                    string outlet = "pduname,pdutime,curent";
                    // The && stops pduadd from being called at level "1". At level "2" it is
                    // called with a fixed OID string and deviceid, and any result other than "N/A"
                    // widens the column list.
                    if (level == "2" && pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid) != "N/A")
                    {
                        // The wider list is pasted into the outlet queries as the select list, so
                        // it must hold only valid pduinfo2 column names.
                        outlet = "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf";
                    }

                    // A second settings connection opens the same local file with the same steps
                    // as the group block.
                    OleDbConnection myconnect = new OleDbConnection();
                    myconnect.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
                    myconnect.Open();
                    try
                    {
                        OleDbCommand settingsCommand = new OleDbCommand();
                        settingsCommand.CommandType = CommandType.Text;
                        settingsCommand.Connection = myconnect;
                        // Sorting by statu descending puts the active row first, and the loop
                        // below handles just that row.
                        settingsCommand.CommandText = "SELECT * FROM databaseinfo ORDER BY statu DESC";
                        OleDbDataReader dr = settingsCommand.ExecuteReader();

                        //loadding DataReader object to DataTable
                        DataTable dt = new DataTable();
                        int iFieldCount = dr.FieldCount;
                        for (int i = 0; i < iFieldCount; ++i)
                        {
                            string strFieldName = dr.GetName(i);
                            dt.Columns.Add(strFieldName);
                        }
                        // At most one row is handled. Every path ends in a break, and the outlet
                        // paths break early after their headers.
                        while (dr.Read())
                        {

                            // The same active-flag switch applies as for groups: "1" means an
                            // external database and anything else means the local Access file.
                            if (dr[5].ToString() == "1")
                            {

                                // An exact match on "mysql" is needed. Other engine names fall
                                // through without a query while the flag is "1".
                                if (dr[0].ToString() == "mysql")
                                {
                                    // Page 1 is the lower bound, so nothing is queried when
                                    // page.Text is 1 or less.
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            // The connection string is built the same way as for
                                            // groups, from columns 1 to 4 of the active row.
                                            string MyConString = "server=" + dr[1] + ";" + "uid=" + dr[3] + ";" + "pwd=" + dr[4] + ";" + "database=" + dr[2];
                                            MySqlConnection mycon = new MySqlConnection(MyConString);
                                            MySqlCommand mycom = mycon.CreateCommand();
                                            mycon.Open();
                                            string selectQuery = "";


                                            // The page is decremented first, so the offset targets
                                            // the new page. From page 2 the new page is 1, which
                                            // uses the plain "LIMIT n" below.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            // The comparison uses the text after the decrement, so
                                            // a click on page 2 gives page 1 and the plain LIMIT.
                                            if (page.Text == "1")
                                            {
                                                // The seven named columns come from pduinfo rows
                                                // whose ip equals deviceid, oldest pdudate first,
                                                // and they match the seven headers set below.
                                                selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + comboBox2.SelectedItem.ToString();

                                            }
                                            else
                                            {
                                                // The offset is rows-per-page times (new page - 1).
                                                // From page 5 at 10 rows the new page is 4, giving
                                                // "LIMIT 30,10".
                                                selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();

                                            }


                                            // At level "2" the device query is replaced with an
                                            // outlet query that always uses the offset form. For
                                            // example, the new page 1 at 20 rows gives "LIMIT
                                            // 0,20", and the new page 3 gives "LIMIT 40,20",
                                            // newest pdutime first.
                                            if (level == "2")
                                            {
                                                selectQuery = "Select " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY pdutime DESC LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + "," + comboBox2.SelectedItem.ToString();
                                            }
                                            MySqlDataAdapter mda = new MySqlDataAdapter(selectQuery, mycon);
                                            // @deviceid is bound for every level. At level "1" it
                                            // is the only parameter the query uses.
                                            mda.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid);
                                            if (level == "2")
                                            {
                                                // The outlet name comes from lv3name and is bound
                                                // only when the outlet query is in use.
                                                mda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            }
                                            DataTable table = new DataTable("log");
                                            mda.Fill(table);
                                            mycon.Close();
                                            // The grid is rebound before the headers are set, so
                                            // the column count comes from this result.
                                            dataGridView4.DataSource = table;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (level == "2")
                                            {
                                                // The break leaves the while loop at once and skips
                                                // the seven device headers. The reader and settings
                                                // connection are still closed after the loop.
                                                outletheaders(table, 170, 120);
                                                break;
                                            }
                                            // The seven columns selected get headers and widths.
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // The seven widths add up to 880 pixels, the same
                                            // total as the three group columns.
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;
                                        }
                                        catch (Exception ee)
                                        {
                                            // An error in the device query offers the same choices
                                            // as the group paths: edit the settings, or close the
                                            // form.
                                            DialogResult dialogResult = MessageBox.Show(ee.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                databassetting a = new databassetting();
                                                a.TopLevel = true;


                                                a.Show();
                                            }
                                            if (dialogResult == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");


                                                Close();
                                            }

                                        }
                                    }

                                }
                                else if (dr[0].ToString() == "mssql")
                                {
                                    // Pages at 1 or below are left as they are, and the connection
                                    // is not opened.
                                    if (int.Parse(page.Text) > 1)
                                    {
                                        try
                                        {
                                            // The SQL Server connection string is built the same
                                            // way as for groups, from the active settings row.
                                            string MyConString = "server=" + dr[1] + ";" + "uid=" + dr[3] + ";" + "pwd=" + dr[4] + ";" + "database=" + dr[2];
                                            SqlConnection mycon = new SqlConnection(MyConString);
                                            SqlCommand mycom = mycon.CreateCommand();
                                            // Open failures here, before page.Text changes, go to
                                            // the catch below with the settings prompt.
                                            mycon.Open();
                                            // This default query fetches the first page and is
                                            // used when the new page is 1.
                                            string selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate ";
                                            // The page is decremented after the default query and
                                            // before the choice of query, so page.Text already
                                            // shows the target page when that choice is made.
                                            page.Text = (int.Parse(page.Text) - 1).ToString();
                                            // An empty branch keeps the default first-page device
                                            // query.
                                            if (page.Text == "1")
                                            {


                                            }
                                            else
                                            {
                                                // Earlier rows of the device are excluded by
                                                // pdudate. From page 3 at 20 rows the new page is 2,
                                                // and the device's 20 earliest pdudate values are
                                                // skipped.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid AND  [pdudate] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdudate] from pduinfo where ip= @deviceid ORDER BY [pdudate] ) ORDER BY pdudate ";

                                            }
                                            // At level "2" an outlet query replaces the device
                                            // query. The NOT IN clause is added only when the new
                                            // page is not "1".
                                            if (level == "2")
                                            {
                                                // The paging runs over pdutime descending. For
                                                // example, from page 3 at 10 rows the new page is 2:
                                                // the subquery takes the 10 newest pdutime values,
                                                // and the outer TOP 10 returns the next newest rows.
                                                selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname" + (page.Text == "1" ? "" : " AND [pdutime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdutime] from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY [pdutime] DESC )") + " ORDER BY pdutime DESC";
                                            }
                                            SqlDataAdapter mda = new SqlDataAdapter(selectQuery, mycon);
                                            // Named parameters are bound once each. SqlClient
                                            // supplies every occurrence of @deviceid and @pduname
                                            // in both the outer query and the subquery.
                                            mda.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid);
                                            if (level == "2")
                                            {
                                                mda.SelectCommand.Parameters.AddWithValue("@pduname", lv3name);
                                            }
                                            DataTable table = new DataTable("log");
                                            // Fill runs on the connection that is already open,
                                            // and the connection is closed straight afterwards.
                                            mda.Fill(table);
                                            mycon.Close();
                                            dataGridView4.DataSource = table;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (level == "2")
                                            {
                                                // The outlet grid gets its headers from
                                                // outletheaders and then leaves the loop, so the
                                                // device header lines below run only at level "1".
                                                outletheaders(table, 170, 120);
                                                break;
                                            }
                                            // The device headers and widths are the same as in the
                                            // MySQL branch, so the grid looks the same for either
                                            // engine.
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
                                        catch (Exception ee)
                                        {
                                            DialogResult dialogResult = MessageBox.Show(ee.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                databassetting a = new databassetting();
                                                a.TopLevel = true;


                                                a.Show();
                                            }
                                            if (dialogResult == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");


                                                Close();
                                            }

                                        }
                                    }

                                }



                            }
                            else
                            {
                                // This is the Access path for devices, with the same paging as SQL
                                // Server and a positional "?" for the ip.
                                if (int.Parse(page.Text) > 1)
                                {
                                    // The query connects to the same local file as the settings
                                    // connection.
                                    String oleDBConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                    // The default device query has one "?" for the ip and is kept
                                    // when the new page is "1".
                                    string selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? ORDER BY pdudate ";
                                    page.Text = (int.Parse(page.Text) - 1).ToString();
                                    if (page.Text == "1")
                                    {


                                    }
                                    else
                                    {
                                        // The paged device query has two "?", in the outer filter
                                        // and in the subquery, and both are bound to deviceid.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND  [pdudate] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdudate] from pduinfo where ip= ? ORDER BY [pdudate] ) ORDER BY pdudate ";

                                    }
                                    if (level == "2")
                                    {
                                        // The outlet text has two "?" on page 1, for ip and
                                        // pduname. Later pages have four, in the order ip,
                                        // pduname, ip, pduname.
                                        selectQuery = "Select TOP " + comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= ? AND pduname= ?" + (page.Text == "1" ? "" : " AND [pdutime] NOT IN (Select TOP " + (int.Parse(comboBox2.SelectedItem.ToString()) * (int.Parse(page.Text) - 1)).ToString() + " [pdutime] from pduinfo2 where ip= ? AND pduname= ? ORDER BY [pdutime] DESC )") + " ORDER BY pdutime DESC";
                                    }
                                    OleDbConnection conn;
                                    OleDbCommand cmd;
                                    OleDbDataAdapter da;
                                    DataTable dtResult;

                                    conn = new OleDbConnection(oleDBConnString);
                                    // The command starts with no parameters, and the loop below
                                    // adds one for each placeholder in the final text.
                                    cmd = new OleDbCommand(selectQuery, conn);
                                    // The ip is added once for every "?" present; an outlet's
                                    // texts take its name for every second one.
                                    for (int q = selectQuery.IndexOf('?'), k = 0; q >= 0; q = selectQuery.IndexOf('?', q + 1), k++)
                                    {
                                        // k counts placeholders from 0. At level "2" the odd ones
                                        // take lv3name, which matches the alternating order, so
                                        // four placeholders get deviceid, lv3name, deviceid,
                                        // lv3name. At level "1" every placeholder gets deviceid.
                                        cmd.Parameters.AddWithValue("?", (level == "2" && k % 2 == 1) ? lv3name : deviceid);
                                    }
                                    conn.Open();
                                    cmd.CommandType = CommandType.Text;
                                    da = new OleDbDataAdapter(cmd);
                                    dtResult = new DataTable();
                                    // Fill errors, such as a placeholder without a value, go to
                                    // the outer catch and show only the message.
                                    da.Fill(dtResult);
                                    conn.Close();

                                    dataGridView4.DataSource = dtResult;
                                    // An outlet's page has the headers and widths of its first page.
                                    if (level == "2")
                                    {
                                        // The outlet headers are set from the filled table, and
                                        // the break then ends the loop before the seven device
                                        // headers.
                                        outletheaders(dtResult, 120, 170);
                                        break;
                                    }
                                    // The headers are the same as in the external branches. They
                                    // need the seven columns of the device query to be present.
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
                            // An unconditional break after the first settings row, so a click
                            // moves back at most one page.
                            break;
                        }
                        // Both closes run after every break out of the loop, including the early
                        // outlet breaks.
                        dr.Close();
                        myconnect.Close();
                    }
                    catch (Exception ee)
                    {

                        // This catch also receives a FormatException when page.Text or the
                        // selected page size is not a whole number, and a NullReferenceException
                        // when no page size is selected in comboBox2.
                        MessageBox.Show(ee.Message);


                    }

                }

            }
        }
        #region private variable definitions
        private System.Windows.Forms.Button Device;

        /// <summary>
        /// Every history page is bound to this grid. Each successful query replaces its DataSource
        /// and rebuilds its columns.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView4;
        /// <summary>
        /// Shows the group name or the device id of the rows being paged.
        /// </summary>
        private System.Windows.Forms.Label label32;
        private string ip = "";
        /// <summary>
        /// The exact value "All Device" pages every group. An empty string turns level "0" paging
        /// off.
        /// </summary>
        private string groupname = "";
        /// <summary>
        /// "0" pages groups, "1" pages a device, and "2" pages an outlet. Any other value makes the
        /// previous-page click do nothing.
        /// </summary>
        private string level = "";
        /// <summary>
        /// The selected item's text is both parsed as an int for offsets and pasted into TOP and
        /// LIMIT, so it must be a whole number. With no selection, SelectedItem is null and the
        /// click fails in the outer catch.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox2;
        /// <summary>
        /// Matched against the ip column of pduinfo and pduinfo2. An empty string turns device and
        /// outlet paging off.
        /// </summary>
        private string deviceid = "";

        private System.Windows.Forms.Label countoage;
        /// <summary>
        /// This label holds the current page number as text. It is parsed and rewritten on every
        /// page change.
        /// </summary>
        private System.Windows.Forms.Label page;











        #endregion private variable definitions
    }
}
