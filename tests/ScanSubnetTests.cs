/*
 * Checks the subnet scan dialog against SNMP agents on loopback addresses. Open builds the
 * database through the login window, marks admin as logged in, opens the admin window and clicks
 * its menu item. Scan types a range, presses Scan and pumps messages until the button is enabled
 * again, and Listed reads the found list. The tests then check which addresses are listed, which
 * messages appear, and what adding the found devices writes to the tree and to the userinfo,
 * communitytype and events tables.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SnmpSharpNet;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    public class ScanSubnetTests
    {
        // The admin window, once the login window's Load has created the database (before runs on
        // it then), and Settings > Scan Subnet opens the dialog from it.
        static scansubnet Open(out form1 main, Action before = null)
        {
            // Showing the login window runs its Load, which creates the database; the window is
            // closed right after.
            var start = new login();
            Support.Watch(() => start.Show());
            start.Close();
            // What the login's button does for admin.
            Support.Sql("UPDATE userinfo SET statu='1' WHERE userid='admin'");
            // Runs after the database exists but before the admin window is shown, so added rows
            // are already there when it loads.
            if (before != null)
                before();
            main = new form1 { TextBoxMsg = "admin" };
            var admin = main;
            Support.Watch(() => admin.Show());
            Support.Call(main, "scanSubnetToolStripMenuItem_Click", main, EventArgs.Empty);
            // The menu handler opens the dialog, so the last open scansubnet is the one it just
            // showed.
            return Application.OpenForms.OfType<scansubnet>().Last();
        }

        // Types the range, presses Scan and pumps until the scan is over; the message texts.
        static string[] Scan(scansubnet dialog, string start, string end)
        {
            Support.Get<TextBox>(dialog, "txtStart").Text = start;
            Support.Get<TextBox>(dialog, "txtEnd").Text = end;
            var scan = Support.Get<Button>(dialog, "button1");
            // A scan disables the button until it is over. DoEvents lets queued window messages
            // run in the meantime, and the 20 second cap turns a hung scan into a failed assert. A
            // refused range leaves the button enabled, so the loop ends at once.
            return Support.Watch(() =>
            {
                Support.Call(dialog, "button1_Click", scan, EventArgs.Empty);
                var clock = Stopwatch.StartNew();
                while (!scan.Enabled && clock.ElapsedMilliseconds < 20000)
                    Application.DoEvents();
                Assert.True(scan.Enabled, "the scan did not finish");
            }).ToArray();
        }

        static string[][] Listed(scansubnet dialog)
        {
            // Each row as its first two columns; for a found device both hold the address.
            return Support.Get<ListView>(dialog, "listView1").Items.Cast<ListViewItem>()
                .Select(i => new[] { i.SubItems[0].Text, i.SubItems[1].Text }).ToArray();
        }

        [Fact]
        public void ScanningARangeListsExactlyThePdusInIt()
        {
            Support.Run(() =>
            {
                using (new Agent("127.0.0.61", "outlet"))
                using (new Agent("127.0.0.64", "metering"))
                using (new Agent("127.0.0.67", "ats"))
                using (var other = new Agent("127.0.0.68", "outlet"))
                {
                    // An SNMP device whose outlet field is not a number is no PDU.
                    other.Set(".1.3.6.1.4.1.17420.1.2.5.0", new OctetString("none"));
                    form1 main;
                    var dialog = Open(out main);
                    // Both ends of the range count: .60, .65 and .69 have no agent and .68 is
                    // dropped, so only .61, .64 and .67 remain, with no message.
                    Assert.Empty(Scan(dialog, "127.0.0.60", "127.0.0.69"));
                    Assert.Equal(new[]
                    {
                        new[] { "127.0.0.61", "127.0.0.61" },
                        new[] { "127.0.0.64", "127.0.0.64" },
                        new[] { "127.0.0.67", "127.0.0.67" },
                    }, Listed(dialog));
                    Support.Watch(() => main.Close());
                }
            });
        }

        [Fact]
        public void AddingFoundDevicesWritesThemAsAddDeviceDoesAndSkipsOnesInAGroup()
        {
            Support.Run(() =>
            {
                using (new Agent("127.0.0.60", "outlet"))
                using (new Agent("127.0.0.62", "metering"))
                using (new Agent("127.0.0.63", "outlet"))
                {
                    form1 main;
                    var dialog = Open(out main, () =>
                        Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','admin','','rack','127.0.0.63','1','1')"));
                    Scan(dialog, "127.0.0.60", "127.0.0.63");
                    // Every found device starts checked, including the one already in a group.
                    Assert.Equal(3, Support.Get<ListView>(dialog, "listView1").CheckedItems.Count);
                    Support.Get<ComboBox>(dialog, "comboBox1").SelectedItem = "group";
                    // Adds the checked devices to the group chosen in the combo box.
                    var texts = Support.Watch(() => Support.Call(dialog, "button2_Click", dialog, EventArgs.Empty));

                    // The address and the text are joined without a space. Only the grouped device
                    // is skipped; the others are added and the dialog closes.
                    Assert.Equal(new[] { "127.0.0.63is already existed!" }, texts);
                    Assert.True(dialog.IsDisposed);
                    var tree = Support.Get<TreeView>(main, "treeView1");
                    var group = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "group");
                    Assert.Equal(new[] { "127.0.0.60", "127.0.0.62" }, group.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // The new group keeps its devices in one comma-separated devicename, and the
                    // rack row stays as it was.
                    Assert.Equal(new[] { "127.0.0.60,127.0.0.62", "127.0.0.63" },
                        Support.Rows("SELECT devicename FROM userinfo WHERE groupname IN ('group','rack') ORDER BY groupname").Select(r => r[0]));
                    Assert.Equal(new[] { "127.0.0.60 public", "127.0.0.62 public" },
                        Support.Rows("SELECT ip,communityname FROM communitytype ORDER BY ip").Select(r => r[0] + " " + r[1]));
                    // One add event per outlet or load: 8 for the outlet device at .60 and 4 for
                    // the metering device at .62. The CAST sorts pdu numbers as numbers, not as
                    // text.
                    var events = Enumerable.Range(1, 8).Select(n => "127.0.0.60 " + n).Concat(Enumerable.Range(1, 4).Select(n => "127.0.0.62 " + n));
                    Assert.Equal(events, Support.Rows("SELECT ip,pdu FROM events WHERE hostnanme='N/A' AND event='PDUService-add a new PDU' AND curent='0' ORDER BY ip,CAST(pdu AS INTEGER)")
                        .Select(r => r[0] + " " + r[1]));
                    Support.Watch(() => main.Close());
                }
            });
        }

        [Fact]
        public void AnEndBeforeTheStartOrATextThatIsNoAddressIsRefused()
        {
            Support.Run(() =>
            {
                form1 main;
                var dialog = Open(out main);
                // Reversed ends, an octet of 600 and plain text are each refused with a single
                // message, and nothing is listed.
                Assert.Equal(new[] { "The end address is before the start address!" }, Scan(dialog, "127.0.0.69", "127.0.0.60"));
                Assert.Equal(new[] { "Please enter a valid IP address!" }, Scan(dialog, "127.0.0.60", "127.0.0.600"));
                Assert.Equal(new[] { "Please enter a valid IP address!" }, Scan(dialog, "pdu", "127.0.0.69"));
                Assert.Empty(Support.Get<ListView>(dialog, "listView1").Items);
                Support.Watch(() => main.Close());
            });
        }
    }
}
