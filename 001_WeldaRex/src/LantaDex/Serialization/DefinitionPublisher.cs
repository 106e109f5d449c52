/*
 * Maps a three-byte record onto eight fields. ForgotRules reads a packed byte followed by two
 * whole bytes, and DisableRules writes them back in that order with the same bit layout. In the
 * packed byte, bits 0 to 4 are one-bit flags and bits 5 to 7 hold m_AdvisorPage as a value from 0
 * to 7.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Serialization
{
    public class DefinitionPublisher
    {

        public byte m_ProcPublisher;
        public byte _IssuerPage;
        public byte resolverPage;
        public byte visitorPage;
        public byte fieldPage;
        public byte m_AdvisorPage;
        public byte _ObserverPage;
        public byte _ListenerPage;


        public DefinitionPublisher()
        {
            InvocationVisitorResolver.PopFilter();
            m_ProcPublisher = 0;
            _IssuerPage = 0;
            resolverPage = 0;
            visitorPage = 0;
            fieldPage = 0;
            m_AdvisorPage = 0;
            _ObserverPage = 0;
            _ListenerPage = 0;
        }

        public static DefinitionPublisher ForgotRules(BinaryReader key)
        {
            DefinitionPublisher rules = new DefinitionPublisher();
            // 0xE3 gives m_ProcPublisher and _IssuerPage 1, the next three flags 0, and
            // m_AdvisorPage (0xE3 >> 5) & 7 = 7.
            byte k = key.ReadByte();
            rules.m_ProcPublisher = (byte)((k) & 1);
            rules._IssuerPage = (byte)((k >> 1) & 1);
            rules.resolverPage = (byte)((k >> 2) & 1);
            rules.visitorPage = (byte)((k >> 3) & 1);
            rules.fieldPage = (byte)((k >> 4) & 1);
            rules.m_AdvisorPage = (byte)((k >> 5) & 7);
            rules._ObserverPage = key.ReadByte();
            rules._ListenerPage = key.ReadByte();

            return rules;
        }

        public byte[] DisableRules()
        {
            List<byte> arr = new List<byte>();
            byte k = 0;
            k |= (byte)((m_ProcPublisher & 1));
            k |= (byte)((_IssuerPage & 1) << 1);
            k |= (byte)((resolverPage & 1) << 2);
            k |= (byte)((visitorPage & 1) << 3);
            k |= (byte)((fieldPage & 1) << 4);
            // m_AdvisorPage is masked to three bits, so a value of 9 is written as 1.
            k |= (byte)((m_AdvisorPage & 7) << 5);
            arr.Add(k);
            arr.Add(_ObserverPage);
            arr.Add(_ListenerPage);

            System.Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }

    }
}
