/*
 * Edits one networked unit. Before the form loads, the caller puts "device,group" into TextBoxMsg.
 * Load splits that into the devicename and groupname fields, fills the group list and the stored
 * community from the Access file, and then issues eighteen separate SNMP Gets through pduadd to
 * fill the threshold, carbon, current and system boxes. Clicking OK can move the device from
 * groupname's comma-separated list to the selected group's list, then sends the enabled thresholds
 * in one SNMP Set and closes. The submit button saves the community text. Load sets onlyonepdu,
 * which button1_Click later reads to pick which current OIDs to write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using SnmpSharpNet;


namespace WindowsFormsApplication2
{
	/// <summary>
	/// Edits one unit: moves it between device groups in the local database, stores its SNMP
	/// community there, and pushes threshold changes to the unit in one SNMP Set.
	/// </summary>
	public class deviceeditdevice : System.Windows.Forms.Form
	{

        #region " Windows Form Designer generated code "

        /// <summary>
        /// Builds the controls only. TextBoxMsg still has to be set after this and before Load
        /// runs.
        /// </summary>
        public deviceeditdevice() : base()
        {
            
            		//This call is required by the Windows Form Designer.
            		InitializeComponent();

        }

        /// <summary>
        /// strTextMsg is not stored or shown, so the caller still sets TextBoxMsg as with the
        /// parameterless constructor.
        /// </summary>
        public deviceeditdevice(string strTextMsg)
        {
            //此调用是为 Windows 窗体设计器所必需的。
            InitializeComponent();
            
       }
        
        //Form 重写 dispose 以清理组件列表。
        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose, so managed components are released
            // then and not from the finalizer.
            if (disposing) {
                if ((components != null)) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nothing in InitializeComponent assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer layout. Besides placing controls, it wires the three button Click handlers and
        /// the Load handler. It disables textBox1, comboBox1 and the three system boxes, and hides
        /// comboBox1 and the trap and syslog fields.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(deviceeditdevice));
            this.GroupBox3 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.Label9 = new System.Windows.Forms.Label();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.Label8 = new System.Windows.Forms.Label();
            this.txtSysContact = new System.Windows.Forms.TextBox();
            this.txtSysName = new System.Windows.Forms.TextBox();
            this.txtSysLoc = new System.Windows.Forms.TextBox();
            this.lbHostname = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.button3 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.listbox1 = new System.Windows.Forms.ListBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.txtSyslogDest = new System.Windows.Forms.TextBox();
            this.txtCommunity = new System.Windows.Forms.TextBox();
            this.txtTrapDest = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.humidityupper1 = new System.Windows.Forms.TextBox();
            this.humiditylower1 = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tempupper1 = new System.Windows.Forms.TextBox();
            this.templower1 = new System.Windows.Forms.TextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.humidityupper2 = new System.Windows.Forms.TextBox();
            this.humiditylower2 = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.tempupper2 = new System.Windows.Forms.TextBox();
            this.templower2 = new System.Windows.Forms.TextBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.criticalcurrent = new System.Windows.Forms.TextBox();
            this.warringcurrent = new System.Windows.Forms.TextBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.carbon3 = new System.Windows.Forms.TextBox();
            this.carbon1 = new System.Windows.Forms.TextBox();
            this.carbon2 = new System.Windows.Forms.TextBox();
            this.GroupBox3.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // GroupBox3
            // 
            this.GroupBox3.Controls.Add(this.textBox1);
            this.GroupBox3.Controls.Add(this.Label9);
            this.GroupBox3.Location = new System.Drawing.Point(318, 197);
            this.GroupBox3.Name = "GroupBox3";
            this.GroupBox3.Size = new System.Drawing.Size(286, 135);
            this.GroupBox3.TabIndex = 10;
            this.GroupBox3.TabStop = false;
            this.GroupBox3.Text = "Network Settings";
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(113, 27);
            this.textBox1.MaxLength = 40;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(159, 23);
            this.textBox1.TabIndex = 6;
            // 
            // Label9
            // 
            this.Label9.AutoSize = true;
            this.Label9.Location = new System.Drawing.Point(38, 30);
            this.Label9.Name = "Label9";
            this.Label9.Size = new System.Drawing.Size(68, 15);
            this.Label9.TabIndex = 0;
            this.Label9.Text = "IP Address:";
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.Label6);
            this.GroupBox2.Controls.Add(this.Label7);
            this.GroupBox2.Controls.Add(this.Label8);
            this.GroupBox2.Controls.Add(this.txtSysContact);
            this.GroupBox2.Controls.Add(this.txtSysName);
            this.GroupBox2.Controls.Add(this.txtSysLoc);
            this.GroupBox2.Location = new System.Drawing.Point(318, 45);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(287, 135);
            this.GroupBox2.TabIndex = 9;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "SNMP Settings";
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(49, 64);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(56, 15);
            this.Label6.TabIndex = 2;
            this.Label6.Text = "Location:";
            // 
            // Label7
            // 
            this.Label7.AutoSize = true;
            this.Label7.Location = new System.Drawing.Point(65, 30);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(41, 15);
            this.Label7.TabIndex = 0;
            this.Label7.Text = "Name:";
            // 
            // Label8
            // 
            this.Label8.AutoSize = true;
            this.Label8.Location = new System.Drawing.Point(55, 101);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(52, 15);
            this.Label8.TabIndex = 4;
            this.Label8.Text = "Contact:";
            // 
            // txtSysContact
            // 
            this.txtSysContact.Enabled = false;
            this.txtSysContact.Location = new System.Drawing.Point(120, 95);
            this.txtSysContact.MaxLength = 40;
            this.txtSysContact.Name = "txtSysContact";
            this.txtSysContact.Size = new System.Drawing.Size(159, 23);
            this.txtSysContact.TabIndex = 5;
            // 
            // txtSysName
            // 
            this.txtSysName.Enabled = false;
            this.txtSysName.Location = new System.Drawing.Point(120, 27);
            this.txtSysName.MaxLength = 40;
            this.txtSysName.Name = "txtSysName";
            this.txtSysName.Size = new System.Drawing.Size(159, 23);
            this.txtSysName.TabIndex = 1;
            // 
            // txtSysLoc
            // 
            this.txtSysLoc.Enabled = false;
            this.txtSysLoc.Location = new System.Drawing.Point(120, 61);
            this.txtSysLoc.MaxLength = 40;
            this.txtSysLoc.Name = "txtSysLoc";
            this.txtSysLoc.Size = new System.Drawing.Size(159, 23);
            this.txtSysLoc.TabIndex = 3;
            // 
            // lbHostname
            // 
            this.lbHostname.AutoSize = true;
            this.lbHostname.Location = new System.Drawing.Point(105, 12);
            this.lbHostname.Name = "lbHostname";
            this.lbHostname.Size = new System.Drawing.Size(91, 15);
            this.lbHostname.TabIndex = 7;
            this.lbHostname.Text = "HostnameLabel";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 12);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(65, 15);
            this.Label1.TabIndex = 6;
            this.Label1.Text = "Hostname:";
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.button3);
            this.GroupBox1.Controls.Add(this.comboBox1);
            this.GroupBox1.Controls.Add(this.listbox1);
            this.GroupBox1.Controls.Add(this.Label4);
            this.GroupBox1.Controls.Add(this.Label2);
            this.GroupBox1.Controls.Add(this.Label5);
            this.GroupBox1.Controls.Add(this.Label3);
            this.GroupBox1.Controls.Add(this.txtSyslogDest);
            this.GroupBox1.Controls.Add(this.txtCommunity);
            this.GroupBox1.Controls.Add(this.txtTrapDest);
            this.GroupBox1.Location = new System.Drawing.Point(14, 45);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(287, 287);
            this.GroupBox1.TabIndex = 8;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Local Settings";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(224, 174);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(57, 29);
            this.button3.TabIndex = 49;
            this.button3.Text = "submit";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.Enabled = false;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "public",
            "private"});
            this.comboBox1.Location = new System.Drawing.Point(3, 145);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(140, 23);
            this.comboBox1.TabIndex = 15;
            this.comboBox1.Visible = false;
            // 
            // listbox1
            // 
            this.listbox1.FormattingEnabled = true;
            this.listbox1.ItemHeight = 15;
            this.listbox1.Location = new System.Drawing.Point(8, 42);
            this.listbox1.Name = "listbox1";
            this.listbox1.Size = new System.Drawing.Size(258, 109);
            this.listbox1.TabIndex = 14;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(6, 213);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(97, 15);
            this.Label4.TabIndex = 4;
            this.Label4.Text = "Trap Forward IP:";
            this.Label4.Visible = false;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(6, 179);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(72, 15);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "Community:";
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(6, 250);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(96, 15);
            this.Label5.TabIndex = 6;
            this.Label5.Text = "Syslog Server IP:";
            this.Label5.Visible = false;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(7, 24);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(89, 15);
            this.Label3.TabIndex = 0;
            this.Label3.Text = "Device Groups:";
            // 
            // txtSyslogDest
            // 
            this.txtSyslogDest.Location = new System.Drawing.Point(119, 244);
            this.txtSyslogDest.MaxLength = 15;
            this.txtSyslogDest.Name = "txtSyslogDest";
            this.txtSyslogDest.Size = new System.Drawing.Size(159, 23);
            this.txtSyslogDest.TabIndex = 7;
            this.txtSyslogDest.Visible = false;
            // 
            // txtCommunity
            // 
            this.txtCommunity.Location = new System.Drawing.Point(83, 176);
            this.txtCommunity.Name = "txtCommunity";
            this.txtCommunity.Size = new System.Drawing.Size(133, 23);
            this.txtCommunity.TabIndex = 3;
            this.txtCommunity.Text = "private";
            // 
            // txtTrapDest
            // 
            this.txtTrapDest.Location = new System.Drawing.Point(119, 210);
            this.txtTrapDest.MaxLength = 15;
            this.txtTrapDest.Name = "txtTrapDest";
            this.txtTrapDest.Size = new System.Drawing.Size(159, 23);
            this.txtTrapDest.TabIndex = 5;
            this.txtTrapDest.Visible = false;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(765, 563);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 49;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(657, 563);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 48;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Controls.Add(this.humidityupper1);
            this.groupBox4.Controls.Add(this.humiditylower1);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.label10);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.tempupper1);
            this.groupBox4.Controls.Add(this.templower1);
            this.groupBox4.Location = new System.Drawing.Point(14, 348);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(287, 244);
            this.groupBox4.TabIndex = 50;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "ENV Threshold Setting 1";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(13, 166);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(80, 15);
            this.label14.TabIndex = 7;
            this.label14.Text = "Lower Bound:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(13, 209);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(81, 15);
            this.label15.TabIndex = 9;
            this.label15.Text = "Upper Bound:";
            // 
            // humidityupper1
            // 
            this.humidityupper1.Location = new System.Drawing.Point(107, 206);
            this.humidityupper1.MaxLength = 40;
            this.humidityupper1.Name = "humidityupper1";
            this.humidityupper1.Size = new System.Drawing.Size(159, 23);
            this.humidityupper1.TabIndex = 10;
            // 
            // humiditylower1
            // 
            this.humiditylower1.Location = new System.Drawing.Point(107, 166);
            this.humiditylower1.MaxLength = 40;
            this.humiditylower1.Name = "humiditylower1";
            this.humiditylower1.Size = new System.Drawing.Size(159, 23);
            this.humiditylower1.TabIndex = 8;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(22, 137);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(57, 15);
            this.label13.TabIndex = 6;
            this.label13.Text = "Humidity";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 60);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 15);
            this.label10.TabIndex = 2;
            this.label10.Text = "Lower Bound:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(22, 30);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(75, 15);
            this.label11.TabIndex = 0;
            this.label11.Text = "Temperature";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 103);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(81, 15);
            this.label12.TabIndex = 4;
            this.label12.Text = "Upper Bound:";
            // 
            // tempupper1
            // 
            this.tempupper1.Location = new System.Drawing.Point(107, 100);
            this.tempupper1.MaxLength = 40;
            this.tempupper1.Name = "tempupper1";
            this.tempupper1.Size = new System.Drawing.Size(159, 23);
            this.tempupper1.TabIndex = 5;
            // 
            // templower1
            // 
            this.templower1.Location = new System.Drawing.Point(107, 60);
            this.templower1.MaxLength = 40;
            this.templower1.Name = "templower1";
            this.templower1.Size = new System.Drawing.Size(159, 23);
            this.templower1.TabIndex = 3;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label16);
            this.groupBox5.Controls.Add(this.label17);
            this.groupBox5.Controls.Add(this.humidityupper2);
            this.groupBox5.Controls.Add(this.humiditylower2);
            this.groupBox5.Controls.Add(this.label18);
            this.groupBox5.Controls.Add(this.label19);
            this.groupBox5.Controls.Add(this.label20);
            this.groupBox5.Controls.Add(this.label21);
            this.groupBox5.Controls.Add(this.tempupper2);
            this.groupBox5.Controls.Add(this.templower2);
            this.groupBox5.Location = new System.Drawing.Point(329, 348);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(287, 244);
            this.groupBox5.TabIndex = 51;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "ENV Threshold Setting 2";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(13, 166);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(80, 15);
            this.label16.TabIndex = 7;
            this.label16.Text = "Lower Bound:";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(13, 209);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(81, 15);
            this.label17.TabIndex = 9;
            this.label17.Text = "Upper Bound:";
            // 
            // humidityupper2
            // 
            this.humidityupper2.Location = new System.Drawing.Point(107, 206);
            this.humidityupper2.MaxLength = 40;
            this.humidityupper2.Name = "humidityupper2";
            this.humidityupper2.Size = new System.Drawing.Size(159, 23);
            this.humidityupper2.TabIndex = 10;
            // 
            // humiditylower2
            // 
            this.humiditylower2.Location = new System.Drawing.Point(107, 166);
            this.humiditylower2.MaxLength = 40;
            this.humiditylower2.Name = "humiditylower2";
            this.humiditylower2.Size = new System.Drawing.Size(159, 23);
            this.humiditylower2.TabIndex = 8;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(22, 137);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(57, 15);
            this.label18.TabIndex = 6;
            this.label18.Text = "Humidity";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(13, 60);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(80, 15);
            this.label19.TabIndex = 2;
            this.label19.Text = "Lower Bound:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(22, 30);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(75, 15);
            this.label20.TabIndex = 0;
            this.label20.Text = "Temperature";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(13, 103);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(81, 15);
            this.label21.TabIndex = 4;
            this.label21.Text = "Upper Bound:";
            // 
            // tempupper2
            // 
            this.tempupper2.Location = new System.Drawing.Point(107, 100);
            this.tempupper2.MaxLength = 40;
            this.tempupper2.Name = "tempupper2";
            this.tempupper2.Size = new System.Drawing.Size(159, 23);
            this.tempupper2.TabIndex = 5;
            // 
            // templower2
            // 
            this.templower2.Location = new System.Drawing.Point(107, 60);
            this.templower2.MaxLength = 40;
            this.templower2.Name = "templower2";
            this.templower2.Size = new System.Drawing.Size(159, 23);
            this.templower2.TabIndex = 3;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label25);
            this.groupBox6.Controls.Add(this.label26);
            this.groupBox6.Controls.Add(this.label27);
            this.groupBox6.Controls.Add(this.criticalcurrent);
            this.groupBox6.Controls.Add(this.warringcurrent);
            this.groupBox6.Location = new System.Drawing.Point(612, 45);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(287, 135);
            this.groupBox6.TabIndex = 52;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Total Current Threshold Settings";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(13, 29);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(100, 15);
            this.label25.TabIndex = 2;
            this.label25.Text = "Warring Current:";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(22, 30);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(0, 15);
            this.label26.TabIndex = 0;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(13, 72);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(94, 15);
            this.label27.TabIndex = 4;
            this.label27.Text = "Critical Current:";
            // 
            // criticalcurrent
            // 
            this.criticalcurrent.Location = new System.Drawing.Point(119, 64);
            this.criticalcurrent.MaxLength = 40;
            this.criticalcurrent.Name = "criticalcurrent";
            this.criticalcurrent.Size = new System.Drawing.Size(152, 23);
            this.criticalcurrent.TabIndex = 5;
            // 
            // warringcurrent
            // 
            this.warringcurrent.Location = new System.Drawing.Point(119, 29);
            this.warringcurrent.MaxLength = 40;
            this.warringcurrent.Name = "warringcurrent";
            this.warringcurrent.Size = new System.Drawing.Size(152, 23);
            this.warringcurrent.TabIndex = 3;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label22);
            this.groupBox7.Controls.Add(this.label23);
            this.groupBox7.Controls.Add(this.label24);
            this.groupBox7.Controls.Add(this.carbon3);
            this.groupBox7.Controls.Add(this.carbon1);
            this.groupBox7.Controls.Add(this.carbon2);
            this.groupBox7.Location = new System.Drawing.Point(612, 197);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(287, 135);
            this.groupBox7.TabIndex = 53;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Carbon Emission";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(42, 64);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(44, 15);
            this.label22.TabIndex = 2;
            this.label22.Text = "Rate 2:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(42, 30);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(44, 15);
            this.label23.TabIndex = 0;
            this.label23.Text = "Rate 1:";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(42, 98);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(44, 15);
            this.label24.TabIndex = 4;
            this.label24.Text = "Rate 3:";
            // 
            // carbon3
            // 
            this.carbon3.Location = new System.Drawing.Point(97, 95);
            this.carbon3.MaxLength = 40;
            this.carbon3.Name = "carbon3";
            this.carbon3.Size = new System.Drawing.Size(159, 23);
            this.carbon3.TabIndex = 5;
            // 
            // carbon1
            // 
            this.carbon1.Location = new System.Drawing.Point(97, 25);
            this.carbon1.MaxLength = 40;
            this.carbon1.Name = "carbon1";
            this.carbon1.Size = new System.Drawing.Size(159, 23);
            this.carbon1.TabIndex = 1;
            // 
            // carbon2
            // 
            this.carbon2.Location = new System.Drawing.Point(97, 61);
            this.carbon2.MaxLength = 40;
            this.carbon2.Name = "carbon2";
            this.carbon2.Size = new System.Drawing.Size(159, 23);
            this.carbon2.TabIndex = 3;
            // 
            // deviceeditdevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(908, 618);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.GroupBox3);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.lbHostname);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.GroupBox1);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "deviceeditdevice";
            this.Text = "Edit Device";
            this.Load += new System.EventHandler(this.deviceeditdevice_Load);
            this.GroupBox3.ResumeLayout(false);
            this.GroupBox3.PerformLayout();
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

		//连接原因 Windows 窗体设计器
		internal System.Windows.Forms.GroupBox GroupBox3;
		internal System.Windows.Forms.Label Label9;
		internal System.Windows.Forms.GroupBox GroupBox2;
		internal System.Windows.Forms.Label Label6;
		internal System.Windows.Forms.Label Label7;
		internal System.Windows.Forms.Label Label8;
		/// <summary>
		/// Load fills this and its two neighbours from the standard MIB-II system group (sysName,
		/// sysLocation, sysContact). They are disabled and never sent back to the unit.
		/// </summary>
		internal System.Windows.Forms.TextBox txtSysContact;
		internal System.Windows.Forms.TextBox txtSysName;
		internal System.Windows.Forms.TextBox txtSysLoc;
		internal System.Windows.Forms.Label lbHostname;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.GroupBox GroupBox1;
		internal System.Windows.Forms.Label Label4;
		internal System.Windows.Forms.Label Label2;
		internal System.Windows.Forms.Label Label5;
		internal System.Windows.Forms.Label Label3;
		internal System.Windows.Forms.TextBox txtSyslogDest;
		internal System.Windows.Forms.TextBox txtCommunity;
		internal System.Windows.Forms.TextBox txtTrapDest;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Holds "device,group" until Load rewrites it to the device name alone. After that it is
        /// the SNMP agent address for the Set and the ip key that button3 saves under.
        /// </summary>
        internal System.Windows.Forms.TextBox textBox1;
        internal System.Windows.Forms.ListBox listbox1;
        internal System.Windows.Forms.GroupBox groupBox4;
        internal System.Windows.Forms.Label label10;
        internal System.Windows.Forms.Label label11;
        internal System.Windows.Forms.Label label12;
        internal System.Windows.Forms.TextBox tempupper1;
        internal System.Windows.Forms.TextBox templower1;
        internal System.Windows.Forms.Label label14;
        internal System.Windows.Forms.Label label15;
        internal System.Windows.Forms.TextBox humidityupper1;
        internal System.Windows.Forms.TextBox humiditylower1;
        internal System.Windows.Forms.Label label13;
        internal System.Windows.Forms.GroupBox groupBox5;
        internal System.Windows.Forms.Label label16;
        internal System.Windows.Forms.Label label17;
        internal System.Windows.Forms.TextBox humidityupper2;
        internal System.Windows.Forms.TextBox humiditylower2;
        internal System.Windows.Forms.Label label18;
        internal System.Windows.Forms.Label label19;
        internal System.Windows.Forms.Label label20;
        internal System.Windows.Forms.Label label21;
        internal System.Windows.Forms.TextBox tempupper2;
        internal System.Windows.Forms.TextBox templower2;
        internal System.Windows.Forms.GroupBox groupBox6;
        internal System.Windows.Forms.Label label25;
        internal System.Windows.Forms.Label label26;
        internal System.Windows.Forms.Label label27;
        /// <summary>
        /// Shown in amps. The unit stores tenths, so Load divides by 10 and button1_Click
        /// multiplies by 10.
        /// </summary>
        internal System.Windows.Forms.TextBox criticalcurrent;
        internal System.Windows.Forms.TextBox warringcurrent;
        internal System.Windows.Forms.GroupBox groupBox7;
        internal System.Windows.Forms.Label label22;
        internal System.Windows.Forms.Label label23;
        internal System.Windows.Forms.Label label24;
        internal System.Windows.Forms.TextBox carbon3;
        internal System.Windows.Forms.TextBox carbon1;
        internal System.Windows.Forms.TextBox carbon2;
        /// <summary>
        /// Hidden. Load selects index 1 ("private"), but nothing in this class reads its value.
        /// </summary>
        private ComboBox comboBox1;
        private Button button3;


		/// <summary>
		/// Must be set before the form loads, as "devicename,groupname". Load splits it and then
		/// keeps only the device name in textBox1.
		/// </summary>
		public string TextBoxMsg
		{
			get
			{
				// After Load this returns only the device name, because Load overwrites the text
				// box.
				return textBox1.Text;
			}
			set
			{
				textBox1.Text = value;
			}
		}

		private void button2_Click(object sender, System.EventArgs e)
        {
            
           
            // Closes without writing anything. A community already saved with submit stays saved.
            Close();
        }

        /// <summary>
        /// Fills the group list and community from the database, then reads every threshold over
        /// SNMP. A group box whose reading comes back "N/A" is disabled.
        /// </summary>
        private void deviceeditdevice_Load(object sender, System.EventArgs e)
        {
            // With the two designer items, index 1 is "private".
            comboBox1.SelectedIndex = 1;
            string devicename_groupname = textBox1.Text;
            // A value with no comma throws at index 1, so the caller must always pass both parts.
            string[] devicename_groupname_array = devicename_groupname.Split(',');
            // The device name is also the SNMP host passed to pduadd and the key for both database
            // lookups.
            devicename = devicename_groupname_array[0];
            // Kept so that OK can remove the device from this group's list.
            groupname = devicename_groupname_array[1];
            textBox1.Text = devicename;
            lbHostname.Text = devicename;

            // One connection object serves both queries below, and it is opened and closed around
            // each one.
            OleDbConnection objAccessConn = new OleDbConnection();
            // Jet 4.0 OLE DB provider reading an Access file at a fixed path.
            objAccessConn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            objAccessConn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = objAccessConn;
                // The device name is bound to the ? placeholder. OleDb matches parameters by
                // position, not by the "@" name.
                cmd.CommandText = "SELECT groupname FROM userinfo where statu='1' AND devicename <> ? AND groupname<>''";
                cmd.Parameters.AddWithValue("@devicename", devicename);
                // devicename <> ? compares the whole column, so a group whose list is exactly this
                // device is left out. A group that lists it among others is still offered.
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Adds the raw column value. button1_Click names the target group with
                    // SelectedItem.ToString().
                    listbox1.Items.Add(dr[0]);
                }
                dr.Close();
                cmd.Dispose();
                objAccessConn.Close();
              
            }
            catch (Exception er)
            {
                // The error is only shown. Load goes on to the community query and the SNMP reads.
                MessageBox.Show(er.Message);
            }

            objAccessConn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = objAccessConn;
                // The ip column is matched against the device name, so the name stored there must
                // equal the text the caller passed.
                cmd.CommandText = "SELECT communityname FROM communitytype where ip = ?";
                cmd.Parameters.AddWithValue("@ip", devicename);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // If several rows match this address, the last row's community is the one
                    // shown.
                    txtCommunity.Text = dr[0].ToString();
                }
                dr.Close();
                cmd.Dispose();
                objAccessConn.Close();

            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
            }
            
            //********************************************
            string[] readings = new string[19];
            // Slot 0 is never filled. Slots 1-18 keep the order that the checks below rely on.
            readings[1] = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", devicename);
            readings[2] = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", devicename);
            readings[3] = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", devicename);
            readings[4] = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", devicename);
            readings[5] = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", devicename);
            readings[6] = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", devicename);
            readings[7] = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", devicename);
            readings[8] = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", devicename);
            readings[9] = pduadd(".1.3.6.1.4.1.17420.1.3.10.0", devicename);
            readings[10] = pduadd(".1.3.6.1.4.1.17420.1.3.20.0", devicename);
            readings[11] = pduadd(".1.3.6.1.4.1.17420.1.3.30.0", devicename);
            readings[12] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", devicename);
            readings[13] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", devicename);
            // Slots 14 and 15 read the same OIDs that the fallback branch below probes. When that
            // branch is taken, these values are the ones displayed.
            readings[14] = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", devicename);
            readings[15] = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", devicename);
            // Each pduadd call is its own blocking request. A unit that does not answer delays
            // Load once for every slot, one after another.
            readings[16] = pduadd(".1.3.6.1.2.1.1.5.0", devicename);
            readings[17] = pduadd(".1.3.6.1.2.1.1.6.0", devicename);
            readings[18] = pduadd(".1.3.6.1.2.1.1.4.0", devicename);
            

            // Only the first value of each group is tested. The other three are shown even if they
            // failed on their own.
            if (readings[1] != "N/A")
            {
                // Threshold values are shown exactly as the agent returned them, with no scaling,
                // unlike the carbon and current values.
                templower1.Text = readings[1];
                tempupper1.Text = readings[2];
                humiditylower1.Text = readings[3];
                humidityupper1.Text = readings[4];
            }
            else
            {
                // Disabled boxes stay empty rather than showing "N/A", which is why the write path
                // also checks for "".
                templower1.Enabled = false;
                tempupper1.Enabled = false;
                humiditylower1.Enabled = false;
                humidityupper1.Enabled = false;
            }


            // The second group uses slots 5-8 in the same order as the first group's 1-4.
            if (readings[5] != "N/A")
            {
                templower2.Text = readings[5];
                tempupper2.Text = readings[6];
                humiditylower2.Text = readings[7];
                humidityupper2.Text = readings[8];
            }
            else
            {
                templower2.Enabled = false;
                tempupper2.Enabled = false;
                humiditylower2.Enabled = false;
                humidityupper2.Enabled = false;
            }


            // Carbon boxes that failed show "N/A" and are disabled, so the write path can
            // recognise them by their text.
            if (readings[9] == "N/A")
            {
                carbon1.Enabled = false;
                carbon1.Text = "N/A";
            }
            else
            {
                // The unit stores the rate in thousandths, for example 2500 becomes 2.5. No reply
                // also gives "N/A".
                carbon1.Text = (float.Parse(readings[9]) / 1000).ToString();
            }

            if (readings[10] == "N/A")
            {
                carbon2.Enabled = false;
                carbon2.Text = "N/A";
            }
            else
            {
                // Same thousandths scaling as rate 1: 1200 is shown as 1.2.
                carbon2.Text = (float.Parse(readings[10]) / 1000).ToString();
            }

            if (readings[11] == "N/A")
            {
                carbon3.Enabled = false;
                carbon3.Text = "N/A";
            }
            else
            {
                carbon3.Text = (float.Parse(readings[11]) / 1000).ToString();
            }


            // Current is stored in tenths and shown in amps: 125 becomes 12.5. The first OID pair is tried first. Otherwise the second family is queried again,
            // and a hit sets onlyonepdu so the write targets the same OIDs.
            if (readings[12] != "N/A")
            {
                warringcurrent.Text = (float.Parse(readings[12]) / 10).ToString();

                // The critical threshold comes from the second OID of the same pair as the warning
                // threshold.
                criticalcurrent.Text = (float.Parse(readings[13]) / 10).ToString();
            }
            else if (pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", textBox1.Text) != "N/A" & pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", textBox1.Text) != "iperror")
            {
                // Read by button1_Click to choose which current OIDs to write.
                onlyonepdu = "1";

                // The probe above sent the same OID again instead of reusing readings[14], so the
                // unit is queried twice more before this slot is shown.
                warringcurrent.Text = (float.Parse(readings[14]) / 10).ToString();

                criticalcurrent.Text = (float.Parse(readings[15]) / 10).ToString();
            }
            else
            {
                // Setting the text to "N/A" is what makes button1_Click skip both current
                // bindings.
                warringcurrent.Enabled = false;
                warringcurrent.Text = "N/A";
                criticalcurrent.Enabled = false;
                criticalcurrent.Text = "N/A";
            }

            // On failure the system boxes keep their designer text, which is empty. They are
            // disabled in either case.
            if (readings[16] != "N/A")
            {
                txtSysName.Text = readings[16];
            }


            if (readings[17] != "N/A")
            {
                txtSysLoc.Text = readings[17];
            }



            if (readings[18] != "N/A")
            {
                txtSysContact.Text = readings[18];
            }


        }


        //sub function to get all kind of snmp value
        static string pduadd(string oid, string pduip)
        {
            // "N/A" when the request throws (timeout or unreachable host) or the agent reports an
            // error, so callers see one failure value.
            string reading = "N/A";

            // Reads always use the "public" community, not the one saved for the device.
            SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString("public");
            // SNMPv1, port 161, 1000 ms timeout, 1 retry.
            AgentParameters param = new AgentParameters(community);
            // Set SNMP version to 1 (or 2)
            param.Version = SnmpVersion.Ver1;
            // Construct the agent address object
            // IpAddress class is easy to use here because
            //  it will try to resolve constructor parameter if it doesn't
            //  parse to an IP address
            IpAddress agent = new IpAddress(pduip);
            // Construct target

            UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 1000, 1);
            
            // Pdu class used for all requests
            Pdu pdu = new Pdu(PduType.Get);


            // Exactly one binding per Get, so the reply's first binding is the requested value.
            pdu.VbList.Add(oid);


            try
            {
                // The request is sent as SNMPv1, so the reply is cast to the v1 packet type.
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);

                // A non-zero status can come from the agent, for example when it does not know the
                // OID.
                if (result.Pdu.ErrorStatus != 0)
                {
                    //  agent reported an error with the request
                    reading = "N/A";
                }
                else
                {
                    // Only the first binding is read, since exactly one OID is requested.
                    reading = result.Pdu.VbList[0].Value.ToString();
                }
            }

            catch (Exception)
            {
            }

            // Numeric slots are later passed to float.Parse, so callers depend on this text being
            // a plain number whenever it is not "N/A".
            return reading;

        }
        //end of sub

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Saves on OK: the group move happens only when a group is selected, then all enabled
            // thresholds go to the unit in a single Set.
            Cursor.Current = Cursors.WaitCursor;


            // SelectedIndex is -1 when nothing is picked, and then the database step is skipped.
            if (listbox1.SelectedIndex.ToString() != "-1")
            {
                // Builds groupname's device list again without this device.
                string oldGroupDevices = "";

                OleDbConnection objAccessConn = new OleDbConnection();
                objAccessConn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                objAccessConn.Open();
                try
                {
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = objAccessConn;
                    // userinfo.devicename holds a comma-separated device list for each group. The
                    // list is rebuilt without this device and written back.
                    cmd.CommandText = "SELECT devicename FROM userinfo where  groupname= ?";
                    cmd.Parameters.AddWithValue("@groupname", groupname);
                    OleDbDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {

                        // Reset for each row, so when several rows share the group name, only the
                        // last row's list survives.
                        oldGroupDevices = "";

                        // An empty stored list leaves oldGroupDevices empty, so the update clears
                        // nothing that was not already empty.
                        if (dr[0].ToString() != "")
                        {
                            string s = dr[0].ToString();
                            string[] words = s.Split(',');

                            foreach (string word in words)
                            {

                                // Only exact matches are dropped, and every one of them is. For
                                // example, "dev1,dev2,dev3" with device dev2 gives "dev1,dev3".
                                if (word != devicename)
                                {
                                    if (oldGroupDevices == "")
                                    {
                                        oldGroupDevices = word;
                                    }
                                    else
                                    {
                                        // A comma is added only between entries, so the result has
                                        // no leading or trailing comma.
                                        oldGroupDevices = oldGroupDevices + "," + word;
                                    }

                                }
                            }
                        }
                
                    }
                    dr.Close();
                    cmd.Dispose();
                    objAccessConn.Close();

                }
                catch (Exception er)
                {
                    MessageBox.Show(er.Message);
                    // Without the group's list the update below would write an empty one.
                    objAccessConn.Close();
                    return;
                }

                objAccessConn.Close();


                //~~~~~~~~~~~~~~~~~~~~~~~~
                OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

                // This updates every row carrying the group name, not just one row.
                string SQL = "update userinfo set devicename=?  where groupname=?";

                try
                {
                    conn.Open();

                    OleDbCommand cmd = new OleDbCommand(SQL, conn);
                    // The order of parameters must follow the order of the ? marks: device list
                    // first, group second.
                    cmd.Parameters.AddWithValue("@devicename", oldGroupDevices);
                    cmd.Parameters.AddWithValue("@groupname", groupname);
                    // The removal is done before the append below. If the selected group is the
                    // current one, the device ends up listed once rather than twice.
                    cmd.ExecuteNonQuery();
                }

                catch (Exception er)
                {
                    // The error is shown, but adding to the new group below still goes ahead.
                    MessageBox.Show(er.Message);
                }

                finally
                {
                    conn.Close();
                }
                //---------------------------

                string newGroupDevices = "";

                // This reopens the same connection that the first read closed.
                objAccessConn.Open();
                try
                {
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = objAccessConn;
                    cmd.CommandText = "SELECT devicename FROM userinfo where   groupname= ?";
                    // SelectedItem is set here because the index was checked above.
                    cmd.Parameters.AddWithValue("@groupname", listbox1.SelectedItem.ToString());
                    OleDbDataReader dr = cmd.ExecuteReader();
                    // As with the old group, if several rows share the name, the last row's list
                    // is the one used.
                    while (dr.Read())
                    {
                        if (dr[0].ToString() != "")
                        {
                            // Appends without checking for an existing entry, so choosing a group
                            // that already lists the device adds a duplicate.
                            newGroupDevices = dr[0].ToString() + "," + devicename;
                        }
                        else
                        {
                            // An empty list becomes just the device name, with no leading comma.
                            newGroupDevices = devicename;
                        }

                    }
                    dr.Close();
                    cmd.Dispose();
                    objAccessConn.Close();

                }
                catch (Exception er)
                {

                    MessageBox.Show(er.Message);
                    // Without the selected group's list the update below would write only this
                    // device.
                    objAccessConn.Close();
                    return;
                }

                //~~~~~~~~~~~~~~~~~~~~~~~~
                OleDbConnection conn1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

                string SQL1 = "update userinfo set devicename=?  where groupname=?";

                try
                {
                    conn1.Open();

                    OleDbCommand cmd1 = new OleDbCommand(SQL1, conn1);
                    // Continuing the example, the selected list "dev1,dev3" becomes
                    // "dev1,dev3,dev2".
                    cmd1.Parameters.AddWithValue("@devicename", newGroupDevices);
                    cmd1.Parameters.AddWithValue("@groupname", listbox1.SelectedItem.ToString());
                    // This update writes every row whose group name matches the selected item.
                    cmd1.ExecuteNonQuery();
                }

                catch (Exception er)
                {

                    MessageBox.Show(er.Message);
                }

                finally
                {
                    conn1.Close();
                }

                //---------------------------

            }
            

   
            //'*************************************************************************************************



            UdpTarget target = new UdpTarget((System.Net.IPAddress)new IpAddress(textBox1.Text), 161, 2000, 2);
            // Bindings are added only for enabled groups. The request is sent even if none were
            // added.
            Pdu pdu = new Pdu(PduType.Set);




            //temperature humidity env1

            if (templower1.Text != "N/A" & templower1.Text != "")
            {
                // int.Parse throws on non-numeric or empty text in any of the four boxes. That
                // exception is not caught here.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.42.0"), new Integer32(int.Parse(templower1.Text)));
                // Temperature and humidity go out as Integer32, so each box must hold a whole
                // number.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.43.0"), new Integer32(int.Parse(tempupper1.Text)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.44.0"), new Integer32(int.Parse(humiditylower1.Text)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.45.0"), new Integer32(int.Parse(humidityupper1.Text)));
            }

            //temperature humidity env2 


            if (templower2.Text != "N/A" & templower2.Text != "")
            {
                // The OIDs 46-49 here follow the same order as the Load slots 5-8.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.46.0"), new Integer32(int.Parse(templower2.Text)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.47.0"), new Integer32(int.Parse(tempupper2.Text)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.48.0"), new Integer32(int.Parse(humiditylower2.Text)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.4.49.0"), new Integer32(int.Parse(humidityupper2.Text)));
            }

            


            // Only rate 2 is written. It is scaled back to thousandths and sent as a string, for
            // example 2.5 becomes "2500".
            if (carbon2.Text != "N/A")
            {
                // The rate is sent as an OctetString, while the thresholds and currents are sent
                // as Integer32.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.3.20.0"), new OctetString(((float.Parse(carbon2.Text))*1000).ToString()));
            }



            // Multiplied back to tenths: 12.5 becomes 125.
            if (warringcurrent.Text != "" & warringcurrent.Text != "N/A")
            {
                // onlyonepdu is "1" only when Load found no first-pair current reading but the
                // fallback OID answered.
                if (onlyonepdu == "1")
                {
                    // Rounding instead of truncating means a product just below a whole number,
                    // such as 122.99999, is sent as 123.
                    pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.9.1.15.0"), new Integer32((int)Math.Round(float.Parse(warringcurrent.Text) * 10)));
                    pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.9.1.16.0"), new Integer32((int)Math.Round(float.Parse(criticalcurrent.Text) * 10)));

                }
                else
                {
                    // By default the same pair that Load read first gets the write.
                    pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.12.1.10.0"), new Integer32((int)Math.Round(float.Parse(warringcurrent.Text) * 10)));
                    pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.12.2.10.0"), new Integer32((int)Math.Round(float.Parse(criticalcurrent.Text) * 10)));
                }

            }

            


            // Writes use the community from the text box. Reads always used "public".
            AgentParameters param = new AgentParameters(SnmpVersion.Ver1, new OctetString(txtCommunity.Text));

            // Assigned only in the try block. The catch returns, so result is set before it is
            // checked below.
            SnmpV1Packet result;

            try
            {
                // 2000 ms timeout, 2 retries. A null cast result means the reply was not a v1
                // packet.
                result = target.Request(pdu, param) as SnmpV1Packet;
            }
            catch (Exception ER)
            {
                MessageBox.Show(string.Format("Request failed with exception: {0}", ER.Message));
                // The target is closed and the dialog closes, so the values typed in are not kept.
                target.Close();
                Close();
                return;
            }

            // A missing reply and an error status are reported before the dialog closes.
            if (result == null)
            {
                MessageBox.Show("Error in sending SNMP request.");
            }
            else if (result.Pdu.ErrorStatus != 0)
            {
                // ErrorIndex is the 1-based position of the failing binding within the Set,
                // counted in the order the bindings were added above.
                MessageBox.Show(string.Format("SNMP agent returned ErrorStatus {0} on index {1}",
                result.Pdu.ErrorStatus, result.Pdu.ErrorIndex));
            }
            // The dialog closes whether the Set worked or not. Any database changes made above are
            // already committed.
            Close();
        }

        /// <summary>
        /// Load takes this from the first part of TextBoxMsg. It is the SNMP host and the entry
        /// removed from or added to the group lists.
        /// </summary>
        private string devicename = "";
        /// <summary>
        /// Load takes this from the second part of TextBoxMsg. It is the group the device is
        /// removed from.
        /// </summary>
        private string groupname = "";
        /// <summary>
        /// "0" selects the first current OID pair when writing. Load sets it to "1" only in its
        /// fallback branch.
        /// </summary>
        private string onlyonepdu = "0";


        /// <summary>
        /// Saves the community for the device address held in textBox1. An address with no matching
        /// row updates nothing, and no row is created.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {

            // variables
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

            // Only an update: if no row has this ip, nothing changes and no error is shown.
            string SQL = "update communitytype set communityname=?  where ip=?";


            try
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand(SQL, conn);
                // Bound by position: the community fills the first ? and the ip fills the second.
                cmd.Parameters.AddWithValue("@communityname", txtCommunity.Text);
                // After Load this is the device name alone, the same key Load used to read the
                // community.
                cmd.Parameters.AddWithValue("@ip", textBox1.Text);
                cmd.ExecuteNonQuery();
            }

            catch (Exception er)
            {
                // The error is shown, and the finally block still closes the connection.
                MessageBox.Show(er.Message);
            }

            finally
            {
                conn.Close();
            }
            //---------------------------
        }









    }
}
