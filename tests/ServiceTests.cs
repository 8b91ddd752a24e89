/*
 * Runs the built service as a separate process next to simulated SNMP agents and a local mail
 * server, and checks what it writes to the shared SQLite database and which mails it sends. Each
 * test first creates the database through the login window and sets the logging period. It then
 * starts agents, the mail server where needed, and the service, all in using blocks so every
 * process ends with the test. Results are polled with WaitFor because the service works on its own
 * timers; Events, Subjects and Alive read the events table, the mail files and the process state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using SnmpSharpNet;
using WindowsFormsApplication2;
using Xunit;

namespace Tests
{
    // The PDU service (PDUService) run under mono-service as README starts it, against PduAgent
    // devices, with Debian's aiosmtpd as the mail server.
    public class ServiceTests
    {
        // Built by "dotnet build PDUManager.sln" beside this project.
        static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../PDUService/bin/Debug/net48/PDUService.exe"));

        /// <summary>
        /// Set as a plain integer: 50 is past the upper threshold in the mail test and 24 is back
        /// within it.
        /// </summary>
        const string Temperature = "1.3.6.1.4.1.17420.1.2.7.0";

        [Fact]
        public void EachPeriodLogsEveryAnsweringDeviceAndEveryGroup()
        {
            Support.Run(() =>
            {
                // A one-minute period, so a logging pass runs within the waits below.
                Database("1");
                // 127.0.0.32 does not answer and comes first in its group; 127.0.0.34 is an ATS.
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','ann','pw','rack1','127.0.0.32,127.0.0.30,127.0.0.34','1','1')");
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('3','bob','pw','rack2','127.0.0.31','1','1')");
                using (new Agent("127.0.0.30", "outlet"))
                using (new Agent("127.0.0.34", "ats"))
                using (var metering = new Agent("127.0.0.31", "metering"))
                using (new Service())
                {
                    metering.Set("1.3.6.1.4.1.17420.2.3.1.2", new Integer32(450));
                    var groups = WaitFor(() => Support.Rows("SELECT groupname,curent,grouptime FROM groupinfo ORDER BY groupname"), r => r.Count >= 2, 100);
                    var loads = WaitFor(() => Support.Rows("SELECT ip,pduname,curent,pdutime FROM pduinfo2 ORDER BY ip,pduname"), r => r.Count >= 12, 20);
                    var devices = Support.Rows("SELECT ip,pduname,mac,groupname,allcurrent,pducurrent,pduv,pdudate,pdutime FROM pduinfo WHERE ip <> '127.0.0.34' ORDER BY ip");

                    Assert.Equal(new[] { "rack1 13", "rack2 8.5" }, groups.Select(r => r[0] + " " + r[1]));
                    // Only the first seven columns are compared; the date and time columns change
                    // from run to run and are checked for format below.
                    Assert.Equal(new[] { "127.0.0.30 127.0.0.30 00:11:22:33:44:02 rack1 6.5 6.5 230", "127.0.0.31 127.0.0.31 00:11:22:33:44:03 rack2 8.5 6.5 230" },
                        devices.Select(r => string.Join(" ", r.Take(7))));
                    Assert.Equal(new[] { "Outlet 1 1", "Outlet 2 1.5", "Outlet 3 0", "Outlet 4 0.5", "Outlet 5 2", "Outlet 6 0.5", "Outlet 7 0", "Outlet 8 1" },
                        loads.Where(r => r[0] == "127.0.0.30").Select(r => r[1] + " " + r[2]));
                    // The 450 set above reads back as Load 1 4.5, so the raw value is divided by
                    // 100.
                    Assert.Equal(new[] { "Load 1 4.5", "Load 2 3", "Load 3 1", "Load 4 0" },
                        loads.Where(r => r[0] == "127.0.0.31").Select(r => r[1] + " " + r[2]));
                    // Every stored timestamp, pdudate included, must be a full yyyy/MM/dd HH:mm:ss
                    // date and time.
                    Assert.All(groups.Select(r => r[2]).Concat(devices.Select(r => r[7])).Concat(devices.Select(r => r[8])).Concat(loads.Select(r => r[3])),
                        t => Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", t));
                }
            });
        }

        [Fact]
        public void AReadingPastItsThresholdMailsOnceAndAgainBackToNormal()
        {
            Support.Run(() =>
            {
                // A 60-minute period keeps logging passes out of this test, which watches only the
                // threshold checks and connection changes.
                Database("60");
                Support.Sql("UPDATE stmp SET server='127.0.0.1', sender='pdu@example.com', email1='ops@example.com'");
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','ann','pw','rack1','127.0.0.33','1','1')");
                string box = Path.Combine(Support.Drive, "mail");
                using (var agent = new Agent("127.0.0.33", "outlet"))
                using (Smtp(box))
                using (new Service())
                {
                    // 50 is past the upper threshold, so one mail and one event follow.
                    agent.Set(Temperature, new Integer32(50));
                    Assert.Equal(new[] { "[PDU Server] Temperature is higher than the upper threshold" }, WaitFor(() => Subjects(box), s => s.Count > 0, 30));
                    // The reading stays high for 15 seconds, and the alarm must not be repeated on
                    // later checks.
                    Thread.Sleep(15000);
                    Assert.Single(Subjects(box));
                    Assert.Equal(new[] { "127.0.0.33 Temperature is higher than the upper threshold" }, Events());

                    // Back within the limits: a second mail and a second event.
                    agent.Set(Temperature, new Integer32(24));
                    Assert.Equal("[PDU Server] Temperature is is back to normal", WaitFor(() => Subjects(box), s => s.Count > 1, 30).Last());
                    Assert.Equal("127.0.0.33 Temperature is is back to normal", Events().Last());

                    // A stopped agent no longer answers, which gives the lost-connection mail; a
                    // new agent at the same address gives the fourth, connected mail.
                    agent.Dispose();
                    Assert.Equal("[PDU Server]127.0.0.33  connection los", WaitFor(() => Subjects(box), s => s.Count > 2, 30).Last());
                    Assert.Equal("127.0.0.33 127.0.0.33  connection lost", Events().Last());
                    using (new Agent("127.0.0.33", "outlet"))
                        Assert.Equal("[PDU Server] 127.0.0.33  connected", WaitFor(() => Subjects(box), s => s.Count > 3, 30).Last());
                    Assert.Equal("127.0.0.33 127.0.0.33  connected", Events().Last());
                }
            });
        }

        // An outlet unit with phase A limits 16 A / 20 A in tenths: 6.5 A on phase A (hundredths)
        // raises nothing, 21 A an overload.
        [Fact]
        public void APhaseCurrentIsComparedWithItsLimitsInTheSameUnit()
        {
            Support.Run(() =>
            {
                Database("60");
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','ann','pw','rack1','127.0.109.1','1','1')");
                string data = Path.Combine(Support.Drive, "unit");
                File.WriteAllText(data + ".txt", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outlet.txt"))
                    + "1.3.6.1.4.1.17420.1.2.12.1.7.0 i 160\n1.3.6.1.4.1.17420.1.2.12.2.7.0 i 200\n");
                // Agent takes the data path without .txt, as it takes the built-in outlet and
                // metering names.
                using (var agent = new Agent("127.0.109.1", data))
                using (new Service())
                {
                    // Gives the service time to check the unchanged 6.5 A reading before asserting
                    // that it raised nothing.
                    Thread.Sleep(15000);
                    Assert.Empty(Events());
                    agent.Set("1.3.6.1.4.1.17420.1.3.7.0", new Integer32(2100));
                    Assert.Equal(new[] { "127.0.109.1 The current value is higher than the overload threshold" }, WaitFor(Events, e => e.Count > 0, 30));
                }
            });
        }

        [Fact]
        public void MissingThresholdsAndReadingsSkipTheirChecksAndInletsRecover()
        {
            Support.Run(() =>
            {
                Database("60");
                // Without a stmp row there are no mail settings and no configured period.
                Support.Sql("DELETE FROM stmp");
                Support.Sql("INSERT INTO userinfo(id,userid,psw,groupname,devicename,statu,permission) VALUES ('2','ann','pw','rack1','127.0.107.2','1','1')");
                // A metering device with 4 inlets, without sensor 2's temperature and a temperature
                // limit, with a phase B reading but no phase B limits.
                string data = Path.Combine(Support.Drive, "meter");
                File.WriteAllLines(data + ".txt", File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "metering.txt"))
                    .Where(l => !l.StartsWith("1.3.6.1.4.1.17420.1.2.7.1 ") && !l.StartsWith("1.3.6.1.4.1.17420.1.4.42.0 "))
                    .Concat(new[] { "1.3.6.1.4.1.17420.1.3.17.0 i 300" }));
                using (var agent = new Agent("127.0.107.2", data))
                using (var service = new Service())
                {
                    // Same register as in the first test, where 450 read as 4.5, so 2500 is 25 and
                    // 250 is 2.5.
                    agent.Set("1.3.6.1.4.1.17420.2.3.1.2", new Integer32(2500));
                    Assert.Equal(new[] { "127.0.107.2 The current value is higher than the overload threshold" }, WaitFor(Events, e => e.Count > 0, 30));
                    agent.Set("1.3.6.1.4.1.17420.2.3.1.2", new Integer32(250));
                    Assert.Equal("127.0.107.2 The current is back to normal", WaitFor(Events, e => e.Count > 1, 30).Last());
                    // The skipped checks must not have ended the service process.
                    Assert.True(Alive(service.Pid()));
                    // Without a stmp row the logging period is 15 minutes: no pass has run yet.
                    Assert.Empty(Support.Rows("SELECT * FROM groupinfo"));
                }
            });
        }

        [Fact]
        public void TheLoginWindowRestartsTheServiceAndTheControllerStopsIt()
        {
            Support.Run(() =>
            {
                Database("60");
                using (var service = new Service())
                {
                    // Pids come from the lock file, which names the newest service process.
                    int before = service.Pid();
                    // Opening the login window restarts the service: the old process must be gone
                    // and a new one running.
                    LoginWindow();
                    int after = service.Pid();
                    Assert.False(Alive(before));
                    Assert.True(Alive(after));

                    // Stopping through the service controller by name must end the new process
                    // within 10 seconds; WaitFor hands back the last Alive result.
                    new ServiceController("newPDUservice").Stop();
                    Assert.False(WaitFor(() => Alive(after), alive => !alive, 10));
                }
            });
        }

        // Creates C:\pdu.mdb through the login window with the logging period in minutes, then
        // points the window program's service control at the built service.
        static void Database(string period)
        {
            // The database must exist before its period can be set.
            LoginWindow();
            // Stored as text in stmp's single seed row.
            Support.Sql("UPDATE stmp SET period='" + period + "'");
            Environment.SetEnvironmentVariable("PDU_SERVICE_EXE", Exe);
        }

        // Opens and closes the login window as Program.Main opens it (its Load runs).
        static void LoginWindow()
        {
            Support.Watch(() =>
            {
                var window = new login();
                window.Show();
                window.Close();
            });
        }

        static List<string> Events()
        {
            // Ordered by event time, so Last() is the newest event.
            return Support.Rows("SELECT ip,event FROM events ORDER BY eventtime").Select(r => r[0] + " " + r[1]).ToList();
        }

        // The subjects of the mails in the maildir, oldest first, folded header lines joined.
        static List<string> Subjects(string box)
        {
            string dir = Path.Combine(box, "new");
            // Until the first mail arrives, the new folder may not exist yet.
            if (!Directory.Exists(dir))
                return new List<string>();
            // Continuation lines are unfolded into single spaces so a long subject is read whole.
            // The first Subject header's text is then taken without its line ending, and a file
            // with no such header gives an empty string.
            return Directory.GetFiles(dir).OrderBy(File.GetLastWriteTime)
                .Select(f => Regex.Match(Regex.Replace(File.ReadAllText(f), @"\r?\n[ \t]+", " "), @"^Subject: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value)
                .ToList();
        }

        static T WaitFor<T>(Func<T> read, Func<T, bool> done, int seconds)
        {
            // Reads once before checking, so a condition that already holds returns at once;
            // otherwise it polls every half second until done or the deadline.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            T value = read();
            while (!done(value) && DateTime.Now < end)
            {
                Thread.Sleep(500);
                value = read();
            }
            // The last value is returned even after the deadline, so the caller's assert shows
            // what was actually read.
            return value;
        }

        // The process exists and has not ended (an ended one may stay a zombie until reaped).
        static bool Alive(int pid)
        {
            try
            {
                // In /proc/<pid>/stat the state letter follows the closing parenthesis of the
                // command name, and Z marks a zombie; pid 0 from a missing lock file counts as not
                // alive.
                return pid > 0 && !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
            }
            catch (IOException)
            {
                // No /proc entry for the pid: the process is gone.
                return false;
            }
        }

        // Debian's aiosmtpd on 127.0.0.1:25, keeping each mail as a file under box/new.
        static IDisposable Smtp(string box)
        {
            // -n skips the setuid step, -l sets the listen address, and -c names the handler
            // class, which is given the mailbox path.
            var start = new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox " + box);
            start.UseShellExecute = false;
            var server = new Server(Process.Start(start));
            // Tries to connect until it succeeds: 51 tries 200 ms apart, about 10 seconds, after
            // which the last SocketException is rethrown.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 25).Close();
                    return server;
                }
                catch (SocketException)
                {
                    if (i == 50)
                        throw;
                    Thread.Sleep(200);
                }
            }
        }

        sealed class Server : IDisposable
        {
            readonly Process process;

            public Server(Process process)
            {
                this.process = process;
            }

            public void Dispose()
            {
                // Kills only a running server, then waits until the process has ended so the next
                // server can take port 25.
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
            }
        }

        // The service started as README says, on the test's drive; Dispose ends whichever service
        // process the lock file names by then.
        sealed class Service : IDisposable
        {
            /// <summary>
            /// Read when the object is made; mono-service writes the service's pid into this file.
            /// </summary>
            readonly string lockfile = Environment.GetEnvironmentVariable("PDU_SERVICE_LOCK");

            public Service()
            {
                // -l: names the lock file and -d: the working directory, which is the folder of
                // the built service.
                var start = new ProcessStartInfo("mono-service", "-l:" + lockfile + " -d:" + Path.GetDirectoryName(Exe) + " " + Exe);
                start.UseShellExecute = false;
                // Waits only for the launcher; the service keeps running in its own process, whose
                // pid is then polled from the lock file for up to 10 seconds.
                Process.Start(start).WaitForExit();
                if (!Alive(WaitFor(Pid, pid => Alive(pid), 10)))
                    throw new Exception("the service did not start");
            }

            public int Pid()
            {
                int pid;
                // 0 when the lock file is missing or does not hold a number.
                return File.Exists(lockfile) && int.TryParse(File.ReadAllText(lockfile).Trim(), out pid) ? pid : 0;
            }

            public void Dispose()
            {
                int pid = Pid();
                // kill -9 ends the process without its stop handling; a pid that is no longer
                // alive is left alone.
                if (Alive(pid))
                    Process.Start("kill", "-9 " + pid).WaitForExit();
            }
        }
    }
}
