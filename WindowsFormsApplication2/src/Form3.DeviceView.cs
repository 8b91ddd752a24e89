/*
 * Refreshes the device view whenever a tree node is selected. A group node reloads its member
 * units from the local Jet database through groupload. A unit node or an outlet node queries the
 * unit over SNMP v1 and fills the outlet grid, the information and power texts, the phase-current
 * and sensor gauges, and the ATS panel. The handler shares state with the rest of Form3 by writing
 * level, groupname, deviceid, lv3name, pduname and mac, and it calls
 * tabControl1_SelectedIndexChanged only after setting groupname or deviceid. Values arrive as
 * strings, the literal "N/A" marks a missing value, and readings are converted with fixed
 * divisors. Out-of-range readings raise the num3 and num4 totals shown in the alarm labels.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Net;
using SnmpSharpNet;
namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {
        #region~~~~~~~~~~~~~treeView1_AfterSelect method
        /// <summary>
        /// Handles a tree selection. Node level 0 is a group (or "All Device"), level 1 is one unit
        /// whose tooltip holds its IP address, and level 2 is one outlet under a unit, whose parent
        /// tooltip holds the IP. Each branch clears the panels it owns, then refills them from
        /// SNMP.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Stops any running per-unit background read before the panels are rebuilt, so that
            // thread does not write to controls that this handler is about to clear.
            if (threadpduinfo != null)
            {
                // The null check covers the case where no background read thread has been
                // assigned. IsAlive then limits Abort to a thread that is still running, so a
                // thread that has already ended is left alone.
                if (threadpduinfo.IsAlive)
                {
                    threadpduinfo.Abort();
                }
            }
            // One try spans all three level branches. An exception from a database open, a parse,
            // an index or an SNMP request stops the rest of this selection. Controls filled before
            // the failure keep their new values, and the ones after it keep their reset or earlier
            // values.
            try
            {
                // Both info labels are emptied for every selection. The group branches never
                // refill them, so after choosing a group or All Device the information panel stays
                // blank.
                deviceinfo.Text = "";
                deviceinfoname.Text = "";
                // isT stays an empty string unless the stmp query below returns a row. Any value
                // other than "f" is treated as Celsius when the sensor labels are written.
                string isT = "";
                // The level is compared as a string ("0", "1", "2"), so the checks below must keep
                // using string literals.
                level = e.Node.Level.ToString();
                // The three level checks are separate if statements rather than else-if, but a
                // node has exactly one level, so only one branch runs per selection. A node at
                // level 3 or deeper matches none of them, and only the two info labels are
                // cleared.
                if (level == "0")
                {
                    // The wait cursor covers the database query and the groupload calls, which all
                    // run on the UI thread inside this handler.
                    Cursor.Current = Cursors.WaitCursor;
                    // The literal "All Device" node selects every active row of userinfo. Any
                    // other level-0 node text is treated as a group name and used as the query
                    // filter in the else branch.
                    if (e.Node.Text.ToString() == "All Device")
                    {
                        // Group views use the first tab. If the unit tab is showing, the handler
                        // switches back before refreshing it.
                        if (tabControl1.SelectedIndex == 1)
                        {
                            tabControl1.SelectedIndex = 0;
                        }
                        // groupname is assigned before the tab refresh call, so the refresh sees
                        // the group chosen now rather than the previous one. The else branch keeps
                        // the same order.
                        groupname = "All Device";
                        // Invoked directly so the tab contents refresh even when the selected
                        // index did not change and the event would not fire.
                        tabControl1_SelectedIndexChanged(sender, e);
                        // The right-click menu follows the node level: contextMenuStrip2 for
                        // groups, contextMenuStrip1 for units and contextMenuStrip3 for outlets.
                        // The menu is assigned each time the node is selected.
                        e.Node.ContextMenuStrip = contextMenuStrip2;
                        // label19 is reset to 0.0 and dataGridView3 is emptied before the
                        // groupload calls below, so values from a previously selected group are
                        // not mixed with this one.
                        label19.Text = "0.0";
                        this.dataGridView3.Rows.Clear();
                        label40.Text = e.Node.Text.ToString();
                        // Each branch builds its own connection to the Access file at a fixed path
                        // on drive C. Open sits outside the inner try, so a missing file or
                        // provider throws straight to the outer catch, which shows the full
                        // exception text.
                        OleDbConnection conn = new OleDbConnection();
                        conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                        conn.Open();
                        // This inner catch is empty. If the query or any groupload call throws,
                        // the remaining names are skipped without a message and the Close calls at
                        // the end of the try are not reached.
                        try
                        {
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = conn;
                            // Rows with statu '1' are the active entries. A devicename cell may
                            // hold several names separated by commas, and each name is loaded on
                            // its own.
                            cmd.CommandText = "SELECT devicename FROM userinfo where  statu ='1'";

                            // The reader moves forward once through the rows, and only column 0,
                            // devicename, is used from each row.
                            OleDbDataReader dr = cmd.ExecuteReader();
                            DataTable dt = new DataTable();
                            int count = dr.FieldCount;  //返回的列数
                            for (int i = 0; i < count; i++)
                            {
                                string columnName = dr.GetName(i);
                                dt.Columns.Add(columnName);
                            }
                            // Every row is processed, even when an earlier row had an empty
                            // devicename cell.
                            while (dr.Read())
                            {
                                string[] str1 = new string[count];
                                // An empty devicename cell is skipped, so Split never yields a
                                // single empty name.
                                if (dr[0].ToString() != "")
                                {
                                    // Split keeps every piece exactly as it is. "u1,,u2" gives
                                    // "u1", "" and "u2", and " u2" keeps its leading space. Each
                                    // piece is handed unchanged to groupload, so a name listed in
                                    // two rows causes two groupload calls.
                                    string[] str2 = dr[0].ToString().Split(',');
                                    foreach (string st in str2)
                                    {
                                        groupload(st);
                                    }
                                }

                            }

                            // The reader is closed before the connection. Both were created in
                            // this branch and are not used again after these calls.
                            dr.Close();
                            cmd.Dispose();
                            conn.Close();
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    else
                    {
                        // For a named group the node text is used three ways: as groupname, as the
                        // label40 title and as the query parameter. All three therefore match.
                        groupname = e.Node.Text.ToString();
                        e.Node.ContextMenuStrip = contextMenuStrip2;
                        label19.Text = "0.0";
                        this.dataGridView3.Rows.Clear();

                        label40.Text = e.Node.Text.ToString();
                        if (tabControl1.SelectedIndex == 1)
                        {
                            tabControl1.SelectedIndex = 0;
                        }
                        // Here the tab refresh runs after label19, dataGridView3 and label40 have
                        // been reset. The All Device branch calls it before those resets.
                        tabControl1_SelectedIndexChanged(sender, e);
                        OleDbConnection conn = new OleDbConnection();
                        conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

                        // As in the All Device branch, Open is outside the inner try. A connection
                        // failure therefore skips this branch's message and reaches the outer
                        // catch.
                        conn.Open();
                        try
                        {
                            OleDbCommand cmd = new OleDbCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = conn;
                            // The group name is bound as a positional OleDb parameter. Jet matches
                            // '?' by order, not by the "@groupname" label.
                            cmd.CommandText = "SELECT devicename FROM userinfo where groupname= ? AND statu ='1'";
                            cmd.Parameters.AddWithValue("@groupname", e.Node.Text.ToString());

                            OleDbDataReader dr = cmd.ExecuteReader();
                            DataTable dt = new DataTable();
                            int count = dr.FieldCount;  //返回的列数
                            for (int i = 0; i < count; i++)
                            {
                                string columnName = dr.GetName(i);
                                dt.Columns.Add(columnName);
                            }
                            while (dr.Read())
                            {
                                string[] str1 = new string[count];
                                if (dr[0].ToString() != "")
                                {
                                    string[] str2 = dr[0].ToString().Split(',');
                                    foreach (string st in str2)
                                    {
                                        groupload(st);
                                    }
                                }

                            }

                            dr.Close();
                            cmd.Dispose();
                            conn.Close();
                        }
                        catch (Exception ex)
                        {
                            // Query or groupload failures in a named group are shown with a "1"
                            // prefix. The All Device branch shows nothing for the same failures.
                            MessageBox.Show("1" + ex.Message);
                        }
                        // Close runs again after the try, so the connection is also closed when
                        // the query threw before reaching the first Close. Calling Close on an
                        // already closed OleDbConnection has no effect.
                        conn.Close();
                    }


                }
                // Unit view. The first step reads the display unit for temperature. The last row
                // of stmp wins, and "f" selects Fahrenheit; any other value shows Celsius.
                if (level == "1")
                {
                    // The unit branch runs in this order: it reads the display unit, resets the
                    // panels, probes the unit, and only on a reply performs the many per-value
                    // SNMP reads below.
                    Cursor.Current = Cursors.WaitCursor;
                    OleDbConnection conn1 = new OleDbConnection();
                    conn1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    // Open is outside this try, so only failures of the query itself get the "No
                    // Temperature" message here. A failed Open goes to the outer catch, and the
                    // unit is not shown at all.
                    conn1.Open();
                    try
                    {
                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = conn1;
                        // The query has no WHERE clause, so every row of stmp is read and only the
                        // last one decides the unit.
                        cmd.CommandText = "SELECT temperature FROM stmp";
                        OleDbDataReader dr = cmd.ExecuteReader();
                        DataTable dt = new DataTable();
                        int count = dr.FieldCount;
                        for (int i = 0; i < count; i++)
                        {
                            string columnName = dr.GetName(i);
                            dt.Columns.Add(columnName);
                        }
                        while (dr.Read())
                        {
                            string[] str1 = new string[count];
                            // With no rows, isT stays "" and counts as Celsius. With rows "c" then
                            // "f", the loop leaves isT as "f" and Fahrenheit is shown.
                            isT = dr[0].ToString();
                        }
                        dr.Close();
                        cmd.Dispose();
                        conn1.Close();
                    }
                    catch (Exception e11)
                    {
                        // After this message the unit view still continues with isT unchanged, so
                        // temperatures are shown in Celsius.
                        MessageBox.Show("No Temperature " + e11.Message);

                    }

                    // deviceid has to be set before each tab refresh, because the refresh reads it
                    // to decide which unit to show.
                    deviceid = e.Node.ToolTipText;
                    tabControl1_SelectedIndexChanged(sender, e);
                    // contextMenuStrip1 is assigned after the first refresh and before the tab
                    // switch. It does not depend on whether the SNMP reads below succeed.
                    e.Node.ContextMenuStrip = contextMenuStrip1;
                    // Unit views use the second tab. Changing SelectedIndex may raise the tab
                    // event as well, so the refresh can run more than once here.
                    if (tabControl1.SelectedIndex == 0)
                    {
                        tabControl1.SelectedIndex = 1;
                        deviceid = e.Node.ToolTipText;
                        tabControl1_SelectedIndexChanged(sender, e);
                    }
                    // deviceid is set once more and the refresh is called again. Whichever tab
                    // path was taken, the last refresh made here sees this unit's address.
                    deviceid = e.Node.ToolTipText;
                    tabControl1_SelectedIndexChanged(sender, e);
                    // Running sum of outlet currents in amps, built from the per-outlet table
                    // below. It stands in for the total when the unit reports no phase-1 current.
                    float pduload = 0.0f;
                    // Every panel is put back to a neutral state before the probe. An unreachable
                    // unit then shows blank texts, N/A currents, full-height gauges and green
                    // indicators instead of the previous unit's values.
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
                    // Phase captions go back to their base text because the limit pair is appended
                    // with += further down. Without this reset, each new selection would add
                    // another pair to the same caption.
                    phase1.Text = "Phase 1    ";
                    phase2.Text = "Phase 2    ";
                    phase3.Text = "Phase 3    ";
                    label11.Text = "";
                    label12.Text = "";
                    label15.Text = "";
                    label5.Text = "";
                    // "N/A" is the default phase-current text. It stays when the probe fails or
                    // when that phase's value is missing.
                    totalCurrent1.Text = "N/A";
                    totalCurrent2.Text = "N/A";
                    totalCurrent3.Text = "N/A";
                    // Gauge heights are reset to full. A bar's visible height shrinks as load
                    // rises: height = 85 - 85*value/limit.
                    TotalCurrent1image.Height = 85;
                    TotalCurrent2image.Height = 85;
                    TotalCurrent3image.Height = 85;
                    pictureBox10.BackColor = Color.Green;
                    pictureBox11.BackColor = Color.Green;
                    pictureBox12.BackColor = Color.Green;
                    temp1pic.BackColor = Color.Green;
                    temp2pic.BackColor = Color.Green;
                    humiditi1pic.BackColor = Color.Green;
                    humiditi2pic.BackColor = Color.Green;
                    // Sensor gauges are reset to 90 pixels. Sensor 1 is later computed on a
                    // 90-pixel scale and sensor 2 on an 85-pixel scale. When sensor 2 is absent,
                    // its bars therefore stay 5 pixels taller than any computed sensor-2 value.
                    temp1.Height = 90;
                    temp2.Height = 90;
                    Humidity1.Height = 90;
                    Humidity2.Height = 90;
                    // All phase gauge controls are made visible again because the metering,
                    // single-input and ATS paths below hide parts of them. Within this handler,
                    // only these resets turn them back on.
                    phase1.Visible = true;
                    phase2.Visible = true;
                    phase3.Visible = true;
                    totalCurrent1.Visible = true;
                    totalCurrent2.Visible = true;
                    totalCurrent3.Visible = true;
                    TotalCurrent1image.Visible = true;
                    TotalCurrent2image.Visible = true;
                    TotalCurrent3image.Visible = true;
                    pictureBox10.Visible = true;
                    pictureBox11.Visible = true;
                    pictureBox12.Visible = true;
                    // The ATS panel starts hidden and is shown again only when the transfer-switch
                    // value further down is present.
                    this.atsinfoname.Visible = false;
                    this.atsinfo.Visible = false;
                    pictureBox19.Visible = false;
                    label43.Visible = false;
                    // rows refers to the live row collection of dataGridView1, so Clear and Add
                    // through it change the grid immediately. The column set is rebuilt later
                    // according to the layout.
                    DataGridViewRowCollection rows = this.dataGridView1.Rows;
                    rows.Clear();
                    // SNMP v1 with the "public" community on UDP 161. The timeout is 1000 ms with
                    // no retries, so an unreachable unit costs about one second per request.
                    OctetString community = new OctetString("public");
                    AgentParameters param = new AgentParameters(community);
                    param.Version = SnmpVersion.Ver1;
                    // The node tooltip is the unit's address for this target. The same tooltip is
                    // passed as the address to every pduadd call in this branch.
                    IpAddress agent = new IpAddress(e.Node.ToolTipText);
                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                    // This Get request carries a single OID. The same target and param are reused
                    // later for the direct count request in the outlet layout.
                    Pdu pdu = new Pdu(PduType.Get);
                    // The probe asks for the same entry-count value that the layouts parse later.
                    // Here only whether the unit answers matters.
                    pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                    // Probe request. sccess is 1 when the unit answered and 2 when the request
                    // threw. Every later SNMP read runs only on success.
                    try
                    {
                        // sccess is set to 1 before the request. Returning normally leaves it at
                        // 1, and only an exception changes it to 2.
                        sccess = 1;
                        // result is not read. The request and the cast to SnmpV1Packet both happen
                        // inside the try, so if either throws, the unit counts as not answering.
                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, (IAgentParameters)param);
                    }
                    catch (Exception e1)
                    {
                        // With sccess at 2 the whole block below is skipped. The panels keep the
                        // defaults set above, and the alarm labels at the end still show the
                        // running totals.
                        sccess = 2;

                    }

                    // Inside this block, later reads go through pduadd, whose reply strings are
                    // checked against "N/A" below. Reads can also go directly through target, and
                    // a failure there reaches the outer catch.
                    if (sccess == 1)
                    {


                        // The answer here tells the two table layouts apart. A value other than
                        // "N/A" selects the 9-column per-load metering layout; "N/A" selects the
                        // 6-column outlet layout.
                        string devicetype1 = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", e.Node.ToolTipText);
                        // devicetype1 is checked again when the sensor-2 source is chosen, so the
                        // table layout and the sensor choice follow the same value.
                        if (devicetype1 != "N/A")
                        {
                            // ColumnCount is set on every selection because the two layouts
                            // differ. Lowering it removes the extra columns and raising it adds
                            // blank ones, so headers and widths are written again each time.
                            dataGridView1.ColumnCount = 9;
                            dataGridView1.Columns[0].HeaderText = "Load";
                            dataGridView1.Columns[1].HeaderText = "Name";
                            dataGridView1.Columns[2].HeaderText = "CT Number";
                            dataGridView1.Columns[3].HeaderText = "kW";
                            dataGridView1.Columns[4].HeaderText = "kWh";
                            dataGridView1.Columns[5].HeaderText = "V";
                            dataGridView1.Columns[6].HeaderText = "A";
                            dataGridView1.Columns[7].HeaderText = "PF";
                            dataGridView1.Columns[8].HeaderText = "Status";
                            dataGridView1.Columns[0].Width = 20;
                            dataGridView1.Columns[1].Width = 80;
                            dataGridView1.Columns[2].Width = 50;
                            dataGridView1.Columns[3].Width = 50;
                            dataGridView1.Columns[4].Width = 60;
                            dataGridView1.Columns[5].Width = 60;
                            dataGridView1.Columns[6].Width = 40;
                            dataGridView1.Columns[7].Width = 40;
                            dataGridView1.Columns[8].Width = 90;
                            // The first comma-separated field of this reply is the entry count.
                            // int.Parse throws if the field is not numeric, and the outer catch
                            // reports it.
                            string[] z1 = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", e.Node.ToolTipText).Split(',');
                            // For a reply such as "4,...", pducount is 4, and the read loop below
                            // makes 4 × 7 = 28 pduadd calls in turn.
                            int pducount = int.Parse(z1[0]);
                            ArrayList ash3devicelist3 = new System.Collections.ArrayList();
                            // Seven values are read per entry, in a fixed order: name, CT id, kW,
                            // kWh, V, A, PF. Entry i therefore occupies slots 7i-7 .. 7i-1. For
                            // i=2 that is slots 7..13.
                            for (int i = 1; i <= pducount; i++)
                            {
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.2.9." + i, e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.1." + i, e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".5", e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".8", e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".1", e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".2", e.Node.ToolTipText));
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".4", e.Node.ToolTipText));
                            }
                            // Rows are added only after all reads finish. The Load column shows i,
                            // the same number used in that entry's OIDs.
                            for (int i = 1; i <= pducount; i++)
                            {
                                // The status depends only on the kW slot. Any reply other than the
                                // text "N/A" gives "Normal".
                                string xx = "Normal";
                                // The status follows this load's kW entry, i*7-5.
                                if (ash3devicelist3[i * 7 - 5].ToString() == "N/A") xx = "N/A";
                                // The CT id arrives as space-separated hex bytes. Only the first
                                // three are converted and shown comma-joined, e.g. "0A 01 FF" ->
                                // "10,1,255".
                                string[] zz = ash3devicelist3[i * 7 - 6].ToString().Split(' ');
                                // Scaling for the unit view: kW = raw/100000, kWh = raw/1000, and
                                // V, A, PF = raw/100. For example a raw A of 1234 shows 12.34. The
                                // outlet view uses the same divisors.
                                rows.Add(i.ToString(), ash3devicelist3[i * 7 - 7], Convert.ToInt32(zz[0], 16) + "," + Convert.ToInt32(zz[1], 16) + "," + Convert.ToInt32(zz[2], 16), (float.Parse(ash3devicelist3[i * 7 - 5].ToString()) / 100000f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 4].ToString()) / 1000f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 3].ToString()) / 100f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 2].ToString()) / 100f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 1].ToString()) / 100f).ToString(), xx);
                            }
                            // In metering layout the phase gauges do not apply, so they are
                            // hidden.
                            phase1.Visible = false;
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent1.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent1image.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox10.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;

                        }
                        else
                        {
                            // rows was already cleared earlier. Clearing it again before
                            // ColumnCount changes keeps the grid empty while the six-column layout
                            // is built.
                            rows.Clear();

                            // The outlet layout has six columns, ID, Name, Status, C, W and O,
                            // with the Name column widest.
                            dataGridView1.ColumnCount = 6;
                            dataGridView1.Columns[0].Width = 50;
                            dataGridView1.Columns[1].Width = 190;
                            dataGridView1.Columns[2].Width = 100;
                            dataGridView1.Columns[3].Width = 50;
                            dataGridView1.Columns[4].Width = 50;
                            dataGridView1.Columns[5].Width = 50;
                            dataGridView1.Columns[0].HeaderText = "ID";
                            dataGridView1.Columns[1].HeaderText = "Name";

                            dataGridView1.Columns[2].HeaderText = "Status";
                            dataGridView1.Columns[3].HeaderText = "C";
                            dataGridView1.Columns[4].HeaderText = "W";
                            dataGridView1.Columns[5].HeaderText = "O";

                            Pdu pdu1 = new Pdu(PduType.Get);
                            pdu1.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                            // Repeats the count request directly rather than through pduadd.
                            // Without the try here, a timeout goes to the outer catch.
                            SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu1, (IAgentParameters)param);
                            // Value.ToString turns the returned SNMP variable into text before the
                            // comma split.
                            string xa1 = result.Pdu.VbList[0].Value.ToString();
                            string[] z1 = xa1.Split(',');
                            // A first field of "N/A", or any other non-numeric text, makes
                            // int.Parse throw FormatException here. The unit view then ends in the
                            // outer catch after the grid headers are set.
                            int pducount = int.Parse(z1[0]);
                            ArrayList ash3devicelist3 = new System.Collections.ArrayList();
                            // Slots 0-4 hold the five system-group values, so outlet data starts
                            // at index 5. Indices i, i+n and i+2n give name, W and O for outlet
                            // i-4, where n is the outlet count.
                            ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.1.0", e.Node.ToolTipText));
                            ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.2.0", e.Node.ToolTipText));
                            ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.3.0", e.Node.ToolTipText));
                            ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.4.0", e.Node.ToolTipText));
                            // Slot 4 holds the fifth system-group value, which the row loop later
                            // copies into pduname.
                            ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.5.0", e.Node.ToolTipText));
                            // The three loops must stay in this order (names, then W source, then
                            // O source), because the index arithmetic below depends on those block
                            // offsets.
                            for (int i = 1; i <= pducount; i++)
                            {
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".20.0", e.Node.ToolTipText));
                            }
                            // The W block reads each outlet's .15 value and the O block reads its
                            // .16 value. For outlet 1, these are the same OIDs that are read again
                            // later as warninglimit and overloadlimit.
                            for (int i = 1; i <= pducount; i++)
                            {
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".15.0", e.Node.ToolTipText));
                            }
                            for (int i = 1; i <= pducount; i++)
                            {
                                ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".16.0", e.Node.ToolTipText));
                            }
                            // This reply is one comma-separated list of outlet currents in tenths
                            // of an amp. Element k belongs to outlet k+1, e.g. "15,0,32" -> 1.5,
                            // 0, 3.2 A.
                            string[] loadcurrent = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", e.Node.ToolTipText).Split(',');
                            // i runs from 5 to pducount+4 so it indexes the list directly. For
                            // pducount 3, i is 5..7: names are at 5..7, W at 8..10, O at 11..13,
                            // currents at loadcurrent[0..2], and the IDs shown are 1..3.
                            for (int i = 5; i <= pducount + 4; i++)
                            {
                                string name = "N/A";
                                string C = "N/A";
                                string W = "N/A";
                                string O = "N/A";
                                // The current list must have at least pducount elements. A shorter
                                // reply makes loadcurrent[i - 5] throw IndexOutOfRangeException,
                                // and the rows added so far remain in the grid.
                                if (loadcurrent[i - 5] != "N/A")
                                {
                                    // C is shown in amps, so "32" becomes 3.2. float.Parse throws
                                    // on any other non-numeric text, such as an empty element.
                                    C = (float.Parse(loadcurrent[i - 5]) / 10f).ToString();
                                    // Each outlet current that is present adds to pduload. Outlets
                                    // with "N/A" add nothing.
                                    pduload += float.Parse(loadcurrent[i - 5]) / 10f;
                                }
                                else
                                {
                                    C = loadcurrent[i - 5];
                                }
                                // Names that come back as the text "Null" keep the default "N/A"
                                // instead.
                                if (ash3devicelist3[i].ToString() != "Null")
                                {
                                    // Any other text, including "N/A", is shown as the name. Only
                                    // "Null" is replaced by the default.
                                    name = ash3devicelist3[i].ToString();
                                }
                                // W and O use the same tenths scaling as C, so "160" shows 16. The
                                // literal "N/A" is copied through unchanged.
                                if (ash3devicelist3[i + pducount].ToString() != "N/A")
                                {
                                    W = (float.Parse(ash3devicelist3[i + pducount].ToString()) / 10f).ToString();
                                }
                                else
                                {
                                    W = ash3devicelist3[i + pducount].ToString();
                                }
                                if (ash3devicelist3[i + (pducount * 2)].ToString() != "N/A")
                                {
                                    O = (float.Parse(ash3devicelist3[i + (pducount * 2)].ToString()) / 10f).ToString();
                                }
                                else
                                {
                                    O = ash3devicelist3[i + (pducount * 2)].ToString();
                                }
                                // Each row is marked "Normal" without any check. The metering
                                // layout, by contrast, derives its status from the kW reading.
                                rows.Add((i - 4).ToString(), name, "Normal", C, W, O);
                                // Index 4 is the fifth system-group read, taken as the unit's
                                // name.
                                pduname = ash3devicelist3[4].ToString();
                            }
                        }

                        // devicemessage holds eight reads in a fixed order. Slots 0-2 are the .20,
                        // .18 and .19 values of entry 1, slots 3 and 4 are unit-level values, and
                        // slots 5-7 are the system-group .4, .5 and .6 values.
                        System.Collections.ArrayList devicemessage = new System.Collections.ArrayList();
                        devicemessage.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.20.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.18.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.19.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));
                        // Entry 4 above requests the same value that ash3devicelist2 later reads
                        // into slot 13, which is finally stored in mac.
                        devicemessage.Add(pduadd(".1.3.6.1.2.1.1.4.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.2.1.1.5.0", e.Node.ToolTipText));
                        devicemessage.Add(pduadd(".1.3.6.1.2.1.1.6.0", e.Node.ToolTipText));


                        // Caption lines and value lines pair up as follows: Model Name from index
                        // 1, ModelNumber from 2, Firmware Version from 3, IP Address blank, MAC
                        // Address from 4, System Name from 6, System Contact from 5, System
                        // Location from 7. Index 0 does not appear.
                        deviceinfoname.Text = "Model Name\n\nModelNumber\n\nFirmware Version\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location";
                        // The four newlines after the firmware field leave the IP Address line
                        // blank in the value column, because the IP is shown in linkLabel1
                        // instead. The MAC line shows the value at index 6, so the caption order
                        // and the value order differ.
                        this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}", devicemessage[1].ToString(), devicemessage[2].ToString(), devicemessage[3].ToString(), devicemessage[4].ToString(), devicemessage[6].ToString(), devicemessage[5].ToString(), devicemessage[7].ToString());
                        // linkLabel1 shows the address that belongs in the blank IP line of the
                        // info text.
                        linkLabel1.Text = e.Node.ToolTipText;
                        // Fixed slot map used below. 0-5 are warn/critical limits for phases 1-3
                        // in tenths of an amp. 6/7 are sensor-2 temperature and humidity. 8-10 are
                        // the phase currents. 11/12 are sensor-1 temperature and humidity. 13 is
                        // the MAC. Adding or reordering entries would break every index below.
                        ArrayList ash3devicelist2 = new System.Collections.ArrayList();
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", e.Node.ToolTipText));
                        // Slots 11 and 12 use OIDs ending in .7.0 and .8.0, while slots 6 and 7
                        // end in .7.1.0 and .8.1.0. The sensor-2 strings read later drop the final
                        // .0.
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", e.Node.ToolTipText));
                        ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));

                        // In the unit view, ash3devicelist holds only the 28 power values. The
                        // outlet view uses devicepower for the same list and keeps ash3devicelist
                        // for info values.
                        ArrayList ash3devicelist = new System.Collections.ArrayList();
                        // Reads 28 consecutive power values. The groups start at 0, 10 and 20, so
                        // index k, k+10 and k+20 hold the same measure for phases 1-3.
                        for (int i = 1; i <= 28; i++)
                        {
                            // These are 28 separate pduadd calls, for OIDs .1 through .28 in
                            // order.
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + i + ".0", e.Node.ToolTipText));
                        }
                        // Units are matched by position to the seven caption lines in
                        // powerinfoname. The last two captions are the energy lines.
                        string[] units = { " V", " Hz", "", " W", " VA", " kWz", " kWz" };

                        // The seven captions match the five values from the loop below and the two
                        // energy lines after it. Each is followed by a blank line so the value
                        // column stays aligned.
                        powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nMainEnergy\n\nAccuEnergy\n\n";
                        // The first five measures use raw/100, e.g. 23015 -> 230.15 V. Phase 1
                        // always prints, as "N/A" if missing; phases 2 and 3 are appended with "/"
                        // only when present.
                        for (int i = 1; i <= 5; i++)
                        {
                            string t1 = "N/A";
                            string t2 = "N/A";
                            string t3 = "N/A";
                            // For i=1, slots 0, 10 and 20 holding "23015", "N/A" and "22980" give
                            // the line "230.15/229.8 V". Power factor at i=3 has an empty unit,
                            // giving for example "0.98/0.97".
                            if (ash3devicelist[i - 1].ToString() != "N/A")
                            {
                                t1 = (float.Parse(ash3devicelist[i - 1].ToString()) / 100f).ToString();
                                powerinfo.Text += t1;
                            }
                            else
                            {
                                powerinfo.Text += t1;
                            }
                            if (ash3devicelist[i + 9].ToString() != "N/A")
                            {
                                t2 = (float.Parse(ash3devicelist[i + 9].ToString()) / 100f).ToString();
                                powerinfo.Text += "/" + t2;
                            }
                            if (ash3devicelist[i + 19].ToString() != "N/A")
                            {
                                t3 = (float.Parse(ash3devicelist[i + 19].ToString()) / 100f).ToString();
                                powerinfo.Text += "/" + t3;

                            }
                            // The unit text and two newlines close the line, matching the spacing
                            // of the captions in powerinfoname.
                            powerinfo.Text += string.Format("{0}\n\n", units[i - 1]);
                        }
                        // t4-t9 start as "N/A". Only the phase-1 values, t4 and t7, are appended
                        // when missing; missing phase-2 and phase-3 values add nothing.
                        string t4 = "N/A";
                        string t5 = "N/A";
                        string t6 = "N/A";
                        string t7 = "N/A";
                        string t8 = "N/A";
                        string t9 = "N/A";
                        // The main energy value (slot 5, 15, 25) is divided by 1000, e.g. 123456
                        // -> 123.456.
                        if (ash3devicelist[5].ToString() != "N/A")
                        {
                            // Main energy from slot 5, for example "123456", shows as 123.456
                            // followed by " kWz".
                            t4 = (float.Parse(ash3devicelist[5].ToString()) / 1000f).ToString();
                            powerinfo.Text += t4;
                        }
                        else
                        {
                            powerinfo.Text += t4;
                        }
                        if (ash3devicelist[15].ToString() != "N/A")
                        {
                            t5 = (float.Parse(ash3devicelist[15].ToString()) / 1000f).ToString();
                            powerinfo.Text += "/" + t5;
                        }
                        if (ash3devicelist[25].ToString() != "N/A")
                        {
                            t6 = (float.Parse(ash3devicelist[25].ToString()) / 1000f).ToString();
                            powerinfo.Text += "/" + t6;
                        }
                        powerinfo.Text += string.Format("{0}\n\n", units[5]);
                        // Accumulated energy uses slots 7, 17 and 27 with the same /1000 scaling,
                        // so "5000" shows as 5.
                        if (ash3devicelist[7].ToString() != "N/A")
                        {
                            t7 = (float.Parse(ash3devicelist[7].ToString()) / 1000f).ToString();
                            powerinfo.Text += t7;
                        }
                        else
                        {
                            powerinfo.Text += t7;
                        }
                        // Unlike the main-energy line, these two appends have no "/" separator, so
                        // the phase values run together.
                        if (ash3devicelist[17].ToString() != "N/A")
                        {
                            t8 = (float.Parse(ash3devicelist[17].ToString()) / 1000f).ToString();
                            powerinfo.Text += t8;
                        }
                        if (ash3devicelist[27].ToString() != "N/A")
                        {
                            t9 = (float.Parse(ash3devicelist[27].ToString()) / 1000f).ToString();
                            powerinfo.Text += t9;
                        }
                        // The last line uses units[6], the same unit text as the main energy line.
                        powerinfo.Text += string.Format("{0}\n\n", units[6]);
                        string[] kk = new string[8];
                        // Limits arrive in tenths and become whole amps by integer division, e.g.
                        // 165 -> 16. Any fraction is dropped.
                        for (int i = 0; i <= 7; i++)
                        {
                            // Each slot defaults to "N/A", so a missing limit prints as "N/A" in
                            // the caption, giving "Phase 1    N/A/N/A". A non-numeric reply other
                            // than "N/A" throws FormatException.
                            kk[i] = "N/A";
                            if (ash3devicelist2[i].ToString() != "N/A")
                            {
                                kk[i] = (int.Parse(ash3devicelist2[i].ToString()) / 10).ToString();
                            }
                        }
                        // With raw limits 160 and 200, phase1 becomes "Phase 1    16/20 \r\n". The
                        // single-input and ATS paths below overwrite phase1.Text with a "Device"
                        // caption instead.
                        phase1.Text += string.Format("{0}/{1} \r\n", kk[0], kk[1]);
                        phase2.Text += string.Format("{0}/{1} \r\n", kk[2], kk[3]);
                        phase3.Text += string.Format("{0}/{1} \r\n", kk[4], kk[5]);
                        // The eight sensor thresholds stay strings. They are parsed with int.Parse
                        // only when the matching sensor is present, so an "N/A" threshold with a
                        // present sensor throws into the outer catch.
                        string tempmin1 = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", e.Node.ToolTipText);
                        string tempmax1 = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", e.Node.ToolTipText);
                        string humiditymin1 = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", e.Node.ToolTipText);
                        string humiditymax1 = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", e.Node.ToolTipText);
                        string tempmin2 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", e.Node.ToolTipText);
                        string tempmax2 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", e.Node.ToolTipText);
                        string humiditymin2 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", e.Node.ToolTipText);
                        string humiditymax2 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", e.Node.ToolTipText);
                        // warninglimit and overloadlimit are read for every unit, but they are
                        // parsed only in the single-input and missing-current paths below.
                        string warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", e.Node.ToolTipText);

                        string overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", e.Node.ToolTipText);
                        // These two values, read without the final .0, are parsed only in the
                        // metering-layout branch for sensor 2.
                        string sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", e.Node.ToolTipText);
                        string sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", e.Node.ToolTipText);
                        // Each threshold label was cleared at the reset, so after += it holds one
                        // line such as "Temp.1   10/40". The raw strings are shown, including
                        // "N/A".
                        label11.Text += string.Format("Temp.1   {0}/{1} \r\n", tempmin1, tempmax1);
                        label12.Text += string.Format("Humidity.1   {0}/{1} \r\n", humiditymin1, humiditymax1);
                        label15.Text += string.Format("Temp.2   {0}/{1} \r\n", tempmin2, tempmax2);
                        label5.Text += string.Format("Humidity.2   {0}/{1} \r\n", humiditymin2, humiditymax2);
                        // Sensor 1 counts as present only when its humidity reads neither "0" nor
                        // "N/A". A real 0% reading therefore shows as absent.
                        if (ash3devicelist2[12].ToString() != "0" & ash3devicelist2[12].ToString() != "N/A")
                        {
                            // The indicators start green here and turn yellow below for
                            // out-of-range readings. The gauge bars keep the light grey set at the
                            // reset.
                            temp1pic.BackColor = Color.Green;
                            humiditi1pic.BackColor = Color.Green;
                            // Integer math on the gauge, e.g. temp 30 with max 60 gives 90 - 45 =
                            // 45. A max of 0 throws DivideByZeroException, which the outer catch
                            // reports.
                            temp1.Height = 90 - (90 * int.Parse(ash3devicelist2[11].ToString()) / int.Parse(tempmax1));
                            // Out-of-range readings turn the indicator yellow and add to the
                            // warning count in num3. num3 and num4 are never reset in this
                            // handler, so the totals keep growing across selections.
                            if (float.Parse(ash3devicelist2[11].ToString()) < int.Parse(tempmin1) | float.Parse(ash3devicelist2[11].ToString()) > int.Parse(tempmax1))
                            {
                                temp1pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            // Humidity uses the same 90-pixel scale, so 45 with a max of 90 gives
                            // 90 - 45 = 45. A reading above the max gives a negative computed
                            // height.
                            Humidity1.Height = 90 - (90 * int.Parse(ash3devicelist2[12].ToString()) / int.Parse(humiditymax1));
                            // Readings are compared as floats against integer limits, and a value
                            // equal to the min or max counts as in range.
                            if (float.Parse(ash3devicelist2[12].ToString()) < int.Parse(humiditymin1) | float.Parse(ash3devicelist2[12].ToString()) > int.Parse(humiditymax1))
                            {
                                humiditi1pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            // Only the label text depends on isT. The gauges and alarms above
                            // already used the unit's raw value.
                            if (isT == "f")
                            {
                                // Fahrenheit is computed in integer math, e.g. 25 -> 25*9/5+32 =
                                // 77. The threshold comparisons above stay in the device's own
                                // unit.
                                label13.Text += string.Format("{0}°F \r\n", (int.Parse(ash3devicelist2[11].ToString()) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                // In Celsius the raw text is shown as received, followed by °C.
                                label13.Text += string.Format("{0}°C \r\n", ash3devicelist2[11]);
                            }

                            // label13 is appended while label14 is assigned, but both were cleared
                            // at the reset, so each ends with a single reading.
                            label14.Text = string.Format("{0}%\r\n", ash3devicelist2[12]);
                        }
                        else
                        {
                            // When sensor 1 is absent, its bars are set light grey again and keep
                            // their reset height. The indicators keep the green from the reset,
                            // and nothing is added to num3.
                            temp1.BackColor = Color.LightGray;
                            Humidity1.BackColor = Color.LightGray;
                            label13.Text = "N/A";
                            label14.Text = "N/A";
                        }


                        // Sensor 2 comes from slots 6/7 only in outlet layout. In metering layout
                        // it is read from the separate sensor2temp/sensor2humidity values
                        // instead.
                        if ((ash3devicelist2[7].ToString() != "0" & ash3devicelist2[7].ToString() != "N/A") & devicetype1 == "N/A")
                        {
                            temp2pic.BackColor = Color.Green;
                            humiditi2pic.BackColor = Color.Green;
                            // Sensor 2 uses an 85-pixel scale. For temp 30 with a max of 60, 85*30
                            // = 2550, and 2550/60 = 42 after integer division, so the height is
                            // 43.
                            temp2.Height = 85 - (85 * int.Parse(ash3devicelist2[6].ToString()) / int.Parse(tempmax2));
                            if (float.Parse(ash3devicelist2[6].ToString()) < int.Parse(tempmin2) | float.Parse(ash3devicelist2[6].ToString()) > int.Parse(tempmax2))
                            {
                                temp2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            // Humidity 2 follows the same 85-pixel formula and the same inclusive
                            // range test as sensor 1.
                            Humidity2.Height = 85 - (85 * int.Parse(ash3devicelist2[7].ToString()) / int.Parse(humiditymax2));
                            if (float.Parse(ash3devicelist2[7].ToString()) < int.Parse(humiditymin2) | float.Parse(ash3devicelist2[7].ToString()) > int.Parse(humiditymax2))
                            {
                                humiditi2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            if (isT == "f")
                            {
                                label6.Text += string.Format("{0}°F \r\n", (int.Parse(ash3devicelist2[6].ToString()) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                label6.Text += string.Format("{0}°C \r\n", ash3devicelist2[6]);
                            }
                            label7.Text = string.Format("{0}%\r\n", ash3devicelist2[7]);

                        }
                        else if (devicetype1 != "N/A")
                        {
                            temp2pic.BackColor = Color.Green;
                            humiditi2pic.BackColor = Color.Green;
                            // In the metering layout, sensor 2 is not checked for "0" or "N/A"
                            // first. An "N/A" reading makes int.Parse throw here, and the outer
                            // catch ends the view.
                            temp2.Height = 85 - (85 * int.Parse(sensor2temp) / int.Parse(tempmax2));
                            if (float.Parse(sensor2temp) < int.Parse(tempmin2) | float.Parse(sensor2temp) > int.Parse(tempmax2))
                            {
                                temp2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            Humidity2.Height = 85 - (85 * int.Parse(sensor2humidity) / int.Parse(humiditymax2));
                            if (float.Parse(sensor2humidity) < int.Parse(humiditymin2) | float.Parse(sensor2humidity) > int.Parse(humiditymax2))
                            {
                                humiditi2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            if (isT == "f")
                            {
                                label6.Text += string.Format("{0}°F \r\n", (int.Parse(sensor2temp) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                label6.Text += string.Format("{0}°C \r\n", sensor2temp);
                            }
                            label7.Text = string.Format("{0}%\r\n", sensor2humidity);
                        }
                        else
                        {
                            // This branch is reached in the outlet layout when sensor-2 humidity
                            // is "0" or "N/A". The labels read "N/A" here, while the outlet view
                            // leaves them empty.
                            temp2.BackColor = Color.LightGray;
                            Humidity2.BackColor = Color.LightGray;
                            label6.Text = "N/A";
                            label7.Text = "N/A";
                        }
                        // Phase-1 current is shown as raw/100, while phases 2 and 3 use raw/10.
                        // The gauge and the alarm compare the raw value against the raw limits in
                        // tenths, times 10 for phase 1.
                        if (ash3devicelist2[8].ToString() != "N/A")
                        {
                            // Phase 1 is shown as raw/100, so raw 1234 displays "12.34 A". Phases
                            // 2 and 3 below use raw/10.
                            totalCurrent1.Text = (float.Parse(ash3devicelist2[8].ToString()) / 100f).ToString() + " A";
                            // Both phase-1 limits must be present for the three-phase gauge. If
                            // either is missing, the device-level limits decide what phase 1
                            // shows.
                            if (kk[0] != "N/A" & kk[1] != "N/A")
                            {
                                // For raw 1234 with a critical limit of raw 200, 85*1234/2000 = 52
                                // after integer division, so the bar is 33 pixels. A limit of 0
                                // throws DivideByZeroException.
                                TotalCurrent1image.Height = 85 - (85 * int.Parse(ash3devicelist2[8].ToString()) / (int.Parse(ash3devicelist2[1].ToString()) * 10));
                                // Exceeding the warning limit gives yellow and num3++. Exceeding
                                // the critical limit as well gives red and num4++. A critical
                                // reading therefore counts in both totals.
                                if (float.Parse(ash3devicelist2[8].ToString()) > int.Parse(ash3devicelist2[0].ToString()) * 10)
                                {
                                    pictureBox10.BackColor = Color.Yellow;
                                    num3++;
                                    if (float.Parse(ash3devicelist2[8].ToString()) > int.Parse(ash3devicelist2[1].ToString()) * 10)
                                    {
                                        pictureBox10.BackColor = Color.Red;
                                        num4++;
                                    }
                                }
                            }
                            else
                            {
                                // With no phase limits, the unit is treated as single-input. If a
                                // device-level critical limit exists, only the phase-1 gauge stays
                                // visible.
                                String deviceSP1 = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.ToolTipText);
                                // deviceSP1 serves as the warning limit and deviceSP2 as the
                                // critical limit, both in tenths like the phase limits.
                                String deviceSP2 = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.ToolTipText);
                                // Only deviceSP2 is tested here. deviceSP1 is then parsed without
                                // a check, so an "N/A" warning value with a present critical limit
                                // throws FormatException.
                                if (deviceSP2 != "N/A")
                                {
                                    phase2.Visible = false;
                                    phase3.Visible = false;
                                    totalCurrent2.Visible = false;
                                    totalCurrent3.Visible = false;
                                    TotalCurrent2image.Visible = false;
                                    TotalCurrent3image.Visible = false;
                                    pictureBox11.Visible = false;
                                    pictureBox12.Visible = false;
                                    // phase1 shows whole amps, so deviceSP1 150 and deviceSP2 200
                                    // give "Device 15/20".
                                    phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(deviceSP1) / 10).ToString(), (int.Parse(deviceSP2) / 10).ToString());
                                    // Precedence is (85*raw)/limit/10, so the extra /10 scales the
                                    // whole quotient, not the limit.
                                    TotalCurrent1image.Height = 85 - (85 * int.Parse(ash3devicelist2[8].ToString())) / int.Parse(deviceSP2) / 10;
                                    // For raw 1234 with deviceSP1 150 and deviceSP2 200,
                                    // 104890/200 = 524 and 524/10 = 52, so the height is 33. 1234
                                    // > 1500 is false, so the indicator stays green.
                                    if (int.Parse(ash3devicelist2[8].ToString()) > int.Parse(deviceSP1) * 10)
                                    {
                                        pictureBox10.BackColor = Color.Yellow;
                                        num3++;
                                        if (int.Parse(ash3devicelist2[8].ToString()) > int.Parse(deviceSP2) * 10)
                                        {
                                            pictureBox10.BackColor = Color.Red;
                                            num4++;
                                        }
                                    }
                                }
                                else if (warninglimit != "N/A")
                                {
                                    // This path is taken when there are no phase limits and no
                                    // device critical limit but the outlet-1 warning limit exists.
                                    // Phase 1 then shows the summed outlet current.
                                    phase2.Visible = false;
                                    phase3.Visible = false;
                                    totalCurrent2.Visible = false;
                                    totalCurrent3.Visible = false;
                                    TotalCurrent2image.Visible = false;
                                    TotalCurrent3image.Visible = false;
                                    pictureBox11.Visible = false;
                                    pictureBox12.Visible = false;
                                    phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                                    // pduload is added to only in the outlet-layout loop, so in
                                    // the metering layout this line shows "0 A".
                                    totalCurrent1.Text = pduload.ToString() + " A";
                                    // pduload*10 is rounded back to whole tenths.
                                    TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(pduload * 10)) / int.Parse(overloadlimit);
                                    // pduload*10 is compared in tenths. 12.5 A gives 125, which is
                                    // above a warning limit of 120 (yellow) but not above an
                                    // overload limit of 160. The gauge for those numbers is 85 -
                                    // 10625/160 = 85 - 66 = 19 pixels.
                                    if (pduload * 10 > int.Parse(warninglimit))
                                    {
                                        pictureBox10.BackColor = Color.Yellow;
                                        num3++;
                                        if (pduload * 10 > int.Parse(overloadlimit))
                                        {
                                            pictureBox10.BackColor = Color.Red;
                                            num4++;
                                        }
                                    }
                                }
                            }
                        }
                        else if (warninglimit != "N/A")
                        {
                            // The phase-1 current is missing but a warning limit exists. This
                            // gives the same summed-current display as the path above, without
                            // first checking the phase or device limits.
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                            totalCurrent1.Text = pduload.ToString() + " A";
                            TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(pduload * 10)) / int.Parse(overloadlimit);
                            if (pduload * 10 > int.Parse(warninglimit))
                            {
                                pictureBox10.BackColor = Color.Yellow;
                                num3++;
                                if (pduload * 10 > int.Parse(overloadlimit))
                                {
                                    num4++;
                                    pictureBox10.BackColor = Color.Red;
                                }
                            }
                        }
                        else
                        {
                            // With no phase-1 current and no warning limit, phase 1 stays "N/A"
                            // and its gauge keeps the reset height.
                            totalCurrent1.Text = "N/A";
                        }



                        if (ash3devicelist2[9].ToString() != "N/A")
                        {

                            // Phase 2 is shown as raw/10, so "95" shows 9.5 A. The raw value is
                            // compared directly with the raw limits in slots 2 and 3, so 95 > 90
                            // turns yellow.
                            totalCurrent2.Text = (float.Parse(ash3devicelist2[9].ToString()) / 10f).ToString() + " A";
                            // Slot 3 is the full scale: raw 95 against 160 gives 85*95 = 8075 and
                            // 8075/160 = 50, so the height is 35. A missing slot 3 while the
                            // current is present makes int.Parse throw.
                            TotalCurrent2image.Height = 85 - (85 * int.Parse(ash3devicelist2[9].ToString()) / int.Parse(ash3devicelist2[3].ToString()));
                            if (float.Parse(ash3devicelist2[9].ToString()) > int.Parse(ash3devicelist2[2].ToString()))
                            {
                                pictureBox11.BackColor = Color.Yellow;
                                num3++;
                                if (float.Parse(ash3devicelist2[9].ToString()) > int.Parse(ash3devicelist2[3].ToString()))
                                {
                                    pictureBox11.BackColor = Color.Red;
                                    num4++;
                                }
                            }
                        }
                        else
                        {
                            totalCurrent2.Text = "N/A";
                        }

                        // Phase 3 mirrors phase 2, using current slot 10 and limit slots 4 and 5.
                        if (ash3devicelist2[10].ToString() != "N/A")
                        {
                            // The phase-3 gauge uses slot 5 as full scale, so raw 80 against 160
                            // gives 85 - 42 = 43.
                            totalCurrent3.Text = (float.Parse(ash3devicelist2[10].ToString()) / 10f).ToString() + " A";
                            TotalCurrent3image.Height = 85 - (85 * int.Parse(ash3devicelist2[10].ToString()) / int.Parse(ash3devicelist2[5].ToString()));
                            if (float.Parse(ash3devicelist2[10].ToString()) > int.Parse(ash3devicelist2[4].ToString()))
                            {
                                pictureBox12.BackColor = Color.Yellow;
                                num3++;
                                if (float.Parse(ash3devicelist2[10].ToString()) > int.Parse(ash3devicelist2[5].ToString()))
                                {
                                    pictureBox12.BackColor = Color.Red;
                                    num4++;
                                }
                            }
                        }
                        else
                        {
                            totalCurrent3.Text = "N/A";
                        }
                        // The presence of this value marks a transfer-switch unit. Such a unit
                        // shows one device gauge, the ATS panel, and its own model text in place
                        // of the standard one.
                        string atsinfo2 = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", e.Node.ToolTipText);
                        // This runs after the phase panels are built, so for a transfer-switch
                        // unit it overrides their visibility and the phase1 caption set earlier.
                        if (atsinfo2 != "N/A")
                        {
                            // atsinfo1 replaces the ModelNumber line and atsinfo2 replaces the
                            // Model Name line in the info text.
                            string atsinfo1 = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", e.Node.ToolTipText);
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            label43.Visible = true;
                            this.atsinfoname.Visible = true;
                            this.atsinfo.Visible = true;
                            pictureBox19.Visible = true;
                            // Both ATS limits are parsed without an "N/A" check, so a missing
                            // limit on a unit that reports atsinfo2 throws into the outer catch.
                            // For raw 160 and 200, phase1 becomes "Device 16/20".
                            string atsSP1 = pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", e.Node.ToolTipText);
                            string atsSP2 = pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", e.Node.ToolTipText);
                            this.deviceinfo.Text = "";
                            phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(atsSP1) / 10).ToString(), (int.Parse(atsSP2) / 10).ToString());
                            // From Firmware Version onward, the ATS text keeps the standard line
                            // order, using devicemessage 3, 4, 6, 5 and 7.
                            this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
atsinfo2, atsinfo1.ToString(), devicemessage[3].ToString(), devicemessage[4].ToString(), devicemessage[6], devicemessage[5], devicemessage[7]);
                            // The status string is requested once, and only its third character is
                            // examined.
                            string aaa = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", e.Node.ToolTipText);
                            char[] bbb = aaa.ToCharArray();
                            // The third character of the status text decides which input is
                            // active: '1' means A is active. A string shorter than 3 characters
                            // throws IndexOutOfRangeException.
                            if (bbb[2] == '1')
                            {
                                this.atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                            }
                            else
                            {
                                this.atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                            }
                        }

                        // mac is written only after every read above succeeds. When the probe
                        // fails or an earlier step throws, it keeps the previous unit's value.
                        mac = ash3devicelist2[13].ToString();

                        // Only disposed on the success path. An exception above skips this call.
                        target.Dispose();


                    }
                    // The totals are shown even when the probe failed. num3 and num4 are only ever
                    // increased here, so they keep the counts from earlier selections.
                    warninglable.Text = num3.ToString();
                    criticallable.Text = num4.ToString();
                }
                // Outlet view. The parent node supplies the IP, and the node's own Index+1 is the
                // outlet number used in the per-outlet OIDs.
                if (level == "2")
                {

                    // The outlet branch repeats the unit view against the parent unit. It adds the
                    // selected outlet's own model values and current to the info panel.
                    Cursor.Current = Cursors.WaitCursor;
                    OleDbConnection conn1 = new OleDbConnection();
                    conn1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    conn1.Open();
                    try
                    {
                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = conn1;
                        cmd.CommandText = "SELECT temperature FROM stmp";
                        OleDbDataReader dr = cmd.ExecuteReader();
                        DataTable dt = new DataTable();
                        int count = dr.FieldCount;
                        for (int i = 0; i < count; i++)
                        {
                            string columnName = dr.GetName(i);
                            dt.Columns.Add(columnName);
                        }
                        while (dr.Read())
                        {
                            string[] str1 = new string[count];
                            isT = dr[0].ToString();
                        }
                        dr.Close();
                        cmd.Dispose();
                        conn1.Close();
                    }
                    catch (Exception e11)
                    {
                        // Failures of the stmp query are shown with a "3" prefix, and the view
                        // continues with Celsius as in the unit branch.
                        MessageBox.Show("3" + e11.Message);
                    }
                    // lv3name is set before any SNMP read, so it changes even when the parent
                    // address is empty or the unit does not answer.
                    lv3name = e.Node.Text;

                    // contextMenuStrip3 is attached whether or not the parent unit can be reached.
                    e.Node.ContextMenuStrip = contextMenuStrip3;
                    // deviceid is the parent unit's IP, so the tab refresh shows the unit that
                    // owns this outlet.
                    deviceid = e.Node.Parent.ToolTipText;
                    // Unlike the unit branch, deviceid is set once and the refresh is called once
                    // after the tab switch. Switching the index may raise the tab event as well.
                    if (tabControl1.SelectedIndex == 0)
                    {
                        tabControl1.SelectedIndex = 1;


                    }
                    // deviceid already holds the parent's address, so this refresh targets the
                    // unit that owns the outlet.
                    tabControl1_SelectedIndexChanged(sender, e);
                    // An empty parent tooltip means no address, so nothing is queried and the
                    // panels keep their old contents.
                    if (e.Node.Parent.ToolTipText != "")
                    {
                        // These are the same SNMP settings as the unit view, aimed at the parent's
                        // address: v1, port 161, a one-second timeout and no retries.
                        OctetString community = new OctetString("public");
                        AgentParameters param = new AgentParameters(community);
                        param.Version = SnmpVersion.Ver1;
                        IpAddress agent = new IpAddress(e.Node.Parent.ToolTipText);
                        UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);

                        // pduload is local to this branch and starts at zero for each outlet
                        // selection.
                        float pduload = 0.0f;
                        // These resets match the unit view except that the phase-current texts and
                        // the TotalCurrent gauge heights are not reset. They keep their previous
                        // values until assigned below.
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
                        pictureBox10.BackColor = Color.Green;
                        pictureBox11.BackColor = Color.Green;
                        pictureBox12.BackColor = Color.Green;
                        phase1.Visible = true;
                        phase2.Visible = true;
                        phase3.Visible = true;
                        totalCurrent1.Visible = true;
                        totalCurrent2.Visible = true;
                        totalCurrent3.Visible = true;
                        TotalCurrent1image.Visible = true;
                        TotalCurrent2image.Visible = true;
                        TotalCurrent3image.Visible = true;
                        pictureBox10.Visible = true;
                        pictureBox11.Visible = true;
                        pictureBox12.Visible = true;
                        pictureBox11.BackColor = Color.Green;
                        pictureBox12.BackColor = Color.Green;
                        temp1pic.BackColor = Color.Green;
                        temp2pic.BackColor = Color.Green;
                        humiditi1pic.BackColor = Color.Green;
                        humiditi2pic.BackColor = Color.Green;
                        temp1.Height = 90;
                        temp2.Height = 90;
                        Humidity1.Height = 90;
                        Humidity2.Height = 90;
                        this.atsinfoname.Visible = false;
                        this.atsinfo.Visible = false;
                        pictureBox19.Visible = false;
                        label43.Visible = false;
                        // The grid is cleared before the count check, so an unreachable parent
                        // leaves an empty table.
                        DataGridViewRowCollection rows = this.dataGridView1.Rows;
                        rows.Clear();
                        // Proceeds only if the count reply is neither "N/A" nor "iperror". The
                        // same value is requested twice here.
                        if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", e.Node.Parent.ToolTipText) != "N/A" & pduadd(".1.3.6.1.4.1.17420.1.2.5.0", e.Node.Parent.ToolTipText) != "iperror")
                        {




                            // No sccess probe is used in this branch. The check above called
                            // pduadd twice for the same OID, and both calls run because & does not
                            // short-circuit. This direct request throws into the outer catch on a
                            // timeout.
                            Pdu pdu1 = new Pdu(PduType.Get);
                            pdu1.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                            SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu1, (IAgentParameters)param);
                            string xa1 = result.Pdu.VbList[0].Value.ToString();
                            string[] z1 = xa1.Split(',');
                            int pducount = int.Parse(z1[0]);
                            // devicetype1 picks the table layout and the sensor-2 source, as in
                            // the unit view.
                            string devicetype1 = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", e.Node.Parent.ToolTipText);

                            ArrayList ash3devicelist = new System.Collections.ArrayList();
                            // Model fields come from this outlet's own entry (Index+1), while
                            // contact, name and location come from the unit.
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".20.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".18.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".19.0", e.Node.Parent.ToolTipText));
                            // Indices 3-7 match devicemessage 3-7 in the unit view. Only indices
                            // 0-2 come from the outlet's own entry.
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.2.1.1.4.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.2.1.1.5.0", e.Node.Parent.ToolTipText));
                            ash3devicelist.Add(pduadd(".1.3.6.1.2.1.1.6.0", e.Node.Parent.ToolTipText));
                            // Even in the outlet view, the metering table lists every load of the
                            // parent unit, not only the selected outlet.
                            if (devicetype1 != "N/A")
                            {
                                dataGridView1.ColumnCount = 9;
                                dataGridView1.Columns[0].HeaderText = "Load";
                                dataGridView1.Columns[1].HeaderText = "Name";
                                dataGridView1.Columns[2].HeaderText = "CT Number";
                                dataGridView1.Columns[3].HeaderText = "kW";
                                dataGridView1.Columns[4].HeaderText = "kWh";
                                dataGridView1.Columns[5].HeaderText = "V";
                                dataGridView1.Columns[6].HeaderText = "A";
                                dataGridView1.Columns[7].HeaderText = "PF";
                                dataGridView1.Columns[8].HeaderText = "Status";
                                dataGridView1.Columns[0].Width = 20;
                                dataGridView1.Columns[1].Width = 80;
                                dataGridView1.Columns[2].Width = 50;
                                dataGridView1.Columns[3].Width = 50;
                                dataGridView1.Columns[4].Width = 60;
                                dataGridView1.Columns[5].Width = 60;
                                dataGridView1.Columns[6].Width = 40;
                                dataGridView1.Columns[7].Width = 40;
                                dataGridView1.Columns[8].Width = 90;
                                // The count is requested once more and parsed into pducount1,
                                // which only this metering table uses. pducount above still drives
                                // the outlet layout.
                                string[] z2 = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", e.Node.Parent.ToolTipText).Split(',');
                                // int.Parse reads the first comma-separated field, as in the unit
                                // view, and throws on non-numeric text.
                                int pducount1 = int.Parse(z2[0]);
                                ArrayList ash3devicelist3 = new System.Collections.ArrayList();
                                for (int i = 1; i <= pducount1; i++)
                                {
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.2.9." + i, e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.1." + i, e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".5", e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".8", e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".1", e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".2", e.Node.Parent.ToolTipText));
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".4", e.Node.Parent.ToolTipText));
                                }
                                for (int i = 1; i <= pducount1; i++)
                                {
                                    string xx = "Normal";
                                    if (ash3devicelist3[i * 7 - 5].ToString() == "N/A") xx = "N/A";
                                    string[] zz = ash3devicelist3[i * 7 - 6].ToString().Split(' ');
                                    // kW and kWh are scaled as in the unit view.
                                    rows.Add(i.ToString(), ash3devicelist3[i * 7 - 7], Convert.ToInt32(zz[0], 16) + "," + Convert.ToInt32(zz[1], 16) + "," + Convert.ToInt32(zz[2], 16), (float.Parse(ash3devicelist3[i * 7 - 5].ToString()) / 100000f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 4].ToString()) / 1000f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 3].ToString()) / 100f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 2].ToString()) / 100f).ToString(), (float.Parse(ash3devicelist3[i * 7 - 1].ToString()) / 100f).ToString(), xx);
                                }
                                phase1.Visible = false;
                                phase2.Visible = false;
                                phase3.Visible = false;
                                totalCurrent1.Visible = false;
                                totalCurrent2.Visible = false;
                                totalCurrent3.Visible = false;
                                TotalCurrent1image.Visible = false;
                                TotalCurrent2image.Visible = false;
                                TotalCurrent3image.Visible = false;
                                pictureBox10.Visible = false;
                                pictureBox11.Visible = false;
                                pictureBox12.Visible = false;

                            }
                            else
                            {
                                // The outlet layout also rebuilds the full table for the parent
                                // unit, so the selected outlet appears as one row among all the
                                // others.
                                rows.Clear();

                                dataGridView1.ColumnCount = 6;
                                dataGridView1.Columns[0].Width = 50;
                                dataGridView1.Columns[1].Width = 190;
                                dataGridView1.Columns[2].Width = 100;
                                dataGridView1.Columns[3].Width = 50;
                                dataGridView1.Columns[4].Width = 50;
                                dataGridView1.Columns[5].Width = 50;
                                dataGridView1.Columns[0].HeaderText = "ID";
                                dataGridView1.Columns[1].HeaderText = "Name";

                                dataGridView1.Columns[2].HeaderText = "Status";
                                dataGridView1.Columns[3].HeaderText = "C";
                                dataGridView1.Columns[4].HeaderText = "W";
                                dataGridView1.Columns[5].HeaderText = "O";

                                ArrayList ash3devicelist3 = new System.Collections.ArrayList();
                                ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.1.0", e.Node.Parent.ToolTipText));
                                ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.2.0", e.Node.Parent.ToolTipText));
                                ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.3.0", e.Node.Parent.ToolTipText));
                                ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.4.0", e.Node.Parent.ToolTipText));
                                ash3devicelist3.Add(pduadd("1.3.6.1.2.1.1.5.0", e.Node.Parent.ToolTipText));
                                for (int i = 1; i <= pducount; i++)
                                {
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".20.0", e.Node.Parent.ToolTipText));
                                }
                                for (int i = 1; i <= pducount; i++)
                                {
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".15.0", e.Node.Parent.ToolTipText));
                                }
                                for (int i = 1; i <= pducount; i++)
                                {
                                    ash3devicelist3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".16.0", e.Node.Parent.ToolTipText));
                                }
                                // Same comma-separated current list as in the unit view, but fetched through
                                // pduadd2.
                                string[] loadcurrent = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", e.Node.Parent.ToolTipText).Split(',');
                                // This uses the same index scheme as the unit view: for outlet k,
                                // i = k+4, and its W and O values sit pducount and 2*pducount
                                // further on.
                                for (int i = 5; i <= pducount + 4; i++)
                                {
                                    string name = "N/A";
                                    string C = "N/A";
                                    string W = "N/A";
                                    string O = "N/A";
                                    if (loadcurrent[i - 5] != "N/A")
                                    {
                                        C = (float.Parse(loadcurrent[i - 5]) / 10f).ToString();
                                        pduload += float.Parse(loadcurrent[i - 5]) / 10f;
                                    }
                                    else
                                    {
                                        C = loadcurrent[i - 5];
                                    }
                                    if (ash3devicelist3[i].ToString() != "Null")
                                    {
                                        name = ash3devicelist3[i].ToString();
                                    }
                                    if (ash3devicelist3[i + pducount].ToString() != "N/A")
                                    {
                                        W = (float.Parse(ash3devicelist3[i + pducount].ToString()) / 10f).ToString();
                                    }
                                    else
                                    {
                                        W = ash3devicelist3[i + pducount].ToString();
                                    }
                                    if (ash3devicelist3[i + (pducount * 2)].ToString() != "N/A")
                                    {
                                        O = (float.Parse(ash3devicelist3[i + (pducount * 2)].ToString()) / 10f).ToString();
                                    }
                                    else
                                    {
                                        O = ash3devicelist3[i + (pducount * 2)].ToString();
                                    }
                                    // The selected outlet is not marked in the grid; its own
                                    // current appears in the info panel instead.
                                    rows.Add((i - 4).ToString(), name, "Normal", C, W, O);
                                    pduname = ash3devicelist3[4].ToString();
                                }
                            }

                            // devicepower holds the same 28 power values as ash3devicelist in the
                            // unit view, so k, k+10 and k+20 again give phases 1-3.
                            ArrayList devicepower = new System.Collections.ArrayList();
                            for (int i = 1; i <= 28; i++)
                            {
                                devicepower.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + i + ".0", e.Node.Parent.ToolTipText));
                            }

                            // This is the same fixed 14-slot map as in the unit view, and every
                            // index used below depends on this order.
                            ArrayList ash3devicelist2 = new System.Collections.ArrayList();
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", e.Node.Parent.ToolTipText));
                            ash3devicelist2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.Parent.ToolTipText));
                            // These are read for every outlet selection, but they are used only in
                            // the metering layout's sensor-2 branch.
                            string sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", e.Node.Parent.ToolTipText);
                            string sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", e.Node.Parent.ToolTipText);

                            string[] units = { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
                            // This caption list has nine lines, the last being PDU Current for the
                            // selected outlet.
                            deviceinfoname.Text = "Model Name\n\nModelNumber\n\nFirmware Version\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location\n\n PDU Current";
                            // The current for this outlet is taken by its zero-based node Index,
                            // e.g. the second child reads element 1, and is shown as raw/10 amps.
                            string[] sploadss = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", e.Node.Parent.ToolTipText).Split(',');
                            // The extra eighth line matches the "PDU Current" caption added just
                            // above.
                            this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}\n\n{7}", ash3devicelist[1].ToString(), ash3devicelist[2].ToString(), ash3devicelist[3].ToString(), ash3devicelist[4].ToString(), ash3devicelist[6].ToString(), ash3devicelist[5].ToString(), ash3devicelist[7].ToString(), (sploadss[e.Node.Index] != "N/A" ? (float.Parse(sploadss[e.Node.Index]) / 10f).ToString() : "N/A"));
                            // The link label shows the parent's address, since the outlet has no
                            // address of its own.
                            linkLabel1.Text = e.Node.Parent.ToolTipText;
                            // The power text is built as in the unit view, except that the
                            // AccuEnergy line here joins phases 2 and 3 with "/".
                            powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nMainEnergy\n\nAccuEnergy\n\n";
                            for (int i = 1; i <= 5; i++)
                            {
                                string a1 = "N/A";
                                string b1 = "N/A";
                                string c1 = "N/A";
                                // For i=3, devicepower 2, 12 and 22 holding "98", "N/A" and "97"
                                // give the power-factor line "0.98/0.97".
                                if (devicepower[i - 1].ToString() != "N/A")
                                {
                                    a1 = (float.Parse(devicepower[i - 1].ToString()) / 100f).ToString();
                                    powerinfo.Text += a1;
                                }
                                else
                                {
                                    powerinfo.Text += a1;
                                }
                                if (devicepower[i + 9].ToString() != "N/A")
                                {
                                    b1 = (float.Parse(devicepower[i + 9].ToString()) / 100f).ToString();
                                    powerinfo.Text += "/" + b1;
                                }
                                if (devicepower[i + 19].ToString() != "N/A")
                                {
                                    c1 = (float.Parse(devicepower[i + 19].ToString()) / 100f).ToString();
                                    powerinfo.Text += "/" + c1;

                                }
                                powerinfo.Text += string.Format("{0}\n\n", units[i - 1]);
                            }
                            string d1 = "N/A";
                            string e1 = "N/A";
                            string f1 = "N/A";
                            string g1 = "N/A";
                            string h1 = "N/A";
                            string i1 = "N/A";
                            // Main energy comes from slots 5, 15 and 25, scaled by /1000 as in the
                            // unit view.
                            if (devicepower[5].ToString() != "N/A")
                            {
                                d1 = (float.Parse(devicepower[5].ToString()) / 1000f).ToString();
                                powerinfo.Text += d1;
                            }
                            else
                            {
                                powerinfo.Text += d1;
                            }
                            if (devicepower[15].ToString() != "N/A")
                            {
                                e1 = (float.Parse(devicepower[15].ToString()) / 1000f).ToString();
                                powerinfo.Text += "/" + e1;
                            }
                            if (devicepower[25].ToString() != "N/A")
                            {
                                f1 = (float.Parse(devicepower[25].ToString()) / 1000f).ToString();
                                powerinfo.Text += "/" + f1;
                            }
                            powerinfo.Text += string.Format("{0}\n\n", units[5]);
                            if (devicepower[7].ToString() != "N/A")
                            {
                                g1 = (float.Parse(devicepower[7].ToString()) / 1000f).ToString();
                                powerinfo.Text += g1;
                            }
                            else
                            {
                                powerinfo.Text += g1;
                            }
                            // These appends carry a "/" separator, so raw 5000 and 4200 give
                            // "5/4.2 kWz".
                            if (devicepower[17].ToString() != "N/A")
                            {
                                h1 = (float.Parse(devicepower[17].ToString()) / 1000f).ToString();
                                powerinfo.Text += "/" + h1;
                            }
                            if (devicepower[27].ToString() != "N/A")
                            {
                                i1 = (float.Parse(devicepower[27].ToString()) / 1000f).ToString();
                                powerinfo.Text += "/" + i1;
                            }
                            powerinfo.Text += string.Format("{0}\n\n", units[6]);
                            string[] kk = new string[8];
                            for (int i = 0; i <= 7; i++)
                            {
                                kk[i] = "N/A";
                                if (ash3devicelist2[i].ToString() != "N/A")
                                {
                                    kk[i] = (int.Parse(ash3devicelist2[i].ToString()) / 10).ToString();
                                }
                            }
                            // The phase captions get the limit pair in whole amps, so raw 160 and
                            // 200 give "16/20".
                            phase1.Text += string.Format("{0}/{1} \r\n", kk[0], kk[1]);
                            phase2.Text += string.Format("{0}/{1} \r\n", kk[2], kk[3]);
                            phase3.Text += string.Format("{0}/{1} \r\n", kk[4], kk[5]);
                            // Sensor thresholds, warninglimit and overloadlimit are read from the
                            // parent for every outlet selection, as in the unit view.
                            string tempmin1 = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", e.Node.Parent.ToolTipText);
                            string tempmax1 = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", e.Node.Parent.ToolTipText);
                            string humiditymin1 = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", e.Node.Parent.ToolTipText);
                            string humiditymax1 = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", e.Node.Parent.ToolTipText);
                            string tempmin2 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", e.Node.Parent.ToolTipText);
                            string tempmax2 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", e.Node.Parent.ToolTipText);
                            string humiditymin2 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", e.Node.Parent.ToolTipText);
                            string humiditymax2 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", e.Node.Parent.ToolTipText);
                            string warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", e.Node.Parent.ToolTipText);
                            string overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", e.Node.Parent.ToolTipText);
                            label11.Text += string.Format("Temp.1   {0}/{1} \r\n", tempmin1, tempmax1);
                            label12.Text += string.Format("Humidity.1   {0}/{1} \r\n", humiditymin1, humiditymax1);
                            label15.Text += string.Format("Temp.2   {0}/{1} \r\n", tempmin2, tempmax2);
                            label5.Text += string.Format("Humidity.2   {0}/{1} \r\n", humiditymin2, humiditymax2);
                            // Sensor 1 is handled as in the unit view: it counts as present only
                            // when humidity is neither "0" nor "N/A", and its gauges use a
                            // 90-pixel scale.
                            if (ash3devicelist2[12].ToString() != "0" & ash3devicelist2[12].ToString() != "N/A")
                            {
                                temp1pic.BackColor = Color.Green;
                                humiditi1pic.BackColor = Color.Green;
                                // temp1 uses the 90-pixel scale here too, so 30 of a max of 60
                                // gives 45.
                                temp1.Height = 90 - (90 * int.Parse(ash3devicelist2[11].ToString()) / int.Parse(tempmax1));
                                if (float.Parse(ash3devicelist2[11].ToString()) < int.Parse(tempmin1) | float.Parse(ash3devicelist2[11].ToString()) > int.Parse(tempmax1))
                                {
                                    temp1pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                Humidity1.Height = 90 - (90 * int.Parse(ash3devicelist2[12].ToString()) / int.Parse(humiditymax1));
                                if (float.Parse(ash3devicelist2[12].ToString()) < int.Parse(humiditymin1) | float.Parse(ash3devicelist2[12].ToString()) > int.Parse(humiditymax1))
                                {
                                    humiditi1pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                if (isT == "f")
                                {
                                    label13.Text += string.Format("{0}°F \r\n", (int.Parse(ash3devicelist2[11].ToString()) * 9 / 5 + 32).ToString());
                                }
                                else
                                {
                                    label13.Text += string.Format("{0}°C \r\n", ash3devicelist2[11]);
                                }

                                label14.Text = string.Format("{0}%\r\n", ash3devicelist2[12]);
                            }
                            else
                            {
                                temp1.BackColor = Color.LightGray;
                                Humidity1.BackColor = Color.LightGray;
                                label13.Text = "N/A";
                                label14.Text = "N/A";
                            }


                            // The sensor-2 source is chosen as in the unit view: slots 6 and 7 in
                            // the outlet layout, the separate strings in the metering layout.
                            if ((ash3devicelist2[7].ToString() != "0" & ash3devicelist2[7].ToString() != "N/A") & devicetype1 == "N/A")
                            {
                                temp2pic.BackColor = Color.Green;
                                humiditi2pic.BackColor = Color.Green;
                                temp2.Height = 85 - (85 * int.Parse(ash3devicelist2[6].ToString()) / int.Parse(tempmax2));
                                if (float.Parse(ash3devicelist2[6].ToString()) < int.Parse(tempmin2) | float.Parse(ash3devicelist2[6].ToString()) > int.Parse(tempmax2))
                                {
                                    temp2pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                Humidity2.Height = 85 - (85 * int.Parse(ash3devicelist2[7].ToString()) / int.Parse(humiditymax2));
                                if (float.Parse(ash3devicelist2[7].ToString()) < int.Parse(humiditymin2) | float.Parse(ash3devicelist2[7].ToString()) > int.Parse(humiditymax2))
                                {
                                    humiditi2pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                if (isT == "f")
                                {
                                    label6.Text += string.Format("{0}°F \r\n", (int.Parse(ash3devicelist2[6].ToString()) * 9 / 5 + 32).ToString());
                                }
                                else
                                {
                                    label6.Text += string.Format("{0}°C \r\n", ash3devicelist2[6]);
                                }
                                label7.Text = string.Format("{0}%\r\n", ash3devicelist2[7]);

                            }
                            else if (devicetype1 != "N/A")
                            {
                                temp2pic.BackColor = Color.Green;
                                humiditi2pic.BackColor = Color.Green;
                                temp2.Height = 85 - (85 * int.Parse(sensor2temp) / int.Parse(tempmax2));
                                if (float.Parse(sensor2temp) < int.Parse(tempmin2) | float.Parse(sensor2temp) > int.Parse(tempmax2))
                                {
                                    temp2pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                Humidity2.Height = 85 - (85 * int.Parse(sensor2humidity) / int.Parse(humiditymax2));
                                if (float.Parse(sensor2humidity) < int.Parse(humiditymin2) | float.Parse(sensor2humidity) > int.Parse(humiditymax2))
                                {
                                    humiditi2pic.BackColor = Color.Yellow;
                                    num3++;
                                }
                                if (isT == "f")
                                {
                                    label6.Text += string.Format("{0}°F \r\n", (int.Parse(sensor2temp) * 9 / 5 + 32).ToString());
                                }
                                else
                                {
                                    label6.Text += string.Format("{0}°C \r\n", sensor2temp);
                                }
                                label7.Text = string.Format("{0}%\r\n", sensor2humidity);
                            }
                            else
                            {
                                // An absent sensor 2 leaves label6 and label7 empty here, while
                                // the unit view writes "N/A".
                                temp2.BackColor = Color.LightGray;
                                Humidity2.BackColor = Color.LightGray;
                                label6.Text = "";
                                label7.Text = "";
                            }
                            if (ash3devicelist2[8].ToString() != "N/A")
                            {
                                totalCurrent1.Text = (float.Parse(ash3devicelist2[8].ToString()) / 100f).ToString() + " A";
                                // Both phase-1 limits must be present for the three-phase gauge,
                                // as in the unit view.
                                if (kk[0] != "N/A" & kk[1] != "N/A")
                                {
                                    // The gauge math matches the unit view, so raw 1234 against a
                                    // critical limit of 200 gives a height of 33.
                                    TotalCurrent1image.Height = 85 - (85 * int.Parse(ash3devicelist2[8].ToString()) / (int.Parse(ash3devicelist2[1].ToString()) * 10));
                                    // This branch uses >= and compares against the raw limits
                                    // times 10. The unit view uses > against the same limits, so
                                    // the two views disagree only at a reading equal to a limit.
                                    if (int.Parse(ash3devicelist2[8].ToString()) >= int.Parse(ash3devicelist2[0].ToString()) * 10)
                                    {
                                        pictureBox10.BackColor = Color.Yellow;
                                        num3++;
                                        if (int.Parse(ash3devicelist2[8].ToString()) >= int.Parse(ash3devicelist2[1].ToString()) * 10)
                                        {
                                            num4++;
                                            pictureBox10.BackColor = Color.Red;
                                        }
                                    }
                                }
                                else
                                {
                                    // The single-input layout is chosen when the device critical
                                    // limit returns anything other than "N/A". pduadd is called
                                    // again for the limits on each use below.
                                    if (pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText) != "N/A")
                                    {
                                        phase2.Visible = false;
                                        phase3.Visible = false;
                                        totalCurrent2.Visible = false;
                                        totalCurrent3.Visible = false;
                                        TotalCurrent2image.Visible = false;
                                        TotalCurrent3image.Visible = false;
                                        pictureBox11.Visible = false;
                                        pictureBox12.Visible = false;
                                        // The device limits are re-read on each use, so each
                                        // reference is a separate SNMP round trip.
                                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.Parent.ToolTipText)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText)) / 10).ToString());
                                        TotalCurrent1image.Height = 85 - (85 * int.Parse(ash3devicelist2[8].ToString())) / int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText)) / 10;
                                        // Here the warning check uses > against the device limit
                                        // times 10, unlike the >= used for the phase limits just
                                        // above.
                                        if (int.Parse(ash3devicelist2[8].ToString()) > int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.Parent.ToolTipText)) * 10)
                                        {
                                            pictureBox10.BackColor = Color.Yellow;
                                            num3++;
                                            // The critical check parses the reading as float while
                                            // the warning check uses int. For an integer reading
                                            // both give the same result.
                                            if (float.Parse(ash3devicelist2[8].ToString()) > int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.Parent.ToolTipText)) * 10)
                                            {
                                                pictureBox10.BackColor = Color.Red;
                                                num4++;
                                            }
                                        }
                                    }
                                    else if (warninglimit != "N/A")
                                    {
                                        // This is the summed-current display, as in the unit view.
                                        // pduload is non-zero only in the outlet layout.
                                        phase2.Visible = false;
                                        phase3.Visible = false;
                                        totalCurrent2.Visible = false;
                                        totalCurrent3.Visible = false;
                                        TotalCurrent2image.Visible = false;
                                        TotalCurrent3image.Visible = false;
                                        pictureBox11.Visible = false;
                                        pictureBox12.Visible = false;
                                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                                        totalCurrent1.Text = pduload.ToString() + " A";
                                        TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(pduload * 10)) / int.Parse(overloadlimit);
                                        if (pduload * 10 > int.Parse(warninglimit))
                                        {
                                            pictureBox10.BackColor = Color.Yellow;
                                            num3++;
                                            if (pduload * 10 > int.Parse(overloadlimit))
                                            {
                                                pictureBox10.BackColor = Color.Red;
                                                num4++;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (warninglimit != "N/A")
                            {
                                // With no phase-1 current but a warning limit, phase 1 shows
                                // pduload against the outlet-1 limits.
                                phase2.Visible = false;
                                phase3.Visible = false;
                                totalCurrent2.Visible = false;
                                totalCurrent3.Visible = false;
                                TotalCurrent2image.Visible = false;
                                TotalCurrent3image.Visible = false;
                                pictureBox11.Visible = false;
                                pictureBox12.Visible = false;
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                                totalCurrent1.Text = pduload.ToString() + " A";
                                TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(pduload * 10)) / int.Parse(overloadlimit);
                                if (pduload * 10 > int.Parse(warninglimit))
                                {
                                    pictureBox10.BackColor = Color.Yellow;
                                    num3++;
                                    if (pduload * 10 > int.Parse(overloadlimit))
                                    {
                                        num4++;
                                        pictureBox10.BackColor = Color.Red;
                                    }
                                }
                            }
                            else
                            {
                                // With no phase-1 current and no warning limit, phase 1 shows
                                // "N/A", but its gauge height was not reset in this branch and
                                // keeps its previous value.
                                totalCurrent1.Text = "N/A";
                            }



                            // Phases 2 and 3 follow the unit view: raw/10 for display and a direct
                            // comparison with the raw limit slots.
                            if (ash3devicelist2[9].ToString() != "N/A")
                            {

                                totalCurrent2.Text = (float.Parse(ash3devicelist2[9].ToString()) / 10f).ToString() + " A";
                                TotalCurrent2image.Height = 85 - (85 * int.Parse(ash3devicelist2[9].ToString()) / int.Parse(ash3devicelist2[3].ToString()));
                                if (float.Parse(ash3devicelist2[9].ToString()) > int.Parse(ash3devicelist2[2].ToString()))
                                {
                                    pictureBox11.BackColor = Color.Yellow;
                                    num3++;
                                    if (float.Parse(ash3devicelist2[9].ToString()) > int.Parse(ash3devicelist2[3].ToString()))
                                    {
                                        pictureBox11.BackColor = Color.Red;
                                        num4++;
                                    }
                                }
                            }
                            else
                            {
                                totalCurrent2.Text = "N/A";
                            }

                            if (ash3devicelist2[10].ToString() != "N/A")
                            {
                                totalCurrent3.Text = (float.Parse(ash3devicelist2[10].ToString()) / 10f).ToString() + " A";
                                TotalCurrent3image.Height = 85 - (85 * int.Parse(ash3devicelist2[10].ToString()) / int.Parse(ash3devicelist2[5].ToString()));
                                if (float.Parse(ash3devicelist2[10].ToString()) > int.Parse(ash3devicelist2[4].ToString()))
                                {
                                    pictureBox12.BackColor = Color.Yellow;
                                    num3++;
                                    if (float.Parse(ash3devicelist2[10].ToString()) > int.Parse(ash3devicelist2[5].ToString()))
                                    {
                                        pictureBox12.BackColor = Color.Red;
                                        num4++;
                                    }
                                }
                            }
                            else
                            {
                                totalCurrent3.Text = "N/A";
                            }
                            // ATS detection and display match the unit view, using ash3devicelist
                            // in place of devicemessage.
                            string atsinfo2 = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", e.Node.Parent.ToolTipText);
                            if (atsinfo2 != "N/A")
                            {
                                string atsinfo1 = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", e.Node.Parent.ToolTipText);
                                phase2.Visible = false;
                                phase3.Visible = false;
                                totalCurrent2.Visible = false;
                                totalCurrent3.Visible = false;
                                TotalCurrent2image.Visible = false;
                                TotalCurrent3image.Visible = false;
                                pictureBox11.Visible = false;
                                pictureBox12.Visible = false;
                                label43.Visible = true;
                                this.atsinfoname.Visible = true;
                                this.atsinfo.Visible = true;
                                pictureBox19.Visible = true;
                                // Both ATS limits are parsed without an "N/A" check, as in the
                                // unit view.
                                string atsSP1 = pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", e.Node.Parent.ToolTipText);
                                string atsSP2 = pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", e.Node.Parent.ToolTipText);
                                this.deviceinfo.Text = "";
                                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(atsSP1) / 10).ToString(), (int.Parse(atsSP2) / 10).ToString());
                                // atsinfo1 is placed as it is, and the remaining lines follow the
                                // unit view's ATS order.
                                this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
            atsinfo2, atsinfo1, ash3devicelist[3].ToString(), ash3devicelist[4].ToString(), ash3devicelist[6], ash3devicelist[5], ash3devicelist[7]);
                                string aaa = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", e.Node.Parent.ToolTipText);
                                char[] bbb = aaa.ToCharArray();
                                // This is the same third-character test as the unit view; a status
                                // string shorter than three characters throws
                                // IndexOutOfRangeException.
                                if (bbb[2] == '1')
                                {
                                    this.atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                                }
                                else
                                {
                                    this.atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                                }
                            }

                            // mac is taken from the parent unit, so selecting an outlet stores the
                            // same value as selecting its unit.
                            mac = ash3devicelist2[13].ToString();

                            // target is disposed only at the end of this success path, as in the
                            // unit view; any exception above skips this call.
                            target.Dispose();

                            // The alarm totals update only inside the success path. If the count
                            // check fails, the labels keep their earlier values.
                            warninglable.Text = num3.ToString();
                            criticallable.Text = num4.ToString();
                        }





                    }
                }
            }
            catch (Exception e1)
            {
                // Any parse, index or SNMP failure in the handler ends up here, leaving the panels
                // partly filled.
                MessageBox.Show(e1.ToString());
            }

        }
        #endregion
    }
}
