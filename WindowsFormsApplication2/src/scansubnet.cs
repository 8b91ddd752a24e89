/*
 * Scans a range of IPv4 addresses for devices that answer two SNMP v1 GETs, then files the checked
 * hits into a device group. Scan parses both ends into 32-bit numbers and hands them to a
 * BackgroundWorker. DoWork rebuilds each dotted address and calls probe, and each hit travels
 * through ReportProgress to the window's thread, where it becomes a checked row. Add runs
 * adddevice once per checked row. Closing the form requests cancellation, which the loop checks
 * between addresses, and the completion handler re-enables Scan only while the form is still
 * alive.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Data.OleDb;
using SnmpSharpNet;
namespace WindowsFormsApplication2
{
    /// <summary>
    /// Dialog that asks every address from a start to an end address over SNMP v1 ("public") the
    /// way deviceadddevice recognises a PDU, lists those that answer, and adds the checked ones to a
    /// chosen group as deviceadddevice adds one device.
    /// </summary>
    public class scansubnet : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.TextBox txtStart;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox txtEnd;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Each row holds the IP and then the name as text; Tag holds the outlet count as a boxed
        /// int, which button2_Click reads back with an (int) cast.
        /// </summary>
        internal System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        /// <summary>
        /// InitializeComponent sets this worker to report progress and accept cancellation. DoWork
        /// needs both, for its ReportProgress call and its CancellationPending check.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.ComponentModel.IContainer components = null;

        public scansubnet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the group list from active rows with a name, as deviceadddevice does.
        /// </summary>
        private void scansubnet_Load(object sender, System.EventArgs e)
        {
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
            try
            {
                myConnection.Open();
                // Rows with an empty groupname are left out, and so are rows whose statu is
                // anything but '1'.
                OleDbCommand myCommand = new OleDbCommand("SELECT groupname FROM userinfo where statu='1' AND groupname<>'' ", myConnection);
                OleDbDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    comboBox1.Items.Add(myReader[0].ToString());
                }
                myReader.Close();
            }
            catch (System.Exception Msg)
            {
                // A failed query shows its message and keeps whatever names were added before the
                // failure; finally still closes the connection.
                MessageBox.Show(Msg.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// A dotted IPv4 address as a number ("10.0.0.1" is 0x0A000001); false for other text.
        /// </summary>
        private static bool parseip(string text, out uint value)
        {
            value = 0;
            // Trim strips only the outer whitespace, and the text must split into exactly four
            // parts, so "1..2.3" fails on its empty part.
            string[] parts = text.Trim().Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            foreach (string p in parts)
            {
                byte b;
                if (!byte.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out b))
                {
                    return false;
                }
                value = value * 256 + b;
            }
            return true;
        }

        /// <summary>
        /// Scan: checks both addresses, clears the list and asks the range on a background thread.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            uint start;
            uint end;
            if (!parseip(txtStart.Text, out start) || !parseip(txtEnd.Text, out end))
            {
                MessageBox.Show("Please enter a valid IP address!");
                return;
            }
            // Equal start and end addresses are allowed and scan a single address.
            if (end < start)
            {
                MessageBox.Show("The end address is before the start address!");
                return;
            }
            listView1.Items.Clear();
            // Scan stays disabled until RunWorkerCompleted, so RunWorkerAsync cannot be called
            // again while the worker is busy, which would throw.
            button1.Enabled = false;
            // The range travels as a two-element array that DoWork unpacks as start, then end.
            backgroundWorker1.RunWorkerAsync(new uint[] { start, end });
        }

        /// <summary>
        /// Runs on the worker thread; each PDU found is reported as { ip, sysName, outlet count }.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            uint[] range = (uint[])e.Argument;
            // The counter is unsigned, so when the end is uint.MaxValue the test a <= range[1]
            // would never fail. The break below ends the loop instead of letting a wrap to 0.
            for (uint a = range[0]; a <= range[1] && !backgroundWorker1.CancellationPending; a++)
            {
                // Turns the number back into dotted form, e.g. 167772161 gives 10.0.0.1.
                string ip = (a >> 24) + "." + ((a >> 16) & 255) + "." + ((a >> 8) & 255) + "." + (a & 255);
                // Probes run one after another, so each silent address costs at least the 300 ms
                // timeout; 256 silent addresses take over a minute.
                string[] found = probe(ip);
                if (found != null)
                {
                    // The percentage is not used; the string array is the UserState that
                    // ProgressChanged reads.
                    backgroundWorker1.ReportProgress(0, found);
                }
                if (a == uint.MaxValue)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Asks sysDescr and .1.3.6.1.4.1.17420.1.2.5.0 as deviceadddevice does (300 ms, no retry,
        /// as pduadd2): a PDU answers with a text whose first comma field is its outlet count. Then
        /// reads sysName for the list (the address when it has none). Null when it is not a PDU.
        /// </summary>
        private string[] probe(string ip)
        {
            string[] found = null;
            SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString("public");
            SnmpSharpNet.AgentParameters param = new SnmpSharpNet.AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(ip);
            // One target serves both requests and is disposed after the try, whether or not a
            // request threw.
            SnmpSharpNet.UdpTarget target = new SnmpSharpNet.UdpTarget((System.Net.IPAddress)agent, 161, 300, 0);
            try
            {
                Pdu pdu = new Pdu(PduType.Get);
                pdu.VbList.Add("1.3.6.1.2.1.1.1.0");
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                SnmpSharpNet.SnmpV1Packet result = (SnmpSharpNet.SnmpV1Packet)target.Request(pdu, param);
                int outletCount;
                // A hit needs a reply with no SNMP error and a second value whose text before the
                // first comma parses as an int; a value of "8,..." gives 8 outlets. Anything else
                // leaves found null.
                if (result != null && result.Pdu.ErrorStatus == 0
                    && int.TryParse(result.Pdu.VbList[1].Value.ToString().Split(',')[0], out outletCount))
                {
                    // The name column starts as the address, so a row keeps a name when the
                    // sysName request fails or throws.
                    found = new string[] { ip, ip, outletCount.ToString() };
                    Pdu pdu2 = new Pdu(PduType.Get);
                    pdu2.VbList.Add("1.3.6.1.2.1.1.5.0");
                    SnmpSharpNet.SnmpV1Packet result2 = (SnmpSharpNet.SnmpV1Packet)target.Request(pdu2, param);
                    // Only a non-empty sysName replaces the address.
                    if (result2 != null && result2.Pdu.ErrorStatus == 0 && result2.Pdu.VbList[0].Value.ToString() != "")
                    {
                        found[1] = result2.Pdu.VbList[0].Value.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions from either request were swallowed above. found is null if the first
            // request threw, and keeps the address as its name if only the second one did.
            target.Dispose();
            return found;
        }

        /// <summary>
        /// Runs on the window's thread: one checked row per PDU found; the outlet count in Tag.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports can still arrive after the form closes, because cancellation stops the loop
            // only at its next check. Adding rows to disposed controls would throw.
            if (this.IsDisposed)
            {
                return;
            }
            string[] found = (string[])e.UserState;
            ListViewItem item = new ListViewItem(new string[] { found[0], found[1] });
            // found[2] came from outletCount.ToString() in probe, so this parse gets back the same
            // count.
            item.Tag = int.Parse(found[2]);
            item.Checked = true;
            listView1.Items.Add(item);
        }

        /// <summary>
        /// Runs after DoWork ends, whether the range was finished or cancelled.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!this.IsDisposed)
            {
                button1.Enabled = true;
            }
        }

        /// <summary>
        /// Add: adds every checked device to the chosen group, then closes.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (comboBox1.SelectedItem == null)
            {
                MessageBox.Show("Please select a group!");
                return;
            }
            if (listView1.CheckedItems.Count == 0)
            {
                MessageBox.Show("Please select the devices to add!");
                return;
            }
            // Each device is added over its own connection. A refusal or error for one device
            // shows a message, and the loop goes on with the next.
            foreach (ListViewItem item in listView1.CheckedItems)
            {
                // item.Text is the first column, the IP address.
                adddevice(item.Text, comboBox1.SelectedItem.ToString(), (int)item.Tag);
            }
            // The form closes even when some of the adds were refused or failed.
            this.Close();
        }

        /// <summary>
        /// The writes of deviceadddevice.button1_Click for one device: an address already in any
        /// group's list is refused; otherwise it is appended to the group's list, its community
        /// "public" is stored, and one event row per outlet goes to the active log store.
        /// </summary>
        private void adddevice(string ip, string group, int outlets)
        {
            string deviceipstr = "";
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
            try
            {
                myConnection.Open();
                // Every row's devicename is a comma-separated address list. An exact match in any
                // row, group or account, stops the add before anything is written.
                OleDbCommand myCommand = new OleDbCommand("SELECT devicename FROM userinfo", myConnection);
                OleDbDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    foreach (string r in myReader[0].ToString().Split(','))
                    {
                        if (r == ip)
                        {
                            myReader.Close();
                            MessageBox.Show(ip + "is already existed!");
                            return;
                        }
                    }
                }
                myReader.Close();

                // As in deviceadddevice the last row of the group gives the list to extend
                myCommand = new OleDbCommand("SELECT devicename FROM userinfo where groupname=?", myConnection);
                // OLE DB binds ? marks by position, so the AddWithValue calls must follow the
                // order of the marks in the SQL.
                myCommand.Parameters.AddWithValue("?", group);
                myReader = myCommand.ExecuteReader();
                // If several rows share the group name, the last one read supplies the list.
                while (myReader.Read())
                {
                    deviceipstr = myReader[0].ToString();
                }
                myReader.Close();
                // An empty list "" becomes "B", and a list "A" becomes "A,B".
                if (deviceipstr == "")
                {
                    deviceipstr = ip;
                }
                else
                {
                    deviceipstr = deviceipstr + ',' + ip;
                }

                // This rewrites devicename on every row with this group name, not only the row
                // read above.
                OleDbCommand myCommandAdd = new OleDbCommand("update userinfo set devicename=? where groupname=?", myConnection);
                myCommandAdd.Parameters.AddWithValue("?", deviceipstr);
                myCommandAdd.Parameters.AddWithValue("?", group);
                myCommandAdd.ExecuteNonQuery();

                myCommandAdd = new OleDbCommand("insert into communitytype(ip,communityname) values (?,?)", myConnection);
                myCommandAdd.Parameters.AddWithValue("?", ip);
                myCommandAdd.Parameters.AddWithValue("?", "public");
                myCommandAdd.ExecuteNonQuery();
            }
            catch (System.Exception Msg)
            {
                MessageBox.Show(Msg.Message);
                // Returning here skips the event rows whenever any database step failed; finally
                // still closes the connection.
                return;
            }
            finally
            {
                myConnection.Close();
            }

            try
            {
                // Outlets are numbered from 1, so a count of 0 or less writes no event rows.
                for (int count = 1; count <= outlets; count++)
                {
                    // The time is stored as formatted text. The loop stops at the first negative
                    // result from logstore.Execute.
                    if (logstore.Execute("insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',?,?,?,'PDUService-add a new PDU','0')",
                        DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), ip, count.ToString()) < 0)
                    {
                        break;
                    }
                }
            }
            catch (System.Exception Msg)
            {
                MessageBox.Show(Msg.Message);
            }
        }

        /// <summary>
        /// Close; a scan still running stops at the next address.
        /// </summary>
        private void button3_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void scansubnet_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only sets CancellationPending. A probe already running still finishes,
            // and its report is then dropped by the IsDisposed check.
            backgroundWorker1.CancelAsync();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the layout, this wires the buttons, the worker events, Load and FormClosing to
        /// the handlers above; without that wiring they never run.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.txtEnd = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.Label3 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 20);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(51, 15);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "Start IP:";
            // 
            // txtStart
            // 
            this.txtStart.Location = new System.Drawing.Point(75, 17);
            this.txtStart.MaxLength = 15;
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(120, 23);
            this.txtStart.TabIndex = 1;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(210, 20);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(47, 15);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "End IP:";
            // 
            // txtEnd
            // 
            this.txtEnd.Location = new System.Drawing.Point(265, 17);
            this.txtEnd.MaxLength = 15;
            this.txtEnd.Name = "txtEnd";
            this.txtEnd.Size = new System.Drawing.Size(120, 23);
            this.txtEnd.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(400, 14);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 4;
            this.button1.Text = "Scan";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(17, 55);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(470, 220);
            this.listView1.TabIndex = 5;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "IP";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Name";
            this.columnHeader2.Width = 290;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(14, 295);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(43, 15);
            this.Label3.TabIndex = 6;
            this.Label3.Text = "Group:";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(75, 292);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(200, 23);
            this.comboBox1.TabIndex = 7;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(293, 289);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 8;
            this.button2.Text = "Add";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(400, 289);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(87, 29);
            this.button3.TabIndex = 9;
            this.button3.Text = "Close";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // scansubnet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 334);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.txtEnd);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "scansubnet";
            this.Text = "Scan Subnet";
            this.Load += new System.EventHandler(this.scansubnet_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.scansubnet_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
