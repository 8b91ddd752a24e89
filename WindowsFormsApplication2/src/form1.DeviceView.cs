/*
 * Builds the right-hand view for whichever node is picked in the device tree, reading live values
 * from the PDUs over SNMP v1 and settings from the local Access file. A group node (level 0)
 * stores groupname, switches to the first tab and calls groupload once for each device listed in
 * the active userinfo rows of that group, or of every group for "All Device". A device node (level
 * 1) or an outlet node (level 2) takes the device IP from the tooltip that pduload sets, then
 * fills the load grid, the device and power text, the sensor and phase gauges and the ATS panel,
 * and adds to the num3 and num4 counters shown in warninglable and criticallable. The form fields
 * level, groupname, deviceid, lv3name, pduname, mac and sccess are written here and keep their
 * values after the handler returns; deviceid is always set before tabControl1_SelectedIndexChanged
 * is called. An exception that reaches the outer catch ends the handler with a message box and
 * leaves the view as far as it had been filled.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using MySql.Data.MySqlClient;
using SnmpSharpNet;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;
using System.ServiceProcess;
using System.Data.Sql;
using System.Management;

namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {
        /// <summary>
        /// Dispatches on the node depth. level is kept as a string, so the three blocks below test
        /// "0", "1" and "2"; a node at any other depth only gets deviceinfo and deviceinfoname
        /// cleared. Every SNMP reading arrives as text, and the code treats "N/A" as a missing
        /// reading, which is why nearly every value is compared with "N/A" before it is parsed and
        /// scaled.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A threadpduinfo that is still running is aborted first, before any label or grid is
            // touched for the newly selected node; a finished or never-started thread is left
            // alone.
            if (threadpduinfo != null && threadpduinfo.IsAlive)
            {
                threadpduinfo.Abort();
            }
            // q carries the temperature unit read from the stmp table for the device and outlet
            // views: "f" turns the sensor labels to Fahrenheit, any other value, including the
            // empty default, keeps Celsius.
            string q ="";
            try
            {
            deviceinfo.Text = "";
            deviceinfoname.Text = "";
            q = "";
            // Depth decides the view: a group root has Level 0, a device under it Level 1, and an
            // outlet node that pduload adds under a device Level 2. The device copies that pduload
            // adds under "All Device" are also Level 1 and carry the same IP tooltip, so they take
            // the same device path.
            level=e.Node.Level.ToString();
            //level 0 pdu
            if (level == "0")
            {
                // The wait cursor covers the database reads and groupload calls of the group
                // branch.
                Cursor.Current = Cursors.WaitCursor;
                // "All Device" is matched by its text; it lists the devices of every group, where
                // any other root lists only the devices of the group whose name is the node text.
                if (e.Node.Text.ToString() == "All Device")
                {
                    // Group views always use tab 0: when the device tab (index 1) is open it is
                    // switched back before the tab handler is called directly below.
                    if (tabControl1.SelectedIndex == 1)
                    {
                        tabControl1.SelectedIndex = 0;
                    }
                    // groupname is set to "All Device" before tabControl1_SelectedIndexChanged
                    // runs, so that call sees the new group and not the one selected before.
                    groupname = "All Device";
                    tabControl1_SelectedIndexChanged(sender, e);
                    e.Node.ContextMenuStrip = contextMenuStrip2;
                    // label19 is reset to 0.0 and dataGridView3 emptied before the groupload calls
                    // below, which run once for every device name found in userinfo.
                    label19.Text = "0.0";
                    dataGridView3.Rows.Clear();
                    label40.Text = e.Node.Text.ToString();
                    // The connection is opened outside the inner try, so an Access file that
                    // cannot be opened goes straight to the outer catch and its full message box.
                    OleDbConnection conn18 = new OleDbConnection();
                    conn18.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    conn18.Open();
                    try
                    {

                        OleDbCommand cmd18 = new OleDbCommand();
                        cmd18.CommandType = CommandType.Text;
                        cmd18.Connection = conn18;
                        // Only userinfo rows whose statu is '1' are read. The devicename column
                        // may hold several names separated by commas; each name gives one
                        // groupload call, in the order written, and a row with an empty column
                        // gives none. For example "A,B" leads to groupload("A") then
                        // groupload("B").
                        cmd18.CommandText = "SELECT devicename FROM userinfo where  statu ='1'";
                        OleDbDataReader dr18 = cmd18.ExecuteReader();
                        DataTable dt18 = new DataTable();
                        int fileCount18 = dr18.FieldCount;
                        for (int i = 0; i < fileCount18; i++)
                        {
                            string columnName18 = dr18.GetName(i);
                            dt18.Columns.Add(columnName18);
                        }
                        // Every matching row is walked, so a device listed in two active rows is
                        // passed to groupload twice.
                        while (dr18.Read())
                        {
                            string[] tmpArr18 = new string[fileCount18];
                            if (dr18[0].ToString() != "")
                            {

                                string[] devicename2 = dr18[0].ToString().Split(',');
                                foreach (string devicename3 in devicename2)
                                {
                                    groupload(devicename3);
                                }
                            }
                        }
                        // Reader, command and connection are closed only when the loop ends
                        // without an exception.
                        dr18.Close();
                        cmd18.Dispose();
                        conn18.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    // The node text is stored as groupname and is also the value the query below
                    // filters on, so the group view and the stored group name always match.
                    groupname =e.Node.Text.ToString();
                    e.Node.ContextMenuStrip = contextMenuStrip2;
                    label19.Text = "0.0";
                    dataGridView3.Rows.Clear();
                    label40.Text = e.Node.Text.ToString();
                    // As in the all-groups branch, the device tab is left for tab 0 before the tab
                    // handler is called, here after groupname has already been set.
                    if (tabControl1.SelectedIndex == 1)
                    {
                        tabControl1.SelectedIndex = 0;
                    }
                    tabControl1_SelectedIndexChanged(sender, e);
                    OleDbConnection conn18 = new OleDbConnection();
                    conn18.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    conn18.Open();
                    try
                    {
                        OleDbCommand cmd18 = new OleDbCommand();
                        cmd18.CommandType = CommandType.Text;
                        cmd18.Connection = conn18;
                        // The group name reaches the query through the placeholder as a parameter
                        // value, so a group name containing quotes is compared as text and never
                        // becomes part of the SQL statement.
                        cmd18.CommandText = "SELECT devicename FROM userinfo where groupname= ? AND statu ='1'";
                        cmd18.Parameters.AddWithValue("@groupname", e.Node.Text.ToString());
                        OleDbDataReader dr18 = cmd18.ExecuteReader();
                        DataTable dt18 = new DataTable();
                        int fileCount18 = dr18.FieldCount;
                        for (int i = 0; i < fileCount18; i++)
                        {
                            string columnName18 = dr18.GetName(i);
                            dt18.Columns.Add(columnName18);
                        }
                        while (dr18.Read())
                        {
                            string[] tmpArr18 = new string[fileCount18];
                            if (dr18[0].ToString() != "")
                            {
                                string[] devicename2 = dr18[0].ToString().Split(',');
                                foreach (string devicename3 in devicename2)
                                {
                                    groupload(devicename3);
                                }
                            }
                        }
                        dr18.Close();
                        cmd18.Dispose();
                        conn18.Close();
                    }
                    catch (Exception ex)
                    {
                        // The "1" prefix tells this group-list error apart from the "No
                        // Temperature" and "3" messages raised by the device and outlet branches.
                        MessageBox.Show("1"+ex.Message);
                    }
                    // Closing again after the catch makes sure the connection is released also
                    // when reading the group list threw before the close inside the try.
                    conn18.Close();
                }
            }
            //level 1设备
            if (level == "1" )
            {
                // The device view first reads the temperature unit, then switches tabs, resets the
                // display and only then queries the device, so a slow or silent device still
                // leaves a cleared view behind.
                Cursor.Current = Cursors.WaitCursor;
                OleDbConnection conn3 = new OleDbConnection();
                conn3.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                conn3.Open();                
                try
                {
                    OleDbCommand cmd3 = new OleDbCommand();
                    cmd3.CommandType = CommandType.Text;
                    cmd3.Connection = conn3;
                    // Every row of stmp overwrites q, so with several rows only the last one read
                    // counts; an empty table leaves q as "" and the sensors show Celsius.
                    cmd3.CommandText = "SELECT temperature FROM stmp";
                    OleDbDataReader dr3 = cmd3.ExecuteReader();
                    DataTable dt3 = new DataTable();
                    int fileCount3 = dr3.FieldCount;
                    for (int i = 0; i < fileCount3; i++)
                    {
                        string columnName3 = dr3.GetName(i);
                        dt3.Columns.Add(columnName3);
                    }
                    while (dr3.Read())
                    {
                        string[] tmpArr3 = new string[fileCount3];
                        q = dr3[0].ToString();
                    }
                    dr3.Close();
                    cmd3.Dispose();
                    conn3.Close();
                }
                catch (Exception ex)
                {
                    // A failed unit lookup only shows a message; the device view is still built,
                    // with q left at "" and Celsius shown.
                    MessageBox.Show("No Temperature "+ex.Message);

                }
                // deviceid is assigned before every direct call to
                // tabControl1_SelectedIndexChanged so each call sees this node's IP: once on the
                // current tab, once more after a switch from tab 0 to the device tab, and once in
                // every case below.
                deviceid = e.Node.ToolTipText;
                tabControl1_SelectedIndexChanged(sender, e);
                // Device nodes get contextMenuStrip1, group nodes contextMenuStrip2 and outlet
                // nodes contextMenuStrip3, so the menu follows the depth of the node last
                // selected.
                e.Node.ContextMenuStrip = contextMenuStrip1;
                if (tabControl1.SelectedIndex == 0)
                {
                    tabControl1.SelectedIndex = 1;
                    deviceid = e.Node.ToolTipText;
                    tabControl1_SelectedIndexChanged(sender, e);
                }
                deviceid = e.Node.ToolTipText;
                tabControl1_SelectedIndexChanged(sender, e);
                // allstotalCurrent sums the outlet currents in amps; only the outlet-layout grid
                // below adds to it, and the device gauge uses it when the phase-1 thresholds are
                // missing.
                float allstotalCurrent = 0;
                // The whole device panel is put back to its neutral state: gray sensor tanks,
                // green lamps, the phase rows and current gauges shown and "N/A", the ATS panel
                // hidden. Heights of 90 and 85 are what the gauge formulas below give for a zero
                // reading, so a gauge that is not recomputed reads as empty.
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
                temp1.Height = 90;
                temp2.Height = 90;
                Humidity1.Height = 90;
                Humidity2.Height = 90;
                phase1.Visible = true;
                phase2.Visible = true;
                phase3.Visible = true;
                totalCurrent1.Visible = true;
                totalCurrent2.Visible = true;
                totalCurrent3.Visible = true;
                TotalCurrent1image.Visible=true;
                TotalCurrent2image.Visible = true;
                TotalCurrent3image.Visible = true;
                pictureBox10.Visible = true;
                pictureBox11.Visible = true;
                pictureBox12.Visible = true;
                atsinfoname.Visible = false;
                atsinfo.Visible = false;
                pictureBox19.Visible=false;
                label43.Visible=false;
                // rows5 is the live row collection of dataGridView1; clearing it here and adding
                // to it later fills the load grid in place.
                DataGridViewRowCollection rows5 = dataGridView1.Rows;
                rows5.Clear();
                //SNMP community name
                OctetString community = new OctetString("public");
                // The request uses SNMP version 1 with the "public" community; the target is the
                // device IP from the node tooltip on port 161 with a 1000 ms timeout and no
                // retries.
                AgentParameters param = new AgentParameters(community);
                param.Version = SnmpVersion.Ver1;
                IpAddress ipAddress = new IpAddress(e.Node.ToolTipText);
                UdpTarget target = new UdpTarget((IPAddress)ipAddress, 161, 1000, 0);
                Pdu pdu = new Pdu(PduType.Get);
                // This single Get of the load-count entry is the reachability test for the whole
                // view: nothing below is read unless it succeeds.
                pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                SnmpV1Packet result = null;
                //send and check
                try
                {
                    // sccess is set to 1 before the request and to 2 when the request throws, so
                    // after the try it tells whether the device answered; the grid and panels are
                    // filled only for 1, while the warning and critical labels further down are
                    // written in either case.
                    sccess = 1;
                    result = (SnmpV1Packet)target.Request(pdu, param);
                }
                catch (Exception ex)
                {

                    sccess = 2;
                }
                if (sccess == 1)
                {
                    // A device that answers the first metering load name (.2.2.9.1, the same entry
                    // pduload checks) gets the nine-column metering grid; one that returns "N/A"
                    // gets the six-column outlet grid. The same value later decides where the
                    // second sensor is read from.
                    string devicetype1 = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", e.Node.ToolTipText);
                    if (devicetype1 != "N/A")
                    {
                        // Metering layout: one row per load with its number, name, CT numbers, kW,
                        // kWh, volts, amps, power factor and a status.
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
                        // The load count is the first field of the comma-separated reading, for
                        // example "8,..." gives 8; a reading that is not a number makes int.Parse
                        // throw into the outer catch.
                        string[] loadnumber = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", e.Node.ToolTipText).Split(',');
                        int load = int.Parse(loadnumber[0]);
                        // load2 holds seven readings per load in a fixed order: name, CT, kW, kWh,
                        // V, A and PF. Load a therefore occupies indices 7a-7 to 7a-1, for example
                        // load 2 uses 7 to 13, and the second loop reads them back by those
                        // offsets.
                        ArrayList load2 = new ArrayList();
                        for (int a = 1; a <= load; a++)
                        {
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.2.9." + a, e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.1." + a, e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".5", e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".8", e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".1", e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".2", e.Node.ToolTipText));
                            load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".4", e.Node.ToolTipText));
                        }
                        for (int a = 1; a <= load; a++)
                        {
                            string statues = "Normal";
                            // The status column defaults to "Normal" and becomes "N/A" only when
                            // this load's kW entry reads "N/A".
                            if (load2[a * 7 - 5].ToString() == "N/A")
                            {
                                statues = "N/A";
                            }
                            // The CT reading is split at spaces and its first three tokens are
                            // read as hexadecimal numbers, so a reading such as "0A 0B 0C" is
                            // shown as "10,11,12".
                            string[] ctnumber = load2[a * 7 - 6].ToString().Split(' ');
                            object[] device = new object[9];
                            device[0] = a.ToString();
                            device[1] = load2[a * 7 - 7];
                            device[2] = Convert.ToInt32(ctnumber[0], 16).ToString() + "," + Convert.ToInt32(ctnumber[1], 16).ToString() + "," + Convert.ToInt32(ctnumber[2], 16).ToString();
                            // Raw integers are scaled per column: kW by 100000, kWh by 1000, V, A
                            // and PF by 100. For example 150000 shows 1.5 kW, 123456 shows 123.456
                            // kWh, 23000 shows 230 V, 512 shows 5.12 A and 98 shows a PF of 0.98.
                            device[3] = (float.Parse(load2[a * 7 - 5].ToString()) / 100000).ToString();
                            device[4] = (float.Parse(load2[a * 7 - 4].ToString()) / 1000).ToString();
                            device[5] = (float.Parse(load2[a * 7 - 3].ToString()) / 100).ToString();
                            device[6] = (float.Parse(load2[a * 7 - 2].ToString()) / 100).ToString();
                            //power factor
                            device[7] = (float.Parse(load2[a * 7 - 1].ToString()) / 100).ToString();
                            device[8] = statues;
                            rows5.Add(device);
                        }
                        // A metering device hides all three phase rows, their current labels,
                        // gauges and lamps; the power text, sensors and ATS panel below are still
                        // filled.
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
                        // Outlet layout: six columns with the outlet number, name, a status that
                        // is always "Normal", the current (C) and two further per-outlet readings
                        // (W and O).
                        rows5.Clear();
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
                        //Load the number of loads on the PDU
                        Pdu pdu2 = new Pdu(PduType.Get);
                        pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                        // The count is fetched again with a direct request on the same target
                        // instead of pduadd, and its first comma field is parsed as in the
                        // metering branch.
                        result = (SnmpV1Packet)target.Request(pdu2, param);
                        string load1 = (((SnmpPacket)result).Pdu.VbList[0].Value).ToString();
                        string[] loadnumber = load1.Split(',');
                        int load = int.Parse(loadnumber[0]);

                        // devicename holds five system readings at indices 0 to 4, then the outlet
                        // names, then the field 15 readings, then the field 16 readings, each
                        // block load entries long. With load 2 the list has 11 entries: names at 5
                        // and 6, field 15 at 7 and 8, field 16 at 9 and 10.
                        ArrayList devicename = new ArrayList();
                        devicename.Add(pduadd("1.3.6.1.2.1.1.1.0", e.Node.ToolTipText));
                        devicename.Add(pduadd("1.3.6.1.2.1.1.2.0", e.Node.ToolTipText));
                        devicename.Add(pduadd("1.3.6.1.2.1.1.3.0", e.Node.ToolTipText));
                        devicename.Add(pduadd("1.3.6.1.2.1.1.4.0", e.Node.ToolTipText));
                        devicename.Add(pduadd("1.3.6.1.2.1.1.5.0", e.Node.ToolTipText));

                        for (int a = 1; a <= load; a++)
                        {
                            devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".20.0", e.Node.ToolTipText));
                        }
                        for (int a = 1; a <= load; a++)
                        {
                            devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".15.0", e.Node.ToolTipText));
                        }
                        for (int a = 1; a <= load; a++)
                        {
                            devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".16.0", e.Node.ToolTipText));
                        }
                        // The outlet currents come as one comma list in tenths of an amp. For
                        // example "123,45,N/A" shows 12.3, 4.5 and N/A, and only the two numbers
                        // add to allstotalCurrent, giving 16.8.
                        string[] loadcurrent = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", e.Node.ToolTipText).Split(',');
                        // a runs from 5 so that devicename[a] is the outlet name, devicename[a +
                        // load] its field 15 reading and devicename[a + 2*load] its field 16
                        // reading, while loadcurrent[a - 5] is its current. With load 2, a = 5
                        // reads names[5], [7], [9] and current[0].
                        for (int a = 5; a <= load + 4; a++)
                        {
                            string name = "N/A";
                            string current = "N/A";
                            string power = "N/A";
                            string other = "N/A";
                            if (loadcurrent[a - 5].ToString() != "N/A")
                            {
                                current = (float.Parse(loadcurrent[a - 5].ToString()) / 10).ToString();
                                allstotalCurrent += float.Parse(loadcurrent[a - 5].ToString()) / 10;
                            }
                            else
                            {
                                current = loadcurrent[a - 5].ToString();
                            }
                            // A name reported as "Null" is shown as "N/A"; any other text, "N/A"
                            // included, is shown as read.
                            if (devicename[a].ToString() != "Null")
                            {
                                name = devicename[a].ToString();
                            }
                            // The W and O columns are divided by 10 like the current, so a reading
                            // of 80 shows 8; "N/A" is copied through unchanged.
                            if (devicename[a + load].ToString() != "N/A")
                            {
                                power = (float.Parse(devicename[a + load].ToString()) / 10).ToString();
                            }
                            else
                            {
                                power = devicename[a + load].ToString();
                            }
                            if (devicename[a + load * 2].ToString() != "N/A")
                            {
                                other = (float.Parse(devicename[a + load * 2].ToString()) / 10).ToString();
                            }
                            else
                            {
                                other = devicename[a + load * 2].ToString();
                            }
                            // The row ID is a - 4, so the first outlet is row 1. pduname is taken
                            // from the fifth system reading, the same value on every pass, and is
                            // set only when the device has at least one outlet.
                            rows5.Add(new string[] { (a - 4).ToString(), name, "Normal", current, power, other });
                            pduname = devicename[4].ToString();
                        }
                    }
                    ArrayList newinfo = new ArrayList();
                    // newinfo collects the device information: entries 1 and 2 are fields 18 and
                    // 19 of the first outlet entry, 3 and 4 the readings .1.2.4.0 and .1.2.3.0,
                    // then three system readings at 5 to 7.
                    newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.20.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.18.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.19.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.2.1.1.4.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.2.1.1.5.0", e.Node.ToolTipText));
                    newinfo.Add(pduadd(".1.3.6.1.2.1.1.6.0", e.Node.ToolTipText));
                    // deviceinfoname holds the row titles and deviceinfo the values line for line.
                    // The doubled blank line in the format skips the IP Address row, which stays
                    // empty here while linkLabel1 shows the IP; entries 6, 5 and 7 fill System
                    // Name, Contact and Location in that order.
                    deviceinfoname.Text = "Model Name\n\nModelNumber\n\nFirmware Version\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location";
                    deviceinfo.Text = String.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
                        newinfo[1].ToString(), newinfo[2].ToString(), newinfo[3].ToString(), newinfo[4].ToString(),
                        newinfo[6].ToString(), newinfo[5].ToString(), newinfo[7].ToString());
                    linkLabel1.Text = e.Node.ToolTipText;
                    // tt1 index map: 0 to 5 are the first and second thresholds of phases 1, 2 and
                    // 3 in pairs; 6 and 7 the second sensor's temperature and humidity; 8, 9 and
                    // 10 the phase 1, 2 and 3 currents; 11 and 12 the first sensor's temperature
                    // and humidity; 13 the value kept in mac.
                    ArrayList tt1 = new ArrayList();
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", e.Node.ToolTipText));
                    tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", e.Node.ToolTipText));
                    ArrayList powervalue = new ArrayList();
                    // powervalue[i] holds entry .1.3.(i+1).0, so phase A uses indices 0 to 9,
                    // phase B 10 to 19 and phase C 20 to 27. Entries 7, 17 and 27 are the same
                    // readings tt1 takes as the phase currents.
                    for (int a = 1; a <= 28; a++)
                    {
                        powervalue.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + a + ".0", e.Node.ToolTipText));
                    }
                    // units lines up with the rows of powerinfoname: indices 0 to 4 for the five
                    // rows of the loop below, 5 for MainEnergy and 6 for AccuEnergy.
                    string[] units = new string[] { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
                    powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nMainEnergy\n\nAccuEnergy\n\n";
                    // Each row shows phase A, then B and C only where they answered, all divided
                    // by 100. For example A = 23010, B = 23100 and C = "N/A" give "230.1/231 V"; a
                    // missing phase A is written as "N/A" so every row starts with a value.
                    for (int a = 1; a <= 5; a++)
                    {
                        string phasea = "N/A";
                        string phaseb = "N/A";
                        string phasec = "N/A";
                        if (powervalue[a - 1].ToString() != "N/A")
                        {
                            phasea = (float.Parse(powervalue[a - 1].ToString()) / 100).ToString();
                            powerinfo.Text += phasea;
                        }
                        else
                        {
                            powerinfo.Text += phasea;
                        }
                        if (powervalue[a + 9].ToString() != "N/A")
                        {
                            phaseb = (float.Parse(powervalue[a + 9].ToString()) / 100).ToString();
                            powerinfo.Text += "/" + phaseb;
                        }
                        if (powervalue[a + 19].ToString() != "N/A")
                        {
                            phasec = (float.Parse(powervalue[a + 19].ToString()) / 100).ToString();
                            powerinfo.Text += "/" + phasec;
                        }
                        powerinfo.Text += units[a - 1] + "\n\n";
                    }
                    string mainenergya = "N/A";
                    string mainenergyb = "N/A";
                    string mainenergyc = "N/A";
                    string accuenergya = "N/A";
                    string accuenergyb = "N/A";
                    string accuenergyc = "N/A";
                    // Energies are divided by 1000 and use the sixth and eighth reading of each
                    // phase block, so a raw 123456 shows 123.456; as above, only phase A is
                    // written when missing.
                    if (powervalue[5].ToString() != "N/A")
                    {
                        mainenergya = (float.Parse(powervalue[5].ToString()) / 1000).ToString();
                        powerinfo.Text += mainenergya;
                    }
                    else
                    {
                        powerinfo.Text += mainenergya;
                    }
                    if (powervalue[15].ToString() != "N/A")
                    {
                        mainenergyb = (float.Parse(powervalue[15].ToString()) / 1000).ToString();
                        powerinfo.Text += "/" + mainenergyb;
                    }
                    if (powervalue[25].ToString() != "N/A")
                    {
                        mainenergyc = (float.Parse(powervalue[25].ToString()) / 1000).ToString();
                        powerinfo.Text += "/" + mainenergyc;
                    }
                    powerinfo.Text += units[5] + "\n\n";
                    if (powervalue[7].ToString() != "N/A")
                    {
                        accuenergya = (float.Parse(powervalue[7].ToString()) / 1000).ToString();
                        powerinfo.Text += accuenergya;
                    }
                    else
                    {
                        powerinfo.Text += accuenergya;
                    }
                    if (powervalue[17].ToString() != "N/A")
                    {
                        accuenergyb = (float.Parse(powervalue[17].ToString()) / 1000).ToString();
                        powerinfo.Text += "/" + accuenergyb;
                    }
                    if (powervalue[27].ToString() != "N/A")
                    {
                        accuenergyc = (float.Parse(powervalue[27].ToString()) / 1000).ToString();
                        powerinfo.Text += "/" + accuenergyc;
                    }
                    powerinfo.Text += units[6] + "\n\n";
                    // The thresholds are shown in whole amps: each raw value in tenths is divided
                    // with integer division, so 165 shows as 16. Entries that are "N/A" stay "N/A"
                    // in the text.
                    string[] pducurrent = new string[8];
                    for (int a = 0; a <= 7; a++)
                    {
                        pducurrent[a] = "N/A";
                        if (tt1[a].ToString() != "N/A")
                        {
                            pducurrent[a] = (int.Parse(tt1[a].ToString()) / 10).ToString();
                        }
                    }
                    // The values are appended to the reset titles, so a phase with thresholds 100
                    // and 160 reads "Phase 1    10/16".
                    phase1.Text += String.Format("{0}/{1} \r\n", pducurrent[0], pducurrent[1]);
                    phase2.Text += String.Format("{0}/{1} \r\n", pducurrent[2], pducurrent[3]);
                    phase3.Text += String.Format("{0}/{1} \r\n", pducurrent[4], pducurrent[5]);
                    // The low and high limits of both sensors are read raw and shown as low/high
                    // next to each sensor; the same raw values drive the gauge heights and range
                    // checks below.
                    string templowrang = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", e.Node.ToolTipText);
                    string tempuprange = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", e.Node.ToolTipText);
                    string humiditylowrang = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", e.Node.ToolTipText);
                    string humidityuprange = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", e.Node.ToolTipText);
                    string templowrang1 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", e.Node.ToolTipText);
                    string tempuprange1 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", e.Node.ToolTipText);
                    string humiditylowrang1 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", e.Node.ToolTipText);
                    string humidityuprange1 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", e.Node.ToolTipText);
                    // The field 15 and 16 readings of the first outlet entry serve as device
                    // limits in tenths, used for the device current row whenever the phase-1
                    // thresholds are missing.
                    string warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", e.Node.ToolTipText);
                    string overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", e.Node.ToolTipText);
                    // The second sensor as read on metering devices, from the entries without the
                    // trailing ".0".
                    string sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", e.Node.ToolTipText);
                    string sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", e.Node.ToolTipText);
                    label11.Text += String.Format("Temp.1   {0}/{1} \r\n", templowrang, tempuprange);
                    label12.Text += String.Format("Humidity.1   {0}/{1} \r\n", humiditylowrang, humidityuprange);
                    label15.Text += String.Format("Temp.2   {0}/{1} \r\n", templowrang1, tempuprange1);
                    label5.Text += String.Format("Humidity.2   {0}/{1} \r\n", humiditylowrang1, humidityuprange1);
                    // The first sensor counts as present when its humidity reads neither "0" nor
                    // "N/A"; otherwise both of its labels show N/A and its tanks turn gray.
                    if (tt1[12].ToString() != "0" & tt1[12].ToString() != "N/A")
                    {
                        temp1pic.BackColor = Color.Green;
                        humiditi1pic.BackColor = Color.Green;
                        // Gauge height falls as the reading grows: with 30 degrees and a high
                        // limit of 60, 90 - 2700 / 60 gives 45, half of the empty height. The sums
                        // are integer arithmetic, evaluated left to right.
                        temp1.Height = 90 - 90 * int.Parse(tt1[11].ToString()) / int.Parse(tempuprange);
                        // A reading below the low limit or above the high limit turns the lamp
                        // yellow and adds one to num3; temperature and humidity are checked
                        // separately, so one sensor can add two warnings.
                        if (float.Parse(tt1[11].ToString()) < int.Parse(templowrang) | float.Parse(tt1[11].ToString()) > int.Parse(tempuprange))
                        {
                            temp1pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        Humidity1.Height = 90 - 90 * int.Parse(tt1[12].ToString()) / int.Parse(humidityuprange);
                        if (float.Parse(tt1[12].ToString()) < int.Parse(humiditylowrang) | float.Parse(tt1[12].ToString()) > int.Parse(humidityuprange))
                        {
                            humiditi1pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        // The Fahrenheit value uses integer arithmetic: 25 gives 25*9/5+32 = 77,
                        // and 26 gives 234/5 = 46, plus 32 = 78, the fraction being dropped. In
                        // Celsius the raw reading is shown as it came.
                        if (q == "f")
                        {
                            label13.Text += String.Format("{0}°F \r\n", (int.Parse(tt1[11].ToString()) * 9 / 5 + 32).ToString());
                        }
                        else
                        {
                            label13.Text += String.Format("{0}°C \r\n", tt1[11]);
                        }
                        label14.Text = String.Format("{0}%\r\n", tt1[12]);
                    }
                    else
                    {
                        temp1.BackColor = Color.LightGray;
                        Humidity1.BackColor = Color.LightGray;
                        label13.Text = "N/A";
                        label14.Text = "N/A";
                    }
                    // The second sensor is read from tt1 only on outlet-layout devices. Metering
                    // devices use the separate sensor2temp/sensor2humidity readings in the next branch.
                    if (tt1[7].ToString() != "0" & tt1[7].ToString() != "N/A" & devicetype1 == "N/A")
                    {
                        temp2pic.BackColor = Color.Green;
                        humiditi2pic.BackColor = Color.Green;
                        // Same height and range rules as the first sensor, on a scale of 85
                        // instead of 90.
                        temp2.Height = 85 - 85 * int.Parse(tt1[6].ToString()) / int.Parse(tempuprange1);
                        if (float.Parse(tt1[6].ToString()) < int.Parse(templowrang1) | float.Parse(tt1[6].ToString()) > int.Parse(tempuprange1))
                        {
                            temp2pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        Humidity2.Height = 85 - 85 * int.Parse(tt1[7].ToString()) / int.Parse(humidityuprange1);
                        if (float.Parse(tt1[7].ToString()) < int.Parse(humiditylowrang1) | float.Parse(tt1[7].ToString()) > int.Parse(humidityuprange1))
                        {
                            humiditi2pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        if (q == "f")
                        {
                            label6.Text += String.Format("{0}°F \r\n", (int.Parse(tt1[6].ToString()) * 9 / 5 + 32).ToString());
                        }
                        else
                        {
                            label6.Text += String.Format("{0}°C \r\n", tt1[6]);
                        }
                        label7.Text = String.Format("{0}%\r\n", tt1[7]);
                    }
                    else if (devicetype1 != "N/A")
                    {
                        temp2pic.BackColor = Color.Green;
                        humiditi2pic.BackColor = Color.Green;
                        // Metering devices take the second sensor from the separate sensor2temp and
                        // sensor2humidity readings, which must be integers for the height and Fahrenheit
                        // math.
                        temp2.Height = 85 - 85 * int.Parse(sensor2temp) / int.Parse(tempuprange1);
                        if (float.Parse(sensor2temp) < int.Parse(templowrang1) | float.Parse(sensor2temp) > int.Parse(tempuprange1))
                        {
                            temp2pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        Humidity2.Height = 85 - 85 * int.Parse(sensor2humidity) / int.Parse(humidityuprange1);
                        if (float.Parse(sensor2humidity) < int.Parse(humiditylowrang1) | float.Parse(sensor2humidity) > int.Parse(humidityuprange1))
                        {
                            humiditi2pic.BackColor = Color.Yellow;
                            num3++;
                        }
                        if (q == "f")
                        {
                            label6.Text += String.Format("{0}°F \r\n", (int.Parse(sensor2temp) * 9 / 5 + 32).ToString());
                        }
                        else
                        {
                            label6.Text += String.Format("{0}°C \r\n", sensor2temp);
                        }
                        label7.Text = String.Format("{0}%\r\n", sensor2humidity);
                    }
                    else
                    {
                        temp2.BackColor = Color.LightGray;
                        Humidity2.BackColor = Color.LightGray;
                        label6.Text = "N/A";
                        label7.Text = "N/A";
                    }
                    //main line
                    if (tt1[8].ToString() != "N/A")
                    {
                        totalCurrent1.Text = (float.Parse(tt1[8].ToString()) / 100).ToString() + " A";
                        if (pducurrent[0] != "N/A" & pducurrent[1] != "N/A")
                        {
                            // Current thresholds work the same way as the sensors: past the first
                            // value the indicator turns yellow and one warning is counted. Past
                            // the second it turns red and one critical is counted as well, so a
                            // red reading adds to both counters. The thresholds are in tenths, so
                            // they are taken times 10 to match the reading in hundredths.
                            TotalCurrent1image.Height = 85 - 85 * int.Parse(tt1[8].ToString()) / (int.Parse(tt1[1].ToString()) * 10);
                            // Worked case with current 1250, first threshold 100 and second 160:
                            // the height is 85 - 106250/1600 = 85 - 66 = 19, and 1250 is above
                            // 1000 but not above 1600, so the lamp turns yellow and only num3
                            // grows.
                            if (float.Parse(tt1[8].ToString()) > int.Parse(tt1[0].ToString()) * 10)
                            {
                                pictureBox10.BackColor = Color.Yellow;
                                num3++;
                                if (float.Parse(tt1[8].ToString()) > int.Parse(tt1[1].ToString()) * 10)
                                {
                                    pictureBox10.BackColor = Color.Red;
                                    num4++;
                                }
                            }
                        }
                        else
                        {
                            //ATS
                            string nominalcurrent1 = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", e.Node.ToolTipText);
                            string nominalcurrent2 = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", e.Node.ToolTipText);

                            // Without phase thresholds a device answering the second nominal value
                            // is treated as an ATS: only the phase-1 row stays visible, retitled
                            // "Device" with both nominal values in whole amps, for example 100 and
                            // 160 giving "Device 10/16".
                            if (nominalcurrent2 != "N/A")
                            {
                                phase2.Visible = false;
                                phase3.Visible = false;
                                totalCurrent2.Visible = false;
                                totalCurrent3.Visible = false;
                                TotalCurrent2image.Visible = false;
                                TotalCurrent3image.Visible = false;
                                pictureBox11.Visible = false;
                                pictureBox12.Visible = false;

                                phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(nominalcurrent1) / 10).ToString(), (int.Parse(nominalcurrent2) / 10).ToString());
                                // Evaluated left to right as (85 * current / nominal2) / 10, which
                                // for positive integers equals dividing by nominal2 * 10: 1250
                                // with 160 gives 664, then 66, so the height is 19.
                                TotalCurrent1image.Height = 85 - 85 * int.Parse(tt1[8].ToString()) / int.Parse(nominalcurrent2) / 10;
                                // The same two-step check as the phase-1 thresholds, with the
                                // nominal values in tenths taken times 10 to match the current in
                                // hundredths.
                                if (int.Parse(tt1[8].ToString()) > int.Parse(nominalcurrent1) * 10)
                                {

                                    pictureBox10.BackColor = Color.Yellow;
                                    num3++;
                                    if (int.Parse(tt1[8].ToString()) > int.Parse(nominalcurrent2) * 10)
                                    {
                                        pictureBox10.BackColor = Color.Red;
                                        num4++;
                                    }
                                }
                            }
                            else if (warninglimit != "N/A")
                            {
                                // Without nominal values but with outlet limits, the row switches
                                // to the summed outlet current, which only the outlet-layout grid
                                // fills; on a metering device it stays 0.
                                phase2.Visible = false;
                                phase3.Visible = false;
                                totalCurrent2.Visible = false;
                                totalCurrent3.Visible = false;
                                TotalCurrent2image.Visible = false;
                                TotalCurrent3image.Visible = false;
                                pictureBox11.Visible = false;
                                pictureBox12.Visible = false;

                                phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                                totalCurrent1.Text = allstotalCurrent.ToString() + " A";
                                // The sum is scaled back to tenths and rounded to an int.
                                TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(allstotalCurrent * 10) / int.Parse(overloadlimit);
                                // Worked case: outlets summing 16.8 A give 168 tenths; with a
                                // warning limit of 120 and an overload limit of 200 the height is
                                // 85 - 14280/200 = 85 - 71 = 14, the lamp turns yellow and num3
                                // grows, but not num4.
                                if (allstotalCurrent * 10 > int.Parse(warninglimit))
                                {
                                    pictureBox10.BackColor = Color.Yellow;
                                    num3++;
                                    if (allstotalCurrent * 10 > int.Parse(overloadlimit))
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
                        // No phase-1 current at all but outlet limits present: the device row is
                        // built from the outlet sum in the same way as in the branch above.
                        phase2.Visible = false;
                        phase3.Visible = false;
                        totalCurrent2.Visible = false;
                        totalCurrent3.Visible = false;
                        TotalCurrent2image.Visible = false;
                        TotalCurrent3image.Visible = false;
                        pictureBox11.Visible = false;
                        pictureBox12.Visible = false;
                        phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                        totalCurrent1.Text = allstotalCurrent.ToString() + " A";
                        TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(allstotalCurrent * 10) / int.Parse(overloadlimit);
                        if (allstotalCurrent * 10 > int.Parse(warninglimit))
                        {
                            pictureBox10.BackColor = Color.Yellow;
                            num3++;
                            if (allstotalCurrent * 10 > int.Parse(overloadlimit))
                            {
                                num4++;
                                pictureBox10.BackColor = Color.Red;
                            }
                        }

                    }
                    else
                    {
                        // With neither a phase-1 current nor outlet limits the row only shows
                        // "N/A", and its gauge and lamp keep their reset state.
                        totalCurrent1.Text = "N/A";
                    }

                    // phase 2
                    if (tt1[9].ToString() != "N/A")
                    {
                        // Phase 2 and 3 currents are in tenths. For example, 123 shows 12.3 A.
                        // They are compared raw against the raw thresholds, also in tenths.
                        totalCurrent2.Text = (float.Parse(tt1[9].ToString()) / 10).ToString() + " A";
                        // The phase 2 and 3 gauges divide by the raw critical threshold. An "N/A"
                        // threshold there throws.
                        TotalCurrent2image.Height = 85 - 85 * int.Parse(tt1[9].ToString()) / int.Parse(tt1[3].ToString());
                        // Worked case for phase 2: a current of 123 (12.3 A) with thresholds 100
                        // and 160 is above the first but not the second, so pictureBox11 turns
                        // yellow and num3 grows by one.
                        if (float.Parse(tt1[9].ToString()) > int.Parse(tt1[2].ToString()))
                        {

                            pictureBox11.BackColor = Color.Yellow;
                            num3++;
                            if (float.Parse(tt1[9].ToString()) > int.Parse(tt1[3].ToString()))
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

                    // phase 3
                    if (tt1[10].ToString() != "N/A")
                    {
                        // Phase 3 follows the phase 2 rules exactly, using thresholds 4 and 5 of
                        // tt1 and pictureBox12.
                        totalCurrent3.Text = (float.Parse(tt1[10].ToString()) / 10).ToString() + " A";
                        TotalCurrent3image.Height = 85 - 85 * int.Parse(tt1[10].ToString()) / int.Parse(tt1[5].ToString());
                        if (float.Parse(tt1[10].ToString()) > int.Parse(tt1[4].ToString()))
                        {
                            pictureBox12.BackColor = Color.Yellow;
                            num3++;
                            if (float.Parse(tt1[10].ToString()) > int.Parse(tt1[5].ToString()))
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

                    //ATS
                    string atsmodel = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", e.Node.ToolTipText);
                    // A device answering the ATS model entry switches the panel to its ATS form:
                    // phases 2 and 3 are hidden, the ATS lamp and labels appear, the Device row
                    // uses the two ATS limits in whole amps, and the model name and number replace
                    // the first two rows of deviceinfo. This runs after the phase checks, so it
                    // overrides what they wrote.
                    if (atsmodel != "N/A")
                    {
                        string atsmodelnumber = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", e.Node.ToolTipText);
                        phase2.Visible = false;
                        phase3.Visible = false;
                        totalCurrent2.Visible = false;
                        totalCurrent3.Visible = false;
                        TotalCurrent2image.Visible = false;
                        TotalCurrent3image.Visible = false;
                        pictureBox11.Visible = false;
                        pictureBox12.Visible = false;
                        label43.Visible = true;
                        atsinfoname.Visible = true;
                        atsinfo.Visible = true;
                        pictureBox19.Visible = true;
                        deviceinfo.Text = "";
                        phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", e.Node.ToolTipText)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", e.Node.ToolTipText)) / 10).ToString());
                        deviceinfo.Text = String.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
                            atsmodel, atsmodelnumber.ToString(), newinfo[3].ToString(), newinfo[4].ToString(),
                            newinfo[6], newinfo[5], newinfo[7]);
                        string atsstatus = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", e.Node.ToolTipText);
                        char[] atsstate = atsstatus.ToCharArray();
                        // The third character of the status string picks the side shown as active:
                        // '1' shows ATS-A active and ATS-B on standby, anything else the reverse.
                        // A status of fewer than three characters throws into the outer catch.
                        if (atsstate[2] == '1')
                        {
                            atsinfo.Text = String.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                        }
                        else
                        {
                            atsinfo.Text = String.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                        }
                    }
                    // mac keeps the same reading that fills the MAC Address row of deviceinfo.
                    mac = tt1[13].ToString();
                    ((UdpTransport)target).Dispose();
                }
                // Both counters are written even when the device did not answer. This handler only
                // adds to num3 and num4 and never resets them, so the labels show totals carried
                // over from earlier selections unless other code resets the fields.
                warninglable.Text = num3.ToString();
                criticallable.Text = num4.ToString();
            }
            //level 2 load
            if (level == "2")
            {
                // The outlet view repeats the device view for the parent device, adding the
                // selected outlet's fields; the unit is read from stmp the same way, with failures
                // shown after a "3" prefix.
                Cursor.Current = Cursors.WaitCursor;
                OleDbConnection conn3 = new OleDbConnection();
                conn3.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                conn3.Open();
                try
                {
                    OleDbCommand cmd3 = new OleDbCommand();
                    cmd3.CommandType = CommandType.Text;
                    cmd3.Connection = conn3;
                    cmd3.CommandText = "SELECT temperature FROM stmp";
                    OleDbDataReader dr3 = cmd3.ExecuteReader();
                    DataTable dt3 = new DataTable();
                    int fileCount3 = dr3.FieldCount;
                    for (int i = 0; i < fileCount3; i++)
                    {
                        string columnName3 = dr3.GetName(i);
                        dt3.Columns.Add(columnName3);
                    }
                    while (dr3.Read())
                    {
                        string[] tmpArr3 = new string[fileCount3];
                        q = dr3[0].ToString();
                    }
                    dr3.Close();
                    cmd3.Dispose();
                    conn3.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("3" + ex.Message);
                }
                // lv3name keeps the outlet node's text, and deviceid is set to the parent device's
                // IP, because outlet nodes carry no tooltip of their own.
                lv3name = e.Node.Text;
                e.Node.ContextMenuStrip = contextMenuStrip3;
                deviceid = e.Node.Parent.ToolTipText;
                // The device tab is shown for outlets as for devices, and the tab handler is
                // called once with the parent IP in deviceid.
                if (tabControl1.SelectedIndex == 0)
                {
                    tabControl1.SelectedIndex = 1;
                }
                tabControl1_SelectedIndexChanged(sender, e);
                // An empty parent tooltip skips everything below, so the view, gauges and counter
                // labels keep whatever they showed before.
                if (e.Node.Parent.ToolTipText != "")
                {
                    string parentip = e.Node.Parent.ToolTipText;
                    //SNMP community name
                    OctetString community = new OctetString("public");
                    AgentParameters param = new AgentParameters(community);
                    param.Version = SnmpVersion.Ver1;
                    IpAddress ipAddress = new IpAddress(parentip);
                    // Same SNMP settings as the device view; here no probe request is sent, the
                    // load-count check below stands in for it.
                    UdpTarget target = new UdpTarget((IPAddress)ipAddress, 161, 1000, 0);
                    // The reset matches the device view except that the current texts and current
                    // gauge heights keep their previous values until the branches below set them.
                    float allstotalCurrent = 0;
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
                    atsinfoname.Visible = false;
                    atsinfo.Visible = false;
                    pictureBox19.Visible = false;
                    label43.Visible = false;
                    DataGridViewRowCollection rows5 = dataGridView1.Rows;
                    rows5.Clear();
                    // The view is built only when the load count reads neither "N/A" nor
                    // "iperror"; both tests call pduadd, since & evaluates both sides.
                    if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", parentip) != "N/A" & pduadd(".1.3.6.1.4.1.17420.1.2.5.0", parentip) != "iperror")
                    {
                        //Load the number of loads on the PDU
                        Pdu pdu = new Pdu(PduType.Get);
                        pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                        // The count is read once more by a direct request, and its first comma
                        // field gives load, which the outlet-layout grid uses below.
                        SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                        string load1 = (((SnmpPacket)result).Pdu.VbList[0].Value).ToString();
                        string[] loadnumber = load1.Split(',');
                        int load = int.Parse(loadnumber[0]);
                        string devicetype1 = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", parentip);
                        ArrayList newinfo = new ArrayList();
                        // pduload adds outlet nodes in order from 1 to the count, so Index 0 is
                        // outlet 1 and Index + 1 addresses the selected outlet's entry. Its fields
                        // 18 and 19 fill the Model Name and ModelNumber rows here, where the
                        // device view uses the first outlet's entry.
                        newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".20.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".18.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + (e.Node.Index + 1).ToString() + ".19.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.2.1.1.4.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.2.1.1.5.0", parentip));
                        newinfo.Add(pduadd(".1.3.6.1.2.1.1.6.0", parentip));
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
                            // The metering grid is rebuilt from its own reading of the count into
                            // loads, using the same seven-reading layout and scaling as the device
                            // view.
                            string[] loadcount = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", parentip).Split(',');
                            int loads = int.Parse(loadcount[0]);
                            ArrayList load2 = new ArrayList();
                            for (int a = 1; a <= loads; a++)
                            {
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.2.9." + a, parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.1." + a, parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".5", parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".8", parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".1", parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".2", parentip));
                                load2.Add(pduadd(".1.3.6.1.4.1.17420.2.3." + a + ".4", parentip));
                            }
                            for (int a = 1; a <= loads; a++)
                            {
                                string statues = "Normal";
                                if (load2[a * 7 - 5].ToString() == "N/A")
                                {
                                    statues = "N/A";
                                }
                                string[] ctnumber = load2[a * 7 - 6].ToString().Split(' ');
                                object[] device = new object[9];
                                device[0] = a.ToString();
                                device[1] = load2[a * 7 - 7];
                                device[2] = Convert.ToInt32(ctnumber[0], 16).ToString() + "," + Convert.ToInt32(ctnumber[1], 16).ToString() + "," + Convert.ToInt32(ctnumber[2], 16).ToString();
                                // kW and kWh are scaled as in the device view: raw/100000 and
                                // raw/1000.
                                device[3] = (float.Parse(load2[a * 7 - 5].ToString()) / 100000).ToString();
                                device[4] = (float.Parse(load2[a * 7 - 4].ToString()) / 1000).ToString();
                                device[5] = (float.Parse(load2[a * 7 - 3].ToString()) / 100).ToString();
                                device[6] = (float.Parse(load2[a * 7 - 2].ToString()) / 100).ToString();
                                //power factor
                                device[7] = (float.Parse(load2[a * 7 - 1].ToString()) / 100).ToString();
                                device[8] = statues;
                                rows5.Add(device);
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
                            // The outlet grid uses the same devicename layout and index offsets as
                            // the device view, with load from the direct request above.
                            rows5.Clear();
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
                            ArrayList devicename = new ArrayList();
                            devicename.Add(pduadd("1.3.6.1.2.1.1.1.0", parentip));
                            devicename.Add(pduadd("1.3.6.1.2.1.1.2.0", parentip));
                            devicename.Add(pduadd("1.3.6.1.2.1.1.3.0", parentip));
                            devicename.Add(pduadd("1.3.6.1.2.1.1.4.0", parentip));
                            devicename.Add(pduadd("1.3.6.1.2.1.1.5.0", parentip));
                            for (int a = 1; a <= load; a++)
                            {
                                devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".20.0", parentip));
                            }
                            for (int a = 1; a <= load; a++)
                            {
                                devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".15.0", parentip));
                            }
                            for (int a = 1; a <= load; a++)
                            {
                                devicename.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + a + ".16.0", parentip));
                            }
                            // The current list here comes from pduadd2, not pduadd, and is split
                            // on commas in the same way.
                            string[] loadcurrent = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", parentip).Split(',');
                            for (int a = 5; a <= load + 4; a++)
                            {
                                string name = "N/A";
                                string current = "N/A";
                                string power = "N/A";
                                string other = "N/A";
                                if (loadcurrent[a - 5].ToString() != "N/A")
                                {
                                    current = (float.Parse(loadcurrent[a - 5].ToString()) / 10).ToString();
                                    allstotalCurrent += float.Parse(loadcurrent[a - 5].ToString()) / 10;
                                }
                                else
                                {
                                    current = loadcurrent[a - 5].ToString();
                                }
                                if (devicename[a].ToString() != "Null")
                                {
                                    name = devicename[a].ToString();
                                }
                                if (devicename[a + load].ToString() != "N/A")
                                {
                                    power = (float.Parse(devicename[a + load].ToString()) / 10).ToString();
                                }
                                else
                                {
                                    power = devicename[a + load].ToString();
                                }
                                if (devicename[a + load * 2].ToString() != "N/A")
                                {
                                    other = (float.Parse(devicename[a + load * 2].ToString()) / 10).ToString();
                                }
                                else
                                {
                                    other = devicename[a + load * 2].ToString();
                                }
                                rows5.Add(new string[] { (a - 4).ToString(), name, "Normal", current, power, other });
                                pduname = devicename[4].ToString();
                            }
                        }
                        ArrayList powervalue = new ArrayList();
                        for (int a = 1; a <= 28; a++)
                        {
                            powervalue.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + a + ".0", parentip));
                        }
                        ArrayList tt1 = new ArrayList();
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", parentip));
                        tt1.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", parentip));
                        string sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", parentip);
                        string sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", parentip);
                        string[] units = new string[] { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
                        // The outlet view adds a "PDU Current" row: the selected outlet's entry of
                        // the current list divided by 10, so with "52,18" and Index 1 it shows
                        // 1.8, or "N/A" when that entry reads "N/A".
                        deviceinfoname.Text = "Model Name\n\nModelNumber\n\nFirmware Version\n\nIP Address\n\nMAC Address\n\nSystem Name       \n\nSystem Contact       \n\nSystem Location\n\n PDU Current";
                        string[] loadcurrents = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", parentip).Split(',');
                        deviceinfo.Text = String.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}\n\n{7}",
                            newinfo[1].ToString(), newinfo[2].ToString(), newinfo[3].ToString(), newinfo[4].ToString(),
                            newinfo[6].ToString(), newinfo[5].ToString(), newinfo[7].ToString(),
                            (loadcurrents[e.Node.Index] != "N/A" ? (float.Parse(loadcurrents[e.Node.Index]) / 10).ToString() : "N/A"));
                        // linkLabel1 shows the parent device's IP, since the outlet has none of
                        // its own.
                        linkLabel1.Text = parentip;
                        powerinfoname.Text = "Voltage\n\nFrequency\n\nPowerFactor\n\nActivePower\n\nApparentPower\n\nMainEnergy\n\nAccuEnergy\n\n";
                        // The power rows, energies, threshold text and sensor limits are built
                        // exactly as in the device view, from the parent device's readings.
                        for (int a = 1; a <= 5; a++)
                        {
                            string phasea = "N/A";
                            string phaseb = "N/A";
                            string phasec = "N/A";
                            if (powervalue[a - 1].ToString() != "N/A")
                            {
                                phasea = (float.Parse(powervalue[a - 1].ToString()) / 100).ToString();
                                powerinfo.Text += phasea;
                            }
                            else
                            {
                                powerinfo.Text += phasea;
                            }
                            if (powervalue[a + 9].ToString() != "N/A")
                            {
                                phaseb = (float.Parse(powervalue[a + 9].ToString()) / 100).ToString();
                                powerinfo.Text += "/" + phaseb;
                            }
                            if (powervalue[a + 19].ToString() != "N/A")
                            {
                                phasec = (float.Parse(powervalue[a + 19].ToString()) / 100).ToString();
                                powerinfo.Text += "/" + phasec;
                            }
                            powerinfo.Text += units[a - 1] + "\n\n";
                        }
                        string mainenergya = "N/A";
                        string mainenergyb = "N/A";
                        string mainenergyc = "N/A";
                        string accuenergya = "N/A";
                        string accuenergyb = "N/A";
                        string accuenergyc = "N/A";
                        if (powervalue[5].ToString() != "N/A")
                        {
                            mainenergya = (float.Parse(powervalue[5].ToString()) / 1000).ToString();
                            powerinfo.Text += mainenergya;
                        }
                        else
                        {
                            powerinfo.Text += mainenergya;
                        }
                        if (powervalue[15].ToString() != "N/A")
                        {
                            mainenergyb = (float.Parse(powervalue[15].ToString()) / 1000).ToString();
                            powerinfo.Text += "/" + mainenergyb;
                        }
                        if (powervalue[25].ToString() != "N/A")
                        {
                            mainenergyc = (float.Parse(powervalue[25].ToString()) / 1000).ToString();
                            powerinfo.Text += "/" + mainenergyc;
                        }
                        powerinfo.Text += units[5] + "\n\n";
                        if (powervalue[7].ToString() != "N/A")
                        {
                            accuenergya = (float.Parse(powervalue[7].ToString()) / 1000).ToString();
                            powerinfo.Text += accuenergya;
                        }
                        else
                        {
                            powerinfo.Text += accuenergya;
                        }
                        if (powervalue[17].ToString() != "N/A")
                        {
                            accuenergyb = (float.Parse(powervalue[17].ToString()) / 1000).ToString();
                            powerinfo.Text += "/" + accuenergyb;
                        }
                        if (powervalue[27].ToString() != "N/A")
                        {
                            accuenergyc = (float.Parse(powervalue[27].ToString()) / 1000).ToString();
                            powerinfo.Text += "/" + accuenergyc;
                        }
                        powerinfo.Text += units[6] + "\n\n";
                        string[] pducurrent = new string[8];
                        for (int a = 0; a <= 7; a++)
                        {
                            pducurrent[a] = "N/A";
                            if (tt1[a].ToString() != "N/A")
                            {
                                pducurrent[a] = (int.Parse(tt1[a].ToString()) / 10).ToString();
                            }
                        }
                        phase1.Text += String.Format("{0}/{1} \r\n", pducurrent[0], pducurrent[1]);
                        phase2.Text += String.Format("{0}/{1} \r\n", pducurrent[2], pducurrent[3]);
                        phase3.Text += String.Format("{0}/{1} \r\n", pducurrent[4], pducurrent[5]);
                        string templowrang = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", parentip);
                        string tempuprange = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", parentip);
                        string humiditylowrang = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", parentip);
                        string humidityuprange = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", parentip);
                        string templowrang1 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", parentip);
                        string tempuprange1 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", parentip);
                        string humiditylowrang1 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", parentip);
                        string humidityuprange1 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", parentip);
                        string warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", parentip);
                        string overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", parentip);
                        label11.Text += String.Format("Temp.1   {0}/{1} \r\n", templowrang, tempuprange);
                        label12.Text += String.Format("Humidity.1   {0}/{1} \r\n", humiditylowrang, humidityuprange);
                        label15.Text += String.Format("Temp.2   {0}/{1} \r\n", templowrang1, tempuprange1);
                        label5.Text += String.Format("Humidity.2   {0}/{1} \r\n", humiditylowrang1, humidityuprange1);
                        // Sensor handling repeats the device view, with the same presence test on
                        // the humidity reading and the same Fahrenheit arithmetic.
                        if (tt1[12].ToString() != "0" & tt1[12].ToString() != "N/A")
                        {
                            temp1pic.BackColor = Color.Green;
                            humiditi1pic.BackColor = Color.Green;
                            temp1.Height = 90 - 90 * int.Parse(tt1[11].ToString()) / int.Parse(tempuprange);
                            if (float.Parse(tt1[11].ToString()) < int.Parse(templowrang) | float.Parse(tt1[11].ToString()) > int.Parse(tempuprange))
                            {
                                temp1pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            Humidity1.Height = 90 - 90 * int.Parse(tt1[12].ToString()) / int.Parse(humidityuprange);
                            if (float.Parse(tt1[12].ToString()) < int.Parse(humiditylowrang) | float.Parse(tt1[12].ToString()) > int.Parse(humidityuprange))
                            {
                                humiditi1pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            if (q == "f")
                            {
                                label13.Text += String.Format("{0}°F \r\n", (int.Parse(tt1[11].ToString()) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                label13.Text += String.Format("{0}°C \r\n", tt1[11]);
                            }
                            label14.Text = String.Format("{0}%\r\n", tt1[12]);
                        }
                        else
                        {
                            temp1.BackColor = Color.LightGray;
                            Humidity1.BackColor = Color.LightGray;
                            label13.Text = "N/A";
                            label14.Text = "N/A";
                        }
                        if (tt1[7].ToString() != "0" & tt1[7].ToString() != "N/A" & devicetype1 == "N/A")
                        {
                            temp2pic.BackColor = Color.Green;
                            humiditi2pic.BackColor = Color.Green;
                            temp2.Height = 85 - 85 * int.Parse(tt1[6].ToString()) / int.Parse(tempuprange1);
                            if (float.Parse(tt1[6].ToString()) < int.Parse(templowrang1) | float.Parse(tt1[6].ToString()) > int.Parse(tempuprange1))
                            {
                                temp2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            Humidity2.Height = 85 - 85 * int.Parse(tt1[7].ToString()) / int.Parse(humidityuprange1);
                            if (float.Parse(tt1[7].ToString()) < int.Parse(humiditylowrang1) | float.Parse(tt1[7].ToString()) > int.Parse(humidityuprange1))
                            {
                                humiditi2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            if (q == "f")
                            {
                                label6.Text += String.Format("{0}°F \r\n", (int.Parse(tt1[6].ToString()) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                label6.Text += String.Format("{0}°C \r\n", tt1[6]);
                            }
                            label7.Text = String.Format("{0}%\r\n", tt1[7]);
                        }
                        else if (devicetype1 != "N/A")
                        {
                            temp2pic.BackColor = Color.Green;
                            humiditi2pic.BackColor = Color.Green;
                            temp2.Height = 85 - 85 * int.Parse(sensor2temp) / int.Parse(tempuprange1);
                            if (float.Parse(sensor2temp) < int.Parse(templowrang1) | float.Parse(sensor2temp) > int.Parse(tempuprange1))
                            {
                                temp2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            Humidity2.Height = 85 - 85 * int.Parse(sensor2humidity) / int.Parse(humidityuprange1);
                            if (float.Parse(sensor2humidity) < int.Parse(humiditylowrang1) | float.Parse(sensor2humidity) > int.Parse(humidityuprange1))
                            {
                                humiditi2pic.BackColor = Color.Yellow;
                                num3++;
                            }
                            if (q == "f")
                            {
                                label6.Text += String.Format("{0}°F \r\n", (int.Parse(sensor2temp) * 9 / 5 + 32).ToString());
                            }
                            else
                            {
                                label6.Text += String.Format("{0}°C \r\n", sensor2temp);
                            }
                            label7.Text = String.Format("{0}%\r\n", sensor2humidity);
                        }
                        else
                        {
                            temp2.BackColor = Color.LightGray;
                            Humidity2.BackColor = Color.LightGray;
                            // Here a missing second sensor leaves its labels empty, where the
                            // device view writes "N/A".
                            label6.Text = "";
                            label7.Text = "";
                        }
                        //main line
                        if (tt1[8].ToString() != "N/A")
                        {
                            totalCurrent1.Text = (float.Parse(tt1[8].ToString()) / 100).ToString() + " A";
                            if (pducurrent[0] != "N/A" & pducurrent[1] != "N/A")
                            {
                                TotalCurrent1image.Height = 85 - 85 * int.Parse(tt1[8].ToString()) / (int.Parse(tt1[1].ToString()) * 10);
                                // The tests here are "not below", so a current equal to the
                                // threshold already counts: 1000 against a threshold of 100 turns
                                // the lamp yellow here, while the device view needs more than
                                // 1000.
                                if (!(int.Parse(tt1[8].ToString()) < int.Parse(tt1[0].ToString()) * 10))
                                {
                                    pictureBox10.BackColor = Color.Yellow;
                                    num3++;
                                    if (!(int.Parse(tt1[8].ToString()) < int.Parse(tt1[1].ToString()) * 10))
                                    {
                                        num4++;
                                        pictureBox10.BackColor = Color.Red;
                                    }
                                }
                            }
                            else
                            {
                                //ATS
                                if (pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", parentip) != "N/A")
                                {
                                    phase2.Visible = false;
                                    phase3.Visible = false;
                                    totalCurrent2.Visible = false;
                                    totalCurrent3.Visible = false;
                                    TotalCurrent2image.Visible = false;
                                    TotalCurrent3image.Visible = false;
                                    pictureBox11.Visible = false;
                                    pictureBox12.Visible = false;
                                    phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", parentip)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", parentip)) / 10).ToString());
                                    TotalCurrent1image.Height = 85 - 85 * int.Parse(tt1[8].ToString()) / int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", parentip)) / 10;
                                    if (int.Parse(tt1[8].ToString()) > int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", parentip)) * 10)
                                    {
                                        pictureBox10.BackColor = Color.Yellow;
                                        num3++;
                                        if (float.Parse(tt1[8].ToString()) > int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", parentip)) * 10)
                                        {
                                            pictureBox10.BackColor = Color.Red;
                                            num4++;
                                        }
                                    }
                                }
                                else if (warninglimit != "N/A")
                                {
                                    phase2.Visible = false;
                                    phase3.Visible = false;
                                    totalCurrent2.Visible = false;
                                    totalCurrent3.Visible = false;
                                    TotalCurrent2image.Visible = false;
                                    TotalCurrent3image.Visible = false;
                                    pictureBox11.Visible = false;
                                    pictureBox12.Visible = false;
                                    phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                                    totalCurrent1.Text = allstotalCurrent.ToString() + " A";
                                    TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(allstotalCurrent * 10) / int.Parse(overloadlimit);
                                    if (allstotalCurrent * 10 > int.Parse(warninglimit))
                                    {
                                        pictureBox10.BackColor = Color.Yellow;
                                        num3++;
                                        if (allstotalCurrent * 10 > int.Parse(overloadlimit))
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
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                            totalCurrent1.Text = allstotalCurrent.ToString() + " A";
                            TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(allstotalCurrent * 10) / int.Parse(overloadlimit);
                            if (allstotalCurrent * 10 > int.Parse(warninglimit))
                            {
                                pictureBox10.BackColor = Color.Yellow;
                                num3++;
                                if (allstotalCurrent * 10 > int.Parse(overloadlimit))
                                {
                                    num4++;
                                    pictureBox10.BackColor = Color.Red;
                                }
                            }
                        }
                        else
                        {
                            totalCurrent1.Text = "N/A";
                        }
                        // phase 2
                        if (tt1[9].ToString() != "N/A")
                        {
                            totalCurrent2.Text = (float.Parse(tt1[9].ToString()) / 10).ToString() + " A";
                            TotalCurrent2image.Height = 85 - 85 * int.Parse(tt1[9].ToString()) / int.Parse(tt1[3].ToString());
                            if (float.Parse(tt1[9].ToString()) > int.Parse(tt1[2].ToString()))
                            {
                                pictureBox11.BackColor = Color.Yellow;
                                num3++;
                                if (float.Parse(tt1[9].ToString()) > int.Parse(tt1[3].ToString()))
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
                        // phase 3
                        if (tt1[10].ToString() != "N/A")
                        {
                            totalCurrent3.Text = (float.Parse(tt1[10].ToString()) / 10).ToString() + " A";
                            TotalCurrent3image.Height = 85 - 85 * int.Parse(tt1[10].ToString()) / int.Parse(tt1[5].ToString());
                            if (float.Parse(tt1[10].ToString()) > int.Parse(tt1[4].ToString()))
                            {
                                pictureBox12.BackColor = Color.Yellow;
                                num3++;
                                if (float.Parse(tt1[10].ToString()) > int.Parse(tt1[5].ToString()))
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
                        //ATS
                        string atsmodel = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", parentip);
                        // The ATS panel overrides the phase display and the device text as in the
                        // device view; the same three-character rule on the status string picks
                        // the active side.
                        if (atsmodel != "N/A")
                        {
                            string atsmodelnumber = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", parentip);
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            label43.Visible = true;
                            atsinfoname.Visible = true;
                            atsinfo.Visible = true;
                            pictureBox19.Visible = true;
                            deviceinfo.Text = "";
                            phase1.Text = String.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", parentip)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", parentip)) / 10).ToString());
                            deviceinfo.Text = String.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
                                atsmodel, atsmodelnumber, newinfo[3].ToString(), newinfo[4].ToString(),
                                newinfo[6].ToString(), newinfo[5].ToString(), newinfo[7].ToString());
                            string atsstatus = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", parentip);
                            char[] atsstate = atsstatus.ToCharArray();
                            if (atsstate[2] == '1')
                            {
                                atsinfo.Text = String.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                            }
                            else
                            {
                                atsinfo.Text = String.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                            }
                        }
                        // mac and the counter labels are written only when the outlet view was
                        // actually built.
                        mac = tt1[13].ToString();
                        ((UdpTransport)target).Dispose();
                        warninglable.Text = num3.ToString();
                        criticallable.Text = num4.ToString();
                    }
                }
            }
            }
            catch(Exception ex)
            {
                // Any exception from the database, SNMP or a parse ends the handler here, showing
                // the full exception text; the panels keep whatever was filled before the failing
                // step.
                MessageBox.Show(ex.ToString());
            }
        }
    }

}
