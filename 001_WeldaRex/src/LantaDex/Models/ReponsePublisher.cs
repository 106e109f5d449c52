/*
 * Handles a three-byte record. The first byte holds eight one-bit flags, from bit 0 for
 * _RegistryPublisher up to bit 7 for _MapperPublisher, and the next two bytes are factoryPublisher
 * and m_TaskPublisher as whole values. ManageRules reads the record, and MapRules writes the
 * fields back in the same order and bit positions, so a record that is read and then written comes
 * out unchanged.
 */
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Models
{
    public class ReponsePublisher
    {
        public byte _RegistryPublisher;
        public byte contextPublisher;
        public byte m_ClassPublisher;
        public byte _IndexerPublisher;
        public byte algoPublisher;
        public byte _RequestPublisher;
        public byte m_BridgePublisher;
        public byte _MapperPublisher;
        public byte factoryPublisher;
        public byte m_TaskPublisher;

        public ReponsePublisher()
        {
            InvocationVisitorResolver.PopFilter();
            _RegistryPublisher = 0;
            contextPublisher = 0;
            m_ClassPublisher = 0;
            _IndexerPublisher = 0;
            algoPublisher = 0;
            _RequestPublisher = 0;
            m_BridgePublisher = 0;
            _MapperPublisher = 0;
            factoryPublisher = 0;
            m_TaskPublisher = 0;
        }

        public static ReponsePublisher ManageRules(BinaryReader asset)
        {
            ReponsePublisher rules = new ReponsePublisher();
            // Every bit of this byte maps to a field; 0x81 gives _RegistryPublisher and
            // _MapperPublisher 1 and the other six flags 0.
            byte k = asset.ReadByte();
            rules._RegistryPublisher = (byte)((k) & 1);
            rules.contextPublisher = (byte)((k >> 1) & 1);
            rules.m_ClassPublisher = (byte)((k >> 2) & 1);
            rules._IndexerPublisher = (byte)((k >> 3) & 1);
            rules.algoPublisher = (byte)((k >> 4) & 1);
            rules._RequestPublisher = (byte)((k >> 5) & 1);
            rules.m_BridgePublisher = (byte)((k >> 6) & 1);
            rules._MapperPublisher = (byte)((k >> 7) & 1);
            rules.factoryPublisher = asset.ReadByte();
            rules.m_TaskPublisher = asset.ReadByte();

            return rules;
        }

        public byte[] MapRules()
        {
            List<byte> arr = new List<byte>();
            byte k = 0;
            // Each flag is masked to its lowest bit, so a field holding 2 contributes nothing. The
            // shifted bits never overlap, which lets them be combined with OR.
            k |= (byte)((_RegistryPublisher & 1));
            k |= (byte)((contextPublisher & 1) << 1);
            k |= (byte)((m_ClassPublisher & 1) << 2);
            k |= (byte)((_IndexerPublisher & 1) << 3);
            k |= (byte)((algoPublisher & 1) << 4);
            k |= (byte)((_RequestPublisher & 1) << 5);
            k |= (byte)((m_BridgePublisher & 1) << 6);
            k |= (byte)((_MapperPublisher & 1) << 7);
            arr.Add(k);
            arr.Add(factoryPublisher);
            arr.Add(m_TaskPublisher);

            System.Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }

    }
}
