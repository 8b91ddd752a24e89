/*
 * Polls networked units over SNMP v1 GET requests and uses the replies to fill the device tree,
 * the status grid and stored per-group totals. pduadd and pduadd2 do every single-value read, and
 * both return the value text, "N/A" when the agent reports an error status, or "iperror" when the
 * request fails. The other methods compare these two markers to decide whether a unit is reachable
 * and which of three OID layouts it answers to. loadallip and savegroupdata read the active group
 * rows from the local Jet database; each row holds a group name and a comma-separated list of
 * device addresses. savegroupdata passes each group's summed reading to savegroupdatabase, which
 * writes it to every destination listed in databaseinfo. The menu handlers check the userstatu
 * label and the level field, stop both timers before editing, and reload the form through
 * form1_Load afterwards.
 */
namespace WindowsFormsApplication2
{
    using MySql.Data.MySqlClient;
    using SnmpSharpNet;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    public partial class Form3 : Form
    {
        private void form1_Resize(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Adding a group is refused for every user on this form. The handler only shows a message
        /// and changes nothing.
        /// </summary>
        private void addDeviceGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {

            MessageBox.Show("Only admin can add group");
        }

        /// <summary>
        /// Reads one OID with an SNMP v1 GET and waits at most 300 ms with no retry. groupload uses
        /// it for its first probes, so an unreachable unit holds up the grid for a shorter time. It
        /// returns the value text, "N/A" if the agent answers with a nonzero error status, or
        /// "iperror" if the request throws.
        /// </summary>
        private static string pduadd2(string addpdu, string pduip)
        {
            string reply = "";
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            // The address and target are built outside the try, so anything thrown while parsing
            // pduip reaches the caller and does not become "iperror".
            IpAddress agent = new IpAddress(pduip);
            // The arguments are the peer, SNMP port 161, a timeout in milliseconds and the retry
            // count. Zero retries means one lost datagram is enough to give "iperror".
            UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 300, 0);
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(addpdu);
            try
            {
                // The cast holds because param.Version is Ver1, so the reply is parsed as a v1
                // packet.
                SnmpV1Packet packet = (SnmpV1Packet)target.Request(pdu, param);
                // Callers treat "N/A" as "this unit does not support the OID", for example when
                // they pick a layout. An agent that answers with any error status therefore counts
                // as a different layout, not as a failure.
                if (packet.Pdu.ErrorStatus != 0)
                {
                    reply = "N/A";
                }
                else
                {
                    // Only one OID was requested, so the first variable binding holds the whole
                    // answer.
                    reply = packet.Pdu.VbList[0].Value.ToString();
                }
            }
            catch (Exception)
            {
                // A timeout, a refused packet and a cast failure all end up here. Callers compare
                // against "iperror" to mean the unit did not answer.
                reply = "iperror";
            }
            target.Dispose();
            return reply;
        }
        /// <summary>
        /// Same single-OID GET as pduadd2, with the same three kinds of result, but it waits up to
        /// 1000 ms. Most probes and per-outlet readings in this file go through it, so an
        /// unreachable unit costs about a second per call.
        /// </summary>
        private string pduadd(string addpdu, string pduip)
        {
            string reply = "";
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(pduip);
            UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 1000, 0);
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add(addpdu);
            try
            {
                SnmpV1Packet packet = (SnmpV1Packet)target.Request(pdu, param);
                if (packet.Pdu.ErrorStatus != 0)
                {
                    reply = "N/A";
                }
                else
                {
                    reply = packet.Pdu.VbList[0].Value.ToString();
                }
            }
            catch (Exception)
            {
                reply = "iperror";
            }
            target.Dispose();
            return reply;
        }
        /// <summary>
        /// Adds child nodes under two tree nodes, Nodes[0].Nodes[alljj] and Nodes[ii].Nodes[jj],
        /// and sets both tooltips to pduip. Both indices must already exist; if not, the exception
        /// is caught and sccess becomes 2. A unit that answers the first probe gets one "ATS PDU"
        /// child. Otherwise it gets one child per outlet, labelled with the text its agent returns.
        /// </summary>
        private void pduload(string pduip, int ii, int jj, int alljj)
        {
            label41.Text = "0";
            int outletCount = 0;
            OctetString community = new OctetString("public");
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(pduip);
            UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 1000, 0);
            Pdu pdu = new Pdu(PduType.Get);
            // This GET is only sent in the else branch below. Its reply carries the outlet count.
            pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
            SnmpV1Packet packet;
            string str;
            string[] strArray;
            int outlet;
            Pdu pdu2;
            SnmpV1Packet packet2;
            DateTime time;
            string str2;
            string str3;
            try
            {
                // sccess records the outcome for the check after the try: it is 1 while the work
                // succeeds and 2 after any exception.
                this.sccess = 1;
                // Any reply other than "N/A" takes this branch. That includes "iperror", so a unit
                // that does not answer this probe is also shown as "ATS PDU".
                if (pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", pduip) != "N/A")
                {
                    this.treeView1.Nodes[0].Nodes[alljj].Nodes.Add("ATS PDU");
                    this.treeView1.Nodes[0].Nodes[alljj].ToolTipText = pduip;
                    this.treeView1.Nodes[ii].Nodes[jj].Nodes.Add("ATS PDU");
                    this.treeView1.Nodes[ii].Nodes[jj].ToolTipText = pduip;
                }
                else
                {
                    // This request has no try of its own. A timeout here skips the rest of the
                    // block and goes straight to the outer catch.
                    packet = (SnmpV1Packet)target.Request(pdu, param);
                    str = packet.Pdu.VbList[0].Value.ToString();
                    char[] separator = new char[] { ',' };
                    // The reply is a comma-separated list whose first field is the outlet count.
                    // For example, "3,..." gives outletCount = 3 and outlets 1..3 are queried.
                    strArray = str.Split(separator);
                    outletCount = int.Parse(strArray[0]);
                    // The loop runs from 1 to outletCount inclusive. A count of 0 adds no outlet
                    // nodes; a count that is not a number throws at int.Parse and lands in the
                    // catch.
                    for (outlet = 1; outlet <= outletCount; outlet++)
                    {
                        // The same probe is sent again on every pass. Its answer picks the OID
                        // family used to name this outlet.
                        if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", pduip) != "N/A")
                        {
                            pdu2 = new Pdu(PduType.Get);
                            // Outlet 2 gives ".1.3.6.1.4.1.17420.2.2.9.2".
                            pdu2.VbList.Add(".1.3.6.1.4.1.17420.2.2.9." + outlet);
                            packet2 = (SnmpV1Packet)target.Request(pdu2, param);
                            // The tooltip set here is the device address.
                            // editDeviceToolStripMenuItem_Click reads it from the device node, and
                            // editPDUConfigToolStripMenuItem_Click reads it from the parent of an
                            // outlet node.
                            this.treeView1.Nodes[0].Nodes[alljj].Nodes.Add(packet2.Pdu.VbList[0].Value.ToString());
                            this.treeView1.Nodes[0].Nodes[alljj].ToolTipText = pduip;
                            this.treeView1.Nodes[ii].Nodes[jj].Nodes.Add(packet2.Pdu.VbList[0].Value.ToString());
                            this.treeView1.Nodes[ii].Nodes[jj].ToolTipText = pduip;
                        }
                        else
                        {
                            pdu2 = new Pdu(PduType.Get);
                            // Outlet 2 gives ".1.3.6.1.4.1.17420.1.2.9.2.20.0".
                            pdu2.VbList.Add(".1.3.6.1.4.1.17420.1.2.9." + outlet + ".20.0");
                            packet2 = (SnmpV1Packet)target.Request(pdu2, param);
                            this.treeView1.Nodes[0].Nodes[alljj].Nodes.Add(packet2.Pdu.VbList[0].Value.ToString());
                            this.treeView1.Nodes[0].Nodes[alljj].ToolTipText = pduip;
                            this.treeView1.Nodes[ii].Nodes[jj].Nodes.Add(packet2.Pdu.VbList[0].Value.ToString());
                            this.treeView1.Nodes[ii].Nodes[jj].ToolTipText = pduip;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Nodes added before the failure stay in the tree, so one unit can be shown with
                // only some of its outlets.
                this.sccess = 2;
            }
            if (this.sccess == 1)
            {
                time = DateTime.Now;
                str2 = time.ToString("yyyy/MM/dd");
                str3 = time.ToString("HH:mm:ss");
                if (this.staracc == "1")
                {

                }
            }
            // The target is disposed whatever the outcome, since the catch does not leave the
            // method.
            target.Dispose();
        }

        /// <summary>
        /// For every active group row (statu = '1') with a non-empty device list, probes each
        /// device IP and starts a pduinfothread thread for each one that answers.
        /// </summary>
        private void loadallip()
        {
            // Turning off the cross-thread check lets the pduinfothread threads started below touch
            // controls directly instead of marshalling to the UI thread.
            Control.CheckForIllegalCrossThreadCalls = false;
            // The Jet 4.0 provider opens the .mdb at a fixed path. Open runs before the try, so a
            // missing file or provider throws to the caller, not into the message box below.
            OleDbConnection Conn = new OleDbConnection();
            Conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            Conn.Open();

            try
            {
                // These shared counters are reset here. indexjj is reset again for each group row
                // below.
                this.indexnum = 1;
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = Conn;
                myCommand.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();

                int fieldCount = myReader.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    string name = myReader.GetName(i);
                    myTable.Columns.Add(name);
                }
                while (myReader.Read())
                {
                    string[] item = new string[fieldCount];
                    // A row with an empty group name or an empty device list starts no threads.
                    if (myReader[0].ToString() != "")
                    {
                        if (myReader[1].ToString() != "")
                        {
                            // The list is split on commas with no trimming, so an entry with a
                            // space around it is probed exactly as written. A list with two
                            // entries gives two probes.
                            string[] strArray = myReader[1].ToString().Split(new char[] { ',' });
                            this.indexjj = 0;
                            foreach (string str in strArray)
                            {
                                // The probe reads the standard MIB-II system-name object. Only
                                // "iperror" excludes a device, so a unit that answers with an
                                // error status still gets a thread.
                                if (pduadd(".1.3.6.1.2.1.1.5.0", str) != "iperror")
                                {
                                    // Each thread receives its address string as the start
                                    // argument. The threads are not joined, so loadallip returns
                                    // while they may still be running. Threads created this way
                                    // are foreground threads, so they keep the process alive until
                                    // they finish.
                                    Thread newThread = new Thread(new ParameterizedThreadStart(this.pduinfothread));
                                    newThread.Start(str);
                                }
                            }
                        }
                    }
                }
                // The reader, command and connection are only closed on this success path.
                myReader.Close();
                myCommand.Dispose();
                Conn.Close();
            }
            catch (Exception showmsg)
            {
                MessageBox.Show("Thread" + showmsg.Message);
            }
        }



        /// <summary>
        /// For each active group, sums the readings of every reachable device and passes the total
        /// as text to savegroupdatabase, which writes one row per group. Each device is read in one
        /// of three layouts, chosen by which probe OIDs answer "N/A". Every read is a sequential
        /// pduadd call, so a group's cost grows with its number of devices and outlets.
        /// </summary>
        private void savegroupdata()
        {
            OleDbConnection Conn = new OleDbConnection();
            Conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            Conn.Open();

            try
            {
                this.indexnum = 1;
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = Conn;
                myCommand.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();

                int fieldCount = myReader.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    string name = myReader.GetName(i);
                    myTable.Columns.Add(name);
                }
                while (myReader.Read())
                {
                    string[] item = new string[fieldCount];
                    if (myReader[0].ToString() != "")
                    {
                        // The total starts at zero for each group. A group whose device list is
                        // empty is still saved, with "0".
                        float groupCurrent = 0f;
                        if (myReader[1].ToString() != "")
                        {
                            string[] strArray3 = myReader[1].ToString().Split(new char[] { ',' });
                            foreach (string str2 in strArray3)
                            {
                                string str6;
                                // The address is stored in the shared ip field. After the loop it
                                // holds the last device of the last group processed.
                                this.ip = str2;
                                OctetString community = new OctetString("public");
                                AgentParameters param = new AgentParameters(community);
                                param.Version = SnmpVersion.Ver2;
                                IpAddress agent = new IpAddress(this.ip);
                                UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 1000, 0);
                                string str3 = "0";
                                // A unit that does not answer this first probe adds nothing to the
                                // group total.
                                if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", this.ip) != "iperror")
                                {
                                    // The single & evaluates both sides, so both probes are always
                                    // sent. Only when both answer "N/A" is the tenths layout used.
                                    // An "iperror" from either probe moves on to the next test.
                                    if ((pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", this.ip) == "N/A") & (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.ip) == "N/A"))
                                    {
                                        string str4 = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", this.ip);
                                        char[] separator = new char[] { ',' };
                                        string[] strArray = str4.Split(separator);
                                        // If the first field is not a number, FormatException
                                        // reaches the outer catch. That stops the remaining
                                        // groups, and the message starts with "savegroup".
                                        int outletCount = int.Parse(strArray[0]);
                                        Pdu pdu2 = new Pdu(PduType.Get);
                                        string[] currents = new string[outletCount];
                                        int num3 = 1;
                                        while (num3 <= outletCount)
                                        {

                                            // Outlet 3 gives ".1.3.6.1.4.1.17420.1.2.9.3.11.0".
                                            // Each outlet is a separate 1000 ms-bounded request.
                                            string addpdu = ".1.3.6.1.4.1.17420.1.2.9." + num3 + ".11.0";
                                            currents[num3 - 1] = pduadd(addpdu, this.ip);
                                            num3++;
                                        }

                                        str3 = "0";
                                        num3 = 1;
                                        while (num3 <= outletCount)
                                        {
                                            // Readings in this layout are in tenths. A raw "23"
                                            // adds 2.3 to the total. A reply of "N/A" or "iperror"
                                            // adds nothing.
                                            if (currents[num3 - 1] != "N/A" && currents[num3 - 1] != "iperror")
                                            {
                                                groupCurrent += float.Parse(currents[num3 - 1]) / 10f;
                                            }
                                            num3++;
                                        }
                                    }
                                    else if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", this.ip) != "N/A")
                                    {
                                        string str7 = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", this.ip);
                                        char[] chArray4 = new char[] { ',' };
                                        string[] strArray4 = str7.Split(chArray4);
                                        int outletCount = int.Parse(strArray4[0]);
                                        Pdu pdu3 = new Pdu(PduType.Get);
                                        string[] currents = new string[outletCount];
                                        int num5 = 1;
                                        while (num5 <= outletCount)
                                        {
                                            string current = "0";
                                            // Outlet 2 gives ".1.3.6.1.4.1.17420.2.3.2.2". Both
                                            // failure markers leave the default "0", so this
                                            // layout always yields a number for every outlet.
                                            string reading = pduadd(".1.3.6.1.4.1.17420.2.3." + num5 + ".2", this.ip);
                                            if (reading != "N/A" && reading != "iperror")
                                            {
                                                current = reading;
                                            }
                                            currents[num5 - 1] = current;
                                            num5++;
                                        }
                                        str3 = "0";
                                        num5 = 1;
                                        while (num5 <= outletCount)
                                        {
                                            // Readings in this layout are in hundredths: a raw
                                            // "250" adds 2.5 to the group total.
                                            groupCurrent += float.Parse(currents[num5 - 1]) / 100f;
                                            num5++;
                                        }
                                    }
                                    else
                                    {
                                        str6 = "0";
                                        // In this branch the value is read into str6 and does not
                                        // reach groupCurrent.
                                        str6 = pduadd(".1.3.6.1.4.1.17420.1.3.7.0", this.ip);
                                    }
                                }
                            }
                        }
                        // float.ToString uses the current culture, so readings of 2.3 and 1.5 are
                        // saved as "3.8", or with a comma instead of a dot under cultures that use
                        // one.
                        this.savegroupdatabase(myReader[0].ToString(), groupCurrent.ToString());
                    }
                }
                // These close calls run only if every group was processed without an exception.
                myReader.Close();
                myCommand.Dispose();
                Conn.Close();
            }
            catch (Exception exception)
            {
               MessageBox.Show("savegroup" + exception.Message);
            }
        }

        /// <summary>
        /// Inserts one groupinfo row holding the group name, a timestamp and the current text into
        /// every destination listed in databaseinfo. Each databaseinfo row is read in turn: MySQL
        /// or SQL Server when the row is enabled and names one of them, otherwise the local Jet
        /// file. With no databaseinfo rows, nothing is written.
        /// </summary>
        private void savegroupdatabase(string groupname, string current)
        {
            System.DateTime currentTime = new System.DateTime();
            // The time is taken once, so every destination gets the same timestamp for this group.
            currentTime = System.DateTime.Now;
            OleDbConnection Conn = new OleDbConnection();
            Conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            Conn.Open();
            try
            {
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = Conn;
                // Every databaseinfo row is processed, so several rows mean several inserts of the
                // same group reading.
                myCommand.CommandText = "SELECT * FROM databaseinfo ";
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();

                int fieldCount = myReader.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    string name = myReader.GetName(i);
                    myTable.Columns.Add(name);
                }
                while (myReader.Read())
                {
                    System.Windows.Forms.DialogResult dr;
                    // Column layout as read here: 0 is the type ("mysql" or "mssql"), 1 the
                    // server, 2 the database, 3 the user, 4 the password, and 5 is the enable
                    // flag. If column 5 is "1" but the type matches neither, the local file gets it.
                    if (myReader[5].ToString() == "1" && (myReader[0].ToString() == "mysql" || myReader[0].ToString() == "mssql"))
                    {
                        if (myReader[0].ToString() == "mysql")
                        {
                            try
                            {
                                // The connection string is built from the row's columns, as
                                // described above, e.g. "server=S;uid=U;pwd=P;database=D".
                                string sqlserverconnstr = "server=" + myReader[1].ToString() + ";uid=" + myReader[3].ToString() + ";pwd=" + myReader[4].ToString() + ";database=" + myReader[2].ToString();
                                MySqlConnection mysqlConn = new MySqlConnection(sqlserverconnstr);
                                MySqlCommand cmd = mysqlConn.CreateCommand();
                                mysqlConn.Open();
                                try
                                {
                                    cmd.CommandText = "insert into groupinfo(groupname,grouptime,curent) values (@groupname,@grouptime,@curent)";
                                    cmd.Parameters.AddWithValue("@groupname", groupname);
                                    // In a custom format string, "/" is replaced by the culture's
                                    // date separator, so the stored text is not always
                                    // slash-separated.
                                    cmd.Parameters.AddWithValue("@grouptime", currentTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    cmd.Parameters.AddWithValue("@curent", current);
                                    cmd.ExecuteNonQuery();
                                }
                                finally
                                {
                                    // The finally closes the connection even when the insert
                                    // throws. The exception still reaches the catch below.
                                    mysqlConn.Close();
                                }
                            }
                            catch (Exception ex1)
                            {
                                // On failure, Yes opens the settings form without blocking, and
                                // the loop goes on with the next row. No shows a farewell and
                                // closes this form. Since savegroupdata calls this method once per
                                // group, a failing destination can ask again for every group.
                                dr = MessageBox.Show(ex1.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                {
                                    databassetting db1 = new databassetting();
                                    db1.TopLevel = true;
                                    db1.Show();
                                }
                                if (dr == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    this.Close();
                                }
                            }
                        }
                        else if (myReader[0].ToString() == "mssql")
                        {
                            try
                            {
                                // SQL Server gets the same key layout as the MySQL branch.
                                string sqlserverconnstr = "server=" + myReader[1].ToString() + ";uid=" + myReader[3].ToString() + ";pwd=" + myReader[4].ToString() + ";database=" + myReader[2].ToString();
                                System.Data.SqlClient.SqlConnection sqlConn = new System.Data.SqlClient.SqlConnection(sqlserverconnstr);
                                System.Data.SqlClient.SqlCommand sqlcmd = sqlConn.CreateCommand();
                                sqlConn.Open();
                                try
                                {
                                    sqlcmd.CommandText = "insert into groupinfo(groupname,grouptime,curent)  values (@groupname,@grouptime,@curent)";
                                    sqlcmd.Parameters.AddWithValue("@groupname", groupname);
                                    sqlcmd.Parameters.AddWithValue("@grouptime", currentTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    sqlcmd.Parameters.AddWithValue("@curent", current);
                                    sqlcmd.ExecuteNonQuery();
                                }
                                finally
                                {
                                    sqlConn.Close();
                                }
                            }
                            catch (Exception ex2)
                            {
                                // Same Yes/No handling as the MySQL branch above.
                                dr = MessageBox.Show(ex2.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                {
                                    databassetting db1 = new databassetting();
                                    db1.TopLevel = true;
                                    db1.Show();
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
                        // Rows that are not enabled, or that name another type, write to the same
                        // local file that holds databaseinfo. This uses a second connection,
                        // opened while the reader still holds the first.
                        OleDbConnection odcon1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                        // OleDb binds "?" markers by position and ignores parameter names. The
                        // three AddWithValue calls must therefore stay in column order.
                        string odcmd1 = "insert into groupinfo(groupname,grouptime,curent)  values (?,?,?)";
                        try
                        {
                            try
                            {
                                odcon1.Open();
                                OleDbCommand odcmnd = new OleDbCommand(odcmd1, odcon1);
                                odcmnd.Parameters.AddWithValue("@groupname", groupname);
                                odcmnd.Parameters.AddWithValue("@grouptime", currentTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                odcmnd.Parameters.AddWithValue("@curent", current);
                                odcmnd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // A local insert failure is only shown, and the loop moves on to
                                // the next databaseinfo row.
                                MessageBox.Show(ex.Message);
                            }
                        }
                        finally
                        {
                            odcon1.Close();
                        }
                    }
                }
                // Only the outer Jet connection is closed here; each destination connection is
                // closed in its own branch.
                Conn.Close();
            }
            catch (Exception exception)
            {
                MessageBox.Show("savegroupdata2" + exception.Message);
            }
        }

        /// <summary>
        /// Reloads the whole form through form1_Load.
        /// </summary>
        private void updateDeviceInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.form1_Load(sender, e);
        }
        /// <summary>
        /// Opens the device editor only when the userstatu label reads "1" and the level field is
        /// "1". Both timers are stopped first. The reload comes through form1_Load when the editor
        /// closes.
        /// </summary>
        private void editDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (this.userstatu.Text == "1")
            {
                if (this.level == "1")
                {
                    this.timer1.Enabled = false;
                    this.timer2.Enabled = false;
                    deviceeditdevice db2 = new deviceeditdevice();
                    db2.TopLevel = true;
                    // This assumes SelectedNode and its Parent are non-null, which the level check
                    // is relied on to ensure.
                    // The address is the node's tooltip, or its label when the device did not answer.
                    db2.TextBoxMsg = (this.treeView1.SelectedNode.ToolTipText != "" ? this.treeView1.SelectedNode.ToolTipText : this.treeView1.SelectedNode.Text) + "," + this.treeView1.SelectedNode.Parent.Text;
                    // For a device node with tooltip "A" under the group "G", TextBoxMsg is "A,G".
                    db2.Show();
                    // Show returns at once, so this handler is attached before the user can close
                    // the editor. Closing it runs form1_Load.
                    db2.FormClosed += new FormClosedEventHandler(form1_Load);
                }
                else
                {
                    MessageBox.Show("Selection is not a Device");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }
        /// <summary>
        /// Removes the selected device from its group's device list in two steps: it reads the
        /// active rows for the parent group, builds the list without the device, then writes that
        /// list back. It requires the same permission and level checks as editing.
        /// </summary>
        private void removeSelectDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
          
            if (this.userstatu.Text == "1")
            {
                if (this.level == "1")
                {
                    DialogResult dr = MessageBox.Show("Do you really wnat to delete :" + this.treeView1.SelectedNode.Text, "Device Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {

                        this.timer1.Enabled = false;
                        this.timer2.Enabled = false;
                        // str is cleared for each row read. If several active rows share the group
                        // name, only the last row's filtered list survives, and the update then
                        // writes it to all of them.
                        string str = "";
                        OleDbConnection Conn = new OleDbConnection();
                        Conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                        Conn.Open();
                        try
                        {
                            OleDbCommand myCommand = new OleDbCommand();
                            myCommand.CommandType = CommandType.Text;
                            myCommand.Connection = Conn;
                            myCommand.CommandText = "SELECT devicename FROM userinfo where statu='1' AND groupname= ?";
                            // The parent node's text is the group name, bound to the single "?" by
                            // position.
                            myCommand.Parameters.AddWithValue("@groupname", this.treeView1.SelectedNode.Parent.Text);
                            OleDbDataReader myReader = myCommand.ExecuteReader();
                            DataTable myTable = new DataTable();

                            int fieldCount = myReader.FieldCount;
                            for (int i = 0; i < fieldCount; i++)
                            {
                                string name = myReader.GetName(i);
                                myTable.Columns.Add(name);
                            }
                            while (myReader.Read())
                            {
                                str = "";
                                string[] item = new string[fieldCount];
                                if (myReader[0].ToString() != "")
                                {
                                    string[] strArray = myReader[0].ToString().Split(new char[] { ',' });
                                    // From the list "a,b,c" with "b" selected, str becomes "a,c".
                                    // Removing the only entry leaves "" and writes an empty list.
                                    foreach (string str2 in strArray)
                                    {
                                        // The match is exact text, so duplicates of the selected
                                        // IP (the node's tooltip, or its label when it has none) are all removed.
                                        if (str2 != (this.treeView1.SelectedNode.ToolTipText != "" ? this.treeView1.SelectedNode.ToolTipText : this.treeView1.SelectedNode.Text))
                                        {
                                            if (str == "")
                                            {
                                                str = str2;
                                            }
                                            else
                                            {
                                                str = str + "," + str2;
                                            }
                                        }
                                    }
                                }
                            }
                            myReader.Close();
                            myCommand.Dispose();
                            Conn.Close();
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                            // Without the list the update would clear the group: reload instead.
                            this.form1_Load(sender, e);
                            return;
                        }
                        OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                        // The filtered list replaces devicename on every active row of this group.
                        string selectsql = "update userinfo set devicename=?  where groupname=? AND statu='1'";
                        try
                        {
                            try
                            {
                                conn.Open();
                                OleDbCommand command = new OleDbCommand(selectsql, conn);
                                command.Parameters.AddWithValue("@devicename", str);
                                command.Parameters.AddWithValue("@groupname", this.treeView1.SelectedNode.Parent.Text);
                                command.ExecuteNonQuery();
                            }
                            catch (Exception exception2)
                            {
                                MessageBox.Show(exception2.Message);
                            }
                        }
                        finally
                        {
                            // The finally reloads the form whether or not the update succeeded.
                            conn.Close();
                            this.form1_Load(sender, e);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Selection is not a Device");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }
        }
        /// <summary>
        /// Opens the outlet editor when the selection is at level "2". It passes the parent
        /// device's tooltip address and the 1-based position of the node, so the third child sends
        /// "3". ShowDialog blocks until the editor closes; its result is not used, and the reload
        /// comes through FormClosed.
        /// </summary>
        private void editPDUConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {


            if (this.userstatu.Text == "1")
            {
                if (this.level == "2")
                {
                    this.timer1.Enabled = false;
                    this.timer2.Enabled = false;
                    deviceeditpdu db = new deviceeditpdu();
                    db.TextBoxMsg = this.treeView1.SelectedNode.Parent.ToolTipText.ToString();
                    db.TextBoxMsg2 = (this.treeView1.SelectedNode.Index + 1).ToString();
                    db.FormClosed += new FormClosedEventHandler(this.form1_Load);
                    if (db.ShowDialog() == DialogResult.OK)
                    {
                    }
                }
                else
                {
                    MessageBox.Show("Selection is not a PDU");
                }
            }
            else
            {
                MessageBox.Show("You have no permission to edit device in this group");
            }

        }
        /// <summary>
        /// Editing a group is refused for every user on this form.
        /// </summary>
        private void editGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {

            MessageBox.Show("Only admin can edit group");
        }
        /// <summary>
        /// Removing a group is refused for every user on this form.
        /// </summary>
        private void removeDeviceGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {

            MessageBox.Show("Only admin can remove group");
        }
        /// <summary>
        /// This handler and the ones below are second menu entries that forward to the main handler
        /// with the same sender and arguments, so both menus behave the same way.
        /// </summary>
        private void addDeviceGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.addDeviceGroupToolStripMenuItem_Click(sender, e);
        }
        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.addDeviceToolStripMenuItem_Click(sender, e);
        }
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.editDeviceToolStripMenuItem_Click(sender, e);
        }
        private void removeSelectDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.removeSelectDeviceToolStripMenuItem_Click(sender, e);
        }
        private void editGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.editGroupToolStripMenuItem_Click(sender, e);
        }
        private void removeDeviceGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.removeDeviceGroupToolStripMenuItem_Click(sender, e);
        }
        private void updateDeviceInformationToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.form1_Load(sender, e);
        }
        private void updateDeviceIanformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.form1_Load(sender, e);
        }
        private void addDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.addDeviceToolStripMenuItem_Click(sender, e);
        }
        /// <summary>
        /// Enables only dateTimePicker1. CheckedChanged also fires when this button is unchecked,
        /// and then it applies the same states.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker1.Enabled = true;
            this.dateTimePicker2.Enabled = false;
            this.dateTimePicker3.Enabled = false;
            this.dateTimePicker4.Enabled = false;
        }
        /// <summary>
        /// Adds one dataGridView3 row for the unit at ip and adds its total to the number shown in
        /// label19. label19 must already hold a number, or float.Parse throws. The method has no
        /// try, so any exception goes to the caller. The layouts match savegroupdata's: per-outlet
        /// tenths, per-outlet hundredths, or one unit-wide total.
        /// </summary>
        private void groupload(string ip)
        {
            string unitCurrent = "0";
            // This one reply is both the reachability test and the source of the outlet count.
            string totaloutlets = pduadd2(".1.3.6.1.4.1.17420.1.2.5.0", ip);
            if (totaloutlets != "iperror")
            {
                // Both probes are always sent because of the single &. They use the 300 ms helper.
                if ((pduadd2(".1.3.6.1.4.1.17420.1.2.10.7.0", ip) == "N/A") & (pduadd2(".1.3.6.1.4.1.17420.2.2.9.1", ip) == "N/A"))
                {
                    string[] countFields = totaloutlets.Split(new char[] { ',' });
                    int outletCount = int.Parse(countFields[0]);
                    // In this layout all per-outlet readings come back in one comma-separated
                    // reply. If it has fewer fields than outletCount, the copy below throws
                    // IndexOutOfRangeException.
                    string[] currentFields = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", ip).Split(new char[] { ',' });
                    Pdu pdu = new Pdu(PduType.Get);
                    string[] currents = new string[outletCount];
                    int num2 = 0;
                    while (num2 <= (outletCount - 1))
                    {
                        currents[num2] = currentFields[num2];
                        num2++;
                    }
                    DataGridViewRowCollection rows = this.dataGridView3.Rows;
                    unitCurrent = "0";
                    num2 = 1;
                    while (num2 <= outletCount)
                    {
                        // The running total goes back and forth through label text and is parsed
                        // with the current culture each time. Readings "12,30" add 1.2 and 3.0, so
                        // unitCurrent ends as "4.2".
                        this.label19.Text = (float.Parse(this.label19.Text) + (float.Parse(currents[num2 - 1]) / 10f)).ToString();
                        // unitCurrent repeats the per-device sum, kept separate from the label19
                        // running total.
                        unitCurrent = (float.Parse(unitCurrent) + (float.Parse(currents[num2 - 1]) / 10f)).ToString();
                        num2++;
                    }
                    DataGridViewRowCollection rows2 = rows;
                    // The row holds the status icon, the standard MIB-II system description, the
                    // address, the status text with its leading space, and the unit total.
                    object[] objArray1 = new object[] { WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", unitCurrent };
                    rows2.Add(objArray1);
                }
                else if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "N/A")
                {
                    string[] countFields = totaloutlets.Split(new char[] { ',' });
                    int outletCount = int.Parse(countFields[0]);
                    Pdu pdu2 = new Pdu(PduType.Get);
                    string[] currents = new string[outletCount];
                    int num4 = 1;
                    while (num4 <= outletCount)
                    {
                        string current = "0";
                        string reading = pduadd(".1.3.6.1.4.1.17420.2.3." + num4 + ".2", ip);
           
                        // Only "N/A" is replaced by "0" here. An "iperror" reply reaches
                        // float.Parse below, and its exception goes to the caller.
                        if (reading != "N/A")
                        {
                            current = reading;
                        }
                        currents[num4 - 1] = current;
                        num4++;
                    }
                    DataGridViewRowCollection rows3 = this.dataGridView3.Rows;
                    unitCurrent = "0";
                    num4 = 1;
                    while (num4 <= outletCount)
                    {
                        // Hundredths: a raw "250" adds 2.5 to both the label and the unit total.
                        this.label19.Text = (float.Parse(this.label19.Text) + (float.Parse(currents[num4 - 1]) / 100f)).ToString();
                        unitCurrent = (float.Parse(unitCurrent) + (float.Parse(currents[num4 - 1]) / 100f)).ToString();
                        num4++;
                    }
                    DataGridViewRowCollection rows4 = rows3;
                    object[] objArray2 = new object[] { WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", unitCurrent };
                    rows4.Add(objArray2);
                }
                else
                {
                    // The third layout is taken when neither per-outlet probe qualifies, and it
                    // reads a single value for the whole unit.
                    unitCurrent = "0";
                    DataGridViewRowCollection rows5 = this.dataGridView3.Rows;
                    // The unit reports one total in hundredths, so 345 shows as 3.45.
                    unitCurrent = (float.Parse(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", ip)) / 100f).ToString();
                    // The label grows by the same scaled value that the row shows.
                    this.label19.Text = (float.Parse(this.label19.Text) + float.Parse(unitCurrent)).ToString();
                    DataGridViewRowCollection rows6 = rows5;
                    object[] objArray3 = new object[] { WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", unitCurrent };
                    rows6.Add(objArray3);
                }
            }
            else
            {
                // An unreachable unit still gets a row; it adds nothing to label19.
                this.dataGridView3.Rows.Add(WindowsFormsApplication2.Properties.Resources.unreachable, "Null", ip, " Unreachable", "Null");
            }
        }
        /// <summary>
        /// Enables dateTimePicker7 and disables dateTimePicker6 and dateTimePicker5. It runs on
        /// uncheck too, with the same result.
        /// </summary>
        private void radioButton5_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker7.Enabled = true;
            this.dateTimePicker6.Enabled = false;
            this.dateTimePicker5.Enabled = false;
        }
        /// <summary>
        /// The reverse of radioButton5: enables dateTimePicker6 and dateTimePicker5 and disables
        /// dateTimePicker7.
        /// </summary>
        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker7.Enabled = false;
            this.dateTimePicker6.Enabled = true;
            this.dateTimePicker5.Enabled = true;
        }
        /// <summary>
        /// Enables only dateTimePicker2 of the four pickers that radioButton1 also sets.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker1.Enabled = false;
            this.dateTimePicker2.Enabled = true;
            this.dateTimePicker3.Enabled = false;
            this.dateTimePicker4.Enabled = false;
        }
    }
}
