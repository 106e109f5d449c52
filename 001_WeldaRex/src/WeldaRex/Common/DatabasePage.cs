/*
 * Reads and writes a three-byte record. GetRules unpacks five one-bit flags from bits 0 to 4 of
 * the first byte and a three-bit annotationPage from bits 5 to 7, then takes _RolePage and
 * m_CustomerPage as whole bytes. IncludeRules rebuilds the same bytes in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace WeldaRex.Common
{
    public class DatabasePage
    {
        public byte m_ErrorPage;
        public byte serializerPage;
        public byte m_PublisherPage;
        public byte pagePage;
        public byte m_ThreadPage;
        public byte annotationPage;
        public byte _RolePage;
        public byte m_CustomerPage;

        public DatabasePage()
        {
            InvocationVisitorResolver.PopFilter();
            m_ErrorPage = 0;
            serializerPage = 0;
            m_PublisherPage = 0;
            pagePage = 0;
            m_ThreadPage = 0;
            annotationPage = 0;
            _RolePage = 0;
            m_CustomerPage = 0;
        }

        public static DatabasePage GetRules(BinaryReader first)
        {
            DatabasePage rules = new DatabasePage();
            // 0x2A has bits 1, 3 and 5 set, so it gives serializerPage, pagePage and
            // annotationPage 1 and the other flags 0.
            byte k = first.ReadByte();
            rules.m_ErrorPage = (byte)((k) & 1);
            rules.serializerPage = (byte)((k >> 1) & 1);
            rules.m_PublisherPage = (byte)((k >> 2) & 1);
            rules.pagePage = (byte)((k >> 3) & 1);
            rules.m_ThreadPage = (byte)((k >> 4) & 1);
            rules.annotationPage = (byte)((k >> 5) & 7);
            rules._RolePage = first.ReadByte();
            rules.m_CustomerPage = first.ReadByte();

            return rules;
        }

        public byte[] IncludeRules()
        {
            List<byte> arr = new List<byte>();
            byte k = 0;
            // Flags are cut to one bit and annotationPage to three, so out-of-range values lose
            // their high bits instead of spilling into neighbouring fields.
            k |= (byte)((m_ErrorPage & 1));
            k |= (byte)((serializerPage & 1) << 1);
            k |= (byte)((m_PublisherPage & 1) << 2);
            k |= (byte)((pagePage & 1) << 3);
            k |= (byte)((m_ThreadPage & 1) << 4);
            k |= (byte)((annotationPage & 7) << 5);
            arr.Add(k);
            arr.Add(_RolePage);
            arr.Add(m_CustomerPage);

            System.Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }
    }
}
