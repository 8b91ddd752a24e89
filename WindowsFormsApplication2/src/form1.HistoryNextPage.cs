/*
 * Moves a history grid forward by one page on each click. It first reads connection settings from
 * a local Access file. For each settings row it then queries MySQL, SQL Server or that same Access
 * file, binds the rows to dataGridView4 and adds one to the page counter. The form's level chooses
 * what is paged: groupinfo by groupname, pduinfo by deviceid, or one outlet's pduinfo2 rows by
 * deviceid and lv3name. comboBox2 supplies the page size, page holds the current page number and
 * countoage the last one. MySQL pages with LIMIT offset,count, while SQL Server and Access skip
 * earlier rows with TOP and NOT IN. outletheaders gives outlet pages their labels and widths.
 */
namespace WindowsFormsApplication2
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.ServiceProcess;
    using SnmpSharpNet;
    using System.Windows.Forms;
    using System.Linq;

    using MySql.Data.Common;
    using MySql.Data.MySqlClient;

    public partial class form1 : Form
    {
        /// <summary>
        /// The method fetches something only if the key for the current level is non-empty and
        /// page, read as an integer, is below countoage. From the last page a click therefore
        /// leaves both the grid and the counter unchanged. page.Text and countoage.Text must hold
        /// integers, and comboBox2's selected item must be an integer, or int.Parse throws.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            // The wait cursor is set here and not set back anywhere in this method.
            Cursor.Current = Cursors.WaitCursor;
            // level "0" pages through group history keyed by groupname. Level "1" pages through
            // device history keyed by deviceid, level "2" through the outlet lv3name of that device.
            // Any other level does nothing.
            if (level == "0")
            {
                // An empty groupname means no group is chosen, and the click does nothing more.
                if (this.groupname != "")
                {

                    label32.Text = "Hotname:         " + this.groupname;
                    OleDbConnection myConnection = new OleDbConnection();
                    // The settings live in a fixed local Access file, opened through the Jet 4.0
                    // OLE DB provider.
                    myConnection.ConnectionString = ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb");
                    // Open sits outside the try below, so a failure to open the settings file is
                    // not handled by either catch in this path.
                    myConnection.Open();


                    try
                    {
                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = myConnection;
                        // Columns of each databaseinfo row are used by position: 0 is the server
                        // kind, 1 the server, 2 the database, 3 the user id, 4 the password, and 5
                        // a flag choosing remote or local.
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader reader = objCommand.ExecuteReader();
                        DataTable datatable = new DataTable();
                        int fieldCount = reader.FieldCount;

                        for (int i = 0; i < fieldCount; i++)
                        {
                            string fieldName = reader.GetName(i);
                            datatable.Columns.Add(fieldName);
                        }


                        // Every settings row is handled in turn. Each row that passes the page
                        // check runs its own query, rebinds the grid and adds one to page, so a
                        // later row sees the page already moved on.
                        while (reader.Read())
                        {

                            // Flag "1" sends the row to a MySQL or SQL Server connection built
                            // from its columns. Any other flag reads groupinfo from the local
                            // Access file. A flag "1" row whose kind is neither "mysql" nor
                            // "mssql" does nothing.
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {

                                    // Both sides are parsed as integers, so page "9" counts as
                                    // below "10". Once page reaches countoage this row runs no
                                    // query.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {

                                        MySqlConnection myconnection = null;
                                        try
                                        {
                                            // The MySQL connection string takes server, uid, pwd
                                            // and database from settings columns 1, 3, 4 and 2 in
                                            // that order.
                                            string MyConString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                            myconnection = new MySqlConnection(MyConString);

                                            MySqlCommand mysqlcommand2 = myconnection.CreateCommand();
                                            myconnection.Open();


                                            string selectQuery = "";
                                            // The literal "All Device" stands for every group, so
                                            // its queries carry no groupname filter and get no
                                            // parameter.
                                            if (this.groupname == "All Device")
                                            {
                                                if (page.Text == "1")
                                                {
                                                    // From the first page the next one starts after
                                                    // its n rows, oldest first: "LIMIT n,n".
                                                    selectQuery = "Select  * from groupinfo  ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem + "," + this.comboBox2.SelectedItem;
                                                }
                                                else
                                                {
                                                    // For a page after the first, the offset is the page
                                                    // size times page. With 20 rows per page and
                                                    // page at "3" this gives "LIMIT 60,20": skip 60
                                                    // rows, then take 20. MySQL reads "LIMIT a,b" as
                                                    // offset a, count b.
                                                    selectQuery = "Select  * from groupinfo    ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + "," + this.comboBox2.SelectedItem;
                                                }
                                                
                                            }
                                            else
                                            {
                                                if (page.Text == "1")
                                                {
                                                    // Same paging as the "All Device" case, limited to
                                                    // one group. The group name goes in as a parameter,
                                                    // while the page size and offset are written into
                                                    // the text. At page "1" the product n×1 equals n, so
                                                    // both forms skip the same first n rows.
                                                    selectQuery = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + this.comboBox2.SelectedItem + "," + this.comboBox2.SelectedItem;
                                                }
                                                else
                                                {
                                                    selectQuery = "Select  * from groupinfo  where groupname= @groupname ORDER BY grouptime LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + "," + this.comboBox2.SelectedItem;
                                                }
                                                
                                            }
                                            // The adapter wraps the text in a select command on
                                            // myconnection. Parameters are added to that command
                                            // before Fill runs it.
                                            MySqlDataAdapter sda = new MySqlDataAdapter(selectQuery, myconnection);
                                            if (this.groupname != "All Device")
                                            {
                                                // Bound only when the text holds @groupname, which
                                                // is every case except "All Device".
                                                sda.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            }


                                            DataTable dt = new DataTable("log");
                                            // Fill runs the query and adds one dt column for each
                                            // column the query returns, in the query's order. The
                                            // header and width lines below index columns 0 to 2,
                                            // so the result needs at least three.
                                            sda.Fill(dt);
                                            myconnection.Close();

                                            // Headers and widths below are set by position after
                                            // binding, so groupinfo's first three columns are
                                            // taken to be name, time and current.
                                            this.dataGridView4.DataSource = dt;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            // The three widths add up to 880.
                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;

                                            // page moves on only after a successful fill and bind.
                                            // A failure before this line leaves the counter where
                                            // it was.
                                            page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception f)
                                        {
                                            // myconnection is still null if the constructor threw,
                                            // for example on a malformed connection string, so
                                            // Close is skipped then.
                                            if (myconnection != null)
                                            {
                                                myconnection.Close();
                                            }
                                            // The full exception text is shown with a Yes/No
                                            // question. Yes opens the settings form; No shows a
                                            // goodbye and closes this form. Execution then leaves
                                            // the catch and the loop reads the next settings row.
                                            DialogResult ds = MessageBox.Show(f.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (ds == DialogResult.Yes)
                                            {

                                                // TopLevel true makes the settings form its own
                                                // window. Show returns at once, so this handler does
                                                // not wait for the new settings.
                                                databassetting databassetting = new databassetting();

                                                databassetting.TopLevel = true;
                                                databassetting.Show();
                                            }
                                            if (ds == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // Same integer page check as the MySQL branch. A SQL Server
                                    // row past the last page runs nothing.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {
                                        SqlConnection myconnection = null;
                                        try
                                        {
                                            // SqlClient accepts "uid" and "pwd" as alternate
                                            // keywords for the user id and password, so the same
                                            // four values serve here.
                                            string MyConString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                            myconnection = new SqlConnection(MyConString);
                                            SqlCommand sqlCommand = myconnection.CreateCommand();
                                            myconnection.Open();


                                            string selectQuery = "";
                                            // Both SQL Server queries drop every row whose
                                            // grouptime is in the skipped list. When times repeat,
                                            // rows sharing a skipped time all drop out, including
                                            // ones that would belong on this page.
                                            if (this.groupname == "All Device")
                                            {
                                                // SQL Server here has no offset clause, so a page is
                                                // the first N rows whose grouptime is not among the
                                                // first (page size × page) grouptimes. With 20 rows
                                                // per page and page at "3" the inner query takes 60
                                                // grouptimes and the outer takes TOP 20 of what
                                                // remains. Both queries take the oldest first, as
                                                // the first page does.
                                                selectQuery= "Select TOP "+ this.comboBox2.SelectedItem + " * from groupinfo where  [grouptime] NOT IN (Select TOP " 
                                                    + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString()  + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                            }
                                            else 
                                            {
                                                // The inner TOP list is taken from this group's rows
                                                // only, so the skipped grouptimes are its earlier
                                                // pages.
                                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem + " * from groupinfo where groupname= @groupname AND  [grouptime] NOT IN (Select TOP "                                                         
                                                         + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + " [grouptime] from groupinfo where groupname= @groupname ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                            }
                                            // The adapter builds its select command from the text.
                                            // SqlClient binds parameters by name, not by position.
                                            SqlDataAdapter sda = new SqlDataAdapter(selectQuery, myconnection);
                                            if (this.groupname != "All Device")
                                            {
                                                // SQL Server fills every place a named parameter
                                                // appears from one value. This single @groupname
                                                // therefore serves both the outer filter and the
                                                // inner TOP list.
                                                sda.SelectCommand.Parameters.AddWithValue("@groupname", this.groupname);
                                            }

                                            DataTable dt = new DataTable("log");
                                            // On an empty result Fill still creates the columns,
                                            // so the header lines below can run on a page with no
                                            // rows.
                                            sda.Fill(dt);
                                            myconnection.Close();

                                            this.dataGridView4.DataSource = dt;
                                            dataGridView4.Columns[0].HeaderText = "Group Name";
                                            dataGridView4.Columns[1].HeaderText = "Time";
                                            dataGridView4.Columns[2].HeaderText = "Current";

                                            dataGridView4.Columns[0].Width = 293;
                                            dataGridView4.Columns[1].Width = 293;
                                            dataGridView4.Columns[2].Width = 294;

                                            // Advanced once per successful SQL Server row, as in
                                            // the MySQL branch.
                                            page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception f)
                                        {
                                            if (myconnection != null)
                                            {
                                                myconnection.Close();
                                            }
                                            DialogResult ds = MessageBox.Show(f.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (ds == DialogResult.Yes)
                                            {

                                                databassetting databassetting = new databassetting();

                                                databassetting.TopLevel = true;
                                                databassetting.Show();
                                            }
                                            if (ds == DialogResult.No)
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
                                // Local branch: a settings row whose flag is not "1" reads
                                // groupinfo from the same Access file through a second connection.
                                // The settings reader still holds the first connection meanwhile.
                                if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                {

                                    string selectQuery = "";

                                    string MyConString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb";
                                    if (this.groupname == "All Device")
                                    {
                                        // Jet SQL has TOP but no offset clause, so this uses the
                                        // same TOP and NOT IN form as SQL Server. The "All Device"
                                        // text has no placeholder and gets no parameters.
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem + " * from groupinfo where  [grouptime] NOT IN (Select TOP "
                                                    + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + " [grouptime] from groupinfo  ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                    }
                                    else
                                    {
                                        // OleDb binds parameters by position, not by name. The
                                        // two "?" placeholders (the group's rows and the group's
                                        // earlier pages) are filled by the parameters added below,
                                        // in the same order.
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem + " * from groupinfo where groupname= ? AND  [grouptime] NOT IN (Select TOP "
                                                     + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + " [grouptime] from groupinfo where groupname= ? ORDER BY [grouptime] ) ORDER BY [grouptime]";
                                    }

                                    // The command is tied to conn when built. The parameters added
                                    // next must follow the order of the ? marks in the text.
                                    OleDbConnection conn = new OleDbConnection(MyConString);
                                    OleDbCommand icmd = new OleDbCommand(selectQuery, conn);
                                    if (this.groupname != "All Device")
                                    {
                                        icmd.Parameters.AddWithValue("?", this.groupname);
                                        icmd.Parameters.AddWithValue("?", this.groupname);
                                    }
                                    // The adapter opens and closes the connection itself when it
                                    // is closed. Opened first, it is closed after the fill.
                                    conn.Open();
                                    icmd.CommandType = CommandType.Text;
                                    // The adapter takes icmd, with its parameters already
                                    // attached, as its select command.
                                    OleDbDataAdapter sda = new OleDbDataAdapter(icmd);
                                    DataTable dt = new DataTable();
                                    // Fill leaves the connection open because it was already open,
                                    // and the next line closes it.
                                    sda.Fill(dt);
                                    conn.Close();
                                    this.dataGridView4.DataSource = dt;
                                    dataGridView4.Columns[0].HeaderText = "Group Name";
                                    dataGridView4.Columns[1].HeaderText = "Time";
                                    dataGridView4.Columns[2].HeaderText = "Current";

                                    dataGridView4.Columns[0].Width = 293;
                                    dataGridView4.Columns[1].Width = 293;
                                    dataGridView4.Columns[2].Width = 294;


                                    // This branch has no catch of its own. A failed query here
                                    // goes to the outer catch, which shows only the message and
                                    // does not offer the settings form.
                                    page.Text = (int.Parse(this.page.Text) + 1).ToString();

                                }

                            }
                        }

                        
                        // Reached only when every settings row was handled without an uncaught
                        // exception. The reader is closed before its connection.
                        reader.Close();
                        myConnection.Close();
                    }
                    catch (Exception e2)
                    {
                        // An exception not caught inside the loop ends it early, and later
                        // settings rows are skipped. Examples are a page value that is not an
                        // integer or a failed local query. The settings connection is closed and
                        // only the message is shown.
                        myConnection.Close();
                        MessageBox.Show(e2.Message);

                    }

                }
            }
            else if(level=="1"||level=="2")
            {
                // Levels "1" and "2" both need deviceid; an empty id makes the click do nothing.
                // Level "2" also uses lv3name as the outlet's pduname.
                if (this.deviceid != "")
                {

                    label32.Text = "Hotname:         " + this.deviceid;
                    // An outlet (level "2") pages its own pduinfo2 rows, in the columns its first page
                    // shows.
                    string outlet = "pduname,pdutime,curent";
                    // The seven-column list is chosen only at level "2", and only when pduadd,
                    // given this fixed key and the device id, returns anything but "N/A". Because
                    // && stops early, pduadd is never called at level "1". At level "2" it is
                    // called on every click, before any database is opened.
                    if ((this.level == "2") && (this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.deviceid) != "N/A"))
                    {
                        // A seven-name list gives a seven-column result, which outletheaders
                        // recognises by column count alone.
                        outlet = "pduname,pdutime,pdukw,pdukwh,pduv,pdua,pdupf";
                    }
                    OleDbConnection myConnection = new OleDbConnection();
                    myConnection.ConnectionString = ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb");
                    // Same settings file and open-outside-try rule as the group path above.
                    myConnection.Open();


                    try
                    {
                        OleDbCommand objCommand = new OleDbCommand();
                        objCommand.CommandType = CommandType.Text;
                        objCommand.Connection = myConnection;
                        objCommand.CommandText = "SELECT * FROM databaseinfo ";
                        OleDbDataReader reader = objCommand.ExecuteReader();
                        DataTable datatable = new DataTable();
                        int fieldCount = reader.FieldCount;

                        for (int i = 0; i < fieldCount; i++)
                        {
                            string fieldName = reader.GetName(i);
                            datatable.Columns.Add(fieldName);
                        }


                        // As in the group path, each settings row runs its own query and may move
                        // page on again.
                        while (reader.Read())
                        {

                            // Same split as for groups: flag "1" picks a server by column 0, and
                            // any other flag reads the local Access file.
                            if (reader[5].ToString() == "1")
                            {
                                if (reader[0].ToString() == "mysql")
                                {

                                    // The page check runs before the try, so a non-integer page
                                    // goes to the outer catch rather than the settings question.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {

                                        MySqlConnection myconnection = null;
                                        try
                                        {
                                            string MyConString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                            myconnection = new MySqlConnection(MyConString);

                                            MySqlCommand mysqlcommand2 = myconnection.CreateCommand();
                                            myconnection.Open();


                                            string selectQuery = "";
   
                                                if (page.Text == "1")
                                                {
                                                    // Level "1" reads the device's pduinfo rows, oldest
                                                    // pdudate first, selected by ip.
                                                    selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + this.comboBox2.SelectedItem + "," + this.comboBox2.SelectedItem;
                                                }
                                                else
                                                {
                                                    // Same offset rule as the group query: with 20 rows
                                                    // and page "2" this gives "LIMIT 40,20".
                                                    selectQuery = "Select pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid ORDER BY pdudate LIMIT " + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + "," + this.comboBox2.SelectedItem;
                                                }
                                                // Level "2" replaces the pduinfo text built above.
                                                // It reads one outlet's pduinfo2 rows, newest
                                                // pdutime first, and always uses size × page as the
                                                // offset. With 20 rows at page "1" this gives "LIMIT
                                                // 20,20", the second-newest twenty.
                                                if (this.level == "2")
                                                {
                                                    selectQuery = "Select " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY pdutime DESC LIMIT " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + "," + this.comboBox2.SelectedItem.ToString();
                                                }
                                            

                                           
                                            MySqlDataAdapter sda = new MySqlDataAdapter(selectQuery, myconnection);
                                            // @deviceid is bound at both levels. @pduname is bound
                                            // only at level "2", because the pduinfo text never
                                            // contains it.
                                            sda.SelectCommand.Parameters.AddWithValue("@deviceid", this.deviceid);
                                            if (this.level == "2")
                                            {
                                                sda.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            }


                                            DataTable dt = new DataTable("log");
                                            // The seven-column layout below indexes columns 0 to
                                            // 6, matching the seven names in the pduinfo select
                                            // list.
                                            sda.Fill(dt);
                                            myconnection.Close();

                                            this.dataGridView4.DataSource = dt;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (this.level == "2")
                                            {
                                                // In the seven-column layout this passes 170 for the
                                                // name column and 120 for the time column.
                                                outletheaders(dt, 170, 120);
                                                this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                                // continue skips the device headers and the second
                                                // page increment below, since page has already moved
                                                // on. The loop then reads the next settings row.
                                                continue;
                                            }
                                            // Level "1" layout: seven columns in the order of the
                                            // select list, pdudate first.
                                            dataGridView4.Columns[0].HeaderText = "Date";
                                            dataGridView4.Columns[1].HeaderText = "Current";
                                            dataGridView4.Columns[2].HeaderText = "Voltage";
                                            dataGridView4.Columns[3].HeaderText = "Freq.";
                                            dataGridView4.Columns[4].HeaderText = "PF";
                                            dataGridView4.Columns[5].HeaderText = "Temp.";
                                            dataGridView4.Columns[6].HeaderText = "Humidity";
                                            // These widths also add up to 880, as in the group
                                            // layout.
                                            dataGridView4.Columns[0].Width = 170;
                                            dataGridView4.Columns[1].Width = 120;
                                            dataGridView4.Columns[2].Width = 150;
                                            dataGridView4.Columns[3].Width = 140;
                                            dataGridView4.Columns[4].Width = 100;
                                            dataGridView4.Columns[5].Width = 100;
                                            dataGridView4.Columns[6].Width = 100;

                                            page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception f)
                                        {
                                            // Same failure handling as the group path: close if
                                            // created, then ask whether to open the settings form.
                                            if (myconnection != null)
                                            {
                                                myconnection.Close();
                                            }
                                            DialogResult ds = MessageBox.Show(f.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (ds == DialogResult.Yes)
                                            {

                                                databassetting databassetting = new databassetting();

                                                databassetting.TopLevel = true;
                                                databassetting.Show();
                                            }
                                            if (ds == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    }
                                }
                                else if (reader[0].ToString() == "mssql")
                                {
                                    // Same integer page check for the SQL Server device query.
                                    if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                    {
                                        SqlConnection myconnection = null;
                                        try
                                        {
                                            string MyConString = "server=" + reader[1].ToString() + ";uid=" + reader[3].ToString() + ";pwd=" + reader[4].ToString() + ";database=" + reader[2].ToString();
                                            myconnection = new SqlConnection(MyConString);
                                            SqlCommand sqlCommand = myconnection.CreateCommand();
                                            myconnection.Open();


                                            string selectQuery = "";

                                            // The inner TOP list covers this device's rows only,
                                            // oldest first like the outer one. Rows that share a
                                            // pdudate are all excluded together.
                                            selectQuery = "Select TOP " + this.comboBox2.SelectedItem + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= @deviceid AND  [pdudate] NOT IN (Select TOP "
                                                         + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + " [pdudate] from pduinfo where ip= @deviceid ORDER BY [pdudate] ) ORDER BY [pdudate]";
                                            // Level "2" replaces the pduinfo text. Inner and outer
                                            // lists both run newest first. With 20 rows at page
                                            // "2", the newest 40 pdutimes are skipped and the next
                                            // 20 are shown, newest first.
                                            if (this.level == "2")
                                            {
                                                selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= @deviceid AND pduname= @pduname AND [pdutime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdutime] from pduinfo2 where ip= @deviceid AND pduname= @pduname ORDER BY [pdutime] DESC ) ORDER BY [pdutime] DESC";
                                            }
                                          

                                            SqlDataAdapter sda = new SqlDataAdapter(selectQuery, myconnection);
                                            // @deviceid, and at level "2" @pduname, each appear
                                            // twice in the text. SQL Server fills both places from
                                            // the one parameter.
                                            sda.SelectCommand.Parameters.AddWithValue("@deviceid", this.deviceid);
                                            if (this.level == "2")
                                            {
                                                sda.SelectCommand.Parameters.AddWithValue("@pduname", this.lv3name);
                                            }

                                            DataTable dt = new DataTable("log");
                                            sda.Fill(dt);
                                            myconnection.Close();

                                            this.dataGridView4.DataSource = dt;
                                            // An outlet's page has the headers and widths of its first page.
                                            if (this.level == "2")
                                            {
                                                // Same widths as the MySQL branch: 170 for name, 120
                                                // for time.
                                                outletheaders(dt, 170, 120);
                                                this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                                // As in the MySQL branch, continue avoids a second
                                                // increment and the device headers.
                                                continue;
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

                                            // Reached only at level "1"; level "2" has already
                                            // advanced page and continued.
                                            page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        }
                                        catch (Exception f)
                                        {
                                            if (myconnection != null)
                                            {
                                                myconnection.Close();
                                            }
                                            DialogResult ds = MessageBox.Show(f.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (ds == DialogResult.Yes)
                                            {

                                                databassetting databassetting = new databassetting();

                                                databassetting.TopLevel = true;
                                                databassetting.Show();
                                            }
                                            if (ds == DialogResult.No)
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
                                // Local branch for devices, again with no catch of its own. Errors
                                // here go to the outer handler.
                                if (int.Parse(this.page.Text) < int.Parse(this.countoage.Text))
                                {

                                    string MyConString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb";

                                    // Both "?" are bound by position to the device id added below
                                    // (an outlet's text takes its name for the last two).
                                    string selectQuery = "Select TOP " + this.comboBox2.SelectedItem + " pdudate,pducurrent, pduv,pdufreq,pdupf,pdutemp,pduhumidity from pduinfo where ip= ? AND  [pdudate] NOT IN (Select TOP "
                                                         + (int.Parse(comboBox2.SelectedItem.ToString()) * int.Parse(page.Text)).ToString() + " [pdudate] from pduinfo where ip= ? ORDER BY [pdudate] ) ORDER BY [pdudate]";
                                    // Level "2" replaces the text. Unlike the server branches, the
                                    // outer pduname test comes after the NOT IN list, so its ? is
                                    // the last placeholder.
                                    if (this.level == "2")
                                    {
                                        selectQuery = "Select TOP " + this.comboBox2.SelectedItem.ToString() + " " + outlet + " from pduinfo2 where ip= ? AND [pdutime] NOT IN (Select TOP " + (int.Parse(this.comboBox2.SelectedItem.ToString()) * int.Parse(this.page.Text)).ToString() + " [pdutime] from pduinfo2 where ip= ? AND pduname= ? ORDER BY [pdutime] DESC ) AND pduname= ? ORDER BY [pdutime] DESC";
                                    }
                                    OleDbConnection conn = new OleDbConnection(MyConString);
                                    OleDbCommand icmd = new OleDbCommand(selectQuery, conn);
                                    // The order of the additions matches the order of the ? marks.
                                    // In the level "1" text that is outer ip, then inner ip. In
                                    // the outlet text it is outer ip, inner ip, inner pduname, and
                                    // finally the outer pduname after the list.
                                    icmd.Parameters.AddWithValue("?", this.deviceid);
                                    icmd.Parameters.AddWithValue("?", this.deviceid);
                                    if (this.level == "2")
                                    {
                                        icmd.Parameters.AddWithValue("?", this.lv3name);
                                        icmd.Parameters.AddWithValue("?", this.lv3name);
                                    }
                                    conn.Open();
                                    icmd.CommandType = CommandType.Text;
                                    OleDbDataAdapter sda = new OleDbDataAdapter(icmd);
                                    DataTable dt = new DataTable();
                                    // Fill uses the open conn, which is closed right after.
                                    sda.Fill(dt);
                                    conn.Close();
                                    this.dataGridView4.DataSource = dt;
                                    // An outlet's page has the headers and widths of its first page.
                                    if (this.level == "2")
                                    {
                                        // Here the name column gets 120 and the time column 170,
                                        // the other way round from the two server branches.
                                        outletheaders(dt, 120, 170);
                                        this.page.Text = (int.Parse(this.page.Text) + 1).ToString();
                                        // The loop moves to the next settings row, leaving the
                                        // device headers and the increment below unused at level
                                        // "2".
                                        continue;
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

                                    // Advanced once per successful local row at level "1".
                                    page.Text = (int.Parse(this.page.Text) + 1).ToString();

                                }

                            }
                        }

                        
                        // The reader is closed before its connection, as in the group path.
                        reader.Close();
                        myConnection.Close();
                    }
                    catch (Exception e2)
                    {
                        // Any exception that escaped the device loop ends it here, after closing
                        // the settings connection.
                        myConnection.Close();
                        MessageBox.Show(e2.Message);

                    }

                }
            }
        }

        // An outlet's page gets the headers and widths of its first page: the seven columns of a
        // metering load, or the three of an outlet.
        void outletheaders(DataTable table, int namewidth, int timewidth)
        {
            // A seven-column result gets the metering names; any other count gets the three outlet
            // names. A result with fewer than three columns makes the loop below index past the
            // grid's columns and throw.
            string[] names = (table.Columns.Count == 7) ? new string[] { "Name", "Time", "Kw", "Kwh", "V", "A", "PF" } : new string[] { "Name", "Time", "Current" };
            // Only the first two widths of the seven-column layout come from the caller. The
            // three-column widths are fixed at 293, 293 and 294, which add up to 880.
            int[] widths = (table.Columns.Count == 7) ? new int[] { namewidth, timewidth, 150, 140, 100, 100, 100 } : new int[] { 293, 293, 294 };
            // The loop runs over the names, not the grid. Result columns beyond them keep the
            // header and width they had after binding.
            for (int c = 0; c < names.Length; c++)
            {
                dataGridView4.Columns[c].HeaderText = names[c];
                dataGridView4.Columns[c].Width = widths[c];
            }
        }
    }
}
