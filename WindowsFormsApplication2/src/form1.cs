/*
 * Main window that shows monitored PDUs in a tree and keeps their status current. form1_Load reads
 * the enabled groups and their comma-separated device addresses from userinfo in the local Jet
 * file and probes each address over SNMP v1. It adds one child per address under its group and
 * under the All Device root, counts reachable and unreachable devices, and sets timer1 from the
 * period in stmp. The group, in-group and All Device positions are kept in fields and passed to
 * pduload, and status threads that address nodes by position are ended before each rebuild. timer1
 * then polls the device in deviceid and hands it to pduinfothread on a worker thread, while menu
 * handlers open other forms, several of which run form1_Load again when they close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Management;
using System.Windows.Forms;

using System.Data.OleDb;
using SnmpSharpNet;
using System.Net;

using System.Net.Mail;
using MySql.Data.MySqlClient;
using System.Data.Odbc;

using System.Windows.Forms.DataVisualization.Charting;
using System.ServiceProcess;



namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {
        private int sumstatu = 0;
        /// <summary>
        /// Number of devices that answered the SNMP probe during the last tree rebuild; form1_Load
        /// resets it to 0 and shows it in the normal label.
        /// </summary>
        int num1 = 0;
        /// <summary>
        /// Number of devices that did not answer during the last rebuild, shown in the unreachable
        /// label.
        /// </summary>
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        /// <summary>
        /// Holds only the thread most recently started by timer1_Tick; each tick that starts a
        /// thread replaces the reference to the previous one.
        /// </summary>
        Thread threadpduinfo;
        int sccess = 2;
        string pduname = "PDU";
        string pdun = "PDU";
        string mac = "";
        string description = "done";
        string devicename = "";
        int formx = 1204;
        int formy = 840;
        string t = "";
        string staracc = "0";
        int sendemailyes = 0;
        string lv3name = "";
        // parameters for treeview function
        int indexjj = 0;
        /// <summary>
        /// indexnum is the position of the current group node under the tree root and starts at 1
        /// because position 0 holds All Device; indexjj is the device's position inside that group
        /// and is reset for each group.
        /// </summary>
        int indexnum = 0;
        /// <summary>
        /// alljj is the device's position under All Device; it is reset once per rebuild and keeps
        /// counting across groups, so two groups of 2 and 3 devices give alljj values 0 to 4.
        /// </summary>
        int alljj = 0;

        Dictionary<string, string> eventtemp = new Dictionary<string, string>();
        Dictionary<string, string> eventtemp2 = new Dictionary<string, string>();

        Dictionary<string, string> eventhumidity = new Dictionary<string, string>();
        Dictionary<string, string> eventhumidity2 = new Dictionary<string, string>();

        Dictionary<string, string> eventcurrent = new Dictionary<string, string>();
        Dictionary<string, string> eventpercurrent = new Dictionary<string, string>();

        private System.ComponentModel.IContainer components = null;
        private TextBox textBox1;
        private Label label1;
        private ToolStrip toolStrip1;
        private Button button2;
        private Label label2;
        private ToolStripDropDownButton toolStripSplitButton1;
        private ToolStripMenuItem addDeviceToolStripMenuItem;
        private ToolStripMenuItem editDeviceToolStripMenuItem;
        private ToolStripMenuItem removeSelectDeviceToolStripMenuItem;
        private ToolStripMenuItem editPDUConfigToolStripMenuItem;
        private ToolStripMenuItem updateDeviceInformationToolStripMenuItem;
        private ToolStripMenuItem addDeviceGroupToolStripMenuItem;
        private ToolStripMenuItem editGroupToolStripMenuItem;
        private ToolStripMenuItem removeDeviceGroupToolStripMenuItem;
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
        private ToolStripMenuItem scanSubnetToolStripMenuItem;
        private ToolStripMenuItem generalSettingToolStripMenuItem;
        private ToolStripMenuItem userListToolStripMenuItem;
        private ToolStripMenuItem databaseSettingToolStripMenuItem;
        private ToolStripMenuItem serviceControlToolStripMenuItem;
        private ToolStripDropDownButton toolStripSplitButton4;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private Button button4;
        private Button button5;
        private Button button6;
        private System.Windows.Forms.Timer timer1;
        private GroupBox groupBox1;
        private Label label8;
        private Label label17;
        private Label label10;
        private Label label9;
        private DataGridView dataGridView2;
        private TreeView treeView1;
        private Button button3;
        private Label userid;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem removeSelectDeviceToolStripMenuItem1;
        private ToolStripMenuItem updateDeviceInformationToolStripMenuItem1;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem addDeviceGroupToolStripMenuItem1;
        private ToolStripMenuItem editGroupToolStripMenuItem1;
        private ToolStripMenuItem removeDeviceGroupToolStripMenuItem1;
        private ToolStripMenuItem updateDeviceIanformationToolStripMenuItem;
        private ToolStripMenuItem addDeviceToolStripMenuItem1;
        private Panel panel2;
        private Panel panel1;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem1;
        private ToolStripMenuItem changeDeviceNameToolStripMenuItem2;
        private Label label41;
        private TextBox textBox2;
        private ContextMenuStrip contextMenuStrip3;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem dToolStripMenuItem;
        private Label unreachable;
        private Label normal;
        private Label service;
        private Label label44;
        private Label criticallable;
        private Label warninglable;
        private PictureBox pictureBox20;
        private PictureBox pictureBox23;
        private PictureBox pictureBox22;
        private PictureBox pictureBox21;
        private ImageList imageList1;
        private System.Windows.Forms.Timer timer2;
        private Label userstatu;
        private ToolStripMenuItem removePerOutletDataLogToolStripMenuItem;
        private Label label28;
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
        private DataGridViewImageColumn Icon;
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
        private Label label43;
        private PictureBox pictureBox19;
        private PictureBox pictureBox8;
        private LinkLabel linkLabel1;
        private Label atsinfo;
        private Label atsinfoname;
        private Label label14;
        private Label label13;
        private Label label3;
        private Label powerinfo;
        private Label powerinfoname;
        private Label deviceinfo;
        private Label deviceinfoname;
        private Label label18;
        private Label label16;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label15;
        private Label label12;
        private Label label11;
        private Label totalCurrent3;
        private Label totalCurrent2;
        private Label totalCurrent1;
        private Label phase3;
        private Label phase2;
        private Label phase1;
        private Label dci;
        private Label label4;
        private DataGridView dataGridView1;
        private Label bci;
        private PictureBox Humidity1;
        private PictureBox temp1;
        private PictureBox pictureBox3;
        private PictureBox pictureBox9;
        private PictureBox pictureBox7;
        private PictureBox pictureBox6;
        private PictureBox pictureBox5;
        private PictureBox Humidity2;
        private PictureBox temp2;
        private PictureBox pictureBox16;
        private PictureBox TotalCurrent1image;
        private PictureBox pictureBox1;
        private PictureBox pictureBox4;
        private PictureBox pictureBox15;
        private PictureBox pictureBox10;
        private PictureBox pictureBox2;
        private PictureBox TotalCurrent2image;
        private PictureBox pictureBox11;
        private PictureBox TotalCurrent3image;
        private PictureBox pictureBox12;
        private PictureBox temp1pic;
        private PictureBox humiditi1pic;
        private PictureBox temp2pic;
        private PictureBox humiditi2pic;
        private TabPage tabPage3;
        private Label label46;
        private Label label45;
        private Button button12;
        private ComboBox comboBox1;
        private Chart chart1;
        private Label label27;
        private PictureBox pictureBox18;
        private Button button1;
        private Button button7;
        private Button button8;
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
        private TabPage tabPage4;
        private Label countoage2;
        private Label label47;
        private Label page2;
        private Label label49;
        private ComboBox comboBox3;
        private Button button13;
        private Button button14;
        private Button button15;
        private Button button16;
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

        private Button button17;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip4;
        private ToolStripMenuItem exitToolStripMenuItem1;
        Thread starsendemail;
        // The email threads of the status rounds, started by timer2_Tick.
        List<Thread> statusthreads = new List<Thread>();

        public form1()
        {
            InitializeComponent();
            // form1_Resize rescales from these: each control's top|left|height|width, the form's height|width.
            this.Tag = this.Height + "|" + this.Width;
            // Only the direct children of the form and of the four tab pages get a layout tag
            // here; controls nested deeper, such as those inside a group box or panel, are not
            // tagged by this loop.
            foreach (Control parent in new Control[] { this, tabPage1, tabPage2, tabPage3, tabPage4 })
            {
                foreach (Control control in parent.Controls)
                {
                    control.Tag = control.Top + "|" + control.Left + "|" + control.Height + "|" + control.Width;
                }
            }
        }
        /// <summary>
        /// Lets code outside this class read and replace the text of the user status label.
        /// </summary>
        public string TextBoxMsg
        {
            get { return this.userstatu.Text; }
            set { this.userstatu.Text = value; }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;

            Application.Exit();
        }
        private void toolStripSplitButton1_MouseEnter(object sender, EventArgs e)
        {
            // Opens the device menu as soon as the pointer enters the button, without a click.
            toolStripSplitButton1.ShowDropDown();
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            help help = new help();
            help.TopLevel = true;
            help.Show();
        }

        /// <summary>
        /// Ends every status round's email thread still running. They mark the tree nodes by the
        /// positions they were given, which a rebuild of the tree changes.
        /// </summary>
        private void endstatusthreads()
        {
            foreach (Thread statusthread in statusthreads)
            {
                statusthread.Abort();
                statusthread.Join();
            }
            statusthreads.Clear();
        }

        /// <summary>
        /// Runs at startup and again whenever one of the dialogs wired to FormClosed below closes,
        /// so every call rebuilds the tree, the counters and the timer setting from the Jet file
        /// rather than patching them.
        /// </summary>
        private void form1_Load(object sender, EventArgs e)
        {
            try
            {
                // Status threads must end before the tree is cleared, because they address nodes
                // by position and the rebuild reassigns every position.
                endstatusthreads();
                

                // Both timers are switched back on here, which undoes the pause set by the
                // add-device and scan-subnet handlers; the period setting read below may switch
                // timer1 off again.
                timer1.Enabled = true;
                timer2.Enabled = true;
                num1 = 0;
                num2 = 0;
                level = "";
                this.normal.Text = this.num1.ToString();
                this.unreachable.Text = this.num2.ToString();              
                staracc = "0";
                // The root list starts with All Device alone at position 0, so the first group
                // lands at position 1, which matches indexnum starting at 1.
                this.treeView1.Nodes.Clear();
                this.treeView1.Nodes.Add("All Device");
                alljj = 0;

                OleDbConnection conn = new OleDbConnection();
                conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                conn.Open();
                try
                {

                    indexnum = 1;

                    OleDbCommand Selectid = new OleDbCommand();
                    Selectid.CommandType = CommandType.Text;
                    Selectid.Connection = conn;
                    // Only rows whose statu is '1' become groups; each row gives a group name and
                    // a comma-separated list of device addresses.
                    Selectid.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                    OleDbDataReader reader1 = Selectid.ExecuteReader();
                    DataTable myrows = new DataTable();
                    int fieldcount = reader1.FieldCount;
                    for (int i1 = 0; i1 < fieldcount; i1++)
                    {
                        String name1 = reader1.GetName(i1);
                        myrows.Columns.Add(name1);
                    }

                    while (reader1.Read())
                    {
                        groupname = reader1[0].ToString();
                        // When the group name is empty the previous devicename is kept, but the
                        // check below then skips the row, so the kept value never reaches the
                        // tree.
                        devicename = groupname != "" ? reader1[1].ToString() : devicename;
                        if (groupname != "")
                        {
                            // Groups are added in reader order, so this group sits at
                            // Nodes[indexnum].
                            this.treeView1.Nodes.Add(groupname);
                            if (devicename != "")
                            {

                                // A list such as "a,b" yields two entries, and each entry is
                                // treated as one device address.
                                string[] nameip = devicename.Split(',');
                                indexjj = 0;
                                foreach (string s_nameip in nameip)
                                {
                                   // The text of button6 picks the labelling mode: any value other
                                   // than "1" labels each device by the name it reports, while "1"
                                   // labels it by its address.
                                   if (button6.Text != "1")
                                {
                                    ip = s_nameip;

                                    // SNMP v1 with the community "public" on port 161, a 500 ms
                                    // timeout and no retries; because this runs on the UI thread,
                                    // each silent device adds about half a second to the rebuild.
                                    OctetString community = new OctetString("public");
                                    AgentParameters param = new AgentParameters(community);
                                    param.Version = SnmpVersion.Ver1;
                                    IpAddress agent = new IpAddress(ip);
                                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 500, 0);
                                    Pdu pdu = new Pdu(PduType.Get);
                                    // .1.3.6.1.2.1.1.5.0 is the standard sysName object, and its
                                    // value becomes the node label.
                                    pdu.VbList.Add(".1.3.6.1.2.1.1.5.0");

                                    try
                                    {
                                        // A timeout or a reply that cannot be cast throws, and the
                                        // catch below then counts the device as unreachable.
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        pduname = result.Pdu.VbList[0].Value.ToString();


                                        // The same label is added under the group and under All
                                        // Device, so the group child at indexjj and the root child
                                        // at alljj are the same device; pduload receives both
                                        // positions together with the group position.
                                        this.treeView1.Nodes[indexnum].Nodes.Add(pduname);
                                        this.treeView1.Nodes[0].Nodes.Add(pduname);
                                        pduload(ip, indexnum, indexjj, alljj);
                                        num1 = num1 + 1;
                                    }
                                    catch (Exception ex1)
                                    {

                                        // An unreachable device is still added, by its address, so
                                        // that the positions stay in step for the devices that
                                        // follow.
                                        this.treeView1.Nodes[indexnum].Nodes.Add(ip);
                                        this.treeView1.Nodes[0].Nodes.Add(ip);
                                        num2 = num2 + 1;
                                        // Image index 1 marks the device, its group and the All
                                        // Device root, so one unreachable device flags all three,
                                        // and nothing later in this loop sets them back.
                                        this.treeView1.Nodes[indexnum].Nodes[indexjj].ImageIndex = 1;
                                        this.treeView1.Nodes[0].Nodes[alljj].ImageIndex = 1;
                                        this.treeView1.Nodes[indexnum].ImageIndex = 1;
                                        this.treeView1.Nodes[0].ImageIndex = 1;

                                        // SelectedImageIndex is set as well, so the mark stays
                                        // visible while the node is selected.
                                        this.treeView1.Nodes[indexnum].Nodes[indexjj].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[0].Nodes[alljj].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[indexnum].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[0].SelectedImageIndex = 1;
                                     
                                    }

                                    target.Dispose();

                                    // Both positions advance for every address, reachable or not.
                                    indexjj = indexjj + 1;
                                    alljj = alljj + 1;
                                }
                                   


                                else
                                {
                                    ip = s_nameip;

                                    // In this mode the group child is added before the probe, so
                                    // it exists even when the request fails.
                                    this.treeView1.Nodes[indexnum].Nodes.Add(ip);
                                    OctetString community = new OctetString("public");
                                    AgentParameters param = new AgentParameters(community);
                                    param.Version = SnmpVersion.Ver1;
                                    IpAddress agent = new IpAddress(ip);
                                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 500, 0);
                                    Pdu pdu = new Pdu(PduType.Get);
                                    // 1.3.6.1.2.1.1.1.0 is sysDescr; the reply is not read, and
                                    // the request only tests whether the device answers.
                                    pdu.VbList.Add("1.3.6.1.2.1.1.1.0");

                                    try
                                    {
                                        // The All Device child is added before the request, so a
                                        // failure still leaves one child there for alljj to point
                                        // at.
                                        this.treeView1.Nodes[0].Nodes.Add(ip);
                                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                                        pduload(ip, indexnum, indexjj, alljj);
                                        num1 = num1 + 1;
                                    }
                                    catch (Exception ex1)
                                    {
                                        num2 = num2 + 1;
                                        this.treeView1.Nodes[indexnum].Nodes[indexjj].ImageIndex = 1;
                                        this.treeView1.Nodes[0].Nodes[alljj].ImageIndex = 1;
                                        this.treeView1.Nodes[indexnum].ImageIndex = 1;
                                        this.treeView1.Nodes[0].ImageIndex = 1;

                                        this.treeView1.Nodes[indexnum].Nodes[indexjj].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[0].Nodes[alljj].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[indexnum].SelectedImageIndex = 1;
                                        this.treeView1.Nodes[0].SelectedImageIndex = 1;
                                    }

                                    indexjj = indexjj + 1;
                                    alljj = alljj + 1;

                                    target.Dispose();
                                }
                                    }
                            }
                            // indexnum advances for every group, including one with no devices,
                            // because the group node was added above in either case.
                            indexnum = indexnum + 1;

                        }
                    }



                    // The counts are written only after every group has been walked; if an
                    // exception stops the walk, the labels keep the 0 set at the start of the
                    // method.
                    normal.Text = num1.ToString();
                    unreachable.Text = num2.ToString();
                    reader1.Close();
                    Selectid.Dispose();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Load" + ex.Message);
                }

                // The connection closed at the end of the first block is opened again for the
                // settings query.
                conn.Open();
                try
                {

                    OleDbCommand Selectid = new OleDbCommand();
                    Selectid.CommandType = CommandType.Text;
                    Selectid.Connection = conn;
                    // stmp holds the polling period in minutes. Each row overwrites the timer
                    // setting, so with several rows the last one wins, and with none timer1 keeps
                    // the state and interval it already had.
                    Selectid.CommandText = "SELECT period FROM stmp ";
                    OleDbDataReader reader1 = Selectid.ExecuteReader();
                    DataTable myrows = new DataTable();
                    int fieldcount = reader1.FieldCount;
                    for (int i1 = 0; i1 < fieldcount; i1++)
                    {
                        String name1 = reader1.GetName(i1);
                        myrows.Columns.Add(name1);
                    }


                    while (reader1.Read())
                    {
                        // A period of "0" stops the polling timer and shows Stop in the service
                        // label.
                        if (reader1[0].ToString() == "0")
                        {
                            timer1.Enabled = false;
                            this.service.Text = "Stop";
                        }
                        else
                        {
                            // A period of 5 gives 5 × 60000 = 300000 ms. Text that is not a whole
                            // number makes int.Parse throw, which the catch below reports with the
                            // Load prefix, and a period above 35791 overflows the int product.
                            timer1.Interval = int.Parse(reader1[0].ToString()) * 60000;
                            timer1.Enabled = true;
                            this.service.Text = "Running";
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Load" + ex.Message);
                }
            }
                catch (Exception ex)
                {


           
                // Reaches failures outside the inner blocks, such as the Jet file failing to open,
                // and shows the full exception text rather than only its message.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Each tick queries sysDescr of the device in deviceid through pduadd2; only a non-empty
        /// deviceid with a reply other than "N/A" or "iperror" starts pduinfothread on a new
        /// thread, so that work runs off the UI thread.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            string reply = pduadd2("1.3.6.1.2.1.1.1.0", deviceid);
            // The single & evaluates all three tests, and pduadd2 has already run by this point
            // even when deviceid is empty.
            if (deviceid != ""&reply!="N/A"&reply!="iperror")
            {
                ParameterizedThreadStart paraStart = new ParameterizedThreadStart(pduinfothread);
                threadpduinfo = new Thread(paraStart);
                threadpduinfo.Start(deviceid);
            }
        }


        /// <summary>
        /// Both timers pause while the dialog is open; closing it runs form1_Load, which re-enables
        /// them and rebuilds the tree from the Jet file.
        /// </summary>
        private void addDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            timer2.Enabled = false;
            deviceadddevice deviceadddevice = new deviceadddevice();
            deviceadddevice.TopLevel = true;
            deviceadddevice.Show();
            // form1_Load, taking (object, EventArgs), is accepted as a FormClosed handler because
            // FormClosedEventArgs derives from EventArgs; the dialog is not modal, so attaching
            // the handler after Show still catches its close.
            deviceadddevice.FormClosed += new FormClosedEventHandler(form1_Load);
        }

        /// <summary>
        /// Restores the window from the tray icon if it is minimized, then brings it to the front
        /// in either case.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Show();
                WindowState = FormWindowState.Normal;
            }
            Activate();
            Focus();
        }

        /// <summary>
        /// The export and remove dialogs below open without blocking this form, and since no
        /// FormClosed handler is attached, closing them leaves the tree and timers as they are.
        /// </summary>
        private void exportDevicePowerInfoToolStripMenuItem_Click(object sender, EventArgs e)
        { 

            importpowerinfo importpowerinfo = new importpowerinfo();
            importpowerinfo.TopLevel = true;
            importpowerinfo.Show();
               
         
        }


        private void exportPerOutletDataLogToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            importdatalog importdatalog = new importdatalog();
            importdatalog.TopLevel = true;
            importdatalog.Show();

        }

        private void exportEventsToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            importevent importevent = new importevent();
            importevent.TopLevel = true;
            importevent.Show();

        }

        private void exportGroupCurrentSummaryToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            importgroupcurrent importgroupcurrent = new importgroupcurrent();
            importgroupcurrent.TopLevel = true;
            importgroupcurrent.Show();

        }

        private void removeDataLogRecordsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            removedlr removedlr = new removedlr();
            removedlr.TopLevel = true;
            removedlr.Show();

        }

        private void removeEventRecordsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            removeer removeer = new removeer();
            removeer.TopLevel = true;
            removeer.Show();

        }

        private void removeGroupCurrentSummaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            removegcs removegcs = new removegcs();
            removegcs.TopLevel = true;
            removegcs.Show();
        }

        private void userListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            userlist userlist = new userlist();
            userlist.TopLevel = true;
            userlist.Show();
        }

        /// <summary>
        /// The timers keep running while this dialog is open; closing it rebuilds through
        /// form1_Load, which also reads the polling period again.
        /// </summary>
        private void serviceControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            servicecontrol servicecontrol= new servicecontrol();
            servicecontrol.TopLevel = true;
            servicecontrol.Show();
            servicecontrol.FormClosed += new FormClosedEventHandler(form1_Load);
        }

        /// <summary>
        /// Closing this dialog reloads nothing here; evendatabase reads databaseinfo afresh on each
        /// call, so saved settings apply from the next event written.
        /// </summary>
        private void databaseSettingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            databassetting databassetting = new databassetting();
            databassetting.TopLevel = true;
            databassetting.Show();

        }

        /// <summary>
        /// Like adding a device, scanning pauses both timers, and form1_Load restarts them and
        /// rebuilds the tree when the dialog closes.
        /// </summary>
        private void scanSubnetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            timer2.Enabled = false;
            scansubnet scansubnet = new scansubnet();
            scansubnet.TopLevel = true;
            scansubnet.Show();
            scansubnet.FormClosed += new FormClosedEventHandler(form1_Load);
        }

        /// <summary>
        /// The timers are not paused here, but closing the dialog still runs form1_Load, so the
        /// period in stmp is read again and timer1 is reset from it.
        /// </summary>
        private void generalSettingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            generalsetting generalsetting = new generalsetting();
            generalsetting.TopLevel = true;
            generalsetting.Show();
            generalsetting.FormClosed += new FormClosedEventHandler(form1_Load);
        }
    }
}
