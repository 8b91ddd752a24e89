// Stand-in for the SnmpSharpNet library: only the members this program calls, written from its callers.
// Sends an SNMPv1 request over UDP and waits for the matching reply.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SnmpSharpNet
{
    /// <summary>Each request opens and closes its own socket, so there is nothing left to release here.</summary>
    public class UdpTransport : IDisposable
    {
        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class UdpTarget : UdpTransport
    {
        private static readonly Random random = new Random();
        private readonly IPEndPoint peer;
        private readonly int timeout;
        private readonly int retry;

        /// <param name="timeout">milliseconds to wait for each attempt's reply</param>
        /// <param name="retry">extra attempts after the first</param>
        public UdpTarget(IPAddress peer, int port, int timeout, int retry)
        {
            this.peer = new IPEndPoint(peer, port);
            this.timeout = timeout;
            this.retry = retry;
        }

        /// <summary>
        /// Sends the PDU as SNMPv1 and returns the reply whose request id and community match, even
        /// if it carries an error status. Throws when no such reply comes within the attempts.
        /// </summary>
        public SnmpPacket Request(Pdu pdu, IAgentParameters agentParameters)
        {
            if (agentParameters.Version != SnmpVersion.Ver1)
            {
                throw new NotSupportedException("Only SNMP version 1 is supported");
            }
            lock (random)
            {
                pdu.RequestId = random.Next(1, int.MaxValue);
            }
            SnmpV1Packet packet = new SnmpV1Packet();
            packet.Community = agentParameters.Community;
            packet.Pdu = pdu;
            byte[] request = packet.encode();
            byte[] community = packet.Community.Content();
            byte[] buffer = new byte[65535];
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                for (int attempt = 0; attempt <= retry; attempt++)
                {
                    socket.SendTo(request, peer);
                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                    while (true)
                    {
                        int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                        if (left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                        {
                            break;
                        }
                        SnmpV1Packet reply = new SnmpV1Packet();
                        try
                        {
                            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                            reply.decode(buffer, socket.ReceiveFrom(buffer, ref from));
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (reply.Pdu.Type == PduType.Response && reply.Pdu.RequestId == pdu.RequestId
                            && reply.Community.Content().SequenceEqual(community))
                        {
                            return reply;
                        }
                    }
                }
            }
            throw new TimeoutException("Request has reached maximum retries.");
        }
    }
}
