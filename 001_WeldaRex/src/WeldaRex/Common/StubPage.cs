/*
 * Packs nine values into 8 bytes. The first byte has a 6-bit field in bits 0–5 and a 2-bit field
 * in bits 6–7. Then come a whole byte and two 16-bit values. Last is a word with three 1-bit flags
 * in bits 0–2 and a 13-bit field in bits 3–15. VisitObject reads this layout from a BinaryReader
 * and NewObject writes it, both walking the fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Common
{
    public class StubPage
    {
        public byte m_RepositoryPage;
        public byte expressionPage;
        public byte regPage;

        public Int16 _ModelPage;
        public Int16 messagePage;

        public byte _ProccesorPage;
        public byte facadePage;
        public byte _ManagerPage;

        public Int16 m_TokenPage;

        /// <summary>
        /// m_RepositoryPage 35 fits its 6-bit field (0–63), so the default first byte is 0x23.
        /// regPage 0x0F is stored whole.
        /// </summary>
        public StubPage()
        {
            InvocationVisitorResolver.PopFilter();
            m_RepositoryPage = 35;
            expressionPage = 0;
            regPage = 0xF;
            _ModelPage = 800;
            messagePage = 0;

            _ProccesorPage = 0;
            facadePage = 0;
            _ManagerPage = 0;
            m_TokenPage = 0;
            
        }

        public static StubPage VisitObject(BinaryReader value)
        {
            StubPage _returner = new StubPage();
            byte bits = value.ReadByte();
            _returner.m_RepositoryPage = (byte)(bits & 0x3F);
            _returner.expressionPage = (byte)((bits >> 6) & 0x3);
            _returner.regPage = value.ReadByte();

            _returner._ModelPage = value.ReadInt16();
            _returner.messagePage = value.ReadInt16();

            // The masks after each shift drop the sign-extension bits from ReadInt16. For example,
            // word 0xFFFF gives all three flags as 1 and m_TokenPage 0x1FFF.
            Int16 dbits = value.ReadInt16();
            _returner._ProccesorPage = (byte)(dbits & 1);
            _returner.facadePage = (byte)((dbits >> 1) & 1);
            _returner._ManagerPage = (byte)((dbits >> 2) & 1);
            _returner.m_TokenPage = (Int16)((dbits >> 3) & 0x1FFF);
            return _returner;
        }

        /// <summary>
        /// Every bit of both packed parts is assigned to a field, so any 8 bytes read by
        /// VisitObject come back unchanged on a little-endian machine. Values beyond a field's
        /// width are cut: for example, m_RepositoryPage 64 encodes as 0.
        /// </summary>
        public byte[] NewObject()
        {
            List<byte> data = new List<byte>();

            byte outbits = (byte)(m_RepositoryPage & 0x3F);
            outbits = (byte)(outbits | ((expressionPage & 3) << 6));
            data.Add(outbits);
            data.Add(regPage);

            data.AddRange(BitConverter.GetBytes(_ModelPage));
            data.AddRange(BitConverter.GetBytes(messagePage));

            // The (byte) cast keeps only the flag bit and widens back to Int16. m_TokenPage
            // shifted by 3 may land in bit 15, which still writes the intended pattern.
            Int16 dbits = (byte)(_ProccesorPage & 1);
            dbits = (Int16)(dbits | ((facadePage & 1) << 1));
            dbits = (Int16)(dbits | ((_ManagerPage & 1) << 2));
            dbits = (Int16)(dbits | ((m_TokenPage & 0x1FFF) << 3));

            data.AddRange(BitConverter.GetBytes(dbits));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167134) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
