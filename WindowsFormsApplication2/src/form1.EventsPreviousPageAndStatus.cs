/*
 * Pages the event log grid back one page, polls monitored devices on a timer, and handles a few
 * menu, link and close events of the main form. The paging handler reads the Access table
 * databaseinfo, ordered by statu descending. It uses only the first row: if that row's statu is 1
 * it queries the events table on the MySQL or SQL Server host the row describes, otherwise the
 * events table in the Access file. The page number lives in the text of page2 and the page size in
 * comboBox3. The timer handler clears the status counters, walks the active groups and their
 * comma-separated IPs, starts a sendemail thread per IP, and sorts each IP into critical, warning,
 * normal or unreachable from six per-IP event dictionaries.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using SnmpSharpNet;
using System.Data.OleDb;
using System.Windows.Forms.DataVisualization;
using System.Data.SqlClient;
using System.Media;
using MySql.Data.MySqlClient;

using System.Net.Mail;
using System.Net.Mime;

namespace WindowsFormsApplication2
{
    public partial class form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Goes back one page only when devicename is not empty and page2 shows more than 1, so the
        /// page number never falls below 1; on page 1 the grid is left as it is.
        /// </summary>
        private void button15_Click(object sender, EventArgs e)//重绘数据表
        {
            Cursor.Current = Cursors.WaitCursor;
            if (devicename != "")
            {
                label38.Text = "Hotname:         " + deviceid;
                OleDbConnection conn2 = new OleDbConnection();
                conn2.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                conn2.Open();
                try
                {
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = conn2;
                    cmd.CommandText = "Select * from databaseinfo ORDER BY statu DESC";
                    // Columns are read by position: 0 is the engine name, 1 the server, 2 the
                    // database, 3 the user, 4 the password and 5 the active flag.
                    OleDbDataReader rd2 = cmd.ExecuteReader();
                    DataTable dt2 = new DataTable();
                    int col2 = rd2.FieldCount;
                    for (int i = 0; i < col2; i++)
                    {
                        string name = rd2.GetName(i);
                        dt2.Columns.Add(name);
                    }
                    while (rd2.Read())
                    {
                        // Only a statu of exactly "1" picks a remote engine; any other value,
                        // empty included, takes the Access branch.
                        if (rd2[5].ToString() == "1")
                        {
                            // With statu 1 but an engine name other than mysql or mssql, neither
                            // branch runs, so neither the page number nor the grid changes.
                            if (rd2[0].ToString() == "mysql")
                            {
                                // A non-numeric page2 text makes int.Parse throw, and the outer
                                // catch shows its message.
                                if (int.Parse(page2.Text) > 1)
                                {
                                    // The default query is page 1, the newest N rows, where N is
                                    // the selected page size; with no size selected, SelectedItem
                                    // is null and the outer catch reports the error.
                                    string selectQuery = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + comboBox3.SelectedItem.ToString();
                                    // The page number drops before the query runs, so if the query
                                    // fails the label still shows the new page.
                                    page2.Text = (int.Parse(page2.Text) - 1).ToString();
                                    // For the new page 1 the default query is kept; every other
                                    // page replaces it below.
                                    if (page2.Text == "1") { }
                                    else
                                    {
                                        // The MySQL offset is page size times (new page minus one).
                                        // With a page size of 20 going from page 3 to page 2, the
                                        // query is LIMIT 20,20, newest first as the first page.
                                        selectQuery = "Select  eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString() + "," + comboBox3.SelectedItem.ToString();
                                    }
                                    // On failure the user sees the exception and a yes/no prompt:
                                    // Yes opens a non-modal databassetting window, and No closes
                                    // this form, which also ends the application through
                                    // form1_FormClosed.
                                    try
                                    {
                                        // The connection string comes from row columns 1 to 4, in
                                        // the order server, uid, pwd, database.
                                        string dbConnStr = "server=" + rd2[1].ToString() + ";uid=" + rd2[3].ToString() + ";pwd=" + rd2[4].ToString() + ";database=" + rd2[2].ToString() + "";
                                        MySql.Data.MySqlClient.MySqlConnection dbConn = new MySql.Data.MySqlClient.MySqlConnection(dbConnStr);
                                        MySqlCommand dbCmd = dbConn.CreateCommand();
                                        dbConn.Open();
                                        // The adapter gets a connection that is already open, so
                                        // Fill leaves it open and the next line closes it.
                                        MySqlDataAdapter adapter = new MySqlDataAdapter(selectQuery, dbConn);
                                        DataTable table = new DataTable("log");
                                        adapter.Fill(table);
                                        dbConn.Close();
                                        // Binding the table makes the grid build one column per
                                        // selected field, so indexes 0 to 3 are eventtime, ip, pdu
                                        // and event in query order.
                                        dataGridView5.DataSource = table;
                                        dataGridView5.Columns[0].HeaderText = "Time";
                                        dataGridView5.Columns[1].HeaderText = "IP";
                                        dataGridView5.Columns[2].HeaderText = "PDU";
                                        dataGridView5.Columns[3].HeaderText = "Evevt";
                                        dataGridView5.Columns[0].Width = 220;
                                        dataGridView5.Columns[1].Width = 160;
                                        dataGridView5.Columns[2].Width = 100;
                                        dataGridView5.Columns[3].Width = 430;
                                    }
                                    catch (Exception p)
                                    {
                                        DialogResult dr = MessageBox.Show(p.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (dr == DialogResult.Yes)
                                        {
                                            databassetting f = new databassetting();

                                            f.TopLevel = true;
                                            f.Show();
                                        }
                                        if (dr == DialogResult.No)
                                        {
                                            MessageBox.Show("Good bye");
                                            this.Close();
                                        }
                                    }
                                }
                            }
                            else if (rd2[0].ToString() == "mssql")
                            {
                                if (int.Parse(page2.Text) > 1)
                                {
                                    // SQL Server has no LIMIT, so page 1 is TOP N ordered newest
                                    // first.
                                    string selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                    page2.Text = (int.Parse(page2.Text) - 1).ToString();
                                    if (page2.Text == "1") { }
                                    else
                                    {
                                        // Later pages skip rows whose eventtime is among the first
                                        // (page size times (new page minus one)) event times, newest
                                        // first as the first page. With a page size of 20 and a new
                                        // page of 2, the newest 20 times are excluded.
                                        selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events "
                                       + " where [eventtime]NOT IN (Select TOP "
                                       + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString()
                                       + " [eventtime] from events "
                                       + " ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                                    }
                                    // This branch has the same error prompt and grid setup as the
                                    // MySQL branch; only the connection and adapter types differ.
                                    try
                                    {
                                        string dbConnStr = "server=" + rd2[1].ToString() + ";uid=" + rd2[3].ToString() + ";pwd=" + rd2[4].ToString() + ";database=" + rd2[2].ToString() + "";
                                        SqlConnection dbConn = new SqlConnection(dbConnStr);
                                        SqlCommand dbCmd = dbConn.CreateCommand();
                                        dbConn.Open();
                                        SqlDataAdapter adapter = new SqlDataAdapter(selectQuery, dbConn);
                                        DataTable table = new DataTable("log");
                                        adapter.Fill(table);
                                        dbConn.Close();
                                        dataGridView5.DataSource = table;
                                        dataGridView5.Columns[0].HeaderText = "Time";
                                        dataGridView5.Columns[1].HeaderText = "IP";
                                        dataGridView5.Columns[2].HeaderText = "PDU";
                                        dataGridView5.Columns[3].HeaderText = "Evevt";
                                        dataGridView5.Columns[0].Width = 220;
                                        dataGridView5.Columns[1].Width = 160;
                                        dataGridView5.Columns[2].Width = 100;
                                        dataGridView5.Columns[3].Width = 430;
                                    }
                                    catch (Exception p)
                                    {
                                        DialogResult dr = MessageBox.Show(p.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                        if (dr == DialogResult.Yes)
                                        {
                                            databassetting f = new databassetting();

                                            f.TopLevel = true;
                                            f.Show();
                                        }
                                        if (dr == DialogResult.No)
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

                            // This is the Access fallback. It uses the same TOP and NOT IN form
                            // as the SQL Server branch, against C:\pdu.mdb.
                            if (int.Parse(page2.Text) > 1)
                            {

                                // The Access query opens a second connection to the same file
                                // while conn2 and its reader are still open.
                                string con = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                                string selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
                                page2.Text = (int.Parse(page2.Text) - 1).ToString();
                                if (page2.Text == "1") { }
                                else
                                {
                                    // NOT IN compares times only, so a row sharing its eventtime
                                    // with an excluded row is skipped too. With size 20 and new
                                    // page 2, if the 20th and 21st newest share a time, the 21st
                                    // is not on page 2.
                                    selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event"
                                        + " from events where [eventtime]NOT IN (Select TOP "
                                        + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString()
                                        + " [eventtime] from events "
                                        + " ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
                                }
                                // This branch has no try of its own; a failure goes to the outer
                                // catch, which shows only the message text and skips the closes
                                // after the loop.
                                OleDbConnection myconn = new OleDbConnection(con);
                                OleDbCommand oleload = new OleDbCommand(selectQuery, myconn);
                                myconn.Open();
                                oleload.CommandType = CommandType.Text;
                                OleDbDataAdapter adapter = new OleDbDataAdapter(oleload);
                                DataTable table = new DataTable();
                                adapter.Fill(table);
                                myconn.Close();
                                dataGridView5.DataSource = table;
                                dataGridView5.Columns[0].HeaderText = "Time";
                                dataGridView5.Columns[1].HeaderText = "IP";
                                dataGridView5.Columns[2].HeaderText = "PDU";
                                dataGridView5.Columns[3].HeaderText = "Evevt";
                                dataGridView5.Columns[0].Width = 220;
                                dataGridView5.Columns[1].Width = 160;
                                dataGridView5.Columns[2].Width = 100;
                                dataGridView5.Columns[3].Width = 430;
                            }
                        }
                        // The first row, the active one if any, loads and moves the page once.
                        break;
                    }
                    // The reader is closed before its connection; the loop above reads at most one
                    // row.
                    rd2.Close();
                    conn2.Close();
                }
                catch (Exception p)
                {
                    MessageBox.Show(p.Message);
                }
            }
        }


        /// <summary>
        /// Closing the main form ends the whole application, including when it is closed from the
        /// paging error prompt.
        /// </summary>
        private void form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLabel1.LinkVisited = true;
            System.Diagnostics.Process.Start("http://" + linkLabel1.Text);
        }

        //ping detecting
        private void timer2_Tick(object sender, EventArgs e)
        {
            // starsendemail holds only the thread started last on the previous tick, so this
            // aborts that one thread if it is still running; the others are tracked only in
            // statusthreads.
            if (starsendemail != null)
                if (starsendemail.IsAlive)
                {
                    starsendemail.Abort();
                }
            // statusthreads gains one thread per IP each tick, and this drops the ones that have
            // ended.
            statusthreads.RemoveAll(statusthread => !statusthread.IsAlive);

            // sumstatu keeps the previous tick's normal plus warning plus critical before they are
            // zeroed; for example 5, 2 and 1 give 8, and unreachable is not counted.
            sumstatu = int.Parse(normal.Text) + int.Parse(warninglable.Text) + int.Parse(criticallable.Text);
            criticallable.Text = "0";
            warninglable.Text = "0";
            normal.Text = "0";
            // alljj counts IPs across all groups this tick; indexjj counts within one group;
            // indexnum is the tree node of the current group, and it starts at 1 because node 0 is
            // the root.
            alljj = 0;
            num1 = 0;
            num2 = 0;
            unreachable.Text = "0";


            OleDbConnection conn2 = new OleDbConnection();
            conn2.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // Open runs before the try, so a failure to open the Access file is not handled by the
            // catch below.
            conn2.Open();
            try
            {
                indexnum = 1;
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = conn2;
                // statu is compared as the text '1', so only rows stored with that exact value are
                // polled.
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1' ";
                OleDbDataReader rd2 = cmd.ExecuteReader();
                DataTable dt2 = new DataTable();
                int col2 = rd2.FieldCount;
                for (int i = 0; i < col2; i++)
                {
                    string name = rd2.GetName(i);
                    dt2.Columns.Add(name);
                }
                while (rd2.Read())
                {
                    // The local devicename here is the group's IP list, not the form field checked
                    // by the paging handler.
                    string groupname = rd2[0].ToString();
                    string devicename = rd2[1].ToString();
                    // A row with an empty group name does not move indexnum, so node indexes
                    // follow only the named groups.
                    if (groupname != "")
                    {
                        if (devicename != "")
                        {
                            // Entries are used as written, without trimming.
                            string[] ipaddress = devicename.Split(',');
                            indexjj = 0;
                            foreach (string ip in ipaddress)
                            {
                                num3 = 0;
                                num4 = 0;
                                try
                                {
                                    // Add throws ArgumentException for a key that is already
                                    // there, so these lines seed "normal" only for a new IP and
                                    // keep its earlier state. The first Add that throws ends the
                                    // block, so the six dictionaries are kept with the same keys.
                                    eventtemp.Add(ip, "normal");
                                    eventtemp2.Add(ip, "normal");
                                    eventhumidity.Add(ip, "normal");
                                    eventhumidity2.Add(ip, "normal");
                                    eventcurrent.Add(ip, "normal");
                                    eventpercurrent.Add(ip, "normal");
                                }
                                catch (ArgumentException)
                                {

                                }
                                // SNMP v1 with community "public" on UDP port 161, with a 300 ms
                                // timeout and no retries.
                                OctetString community = new OctetString("public");
                                AgentParameters param = new AgentParameters(community);
                                param.Version = SnmpVersion.Ver1;
                                IpAddress agent = new IpAddress(ip);
                                UdpTarget target = new UdpTarget((IPAddress)agent, 161, 300, 0);

                                Pdu pdu = new Pdu(PduType.Get);
                                pdu.VbList.Add("1.3.6.1.2.1.1.1.0");
                                try
                                {
                                    // The root and the group node go back to image 0 for each IP.
                                    // An indexnum beyond the tree throws, and the empty catch then
                                    // skips the thread start for this IP.
                                    treeView1.Nodes[0].ImageIndex = 0;
                                    treeView1.Nodes[indexnum].ImageIndex = 0;
                                    treeView1.Nodes[0].SelectedImageIndex = 0;
                                    treeView1.Nodes[indexnum].SelectedImageIndex = 0;
                                    ParameterizedThreadStart par = new ParameterizedThreadStart(sendemail);
                                    starsendemail = new Thread(par);
                                    // The thread gets one string in the form "ip,group node
                                    // index,index in group,overall index".
                                    starsendemail.Start(ip + "," + indexnum.ToString() + "," + indexjj.ToString() + "," + alljj.ToString());
                                    statusthreads.Add(starsendemail);
                                }
                                catch (Exception)
                                {

                                }
                                target.Dispose();

                                // The single & evaluates every operand, so pduadd2 is called for
                                // every IP. An IP counts as unreachable only when that call
                                // returns "iperror" and temp, temp2, humidity and current are all
                                // still "normal".
                                if (pduadd2("1.3.6.1.2.1.1.1.0", ip) == "iperror" & eventtemp[ip] == "normal" & eventtemp2[ip] == "normal" & eventhumidity[ip] == "normal" & eventcurrent[ip] == "normal")
                                {
                                    num2 += 1;
                                }
                                else
                                {
                                    // Overload wins over warning and warning over normal; for
                                    // example, current at "warning" with temp at "upper" counts
                                    // one warning. An IP with none of the listed values in any
                                    // dictionary is counted nowhere.
                                    if (eventcurrent[ip] == "overload" | eventpercurrent[ip] == "overload")
                                    {
                                        criticallable.Text = (int.Parse(criticallable.Text) + 1).ToString();
                                    }
                                    else if (eventpercurrent[ip] == "warning" | eventcurrent[ip] == "warning" | eventtemp[ip] == "upper" | eventtemp2[ip] == "upper" | eventtemp[ip] == "lower" | eventtemp2[ip] == "lower" | eventhumidity[ip] == "upper" | eventhumidity2[ip] == "upper" | eventhumidity[ip] == "lower" | eventhumidity2[ip] == "lower")
                                    {
                                        // A warning is counted only while the root node shows no
                                        // image 3 in either its normal or selected state.
                                        if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 3)
                                        {
                                            warninglable.Text = (int.Parse(warninglable.Text) + 1).ToString();
                                        }
                                    }
                                    else if (eventpercurrent[ip] == "normal" | eventcurrent[ip] == "normal" | eventtemp[ip] == "normal" | eventtemp2[ip] == "normal"
                                        | eventhumidity[ip] == "normal" | eventhumidity2[ip] == "normal")
                                    {
                                        normal.Text = (int.Parse(normal.Text) + 1).ToString();
                                    }
                                }

                                indexjj += 1;
                                alljj += 1;
                            }
                        }
                        // indexnum moves once per named group, even when the group's IP list is
                        // empty.
                        indexnum += 1;
                    }
                }
                // The unreachable label is set once, after all groups, from num2.
                unreachable.Text = num2.ToString();
                rd2.Close();
                cmd.Dispose();
                conn2.Close();
            }
            catch (Exception p)
            {
                MessageBox.Show(p.Message);
            }
        }
        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)//close program
        {
            // The window is minimized before Application.Exit ends the message loop and closes the
            // application's forms.
            this.WindowState = FormWindowState.Minimized;
            Application.Exit();
        }
        private void contextMenuStrip4_Opening(object sender, CancelEventArgs e)
        {

        }
        private void button17_Click(object sender, EventArgs e)
        {
            MessageBox.Show("asd");
        }
        private void button17_Click_1(object sender, EventArgs e)
        {
            MessageBox.Show("button");
        }

        private void button7_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each click opens another non-modal removiepo window; earlier ones stay open.
        /// </summary>
        private void removePerOutletDataLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            removiepo f = new removiepo();
            f.TopLevel = true;
            f.Show();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose, not from a finalizer, and
            // base.Dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
