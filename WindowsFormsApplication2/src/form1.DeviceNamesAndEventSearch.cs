/*
 * Rebuilds the device tree from the groups stored in the local Access file, and loads the event
 * log from whichever database the configuration table marks. The rebuild first stops both timers,
 * the status threads and any running PDU info thread. It then lists each group under the root "All
 * Device" node, with one child per comma-separated address placed both under its group and under
 * the root. Each address is passed to pduload. Whether device names are fetched over SNMP depends
 * on button6's text, which is flipped at the end of every rebuild. After that the form's load
 * handler is run again. The event search reads the databaseinfo table and fills dataGridView5 from
 * MySQL, SQL Server or the Access file, using either a month filter or a date range chosen by two
 * radio buttons.
 */
using System;
using System.Net;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.VisualStyles;
using SnmpSharpNet;


using System.Management;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;

namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {
        private void changeDeviceNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only a thread that exists and is still running is aborted. This and the timer and
            // status-thread shutdown below all happen before the tree is cleared and rebuilt.
            if (threadpduinfo != null && threadpduinfo.IsAlive)
            {
                threadpduinfo.Abort();
            }
            timer1.Enabled = false;
            timer2.Enabled = false;
            endstatusthreads();
            // iprow counts addresses across all groups and is never reset, while indexrow restarts
            // at zero for each group. For two groups holding "a,b" and "c", pduload receives
            // (group 1, index 0, overall 0), (1, 1, 1) and (2, 0, 2).
            int iprow=0;
            staracc = "0";
            string PDUname = "";
            // The tree is emptied and the root is added first, so the root is always Nodes[0] and
            // the groups start at index 1.
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("All Device");
            OleDbConnection cn = new OleDbConnection();
            cn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            try
            {
                cn.Open();
                // rows starts at 1 because Nodes[0] is the root. It is only advanced after a group
                // node has been added, so Nodes[rows] is always the group currently being filled.
                int rows = 1;
                OleDbCommand cmd2 = new OleDbCommand();
                cmd2.CommandType = CommandType.Text;
                cmd2.Connection = cn;
                cmd2.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'  ";
                OleDbDataReader dr;
                dr = cmd2.ExecuteReader();

                while (dr.Read())
                {
                    groupname = dr[0].ToString();
                    // The devicename field is overwritten only for rows with a non-empty group
                    // name. Rows with an empty group are skipped entirely by the check below, so
                    // their device list is never used.
                    devicename = groupname != "" ? dr[1].ToString() : devicename;
                    if (groupname != "")
                    {
                        treeView1.Nodes.Add(groupname);
                        if (devicename != "")
                        {
                            string[] addresses = devicename.Split(',');
                            int indexrow = 0;
                            foreach (string address in addresses)
                            {
                                // The SNMP lookup only runs while button6 shows "1". Because the
                                // text is toggled after every rebuild, successive rebuilds
                                // alternate between named nodes and plain address nodes.
                                if (button6.Text == "1")
                                {
                                    ip = address;
                                    // SNMP v1 Get with the "public" community to UDP port 161,
                                    // with a 1000 ms timeout and no retries. The requested OID is
                                    // the standard MIB-II sysName, so the node shows the device's
                                    // own name.
                                    OctetString community = new OctetString("public");          
                                    AgentParameters param = new AgentParameters(community);
                                    param.Version = SnmpVersion.Ver1;                         
                                    IpAddress agent = new IpAddress(ip);
                                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                                    Pdu pdu = new Pdu(PduType.Get);
                                    pdu.VbList.Add(".1.3.6.1.2.1.1.5.0");
                                    try
                                    {
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        PDUname = result.Pdu.VbList[0].Value.ToString();
                                        treeView1.Nodes[rows].Nodes.Add(PDUname);
                                        treeView1.Nodes[0].Nodes.Add(PDUname);
                                        // pduload is called only after a successful reply. If the
                                        // request or the cast to SnmpV1Packet throws, the catch
                                        // below labels the nodes with the bare address and pduload
                                        // is skipped for that device.
                                        pduload(ip, rows, indexrow, iprow);
                                    }
                                    catch (Exception)
                                    {
                                        treeView1.Nodes[rows].Nodes.Add(ip);
                                        treeView1.Nodes[0].Nodes.Add(ip);
                                    }
                                    // Both the success and failure paths reach the dispose and the
                                    // counter updates, so the indexes stay aligned with the node
                                    // positions either way.
                                    target.Dispose();
                                    indexrow = indexrow + 1;
                                    iprow = iprow + 1;
                                }
                                else
                                {
                                    ip = address;
                                    treeView1.Nodes[0].Nodes.Add(ip);
                                    treeView1.Nodes[rows].Nodes.Add(ip);
                                    // Without SNMP every address is passed to pduload
                                    // unconditionally, and the node text is the address itself.
                                    pduload(ip, rows, indexrow, iprow);

                                    indexrow = indexrow + 1;
                                    iprow = iprow + 1;
                                }

                            }
                        }
                        rows = rows + 1;
                    }
                }
                // The toggle maps "0" to "1" and any other text to "0", and it runs only when the
                // whole query succeeded. A failure lands in the catch and leaves the mode
                // unchanged.
                if (button6.Text == "0")
                {
                    button6.Text = "1";
                }
                else
                {
                    button6.Text = "0";
                }
                dr.Close();
                cmd2.Dispose();
                cn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The load handler runs even after a database error, so the form reinitialises on top
            // of whatever part of the tree was built.
            form1_Load(sender, e);          
        }

        /// <summary>
        /// This menu entry only forwards to the main rebuild handler.
        /// </summary>
        private void changeDeviceNameToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// This menu entry also forwards to the main rebuild handler.
        /// </summary>
        private void changeDeviceNameToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Loads the event log from the database kind marked active (column 5 equal to "1") in
        /// databaseinfo. Column 0 selects mysql or mssql, and columns 1 to 4 give server, database,
        /// user and password. Any other row uses the local Access file. The events go to
        /// dataGridView5.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            // startOrMonth holds either a two-digit month such as "05", later parsed to 5, or the
            // range start as yyyy/MM/dd, depending on radioButton7. endDate is used only in range
            // mode.
            string startOrMonth = "";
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


                // Every row of databaseinfo is processed and each branch replaces dataGridView5's
                // DataSource, so the grid shows the result of the last row that loads
                // successfully. A marked row whose type is neither mysql nor mssql changes
                // nothing.
                while (dr.Read())
                {

                    if (dr[5].ToString() == "1")
                    {
                        if (dr[0].ToString() == "mysql")
                        {
                            try
                            {
                                // The connection string is assembled from columns 1 to 4 as
                                // server, database, user and password. A column containing ';'
                                // would split into extra connection keywords.
                                string connectionString = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString();
                                MySqlConnection connection = new MySqlConnection(connectionString);
                                connection.Open();
                                string showeventlog = "";

                                if (radioButton7.Checked)
                                {
                                    startOrMonth = dateTimePicker10.Value.ToString("MM");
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
                                    showeventlog = "Select * from events where  eventtime BETWEEN @start AND @end ORDER BY eventtime DESC";
                                }
                                MySqlDataAdapter msda = new MySqlDataAdapter(showeventlog, connection);
                                if (radioButton7.Checked)
                                {
                                    // In month mode only @month is bound, in range mode only
                                    // @start and @end. The filter values reach the query as
                                    // parameters rather than being concatenated into the SQL.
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
                                // The dialog offers only Yes or No. Yes opens the database
                                // settings window alongside this form, and No closes this form
                                // after a farewell message.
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

                                // This builds the same key set as the MySQL branch, handed to
                                // SqlConnection. The query and parameter binding below mirror the
                                // MySQL branch, including the one-day widening of the range end.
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
                        // Rows not marked active read the events table from the same Access file
                        // that holds the configuration, through a second connection.
                        string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        string showeventlog = "";
                        if (radioButton7.Checked)
                        {
                            startOrMonth = dateTimePicker10.Value.ToString("MM");
                            // OLE DB ignores parameter names and binds the '?' markers by
                            // position, so the start value must be added before the end value.
                            showeventlog = "Select * from events where  month(eventtime) = ? ORDER BY eventtime DESC";
                        }
                        else
                        {
                            startOrMonth = dateTimePicker8.Value.ToString("yyyy/MM/dd");
                            endDate = dateTimePicker9.Value.AddDays(1).ToString("yyyy/MM/dd");
                            showeventlog = "Select * from events where eventtime BETWEEN ? AND ? ORDER BY eventtime DESC";
                        }
                        OleDbConnection AccessCon = new OleDbConnection(connectionString);
                        //创建SQL命令
                        OleDbCommand AccessCmd = new OleDbCommand(showeventlog, AccessCon);
                        if (radioButton7.Checked)
                        {
                            AccessCmd.Parameters.AddWithValue("?", int.Parse(startOrMonth));
                        }
                        else
                        {
                            AccessCmd.Parameters.AddWithValue("?", startOrMonth);
                            AccessCmd.Parameters.AddWithValue("?", endDate);
                        }
                        // The Access branch has no catch of its own. A failure here goes to the
                        // outer handler, which shows the message and stops processing the
                        // remaining configuration rows.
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
                // The configuration connection is closed here as well, so a failed read does not
                // leave the Access file open.
                configConnection.Close();
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Month mode: only the month picker is usable. This handler sets the same state whether
        /// radioButton7 became checked or unchecked.
        /// </summary>
        private void radioButton7_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker10.Enabled = true;
            dateTimePicker8.Enabled = false;
            dateTimePicker9.Enabled = false;
        }

        /// <summary>
        /// Range mode: only the start and end pickers are usable, and the month picker is disabled.
        /// </summary>
        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker10.Enabled = false;
            dateTimePicker8.Enabled = true;
            dateTimePicker9.Enabled = true;
        }

        private void tabPage4_Click(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// This reruns the form's load handler without rebuilding the device tree or changing the
        /// SNMP toggle.
        /// </summary>
        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            form1_Load(sender, e);
        }

        /// <summary>
        /// This forwards to the rebuild handler, so it also flips button6's SNMP mode.
        /// </summary>
        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// This menu entry forwards to the PDU configuration edit handler and does nothing else.
        /// </summary>
        private void dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editPDUConfigToolStripMenuItem_Click(sender, e);
        }

        private void pictureBox17_Click(object sender, EventArgs e)
        {

        }

        private void contextMenuStrip2_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }



    }
}
