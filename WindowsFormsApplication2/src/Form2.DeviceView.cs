/*
 * Fills the form's panels when a node in the device tree is selected, with one block for each node
 * depth. A top-level node reads lists of device names from a Jet database through OleDb and passes
 * each name to groupload. A device node, or an outlet node under one, is queried over SNMP v1 at
 * the IP address held in its tooltip (or in its parent's tooltip). The replies fill a details
 * pane, a per-outlet grid, power figures, temperature and humidity labels and three current bars.
 * Both SNMP blocks first clear the panel, then read an outlet count that fixes every later index,
 * and leave results in form fields such as deviceid, pduname and mac.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Data.OleDb;
using System.Net;
using System.Net.Sockets;
using SnmpSharpNet;
using System.Collections;

namespace WindowsFormsApplication2
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// The node depth is stored as a string in the form field level and compared with "0", "1"
        /// and "2" in three separate checks. A node at any deeper level only has the two device
        /// info labels cleared.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // These labels are emptied on every selection. A group node never refills them, and at
            // levels 1 and 2 they stay empty until the device replies.
            deviceinfo.Text = "";
            deviceinfoname.Text = "";
            level = e.Node.Level.ToString();
            if (level == "0")
            {
                // The "All Device" node reads every row whose statu is '1'. Any other top-level
                // node also requires groupname to equal its text. Apart from the query, both
                // branches run the same steps.
                if (e.Node.Text.ToString() == "All Device")
                {
                    // Group nodes are shown on tab 0, so the tab is moved back from tab 1. The
                    // explicit call to tabControl1_SelectedIndexChanged runs only after groupname
                    // has been assigned.
                    if (tabControl1.SelectedIndex == 1)
                    {
                        tabControl1.SelectedIndex = 0;
                    }
                    groupname = "All Device";
                    tabControl1_SelectedIndexChanged(sender, e);
                    // Each depth gets its own menu when it is selected: contextMenuStrip2 for
                    // groups, contextMenuStrip1 for devices and contextMenuStrip3 for outlets.
                    e.Node.ContextMenuStrip = contextMenuStrip2;
                    label19.Text = "0.0";
                    dataGridView3.Rows.Clear();
                    label40.Text = e.Node.Text.ToString();

                    OleDbConnection con = new OleDbConnection();
                    con.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    // Open is called before the try, so a failure to open the database file is not
                    // caught by the message box handler below. It leaves the handler through the
                    // exception.
                    con.Open();
                    try
                    {
                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = con;
                        cmd.CommandText = "SELECT devicename FROM userinfo where  statu ='1'";
                        OleDbDataReader dr = cmd.ExecuteReader();
                        DataTable dt = new DataTable();

                        int no = dr.FieldCount;
                        for (int i = 0; i < no; i++)
                        {
                            string name = dr.GetName(i);
                            dt.Columns.Add(name);
                        }

                        while (dr.Read())
                        {
                            // A devicename cell can hold several names joined by commas, and each
                            // piece gets its own groupload call, so "a,b" gives two calls. An
                            // empty cell is skipped, but an empty piece is not: "a," also calls
                            // groupload with an empty string.
                            if (dr[0].ToString() != "")
                            {
                                string[] str = dr[0].ToString().Split(',');
                                foreach (string s in str)
                                {
                                    groupload(s);
                                }
                            }
                        }
                        dr.Close();
                        cmd.Dispose();
                        con.Close();
                    }
                    catch (Exception ex1)
                    {
                        // A failure in the query or in any groupload call is shown in a message
                        // box. Execution then reaches the level checks below, which do nothing for
                        // a level 0 node.
                        MessageBox.Show("asd" + ex1.Message);
                    }
                }
                else
                {
                    // The node text becomes groupname and is also bound below as the single query
                    // parameter.
                    groupname = e.Node.Text.ToString();
                    e.Node.ContextMenuStrip = contextMenuStrip2;
                    label19.Text = "0.0";
                    dataGridView3.Rows.Clear();
                    label40.Text = e.Node.Text.ToString();
                    if (tabControl1.SelectedIndex == 1)
                    {
                        tabControl1.SelectedIndex = 0;
                    }
                    tabControl1_SelectedIndexChanged(sender, e);

                    OleDbConnection con = new OleDbConnection();
                    con.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    con.Open();
                    try
                    {
                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = con;
                        // OleDb matches ? markers by position, not by name, so the one value added
                        // below fills the single marker in this query.
                        cmd.CommandText = "SELECT devicename FROM userinfo where groupname= ? AND statu ='1'";
                        cmd.Parameters.AddWithValue("?", e.Node.Text.ToString());
                        OleDbDataReader dr = cmd.ExecuteReader();
                        DataTable dt = new DataTable();

                        int no = dr.FieldCount;
                        for (int i = 0; i < no; i++)
                        {
                            string name = dr.GetName(i);
                            dt.Columns.Add(name);
                        }

                        while (dr.Read())
                        {
                            if (dr[0].ToString() != "")
                            {
                                string[] str = dr[0].ToString().Split(',');
                                foreach (string s in str)
                                {
                                    groupload(s);
                                }
                            }
                        }
                        dr.Close();
                        cmd.Dispose();
                        con.Close();
                    }
                    catch (Exception ex1)
                    {
                        MessageBox.Show("asd" + ex1.Message);
                    }
                }
            }
            // A device node's tooltip holds the unit's IP address. It is stored in deviceid and
            // used for every SNMP request in this block.
            if (level == "1")
            {
                e.Node.ContextMenuStrip = contextMenuStrip1;
                // Device details are shown on tab 1. The handler is then called explicitly with
                // deviceid already set.
                if (tabControl1.SelectedIndex == 0)
                {
                    tabControl1.SelectedIndex = 1;
                }
                deviceid = e.Node.ToolTipText;
                tabControl1_SelectedIndexChanged(sender, e);

                // Requests use SNMP v1 with a fixed community string on UDP port 161. This
                // UdpTarget waits 100 ms per try with one retry, far less than the 2000 ms used
                // for outlet nodes.
                OctetString comm1 = new OctetString("public");
                AgentParameters param1 = new AgentParameters(comm1);
                param1.Version = SnmpVersion.Ver1;
                IpAddress agent1 = new IpAddress(e.Node.ToolTipText);
                UdpTarget taget1 = new UdpTarget((IPAddress)agent1, 161, 100, 1);
                float totalamp = 0;
                // Every display field is reset before any request is made. An unreachable unit or
                // an early return therefore shows blank labels, "N/A" current texts and
                // full-height bars instead of the previous device's figures.
                temp2.BackColor = Color.LightGray;
                Humidity2.BackColor = Color.LightGray;
                temp1.BackColor = Color.LightGray;
                Humidity1.BackColor = Color.LightGray;
                powerinfo.Text = "";
                powerinfoname.Text = "";
                label13.Text = "";
                label14.Text = "";
                label6.Text = "";
                label7.Text = "";
                phase1.Text = "Phase 1    ";
                phase2.Text = "Phase 2    ";
                phase3.Text = "Phase 3    ";
                label11.Text = "";
                label12.Text = "";
                label15.Text = "";
                label5.Text = "";
                totalCurrent1.Text = "N/A";
                totalCurrent2.Text = "N/A";
                totalCurrent3.Text = "N/A";
                // 85 is the full bar height. The formulas below shrink a bar as the current rises,
                // from 85 at no load to 0 when the current equals its limit.
                TotalCurrent1image.Height = 85; TotalCurrent2image.Height = 85; TotalCurrent3image.Height = 85;
                DataGridViewRowCollection rows = dataGridView1.Rows;
                rows.Clear();

                // One Get acts as a reachability probe, and its reply is not read. The form field
                // sccess is set to 1 first and changed to 2 if the request throws. Only 1 lets the
                // rest of this block run; otherwise the panel stays as cleared above.
                Pdu pdu1 = new Pdu(PduType.Get);
                pdu1.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                SnmpV1Packet snmpPacket3;
                try
                {
                    sccess = 1;
                    snmpPacket3 = (SnmpV1Packet)taget1.Request(pdu1, param1);
                }
                catch (Exception ex1)
                {
                    sccess = 2;
                }
                if (sccess == 1)
                {
                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    // The outlet number in these three OIDs is the device node's index among its
                    // siblings plus one. The first device under a group therefore reads outlet 1,
                    // and the second reads outlet 2.
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".20.0", e.Node.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".18.0", e.Node.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".19.0", e.Node.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", e.Node.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));
                    // The values are joined in the same order as the labels, each pair separated
                    // by a blank line, so the two labels read side by side. Fields that are never
                    // read show "N/A". The node's IP fills the IP Address slot and list[4] fills
                    // the MAC Address slot.
                    deviceinfoname.Text = "PDU Nmae\n\nModel Name\n\nModelNumber\n\nFirmware Version\n\nTrap Firmware IP\n\nSyslog Forward IP\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location";
                    this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n{3}\n\nN/A\n\nN/A\n\n{4}\n\n{5}\n\nN/A\n\nN/A\n\nN/A", list[0].ToString(), list[1].ToString(), list[2].ToString(), list[3].ToString(), e.Node.ToolTipText, list[4].ToString());

                    Pdu pdu2 = new Pdu(PduType.Get);
                    pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                    // The outlet count is the first comma-separated field of the reply. For
                    // example, "8,..." gives so = 8. A timeout or a reply that is not a count
                    // leaves the panel as cleared above, as a failed probe does.
                    int so;
                    try
                    {
                        snmpPacket3 = (SnmpV1Packet)taget1.Request(pdu2, param1);
                        string[] dd = snmpPacket3.Pdu.VbList[0].Value.ToString().Split(',');
                        so = int.Parse(dd[0]);
                    }
                    catch (Exception ex2)
                    {
                        taget1.Dispose();
                        return;
                    }

                    // sd has a fixed layout. Indices 0 to 4 hold the five MIB-II system values.
                    // They are followed by four blocks of so entries each, one entry per outlet,
                    // for the .20, .11, .15 and .16 columns. With so = 8, outlet 3's values sit at
                    // sd[7], sd[15], sd[23] and sd[31].
                    System.Collections.ArrayList sd = new System.Collections.ArrayList();
                    sd.Add(pduadd("1.3.6.1.2.1.1.1.0", e.Node.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.2.0", e.Node.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.3.0", e.Node.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.4.0", e.Node.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.5.0", e.Node.ToolTipText));
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".20.0", e.Node.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".11.0", e.Node.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".15.0", e.Node.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".16.0", e.Node.ToolTipText)); }

                    // sd2 holds 14 values in a fixed order. Indices 0 to 5 become the three phase
                    // pairs in b1. 6 and 7 feed the second temperature and humidity panel, and 11
                    // and 12 feed the first. 8 to 10 are the totals shown in totalCurrent1 to
                    // totalCurrent3, and 13 is the value kept in mac.
                    System.Collections.ArrayList sd2 = new System.Collections.ArrayList();
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", e.Node.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));
                    // sd3[k] holds OID .1.3.(k+1).0 for k from 0 to 27, and is read as three
                    // groups of ten starting at 0, 10 and 20. sd2[8], sd2[9] and sd2[10] request
                    // the same OIDs as sd3[6], sd3[16] and sd3[26].
                    System.Collections.ArrayList sd3 = new System.Collections.ArrayList();
                    for (int i = 1; i <= 28; i++) { sd3.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + i + ".0", e.Node.ToolTipText)); }

                    // There is one unit suffix per powerinfo line, in the order of powerinfoname.
                    // The empty suffix belongs to the power factor line, and indices 5 and 6
                    // belong to the two energy lines.
                    string[] usunit = { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
                    // i runs from 5 to so + 4 and adds one grid row per outlet, numbered i - 4 so
                    // rows start at 1. When so is zero or negative, no rows are added.
                    for (int i = 5; !(i > so + 4); i++)
                    {
                        string a1 = "N/A", a2 = "N/A", a3 = "N/A", a4 = "N/A";
                        // The name column is compared with "Null", the three numeric columns with
                        // "N/A". A missing name still shows "N/A" because a1 starts with that
                        // value. Numeric columns are raw tenths, so "45" shows as 4.5, and any
                        // other non-numeric reply makes float.Parse throw. The second block is
                        // also summed into totalamp for the fallback bar below.
                        if (sd[i].ToString() != "Null") { a1 = sd[i].ToString(); }
                        if (sd[i + so].ToString() != "N/A") { a2 = (float.Parse(sd[i + so].ToString()) / 10).ToString(); totalamp = totalamp + float.Parse(sd[i + so].ToString()) / 10; }
                        else { a2 = sd[i + so].ToString(); }
                        if (sd[i + so * 2].ToString() != "N/A") { a3 = (float.Parse(sd[i + so * 2].ToString()) / 10).ToString(); } else { a3 = sd[i + so * 2].ToString(); }
                        if (sd[i + so * 3].ToString() != "N/A") { a4 = (float.Parse(sd[i + so * 3].ToString()) / 10).ToString(); } else { a4 = sd[i + so * 3].ToString(); }
                        rows.Add((i - 4).ToString(), a1, "Normal", a2.ToString(), a3.ToString(), a4.ToString());
                    }

                    // sd[4] is the standard sysName value. It stays in the form field pduname
                    // after the handler returns.
                    pduname = sd[4].ToString();
                    powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nSMainEnergy\n\nAccuEnergy\n\n";
                    // Each of the five lines shows up to three readings, taken from sd3[i-1],
                    // sd3[i+9] and sd3[i+19] and scaled from hundredths, so "22050" gives 220.5. A
                    // missing first reading prints "N/A". A missing second or third reading is
                    // left out together with its "/" separator.
                    for (int i = 1; i <= 5; i++)
                    {
                        string a1 = "N/A", a2 = "N/A", a3 = "N/A";
                        if (sd3[i - 1].ToString() != "N/A") { a1 = (float.Parse(sd3[i - 1].ToString()) / 100).ToString(); powerinfo.Text += a1; }
                        else { powerinfo.Text += a1; }
                        if (sd3[i + 9].ToString() != "N/A") { a2 = (float.Parse(sd3[i + 9].ToString()) / 100).ToString(); powerinfo.Text += "/" + a2; }
                        if (sd3[i + 19].ToString() != "N/A") { a3 = (float.Parse(sd3[i + 19].ToString()) / 100).ToString(); powerinfo.Text += "/" + a3; }
                        powerinfo.Text += usunit[i - 1] + "\n\n";
                    }
                    string c1 = "N/A", c2 = "N/A", c3 = "N/A", c4 = "N/A", c5 = "N/A", c6 = "N/A";
                    // Energy is scaled by 1000. For example, 123456 becomes 123.456. As in the
                    // lines above, the second and third values are appended with a "/" separator.
                    if (sd3[5].ToString() != "N/A") { c1 = ((float.Parse(sd3[5].ToString())) / 1000).ToString(); powerinfo.Text += c1; }
                    else { powerinfo.Text += c1; }
                    if (sd3[15].ToString() != "N/A") { c2 = (float.Parse(sd3[15].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c2; }
                    if (sd3[25].ToString() != "N/A") { c3 = (float.Parse(sd3[25].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c3; }
                    powerinfo.Text += usunit[5] + "\n\n";

                    if (sd3[7].ToString() != "N/A") { c4 = (float.Parse(sd3[7].ToString()) / 1000).ToString(); powerinfo.Text += c4; }
                    else { powerinfo.Text += c4; }
                    if (sd3[17].ToString() != "N/A") { c5 = (float.Parse(sd3[17].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c5; }
                    if (sd3[27].ToString() != "N/A") { c6 = (float.Parse(sd3[27].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c6; }
                    powerinfo.Text += usunit[6] + "\n\n";

                    // b1 holds integer tenths, so "157" becomes 15 and the fraction is dropped. A
                    // reply that is not an integer makes int.Parse throw. b1[1] is also tested
                    // below to pick the phase 1 bar formula.
                    string[] b1 = new string[8];
                    for (int i = 0; i <= 7; i++) { b1[i] = "N/A"; if (sd2[i].ToString() != "N/A") { b1[i] = (int.Parse(sd2[i].ToString()) / 10).ToString(); } }
                    phase1.Text = phase1.Text + string.Format("{0}/{1} \r\n", b1[0], b1[1]);
                    phase2.Text = phase2.Text + string.Format("{0}/{1} \r\n", b1[2], b1[3]);
                    phase3.Text = phase3.Text + string.Format("{0}/{1} \r\n", b1[4], b1[5]);
                    label6.Text = label6.Text + string.Format("{0}°C \r\n", sd2[6]);
                    label7.Text = label7.Text + string.Format("{0}%\r\n", sd2[7]);
                    label13.Text = label13.Text + string.Format("{0}°C \r\n", sd2[11]);
                    label14.Text = label14.Text + string.Format("{0}%\r\n", sd2[12]);
                    // Each threshold pair is requested when its label is built, two reads per
                    // label in left-to-right order, and the replies are shown as received.
                    label11.Text = label11.Text + string.Format("Temp.1   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.42.0", e.Node.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.43.0", e.Node.ToolTipText));
                    label12.Text = label12.Text + string.Format("Humidity.1   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.44.0", e.Node.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.45.0", e.Node.ToolTipText));
                    label15.Text = label15.Text + string.Format("Temp.2   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.46.0", e.Node.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.47.0", e.Node.ToolTipText));
                    label5.Text = label5.Text + string.Format("Humidity.2   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.48.0", e.Node.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.49.0", e.Node.ToolTipText));

                    // d1 and d2 are outlet 1's .15 and .16 values, the same OIDs as sd[5 + 2*so]
                    // and sd[5 + 3*so]. They serve as the device-level fallback for phase 1 below.
                    string d1 = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", e.Node.ToolTipText);
                    string d2 = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", e.Node.ToolTipText);
                    // The single & evaluates both comparisons. A humidity of "0" or "N/A" counts
                    // as no sensor: the panel turns gray and both labels get "N/A" placeholders.
                    // Otherwise the panel turns green and the labels are set to the reading alone.
                    if (!sd2[7].ToString().Equals("0") & !sd2[7].ToString().Equals("N/A"))
                    {
                        temp2.BackColor = Color.Green; Humidity2.BackColor = Color.Green;
                        label6.Text = string.Format("{0}°C \r\n", sd2[6]);
                        label7.Text = string.Format("{0}%\r\n", sd2[7]);
                    }
                    else
                    {
                        temp2.BackColor = Color.LightGray; Humidity2.BackColor = Color.LightGray;
                        label6.Text = "N/A°C \r\n";
                        label7.Text = "N/A%\r\n";
                    }
                    // The first panel follows the same rule, using sd2[12] as its humidity and
                    // sd2[11] as its temperature.
                    if (!sd2[12].ToString().Equals("0") & !sd2[12].ToString().Equals("N/A"))
                    {
                        temp1.BackColor = Color.Green; Humidity1.BackColor = Color.Green;
                        label13.Text = string.Format("{0}°C \r\n", sd2[11]);
                        label14.Text = string.Format("{0}%\r\n", sd2[12]);
                    }
                    else
                    {
                        temp1.BackColor = Color.LightGray; Humidity1.BackColor = Color.LightGray;
                        label13.Text = "N/A°C \r\n";
                        label14.Text = "N/A%\r\n";
                    }
                    // The phase 1 total is in hundredths, so "1234" shows as 12.34 A. The bar then
                    // uses the first source present: the phase 1 limit in sd2[1], then the 12.2.10
                    // value, then outlet 1's d2 with the summed outlet current.
                    if (!sd2[8].ToString().Equals("N/A"))
                    {
                        totalCurrent1.Text = (float.Parse(sd2[8].ToString()) / 100).ToString() + " A";
                        if (b1[1] != "N/A")
                        {
                            // The bar height is scaled from a full height of 85 by the ratio of
                            // the current to the limit, using integer arithmetic. The
                            // multiplication is done before the division, so the fraction is not
                            // lost to truncation. The raw limit is in tenths, so it is taken
                            // times 10 to match the current in hundredths.
                            TotalCurrent1image.Height = 85 - 85 * (int.Parse(sd2[8].ToString())) / (int.Parse(sd2[1].ToString()) * 10);
                        }
                        else
                        {
                            // This path also replaces the phase 1 text with "Device" values. For
                            // positive values, dividing in two steps truncates to the same integer
                            // as dividing by the limit times 10. For example, with current 1234
                            // and limit 160: 104890 / 160 = 655, then / 10 = 65, so the height is
                            // 20.
                            if (!pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.ToolTipText).Equals("N/A"))
                            {
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.ToolTipText)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.ToolTipText)) / 10).ToString());
                                TotalCurrent1image.Height = 85 - 85 * (int.Parse(sd2[8].ToString())) / (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.ToolTipText))) / 10;
                            }
                            else if (!d1.Equals("N/A"))
                            {
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(d1) / 10).ToString(), (int.Parse(d2) / 10).ToString());
                                totalCurrent1.Text = totalamp.ToString() + " A";
                                // This fallback uses the summed outlet current, rounded back to
                                // tenths. For example, 4.5 A becomes 45, and with d2 = 160 the
                                // height is 85 - 3825 / 160 = 85 - 23 = 62.
                                TotalCurrent1image.Height = 85 - 85 * ((int)Math.Round(totalamp * 10)) / int.Parse(d2);
                            }
                        }
                    }
                    else if (!d1.Equals("N/A"))
                    {
                        // With no phase 1 total, the summed-outlet fallback is used directly. If
                        // d1 is also missing, only the text is set, and the bar keeps its reset
                        // height of 85.
                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(d1) / 10).ToString(), (int.Parse(d2) / 10).ToString());
                        totalCurrent1.Text = totalamp.ToString() + " A";
                        TotalCurrent1image.Height = 85 - 85 * ((int)Math.Round(totalamp * 10)) / int.Parse(d2);
                    }
                    else
                    {
                        totalCurrent1.Text = "N/A";
                    }
                    if (!sd2[9].ToString().Equals("N/A"))
                    {
                        // Phase 2 and 3 totals are read as tenths, so "57" shows as 5.7 A.
                        totalCurrent2.Text = (float.Parse(sd2[9].ToString()) / 10).ToString() + " A";
                        // sd2[3] is the raw phase 2 limit, in tenths like the current. If it is
                        // "N/A" or "0", int.Parse or the division throws.
                        TotalCurrent2image.Height = 85 - 85 * (int.Parse(sd2[9].ToString())) / int.Parse(sd2[3].ToString());
                    }
                    else { totalCurrent2.Text = "N/A"; }

                    if (!sd2[10].ToString().Equals("N/A"))
                    {
                        totalCurrent3.Text = (float.Parse(sd2[10].ToString()) / 10).ToString() + " A";
                        // The phase 3 limit sd2[5] must be a nonzero number, just like the phase 2
                        // limit. With current 57 and limit 160 the height is 85 - 4845 / 160 = 85
                        // - 30 = 55.
                        TotalCurrent3image.Height = 85 - 85 * (int.Parse(sd2[10].ToString())) / int.Parse(sd2[5].ToString());
                    }
                    else { totalCurrent3.Text = "N/A"; }
                    // mac takes sd2[13], the same OID as list[4] shown in the MAC Address slot,
                    // and keeps it in a form field after the handler returns.
                    mac = sd2[13].ToString();
                    taget1.Dispose();
                }
            }
            // An outlet node gets the unit's address from its parent device node's tooltip. An
            // empty parent tooltip skips every request, leaving the panel as it was.
            if (level == "2")
            {
                e.Node.ContextMenuStrip = contextMenuStrip3;
                deviceid = e.Node.Parent.ToolTipText;
                // Unlike the other levels, setting the tab here is not followed by an explicit
                // call to tabControl1_SelectedIndexChanged.
                tabControl1.SelectedIndex = 1;
                if (e.Node.Parent.ToolTipText != "")
                {
                    OctetString comm = new OctetString("public");
                    AgentParameters param = new AgentParameters(comm);
                    param.Version = SnmpVersion.Ver1;
                    IpAddress agent = new IpAddress(e.Node.Parent.ToolTipText);
                    // The requests are the same as at level 1, but this target waits 2000 ms per
                    // try with one retry.
                    UdpTarget taget = new UdpTarget((IPAddress)agent, 161, 2000, 1);
                    float totalamp = 0;
                    // Unlike level 1, this reset leaves the three total current texts and bar
                    // heights alone. Until they are assigned below, they keep whatever the
                    // previous selection set.
                    temp2.BackColor = Color.LightGray;
                    Humidity2.BackColor = Color.LightGray;
                    temp1.BackColor = Color.LightGray;
                    Humidity1.BackColor = Color.LightGray;
                    powerinfo.Text = "";
                    powerinfoname.Text = "";
                    label13.Text = "";
                    label14.Text = "";
                    label6.Text = "";
                    label7.Text = "";
                    phase1.Text = "Phase 1    ";
                    phase2.Text = "Phase 2    ";
                    phase3.Text = "Phase 3    ";
                    label11.Text = "";
                    label12.Text = "";
                    label15.Text = "";
                    label5.Text = "";
                    DataGridViewRowCollection rows = dataGridView1.Rows;
                    rows.Clear();

                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    // Here the outlet number is the outlet node's index under its device plus one.
                    // Three more standard system values are added: sysContact, sysName and
                    // sysLocation.
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".20.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".18.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".19.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.2.1.1.4.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.2.1.1.5.0", e.Node.Parent.ToolTipText));
                    list.Add(pduadd(".1.3.6.1.2.1.1.6.0", e.Node.Parent.ToolTipText));
                    deviceinfoname.Text = "PDU Nmae\n\nModel Name\n\nModelNumber\n\nFirmware Version\n\nTrap Firmware IP\n\nSyslog Forward IP\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location";
                    // The format indexes are out of list order so that each value lands beside its
                    // label. {6} is list[6], sysName, under System Name. {7} is list[5],
                    // sysContact, under System Contact. {8} is list[7], sysLocation, under System
                    // Location.
                    this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n{3}\n\nN/A\n\nN/A\n\n{4}\n\n{5}\n\n{6}\n\n{7}\n\n{8}", list[0].ToString(), list[1].ToString(), list[2].ToString(), list[3].ToString(), e.Node.Parent.ToolTipText, list[4].ToString(), list[6].ToString(), list[5].ToString(), list[7].ToString());

                    Pdu pdu1 = new Pdu(PduType.Get);
                    pdu1.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                    // No probe is made here. An unreachable unit or a reply that is not a count
                    // leaves the panel as cleared above, after the 2000 ms timeout.
                    int so;
                    try
                    {
                        SnmpV1Packet snmpPacket3 = (SnmpV1Packet)taget.Request(pdu1, param);
                        string[] dd = snmpPacket3.Pdu.VbList[0].Value.ToString().Split(',');
                        so = int.Parse(dd[0]);
                    }
                    catch (Exception ex2)
                    {
                        taget.Dispose();
                        return;
                    }
                    // This uses the same layout as at level 1: five system values, then four
                    // blocks of so outlet values.
                    System.Collections.ArrayList sd = new System.Collections.ArrayList();
                    sd.Add(pduadd("1.3.6.1.2.1.1.1.0", e.Node.Parent.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.2.0", e.Node.Parent.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.3.0", e.Node.Parent.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.4.0", e.Node.Parent.ToolTipText));
                    sd.Add(pduadd("1.3.6.1.2.1.1.5.0", e.Node.Parent.ToolTipText));
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".20.0", e.Node.Parent.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".11.0", e.Node.Parent.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".15.0", e.Node.Parent.ToolTipText)); }
                    for (int i = 1; i <= so; i++) { sd.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".16.0", e.Node.Parent.ToolTipText)); }

                    // sd2 and sd3 are built in the same order as at level 1, so every index read
                    // below means the same thing.
                    System.Collections.ArrayList sd2 = new System.Collections.ArrayList();
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", e.Node.Parent.ToolTipText));
                    sd2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.Parent.ToolTipText));
                    System.Collections.ArrayList sd3 = new System.Collections.ArrayList();
                    for (int i = 1; i <= 28; i++) { sd3.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + i + ".0", e.Node.Parent.ToolTipText)); }

                    string[] usunit = { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
                    // All so outlets of the device fill the grid, so selecting one outlet still
                    // lists every outlet, not just the chosen one.
                    for (int i = 5; !(i > so + 4); i++)
                    {
                        string a1 = "N/A", a2 = "N/A", a3 = "N/A", a4 = "N/A";
                        if (sd[i].ToString() != "Null") { a1 = sd[i].ToString(); }
                        if (sd[i + so].ToString() != "N/A") { a2 = (float.Parse(sd[i + so].ToString()) / 10).ToString(); totalamp = totalamp + float.Parse(sd[i + so].ToString()) / 10; }
                        else { a2 = sd[i + so].ToString(); }
                        if (sd[i + so * 2].ToString() != "N/A") { a3 = (float.Parse(sd[i + so * 2].ToString()) / 10).ToString(); } else { a3 = sd[i + so * 2].ToString(); }
                        if (sd[i + so * 3].ToString() != "N/A") { a4 = (float.Parse(sd[i + so * 3].ToString()) / 10).ToString(); } else { a4 = sd[i + so * 3].ToString(); }
                        rows.Add((i - 4).ToString(), a1, "Normal", a2.ToString(), a3.ToString(), a4.ToString());
                    }

                    // sd[4] is sysName, kept in pduname as at level 1.
                    pduname = sd[4].ToString();
                    powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nSMainEnergy\n\nAccuEnergy\n\n";
                    // The power lines are built as at level 1: three readings in hundredths per
                    // line, then two energy lines scaled by 1000.
                    for (int i = 1; i <= 5; i++)
                    {
                        string a1 = "N/A", a2 = "N/A", a3 = "N/A";
                        if (sd3[i - 1].ToString() != "N/A") { a1 = (float.Parse(sd3[i - 1].ToString()) / 100).ToString(); powerinfo.Text += a1; }
                        else { powerinfo.Text += a1; }
                        if (sd3[i + 9].ToString() != "N/A") { a2 = (float.Parse(sd3[i + 9].ToString()) / 100).ToString(); powerinfo.Text += "/" + a2; }
                        if (sd3[i + 19].ToString() != "N/A") { a3 = (float.Parse(sd3[i + 19].ToString()) / 100).ToString(); powerinfo.Text += "/" + a3; }
                        powerinfo.Text += usunit[i - 1] + "\n\n";
                    }
                    string c1 = "N/A", c2 = "N/A", c3 = "N/A", c4 = "N/A", c5 = "N/A", c6 = "N/A";
                    if (sd3[5].ToString() != "N/A") { c1 = (float.Parse(sd3[5].ToString()) / 1000).ToString(); powerinfo.Text += c1; }
                    else { powerinfo.Text += c1; }
                    if (sd3[15].ToString() != "N/A") { c2 = (float.Parse(sd3[15].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c2; }
                    if (sd3[25].ToString() != "N/A") { c3 = (float.Parse(sd3[25].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c3; }
                    powerinfo.Text += usunit[5] + "\n\n";

                    if (sd3[7].ToString() != "N/A") { c4 = (float.Parse(sd3[7].ToString()) / 1000).ToString(); powerinfo.Text += c4; }
                    else { powerinfo.Text += c4; }
                    if (sd3[17].ToString() != "N/A") { c5 = (float.Parse(sd3[17].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c5; }
                    if (sd3[27].ToString() != "N/A") { c6 = (float.Parse(sd3[27].ToString()) / 1000).ToString(); powerinfo.Text += "/" + c6; }
                    powerinfo.Text += usunit[6] + "\n\n";

                    string[] b1 = new string[8];
                    // Phase values are integer tenths, as at level 1, and b1[1] again selects the
                    // phase 1 bar formula.
                    for (int i = 0; i <= 7; i++) { b1[i] = "N/A"; if (sd2[i].ToString() != "N/A") { b1[i] = (int.Parse(sd2[i].ToString()) / 10).ToString(); } }
                    phase1.Text = phase1.Text + string.Format("{0}/{1} \r\n", b1[0], b1[1]);
                    phase2.Text = phase2.Text + string.Format("{0}/{1} \r\n", b1[2], b1[3]);
                    phase3.Text = phase3.Text + string.Format("{0}/{1} \r\n", b1[4], b1[5]);
                    label6.Text = label6.Text + string.Format("{0}°C \r\n", sd2[6]);
                    label7.Text = label7.Text + string.Format("{0}%\r\n", sd2[7]);
                    label13.Text = label13.Text + string.Format("{0}°C \r\n", sd2[11]);
                    label14.Text = label14.Text + string.Format("{0}%\r\n", sd2[12]);
                    label11.Text = label11.Text + string.Format("Temp.1   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.42.0", e.Node.Parent.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.43.0", e.Node.Parent.ToolTipText));
                    label12.Text = label12.Text + string.Format("Humidity.1   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.44.0", e.Node.Parent.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.45.0", e.Node.Parent.ToolTipText));
                    label15.Text = label15.Text + string.Format("Temp.2   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.46.0", e.Node.Parent.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.47.0", e.Node.Parent.ToolTipText));
                    label5.Text = label5.Text + string.Format("Humidity.2   {0}/{1} \r\n", pduadd(".1.3.6.1.4.1.17420.1.4.48.0", e.Node.Parent.ToolTipText), pduadd(".1.3.6.1.4.1.17420.1.4.49.0", e.Node.Parent.ToolTipText));

                    // Outlet 1's .15 and .16 values, used by the phase 1 fallback below.
                    string d1 = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", e.Node.Parent.ToolTipText);
                    string d2 = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", e.Node.Parent.ToolTipText);
                    // A humidity reading of "0" is treated as no sensor attached, as at level 1.
                    if (!sd2[7].ToString().Equals("0") & !sd2[7].ToString().Equals("N/A"))
                    {
                        temp2.BackColor = Color.Green; Humidity2.BackColor = Color.Green;
                        label6.Text = string.Format("{0}°C \r\n", sd2[6]);
                        label7.Text = string.Format("{0}%\r\n", sd2[7]);
                    }
                    else
                    {
                        temp2.BackColor = Color.LightGray; Humidity2.BackColor = Color.LightGray;
                        label6.Text = "N/A°C \r\n";
                        label7.Text = "N/A%\r\n";
                    }
                    if (!sd2[12].ToString().Equals("0") & !sd2[12].ToString().Equals("N/A"))
                    {
                        temp1.BackColor = Color.Green; Humidity1.BackColor = Color.Green;
                        label13.Text = string.Format("{0}°C \r\n", sd2[11]);
                        label14.Text = string.Format("{0}%\r\n", sd2[12]);
                    }
                    else
                    {
                        temp1.BackColor = Color.LightGray; Humidity1.BackColor = Color.LightGray;
                        label13.Text = "N/A°C \r\n";
                        label14.Text = "N/A%\r\n";
                    }

                    // Phase 1 follows the same three-way choice as at level 1. In the summed
                    // fallback, totalamp 12.34 rounds to 123. With d2 = 160 that gives 85 - 10455
                    // / 160 = 85 - 65 = 20.
                    if (!sd2[8].ToString().Equals("N/A"))
                    {
                        totalCurrent1.Text = (float.Parse(sd2[8].ToString()) / 100).ToString() + " A";
                        if (b1[1] != "N/A")
                        {
                            TotalCurrent1image.Height = 85 - 85 * (int.Parse(sd2[8].ToString())) / (int.Parse(sd2[1].ToString()) * 10);
                        }
                        else
                        {
                            if (!pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText).Equals("N/A"))
                            {
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.Parent.ToolTipText)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText)) / 10).ToString());
                                TotalCurrent1image.Height = 85 - 85 * (int.Parse(sd2[8].ToString())) / (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText))) / 10;
                            }
                            else if (!d1.Equals("N/A"))
                            {
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(d1) / 10).ToString(), (int.Parse(d2) / 10).ToString());
                                totalCurrent1.Text = totalamp.ToString() + " A";
                                TotalCurrent1image.Height = 85 - 85 * ((int)Math.Round(totalamp * 10)) / int.Parse(d2);
                            }
                        }
                    }
                    else if (!d1.Equals("N/A"))
                    {
                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(d1) / 10).ToString(), (int.Parse(d2) / 10).ToString());
                        totalCurrent1.Text = totalamp.ToString() + " A";
                        TotalCurrent1image.Height = 85 - 85 * ((int)Math.Round(totalamp * 10)) / int.Parse(d2);
                    }
                    else
                    {
                        totalCurrent1.Text = "N/A";
                    }
                    // As at level 1, the phase 2 and 3 limits sd2[3] and sd2[5] are used as raw
                    // divisors. A value of "N/A" or "0" makes this handler throw.
                    if (!sd2[9].ToString().Equals("N/A"))
                    {
                        totalCurrent2.Text = (float.Parse(sd2[9].ToString()) / 10).ToString() + " A";
                        TotalCurrent2image.Height = 85 - 85 * (int.Parse(sd2[9].ToString())) / int.Parse(sd2[3].ToString());
                    }
                    else { totalCurrent2.Text = "N/A"; }

                    if (!sd2[10].ToString().Equals("N/A"))
                    {
                        totalCurrent3.Text = (float.Parse(sd2[10].ToString()) / 10).ToString() + " A";
                        TotalCurrent3image.Height = 85 - 85 * (int.Parse(sd2[10].ToString())) / int.Parse(sd2[5].ToString());
                    }
                    else { totalCurrent3.Text = "N/A"; }
                    // mac is refreshed from the parent device's reply, the same as when the device
                    // node itself is selected.
                    mac = sd2[13].ToString();
                    taget.Dispose();
                }
            }
        }
    }
}
