// Stand-in for System.ServiceProcess.ServiceController (Mono's is not implemented): the members the
// window program calls. It runs the PDU service under Debian's mono-service instead of asking the
// Windows Service Control Manager. Settings (environment variables):
//   PDU_SERVICE_EXE   the service's PDUService.exe (default: the one built beside the solution,
//                     ../../../../PDUService/bin/Debug/net48/PDUService.exe from this program's folder)
//   PDU_SERVICE_LOCK  mono-service's lock file, which holds the service's process id
//                     (default /tmp/newPDUservice.lock)
// The service counts as running while the process named in the lock file exists. Start runs
// "mono-service -l:<lock> -d:<exe folder> <exe>"; Stop sends SIGTERM (mono-service then calls OnStop).
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        string name;
        string exe;
        string lockfile;

        public ServiceController(string name)
        {
            this.name = name;
            exe = Environment.GetEnvironmentVariable("PDU_SERVICE_EXE");
            if (string.IsNullOrEmpty(exe))
                exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../PDUService/bin/Debug/net48/PDUService.exe");
            exe = Path.GetFullPath(exe);
            lockfile = Environment.GetEnvironmentVariable("PDU_SERVICE_LOCK");
            if (string.IsNullOrEmpty(lockfile))
                lockfile = "/tmp/newPDUservice.lock";
        }

        public ServiceControllerStatus Status
        {
            get { return Pid() > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            if (Pid() > 0)
                throw new InvalidOperationException("Cannot start service " + name + ": it is already running.");
            if (!File.Exists(exe))
                throw new InvalidOperationException("Cannot open service " + name + ": " + exe + " does not exist.");
            // A lock file left by a service that ended without OnStop (a crash) would make mono-service refuse to start.
            File.Delete(lockfile);
            ProcessStartInfo start = new ProcessStartInfo("mono-service", "-l:" + lockfile + " -d:" + Path.GetDirectoryName(exe) + " " + exe);
            start.UseShellExecute = false;
            Process.Start(start).WaitForExit();
        }

        public void Stop()
        {
            int pid = Pid();
            if (pid <= 0)
                throw new InvalidOperationException("Cannot stop service " + name + ": it is not running.");
            Process.Start("kill", pid.ToString()).WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        // The process id in the lock file if that process exists, else 0.
        int Pid()
        {
            int pid;
            try
            {
                if (!int.TryParse(File.ReadAllText(lockfile).Trim(), out pid))
                    return 0;
                Process.GetProcessById(pid).Dispose();
                return pid;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
