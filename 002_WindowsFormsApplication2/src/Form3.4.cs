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



namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing this option enables the third and fourth pickers and disables the first
            // two, so only one date mode can be edited at a time.
            dateTimePicker1.Enabled = false;
            dateTimePicker2.Enabled = false;
            dateTimePicker3.Enabled = true;
            dateTimePicker4.Enabled = true;
        }
 
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
 
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        
        private void button12_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the device tree from the database. The detail thread and both timers are
        /// stopped first so nothing else touches the tree while it is cleared and refilled.
        /// </summary>
        private void changeDeviceNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            if (threadpduinfo != null && threadpduinfo.IsAlive)
            {
                threadpduinfo.Abort();

            }
            
            timer1.Enabled = false;
            timer2.Enabled = false;


            // h counts devices across all groups, and ff counts them within the current group.
            // Both go to pduload, so a device's position depends on the order of rows and
            // addresses.
            int h = 0;
            staracc = "0";
            string namedevice = "";
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("All Device");

            //connect to DB
            OleDbConnection con;
            con = new OleDbConnection();
            con.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb" + "";
     
            con.Open();

            try
            {
                // k is the tree index of the current group node. It starts at 1 because node 0 is
                // "All Device".
                int k = 1;

                OleDbCommand cmd;
                OleDbDataReader dr;
                cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'  ";

                dr = cmd.ExecuteReader();
                DataTable table = new DataTable();
                int fields = dr.FieldCount;
                for (int i = 0; i < fields; i++)
                {
                    string name = dr.GetName(i);
                    table.Columns.Add(name);
                }
                while (dr.Read())
                {

                    string[] rows = new string[fields];
                    groupname = dr[0].ToString();               
                    devicename = dr[1].ToString();
               
                    // Rows with an empty group name add no node and leave k unchanged, which keeps
                    // k in step with the nodes added.
                    if (groupname != "")
                    {
                        treeView1.Nodes.Add(groupname);

                        if (devicename != "" )
                        {
                            // The devicename column holds a comma-separated list of addresses. For
                            // example, "a,b" gives two devices in this group.
                            string[] dname = devicename.Split(',');
                            int ff = 0;
                            foreach (string d in dname)
                            {
                                // button6's text is a toggle, not a label. When it is "1", every
                                // address is asked for its name over SNMP. It is flipped after the
                                // loop, so names are fetched only on every other refresh.
                                if (button6.Text == "1")
                                {
                                    ip = d;//part the symbol
                                    OctetString community = new OctetString("public");

                                    AgentParameters param = new AgentParameters(community);
                                    param.Version = SnmpVersion.Ver1;

                                    IpAddress agent = new IpAddress(ip);

                                    // This targets port 161 with a 1000 ms timeout and no retries,
                                    // so an unreachable device holds the UI thread for about a
                                    // second.
                                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                                    Pdu pdu = new Pdu(PduType.Get);
                                    // This is the standard MIB-II sysName object.
                                    pdu.VbList.Add(".1.3.6.1.2.1.1.5.0");


                                    try
                                    {
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        namedevice = result.Pdu.VbList[0].Value.ToString();
                                        // Each device appears twice, under its own group and under
                                        // "All Device".
                                        treeView1.Nodes[k].Nodes.Add(namedevice);
                                        treeView1.Nodes[0].Nodes.Add(namedevice);
                                        // Details are loaded only when the name query succeeds. A
                                        // device that does not answer is listed by its address,
                                        // and its details are not loaded on this pass.
                                        pduload(ip, k, ff, h);

                                    }

                                    catch (Exception ex)
                                    {
                                        
                                        treeView1.Nodes[k].Nodes.Add(ip);
                                        treeView1.Nodes[0].Nodes.Add(ip);

                                    }

                                    target.Dispose();
                                    ff++;
                                    h++;
                                }
                                else
                                {
                                    // On passes without SNMP, the address is used as the label and
                                    // details are always loaded.
                                    ip = d;//part the symbol
                                    treeView1.Nodes[0].Nodes.Add(ip);
                                    treeView1.Nodes[k].Nodes.Add(ip);
                                    pduload(ip, k, ff, h);
                                    ff++;
                                    h++;
                                }

                                

                            }



                        }

                        k++;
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
        private void changeDeviceNameToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        private void button11_Click(object sender, EventArgs e)
        {

        }

        private void radioButton7_CheckedChanged(object sender, EventArgs e)
        {
            // A single picker is used for this choice, and the 8/9 pair for the other.
            dateTimePicker10.Enabled = true;
            dateTimePicker8.Enabled = false;
            dateTimePicker9.Enabled = false;
        }

        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker10.Enabled = false;
            dateTimePicker8.Enabled = true;
            dateTimePicker9.Enabled = true;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
  
        }

        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            form1_Load(sender, e);
        }

        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click( sender,  e);
        }

        private void dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editPDUConfigToolStripMenuItem_Click(sender,e);
        }

        private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
        {

        }


    }
}
