/*
 * Builds the device tree of a monitoring window from a local Access database and sets up its
 * refresh timer. On load, each active row's group becomes a top-level tree node, and that row's
 * comma-separated device entries become its child nodes; each entry is also listed under the first
 * node, "All Device". Each entry is probed with one SNMP v1 Get. When the probe returns, the entry
 * is handed to pduload with its group's node index and its position in the group, and the form
 * shows how many entries answered and how many did not. A second query then reads a period in
 * minutes that either stops timer1 or sets its interval.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using System.ServiceProcess;
using System.Threading;
using System.Management;
using SnmpSharpNet;

namespace WindowsFormsApplication2
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Current device entry during Form2_Load; it is overwritten for each comma-separated entry
        /// just before that entry is added and probed.
        /// </summary>
        string ip = "";
        string pduname = "PDU";


        string pdun = "PDU";
        string mac = "";
        string description = "done";
        /// <summary>
        /// Number of entries whose probe and pduload call both completed without throwing during
        /// the last load; shown in the normal label.
        /// </summary>
        int num1 = 0;
        /// <summary>
        /// Number of entries whose probe or pduload call threw during the last load; shown in the
        /// unreachable label.
        /// </summary>
        int num2 = 0;
        int sccess = 2;
        /// <summary>
        /// Raw comma-separated device list from the current userinfo row.
        /// </summary>
        string devicename = "";
        /// <summary>
        /// Group name from the current userinfo row; when it is empty, the whole row is skipped.
        /// </summary>
        string groupname = "";
        string level = "";
        string deviceid = "";
        int formx = 1204;  //form2 x 座標位置變數宣告
        int formy = 840;   //form2 y 座標位置變數宣告
        string t = "";
        string staracc = "0";

        private TabControl tabControl1;
        private TabPage tabPage1;
        private Label label42;
        private Label label40;
        private Label label19;
        private Label label20;
        private DateTimePicker dateTimePicker4;
        private Label label21;
        private DateTimePicker dateTimePicker3;
        private Label label22;
        private DateTimePicker dateTimePicker2;
        private Label label23;
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private DataGridView dataGridView3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DateTimePicker dateTimePicker1;
        private Label label24;
        private PictureBox pictureBox13;
        private Label label25;
        private PictureBox pictureBox14;
        private Label label26;
        private PictureBox pictureBox17;
        private TabPage tabPage2;
        private PictureBox Humidity1;
        private PictureBox temp1;
        private Label label14;
        private Label label13;
        private Label label3;
        private PictureBox pictureBox3;
        private PictureBox pictureBox9;
        private PictureBox pictureBox8;
        private PictureBox pictureBox7;
        private PictureBox pictureBox6;
        private PictureBox pictureBox5;
        private PictureBox Humidity2;
        private PictureBox temp2;
        private Label powerinfo;
        private Label powerinfoname;
        private Label deviceinfo;
        private Label deviceinfoname;
        private Label label18;
        private PictureBox pictureBox16;
        private Label label16;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label15;
        private Label label12;
        private Label label11;
        private Label totalCurrent3;
        private Label totalCurrent2;
        private PictureBox TotalCurrent1image;
        private Label totalCurrent1;
        private Label phase3;
        private Label phase2;
        private Label phase1;
        private Label dci;
        private Label label4;
        private PictureBox pictureBox1;
        private PictureBox pictureBox4;
        private PictureBox pictureBox15;
        private PictureBox pictureBox10;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private Label bci;
        private PictureBox pictureBox2;
        private PictureBox TotalCurrent2image;
        private PictureBox pictureBox11;
        private PictureBox TotalCurrent3image;
        private PictureBox pictureBox12;
        private TabPage tabPage3;
        private Button button12;
        private ComboBox comboBox1;
        private DataGridView dataGridView4;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private Label label27;
        private PictureBox pictureBox18;
        private Button button1;
        private Button button7;
        private Button button8;
        private Label label28;
        private Button button9;
        private Button button10;
        private GroupBox groupBox2;
        private Label label29;
        private DateTimePicker dateTimePicker5;
        private Label label30;
        private DateTimePicker dateTimePicker6;
        private Label label31;
        private DateTimePicker dateTimePicker7;
        private RadioButton radioButton4;
        private RadioButton radioButton5;
        private Label label32;
        private TabPage tabPage4;
        private Button button11;
        private Label label33;
        private DataGridView dataGridView5;
        private DateTimePicker dateTimePicker8;
        private Label label34;
        private DateTimePicker dateTimePicker9;
        private GroupBox groupBox3;
        private Label label35;
        private Label label36;
        private Label label37;
        private RadioButton radioButton6;
        private Label label38;
        private Label label39;
        private DateTimePicker dateTimePicker10;
        private RadioButton radioButton7;
        private TreeView treeView1;
        private GroupBox groupBox1;
        private Label unreachable;
        private Label normal;
        private Label label17;
        private Label label10;
        private Label label9;
        private Label label8;
        private ToolStrip toolStrip1;
        private ToolStripDropDownButton toolStripSplitButton1;
        private ToolStripMenuItem addDeviceToolStripMenuItem;
        private ToolStripMenuItem editDeviceToolStripMenuItem;
        private ToolStripMenuItem removeSelectDeviceToolStripMenuItem;
        private ToolStripMenuItem editPDUConfigToolStripMenuItem;
        private ToolStripMenuItem updateDeviceInformationToolStripMenuItem;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripDropDownButton toolStripSplitButton2;
        private ToolStripMenuItem exportDevicePowerInfoToolStripMenuItem;
        private ToolStripMenuItem exportPerOutletDataLogToCSVToolStripMenuItem;
        private ToolStripMenuItem exportEventsToCSVToolStripMenuItem;
        private ToolStripMenuItem exportGroupCurrentSummaryToCSVToolStripMenuItem;
        private ToolStripMenuItem removeDataLogRecordsToolStripMenuItem;
        private ToolStripMenuItem removeEventRecordsToolStripMenuItem;
        private ToolStripMenuItem removeGroupCurrentSummaryToolStripMenuItem;
        private ToolStripDropDownButton toolStripSplitButton3;
        private ToolStripMenuItem generalSettingToolStripMenuItem;
        private ToolStripDropDownButton toolStripSplitButton4;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem removeSelectDeviceToolStripMenuItem1;
        private ToolStripMenuItem updateDeviceInformationToolStripMenuItem1;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem1;
        private ContextMenuStrip contextMenuStrip3;
        private ToolStripMenuItem dToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem6;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem addDeviceToolStripMenuItem1;
        private ToolStripMenuItem updateDeviceIanformationToolStripMenuItem;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem2;
        private Label label1;
        private Button button6;
        private Label label41;
        private System.ComponentModel.IContainer components = null;

        public Form2()
        {
            InitializeComponent();
        }

        public Form2(string strTextMsg)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes label1.Text directly, so the value is whatever the label currently
        /// shows; no separate field backs it.
        /// </summary>
        public string TextBoxMsg
        {
            get { return this.label1.Text; }
            set { this.label1.Text = value; }
        }


        /// <summary>
        /// Rebuilds everything on each load: counters and status labels are zeroed and the tree is
        /// cleared before the "All Device" node is added at index 0, which is why group nodes start
        /// at index 1.
        /// </summary>
        private void Form2_Load(object sender, EventArgs e)
        {
            num1 = 0;
            num2 = 0;
            level = "";
            normal.Text = "0";
            unreachable.Text = "0";
            staracc = "0";

            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("All Device");

            OleDbConnection Conn = new OleDbConnection();
            // The database is a fixed Jet 4.0 file on drive C, and Open runs before either try
            // block, so an exception from opening it is not handled inside this method.
            Conn.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;" + @"Data Source=C:\pdu.mdb";
            Conn.Open();

            try
            {
                // Tree index of the group node being filled; it starts at 1 because index 0 holds
                // "All Device", and it advances once per group node added.
                int i = 1;
                OleDbCommand SelectCommand = new OleDbCommand();
                SelectCommand.CommandType = CommandType.Text;
                SelectCommand.Connection = Conn;
                // Only rows with statu '1' are loaded; each supplies a group name and its
                // comma-separated device list.
                SelectCommand.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";

                
                OleDbDataReader myReader = SelectCommand.ExecuteReader();
                DataTable mySchemaTable = new DataTable();
                int fieldCount = myReader.FieldCount;
                for (int counter = 0; counter < fieldCount; counter++)
                {
                    string name = myReader.GetName(counter);
                    mySchemaTable.Columns.Add(name);
                }

                while (myReader.Read())
                {
                    string[] ThisRow = new string[fieldCount];
                    groupname = myReader[0].ToString();
                    devicename = myReader[1].ToString();

                    // A row with an empty group name adds no node and leaves i unchanged, so i
                    // keeps pointing at the next group node to be added.
                    if (groupname != "")
                    {
                        treeView1.Nodes.Add(groupname);

                        if (devicename != "")
                        {
                            string[] ip1;

                            // Example: "a,b" yields two child nodes with k values 0 and 1; entries
                            // are not trimmed, so a space after a comma stays part of the entry.
                            ip1 = devicename.Split(',');

                            // Position of the entry within its group, passed to pduload alongside
                            // i.
                            int k = 0;

                            foreach (string p in ip1)
                            {
                                ip = p;

                                // The entry is added under its group before probing, so
                                // unreachable devices still appear in the tree.
                                treeView1.Nodes[i].Nodes.Add(ip);


                                // SNMP config
                                SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString("public");
                                // Define agent parameters class
                                SnmpSharpNet.AgentParameters param = new SnmpSharpNet.AgentParameters(community);
                                // Set SNMP version to 1
                                param.Version = SnmpSharpNet.SnmpVersion.Ver1;
                                // Construct the agent address object
                                // IpAddress class is easy to use here because
                                //  it will try to resolve constructor parameter if it doesn't
                                //  parse to an IP address
                                SnmpSharpNet.IpAddress agent = new SnmpSharpNet.IpAddress(ip);

                                // Construct target
                                SnmpSharpNet.UdpTarget target = new SnmpSharpNet.UdpTarget((System.Net.IPAddress)agent, 161, 1000, 1);

                                // Pdu class used for all requests
                                Pdu pdu = new Pdu(PduType.Get);
                                // A single variable binding is requested; the target was built
                                // with port 161, a 1000 ms timeout and one retry, which bounds how
                                // long an unreachable device delays the load.
                                pdu.VbList.Add("1.3.6.1.2.1.1.1.0");

                              
                                
                                try
                                {
                                    // Added to "All Device" before the request, so that list
                                    // includes unreachable devices too.
                                    treeView1.Nodes[0].Nodes.Add(ip);
                                    // Request throws when no reply arrives, which sends control to
                                    // the catch; returning normally is what counts as reachable
                                    // here.
                                    SnmpSharpNet.SnmpV1Packet result = (SnmpSharpNet.SnmpV1Packet)target.Request(pdu, param);

                                    // pduload receives the entry, the group node index i and the
                                    // position k, matching the node just added at
                                    // Nodes[i].Nodes[k].
                                    pduload(ip, i,k);
                                    num1++;//add
                                }
                                catch (Exception er)
                                {
                                    // Any exception lands here, including one thrown by pduload
                                    // after a successful reply, and in that case the entry counts
                                    // as unreachable rather than normal.
                                    num2++;//add
                                }

                                // k advances whether or not the probe succeeded, so it always
                                // equals the index of the child node just added under the group.
                                k++;
                            }
                          

                        }
                        // i advances even when the device list is empty, because the group node
                        // itself was still added.
                        i = i + 1;
                    }
                }
                // The counts are written only after all rows are read; if anything in this try
                // throws, control skips to the catch and both labels keep the "0" set at the start
                // of the load.
                normal.Text = num1.ToString();
                unreachable.Text = num2.ToString();

                myReader.Close();
                SelectCommand.Dispose();
                Conn.Close();
            }
            catch (Exception er)
            {
                // On failure the reader and command are left as they are and only the connection
                // is closed, so the second block can reopen it.
                MessageBox.Show(er.Message);
                Conn.Close();
            }
            // The first block closes the connection (the catch too, if it failed), so it has to be
            // opened again for the settings query.
            Conn.Open();
            try
            {
                int i = 1;
                OleDbCommand SelectCommand = new OleDbCommand();
                SelectCommand.CommandType = CommandType.Text;
                SelectCommand.Connection = Conn;
                // Reads the refresh period setting; the timer is configured from whatever rows
                // this table returns.
                SelectCommand.CommandText = "SELECT period FROM stmp ";

                OleDbDataReader myReader = SelectCommand.ExecuteReader();
                DataTable mySchemaTable = new DataTable();
                int fieldCount = myReader.FieldCount;
                for (int counter = 0; counter < fieldCount; counter++)
                {
                    string name = myReader.GetName(counter);
                    mySchemaTable.Columns.Add(name);
                }

                while (myReader.Read())
                {
                    // A period of "0" turns the refresh timer off; any other value is minutes,
                    // e.g. "5" gives 5 × 1000 × 60 = 300000 ms. With several rows, the last row
                    // read decides.
                    if (myReader[0].ToString() == "0")
                    {
                        timer1.Enabled = false;
                    }
                    else
                    {
                        // A non-numeric period makes int.Parse throw, leaving the timer as the
                        // earlier rows set it and showing the error through the catch below.
                        timer1.Interval = int.Parse(myReader[0].ToString()) * 1000 * 60;
                        timer1.Enabled = true;
                    }
                }
               
            }
            catch (Exception er)
            {
                // Errors from the settings query are only reported; the device tree built by the
                // first block stays as it is.
                MessageBox.Show(er.Message);
            }

        }


    }
}
