/*
 * Polls networked power units over SNMP and raises alerts, running as a Windows service whose
 * device list, polling period, mail settings and database targets come from the Access file
 * C:\pdu.mdb. OnStart sets the service's restart-on-failure actions, then starts two timers. Every
 * 12 seconds alarmtimer_Elapsed starts one sendemail thread per listed device; sendemail reads
 * values through pduadd and records state changes in concurrent dictionaries keyed by address,
 * reporting each change through sendwaring and evendatabase. On the longer timer, loadallip and
 * savegroupdata run on their own threads, and savegroupdata stores per-group current totals
 * through savegroupdatabase.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using SnmpSharpNet;
using System.Net.Mail;
using System.Net;
using System.Timers;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Threading;
using MySql.Data.MySqlClient;
using System.Data.Odbc;


namespace PDUService
{
    public partial class Service1 : ServiceBase
    {



        // constants
        const int SC_MANAGER_ALL_ACCESS = 0xF003F;
        /// <summary>
        /// Full-access masks handed to OpenSCManager and OpenService in SetServiceConfig; changing
        /// failure actions and locking the database both need write access to the service control
        /// manager.
        /// </summary>
        const int SERVICE_ALL_ACCESS = 0xF01FF;
        const int SERVICE_CONFIG_DESCRIPTION = 1;
        const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        const int SERVICE_NO_CHANGE = -1;
        /// <summary>
        /// Win32 error code 5. It is the only failure code after ChangeServiceConfig2 that
        /// SetServiceConfig turns into an exception.
        /// </summary>
        const int ERROR_ACCESS_DENIED = 5;

        // enumerator for AutoRestart options
        public enum FailureActionType
        {
            /// <summary>
            /// Values are written into SC_ACTION.Type and must equal the native action codes. Value
            /// 2 is not listed, so no member here selects a reboot.
            /// </summary>
            None = 0,
            Restart = 1,
            RunCommand = 3
        }


        /// <summary>
        /// Two ints in declaration order, the native action pair. SetServiceConfig does not marshal
        /// this struct directly; it copies Type and Delay into a flat int array with the same
        /// layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SC_ACTION
        {
            public int Type;
            public int Delay;
        }



        /// <summary>
        /// Sequential layout must follow the native field order, as the struct is passed by
        /// reference to ChangeServiceConfig2. SetServiceConfig sets only the reset period, the
        /// action count and the action pointer and leaves both strings null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public String lpRebootMsg;
            public String lpCommand;
            public int cActions;
            /// <summary>
            /// Points to unmanaged memory holding cActions Type/Delay pairs. The memory must stay
            /// allocated until ChangeServiceFailureActions returns; SetServiceConfig frees it in
            /// its finally block.
            /// </summary>
            public IntPtr lpsaActions;

        }


        /// <summary>
        /// Returns a lock handle, or zero on failure. SetServiceConfig holds the lock while it
        /// changes the service and releases it through UnlockServiceDatabase before closing the
        /// manager handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern IntPtr LockServiceDatabase(IntPtr hSCManager);

        /// <summary>
        /// Both names null select the local machine and its default services database. A zero
        /// handle means failure.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, UInt32 dwAccess);

        /// <summary>
        /// The third argument is an access mask even though it is named like an argument count;
        /// SetServiceConfig passes SERVICE_ALL_ACCESS.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);


        /// <summary>
        /// Binds the managed name ChangeServiceFailureActions to ChangeServiceConfig2. With the
        /// default character set the runtime resolves the ANSI variant, so the two struct strings,
        /// if set, would marshal as ANSI.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2", SetLastError = true)]
        static extern bool ChangeServiceFailureActions(IntPtr hService, int dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_FAILURE_ACTIONS lpInfo);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool UnlockServiceDatabase(IntPtr hSCManager);


        /// <summary>
        /// Closes both the manager handle and the service handle in SetServiceConfig's finally
        /// block.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// Read right after a failed ChangeServiceFailureActions call so that an access-denied
        /// error can be told apart from other failures.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int GetLastError();

        /// <summary>
        /// Created in OnStart. It writes the start entry and any exception raised while the two
        /// timers are created.
        /// </summary>
        private EventLog oLog;
        private System.Timers.Timer oTimer;

        /// <summary>
        /// InitializeComponent sets the component container and the ServiceName that ServiceBase
        /// reports.
        /// </summary>
        public Service1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: failure actions are configured first, then the event log source,
        /// then the polling period is read, and only then are the timers started. An exception
        /// before the timer blocks ends OnStart, and no polling begins.
        /// </summary>
        protected override void OnStart(string[] args)
        {


            // The name passed here must match the installed service. If the service cannot be
            // opened, SetServiceConfig throws, and because the call is not inside a try, the
            // service fails to start.
            SetServiceConfig("newPDUservice");
            // Default refresh period: 15 × 60000 = 900000 ms. It is replaced only if the stmp
            // query yields a parsable period.
            int snmprefreshperiod = 15 * 60000;
            // Turns off ServiceBase's automatic start and stop log entries, so the entries written
            // through oLog are the only ones from this code.
            AutoLog = false;
            oTimer = new System.Timers.Timer();
            oLog = new System.Diagnostics.EventLog();

            // The source is registered under the "PDUServiceLog" log only when no log has a source
            // named "Services". If another log already owns that name, entries go to that log.
            // Creating a source needs administrative rights.
            bool isExist = System.Diagnostics.EventLog.SourceExists("Services");
            if (!isExist)
            {
                System.Diagnostics.EventLog.CreateEventSource("Services", "PDUServiceLog");
            }
            oLog.Source = "Services";
            oLog.WriteEntry("Service Star");

            // The connection is opened outside the try, so a missing or unopenable database file
            // throws out of OnStart before any timer exists.
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            try
            {
                System.Data.OleDb.OleDbCommand ecmd = new System.Data.OleDb.OleDbCommand();
                ecmd.CommandType = System.Data.CommandType.Text;
                ecmd.Connection = conn;
                // Only the period column is read here. The same stmp table also holds the mail
                // settings that sendemail reads on each alert pass.
                ecmd.CommandText = "SELECT period FROM stmp ";

                System.Data.OleDb.OleDbDataReader dr = ecmd.ExecuteReader();

                while (dr.Read())
                {

                    // The stmp period is in minutes and the timer takes milliseconds. For example,
                    // 5 becomes 300000. When several rows exist, the last one wins. With no row,
                    // or a period that does not parse, the initial 15 minutes are used.
                    snmprefreshperiod = int.Parse(dr[0].ToString()) * 60000;
                }
            }
            catch (Exception)
            {
            }

            // System.Timers.Timer raises Elapsed on thread-pool threads and repeats by default. If
            // the period is 0 or negative (for example a stored period of 0 gives 0 ms), setting
            // Interval throws ArgumentException; the catch logs it and the alarm timer is still
            // created below.
            try
            {
                System.Timers.Timer logtimer = new System.Timers.Timer();
                logtimer.Elapsed += new ElapsedEventHandler(logtimer_Elapsed);
                logtimer.Interval = snmprefreshperiod;
                logtimer.Start();
            }
            catch (Exception e)
            {
                oLog.WriteEntry(e.ToString());
            }
            try
            {
                // Fires every 12000 ms = 12 s regardless of whether the previous tick's device
                // threads have finished, so passes for the same device can overlap.
                System.Timers.Timer alarmtimer = new System.Timers.Timer();
                alarmtimer.Elapsed += new ElapsedEventHandler(alarmtimer_Elapsed);
                alarmtimer.Interval = 12000;
                alarmtimer.Start();
            }
            catch (Exception e)
            {
                oLog.WriteEntry(e.ToString());
            }
        }

        /// <summary>
        /// Starts two independent threads and returns at once. loadallip and savegroupdata each
        /// open their own connection, and neither waits for the other, so their database reads and
        /// SNMP requests interleave.
        /// </summary>
        private void logtimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Threading.ThreadStart childref = new System.Threading.ThreadStart(loadallip);
            Thread childthread = new Thread(childref);
            childthread.Start();
            Thread savedata = new Thread(savegroupdata);
            savedata.Start();
        }


        /// <summary>
        /// Reads every active group row, splits its comma-separated device list, seeds the state
        /// maps for each device and starts one sendemail thread per device. The SNMP probe for each
        /// device runs on this timer thread one after another, so the loop takes longer when
        /// devices do not answer.
        /// </summary>
        private void alarmtimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // ll numbers devices across the whole tick starting at 1, and mm numbers groups with a
            // non-empty name starting at 1. Both travel in the thread argument; sendemail reads
            // only the address field.
            int ll = 1;
            string groupname = "";
            string stringdevicename = "";
            string[] arraydevicename;
            int mm = 1;
            OleDbConnection conn = new OleDbConnection();

            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // Opened outside the try. An exception raised in an Elapsed handler is absorbed by
            // System.Timers.Timer, so a failed open ends this tick and the next tick tries again.
            conn.Open();

            try
            {
                mm = 1;
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                // Only rows whose statu column holds the text '1' are polled; loadallip and
                // savegroupdata use the same filter.
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1' ";

                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();


                while (dr.Read())
                {



                    // DBNull.ToString() returns an empty string, so a null column behaves exactly
                    // like an empty one in the tests below.
                    groupname = dr[0].ToString();
                    stringdevicename = dr[1].ToString();







                    // A row with an empty group name is skipped and does not advance mm. A row
                    // with a group name but no devices still advances mm.
                    if (groupname != "")
                    {
                        if (stringdevicename != "")
                        {

                            arraydevicename = stringdevicename.Split(',');
                            int position = 0;
                            foreach (string strdevicename in arraydevicename)
                            {
                                string ip = strdevicename;

                                try
                                {
                                    // The state maps are seeded with "normal" only the first time
                                    // an address is seen. For an address already present, TryAdd
                                    // leaves the value alone, so states saved on earlier ticks
                                    // persist across ticks. Later code indexes these maps with
                                    // ppdu and relies on this seeding having happened first. The
                                    // maps are concurrent, as many sendemail threads use them.
                                    ipstatu.TryAdd(ip, "normal");
                                    eventtemp.TryAdd(ip, "normal");
                                    eventtemp2.TryAdd(ip, "normal");
                                    eventhumidity.TryAdd(ip, "normal");
                                    eventhumidity2.TryAdd(ip, "normal");
                                    eventcurrent.TryAdd(ip, "normal");
                                    eventpercurrent.TryAdd(ip, "normal");
                                }
                                catch (System.ArgumentException ez)
                                {

                                }

                                // A version 1 request for sysDescr with community "public" is
                                // prepared here; the target is disposed at the end of the
                                // iteration. The request that is actually sent is the one made by
                                // pduadd below, which builds its own target.
                                OctetString community = new OctetString("public");
                                AgentParameters param = new AgentParameters(community);

                                param.Version = SnmpVersion.Ver1;


                                // Construct the agent address object
                                // IpAddress class is easy to use here because
                                //  it will try to resolve constructor parameter if it doesn't
                                //  parse to an IP address
                                IpAddress agent = new IpAddress(ip);


                                // Construct target
                                UdpTarget target = new UdpTarget((System.Net.IPAddress)agent, 161, 2000, 1);

                                // Pdu class used for all requests
                                Pdu pdu = new Pdu(PduType.Get);


                                pdu.VbList.Add("1.3.6.1.2.1.1.1.0");



                                // The non-short-circuit & evaluates every operand, so the sysDescr
                                // request is always sent and all four maps are read, which needs
                                // the keys seeded above. The branch body is empty, so the tick
                                // goes on the same way whatever the answer.
                                if (pduadd("1.3.6.1.2.1.1.1.0", ip) == "iperror" & eventtemp[ip] == "normal" & eventtemp2[ip] == "normal" & eventhumidity[ip] == "normal" & eventcurrent[ip] == "normal")
                                {
                                }



                                target.Dispose();


                                // now send to all email


                                try
                                {


                                    // Each device gets its own thread on every 12 s tick. A slow
                                    // device does not hold up the others; several threads may use
                                    // the shared (concurrent) state maps at once.
                                    ParameterizedThreadStart start = new ParameterizedThreadStart(sendemail);
                                    Thread thread = new Thread(start);
                                    thread.Start("" + ip + "," + mm + "," + position + "," + ll);
                                }
                                catch (Exception)
                                {
                                }
                                // position restarts at 0 for each group row. ll keeps counting
                                // across all groups within one tick.
                                position = position + 1;
                                ll = ll + 1;

                            }
                        }
                        // Advanced once per group row with a non-empty name, after all of its
                        // devices.
                        mm = mm + 1;
                    }
                }

                // The reader is closed before its connection; the command and connection are
                // released only when the whole loop completes without an exception.
                dr.Close();
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs the alert checks for one device. It first loads SMTP settings, then confirms the
        /// device answers sysName (MIB-II 1.3.6.1.2.1.1.5.0) and compares readings with the
        /// device's own thresholds. Each check moves the matching state map between "normal",
        /// "lower" and "upper", or between "normal", "warning" and "overload". E-mail and event
        /// rows are written only when the state changes, so a condition that persists is reported
        /// once.
        /// </summary>
        private void sendemail(object o)
        {
            string smtpserver = "";
            string smtpuser = "";
            string smtppassword = "";
            string smtpsender = "";
            string smtpmail1 = "";
            string smtpmail2 = "";
            string smtpmail3 = "";
            // o is the comma-joined string built by alarmtimer_Elapsed; only field 0, the device
            // address, is used, and it keys every state map.
            string argument = o.ToString();
            string[] arguments = argument.Split(',');
            string ppdu = arguments[0];

            // GET STMP SETTUP AND EMAIL 
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // Mail settings are read fresh on every pass, so edits to stmp take effect on the next
            // 12-second tick without restarting the service.
            conn.Open();

            try
            {
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "SELECT server,userid,psw,sender,email1,email2,email3 FROM stmp";

                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();





                // The last stmp row with both a server and a sender wins. If no row qualifies,
                // smtpserver stays empty; sendwaring then sends nothing, while evendatabase still
                // records each event.
                while (dr.Read())
                {
                    if (dr[0].ToString() != "" & dr[3].ToString() != "")
                    {
                        smtpserver = dr[0].ToString();
                        smtpuser = dr[1].ToString();
                        smtppassword = dr[2].ToString();
                        smtpsender = dr[3].ToString();
                        smtpmail1 = dr[4].ToString();
                        smtpmail2 = dr[5].ToString();
                        smtpmail3 = dr[6].ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            // The connection is closed before any SNMP traffic, so it is not held open during the
            // slow device requests below.
            conn.Close();

            // Only "iperror", an exception such as a timeout, counts as lost contact. A "N/A"
            // answer (an SNMP error status) still means the device replied and is treated as
            // reachable.
            if (pduadd(".1.3.6.1.2.1.1.5.0", ppdu) != "iperror")
            {


                // ipstatu starts as "normal" for each new address, so the "connected" notice is
                // sent only after the device was marked "unreachable" on an earlier pass.
                if (ipstatu[ppdu] != "normal")
                {
                    sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] " + ppdu + "  connected");
                    evendatabase(ppdu, "" + ppdu + "  connected");
                    // The indexer replaces the stored value in one step. Later comparisons against
                    // these strings depend on the exact spelling "normal", "lower", "upper",
                    // "warning" and "overload".
                    ipstatu[ppdu] = "normal";
                }

                // The thresholds are fetched as strings and parsed with int.Parse inside the
                // comparisons. Each check runs only when its readings and thresholds are neither
                // "N/A" nor "iperror".
                string temperaturelow = pduadd(".1.3.6.1.4.1.17420.1.4.42.0", ppdu);
                string temperaturehigh = pduadd(".1.3.6.1.4.1.17420.1.4.43.0", ppdu);
                string Humiditylow = pduadd(".1.3.6.1.4.1.17420.1.4.44.0", ppdu);
                string Humidityhigh = pduadd(".1.3.6.1.4.1.17420.1.4.45.0", ppdu);
                string temperature2low = pduadd(".1.3.6.1.4.1.17420.1.4.46.0", ppdu);
                string temperature2high = pduadd(".1.3.6.1.4.1.17420.1.4.47.0", ppdu);
                string humidity2low = pduadd(".1.3.6.1.4.1.17420.1.4.48.0", ppdu);
                string humidity2high = pduadd(".1.3.6.1.4.1.17420.1.4.49.0", ppdu);
                // These per-device totals limits are used only by the total-current fallbacks
                // below, where totalcurent × 10 is compared with them.
                string warning = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.15.0", ppdu);
                string overload = pduadd(".1.3.6.1.4.1.17420.1.2.9.1.16.0", ppdu);
                // The slots are indexed as follows. 0–5 hold six threshold readings that are later
                // scaled into scaledlimits. 6–7 feed the second sensor block. 8–10 are compared against
                // scaledlimits pairs. 11–12 feed the first temperature and humidity block.
                string[] readings = new string[13];



                readings[0] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.7.0", ppdu);
                readings[1] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.7.0", ppdu);
                readings[2] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.8.0", ppdu);
                readings[3] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.8.0", ppdu);
                readings[4] = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.9.0", ppdu);
                readings[5] = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.9.0", ppdu);
                readings[6] = pduadd(".1.3.6.1.4.1.17420.1.2.7.1.0", ppdu);
                readings[7] = pduadd(".1.3.6.1.4.1.17420.1.2.8.1.0", ppdu);

                readings[8] = pduadd(".1.3.6.1.4.1.17420.1.3.7.0", ppdu);
                readings[9] = pduadd(".1.3.6.1.4.1.17420.1.3.17.0", ppdu);
                readings[10] = pduadd(".1.3.6.1.4.1.17420.1.3.27.0", ppdu);

                readings[11] = pduadd(".1.3.6.1.4.1.17420.1.2.7.0", ppdu);
                readings[12] = pduadd(".1.3.6.1.4.1.17420.1.2.8.0", ppdu);

                // These two values use OIDs without the trailing ".0" and feed the first of the
                // two second-sensor blocks.
                string temperature2 = pduadd(".1.3.6.1.4.1.17420.1.2.7.1", ppdu);
                string humidity2 = pduadd(".1.3.6.1.4.1.17420.1.2.8.1", ppdu);


                // Slot 12 decides whether the sensor is present. A value of "0" is treated like an
                // absent sensor, so a real reading of exactly 0 skips these checks. Slot 11 and the
                // four thresholds must be available too, or nothing is parsed.
                if (readings[12] != "0" & readings[12] != "N/A" & readings[12] != "iperror" & readings[11] != "N/A" & readings[11] != "iperror"
                    & temperaturelow != "N/A" & temperaturelow != "iperror" & temperaturehigh != "N/A" & temperaturehigh != "iperror" & Humiditylow != "N/A" & Humiditylow != "iperror" & Humidityhigh != "N/A" & Humidityhigh != "iperror")
                {
                    // Readings are parsed as float, but thresholds with int.Parse, so thresholds
                    // must be whole numbers while a reading may have a fraction. For example, with
                    // limits 10 and 30, a reading of 31.5 sets "upper" and sends one alert; 31.0
                    // on the next pass sends nothing; 25 then records and mails "back to normal".
                    if (float.Parse(readings[11]) < int.Parse(temperaturelow) | float.Parse(readings[11]) > int.Parse(temperaturehigh))
                    {
                        // If the lower threshold is above the upper one, a reading can satisfy
                        // both tests. With low 30, high 20 and a reading of 25, the state goes to
                        // "lower" and then to "upper" in the same call, and two alerts go out.
                        if (float.Parse(readings[11]) < int.Parse(temperaturelow))
                        {
                            if (eventtemp[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is below the lower threshold ");
                                evendatabase(ppdu, "Temperature is below the lower threshold");
                                eventtemp[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(readings[11]) > int.Parse(temperaturehigh))
                        {
                            if (eventtemp[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is higher than the upper threshold");
                                evendatabase(ppdu, "Temperature is higher than the upper threshold");
                                eventtemp[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        // On recovery the event row is written before the mail, the reverse of the
                        // alert order above; each state change still produces exactly one of each.
                        if (eventtemp[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Temperature is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is is back to normal");
                            eventtemp[ppdu] = "normal";
                        }
                    }

                    // Humidity
                    if (float.Parse(readings[12]) < int.Parse(Humiditylow) | float.Parse(readings[12]) > int.Parse(Humidityhigh))
                    {
                        // Same three-state scheme as temperature, applied to slot 12 with the
                        // humidity thresholds and the eventhumidity map.
                        if (float.Parse(readings[12]) < int.Parse(Humiditylow))
                        {
                            if (eventhumidity[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is below the lower threshold");
                                evendatabase(ppdu, "Humidity is below the lower threshold");
                                eventhumidity[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(readings[12]) > int.Parse(Humidityhigh))
                        {
                            if (eventhumidity[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is higher than the upper threshold");
                                evendatabase(ppdu, "Humidity is higher than the upper threshold");
                                eventhumidity[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Humidity is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is is back to normal");
                            eventhumidity[ppdu] = "normal";
                        }
                    }

                }
                // This block is gated on humidity2, and on temperature2 and the four thresholds it
                // parses. It shares eventtemp2 and eventhumidity2 with the readings[6]/[7] block
                // below. Whichever block runs later in the same call decides the stored state.
                if (humidity2 != "N/A" & humidity2 != "0" & humidity2 != "iperror" & temperature2 != "N/A" & temperature2 != "iperror"
                    & temperature2low != "N/A" & temperature2low != "iperror" & temperature2high != "N/A" & temperature2high != "iperror" & humidity2low != "N/A" & humidity2low != "iperror" & humidity2high != "N/A" & humidity2high != "iperror")
                {
                    // This block compares the second sensor's readings at their short OIDs with the
                    // second sensor's thresholds, as the block below does at the full OIDs.
                    if (float.Parse(temperature2) < int.Parse(temperature2low) | float.Parse(temperature2) > int.Parse(temperature2high))
                    {
                        // eventtemp2 may already have been changed by this pass's earlier test, so
                        // the "lower" guard compares against the state as it stands now.
                        if (float.Parse(temperature2) < int.Parse(temperature2low))
                        {
                            if (eventtemp2[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is below the lower threshold ");
                                evendatabase(ppdu, "Temperature is below the lower threshold");
                                eventtemp2[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(temperature2) > int.Parse(temperature2high))
                        {
                            if (eventtemp2[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is higher than the upper threshold");
                                evendatabase(ppdu, "Temperature is higher than the upper threshold");
                                eventtemp2[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        if (eventtemp2[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Temperature is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is is back to normal");
                            eventtemp2[ppdu] = "normal";
                        }
                    }

                    // Humidity
                    if (float.Parse(humidity2) < int.Parse(humidity2low) | float.Parse(humidity2) > int.Parse(humidity2high))
                    {
                        if (float.Parse(humidity2) < int.Parse(humidity2low))
                        {
                            if (eventhumidity2[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is below the lower threshold");
                                evendatabase(ppdu, "Humidity is below the lower threshold");
                                eventhumidity2[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(humidity2) > int.Parse(humidity2high))
                        {
                            if (eventhumidity2[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is higher than the upper threshold");
                                evendatabase(ppdu, "Humidity is higher than the upper threshold");
                                eventhumidity2[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Humidity is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is is back to normal");
                            eventhumidity2[ppdu] = "normal";
                        }
                    }

                }

                // The second sensor block is gated on slot 7, slot 6 and the four thresholds it
                // parses.
                if (readings[7] != "0" & readings[7] != "N/A" & readings[7] != "iperror" & readings[6] != "N/A" & readings[6] != "iperror"
                    & temperature2low != "N/A" & temperature2low != "iperror" & temperature2high != "N/A" & temperature2high != "iperror" & humidity2low != "N/A" & humidity2low != "iperror" & humidity2high != "N/A" & humidity2high != "iperror")
                {
                    // Uses the full-OID readings in slots 6 and 7 with the same second-sensor
                    // thresholds. Because it runs after the block above, its result is the state
                    // that remains when both blocks apply.
                    if (float.Parse(readings[6]) < int.Parse(temperature2low) | float.Parse(readings[6]) > int.Parse(temperature2high))
                    {
                        if (float.Parse(readings[6]) < int.Parse(temperature2low))
                        {
                            if (eventtemp2[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is below the lower threshold ");
                                evendatabase(ppdu, "Temperature is below the lower threshold");
                                eventtemp2[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(readings[6]) > int.Parse(temperature2high))
                        {
                            if (eventtemp2[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is higher than the upper threshold");
                                evendatabase(ppdu, "Temperature is higher than the upper threshold");
                                eventtemp2[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        // If the block above has just set "upper" or "lower" and this reading is
                        // within range, the state flips back here, and a second mail is sent
                        // within the same call.
                        if (eventtemp2[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Temperature is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Temperature is is back to normal");
                            eventtemp2[ppdu] = "normal";
                        }
                    }

                    // Humidity
                    if (float.Parse(readings[7]) < int.Parse(humidity2low) | float.Parse(readings[7]) > int.Parse(humidity2high))
                    {
                        if (float.Parse(readings[7]) < int.Parse(humidity2low))
                        {
                            if (eventhumidity2[ppdu] != "lower")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is below the lower threshold");
                                evendatabase(ppdu, "Humidity is below the lower threshold");
                                eventhumidity2[ppdu] = "lower";
                            }
                        }
                        if (float.Parse(readings[7]) > int.Parse(humidity2high))
                        {
                            if (eventhumidity2[ppdu] != "upper")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is higher than the upper threshold");
                                evendatabase(ppdu, "Humidity is higher than the upper threshold");
                                eventhumidity2[ppdu] = "upper";
                            }
                        }
                    }
                    else
                    {
                        if (eventhumidity2[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "Humidity is is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server] Humidity is is back to normal");
                            eventhumidity2[ppdu] = "normal";
                        }
                    }
                }

                // Phase currents
                string curent = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ppdu);
                // totalcurent sums the phase readings divided by 10, turning tenths into whole
                // units. For example, phase values "32,28" give 3.2 + 2.8 = 6.0, which the
                // fallbacks compare as 60 against warning and overload.
                float totalcurent = 0;
                int overcurent = 0;
                int warncurent = 0;
                int normalcurent = 0;
                if (curent != "N/A" & curent != "iperror")
                {
                    // The first comma-separated field of .2.5.0 is taken as the phase count. A
                    // text that does not parse as an integer makes int.Parse throw, and sendemail
                    // does not catch it.
                    string[] iacphase = curent.Split(',');
                    int phases = int.Parse(iacphase[0]);
                    int[] phasecurrents;
                    // The phase values come as one comma-separated string. If the request fails,
                    // the text "N/A" or "iperror" is split instead and yields one field.
                    string[] acphase = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", ppdu).Split(',');
                    // Clamps the count to the range 0 up to the number of fields. For example, a
                    // count of 3 with "120,95" gives 2, and a negative count gives 0, so the array
                    // indexes below stay in range.
                    phases = Math.Max(0, Math.Min(phases, acphase.Length));
                    phasecurrents = new int[phases];
                    // y runs from 5 to phases + 4, so y - 5 covers the indexes 0 to phases - 1;
                    // the offset has no other effect.
                    for (int y = 5; y <= phases + 4; y++)
                    {
                        // phasecurrents is an int array, so a skipped phase keeps its default 0. The
                        // "N/A" and "iperror" tests on phasecurrents[i] further down can never match.
                        if (acphase[y - 5] != "N/A" & acphase[y - 5] != "iperror")
                        {
                            // int.Parse requires whole-number phase values. The same text also
                            // goes into totalcurent as a float divided by 10.
                            phasecurrents[y - 5] = int.Parse(acphase[y - 5]);
                            totalcurent = totalcurent + float.Parse(acphase[y - 5]) / 10;
                        }
                    }
                    overcurent = 0;
                    warncurent = 0;
                    normalcurent = 0;
                    for (int i = 0; i < phases; i++)
                    {
                        // Per-phase limits are addressed by phase number i + 1, so phase 0 reads
                        // .2.9.1.15.0 and .2.9.1.16.0. Each phase costs two more requests.
                        string i_warning = pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i + 1) + ".15.0", ppdu);
                        string i_overload = pduadd(".1.3.6.1.4.1.17420.1.2.9." + (i + 1) + ".16.0", ppdu);

                        if (phasecurrents[i].ToString() != "N/A" & phasecurrents[i].ToString() != "iperror" & i_warning != "N/A" & i_overload != "N/A" & i_warning != "iperror" & i_overload != "iperror")
                        {

                            // Phase values and limits are compared in the same raw units. The
                            // overload test runs first, so a phase above both limits counts only
                            // as an overload.
                            if (phasecurrents[i] > int.Parse(i_overload))
                            {
                                overcurent = overcurent + 1;
                            }
                            else if (phasecurrents[i] > int.Parse(i_warning))
                            {
                                warncurent = warncurent + 1;
                            }
                            else
                            {
                                // A phase in range is counted only while the stored state is not
                                // "normal". So normalcurent equals phases only during recovery,
                                // and also when phases is 0.
                                if (eventpercurrent[ppdu] != "normal")
                                {
                                    normalcurent = normalcurent + 1;
                                }
                            }
                        }

                    }

                    // Precedence is overload, then warning, then recovery. eventpercurrent is also
                    // written by the inlet block at the end of this method, which runs later in
                    // the same call and can change the state again.
                    if (overcurent != 0)
                    {

                        if (eventpercurrent[ppdu] != "overload")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                            evendatabase(ppdu, "The current value is higher than the overload threshold");
                            eventpercurrent[ppdu] = "overload";
                        }

                    }
                    else if (warncurent != 0)
                    {
                        if (eventpercurrent[ppdu] != "warning")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                            evendatabase(ppdu, "The current value is higher than the warning threshold");
                            eventpercurrent[ppdu] = "warning";
                        }
                    }
                    else if (normalcurent == phases)
                    {
                        // Recovery needs every counted phase to be in range; a single phase that
                        // is skipped or has no limits keeps normalcurent below phases.
                        if (eventpercurrent[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "The current is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                            eventpercurrent[ppdu] = "normal";
                        }
                    }

                }

                // Each slot holds readings[i] divided by 10 with integer division, so "165"
                // becomes "16". Later code only tests whether a slot is "N/A"; the comparisons use
                // the raw readings. int.Parse requires each available slot 0–7, the sensor slots 6
                // and 7 included, to be a whole number.
                string[] scaledlimits = new string[8];
                for (int i = 0; i <= 7; i++)
                {
                    scaledlimits[i] = "N/A";
                    if (readings[i] != "N/A" & readings[i] != "iperror")
                    {
                        scaledlimits[i] = (int.Parse(readings[i]) / 10).ToString();
                    }
                }

                if (readings[8] != "N/A" & readings[8] != "iperror")
                {
                    // Even slots of scaledlimits mark the warning limits and odd slots the overload
                    // limits that answer; the pairs are 0/1 for slot 8, 2/3 for slot 9 and 4/5 for slot 10.
                    // Slot 8 is in hundredths and is compared with its raw limits in tenths times 10;
                    // slots 9 and 10 are in tenths like their raw limits.
                    if (scaledlimits[0] != "N/A" & scaledlimits[0] != "iperror" & scaledlimits[1] != "N/A")
                    {

                        // Example: readings[1] = 160 gives 1600, so a slot 8 value of 1700 is an
                        // overload. With readings[0] = 120, a value of 1300 is a warning, and 1100
                        // is normal.
                        if (float.Parse(readings[8]) > int.Parse(readings[1]) * 10)
                        {
                            if (eventcurrent[ppdu] != "overload")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                                evendatabase(ppdu, "The current value is higher than the overload threshold");
                                eventcurrent[ppdu] = "overload";
                            }

                        }
                        else if (float.Parse(readings[8]) > int.Parse(readings[0]) * 10)
                        {
                            if (eventcurrent[ppdu] != "warning")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                                evendatabase(ppdu, "The current value is higher than the warning threshold");
                                eventcurrent[ppdu] = "warning";
                            }
                        }
                        else
                        {
                            if (eventcurrent[ppdu] != "normal")
                            {
                                evendatabase(ppdu, "The current is back to normal");
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                                eventcurrent[ppdu] = "normal";
                            }
                        }
                    }
                    else
                    {
                        // This is the fallback when scaledlimits[0] is unavailable. The limits from
                        // .12.x.10 are multiplied by 10 to match the tenths in slot 8, so a limit
                        // of 16 compares against a raw value of 160.
                        string currentwarning = pduadd(".1.3.6.1.4.1.17420.1.2.12.1.10.0", ppdu);
                        // The two limits come from the .12.x.10 OIDs, for the warning and overload
                        // comparisons in that order.
                        string currentoverload = pduadd(".1.3.6.1.4.1.17420.1.2.12.2.10.0", ppdu);
                        if (currentoverload != "N/A" & currentoverload != "iperror" & currentwarning != "N/A" & currentwarning != "iperror")
                        {
                            // This branch parses slot 8 with int.Parse, so here it must be a whole
                            // number, unlike the float parse in the branch above.
                            if (int.Parse(readings[8]) > int.Parse(currentoverload) * 10)
                            {
                                if (eventcurrent[ppdu] != "overload")
                                {
                                    sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                                    evendatabase(ppdu, "The current value is higher than the overload threshold");
                                    eventcurrent[ppdu] = "overload";
                                }

                            }
                            else if (int.Parse(readings[8]) > int.Parse(currentwarning) * 10)
                            {
                                if (eventcurrent[ppdu] != "warning")
                                {
                                    sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                                    evendatabase(ppdu, "The current value is higher than the warning threshold");
                                    eventcurrent[ppdu] = "warning";
                                }
                            }
                            else
                            {
                                if (eventcurrent[ppdu] != "normal")
                                {
                                    evendatabase(ppdu, "The current is back to normal");
                                    sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                                    eventcurrent[ppdu] = "normal";
                                }
                            }
                        }
                        else
                        {
                            // Last fallback when neither limit pair is available: the summed phase
                            // current in tenths is compared with the device-wide warning and
                            // overload values.
                            if (warning != "N/A" & warning != "iperror" & overload != "N/A" & overload != "iperror")
                            {
                                if (totalcurent * 10 > int.Parse(overload))
                                {
                                    if (eventcurrent[ppdu] != "overload")
                                    {
                                        sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                                        evendatabase(ppdu, "The current value is higher than the overload threshold");
                                        eventcurrent[ppdu] = "overload";
                                    }

                                }
                                else if (totalcurent * 10 > int.Parse(warning))
                                {
                                    if (eventcurrent[ppdu] != "warning")
                                    {
                                        sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                                        evendatabase(ppdu, "The current value is higher than the warning threshold");
                                        eventcurrent[ppdu] = "warning";
                                    }
                                }
                                else
                                {
                                    if (eventcurrent[ppdu] != "normal")
                                    {
                                        evendatabase(ppdu, "The current is back to normal");
                                        sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                                        eventcurrent[ppdu] = "normal";
                                    }
                                }
                            }

                        }

                    }
                }
                else
                {
                    // When slot 8 itself is unavailable, the only current check is the phase total
                    // against the device-wide limits.
                    if (warning != "N/A" & warning != "iperror" & overload != "N/A" & overload != "iperror")
                    {
                        if (totalcurent * 10 > int.Parse(overload))
                        {
                            if (eventcurrent[ppdu] != "overload")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                                evendatabase(ppdu, "The current value is higher than the overload threshold");
                                eventcurrent[ppdu] = "overload";
                            }

                        }
                        else if (totalcurent * 10 > int.Parse(warning))
                        {
                            if (eventcurrent[ppdu] != "warning")
                            {
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                                evendatabase(ppdu, "The current value is higher than the warning threshold");
                                eventcurrent[ppdu] = "warning";
                            }
                        }
                        else
                        {
                            if (eventcurrent[ppdu] != "normal")
                            {
                                evendatabase(ppdu, "The current is back to normal");
                                sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");

                                eventcurrent[ppdu] = "normal";
                            }
                        }
                    }
                }


                // Slot 9 is compared directly with raw readings 3 and 2, without the ×10 used for
                // slot 8. It writes the same eventcurrent map, so if slot 8 set "overload" and
                // slot 9 is in range, the same call then records and mails "back to normal".
                if (readings[9] != "N/A" & readings[9] != "iperror" & scaledlimits[2] != "N/A" & scaledlimits[3] != "N/A")
                {
                    if (float.Parse(readings[9]) > int.Parse(readings[3]))
                    {
                        if (eventcurrent[ppdu] != "overload")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                            evendatabase(ppdu, "The current value is higher than the overload threshold");
                            eventcurrent[ppdu] = "overload";
                        }

                    }
                    else if (float.Parse(readings[9]) > int.Parse(readings[2]))
                    {
                        if (eventcurrent[ppdu] != "warning")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                            evendatabase(ppdu, "The current value is higher than the warning threshold");
                            eventcurrent[ppdu] = "warning";
                        }
                    }
                    else
                    {
                        if (eventcurrent[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "The current is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                            eventcurrent[ppdu] = "normal";

                        }
                    }
                }
                // Slot 10 is checked in the same way against raw readings 5 and 4. As the last
                // block on eventcurrent, its outcome is the stored state whenever it runs.
                if (readings[10] != "N/A" & readings[10] != "iperror" & scaledlimits[4] != "N/A" & scaledlimits[5] != "N/A")
                {
                    if (float.Parse(readings[10]) > int.Parse(readings[5]))
                    {
                        if (eventcurrent[ppdu] != "overload")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                            evendatabase(ppdu, "The current value is higher than the overload threshold");
                            eventcurrent[ppdu] = "overload";
                        }

                    }
                    else if (float.Parse(readings[10]) > int.Parse(readings[4]))
                    {
                        if (eventcurrent[ppdu] != "warning")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                            evendatabase(ppdu, "The current value is higher than the warning threshold");
                            eventcurrent[ppdu] = "warning";
                        }
                    }
                    else
                    {
                        if (eventcurrent[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "The current is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                            eventcurrent[ppdu] = "normal";
                        }
                    }
                }


                // The counters reset per call; they are meaningful only when the .2.2.9.1 probe
                // below answers.
                int warninlets = 0;
                int overinlets = 0;
                int normalinlets = 0;


                // Inlet checks run only when .2.2.9.1 answers. They probe inlets 1 to 12; the
                // inlets that answer are counted, and recovery needs all of them in range.
                string spduinfo = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ppdu);

                if (spduinfo != "N/A" & spduinfo != "iperror")
                {
                    warninlets = 0;
                    overinlets = 0;
                    normalinlets = 0;
                    int inlets = 0;

                    // Up to 12 inlets are probed, each with three requests (current, warning and
                    // overload), so this loop alone can send 36 requests per pass.
                    for (int i = 1; i <= 12; i++)
                    {

                        // Inlet current is read in tenths and divided by 10 before it is compared
                        // with the whole-number limits. For example, 125 becomes 12.5, which
                        // exceeds an overload limit of 12.
                        string InletsCurrent = pduadd(".1.3.6.1.4.1.17420.2.3." + i.ToString() + ".2", ppdu);

                        string InletsCurrentwarning = pduadd(".1.3.6.1.4.1.17420.2.2.10." + i.ToString(), ppdu);

                        string InletsCurrentoverload = pduadd(".1.3.6.1.4.1.17420.2.2.11." + i.ToString(), ppdu);
                        if (InletsCurrent != "N/A" & InletsCurrent != "iperror" & InletsCurrentwarning != "N/A" & InletsCurrentoverload != "N/A" & InletsCurrentwarning != "iperror" & InletsCurrentoverload != "iperror")
                        {
                            // Only inlets where all three values answered are counted. If none
                            // answer, inlets and normalinlets are both 0, and the recovery branch
                            // below applies whenever the stored state is not "normal".
                            inlets = inlets + 1;

                            if ((float.Parse(InletsCurrent) / 10) > int.Parse(InletsCurrentoverload))
                            {
                                overinlets = overinlets + 1;
                            }
                            else if ((float.Parse(InletsCurrent) / 10) > int.Parse(InletsCurrentwarning))
                            {
                                warninlets = warninlets + 1;
                            }
                            else
                            {
                                if (eventpercurrent[ppdu] != "normal")
                                {
                                    normalinlets = normalinlets + 1;
                                }
                            }


                        }

                    }

                    // This block shares eventpercurrent with the phase block above and runs after
                    // it, so its verdict is the state that remains for the pass.
                    if (overinlets != 0)
                    {
                        if (eventpercurrent[ppdu] != "overload")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Overload");
                            evendatabase(ppdu, "The current value is higher than the overload threshold");
                            eventpercurrent[ppdu] = "overload";
                        }
                    }
                    else if (warninlets != 0)
                    {
                        if (eventpercurrent[ppdu] != "warning")
                        {
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "PDU Current Warning");
                            evendatabase(ppdu, "The current value is higher than the warning threshold");
                            eventpercurrent[ppdu] = "warning";
                        }
                    }
                    else if (normalinlets == inlets)
                    {
                        if (eventpercurrent[ppdu] != "normal")
                        {
                            evendatabase(ppdu, "The current is back to normal");
                            sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]  The current is back to normal");
                            eventpercurrent[ppdu] = "normal";
                        }

                    }
                }
            }

            else
            {
                // Reached only when the sysName probe threw. The state becomes "unreachable" once,
                // so the loss is reported once, and the next successful probe sends the
                // "connected" notice.
                if (ipstatu[ppdu] != "unreachable")
                {
                    // The mail subject has no space after "[PDU Server]", while the event row uses
                    // the address as its first word.
                    sendwaring(ppdu, smtpserver, smtpuser, smtppassword, smtpsender, smtpmail1, smtpmail2, smtpmail3, "[PDU Server]" + ppdu + "  connection los");
                    evendatabase(ppdu, "" + ppdu + "  connection lost");
                    ipstatu[ppdu] = "unreachable";
                }
            }
        }

        /// <summary>
        /// Sends one alert mail, or nothing at all when no SMTP server is configured. The subject
        /// carries the message, and the body carries only the device address.
        /// </summary>
        private void sendwaring(string pduip, string smtpserver, string smtpuser, string smtppassword, string smtpsender, string smtpmail1, string smtpmail2, string smtpmail3, string mailmessage)
        {
            // set email sender && receive
            // and send email
            if (smtpserver != "")
            {
                var smtp = new SmtpClient(smtpserver);

                // Credentials are attached only when both user and password are set; otherwise the
                // client sends without them.
                if (smtpuser != "" & smtppassword != "")
                {
                    smtp.Credentials = new NetworkCredential(smtpuser, smtppassword);
                }
                // The body goes only into an HTML alternate view; the message's own Body stays
                // empty.
                string body = "PDU IP: " + pduip;
                var from = new MailAddress(smtpsender);
                var message = new MailMessage();
                message.From = from;
                // MailAddressCollection.Add also accepts a comma-separated list, so one setting
                // may hold several recipients. With all three empty there is no recipient, and
                // Send throws, which the catch below absorbs.
                if (smtpmail1 != "")
                {
                    message.To.Add(smtpmail1);
                }
                if (smtpmail2 != "")
                {
                    message.To.Add(smtpmail2);
                }
                if (smtpmail3 != "")
                {
                    message.To.Add(smtpmail3);
                }

                message.Subject = mailmessage;
                AlternateView alternate = AlternateView.CreateAlternateViewFromString(body, null, System.Net.Mime.MediaTypeNames.Text.Html);

                message.AlternateViews.Add(alternate);
                try
                {
                    // Send failures are discarded. The caller updates the state map whether or not
                    // the mail went out, so a lost alert is not retried on the next pass.
                    smtp.Send(message);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Lists the active devices again and, for each device whose sysName request does not
        /// throw, starts a loadapp thread with the argument "address,group". The probes run one
        /// after another on this thread.
        /// </summary>
        private void loadallip()
        {
            // get pdu ip
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            try
            {
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                // Same active-row filter as the alarm pass, so both passes see the same device
                // list.
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();




                while (dr.Read())
                {




                    if (dr[0].ToString() != "")
                    {
                        // The group name is written to the shared field, not to a local. Each row
                        // overwrites it, so after the pass it holds the last non-empty group name
                        // read.
                        groupname = dr[0].ToString();
                        if (dr[1].ToString() != "")
                        {
                            string[] arraydevicename;

                            string stringdevicename = dr[1].ToString();

                            // Addresses are used exactly as split, spaces and empty pieces
                            // included, as in the alarm pass.
                            arraydevicename = stringdevicename.Split(',');
                            foreach (string strdevicename in arraydevicename)
                            {

                                string ip = strdevicename;

                                // A "N/A" answer still counts as reachable; only an exception
                                // skips the device.
                                if (pduadd(".1.3.6.1.2.1.1.5.0", ip) != "iperror")
                                {


                                    ParameterizedThreadStart start = new ParameterizedThreadStart(loadapp);
                                    Thread thread = new Thread(start);
                                    // The group name is read again from the reader rather than
                                    // from the shared field, so each thread gets the group of its
                                    // own row.
                                    thread.Start(ip + "," + dr[0].ToString());


                                }



                            }
                        }
                    }
                }

                dr.Close();
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Computes one current total for each active group and stores it through
        /// savegroupdatabase. An exception anywhere in the loop, such as a value that does not
        /// parse, is caught outside the loop, so the remaining groups of that pass are not saved.
        /// </summary>
        private void savegroupdata()
        {
            // get pdu ip
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            try
            {
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1'";
                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();


                while (dr.Read())
                {




                    if (dr[0].ToString() != "")
                    {
                        // Reset for every group row. A group with an empty device list is still
                        // saved, with a total of 0.
                        float allcurrent = 0;
                        if (dr[1].ToString() != "")
                        {
                            string[] arraydevicename;

                            string stringdevicename = dr[1].ToString();

                            arraydevicename = stringdevicename.Split(',');

                            foreach (string strdevicename in arraydevicename)
                            {
                                    
                                string ip = strdevicename;
                                SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString("public");
                                SnmpSharpNet.AgentParameters param = new SnmpSharpNet.AgentParameters(community);
                                // param, agent and target are built per device with SNMP version 2
                                // and disposed afterwards; every value in this loop is read
                                // through pduadd, which uses version 1.
                                param.Version = SnmpVersion.Ver2;
                                SnmpSharpNet.IpAddress agent = new SnmpSharpNet.IpAddress(ip);
                                SnmpSharpNet.UdpTarget target = new SnmpSharpNet.UdpTarget((System.Net.IPAddress)agent, 161, 2000, 1);
                                string accurrent = "0";
                                // Devices whose .2.5.0 request throws add nothing. The same OID is
                                // requested again inside each branch, so each device costs several
                                // round trips.
                                if (pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip) != "iperror")
                                {
                                    // Three cases choose the source of the total. If .2.10.7.0 and
                                    // .2.2.9.1 both answer "N/A", the phase values are summed in
                                    // tenths. Otherwise, if .2.2.9.1 gives anything other than
                                    // "N/A", including "iperror", up to 12 inlet currents are
                                    // summed in hundredths. Otherwise the device total from .3.7.0
                                    // is used.
                                    if (pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", ip) == "N/A" & pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) == "N/A")
                                    {

                                        string[] countfields = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip).Split(',');

                                        // Same first-field phase count as in sendemail, clamped
                                        // below to the number of phase values returned.
                                        int count = int.Parse(countfields[0]);


                                        string[] acphase2 = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", ip).Split(',');
                                        count = Math.Max(0, Math.Min(count, acphase2.Length));

                                        string[] currents = new string[count];


                                        // Copies the first count phase values. For example,
                                        // "32,28,41" with a count of 3 adds 3.2 + 2.8 + 4.1 = 10.1
                                        // to the group.
                                        for (int ii = 0; ii <= count - 1; ii++)
                                        {
                                            currents[ii] = acphase2[ii];
                                        }

                                        accurrent = "0";

                                        for (int ii = 1; ii <= count; ii++)
                                        {
                                            allcurrent = allcurrent + float.Parse(currents[ii - 1]) / 10;
                                        }
                                    }
                                    else
                                    {
                                        if(pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "N/A")
                                        {
                                            string[] countfields = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip).Split(',');
                                            int count = int.Parse(countfields[0]);
                                            // The inlet count comes from the first field of .2.5.0
                                            // and is limited to 0–12.
                                            count = Math.Max(0, Math.Min(count, 12));
                                            string[] currents = new string[count];
                                            
                                            for (int ii = 1; ii <=count ; ii++)
                                            {
                                                // Inlet i is read at .2.3.i.2, the same OID that
                                                // sendemail checks per inlet.
                                                string incrementcurrentoid = ".1.3.6.1.4.1.17420.2.3."+ii+".2";
                                                string increCurrent = "0"; 
                                                string incurrent = pduadd(incrementcurrentoid,ip);
                                                // "N/A" and "iperror" are replaced by 0.
                                                if(incurrent!="N/A" & incurrent!="iperror"){
                                                    increCurrent = incurrent;
                                                    
                                                }
                                                currents[ii-1] = increCurrent;
                                            }
                                            accurrent = "0";

                                            for (int ii = 1; ii <= count; ii++)
                                            {
                                                // Inlet values are divided by 100 here, so 650 adds
                                                // 6.5.
                                                allcurrent = allcurrent + float.Parse(currents[ii - 1]) / 100;
                                            }
                                        }else{
                                            accurrent = "0";
                                            // The device total is in hundredths, as in the window's
                                            // group overview: 650 adds 6.5.
                                            accurrent = pduadd(".1.3.6.1.4.1.17420.1.3.7.0", ip);
                                            if (accurrent != "N/A" & accurrent != "iperror")
                                                allcurrent = allcurrent + float.Parse(accurrent) / 100;
                                        }
                                        
                                    }
                                }
                                target.Dispose();
                            }
                        }

                        // The float is converted with the current culture, so the decimal
                        // separator written depends on the service account's regional settings.
                        savegroupdatabase(dr[0].ToString(), allcurrent.ToString());
                    }
                }

                dr.Close();
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// For each databaseinfo row, inserts one groupinfo row. If column 5 is "1", the row names
        /// an external MySQL or SQL Server database (column 0 type, 1 server, 2 database, 3 user, 4
        /// password); otherwise the insert goes to the local Access file. Several rows mean several
        /// inserts; an empty table means none.
        /// </summary>
        private void savegroupdatabase(string groupname, string current)
        {
            // Taken once, so every copy of this sample carries the same time. In a custom format,
            // "/" becomes the culture's date separator, so the stored text depends on regional
            // settings.
            DateTime dt = System.DateTime.Now;
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            conn.Open();
            try
            {
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "SELECT * FROM databaseinfo ";
                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // Only the exact text "1" selects an external target. Any other value, null
                    // included, falls through to the local insert.
                    if (dr[5].ToString()=="1")
                    {
                        if(dr[0].ToString()=="mysql")
                        {
                            try
                            {
                                // The connection string is assembled from the row's columns, while
                                // the inserted values go through parameters.
                                string strcon = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                MySqlConnection mysqlconn = new MySqlConnection(strcon);
                                MySqlCommand command = mysqlconn.CreateCommand();
                                
                                                                mysqlconn.Open();

                                                                command.CommandText = "insert into groupinfo(groupname,grouptime,curent) values (@groupname,@grouptime,@curent)";
                                                                command.Parameters.AddWithValue("@groupname", groupname);
                                                                command.Parameters.AddWithValue("@grouptime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                                                command.Parameters.AddWithValue("@curent", current);
                                                                command.ExecuteNonQuery();



                                                                mysqlconn.Close();
                            }
                            catch(Exception ez)
                            {
                                // The exception is kept in a local and dropped; a failed external
                                // insert does not stop the remaining databaseinfo rows.
                                Exception aa=ez;
                            }
                        }else
                        {
                            if (dr[0].ToString() == "mssql")
                            {
                                try
                                {
                                    string strcon = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                    SqlConnection mysqlconn = new SqlConnection(strcon);
                                    SqlCommand command = mysqlconn.CreateCommand();

                                    mysqlconn.Open();

                                    command.CommandText = "insert into groupinfo(groupname,grouptime,curent)  values (@groupname,@grouptime,@curent)";
                                    command.Parameters.AddWithValue("@groupname", groupname);
                                    command.Parameters.AddWithValue("@grouptime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                    command.Parameters.AddWithValue("@curent", current);
                                    command.ExecuteNonQuery();

                                    mysqlconn.Close();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                    }
                    else
                    {
                        // Jet OLE DB binds "?" placeholders by position, so the parameters must be
                        // added in column order (name, time, current); their names are ignored.
                        string mdbsql= "insert into groupinfo(groupname,grouptime,curent)  values (?,?,?)";
                        // A second connection to the same file is opened while the outer reader on
                        // databaseinfo is still open.
                        OleDbConnection mysqlconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

                        try
                        {

                            mysqlconn.Open();

                            OleDbCommand command = new OleDbCommand(mdbsql, mysqlconn);
                            command.Parameters.AddWithValue("@groupname", groupname);
                            command.Parameters.AddWithValue("@grouptime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                            command.Parameters.AddWithValue("@curent", current);



                            command.ExecuteNonQuery();





                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {

                            // Closed in finally, so a failed insert does not keep the second
                            // connection open.
                            mysqlconn.Close();

                        }
                    }
                }

                // Reached only when the databaseinfo loop completes; the catch below absorbs any
                // other exception.
                conn.Close();
            }
            catch (Exception)
            {
            }

        }

        protected override void OnStop()
        {
        }

        /// <summary>
        /// Writes one events row for an alert or recovery, routed by databaseinfo exactly as
        /// savegroupdatabase routes group totals. hostnanme is fixed to 'N/A', and pdu and curent
        /// are empty strings.
        /// </summary>
        private void evendatabase(string pduip, string message)
        {
            // get pdu ip
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // Opened outside the try; the Close at the end runs after the catch, so it also runs
            // when the query or the loop fails.
            conn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = conn;
                cmd.CommandText = "SELECT * FROM databaseinfo ";
                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    if (dr[5].ToString() == "1")
                    {
                        if (dr[0].ToString() == "mysql")
                        {
                            try
                            {
                                string strcon = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                MySqlConnection mysqlconn = new MySqlConnection(strcon);
                                MySqlCommand command = mysqlconn.CreateCommand();

                                mysqlconn.Open();
                                try
                                {
                                    DateTime dt = System.DateTime.Now;
                                    // The time, address and message are parameters; the fixed
                                    // columns are literals in the SQL.
                                    command.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                    command.Parameters.AddWithValue("@eventtime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                    command.Parameters.AddWithValue("@ip", pduip);
                                    command.Parameters.AddWithValue("@event", message);
                                    command.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {

                                }
                                mysqlconn.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }else
                        {
                            if (dr[0].ToString() == "mssql")
                            {
                                try
                                {
                                    string strcon = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                    SqlConnection mysqlconn = new SqlConnection(strcon);
                                    SqlCommand command = mysqlconn.CreateCommand();

                                    mysqlconn.Open();
                                    try
                                    {
                                        DateTime dt = System.DateTime.Now;
                                        command.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                        command.Parameters.AddWithValue("@eventtime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                        command.Parameters.AddWithValue("@ip", pduip);
                                        command.Parameters.AddWithValue("@event", message);
                                        command.ExecuteNonQuery();
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                    mysqlconn.Close();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                       
                    }
                    else
                    {
                        try
                        {
                            DateTime dt = System.DateTime.Now;
                            // The three placeholders are bound by position: time, then address,
                            // then message, matching the order of the AddWithValue calls below.
                            string mdbsql = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',?,?,'',?,'')";
                            OleDbConnection mysqlconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

                            try
                            {
                                
                                mysqlconn.Open();

                                OleDbCommand command = new OleDbCommand(mdbsql, mysqlconn);
                                command.Parameters.AddWithValue("@eventtime", dt.ToString("yyyy/MM/dd HH:mm:ss"));
                                command.Parameters.AddWithValue("@ip", pduip);
                                command.Parameters.AddWithValue("@event", message);

                                command.ExecuteNonQuery();
                            }
                            catch (Exception)
                            {

                            }
                            finally
                            {

                                mysqlconn.Close();

                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                
            }
            catch (Exception)
            {
            }
            // Placed after the try/catch so the lookup connection is closed whether or not the
            // loop threw.
            conn.Close();
        }

        ///get temp

        private static string pduadd(string addpdu, string pduip)
        {
            // connect
            string temp = "";
            // Sends one SNMPv1 GET for a single OID and returns the value as text: "N/A" when the
            // device answers with a non-zero error status, and "iperror" when the request or
            // reading the reply throws. Callers tell outcomes apart only by these two strings, so
            // a device value that is literally "N/A" counts as unavailable.
            SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString("public");

            SnmpSharpNet.AgentParameters param = new SnmpSharpNet.AgentParameters(community);

            // Every value in the service is read with version 1, including in savegroupdata, which
            // builds version 2 parameters that it does not pass here.
            param.Version = SnmpVersion.Ver1;

            // Construct the agent address object
            // IpAddress class is easy to use here because
            //  it will try to resolve constructor parameter if it doesn't
            //  parse to an IP address
            SnmpSharpNet.IpAddress agent = new SnmpSharpNet.IpAddress(pduip);

            // Construct target
            SnmpSharpNet.UdpTarget target = new SnmpSharpNet.UdpTarget((System.Net.IPAddress)agent, 161, 2000, 1);

            // Pdu class used for all requests
            SnmpSharpNet.Pdu pdu = new SnmpSharpNet.Pdu(SnmpSharpNet.PduType.Get);


            pdu.VbList.Add(addpdu);



            // Make SNMP request
            try
            {
                // Blocks until a reply arrives or the 2000 ms timeout and its one retry are used
                // up. A reply that is not a version 1 packet fails the cast, and that also ends in
                // "iperror".
                SnmpSharpNet.SnmpV1Packet result = (SnmpSharpNet.SnmpV1Packet)target.Request(pdu, param);



                // A version 1 agent reports a missing OID as a non-zero error status, such as
                // noSuchName, so absent features read as "N/A" rather than as lost contact.
                if (result.Pdu.ErrorStatus != 0)
                {

                    temp = "N/A";

                }
                else
                {
                    // The value's text form is returned as-is. Callers split some of these texts
                    // on commas and parse others as numbers.
                    temp = result.Pdu.VbList[0].Value.ToString();
                }
            }
            catch (Exception ex)
            {

                temp = "iperror";
            }
            // Disposed after the try/catch, so the target is released on success, on error status
            // and on exception alike.
            target.Dispose();

            return temp;
        }

        /// <summary>
        /// Sets the service to restart after its first and second failures and to do nothing after
        /// later ones. The steps run in order: open the manager, lock its database, open the
        /// service, write the actions. The finally block releases whatever was acquired. Any
        /// exception is passed to OnStart.
        /// </summary>
        public static void SetServiceConfig(string serviceName)
        {
            IntPtr sc_Handle = IntPtr.Zero;
            IntPtr svc_Handle = IntPtr.Zero;

            IntPtr failureActionsPtr = IntPtr.Zero;
            IntPtr lockServDb = IntPtr.Zero;

            try
            {

                sc_Handle = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);

                // A handle of zero or less is treated as failure; throwing here skips every later
                // step, and the finally block still runs.
                if (sc_Handle.ToInt32() <= 0)
                    throw new Exception("Failed to Open Service Control Manager");

                // The lock is taken before the service is opened and held until finally.
                lockServDb = LockServiceDatabase(sc_Handle);

                if (lockServDb.ToInt32() <= 0)
                    throw new Exception("Failed to Lock Service Database for Write");

                svc_Handle = OpenService(sc_Handle, serviceName, SERVICE_ALL_ACCESS);

                if (svc_Handle.ToInt32() <= 0)
                    throw new Exception("Failed to Open Service ");


                #region SERVICE_ACTION init
                // Three actions in order: restart after 60000 ms, restart after 60000 ms, then
                // none. Failures after the third reuse the last entry, so they trigger no action.
                int arraySize = 3;


                SC_ACTION[] svcAction = new SC_ACTION[arraySize];
                svcAction[0].Type = (int)FailureActionType.Restart;
                svcAction[0].Delay = 1000 * 60; // 1 minute

                svcAction[1].Type = (int)FailureActionType.Restart;
                svcAction[1].Delay = 1000 * 60; // 1 minute

                svcAction[2].Type = (int)FailureActionType.None;
                svcAction[2].Delay = 1000 * 60 ;
                #endregion

                // Flattened as Type, Delay pairs: {1, 60000, 1, 60000, 0, 60000}, matching the
                // native SC_ACTION array layout.
                int[] actions = new int[arraySize * 2];
                int index = 0;

                foreach (SC_ACTION action in svcAction)
                {
                    actions[index++] = action.Type;
                    actions[index++] = action.Delay;
                }




                // 4 bytes per int: 6 × 4 = 24 bytes of unmanaged memory, freed in the finally
                // block.
                failureActionsPtr = Marshal.AllocHGlobal(actions.Length * 4);
                Marshal.Copy(actions, 0, failureActionsPtr, actions.Length);

                SERVICE_FAILURE_ACTIONS actionStruct = new SERVICE_FAILURE_ACTIONS();
                // In seconds: 24 × 60 × 60 = 86400. After a day without failures the failure count
                // starts again, so the next failure gets the first restart action.
                actionStruct.dwResetPeriod = 24 * 60 * 60; // 1 day
                actionStruct.cActions = arraySize;
                actionStruct.lpsaActions = failureActionsPtr;

                // The struct is passed by reference; the pointer inside it must still be valid
                // during this call, which is why the memory is freed only in finally.
                bool result = ChangeServiceFailureActions(svc_Handle, SERVICE_CONFIG_FAILURE_ACTIONS, ref actionStruct);

                if (result == false)
                {
                    // Only access denied raises an exception; any other failure code leaves the
                    // previous failure actions in place without notice.
                    int nError = GetLastError();
                    if (nError == ERROR_ACCESS_DENIED)
                        throw new Exception("Access Denied while setting Failure Actions");
                }




            }
            finally
            {
                // The lock is released before the manager handle is closed, since the lock was
                // obtained through that handle.
                if (sc_Handle != IntPtr.Zero)
                {
                    if (lockServDb != IntPtr.Zero)
                    {
                        UnlockServiceDatabase(lockServDb);
                        lockServDb = IntPtr.Zero;
                    }

                    CloseServiceHandle(sc_Handle);
                    sc_Handle = IntPtr.Zero;
                }
                // Closed independently of the manager handle, so it is released even if the lock
                // step failed.
                if (svc_Handle != IntPtr.Zero)
                {
                    CloseServiceHandle(svc_Handle);
                    svc_Handle = IntPtr.Zero;
                }

                if (failureActionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(failureActionsPtr);
                    failureActionsPtr = IntPtr.Zero;
                }
            }

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components; the state maps and timers are not touched here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        #endregion

        /// <summary>
        /// Per-device alert states, keyed by the address text exactly as split from userinfo. They
        /// are created with the instance, seeded in alarmtimer_Elapsed and read and written by
        /// concurrent sendemail threads. No code here removes entries, so a device dropped from the
        /// list keeps its last state.
        /// </summary>
        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventtemp = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventtemp2 = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventhumidity = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventhumidity2 = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        /// <summary>
        /// eventcurrent holds the device-level current state (slots 8–10 and the total fallbacks);
        /// eventpercurrent holds the per-phase and per-inlet state. Both use "normal", "warning"
        /// and "overload".
        /// </summary>
        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventcurrent = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        System.Collections.Concurrent.ConcurrentDictionary<string, string> eventpercurrent = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        /// <summary>
        /// Connection state per device: "normal" after a successful sysName request, "unreachable"
        /// after one that threw.
        /// </summary>
        System.Collections.Concurrent.ConcurrentDictionary<string, string> ipstatu = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        /// <summary>
        /// Written by loadallip for each group row. alarmtimer_Elapsed declares a local of the same
        /// name, which hides this field there.
        /// </summary>
        string groupname =  "";
        string pdun = "PDU";
        private System.ComponentModel.IContainer components = null;

    }
}
