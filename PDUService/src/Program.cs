using System.ServiceProcess;

namespace PDUService
{
    static class Program
    {
        /// <summary>
        /// The service's entry point: hands Service1 to the service host (the SCM on Windows,
        /// mono-service here).
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new Service1());
        }
    }
}
