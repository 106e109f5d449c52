/*
 * Packs five fields into one byte and unpacks them again. Bits 0 to 3 are single flags, and bits 4
 * to 7 hold _IteratorPage as a four-bit value. CollectRules reads the byte, and RateRules rebuilds
 * it with the same masks and shifts.
 */
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Definitions
{
    public class ParamsPublisherDef
    {
        public byte _StatePage;
        public byte _AdapterPage;
        public byte _ParamsPage;
        public byte m_DecoratorPage;
        public byte _IteratorPage;


        public ParamsPublisherDef()
        {
            InvocationVisitorResolver.PopFilter();
            _StatePage = 1;
            _AdapterPage = 1;
            _ParamsPage = 1;
            m_DecoratorPage = 1;
            _IteratorPage = 0;
        }

        public static ParamsPublisherDef CollectRules(BinaryReader v)
        {
            ParamsPublisherDef rules = new ParamsPublisherDef();
            byte k = v.ReadByte();
            rules._StatePage = (byte)((k) & 1);
            rules._AdapterPage = (byte)((k >> 1) & 1);
            rules._ParamsPage = (byte)((k >> 2) & 1);
            rules.m_DecoratorPage = (byte)((k >> 3) & 1);
            // Upper nibble: for 0xA5 the flags come out 1, 0, 1, 0 and _IteratorPage is 10, and
            // RateRules turns those values back into 0xA5.
            rules._IteratorPage = (byte)((k >> 4) & 15);

            return rules;
        }

        public byte[] RateRules()
        {
            List<byte> arr = new List<byte>();
            byte k = 0;
            k |= (byte)((_StatePage & 1));
            k |= (byte)((_AdapterPage & 1) << 1);
            k |= (byte)((_ParamsPage & 1) << 2);
            k |= (byte)((m_DecoratorPage & 1) << 3);
            k |= (byte)((_IteratorPage & 15) << 4);
            arr.Add(k);

            System.Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }

    }
}
