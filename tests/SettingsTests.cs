/*
 * Drives the admin window's Settings and Help menu handlers end to end, then checks what each
 * dialog writes to the database and what the window shows afterwards. Each test wraps its body in
 * Support.Run and builds the admin window with Admin. It opens a dialog through Open, fills
 * controls with Type and fires buttons with Press, which returns the message-box texts for
 * assertions. Support.Sql seeds tables and Support.Rows reads them back, so expected rows list
 * their columns in table order. Order matters: the login window is shown and closed before form1
 * is built, and a LogIn that opens the user window comes last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // The Settings and Help menus of the admin window: each handler opens its dialog, the test drives it.
    public class SettingsTests
    {
        // The admin window, once the login window's Load has created the database.
        static form1 Admin()
        {
            var start = new login();
            Support.Watch(() => start.Show());
            start.Close();
            var main = new form1();
            // Set before Show, so the window's Load already sees the admin user name.
            main.TextBoxMsg = "admin";
            Support.Watch(() => main.Show());
            return main;
        }

        // Runs a handler of the form (a menu item, a button), answers its message boxes and returns their texts.
        static string[] Press(Form form, string handler)
        {
            // Every message box is answered with OK, and the callback returns false for any window
            // it sees, unlike LogIn's, which returns true once it has read the user window.
            return Support.Watch(() => Support.Call(form, handler, form, EventArgs.Empty), DialogResult.OK, w => false).ToArray();
        }

        // Runs a menu handler of the window and returns the dialog it opened.
        static T Open<T>(Form main, string handler) where T : Form
        {
            Press(main, handler);
            // Last picks the most recently opened instance of T, so an earlier dialog of the same
            // type still open is not returned.
            return Application.OpenForms.OfType<T>().Last();
        }

        static void Type(Form form, string box, string text)
        {
            Support.Get<TextBox>(form, box).Text = text;
        }

        // Logs in as login.button1_Click does; the user window it opens is read and closed.
        static string LogIn(string user, string password)
        {
            var window = new login();
            Support.Watch(() => window.Show());
            Type(window, "textBox1", user);
            Type(window, "textBox2", password);
            // Stays null when no user window opens, so a failed login returns the joined message
            // texts instead, such as the error text asserted for carol.
            string permission = null;
            var texts = Support.Watch(() => Support.Call(window, "button1_Click", window, EventArgs.Empty), DialogResult.OK, w =>
            {
                // The user window's TextBoxMsg carries the permission value; bob, added with the
                // permission box checked, yields "1".
                permission = ((Form3)w).TextBoxMsg;
                return true;
            });
            window.Close();
            return permission ?? string.Join("|", texts);
        }

        [Fact]
        public void GeneralSettingSavesTheStmpRowAndTheWindowRereadsIt()
        {
            Support.Run(() =>
            {
                // The using block keeps the Agent alive until the window's readings below have
                // been checked.
                using (new Agent("127.0.0.50", "outlet"))
                {
                    var main = Admin();
                    // Gives the group a device at the Agent's host and sets statu to 1, so
                    // selecting its tree node later has a device to read.
                    Support.Sql("UPDATE userinfo SET devicename='127.0.0.50', statu='1' WHERE groupname='group'");
                    var dialog = Open<generalsetting>(main, "generalSettingToolStripMenuItem_Click");
                    // Before saving, the dialog shows a 15-minute period with radioC selected.
                    Assert.Equal("15", Support.Get<TextBox>(dialog, "txtPeriod").Text);
                    Assert.True(Support.Get<RadioButton>(dialog, "radioC").Checked);
                    Type(dialog, "txtServer", "127.0.0.1");
                    Type(dialog, "txtSender", "pdu@localhost");
                    Type(dialog, "txtEmail1", "ops@localhost");
                    Type(dialog, "txtPeriod", "5");
                    Support.Get<RadioButton>(dialog, "radioF").Checked = true;
                    Press(dialog, "button1_Click");
                    // stmp holds one row whose nine columns come back as strings in table order;
                    // fields left untouched save as empty, and radioF saves as "f".
                    Assert.Equal(new[] { "127.0.0.1", "", "", "pdu@localhost", "ops@localhost", "", "", "5", "f" }, Support.Rows("SELECT * FROM stmp").Single());
                    Assert.False(dialog.Visible);
                    // The 5-minute period becomes 5 × 60000 = 300000 ms, which shows the window
                    // reread the saved row after the dialog closed.
                    Assert.Equal(300000, Support.Get<Timer>(main, "timer1").Interval);
                    Assert.Equal("Running", Support.Get<Label>(main, "service").Text);
                    var tree = Support.Get<TreeView>(main, "treeView1");
                    // Selecting the node inside Watch lets any message box or window raised by the
                    // selection be handled.
                    Support.Watch(() => tree.SelectedNode = tree.Nodes[1].Nodes[0]);
                    // Both readings end in °F, matching the radioF just saved.
                    Assert.Equal("75°F \r\n|78°F \r\n", Support.Get<Label>(main, "label13").Text + "|" + Support.Get<Label>(main, "label6").Text);
                }
            });
        }

        [Fact]
        public void UserListAddsChangesAndDeletesAccountsThatLogIn()
        {
            Support.Run(() =>
            {
                var main = Admin();
                var dialog = Open<userlist>(main, "userListToolStripMenuItem_Click");
                var list = Support.Get<ListBox>(dialog, "listBox1");
                Assert.Equal(new[] { "admin" }, list.Items.Cast<string>());
                Add(dialog, "bob", "pw", true);
                Add(dialog, "carol", "pc", false);
                Assert.Equal(new[] { "admin", "bob", "carol" }, list.Items.Cast<string>());
                // A group that deviceadddevicegroup stamped with carol's name, as it does with the last row's.
                Support.Sql("INSERT INTO userinfo VALUES ('4','carol','','racks','','1','1')");
                // Snapshot of every group row, compared after carol's deletion to show that rows
                // carrying her name are left as they were.
                var groups = Support.Rows("SELECT * FROM userinfo WHERE groupname<>''");
                // Index 1 is bob and index 2 is carol, following the list order asserted above;
                // button2 saves txtPsw as the selected user's password.
                list.SelectedIndex = 1;
                Type(dialog, "txtPsw", "pw2");
                Press(dialog, "button2_Click");
                list.SelectedIndex = 2;
                Press(dialog, "button3_Click");
                Assert.Equal(new[] { "admin", "bob" }, list.Items.Cast<string>());
                // bob keeps id 2 and permission 1 from the checked box, and now has the new
                // password.
                Assert.Equal(new[] { "2", "bob", "pw2", "", "1" }, Support.Rows("SELECT id,userid,psw,groupname,permission FROM userinfo WHERE userid='bob'").Single());
                Assert.Equal(groups, Support.Rows("SELECT * FROM userinfo WHERE groupname<>''"));
                Assert.Equal("username or password error", LogIn("carol", "pc"));
                // Last: closing the user window ends the application's message loops.
                Assert.Equal("1", LogIn("bob", "pw2"));
            });
        }

        /// <summary>
        /// Fills the add fields and presses add; the check box decides the permission column, "1"
        /// when checked as for bob.
        /// </summary>
        static void Add(userlist dialog, string user, string password, bool permission)
        {
            Type(dialog, "txtUser", user);
            Type(dialog, "txtPsw", password);
            Support.Get<CheckBox>(dialog, "chkPermission").Checked = permission;
            Press(dialog, "button1_Click");
        }

        [Fact]
        public void DatabaseSettingSavesTheRowThatTheFailedDatabasePromptReopens()
        {
            Support.Run(() =>
            {
                var main = Admin();
                var dialog = Open<databassetting>(main, "databaseSettingToolStripMenuItem_Click");
                var engine = Support.Get<ComboBox>(dialog, "comboBox1");
                // No engine is chosen and the box is unchecked before anything is saved.
                Assert.Equal("", engine.Text);
                Assert.False(Support.Get<CheckBox>(dialog, "checkBox1").Checked);
                engine.SelectedItem = "mysql";
                // Port 1 is chosen so the saved connection cannot succeed, which makes the next
                // login window show its database prompt.
                Type(dialog, "txtServer", "127.0.0.1;port=1");
                Type(dialog, "txtDatabase", "pdu");
                Type(dialog, "txtUser", "pdu");
                Type(dialog, "txtPsw", "x");
                Support.Get<CheckBox>(dialog, "checkBox1").Checked = true;
                Press(dialog, "button1_Click");
                Assert.Equal(new[] { "mysql", "127.0.0.1;port=1", "pdu", "pdu", "x", "1" }, Support.Rows("SELECT * FROM databaseinfo").Single());
                // Answering Yes to that prompt reopens the database settings dialog, filled from
                // the saved row.
                var texts = Support.Watch(() => new login().Show(), DialogResult.Yes, w => false);
                Assert.Contains(texts, t => t.EndsWith("Do you want to modify database settings?"));
                // Single also requires that the dialog saved above has closed, leaving only the
                // reopened one.
                var shown = Application.OpenForms.OfType<databassetting>().Single();
                Assert.Equal("mysql 127.0.0.1;port=1", Support.Get<ComboBox>(shown, "comboBox1").Text + " " + Support.Get<TextBox>(shown, "txtServer").Text);
            });
        }

        [Fact]
        public void ServiceControlStartsAndStopsTheServiceAndTheWindowRereadsThePeriod()
        {
            Support.Run(() =>
            {
                var main = Admin();
                // Read now so the finally block can kill a service left running by a failed
                // assertion, using the process id stored in that file.
                string lockfile = Environment.GetEnvironmentVariable("PDU_SERVICE_LOCK");
                // Points the service control at the built service executable, resolved relative to
                // the test output folder.
                Environment.SetEnvironmentVariable("PDU_SERVICE_EXE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../PDUService/bin/Debug/net48/PDUService.exe"));
                try
                {
                    var dialog = Open<servicecontrol>(main, "serviceControlToolStripMenuItem_Click");
                    var status = Support.Get<Label>(dialog, "labelStatus");
                    Assert.Equal("Stopped", status.Text);
                    Press(dialog, "button1_Click");
                    Assert.Equal("Running", status.Text);
                    // Period 0 stops logging; after button3 the window rereads it, disables timer1
                    // and shows Stop.
                    Support.Sql("UPDATE stmp SET period='0'");
                    Press(dialog, "button2_Click");
                    Assert.Equal("Stopped", status.Text);
                    Press(dialog, "button3_Click");
                    Assert.Equal("Stop", Support.Get<Label>(main, "service").Text);
                    Assert.False(Support.Get<Timer>(main, "timer1").Enabled);
                }
                finally
                {
                    int pid;
                    // A missing file or non-numeric content skips the kill, and ArgumentException
                    // covers a process that has already exited.
                    if (File.Exists(lockfile) && int.TryParse(File.ReadAllText(lockfile).Trim(), out pid))
                    {
                        try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { }
                    }
                }
            });
        }

        [Fact]
        public void AboutShowsTheNameAndVersion()
        {
            Support.Run(() =>
            {
                var dialog = Open<help>(Admin(), "aboutToolStripMenuItem_Click");
                Assert.Equal("PDU Manager", Support.Get<Label>(dialog, "Label1").Text);
                Assert.Equal("Version 1.0.0.0", Support.Get<Label>(dialog, "Label2").Text);
            });
        }

        [Fact]
        public void SettingsRefuseAValueTheirReadersCannotTake()
        {
            Support.Run(() =>
            {
                var main = Admin();
                var users = Open<userlist>(main, "userListToolStripMenuItem_Click");
                var before = Support.Rows("SELECT * FROM userinfo");
                // An empty name and an existing one are both refused with a message and leave
                // userinfo unchanged.
                Assert.Equal(new[] { "Please enter a user name." }, Refused(users, "txtUser", ""));
                Assert.Equal(new[] { "admin is already existed!" }, Refused(users, "txtUser", "admin"));
                Assert.Equal(before, Support.Rows("SELECT * FROM userinfo"));
                var general = Open<generalsetting>(main, "generalSettingToolStripMenuItem_Click");
                string message = "Period must be a whole number of minutes (0 stops logging).";
                // "1.5" is not whole and "-1" is negative; both keep the stored 15 and leave the
                // dialog open.
                Assert.Equal(new[] { message }, Refused(general, "txtPeriod", "1.5"));
                Assert.Equal(new[] { message }, Refused(general, "txtPeriod", "-1"));
                Assert.Equal("15", Support.Rows("SELECT period FROM stmp").Single()[0]);
                Assert.True(general.Visible);
            });
        }

        // Puts text in the box, presses the dialog's first button (add / ok) and returns the messages shown.
        static string[] Refused(Form dialog, string box, string text)
        {
            Type(dialog, box, text);
            return Press(dialog, "button1_Click");
        }
    }
}
