/*
 * Polls one device for its sensor, current and outlet readings through pduadd, grades each reading
 * against limits read from the same device, and paints the result into the form. The argument is a
 * comma-separated string: field 0 is the device name passed to every pduadd call, and fields 1 to
 * 3 are indexes into treeView1 that locate the device's two tree nodes. Each graded measure keeps
 * its last state per device in the maps eventtemp, eventhumidity, eventtemp2, eventhumidity2,
 * eventcurrent and eventpercurrent, and in most branches a map entry is rewritten and its gauge
 * repainted only when the state changes. Gauges and dataGridView1 rows are painted only for the
 * device whose name equals deviceid, while every device updates its map entries, tree icons and
 * its dataGridView3 row. A final pass reads all six maps to summarize the device, so it depends on
 * every earlier section having run first in the same call.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Timers;
using SnmpSharpNet;
using MySql.Data.MySqlClient;
using System.Data.OleDb;

namespace WindowsFormsApplication2
{
    public partial class form1 : Form
    {
         /// <summary>
         /// Reads its argument through o.ToString(). The resulting string must hold at least four
         /// comma-separated fields, because value[1], value[2] and value[3] are parsed as ints for
         /// tree indexing in every branch, including the unreachable one at the end.
         /// </summary>
         private void sendemail(object o)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
         string smtpserver = "", emailuserid = "", emailpassword = "", emailsendid = "", toemail = "", toemail2 = "", toemail3 = "";
            string ID = o.ToString();
            // Field 0 is the device name and fields 1, 2 and 3 are tree indexes. For example,
            // "dev1,2,0,5" places the device under treeView1.Nodes[2].Nodes[0] and also under
            // treeView1.Nodes[0].Nodes[5].
            string[] value = ID.Split(',');
            var devicename = value[0]; 
            // This first read decides reachability. Only the exact result "iperror" sends control
            // to the unreachable branch at the end. Any other result, including "N/A", runs every
            // check below, and each gated block then tests its own readings.
            var testdevicename = pduadd(".1.3.6.1.2.1.1.5.0", devicename);
            if (testdevicename != "iperror")
            {
                // Reads the settings rows from the stmp table of the local Access file into the
                // string locals declared above.
                OleDbConnection MyConnection1 = new OleDbConnection();
                MyConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                MyConnection1.Open();
                try
                {
                    OleDbCommand cmd1 = new OleDbCommand();
                    cmd1.CommandType = CommandType.Text;
                    cmd1.Connection = MyConnection1;
                    cmd1.CommandText = "SELECT server,userid,psw,sender,email1,email2,email3 FROM stmp";
                    OleDbDataReader dr1 = cmd1.ExecuteReader();
                    DataTable objDataTable = new DataTable();

                    int intCounter;
                    for (intCounter = 0; intCounter < dr1.FieldCount; ++intCounter)
                    {
                        string strColName = dr1.GetName(intCounter);
                        objDataTable.Columns.Add(strColName);
                        
                    }
                    while (dr1.Read())
                    {

                        // Rows lacking a server or a sender are passed over. Each later qualifying
                        // row overwrites the values of an earlier one, so the last such row wins.
                        // The non-short-circuit & still evaluates both sides.
                        if (dr1[0].ToString() != "" & dr1[3].ToString() != "")
                        {
                            smtpserver = dr1[0].ToString();
                            emailuserid = dr1[1].ToString();
                            emailpassword = dr1[2].ToString();
                            emailsendid = dr1[3].ToString();
                            toemail = dr1[4].ToString();
                            toemail2 = dr1[5].ToString();
                            toemail3 = dr1[6].ToString();
                        }
                          
                     }
                }
                catch (Exception)
                { }
                // The connection is closed after the try block. An exception from Open() itself
                // sits outside the try, so it is not caught and ends the method before any polling
                // happens.
                MyConnection1.Close();

                // These are the lower and upper limits for the first and second temperature and
                // humidity sensors. They stay strings and are parsed with int.Parse where they are
                // used, so each one must be a whole number once it has passed the "N/A" and
                // "iperror" gates.
                var t1lowercompare = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", devicename); 
                var t1upcompare = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", devicename); 
                var h1lowercompare = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", devicename);
                var h1upcompare = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", devicename); 
                var t2lowercompare = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", devicename);
                var t2upcompare = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", devicename); 
                var h2lowercompare = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", devicename); 
                var h2upcompare = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", devicename);

                // These are the panel-level warning and highest load limits. They are used only as
                // the last fallback for grading the total current below.
                var loadwarning = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", devicename);
                var loadhighest = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", devicename);
                // AmbientTemp is a 13-slot buffer of raw readings. Slots 0 to 5 are the channel
                // limits graded below, in pairs per channel, with even slots for warning and odd
                // slots for overload. Slots 6 and 7 are the second sensor pair, 8 to 10 are three
                // current channels, and 11 and 12 are the first sensor pair.
                string[] AmbientTemp = new string[13];
                AmbientTemp[0] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", devicename);
                AmbientTemp[1] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", devicename);
                AmbientTemp[2] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", devicename);
                AmbientTemp[3] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", devicename);
                AmbientTemp[4] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", devicename);
                AmbientTemp[5] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", devicename);
                AmbientTemp[6] = pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", devicename);//[6]温度
                AmbientTemp[7] = pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", devicename);//[7]湿度
                AmbientTemp[8] = pduadd(".1.3.6.1.4.1.17420.1.3.7.0", devicename);//[8]总电流
                AmbientTemp[9] = pduadd(".1.3.6.1.4.1.17420.1.3.17.0", devicename);//[9]总电流1
                AmbientTemp[10] = pduadd(".1.3.6.1.4.1.17420.1.3.27.0", devicename);//[10]总电流2
                AmbientTemp[11] = pduadd(".1.3.6.1.4.1.17420.1.2.7.0", devicename);//[11]温度
                AmbientTemp[12] = pduadd(".1.3.6.1.4.1.17420.1.2.8.0", devicename);//[12]湿度
                // This is a second read of the second sensor pair from separate addresses. Both
                // this pair and slots 6 and 7 are graded into eventtemp2 and eventhumidity2.
                var temp2reading = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", devicename);
                var humidityreading2 = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", devicename);

                #region 第一温度 第一湿度
                // Both readings and all four limits must be present. A humidity reading of exactly
                // "0" also skips the whole block, so neither eventtemp nor eventhumidity changes
                // in that poll.
                if (AmbientTemp[11].ToString() != "N/A" & AmbientTemp[11].ToString() != "iperror" & AmbientTemp[12].ToString() != "0" & AmbientTemp[12].ToString() != "N/A" & AmbientTemp[12].ToString() != "iperror" & t1lowercompare != "iperror" & t1lowercompare != "N/A" & t1upcompare != "iperror" & t1upcompare != "N/A" & h1lowercompare != "iperror" & h1lowercompare != "N/A" & h1upcompare != "N/A" & h1upcompare != "iperror")
                {
                    // The comparisons are strict, so a reading equal to either limit counts as
                    // normal. For example, with limits 18 and 27, a reading of 27.0 is normal
                    // while 27.5 is upper.
                    if (float.Parse(AmbientTemp[11].ToString()) < int.Parse(t1lowercompare) | float.Parse(AmbientTemp[11].ToString()) > int.Parse(t1upcompare))
                    {
                        if (float.Parse(AmbientTemp[11].ToString()) < int.Parse(t1lowercompare))
                        {
                            // The state map is rewritten and the gauge painted only on a
                            // transition. A reading that stays low across several polls therefore
                            // leaves the gauge height as the first low poll set it.
                            if (eventtemp[devicename] != "lower")
                            {
                                // deviceid names the device currently shown. The gauge and its
                                // lamp belong to that device only, so any other device just
                                // updates its own map entry.
                                if (devicename == deviceid)
                                {
                                    // The gauge height falls as the reading rises relative to the
                                    // upper limit, using integer division. For example, a reading
                                    // of 10 against an upper limit of 30 gives 90 - 900/30 = 90 -
                                    // 30 = 60.
                                    temp1.Height = 90 - (90 * int.Parse(AmbientTemp[11].ToString()) / int.Parse(t1upcompare));
                                    temp1pic.BackColor = Color.Yellow;
                                }
                                // Remove followed by Add replaces the stored state for this device
                                // with the new one.
                                eventtemp.Remove(devicename);
                                eventtemp.Add(devicename, "lower");


                            }
                            
                        }
                        // This runs after the lower test rather than as its else. When the lower
                        // limit is not above the upper one, only one of the two tests can match a
                        // single reading.
                        if(float.Parse(AmbientTemp[11].ToString()) > int.Parse(t1upcompare))
                           {
                                  if (eventtemp[devicename] != "upper")
                                  {
                                      if (devicename == deviceid)
                                      {
                                          temp1.Height = 90 - (90 * int.Parse(AmbientTemp[11].ToString()) / int.Parse(t1upcompare));
                                          temp1pic.BackColor = Color.Yellow;
                                      }

                                      eventtemp.Remove(devicename);
                                      eventtemp.Add(devicename, "upper");
                                 }
                            }
                    }
                    else
                        {  
                            // Once the reading is back inside both limits, the lamp turns green
                            // and the state becomes normal, again only when the stored state was
                            // something else.
                            if (eventtemp[devicename] != "normal")
                        {
                            if (devicename == deviceid)
                            {
                                // For example, a reading of 30 with an upper limit of 40 gives
                                // 2700/40 = 67 by integer division, so the gauge is 90 - 67 = 23
                                // pixels.
                                temp1.Height = 90 - (90 * int.Parse(AmbientTemp[11].ToString()) / int.Parse(t1upcompare));
                                temp1pic.BackColor = Color.Green;
                            }
                            eventtemp.Remove(devicename);
                            eventtemp.Add(devicename, "normal");
                        }
                    }

                    // Uses the same two-sided pattern as the temperature block, this time with
                    // h1lowercompare and h1upcompare.
                    if (float.Parse(AmbientTemp[12].ToString()) < int.Parse(h1lowercompare) | float.Parse(AmbientTemp[12].ToString()) > int.Parse(h1upcompare))
                    {
                        // The lower and upper tests mirror the temperature block; they write
                        // eventhumidity and recolor humiditi1pic.
                        if (float.Parse(AmbientTemp[12].ToString()) < int.Parse(h1lowercompare))
                        {
                            if (eventhumidity[devicename] != "lower")
                            {
                                if (devicename == deviceid)
                                {
                                    // Same 90-pixel gauge formula, scaled by h1upcompare. For
                                    // example, 45 against 90 gives 90 - 45 = 45.
                                    Humidity1.Height = 90 - (90 * int.Parse(AmbientTemp[12].ToString()) / int.Parse(h1upcompare));
                                    humiditi1pic.BackColor = Color.Yellow;
                                }
                                eventhumidity.Remove(devicename);
                                eventhumidity.Add(devicename, "lower");
                            }
                        }
                        if (float.Parse(AmbientTemp[12].ToString()) > int.Parse(h1upcompare))
                        {
                                 if (eventhumidity[devicename] != "upper")
                                 {
                                      if (devicename == deviceid)
                                      {
                                          Humidity1.Height = 90 - (90 * int.Parse(AmbientTemp[12].ToString()) / int.Parse(h1upcompare));
                                          humiditi1pic.BackColor = Color.Yellow;


                                      }

                                      eventhumidity.Remove(devicename);
                                      eventhumidity.Add(devicename, "upper");
                                 }
                          }
                    }
                    else
                        {     if (eventhumidity[devicename] != "normal")
                                {
                                      // A normal humidity paints humiditi1pic green, only for the
                                      // shown device and only on a transition.
                                      if (devicename == deviceid)
                                     {
                                         Humidity1.Height = 90 - (90 * int.Parse(AmbientTemp[12].ToString()) / int.Parse(h1upcompare));
                                         humiditi1pic.BackColor = Color.Green;


                                     }

                                      eventhumidity.Remove(devicename);
                                      eventhumidity.Add(devicename, "normal");
                                }
                            }
                }
                #endregion
                #region 第二湿度 第二温度
                // The second sensor pair is graded twice per poll, first from temp2reading and
                // humidityreading2, then from slots 6 and 7. This block needs both readings and
                // all four t2 and h2 limits, and a humidity of "0" skips it.
                if (humidityreading2 != "N/A" & humidityreading2 != "0" & humidityreading2 != "iperror" & temp2reading != "N/A" & temp2reading != "iperror" & t2lowercompare != "N/A" & t2lowercompare != "iperror" & t2upcompare != "N/A" & t2upcompare != "iperror" & h2upcompare != "N/A" & h2lowercompare != "iperror" & h2lowercompare != "N/A" & h2upcompare != "iperror")
                {
                    // This is the same strict two-sided test as for the first sensor, against
                    // t2lowercompare and t2upcompare.
                    if (float.Parse(temp2reading) < int.Parse(t2lowercompare) | float.Parse(temp2reading) > int.Parse(t2upcompare))
                    {
                        if (float.Parse(temp2reading) < int.Parse(t2lowercompare))
                        {
                            if (eventtemp2[devicename] != "lower")
                            {
                                if (devicename == deviceid)
                                {
                                    // The gauge formula scales by t2upcompare. For example, 20
                                    // against 40 gives 90 - 45 = 45.
                                    temp2.Height = 90 - (90 * int.Parse(temp2reading) / int.Parse(t2upcompare));
                                    temp2pic.BackColor = Color.Yellow;
                                }    
                                // eventtemp2 is shared with the slot 6 block below, which can
                                // overwrite this value later in the same poll.
                                eventtemp2.Remove(devicename);
                                eventtemp2.Add(devicename, "lower");
                            }
                        }
                        if (float.Parse(temp2reading) > int.Parse(t2upcompare))
                        {
                            if (eventtemp2[devicename] != "upper")
                            {
                                if (devicename == deviceid)
                                {
                                    temp2.Height = 90 - (90 * int.Parse(temp2reading) / int.Parse(t2upcompare));
                                    temp2pic.BackColor = Color.Yellow;
                                }
                                eventtemp2.Remove(devicename);
                                eventtemp2.Add(devicename, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventtemp2[devicename] != "normal")
                        {
                            if (devicename == deviceid)
                            {
                                // A normal reading repaints the gauge green. For example, 35
                                // against an upper limit of 40 gives 90 - 3150/40 = 90 - 78 = 12.
                                temp2.Height = 90 - (90 * int.Parse(temp2reading) / int.Parse(t2upcompare));
                                temp2pic.BackColor = Color.Green;
                            }
                            eventtemp2.Remove(devicename);
                            eventtemp2.Add(devicename, "normal");
                        }
                    }

                    // Humidity of the second pair is tested against the h2 limits. Its gauge
                    // scales by h2upcompare; for example, 60 against 80 gives 90 - 5400/80 = 90 -
                    // 67 = 23.
                    if (float.Parse(humidityreading2) < int.Parse(h2lowercompare) | float.Parse(humidityreading2) > int.Parse(h2upcompare))
                    {
                        if (float.Parse(humidityreading2) < int.Parse(h2lowercompare))
                        {
                            if (eventhumidity2[devicename] != "lower")
                            {
                                if (devicename == deviceid)
                                {
                                    Humidity2.Height = 90 - (90 * int.Parse(humidityreading2) / int.Parse(h2upcompare));
                                    humiditi2pic.BackColor = Color.Yellow;
                                }
                                // eventhumidity2 is also shared with the slot 7 test below.
                                eventhumidity2.Remove(devicename);
                                eventhumidity2.Add(devicename, "lower");
                            }
                        }
                        if (float.Parse(humidityreading2) > int.Parse(h2upcompare))
                        {
                            if (eventhumidity2[devicename] != "upper")
                            {
                                if (devicename == deviceid)
                                {
                                    Humidity2.Height = 90 - (90 * int.Parse(humidityreading2) / int.Parse(h2upcompare));
                                    humiditi2pic.BackColor = Color.Yellow;
                                }
                                eventhumidity2.Remove(devicename);
                                eventhumidity2.Add(devicename, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[devicename] != "normal")
                        {
                            if (devicename == deviceid)
                            {
                                Humidity2.Height = 90 - (90 * int.Parse(humidityreading2) / int.Parse(h2upcompare));
                                humiditi2pic.BackColor = Color.Green;
                            }
                            eventhumidity2.Remove(devicename);
                            eventhumidity2.Add(devicename, "normal");
                        }
                    }
                }
                // When both this block and the previous one run, the state left in eventtemp2 and
                // eventhumidity2 after the poll is this block's result. Each block writes whenever
                // its own result differs from the stored value, and this one runs last.
                if (AmbientTemp[7].ToString() != "0" & AmbientTemp[7].ToString() != "N/A" & AmbientTemp[7].ToString() != "iperror" & t2lowercompare != "N/A" & t2lowercompare != "iperror" & t2upcompare != "N/A" & t2upcompare != "iperror" & h2upcompare != "N/A" & h2lowercompare != "iperror" & h2lowercompare != "N/A" & h2upcompare != "iperror")
                {
                    // Slot 6 is parsed with float.Parse and compared against the t2 limits in
                    // exactly the same way as temp2reading.
                    if (float.Parse(AmbientTemp[6].ToString()) < int.Parse(t2lowercompare) | float.Parse(AmbientTemp[6].ToString()) > int.Parse(t2upcompare))
                    {
                        if (float.Parse(AmbientTemp[6].ToString()) < int.Parse(t2lowercompare))
                        {
                            if (eventtemp2[devicename] != "lower")
                            {
                                if (devicename == deviceid)
                                {
                                    temp2.Height = 90 - (90 * int.Parse(AmbientTemp[6].ToString()) / int.Parse(t2upcompare));
                                    temp2pic.BackColor = Color.Yellow;
                                }
                                eventtemp2.Remove(devicename);
                                eventtemp2.Add(devicename, "lower");
                            }
                        }
                        if (float.Parse(AmbientTemp[6].ToString()) > int.Parse(t2upcompare))
                        {
                            if (eventtemp2[devicename] != "upper")
                            {
                                if (devicename == deviceid)
                                {
                                    temp2.Height = 90 - (90 * int.Parse(AmbientTemp[6].ToString()) / int.Parse(t2upcompare));
                                    temp2pic.BackColor = Color.Yellow;
                                }
                                eventtemp2.Remove(devicename);
                                eventtemp2.Add(devicename, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventtemp2[devicename] != "normal")
                        {
                            if (devicename == deviceid)
                            {
                                // For example, a slot 6 value of 25 against t2upcompare 50 gives
                                // 90 - 2250/50 = 90 - 45 = 45.
                                temp2.Height = 90 - (90 * int.Parse(AmbientTemp[6].ToString()) / int.Parse(t2upcompare));
                                temp2pic.BackColor = Color.Green;
                            }
                            eventtemp2.Remove(devicename);
                            eventtemp2.Add(devicename, "normal");

                        }
                    }

                    // Humidity from slot 7 is compared against the same h2 limits as
                    // humidityreading2.
                    if (float.Parse(AmbientTemp[7].ToString()) < int.Parse(h2lowercompare) | float.Parse(AmbientTemp[7].ToString()) > int.Parse(h2upcompare))
                    {
                        if (float.Parse(AmbientTemp[7].ToString()) < int.Parse(h2lowercompare))
                        {
                            if (eventhumidity2[devicename] != "lower")
                            {
                                if (devicename == deviceid)
                                {
                                    Humidity2.Height = 90 - (90 * int.Parse(AmbientTemp[7].ToString()) / int.Parse(h2upcompare));
                                    humiditi2pic.BackColor = Color.Yellow;
                                }
                                eventhumidity2.Remove(devicename);
                                eventhumidity2.Add(devicename, "lower");
                            }
                        }
                        if (float.Parse(AmbientTemp[7].ToString()) > int.Parse(h2upcompare))
                        {
                            if (eventhumidity2[devicename] != "upper")
                            {
                                if (devicename == deviceid)
                                {
                                    Humidity2.Height = 90 - (90 * int.Parse(AmbientTemp[7].ToString()) / int.Parse(h2upcompare));
                                    humiditi2pic.BackColor = Color.Yellow;
                                }
                                eventhumidity2.Remove(devicename);
                                eventhumidity2.Add(devicename, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[devicename] != "normal")
                        {
                            if (devicename == deviceid)
                            {
                                Humidity2.Height = 90 - (90 * int.Parse(AmbientTemp[7].ToString()) / int.Parse(h2upcompare));
                                humiditi2pic.BackColor = Color.Green;
                            }
                            eventhumidity2.Remove(devicename);
                            eventhumidity2.Add(devicename, "normal");
                        }
                    }
                }
                #endregion
                #region 主电流推荐电流
                // currentbank is a comma list whose first field is the number of banks. ctemp
                // below is a comma list holding one raw reading per bank, in tenths.
                var currentbank = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", devicename);
                float currenttotal = 0;
                int currentnormal = 0;
                int overload = 0;
                int warning = 0;
                if (currentbank != "N/A" & currentbank != "iperror")
                {
                    string[] figure = currentbank.Split(',');
                    // bankinfo must parse as an int. It sizes currentdata and bounds both loops
                    // over the banks.
                    int bankinfo = int.Parse(figure[0]);
                    // currentdata keeps each bank's raw integer reading at index 0 to bankinfo -
                    // 1. A bank whose field is "N/A" or "iperror" stays at 0.
                    int[] currentdata = new int[bankinfo];
                    String ctemp = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", devicename);
                    string[] currentgathering = ctemp.Split(',');
                    // The loop counter runs from 5 to 4 + bankinfo, so currentloop - 5 indexes
                    // currentgathering from 0. For example, bankinfo 2 reads fields 0 and 1.
                    // currentgathering must hold at least bankinfo fields.
                    for (int currentloop = 5; currentloop <= 4 + bankinfo; currentloop++)
                    {
                        if (currentgathering[currentloop - 5].ToString() != "N/A" & currentgathering[currentloop - 5].ToString() != "iperror")
                        {
                            currentdata[currentloop - 5] = int.Parse(currentgathering[currentloop - 5].ToString());
                            // currenttotal sums the readings converted to whole units. For
                            // example, fields "123" and "80" give 12.3 + 8.0 = 20.3.
                            currenttotal = currenttotal + (float.Parse(currentgathering[currentloop - 5].ToString()) / 10);
                        }
                    }

                    overload = 0;
                    warning = 0;
                    currentnormal = 0;
                    // Each bank i reads its own limits under branch i + 1. Bank 0 therefore reads
                    // the same two addresses already read above as loadwarning and loadhighest.
                    for (int i = 0; i < bankinfo; i++)
                    {
                        var warnlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i + 1).ToString() + ".15.0", devicename);
                        var highlimit = pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i + 1).ToString() + ".16.0", devicename);
                        if (currentdata[i].ToString() != "N/A" & currentdata[i].ToString() != "iperror" & warnlimit != "N/A" & highlimit != "N/A" & warnlimit != "iperror" & highlimit != "iperror")
                        {
                            // highlimit is tested first and warnlimit second. A bank over
                            // the 16.0 value gets overload; otherwise a bank over the 15.0 value
                            // gets warning. Both values are compared to the reading as stored, in
                            // tenths.
                            if (currentdata[i] > int.Parse(highlimit))
                            {
                                overload = overload + 1;
                                // The bank's icon is set in both places where the device appears:
                                // under Nodes[value[1]].Nodes[value[2]] and under
                                // Nodes[0].Nodes[value[3]]. Child i is bank i. Image 3 goes with
                                // Overload, 2 with Warning and 0 with Normal throughout this
                                // method.
                                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].ImageIndex = 3;
                                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].SelectedImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].ImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].SelectedImageIndex = 3;
                                if (devicename == deviceid)
                                {
                                    // dataGridView1 rows are bank indexes, and column 2 holds the
                                    // bank status. The row is painted only for the shown device.
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView1.Rows[i].Cells[2].Value = "Overload";
                                }
                            }
                            else
                            {
                                 if ((currentdata[i] > int.Parse(warnlimit)))
                                {
                                    warning = warning + 1;
                                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].ImageIndex = 2;
                                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].SelectedImageIndex = 2;
                                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].ImageIndex = 2;
                                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].SelectedImageIndex = 2;
                                    if (devicename == deviceid)
                                    {
                                        dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Orange;
                                        dataGridView1.Rows[i].Cells[2].Value = "Warning";
                                    }
                                 }
                                 else
                                 {
                                     // A bank within its limits is counted and repainted only
                                     // while the device's stored per-bank state is not normal.
                                     // Once the state is normal, later normal polls leave the
                                     // icons and rows as they are.
                                     if (eventpercurrent[devicename] != "normal")
                                     {
                                         currentnormal = currentnormal + 1;
                                         treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].ImageIndex = 0;
                                         treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i].SelectedImageIndex = 0;
                                         treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].ImageIndex = 0;
                                         treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i].SelectedImageIndex = 0;
                                         if (devicename == deviceid)
                                         {
                                             dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.White;
                                             dataGridView1.Rows[i].Cells[2].Value = "Normal";
                                         }
                                     }
                                 }
                            }     
                        }
                    }
                    // This sets the per-bank verdict for the device. Any overloaded bank wins,
                    // then any bank with a warning. Normal is stored only when every bank was
                    // counted as normal; otherwise the previous state stays. For example, with 3
                    // banks, counts of 0 overload, 0 warning and 2 normal leave the state
                    // unchanged.
                    if(overload!=0)
                    {
                        if (eventpercurrent[devicename] != "overload")
                        {
                            eventpercurrent.Remove(devicename);
                            eventpercurrent.Add(devicename, "overload");
                        }
                    }
                    else
                    {
                         if (warning != 0)
                         {
                             if (eventpercurrent[devicename] != "warning")
                             {
                                 eventpercurrent.Remove(devicename);
                                 eventpercurrent.Add(devicename, "warning");
                             }
                         
                         }
                        else
                         {
                         
                             if(currentnormal==bankinfo)
                             {
                                 if (eventpercurrent[devicename] != "normal")
                                 {
                                     eventpercurrent.Remove(devicename);
                                     eventpercurrent.Add(devicename, "normal");
                                 }
                             } 
                         }
                    }
                }
                #endregion

                #region 安培计数据
                // Each threshold slot is divided by 10 with integer division, so "125" becomes
                // "12" and the fraction is dropped. Sentinel slots become "N/A". The pairs mark
                // which warning and overload limits are present: [0]/[1] for slot 8, [2]/[3] for
                // slot 9, and [4]/[5] for slot 10. The comparisons use the raw slots, in tenths.
                string[] calc = new string[8];
                for (int i = 0; i <= 7; i++)
                {
                    calc[i] = "N/A";
                    if (AmbientTemp[i].ToString() != "N/A" & AmbientTemp[i].ToString() != "iperror")
                    {
                        calc[i] = (int.Parse(AmbientTemp[i].ToString()) / 10).ToString();
                    }
                }

                // Total current grading falls back in three steps: first the limits in slots 0 and
                // 1, then the totalwarn and totalhigh pair, then the panel load limits against
                // currenttotal. Every level writes eventcurrent with the same transition-only rule
                // and paints the first gauge.
                if (AmbientTemp[8].ToString() != "N/A" & AmbientTemp[8].ToString() != "iperror")
                {
                    // calc can only hold "N/A" or a number, so the "iperror" test never matches.
                    if (calc[0] != "N/A" & calc[0] != "iperror" & calc[1] != "N/A")
                    {

                        // The reading in hundredths is compared against the threshold in tenths
                        // times 10. For example, a reading of 2100 against slot 1 = 200 counts as over.
                        if (float.Parse(AmbientTemp[8].ToString()) > int.Parse(AmbientTemp[1].ToString()) * 10)
                        {
                            if (eventcurrent[devicename] != "overload")
                            {
                                if (devicename == deviceid)
                                {
                                    // The gauge is 85 pixels tall, scaled by the overload limit.
                                    // For example, 800 against 200 gives 85 - 68000/2000 = 85 - 34
                                    // = 51 with integer division.
                                    TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(AmbientTemp[1].ToString()) * 10));
                                    // The color of pictureBox10 tracks the first channel's state:
                                    // red for overload, yellow for warning and green for normal.
                                    pictureBox10.BackColor = Color.Red;
                                }                               
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "overload");
                            }
                        }
                        else
                        {
                            // Warning uses slot 0 with the same ×10 scaling. For example, a
                            // reading of 1700 against slot 0 = 160 is over 1600 and so counts as a
                            // warning. The gauge still scales by the overload limit in slot 1.
                            if (float.Parse(AmbientTemp[8].ToString()) > int.Parse(AmbientTemp[0].ToString()) * 10)
                            {
                                if (eventcurrent[devicename] != "warning")
                                {
                                    if (devicename == deviceid)
                                    {
                                        TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(AmbientTemp[1].ToString()) * 10));
                                        pictureBox10.BackColor = Color.Yellow;
                                    }
                                    eventcurrent.Remove(devicename);
                                    eventcurrent.Add(devicename, "warning");
                                }
                            }
                            else
                            {
                                // A reading at or below slot 0 × 10 is normal, including one
                                // exactly equal to it.
                                if (eventcurrent[devicename] != "normal")
                                {
                                    if (devicename == deviceid)
                                    {
                                        TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(AmbientTemp[1].ToString()) * 10));
                                        pictureBox10.BackColor = Color.Green;
                                    }
                                    eventcurrent.Remove(devicename);
                                    eventcurrent.Add(devicename, "normal");
                                }
                            }
                        }
                    }
                    else
                    {
                        // These are read only when slot 0 or slot 1 is missing. Like those slots,
                        // they are multiplied by 10 before being compared with the reading.
                        var totalwarn = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", devicename);
                        var totalhigh = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", devicename);
                        if (totalhigh != "N/A" & totalhigh != "iperror" & totalwarn != "N/A" & totalwarn != "iperror")
                        {
                            // For example, a reading of 2500 against totalhigh 240 is over 2400,
                            // so it counts as overload.
                            if (int.Parse(AmbientTemp[8].ToString()) > int.Parse(totalhigh) * 10)
                            {
                                if (eventcurrent[devicename] != "overload")
                                {
                                    if (devicename == deviceid)
                                    {
                                        // The gauge divides by totalhigh with the ×10 used in the
                                        // comparison above.
                                        TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(totalhigh) * 10));
                                        pictureBox10.BackColor = Color.Red;
                                    }
                                    eventcurrent.Remove(devicename);
                                    eventcurrent.Add(devicename, "overload");
                                }
                            }
                            else
                            {
                                if (int.Parse(AmbientTemp[8].ToString()) > int.Parse(totalwarn) * 10)
                                {
                                    if (eventcurrent[devicename] != "warning")
                                    {
                                        if (devicename == deviceid)
                                        {
                                            TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(totalhigh) * 10));
                                            pictureBox10.BackColor = Color.Yellow;
                                        }
                                        eventcurrent.Remove(devicename);
                                        eventcurrent.Add(devicename, "warning");
                                    }
                                }
                                else
                                {
                                    if (eventcurrent[devicename] != "normal")
                                    {
                                        if (devicename == deviceid)
                                        {
                                            TotalCurrent1image.Height = 85 - (85 * int.Parse(AmbientTemp[8].ToString()) / (int.Parse(totalhigh) * 10));
                                            pictureBox10.BackColor = Color.Green;
                                        }
                                        eventcurrent.Remove(devicename);
                                        eventcurrent.Add(devicename, "normal");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (loadhighest != "N/A" & loadhighest != "iperror" & loadwarning != "N/A" & loadwarning != "iperror")
                            {
                                // currenttotal is multiplied by 10 to return to tenths before
                                // comparing with the panel limits. For example, 12.3 becomes 123.
                                // Here loadhighest, the 16.0 value, is the overload limit and
                                // loadwarning is the warning limit.
                                if (currenttotal * 10 > int.Parse(loadhighest))
                                {
                                    if (eventcurrent[devicename] != "overload")
                                    {
                                        if (devicename == deviceid)
                                        {
                                            // The gauge rounds currenttotal × 10 to an int before
                                            // the integer division. For example, 20.3 gives 203,
                                            // and against loadhighest 250 the height is 85 -
                                            // 17255/250 = 85 - 69 = 16.
                                            TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                            pictureBox10.BackColor = Color.Red;
                                        }
                                        eventcurrent.Remove(devicename);
                                        eventcurrent.Add(devicename, "overload");
                                    }
                                }
                                else
                                {
                                    // For example, a currenttotal of 20.3 is 203 tenths. That is
                                    // over a loadwarning of 200 but not over a loadhighest of 250,
                                    // so the state is warning.
                                    if (currenttotal * 10 > int.Parse(loadwarning))
                                    {
                                        if (eventcurrent[devicename] != "warning")
                                        {
                                            if (devicename == deviceid)
                                            {
                                                TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                                pictureBox10.BackColor = Color.Yellow;
                                            }
                                            eventcurrent.Remove(devicename);
                                            eventcurrent.Add(devicename, "warning");
                                        }
                                    }
                                    else
                                    {
                                        if (eventcurrent[devicename] != "normal")
                                        {
                                            if (devicename == deviceid)
                                            {
                                                TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                                pictureBox10.BackColor = Color.Green;
                                            }
                                            eventcurrent.Remove(devicename);
                                            eventcurrent.Add(devicename, "normal");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a total current reading, the summed bank current is graded directly
                    // against the panel load limits, just as in the innermost fallback above.
                    if (loadhighest != "N/A" & loadhighest != "iperror" & loadwarning != "N/A" & loadwarning != "iperror")
                    {
                        if (currenttotal * 10 > int.Parse(loadhighest))
                        {
                            if (eventcurrent[devicename] != "overload")
                            {
                                if (devicename == deviceid)
                                {
                                    TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                    pictureBox10.BackColor = Color.Red;
                                }
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "overload");
                            }
                        }
                        else
                        {
                            if (currenttotal * 10 > int.Parse(loadwarning))
                            {
                                if (eventcurrent[devicename] != "warning")
                                {
                                    if (devicename == deviceid)
                                    {
                                        TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                        pictureBox10.BackColor = Color.Yellow;
                                    }
                                    eventcurrent.Remove(devicename);
                                    eventcurrent.Add(devicename, "warning");
                                }
                            }
                            else
                            {
                                if (eventcurrent[devicename] != "normal")
                                {
                                    if (devicename == deviceid)
                                    {
                                        TotalCurrent1image.Height = 85 - (85 * (int)Math.Round(currenttotal * 10) / int.Parse(loadhighest));
                                        pictureBox10.BackColor = Color.Green;
                                    }
                                    eventcurrent.Remove(devicename);
                                    eventcurrent.Add(devicename, "normal");
                                }
                            }
                        }
                    }
                }
                //主电流1
                if (AmbientTemp[9].ToString() != "N/A" & AmbientTemp[9].ToString() != "iperror" & calc[2] != "N/A" & calc[3] != "N/A")
                {
                    // The second current channel writes the same eventcurrent entry as the first.
                    // It only raises the state the first channel set in this poll: warning and
                    // normal are written over a normal state only. Its limits are the raw
                    // slots 2 and 3, in tenths like the reading; it is skipped when either is missing.
                    if (float.Parse(AmbientTemp[9].ToString()) > int.Parse(AmbientTemp[3].ToString()))
                    {
                        if (eventcurrent[devicename] != "overload")
                        {
                            if (devicename == deviceid)
                            {
                                // For example, a reading of 150 against slot 3 = 200 gives 85 -
                                // 12750/200 = 85 - 63 = 22.
                                TotalCurrent2image.Height = 85 - (85 * int.Parse(AmbientTemp[9].ToString()) / int.Parse(AmbientTemp[3].ToString()));
                                pictureBox11.BackColor = Color.Red;
                            }
                            eventcurrent.Remove(devicename);
                            eventcurrent.Add(devicename, "overload");
                        }
                    }
                    else
                    {
                        if (float.Parse(AmbientTemp[9].ToString()) > int.Parse(AmbientTemp[2].ToString()))
                        {
                            if (eventcurrent[devicename] == "normal")
                            {
                                if (devicename == deviceid)
                                {
                                    TotalCurrent2image.Height = 85 - (85 * int.Parse(AmbientTemp[9].ToString()) / int.Parse(AmbientTemp[3].ToString()));
                                    pictureBox11.BackColor = Color.Yellow;
                                }
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "warning");
                            }
                        }
                        else
                        {
                            // When the stored state is already normal, writing normal again leaves
                            // the map unchanged. It still repaints the second gauge green, so
                            // while the state stays normal this gauge is refreshed on every poll.
                            if (eventcurrent[devicename] == "normal")
                            {
                                if (devicename == deviceid)
                                {
                                    TotalCurrent2image.Height = 85 - (85 * int.Parse(AmbientTemp[9].ToString()) / int.Parse(AmbientTemp[3].ToString()));
                                    pictureBox11.BackColor = Color.Green;
                                }
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "normal");
                            }
                        }
                    }
                }

                if (AmbientTemp[10].ToString() != "N/A" & AmbientTemp[10].ToString() != "iperror" & calc[4] != "N/A" & calc[5] != "N/A")
                {
                    // The third channel uses slot 5 as its overload limit and slot 4 as its
                    // warning limit, and writes the same shared eventcurrent entry in the same way.
                    if (float.Parse(AmbientTemp[10].ToString()) > int.Parse(AmbientTemp[5].ToString()))
                    {
                        if (eventcurrent[devicename] != "overload")
                        {
                            if (devicename == deviceid)
                            {
                                // For example, a reading of 90 against slot 5 = 120 gives 85 -
                                // 7650/120 = 85 - 63 = 22.
                                TotalCurrent3image.Height = 85 - (85 * int.Parse(AmbientTemp[10].ToString()) / int.Parse(AmbientTemp[5].ToString()));
                                pictureBox12.BackColor = Color.Red;
                            }
                            eventcurrent.Remove(devicename);
                            eventcurrent.Add(devicename, "overload");
                        }
                    }
                    else
                    {
                        if (float.Parse(AmbientTemp[10].ToString()) > int.Parse(AmbientTemp[4].ToString()))
                        {
                            if (eventcurrent[devicename] == "normal")
                            {
                                if (devicename == deviceid)
                                {
                                    TotalCurrent3image.Height = 85 - (85 * int.Parse(AmbientTemp[10].ToString()) / int.Parse(AmbientTemp[5].ToString()));
                                    pictureBox12.BackColor = Color.Yellow;
                                }
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "warning");
                            }
                        }
                        else
                        {
                            // As for the second channel, this repaints the third gauge on every
                            // poll while the shared state is normal.
                            if (eventcurrent[devicename] == "normal")
                            {
                                if (devicename == deviceid)
                                {
                                    TotalCurrent3image.Height = 85 - (85 * int.Parse(AmbientTemp[10].ToString()) / int.Parse(AmbientTemp[5].ToString()));
                                    pictureBox12.BackColor = Color.Green;
                                }
                                eventcurrent.Remove(devicename);
                                eventcurrent.Add(devicename, "normal");
                            }
                        }
                    }
                }
                #endregion
                #region pdu
                int overloadoutput = 0;
                int warnoutput = 0;
                int normaloutput = 0;
                // pdunumber only gates the outlet section. When it is present, outlets 1 to 12 are
                // read one by one, each with its own warning and high limits.
                var pdunumber = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", devicename);
                if (pdunumber != "N/A" & pdunumber != "iperror")
                {
                    overloadoutput = 0;
                    warnoutput = 0;
                    warnoutput = 0;
                    // The loop is fixed at 12 outlets. Outlet i maps to tree child i - 1 and to
                    // dataGridView1 row i - 1, so both need at least as many entries as the
                    // highest outlet that gets graded.
                    for (int i = 1; i <= 12; i++)
                    {
                        var outputcurrent = pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".2", devicename);
                        var outputwarn = pduadd(".1.3.6.1.4.1.17420.2.2.10." + i, devicename);
                        var outputhigh = pduadd(".1.3.6.1.4.1.17420.2.2.11." + i, devicename);
                        if (outputcurrent != "N/A" & outputcurrent != "iperror" & outputwarn != "N/A" & outputhigh != "N/A" & outputwarn != "iperror" & outputhigh != "iperror")
                        {
                            // Outlet readings are divided by 10 before being compared with limits
                            // in whole units. For example, "55" is 5.5, which is over a warning
                            // limit of 5 but not over a high limit of 6.
                            if (float.Parse(outputcurrent) / 10 > int.Parse(outputhigh))
                            {
                                overloadoutput = overloadoutput + 1;
                                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].ImageIndex = 3;
                                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].SelectedImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].ImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].SelectedImageIndex = 3;
                                if (devicename == deviceid)
                                {
                                    dataGridView1.Rows[i - 1].DefaultCellStyle.BackColor = Color.Red;
                                    // Column 8 holds the outlet status, separate from column 2,
                                    // which the banks use.
                                    dataGridView1.Rows[i - 1].Cells[8].Value = "Overload";
                                }

                            }
                            else
                            {
                                if ((float.Parse(outputcurrent) / 10 > int.Parse(outputwarn)))
                                {
                                    warnoutput = warnoutput + 1;
                                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].ImageIndex = 2;
                                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].SelectedImageIndex = 2;
                                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].ImageIndex = 2;
                                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].SelectedImageIndex = 2;
                                    if (devicename == deviceid)
                                    {
                                        dataGridView1.Rows[i - 1].DefaultCellStyle.BackColor = Color.Orange;
                                        dataGridView1.Rows[i - 1].Cells[8].Value = "Warning";
                                    }

                                }
                                else
                                {
                                    // The rule is the same as for banks: normal outlets are
                                    // counted and repainted only while eventpercurrent is not
                                    // normal.
                                    if (eventpercurrent[devicename] != "normal")
                                    {
                                        normaloutput = normaloutput + 1;
                                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].ImageIndex = 0;
                                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].Nodes[i - 1].SelectedImageIndex = 0;
                                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].ImageIndex = 0;
                                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].Nodes[i - 1].SelectedImageIndex = 0;
                                        if (devicename == deviceid)
                                        {
                                            dataGridView1.Rows[i - 1].DefaultCellStyle.BackColor = Color.White;
                                            dataGridView1.Rows[i - 1].Cells[8].Value = "Normal";
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Outlets write the same eventpercurrent entry as the banks, and they do so
                    // afterward, so a bank verdict can be replaced here. For example, an
                    // overloaded bank followed by an outlet warning leaves warning. Normal needs
                    // all 12 outlets to be counted; otherwise the earlier value stays.
                    if (overloadoutput != 0)
                    {
                        if (eventpercurrent[devicename] != "overload")
                        {
                            eventpercurrent.Remove(devicename);
                            eventpercurrent.Add(devicename, "overload");
                        }
                    }
                    else
                    {
                        if (warnoutput != 0)
                        {
                            if (eventpercurrent[devicename] != "warning")
                            {
                                eventpercurrent.Remove(devicename);
                                eventpercurrent.Add(devicename, "warning");
                            }

                        }
                        else
                        {

                            if (normaloutput == 12)
                            {
                                if (eventpercurrent[devicename] != "normal")
                                {
                                    eventpercurrent.Remove(devicename);
                                    eventpercurrent.Add(devicename, "normal");
                                }

                            }
                        }
                    }
                }
                #endregion
                #region datagridviewpicture
                // The device summary is drawn from the six maps. Overload on either current map
                // takes priority, then any warning or out-of-range sensor, then normal.
                if (eventcurrent[devicename] == "overload" | eventpercurrent[devicename] == "overload")
                {
                    foreach (DataGridViewRow dataGridViewRow in dataGridView3.Rows)
                    {

                        // dataGridView3 is searched for the row whose column 2 equals the device
                        // name. Column 3 gets the status text and column 0 the icon. Every row's
                        // column 2 must hold a value, since ToString() is called on it.
                        if (devicename == dataGridViewRow.Cells[2].Value.ToString())
                        {
                            // The status texts begin with a space: " Overload", " Warning" and "
                            // Normal". Any comparison against column 3 has to include that space.
                            dataGridViewRow.Cells[3].Value = " Overload";
                            dataGridViewRow.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.verload;
                            dataGridViewRow.DefaultCellStyle.BackColor = Color.Red;
                        }

                    }
                    // Overload marks the root node, the group node and both device nodes with
                    // image 3, whatever icons they had before.
                    treeView1.Nodes[0].ImageIndex = 3;
                    treeView1.Nodes[int.Parse(value[1])].ImageIndex = 3;
                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].ImageIndex = 3;
                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].ImageIndex = 3;

                    treeView1.Nodes[0].SelectedImageIndex = 3;
                    treeView1.Nodes[int.Parse(value[1])].SelectedImageIndex = 3;
                    treeView1.Nodes[0].Nodes[int.Parse(value[3])].SelectedImageIndex = 3;
                    treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].SelectedImageIndex = 3;
                }
                else if (eventpercurrent[devicename] == "warning" | eventcurrent[devicename] == "warning" | eventtemp[devicename] == "upper" | eventtemp2[devicename] == "upper" | eventtemp[devicename] == "lower" | eventtemp2[devicename] == "lower" | eventhumidity[devicename] == "upper" | eventhumidity2[devicename] == "upper" | eventhumidity[devicename] == "lower" | eventhumidity2[devicename] == "lower")
                {
                    // This is reached when neither current map holds overload but some map reports
                    // warning, upper or lower.
                    foreach (DataGridViewRow dataGridViewRow in dataGridView3.Rows)
                    {

                        if (devicename == dataGridViewRow.Cells[2].Value.ToString())
                        {
                            dataGridViewRow.Cells[3].Value = " Warning";
                            dataGridViewRow.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.warning;
                            dataGridViewRow.DefaultCellStyle.BackColor = Color.Orange;
                        }

                    }

                    // The root icon acts as a running worst state across devices. A warning is
                    // drawn on the tree only while the root is not already 3; otherwise this
                    // device's own nodes keep their earlier icons as well. Nothing in this method
                    // lowers the root from 3.
                    if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 3)
                    {
                        treeView1.Nodes[0].ImageIndex = 2;
                        treeView1.Nodes[int.Parse(value[1])].ImageIndex = 2;
                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].ImageIndex = 2;
                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].ImageIndex = 2;

                        treeView1.Nodes[0].SelectedImageIndex = 2;
                        treeView1.Nodes[int.Parse(value[1])].SelectedImageIndex = 2;
                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].SelectedImageIndex = 2;
                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].SelectedImageIndex = 2;
                    }
                }
                else if (eventpercurrent[devicename] == "normal" | eventcurrent[devicename] == "normal" | eventtemp[devicename] == "normal" | eventtemp2[devicename] == "normal" | eventhumidity[devicename] == "normal" | eventhumidity2[devicename] == "normal")
                {
                    // This is reached only when no map holds overload, warning, upper or lower,
                    // and at least one map holds normal. A device whose maps hold none of these
                    // values changes nothing in this pass.
                    foreach (DataGridViewRow dataGridViewRow in dataGridView3.Rows)
                    {

                        if (devicename == dataGridViewRow.Cells[2].Value.ToString())
                        {
                            dataGridViewRow.Cells[3].Value = " Normal";
                            dataGridViewRow.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.normal;
                            dataGridViewRow.DefaultCellStyle.BackColor = Color.White;
                        }

                    }
                    if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].ImageIndex != 2 & treeView1.Nodes[0].SelectedImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 2)
                    {
                        // Only the two device nodes go back to image 0. The root and group nodes
                        // are left alone, so a tree lit by an earlier warning or overload stays
                        // lit.
                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].ImageIndex = 0;
                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].ImageIndex = 0;

                        treeView1.Nodes[0].Nodes[int.Parse(value[3])].SelectedImageIndex = 0;
                        treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].SelectedImageIndex = 0;
                    }
                }
                #endregion

            }
            else
            {
                // For an unreachable device, the dataGridView3 icon changes, but the status text
                // in column 3 and the row color keep their last values.
                foreach (DataGridViewRow dataGridViewRow in dataGridView3.Rows)
                {

                    if (devicename == dataGridViewRow.Cells[2].Value.ToString())
                    {
                        dataGridViewRow.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.unreachable;
                    }

                }
                // The device nodes always show image 1 when the device is unreachable. The root
                // and group nodes switch to 1 only when the root is not already at warning or
                // overload.
                treeView1.Nodes[0].Nodes[int.Parse(value[3])].ImageIndex = 1;
                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].ImageIndex = 1;

                treeView1.Nodes[0].Nodes[int.Parse(value[3])].SelectedImageIndex = 1;
                treeView1.Nodes[int.Parse(value[1])].Nodes[int.Parse(value[2])].SelectedImageIndex = 1;

                if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].ImageIndex != 2 & treeView1.Nodes[0].SelectedImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 2)
                {
                    treeView1.Nodes[0].ImageIndex = 1;
                    treeView1.Nodes[int.Parse(value[1])].ImageIndex = 1;
                    treeView1.Nodes[0].SelectedImageIndex = 1;
                    treeView1.Nodes[int.Parse(value[1])].SelectedImageIndex = 1;
                }
            }
        }
   }
}
