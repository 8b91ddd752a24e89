/*
 * Drives the Data menu's export and removal dialogs as a user would. Each test prepares the
 * database through login, opens one dialog from a main window's menu handler, seeds pduinfo,
 * pduinfo2, events or groupinfo with raw SQL, then sets the dialog's controls and clicks its
 * button. Afterwards it checks three things: the message texts the click raised, the CSV lines
 * written, and the rows left in the table. The dialog is found by comparing Application.OpenForms
 * before and after the handler runs, so each test closes its own dialog before it ends. Everything
 * runs inside Support.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // The Data menu's exports (issue 8) and removals (issue 9), opened through the main windows' menu handlers.
    public class DataMenuTests
    {
        /// <summary>
        /// These are the range ends Choose hands to the pickers. The seeded stamps sit on both
        /// sides of them: 23:59:59 on the day before the start, midnight on the day after the end,
        /// and the two edges in between. Together they show that the start day counts from midnight
        /// and the end day runs through 23:59:59.
        /// </summary>
        static readonly DateTime March5 = new DateTime(2024, 3, 5), March6 = new DateTime(2024, 3, 6);

        // The database as the first start creates it, and a main window (not shown) whose menu opens the dialogs.
        static T Window<T>() where T : Form, new()
        {
            // Load runs inside Watch, so any message box it raises is answered. The main window is
            // created only afterwards and is returned unshown, so its own Load never runs in these
            // tests.
            Support.Watch(() => { var w = new login(); w.Show(); w.Close(); });
            return new T();
        }

        // The dialog a menu handler shows.
        static Form Open(Form window, string handler)
        {
            // Snapshot of the forms open before the handler runs. Single below fails the test if
            // the handler opened no new form or more than one.
            var before = Application.OpenForms.Cast<Form>().ToList();
            // The handler is invoked by name with the window as sender, the way the menu item's
            // click would call it.
            Support.Call(window, handler, window, EventArgs.Empty);
            return Application.OpenForms.Cast<Form>().Except(before).Single();
        }

        // Device or group, and outlet where the dialog has one; exports take the range in pickers 2 and 3, removals in 1 and 2.
        static void Choose(Form dialog, string what, string outlet, DateTime from, DateTime to, string file = null)
        {
            // Text is set rather than SelectedItem. The per-outlet export test instead sets
            // SelectedItem, after which comboBox2 is expected to hold that device's outlets.
            Support.Get<ComboBox>(dialog, "comboBox1").Text = what;
            if (outlet != null)
                Support.Get<ComboBox>(dialog, "comboBox2").Text = outlet;
            // Only exports are called with a file. A null file is therefore what moves the range
            // to the removal dialogs' pickers.
            int first = file == null ? 1 : 2;
            Support.Get<DateTimePicker>(dialog, "dateTimePicker" + first).Value = from;
            Support.Get<DateTimePicker>(dialog, "dateTimePicker" + (first + 1)).Value = to;
            if (file != null)
                Support.Get<TextBox>(dialog, "textBox1").Text = file;
        }

        // Clicks the dialog's button, answering its message boxes; the messages it showed.
        static List<string> Click(Form dialog, DialogResult answer = DialogResult.OK)
        {
            // Removals pass Yes or No here to answer their confirmation box. Exports keep the
            // default OK for the count message they show.
            return Support.Watch(() => Support.Call(dialog, "button1_Click", dialog, EventArgs.Empty), answer);
        }

        static string Csv(string name)
        {
            // Every CSV path is a file name joined to Support.Drive. The unwritable case joins a
            // path whose folder the test never creates.
            return Path.Combine(Support.Drive, name);
        }

        // Rows as the service writes them.
        static void Power(string ip, string stamp)
        {
            // The same stamp goes into pdudate and pdutime. Values are concatenated into the SQL
            // text, so they must hold no single quote; only Event escapes its text.
            Support.Sql("INSERT INTO pduinfo (ip,pdudate,pdutime,pducurrent) VALUES ('" + ip + "','" + stamp + "','" + stamp + "','1.5')");
        }

        static void Outlet(string ip, string outlet, string stamp)
        {
            // One row per ip, outlet name (pduname) and time. The columns the insert leaves out
            // come back as empty CSV fields in the export.
            Support.Sql("INSERT INTO pduinfo2 (ip,pduname,pdutime,curent) VALUES ('" + ip + "','" + outlet + "','" + stamp + "','0.7')");
        }

        static void Event(string ip, string stamp, string text)
        {
            // No column list is given, so the six values follow the table's column order, which
            // the events export header shows: hostnanme, eventtime, ip, pdu, event, curent. Each
            // single quote is doubled so that a quote in the text does not end the SQL string.
            Support.Sql("INSERT INTO events VALUES ('N/A','" + stamp + "','" + ip + "','3','" + text.Replace("'", "''") + "','5.2')");
        }

        static void Group(string group, string stamp)
        {
            // Values are positional, as in Event: groupname, grouptime and curent, the same order
            // as the group export's header.
            Support.Sql("INSERT INTO groupinfo VALUES ('" + group + "','" + stamp + "','2.5')");
        }

        [Fact]
        public void DevicePowerInfoExportsTheDevicesRowsOfTheRange()
        {
            Support.Run(() =>
            {
                // The rows are seeded after the dialog is open; the export sees them when the
                // button is clicked.
                var dialog = Open(Window<Form3>(), "exportDevicePowerInfoToolStripMenuItem_Click");
                // Two stamps lie just outside the range and two on its edges. Only the edge rows
                // are exported, which gives the expected count of 2.
                foreach (string stamp in new[] { "2024/03/04 23:59:59", "2024/03/05 00:00:00", "2024/03/06 23:59:59", "2024/03/07 00:00:00" })
                    Power("127.0.0.2", stamp);
                // This row falls on a day inside the range but belongs to another device, so the
                // device filter must leave it out.
                Power("127.0.0.3", "2024/03/05 12:00:00");
                Choose(dialog, "127.0.0.2", null, March5, March6, Csv("power.csv"));
                Assert.Equal(new[] { "2 records exported to " + Csv("power.csv") }, Click(dialog));
                var lines = File.ReadAllLines(Csv("power.csv"));
                // Field 0 of each data line is ip and field 7 is pdudate, by this header's order.
                // The check below reads those two fields.
                Assert.Equal("ip,pduname,pdu,mac,description,groupname,allcurrent,pdudate,pdutime,pducurrent,pdukwh,pduv,pduva,pdupf,pdufreq,pdutemp,pduhumidity", lines[0]);
                Assert.Equal(new[] { "127.0.0.2 2024/03/05 00:00:00", "127.0.0.2 2024/03/06 23:59:59" },
                    lines.Skip(1).Select(l => l.Split(',')[0] + " " + l.Split(',')[7]));
                dialog.Close();
            });
        }

        [Fact]
        public void PerOutletDataLogExportsTheChosenOutletsRowsOfTheMonth()
        {
            Support.Run(() =>
            {
                var window = Window<form1>();
                Support.Sql("INSERT INTO userinfo VALUES ('2','u','','g1','127.0.0.2','1','1')");
                // These stamps are the last second of the month before, midnight on the first day,
                // the last second of the month, and midnight after it. Only the two inside the
                // month count.
                foreach (string stamp in new[] { "2024/02/29 23:59:59", "2024/03/01 00:00:00", "2024/03/31 23:59:59", "2024/04/01 00:00:00" })
                    Outlet("127.0.0.2", "o1", stamp);
                // Outlet o2 of the same device fills the outlet list but is filtered out of an o1
                // export. The other device's o1 row, though inside the month, shows that the
                // device filter still applies.
                Outlet("127.0.0.2", "o2", "2024/03/10 10:00:00");
                Outlet("127.0.0.3", "o1", "2024/03/10 10:00:00");
                var dialog = Open(window, "exportPerOutletDataLogToCSVToolStripMenuItem_Click");
                var outlets = Support.Get<ComboBox>(dialog, "comboBox2");
                Support.Get<ComboBox>(dialog, "comboBox1").SelectedItem = "127.0.0.2";
                // The items are sorted first, because the list's order is not part of what is
                // checked.
                Assert.Equal(new[] { "o1", "o2" }, outlets.Items.Cast<string>().OrderBy(s => s));
                outlets.SelectedItem = "o1";
                // radioButton1 makes the export cover a whole month. The picker is set to the 5th,
                // yet rows from the first through the last day of that month come out.
                Support.Get<RadioButton>(dialog, "radioButton1").Checked = true;
                Support.Get<DateTimePicker>(dialog, "dateTimePicker1").Value = March5;
                Support.Get<TextBox>(dialog, "textBox1").Text = Csv("outlet.csv");
                Assert.Equal(new[] { "2 records exported to " + Csv("outlet.csv") }, Click(dialog));
                // The five pduinfo2 columns the insert left empty show as empty fields, so each
                // data line ends in five commas after 0.7.
                Assert.Equal(new[] { "ip,pduname,pdutime,curent,pdukw,pdukwh,pduv,pdua,pdupf",
                    "127.0.0.2,o1,2024/03/01 00:00:00,0.7,,,,,", "127.0.0.2,o1,2024/03/31 23:59:59,0.7,,,,," },
                    File.ReadAllLines(Csv("outlet.csv")));
                dialog.Close();
            });
        }

        [Fact]
        public void EventsExportKeepsATextWithCommaAndQuotesInOneField()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<form1>(), "exportEventsToCSVToolStripMenuItem_Click");
                // This text holds both a comma and double quotes. The export must wrap the field
                // in quotes and double its inner quotes, so the line still parses as six fields.
                Event("127.0.0.2", "2024/03/05 10:00:00", "Outlet 3, \"rack A\" over load");
                Event("127.0.0.3", "2024/03/06 11:00:00", "Power off");
                // Midnight after the range end, so this row stays out of every export below.
                Event("127.0.0.2", "2024/03/07 00:00:00", "later");
                Choose(dialog, "127.0.0.2", null, March5, March6, Csv("events.csv"));
                Assert.Equal(new[] { "1 records exported to " + Csv("events.csv") }, Click(dialog));
                Assert.Equal(new[] { "hostnanme,eventtime,ip,pdu,event,curent",
                    "N/A,2024/03/05 10:00:00,127.0.0.2,3,\"Outlet 3, \"\"rack A\"\" over load\",5.2" },
                    File.ReadAllLines(Csv("events.csv")));
                // 'All Device' drops the device filter. The other device's in-range row joins the
                // first, giving 2.
                Choose(dialog, "All Device", null, March5, March6, Csv("events.csv"));
                Assert.Equal(new[] { "2 records exported to " + Csv("events.csv") }, Click(dialog));
                dialog.Close();
            });
        }

        [Fact]
        public void GroupCurrentSummaryExportsTheGroupOrAllGroups()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<Form3>(), "exportGroupCurrentSummaryToCSVToolStripMenuItem_Click");
                Group("g1", "2024/03/05 10:00:00");
                Group("g2", "2024/03/06 10:00:00");
                Group("g1", "2024/03/07 10:00:00");
                // The group dialog starts with 'All Device' chosen before any input.
                Assert.Equal("All Device", Support.Get<ComboBox>(dialog, "comboBox1").Text);
                // Here 'All Device' means every group. The g1 row on the day after the range is
                // left out, which leaves one row each for g1 and g2.
                Choose(dialog, "All Device", null, March5, March6, Csv("groups.csv"));
                Assert.Equal(new[] { "2 records exported to " + Csv("groups.csv") }, Click(dialog));
                Assert.Equal(new[] { "groupname,grouptime,curent", "g1,2024/03/05 10:00:00,2.5", "g2,2024/03/06 10:00:00,2.5" },
                    File.ReadAllLines(Csv("groups.csv")));
                Choose(dialog, "g1", null, March5, March6, Csv("groups.csv"));
                Assert.Equal(new[] { "1 records exported to " + Csv("groups.csv") }, Click(dialog));
                // Only the header and one g1 row remain: the export replaced the earlier
                // three-line file rather than appending to it.
                Assert.Equal(2, File.ReadAllLines(Csv("groups.csv")).Length);
                dialog.Close();
            });
        }

        [Fact]
        public void EachExportOfAnEmptyRangeWritesTheHeaderAloneAndReportsAnUnwritableFile()
        {
            Support.Run(() =>
            {
                var window = Window<form1>();
                // Each export's expected header, keyed by the menu handler that opens it. form1
                // opens all four, including the power export that Form3 opened above.
                var headers = new Dictionary<string, string>
                {
                    { "exportDevicePowerInfoToolStripMenuItem_Click", "ip,pduname,pdu,mac,description,groupname,allcurrent,pdudate,pdutime,pducurrent,pdukwh,pduv,pduva,pdupf,pdufreq,pdutemp,pduhumidity" },
                    { "exportPerOutletDataLogToCSVToolStripMenuItem_Click", "ip,pduname,pdutime,curent,pdukw,pdukwh,pduv,pdua,pdupf" },
                    { "exportEventsToCSVToolStripMenuItem_Click", "hostnanme,eventtime,ip,pdu,event,curent" },
                    { "exportGroupCurrentSummaryToCSVToolStripMenuItem_Click", "groupname,grouptime,curent" },
                };
                // Each table gets one row at midnight after the range end, so every range is empty
                // while the table is not.
                Power("127.0.0.2", "2024/03/07 00:00:00");
                Outlet("127.0.0.2", "o1", "2024/03/07 00:00:00");
                Event("127.0.0.2", "2024/03/07 00:00:00", "later");
                Group("g1", "2024/03/07 00:00:00");
                foreach (var menu in headers)
                {
                    var dialog = Open(window, menu.Key);
                    // The group dialog is given a group, the outlet dialog a device and outlet,
                    // and the other two only the device.
                    Choose(dialog, dialog is importgroupcurrent ? "g1" : "127.0.0.2", dialog is importdatalog ? "o1" : null, March5, March6, Csv("empty.csv"));
                    Assert.Equal(new[] { "0 records exported to " + Csv("empty.csv") }, Click(dialog));
                    // Even with no rows, the header line alone is written.
                    Assert.Equal(new[] { menu.Value }, File.ReadAllLines(Csv("empty.csv")));
                    // The click must report the failed write in one message that starts with
                    // 'Cannot write' and the path, and must not throw.
                    string unwritable = Csv("missing/out.csv");
                    Support.Get<TextBox>(dialog, "textBox1").Text = unwritable;
                    var texts = Click(dialog);
                    Assert.StartsWith("Cannot write " + unwritable, texts.Single());
                    dialog.Close();
                }
            });
        }

        [Fact]
        public void RemoveDataLogRecordsRemovesTheDevicesRowsOfTheRangeOnly()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<form1>(), "removeDataLogRecordsToolStripMenuItem_Click");
                foreach (string stamp in new[] { "2024/03/04 23:59:59", "2024/03/05 00:00:00", "2024/03/06 23:59:59", "2024/03/07 00:00:00" })
                    Power("127.0.0.2", stamp);
                Power("127.0.0.3", "2024/03/05 12:00:00");
                // No file is passed, so Choose fills the removal pickers 1 and 2.
                Choose(dialog, "127.0.0.2", null, March5, March6);
                // The confirmation states the count before anything is deleted, and the second
                // message reports the deletion.
                Assert.Equal(new[] { "Remove 2 records?", "2 records removed" }, Click(dialog, DialogResult.Yes));
                Assert.Equal(new[] { "127.0.0.2 2024/03/04 23:59:59", "127.0.0.2 2024/03/07 00:00:00", "127.0.0.3 2024/03/05 12:00:00" },
                    Support.Rows("SELECT ip,pdudate FROM pduinfo ORDER BY ip,pdudate").Select(r => r[0] + " " + r[1]));
                dialog.Close();
            });
        }

        [Fact]
        public void RemoveEventRecordsRemovesTheRowsOfTheRange()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<Form3>(), "removeEventRecordsToolStripMenuItem_Click");
                Event("127.0.0.2", "2024/03/04 23:59:59", "before");
                Event("127.0.0.2", "2024/03/05 10:00:00", "in");
                Event("127.0.0.3", "2024/03/06 10:00:00", "in");
                Event("127.0.0.2", "2024/03/07 00:00:00", "after");
                // 'All Device' removes in-range events of every device: one from each address,
                // hence 2.
                Choose(dialog, "All Device", null, March5, March6);
                Assert.Equal(new[] { "Remove 2 records?", "2 records removed" }, Click(dialog, DialogResult.Yes));
                // Ordered by eventtime, the survivors are the rows before the range start and
                // after its end.
                Assert.Equal(new[] { "before", "after" }, Support.Rows("SELECT event FROM events ORDER BY eventtime").Select(r => r[0]));
                dialog.Close();
            });
        }

        [Fact]
        public void RemoveGroupCurrentSummaryRemovesTheGroupsRowsOfTheRange()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<form1>(), "removeGroupCurrentSummaryToolStripMenuItem_Click");
                // 23:00 on the last day is inside the range. The g2 row, also in range, must stay
                // because only g1 is chosen.
                Group("g1", "2024/03/06 23:00:00");
                Group("g2", "2024/03/05 10:00:00");
                Group("g1", "2024/03/07 10:00:00");
                Choose(dialog, "g1", null, March5, March6);
                Assert.Equal(new[] { "Remove 1 records?", "1 records removed" }, Click(dialog, DialogResult.Yes));
                Assert.Equal(new[] { "g1 2024/03/07 10:00:00", "g2 2024/03/05 10:00:00" },
                    Support.Rows("SELECT groupname,grouptime FROM groupinfo ORDER BY groupname").Select(r => r[0] + " " + r[1]));
                dialog.Close();
            });
        }

        [Fact]
        public void RemovePerOutletDataLogRemovesTheOutletsRowsOfTheRange()
        {
            Support.Run(() =>
            {
                var dialog = Open(Window<form1>(), "removePerOutletDataLogToolStripMenuItem_Click");
                Outlet("127.0.0.2", "o1", "2024/03/06 23:00:00");
                Outlet("127.0.0.2", "o1", "2024/03/07 10:00:00");
                Outlet("127.0.0.2", "o2", "2024/03/05 10:00:00");
                Outlet("127.0.0.3", "o1", "2024/03/05 10:00:00");
                Choose(dialog, "127.0.0.2", "o1", March5, March6);
                Assert.Equal(new[] { "Remove 1 records?", "1 records removed" }, Click(dialog, DialogResult.Yes));
                Assert.Equal(new[] { "127.0.0.2 o1 2024/03/07 10:00:00", "127.0.0.2 o2 2024/03/05 10:00:00", "127.0.0.3 o1 2024/03/05 10:00:00" },
                    Support.Rows("SELECT ip,pduname,pdutime FROM pduinfo2 ORDER BY ip,pduname").Select(r => r[0] + " " + r[1] + " " + r[2]));
                dialog.Close();
            });
        }

        [Fact]
        public void EachRemovalDeletesNothingOnNoAndSaysWhenTheRangeIsEmpty()
        {
            Support.Run(() =>
            {
                var window = Window<form1>();
                Power("127.0.0.2", "2024/03/05 10:00:00");
                Outlet("127.0.0.2", "o1", "2024/03/05 10:00:00");
                Event("127.0.0.2", "2024/03/05 10:00:00", "in");
                Group("g1", "2024/03/05 10:00:00");
                var tables = new Dictionary<string, string>
                {
                    { "removeDataLogRecordsToolStripMenuItem_Click", "pduinfo" },
                    { "removeEventRecordsToolStripMenuItem_Click", "events" },
                    { "removeGroupCurrentSummaryToolStripMenuItem_Click", "groupinfo" },
                    { "removePerOutletDataLogToolStripMenuItem_Click", "pduinfo2" },
                };
                foreach (var menu in tables)
                {
                    var dialog = Open(window, menu.Key);
                    // Each removal dialog takes a different kind of choice: removegcs takes a
                    // group, removeer 'All Device', the other two the device, and removiepo also
                    // an outlet.
                    string what = dialog is removegcs ? "g1" : dialog is removeer ? "All Device" : "127.0.0.2";
                    string outlet = dialog is removiepo ? "o1" : null;
                    Choose(dialog, what, outlet, March5, March6);
                    // Answering No to the confirmation must leave the table's single row in place.
                    Assert.Equal(new[] { "Remove 1 records?" }, Click(dialog, DialogResult.No));
                    Assert.Single(Support.Rows("SELECT * FROM " + menu.Value));
                    // A range of the 6th alone misses the row stamped on the 5th. No confirmation
                    // is asked, so the Yes answer goes unused and the only message is the
                    // empty-range notice.
                    Choose(dialog, what, outlet, March6, March6);
                    Assert.Equal(new[] { "No records in this range" }, Click(dialog, DialogResult.Yes));
                    Assert.Single(Support.Rows("SELECT * FROM " + menu.Value));
                    dialog.Close();
                }
            });
        }
    }
}
