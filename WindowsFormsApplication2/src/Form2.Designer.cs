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

                    DialogResult result3 = MessageBox.Show("Do you really wnat to delete :" + treeView1.SelectedNode.Text, "Device Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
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
                            cmd.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text);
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
                                    string[] ips = sqlreader[0].ToString().Split(',');
                                    foreach (var ip in ips)
                                    {
                                        if (ip != treeView1.SelectedNode.Text)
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
                            // Without the list the update would clear the group.
                            return;
                        }


                        OleDbConnection connection6 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                        string query6 = "update userinfo set devicename=?  where groupname=? " + "AND statu='1'";

                        try
                        {
                            connection6.Open();
                            OleDbCommand command6 = new OleDbCommand(query6, connection6);
                            command6.Parameters.AddWithValue("@devicename", leftdevice);
                            command6.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text);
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
                    f5.TextBoxMsg = treeView1.SelectedNode.Parent.Text;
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

        /// <summary>
        /// Creates the controls the Form2 code uses: the device menu, the tree with its count labels on
        /// the left, and the four tab pages (group, device, history, events) on the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.addDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeSelectDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPDUConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateDeviceInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDeviceNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeSelectDeviceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.updateDeviceInformationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDeviceNameToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.updateDeviceIanformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addDeviceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDeviceNameToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.label8 = new System.Windows.Forms.Label();
            this.normal = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.unreachable = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button6 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label40 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.dataGridView3 = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.deviceinfoname = new System.Windows.Forms.Label();
            this.deviceinfo = new System.Windows.Forms.Label();
            this.powerinfoname = new System.Windows.Forms.Label();
            this.powerinfo = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.phase1 = new System.Windows.Forms.Label();
            this.phase2 = new System.Windows.Forms.Label();
            this.phase3 = new System.Windows.Forms.Label();
            this.TotalCurrent1image = new System.Windows.Forms.PictureBox();
            this.TotalCurrent2image = new System.Windows.Forms.PictureBox();
            this.TotalCurrent3image = new System.Windows.Forms.PictureBox();
            this.totalCurrent1 = new System.Windows.Forms.Label();
            this.totalCurrent2 = new System.Windows.Forms.Label();
            this.totalCurrent3 = new System.Windows.Forms.Label();
            this.temp1 = new System.Windows.Forms.PictureBox();
            this.Humidity1 = new System.Windows.Forms.PictureBox();
            this.temp2 = new System.Windows.Forms.PictureBox();
            this.Humidity2 = new System.Windows.Forms.PictureBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label32 = new System.Windows.Forms.Label();
            this.dataGridView4 = new System.Windows.Forms.DataGridView();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.label38 = new System.Windows.Forms.Label();
            this.dataGridView5 = new System.Windows.Forms.DataGridView();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButton1});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDeviceToolStripMenuItem,
            this.editDeviceToolStripMenuItem,
            this.removeSelectDeviceToolStripMenuItem,
            this.editPDUConfigToolStripMenuItem,
            this.updateDeviceInformationToolStripMenuItem,
            this.changeDeviceNameToolStripMenuItem});
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Text = "Device";
            this.addDeviceToolStripMenuItem.Text = "Add Device";
            this.addDeviceToolStripMenuItem.Click += new System.EventHandler(this.addDeviceToolStripMenuItem_Click);
            this.editDeviceToolStripMenuItem.Text = "Edit Device";
            this.editDeviceToolStripMenuItem.Click += new System.EventHandler(this.editDeviceToolStripMenuItem_Click);
            this.removeSelectDeviceToolStripMenuItem.Text = "Remove Select Device";
            this.removeSelectDeviceToolStripMenuItem.Click += new System.EventHandler(this.removeSelectDeviceToolStripMenuItem_Click);
            this.editPDUConfigToolStripMenuItem.Text = "Edit PDU Config";
            this.editPDUConfigToolStripMenuItem.Click += new System.EventHandler(this.editPDUConfigToolStripMenuItem_Click);
            this.updateDeviceInformationToolStripMenuItem.Text = "Update Device Information";
            this.updateDeviceInformationToolStripMenuItem.Click += new System.EventHandler(this.updateDeviceInformationToolStripMenuItem_Click);
            this.changeDeviceNameToolStripMenuItem.Text = "Change Device Name";
            this.changeDeviceNameToolStripMenuItem.Click += new System.EventHandler(this.changeDeviceNameToolStripMenuItem_Click);
            // 
            // contextMenuStrip1 (device node)
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.removeSelectDeviceToolStripMenuItem1,
            this.updateDeviceInformationToolStripMenuItem1,
            this.changeDeviceNameToolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.addToolStripMenuItem.Text = "Add Device";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            this.editToolStripMenuItem.Text = "Edit Device";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            this.removeSelectDeviceToolStripMenuItem1.Text = "Remove Select Device";
            this.removeSelectDeviceToolStripMenuItem1.Click += new System.EventHandler(this.removeSelectDeviceToolStripMenuItem1_Click);
            this.updateDeviceInformationToolStripMenuItem1.Text = "Update Device Information";
            this.updateDeviceInformationToolStripMenuItem1.Click += new System.EventHandler(this.updateDeviceInformationToolStripMenuItem1_Click);
            this.changeDeviceNameToolStripMenuItem1.Text = "Change Device Name";
            this.changeDeviceNameToolStripMenuItem1.Click += new System.EventHandler(this.changeDeviceNameToolStripMenuItem1_Click);
            // 
            // contextMenuStrip2 (group and "All Device" nodes)
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateDeviceIanformationToolStripMenuItem,
            this.addDeviceToolStripMenuItem1,
            this.changeDeviceNameToolStripMenuItem2});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.updateDeviceIanformationToolStripMenuItem.Text = "Update Device Information";
            this.updateDeviceIanformationToolStripMenuItem.Click += new System.EventHandler(this.updateDeviceIanformationToolStripMenuItem_Click);
            this.addDeviceToolStripMenuItem1.Text = "Add Device";
            this.addDeviceToolStripMenuItem1.Click += new System.EventHandler(this.addDeviceToolStripMenuItem1_Click);
            this.changeDeviceNameToolStripMenuItem2.Text = "Change Device Name";
            this.changeDeviceNameToolStripMenuItem2.Click += new System.EventHandler(this.changeDeviceNameToolStripMenuItem2_Click);
            // 
            // contextMenuStrip3 (load node)
            // 
            this.contextMenuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.dToolStripMenuItem});
            this.contextMenuStrip3.Name = "contextMenuStrip3";
            this.toolStripMenuItem5.Text = "Update Device Information";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            this.toolStripMenuItem6.Text = "Change Device Name";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
            this.dToolStripMenuItem.Text = "Edit PDU Config";
            this.dToolStripMenuItem.Click += new System.EventHandler(this.dToolStripMenuItem_Click);
            // 
            // treeView1 and the reachability counts below it
            // 
            this.treeView1.Location = new System.Drawing.Point(5, 30);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(240, 680);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 720);
            this.label8.Text = "Normal:";
            this.normal.AutoSize = true;
            this.normal.Location = new System.Drawing.Point(90, 720);
            this.normal.Text = "0";
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(5, 745);
            this.label9.Text = "Unreachable:";
            this.unreachable.AutoSize = true;
            this.unreachable.Location = new System.Drawing.Point(90, 745);
            this.unreachable.Text = "0";
            // 
            // label1 (TextBoxMsg, permission "1") and button6 (name flag), both hidden
            // 
            this.label1.Location = new System.Drawing.Point(150, 720);
            this.label1.Visible = false;
            this.button6.Location = new System.Drawing.Point(150, 745);
            this.button6.Text = "1";
            this.button6.Visible = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(250, 30);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(940, 740);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1 (group)
            // 
            this.tabPage1.Controls.Add(this.label40);
            this.tabPage1.Controls.Add(this.label20);
            this.tabPage1.Controls.Add(this.label19);
            this.tabPage1.Controls.Add(this.dataGridView3);
            this.tabPage1.Text = "Group Information";
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(10, 10);
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 35);
            this.label20.Text = "Total Current (A):";
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(130, 35);
            this.label19.Text = "0.0";
            this.dataGridView3.AllowUserToAddRows = false;
            this.dataGridView3.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5});
            this.dataGridView3.Location = new System.Drawing.Point(10, 65);
            this.dataGridView3.Size = new System.Drawing.Size(910, 630);
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn2.HeaderText = "Description";
            this.dataGridViewTextBoxColumn3.HeaderText = "IP";
            this.dataGridViewTextBoxColumn4.HeaderText = "Status";
            this.dataGridViewTextBoxColumn5.HeaderText = "Current";
            // 
            // tabPage2 (device and load): info texts, outlet grid, phase bars, sensors
            // 
            this.tabPage2.Controls.Add(this.deviceinfoname);
            this.tabPage2.Controls.Add(this.deviceinfo);
            this.tabPage2.Controls.Add(this.powerinfoname);
            this.tabPage2.Controls.Add(this.powerinfo);
            this.tabPage2.Controls.Add(this.dataGridView1);
            this.tabPage2.Controls.Add(this.phase1);
            this.tabPage2.Controls.Add(this.phase2);
            this.tabPage2.Controls.Add(this.phase3);
            this.tabPage2.Controls.Add(this.TotalCurrent1image);
            this.tabPage2.Controls.Add(this.TotalCurrent2image);
            this.tabPage2.Controls.Add(this.TotalCurrent3image);
            this.tabPage2.Controls.Add(this.totalCurrent1);
            this.tabPage2.Controls.Add(this.totalCurrent2);
            this.tabPage2.Controls.Add(this.totalCurrent3);
            this.tabPage2.Controls.Add(this.temp1);
            this.tabPage2.Controls.Add(this.Humidity1);
            this.tabPage2.Controls.Add(this.temp2);
            this.tabPage2.Controls.Add(this.Humidity2);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Text = "Device Information";
            this.deviceinfoname.AutoSize = true;
            this.deviceinfoname.Location = new System.Drawing.Point(10, 10);
            this.deviceinfo.AutoSize = true;
            this.deviceinfo.Location = new System.Drawing.Point(150, 10);
            this.powerinfoname.AutoSize = true;
            this.powerinfoname.Location = new System.Drawing.Point(520, 10);
            this.powerinfo.AutoSize = true;
            this.powerinfo.Location = new System.Drawing.Point(650, 10);
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6});
            this.dataGridView1.Location = new System.Drawing.Point(10, 320);
            this.dataGridView1.Size = new System.Drawing.Size(490, 380);
            this.Column1.HeaderText = "ID";
            this.Column1.Width = 50;
            this.Column2.HeaderText = "Name";
            this.Column2.Width = 140;
            this.Column3.HeaderText = "Status";
            this.Column3.Width = 80;
            this.Column4.HeaderText = "C";
            this.Column4.Width = 60;
            this.Column5.HeaderText = "W";
            this.Column5.Width = 60;
            this.Column6.HeaderText = "O";
            this.Column6.Width = 60;
            this.phase1.AutoSize = true;
            this.phase1.Location = new System.Drawing.Point(520, 320);
            this.phase2.AutoSize = true;
            this.phase2.Location = new System.Drawing.Point(650, 320);
            this.phase3.AutoSize = true;
            this.phase3.Location = new System.Drawing.Point(780, 320);
            this.TotalCurrent1image.BackColor = System.Drawing.Color.LightGray;
            this.TotalCurrent1image.Location = new System.Drawing.Point(520, 350);
            this.TotalCurrent1image.Size = new System.Drawing.Size(30, 85);
            this.TotalCurrent2image.BackColor = System.Drawing.Color.LightGray;
            this.TotalCurrent2image.Location = new System.Drawing.Point(650, 350);
            this.TotalCurrent2image.Size = new System.Drawing.Size(30, 85);
            this.TotalCurrent3image.BackColor = System.Drawing.Color.LightGray;
            this.TotalCurrent3image.Location = new System.Drawing.Point(780, 350);
            this.TotalCurrent3image.Size = new System.Drawing.Size(30, 85);
            this.totalCurrent1.AutoSize = true;
            this.totalCurrent1.Location = new System.Drawing.Point(555, 350);
            this.totalCurrent2.AutoSize = true;
            this.totalCurrent2.Location = new System.Drawing.Point(685, 350);
            this.totalCurrent3.AutoSize = true;
            this.totalCurrent3.Location = new System.Drawing.Point(815, 350);
            this.temp1.BackColor = System.Drawing.Color.LightGray;
            this.temp1.Location = new System.Drawing.Point(520, 460);
            this.temp1.Size = new System.Drawing.Size(20, 90);
            this.Humidity1.BackColor = System.Drawing.Color.LightGray;
            this.Humidity1.Location = new System.Drawing.Point(620, 460);
            this.Humidity1.Size = new System.Drawing.Size(20, 90);
            this.temp2.BackColor = System.Drawing.Color.LightGray;
            this.temp2.Location = new System.Drawing.Point(720, 460);
            this.temp2.Size = new System.Drawing.Size(20, 90);
            this.Humidity2.BackColor = System.Drawing.Color.LightGray;
            this.Humidity2.Location = new System.Drawing.Point(820, 460);
            this.Humidity2.Size = new System.Drawing.Size(20, 90);
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(545, 460);
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(645, 460);
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(745, 460);
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(845, 460);
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(520, 570);
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(520, 600);
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(720, 570);
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(720, 600);
            // 
            // tabPage3 (history)
            // 
            this.tabPage3.Controls.Add(this.label32);
            this.tabPage3.Controls.Add(this.dataGridView4);
            this.tabPage3.Text = "History";
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(10, 10);
            this.dataGridView4.Location = new System.Drawing.Point(10, 40);
            this.dataGridView4.Size = new System.Drawing.Size(910, 655);
            // 
            // tabPage4 (events)
            // 
            this.tabPage4.Controls.Add(this.label38);
            this.tabPage4.Controls.Add(this.dataGridView5);
            this.tabPage4.Text = "Events";
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(10, 10);
            this.dataGridView5.Location = new System.Drawing.Point(10, 40);
            this.dataGridView5.Size = new System.Drawing.Size(910, 655);
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(1200, 780);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.normal);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.unreachable);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.toolStrip1);
            this.Name = "Form2";
            this.Text = "PDU Manager";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
