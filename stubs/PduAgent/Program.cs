// Stand-in for a PDU device: the SNMPv1 agent of one power distribution unit, answering GET and SET
// on UDP port 161 of a loopback address from a plain text data file.
//
//   mono PduAgent.exe <loopback-address> <datafile>      e.g. mono PduAgent.exe 127.0.0.2 outlet.txt
//
// Data file: one object a line, "OID TYPE VALUE"; blank lines and lines starting with # are skipped.
//   TYPE s = OctetString text (the rest of the line, may be empty or hold spaces; $ADDR becomes the
//            agent's address), i = Integer32, x = OctetString as hex bytes ("0A 0B 0C"),
//            t = TimeTicks, o = object identifier.
// GET answers with community "public" or "private", SET only with "private"; any other community
// or PDU type gets no answer, as a v1 agent does. A SET stores the value as sent (with the type it
// was sent with) until the program ends. An OID the file does not hold fails the whole request with
// noSuchName (2) and error-index = its 1-based position, the varbinds echoed unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SnmpSharpNet;

namespace PduAgent
{
    class Program
    {
        const int NoSuchName = 2;

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono PduAgent.exe <loopback-address> <datafile>");
                return 1;
            }
            IPAddress address = IPAddress.Parse(args[0]);
            Dictionary<string, AsnType> objects = Load(args[1], args[0]);
            UdpClient udp = new UdpClient(new IPEndPoint(address, 161));
            Console.WriteLine("PduAgent {0}:161 serving {1} objects from {2}", args[0], objects.Count, args[1]);
            while (true)
            {
                IPEndPoint from = null;
                byte[] data = udp.Receive(ref from);
                SnmpV1Packet request = new SnmpV1Packet();
                try
                {
                    request.decode(data, data.Length);
                }
                catch (Exception)
                {
                    continue;
                }
                SnmpV1Packet reply = Answer(request, objects);
                if (reply != null)
                {
                    byte[] output = reply.encode();
                    udp.Send(output, output.Length, from);
                }
            }
        }

        static Dictionary<string, AsnType> Load(string path, string address)
        {
            Dictionary<string, AsnType> objects = new Dictionary<string, AsnType>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                Oid oid = new Oid(parts[0]);
                string value = parts.Length > 2 ? parts[2] : "";
                switch (parts[1])
                {
                    case "s": objects[oid.ToString()] = new OctetString(value.Replace("$ADDR", address)); break;
                    case "i": objects[oid.ToString()] = new Integer32(int.Parse(value)); break;
                    case "x": objects[oid.ToString()] = new OctetString(value.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray()); break;
                    case "t": objects[oid.ToString()] = new TimeTicks(uint.Parse(value)); break;
                    case "o": objects[oid.ToString()] = new Oid(value); break;
                    default: throw new FormatException("Unknown type in line: " + line);
                }
            }
            return objects;
        }

        static SnmpV1Packet Answer(SnmpV1Packet request, Dictionary<string, AsnType> objects)
        {
            string community = request.Community.ToString();
            bool get = request.Pdu.Type == PduType.Get && (community == "public" || community == "private");
            bool set = request.Pdu.Type == PduType.Set && community == "private";
            if (!get && !set)
            {
                return null;
            }
            SnmpV1Packet reply = new SnmpV1Packet();
            reply.Community = request.Community;
            reply.Pdu = new Pdu(PduType.Response);
            reply.Pdu.RequestId = request.Pdu.RequestId;
            int index = 0;
            foreach (Vb vb in request.Pdu.VbList)
            {
                index++;
                if (!objects.ContainsKey(vb.Oid.ToString()))
                {
                    reply.Pdu.ErrorStatus = NoSuchName;
                    reply.Pdu.ErrorIndex = index;
                    break;
                }
            }
            foreach (Vb vb in request.Pdu.VbList)
            {
                if (reply.Pdu.ErrorStatus != 0)
                {
                    reply.Pdu.VbList.Add(vb.Oid, vb.Value);
                    continue;
                }
                if (set)
                {
                    objects[vb.Oid.ToString()] = vb.Value;
                }
                reply.Pdu.VbList.Add(vb.Oid, objects[vb.Oid.ToString()]);
            }
            return reply;
        }
    }
}
