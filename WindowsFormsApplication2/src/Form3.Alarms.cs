/*
 * Polls one device through pduadd, classifies its sensor, outlet, bank and output readings against
 * limits read from the same device, and paints the results into the tree, the grids and the
 * gauges. States live in the event maps, keyed by device address, and persist between calls. The
 * sensor checks write their map and repaint only when the stored state changes. Gauges and detail
 * grid rows are touched only for the device equal to deviceid. The closing summary reads every
 * map, so all checks must run before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net.Mail;
using System.Windows.Forms;
using System.Management;
using System.Timers;
using SnmpSharpNet;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using System.Drawing.Imaging;
using System.Windows.Forms.DataVisualization.Charting;

namespace WindowsFormsApplication2
{
    public partial class Form3 : Form
    {
       /// <summary>
       /// Takes a comma-separated string. The first field is the device address, used as the key of
       /// every state map and matched against dataGridView3 column 2. Then come an index into
       /// treeView1.Nodes, an index under that node, and an index under treeView1.Nodes[0]. For
       /// "host,2,1,4" the device's two tree nodes are Nodes[2].Nodes[1] and Nodes[0].Nodes[4].
       /// </summary>
       private void sendemail(object o)
       {
           Form.CheckForIllegalCrossThreadCalls = false;
          // The mail settings start empty. They stay empty when the stmp table has no row with
          // both a server and a sender, or when reading it fails at once.
          string server="";
          string userid="";
          string psw="";
          string sender="";
          string email1 = "";
          string email2 = "";
          string email3 = "";
          // The argument is only converted and split here. int1[0] is the device key; int1[1] to
          // int1[3] are parsed again at each tree access.
          string ipaddr0 = o.ToString();
          string[] int1 = ipaddr0.Split(',');
          string snmpServer = int1[0];
          // The result of this first query decides the path. "iperror" sends the call to the
          // unreachable branch at the end, while any other reply, "N/A" included, runs every check
          // below.
          if (this.pduadd(".1.3.6.1.2.1.1.5.0", snmpServer) !="iperror" ){
              OleDbConnection connection1 = new OleDbConnection();
              // Opens an Access database through the Jet OLE DB provider. Open sits outside the
              // try block, so a missing or locked file throws out of the method before any device
              // state is touched.
              connection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=C:\\" + "pdu.mdb";
              connection1.Open();
                try
                {
                    OleDbCommand command1 = new OleDbCommand();
                    command1.CommandType = CommandType.Text;
                    command1.Connection = connection1;
                    command1.CommandText = "SELECT server,userid,psw,sender,email1,email2,email3 FROM stmp";
                    OleDbDataReader columnValue1 = command1.ExecuteReader();
                    DataTable tableSchema1 = new DataTable();
                    for (int i3 = 0; i3 < columnValue1.FieldCount; i3++)
                    {
                        string columnName1 = columnValue1.GetName(i3);
                        tableSchema1.Columns.Add(columnName1);
                    }
                    // Reads every row. The condition below lets a later qualifying row overwrite
                    // an earlier one, so the last row with both a server and a sender wins.
                    while (columnValue1.Read())
                    {
                        // By the SELECT order, column 0 is server and column 3 is sender. A row
                        // missing either is skipped whole, so its recipient columns are ignored
                        // too.
                        if (columnValue1[0].ToString() != "" & columnValue1[3].ToString() != "")
                        {
                            server = columnValue1[0].ToString();
                            userid = columnValue1[1].ToString();
                            psw = columnValue1[2].ToString();
                            sender = columnValue1[3].ToString();
                            email1 = columnValue1[4].ToString();
                            email2 = columnValue1[5].ToString();
                            email3 = columnValue1[6].ToString();
                        }
                    }
                }
                catch (Exception) 
                {
                }
                // The empty catch swallows any exception while reading and leaves fields already
                // copied in place. The connection is closed on both paths before polling
                // continues.
                connection1.Close();
                // Eight limits for the two sensors, in lower/upper pairs, temperature before
                // humidity, going by how the blocks below compare them. Each may come back as
                // "N/A" or "iperror", so every block checks for those before int.Parse.
                string t1lowercompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.42.0", snmpServer);
                string t1upcompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.43.0", snmpServer);
                string h1lowercompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.44.0", snmpServer);
                string h1upcompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.45.0", snmpServer);
                string t2lowercompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.46.0", snmpServer); ;
                string t2upcompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.47.0", snmpServer); ;
                string h2lowercompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.48.0", snmpServer);
                string h2upcompare = this.pduadd(".1.3.6.1.4.1.17420.1.4.49.0", snmpServer);
                // These two limits are used only when no bank-1 limits exist. They are compared
                // with ten times totalCurrent, the summed outlet readings.
                string loadwarning = this.pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", snmpServer);
                string loadhighest = this.pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", snmpServer);
                // Slots 0 to 5 hold the bank limits as warning-then-high pairs for banks 1, 2 and
                // 3. Slots 6 and 7 hold the second sensor, 8 to 10 the bank currents, and 11 and
                // 12 the first sensor's temperature and humidity.
                string[] deginfo = new string[13];

                deginfo[0] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", snmpServer);
                deginfo[1] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", snmpServer);
                deginfo[2] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", snmpServer);
                deginfo[3] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", snmpServer);
                deginfo[4] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", snmpServer);
                deginfo[5] = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", snmpServer);
                deginfo[6] = this.pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", snmpServer);    // "temperature2"
                deginfo[7] = this.pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", snmpServer);    //"humidity2"
                deginfo[8] = this.pduadd(".1.3.6.1.4.1.17420.1.3.7.0", snmpServer);        //"totalcurrent1"
                deginfo[9] = this.pduadd(".1.3.6.1.4.1.17420.1.3.17.0", snmpServer);    //"totalcurrent2"
                deginfo[10] = this.pduadd(".1.3.6.1.4.1.17420.1.3.27.0", snmpServer);    //"totalcurrent3"
                deginfo[11] = this.pduadd(".1.3.6.1.4.1.17420.1.2.7.0", snmpServer);
                deginfo[12] = this.pduadd(".1.3.6.1.4.1.17420.1.2.8.0", snmpServer);
                // The second sensor is read a second way here, by the OIDs of slots 6 and 7
                // without the trailing .0. Both forms are checked below, and both feed eventtemp2
                // and eventhumidity2.
                string temp2Temp = this.pduadd(".1.3.6.1.4.1.17420.1.2.7.1", snmpServer);
                string humidity2Temp = this.pduadd(".1.3.6.1.4.1.17420.1.2.8.1", snmpServer);
                // Every value parsed below must be present and free of the sentinels. A humidity
                // reading of exactly "0" skips the whole block, temperature included, so both
                // first-sensor maps keep their earlier states.
                if (deginfo[11].ToString() != "N/A" & deginfo[11].ToString() != "iperror" & deginfo[12].ToString() != "0" & deginfo[12].ToString() != "N/A" & deginfo[12].ToString() != "iperror" & t1lowercompare !="iperror" & t1lowercompare != "N/A" & t1upcompare != "iperror" & t1upcompare != "N/A" & h1lowercompare !="iperror" & h1lowercompare != "N/A" & h1upcompare !="N/A" & h1upcompare != "iperror")
                {
                    // Out of range means below the lower limit or above the upper one, so a
                    // reading equal to a limit counts as in range. A reading of 24 against a lower
                    // limit of 25 counts as low.
                    if (float.Parse(deginfo[11].ToString()) < int.Parse(t1lowercompare) | float.Parse(deginfo[11].ToString()) > int.Parse(t1upcompare))
                    {
                        if (float.Parse(deginfo[11].ToString()) < int.Parse(t1lowercompare))
                        {
                            // The map write and the repaint happen only on a change of state. A
                            // reading that stays low across polls repaints nothing after the first
                            // poll.
                            if (eventtemp[snmpServer] != "lower")
                            {
                                // Only the device equal to deviceid has its gauge and colour
                                // drawn; other devices update the map alone.
                                if (snmpServer ==deviceid)
                                {
                                // The bar height shrinks as the reading rises, scaled by the upper
                                // limit even in this lower branch. Multiplying before dividing
                                // keeps integer precision: reading 25 with upper limit 50 gives 90
                                // - 2250 / 50 = 45.
                                temp1.Height = 90 - 90 * int.Parse(deginfo[11].ToString()) / int.Parse(t1upcompare);
                                temp1pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                // Remove followed by Add replaces the stored state for this device
                                // key.
                                eventtemp.Remove(snmpServer);
                                eventtemp.Add(snmpServer, "lower");
                            }
                        }
                        // Tested separately from the lower case. When the lower limit is below the
                        // upper one, at most one of the two can fire.
                        if (float.Parse(deginfo[11].ToString()) > int.Parse(t1upcompare))
                        {
                            if (eventtemp[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                temp1.Height = 90 - 90 * int.Parse(deginfo[11].ToString()) / int.Parse(t1upcompare);
                                temp1pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                eventtemp.Remove(snmpServer);
                                eventtemp.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        // An in-range reading turns the indicator green, again only when the
                        // stored state was something other than normal.
                        if (eventtemp[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            temp1.Height = 90 - 90 * int.Parse(deginfo[11].ToString()) / int.Parse(t1upcompare);
                            temp1pic.BackColor = System.Drawing.Color.Green;
                            }
                            eventtemp.Remove(snmpServer);
                            eventtemp.Add(snmpServer, "normal");
                        }
                    }
                    // Humidity follows the same three-way rules against the h1 limits and writes
                    // eventhumidity.
                    if (float.Parse(deginfo[12].ToString()) < int.Parse(h1lowercompare) | float.Parse(deginfo[12].ToString()) > int.Parse(h1upcompare))
                    {
                        if (float.Parse(deginfo[12].ToString()) < int.Parse(h1lowercompare))
                        {
                            if (eventhumidity[snmpServer] != "lower")
                            {
                                if (snmpServer ==deviceid)
                                {
                                // Reading 40 with upper limit 80 gives 90 - 3600 / 80 = 45.
                                Humidity1.Height = 90 - 90 * int.Parse(deginfo[12].ToString()) / int.Parse(h1upcompare);
                                humiditi1pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                eventhumidity.Remove(snmpServer);
                                eventhumidity.Add(snmpServer, "lower");
                            }
                        }
                        if (float.Parse(deginfo[12].ToString()) > int.Parse(h1upcompare))
                        {
                            if (eventhumidity[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                Humidity1.Height = 90 - 90 * int.Parse(deginfo[12].ToString()) / int.Parse(h1upcompare);
                                humiditi1pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                eventhumidity.Remove(snmpServer);
                                eventhumidity.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            Humidity1.Height = 90 - 90 * int.Parse(deginfo[12].ToString()) / int.Parse(h1upcompare);
                            humiditi1pic.BackColor = System.Drawing.Color.Green;
                            }
                            eventhumidity.Remove(snmpServer);
                            eventhumidity.Add(snmpServer, "normal");
                        }
                    }
                }
                // Guard for the second sensor's first form. As with the first sensor, a humidity
                // of "0" skips both its temperature and humidity tests.
                if (humidity2Temp !="0" & humidity2Temp!= "N/A" & humidity2Temp != "iperror" & temp2Temp !="N/A" & temp2Temp !="iperror" & t2lowercompare !="N/A" & t2lowercompare !="iperror" & t2upcompare !="N/A" & t2upcompare !="iperror" & h2lowercompare !="N/A" & h2lowercompare !="iperror" & h2upcompare !="N/A" & h2upcompare !="iperror")
                {
                    // Same three-way test as the first sensor, using the t2 limits and writing
                    // eventtemp2.
                    if (float.Parse(temp2Temp) < int.Parse(t2lowercompare) | float.Parse(temp2Temp) > int.Parse(t2upcompare))
                    {
                        if (float.Parse(temp2Temp) < int.Parse(t2lowercompare))
                        {
                            if (eventtemp2[snmpServer] != "lower")
                            {
                                if (snmpServer ==deviceid)
                                {
                                temp2.Height = 90 - 90 * int.Parse(temp2Temp) / int.Parse(t2upcompare);
                                temp2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventtemp2.Remove(snmpServer);
                                eventtemp2.Add(snmpServer, "lower");
                            }
                        }
                        if (float.Parse(temp2Temp) > int.Parse(t2upcompare))
                        {
                            if (eventtemp2[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                temp2.Height = 90 - 90 * int.Parse(temp2Temp) / int.Parse(t2upcompare);
                                temp2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventtemp2.Remove(snmpServer);
                                eventtemp2.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventtemp2[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            temp2.Height = 90 - 90 * int.Parse(temp2Temp) / int.Parse(t2upcompare);
                            temp2pic.BackColor = System.Drawing.Color.Green; 
                            }
                            eventtemp2.Remove(snmpServer);
                            eventtemp2.Add(snmpServer, "normal");
                        }
                    }
                    // Humidity of the second sensor against the h2 limits, written to
                    // eventhumidity2.
                    if (float.Parse(humidity2Temp) < int.Parse(h2lowercompare) | float.Parse(humidity2Temp) > int.Parse(h2upcompare))
                    {
                        if (float.Parse(humidity2Temp) < int.Parse(h2lowercompare))
                        {
                            if (eventhumidity2[snmpServer] != "lower")
                            {
                                if (snmpServer ==deviceid)
                                {
                                Humidity2.Height = 90 - 90 * int.Parse(humidity2Temp) / int.Parse(h2upcompare);
                                humiditi2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventhumidity2.Remove(snmpServer);
                                eventhumidity2.Add(snmpServer, "lower");
                            }
                        }
                        if (float.Parse(humidity2Temp) > int.Parse(h2upcompare))
                        {
                            if (eventhumidity2[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                Humidity2.Height = 90 - 90 * int.Parse(humidity2Temp) / int.Parse(h2upcompare);
                                humiditi2pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                eventhumidity2.Remove(snmpServer);
                                eventhumidity2.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            Humidity2.Height = 90 - 90 * int.Parse(humidity2Temp) / int.Parse(h2upcompare);
                            humiditi2pic.BackColor = System.Drawing.Color.Green;
                            }
                            eventhumidity2.Remove(snmpServer);
                            eventhumidity2.Add(snmpServer, "normal");
                        }
                    }
                }
                // The same tests on deginfo[6] and deginfo[7]. This block runs after the first
                // form and writes the same two maps. When both forms answer and disagree, the
                // state set here is the one the summary sees.
                if (deginfo[7].ToString() != "0" & deginfo[7].ToString() != "N/A" & deginfo[7].ToString() != "iperror" & t2lowercompare != "N/A" & t2lowercompare != "iperror" & t2upcompare != "N/A" & t2upcompare != "iperror" & h2lowercompare != "N/A" & h2lowercompare != "iperror" & h2upcompare != "N/A" & h2upcompare != "iperror")
                {
                    if (float.Parse(deginfo[6].ToString()) < int.Parse(t2lowercompare) | float.Parse(deginfo[6].ToString()) > int.Parse(t2upcompare))
                    {
                        if (float.Parse(deginfo[6].ToString()) < int.Parse(t2lowercompare))
                        {
                            if (eventtemp2[snmpServer] != "lower")
                            {
                                if (snmpServer ==deviceid)
                                {
                                temp2.Height = 90 - 90 * int.Parse(deginfo[6].ToString()) / int.Parse(t2upcompare);
                                temp2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventtemp2.Remove(snmpServer);
                                eventtemp2.Add(snmpServer, "lower");
                            }
                        }
                        if (float.Parse(deginfo[6].ToString()) > int.Parse(t2upcompare))
                        {
                            if (eventtemp2[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                temp2.Height = 90 - 90 * int.Parse(deginfo[6].ToString()) / int.Parse(t2upcompare);
                                temp2pic.BackColor = System.Drawing.Color.Yellow; 
                                }
                                eventtemp2.Remove(snmpServer);
                                eventtemp2.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventtemp2[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            temp2.Height = 90 - 90 * int.Parse(deginfo[6].ToString()) / int.Parse(t2upcompare);
                            temp2pic.BackColor = System.Drawing.Color.Green;
                            }
                            eventtemp2.Remove(snmpServer);
                            eventtemp2.Add(snmpServer, "normal");
                        }
                    }
                    // Humidity in this form uses deginfo[7] against the h2 limits.
                    if (float.Parse(deginfo[7].ToString()) < int.Parse(h2lowercompare) | float.Parse(deginfo[7].ToString()) > int.Parse(h2upcompare))
                    {
                        if (float.Parse(deginfo[7].ToString()) < int.Parse(h2lowercompare))
                        {
                            if (eventhumidity2[snmpServer] != "lower")
                            {
                                if (snmpServer ==deviceid)
                                {
                                Humidity2.Height = 90 - 90 * int.Parse(deginfo[7].ToString()) / int.Parse(h2upcompare);
                                humiditi2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventhumidity2.Remove(snmpServer);
                                eventhumidity2.Add(snmpServer, "lower");
                            }
                        }
                        if (float.Parse(deginfo[7].ToString()) > int.Parse(h2upcompare))
                        {
                            if (eventhumidity2[snmpServer] != "upper")
                            {
                                if (snmpServer ==deviceid)
                                {
                                Humidity2.Height = 90 - 90 * int.Parse(deginfo[7].ToString()) / int.Parse(h2upcompare);
                                humiditi2pic.BackColor = System.Drawing.Color.Yellow;
                                }
                                eventhumidity2.Remove(snmpServer);
                                eventhumidity2.Add(snmpServer, "upper");
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            Humidity2.Height = 90 - 90 * int.Parse(deginfo[7].ToString()) / int.Parse(h2upcompare);
                            humiditi2pic.BackColor = System.Drawing.Color.Green;
                            }
                            eventhumidity2.Remove(snmpServer);
                            eventhumidity2.Add(snmpServer, "normal");
                        }
                    }
                }
                // The outlet pass depends on this value. Its first comma-separated field is taken
                // as the outlet count, so "8,..." gives per = 8.
                string pformula = this.pduadd(".1.3.6.1.4.1.17420.1.2.5.0", snmpServer);
                // These stay 0 when the outlet count cannot be read, which leaves totalCurrent at
                // 0 for the outlet-sum test later.
                float totalCurrent = 0;
                int warning = 0;
                int overload = 0;
                int currentnormal = 0;
                if (pformula != "N/A" & pformula != "iperror")
                {
                    string[] arrepformula = pformula.Split(',');
                    int per = int.Parse(arrepformula[0]);
                    // A comma-separated list of raw outlet readings. It is indexed the same way as
                    // the tree children and the detail grid rows below.
                    string ppperinfo = this.pduadd(".1.3.6.1.4.1.17420.1.2.6.0", snmpServer);
                    string[] arrppperinfo = ppperinfo.Split(',');
                    // per is clamped between 0 and the number of list fields so the reading loop
                    // stays inside arrppperinfo. A count of 8 with only 6 fields gives per = 6. If
                    // this query returns "iperror", Split yields that one field, and the sentinel
                    // check below leaves it unread.
                    if (per < 0)
                    {
                        per = 0;
                    }
                    if (per > arrppperinfo.Length)
                    {
                        per = arrppperinfo.Length;
                    }
                    int[] snmpLoad = new int[per];
                    // j runs from 5 to per + 4 only so that j - 5 covers 0 to per - 1. Sentinel
                    // fields leave snmpLoad at 0 and add nothing. Readings "35" and "40" give
                    // totalCurrent 3.5 + 4.0 = 7.5.
                    for (int j = 5; j <= per + 4; j++)
                    {
                        if (arrppperinfo[j - 5].ToString() != "N/A" & arrppperinfo[j - 5].ToString() != "iperror")
                        {
                            snmpLoad[j - 5] = int.Parse(arrppperinfo[j - 5].ToString());
                            totalCurrent = totalCurrent + float.Parse(arrppperinfo[j - 5].ToString()) / 10;
                        }
                    }
                    // The tallies restart for this device's outlet pass.
                    warning = 0;
                    overload = 0;
                    currentnormal = 0;
                    for (int i4 = 0; i4 < per; i4++)
                    {
                        // Each outlet's limits come from its own OIDs, numbered from 1. They are
                        // compared in the same raw units as snmpLoad.
                        string warnlimit = this.pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i4 + 1) + ".15.0", snmpServer);
                        string highlimit = this.pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i4 + 1) + ".16.0", snmpServer);
                        // An outlet with a missing limit joins none of the three tallies.
                        // currentnormal then cannot reach per, and this pass writes no normal
                        // state.
                        if (snmpLoad[i4].ToString() != "N/A" & snmpLoad[i4].ToString() != "iperror" & warnlimit != "N/A" & highlimit != "N/A" & warnlimit != "iperror" & highlimit != "iperror")
                        {
                            // The high limit is tested first, so a reading above both counts once,
                            // as overload. With limits 80 and 100, a reading of 120 is overload,
                            // 90 is warning and 80 is normal.
                            if (snmpLoad[i4] > int.Parse(highlimit))
                            {
                                overload++;
                                // Each outlet appears under both of the device's tree nodes, and
                                // both are set so the two views agree. In this method image 3
                                // marks overload, 2 warning, 0 normal and 1 unreachable.
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].ImageIndex = 3;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].SelectedImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].ImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].SelectedImageIndex = 3;
                                if (snmpServer == deviceid)
                                {
                                    // Detail grid row i4 stands for outlet i4, and column 2 holds
                                    // its status text.
                                    dataGridView1.Rows[i4].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView1.Rows[i4].Cells[2].Value = "Overload";
                                }
                            }
                            else if (snmpLoad[i4] > int.Parse(warnlimit))
                            {
                                warning++;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].ImageIndex = 2;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].SelectedImageIndex = 2;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].ImageIndex = 2;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].SelectedImageIndex = 2;
                                if (snmpServer == deviceid)
                                {
                                    dataGridView1.Rows[i4].DefaultCellStyle.BackColor = Color.Orange;
                                    dataGridView1.Rows[i4].Cells[2].Value = "Warning";
                                }
                            }
                            else
                            {
                                // Normal ports are repainted only while the device-level state is
                                // not already normal. currentnormal counts them only in that case.
                                if (eventpercurrent[snmpServer] != "normal")
                                {
                                    currentnormal = currentnormal + 1;
                                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].ImageIndex = 0;
                                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4].SelectedImageIndex = 0;
                                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].ImageIndex = 0;
                                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4].SelectedImageIndex = 0;
                                    if (snmpServer == deviceid)
                                    {
                                        dataGridView1.Rows[i4].DefaultCellStyle.BackColor = Color.White;
                                        dataGridView1.Rows[i4].Cells[2].Value = "Normal";
                                    }
                                }
                            }
                        }
                    }
                    // Overload outranks warning, and normal is written only when every outlet was
                    // counted normal. With per = 8, one overload and two warnings give overload.
                    // When the stored state is already normal, currentnormal stays 0 and nothing
                    // is written. When per is 0, the tally 0 equals per and the state becomes
                    // normal.
                    if (overload != 0)
                    {
                        if (eventpercurrent[snmpServer] != "overload")
                        {
                            eventpercurrent.Remove(snmpServer);
                            eventpercurrent.Add(snmpServer, "overload");
                        }
                    }
                    else if (warning != 0)
                    {
                        if (eventpercurrent[snmpServer] != "warning")
                        {
                            eventpercurrent.Remove(snmpServer);
                            eventpercurrent.Add(snmpServer, "warning");
                        }
                    }
                    else if (currentnormal == per)
                    {
                        if (eventpercurrent[snmpServer] != "normal")
                        {
                            eventpercurrent.Remove(snmpServer);
                            eventpercurrent.Add(snmpServer, "normal");
                        }
                    }
                }
                // Entries 0 to 7 are divided by 10 using integer division. For example, 125
                // becomes 12. The comparisons below use the raw limits in deginfo, in tenths,
                // times 10 for the bank 1 reading in hundredths.
                string[] info = new string[8];
                // info mirrors slots 0 to 7. Below it serves only as an "N/A" check on the bank
                // limits.
                for (int i5 = 0; i5 <= 7; i5++)
                {
                    info[i5] = "N/A";
                    if (deginfo[i5].ToString() != "N/A" & deginfo[i5].ToString() != "iperror")
                    {
                        info[i5] = (int.Parse(deginfo[i5].ToString()) / 10).ToString();
                    }
                }
                // Bank 1's current decides the path. With its limits, the reading is compared
                // against them. Without them, separate total limits are tried, then the outlet-sum
                // limits.
                if (deginfo[8].ToString() != "N/A" & deginfo[8].ToString() != "iperror")
                {
                    if (info[0] != "N/A" & info[0] != "iperror" & info[1] != "N/A")
                    {
                        // deginfo[1] is the high limit and deginfo[0] the warning limit, so the high
                        // test must come first.
                        if (float.Parse(deginfo[8].ToString()) > int.Parse(deginfo[1].ToString()) * 10)
                        {
                            // Each state branch in this chain writes and repaints only on a
                            // change.
                            if (eventcurrent[snmpServer] != "overload")
                            {
                                if (snmpServer ==deviceid)
                            {
                                // Bank 1's bar uses the high limit times 10 as its scale. Limit
                                // 160 and reading 800 give 85 - 68000 / 1600 = 85 - 42 = 43, with
                                // the fraction dropped.
                                TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(deginfo[1].ToString()) * 10);
                                pictureBox10.BackColor = System.Drawing.Color.Red;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "overload");
                            }
                        }
                        else if (float.Parse(deginfo[8].ToString()) > int.Parse(deginfo[0].ToString()) * 10)
                        {
                            // Above the warning limit but not above the high one.
                            if (eventcurrent[snmpServer] != "warning")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(deginfo[1].ToString()) * 10);
                                pictureBox10.BackColor = System.Drawing.Color.Yellow;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "warning");
                            }
                        }
                        else
                        {
                            // Within both limits; turns the indicator green.
                            if (eventcurrent[snmpServer] != "normal")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(deginfo[1].ToString()) * 10);
                                pictureBox10.BackColor = System.Drawing.Color.Green;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "normal");
                            }
                        }
                    }
                    else
                    {
                        // Fallback when the bank-1 limits in slots 0 and 1 are missing. Two
                        // separate total limits are fetched, and if they are missing too, the
                        // outlet-sum limits are tried.
                        string totalwarn = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", snmpServer);
                        string totalhigh = this.pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", snmpServer);
                        if (totalhigh != "N/A" & totalhigh != "iperror" & totalwarn != "N/A" & totalwarn != "iperror")
                        {
                            // In this fallback the limits are multiplied by 10 to match the reading
                            // in hundredths, in the gauge below as well.
                            if (int.Parse(deginfo[8].ToString()) > int.Parse(totalhigh) * 10)
                            {
                                if (eventcurrent[snmpServer] != "overload")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    // Limit 16 scales to 160, and reading 80 gives 85 - 6800 / 160
                                    // = 85 - 42 = 43.
                                    TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(totalhigh) * 10);
                                    pictureBox10.BackColor = System.Drawing.Color.Red;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "overload");
                                }
                            }
                            else if (int.Parse(deginfo[8].ToString()) > int.Parse(totalwarn) * 10)
                            {
                                if (eventcurrent[snmpServer] != "warning")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(totalhigh) * 10);
                                    pictureBox10.BackColor = System.Drawing.Color.Yellow;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "warning");
                                }
                            }
                            else
                            {
                                if (eventcurrent[snmpServer] != "normal")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    TotalCurrent1image.Height = 85 - 85 * int.Parse(deginfo[8].ToString()) / (int.Parse(totalhigh) * 10);
                                    pictureBox10.BackColor = System.Drawing.Color.Green;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "normal");
                                }
                            }
                        }
                        else if (loadwarning != "N/A" & loadwarning != "iperror" & loadhighest != "N/A" & loadhighest != "iperror")
                        {
                            // totalCurrent holds the outlet sum divided by 10, so multiplying by
                            // 10 compares raw sums with raw limits: readings 35 and 40 give 75.
                            // When the outlet pass did not run, totalCurrent is 0, and the state
                            // comes out normal for any non-negative limits.
                            if (totalCurrent * 10 > int.Parse(loadhighest))
                            {
                                if (eventcurrent[snmpServer] != "overload")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    // Math.Round rounds half to even by default, so 74.5 becomes
                                    // 74. A sum of 75 with loadhighest 150 gives 85 - 6375 / 150 =
                                    // 85 - 42 = 43.
                                    TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                                    pictureBox10.BackColor = System.Drawing.Color.Red;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "overload");
                                }
                            }
                            else if (totalCurrent * 10 > int.Parse(loadwarning))
                            {
                                if (eventcurrent[snmpServer] != "warning")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                                    pictureBox10.BackColor = System.Drawing.Color.Yellow;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "warning");
                                }
                            }
                            else
                            {
                                if (eventcurrent[snmpServer] != "normal")
                                {
                                    if (snmpServer ==deviceid)
                            {
                                    TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                                    pictureBox10.BackColor = System.Drawing.Color.Green;
                                }
                                    eventcurrent.Remove(snmpServer);
                                    eventcurrent.Add(snmpServer, "normal");
                                }
                            }
                        }
                    }
                }
                else if (loadwarning != "N/A" & loadwarning != "iperror" & loadhighest != "N/A" & loadhighest != "iperror")
                {
                    // Reached when the bank-1 reading itself is missing. The same outlet-sum test
                    // as the inner fallback runs.
                    if (totalCurrent * 10 > int.Parse(loadhighest))
                    {
                        if (eventcurrent[snmpServer] != "overload")
                        {
                            if (snmpServer ==deviceid)
                            {
                            TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                            pictureBox10.BackColor = System.Drawing.Color.Red;
                            }
                            eventcurrent.Remove(snmpServer);
                            eventcurrent.Add(snmpServer, "overload");
                        }
                    }
                    else if (totalCurrent * 10 > int.Parse(loadwarning))
                    {
                        if (eventcurrent[snmpServer] != "warning")
                        {
                            if (snmpServer ==deviceid)
                            {
                            TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                            pictureBox10.BackColor = System.Drawing.Color.Yellow;
                            }
                            eventcurrent.Remove(snmpServer);
                            eventcurrent.Add(snmpServer, "warning");
                        }
                    }
                    else
                    {
                        if (eventcurrent[snmpServer] != "normal")
                        {
                            if (snmpServer ==deviceid)
                            {
                            TotalCurrent1image.Height = 85 - 85 * (int)Math.Round(totalCurrent * 10) / int.Parse(loadhighest);
                            pictureBox10.BackColor = System.Drawing.Color.Green;
                            }
                            eventcurrent.Remove(snmpServer);
                            eventcurrent.Add(snmpServer, "normal");
                        }
                    }
                }
                // Bank 2 and bank 3 write to the same eventcurrent key as bank 1. A later bank
                // only raises the state the banks before it set in this pass: warning and normal
                // are written over a normal state only.
                if (deginfo[9].ToString() != "N/A" & deginfo[9].ToString() != "iperror" & info[2] != "N/A" & info[3] != "N/A")
                {
                        // deginfo[3] and deginfo[2] are bank 2's high and warning limits, in
                        // tenths like the reading; the bank is skipped when either is missing.
                        if (float.Parse(deginfo[9].ToString()) > int.Parse(deginfo[3].ToString()))
                        {
                            // An overload on bank 2 raises whatever bank 1 left, warning or
                            // normal, to overload.
                            if (eventcurrent[snmpServer] != "overload")
                            {
                                if (snmpServer ==deviceid)
                            {
                                // Bank 2's limits are not multiplied by 10. High limit 100 and
                                // reading 60 give 85 - 5100 / 100 = 34.
                                TotalCurrent2image.Height = 85 - 85 * int.Parse(deginfo[9].ToString()) / int.Parse(deginfo[3].ToString());
                                pictureBox11.BackColor = System.Drawing.Color.Red;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "overload");
                            }
                        }
                        else if (float.Parse(deginfo[9].ToString()) > int.Parse(deginfo[2].ToString()))
                        {
                            // If bank 1 left warning and bank 2 is also in its warning range,
                            // nothing is written and pictureBox11 keeps its previous colour.
                            if (eventcurrent[snmpServer] == "normal")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent2image.Height = 85 - 85 * int.Parse(deginfo[9].ToString()) / int.Parse(deginfo[3].ToString());
                                pictureBox11.BackColor = System.Drawing.Color.Yellow;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "warning");
                            }
                        }
                        else
                        {
                            // Writing normal over normal keeps the state but repaints bank 2's
                            // gauge in green on every poll while the state is normal.
                            if (eventcurrent[snmpServer] == "normal")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent2image.Height = 85 - 85 * int.Parse(deginfo[9].ToString()) / int.Parse(deginfo[3].ToString());
                                pictureBox11.BackColor = System.Drawing.Color.Green;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "normal");
                            }
                        }
                }
                // Bank 3 runs after bank 2 and sees the state bank 2 left, under the same rules.
                if (deginfo[10].ToString() != "N/A" & deginfo[10].ToString() != "iperror" & info[4] != "N/A" & info[5] != "N/A")
                {
                        // deginfo[5] and deginfo[4] are bank 3's high and warning limits.
                        if (float.Parse(deginfo[10].ToString()) > int.Parse(deginfo[5].ToString()))
                        {
                            if (eventcurrent[snmpServer] != "overload")
                            {
                                if (snmpServer ==deviceid)
                            {
                                // Scaled by bank 3's high limit in slot 5, without the factor of
                                // 10.
                                TotalCurrent3image.Height = 85 - 85 * int.Parse(deginfo[10].ToString()) / int.Parse(deginfo[5].ToString());
                                pictureBox12.BackColor = System.Drawing.Color.Red;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "overload");
                            }
                        }
                        else if (float.Parse(deginfo[10].ToString()) > int.Parse(deginfo[4].ToString()))
                        {
                            if (eventcurrent[snmpServer] == "normal")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent3image.Height = 85 - 85 * int.Parse(deginfo[10].ToString()) / int.Parse(deginfo[5].ToString());
                                pictureBox12.BackColor = System.Drawing.Color.Yellow;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "warning");
                            }
                        }
                        else
                        {
                            if (eventcurrent[snmpServer] == "normal")
                            {
                                if (snmpServer ==deviceid)
                            {
                                TotalCurrent3image.Height = 85 - 85 * int.Parse(deginfo[10].ToString()) / int.Parse(deginfo[5].ToString());
                                pictureBox12.BackColor = System.Drawing.Color.Green;
                            }
                                eventcurrent.Remove(snmpServer);
                                eventcurrent.Add(snmpServer, "normal");
                            }
                        }
                }
                // The output pass tallies up to twelve outputs and writes eventpercurrent after
                // the outlet pass has written it.
                int warnoutput = 0;
                int overloadoutput = 0;
                int normaloutput = 0;
                // This value serves only as a presence test. The output readings come from
                // per-output OIDs below.
                string outputload = this.pduadd(".1.3.6.1.4.1.17420.2.2.9.1", snmpServer);
                if (outputload != "N/A" & outputload != "iperoor")
                {
                    warnoutput = 0;
                    overloadoutput = 0;
                    overloadoutput = 0;
                    // Outputs are numbered 1 to 12 in the OIDs, while tree children and grid rows
                    // use i4 - 1. These are the same indices the outlet pass used, so an output's
                    // icon replaces the outlet icon at that index.
                    for (int i4 = 1; i4 <= 12; i4++)
                    {
                        string outputcurrent = this.pduadd(".1.3.6.1.4.1.17420.2.3." + i4 + ".2", snmpServer);
                        string outputwarn = this.pduadd(".1.3.6.1.4.1.17420.2.2.10." + i4, snmpServer);
                        string outputhigh = this.pduadd(".1.3.6.1.4.1.17420.2.2.11." + i4, snmpServer);
                        if (outputcurrent != "N/A" & outputcurrent != "iperror" & outputwarn != "N/A" & outputhigh != "N/A" & outputwarn != "iperror" & outputhigh != "iperror")
                        {
                            // The raw output reading is divided by 10 before it is compared with
                            // whole-unit limits. "125" gives 12.5, which is an overload against a
                            // high limit of 12.
                            if (float.Parse(outputcurrent) / 10 > int.Parse(outputhigh))
                            {
                                overloadoutput++;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].ImageIndex = 3;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].SelectedImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].ImageIndex = 3;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].SelectedImageIndex = 3;
                                if (snmpServer == deviceid)
                                {
                                    dataGridView1.Rows[i4 - 1].DefaultCellStyle.BackColor = Color.Red;
                                    // Column 8 holds the output status text.
                                    dataGridView1.Rows[i4 - 1].Cells[8].Value = "Overload";
                                }
                            }
                            else if (float.Parse(outputcurrent) / 10 > int.Parse(outputwarn))
                            {
                                warnoutput++;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].ImageIndex = 2;
                                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].SelectedImageIndex = 2;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].ImageIndex = 2;
                                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].SelectedImageIndex = 2;
                                if (snmpServer == deviceid)
                                {
                                    dataGridView1.Rows[i4 - 1].DefaultCellStyle.BackColor = Color.Orange;
                                    dataGridView1.Rows[i4 - 1].Cells[8].Value = "Warning";
                                }
                            }
                            else
                            {
                                // Same gate as the outlet pass: normal outputs are repainted and
                                // counted only while eventpercurrent is not already normal.
                                if (eventpercurrent[snmpServer] != "normal")
                                {
                                    normaloutput = normaloutput + 1;
                                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].ImageIndex = 0;
                                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].Nodes[i4 - 1].SelectedImageIndex = 0;
                                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].ImageIndex = 0;
                                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].Nodes[i4 - 1].SelectedImageIndex = 0;
                                    if (snmpServer == deviceid)
                                    {
                                        dataGridView1.Rows[i4 - 1].DefaultCellStyle.BackColor = Color.White;
                                        dataGridView1.Rows[i4 - 1].Cells[8].Value = "Normal";
                                    }
                                }
                            }
                        }
                    }
                }
                // This runs even when the output probe failed; the tallies then stay 0,
                // normaloutput cannot equal 12, and the outlet pass's state stands. Otherwise a
                // nonzero tally replaces the outlet result. Outputs with only warnings therefore
                // turn an outlet overload into warning.
                if (overloadoutput != 0)
                {
                    if (eventpercurrent[snmpServer] != "overload")
                    {
                        eventpercurrent.Remove(snmpServer);
                        eventpercurrent.Add(snmpServer, "overload");
                    }
                }
                else if (warnoutput != 0)
                {
                    if (eventpercurrent[snmpServer] != "warning")
                    {
                        eventpercurrent.Remove(snmpServer);
                        eventpercurrent.Add(snmpServer, "warning");
                    }
                }
                else if (normaloutput == 12)
                {
                    if (eventpercurrent[snmpServer] != "normal")
                    {
                        eventpercurrent.Remove(snmpServer);
                        eventpercurrent.Add(snmpServer, "normal");
                    }
                }
                // In this method the sensor maps hold only lower, upper or normal, so only the two
                // current maps can signal overload.
                if (eventcurrent[snmpServer] == "overload" | eventpercurrent[snmpServer] == "overload")
                {
                    // Only the dataGridView3 rows whose column 2 equals the device key change. The
                    // status text keeps its leading space.
                    foreach (DataGridViewRow r in dataGridView3.Rows)
                    {
                    if (snmpServer == r.Cells[2].Value.ToString())
                    {
                            r.Cells[3].Value = " Overload";
                            r.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.verload;
                            r.DefaultCellStyle.BackColor = Color.Red;
                    }

                    }
                    // All four tree nodes tied to the device, the root included, take the overload
                    // icon. Nothing in this method sets the root back to normal, and the later
                    // branches skip a root showing overload, so that icon stays.
                    treeView1.Nodes[0].ImageIndex = 3;
                    treeView1.Nodes[int.Parse(int1[1])].ImageIndex = 3;
                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].ImageIndex = 3;
                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].ImageIndex = 3;
                    treeView1.Nodes[0].SelectedImageIndex = 3;
                    treeView1.Nodes[int.Parse(int1[1])].SelectedImageIndex = 3;
                    treeView1.Nodes[0].Nodes[int.Parse(int1[3])].SelectedImageIndex = 3;
                    treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].SelectedImageIndex = 3;
                }
                else if (eventpercurrent[snmpServer] == "warning" | eventcurrent[snmpServer] == "warning" | eventtemp[snmpServer] == "upper" | eventtemp2[snmpServer] == "upper" | eventtemp[snmpServer] == "lower" | eventtemp2[snmpServer] == "lower" | eventhumidity[snmpServer] == "upper" | eventhumidity2[snmpServer] == "upper" | eventhumidity[snmpServer] == "lower" | eventhumidity2[snmpServer] == "lower")
                {
                    // Warning covers a current warning or any sensor outside its limits, in either
                    // direction.
                    foreach (DataGridViewRow r in dataGridView3.Rows)
                    {
                        if (snmpServer == r.Cells[2].Value.ToString())
                        {
                            r.Cells[3].Value = " Warning";
                            r.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.warning;
                            r.DefaultCellStyle.BackColor = Color.Orange;
                        }

                    }
                    // When the root already shows overload, the device's own nodes are not
                    // repainted either, so they keep their earlier icons.
                    if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 3)
                    {
                        treeView1.Nodes[0].ImageIndex = 2;
                        treeView1.Nodes[int.Parse(int1[1])].ImageIndex = 2;
                        treeView1.Nodes[0].Nodes[int.Parse(int1[3])].ImageIndex = 2;
                        treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].ImageIndex = 2;
                        treeView1.Nodes[0].SelectedImageIndex = 2;
                        treeView1.Nodes[int.Parse(int1[1])].SelectedImageIndex = 2;
                        treeView1.Nodes[0].Nodes[int.Parse(int1[3])].SelectedImageIndex = 2;
                        treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].SelectedImageIndex = 2;
                    }
                }
                else if (eventpercurrent[snmpServer] == "normal" | eventcurrent[snmpServer] == "normal" | eventtemp[snmpServer] == "normal" | eventtemp2[snmpServer] == "normal" | eventhumidity[snmpServer] == "normal" | eventhumidity2[snmpServer] == "normal")
                {
                    // Reached when no map holds an overload or warning state but at least one map
                    // holds normal.
                    foreach (DataGridViewRow r in dataGridView3.Rows)
                    {

                        if (snmpServer == r.Cells[2].Value.ToString())
                        {
                            r.Cells[3].Value = " Normal";
                            r.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.normal;
                            r.DefaultCellStyle.BackColor = Color.White;
                        }
                    }
                    // Only the two device nodes return to 0, and only while the root shows neither
                    // overload nor warning. The root and node int1[1] keep their icons.
                    if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].ImageIndex != 2 &treeView1.Nodes[0].SelectedImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 2)
                    {
                        treeView1.Nodes[0].Nodes[int.Parse(int1[3])].ImageIndex = 0;
                        treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].ImageIndex = 0;
                        treeView1.Nodes[0].Nodes[int.Parse(int1[3])].SelectedImageIndex = 0;
                        treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].SelectedImageIndex = 0;
                    }
                }
                }
            else
           {
              // Unreachable devices only get a new icon in dataGridView3. The status text and row
              // colour keep their last values.
              foreach (DataGridViewRow r in dataGridView3.Rows)
                {
                    if (snmpServer == r.Cells[2].Value.ToString())
                    {
                            r.Cells[0].Value = WindowsFormsApplication2.Properties.Resources.unreachable;
                    }
                }
                // The device nodes take the unreachable icon whatever the root shows.
                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].ImageIndex = 1;
                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].ImageIndex = 1;
                treeView1.Nodes[0].Nodes[int.Parse(int1[3])].SelectedImageIndex = 1;
                treeView1.Nodes[int.Parse(int1[1])].Nodes[int.Parse(int1[2])].SelectedImageIndex = 1;
                // The root and node int1[1] drop to the unreachable icon only when the root shows
                // neither overload nor warning. A normal icon, 0, is overwritten.
                if (treeView1.Nodes[0].ImageIndex != 3 & treeView1.Nodes[0].ImageIndex != 2 & treeView1.Nodes[0].SelectedImageIndex != 3 & treeView1.Nodes[0].SelectedImageIndex != 2)
                {
                    treeView1.Nodes[0].ImageIndex = 1;
                    treeView1.Nodes[int.Parse(int1[1])].ImageIndex = 1;
                    treeView1.Nodes[0].SelectedImageIndex = 1;
                    treeView1.Nodes[int.Parse(int1[1])].SelectedImageIndex = 1;
                }
            }
        }
    }
}
