using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SnmpSharpNet;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // Issue 4: adding, editing and removing groups and devices, and a PDU's settings, from the main
    // windows' menus against PduAgent devices on 127.0.0.20 - 127.0.0.29.
    public class DeviceEditTests
    {
        /// <summary>
        /// Form3 shows this message for every device job when the user's permission is '0'.
        /// </summary>
        const string NoPermission = "You have no permission to edit device in this group";

        // The database as login's Load creates it, with the rows login marks active for admin.
        static void Database()
        {
            // login's Load runs inside Watch, so any message box it raises is answered and the
            // build runs unattended.
            Support.Watch(() =>
            {
                var start = new login();
                start.Show();
                start.Close();
            });
            Support.Sql("UPDATE userinfo SET statu='1' WHERE userid='admin'");
        }

        // A group row as deviceadddevicegroup writes it, with its device list.
        static void Group(string name, string devices)
        {
            Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','" + name + "','" + devices + "','1','1')");
        }

        // The community deviceadddevice stores for a device.
        static void Community(string ip, string community)
        {
            // A device with no row here has its Set community taken as 'private', as the community
            // test below checks.
            Support.Sql("INSERT INTO communitytype(ip,communityname) VALUES ('" + ip + "','" + community + "')");
        }

        // The admin window, as login opens it for admin.
        static form1 Admin()
        {
            // TextBoxMsg carries the user name, set before Show so it is in place when the window
            // loads.
            var main = new form1();
            main.TextBoxMsg = "admin";
            // A load that waits on a device that does not answer outlasts Watch's first look: the window stays.
            Support.Watch(() => main.Show(), DialogResult.OK, w => w != main);
            return main;
        }

        // The user window, as login opens it for a user with that permission.
        static Form3 User(string permission)
        {
            var main = new Form3();
            // For Form3, TextBoxMsg holds the permission: '0' refuses device jobs and '1' allows
            // them, as the permission test shows.
            main.TextBoxMsg = permission;
            Support.Watch(() => main.Show(), DialogResult.OK, w => w != main);
            return main;
        }

        static TreeView Tree(Form main)
        {
            return Support.Get<TreeView>(main, "treeView1");
        }

        static string[] Groups(Form main)
        {
            // The top-level nodes are the groups. A fresh database already has 'All Device' and
            // 'group', as the rename test's expected list shows.
            return Tree(main).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        static TreeNode Node(Form main, string group)
        {
            // Single fails when no group node, or more than one, carries that text.
            return Tree(main).Nodes.Cast<TreeNode>().Single(n => n.Text == group);
        }

        static string[] Children(Form main, string group)
        {
            return Node(main, group).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        // Selects a group node, or one of its devices, or an outlet of that device, as a click would.
        static void Select(Form main, string group, int device = -1, int outlet = -1)
        {
            // device and outlet are child indexes: the first under the group node, the second
            // under that device node. A value of -1 stops at the level above.
            TreeNode node = Node(main, group);
            if (device >= 0)
                node = node.Nodes[device];
            if (outlet >= 0)
                node = node.Nodes[outlet];
            // Setting SelectedNode raises the tree's selection events as a click would. Watch
            // answers any message box they show.
            Support.Watch(() => Tree(main).SelectedNode = node);
        }

        // Clicks a menu item, answering its message boxes; a window it opens stays open.
        static List<string> Click(Form main, string item, DialogResult answer = DialogResult.OK)
        {
            return Support.Watch(() => Support.Get<ToolStripMenuItem>(main, item).PerformClick(), answer, w => false);
        }

        static T Opened<T>() where T : Form
        {
            // Single fails if the dialog did not open or if two of that type are open. A dialog
            // left open after a refused job is therefore closed before the next one of its kind is
            // opened.
            return Application.OpenForms.OfType<T>().Single();
        }

        // The dialog's "ok" button.
        static List<string> Ok(Form dialog)
        {
            // Like Click, this returns the message texts and leaves open any window the button
            // opens.
            return Support.Watch(() => Support.Get<Button>(dialog, "button1").PerformClick(), DialogResult.OK, w => false);
        }

        static bool Timers(Form main)
        {
            // True only when both timers run. The tests expect this again after each dialog or
            // refused job.
            return Support.Get<Timer>(main, "timer1").Enabled && Support.Get<Timer>(main, "timer2").Enabled;
        }

        [Fact]
        public void AddGroupShowsItInTheTreeAndRefusesAnEmptyOrExistingName()
        {
            Support.Run(() =>
            {
                Database();
                var main = Admin();
                Click(main, "addDeviceGroupToolStripMenuItem");
                var dialog = Opened<deviceadddevicegroup>();
                var name = Support.Get<TextBox>(dialog, "txtGName");
                // The refusal message is the name followed by 'is already existed!', so an empty
                // name yields the bare suffix.
                name.Text = "";
                Assert.Equal(new[] { "is already existed!" }, Ok(dialog));
                // 'group' exists in a fresh database, so it is refused, and the dialog must stay
                // visible after the refusal.
                name.Text = "group";
                Assert.Equal(new[] { "groupis already existed!" }, Ok(dialog));
                Assert.True(dialog.Visible);
                // A new name closes the dialog without a message. It writes one userinfo row for
                // the group with no devices, statu 1 and permission 1.
                name.Text = "rack1";
                Assert.Empty(Ok(dialog));
                Assert.False(dialog.Visible);
                Assert.Equal(new[] { "2", "admin", "", "rack1", "", "1", "1" }, Support.Rows("SELECT * FROM userinfo WHERE groupname='rack1'").Single());
                Assert.Contains("rack1", Groups(main));
                Assert.True(Timers(main));
            });
        }

        [Fact]
        public void EditGroupRenamesItsRowsAndHistoryAndTheTreeShowsTheNewName()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "");
                // A rack1 history row in groupinfo, which the rename must carry over to the new
                // name.
                Support.Sql("INSERT INTO groupinfo(groupname,grouptime,curent) VALUES ('rack1','2026/01/02 03:04:05','1.5')");
                var main = Admin();
                // The 'All Device' node is refused for editing, and the refusal must still leave
                // both timers on.
                Select(main, "All Device");
                Assert.Equal(new[] { "All device can not edit" }, Click(main, "editGroupToolStripMenuItem"));
                Assert.True(Timers(main));
                Select(main, "rack1");
                Click(main, "editGroupToolStripMenuItem1");
                var dialog = Opened<deviceeditgroup>();
                // The dialog is handed the selected group's name in TextBoxMsg.
                Assert.Equal("rack1", dialog.TextBoxMsg);
                var name = Support.Get<TextBox>(dialog, "txtGName");
                // Renaming applies the same two refusals as adding: an empty name and an existing
                // one.
                name.Text = "";
                Assert.Equal(new[] { "is already existed!" }, Ok(dialog));
                name.Text = "group";
                Assert.Equal(new[] { "groupis already existed!" }, Ok(dialog));
                name.Text = "rack2";
                Assert.Empty(Ok(dialog));
                // After the rename no userinfo or groupinfo row keeps the old name, and the tree
                // lists the groups in this order.
                Assert.Empty(Support.Rows("SELECT * FROM userinfo WHERE groupname='rack1'"));
                Assert.Single(Support.Rows("SELECT * FROM userinfo WHERE groupname='rack2'"));
                Assert.Equal("rack2", Support.Rows("SELECT groupname FROM groupinfo").Single()[0]);
                Assert.Equal(new[] { "All Device", "group", "rack2" }, Groups(main));
                Assert.True(Timers(main));
            });
        }

        [Fact]
        public void RemoveGroupDeletesItsRowsAndItsNode()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "");
                var main = Admin();
                Select(main, "rack1");
                // Yes answers the single confirmation. The group's userinfo rows and its tree node
                // must then be gone.
                Assert.Single(Click(main, "removeDeviceGroupToolStripMenuItem1", DialogResult.Yes));
                Assert.Empty(Support.Rows("SELECT * FROM userinfo WHERE groupname='rack1'"));
                Assert.DoesNotContain("rack1", Groups(main));
            });
        }

        [Fact]
        public void AddDeviceListsAnAnsweringAddressAndRefusesAnUnansweredOrListedOne()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "");
                using (new Agent("127.0.0.20", "outlet"))
                {
                    var main = Admin();
                    // Each call opens a fresh add dialog, picks rack1, enters the address with
                    // community 'private' and presses ok. A refused add leaves the dialog visible,
                    // so it is closed here to keep Opened's Single working on the next call.
                    Func<string, List<string>> add = ip =>
                    {
                        Click(main, "addDeviceToolStripMenuItem");
                        var dialog = Opened<deviceadddevice>();
                        var groups = Support.Get<ListBox>(dialog, "listbox1");
                        groups.SelectedIndex = groups.Items.IndexOf("rack1");
                        Support.Get<TextBox>(dialog, "txtIp").Text = ip;
                        Support.Get<TextBox>(dialog, "txtCommunity").Text = "private";
                        var texts = Ok(dialog);
                        if (dialog.Visible)
                            dialog.Close();
                        return texts;
                    };
                    Assert.Empty(add("127.0.0.20"));
                    Assert.Equal("127.0.0.20", Support.Rows("SELECT devicename FROM userinfo WHERE groupname='rack1'").Single()[0]);
                    // The community is stored in communitytype together with the address.
                    Assert.Equal(new[] { "127.0.0.20", "private" }, Support.Rows("SELECT ip,communityname FROM communitytype").Single());
                    var events = Support.Rows("SELECT pdu,eventtime FROM events WHERE ip='127.0.0.20' AND event='PDUService-add a new PDU'");
                    // The add writes eight such events, with pdu values 1 through 8 in the order
                    // the query returns them.
                    Assert.Equal(Enumerable.Range(1, 8).Select(i => i.ToString()), events.Select(r => r[0]));
                    // The time of the add, on the 24-hour clock the other event writers use.
                    Assert.InRange(DateTime.ParseExact(events[0][1], "yyyy/MM/dd HH:mm:ss", null), DateTime.Now.AddMinutes(-1), DateTime.Now);
                    // The agent's name was not set in this test, and the node shows the address.
                    Assert.Equal(new[] { "127.0.0.20" }, Children(main, "rack1"));

                    // A second add of a listed address is refused by name. An address with no
                    // agent fails when its MAC address cannot be read.
                    Assert.Equal(new[] { "127.0.0.20is already existed!" }, add("127.0.0.20"));
                    Assert.Equal(new[] { "Cannot get Mac address from127.0.0.21" }, add("127.0.0.21"));
                    // Neither refusal changed rack1's device list or added a communitytype row.
                    Assert.Equal("127.0.0.20", Support.Rows("SELECT devicename FROM userinfo WHERE groupname='rack1'").Single()[0]);
                    Assert.Single(Support.Rows("SELECT * FROM communitytype"));
                }
            });
        }
    
        [Fact]
        public void EditDeviceMovesItToAnotherGroupAndSetsItsLimitsAndRemoveDeviceTakesItOut()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.0.20");
                // 127.0.0.29 does not answer: the tree shows its address.
                Group("rack2", "127.0.0.29");
                Community("127.0.0.20", "private");
                using (var agent = new Agent("127.0.0.20", "outlet"))
                {
                    // The tree shows the device by its name, which no resolver knows.
                    agent.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-20"));
                    var main = Admin();
                    // Index 0 is the only device under rack1.
                    Select(main, "rack1", 0);
                    Assert.Equal("pdu-20", Tree(main).SelectedNode.Text);
                    Click(main, "editToolStripMenuItem");
                    var dialog = Opened<deviceeditdevice>();
                    // The dialog shows the community stored for the address in communitytype.
                    Assert.Equal("private", Support.Get<TextBox>(dialog, "txtCommunity").Text);
                    var groups = Support.Get<ListBox>(dialog, "listbox1");
                    groups.SelectedIndex = groups.Items.IndexOf("rack2");
                    // The data set's warning limit shows as 16 in whole amps. The device keeps
                    // tenths, so entering 12 and 18 must write 120 and 180, as checked below.
                    Assert.Equal("16", Support.Get<TextBox>(dialog, "warringcurrent").Text);
                    Support.Get<TextBox>(dialog, "warringcurrent").Text = "12";
                    Support.Get<TextBox>(dialog, "criticalcurrent").Text = "18";
                    Assert.Empty(Ok(dialog));
                    Assert.Equal(new[] { "", "127.0.0.29,127.0.0.20" }, Support.Rows("SELECT devicename FROM userinfo WHERE groupname IN ('rack1','rack2') ORDER BY groupname").Select(r => r[0]));
                    Assert.Equal("120", agent.Get("1.3.6.1.4.1.17420.1.2.12.1.10.0"));
                    Assert.Equal("180", agent.Get("1.3.6.1.4.1.17420.1.2.12.2.10.0"));
                    Assert.Empty(Children(main, "rack1"));
                    // rack2 now lists the address that does not answer and the moved device under
                    // its name.
                    Assert.Equal(new[] { "127.0.0.29", "pdu-20" }, Children(main, "rack2"));
                    // A device that does not answer has no tooltip: the dialog is handed its label.
                    Select(main, "rack2", 0);
                    Click(main, "editToolStripMenuItem");
                    dialog = Opened<deviceeditdevice>();
                    Assert.Equal("127.0.0.29", Support.Get<Label>(dialog, "lbHostname").Text);
                    // The close runs inside Watch so anything it raises is answered.
                    Support.Watch(() => dialog.Close());

                    // Removal takes the address of the device shown by its name, and the label of the one that does not answer.
                    Select(main, "rack2", 1);
                    // 'wnat' is the message's own spelling and is matched exactly. The node text
                    // is the name, yet the address is what leaves the row.
                    Assert.Equal(new[] { "Do you really wnat to delete :pdu-20" }, Click(main, "removeSelectDeviceToolStripMenuItem", DialogResult.Yes));
                    Assert.Equal("127.0.0.29", Support.Rows("SELECT devicename FROM userinfo WHERE groupname='rack2'").Single()[0]);
                    Assert.Equal(new[] { "127.0.0.29" }, Children(main, "rack2"));
                    Select(main, "rack2", 0);
                    // A status round's mail threads may still wait on 127.0.0.29 when the removal rebuilds the
                    // tree: the rebuild ends them all before one marks a node that is gone (which ends the program).
                    Support.Call(main, "timer2_Tick", main, EventArgs.Empty);
                    // statusthreads is the window's list of those threads. ToList copies it, so
                    // the removal's changes to the window's list cannot alter what is checked.
                    var mail = Support.Get<List<System.Threading.Thread>>(main, "statusthreads").ToList();
                    Assert.NotEmpty(mail);
                    Assert.Equal(new[] { "Do you really wnat to delete :127.0.0.29" }, Click(main, "removeSelectDeviceToolStripMenuItem", DialogResult.Yes));
                    // Every thread in the copy must have ended by the time the removal returns.
                    Assert.DoesNotContain(mail, t => t.IsAlive);
                    Assert.Equal("", Support.Rows("SELECT devicename FROM userinfo WHERE groupname='rack2'").Single()[0]);
                    Assert.Empty(Children(main, "rack2"));
                    Assert.True(Timers(main));
                }
            });
        }

        // The device's limits in tenths show with their fraction; a Set the device refuses is reported.
        [Fact]
        public void EditDeviceShowsTenthsAndReportsASetTheDeviceRefuses()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.107.3");
                Community("127.0.107.3", "private");
                // Declared outside the using block so the dialog outlives the first agent and is
                // submitted to the second one on the same address.
                deviceeditdevice dialog;
                using (var agent = new Agent("127.0.107.3", "outlet"))
                {
                    // 125 tenths must show as 12.5, not as a rounded whole number.
                    agent.Set("1.3.6.1.4.1.17420.1.2.12.1.10.0", new Integer32(125));
                    var main = Admin();
                    Select(main, "rack1", 0);
                    Click(main, "editToolStripMenuItem");
                    dialog = Opened<deviceeditdevice>();
                    Assert.Equal("12.5", Support.Get<TextBox>(dialog, "warringcurrent").Text);
                }
                // The device comes back without its sensor limits, so it refuses their Set.
                string data = System.IO.Path.Combine(Support.Drive, "nolimits");
                // Copies the bundled outlet.txt without any line that starts with that prefix. The
                // agent is then given the path without .txt, the same form as 'outlet'.
                System.IO.File.WriteAllLines(data + ".txt", System.IO.File.ReadAllLines(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outlet.txt"))
                    .Where(l => !l.StartsWith("1.3.6.1.4.1.17420.1.4.4")));
                using (new Agent("127.0.107.3", data))
                    Assert.Equal(new[] { "SNMP agent returned ErrorStatus 2 on index 1" }, Ok(dialog));
            });
        }

        [Fact]
        public void EditPduWritesAnOutletsNameAndLimitsToTheDevice()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.0.20");
                Community("127.0.0.20", "private");
                using (var agent = new Agent("127.0.0.20", "outlet"))
                {
                    agent.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-20"));
                    var main = Admin();
                    // Device 0, outlet node 2: the third outlet, which the data set names 'Outlet
                    // 3'.
                    Select(main, "rack1", 0, 2);
                    Assert.Equal("pdu-20", Node(main, "rack1").Nodes[0].Text);
                    Assert.Empty(Click(main, "editPDUConfigToolStripMenuItem"));
                    var dialog = Opened<deviceeditpdu>();
                    // The hostname label gets the address even though the device node shows the
                    // name.
                    Assert.Equal("127.0.0.20", Support.Get<Label>(dialog, "hostname").Text);
                    // Name, warning limit and overload limit as read from the device, with the
                    // limits in whole amps.
                    Assert.Equal(new[] { "Outlet 3", "8", "10" }, new[] { "textBox2", "textBox3", "textBox4" }.Select(b => Support.Get<TextBox>(dialog, b).Text));
                    Support.Get<TextBox>(dialog, "textBox2").Text = "Printer";
                    Support.Get<TextBox>(dialog, "textBox3").Text = "9";
                    Support.Get<TextBox>(dialog, "textBox4").Text = "12";
                    Assert.Empty(Ok(dialog));
                    // The agent now holds the new name and the limits in tenths: 9 becomes 90 and
                    // 12 becomes 120.
                    Assert.Equal(new[] { "Printer", "90", "120" }, new[] { ".20.0", ".15.0", ".16.0" }.Select(c => agent.Get("1.3.6.1.4.1.17420.1.2.9.3" + c)));
                    // The outlet node takes the new name as well.
                    Assert.Equal("Printer", Node(main, "rack1").Nodes[0].Nodes[2].Text);
                    Assert.True(Timers(main));
                }
            });
        }

        [Fact]
        public void EditPduSetsALoadOfAMeteringPdu()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.0.21");
                Community("127.0.0.21", "private");
                using (var agent = new Agent("127.0.0.21", "metering"))
                {
                    var main = Admin();
                    // Outlet index 1 of a metering device shows 'Load 2'.
                    Select(main, "rack1", 0, 1);
                    Click(main, "editPDUConfigToolStripMenuItem");
                    var dialog = Opened<deviceeditpdu>();
                    Assert.Equal(new[] { "Load 2", "16", "20" }, new[] { "textBox2", "textBox3", "textBox4" }.Select(b => Support.Get<TextBox>(dialog, b).Text));
                    Support.Get<TextBox>(dialog, "textBox2").Text = "Server";
                    Support.Get<TextBox>(dialog, "textBox3").Text = "14";
                    Support.Get<TextBox>(dialog, "textBox4").Text = "18";
                    Assert.Empty(Ok(dialog));
                    // A metering device keeps its name and limits at other objects. 14 and 18
                    // still go out as 140 and 180.
                    Assert.Equal(new[] { "Server", "140", "180" }, new[] { "9", "10", "11" }.Select(c => agent.Get("1.3.6.1.4.1.17420.2.2." + c + ".2")));
                }
            });
        }

        // The SET community is communitytype's ("private" when there is no row); the device
        // ignores a SET with "public", and a threshold that is not a number is never sent.
        [Fact]
        public void EditPduTakesItsCommunityFromTheDatabaseAndRefusesWhatTheDeviceOrTheDialogRefuse()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.0.22,127.0.0.23");
                Community("127.0.0.23", "public");
                using (var agent = new Agent("127.0.0.22", "outlet"))
                using (var agent2 = new Agent("127.0.0.23", "outlet"))
                {
                    var main = Admin();
                    // Opens the edit dialog for the given device's first outlet and enters a
                    // warning limit of 7.
                    Func<int, deviceeditpdu> open = device =>
                    {
                        Select(main, "rack1", device, 0);
                        Click(main, "editPDUConfigToolStripMenuItem");
                        var dialog = Opened<deviceeditpdu>();
                        Support.Get<TextBox>(dialog, "textBox3").Text = "7";
                        return dialog;
                    };
                    var noRow = open(0);
                    // label7 shows the community the Set will use, which is 'private' when no row
                    // exists.
                    Assert.Equal("private", Support.Get<Label>(noRow, "label7").Text);
                    Assert.Empty(Ok(noRow));
                    // 7 reaches the agent as 70.
                    Assert.Equal("70", agent.Get("1.3.6.1.4.1.17420.1.2.9.1.15.0"));

                    var publicRow = open(1);
                    Assert.Equal("public", Support.Get<Label>(publicRow, "label7").Text);
                    // The agent ignores a Set sent with 'public', so the request fails and the
                    // message carries the exception text. The limit keeps the 80 it held.
                    Assert.StartsWith("Request failed with exception: ", Ok(publicRow).Single());
                    Assert.Equal("80", agent2.Get("1.3.6.1.4.1.17420.1.2.9.1.15.0"));
                    // The failed dialog stays open and is closed here so the next open finds only
                    // one.
                    publicRow.Close();

                    var notNumber = open(0);
                    // An empty warning limit is refused before any request is sent, so the agent
                    // still holds the 70 written above.
                    Support.Get<TextBox>(notNumber, "textBox3").Text = "";
                    Assert.Equal(new[] { "Please enter the warning and overload current as numbers." }, Ok(notNumber));
                    Assert.Equal("70", agent.Get("1.3.6.1.4.1.17420.1.2.9.1.15.0"));
                    notNumber.Close();

                    // A limit in tenths that is not whole amps is shown and written back unchanged.
                    agent.Set("1.3.6.1.4.1.17420.1.2.9.1.16.0", new Integer32(125));
                    var tenths = open(0);
                    Assert.Equal("12.5", Support.Get<TextBox>(tenths, "textBox4").Text);
                    Support.Get<TextBox>(tenths, "textBox3").Text = "7.5";
                    Assert.Empty(Ok(tenths));
                    // 7.5 goes out as 75 and the untouched 12.5 as 125, so the fraction survives
                    // the round trip in both fields.
                    Assert.Equal(new[] { "75", "125" }, new[] { ".15.0", ".16.0" }.Select(c => agent.Get("1.3.6.1.4.1.17420.1.2.9.1" + c)));
                }
            });
        }

        [Fact]
        public void UserWindowRefusesDeviceJobsWithoutPermissionAndGroupJobsToEveryUser()
        {
            Support.Run(() =>
            {
                Database();
                // Permission '0': each of the four device jobs is refused with the same message.
                var user = User("0");
                foreach (string item in new[] { "addDeviceToolStripMenuItem", "editDeviceToolStripMenuItem", "removeSelectDeviceToolStripMenuItem", "editPDUConfigToolStripMenuItem" })
                    Assert.Equal(new[] { NoPermission }, Click(user, item));
                var allowed = User("1");
                // The group jobs are refused for both users, whatever their permission.
                foreach (var main in new Form[] { user, allowed })
                {
                    Assert.Equal(new[] { "Only admin can add group" }, Click(main, "addDeviceGroupToolStripMenuItem"));
                    Assert.Equal(new[] { "Only admin can edit group" }, Click(main, "editGroupToolStripMenuItem"));
                    Assert.Equal(new[] { "Only admin can remove group" }, Click(main, "removeDeviceGroupToolStripMenuItem"));
                }
                // Permission '1' opens the add dialog without a message. It is closed so no window
                // remains open.
                Assert.Empty(Click(allowed, "addDeviceToolStripMenuItem"));
                Opened<deviceadddevice>().Close();
            });
        }

        // Form3 shows deviceeditpdu modally: the tree reloads and the timers come back when it closes.
        // The device is shown by its name; both jobs take its address.
        [Fact]
        public void UserWithPermissionEditsAPduAndRemovesItsDeviceAndTheTreeReloadsAfterwards()
        {
            Support.Run(() =>
            {
                Database();
                Group("rack1", "127.0.0.24");
                // 127.0.0.29 does not answer: the tree shows its address.
                Group("rack2", "127.0.0.29");
                Community("127.0.0.24", "private");
                using (var agent = new Agent("127.0.0.24", "outlet"))
                {
                    agent.Set("1.3.6.1.2.1.1.5.0", new OctetString("pdu-24"));
                    var user = User("1");
                    Select(user, "rack1", 0, 0);
                    // PerformClick does not return while the modal dialog is open, so the dialog
                    // is filled and submitted from inside the predicate handed to Watch.
                    var texts = Support.Watch(() => Support.Get<ToolStripMenuItem>(user, "editPDUConfigToolStripMenuItem").PerformClick(), DialogResult.OK, w =>
                    {
                        Support.Get<TextBox>(w, "textBox2").Text = "Router";
                        Support.Get<Button>(w, "button1").PerformClick();
                        return false;
                    });
                    Assert.Empty(texts);
                    // Outlet node 0 is the first outlet, and its name on the agent is now Router.
                    Assert.Equal("Router", agent.Get("1.3.6.1.4.1.17420.1.2.9.1.20.0"));
                    Assert.Equal("Router", Node(user, "rack1").Nodes[0].Nodes[0].Text);
                    Assert.True(Timers(user));

                    Select(user, "rack1", 0);
                    // The confirmation names the device by its node text, while the row loses its
                    // address.
                    Assert.Equal(new[] { "Do you really wnat to delete :pdu-24" }, Click(user, "removeSelectDeviceToolStripMenuItem", DialogResult.Yes));
                    Assert.Equal("", Support.Rows("SELECT devicename FROM userinfo WHERE groupname='rack1'").Single()[0]);
                    Assert.Empty(Children(user, "rack1"));

                    // Edit Device hands the dialog the label of a device that does not answer; closing it
                    // rebuilds the tree, which first ends every mail thread of the status round.
                    Select(user, "rack2", 0);
                    Click(user, "editToolStripMenuItem");
                    var dialog = Opened<deviceeditdevice>();
                    Assert.Equal("127.0.0.29", Support.Get<Label>(dialog, "lbHostname").Text);
                    Support.Call(user, "timer2_Tick", user, EventArgs.Empty);
                    var mail = Support.Get<List<System.Threading.Thread>>(user, "statusthreads").ToList();
                    Assert.NotEmpty(mail);
                    Support.Watch(() => dialog.Close());
                    // Closing the dialog rebuilt the tree, and every thread in the copy must have
                    // ended by then.
                    Assert.DoesNotContain(mail, t => t.IsAlive);
                    Assert.Equal(new[] { "127.0.0.29" }, Children(user, "rack2"));
                }
            });
        }
    }
}
