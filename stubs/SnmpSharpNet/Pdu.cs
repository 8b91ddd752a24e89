// Stand-in for the SnmpSharpNet library: only the members this program calls, written from its callers.
// The SNMPv1 PDU, its variable bindings, and the v1 message (version, community, PDU) in BER.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    public enum PduType : byte
    {
        Get = 0xA0,
        Response = 0xA2,
        Set = 0xA3
    }

    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1
    }

    public class Vb
    {
        public Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value;
        }

        public Oid Oid { get; private set; }

        public AsnType Value { get; set; }
    }

    public class VbCollection : IEnumerable<Vb>
    {
        private readonly List<Vb> list = new List<Vb>();

        /// <summary>Adds the OID (with or without a leading dot) with a Null value, as a GET asks.</summary>
        public void Add(string oid)
        {
            Add(new Oid(oid), new Null());
        }

        public void Add(Oid oid, AsnType value)
        {
            list.Add(new Vb(oid, value));
        }

        public Vb this[int index]
        {
            get { return list[index]; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator<Vb> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Pdu
    {
        public Pdu(PduType type)
        {
            Type = type;
            VbList = new VbCollection();
        }

        public PduType Type { get; set; }

        public int RequestId { get; set; }

        /// <summary>Non-zero when the agent refused the request (2 = noSuchName).</summary>
        public int ErrorStatus { get; set; }

        /// <summary>1-based index of the varbind the error status is about.</summary>
        public int ErrorIndex { get; set; }

        public VbCollection VbList { get; private set; }
    }

    public abstract class SnmpPacket
    {
        public Pdu Pdu { get; set; }
    }

    public class SnmpV1Packet : SnmpPacket
    {
        public SnmpV1Packet()
        {
            Community = new OctetString("");
            Pdu = new Pdu(PduType.Get);
        }

        public OctetString Community { get; set; }

        /// <summary>The whole message in BER.</summary>
        public byte[] encode()
        {
            List<byte> vbs = new List<byte>();
            foreach (Vb vb in Pdu.VbList)
            {
                List<byte> pair = new List<byte>();
                vb.Oid.Encode(pair);
                vb.Value.Encode(pair);
                Ber.WriteTlv(vbs, SnmpConstants.Sequence, pair.ToArray());
            }
            List<byte> pdu = new List<byte>();
            new Integer32(Pdu.RequestId).Encode(pdu);
            new Integer32(Pdu.ErrorStatus).Encode(pdu);
            new Integer32(Pdu.ErrorIndex).Encode(pdu);
            Ber.WriteTlv(pdu, SnmpConstants.Sequence, vbs.ToArray());
            List<byte> message = new List<byte>();
            new Integer32((int)SnmpVersion.Ver1).Encode(message);
            Community.Encode(message);
            Ber.WriteTlv(message, (byte)Pdu.Type, pdu.ToArray());
            List<byte> output = new List<byte>();
            Ber.WriteTlv(output, SnmpConstants.Sequence, message.ToArray());
            return output.ToArray();
        }

        /// <summary>Reads a v1 message from the first length bytes of buffer; throws on anything else.</summary>
        public int decode(byte[] buffer, int length)
        {
            byte tag;
            BerReader message = new BerReader(buffer, 0, length).ReadConstructed(out tag);
            if (tag != SnmpConstants.Sequence || message.ReadInteger() != (int)SnmpVersion.Ver1)
            {
                throw new FormatException("Not an SNMPv1 message");
            }
            Community = message.ReadValue() as OctetString;
            if (Community == null)
            {
                throw new FormatException("Community expected");
            }
            BerReader pdu = message.ReadConstructed(out tag);
            Pdu = new Pdu((PduType)tag);
            Pdu.RequestId = pdu.ReadInteger();
            Pdu.ErrorStatus = pdu.ReadInteger();
            Pdu.ErrorIndex = pdu.ReadInteger();
            BerReader vbs = pdu.ReadConstructed(out tag);
            while (vbs.More)
            {
                BerReader pair = vbs.ReadConstructed(out tag);
                Oid oid = pair.ReadValue() as Oid;
                if (tag != SnmpConstants.Sequence || oid == null)
                {
                    throw new FormatException("Varbind expected");
                }
                Pdu.VbList.Add(oid, pair.ReadValue());
            }
            return length;
        }
    }

    public interface IAgentParameters
    {
        SnmpVersion Version { get; }

        OctetString Community { get; }
    }

    public class AgentParameters : IAgentParameters
    {
        public AgentParameters(OctetString community) : this(SnmpVersion.Ver1, community)
        {
        }

        public AgentParameters(SnmpVersion version, OctetString community)
        {
            Version = version;
            Community = community;
        }

        public SnmpVersion Version { get; set; }

        public OctetString Community { get; set; }
    }
}
