using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using SnmpSharpNet;

namespace Tests
{
    // A PDU device stand-in (stubs/PduAgent) answering on a loopback address while the test holds it.
    sealed class Agent : IDisposable
    {
        readonly Process process;
        public readonly string Ip;

        // kind: "outlet", "metering" or "ats", the data files beside PduAgent.exe.
        public Agent(string ip, string kind)
        {
            Ip = ip;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "PduAgent.exe " + ip + " " + kind + ".txt");
            start.WorkingDirectory = dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            for (int i = 0; Get("1.3.6.1.2.1.1.5.0") == null; i++)
            {
                if (i == 50)
                    throw new Exception("PduAgent on " + ip + " does not answer");
                Thread.Sleep(200);
            }
        }

        // The object's value as the program reads it, or null when nothing answers.
        public string Get(string oid)
        {
            return Request(PduType.Get, "public", oid, null);
        }

        // Writes the object on the device (community "private"), as the edit dialogs do.
        public void Set(string oid, AsnType value)
        {
            Request(PduType.Set, "private", oid, value);
        }

        string Request(PduType type, string community, string oid, AsnType value)
        {
            var target = new UdpTarget((IPAddress)new IpAddress(Ip), 161, 300, 0);
            var pdu = new Pdu(type);
            if (value == null)
                pdu.VbList.Add(oid);
            else
                pdu.VbList.Add(new Oid(oid), value);
            try
            {
                var result = (SnmpV1Packet)target.Request(pdu, new AgentParameters(SnmpVersion.Ver1, new OctetString(community)));
                return result.Pdu.ErrorStatus != 0 ? "N/A" : result.Pdu.VbList[0].Value.ToString();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                target.Dispose();
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}
