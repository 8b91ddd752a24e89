/*
 * Pages the event log shown in dataGridView5: choosing a page size in comboBox3 loads the first
 * page and recounts the pages, and button14 loads the next page. Both handlers first read
 * databaseinfo from the local Access file, sorted on statu descending. The first row chosen this
 * way decides the source: an active row of type mysql or mssql sends the query to that server,
 * using a connection string built from the row's fields, and any other first row sends it to the
 * events table of the same Access file. The handlers share state through the text of page2 and
 * countoage2. The size handler resets page2 to 1 and writes the page total to countoage2, and
 * button14 reads both and then raises page2, so it relies on the values the size handler last
 * wrote.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySql.Data;
using SnmpSharpNet;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Management;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Changes the page size. It reloads through button11_Click, resets the page number, works
        /// out the page total from the grid's row count, and then replaces the grid with either the
        /// newest size rows or every row.
        /// </summary>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The page total below divides dataGridView5.RowCount as it stands when button11_Click
            // returns, so the rows that call leaves in the grid set the count of events.
            button11_Click(sender, e);
            // Each size change starts again at page 1. button14 treats page2 as the number of
            // pages already skipped, so leaving an old value here would make the next page jump
            // ahead.
            page2.Text = "1";
            if (this.comboBox3.SelectedItem.ToString() != "ALL")
            {
                // Rounds the page total up. With 45 rows at size 20, 45 % 20 = 5, so the total is
                // 45 / 20 + 1 = 3 pages; 40 rows leave 0 and give 40 / 20 = 2. Any item other than
                // ALL must parse as an integer, and a size of 0 throws DivideByZeroException out
                // of this handler.
                if (dataGridView5.RowCount % int.Parse(this.comboBox3.SelectedItem.ToString()) > 0)
                {
                    countoage2.Text = (dataGridView5.RowCount / int.Parse(this.comboBox3.SelectedItem.ToString()) + 1).ToString();
                }
                else
                {
                    countoage2.Text = (dataGridView5.RowCount / int.Parse(this.comboBox3.SelectedItem.ToString())).ToString();
                }
            }
            else
            {
                // ALL puts every row on one page. Since page2 is also 1, the check in button14
                // fails, so that handler never tries to parse ALL as a number.
                countoage2.Text = "1";
            }
            // The ALL test is made again, here to choose between a sized first page and the whole
            // table.
            if (this.comboBox3.SelectedItem.ToString() != "ALL")
            {
                OleDbConnection conn = new OleDbConnection();
                // The Jet 4.0 OLE DB provider reads .mdb files and loads only in 32-bit processes.
                conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                // Open sits outside the try, so if the Access file cannot be opened the exception
                // leaves this handler instead of reaching the message box at the end.
                conn.Open();
                try
                {
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Connection = conn;
                    // Fields are read below by position: 0 is the server type, 1 the server, 2 the
                    // database, 3 the user and 4 the password, while index 5 is compared with 1 to
                    // decide whether the row is active.
                    cmd.CommandText = "Select * from databaseinfo ORDER BY statu DESC";
                    OleDbDataReader odatareader = cmd.ExecuteReader();
                    DataTable inf = new DataTable();
                    int arg = odatareader.FieldCount;
                    for (int i = 0; i < arg; i++)
                    {
                        String name = odatareader.GetName(i);
                        inf.Columns.Add(name);
                    }
                    // The active row ("1") sorts first, and the loop ends after the first row, so
                    // one row decides what is shown.
                    while (odatareader.Read())
                    {
                        // If the first row is active but its type is neither mysql nor mssql,
                        // nothing is queried and the grid keeps what button11_Click left in it.
                        // The same happens when databaseinfo has no rows and the loop body never
                        // runs.
                        if (odatareader[5].ToString() == "1")
                        {
                            // String == compares ordinally, so the type must match mysql or mssql
                            // exactly, including case.
                            if (odatareader[0].ToString() == "mysql")
                            {
                                try
                                {
                                    // The keys take fields 1, 3, 4 and 2 in that order, so
                                    // databaseinfo must keep those column positions for the
                                    // connection string to be built correctly.
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    MySqlConnection conn1 = new MySqlConnection(connectionString1);
                                    MySqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // MySQL takes the first page with LIMIT n, where SQL Server
                                    // and Access use TOP n, newest first as in "ALL".
                                    String sql = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString();
                                    MySqlDataAdapter dbAdapter = new MySqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    // Fill leaves an open connection open, which is why conn1 is
                                    // closed explicitly afterwards. The filled DataTable does not
                                    // need the connection and stays usable for binding.
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    // Binding a new table replaces the grid's rows and, when
                                    // columns are generated, its columns too, so the headers and
                                    // widths are set again each time. Indexes 0 to 3 follow the
                                    // select list eventtime, ip, pdu, event.
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                        dataGridView5.Columns[1].HeaderText = "IP";
                                        dataGridView5.Columns[2].HeaderText = "PDU";
                                        dataGridView5.Columns[3].HeaderText = "Evevt";
                                        // The four widths add up to 220 + 160 + 100 + 430 = 910
                                        // pixels.
                                        dataGridView5.Columns[0].Width = 220;
                                        dataGridView5.Columns[1].Width = 160;
                                        dataGridView5.Columns[2].Width = 100;
                                        dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ex)
                                {
                                    // A failure in connecting, querying or binding ends up here.
                                    // Yes opens databassetting as a separate top-level window
                                    // without waiting for it, and No says goodbye and closes this
                                    // form; a YesNo box returns no other result.
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        // Code still runs after Close returns, so the break and
                                        // the closing of the reader and the Access connection
                                        // below still happen.
                                        this.Close();
                                    }
                                }
                            }
                            else if (odatareader[0].ToString() == "mssql")
                            {
                                try
                                {
                                    // SqlClient accepts the same server, uid, pwd and database
                                    // keywords, so the string has the same format as in the MySQL
                                    // branch.
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    SqlConnection conn1 = new SqlConnection(connectionString1);
                                    SqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // TOP n combined with ORDER BY eventtime DESC returns the n
                                    // newest events, which is the same first page that LIMIT n
                                    // gives on MySQL.
                                    String sql = "Select TOP " + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    SqlDataAdapter dbAdapter = new SqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;

                                }
                                catch (Exception ex)
                                {
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }
                        }
                        else
                        {

                            // When the first row is not active, the page comes from the events
                            // table in the same Access file. This branch has no inner try, so its
                            // failures go to the outer catch, which shows only the message and
                            // offers no settings prompt.
                            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                            // Same TOP n query as the SQL Server branch, so all three sources show
                            // the same first page for the same data.
                            String sql = "Select TOP " + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                            OleDbConnection oleDbConnection = new OleDbConnection(connectionString);
                            OleDbCommand oleDbCommand = new OleDbCommand(sql, oleDbConnection);
                            oleDbConnection.Open();
                            oleDbCommand.CommandType = CommandType.Text;
                            OleDbDataAdapter adapter = new OleDbDataAdapter(oleDbCommand);
                            DataTable t1 = new DataTable();
                            adapter.Fill(t1);
                            oleDbConnection.Close();
                            this.dataGridView5.DataSource = t1;
                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                        }
                        break;
                    }
                    odatareader.Close();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // This catch receives errors from reading databaseinfo and from the Access
                    // branch. Server errors never reach it, because they are handled by the inner
                    // catches.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // The ALL branch repeats the same lookup of the active row, with the size clause
                // removed from each query.
                OleDbConnection conn = new OleDbConnection();
                conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                conn.Open();
                try
                {
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Connection = conn;
                    cmd.CommandText = "Select * from databaseinfo ORDER BY statu DESC";
                    OleDbDataReader odatareader = cmd.ExecuteReader();
                    DataTable inf = new DataTable();
                    int arg = odatareader.FieldCount;
                    for (int i = 0; i < arg; i++)
                    {
                        String name = odatareader.GetName(i);
                        inf.Columns.Add(name);
                    }
                    while (odatareader.Read())
                    {
                        if (odatareader[5].ToString() == "1")
                        {
                            if (odatareader[0].ToString() == "mysql")
                            {
                                try
                                {
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    MySqlConnection conn1 = new MySqlConnection(connectionString1);
                                    MySqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // Without LIMIT the whole events table is loaded, which fits
                                    // the single page that countoage2 was set to above.
                                    String sql = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    MySqlDataAdapter dbAdapter = new MySqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                        dataGridView5.Columns[1].HeaderText = "IP";
                                        dataGridView5.Columns[2].HeaderText = "PDU";
                                        dataGridView5.Columns[3].HeaderText = "Evevt";
                                        dataGridView5.Columns[0].Width = 220;
                                        dataGridView5.Columns[1].Width = 160;
                                        dataGridView5.Columns[2].Width = 100;
                                        dataGridView5.Columns[3].Width = 430;
                                }
                                catch (Exception ex)
                                {
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }
                            else if (odatareader[0].ToString() == "mssql")
                            {
                                try
                                {
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    SqlConnection conn1 = new SqlConnection(connectionString1);
                                    SqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // As in the MySQL branch, there is no TOP here, so every event
                                    // is returned newest first.
                                    String sql = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    SqlDataAdapter dbAdapter = new SqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;

                                }
                                catch (Exception ex)
                                {
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }
                        }
                        else
                        {
                            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                            // The Access branch also loads every event, and like the sized branch
                            // it has no inner try.
                            String sql = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                            OleDbConnection oleDbConnection = new OleDbConnection(connectionString);
                            OleDbCommand oleDbCommand = new OleDbCommand(sql, oleDbConnection);
                            oleDbConnection.Open();
                            oleDbCommand.CommandType = CommandType.Text;
                            OleDbDataAdapter adapter = new OleDbDataAdapter(oleDbCommand);
                            DataTable t1 = new DataTable();
                            adapter.Fill(t1);
                            oleDbConnection.Close();
                            this.dataGridView5.DataSource = t1;
                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                        }
                        break;
                    }
                    odatareader.Close();
                    conn.Close();
                }

                catch (Exception ex)
                {
                    // Only ex.Message is shown, and Form3 stays open.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Loads the page after the one page2 names and then increments page2, using the same
        /// lookup of the active row as the size handler. When page2 is not below countoage2,
        /// nothing loads and page2 stays as it is, so on the last page the button does nothing. The
        /// page total is not recounted here; it comes from the last size change.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            // The wait cursor covers the blocking queries below, and nothing in this method sets
            // it back.
            Cursor.Current = Cursors.WaitCursor;
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "Select * from databaseinfo ORDER BY statu DESC";
                OleDbDataReader odatareader = cmd.ExecuteReader();
                DataTable inf = new DataTable();
                int arg = odatareader.FieldCount;
                for (int i = 0; i < arg; i++)
                {
                    String name = odatareader.GetName(i);
                    inf.Columns.Add(name);
                }
                while (odatareader.Read())
                {
                    // As in the size handler, a first row that is not active sends the query to
                    // the Access branch, and an active row with an unknown type loads nothing and
                    // leaves page2 as it was.
                    if (odatareader[5].ToString() == "1")
                    {
                        if (odatareader[0].ToString() == "mysql")
                        {
                            // page2 is the page currently shown, counted from 1, so it also gives
                            // the number of pages to skip. With 45 events at size 20, countoage2
                            // is 3: at page2 1 the button shows rows 21 to 40 and sets page2 to 2,
                            // at 2 it shows rows 41 to 45 and sets 3, and at 3 the check fails.
                            // The check comes before any parse of comboBox3, so ALL is never
                            // parsed.
                            if (int.Parse(this.page2.Text) < int.Parse(this.countoage2.Text))
                            {
                                try
                                {
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    MySqlConnection conn1 = new MySqlConnection(connectionString1);
                                    MySqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // MySQL LIMIT offset,count. With a page size of 20 and page2
                                    // at 1, this gives LIMIT 20,20, which returns the 21st to 40th
                                    // rows, newest first as the first page.
                                    String sql = "Select  eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + (int.Parse(this.comboBox3.SelectedItem.ToString()) * int.Parse(this.page2.Text)).ToString() + "," + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString();
                                    MySqlDataAdapter dbAdapter = new MySqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                    // page2 rises only after the grid has been filled, so a failed
                                    // query leaves it on the page still shown, and trying again
                                    // asks for the same offset.
                                    this.page2.Text = (int.Parse(this.page2.Text) + 1).ToString();
                                }
                                catch (Exception ex)
                                {
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        this.Close();
                                    }
                                }
                            }

                        }
                        else if (odatareader[0].ToString() == "mssql")
                        {
                            // The same last-page check as in the MySQL branch, made again because
                            // each server type has its own branch.
                            if (int.Parse(this.page2.Text) < int.Parse(this.countoage2.Text))
                            {
                                try
                                {
                                    String connectionString1 = "server=" + odatareader[1].ToString() + ";uid=" + odatareader[3].ToString() + ";pwd=" + odatareader[4].ToString() + ";database=" + odatareader[2].ToString();
                                    SqlConnection conn1 = new SqlConnection(connectionString1);
                                    SqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // SQL Server paging skips the first size × page2 eventtime
                                    // values newest first, as the first page, then takes the next
                                    // TOP size rows in that order. With a size of 20 and page2 at
                                    // 2, the 40 newest eventtimes are excluded. Any row whose
                                    // eventtime equals one of the skipped values is excluded too,
                                    // even if that row was not itself among those shown.
                                    String sql = "Select TOP " + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString() + " eventtime,ip,pdu,event from events where [eventtime]NOT IN (Select TOP " + (int.Parse(this.comboBox3.SelectedItem.ToString()) * int.Parse(this.page2.Text)).ToString() + " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                                    SqlDataAdapter dbAdapter = new SqlDataAdapter(sql, conn1);
                                    DataTable dTable = new DataTable("log");
                                    dbAdapter.Fill(dTable);
                                    conn1.Close();
                                    this.dataGridView5.DataSource = dTable;
                                    dataGridView5.Columns[0].HeaderText = "Time";
                                    dataGridView5.Columns[1].HeaderText = "IP";
                                    dataGridView5.Columns[2].HeaderText = "PDU";
                                    dataGridView5.Columns[3].HeaderText = "Evevt";
                                    dataGridView5.Columns[0].Width = 220;
                                    dataGridView5.Columns[1].Width = 160;
                                    dataGridView5.Columns[2].Width = 100;
                                    dataGridView5.Columns[3].Width = 430;
                                    // page2 goes up only after a successful fill, as in the MySQL
                                    // branch.
                                    this.page2.Text = (int.Parse(this.page2.Text) + 1).ToString();
                                }
                                catch (Exception ex)
                                {
                                    DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        databassetting f = new databassetting();
                                        f.TopLevel = true;
                                        f.Show();
                                    }
                                    if (dialogResult == DialogResult.No)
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
                        // The Access source applies the same last-page check before building its
                        // query.
                        if (int.Parse(this.page2.Text) < int.Parse(this.countoage2.Text))
                        {
                            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                            // The Jet query has the same structure and order as the SQL Server
                            // one.
                            String sql = "Select TOP " + int.Parse(this.comboBox3.SelectedItem.ToString()).ToString() + " eventtime,ip,pdu,event from events where [eventtime]NOT IN (Select TOP " + (int.Parse(this.comboBox3.SelectedItem.ToString()) * int.Parse(this.page2.Text)).ToString() + " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                            OleDbConnection oleDbConnection = new OleDbConnection(connectionString);
                            OleDbCommand oleDbCommand = new OleDbCommand(sql, oleDbConnection);
                            oleDbConnection.Open();
                            oleDbCommand.CommandType = CommandType.Text;
                            OleDbDataAdapter adapter = new OleDbDataAdapter(oleDbCommand);
                            DataTable t1 = new DataTable();
                            adapter.Fill(t1);
                            oleDbConnection.Close();
                            this.dataGridView5.DataSource = t1;
                            dataGridView5.Columns[0].HeaderText = "Time";
                            dataGridView5.Columns[1].HeaderText = "IP";
                            dataGridView5.Columns[2].HeaderText = "PDU";
                            dataGridView5.Columns[3].HeaderText = "Evevt";
                            dataGridView5.Columns[0].Width = 220;
                            dataGridView5.Columns[1].Width = 160;
                            dataGridView5.Columns[2].Width = 100;
                            dataGridView5.Columns[3].Width = 430;
                            // page2 goes up only when Fill and the binding have both succeeded;
                            // otherwise the outer catch handles the error and page2 keeps its
                            // value.
                            this.page2.Text = (int.Parse(this.page2.Text) + 1).ToString();
                        }

                    }
                    // The first row, the active one if any, loads and moves the page once.
                    break;
                }
                // These closes run only when the try above ends without an exception.
                odatareader.Close();
                conn.Close();
             }
        
            catch (Exception ex)
            {
                // This catch also receives int.Parse failures when page2 or countoage2 holds text
                // that is not a number, as well as errors from the Access branch, and it shows
                // only the message.
                MessageBox.Show(ex.Message);
            }

        }
    }
}
