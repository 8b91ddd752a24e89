/*
 * Refreshes Form3's display for one device at the address passed in. It reads a temperature-unit
 * flag from a local Jet database file, probes the device once over SNMP v1 and, if the probe
 * answers, reads many values through pduadd and writes them, scaled, into dataGridView1, labels,
 * gauge heights and status colours. Whether a status value comes back as "N/A" picks one of two
 * layouts: one fills a per-unit grid column and hides the phase controls, the other fills per-port
 * currents and sums them into ampere. Values are first gathered into positional lists (vList,
 * vList2, vList3, vList4), so later blocks depend on their index layout and on pduPhase. The
 * method sets deviceid, sccess, pduname and mac, reads level and the selected tree node, adds to
 * num3 and num4 for each yellow and red alarm, and ends with the ATS block, which overrides text
 * written before it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using SnmpSharpNet;
using System.Net;
using System.Data.OleDb;
using System.Data;
using System.Management;

namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {
        //get single PDU info
        private void pduinfothread(object o)
        {   Control.CheckForIllegalCrossThreadCalls = false;
            // The argument's text is the device address: it is handed to IpAddress as the SNMP
            // agent and to every pduadd call below.
            string n = o.ToString();
            // t holds the temperature unit. It starts as "c", and only the exact value "f" later
            // switches readings to Fahrenheit, so any other stored value, or a failed query,
            // leaves them in Celsius.
            string t = "c";
            //create database connection calss
            OleDbConnection objConn = new OleDbConnection();
            //set the file path of conncetion
            objConn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            //open connection
            objConn.Open();
            OleDbCommand objCommand;
            OleDbDataReader objDataReader;
            DataTable dataTable;
            int fieldCount;
            string[] fieldNames;
            // Only the query steps sit in this try; the connection was opened before it, so an
            // error while opening is not absorbed by the empty catch and leaves the method.
            try
            {
                objCommand = new OleDbCommand();
                //assign command type，SQL class command
                objCommand.CommandType = CommandType.Text;
                //assign connection
                objCommand.Connection = objConn;
                // Only the first column of stmp is used. If the query returns several rows, the
                // loop below keeps the last row's value; with no rows t stays "c".
                objCommand.CommandText = "SELECT temperature FROM stmp";
                //excute
                objDataReader = objCommand.ExecuteReader();
                //new dataTable
                dataTable = new DataTable();
                //get the number of columns in results
                fieldCount = objDataReader.FieldCount;
                //get the table field from database
                for (int i = 0; i < fieldCount; i++)
                {
                    //get the field name
                    string temp = objDataReader.GetName(i);
                    dataTable.Columns.Add(temp);
                }
                //read the temperature unit
                while (objDataReader.Read())
                {
                    fieldNames = new string[fieldCount];
                    t = objDataReader[0].ToString();
                }
                //close database connection
                objDataReader.Close();
                objCommand.Dispose();
                // Reader, command and connection are released here only when every step succeeded;
                // the unit in t is the only result that leaves this block.
                objConn.Close();
            }
            catch (Exception)
            {
            }
            // deviceid is a field of the form rather than a local, so the address set here is
            // still on the form after the call returns.
            deviceid=n;
            float ampere = 0;
            // These labels are cleared first, and the phase captions set back to their names,
            // because later code appends to them with +=. Without this, values would pile up
            // across refreshes.
            label13.Text = "";
            label14.Text = "";
            label6.Text = "";
            label7.Text = "";
            label11.Text = "";
            label12.Text = "";
            label15.Text = "";
            label5.Text = "";
            powerinfo.Text = "";
            phase1.Text = "Phase 1    ";
            phase2.Text = "Phase 2    ";
            phase3.Text = "Phase 3    ";
            //PDU connection check
            OctetString community = new OctetString("public");
                    // The probe uses SNMP version 1 with community "public"; the same param and
                    // target are reused for the direct request in the per-port layout below.
                    AgentParameters param = new AgentParameters(community);
                    param.Version = SnmpVersion.Ver1;
                    IpAddress agent = new IpAddress(deviceid);
                    // Port 161 is the standard SNMP agent port; the request waits 1000 ms and the
                    // 0 means no retries, so a silent device fails on its first timeout.
                    UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                    //PDU request
                    Pdu pdu = new Pdu(PduType.Get);
                    pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                    SnmpV1Packet result;
                    //request protection
                    try{
                    // sccess is set to 1 before the request and to 2 if it throws, so afterwards
                    // it reflects only this probe. Everything below runs only when it is 1; on 2
                    // the labels keep the empty text set above.
                    sccess = 1;
                    result = (SnmpV1Packet)target.Request(pdu, param);                        
                    }
                    catch(Exception)
                    {
                        sccess = 2;
                    }
                    
          if(sccess==1)
          {
            //get PDU detail 
            var pdustatus = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid);
            // pdustatus picks the layout. Any answer other than "N/A" fills column 6 of the grid
            // per unit and hides the three-phase controls. "N/A" runs the per-port layout in the
            // else branch, which is the only place ampere is added to.
            if (pdustatus != "N/A")
            {
                var portNumber = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", deviceid);
                var portnum = portNumber.Split(',');
                // Only the first comma-separated field is the count; with a count of 3, grid rows
                // 0 to 2 are written, so the grid must already hold that many rows.
                int pduCount = int.Parse(portnum[0]);                    
                ArrayList vList = new ArrayList();
                for (int i = 1; i <= pduCount; i++)
                {
                    // Each value is in hundredths: a reading of 1234 is written as 12.34. Row i-1
                    // maps unit 1 to row 0.
                    dataGridView1.Rows[i - 1].Cells[6].Value = (float.Parse(pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".2", deviceid)) / 100).ToString();
                }
                // This method never sets these phase and gauge controls visible again, so a later
                // call does not bring them back.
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
            else {
                Pdu pdu2 = new Pdu(PduType.Get);
                pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                result = (SnmpV1Packet)target.Request(pdu2, param);
            // The per-port layout requests the count directly through the target instead of
            // through pduadd. The first variable binding's value is a comma list whose first field
            // is the count.
            var portId = ((SnmpPacket)result).Pdu.VbList[0].Value.ToString();
                var portcount = portId.Split(',');
                //pdu number
                int vbCount = int.Parse(portcount[0]);
                //get port name, count, current
                ArrayList vList = new ArrayList();
                // vList is addressed by position. Indexes 0 to 4 hold these five system values,
                // then come vbCount port names, then vbCount values from the .15 column, then
                // vbCount values from the .16 column.
                vList.Add(pduadd("1.3.6.1.2.1.1.1.0", deviceid));//0
                vList.Add(pduadd("1.3.6.1.2.1.1.2.0", deviceid));
                vList.Add(pduadd("1.3.6.1.2.1.1.3.0", deviceid));
                vList.Add(pduadd("1.3.6.1.2.1.1.4.0", deviceid));
                vList.Add(pduadd("1.3.6.1.2.1.1.5.0", deviceid));
                //get port count
                var portnumber = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", deviceid);
                // port holds one comma-separated current per port, in tenths and indexed from 0;
                // it must have at least vbCount entries for the loop below.
                var port = portnumber.Split(',');

                // With vbCount 2, names sit at 5 and 6, .15 values at 7 and 8 and .16 values at 9
                // and 10, which the loop below reaches as i, i+vbCount and i+2*vbCount.
                for (int i = 1; i <= vbCount; i++)
                {
                    vList.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".20.0", deviceid));
                }

                for (int i = 1; i <= vbCount; i++)
                {
                    vList.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".15.0", deviceid));
                }

                for (int i = 1; i <= vbCount; i++)
                {
                    vList.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + i + ".16.0", deviceid));
                }

                // i starts at 5 to skip the system values in vList, and i-5 is the 0-based port
                // index for both the port array and the grid row. A port entry of 56 becomes 5.6
                // in column 3 and adds 5.6 to ampere; "N/A" is shown as is and adds nothing.
                for (int i = 5; i <= (vbCount + 4); i++)
                {
                    string name = "N/A", c = "N/A", c1 = "N/A", c2 = "N/A";
                    if (port[i - 5].ToString() != "N/A")
                    {
                        c = ((float.Parse(port[i - 5].ToString())) / 10).ToString();
                        // ampere sums every port that reported a value. It becomes the device
                        // total only in the fallback paths below that use warninglimit/overloadlimit.
                        ampere += ((float.Parse(port[i - 5].ToString())) / 10);
                    }
                    else
                    {
                        c = port[i - 5].ToString();
                    }
                    if (vList[i].ToString() != "Null")
                    {
                        name = vList[i].ToString();
                    }
                    if (vList[i + vbCount].ToString() != "N/A")
                    {
                        c1 = ((float.Parse(vList[i + vbCount].ToString())) / 10).ToString();
                    }
                    else
                    {
                        c1 = vList[i + vbCount].ToString();
                    }
                    if (vList[i + vbCount * 2].ToString() != "N/A")
                    {
                        c2 = ((float.Parse(vList[i + vbCount * 2].ToString())) / 10).ToString();
                    }
                    else
                    {
                        c2 = vList[i + vbCount * 2].ToString();
                    }
                    //assign value dataGridview
                    dataGridView1.Rows[i - 5].Cells[3].Value = c;
                    // pduname gets the same fifth system value on every pass, so after the loop it
                    // holds vList[4] when vbCount is at least 1; with a count of 0 it is left as
                    // it was.
                    pduname = vList[4].ToString();
                }
            }
            //the total current of PDU
            ArrayList vList2 = new ArrayList();
            // vList2 is filled in both layouts because the level "2" text and the ATS text below
            // both read entries 3 to 7 from it.
            vList2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.20.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.18.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.19.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.2.1.1.4.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.2.1.1.5.0", deviceid));
            vList2.Add(pduadd(".1.3.6.1.2.1.1.6.0", deviceid));
            if (level == "2")
            {
                // This reading goes through pduadd2, not pduadd. Its comma list is indexed by
                // treeView1.SelectedNode.Index, so a node must be selected or SelectedNode is null
                // and the access throws.
                var portIsget = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", deviceid);
                var portget = portIsget.Split(',');
                // The entry shown is picked by the index of the selected tree node, so that index
                // must be within the comma list. Values are in tenths: 56 shows as 5.6; "N/A" shows
                // as is.
                deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\nN/A\n\nN/A\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}\n\n{7}", vList2[1].ToString(), vList2[2].ToString(), vList2[3].ToString(), vList2[4].ToString(), vList2[6].ToString(), vList2[5].ToString(), vList2[7].ToString(), portget[treeView1.SelectedNode.Index] != "N/A" ? (float.Parse(portget[treeView1.SelectedNode.Index]) / 10).ToString() : "N/A");
            }
            //get pdu detail information
            ArrayList vList3 = new ArrayList();
            // vList3 is read by position. Entries 0 to 5 become the three threshold pairs in
            // pduPhase, 6 and 7 the second sensor's temperature and humidity, 8 to 10 the three
            // phase currents, 11 and 12 the first sensor's temperature and humidity, and 13 the
            // value stored in mac.
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", deviceid));
            vList3.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", deviceid));
            //read PDU power
            ArrayList vList4 = new ArrayList();
            // vList4 holds 28 readings from consecutive sub-ids 1 to 28, so sub-id n sits at index
            // n-1; the code below reads it in three groups spaced 10 apart.
            for (int i = 1; i <= 28; i++)
            {
                vList4.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + i + ".0", deviceid));
            }
            // units goes with the output lines: entries 0 to 4 serve the five lines of the loop,
            // and 5 and 6 the two thousandths lines after it. Entry 2 is empty, so the third line
            // has no unit.
            var units = new String[] { " V", " Hz", "", " W", " VA", " kWz", " kWz" };
            // Each pass writes one line from indexes i-1, i+9 and i+19, all in hundredths. For i=1
            // these are indexes 0, 10 and 20: values 22050, 22100 and "N/A" give "220.5/221 V". A
            // missing first value prints "N/A"; the other two are simply left out.
            for (int i = 1; i <= 5; i++)
            {
                string v = "N/A", p = "N/A", p2 = "N/A";
                if (vList4[i - 1].ToString() != "N/A")
                {
                    v = ((float.Parse(vList4[i - 1].ToString())) / 100).ToString();
                    powerinfo.Text += v;
                }
                else
                {
                    powerinfo.Text += v;
                }
                if (vList4[i + 9].ToString() != "N/A")
                {
                    p = ((float.Parse(vList4[i + 9].ToString())) / 100).ToString();
                    powerinfo.Text += ("/" + p);
                }
                if (vList4[i + 19].ToString() != "N/A")
                {
                    p2 = ((float.Parse(vList4[i + 19].ToString())) / 100).ToString();
                    powerinfo.Text += ("/" + p2);
                }
                powerinfo.Text += (units[i - 1] + "\n\n");
            }
            var powerInKWh = "N/A";
            var powerInKWh1 = "N/A";
            var powerInKWh2 = "N/A";
            var t1 = "N/A";
            var t2 = "N/A";
            var t3 = "N/A";
            // These two lines use thousandths instead: indexes 5, 15 and 25 form one line and 7,
            // 17 and 27 the next, so 12345 shows as 12.345.
            if (vList4[5].ToString() != "N/A")
            {
                powerInKWh = ((float.Parse(vList4[5].ToString()) / 1000)).ToString();
                powerinfo.Text += powerInKWh;
            }
            else
            {
                powerinfo.Text += powerInKWh;
            }
            if (vList4[15].ToString() != "N/A")
            {
                powerInKWh1 = ((float.Parse(vList4[15].ToString()) / 1000)).ToString();
                powerinfo.Text += ("/" + powerInKWh1);
            }
            if (vList4[25].ToString() != "N/A")
            {
                powerInKWh2 = ((float.Parse(vList4[25].ToString()) / 1000)).ToString();
                powerinfo.Text += ("/" + powerInKWh2);
            }
            powerinfo.Text += units[5] + "\n\n";
            // The same rule as the line above applies: the first of the three is always printed,
            // as "N/A" if missing, and each present one follows after a slash.
            if (vList4[7].ToString() != "N/A")
            {
                t1 = ((float.Parse(vList4[7].ToString()) / 1000)).ToString();
                powerinfo.Text += t1;
            }
            else
            {
                powerinfo.Text += t1;
            }
            if (vList4[17].ToString() != "N/A")
            {
                t2 = ((float.Parse(vList4[17].ToString()) / 1000)).ToString();
                powerinfo.Text += ("/" + t2);
            }
            if (vList4[27].ToString() != "N/A")
            {
                t3 = ((float.Parse(vList4[27].ToString()) / 1000)).ToString();
                powerinfo.Text += ("/" + t3);
            }
            powerinfo.Text += units[6] + "\n\n";
            // pduPhase holds thresholds truncated to whole units by integer division: a raw 165
            // becomes 16, so later checks that multiply back by 10 or 100 compare with 160 or
            // 1600, not 165. Every entry 0 to 7 that is not "N/A" must parse as an int.
            var pduPhase = new String[8];
            for (int i = 0; i <= 7; i++)
            {
                pduPhase[i] = "N/A";
                if (vList3[i].ToString() != "N/A")
                {
                    pduPhase[i] = ((int.Parse(vList3[i].ToString()) / 10)).ToString();
                }
            }
            // In each pair, the first value is the limit that turns the phase box yellow in the
            // current checks below, and the second the limit that turns it red.
            phase1.Text += string.Format("{0}/{1} \r\n", pduPhase[0], pduPhase[1]);
            phase2.Text += string.Format("{0}/{1} \r\n", pduPhase[2], pduPhase[3]);
            phase3.Text += string.Format("{0}/{1} \r\n", pduPhase[4], pduPhase[5]);
            //read threshold
            var tmpL = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", deviceid);
            var tmpH = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", deviceid);
            var humidityL = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", deviceid);
            var humidityH = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", deviceid);
            var tmpL2 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", deviceid);
            var tmpH2 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", deviceid);
            var humidityL2 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", deviceid);
            var humidityH2 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", deviceid);
            // warninglimit and overloadlimit are in tenths, like the port currents. They drive the
            // device-wide current display when no per-phase limits are known.
            var warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", deviceid);
            var overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", deviceid);
            var sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", deviceid);
            var sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", deviceid);
            label11.Text += string.Format("Temp.1   {0}/{1} \r\n", tmpL, tmpH);
            label12.Text += string.Format("Humidity.1   {0}/{1} \r\n", humidityL, humidityH);
            label15.Text += string.Format("Temp.2   {0}/{1} \r\n", tmpL2, tmpH2);
            label5.Text += string.Format("Humidity.2   {0}/{1} \r\n", humidityL2, humidityH2);
            // Sensor 1 counts as present when its humidity reading is neither "0" nor "N/A"; the
            // temperature itself is not tested. Both sides of the single & are always evaluated,
            // and both are plain string comparisons.
            if (vList3[12].ToString() != "0" & vList3[12].ToString() != "N/A")
            {
                // Colours start green and turn yellow for each reading outside its low/high range.
                // Each such reading adds one to num3, which this method only ever increments.
                temp1pic.BackColor = Color.Green;
                humiditi1pic.BackColor = Color.Green;
                // The height is the part of a 90-pixel bar above the reading, in integer maths.
                // With 25 and a high limit of 50, 90 - 2250/50 gives 45; at the high limit it is
                // 0.
                temp1.Height = 90 - (90 * int.Parse(vList3[11].ToString()) / int.Parse(tmpH));
                if ((float.Parse(vList3[11].ToString()) < int.Parse(tmpL)) || (float.Parse(vList3[11].ToString()) > int.Parse(tmpH)))
                {
                    temp1pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                Humidity1.Height = 90 - (90 * int.Parse(vList3[12].ToString()) / int.Parse(humidityH));
                if ((float.Parse(vList3[12].ToString()) < int.Parse(humidityL)) || (float.Parse(vList3[12].ToString()) > int.Parse(humidityH)))
                {
                    humiditi1pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                if (t == "f")
                {
                    // Fahrenheit is computed in integers, multiplying before dividing: 25 gives
                    // 225/5 = 45, +32 = 77, and fractions are dropped, so 21 gives 189/5 = 37, +32
                    // = 69.
                    label13.Text += string.Format("{0}°F \r\n", (int.Parse(vList3[11].ToString()) * 9 / 5 + 32).ToString());
                }
                else
                {
                    label13.Text += string.Format("{0}°C \r\n", vList3[11]);
                }
                label14.Text = string.Format("{0}%\r\n", vList3[12]);
            }
            else
            {
                temp1.BackColor = Color.LightGray;
                Humidity1.BackColor = Color.LightGray;
                label13.Text = "N/A";
                label14.Text = "N/A";
            }
            // The second sensor is read from vList3 only in the per-port layout, when pdustatus is
            // "N/A". The other layout takes it from sensor2temp/sensor2humidity below, when that humidity
            // is neither "0" nor "N/A".
            if ((vList3[7].ToString() != "0" & vList3[7].ToString() != "N/A") & pdustatus == "N/A")
            {
                temp2pic.BackColor = Color.Green;
                humiditi2pic.BackColor = Color.Green;
                // Second-sensor gauges use 85 pixels instead of 90: a reading of 30 with a high of
                // 60 gives 85 - 2550/60 = 85 - 42 = 43.
                temp2.Height = 85 - (85 * int.Parse(vList3[6].ToString()) / int.Parse(tmpH2));
                if ((float.Parse(vList3[6].ToString()) < int.Parse(tmpL2)) || (float.Parse(vList3[6].ToString()) > int.Parse(tmpH2)))
                {
                    temp2pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                Humidity2.Height = 85 - (85 * int.Parse(vList3[7].ToString()) / int.Parse(humidityH2));
                if ((float.Parse(vList3[7].ToString()) < int.Parse(humidityL2)) || (float.Parse(vList3[7].ToString()) > int.Parse(humidityH2)))
                {
                    humiditi2pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                if (t == "f")
                {
                    label6.Text += string.Format("{0}°F \r\n", (int.Parse(vList3[6].ToString()) * 9 / 5 + 32).ToString());
                }
                else
                {
                    label6.Text += string.Format("{0}°C \r\n", vList3[6]);
                }
                label7.Text = string.Format("{0}%\r\n", vList3[7]);
            }
            else if (pdustatus != "N/A" & sensor2humidity != "0" & sensor2humidity != "N/A")
            {
                temp2pic.BackColor = Color.Green;
                humiditi2pic.BackColor = Color.Green;
                // In this layout the gauge uses the sensor2temp/sensor2humidity readings as temperature
                // and humidity against the second sensor's thresholds.
                temp2.Height = 85 - (85 * int.Parse(sensor2temp) / int.Parse(tmpH2));
                if ((float.Parse(sensor2temp) < int.Parse(tmpL2)) || (float.Parse(sensor2temp) > int.Parse(tmpH2)))
                {
                    temp2pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                Humidity2.Height = 85 - (85 * int.Parse(sensor2humidity) / int.Parse(humidityH2));
                if ((float.Parse(sensor2humidity) < int.Parse(humidityL2)) || (float.Parse(sensor2humidity) > int.Parse(humidityH2)))
                {
                    humiditi2pic.BackColor = Color.Yellow;
                    num3 += 1;
                }
                if (t == "f")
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
                temp2.BackColor = Color.LightGray;
                Humidity2.BackColor = Color.LightGray;
                label6.Text = "N/A";
                label7.Text = "N/A";
            }
            if (vList3[8].ToString() != "N/A")
            {
                // The shown value is scaled by 100. The comparisons below use the raw value
                // against thresholds already divided by 10, scaled back up to hundredths.
                totalCurrent1.Text = ((float.Parse(vList3[8].ToString()) / 100)).ToString() + " A";
                // Phase 1 current is in hundredths, so 1250 shows as 12.5 A. With pduPhase limits
                // 16 and 20, a raw 1700 exceeds 1600 and turns yellow but stays under 2000, so it
                // is not red; the gauge is 85 - 144500/2000 = 85 - 72 = 13. Red is checked only
                // inside the yellow branch, so a red alarm adds to both num3 and num4.
                if (pduPhase[0] != "N/A" & pduPhase[1] != "N/A")
                {
                    TotalCurrent1image.Height = 85 - (85 * int.Parse(vList3[8].ToString()) / (int.Parse(pduPhase[1]) * 100));
                    if (float.Parse(vList3[8].ToString()) > int.Parse(pduPhase[0]) * 100)
                    {
                        pictureBox10.BackColor = Color.Yellow;
                        num3 += 1;
                        if (float.Parse(vList3[8].ToString()) > int.Parse(pduPhase[1]) * 100)
                        {
                            pictureBox10.BackColor = Color.Red;
                            num4 += 1;
                        }
                    }
                }
                else
                {
                    // Without phase-1 limits, device-wide limits are tried in order: first these
                    // two, then warninglimit and overloadlimit. When neither answers, only the
                    // current text set above remains.
                    var phse = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", deviceid);
                    var phse1 = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", deviceid);
                    // The branch is chosen by phse1 alone, but phse is parsed as well. The caption
                    // shows both divided by 10 with truncation, so 165 and 200 give "Device
                    // 16/20".
                    if (phse1 != "N/A")
                    {
                        phase2.Visible = false;
                        phase3.Visible = false;
                        totalCurrent2.Visible = false;
                        totalCurrent3.Visible = false;
                        TotalCurrent2image.Visible = false;
                        TotalCurrent3image.Visible = false;
                        pictureBox11.Visible = false;
                        pictureBox12.Visible = false;
                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(phse) / 10).ToString(), (int.Parse(phse1) / 10).ToString());
                        // The height divides left to right, first by phse1 and then by 10: a
                        // current of 120 with phse1 160 gives 10200/160 = 63, /10 = 6, so the
                        // height is 79. For yellow, a phse of 100 needs a current above 1000.
                        TotalCurrent1image.Height = 85 - (85 * int.Parse(vList3[8].ToString()) / int.Parse(phse1) / 10);
                        if (int.Parse(vList3[8].ToString()) > int.Parse(phse) * 10)
                        {
                            pictureBox10.BackColor = Color.Yellow;
                            num3 += 1;
                            if (int.Parse(vList3[8].ToString()) > int.Parse(phse1) * 10)
                            {
                                pictureBox10.BackColor = Color.Red;
                                num4 += 1;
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
                        phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                        // In this branch the text switches to ampere, the summed port currents,
                        // replacing the phase-1 reading written above.
                        totalCurrent1.Text = ampere.ToString() + " A";
                        // ampere is converted back to tenths for the limits, rounded, as float
                        // sums of tenths are not exact.
                        TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(ampere * 10) / int.Parse(overloadlimit));
                        // Ports of 5.6 A and 3.4 A give an ampere of 9, so 90 tenths. Against a
                        // warning limit of 100 that is not above, so the box colour is left
                        // unchanged; with an overload of 160 the gauge is 85 - 7650/160 = 85 - 47
                        // = 38.
                        if ((ampere * 10) > int.Parse(warninglimit))
                        {
                            pictureBox10.BackColor = Color.Yellow;
                            num3 += 1;
                            if ((ampere * 10) > int.Parse(overloadlimit))
                            {
                                pictureBox10.BackColor = Color.Red;
                                num4 += 1;
                            }
                        }
                    }
                }
            }
            else if (warninglimit != "N/A")
            {
                // This path is reached when the phase-1 current itself is "N/A" and uses the same
                // device-wide display as above. When pdustatus is not "N/A", ampere was never
                // added to, so the text shows 0 A.
                phase2.Visible = false;
                phase3.Visible = false;
                totalCurrent2.Visible = false;
                totalCurrent3.Visible = false;
                TotalCurrent2image.Visible = false;
                TotalCurrent3image.Visible = false;
                pictureBox11.Visible = false;
                pictureBox12.Visible = false;
                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());
                totalCurrent1.Text = ampere.ToString() + " A";
                TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(ampere * 10) / int.Parse(overloadlimit));
                if ((ampere * 10) > int.Parse(warninglimit))
                {
                    pictureBox10.BackColor = Color.Yellow;
                    num3 += 1;
                    if ((ampere * 10) > int.Parse(overloadlimit))
                    {
                        num4 += 1;
                        pictureBox10.BackColor = Color.Red;
                    }
                }
            }
            else
            {
                // With no current and no device limits, only the text is set; the gauge height and
                // box colour keep whatever they held before.
                totalCurrent1.Text = "N/A";
            }
            if (vList3[9].ToString() != "N/A")
            {
                // Phases 2 and 3 display with a divide by 10, unlike phase 1's 100. They compare
                // against the truncated pduPhase pairs 2/3 and 4/5 scaled back up to tenths; without
                // them only the current is shown.
                totalCurrent2.Text = ((float.Parse(vList3[9].ToString()) / 10)).ToString() + " A";
                if (pduPhase[2] != "N/A" & pduPhase[3] != "N/A")
                {
                    // For phase 2, a raw 125 shows as 12.5 A. With the pair 16/20 the limits
                    // become 160 and 200, so 125 is below both, and the gauge is 85 - 10625/200 =
                    // 85 - 53 = 32.
                    TotalCurrent2image.Height = 85 - (85 * int.Parse(vList3[9].ToString()) / (int.Parse(pduPhase[3]) * 10));
                    if (float.Parse(vList3[9].ToString()) > int.Parse(pduPhase[2]) * 10)
                    {
                        pictureBox11.BackColor = Color.Yellow;
                        num3 += 1;
                        if (float.Parse(vList3[9].ToString()) > int.Parse(pduPhase[3]) * 10)
                        {
                            pictureBox11.BackColor = Color.Red;
                            num4 += 1;
                        }
                    }
                }
            }
            else
            {
                totalCurrent2.Text = "N/A";
            }
            if (vList3[10].ToString() != "N/A")
            {
                totalCurrent3.Text = ((float.Parse(vList3[10].ToString()) / 10)).ToString() + " A";
                if (pduPhase[4] != "N/A" & pduPhase[5] != "N/A")
                {
                    // Phase 3 follows phase 2 step for step, with pduPhase entries 4 and 5 and
                    // pictureBox12.
                    TotalCurrent3image.Height = 85 - (85 * int.Parse(vList3[10].ToString()) / (int.Parse(pduPhase[5]) * 10));
                    if (float.Parse(vList3[10].ToString()) > int.Parse(pduPhase[4]) * 10)
                    {
                        pictureBox12.BackColor = Color.Yellow;
                        num3 += 1;
                        if (float.Parse(vList3[10].ToString()) > int.Parse(pduPhase[5]) * 10)
                        {
                            pictureBox12.BackColor = Color.Red;
                            num4 += 1;
                        }
                    }
                }
            }
            else
            {
                totalCurrent3.Text = "N/A";
            }
            // Any answer other than "N/A" selects the ATS layout. Because it runs after all the
            // phase code, it hides phases 2 and 3 again, overwrites the phase1 caption with its
            // own limits and replaces deviceinfo, whatever level is.
            var atsinfodata = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", deviceid);
            if (atsinfodata!="N/A")
            {
                var atsinfodata2 = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", deviceid);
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
                // Both limits are parsed as int and divided by 10 with truncation, like the other
                // captions, so both must answer with numbers here.
                phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", deviceid)) / 10).ToString(), (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", deviceid)) / 10).ToString());
                // The first two lines are the two ATS values; vList2 entries then follow in the
                // order 3, 4, 6, 5, 7.
                deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\nN/A\n\nN/A\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}", atsinfodata, atsinfodata2.ToString(), vList2[3].ToString(), vList2[4].ToString(), vList2[6], vList2[5], vList2[7]);
                var atsstatus = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", deviceid);
                // Only the third character of the status decides which side is active: '1' there
                // means A active and B standby, and anything else gives the reverse. A status
                // shorter than three characters makes c[2] throw.
                char[] c=atsstatus.ToCharArray();
                if (c[2] == '1')
                {
                    atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                }
                else
                {
                    atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                }
            }
            // mac takes the last vList3 entry, which is read from the same sub-id as vList2[4].
            mac = vList3[13].ToString();
            // The target is disposed at the end of the success path. After the probe, its only use
            // is the direct request in the per-port layout.
            target.Dispose();         
          }            
        }
    }
}
