/*
 * Edits one PDU's name and warning and overload current limits over SNMP v1. On load it looks up
 * the write community for the host in an Access database and stores it in label7. It then probes
 * the agent with pduadd to choose between two OID layouts, and reads the name and limits into the
 * text boxes. The OK handler probes again, builds a Set in the layout the probe picks and sends it
 * with label7's community. Cancel closes without sending anything.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Management;
using System.Runtime.CompilerServices;
using System.Data.OleDb;
using SnmpSharpNet;
using System.Net; 
using WindowsFormsApplication2;

namespace WindowsFormsApplication2
{
/// <summary>
/// A dialog whose host and unit index come in through the two properties. It keeps nothing between
/// openings except what its controls hold.
/// </summary>
public class deviceeditpdu : Form
    {

        #region Fields 
        internal Label Label1;

        /// <summary>
        /// The text here serves as the key of the database lookup and as the SNMP agent address for
        /// every request.
        /// </summary>
        internal Label hostname;

        internal Label label2;

        /// <summary>
        /// The text here is spliced into every OID as the unit index.
        /// </summary>
        internal Label pduid;

        internal Label label3;

        internal Label label4;

        internal GroupBox GroupBox3;

        internal TextBox textBox4;

        internal Label label5;

        internal TextBox textBox3;

        internal Label Label9;

        internal TextBox textBox1;

        internal TextBox textBox2;

        Button button2;

        Button button1;

        internal Label label6;

        /// <summary>
        /// Holds the community used only for the Set. It comes from the database row, or stays
        /// "private" if no row matched.
        /// </summary>
        internal Label label7; 

        private IContainer components = null;
        public deviceeditpdu()
        {
            InitializeComponent();
        }
        public deviceeditpdu(string strTextMsg)
        {
            InitializeComponent();
        }
        #endregion
        #region Variables
        /// <summary>
        /// Load reads hostname and pduid, so both properties must be set before the form is shown.
        /// Otherwise the SNMP addresses and OIDs are built from empty text.
        /// </summary>
        public string TextBoxMsg
        {
            get { return hostname.Text; }
            set { hostname.Text = value; }
        }

        /// <summary>
        /// The pduid text becomes the last sub-identifier in the .2.2 layout and an inner one in
        /// the .1.2.9 layout. For id 3 the warning OID is .1.3.6.1.4.1.17420.2.2.10.3 in the first
        /// and .1.3.6.1.4.1.17420.1.2.9.3.15.0 in the second.
        /// </summary>
        public string TextBoxMsg2
        {
            get { return pduid.Text; }
            set { pduid.Text = value; }
        }
        #endregion

        /// <summary>
        /// Steps run in order: community lookup, layout probe, then a single Get. An error in the
        /// lookup is shown but does not stop the SNMP read.
        /// </summary>
        private void deviceeditpdu_Load(object sender, EventArgs e)
        {

            //Get the private community string
            OleDbConnection conn = new OleDbConnection();
            // Open is outside the try, so a missing file or provider throws out of Load instead of
            // showing a message box.
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"C:\pdu.mdb";
            conn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "SELECT communityname FROM communitytype where ip=?";
                // OleDb parameters are positional, so the "?" name is not used for matching. Order
                // alone binds the value to the placeholder.
                cmd.Parameters.AddWithValue("?", hostname.Text);
                // The query returns at most one column, so each row is read by index 0.
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // If several rows match, the last one wins. If none match, label7 keeps its
                    // designer text "private", and that becomes the write community.
                    label7.Text = dr[0].ToString();
         
                }
                dr.Close();
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


            // Reads always use the fixed "public" community. Only the write in button1_Click uses
            // the community loaded into label7.
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            // SNMP v1 is set, so the reply can be cast to SnmpV1Packet below.
            param.Version = SnmpVersion.Ver1;

            IpAddress agent = new IpAddress(hostname.Text);

            // Port 161 with a 2000 ms timeout and 1 retry. The probe in pduadd uses 1000 ms and no
            // retry, so a slow agent can fall back to the legacy layout.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);

            // One Get PDU is shared, and only the branch that runs adds its OIDs to it.
            Pdu pdu = new Pdu(PduType.Get);

            // pduadd is called twice here and each call is a separate SNMP round trip. "N/A" means
            // the agent answered with an error status. "iperror" means the request threw, timed
            // out, or returned no packet. Any other value selects the .2.2 table layout; otherwise
            // the per-unit .1.2.9 layout is used.
            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", hostname.Text) != "N/A" & pduadd(".1.3.6.1.4.1.17420.2.2.9.1", hostname.Text) != "iperror")
            {

                // The .9, .10 and .11 columns are name, warning and overload for unit pduid. For
                // id 2 they are ...2.2.9.2, ...2.2.10.2 and ...2.2.11.2.
                pdu.VbList.Add(".1.3.6.1.4.1.17420.2.2.9." + pduid.Text);
                pdu.VbList.Add(".1.3.6.1.4.1.17420.2.2.10." + pduid.Text);
                pdu.VbList.Add(".1.3.6.1.4.1.17420.2.2.11." + pduid.Text);


                try
                {

                    SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                    if (result != null)
                    {
                        if (result.Pdu.ErrorStatus != 0)
                        {

                            MessageBox.Show(string.Format("Error in SNMP reply. Error {0} index {1} \r\n",
                                result.Pdu.ErrorStatus,
                                  result.Pdu.ErrorIndex));

                        }
                        else
                        {

                            // Reply bindings come back in request order, so index 0 is the name, 1
                            // the warning and 2 the overload.
                            textBox2.Text = result.Pdu.VbList[0].Value.ToString();
                            // The device holds each limit at ten times the shown value, so a stored
                            // 125 displays as 12.5, and saving it writes back 125.
                            textBox3.Text = (float.Parse(result.Pdu.VbList[1].Value.ToString()) / 10).ToString();
                            textBox4.Text = (float.Parse(result.Pdu.VbList[2].Value.ToString()) / 10).ToString();
                        }

                    }
                    else
                    {
                        MessageBox.Show("No response received from SNMP agent. \r\n");
                    }

                    target.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
            else
            {
                // The legacy layout reads a fourth variable, .17.0, which only fills the disabled
                // textBox1.
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".17.0");
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".20.0");
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".15.0");
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".16.0");

                try
                {

                    SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                    if (result != null)
                    {
                        if (result.Pdu.ErrorStatus != 0)
                        {

                            MessageBox.Show(string.Format("Error in SNMP reply. Error {0} index {1} \r\n",
                                result.Pdu.ErrorStatus,
                                  result.Pdu.ErrorIndex));

                        }
                        else
                        {

                            // The reply order follows the order the OIDs were added: .17.0 goes to
                            // the disabled textBox1, .20.0 to the name, .15.0 to warning and .16.0
                            // to overload. The save path writes only .20, .15 and .16.
                            textBox1.Text = result.Pdu.VbList[0].Value.ToString();
                            textBox2.Text = result.Pdu.VbList[1].Value.ToString();
                            textBox3.Text = (float.Parse(result.Pdu.VbList[2].Value.ToString()) / 10).ToString();
                            textBox4.Text = (float.Parse(result.Pdu.VbList[3].Value.ToString()) / 10).ToString();
                        }

                    }
                    else
                    {
                        MessageBox.Show("No response received from SNMP agent. \r\n");
                    }

                    target.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }


        }



        private void button1_Click(object sender, EventArgs e)
        {
            float warning;
            float overload;
            // Parsing uses the current culture, the same culture the load path used to format the
            // values, so a displayed "12.5" parses back. Both limits must parse before any network
            // traffic.
            if (!float.TryParse(textBox3.Text, out warning) || !float.TryParse(textBox4.Text, out overload))
            {
                MessageBox.Show("Please enter the warning and overload current as numbers.");
                return;
            }

            IpAddress agent = new IpAddress(hostname.Text);

            // Uses the same port, timeout and retry as the load read.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);

            Pdu pdu = new Pdu(PduType.Set);

            // The layout is probed again instead of reusing the load result. If the agent answers
            // differently now, the Set may target the other layout from the one that was read.
            if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", hostname.Text) != "N/A" & pduadd(".1.3.6.1.4.1.17420.2.2.9.1", hostname.Text) != "iperror")
            {

                // The name is sent as an OctetString, and the limits as Integer32 scaled by ten.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.2.2.9." + pduid.Text), new OctetString(textBox2.Text));
                // This multiplies by 10 to undo the division done on load. Empty or non-numeric
                // text was refused above, before any request.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.2.2.10." + pduid.Text), new Integer32((int)Math.Round(warning * 10)));
                // Math.Round on overload * 10 turns 15.5 into 155. Extra decimals are rounded, so
                // 12.34 becomes 123.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.2.2.11." + pduid.Text), new Integer32((int)Math.Round(overload * 10)));

            }
            else
            {
                // These are the same .20.0, .15.0 and .16.0 suffixes read on load, so the name and
                // limits round-trip to the same variables.
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".20.0"), new OctetString(textBox2.Text));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".15.0"), new Integer32((int)Math.Round(warning * 10)));
                pdu.VbList.Add(new Oid(".1.3.6.1.4.1.17420.1.2.9." + pduid.Text + ".16.0"), new Integer32((int)Math.Round(overload * 10)));
            }

            //Pass SNMP Community
            AgentParameters param = new AgentParameters(SnmpVersion.Ver1, new OctetString(label7.Text));

            //Send SNMP API
            SnmpV1Packet response;
            // Only the send is guarded. On an exception the target is closed and the method
            // returns early, so the dialog stays open.
            try
            {
                // Send synchronous request to SNMP agent.
                response = target.Request(pdu, param) as SnmpV1Packet;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Request failed with exception: {0}", ex.Message));
                target.Close();
                return;
            }
            // A null response means no packet came back. Like an error status, it is only
            // reported, and the dialog still closes below.
            if (response == null)
            {
                MessageBox.Show("Error in sending SNMP request.");
            }
            else
            {
                if (response.Pdu.ErrorStatus != 0)
                {
                    MessageBox.Show(string.Format("SNMP agent returned ErrorStatus {0} on index {1}",
                    response.Pdu.ErrorStatus, response.Pdu.ErrorIndex));
                }
                else
                {
                }
            }

            // The dialog closes after any reply, including a null response or an error status,
            // once the message box is dismissed.
            Close();
   
        }

        /// <summary>
        /// Cancel sends nothing, so the device keeps its current values.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }



        //------------------Methods----------------------
        #region Methods      
        private static string pduadd(string oid, string pduip)
        {

            string result = "";
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;

            IpAddress agent = new IpAddress(pduip);

            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);

            Pdu pdu = new Pdu(PduType.Get);

            pdu.VbList.Add(oid);

            try
            {
                // A null reply makes the ErrorStatus access throw. The catch then turns that into
                // "iperror", the same result as a timeout.
                SnmpV1Packet reply = (SnmpV1Packet)target.Request(pdu, param);
                if (reply.Pdu.ErrorStatus != 0)
                {
                    result = "N/A";
                }
                else
                {
                    // For the layout probe, any returned value, even an empty string, counts as
                    // support for the .2.2 table.
                    result = reply.Pdu.VbList[0].Value.ToString();
                }

            }
            catch (Exception)
            {
                result = "iperror";
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Disposes the designer component container when one exists, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires Load to deviceeditpdu_Load, button1 to the Set and button2
        /// to close. label7 starts as "private" and textBox1 is disabled, so the legacy .17.0 value
        /// is shown but cannot be edited or sent.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new Label();
            this.hostname = new Label();
            this.label2 = new Label();
            this.pduid = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.GroupBox3 = new GroupBox();
            this.textBox4 = new TextBox();
            this.label5 = new Label();
            this.textBox3 = new TextBox();
            this.Label9 = new Label();
            this.textBox1 = new TextBox();
            this.textBox2 = new TextBox();
            this.button2 = new Button();
            this.button1 = new Button();
            this.label6 = new Label();
            this.label7 = new Label();
            this.GroupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new Point(27, 30);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(65, 15);
            this.Label1.TabIndex = 7;
            this.Label1.Text = "Hostname:";
            // 
            // hostname
            // 
            this.hostname.AutoSize = true;
            this.hostname.Location = new Point(118, 30);
            this.hostname.Name = "hostname";
            this.hostname.Size = new Size(0, 15);
            this.hostname.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(27, 88);
            this.label2.Name = "label2";
            this.label2.Size = new Size(45, 15);
            this.label2.TabIndex = 9;
            this.label2.Text = "PDU ID";
            // 
            // pduid
            // 
            this.pduid.AutoSize = true;
            this.pduid.Location = new Point(118, 88);
            this.pduid.Name = "pduid";
            this.pduid.Size = new Size(0, 15);
            this.pduid.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(27, 129);
            this.label3.Name = "label3";
            this.label3.Size = new Size(47, 15);
            this.label3.TabIndex = 11;
            this.label3.Text = "Voltage";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(27, 177);
            this.label4.Name = "label4";
            this.label4.Size = new Size(63, 15);
            this.label4.TabIndex = 12;
            this.label4.Text = "PDU name";
            // 
            // GroupBox3
            // 
            this.GroupBox3.Controls.Add(this.textBox4);
            this.GroupBox3.Controls.Add(this.label5);
            this.GroupBox3.Controls.Add(this.textBox3);
            this.GroupBox3.Controls.Add(this.Label9);
            this.GroupBox3.Location = new Point(30, 234);
            this.GroupBox3.Name = "GroupBox3";
            this.GroupBox3.Size = new Size(274, 130);
            this.GroupBox3.TabIndex = 13;
            this.GroupBox3.TabStop = false;
            this.GroupBox3.Text = "Thresholds";
            // 
            // textBox4
            // 
            this.textBox4.Location = new Point(106, 69);
            this.textBox4.MaxLength = 40;
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new Size(159, 23);
            this.textBox4.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(7, 73);
            this.label5.Name = "label5";
            this.label5.Size = new Size(98, 15);
            this.label5.TabIndex = 8;
            this.label5.Text = "Overlaod Circuit";
            // 
            // textBox3
            // 
            this.textBox3.Location = new Point(106, 27);
            this.textBox3.MaxLength = 40;
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(159, 23);
            this.textBox3.TabIndex = 7;
            // 
            // Label9
            // 
            this.Label9.AutoSize = true;
            this.Label9.Location = new Point(7, 30);
            this.Label9.Name = "Label9";
            this.Label9.Size = new Size(95, 15);
            this.Label9.TabIndex = 0;
            this.Label9.Text = "Warning Circuit";
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new Point(121, 126);
            this.textBox1.MaxLength = 40;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(159, 23);
            this.textBox1.TabIndex = 6;
            // 
            // textBox2
            // 
            this.textBox2.Location = new Point(121, 173);
            this.textBox2.MaxLength = 40;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(159, 23);
            this.textBox2.TabIndex = 14;
            // 
            // button2
            // 
            this.button2.Location = new Point(174, 392);
            this.button2.Name = "button2";
            this.button2.Size = new Size(87, 29);
            this.button2.TabIndex = 49;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new Point(67, 392);
            this.button1.Name = "button1";
            this.button1.Size = new Size(87, 29);
            this.button1.TabIndex = 48;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(27, 58);
            this.label6.Name = "label6";
            this.label6.Size = new Size(75, 15);
            this.label6.TabIndex = 50;
            this.label6.Text = "Community: ";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Enabled = false;
            this.label7.Location = new Point(108, 58);
            this.label7.Name = "label7";
            this.label7.Size = new Size(46, 15);
            this.label7.TabIndex = 51;
            this.label7.Text = "private";
            // 
            // deviceeditpdu
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(321, 439);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.GroupBox3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pduid);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.hostname);
            this.Controls.Add(this.Label1);
            this.Font = new Font("Calibri", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "deviceeditpdu";
            this.Text = "Edit PDU";
            this.Load += new EventHandler(this.deviceeditpdu_Load);
            this.GroupBox3.ResumeLayout(false);
            this.GroupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
