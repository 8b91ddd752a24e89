using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using SnmpSharpNet;


namespace WindowsFormsApplication2
{
    public partial class Form2 : Form
    {
        private void removeSelectDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (label1.Text == "1")
            {
                if (level == "1")
                {

                    DialogResult result3 = MessageBox.Show("Do you really wnat to delete :" + treeView1.SelectedNode.Text.ToString(), "Device Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result3 == DialogResult.Yes)
                    {
                        String leftdevice = "";
                        OleDbConnection mycon = new OleDbConnection();
                        mycon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        mycon.Open();
                        try
                        {
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.Connection = mycon;
                            cmd.CommandText = "SELECT devicename FROM userinfo where statu='1' AND groupname= ?";
                            cmd.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text.ToString());
                            OleDbDataReader sqlreader = cmd.ExecuteReader();
                            DataTable mytable = new DataTable();

                            int FieldCount = sqlreader.FieldCount;
                            for (int i = 0; i < FieldCount; i++)
                            {
                                String fieldName = sqlreader.GetName(i);
                                mytable.Columns.Add(fieldName);
                            }

                            while (sqlreader.Read())
                            {
                                string[] row = new string[FieldCount];

                                if (sqlreader[0].ToString() != "")
                                {
                                    string[] devicename = sqlreader[0].ToString().Split(',');
                                    foreach (var ip in devicename)
                                    {
                                        if (ip != treeView1.SelectedNode.Text.ToString())
                                        {
                                            if (leftdevice == "")
                                            {
                                                leftdevice = ip;
                                            }
                                            else
                                            {
                                                leftdevice = leftdevice + "," + ip;
                                            }
                                        }

                                    }
                                }

                            }
                            sqlreader.Close();
                            cmd.Dispose();
                            mycon.Close();
                        }
                        catch (Exception error)
                        {
                            MessageBox.Show(error.Message);
                        }


                        OleDbConnection connection6 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                        string query6 = "update userinfo set devicename=?  where groupname=? " + "AND statu='1'";

                        try
                        {
                            connection6.Open();
                            OleDbCommand command6 = new OleDbCommand(query6, connection6);
                            command6.Parameters.AddWithValue("@devicename", leftdevice);
                            command6.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text.ToString());
                            command6.ExecuteNonQuery();

                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                        }
                        finally
                        {
                            connection6.Close();

                            Form2_Load(sender, e);
                        }
                    }
                    else if (result3 == DialogResult.No)
                    {

                    }
                }
                else
                {
                   MessageBox.Show("Selection is not a Device");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }

        private void editPDUConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (label1.Text == "1")
            {
                if (level == "2")
                {
                    deviceeditpdu f5 = new deviceeditpdu();
                    f5.TextBoxMsg = treeView1.SelectedNode.Parent.Text.ToString();
                    f5.TextBoxMsg2 = (treeView1.SelectedNode.Index + 1).ToString();
                    if (f5.ShowDialog() == DialogResult.OK)
                    {
                    }
                }
                else
                {
                    MessageBox.Show("Selection is not a PDU");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }

        private void updateDeviceInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Form2_Load(sender, e);
        }

        private void changeDeviceNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            staracc = "0";
            String sysname = "";
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("All Device");
            OleDbConnection mycon = new OleDbConnection();
            mycon.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            mycon.Open();
            try
            {

                int Groupi = 1;

                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = mycon;
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'  ";
                OleDbDataReader sqlreader = cmd.ExecuteReader();
                DataTable mytable = new DataTable();

                int FieldCount = sqlreader.FieldCount;
                for (int i = 0; i < FieldCount; i++)
                {
                    String fieldName = sqlreader.GetName(i);
                    mytable.Columns.Add(fieldName);
                }

                while (sqlreader.Read())
                {
                    string[] row = new string[FieldCount];
                    groupname = sqlreader[0].ToString();
                    devicename = sqlreader[1].ToString();
                    if (groupname != "")
                    {
                        treeView1.Nodes.Add(groupname);
                        if (devicename != "")
                        {
                            string[] devicenamec = devicename.Split(',');
                            int i2 = 0;
                            foreach (var ipc in devicenamec)
                            {
                                if (button6.Text == "1")
                                {
                                    ip = ipc;
                                    OctetString community = new OctetString("public");

                                    AgentParameters param = new AgentParameters(community);
                                    param.Version = SnmpVersion.Ver1;
                                    IpAddress agent = new IpAddress(ip);
                                    UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 1000, 0);

                                    Pdu pdu = new Pdu(PduType.Get);
                                    pdu.VbList.Add(".1.3.6.1.2.1.1.5.0");
                                    try
                                    {
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        sysname = result.Pdu.VbList[0].Value.ToString();

                                        treeView1.Nodes[Groupi].Nodes.Add(sysname);
                                        treeView1.Nodes[0].Nodes.Add(sysname);

                                        pduload(ip, Groupi, i2);
                                    }
                                    catch (Exception err)
                                    {
                                        treeView1.Nodes[Groupi].Nodes.Add(ip);
                                        treeView1.Nodes[0].Nodes.Add(ip);
                                    }

                                    target.Dispose();
                                    i2++;
                                }
                                else
                                {
                                    ip = ipc;
                                    treeView1.Nodes[0].Nodes.Add(ip);
                                    treeView1.Nodes[Groupi].Nodes.Add(ip);
                                    pduload(ip, Groupi, i2);
                                    i2++;
                                }
                            }
                        }

                        Groupi++;
                    }
                }
                if (button6.Text == "0")
                {
                    button6.Text = "1";
                }
                else
                {
                    button6.Text = "0";
                }
                sqlreader.Close();
                cmd.Dispose();
                mycon.Close();
            }

            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
        private void changeDeviceNameToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            addDeviceToolStripMenuItem_Click(sender, e);
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editDeviceToolStripMenuItem_Click(sender, e);
        }

        private void removeSelectDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            removeSelectDeviceToolStripMenuItem_Click(sender, e);
        }

        private void updateDeviceInformationToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Form2_Load(sender, e);
        }


        private void dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editPDUConfigToolStripMenuItem_Click(sender, e);
        }

        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            Form2_Load(sender, e);
        }

        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }

        private void addDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            addDeviceToolStripMenuItem_Click(sender, e);
        }

        private void updateDeviceIanformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Form2_Load(sender, e);
        }

        private void changeDeviceNameToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            changeDeviceNameToolStripMenuItem_Click(sender, e);
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
