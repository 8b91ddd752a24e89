/*
 * Builds and refreshes the device tree and logs per-group current readings, using SNMP v1 GET
 * requests (community "public", port 161) against device addresses stored in a local Access
 * database. The pduadd and pduadd2 helpers wrap a single GET and return the value, or one of the
 * sentinel strings "N/A" and "iperror"; every other method branches on those strings. loadallip
 * reads the active groups, checks that each address answers, and starts a pduinfothread thread for
 * it. savegroupdata adds up each group's outlet currents and hands one total per group to
 * savegroupdatabase, which inserts it into each configured MySQL or SQL Server database or into
 * the local Access file. The menu handlers stop the background thread and both timers before
 * opening an editing dialog, and run form1_Load again when that dialog closes.
 */
using System;
using System.Net; 
using System.Windows.Forms;
using System.Data.OleDb;
using System.Threading;
using System.ServiceProcess;
using SnmpSharpNet;
using MySql.Data.MySqlClient;
using System.Data;
using Microsoft.Win32;
using System.Management;
using System.Data.SqlClient;
namespace WindowsFormsApplication2
{   
   public partial class form1 : Form
   {     
        /// <summary>
        /// Rescales every control from the layout stored in its Tag, read as
        /// "top|left|height|width", against the form's Tag, read as "height|width". For example,
        /// with form Tag "400|600", a current width of 900 and a control Tag "10|20|30|100", the
        /// width factor is 900/600 = 1.5, so the control gets Left 30 and Width 150. Top and Height
        /// use the height factor in the same way. Each Tag must already be set; a null Tag throws
        /// on ToString.
        /// </summary>
        private void form1_Resize(object sender, EventArgs e)
        {
            // The form's direct children come first, then the children of each tab page. Tab-page
            // controls are scaled by the form's ratio, not the page's, so their stored positions
            // are taken relative to the page while the factor comes from the form.
            foreach (Control control in this.Controls)
            {
                // this.Width is divided by a double, so the scale keeps its fraction and only the
                // final product is truncated to int.
                control.Width = (int)(double.Parse(control.Tag.ToString().Split('|')[3]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Height = (int)(double.Parse(control.Tag.ToString().Split('|')[2]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));
                control.Left = (int)(double.Parse(control.Tag.ToString().Split('|')[1]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Top = (int)(double.Parse(control.Tag.ToString().Split('|')[0]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));

            }
            // The same four assignments as the loop above, applied to tabPage1; the loops that
            // follow repeat them for tabPage2 through tabPage4.
            foreach (Control control in tabPage1.Controls)//2.foreach所有子控件进行重新定位  
            {
                control.Width = (int)(double.Parse(control.Tag.ToString().Split('|')[3]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Height = (int)(double.Parse(control.Tag.ToString().Split('|')[2]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));
                control.Left = (int)(double.Parse(control.Tag.ToString().Split('|')[1]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Top = (int)(double.Parse(control.Tag.ToString().Split('|')[0]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));

            }
            foreach (Control control in tabPage2.Controls)//2.foreach所有子控件进行重新定位  
            {
                control.Width = (int)(double.Parse(control.Tag.ToString().Split('|')[3]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Height = (int)(double.Parse(control.Tag.ToString().Split('|')[2]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));
                control.Left = (int)(double.Parse(control.Tag.ToString().Split('|')[1]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Top = (int)(double.Parse(control.Tag.ToString().Split('|')[0]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));

            }
            foreach (Control control in tabPage3.Controls)//2.foreach所有子控件进行重新定位  
            {
                control.Width = (int)(double.Parse(control.Tag.ToString().Split('|')[3]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Height = (int)(double.Parse(control.Tag.ToString().Split('|')[2]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));
                control.Left = (int)(double.Parse(control.Tag.ToString().Split('|')[1]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Top = (int)(double.Parse(control.Tag.ToString().Split('|')[0]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));

            }
            foreach (Control control in tabPage4.Controls)//2.foreach所有子控件进行重新定位  
            {
                control.Width = (int)(double.Parse(control.Tag.ToString().Split('|')[3]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Height = (int)(double.Parse(control.Tag.ToString().Split('|')[2]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));
                control.Left = (int)(double.Parse(control.Tag.ToString().Split('|')[1]) * (this.Width / double.Parse(this.Tag.ToString().Split('|')[1])));
                control.Top = (int)(double.Parse(control.Tag.ToString().Split('|')[0]) * (this.Height / double.Parse(this.Tag.ToString().Split('|')[0])));

            }
        }                         
   

   

    #region 选单栏点击事件

    /// <summary>
    /// Opens the add-group dialog without blocking. Polling is halted first, so that the tree is
    /// not rebuilt while the database is being edited.
    /// </summary>
    private void addDeviceGroupToolStripMenuItem_Click(object sender, EventArgs e)
    {
        deviceadddevicegroup deviceadddevicegroupxx = new deviceadddevicegroup();
        // threadpduinfo may be null if no poll has started yet, or may have already finished;
        // Abort is called only on a live thread.
        if (threadpduinfo != null && threadpduinfo.IsAlive)
        {
            threadpduinfo.Abort();
        }
        timer1.Enabled = false;
        timer2.Enabled = false;
        deviceadddevicegroupxx.TopLevel = true;
        deviceadddevicegroupxx.Show();
        // The handler is attached after Show, but it still runs when the dialog closes, so the
        // whole form reloads through form1_Load with the sender and arguments of the close event.
        deviceadddevicegroupxx.FormClosed += new FormClosedEventHandler(form1_Load);

    }
    /// <summary>
    /// A manual refresh: form1_Load is run again directly, rebuilding the tree and restarting
    /// whatever it starts.
    /// </summary>
    private void updateDeviceInformationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        form1_Load(sender, e);
    }
    /// <summary>
    /// Opens the edit dialog for the selected tree node only when level is "1", which this handler
    /// treats as a device node. Its Parent is then taken to be the group node, so Parent must not
    /// be null at that level.
    /// </summary>
    private void editDeviceToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (threadpduinfo != null && threadpduinfo.IsAlive)
        {
            threadpduinfo.Abort();
        }
        // For any other level the timers and dialog are left untouched, but the background thread
        // has already been aborted above.
        if (level == "1")
        {
            timer1.Enabled = false;
            timer2.Enabled = false;
            deviceeditdevice deviceeditdevicexx = new deviceeditdevice();
            deviceeditdevicexx.TopLevel = true;
            // The dialog receives "device address,parent text" as one comma-joined string; the
            // address is the node's tooltip, as its label may be the device's name, or the label
            // of a device that did not answer and so has no tooltip.
            deviceeditdevicexx.TextBoxMsg = (treeView1.SelectedNode.ToolTipText != "" ? treeView1.SelectedNode.ToolTipText : treeView1.SelectedNode.Text) + "," + treeView1.SelectedNode.Parent.Text;
            deviceeditdevicexx.Show();
            deviceeditdevicexx.FormClosed += new FormClosedEventHandler(form1_Load);
        }
        else
        {
            MessageBox.Show("Selection is not a Device");
        }
    }


        /// <summary>
        /// Performs one SNMP v1 GET with a 300 ms timeout and no retries, for callers that need a
        /// quick answer. The result is the value's string form, "N/A" when the agent reports a
        /// non-zero error status, or "iperror" when the request throws, as it does on a timeout or
        /// a malformed address. The method is static, so it reads no form state.
        /// </summary>
        private static string pduadd2(string addpdu,string pduip)
        {
            string reply = "";            
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(pduip);
            // In SnmpSharpNet the UdpTarget arguments are address, port, timeout in milliseconds
            // and retry count.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 300, 0);
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(addpdu);
            try
            {
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                // A reply with an error status, such as an unknown OID, becomes "N/A". Callers use
                // this to tell which OID families a device supports.
                if (result.Pdu.ErrorStatus != 0)
                {
                    reply = "N/A";
                }
                else
                {                     
                    reply = result.Pdu.VbList[0].Value.ToString();
                }
            }
            catch (Exception er)
            {
                // Any exception, including a bad address string or no reply, is collapsed into
                // "iperror". Callers treat this as "device unreachable".
                reply = "iperror";
            }
            target.Dispose();
            return reply;
        }
        /// <summary>
        /// Same contract as pduadd2, but with a 2000 ms timeout and one retry. An unreachable
        /// device can therefore stall the caller for several seconds per call, and callers that
        /// chain probes wait that long again for each one.
        /// </summary>
        private string pduadd(string addpdu, string pduip)
        {
            string reply = "";
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(pduip);
            // A timeout of 2000 ms with 1 retry.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(addpdu);
            try
            {
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                if (result.Pdu.ErrorStatus != 0)
                {
                    reply = "N/A";
                }
                else
                {                
                    reply = result.Pdu.VbList[0].Value.ToString();
                }
            }
            catch (Exception er)
            {
                reply = "iperror";
            }
            target.Dispose();
            return reply;
        }
        /// <summary>
        /// Reads a device's outlet count from the first comma-separated field of the .1.2.5.0
        /// value, then fetches one label per outlet and adds it under two tree nodes. Those nodes
        /// are Nodes[0].Nodes[alljj] and Nodes[ii].Nodes[jj], and both get the device address as
        /// their tooltip. For example, a value of "8,..." yields outlets 1 through 8. The success
        /// flag sccess is left at 1 or 2 for other code to read.
        /// </summary>
        private void pduload(string pduip, int ii, int jj,int alljj)
        {
            label41.Text = "0";
            int outletCount = 0;
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(pduip);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
            try
            {
                // sccess is set before the first request, so any exception from here to the end of
                // the loop turns it into 2.
                sccess=1;
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);                
                string value = result.Pdu.VbList[0].Value.ToString();
                string[] split = value.Split(',');
                // int.Parse throws if the first field is not numeric; the catch below then records
                // failure, and no outlet nodes are added.
                outletCount = int.Parse(split[0]);
                int outlet = 1;
                while (outlet <= outletCount)
                {
                    // The device family is chosen again for every outlet through pduadd. Devices
                    // that answer .2.2.9.1 name outlets under .2.2.9.n; the others use
                    // .1.2.9.n.20.0.
                    if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", pduip) != "N/A")
                    {
                        Pdu pdu2 = new Pdu(PduType.Get);
                        pdu2.VbList.Add(".1.3.6.1.4.1.17420.2.2.9." + outlet);
                        SnmpV1Packet result2 = (SnmpV1Packet)target.Request(pdu2, param);
                        // The tooltip set here is the address that the edit dialog later receives
                        // from the selected node.
                        treeView1.Nodes[0].Nodes[alljj].Nodes.Add(result2.Pdu.VbList[0].Value.ToString());
                        treeView1.Nodes[0].Nodes[alljj].ToolTipText = pduip;
                        treeView1.Nodes[ii].Nodes[jj].Nodes.Add(result2.Pdu.VbList[0].Value.ToString());
                        treeView1.Nodes[ii].Nodes[jj].ToolTipText = pduip;
                    }
                    else
                    {
                        Pdu pdu2 = new Pdu(PduType.Get);
                        pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + outlet + ".20.0");
                        SnmpV1Packet result2 = (SnmpV1Packet)target.Request(pdu2, param);
                        treeView1.Nodes[0].Nodes[alljj].Nodes.Add(result2.Pdu.VbList[0].Value.ToString());
                        treeView1.Nodes[0].Nodes[alljj].ToolTipText = pduip;
                        treeView1.Nodes[ii].Nodes[jj].Nodes.Add(result2.Pdu.VbList[0].Value.ToString());
                        treeView1.Nodes[ii].Nodes[jj].ToolTipText = pduip;


                    }
                    
                    outlet = outlet + 1;
                }
              



            }
            catch (Exception er)
            {
                // Nodes added before the failure stay in the tree; only the flag records that the
                // load was incomplete.
                sccess = 2;
            }
            if (sccess == 1)
            {
                DateTime s = DateTime.Now;
                string ss = s.ToString("yyyy/MM/dd");
                string sst = s.ToString("HH:mm:ss");

                if (staracc == "1")
                {
                
                }

            }




            
            
            target.Dispose();
        }
        /// <summary>
        /// Reads every active group (statu '1'), splits its devicename column on commas into
        /// addresses, and starts one pduinfothread thread for each address that answers a sysName
        /// GET (.1.3.6.1.2.1.1.5.0). The probes run one after another on the calling thread, so an
        /// unreachable address adds up to the pduadd timeout and its retry before the next address
        /// is tried.
        /// </summary>
        private void loadallip()
        {
            // Turning off the cross-thread check lets the pduinfothread threads started below write to
            // controls directly. Nothing else here marshals those writes to the UI thread.
            Control.CheckForIllegalCrossThreadCalls = false;
            OleDbConnection cn0 = new OleDbConnection();
            cn0.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            cn0.Open();
            try
            {               
                // The shared counters indexnum and indexjj are reset here, before any thread
                // starts; indexjj is reset again for each group row.
                indexnum = 1;
                OleDbCommand myCmd = new OleDbCommand();
                myCmd.CommandType = System.Data.CommandType.Text;
                myCmd.Connection = cn0 ;
                myCmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                OleDbDataReader sdr = myCmd.ExecuteReader();
                DataTable schemaTable = new DataTable();
                int count = sdr.FieldCount;
                for (int i = 0; i < count; i++)
                {
                    string columnName = sdr.GetName(i);
                    schemaTable.Columns.Add(columnName);
                }
                while (sdr.Read())
                {
                    string[] valueRow = new string[count];
                    if (sdr[0].ToString() != "")
                    {
                        if (sdr[1].ToString() != "")
                        {                          
                            string[] IP = sdr[1].ToString().Split(',');                                                  
                            indexjj = 0;
                            foreach (string ip in IP)
                            {                                
                                // Only "iperror" excludes an address. A device that answers but
                                // lacks sysName returns "N/A" and still gets a thread.
                                if (pduadd(".1.3.6.1.2.1.1.5.0", ip) != "iperror")
                                {

                                    ParameterizedThreadStart p = new ParameterizedThreadStart(pduinfothread);
                                    Thread t = new Thread(p);
                                    // Each thread receives its address as the object argument. The
                                    // threads are not stored, so aborting threadpduinfo elsewhere
                                    // does not stop these.
                                    t.Start(ip);
                                }
                            }
                        }                                                
                    }
                }
                
                sdr.Close();
                myCmd.Dispose();
                cn0.Close();
            }
            catch (Exception er)
            {
                MessageBox.Show("Thread" + er.Message);
            }
        }
        /// <summary>
        /// Computes one total current per active group by adding the outlet readings of every
        /// reachable device in it, then stores each total through savegroupdatabase. A group with
        /// no devices, or with no reachable ones, is stored as 0. Any parse failure ends the whole
        /// pass at the outer catch, so later groups are not saved in that run.
        /// </summary>
        private void savegroupdata()
        {
            OleDbConnection cn0 = new OleDbConnection();
            cn0.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            cn0.Open();
            try
            {                 
                indexnum = 1;
                OleDbCommand myCmd = new OleDbCommand();
                myCmd.CommandType = System.Data.CommandType.Text;
                myCmd.Connection = cn0;
                myCmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                OleDbDataReader sdr = myCmd.ExecuteReader();
                DataTable schemaTable = new DataTable();
                int count = sdr.FieldCount;
                for (int i = 0; i < count; i++)
                {                   
                    string columnName = sdr.GetName(i);
                    schemaTable.Columns.Add(columnName);
                }
                while (sdr.Read())
                {
                    string[] valueRow = new string[count];
                    if (sdr[0].ToString() != "")
                    {
                        float groupCurrent = 0.0f;
                        if (sdr[1].ToString() != "")
                        {
                            string[] IP = sdr[1].ToString().Split(',');
                            foreach (string ip in IP)
                            {
                                // The form-level ip field is overwritten with each address in
                                // turn, so after the loop it holds the last address of the last
                                // group.
                                this.ip = ip;

                                OctetString community = new OctetString("public");
                                AgentParameters param = new AgentParameters(community);
                                param.Version = SnmpVersion.Ver2;
                                IpAddress agent = new IpAddress(this.ip);
                                // This v2 target is only created and disposed; every request in
                                // this loop goes through pduadd, which uses its own v1 target.
                                UdpTarget target = new UdpTarget((IPAddress)agent, 161, 1000, 0);
                                string pduinfo = "0";                               
                                if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip) != "iperror")
                                {
                                    // The single & evaluates both probes even when the first
                                    // already fails. When both answer "N/A", the device uses the
                                    // .1.2.9.n.11.0 per-outlet readings.
                                    if (pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0",ip ) == "N/A" & pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) == "N/A")
                                  {

                                      string result = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip);
                                      char[] split = new Char[] { ',' };
                                      string[] values = result.Split(split);
                                      int outletCount = int.Parse(values[0]);
                                      Pdu pdu = new Pdu(PduType.Get);
                                      string[] currents = new string[outletCount];
                                      int aaa = 1;
                                      while (aaa <= outletCount)
                                      {
                                          // Failed outlets keep their sentinel strings in the
                                          // array; they are filtered out in the summing loop
                                          // below.
                                          currents[aaa - 1] = pduadd(".1.3.6.1.4.1.17420.1.2.9." + aaa + ".11.0", ip);
                                          aaa = aaa + 1;
                                      }

                                      pduinfo = "0";
                                      aaa = 1;
                                      while (aaa <= outletCount)
                                      {
                                          // An outlet that answers "N/A" or "iperror" adds nothing.
                                          if (currents[aaa - 1] != "N/A" && currents[aaa - 1] != "iperror")
                                          {
                                              // Readings in this family are divided by 10, so a
                                              // raw 35 adds 3.5. float.Parse uses the current
                                              // culture and throws on text that is not a number.
                                              groupCurrent = groupCurrent + float.Parse(currents[aaa - 1]) / 10;
                                          }
                                          aaa++;
                                      }
                                  }
                                  else if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "N/A")
                                  {
                                      // Devices that answer .2.2.9.1 report per-outlet current
                                      // under .2.3.n.2. The outlet count still comes from
                                      // .1.2.5.0, whose first field must parse as an int.
                                      string result = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip);
                                      char[] split = new Char[] { ',' };
                                      string[] values = result.Split(split);
                                      int outletCount = int.Parse(values[0]);
                                      Pdu pdu = new Pdu(PduType.Get);
                                      string[] currents = new string[outletCount];
                                      int aaa = 1;
                                      while (aaa <= outletCount)
                                      {
                                          string current = "0";
                                          // A reading of "N/A" or "iperror" is stored as "0", so
                                          // every slot holds parseable text before the sum.
                                          string reading = pduadd(".1.3.6.1.4.1.17420.2.3." + aaa + ".2", ip);
                                          if (reading != "N/A" && reading != "iperror")
                                          {
                                              current = reading;
                                          }
                                          currents[aaa - 1] = current;
                                          aaa = aaa + 1;
                                      }
                                      pduinfo = "0";
                                      aaa = 1;
                                      while (aaa <= outletCount)
                                      {
                                          // This family is divided by 100, so a raw 350 adds 3.5.
                                          groupCurrent = groupCurrent + float.Parse(currents[aaa - 1]) / 100;
                                          aaa++;
                                      }                                     
                                  }
                                  else
                                  {                                     
                                      pduinfo = "0";                                     
                                        // For devices matching neither family, one value is read
                                        // into pduinfo, and groupCurrent is unchanged in this
                                        // branch.
                                        pduinfo =pduadd(".1.3.6.1.4.1.17420.1.3.7.0",ip);                                                                                
                                  }
                                }                             
                                target.Dispose();
                            }
                        }
                        // groupCurrent is reset for each group, so every row holds one group's
                        // total, formatted with the current culture's decimal separator.
                        savegroupdatabase(sdr[0].ToString(), groupCurrent.ToString());


                    }
                }
                sdr.Close();
                myCmd.Dispose();
                cn0.Close();
            }
            catch (Exception er)
            {
                MessageBox.Show("savegroup" + er.Message);
            }
        }
        /// <summary>
        /// Inserts one (groupname, time, current) row into groupinfo for each row of databaseinfo.
        /// A row whose column 5 is "1" and whose column 0 is "mysql" or "mssql" sends the insert to
        /// that server; every other row inserts into the local Access file. For example, one
        /// enabled "mysql" row plus one disabled row gives one remote insert and one local insert.
        /// </summary>
        private void savegroupdatabase(string groupname, string current)
        {
            // The timestamp is taken once, so every target gets the same time, stored as a
            // "yyyy/MM/dd HH:mm:ss" string rather than a date value.
            DateTime s = DateTime.Now;
            OleDbConnection cn0 = new OleDbConnection();
            cn0.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            cn0.Open();
            try
            {
                OleDbCommand myCmd = new OleDbCommand();
                myCmd.CommandType = System.Data.CommandType.Text;
                myCmd.Connection = cn0;
                myCmd.CommandText = "SELECT * FROM databaseinfo ";
                OleDbDataReader sdr = myCmd.ExecuteReader();
                DataTable schemaTable = new DataTable();
                int count = sdr.FieldCount;
                for (int i = 0; i < count; i++)
                {
                    string columnName = sdr.GetName(i);
                    schemaTable.Columns.Add(columnName);
                }
                while (sdr.Read())
                {

                    // Column positions are used as stored: 0 is the database kind, 1 the server, 2
                    // the database name, 3 the user, 4 the password, and 5 the enabled flag.
                    if (sdr[5].ToString() == "1" && (sdr[0].ToString() == "mysql" || sdr[0].ToString() == "mssql"))
                    {
                        if (sdr[0].ToString() == "mysql")
                        {
                            try
                            {
                                // The connection string is built by plain concatenation, so a
                                // value containing ';' changes its meaning. The inserted values
                                // themselves are passed as parameters.
                                string connstr = "server=" + sdr[1].ToString() + ";uid=" + sdr[3].ToString() + ";pwd=" +
                                    sdr[4].ToString() + ";database=" + sdr[2].ToString() + "";
                                MySqlConnection mySqlConnection = new MySqlConnection(connstr);
                                MySqlCommand mySqlCommand = mySqlConnection.CreateCommand();
                                mySqlConnection.Open();
                                try
                                {
                                    mySqlCommand.CommandText = "insert into groupinfo(groupname,grouptime,curent)" +
                                        " values (@groupname,@grouptime,@current)";
                                    mySqlCommand.Parameters.AddWithValue("@groupname", groupname);
                                    mySqlCommand.Parameters.AddWithValue("@grouptime", s.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mySqlCommand.Parameters.AddWithValue("@current", current);
                                    mySqlCommand.ExecuteNonQuery();
                                }
                                finally
                                {
                                    mySqlConnection.Close();
                                }

                            }
                            catch (Exception er)
                            {
                                // A failed remote insert asks the user what to do: Yes opens the
                                // settings dialog without waiting for it, and No closes the main
                                // form. Either way, the remaining databaseinfo rows are still
                                // processed.
                                DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                {
                                    databassetting databassettingxx = new databassetting();                                    
                                    databassettingxx.TopLevel = true;                                   
                                    databassettingxx.Show();
                                }
                                if (dr == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    this.Close();
                                }
                            }
                        }
                        else if (sdr[0].ToString() == "mssql")
                        {

                            try
                            {
                                string connstr = "server=" + sdr[1].ToString() + ";uid=" + sdr[3].ToString() + ";pwd=" +
                                    sdr[4].ToString() + ";database=" + sdr[2].ToString() + "";
                                SqlConnection sqlsa = new SqlConnection(connstr);
                                SqlCommand sqlcmd2 = sqlsa.CreateCommand();
                                
                                sqlsa.Open();                                
                                try
                                {
                                    sqlcmd2.CommandText = "insert into groupinfo(groupname,grouptime,curent)" +
                                       "  values (@groupname,@grouptime,@current)";
                                    sqlcmd2.Parameters.AddWithValue("@groupname", groupname);
                                    sqlcmd2.Parameters.AddWithValue("@grouptime", s.ToString("yyyy/MM/dd HH:mm:ss"));
                                    sqlcmd2.Parameters.AddWithValue("@current", current);
                                    sqlcmd2.ExecuteNonQuery();
                                }
                                finally
                                {
                                    sqlsa.Close();
                                }

                            }
                            catch (Exception er)
                            {
                                DialogResult dr = MessageBox.Show(er.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                {
                                    databassetting databassettingxx = new databassetting();                                    
                                    databassettingxx.TopLevel = true;                                       
                                    databassettingxx.Show();                                   
                                }
                                if (dr == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    this.Close();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The local insert opens its own connection, separate from cn0, which
                        // stays busy with the open reader over databaseinfo.
                        string connstr = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";  //连接字符串//
                        OleDbConnection conn = new OleDbConnection(connstr);
                        string cmdstr = "insert into groupinfo(groupname,grouptime,curent)" +
                                    "  values (?,?,?)";  //SQL语句//
                        try
                        {
                            conn.Open();       //打开数据库//
                            OleDbCommand cmd = new OleDbCommand(cmdstr, conn);
                            // OleDb binds "?" parameters by position, not by name, so these three
                            // calls must stay in the order of the column list above.
                            cmd.Parameters.AddWithValue("?", groupname);
                            cmd.Parameters.AddWithValue("?", s.ToString("yyyy/MM/dd HH:mm:ss"));
                            cmd.Parameters.AddWithValue("?", current);
                            cmd.ExecuteNonQuery();   //执行insert//

                        }
                        catch (Exception er)
                        {
                            MessageBox.Show(er.Message);
                        }
                        finally
                        {
                            conn.Close();//关闭连接//
                        }
                    }
                                                    
                }
                cn0.Close();
            }
            catch (Exception er)
            {
                MessageBox.Show("savegroupdata2" + er.Message);
            }
        }
        #endregion
    }

}
