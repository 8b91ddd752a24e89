/*
 * Refreshes the form's display for one device whose IP address comes in as the argument. It first
 * reads a display unit setting from a local Access database, then clears the info labels and sends
 * one SNMP v1 probe to the device. Only if that probe succeeds does it read values through pduadd
 * and fill the outlet grid, device text, power lines, alarm limits, two sensor gauges and up to
 * three current gauges. A gauge is a panel whose height is its full size minus a share set by
 * reading over limit; its picture box turns yellow or red, and each yellow adds one to num3 and
 * each red one to num4. It writes the shared fields deviceid, sccess, pduname and mac, and reads
 * level and the tree view's selected node.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Data.OleDb;
using SnmpSharpNet;
using System.Windows.Forms.DataVisualization.Charting;
using MySql.Data.MySqlClient;

namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {
        /// <summary>
        /// The argument's ToString must give the device's dotted IP address, since that text
        /// becomes deviceid and the SNMP agent address. Every later read passes deviceid to pduadd,
        /// and those calls treat the text "N/A" as a missing value.
        /// </summary>
        private void pduinfothread(object o)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            // type defaults to "c" and changes only if the database query below returns a row, so
            // Celsius display is the fallback.
            string ip = o.ToString();
            string type = "c";
            OleDbConnection conn2 = new OleDbConnection();
            conn2.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // The connection opens before the try, so only failures after the open fall into the
            // empty catch, where type keeps its last value.
            conn2.Open();
            try
            {
                OleDbCommand dbcmd2 = new OleDbCommand();
                dbcmd2.CommandType = CommandType.Text;
                dbcmd2.Connection = conn2;
                dbcmd2.CommandText = "SELECT temperature FROM stmp";

                OleDbDataReader myrec = dbcmd2.ExecuteReader();
                DataTable dataTable = new DataTable();
                int fieldCount = myrec.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    string columnName = myrec.GetName(i);
                    dataTable.Columns.Add(columnName);
                }
                // Each row overwrites type with its first column, so with several rows the last
                // one read decides the unit used later.
                while (myrec.Read())
                {
                    string[] objs = new string[fieldCount];
                    type = myrec[0].ToString();

                }
                myrec.Close();
                dbcmd2.Dispose();
                conn2.Close();
            }
            catch (Exception e1)
            {

            }
            
            // deviceid is set before any SNMP work because every pduadd call below takes it as the
            // device address.
            deviceid = ip;
            float totalphase = 0f;

            // These labels are cleared because later code appends to them with +=, so a refresh
            // for another device would otherwise add its text after the old text.
            label13.Text = "";
            label14.Text = "";
            label6.Text = "";
            label7.Text = "";
            label11.Text = "";
            label12.Text = "";
            label15.Text = "";
            label5.Text = "";
            powerinfo.Text = "";

           

            // The phase labels are reset to their bare prefixes, since the limit pairs are
            // appended to them further down.
            phase1.Text = "Phase 1    ";
            phase2.Text = "Phase 2    ";
            phase3.Text = "Phase 3    ";
            OctetString community = new OctetString("public");//public community to access device snmp
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1; //using snmp version1
            IpAddress agent = new IpAddress(deviceid);

            // The target is port 161 with a 1000 ms timeout and 0 retries, so an unreachable
            // device fails after about one second.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
            // This single request serves only as a reachability probe; its reply is not read here.
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");

            SnmpV1Packet result;
            try
            {
                // sccess is set to 1 before the request and to 2 if the request throws. Only 1
                // lets the rest run, so a failed probe leaves the cleared labels and bare phase
                // prefixes on screen.
                sccess = 1;//this variable to check device connected right.
                result = (SnmpV1Packet)target.Request(pdu, param);
            }
            catch(Exception e5)
            {
                sccess = 2;
            }

            if ( sccess == 1)
            {
                // A value other than "N/A" here selects the multi-phase layout. The same value
                // also decides below where the second sensor's readings come from.
                string phaseConfig = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", deviceid);
                if (phaseConfig != "N/A")
                { //multi phase setting
                    string[] mphase_num;
                    // Only the first comma field of the reply is used as the outlet count. For
                    // example "8,16" gives 8.
                    mphase_num = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", deviceid).Split(',');
                    int outlets = int.Parse(mphase_num[0]);
                    ArrayList mphaseArray = new ArrayList();

                    // The grid must already hold at least outlets rows, since row count - 1 is
                    // written for each outlet. Each value is shown in hundredths: "1234" becomes
                    // 12.34 in column 6.
                    for (int count = 1; count <= outlets; count++)
                    {
                        dataGridView1.Rows[count - 1].Cells[6].Value = (float.Parse(pduadd(".1.3.6.1.4.1.17420.2.3." + count + ".2", deviceid)) / 100).ToString();
                    }

                    // In multi-phase mode the three phase labels, current texts, gauges and
                    // picture boxes are hidden. Later branches never set them visible again here.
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
                    // In single-phase mode the outlet count is read straight from the target's
                    // reply, not through pduadd.
                    Pdu pdu2 = new Pdu(PduType.Get);
                    pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
                    result = (SnmpV1Packet)target.Request(pdu2, param);
                    string outlet_num = result.Pdu.VbList[0].Value.ToString();
                    string[] outlet;

                    outlet = outlet_num.Split(',');
                    int number;

                    number = int.Parse(outlet[0]);
                    ArrayList rows = new ArrayList();
                    // rows is laid out as five values at indexes 0-4, then number names, then
                    // number warning values, then number overload values. The loop below depends
                    // on this order.
                    rows.Add(pduadd("1.3.6.1.2.1.1.1.0", deviceid));

                    rows.Add(pduadd("1.3.6.1.2.1.1.2.0", deviceid));

                    rows.Add(pduadd("1.3.6.1.2.1.1.3.0", deviceid));
                    rows.Add(pduadd("1.3.6.1.2.1.1.4.0", deviceid));
                    rows.Add(pduadd("1.3.6.1.2.1.1.5.0", deviceid));
                    string[] loadcurrent;
                    // loadcurrent holds one comma field per outlet in tenths, indexed from 0.
                    loadcurrent = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", deviceid).Split(',');

                    for (int count = 1; count <= number; count++)
                    {
                        rows.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + count + ".20.0", deviceid));
                    }

                    for (int count = 1; count <= number; count++)
                    {
                        rows.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + count + ".15.0", deviceid));
                    }
                    for (int count = 1; count <= number; count++)
                    {
                        rows.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9." + count + ".16.0", deviceid));
                    }

                    // count runs from 5 so that rows[count] is the name of outlet count - 4,
                    // rows[count + number] its warning value and rows[count + number * 2] its
                    // overload value. With number = 3, names sit at 5-7, warnings at 8-10 and
                    // overloads at 11-13, and grid rows 0-2 are written.
                    for (int count = 5; count <= number + 4; count++)
                    {

                        string name = "N/A";
                        string current = "N/A";
                        string warning = "N/A";
                        string overload = "N/A";

                        // A reading of "125" shows as 12.5 and adds 12.5 to totalphase. totalphase
                        // is summed only on this single-phase path, so in multi-phase mode it
                        // stays 0.
                        if (loadcurrent[count - 5] != "N/A")
                        {
                            current = (float.Parse(loadcurrent[count - 5]) / 10).ToString();
                            totalphase = totalphase + (float.Parse(loadcurrent[count - 5]) / 10);
                        }
                        else
                        {
                            current = loadcurrent[count - 5];
                        }


                        // Names are compared with "Null" rather than "N/A", so a name of "N/A"
                        // passes through as it is.
                        if (rows[count].ToString() != "Null")
                        {
                            name = rows[count].ToString();
                        }

                        // Warning and overload values are also in tenths, so "160" becomes 16.
                        if (rows[count + number].ToString() != "N/A")
                        {
                            warning = (float.Parse(rows[count + number].ToString()) / 10).ToString();
                        }
                        else
                        {
                            warning = rows[count + number].ToString();
                        }

                        if (rows[count + number * 2].ToString() != "N/A")
                        {
                            overload = (float.Parse(rows[count + number * 2].ToString()) / 10).ToString();
                        }
                        else
                        {
                            overload = rows[count + number * 2].ToString();
                        }

                       
                        // Only current reaches the grid. name, warning and
                        // overload are computed but not written here.
                        dataGridView1.Rows[count - 5].Cells[3].Value = current;
                        // pduname takes the fifth value read into rows, index 4, and is reassigned
                        // with the same value on each pass.
                        pduname = rows[4].ToString();
                    }
                }


                // The deviceinfo text below uses sinfo indexes 1-7 in the order 1, 2, 3, 4, 6, 5,
                // 7.
                ArrayList sinfo = new ArrayList();
                sinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.20.0", deviceid));//pdu name
                sinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.18.0", deviceid));
                sinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.9.1.19.0", deviceid));
                sinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.4.0", deviceid));//model
                sinfo.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", deviceid));
                sinfo.Add(pduadd(".1.3.6.1.2.1.1.4.0", deviceid));
                sinfo.Add(pduadd(".1.3.6.1.2.1.1.5.0", deviceid));
                sinfo.Add(pduadd(".1.3.6.1.2.1.1.6.0", deviceid));

                // Needs a selected tree node. Its index picks the matching comma field, which is
                // shown in tenths, or as "N/A" when it reads so.
                if (level == "2")
                { 
                    string[] loadcurrents;
                    loadcurrents = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", deviceid).Split(',');

                    // The ATS branch further down replaces this text when the device reports an
                    // ATS model.
                    this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}\n\n{7}",
                                                              sinfo[1].ToString(),
                                                              sinfo[2].ToString(),
                                                              sinfo[3].ToString(),
                                                              sinfo[4].ToString(),
                                                              sinfo[6].ToString(),
                                                              sinfo[5].ToString(),
                                                              sinfo[7].ToString(),
                                                              loadcurrents[treeView1.SelectedNode.Index] != "N/A" ? (float.Parse(loadcurrents[treeView1.SelectedNode.Index]) / 10).ToString() : "N/A");
                }

                // apower indexes 0-5 are three limit pairs, one per phase. Indexes 6-7 and 11-12
                // are temperature and humidity readings for the two sensors, 8-10 are phase A-C
                // currents and 13 is the mac value.
                ArrayList apower = new ArrayList();
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.3.17.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.3.27.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", deviceid));
                apower.Add(pduadd(".1.3.6.1.4.1.17420.1.2.3.0", deviceid));//mac


                ArrayList powervalue = new ArrayList();
                // powervalue[i] holds sub-identifier i + 1, so indexes run 0-27 for 1-28.
                for (int count = 1; count <= 28; count++)
                {
                    powervalue.Add(pduadd(".1.3.6.1.4.1.17420.1.3." + count + ".0", deviceid));
                }

                // label[count - 1] gives the unit for each of the five lines built in the next
                // loop; label[5] and label[6] end the two lines built after it.
                string[] label = new string[7];
                label[0] = " V";
                label[1] = " Hz";
                label[2] = "";
                label[3] = " W";
                label[4] = " VA";
                label[5] = " kWz";
                label[6] = " kWz";

                // Each line joins the values at powervalue indexes count - 1, count + 9 and count
                // + 19, which are sub-identifiers count, count + 10 and count + 20. For count = 1
                // those are indexes 0, 10 and 20.
                for (int count = 1; count <= 5; count++)
                {
                    string powerCoef1 = "N/A";
                    string powerCoef2 = "N/A";
                    string powerCoef3 = "N/A";

                    // The first value is always appended, even when it reads "N/A", so each line
                    // begins with something. A raw "23012" is shown as 230.12.
                    if (powervalue[count - 1].ToString() != "N/A")
                    {
                        powerCoef1 = (float.Parse(powervalue[count - 1].ToString()) / 100).ToString();
                        powerinfo.Text = powerinfo.Text + powerCoef1;
                    }
                    else
                    {
                        powerinfo.Text = powerinfo.Text + powerCoef1;
                    }


                    // The second and third values are appended with a "/" only when present, so a
                    // device reporting just one value shows no slashes.
                    if (powervalue[count + 9].ToString() != "N/A")
                    {
                        powerCoef2 = (float.Parse(powervalue[count + 9].ToString()) / 100).ToString();
                        powerinfo.Text = powerinfo.Text + "/" + powerCoef2;
                    }

                    if (powervalue[count + 19].ToString() != "N/A")
                    {
                        powerCoef3 = (float.Parse(powervalue[count + 19].ToString()) / 100).ToString();
                        powerinfo.Text = powerinfo.Text + "/" + powerCoef3;
                    }

                    powerinfo.Text = powerinfo.Text + label[count - 1] + "\n\n";

                }

                string powerCoef1_1 = "N/A"; string powerCoef2_1 = "N/A"; string powerCoef3_1 = "N/A";
                string powerCoef1_2 = "N/A"; string powerCoef2_2 = "N/A"; string powerCoef3_2 = "N/A";


                // The two lines below use indexes 5/15/25 and 7/17/27 and divide by 1000, so
                // "12345" shows as 12.345.
                if (powervalue[5].ToString() != "N/A")
                {
                    powerCoef1_1 = (float.Parse(powervalue[5].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + powerCoef1_1;
                }
                else
                {
                    powerinfo.Text = powerinfo.Text + powerCoef1_1;
                }


                if (powervalue[15].ToString() != "N/A")
                {
                    powerCoef2_1 = (float.Parse(powervalue[15].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + "/" + powerCoef2_1;
                }

                if (powervalue[25].ToString() != "N/A")
                {
                    powerCoef3_1 = (float.Parse(powervalue[25].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + "/" + powerCoef3_1;
                }

                powerinfo.Text = powerinfo.Text + label[5] + "\n\n";


                // This line follows the same rule as the one above: the first value is always
                // shown and the others only when present.
                if (powervalue[7].ToString() != "N/A")
                {
                    powerCoef1_2 = (float.Parse(powervalue[7].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + powerCoef1_2;
                }
                else
                {
                    powerinfo.Text = powerinfo.Text + powerCoef1_2;
                }


                if (powervalue[17].ToString() != "N/A")
                {
                    powerCoef2_2 = (float.Parse(powervalue[17].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + "/" + powerCoef2_2;
                }

                if (powervalue[27].ToString() != "N/A")
                {
                    powerCoef3_2 = (float.Parse(powervalue[27].ToString()) / 1000).ToString();
                    powerinfo.Text = powerinfo.Text + "/" + powerCoef3_2;
                }

                powerinfo.Text = powerinfo.Text + label[6] + "\n\n";


                // The limits are divided by 10 in integer arithmetic, which truncates: "165"
                // becomes 16. In each pair the first value is the yellow threshold and the second
                // the red threshold and full gauge scale.
                string[] alarmset = new string[8];
                for (int count = 0; count < 8; count++)
                {
                    alarmset[count] = "N/A";
                    if (apower[count].ToString() != "N/A")
                    {
                        alarmset[count] = (int.Parse(apower[count].ToString()) / 10).ToString();
                    }
                }
                // Phase labels show each limit pair as "warning/limit" after the prefix set
                // earlier, using alarmset indexes 0-5.
                phase1.Text = phase1.Text + string.Format("{0}/{1} \r\n", alarmset[0], alarmset[1]);
                phase2.Text = phase2.Text + string.Format("{0}/{1} \r\n", alarmset[2], alarmset[3]);
                phase3.Text = phase3.Text + string.Format("{0}/{1} \r\n", alarmset[4], alarmset[5]);


                //environment
                string tem_min1 = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", deviceid);
                // These min/max pairs are shown as raw text. The sensor checks below parse them as
                // integers.
                string tem_max1 = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", deviceid);
                string hum_min1 = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", deviceid);
                string hum_max1 = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", deviceid);
                string tem_min2 = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", deviceid);
                string tem_max2 = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", deviceid);
                string hum_min2 = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", deviceid);
                string hum_max2 = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", deviceid);
                //internal temp value
                string warninglimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", deviceid);
                string overloadlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", deviceid);
                // These readings feed the second sensor only in multi-phase mode.
                string sensor2temp = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", deviceid);
                string sensor2humidity = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", deviceid);

                label11.Text = label11.Text + string.Format("Temp.1   {0}/{1} \r\n", tem_min1, tem_max1);
                label12.Text = label12.Text + string.Format("Humidity.1   {0}/{1} \r\n", hum_min1, hum_max1);
                label15.Text = label15.Text + string.Format("Temp.2   {0}/{1} \r\n", tem_min2, tem_max2);
                label5.Text = label5.Text + string.Format("Humidity.2   {0}/{1} \r\n", hum_min2, hum_max2);


                //set internal temp value
                if ((apower[12].ToString() != "0") & (apower[12].ToString() != "N/A"))
                {
                    // Both sensor 1 boxes start green, and each turns yellow on its own
                    // out-of-range reading.
                    temp1pic.BackColor = Color.Green;
                    humiditi1pic.BackColor = Color.Green;

                    // The gauge height is worked out in integer arithmetic from left to right.
                    // With a reading of 25 and a max of 50: 90 - 2250 / 50 = 45.
                    temp1.Height = 90 - 90 * int.Parse(apower[11].ToString()) / int.Parse(tem_max1);
                    if ((float.Parse(apower[11].ToString()) < int.Parse(tem_min1)) | (float.Parse(apower[11].ToString()) > int.Parse(tem_max1)))
                    {
                        
                        temp1pic.BackColor = Color.Yellow;
                        num3++;//warning 
                        

                    }

                    Humidity1.Height = 90 - 90 * int.Parse(apower[12].ToString()) / int.Parse(hum_max1);

                    // A reading counts as out of range when it is below min or above max. Each
                    // such reading adds one to num3.
                    if ((float.Parse(apower[12].ToString()) < int.Parse(hum_min1)) | (float.Parse(apower[12].ToString()) > int.Parse(hum_max1)))
                    {
                        humiditi1pic.BackColor = Color.Yellow;
                        num3++;//warning 

                    }

                    // The Fahrenheit value is computed in integers, so 25 gives 77 and 26 gives
                    // 78, since 234 / 5 truncates to 46.
                    if (type == "f")
                    {
                        label13.Text = label13.Text + string.Format("{0}°F \r\n", (int.Parse(apower[11].ToString()) * 9 / 5 + 32).ToString());
                    }
                    else
                    {
                        label13.Text = label13.Text + string.Format("{0}°C \r\n", apower[11]);
                    }
                    // The humidity label is replaced rather than appended to, unlike the
                    // temperature label above it.
                    label14.Text = string.Format("{0}%\r\n", apower[12]);
                }
                else
                {
                    // This branch runs when humidity reads "0" or "N/A". The gauge panels turn
                    // gray and both labels show "N/A".
                    temp1.BackColor = Color.LightGray;
                    Humidity1.BackColor = Color.LightGray;
                    label13.Text = "N/A";
                    label14.Text = "N/A";

                }

                // In single-phase mode sensor 2 uses apower indexes 6 and 7. The gauge is 85 tall
                // here instead of 90.
                if ((apower[7].ToString() != "0") & (apower[7].ToString() != "N/A") & phaseConfig == "N/A")
                {
                    temp2pic.BackColor = Color.Green;
                    humiditi2pic.BackColor = Color.Green;

                    temp2.Height = 85 - 85 * int.Parse(apower[6].ToString()) / int.Parse(tem_max2);
                    if ((float.Parse(apower[6].ToString()) < int.Parse(tem_min2)) | (float.Parse(apower[6].ToString()) > int.Parse(tem_max2)))
                    {
                        temp2pic.BackColor = Color.Yellow;
                        num3++;
                    }

                    Humidity2.Height = 85 - 85 * int.Parse(apower[7].ToString()) / int.Parse(hum_max2);
                    if ((float.Parse(apower[7].ToString()) < int.Parse(hum_min2)) | (float.Parse(apower[7].ToString()) > int.Parse(hum_max2)))
                    {
                        humiditi2pic.BackColor = Color.Yellow;
                        num3++;
                    }

                    if (type == "f")
                    {
                        label6.Text = label6.Text + string.Format("{0}°F \r\n", (int.Parse(apower[6].ToString()) * 9 / 5 + 32).ToString());
                    }
                    else
                    {
                        label6.Text = label6.Text + string.Format("{0}°C \r\n", apower[6]);
                    }
                    label7.Text = string.Format("{0}%\r\n", apower[7]);
                }

                else if (phaseConfig != "N/A" & sensor2humidity != "0" & sensor2humidity != "N/A")
                {
                    // In multi-phase mode sensor 2 uses the separately read values instead, with
                    // the same green, yellow and gauge rules.
                    temp2pic.BackColor = Color.Green;
                    humiditi2pic.BackColor = Color.Green;

                    temp2.Height = 85 - 85 * int.Parse(sensor2temp) / int.Parse(tem_max2);
                    if ((float.Parse(sensor2temp) < int.Parse(tem_min2)) | (float.Parse(sensor2temp) > int.Parse(tem_max2)))
                    {
                        temp2pic.BackColor = Color.Yellow;
                        num3++;
                    }

                    Humidity2.Height = 85 - 85 * int.Parse(sensor2humidity) / int.Parse(hum_max2);

                    if ((float.Parse(sensor2humidity) < int.Parse(hum_min2)) | (float.Parse(sensor2humidity) > int.Parse(hum_max2)))
                    {
                        humiditi2pic.BackColor = Color.Yellow;
                        num3++;
                    }

                    if (type == "f")
                    {
                        label6.Text = label6.Text + string.Format("{0}°F \r\n", (int.Parse(sensor2temp) * 9 / 5 + 32).ToString());
                    }
                    else
                    {
                        label6.Text = label6.Text + string.Format("{0}°C \r\n", sensor2temp);
                    }
                    label7.Text = string.Format("{0}%\r\n", sensor2humidity);
                }
                else
                {
                    // Sensor 2 is grayed out when neither source gives a usable humidity.
                    temp2.BackColor = Color.LightGray;
                    Humidity2.BackColor = Color.LightGray;
                    label6.Text = "N/A";
                    label7.Text = "N/A";

                }

                //Phase A Current
                if (apower[8].ToString() != "N/A")
                {
                    // Phase A is shown from hundredths, while phases B and C below are shown from
                    // tenths. The thresholds, in whole amps, are scaled to hundredths to be
                    // compared with the raw value.
                    totalCurrent1.Text = (float.Parse(apower[8].ToString()) / 100).ToString() + " A";
                    // A raw value of 1250 with limits 10/16 shows 12.5 A. The gauge height is 85 -
                    // 106250 / 1600 = 85 - 66 = 19, and it turns yellow because 1250 > 1000 but
                    // not red because 1250 ≤ 1600.
                    if (alarmset[0] != "N/A" & alarmset[1] != "N/A")
                    {
                        TotalCurrent1image.Height = 85 - 85 * int.Parse(apower[8].ToString()) / (int.Parse(alarmset[1]) * 100);
                        if (float.Parse(apower[8].ToString()) > int.Parse(alarmset[0]) * 100)
                        {
                            pictureBox10.BackColor = Color.Yellow;
                            num3++;
                            if (float.Parse(apower[8].ToString()) > int.Parse(alarmset[1]) * 100)
                            {
                                pictureBox10.BackColor = Color.Red;
                                num4++;
                            }

                        }
                    }
                    else
                    {
                        // Without per-phase limits, the device-wide limits are tried next. If
                        // those are absent the warninglimit/overloadlimit pair is used, and either way
                        // the gauge collapses to one "Device" row.
                        string m33 = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", deviceid);
                        // m33 and m35 are the device-wide warning and limit values in tenths. Only
                        // m35 is checked for presence, so m33 is parsed as it is.
                        string m35 = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", deviceid);
                        if (m35 != "N/A")
                        {
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            // The gauge collapses to a single "Device" row. With m35 = 160 and a
                            // raw value of 1250: ((85 * 1250) / 160) / 10 = 66, so the height is
                            // 19.
                            phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(m33) / 10).ToString(), (int.Parse(m35) / 10).ToString());
                            TotalCurrent1image.Height = 85 - 85 * int.Parse(apower[8].ToString()) / int.Parse(m35) / 10;
                            // Tenths times 10 gives hundredths, which match phase A's raw scale.
                            // With m33 = 100, a raw value above 1000 turns the box yellow.
                            if (int.Parse(apower[8].ToString()) > int.Parse(m33) * 10)
                            {
                                pictureBox10.BackColor = Color.Yellow;
                                num3++;
                                if (int.Parse(apower[8].ToString()) > int.Parse(m35) * 10)
                                {
                                    pictureBox10.BackColor = Color.Red;
                                    num4++;
                                }
                            }
                        }
                        else if (warninglimit != "N/A")
                        {
                            // When neither pair is present, nothing runs here and only the current
                            // text set above remains.
                            phase2.Visible = false;
                            phase3.Visible = false;
                            totalCurrent2.Visible = false;
                            totalCurrent3.Visible = false;
                            TotalCurrent2image.Visible = false;
                            TotalCurrent3image.Visible = false;
                            pictureBox11.Visible = false;
                            pictureBox12.Visible = false;
                            phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());

                            // totalphase is the sum of the outlet values in whole units. Times 10
                            // puts it back in tenths for comparison with warninglimit/overloadlimit.
                            // The product is rounded, as float sums of tenths are not exact.
                            totalCurrent1.Text = totalphase.ToString() + " A";
                            // With totalphase = 12.5 and overloadlimit = 160: 85 - 10625 / 160 =
                            // 85 - 66 = 19.
                            TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalphase * 10) / int.Parse(overloadlimit);
                            if ((totalphase * 10) > int.Parse(warninglimit))
                            {
                                pictureBox10.BackColor = Color.Yellow;
                                num3++;
                                if ((totalphase * 10) > int.Parse(overloadlimit))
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
                    // With no phase A reading, the warninglimit/overloadlimit pair and the summed
                    // outlet total are used instead, in the same way as the fallback above.
                    phase2.Visible = false;
                    phase3.Visible = false;
                    totalCurrent2.Visible = false;
                    totalCurrent3.Visible = false;
                    TotalCurrent2image.Visible = false;
                    TotalCurrent3image.Visible = false;
                    pictureBox11.Visible = false;
                    pictureBox12.Visible = false;
                    phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(warninglimit) / 10).ToString(), (int.Parse(overloadlimit) / 10).ToString());

                    totalCurrent1.Text = totalphase.ToString() + " A";
                    TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalphase * 10) / int.Parse(overloadlimit);
                    if ((totalphase * 10) > int.Parse(warninglimit))
                    {
                        pictureBox10.BackColor = Color.Yellow;
                        num3++;
                        if ((totalphase * 10) > int.Parse(overloadlimit))
                        {
                            num4++;
                            pictureBox10.BackColor = Color.Red;
                        }
                    }
                }

                else
                {
                    // If phase A and warninglimit are both missing, only the text shows "N/A" and
                    // the gauge keeps its last height.
                    totalCurrent1.Text = "N/A";
                }

                //Phase B Current
                if (apower[9].ToString() != "N/A")
                {
                    // A raw value of 125 shows 12.5 A. With limits 10/16 it is compared with 100
                    // and 160, so it turns yellow but not red.
                    totalCurrent2.Text = (float.Parse(apower[9].ToString()) / 10).ToString() + " A";
                    // Phase B uses limits 2/3 and phase C uses 4/5 from alarmset, in whole amps,
                    // scaled to tenths; without them only the current is shown.
                    if (alarmset[2] != "N/A" & alarmset[3] != "N/A")
                    {
                        TotalCurrent2image.Height = 85 - 85 * int.Parse(apower[9].ToString()) / (int.Parse(alarmset[3]) * 10);
                        if (float.Parse(apower[9].ToString()) > int.Parse(alarmset[2]) * 10)
                        {
                            pictureBox11.BackColor = Color.Yellow;
                            num3++;
                            if (float.Parse(apower[9].ToString()) > int.Parse(alarmset[3]) * 10)
                            {
                                pictureBox11.BackColor = Color.Red;
                                num4++;
                            }
                        }
                    }
                }
                else
                {
                    totalCurrent2.Text = "N/A";
                }

                //Phase C Current
                if (apower[10].ToString() != "N/A")
                {
                    // Phase C follows phase B's rules, using limits 4 and 5.
                    totalCurrent3.Text = (float.Parse(apower[10].ToString()) / 10).ToString() + " A";
                    if (alarmset[4] != "N/A" & alarmset[5] != "N/A")
                    {
                        TotalCurrent3image.Height = 85 - 85 * int.Parse(apower[10].ToString()) / (int.Parse(alarmset[5]) * 10);
                        if (float.Parse(apower[10].ToString()) > int.Parse(alarmset[4]) * 10)
                        {
                            pictureBox12.BackColor = Color.Yellow;
                            num3++;
                            if (float.Parse(apower[10].ToString()) > int.Parse(alarmset[5]) * 10)
                            {
                                pictureBox12.BackColor = Color.Red;
                                num4++;
                            }
                        }
                    }
                }
                else
                {
                    totalCurrent3.Text = "N/A";
                }


                //if this device has atsinfo
                string atsmodel = pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", deviceid);
                // A reported ATS model takes priority over the earlier layout: it hides phases B
                // and C, shows the ATS controls and replaces phase1 and deviceinfo.
                if (atsmodel != "N/A")
                {
                    string atsmodelnumber = pduadd(".1.3.6.1.4.1.17420.1.2.10.8.0", deviceid);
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

                    this.deviceinfo.Text = "";
                    // The ATS limits are in tenths and are truncated to whole numbers for display,
                    // so 165 shows as 16.
                    phase1.Text = string.Format("Device {0}/{1} \r\n", (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.5.0", deviceid)) / 10).ToString(),
                                                                                  (int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.10.6.0", deviceid)) / 10).ToString());
                    // This text drops the sinfo 1 and 2 entries used earlier and shows the ATS
                    // model and model number in their place.
                    this.deviceinfo.Text = string.Format("{0}\n\n{1}\n\n{2}\n\n\n\n{3}\n\n{4}\n\n{5}\n\n{6}",
                                                              atsmodel,
                                                              atsmodelnumber,
                                                              sinfo[3].ToString(),
                                                              sinfo[4].ToString(),
                                                              sinfo[6],
                                                              sinfo[5],
                                                              sinfo[7]);
                    string atsstatus = pduadd(".1.3.6.1.4.1.17420.1.2.10.1.0", deviceid);

                    char[] atsstate = atsstatus.ToCharArray();
                    // The status text must have at least three characters. A '1' in the third
                    // position shows side A as active; any other character shows side B as active.
                    if (atsstate[2] == '1')
                    {
                        atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Active)", "ATS-B(Standby)");
                    }
                    else
                    {
                        atsinfo.Text = string.Format(" {0}\n\n{1}", "ATS-A(Standby)", "ATS-B(Active)");
                    }
                }


                // mac is set and the target disposed only on the success path, after every read
                // above has finished.
                mac = apower[13].ToString();
                target.Dispose();
            }
        }
    }
}
