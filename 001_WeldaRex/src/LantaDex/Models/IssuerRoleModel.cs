/*
 * Converts a five-byte record to and from thirteen fields. RemoveRules unpacks bit fields from
 * each byte, and QueryRules packs them back with the same masks and shifts. Bytes 0 and 2 share
 * one layout (a one-bit flag, a four-bit value and a three-bit value), bytes 1 and 3 carry a
 * two-bit value, and byte 4 carries two flags. _InstancePage, _StatusPage and rulePage are zeroed
 * on read and never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Models
{
    public class IssuerRoleModel
    {

        public byte exceptionPage;
        public byte m_RulesPage;
        public byte _ObjectPage;
        public byte m_ReaderPage;
        public byte _InstancePage;
        public byte m_ParserPage;
        public byte basePage;
        public byte refPage;
        public byte _SystemPage;
        public byte _StatusPage;
        public byte _TagPage;
        public byte m_ProductPage;
        public byte rulePage;

        public IssuerRoleModel()
        {
            InvocationVisitorResolver.PopFilter();
            exceptionPage = 1;
            m_RulesPage = 3;
            _ObjectPage = 0;
            m_ReaderPage = 2;
            _InstancePage = 0;
            m_ParserPage = 1;
            basePage = 3;
            refPage = 0;
            _SystemPage = 2;
            _StatusPage = 0;
            _TagPage = 0;
            m_ProductPage = 0;
            rulePage = 0;
        }

        public static IssuerRoleModel RemoveRules(BinaryReader config)
        {
            IssuerRoleModel rules = new IssuerRoleModel();
            // Byte 0x67 splits into exceptionPage 1, m_RulesPage (0x67 >> 1) & 15 = 3 and
            // _ObjectPage (0x67 >> 5) & 7 = 3.
            byte k = config.ReadByte();
            rules.exceptionPage = (byte)((k) & 1);
            rules.m_RulesPage = (byte)((k >> 1) & 15);
            rules._ObjectPage = (byte)((k >> 5) & 7);

            k = config.ReadByte();
            rules.m_ReaderPage = (byte)((k) & 3);
            rules._InstancePage = 0;

            k = config.ReadByte();
            rules.m_ParserPage = (byte)((k) & 1);
            rules.basePage = (byte)((k >> 1) & 15);
            rules.refPage = (byte)((k >> 5) & 7);

            k = config.ReadByte();
            rules._SystemPage = (byte)((k) & 3);
            rules._StatusPage = 0;

            k = config.ReadByte();
            rules._TagPage = (byte)((k) & 1);
            rules.m_ProductPage = (byte)((k >> 1) & 1);
            rules.rulePage = 0;

            return rules;
        }

        public byte[] QueryRules()
        {
            List<byte> arr = new List<byte>();
            // Values wider than their mask are cut on write: m_RulesPage set to 17 is stored as 1,
            // because 17 & 15 = 1.
            byte k = (byte)(((exceptionPage) & 1)
                            | ((m_RulesPage & 15) << 1)
                            | ((_ObjectPage & 7) << 5));
            arr.Add(k);

            // Only the low two bits of this byte carry data; the other six are written as zero.
            k = (byte)(((m_ReaderPage) & 3));
            arr.Add(k);

            k = (byte)(((m_ParserPage) & 1)
                       | ((basePage & 15) << 1)
                       | ((refPage & 7) << 5));
            arr.Add(k);

            k = (byte)(((_SystemPage) & 3));
            arr.Add(k);

            k = (byte)(((_TagPage) & 1)
                       | ((m_ProductPage & 1) << 1));
            arr.Add(k);

            Console.WriteLine("written n bytes:" + arr.Count);
            return arr.ToArray();
        }
    }
}
