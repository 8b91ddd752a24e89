/*
 * Runs each external-database scenario against a MySQL server that is already running and an
 * MSSQL-compatible server this class launches from a fresh file, once per engine. Each test
 * empties the four shared tables through Server, saves Database Setting for that engine, drives
 * the application's windows, the service process or an SNMP Agent, and then reads the server's
 * rows to compare them with the grids, messages and files the application produced. NoLocalRows
 * then checks that nothing landed in the local database. The last test saves the setting with no
 * engine and checks the local database instead. Connection counts from the server's process list
 * or from ss check that the application's loads and writes close what they open.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using SnmpSharpNet;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // Issue 11: events, groupinfo, pduinfo and pduinfo2 in MySQL (MariaDB as .ci/run sets it up: database pdu,
    // user pdu/pdupass) and in MSSQL (stubs/MssqlServer, started here on a fresh file), with Database Setting
    // pointing at them; PduAgent devices on 127.0.0.100 - 127.0.0.119.
    public class ExternalDbTests
    {
        /// <summary>
        /// The test binaries' folder; executables and SQL scripts are found by climbing four levels
        /// from it.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The tables the application may write to either store; Server empties them on the server
        /// and NoLocalRows expects them empty locally.
        /// </summary>
        static readonly string[] Tables = { "events", "groupinfo", "pduinfo", "pduinfo2" };

        // The engine's server with empty tables; Dispose stops the MSSQL stand-in.
        sealed class Server : IDisposable
        {
            public readonly string Engine;
            Process mssql;

            /// <summary>
            /// For MSSQL the server must be started before the deletes, since they connect to it;
            /// MySQL is expected to be reachable already. Every table is emptied so rows from an
            /// earlier test or engine never count toward the assertions.
            /// </summary>
            public Server(string engine)
            {
                Engine = engine;
                if (engine == "mssql")
                    Start();
                foreach (string table in Tables)
                    Sql("DELETE FROM " + table);
            }

            /// <summary>
            /// A first, awaited run with -e applies the schema script to the file, and only then
            /// does a second run serve that file with the password. Readiness is polled by
            /// connecting to port 1433: attempts are made 200 ms apart, and the 51st failure
            /// rethrows its SocketException, so startup gets roughly ten seconds.
            /// </summary>
            void Start()
            {
                string exe = Path.GetFullPath(Path.Combine(Bin, "../../../../stubs/MssqlServer/bin/Debug/net48/MssqlServer.exe"));
                string file = Path.Combine(Support.Drive, "mssql.sqlite");
                Process.Start("mono", exe + " " + file + " -e " + Path.GetFullPath(Path.Combine(Bin, "../../../../sql/mssql.sql"))).WaitForExit();
                var start = new ProcessStartInfo("mono", exe + " " + file + " pdupass") { UseShellExecute = false, RedirectStandardOutput = true };
                mssql = Process.Start(start);
                for (int i = 0; ; i++)
                {
                    try
                    {
                        new TcpClient("127.0.0.1", 1433).Close();
                        return;
                    }
                    catch (SocketException)
                    {
                        if (i == 50)
                            throw;
                        Thread.Sleep(200);
                    }
                }
            }

            /// <summary>
            /// Both engines share one connection string; the cast lets the conditional pick either
            /// provider's type. The caller owns the returned open connection and must dispose it.
            /// </summary>
            DbConnection Open()
            {
                const string cs = "server=127.0.0.1;uid=pdu;pwd=pdupass;database=pdu";
                DbConnection conn = Engine == "mysql" ? (DbConnection)new MySqlConnection(cs) : new SqlConnection(cs);
                conn.Open();
                return conn;
            }

            /// <summary>
            /// Opens and closes its own connection on each call. Each row becomes its fields'
            /// ToString values joined by single spaces, so a NULL field leaves an empty slot
            /// between two spaces. Column order follows the query.
            /// </summary>
            public List<string> Rows(string sql)
            {
                var rows = new List<string>();
                using (var conn = Open())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                            rows.Add(string.Join(" ", Enumerable.Range(0, r.FieldCount).Select(i => r[i].ToString())));
                }
                return rows;
            }

            /// <summary>
            /// Runs one statement that returns no rows, on a connection used only for it;
            /// exceptions from the server propagate to the test.
            /// </summary>
            public void Sql(string sql)
            {
                using (var conn = Open())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// WaitForExit runs whether or not Kill was needed, so the process is gone before the
            /// next test starts a new one on the same port. Clearing the SqlClient pools drops
            /// connections that were pooled against the killed process, so a later test does not
            /// reuse them.
            /// </summary>
            public void Dispose()
            {
                if (mssql != null && !mssql.HasExited)
                    mssql.Kill();
                mssql?.WaitForExit();
                SqlConnection.ClearAllPools();
            }
        }

        // C:\pdu.mdb as login creates it, admin's rows active, and Database Setting saved for the engine.
        static void Setting(string engine, string password = "pdupass", string server = "127.0.0.1")
        {
            // Opening and closing the login window comes first, because the SQL that follows needs
            // the local database it leaves behind.
            Support.Watch(() => { var w = new login(); w.Show(); w.Close(); });
            Support.Sql("UPDATE userinfo SET statu='1' WHERE userid='admin'");
            var dialog = new databassetting();
            Support.Watch(() => dialog.Show());
            // The dialog's engine, server, database, user and password come from the arguments or
            // fixed values. The checkbox is ticked before button1_Click saves, so the tests can
            // pass a wrong password or an address with no server behind it.
            Support.Get<ComboBox>(dialog, "comboBox1").SelectedItem = engine;
            Support.Get<TextBox>(dialog, "txtServer").Text = server;
            Support.Get<TextBox>(dialog, "txtDatabase").Text = "pdu";
            Support.Get<TextBox>(dialog, "txtUser").Text = "pdu";
            Support.Get<TextBox>(dialog, "txtPsw").Text = password;
            Support.Get<CheckBox>(dialog, "checkBox1").Checked = true;
            Support.Call(dialog, "button1_Click", dialog, EventArgs.Empty);
        }

        /// <summary>
        /// Passes only if the application sent every row to the server and wrote none to the local
        /// copy of the shared tables.
        /// </summary>
        static void NoLocalRows()
        {
            foreach (string table in Tables)
                Assert.Empty(Support.Rows("SELECT * FROM " + table));
        }

        /// <summary>
        /// TextBoxMsg is set before Show, since the window reads it while it loads; the open main
        /// window is returned to the caller, who must close it.
        /// </summary>
        static form1 Admin()
        {
            var main = new form1();
            main.TextBoxMsg = "admin";
            Support.Watch(() => main.Show(), DialogResult.OK, w => false);
            return main;
        }

        // The grid's rows, or one column of them.
        static List<string> Grid(Form main, string grid, string column = null)
        {
            // The grid's placeholder new row is skipped. With a column name each row yields that
            // cell's text, and a null cell would throw. Without one, all cell values are joined by
            // spaces, in the same shape Server.Rows produces, so the two lists can be compared
            // directly.
            return Support.Get<DataGridView>(main, grid).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => column != null ? r.Cells[column].Value.ToString() : string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
        }

        static List<string> Handler(Form main, string handler, DialogResult answer = DialogResult.OK)
        {
            // Invokes the named click handler with empty event arguments and returns the texts
            // that Support.Watch collects while it runs. The asserts treat that list as the
            // messages shown, and answer sets the reply to them.
            return Support.Watch(() => Support.Call(main, handler, main, EventArgs.Empty), answer);
        }

        // The Data menu dialog the handler opens (its days: today).
        static Form Dialog(Form main, string handler)
        {
            // The open windows are listed before the handler runs, so the set difference yields
            // just the window it opened; Single throws if it opened none or more than one.
            var before = Application.OpenForms.Cast<Form>().ToList();
            Support.Call(main, handler, main, EventArgs.Empty);
            return Application.OpenForms.Cast<Form>().Except(before).Single();
        }

        /// <summary>
        /// Reads at least once and then re-reads each second until done holds or the deadline
        /// passes. The last value is returned even on timeout, so a failing assert shows what was
        /// actually found.
        /// </summary>
        static T WaitFor<T>(Func<T> read, Func<T, bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            T value = read();
            while (!done(value) && DateTime.Now < end)
            {
                Thread.Sleep(1000);
                value = read();
            }
            return value;
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("mssql")]
        public void TheServiceLogsReadingsGroupTotalsAndAlertsOnTheServer(string engine)
        {
            // The service writes only to the server here: one event, the group's total, the
            // device's reading and its eight outlet rows, and nothing in the local tables.
            Support.Run(() =>
            {
                using (var server = new Server(engine))
                using (var agent = new Agent("127.0.0.100", "outlet"))
                {
                    Setting(engine);
                    // The period is set to 1 and a second user is given the group with the agent's
                    // device, so the service has a device to poll; the agent value is set so the
                    // event asserted below is raised.
                    Support.Sql("UPDATE stmp SET period='1'");
                    Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','ann','pw','rack1','127.0.0.100','1','1')");
                    agent.Set("1.3.6.1.4.1.17420.1.2.7.0", new Integer32(50));
                    string exe = Path.GetFullPath(Path.Combine(Bin, "../../../../PDUService/bin/Debug/net48/PDUService.exe"));
                    string lockfile = Environment.GetEnvironmentVariable("PDU_SERVICE_LOCK");
                    // mono-service records the service's process id in the lock file named by
                    // PDU_SERVICE_LOCK, and the finally block reads that id back to kill the
                    // service even when an assert fails.
                    Process.Start("mono-service", "-l:" + lockfile + " -d:" + Path.GetDirectoryName(exe) + " " + exe).WaitForExit();
                    try
                    {
                        Assert.Equal(new[] { "127.0.0.100 Temperature is higher than the upper threshold" },
                            WaitFor(() => server.Rows("SELECT ip,event FROM events"), r => r.Count > 0, 40));
                        // The group total waits longest, up to 100 seconds, before its first row
                        // appears; the wait for events is 40 seconds.
                        Assert.Equal(new[] { "rack1 6.5" }, WaitFor(() => server.Rows("SELECT groupname,curent FROM groupinfo WHERE groupname='rack1'"), r => r.Count > 0, 100));
                        Assert.Equal(new[] { "127.0.0.100 rack1 6.5" }, WaitFor(() => server.Rows("SELECT ip,groupname,allcurrent FROM pduinfo"), r => r.Count > 0, 20));
                        // At least eight rows are waited for, one per outlet, and the count must
                        // then be exactly 8.
                        Assert.Equal(8, WaitFor(() => server.Rows("SELECT pduname FROM pduinfo2 WHERE ip='127.0.0.100'"), r => r.Count >= 8, 20).Count);
                        NoLocalRows();
                    }
                    finally
                    {
                        Process.Start("kill", "-9 " + File.ReadAllText(lockfile).Trim()).WaitForExit();
                    }
                }
            });
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("mssql")]
        public void TheHistoryAndEventsTabsPageAndSearchTheServersRows(string engine)
        {
            Support.Run(() =>
            {
                using (var server = new Server(engine))
                using (new Agent("127.0.0.101", "outlet"))
                {
                    Setting(engine);
                    // The events are given one per day of a month; the group totals start with one
                    // older row followed by 24 consecutive days, and each total's current equals
                    // its day number plus .5.
                    Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','rack1','127.0.0.101','1','1')");
                    for (int i = 1; i <= 25; i++)
                        server.Sql("INSERT INTO events VALUES ('N/A','2024/03/" + i.ToString("00") + " 10:00:00','127.0.0.100','','event " + i + "','')");
                    // rack1's totals: 2024/03/01 and 2024/04/01 .. 2024/04/24, the current being the day.
                    var days = new[] { "03/01" }.Concat(Enumerable.Range(1, 24).Select(i => "04/" + i.ToString("00"))).ToArray();
                    foreach (string day in days)
                        server.Sql("INSERT INTO groupinfo VALUES ('rack1','2024/" + day + " 10:00:00','" + int.Parse(day.Substring(3)) + ".5')");
                    // totals(i, n) builds the expected grid text for days i to i+n-1 in time
                    // order. For example, totals(1, 24) drops the older first row and keeps the 24
                    // consecutive days, and Take returns fewer than n when the list runs out.
                    Func<int, int, string[]> totals = (i, n) => days.Skip(i).Take(n).Select(d => "rack1 2024/" + d + " 10:00:00 " + int.Parse(d.Substring(3)) + ".5").ToArray();
                    // Newer totals of another group, and readings of rack1's device and of a newer one.
                    for (int i = 1; i <= 10; i++)
                        server.Sql("INSERT INTO groupinfo VALUES ('rack2','2024/05/" + i.ToString("00") + " 10:00:00','1.5')");
                    // Readings 1 to 12 belong to rack1's device and 13 to 22 to a second address,
                    // so a device's query must filter by its own address.
                    for (int i = 1; i <= 22; i++)
                        server.Sql("INSERT INTO pduinfo(ip,pdudate,pducurrent,pduv,pdufreq,pdupf,pdutemp,pduhumidity) VALUES ('127.0.0." + (i <= 12 ? "101" : "102") + "','2024/04/" + i.ToString("00") + " 10:00:00','1.5','230','50','0.9','25','40')");
                    var main = Admin();
                    var tree = Support.Get<TreeView>(main, "treeView1");
                    Support.Watch(() => tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "rack1"));
                    var tabs = Support.Get<TabControl>(main, "tabControl1");
                    Support.Watch(() => tabs.SelectedIndex = 2);
                    // Opening the history tab for rack1 lists all 25 totals newest first; the
                    // other group's newer totals stay out.
                    Assert.Equal(totals(0, 25).Reverse(), Grid(main, "dataGridView4"));
                    Support.Get<RadioButton>(main, "radioButton5").Checked = true;
                    Support.Get<DateTimePicker>(main, "dateTimePicker7").Value = new DateTime(2024, 4, 15);
                    Assert.Empty(Handler(main, "button12_Click"));
                    // After searching by month only the 24 totals of the picked month remain,
                    // still newest first; the All Device search that follows gives the same list.
                    Assert.Equal(totals(1, 24).Reverse(), Grid(main, "dataGridView4"));
                    // All Device's month lists newest first as well.
                    Support.Watch(() => tree.SelectedNode = tree.Nodes[0]);
                    Assert.Empty(Handler(main, "button12_Click"));
                    Assert.Equal(totals(1, 24).Reverse(), Grid(main, "dataGridView4"));
                    Support.Watch(() => tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "rack1"));
                    // The 24 rows found make 3 pages of 10; the pages hold the group's rows in time order.
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox2").SelectedItem = "10");
                    Assert.Equal("3", Support.Get<Label>(main, "countoage").Text);
                    Assert.Equal(totals(0, 10), Grid(main, "dataGridView4"));
                    foreach (int page in new[] { 2, 3, 2 })
                    {
                        // The pages visited are 2, 3 and then 2 again. Only the return to page 2
                        // uses the back handler, detected by the page label showing 3; page p
                        // shows totals(p*10-10, 10), so page 3 holds the last 5.
                        bool back = page == 2 && Support.Get<Label>(main, "page").Text == "3";
                        Assert.Empty(Handler(main, back ? "button9_Click" : "button8_Click"));
                        Assert.Equal(page.ToString(), Support.Get<Label>(main, "page").Text);
                        // The next page goes on with the group's rows, oldest first.
                        Assert.Equal(totals(page * 10 - 10, 10), Grid(main, "dataGridView4"));
                    }
                    // The device's 12 readings of April make 2 pages; the next one holds its 2 newest.
                    Support.Watch(() => tree.SelectedNode = tree.SelectedNode.Nodes[0]);
                    // Switching to 20 first makes the following choice of 10 a real change, so the
                    // listing reloads for the device node.
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox2").SelectedItem = "20");
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox2").SelectedItem = "10");
                    // The device's 12 readings make 2 pages of 10; page 2 holds its last two in
                    // time order.
                    Assert.Equal("2", Support.Get<Label>(main, "countoage").Text);
                    Assert.Empty(Handler(main, "button8_Click"));
                    Assert.Equal(new[] { "2024/04/11 10:00:00", "2024/04/12 10:00:00" }, Grid(main, "dataGridView4", "pdudate"));
                    // Each load closes its connection: three more leave at most one more open on MySQL.
                    if (engine == "mysql")
                    {
                        // The count of server sessions for user pdu is taken first. Resetting the
                        // page label to 1 before each next-page click makes each click a fresh
                        // load of page 2, and the three loads may leave at most one extra session
                        // open.
                        int openBeforeLoads = server.Rows("SELECT ID FROM information_schema.PROCESSLIST WHERE USER='pdu'").Count;
                        for (int i = 0; i < 3; i++)
                        {
                            Support.Get<Label>(main, "page").Text = "1";
                            Assert.Empty(Handler(main, "button8_Click"));
                        }
                        Assert.InRange(server.Rows("SELECT ID FROM information_schema.PROCESSLIST WHERE USER='pdu'").Count, 0, openBeforeLoads + 1);
                    }
                    Support.Watch(() => tree.SelectedNode = tree.SelectedNode.Parent);

                    Support.Watch(() => tabs.SelectedIndex = 3);
                    // The events tab lists all 25 events newest first.
                    Assert.Equal(Enumerable.Range(1, 25).Reverse().Select(i => "event " + i), Grid(main, "dataGridView5", "event"));
                    Support.Get<RadioButton>(main, "radioButton6").Checked = true;
                    Support.Get<DateTimePicker>(main, "dateTimePicker8").Value = new DateTime(2024, 3, 5);
                    Support.Get<DateTimePicker>(main, "dateTimePicker9").Value = new DateTime(2024, 3, 6);
                    Assert.Empty(Handler(main, "button11_Click"));
                    // The range search returns only the events of its two picked days, newest
                    // first, so the end day counts as included.
                    Assert.Equal(new[] { "event 6", "event 5" }, Grid(main, "dataGridView5", "event"));
                    // A new page size runs the search first and pages what it finds.
                    Support.Get<RadioButton>(main, "radioButton7").Checked = true;
                    Support.Get<DateTimePicker>(main, "dateTimePicker10").Value = new DateTime(2024, 3, 20);
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox3").SelectedItem = "10");
                    // With radioButton7 and its date set, choosing 10 per page runs that search
                    // and reports 3 pages for the 25 events found.
                    Assert.Equal("3", Support.Get<Label>(main, "countoage2").Text);
                    // The pages hold the events newest first, as the whole list.
                    Assert.Equal(Enumerable.Range(16, 10).Reverse().Select(i => "event " + i), Grid(main, "dataGridView5", "event"));
                    // Paging returns its server connections: on MySQL no new ones stay open.
                    int open = engine == "mysql" ? server.Rows("SHOW PROCESSLIST").Count : 0;
                    Assert.Empty(Handler(main, "button14_Click"));
                    Assert.Empty(Handler(main, "button14_Click"));
                    // Two clicks of button14 reach page 3, which holds the five oldest events.
                    // Each back click to page p then shows events 26-p*10 to 35-p*10, newest
                    // first: 6 to 15 on page 2 and 16 to 25 on page 1.
                    Assert.Equal(Enumerable.Range(1, 5).Reverse().Select(i => "event " + i), Grid(main, "dataGridView5", "event"));
                    foreach (int page in new[] { 2, 1 })
                    {
                        Assert.Empty(Handler(main, "button15_Click"));
                        Assert.Equal(page.ToString(), Support.Get<Label>(main, "page2").Text);
                        Assert.Equal(Enumerable.Range(26 - page * 10, 10).Reverse().Select(i => "event " + i), Grid(main, "dataGridView5", "event"));
                    }
                    if (engine == "mysql")
                        Assert.InRange(server.Rows("SHOW PROCESSLIST").Count, 0, open + 1);

                    // An outlet's loads, in this window and a user's: From/To lists the picked days, the last one included.
                    foreach (string stamp in new[] { "03/05 23:59:00", "03/06 00:00:30", "03/08 10:00:00", "03/10 23:59:00", "03/11 00:00:10" })
                        server.Sql("INSERT INTO pduinfo2(ip,pduname,pdutime,curent) VALUES ('127.0.0.101','Outlet 1','2024/" + stamp + "','1.5')");
                    // The user's window is opened with the text "1" in the same way as the admin
                    // window; its grids are checked against the same rows.
                    var user = new Form3 { TextBoxMsg = "1" };
                    Support.Watch(() => user.Show(), DialogResult.OK, w => false);
                    foreach (Form window in new Form[] { main, user })
                    {
                        var outlets = Support.Get<TreeView>(window, "treeView1");
                        // The tree path goes from the group to its first device and then to that
                        // device's first outlet.
                        Support.Watch(() => outlets.SelectedNode = outlets.Nodes.Cast<TreeNode>().Single(n => n.Text == "rack1").Nodes[0].Nodes[0]);
                        Support.Get<RadioButton>(window, "radioButton4").Checked = true;
                        Support.Get<DateTimePicker>(window, "dateTimePicker5").Value = new DateTime(2024, 3, 6);
                        Support.Get<DateTimePicker>(window, "dateTimePicker6").Value = new DateTime(2024, 3, 10);
                        Assert.Empty(Handler(window, "button12_Click"));
                        // The picked window keeps the readings just after its first day starts and
                        // just before its last day ends, and leaves out the ones a minute outside
                        // either edge.
                        Assert.Equal(new[] { "2024/03/10 23:59:00", "2024/03/08 10:00:00", "2024/03/06 00:00:30" }, Grid(window, "dataGridView4", "pdutime"));
                        // A page size pages the outlet's own rows, newest first.
                        Support.Watch(() => Support.Get<ComboBox>(window, "comboBox2").SelectedItem = "20");
                        // Choosing a page size drops the date filter and pages all five of the
                        // outlet's rows, newest first.
                        Assert.Equal(new[] { "11 00:00:10", "10 23:59:00", "08 10:00:00", "06 00:00:30", "05 23:59:00" }.Select(t => "2024/03/" + t), Grid(window, "dataGridView4", "pdutime"));
                    }

                    // Back from page 3 and 2, in both windows: a group, All Device and a device show their rows as their
                    // first page does (order, filter, headers); another device's earlier readings stay out.
                    for (int d = 1; d <= 25; d++)
                        foreach (string ip in new[] { "127.0.0.101", "127.0.104.9" })
                        {
                            // The group's device gets 25 later readings while a second address
                            // gets 25 earlier ones; pdudate and pdutime carry the same stamp.
                            string stamp = "2024/" + (ip == "127.0.0.101" ? "05/" : "01/") + d.ToString("00") + " 10:00:00";
                            server.Sql("INSERT INTO pduinfo(ip,pdudate,pdutime,pducurrent,pduv,pdufreq,pdupf,pdutemp,pduhumidity) VALUES ('" + ip + "','" + stamp + "','" + stamp + "','" + d + ".5','230','50','0.9','25','40')");
                        }
                    foreach (Form window in new Form[] { main, user })
                    {
                        var nodes = Support.Get<TreeView>(window, "treeView1");
                        TreeNode rack1 = nodes.Nodes.Cast<TreeNode>().Single(n => n.Text == "rack1");
                        foreach (TreeNode node in new[] { rack1, nodes.Nodes.Cast<TreeNode>().Single(n => n.Text == "All Device"), rack1.Nodes[0] })
                        {
                            Support.Watch(() => nodes.SelectedNode = node);
                            Support.Watch(() => Support.Get<ComboBox>(window, "comboBox2").SelectedItem = "10");
                            // The expected rows come straight from the server in time order. The
                            // device node reads its own readings with the columns the grid shows;
                            // the group node reads rack1's totals and All Device reads every
                            // group's totals.
                            string rows = node == rack1.Nodes[0] ? "SELECT pdudate,pducurrent,pduv,pdufreq,pdupf,pdutemp,pduhumidity FROM pduinfo WHERE ip='127.0.0.101' ORDER BY pdudate"
                                : "SELECT * FROM groupinfo" + (node == rack1 ? " WHERE groupname='rack1'" : "") + " ORDER BY grouptime";
                            foreach (int page in new[] { 2, 1 })
                            {
                                // The page label is set one past the target so the back handler
                                // lands on the target page; its rows must equal the query's slice
                                // for that page, and the device page must also show the expected
                                // headers.
                                Support.Get<Label>(window, "page").Text = (page + 1).ToString();
                                Assert.Empty(Handler(window, "button9_Click"));
                                Assert.Equal(page.ToString(), Support.Get<Label>(window, "page").Text);
                                Assert.Equal(server.Rows(rows).Skip(page * 10 - 10).Take(10), Grid(window, "dataGridView4"));
                                if (node == rack1.Nodes[0])
                                    Assert.Equal("Date Current Voltage Freq. PF Temp. Humidity", string.Join(" ", Support.Get<DataGridView>(window, "dataGridView4").Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)));
                            }
                        }
                        // The outlet node is selected again so the next window, or the May check
                        // after the loop, starts from the outlet.
                        Support.Watch(() => nodes.SelectedNode = rack1.Nodes[0].Nodes[0]);
                    }
                    user.Close();

                    // The outlet's 12 loads of May make 2 pages; the next one goes on with its older loads.
                    for (int i = 1; i <= 12; i++)
                        server.Sql("INSERT INTO pduinfo2(ip,pduname,pdutime,curent) VALUES ('127.0.0.101','Outlet 1','2024/05/" + i.ToString("00") + " 10:00:00','1.5')");
                    // The window spans the month of the 12 new loads; 20 then 10 per page forces a
                    // reload.
                    Support.Get<DateTimePicker>(main, "dateTimePicker5").Value = new DateTime(2024, 5, 1);
                    Support.Get<DateTimePicker>(main, "dateTimePicker6").Value = new DateTime(2024, 5, 31);
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox2").SelectedItem = "20");
                    Support.Watch(() => Support.Get<ComboBox>(main, "comboBox2").SelectedItem = "10");
                    Assert.Empty(Handler(main, "button8_Click"));
                    // Page 2 holds the two oldest loads of the month and then goes on with the
                    // outlet's five older loads, newest first.
                    Assert.Equal(new[] { "2024/05/02 10:00:00", "2024/05/01 10:00:00", "2024/03/11 00:00:10", "2024/03/10 23:59:00", "2024/03/08 10:00:00", "2024/03/06 00:00:30", "2024/03/05 23:59:00" },
                        Grid(main, "dataGridView4", "pdutime"));

                    // After all the loads and searches the local tables still hold no rows.
                    NoLocalRows();
                    main.Close();
                }
            });
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("mssql")]
        public void AddingADeviceWritesItsEventsThereAndTheDataMenuExportsAndRemovesThem(string engine)
        {
            Support.Run(() =>
            {
                using (var server = new Server(engine))
                using (new Agent("127.0.0.101", "outlet"))
                {
                    Setting(engine);
                    // The admin user gets rack1 with no device, so the add dialog can pick the
                    // group.
                    Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','rack1','','1','1')");
                    var main = Admin();
                    Support.Watch(() => Support.Get<ToolStripMenuItem>(main, "addDeviceToolStripMenuItem").PerformClick(), DialogResult.OK, w => false);
                    var add = Application.OpenForms.OfType<deviceadddevice>().Single();
                    var groups = Support.Get<ListBox>(add, "listbox1");
                    groups.SelectedIndex = groups.Items.IndexOf("rack1");
                    Support.Get<TextBox>(add, "txtIp").Text = "127.0.0.101";
                    Support.Get<TextBox>(add, "txtCommunity").Text = "private";
                    // Adding the device must show no message and write one event per outlet, 1 to
                    // 8, to the server only.
                    Assert.Empty(Support.Watch(() => Support.Get<Button>(add, "button1").PerformClick(), DialogResult.OK, w => false));
                    Assert.Equal(Enumerable.Range(1, 8).Select(i => "127.0.0.101 " + i + " PDUService-add a new PDU"),
                        server.Rows("SELECT ip,pdu,event FROM events ORDER BY pdu"));
                    NoLocalRows();

                    string csv = Path.Combine(Support.Drive, "events.csv");
                    var export = Dialog(main, "exportEventsToCSVToolStripMenuItem_Click");
                    Support.Get<ComboBox>(export, "comboBox1").Text = "127.0.0.101";
                    Support.Get<TextBox>(export, "textBox1").Text = csv;
                    // Exporting by the device's address reports 8 records; the file has one line
                    // more than the records.
                    Assert.Equal(new[] { "8 records exported to " + csv }, Handler(export, "button1_Click"));
                    Assert.Equal(9, File.ReadAllLines(csv).Length);
                    var remove = Dialog(main, "removeEventRecordsToolStripMenuItem_Click");
                    Support.Get<ComboBox>(remove, "comboBox1").Text = "All Device";
                    // Removing for All Device first asks for confirmation, answered Yes here, then
                    // reports the count, and the server table ends up empty.
                    Assert.Equal(new[] { "Remove 8 records?", "8 records removed" }, Handler(remove, "button1_Click", DialogResult.Yes));
                    Assert.Empty(server.Rows("SELECT * FROM events"));
                    main.Close();
                }
            });
        }

        [Theory]
        [InlineData("mysql", "127.0.0.1;port=3307")]
        [InlineData("mssql", "127.0.0.1,1434")]
        public void AWrongPasswordOrAStoppedServerPromptsForDatabaseSetting(string engine, string stopped)
        {
            Support.Run(() =>
            {
                using (new Server(engine))
                {
                    // Each case saves the setting with either a wrong password or an address where
                    // nothing listens: MySQL takes the port as a connection-string key, MSSQL
                    // after a comma.
                    foreach (string[] setting in new[] { new[] { "wrong", "127.0.0.1" }, new[] { "pdupass", stopped } })
                    {
                        Setting(engine, setting[0], setting[1]);
                        var main = Admin();
                        // Opening tab 3 makes the window load from the server. The failure shows a
                        // single message ending in the setting question; answering Yes opens
                        // Database Setting, which is closed before the next case.
                        var texts = Support.Watch(() => Support.Get<TabControl>(main, "tabControl1").SelectedIndex = 3, DialogResult.Yes, w => false);
                        Assert.EndsWith("Do you want to modify database settings?", texts.Single());
                        Application.OpenForms.OfType<databassetting>().Single().Close();
                        main.Close();
                    }
                }
            });
        }

        // The client connections open to the engine's port.
        static int Connections(string engine)
        {
            // ss is given -H for no header line and -t -n for numeric TCP sockets, filtered to
            // established connections whose destination is the engine's port. Each non-empty
            // output line is one connection.
            var ss = new ProcessStartInfo("ss", "-Htn state established ( dport = :" + (engine == "mysql" ? "3306" : "1433") + " )") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(ss))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Split('\n').Count(l => l.Trim() != "");
            }
        }

        // Both windows' event and group total writes, on a PduAgent at 127.0.108.1: each closes its
        // connection, and an insert the server refuses is shown.
        [Theory]
        [InlineData("mysql")]
        [InlineData("mssql")]
        public void EventsAndGroupTotalsCloseTheirConnectionsAndShowAFailedInsert(string engine)
        {
            Support.Run(() =>
            {
                using (var server = new Server(engine))
                {
                    Setting(engine);
                    var windows = new Form[] { new form1(), new Form3() };
                    // One query runs before the baseline is taken, so a connection the test's own
                    // pool keeps open is already counted.
                    server.Rows("SELECT * FROM events");
                    int before = Connections(engine);
                    // Both windows, never shown, make three event writes and three group-total
                    // writes each, with no message; this gives 6 rows in each table and at most
                    // one connection more than the baseline.
                    foreach (Form window in windows)
                        for (int i = 0; i < 3; i++)
                            Assert.Empty(Support.Watch(() =>
                            {
                                Support.Call(window, "evendatabase", "127.0.108.1", "event");
                                Support.Call(window, "savegroupdatabase", "rack1", "1.5");
                            }));
                    Assert.InRange(Connections(engine), 0, before + 1);
                    Assert.Equal(6, server.Rows("SELECT * FROM events").Count);
                    Assert.Equal(6, server.Rows("SELECT * FROM groupinfo").Count);
                    // MySQL refuses an address longer than its column; the MSSQL stand-in, a missing table.
                    string ip = engine == "mysql" ? new string('1', 101) : "127.0.108.1";
                    if (engine == "mssql")
                        server.Sql("DROP TABLE events");
                    foreach (Form window in windows)
                        Assert.Single(Support.Watch(() => Support.Call(window, "evendatabase", ip, "event")));
                    Assert.InRange(Connections(engine), 0, before + 1);
                }
            });
        }

        // Database Setting saved enabled with no engine: events and group totals stay in C:\pdu.mdb, and a
        // write that fails there is shown. A group total counts an outlet that does not answer as 0.
        [Fact]
        public void WithNoEngineEventsAndTotalsStayLocalAndAnUnansweredOutletCountsAsZero()
        {
            Support.Run(() =>
            {
                Support.Watch(() => { var w = new login(); w.Show(); w.Close(); });
                Support.Sql("UPDATE userinfo SET statu='1' WHERE userid='admin'");
                // The database setting is marked enabled without any engine saved.
                Support.Sql("UPDATE databaseinfo SET statu='1'");
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','rack1','127.0.108.1','1','1')");
                string data = Path.Combine(Support.Drive, "outlet1");
                // The agent serves a copy of the outlet data with one value's line removed, so
                // that value goes unanswered.
                File.WriteAllLines(data + ".txt", File.ReadAllLines(Path.Combine(Bin, "outlet.txt")).Where(l => !l.StartsWith("1.3.6.1.4.1.17420.1.2.9.1.11.0 ")));
                using (new Agent("127.0.108.1", data))
                {
                    var windows = new Form[] { new form1(), new Form3() };
                    foreach (Form window in windows)
                        Assert.Empty(Support.Watch(() =>
                        {
                            Support.Call(window, "evendatabase", "127.0.108.1", "event");
                            Support.Call(window, "savegroupdata");
                        }));
                    // Each window writes one event and one group total to the local database
                    // without showing a message.
                    Assert.Equal(2, Support.Rows("SELECT * FROM events WHERE ip='127.0.108.1'").Count);
                    // Outlets 2 - 8 of the stand-in draw 5.5 A.
                    Assert.Equal(new[] { "5.5", "5.5" }, Support.Rows("SELECT curent FROM groupinfo WHERE groupname='rack1'").Select(r => r[0]));
                    // A Form2 is set up with a label of 0 and the group name rack1; groupload must
                    // show the same 5.5 in the fourth grid column and append a total stamped with
                    // the current hour.
                    var old = new Form2();
                    Support.Get<Label>(old, "label19").Text = "0";
                    Support.Get<Label>(old, "label40").Text = "rack1";
                    Assert.Empty(Support.Watch(() => Support.Call(old, "groupload", "127.0.108.1")));
                    Assert.Equal("5.5", Support.Get<DataGridView>(old, "dataGridView3").Rows[0].Cells[4].Value);
                    var total = Support.Rows("SELECT grouptime,curent FROM groupinfo WHERE groupname='rack1'").Last();
                    Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd HH"), total[0]);
                    Assert.Equal("5.5", total[1]);
                    // With the local events table dropped, each window's write shows exactly one
                    // message.
                    Support.Sql("DROP TABLE events");
                    foreach (Form window in windows)
                        Assert.Single(Support.Watch(() => Support.Call(window, "evendatabase", "127.0.108.1", "event")));
                }
            });
        }
    }
}
