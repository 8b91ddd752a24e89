/*
 * Checks what the admin window form1, the user window Form3 and once Form2 show for SNMP agents on
 * loopback addresses: tree nodes, grids, labels, gauges and alarm counters. Each test runs inside
 * Support.Run, starts Agent objects for the addresses it needs, then calls Groups so the login
 * form builds the database and two group rows exist before any window opens. EachWindow runs the
 * same lambda on form1 and then on Form3, so any agent value a check changes must be restored
 * before the lambda ends, or the second window starts from it. Private handlers, fields and
 * controls are reached by name through Support.Call and Support.Get. Timer work is started by
 * calling the tick or thread methods directly.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SnmpSharpNet;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // Issue 3: the admin window (form1) and the user window (Form3) show the devices of the
    // stand-ins, their readings and their alarm state, each through its own code.
    public class DeviceViewTests
    {
        /// <summary>
        /// Tests write this object in hundredths of an ampere: 650 reads as 6.5 A, 1700 as 17 A and
        /// 2100 as 21 A. Against the 16 A / 20 A limits these give normal, warning and overload.
        /// </summary>
        const string Current = "1.3.6.1.4.1.17420.1.3.7.0";

        // The database as login creates it, with the group rows deviceadddevicegroup and
        // deviceadddevice write: g1 holds 127.0.0.10 and .11, g2 holds .12 and .19.
        static void Groups(string g2 = "127.0.0.12,127.0.0.19", string g1 = "127.0.0.10,127.0.0.11")
        {
            // Showing and closing login inside Support.Watch lets its load build the database
            // before the group rows below are inserted.
            Support.Watch(() =>
            {
                var login = new login();
                login.Show();
                login.Close();
            });
            // Both rows belong to admin with statu and permission 1. Passing "" as g2 leaves that
            // group with no device, so the alarm tests count only g1's devices.
            Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','g1','" + g1 + "','1','1')");
            Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('3','admin','','g2','" + g2 + "','1','1')");
        }

        // Runs test on each main window as login opens it, both open until the end, since closing
        // one calls Application.Exit.
        static void EachWindow(Action<Form> test)
        {
            // TextBoxMsg is set before Show, so each window's load already sees it.
            var windows = new Form[] { new form1 { TextBoxMsg = "admin" }, new Form3 { TextBoxMsg = "1" } };
            try
            {
                foreach (var window in windows)
                {
                    // Show runs the window's load, which fills the tree before the test reads it.
                    window.Show();
                    test(window);
                }
            }
            finally
            {
                // Runs even after a failed assert. It also closes a window that was created but
                // never shown.
                foreach (var window in windows)
                    window.Close();
            }
        }

        static TreeView Tree(Form window)
        {
            return Support.Get<TreeView>(window, "treeView1");
        }

        static string Text(Form window, string control)
        {
            // Strips carriage returns, so every expected text uses "\n" alone.
            return Support.Get<Control>(window, control).Text.Replace("\r", "");
        }

        static string[] Labels(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        static string[] Cells(DataGridViewRow row)
        {
            // The first column is skipped and the rest are compared as strings, so every compared
            // cell must hold a value.
            return row.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value.ToString()).ToArray();
        }

        static void Pump(int ms)
        {
            // Processes queued window messages every 20 ms until ms milliseconds have passed,
            // letting handlers invoked from poll threads run.
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
        }

        [Fact]
        public void TreeShowsGroupsDevicesBySysNameTheirOutletsAndReloadsAndTogglesToIp()
        {
            Support.Run(() =>
            {
                using (var outlet = new Agent("127.0.0.10", "outlet"))
                using (var metering = new Agent("127.0.0.11", "metering"))
                using (new Agent("127.0.0.12", "ats"))
                {
                    Groups();
                    EachWindow(w =>
                    {
                        // The names are set at the start of each run because the reload below
                        // renames .10 to pdu-c, and the second window must begin from pdu-a again.
                        outlet.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-a"));
                        metering.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-b"));
                        // Calling the load handler again rebuilds the tree with the names just
                        // set. Form3 has a handler of the same name.
                        Support.Call(w, "form1_Load", w, EventArgs.Empty);
                        var tree = Tree(w);
                        Assert.Equal(new[] { "All Device", "g1", "g2" }, Labels(tree.Nodes));
                        // The All Device node lists every device of both groups. The two answering
                        // devices of g1 show their names, while .12 and .19 show addresses.
                        Assert.Equal(new[] { "pdu-a", "pdu-b", "127.0.0.12", "127.0.0.19" }, Labels(tree.Nodes[0].Nodes));
                        Assert.Equal(new[] { "127.0.0.12", "127.0.0.19" }, Labels(tree.Nodes[2].Nodes));
                        // An outlet-model device gets eight Outlet nodes, a metering model four
                        // Load nodes, and the transfer-switch model a single child node.
                        Assert.Equal(Enumerable.Range(1, 8).Select(i => "Outlet " + i), Labels(tree.Nodes[1].Nodes[0].Nodes));
                        Assert.Equal(new[] { "Load 1", "Load 2", "Load 3", "Load 4" }, Labels(tree.Nodes[1].Nodes[1].Nodes));
                        Assert.Single(tree.Nodes[2].Nodes[0].Nodes);
                        // .19 has no agent, so its node takes image 1, and the counters read three
                        // normal and one unreachable.
                        Assert.Equal(1, tree.Nodes[2].Nodes[1].ImageIndex);
                        Assert.Equal(new[] { "3", "1" }, new[] { Text(w, "normal"), Text(w, "unreachable") });

                        outlet.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-c"));
                        // The update handler reads the names again, so g1 now lists pdu-c.
                        Support.Call(w, "updateDeviceInformationToolStripMenuItem_Click", w, EventArgs.Empty);
                        Assert.Equal(new[] { "pdu-c", "pdu-b" }, Labels(tree.Nodes[1].Nodes));

                        // The first call switches the labels to addresses and keeps the outlet
                        // nodes beneath. The second call switches them back to names.
                        Support.Call(w, "changeDeviceNameToolStripMenuItem_Click", w, EventArgs.Empty);
                        Assert.Equal(new[] { "127.0.0.10", "127.0.0.11" }, Labels(tree.Nodes[1].Nodes));
                        Assert.Equal(8, tree.Nodes[1].Nodes[0].Nodes.Count);
                        Support.Call(w, "changeDeviceNameToolStripMenuItem_Click", w, EventArgs.Empty);
                        Assert.Equal(new[] { "pdu-c", "pdu-b" }, Labels(tree.Nodes[1].Nodes));
                    });
                }
            });
        }

        [Fact]
        public void SelectingAGroupListsItsDevicesWithStatusAndCurrentAndTheTotal()
        {
            Support.Run(() =>
            {
                using (new Agent("127.0.0.10", "outlet"))
                using (new Agent("127.0.0.11", "metering"))
                using (new Agent("127.0.0.12", "ats"))
                {
                    Groups();
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        var grid = Support.Get<DataGridView>(w, "dataGridView3");
                        // Selecting a group node moves to the first tab and fills dataGridView3
                        // with one row per device.
                        tree.SelectedNode = tree.Nodes[1];
                        Assert.Equal(0, Support.Get<TabControl>(w, "tabControl1").SelectedIndex);
                        // label19 holds the group total: 6.5 A + 6.5 A = 13 for g1.
                        Assert.Equal(new[] { "g1", "13" }, new[] { Text(w, "label40"), Text(w, "label19") });
                        Assert.Equal(new[] { "PDU stand-in, outlet model", "127.0.0.10", " Normal", "6.5" }, Cells(grid.Rows[0]));
                        Assert.Equal(new[] { "PDU stand-in, metering model", "127.0.0.11", " Normal", "6.5" }, Cells(grid.Rows[1]));

                        tree.SelectedNode = tree.Nodes[2];
                        Assert.Equal(new[] { "g2", "6.5" }, new[] { Text(w, "label40"), Text(w, "label19") });
                        Assert.Equal(new[] { "PDU stand-in, ATS model", "127.0.0.12", " Normal", "6.5" }, Cells(grid.Rows[0]));
                        // .19 does not answer, so its row reads Null and Unreachable, and g2's
                        // total stays 6.5, from .12 alone.
                        Assert.Equal(new[] { "Null", "127.0.0.19", " Unreachable", "Null" }, Cells(grid.Rows[1]));
                        Assert.Equal(2, grid.Rows.Count);
                    });
                }
            });
        }

        [Fact]
        public void SelectingADeviceShowsItsDetailWhichTimer1RefreshesAndAnOutletItsOwnCurrent()
        {
            Support.Run(() =>
            {
                using (var outlet = new Agent("127.0.0.10", "outlet"))
                using (new Agent("127.0.0.11", "metering"))
                using (var ats = new Agent("127.0.0.12", "ats"))
                {
                    Groups();
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        var grid = Support.Get<DataGridView>(w, "dataGridView1");
                        var link = Support.Get<LinkLabel>(w, "linkLabel1");
                        // 24 is set before selection, so the first detail shows 24°C, and the
                        // timer refresh below can then be seen to change it to 30.
                        outlet.Set("1.3.6.1.4.1.17420.1.2.7.0", new Integer32(24));
                        // Selecting a device node moves to the second tab and fills the detail
                        // labels and dataGridView1.
                        tree.SelectedNode = tree.Nodes[1].Nodes[0];
                        Assert.Equal(1, Support.Get<TabControl>(w, "tabControl1").SelectedIndex);
                        Assert.StartsWith("PDU-8\n\nP8-16A\n\n1.0.0\n\n\n\n00:11:22:33:44:02", Text(w, "deviceinfo"));
                        Assert.StartsWith("230 V\n\n50 Hz\n\n0.98\n\n1465 W", Text(w, "powerinfo"));
                        Assert.Equal(new[] { "Device 16/20 \n", "6.5 A", "24°C \n", "45%\n" },
                            new[] { Text(w, "phase1"), Text(w, "totalCurrent1"), Text(w, "label13"), Text(w, "label14") });
                        Assert.Equal(new[] { "2", "Outlet 2", "Normal", "1.5", "8", "10" },
                            grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()));
                        Assert.False(Support.Get<Control>(w, "atsinfo").Visible);
                        // The link opens "http://" + its text; its handler is not run here, so
                        // that no browser starts.
                        Assert.Equal("127.0.0.10", link.Text);
                        // Component's non-public Events list holds the handlers attached to the
                        // link. The LinkClicked key is found as LinkLabel's static non-public
                        // field whose name contains LinkClicked. This proves which method is
                        // attached without clicking the link.
                        var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(link);
                        var key = typeof(LinkLabel).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Single(f => f.Name.Contains("LinkClicked")).GetValue(null);
                        Assert.Equal("linkLabel1_LinkClicked", events[key].Method.Name);

                        outlet.Set("1.3.6.1.4.1.17420.1.2.7.0", new Integer32(30));
                        Support.Call(w, "timer1_Tick", w, EventArgs.Empty);
                        // timer1_Tick starts the refresh on threadpduinfo. Joining that thread
                        // makes label13 hold the refreshed 30°C before it is read.
                        Support.Get<Thread>(w, "threadpduinfo").Join();
                        Assert.Equal("30°C \n", Text(w, "label13"));

                        // Selecting an outlet node shows that outlet's own current in deviceinfo,
                        // the second list entry 1.5 here.
                        tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[1];
                        Assert.EndsWith("\n\n PDU Current", Text(w, "deviceinfoname"));
                        Assert.EndsWith("Rack A1\n\n1.5", Text(w, "deviceinfo"));
                        outlet.Set("1.3.6.1.4.1.17420.1.2.6.0", new OctetString("10,15,N/A,5,20,5,0,10"));
                        // The third list entry is N/A. Selecting that outlet must raise no text
                        // through Support.Watch and shows N/A in place of a number.
                        Assert.Empty(Support.Watch(() => tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[2]));
                        Assert.EndsWith("Rack A1\n\nN/A", Text(w, "deviceinfo"));
                        tree.SelectedNode = tree.Nodes[1].Nodes[1].Nodes[1];
                        Assert.EndsWith("Rack B2\n\n3", Text(w, "deviceinfo"));
                        // A load row of a metering device lists its own set of columns, starting
                        // with the index and the Load name.
                        Assert.Equal(new[] { "2", "Load 2", "1,2,18", "0.69", "24.69", "230", "3", "0.95", "Normal" },
                            grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()));

                        // "1,0" shows ATS-A standby and ATS-B active. The value is set back to
                        // "1,1" at the end, so the second window starts from the same state.
                        ats.Set("1.3.6.1.4.1.17420.1.2.10.1.0", new OctetString("1,0"));
                        tree.SelectedNode = tree.Nodes[2].Nodes[0];
                        Assert.True(Support.Get<Control>(w, "atsinfo").Visible);
                        Assert.Equal(" ATS-A(Standby)\n\nATS-B(Active)", Text(w, "atsinfo"));
                        Assert.StartsWith("ATS-16A\n\nATS16-1", Text(w, "deviceinfo"));
                        ats.Set("1.3.6.1.4.1.17420.1.2.10.1.0", new OctetString("1,1"));
                    });
                }
            });
        }

        // A data file of a stand-in kind with these lines ("OID TYPE VALUE") put in place of its
        // own; a line of an OID alone drops the object.
        static string Data(string kind, string name, params string[] lines)
        {
            // The OID of a line is the text before its first space. A line of an OID alone still
            // adds that OID, so the kind's own line for it is removed.
            var oids = lines.Select(l => l.Split(' ')[0]).ToList();
            var path = System.IO.Path.Combine(Support.Drive, name);
            // The kind's own data file sits next to the test binaries as kind.txt.
            var own = System.IO.File.ReadAllLines(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, kind + ".txt"));
            // Kept own lines come first and the given lines follow. Lines without a space are used
            // only for removal, never written.
            System.IO.File.WriteAllLines(path + ".txt", own.Where(l => !oids.Contains(l.Split(' ')[0])).Concat(lines.Where(l => l.Contains(" "))));
            // Returns the path without .txt, the form Agent takes, as ThreePhase also shows.
            return path;
        }

        static string[] Texts(Form w, params string[] controls)
        {
            return controls.Select(c => Text(w, c)).ToArray();
        }

        [Fact]
        public void Timer1RefreshComparesEachPhaseInItsOwnScaleAndShowsWhatADeviceWithoutLimitsOrSensorReports()
        {
            Support.Run(() =>
            {
                const string E = "1.3.6.1.4.1.17420.";
                // Phase limits 16/20 A in tenths; phase A 6.5 A in hundredths, B 7 A and C 19 A in tenths.
                var three = Data("outlet", "three", E + "1.2.12.1.7.0 i 160", E + "1.2.12.2.7.0 i 200", E + "1.2.12.1.8.0 i 160",
                    E + "1.2.12.2.8.0 i 200", E + "1.2.12.1.9.0 i 160", E + "1.2.12.2.9.0 i 200", E + "1.3.17.0 i 70", E + "1.3.27.0 i 190",
                    E + "1.3.18.0 i 1500", E + "1.3.28.0 i 2500");
                // A transfer switch with two outlets, then with currents whose float sum times ten is
                // not whole, and phase B and C currents but no phase limits.
                var two = Data("ats", "two", E + "1.2.5.0 s 2", E + "1.2.6.0 s 20,20");
                // 2.4 A + 5.8 A read as 8.2 A, or 82 tenths, against the bank limit of 20 A.
                var sum = Data("ats", "sum", E + "1.2.5.0 s 2", E + "1.2.6.0 s 24,58", E + "1.3.17.0 i 70", E + "1.3.27.0 i 80");
                // The two objects named without a value are removed, so the metering data lacks
                // them and the window must report N/A.
                var nosensor = Data("metering", "nosensor", E + "1.2.7.1", E + "1.2.8.1");
                // The agents are held in an array rather than in using blocks, so agents swapped
                // in later are disposed by the finally below.
                var agents = new[] { new Agent("127.0.102.1", three), new Agent("127.0.102.2", two), new Agent("127.0.102.3", "metering") };
                try
                {
                    Groups("127.0.102.1,127.0.102.2,127.0.102.3");
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        tree.SelectedNode = tree.Nodes[2].Nodes[0];
                        var gauges = new[] { "TotalCurrent1image", "TotalCurrent2image", "TotalCurrent3image" }.Select(c => Support.Get<Control>(w, c)).ToArray();
                        var boxes = new[] { "pictureBox10", "pictureBox11", "pictureBox12" }.Select(c => Support.Get<Control>(w, c)).ToArray();
                        // The selection colours the boxes itself; the refresh (timer1's thread
                        // method, run here on the test's thread) only turns them yellow or red.
                        foreach (var box in boxes)
                            box.BackColor = System.Drawing.Color.Green;
                        // The counters are read before the refresh so that only its change is
                        // checked.
                        int num3 = Support.Get<int>(w, "num3"), num4 = Support.Get<int>(w, "num4");
                        // pduinfothread is called with the address on the test's thread, so its
                        // results are in place when it returns.
                        Support.Call(w, "pduinfothread", "127.0.102.1");
                        Assert.Equal(new[] { "6.5 A", "7 A", "19 A" }, Texts(w, "totalCurrent1", "totalCurrent2", "totalCurrent3"));
                        // Each gauge height is 85 − 85 × tenths / 200, in integer division. 65
                        // gives 85 − 27 = 58, 70 gives 85 − 29 = 56, and 190 gives 85 − 80 = 5.
                        Assert.Equal(new[] { 58, 56, 5 }, gauges.Select(g => g.Height));
                        // Only phase C at 19 A passes the 16 A warning limit, so only its box
                        // turns yellow, and num3 rises by one while num4 stays.
                        Assert.Equal(new[] { "Green", "Green", "Yellow" }, boxes.Select(b => b.BackColor.Name));
                        Assert.Equal(new[] { num3 + 1, num4 }, new[] { Support.Get<int>(w, "num3"), Support.Get<int>(w, "num4") });
                        Assert.Contains("\n\n234.567/1.5/2.5 kWz\n\n", Text(w, "powerinfo"));
                        Assert.Equal(new[] { "Phase 1    16/20 \n", "Phase 2    16/20 \n", "Phase 3    16/20 \n" }, Texts(w, "phase1", "phase2", "phase3"));
                        // An outlet whose entry in the current list reads N/A.
                        tree.SelectedNode = tree.Nodes[2].Nodes[0].Nodes[1];
                        // The second outlet, which is selected, now reads N/A, and the refresh
                        // must show it so. The list is set back afterwards for the second window.
                        agents[0].Set(E + "1.2.6.0", new OctetString("10,N/A,0,5,20,5,0,10"));
                        Support.Call(w, "pduinfothread", "127.0.102.1");
                        Assert.EndsWith("Rack A1\n\nN/A", Text(w, "deviceinfo"));
                        agents[0].Set(E + "1.2.6.0", new OctetString("10,15,0,5,20,5,0,10"));

                        tree.SelectedNode = tree.Nodes[2].Nodes[1];
                        // The old agent is disposed before a new one takes the same address. The
                        // original data is put back afterwards so the second window starts from
                        // the same state.
                        agents[1].Dispose();
                        agents[1] = new Agent("127.0.102.2", sum);
                        Support.Call(w, "pduinfothread", "127.0.102.2");
                        // Bank limits 16/20 A: 8.2 A in tenths against 20 A in tenths.
                        Assert.Equal(85 - 85 * 82 / 200, gauges[0].Height);
                        Assert.Equal(new[] { "7 A", "8 A" }, Texts(w, "totalCurrent2", "totalCurrent3"));
                        agents[1].Dispose();
                        agents[1] = new Agent("127.0.102.2", two);

                        tree.SelectedNode = tree.Nodes[2].Nodes[2];
                        agents[2].Dispose();
                        agents[2] = new Agent("127.0.102.3", nosensor);
                        // Without the two removed objects, label6 and label7 read N/A.
                        Support.Call(w, "pduinfothread", "127.0.102.3");
                        Assert.Equal(new[] { "N/A", "N/A" }, Texts(w, "label6", "label7"));
                        agents[2].Dispose();
                        agents[2] = new Agent("127.0.102.3", "metering");
                    });
                }
                finally
                {
                    foreach (var agent in agents)
                        agent.Dispose();
                }
            });
        }

        // The device's row, its node, the group's and the counts normal/warning/critical.
        static string Alarm(Form w)
        {
            // Only the first row is read: with g2 empty it is device .10.
            var row = Support.Get<DataGridView>(w, "dataGridView3").Rows[0];
            var tree = Tree(w);
            // The text shows row status, row colour, device node image, group node image, and
            // normal/warning/critical counts. For example, " Warning Orange 2 2 1/1/0".
            return row.Cells[3].Value + " " + row.DefaultCellStyle.BackColor.Name + " " + tree.Nodes[1].Nodes[0].ImageIndex + " "
                + tree.Nodes[1].ImageIndex + " " + Text(w, "normal") + "/" + Text(w, "warninglable") + "/" + Text(w, "criticallable");
        }

        // Ticks timer2 until the alarm state is the one expected (its poll threads report late).
        static void Poll(Form w, string expected)
        {
            // Ten ticks at most, each followed by 700 ms of message pumping, so about seven
            // seconds pass before the final assert reports the state actually reached.
            for (int i = 0; i < 10 && Alarm(w) != expected; i++)
            {
                Support.Call(w, "timer2_Tick", w, EventArgs.Empty);
                Pump(700);
            }
            Assert.Equal(expected, Alarm(w));
        }

        [Fact]
        public void Timer2TurnsADevicePastItsThresholdsToWarningAndOverloadAndBack()
        {
            Support.Run(() =>
            {
                using (var outlet = new Agent("127.0.0.10", "outlet"))
                using (new Agent("127.0.0.11", "metering"))
                {
                    Groups("");
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        tree.SelectedNode = tree.Nodes[1];
                        Poll(w, " Normal White 0 0 2/0/0");
                        // Device limits 16 A / 20 A (tenths); the current is in hundredths.
                        outlet.Set(Current, new Integer32(1700));
                        Poll(w, " Warning Orange 2 2 1/1/0");
                        // 21 A passes the 20 A limit. Only .10 changes, so the counts become one
                        // normal and one critical.
                        outlet.Set(Current, new Integer32(2100));
                        Poll(w, " Overload Red 3 3 1/0/1");
                        // Restoring 6.5 A must bring the device, the group node and the counts
                        // back to normal, and leaves the agent as the second window expects.
                        outlet.Set(Current, new Integer32(650));
                        Poll(w, " Normal White 0 0 2/0/0");
                    });
                }
            });
        }

        // An outlet unit with phase limits 16 A / 20 A (tenths) for phases A and B; phase A reads
        // in hundredths, phase B in tenths, both 6.5 A; main energy of phases B and C 111 and 222 kWh.
        static Agent ThreePhase()
        {
            // Each call gets its own directory under the temp path, so every agent reads a file of
            // its own.
            string dir = Path.Combine(Path.GetTempPath(), "threephase-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The phase lines are appended after outlet.txt's content. The energies are stored as
            // 111000 and 222000 and shown as 111 and 222.
            File.WriteAllText(Path.Combine(dir, "unit.txt"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outlet.txt"))
                + "1.3.6.1.4.1.17420.1.2.12.1.7.0 i 160\n1.3.6.1.4.1.17420.1.2.12.2.7.0 i 200\n"
                + "1.3.6.1.4.1.17420.1.2.12.1.8.0 i 160\n1.3.6.1.4.1.17420.1.2.12.2.8.0 i 200\n1.3.6.1.4.1.17420.1.3.17.0 i 65\n"
                + "1.3.6.1.4.1.17420.1.3.16.0 i 111000\n1.3.6.1.4.1.17420.1.3.26.0 i 222000\n");
            return new Agent("127.0.101.1", Path.Combine(dir, "unit"));
        }

        [Fact]
        public void TheDeviceViewComparesEachPhaseWithItsLimitsInTheSameUnit()
        {
            Support.Run(() =>
            {
                using (var unit = ThreePhase())
                {
                    Groups("", "127.0.101.1");
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        tree.SelectedNode = tree.Nodes[1].Nodes[0];
                        // Both phases read 6.5 A: 650 hundredths on phase A and 65 tenths on phase
                        // B, so both gauges are 58 high.
                        Assert.Equal(new[] { "6.5 A", "6.5 A", "0", "0", "58", "58" }, new[] { Text(w, "totalCurrent1"), Text(w, "totalCurrent2"),
                            Text(w, "warninglable"), Text(w, "criticallable"), Support.Get<Control>(w, "TotalCurrent1image").Height.ToString(),
                            Support.Get<Control>(w, "TotalCurrent2image").Height.ToString() });
                        unit.Set(Current, new Integer32(1700));
                        unit.Set("1.3.6.1.4.1.17420.1.3.17.0", new Integer32(210));
                        // Selecting the group and then the device again makes the view read the
                        // changed currents.
                        tree.SelectedNode = tree.Nodes[1];
                        tree.SelectedNode = tree.Nodes[1].Nodes[0];
                        // Phase A at 17 A is past its warning limit and phase B at 21 A past its
                        // overload limit, giving these counts.
                        Assert.Equal(new[] { "2", "1" }, new[] { Text(w, "warninglable"), Text(w, "criticallable") });
                        // Both values are set back so the second window starts at 6.5 A.
                        unit.Set(Current, new Integer32(650));
                        unit.Set("1.3.6.1.4.1.17420.1.3.17.0", new Integer32(65));
                    });
                }
            });
        }

        [Fact]
        public void Timer2KeepsOnePhasesOverloadWhileAnotherPhaseIsNormal()
        {
            Support.Run(() =>
            {
                using (var unit = ThreePhase())
                {
                    Groups("", "127.0.101.1");
                    EachWindow(w =>
                    {
                        var tree = Tree(w);
                        tree.SelectedNode = tree.Nodes[1];
                        Poll(w, " Normal White 0 0 1/0/0");
                        unit.Set(Current, new Integer32(2100));
                        // Phase A at 21 A alone makes the single device critical.
                        Poll(w, " Overload Red 3 3 0/0/1");
                        unit.Set(Current, new Integer32(650));
                        // Phase A returns to 6.5 A while phase B rises to 17 A, so the device must
                        // drop to warning.
                        unit.Set("1.3.6.1.4.1.17420.1.3.17.0", new Integer32(170));
                        Poll(w, " Warning Orange 2 2 0/1/0");
                        unit.Set("1.3.6.1.4.1.17420.1.3.17.0", new Integer32(65));
                        Poll(w, " Normal White 0 0 1/0/0");
                    });
                }
            });
        }

        [Fact]
        public void TheOlderUserWindowJoinsPhaseEnergiesScalesItsGaugeAndSurvivesABadOutletCount()
        {
            Support.Run(() =>
            {
                using (var unit = ThreePhase())
                {
                    Groups("", "127.0.101.1");
                    // Form2 is shown on its own, outside EachWindow, and closed in the finally
                    // below.
                    var w = new Form2();
                    w.Show();
                    try
                    {
                        var tree = Tree(w);
                        tree.SelectedNode = tree.Nodes[1].Nodes[0];
                        // The energy line joins the total with phases B and C: 111000 and 222000
                        // shown as 111 and 222.
                        Assert.Contains("\n\n123.456/111/222 kWz\n\n", Text(w, "powerinfo"));
                        Assert.Equal(58, Support.Get<Control>(w, "TotalCurrent1image").Height);
                        tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[0];
                        Assert.Contains("\n\n123.456/111/222 kWz\n\n", Text(w, "powerinfo"));
                        // An outlet count that is not a number must leave the view showing N/A for
                        // the current.
                        unit.Set("1.3.6.1.4.1.17420.1.2.5.0", new OctetString("x"));
                        tree.SelectedNode = tree.Nodes[1].Nodes[0];
                        Assert.Equal("N/A", Text(w, "totalCurrent1"));
                    }
                    finally
                    {
                        w.Close();
                    }
                }
            });
        }

        [Fact]
        public void TheUserWindowsManualGetShowsTheValueOrAClearError()
        {
            Support.Run(() =>
            {
                using (new Agent("127.0.0.10", "outlet"))
                {
                    Groups("127.0.0.19");
                    var w = new Form3 { TextBoxMsg = "1" };
                    w.Show();
                    // textBox1 takes the OID and textBox2 the address for the manual get.
                    Support.Get<TextBox>(w, "textBox1").Text = "1.3.6.1.2.1.1.6.0";
                    Support.Get<TextBox>(w, "textBox2").Text = "127.0.0.10";
                    // Support.Watch returns the texts shown during the call. The three calls each
                    // add one entry, giving exactly three.
                    var texts = Support.Watch(() => Support.Call(w, "button3_Click", w, EventArgs.Empty));
                    Support.Get<TextBox>(w, "textBox2").Text = "127.0.0.19";
                    texts.AddRange(Support.Watch(() => Support.Call(w, "button3_Click", w, EventArgs.Empty)));
                    Support.Get<TextBox>(w, "textBox1").Text = "";
                    texts.AddRange(Support.Watch(() => Support.Call(w, "button3_Click", w, EventArgs.Empty)));
                    w.Close();
                    // The value is followed directly by its SNMP type name.
                    Assert.Equal("Rack A1OctetString", texts[0]);
                    Assert.StartsWith("System.TimeoutException: Request has reached maximum retries.", texts[1]);
                    // An empty OID fails to parse as an OID.
                    Assert.StartsWith("System.FormatException", texts[2]);
                    Assert.Equal(3, texts.Count);
                }
            });
        }

        [Fact]
        public void TrayDoubleClickRestoresTheMinimisedWindowAndItsExitEndsTheProgram()
        {
            Support.Run(() =>
            {
                Groups("");
                // Without a window manager X never reports a window minimised, so the window
                // starts minimised and hidden, and the exit's minimise is read from Mono's own
                // record (window_state) as the window closes.
                foreach (var w in new Form[] { new form1 { TextBoxMsg = "admin" }, new Form3 { TextBoxMsg = "1" } })
                {
                    w.WindowState = FormWindowState.Minimized;
                    // A left double-click on the tray icon must show the window again and set it
                    // back to normal.
                    Support.Call(w, "notifyIcon1_MouseDoubleClick", w, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    Assert.True(w.Visible);
                    Assert.Equal(FormWindowState.Normal, w.WindowState);
                    var closing = FormWindowState.Normal;
                    // The handler records the window's own window_state field at the moment it
                    // closes.
                    w.FormClosing += (s, e) => closing = Support.Get<FormWindowState>(w, "window_state");
                    // The exit item minimises the window before closing it, and closing disposes
                    // it.
                    Support.Call(w, "exitToolStripMenuItem1_Click", w, EventArgs.Empty);
                    Assert.Equal(FormWindowState.Minimized, closing);
                    Assert.True(w.IsDisposed);
                }
            });
        }

        [Fact]
        public void Timer1StartsNoRefreshForADeviceThatStoppedAnswering()
        {
            Support.Run(() =>
            {
                Groups("");
                var windows = new Form[] { new form1 { TextBoxMsg = "admin" }, new Form3 { TextBoxMsg = "1" } };
                try
                {
                    foreach (var w in windows)
                    {
                        // The agent for .10 lives only while the window loads and the selection is
                        // made. After the block .10 stops answering.
                        using (new Agent("127.0.0.10", "outlet"))
                        {
                            w.Show();
                            // With nothing selected the tick asks an empty address, and 127.0.0.11
                            // did not answer at load: both fail quietly.
                            Assert.Empty(Support.Watch(() => Support.Call(w, "timer1_Tick", w, EventArgs.Empty)));
                            // .11 has no agent, so selecting it must raise no text.
                            Assert.Empty(Support.Watch(() => Tree(w).SelectedNode = Tree(w).Nodes[1].Nodes[1]));
                            Tree(w).SelectedNode = Tree(w).Nodes[1].Nodes[0];
                        }
                        // .10 is selected but silent now, so the tick starts no refresh and
                        // threadpduinfo stays null.
                        Support.Call(w, "timer1_Tick", w, EventArgs.Empty);
                        Assert.Null(Support.Get<Thread>(w, "threadpduinfo"));
                    }
                }
                finally
                {
                    foreach (var w in windows)
                        w.Close();
                }
            });
        }
    }
}
