/*
 * Drives the login window in-process: each test starts it as the program does, fills the name and
 * password boxes, and fires its private click or Enter handler through Support.Call. Each test
 * then checks the texts Support.Watch collects and the rows left in the database. LogIn answers
 * every message with OK and passes each window that opens to an onWindow callback, so one helper
 * covers success, refusal and the contents of the next window. Tests that add rows first open and
 * close the window once, so the database and its seed rows exist.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        // As Program.Main starts it: the login window, whose Load creates the database.
        static login Start()
        {
            var window = new login();
            window.Show();
            return window;
        }

        /// <summary>
        /// With enterKey, the Return key on the password box stands in for the button, so both
        /// paths run the same check; the texts come back in the order they appeared.
        /// </summary>
        static string[] LogIn(string user, string password, Func<Form, bool> onWindow = null, bool enterKey = false)
        {
            var window = Start();
            Support.Get<TextBox>(window, "textBox1").Text = user;
            Support.Get<TextBox>(window, "textBox2").Text = password;
            var texts = Support.Watch(() =>
            {
                if (enterKey)
                    Support.Call(window, "textBox2_KeyDown", window, new KeyEventArgs(Keys.Return));
                else
                    Support.Call(window, "button1_Click", window, EventArgs.Empty);
            }, DialogResult.OK, onWindow);
            window.Close();
            return texts.ToArray();
        }

        [Fact]
        public void FirstStartCreatesTheDatabaseAndItsSeedRowsOnce()
        {
            Support.Run(() =>
            {
                // Two starts in a row: the asserts below would see doubled seed rows if Load
                // seeded an existing database again.
                Support.Watch(() => Start().Close());
                Support.Watch(() => Start().Close());
                Assert.Equal(new[] { "communitytype", "databaseinfo", "events", "groupinfo", "pduinfo", "pduinfo2", "stmp", "userinfo" },
                    Support.Rows("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name").Select(r => r[0]));
                // Two admin rows: the account with its password and the group row with an empty
                // one.
                Assert.Equal(new[] { "1234", "" }, Support.Rows("SELECT psw FROM userinfo WHERE userid='admin'").Select(r => r[0]));
                Assert.Equal(new[] { "15", "c" }, Support.Rows("SELECT period,temperature FROM stmp").Single());
                Assert.Equal("0", Support.Rows("SELECT statu FROM databaseinfo").Single()[0]);
            });
        }

        [Fact]
        public void AdminWithHisPasswordOpensTheAdminWindow()
        {
            Support.Run(() =>
            {
                string root = null;
                var texts = LogIn("admin", "1234", w =>
                {
                    // The tree is read while the opened window still exists; only the window's
                    // type is returned.
                    var tree = Support.Get<TreeView>(w, "treeView1");
                    root = tree.Nodes[0].Text;
                    return w is form1;
                });
                Assert.Empty(texts);
                Assert.Equal("All Device", root);
            });
        }

        [Fact]
        public void WrongPasswordOrEmptyNameStaysOnTheLoginWindow()
        {
            Support.Run(() =>
            {
                // Any window that opens fails the test, so each refusal must leave only the login
                // window.
                Func<Form, bool> opened = w => { throw new Exception("no window may open"); };
                Assert.Equal(new[] { "username or password error" }, LogIn("admin", "4321", opened));
                Assert.Equal(new[] { "username or password error" }, LogIn("", "1234", opened));
                // The admin's group rows (groupname set, empty psw) are no accounts.
                Assert.Equal(new[] { "username or password error" }, LogIn("admin", "", opened));
                Assert.Equal(new[] { "username or password error" }, LogIn("admin", "4321", opened, enterKey: true));
            });
        }

        [Fact]
        public void AnotherUserOpensTheUserWindowWithItsPermission()
        {
            Support.Run(() =>
            {
                Support.Watch(() => Start().Close());
                // Needs the database created by the start above; permission '1' is what Form3 must
                // receive in TextBoxMsg.
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','bob','pw','','','0','1')");
                string permission = null;
                LogIn("bob", "pw", w =>
                {
                    permission = ((Form3)w).TextBoxMsg;
                    return true;
                }, enterKey: true);
                Assert.Equal("1", permission);
            });
        }

        [Fact]
        public void AnActiveExternalDatabaseThatFailsOffersTheDatabaseSetting()
        {
            Support.Run(() =>
            {
                Support.Watch(() => Start().Close());
                // Makes the external database active with a loopback address on port 1, where the
                // connection fails, so the next start asks about the settings; answering No leads
                // to the farewell text.
                Support.Sql("UPDATE databaseinfo SET servername='mysql', server='127.0.0.1;port=1', databasename='pdu', userid='pdu', psw='x', statu='1'");
                var texts = Support.Watch(() => Start(), DialogResult.No);
                Assert.Contains(texts, t => t.EndsWith("Do you want to modify database settings?"));
                Assert.Contains("Good bye", texts);
            });
        }
    }
}
