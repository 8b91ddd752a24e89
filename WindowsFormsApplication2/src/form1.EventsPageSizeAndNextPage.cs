/*
 * Two form1 event handlers show the events log in dataGridView5 one page at a time. Three controls
 * hold the shared state: comboBox3 gives the page size or "ALL", page2 holds the 1-based page now
 * shown, and countoage2 holds the page count. Changing the page size resets page2, works out
 * countoage2 and loads the first page. The next-page button then loads the page after page2 and
 * advances it, so it relies on the page-size handler having set both numbers first. Both handlers
 * read the first row of the databaseinfo table in the local Access file to choose the source: a
 * MySQL server, a SQL Server, or the events table in that same Access file.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using SnmpSharpNet;
using System.ServiceProcess;
using System.Management;

using System.Security.Cryptography;
namespace WindowsFormsApplication2
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public partial class form1 : System.Windows.Forms.Form
    {
        //判斷每頁資料筆數的comboBox有沒有變動
        //有的話就把Data Grid View變更筆數
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs the button11 handler first with the same sender and arguments, so the row count
            // used below is the grid's count after that handler returns, before this handler
            // reloads the grid.
            button11_Click(sender, e);
            // A new page size restarts at page 1, which matches the first page loaded below. The
            // next-page handler multiplies page2 by the size to find its offset, so page2 must
            // stay in step with what the grid shows.
            page2.Text = "1";
            // Any item other than "ALL" must be a whole number. The int.Parse calls in this part
            // sit outside any try, so a FormatException would leave the handler before anything
            // loads.
            if (comboBox3.SelectedItem.ToString() != "ALL")
            {
                // Page count is the row count divided by the size, rounded up. For example, 45
                // rows at 20 per page leave remainder 5, so 45 / 20 + 1 = 3 pages; 40 rows give
                // exactly 2; 0 rows give 0.
                if (dataGridView5.RowCount % int.Parse(comboBox3.SelectedItem.ToString()) > 0)
                {
                    countoage2.Text = (dataGridView5.RowCount / int.Parse(comboBox3.SelectedItem.ToString()) + 1).ToString();
                }
                else
                {
                    countoage2.Text = (dataGridView5.RowCount / int.Parse(comboBox3.SelectedItem.ToString())).ToString();
                }
            }
            else
            {
                // "ALL" counts as one page. The next-page test page2 < countoage2 is then 1 < 1,
                // which is false, so that handler never tries to parse "ALL" as a number.
                countoage2.Text = "1";
            }
            // The same test picks between two copies of the loading code. They differ only in
            // whether the SQL limits the rows to the page size.
            if (comboBox3.SelectedItem.ToString() != "ALL")
            {
                OleDbConnection conn=new OleDbConnection();
                // The same Access file holds both the databaseinfo settings table and the events
                // table used as the fallback source below.
                conn.ConnectionString=@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                // The connection opens before the try, so a failure to open the file is not caught
                // by the message box at the end of this branch.
                conn.Open();
                try
                {
                    OleDbCommand objCommand = new OleDbCommand();
                    objCommand.CommandType=CommandType.Text;
                    objCommand.Connection=conn;
                    objCommand.CommandText = "Select * from databaseinfo ORDER BY statu DESC";

                    OleDbDataReader dr = objCommand.ExecuteReader();
                    DataTable dt = new DataTable();
                    //以fieldCount取得查詢出有多少欄位,並於dataTable宣告多個DataColumn的欄位
                    int count = dr.FieldCount;
                    for (int i = 0; i < count; i++)
                    {
                        String name = dr.GetName(i);
                        dt.Columns.Add(name);
                    }
                    // The active row ("1") sorts first, and the loop ends after the first row, so
                    // one row decides what is shown.
                    while (dr.Read())
                    {
                        // Settings are read by position: 0 is the server type, 1 the server, 2 the
                        // database name, 3 the user, 4 the password and 5 the active flag,
                        // compared as text. If the flag is not "1", the Access events table is
                        // used. If it is "1" but the type is neither "mysql" nor "mssql", no
                        // branch runs and the grid keeps its previous contents.
                        if (dr[5].ToString() == "1")
                        {
                            if (dr[0].ToString() == "mysql")
                            {
                                try
                                {
                                    // The connection string is built from settings columns 1, 3, 4
                                    // and 2 for the server, uid, pwd and database keys.
                                    string mysqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd="+ dr[4].ToString() +";database=" + dr[2].ToString();
                                
                                    MySql.Data.MySqlClient.MySqlConnection dataBaseConn =new MySql.Data.MySqlClient.MySqlConnection(mysqlconn);
                                    MySql.Data.MySqlClient.MySqlCommand dataBasecmd=dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // LIMIT n returns at most n rows for the first page, newest
                                    // first as in ALL mode.
                                    string SQL="Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT "+comboBox3.SelectedItem.ToString();//查詢limt 資料量
                                    MySql.Data.MySqlClient.MySqlDataAdapter mda = new MySql.Data.MySqlClient.MySqlDataAdapter(SQL,dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    // Fill copies the rows into the DataTable, so the connection
                                    // can be closed before binding and the grid still shows them.
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;//再由 Data Grid View 呈現資料

                                    // Indices 0 to 3 follow the SELECT list order eventtime, ip,
                                    // pdu, event, so changing that list also changes which column
                                    // gets which header and width.
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ee)
                                {
                                    // On a remote failure the full exception text and a Yes/No
                                    // prompt are shown. Yes opens the databassetting window
                                    // without waiting for it. No shows a farewell box and closes
                                    // this form.
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }
                                    if (dresult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        // After Close the handler still carries on: the loop
                                        // breaks and the reader and settings connection below are
                                        // closed.
                                        this.Close();
                                    }
                                }
                                //mysql 模式
                            }
                            else if (dr[0].ToString() == "mssql")
                            {
                                try
                                {
                                    // The SqlClient connection uses the same key layout and
                                    // settings columns as the MySQL branch.
                                    string mssqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                    System.Data.SqlClient.SqlConnection dataBaseConn = new System.Data.SqlClient.SqlConnection(mssqlconn);

                                    System.Data.SqlClient.SqlCommand dataBasecmd = dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // SQL Server takes TOP n in place of MySQL's LIMIT n. The
                                    // result is still the newest n events by eventtime.
                                    String SQL = "Select TOP " + comboBox3.SelectedItem.ToString() +
                                             " eventtime,ip,pdu,event from events " + //查詢limt 資料量
                                                    "ORDER BY eventtime DESC";
                                    System.Data.SqlClient.SqlDataAdapter mda = new System.Data.SqlClient.SqlDataAdapter(SQL, dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;//再由 Data Grid View 呈現資料

                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;

                                }
                                catch (Exception ee)
                                {
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }

                                    if (dresult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }
                        }
                        else
                        {
                            string dbconn = "";
                            // Fallback when the settings row is not active: events come from the
                            // Access file, and failures here reach only the outer catch.
                            dbconn = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";

                            // Jet SQL also uses TOP n, with the same column list and order as the
                            // remote queries, so the header and width settings below still line
                            // up.
                            String SQL = "Select TOP "+comboBox3.SelectedItem.ToString()+" eventtime,ip,pdu,event from events ORDER BY eventtime DESC"; //查詢limt 資料量

                            
                            OleDbConnection dataBaseConn =new OleDbConnection(dbconn);
                            OleDbCommand dataBasecmd = new OleDbCommand(SQL, dataBaseConn);
                            dataBaseConn.Open();
                            
                            dataBasecmd.CommandType = CommandType.Text;

                            OleDbDataAdapter da = new OleDbDataAdapter(dataBasecmd);
                            DataTable dt1 = new DataTable();
                            // The connection is already open, so Fill leaves it open, and the next
                            // line closes it.
                            da.Fill(dt1);
                            dataBaseConn.Close();
                            dataGridView5.DataSource = dt1;
                            //再由 Data Grid View 呈現資料

                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                        }
                        // This break makes the loop handle one row at most. If databaseinfo is
                        // empty, the loop body never runs and the grid is left as it was.
                        break;
                    }
                    // The reader is closed before its connection, since the connection cannot run
                    // other work while the reader is open.
                    dr.Close();
                    conn.Close();
                }
                catch (Exception ee)
                {

                    // This catch covers reading the settings table and the Access fallback, and
                    // shows only the message. Remote-server failures are handled by the inner
                    // catches above.
                    MessageBox.Show(ee.Message);
                }
            }
            else
            {
                //資料筆數 ALL
                OleDbConnection conn=new OleDbConnection();
                conn.ConnectionString=@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                // Also opened outside the try, as in the limited branch, so a failure to open the
                // Access file is not caught below.
                conn.Open();
                try
                {
                    OleDbCommand objCommand = new OleDbCommand();
                    objCommand.CommandType=CommandType.Text;
                    objCommand.Connection=conn;
                    objCommand.CommandText = "Select * from databaseinfo ORDER BY statu DESC";

                    OleDbDataReader dr = objCommand.ExecuteReader();
                    DataTable dt = new DataTable();
                    //以fieldCount取得查詢出有多少欄位,並於dataTable宣告多個DataColumn的欄位
                    int count = dr.FieldCount;
                    for (int i = 0; i < count; i++)
                    {
                        String name = dr.GetName(i);
                        dt.Columns.Add(name);
                    }
                    while (dr.Read())
                    {
                        // Same source choice as the limited branch: the active flag and server
                        // type pick MySQL, SQL Server or the local Access events table.
                        if (dr[5].ToString() == "1")
                        {
                            if (dr[0].ToString() == "mysql")
                            {
                                //mysql mode
                                try
                                {
                                    string mysqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                
                                    MySql.Data.MySqlClient.MySqlConnection dataBaseConn =new MySql.Data.MySqlClient.MySqlConnection(mysqlconn);
                                    MySql.Data.MySqlClient.MySqlCommand dataBasecmd=dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // No LIMIT here: every event row loads, newest first.
                                    // countoage2 was set to 1, so the next-page button does
                                    // nothing in this mode.
                                    String SQL="Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    MySql.Data.MySqlClient.MySqlDataAdapter mda = new MySql.Data.MySqlClient.MySqlDataAdapter(SQL,dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;

                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ee)
                                {
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }
                                    if (dresult == DialogResult.No)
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
                                    string mssqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                    System.Data.SqlClient.SqlConnection dataBaseConn = new System.Data.SqlClient.SqlConnection(mssqlconn);

                                    System.Data.SqlClient.SqlCommand dataBasecmd = dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // SQL Server query without TOP. It returns the whole events
                                    // table in the same column order as the paged queries.
                                    String SQL = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    System.Data.SqlClient.SqlDataAdapter mda = new System.Data.SqlClient.SqlDataAdapter(SQL, dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;

                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;

                                }
                                catch (Exception ee)
                                {
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }

                                    if (dresult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }

                        }
                        else
                        {
                            string dbconn = "";
                            dbconn = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                            // Unlimited Access query for an inactive settings row. It uses the
                            // same columns and order as the paged version.
                            String SQL = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                            
                            OleDbConnection dataBaseConn =new OleDbConnection(dbconn);
                            OleDbCommand dataBasecmd= new OleDbCommand (SQL,dataBaseConn);
                            dataBaseConn.Open();
                            dataBasecmd.CommandType = CommandType.Text;
                            OleDbDataAdapter da = new OleDbDataAdapter(dataBasecmd);
                            DataTable dt1 = new DataTable();
                            da.Fill(dt1);
                            dataBaseConn.Close();
                            dataGridView5.DataSource = dt1;

                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                        }
                        // As in the limited branch, only the first settings row is used, and the
                        // reader and connection are then closed.
                        break;
                    }
                    dr.Close();
                    conn.Close();
                }
                catch (Exception ee)
                {

                    // Shows only the exception message for failures in reading settings or in the
                    // Access path.
                    MessageBox.Show(ee.Message);
                }
            }
        }

        //下一頁
        private void button14_Click(object sender, EventArgs e)
        {
            // The wait cursor is set before the database round trips below.
            Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;
            OleDbConnection conn=new OleDbConnection();
            conn.ConnectionString=@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
            // Opened before the try, so a failure to open the settings file is not caught by the
            // message box at the end.
            conn.Open();
            try
            {
                OleDbCommand objCommand = new OleDbCommand();
                objCommand.CommandType=CommandType.Text;
                objCommand.Connection=conn;
                objCommand.CommandText = "Select * from databaseinfo ORDER BY statu DESC";

                OleDbDataReader dr = objCommand.ExecuteReader();
                DataTable dt = new DataTable();
                //以fieldCount取得查詢出有多少欄位,並於dataTable宣告多個DataColumn的欄位
                int count = dr.FieldCount;
                for (int i = 0; i < count; i++)
                {
                    String name = dr.GetName(i);
                    dt.Columns.Add(name);
                }
                // As in the page-size handler, only the first settings row (the active one sorts
                // first) loads.
                while (dr.Read())
                {
                    // Same settings layout as the page-size handler: column 5 is the active flag
                    // and column 0 chooses the server type.
                    if (dr[5].ToString() == "1")
                    {
                        if (dr[0].ToString() == "mysql")
                        {
                            //mysql mode
                            if (int.Parse(page2.Text) < int.Parse(countoage2.Text))
                            {
                                try
                                {
                                    // The MySQL connection string uses the same column layout as
                                    // in the page-size handler.
                                    string mysqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                
                                    MySql.Data.MySqlClient.MySqlConnection dataBaseConn =new MySql.Data.MySqlClient.MySqlConnection(mysqlconn);
                                    MySql.Data.MySqlClient.MySqlCommand dataBasecmd=dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // MySQL LIMIT offset,count. page2 is the 1-based page now
                                    // shown, so size * page2 is the offset of the first row of the
                                    // next page. For example, at 20 per page on page 1 this gives
                                    // LIMIT 20,20, which is rows 21 to 40, newest first as the first page.
                                    String SQL="Select  eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT "+(int.Parse(comboBox3.SelectedItem.ToString())*int.Parse(page2.Text)).ToString()+","+comboBox3.SelectedItem.ToString();
                                    MySql.Data.MySqlClient.MySqlDataAdapter mda = new MySql.Data.MySqlClient.MySqlDataAdapter(SQL,dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;

                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                    // page2 advances only after the fill and binding succeed. An
                                    // exception jumps to the catch and leaves the page number
                                    // unchanged, so the next click retries the same offset.
                                    page2.Text=(int.Parse(page2.Text)+1).ToString();;
                                }
                                catch (Exception ee)
                                {
                                    // Same recovery prompt as in the page-size handler: Yes opens
                                    // databassetting and No closes the form.
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }

                                    if (dresult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }
                        }
                        else if (dr[0].ToString() == "mssql")
                        {
                            // Same guard as the MySQL branch. It keeps page2 from going past
                            // countoage2.
                            if (int.Parse(page2.Text) < int.Parse(countoage2.Text))
                            {
                                try
                                {
                                    // The SqlClient connection string is built from the same
                                    // settings columns.
                                    string mssqlconn = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                    System.Data.SqlClient.SqlConnection dataBaseConn = new System.Data.SqlClient.SqlConnection(mssqlconn);

                                    System.Data.SqlClient.SqlCommand dataBasecmd = dataBaseConn.CreateCommand();
                                    dataBaseConn.Open();
                                    // This skips the first size * page2 eventtime values, newest
                                    // first as the first page, then takes the next size rows in
                                    // that order. For example, at 20 per page on page 2 it excludes
                                    // the newest 40 times. Any row whose eventtime equals one of the
                                    // excluded values is also left out.
                                    String SQL = "Select TOP " + comboBox3.SelectedItem.ToString() +
      " eventtime,ip,pdu,event from events where [eventtime]NOT IN (Select TOP " +
    (int.Parse(comboBox3.SelectedItem.ToString()) * int.Parse(page2.Text)).ToString() +
    " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                                    // SQL Server has no LIMIT offset form here, so the NOT IN
                                    // subquery above stands in for the offset.
                                    System.Data.SqlClient.SqlDataAdapter mda = new System.Data.SqlClient.SqlDataAdapter(SQL, dataBaseConn);
                                    DataTable TheArea = new DataTable("log");
                                    mda.Fill(TheArea);
                                    dataBaseConn.Close();
                                    dataGridView5.DataSource = TheArea;

                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                    // The page advances only after the grid is bound to the new
                                    // rows.
                                    page2.Text=(int.Parse(page2.Text)+1).ToString();

                                }
                                catch (Exception ee)
                                {
                                    // A failure shows the exception and the same Yes/No prompt,
                                    // and leaves page2 as it was.
                                    DialogResult dresult = MessageBox.Show((ee.ToString() + "Do you want to modify database settings?"), "Open database failed", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question);
                                    if (dresult == DialogResult.Yes)
                                    {
                                        databassetting f3 = new databassetting();
                                        f3.TopLevel = true;
                                        f3.Show();
                                    }

                                    if (dresult == DialogResult.No)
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
                        // The Access fallback uses the same guard as the remote branches, so
                        // clicks past the last page do nothing here either.
                        if (int.Parse(page2.Text) < int.Parse(countoage2.Text))
                        {
                            string dbconn = "";
                            dbconn = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                            // Jet SQL uses the same NOT IN paging as the SQL Server branch. For
                            // example, at 20 per page on page 1, the inner TOP 20 removes the
                            // newest 20 eventtime values and the outer TOP 20 takes the next 20.
                            // Rows that share an excluded eventtime are skipped too.
                            String SQL = "Select TOP "+comboBox3.SelectedItem.ToString()+" eventtime,ip,pdu,event from events where [eventtime]NOT IN (Select TOP "+(int.Parse(comboBox3.SelectedItem.ToString())*int.Parse(page2.Text)).ToString()+ " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                            OleDbConnection dataBaseConn =new OleDbConnection(dbconn);
                            OleDbCommand dataBasecmd= new OleDbCommand (SQL,dataBaseConn);
                            dataBaseConn.Open();
                            dataBasecmd.CommandType = CommandType.Text;
                            OleDbDataAdapter da = new OleDbDataAdapter(dataBasecmd);
                            DataTable dt1 = new DataTable();
                            // The command's connection is already open, so Fill leaves it open,
                            // and the next line closes it.
                            da.Fill(dt1);
                            dataBaseConn.Close();
                            dataGridView5.DataSource = dt1;
                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                            
                            // Advanced only after the rows are bound. An exception before this
                            // point reaches the outer catch with page2 unchanged.
                            page2.Text=(int.Parse(page2.Text)+1).ToString();
                        }
                    }
                    // The first row, the active one if any, loads and moves the page once.
                    break;
                }
                // Closed in the same order as in the page-size handler: reader first, then the
                // settings connection.
                dr.Close();
                conn.Close();
            }
            catch (Exception ee)
            {

                // Catches failures in reading settings and in the Access path, and shows only the
                // message. page2 stays at the page last shown.
                MessageBox.Show(ee.Message);
            }
        }
    }
}
