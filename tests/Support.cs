using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // What the tests share: a fresh C: drive for the Jet stand-in, reflection into the forms,
    // and a timer that answers message boxes and closes the windows a handler opens.
    static class Support
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static string Drive;

        // Runs a test on a thread of its own, with a new C: drive: closing a main window calls
        // Application.Exit, which ends every later message loop of its thread.
        public static void Run(Action test)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // Mono posts BackgroundWorker's callbacks to one control, made by the first
                    // thread that needed it; each test's thread gets its own, as the program's one
                    // window thread has.
                    var control = new Control();
                    control.CreateControl();
                    typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", All).SetValue(null, control);
                    NewDrive();
                    test();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void NewDrive()
        {
            Drive = Path.Combine(Path.GetTempPath(), "pdutest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Drive);
            Environment.SetEnvironmentVariable("JET_DRIVES", Drive);
            // No service to stop or start, unless a test points these at one.
            Environment.SetEnvironmentVariable("PDU_SERVICE_EXE", Path.Combine(Drive, "PDUService.exe"));
            Environment.SetEnvironmentVariable("PDU_SERVICE_LOCK", Path.Combine(Drive, "service.lock"));
        }

        // Rows of a query on C:\pdu.mdb, read straight from the SQLite file behind the Jet stand-in.
        public static List<string[]> Rows(string sql)
        {
            var rows = new List<string[]>();
            using (var conn = Open())
            using (var cmd = new SqliteCommand(sql, conn))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r[i].ToString()).ToArray());
                }
            }
            return rows;
        }

        public static void Sql(string sql)
        {
            using (var conn = Open())
            using (var cmd = new SqliteCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        static SqliteConnection Open()
        {
            var conn = new SqliteConnection("Data Source=" + Path.Combine(Drive, "C", "pdu.mdb") + ";Journal Mode=WAL");
            conn.Open();
            return conn;
        }

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, All).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, All).Invoke(o, args);
        }

        // Runs action while a timer answers every message box with answer (keeping its text) and
        // hands each window opened meanwhile to onWindow, which closes it by returning true.
        public static List<string> Watch(Action action, DialogResult answer = DialogResult.OK, Func<Form, bool> onWindow = null)
        {
            var texts = new List<string>();
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        if (known.Add(f))
                        {
                            texts.Add((string)f.GetType().GetField("msgbox_text", All).GetValue(f));
                            f.DialogResult = answer;
                        }
                    }
                    else if (!known.Contains(f) && f.Visible && (onWindow == null || onWindow(f)))
                    {
                        known.Add(f);
                        f.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return texts;
        }
    }
}
