/*
 * Stores a 2-bit and a 6-bit field packed into one byte, followed by a raw 16-bit value, 3 bytes
 * in all. InvokeObject reads this layout and LogoutObject writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Maps
{
    public class DefinitionPage
    {
        public byte procPage;
        public byte _IssuerThread;
        public Int16 m_ResolverThread;

        public DefinitionPage()
        {
            InvocationVisitorResolver.PopFilter();
            procPage = 0;
            _IssuerThread = 0;
            // This default is stored as is, and the other two fields encode to a first byte of 0.
            m_ResolverThread = 0x1555;
        }

        public static DefinitionPage InvokeObject(BinaryReader v)
        {
            DefinitionPage _returner = new DefinitionPage();
            byte bits = v.ReadByte();
            _returner.procPage = (byte)(bits & 3);
            _returner._IssuerThread = (byte)((bits >> 2) & 0x3F);
            // Taken without masking, so all 16 bits, including the sign bit, go straight into
            // m_ResolverThread.
            Int16 dbits = v.ReadInt16();
            _returner.m_ResolverThread = dbits;
            return _returner;
        }

        public byte[] LogoutObject()
        {
            List<byte> data = new List<byte>();
            // Two bits plus six bits fill the byte. For example, procPage 3 and _IssuerThread 1
            // give 3 | (1 << 2) = 0x07.
            byte bits = (byte)(procPage & 3);
            bits = (byte)(bits | ((_IssuerThread & 0x3F) << 2));
            //1 bytes filled out
            data.Add(bits);
            data.AddRange(BitConverter.GetBytes(m_ResolverThread));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167382) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
