/*
 * Tests that drive the admin window (form1) and the user window (Form3) through the login form.
 * They fill the database with group totals, device readings, outlet loads and events, then select
 * tree nodes, tabs, page sizes and paging buttons. Each test compares a grid's Time column with a
 * slice of the shared Times table. Open shows the login, writes the rows, clicks login and runs
 * the test body on the window that opens, rethrowing any failure once the login has closed. The
 * action helpers go through Do, which fails if a message box appears, and Span and Twice build
 * expected columns from stamp indexes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each fact passes its own rows to Open, and every expected time is taken from Times by index,
    /// so rows and expectations always share the same stamps.
    /// </summary>
    public class HistoryTests
    {
        // 25 stamps 3 days and 1 hour apart, as the service writes them: 2023/01/20 08:00:00,
        // 2023/01/23 09:00:00, ... 2023/02/01 12:00:00 (4) ... 2023/02/28 21:00:00 (13) ... 2023/04/03.
        static readonly string[] Times = Enumerable.Range(0, 25)
            .Select(i => new DateTime(2023, 1, 20, 8, 0, 0).AddHours(73 * i).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// Builds a userinfo row for a group owned by admin, always with id '2'. devices is a
        /// comma-separated list of device IPs and is empty for a group without devices.
        /// </summary>
        static string Group(string name, string devices)
        {
            // Values are pasted into the SQL text as they are, so a name or device list must not
            // contain a single quote.
            return "INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','" + name + "','" + devices + "','1','1')";
        }

        /// <summary>
        /// Builds a groupinfo total for a group at stamp i, with current i followed by ".5": i = 3
        /// gives '3.5', so each row's current also identifies its stamp.
        /// </summary>
        static string Total(string group, int i)
        {
            return "INSERT INTO groupinfo(groupname,grouptime,curent) VALUES ('" + group + "','" + Times[i] + "','" + i + ".5')";
        }

        /// <summary>
        /// Builds a device reading with both date and time set to stamp i, current i.5 and fixed
        /// values such as voltage '230', which one test reads back from column 2.
        /// </summary>
        static string Reading(string ip, int i)
        {
            return "INSERT INTO pduinfo(ip,pdudate,pdutime,pducurrent,pduv,pdufreq,pdupf,pdutemp,pduhumidity) VALUES ('"
                + ip + "','" + Times[i] + "','" + Times[i] + "','" + i + ".5','230','50','0.9','25','40')";
        }

        /// <summary>
        /// Builds an outlet load row for a device at stamp i, with curent and pdua both set to i.5.
        /// name is the outlet name the tree shows under the device.
        /// </summary>
        static string Load(string ip, string name, int i)
        {
            return "INSERT INTO pduinfo2(ip,pduname,pdutime,curent,pdukw,pdukwh,pduv,pdua,pdupf) VALUES ('"
                + ip + "','" + name + "','" + Times[i] + "','" + i + ".5','0.2','12','230','" + i + ".5','0.9')";
        }

        /// <summary>
        /// The ip alternates between two devices by the parity of i, and the text "event i"
        /// identifies the row, so "event 24" is the newest.
        /// </summary>
        static string Event(int i)
        {
            return "INSERT INTO events(hostnanme,eventtime,ip,pdu,event,curent) VALUES ('N/A','" + Times[i] + "','127.0.0.4" + (i % 2) + "','','event " + i + "','')";
        }

        // Groups A and B with a total at every stamp, written in time order as the service does.
        static IEnumerable<string> Totals()
        {
            // Rows are interleaved A, B at each stamp, so a view of all groups sees every stamp
            // twice, which is what Twice expects.
            return Enumerable.Range(0, 25).SelectMany(i => new[] { Total("A", i), Total("B", i) });
        }

        // The login window creates the database; rows are written, then user logs in and body runs
        // on the window the login opens. timer2 is stopped; the tests tick it themselves.
        static void Open<T>(string user, IEnumerable<string> rows, Action<T> body) where T : Form
        {
            // The login window is shown before any row is written, because showing it is what
            // creates the database the rows go into.
            var window = new login();
            window.Show();
            // Only a non-admin user needs a row of its own. It gets id '3' and password "pw",
            // which the login below then types.
            if (user != "admin")
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('3','" + user + "','pw','','','0','1')");
            // Rows are written after the user row and before the login click, so the window that
            // opens loads them at once.
            foreach (string sql in rows)
                Support.Sql(sql);
            // The login fields take the user name and the matching password; admin uses its own
            // fixed password.
            Support.Get<TextBox>(window, "textBox1").Text = user;
            Support.Get<TextBox>(window, "textBox2").Text = user == "admin" ? "1234" : "pw";
            // The body runs inside the watcher callback, so its failure is kept here and rethrown
            // only after the login window is closed.
            Exception error = null;
            bool ran = false;
            // The login click runs under Support.Watch, with DialogResult.OK and a callback that
            // is offered the windows that appear.
            Support.Watch(() => Support.Call(window, "button1_Click", window, EventArgs.Empty), DialogResult.OK, w =>
            {
                // Only the first window of type T is handled. ran keeps the body from running
                // twice if the callback is offered windows again.
                if (ran || !(w is T))
                    return false;
                ran = true;
                try
                {
                    // timer2 is stopped before the body so the status poll never runs between
                    // steps; tests call Tick when they want a poll.
                    Support.Get<Timer>(w, "timer2").Enabled = false;
                    body((T)w);
                }
                catch (Exception e)
                {
                    // Any failure, including a failed assertion, is caught so the callback still
                    // returns true and the watcher finishes normally.
                    error = e;
                }
                return true;
            });
            // The login window is closed in every case before the outcome is checked.
            window.Close();
            // Fails with the window type's name when the login opened no window of type T, for
            // example a wrong password or the wrong window for the user.
            Assert.True(ran, "the login opened no " + typeof(T).Name);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        // A user's action on the window, which must not raise a message box.
        static void Do(Action action)
        {
            // Support.Watch returns the texts of the message boxes the action raised, as the
            // missing-file test shows, so an empty result means none appeared.
            Assert.Empty(Support.Watch(action));
        }

        /// <summary>
        /// Walks the tree from its roots by node text, one path element per level. First throws
        /// when a text is missing, so a wrong path fails the test.
        /// </summary>
        static void Select(Form f, params string[] path)
        {
            TreeNodeCollection nodes = Support.Get<TreeView>(f, "treeView1").Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().First(n => n.Text == text);
                nodes = node.Nodes;
            }
            // Only the last node of the path is selected, and setting SelectedNode is what runs
            // the window's own selection handling.
            Do(() => Support.Get<TreeView>(f, "treeView1").SelectedNode = node);
        }

        /// <summary>
        /// Changing SelectedIndex runs the tab change handling; index 2 is the History tab and 3
        /// the Events tab in these tests.
        /// </summary>
        static void Tab(Form f, int index)
        {
            Do(() => Support.Get<TabControl>(f, "tabControl1").SelectedIndex = index);
        }

        /// <summary>
        /// Calls the button's Click handler by its name with the form as sender, without a real
        /// mouse click.
        /// </summary>
        static void Click(Form f, string button)
        {
            Do(() => Support.Call(f, button + "_Click", f, EventArgs.Empty));
        }

        /// <summary>
        /// Setting SelectedItem runs the combo's change handling only when the item differs from
        /// the current one, which is why some tests pick another size first.
        /// </summary>
        static void Choose(Form f, string combo, string item)
        {
            Do(() => Support.Get<ComboBox>(f, combo).SelectedItem = item);
        }

        static string[] Cells(Form f, string grid, int column)
        {
            // Returns one column's cell texts in row order. A null cell value throws here and
            // fails the test.
            return Support.Get<DataGridView>(f, grid).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToArray();
        }

        static string[] Headers(Form f, string grid)
        {
            // Each column is given as header text and width, for example "Time 170", so a test
            // checks both which layout the grid uses and its sizes.
            return Support.Get<DataGridView>(f, grid).Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText + " " + c.Width).ToArray();
        }

        // Stamps i..j in time order, or newest first.
        static string[] Span(int i, int j, bool newest = false)
        {
            // Both ends are inclusive: Span(4, 13) gives the ten stamps 4 to 13, and with newest
            // set it gives 13 down to 4.
            var span = Times.Skip(i).Take(j - i + 1);
            return (newest ? span.Reverse() : span).ToArray();
        }

        static string[] Twice(string[] times)
        {
            // Repeats each stamp in place: {t0, t1} becomes {t0, t0, t1, t1}, matching two groups
            // written at every stamp.
            return times.SelectMany(t => new[] { t, t }).ToArray();
        }

        // The page and page count labels and the Time column of the grid.
        static void AssertPage(Form f, string page, string count, string grid, int column, string[] times)
        {
            // The Events grid has its own page and page count labels, while every other grid
            // shares the History tab's.
            bool events = grid == "dataGridView5";
            // Both labels are joined as "page/count", so a failure shows, for example, "2/3"
            // against the actual pair.
            Assert.Equal(page + "/" + count, Support.Get<Label>(f, events ? "page2" : "page").Text + "/" + Support.Get<Label>(f, events ? "countoage2" : "countoage").Text);
            Assert.Equal(times, Cells(f, grid, column));
        }

        // bob has logged in once: his own row is active, with no group and no devices.
        const string Bob = "INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('4','bob','pw','','','1','1')";

        // The status poll of timer2, which must leave the selection as it is.
        static void Tick(Form f)
        {
            // Runs the timer2 handler once by hand, since Open stopped the timer.
            Do(() => Support.Call(f, "timer2_Tick", f, EventArgs.Empty));
        }

        /// <summary>
        /// The radio button that enables date ranges is chosen from the first picker's name:
        /// radioButton4 for the History pickers, radioButton6 for the Events ones.
        /// </summary>
        static void Range(Form f, string from, string to, string start, string end)
        {
            Support.Get<RadioButton>(f, from == "dateTimePicker5" ? "radioButton4" : "radioButton6").Checked = true;
            // Both dates are parsed at midnight; the search still takes in the whole last day, as
            // the range test below shows.
            Support.Get<DateTimePicker>(f, from).Value = DateTime.ParseExact(start, "yyyy/MM/dd", CultureInfo.InvariantCulture);
            Support.Get<DateTimePicker>(f, to).Value = DateTime.ParseExact(end, "yyyy/MM/dd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void HistoryTabShowsTheSelectedGroupDeviceOrLoad()
        {
            Support.Run(() =>
            {
                // Group A holds the first device and group B the second, so the tree shows each
                // device under one group.
                var rows = new List<string> { Group("A", "127.0.0.40"), Group("B", "127.0.0.41") };
                // Five totals: A at stamps 0 to 2 and B at 0 and 1. Group A therefore shows three
                // rows, stamp 2 first, and all groups show five rows.
                rows.AddRange(new[] { Total("A", 0), Total("B", 0), Total("A", 1), Total("B", 1), Total("A", 2) });
                // The first device has readings at stamps 3 and 4, so its view shows stamp 4 and
                // then stamp 3.
                rows.AddRange(new[] { Reading("127.0.0.40", 3), Reading("127.0.0.41", 3), Reading("127.0.0.40", 4) });
                // Load 2 has rows at stamps 5 and 6 on the first device, and Outlet 2 one row at
                // stamp 7 on the second.
                rows.AddRange(new[] { Load("127.0.0.40", "Load 1", 5), Load("127.0.0.40", "Load 2", 5), Load("127.0.0.40", "Load 2", 6), Load("127.0.0.41", "Outlet 2", 7) });
                // Both Agent scopes stay open for the whole window session and are disposed after
                // Open returns.
                using (new Agent("127.0.0.40", "metering"))
                using (new Agent("127.0.0.41", "outlet"))
                {
                    Open<form1>("admin", rows, f =>
                    {
                        Select(f, "A");
                        Tab(f, 2);
                        Assert.Equal("Hotname:         A", Support.Get<Label>(f, "label32").Text);
                        Assert.Equal(new[] { "Group Name 293", "Time 293", "Current 294" }, Headers(f, "dataGridView4"));
                        Assert.Equal(Span(0, 2, true), Cells(f, "dataGridView4", 1));
                        Assert.Equal(new[] { "A", "A", "A" }, Cells(f, "dataGridView4", 0));

                        Select(f, "All Device");
                        // Without a group the totals come in insert order, A, B, A, B, A, not
                        // grouped by name.
                        Assert.Equal(new[] { "A", "B", "A", "B", "A" }, Cells(f, "dataGridView4", 0));

                        Select(f, "All Device", "127.0.0.40");
                        Assert.Equal("Hotname:         127.0.0.40", Support.Get<Label>(f, "label32").Text);
                        Assert.Equal(new[] { "Date 170", "Current 120", "Voltage 150", "Freq. 140", "PF 100", "Temp. 100", "Humidity 100" }, Headers(f, "dataGridView4"));
                        Assert.Equal(new[] { Times[4], Times[3] }, Cells(f, "dataGridView4", 0));

                        // The same outlet is reached through group A, so the path names the group,
                        // the device and the outlet.
                        Select(f, "A", "127.0.0.40", "Load 2");
                        Assert.Equal(new[] { "Name 120", "Time 170", "Kw 150", "Kwh 140", "V 100", "A 100", "PF 100" }, Headers(f, "dataGridView4"));
                        Assert.Equal(new[] { Times[6], Times[5] }, Cells(f, "dataGridView4", 1));
                        Assert.Equal(new[] { "Load 2", "Load 2" }, Cells(f, "dataGridView4", 0));
                        // A page size pages the outlet's own rows, not its device's.
                        Choose(f, "comboBox2", "10");
                        Assert.Equal(new[] { "Name 120", "Time 170", "Kw 150", "Kwh 140", "V 100", "A 100", "PF 100" }, Headers(f, "dataGridView4"));
                        Assert.Equal(new[] { Times[6], Times[5] }, Cells(f, "dataGridView4", 1));
                        Assert.Equal(new[] { "Load 2", "Load 2" }, Cells(f, "dataGridView4", 0));

                        Select(f, "All Device", "127.0.0.41", "Outlet 2");
                        Assert.Equal(new[] { "Name 293", "Time 293", "Current 294" }, Headers(f, "dataGridView4"));
                        // All cells of the single row are joined with '|', so one comparison
                        // covers name, time and current 7.5.
                        Assert.Equal(new[] { "Outlet 2|" + Times[7] + "|7.5" }, Support.Get<DataGridView>(f, "dataGridView4").Rows.Cast<DataGridViewRow>()
                            .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()))));
                    });
                }
            });
        }

        [Fact]
        public void GroupHistoryPagesForwardAndBackAndStopsAtTheEnds()
        {
            Support.Run(() =>
            {
                // Each group has a total at all 25 stamps, so a page size of 10 gives pages of 10,
                // 10 and 5 rows.
                Open<form1>("admin", new[] { Group("A", ""), Group("B", "") }.Concat(Totals()), f =>
                {
                    Select(f, "A");
                    Tab(f, 2);
                    // The page count comes from what the search (button12) finds.
                    Range(f, "dateTimePicker5", "dateTimePicker6", "2023/01/01", "2023/12/31");
                    Choose(f, "comboBox2", "10");
                    // On a group, a paged view lists the oldest stamps first: page 1 holds stamps
                    // 0 to 9.
                    AssertPage(f, "1", "3", "dataGridView4", 1, Span(0, 9));
                    // The next page goes on with the group's rows only.
                    Click(f, "button8");
                    AssertPage(f, "2", "3", "dataGridView4", 1, Span(10, 19));
                    Assert.Equal(Enumerable.Repeat("A", 10), Cells(f, "dataGridView4", 0));
                    Click(f, "button8");
                    AssertPage(f, "3", "3", "dataGridView4", 1, Span(20, 24));
                    // Next on the last page leaves both the page and its rows as they are.
                    Click(f, "button8");
                    AssertPage(f, "3", "3", "dataGridView4", 1, Span(20, 24));
                    Click(f, "button9");
                    AssertPage(f, "2", "3", "dataGridView4", 1, Span(10, 19));
                    Click(f, "button9");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Span(0, 9));
                    // Previous on the first page leaves page 1 as it is.
                    Click(f, "button9");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Span(0, 9));
                    Choose(f, "comboBox2", "ALL");
                    // With ALL there is a single page, and its rows are newest first.
                    AssertPage(f, "1", "1", "dataGridView4", 1, Span(0, 24, true));

                    Select(f, "All Device");
                    // All groups give 50 rows, so a page size of 20 gives pages of 20, 20 and 10
                    // rows, each stamp appearing twice.
                    Choose(f, "comboBox2", "20");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Twice(Span(0, 9)));
                    Click(f, "button8");
                    Click(f, "button8");
                    AssertPage(f, "3", "3", "dataGridView4", 1, Twice(Span(20, 24)));
                    Click(f, "button9");
                    AssertPage(f, "2", "3", "dataGridView4", 1, Twice(Span(10, 19)));
                    Click(f, "button9");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Twice(Span(0, 9)));
                });
            });
        }

        [Fact]
        public void DevicePagesHoldOnlyThatDeviceInTheHistoryColumns()
        {
            Support.Run(() =>
            {
                var rows = new List<string> { Group("A", "127.0.0.40") };
                // Readings of a second device that is in no group are interleaved with the first
                // device's, so a page holding only the first device's stamps shows the filter
                // works.
                rows.AddRange(Enumerable.Range(0, 25).SelectMany(i => new[] { Reading("127.0.0.40", i), Reading("127.0.0.49", i) }));
                // Two outlets have a load at every stamp, so each outlet alone has 25 rows and
                // three pages of 10.
                rows.AddRange(Enumerable.Range(0, 25).SelectMany(i => new[] { Load("127.0.0.40", "Load 1", i), Load("127.0.0.40", "Load 2", i) }));
                using (new Agent("127.0.0.40", "metering"))
                {
                    Open<form1>("admin", rows, f =>
                    {
                        Select(f, "A", "127.0.0.40");
                        Tab(f, 2);
                        Range(f, "dateTimePicker5", "dateTimePicker6", "2023/01/01", "2023/12/31");
                        Choose(f, "comboBox2", "10");
                        AssertPage(f, "1", "3", "dataGridView4", 0, Span(0, 9));
                        Click(f, "button8");
                        AssertPage(f, "2", "3", "dataGridView4", 0, Span(10, 19));
                        Click(f, "button8");
                        // Next to page 3, then previous, must land on page 2 with the same rows as
                        // before.
                        Click(f, "button9");
                        AssertPage(f, "2", "3", "dataGridView4", 0, Span(10, 19));
                        Click(f, "button9");
                        AssertPage(f, "1", "3", "dataGridView4", 0, Span(0, 9));
                        Assert.Equal("Date Current Voltage Freq. PF Temp. Humidity",
                            string.Join(" ", Support.Get<DataGridView>(f, "dataGridView4").Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)));
                        // Column 2 is voltage, fixed at 230 in every reading.
                        Assert.Equal(Enumerable.Repeat("230", 10), Cells(f, "dataGridView4", 2));

                        // An outlet's next page holds that outlet's loads, newest first.
                        Select(f, "A", "127.0.0.40", "Load 1");
                        // The size was already 10, so another size is picked first to make
                        // choosing 10 a real change.
                        Choose(f, "comboBox2", "20");
                        Choose(f, "comboBox2", "10");
                        Click(f, "button8");
                        // Outlet pages are newest first: page 1 holds stamps 24 to 15 and page 2
                        // holds 14 to 5.
                        AssertPage(f, "2", "3", "dataGridView4", 1, Span(5, 14, true));
                        Assert.Equal(Enumerable.Repeat("Load 1", 10), Cells(f, "dataGridView4", 0));
                        Assert.Equal(new[] { "Name 120", "Time 170", "Kw 150", "Kwh 140", "V 100", "A 100", "PF 100" }, Headers(f, "dataGridView4"));
                    });
                }
            });
        }

        // A metering PDU at 127.0.104.1 and an outlet PDU at 127.0.104.2: back from page 3, an outlet's page holds
        // its own loads, newest first, under its first page's headers, in the admin and the user window.
        [Fact]
        public void PreviousPageOfAnOutletHoldsItsLoads()
        {
            // One group lists both devices, comma-separated, so both appear under it in the tree.
            var rows = new List<string> { Group("A", "127.0.104.1,127.0.104.2") };
            rows.AddRange(Enumerable.Range(0, 25).SelectMany(i => new[] { Load("127.0.104.1", "Load 1", i), Load("127.0.104.1", "Load 2", i), Load("127.0.104.2", "Outlet 1", i) }));
            Action<Form, string, string[]> back = (f, outlet, headers) =>
            {
                Select(f, "A", outlet == "Load 1" ? "127.0.104.1" : "127.0.104.2", outlet);
                Tab(f, 2);
                Range(f, "dateTimePicker5", "dateTimePicker6", "2023/01/01", "2023/12/31");
                Choose(f, "comboBox2", "10");
                // Writing the page label puts the window on page 3 directly, so previous is the
                // first paging step taken on this outlet.
                Support.Get<Label>(f, "page").Text = "3";
                Click(f, "button9");
                AssertPage(f, "2", "3", "dataGridView4", 1, Span(5, 14, true));
                Assert.Equal(Enumerable.Repeat(outlet, 10), Cells(f, "dataGridView4", 0));
                Assert.Equal(headers, Headers(f, "dataGridView4"));
                Click(f, "button9");
                // Page 1 holds the newest ten loads, stamps 24 down to 15.
                AssertPage(f, "1", "3", "dataGridView4", 1, Span(15, 24, true));
            };
            using (new Agent("127.0.104.1", "metering"))
            using (new Agent("127.0.104.2", "outlet"))
            {
                // Each window gets its own Support.Run and login, while both Agent scopes span the
                // two runs.
                Support.Run(() => Open<form1>("admin", rows, f => back(f, "Load 1", new[] { "Name 120", "Time 170", "Kw 150", "Kwh 140", "V 100", "A 100", "PF 100" })));
                Support.Run(() => Open<Form3>("bob", rows, f => back(f, "Outlet 1", new[] { "Name 293", "Time 293", "Current 294" })));
            }
        }

        [Fact]
        public void SearchFindsTheRowsOfAMonthOrOfADateRange()
        {
            Support.Run(() =>
            {
                Open<form1>("admin", new[] { Group("A", ""), Group("B", ""), Bob }.Concat(Totals()), f =>
                {
                    Select(f, "A");
                    Tab(f, 2);
                    // A status poll before the search must leave the group selected.
                    Tick(f);
                    Support.Get<RadioButton>(f, "radioButton5").Checked = true;
                    Support.Get<DateTimePicker>(f, "dateTimePicker7").Value = new DateTime(2023, 2, 15);
                    // The query matches the month alone, and the picker shows no more.
                    Assert.Equal("02", Support.Get<DateTimePicker>(f, "dateTimePicker7").Text);
                    Click(f, "button12");
                    // Only group A's totals in the picked month are found, stamps 13 down to 4,
                    // newest first.
                    Assert.Equal(Span(4, 13, true), Cells(f, "dataGridView4", 1));
                    Assert.Equal(Enumerable.Repeat("A", 10), Cells(f, "dataGridView4", 0));
                    // From the first picked day to the end of the last: 2023/02/04 13:00 (5) lies the day before.
                    Range(f, "dateTimePicker5", "dateTimePicker6", "2023/02/05", "2023/02/10");
                    Click(f, "button12");
                    // Only stamps 6 and 7 fall in the range; stamp 8 lies three days after stamp 7
                    // and so after the last picked day.
                    Assert.Equal(Span(6, 7, true), Cells(f, "dataGridView4", 1));

                    Select(f, "All Device");
                    // The same range over all groups finds both groups' totals at each stamp.
                    Click(f, "button12");
                    Assert.Equal(Twice(Span(6, 7, true)), Cells(f, "dataGridView4", 1));
                });
            });
        }

        [Fact]
        public void EventsTabListsNewestFirstPagesAndSearches()
        {
            Support.Run(() =>
            {
                // The previous-page button needs a device in the groups the window loaded. A second
                // local settings row must not load or move a page twice.
                const string Local = "INSERT INTO databaseinfo(servername,server,databasename,userid,psw,statu) VALUES ('','','','','','0')";
                // Group A lists a device, and 25 events are written, one at each stamp.
                Open<form1>("admin", new[] { Group("A", "127.0.0.49"), Bob, Local }.Concat(Enumerable.Range(0, 25).Select(Event)), f =>
                {
                    Tab(f, 3);
                    Tick(f);
                    Assert.Equal(new[] { "Time 220", "IP 160", "PDU 100", "Evevt 430" }, Headers(f, "dataGridView5"));
                    // Before any range is set, the Events tab lists all events, newest first.
                    Assert.Equal(Span(0, 24, true), Cells(f, "dataGridView5", 0));
                    Assert.Equal("event 24", Cells(f, "dataGridView5", 3)[0]);

                    Range(f, "dateTimePicker8", "dateTimePicker9", "2023/01/01", "2023/12/31");
                    Choose(f, "comboBox3", "10");
                    // Event pages are newest first: page 1 holds stamps 24 to 15, page 2 14 to 5
                    // and page 3 the last five, 4 to 0.
                    AssertPage(f, "1", "3", "dataGridView5", 0, Span(15, 24, true));
                    Click(f, "button14");
                    AssertPage(f, "2", "3", "dataGridView5", 0, Span(5, 14, true));
                    Click(f, "button14");
                    // A third next click from page 2 stops at page 3.
                    Click(f, "button14");
                    AssertPage(f, "3", "3", "dataGridView5", 0, Span(0, 4, true));
                    Click(f, "button15");
                    AssertPage(f, "2", "3", "dataGridView5", 0, Span(5, 14, true));
                    Click(f, "button15");
                    Click(f, "button15");
                    AssertPage(f, "1", "3", "dataGridView5", 0, Span(15, 24, true));

                    // The search lists whole events rows (eventtime is their second column).
                    Support.Get<RadioButton>(f, "radioButton7").Checked = true;
                    Support.Get<DateTimePicker>(f, "dateTimePicker10").Value = new DateTime(2023, 2, 15);
                    Assert.Equal("02", Support.Get<DateTimePicker>(f, "dateTimePicker10").Text);
                    Click(f, "button11");
                    // The search grid's time is in column 1, because it shows whole events rows.
                    Assert.Equal(Span(4, 13, true), Cells(f, "dataGridView5", 1));
                    Range(f, "dateTimePicker8", "dateTimePicker9", "2023/02/05", "2023/02/10");
                    Click(f, "button11");
                    Assert.Equal(Span(6, 7, true), Cells(f, "dataGridView5", 1));

                    // As in Access, a page's TOP keeps the events that tie with its last one: with three at
                    // stamp 15, page 1 holds all three and page 2 starts after them.
                    Support.Sql(Event(15));
                    // Together with the call above, this gives three events at stamp 15, written
                    // while the window is open.
                    Support.Sql(Event(15));
                    Range(f, "dateTimePicker8", "dateTimePicker9", "2023/01/01", "2023/12/31");
                    // Choosing ALL and then 10 makes the size a real change, so the pages are
                    // built again with the new rows.
                    Choose(f, "comboBox3", "ALL");
                    Choose(f, "comboBox3", "10");
                    // Page 1 holds twelve rows: stamps 24 to 15 and the two extra events that tie
                    // with stamp 15. The 27 rows still make three pages.
                    AssertPage(f, "1", "3", "dataGridView5", 0, Span(15, 24, true).Concat(new[] { Times[15], Times[15] }).ToArray());
                    Click(f, "button14");
                    AssertPage(f, "2", "3", "dataGridView5", 0, Span(5, 14, true));
                });
            });
        }

        // An outlet PDU at 127.0.103.1: the user window's next page holds that outlet's loads, newest first.
        [Fact]
        public void UserWindowPagesAnOutletsLoads()
        {
            Support.Run(() =>
            {
                var rows = new List<string> { Group("A", "127.0.103.1") };
                // Two outlets on one outlet device have a load at every stamp, and the test pages
                // only Outlet 1.
                rows.AddRange(Enumerable.Range(0, 25).SelectMany(i => new[] { Load("127.0.103.1", "Outlet 1", i), Load("127.0.103.1", "Outlet 2", i) }));
                using (new Agent("127.0.103.1", "outlet"))
                {
                    Open<Form3>("bob", rows, f =>
                    {
                        Select(f, "A", "127.0.103.1", "Outlet 1");
                        Tab(f, 2);
                        Range(f, "dateTimePicker5", "dateTimePicker6", "2023/01/01", "2023/12/31");
                        Choose(f, "comboBox2", "10");
                        // The user window's next page holds stamps 14 to 5 of Outlet 1, under its
                        // three-column headers.
                        Click(f, "button8");
                        AssertPage(f, "2", "3", "dataGridView4", 1, Span(5, 14, true));
                        Assert.Equal(Enumerable.Repeat("Outlet 1", 10), Cells(f, "dataGridView4", 0));
                        Assert.Equal(new[] { "Name 293", "Time 293", "Current 294" }, Headers(f, "dataGridView4"));
                    });
                }
            });
        }

        // C:\pdu.mdb gone while a window is open: the History and Events tabs, their searches and
        // Change Device Name report it, and the rebuild starts the timers again.
        static void WithoutTheFile(Form f)
        {
            Select(f, "A");
            Tab(f, 2);
            // The database file sits in a C folder under Support.Drive, which the window sees as
            // the path in the expected message.
            string file = System.IO.Path.Combine(Support.Drive, "C", "pdu.mdb");
            System.IO.File.Move(file, file + ".away");
            var tabs = Support.Get<TabControl>(f, "tabControl1");
            // Leaving and re-entering the History tab and running both searches must each raise
            // exactly one message naming the missing file.
            foreach (Action action in new Action[] { () => tabs.SelectedIndex = 3, () => tabs.SelectedIndex = 2,
                () => Support.Call(f, "button12_Click", f, EventArgs.Empty), () => Support.Call(f, "button11_Click", f, EventArgs.Empty) })
                Assert.Equal(new[] { "Could not find file 'C:\\pdu.mdb'." }, Support.Watch(action));
            // Change Device Name may raise more than one message, so only the first is checked.
            Assert.Equal("Could not find file 'C:\\pdu.mdb'.", Support.Watch(() => Support.Call(f, "changeDeviceNameToolStripMenuItem_Click", f, EventArgs.Empty))[0]);
            // After the errors both timers run again, as the rebuild starts them.
            Assert.True(Support.Get<Timer>(f, "timer1").Enabled && Support.Get<Timer>(f, "timer2").Enabled);
            // timer2 is stopped again and the file moved back, so no poll runs while the file is
            // restored and the window closes with its database in place.
            Support.Get<Timer>(f, "timer2").Enabled = false;
            System.IO.File.Move(file + ".away", file);
        }

        /// <summary>
        /// The same missing-file steps run in the admin window and in the user window.
        /// </summary>
        [Theory]
        [InlineData("admin")]
        [InlineData("bob")]
        public void AMissingDatabaseFileIsReportedByTheHistoryAndEventsHandlers(string user)
        {
            Support.Run(() =>
            {
                if (user == "admin")
                    Open<form1>(user, new[] { Group("A", "") }, WithoutTheFile);
                else
                    Open<Form3>(user, new[] { Group("A", "") }, WithoutTheFile);
            });
        }

        [Fact]
        public void UserWindowPagesGroupTotalsAndEvents()
        {
            Support.Run(() =>
            {
                // Group B lists a device, and every stamp has a total for both groups and one
                // event.
                var rows = new List<string> { Group("A", ""), Group("B", "127.0.0.49") };
                rows.AddRange(Totals());
                rows.AddRange(Enumerable.Range(0, 25).Select(Event));
                Open<Form3>("bob", rows, f =>
                {
                    Select(f, "A");
                    Tab(f, 2);
                    // Before a range is set, group A shows all 25 totals, newest first.
                    Assert.Equal(Span(0, 24, true), Cells(f, "dataGridView4", 1));
                    Range(f, "dateTimePicker5", "dateTimePicker6", "2023/02/05", "2023/02/10");
                    Click(f, "button12");
                    Assert.Equal(Span(6, 7, true), Cells(f, "dataGridView4", 1));
                    // A new page size runs the search first and pages what it finds.
                    Range(f, "dateTimePicker5", "dateTimePicker6", "2023/01/01", "2023/12/31");
                    Choose(f, "comboBox2", "ALL");
                    // With ALL the found rows form one page, newest first, while sized pages below
                    // list the oldest stamps first.
                    AssertPage(f, "1", "1", "dataGridView4", 1, Span(0, 24, true));
                    Choose(f, "comboBox2", "10");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Span(0, 9));
                    Click(f, "button8");
                    AssertPage(f, "2", "3", "dataGridView4", 1, Span(10, 19));
                    Click(f, "button8");
                    Click(f, "button9");
                    AssertPage(f, "2", "3", "dataGridView4", 1, Span(10, 19));
                    Click(f, "button9");
                    AssertPage(f, "1", "3", "dataGridView4", 1, Span(0, 9));

                    // The Events tab of the user window shows all 25 events, newest first, before
                    // any range is set.
                    Tab(f, 3);
                    Assert.Equal(Span(0, 24, true), Cells(f, "dataGridView5", 0));
                    Range(f, "dateTimePicker8", "dateTimePicker9", "2023/02/05", "2023/02/10");
                    Click(f, "button11");
                    Assert.Equal(Span(6, 7, true), Cells(f, "dataGridView5", 1));
                    Range(f, "dateTimePicker8", "dateTimePicker9", "2023/01/01", "2023/12/31");
                    Choose(f, "comboBox3", "ALL");
                    AssertPage(f, "1", "1", "dataGridView5", 0, Span(0, 24, true));
                    Choose(f, "comboBox3", "10");
                    // Event pages are newest first here too: page 1 holds stamps 24 to 15.
                    AssertPage(f, "1", "3", "dataGridView5", 0, Span(15, 24, true));
                    Click(f, "button14");
                    Click(f, "button14");
                    // Two next clicks reach page 3, which holds the five oldest events, stamps 4
                    // to 0.
                    AssertPage(f, "3", "3", "dataGridView5", 0, Span(0, 4, true));
                    Click(f, "button15");
                    AssertPage(f, "2", "3", "dataGridView5", 0, Span(5, 14, true));
                    Click(f, "button15");
                    AssertPage(f, "1", "3", "dataGridView5", 0, Span(15, 24, true));
                });
            });
        }
    }
}
