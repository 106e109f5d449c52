/*
 * Packs six values into 3 bytes. The first byte holds a 1-bit, a 5-bit and a 2-bit field. A 16-bit
 * word follows, with a 1-bit field in bit 0, a 5-bit field in bits 1–5 and a 10-bit field in bits
 * 6–15. CountObject reads this layout from a BinaryReader and CalcObject writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using LantaDex.Models;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Connections
{
    public class VisitorThread
    {
        public byte fieldThread;
        public byte m_AdvisorThread;
        public byte _ObserverThread;
        public byte _ListenerThread;
        public byte databaseThread;
        public Int16 errorThread;


        /// <summary>
        /// The defaults encode as a first byte of 9 &lt;&lt; 1 = 0x12 and a word of 9 &lt;&lt; 1 =
        /// 0x0012.
        /// </summary>
        public VisitorThread()
        {
            InvocationVisitorResolver.PopFilter();
            fieldThread = 0;
            m_AdvisorThread = 9;
            _ObserverThread = 0;

            _ListenerThread = 0;
            databaseThread = 9;
            errorThread = 0;
        }

        public static VisitorThread CountObject(BinaryReader reader)
        {
            VisitorThread _returner = new VisitorThread();
            byte bits = reader.ReadByte();
            _returner.fieldThread = (byte)(bits & 1);
            _returner.m_AdvisorThread = (byte)((bits >> 1) & 0x1F);
            _returner._ObserverThread = (byte)((bits >> 6) & 3);

            // ReadInt16 sign-extends, so the right shifts can pull in copies of the top bit. The
            // masks drop them: for example, word 0xFFC0 gives errorThread 0x3FF rather than a
            // negative value.
            Int16 dbits = reader.ReadInt16();
            _returner._ListenerThread = (byte)(dbits & 1);
            _returner.databaseThread = (byte)((dbits >> 1) & 0x1F);
            _returner.errorThread = (Int16)((dbits >> 6) & 0x3FF);
            return _returner;
        }

        /// <summary>
        /// The output is always 3 bytes. The 16-bit word goes through BitConverter in machine byte
        /// order.
        /// </summary>
        public byte[] CalcObject()
        {
            List<byte> data = new List<byte>();
            byte bits = (byte)(fieldThread & 1);
            bits = (byte)(bits | ((m_AdvisorThread & 0x1F) << 1));
            bits = (byte)(bits | ((_ObserverThread & 3) << 6));

            data.Add(bits);

            Int16 dbits = (Int16)(_ListenerThread & 1);
            dbits = (Int16)(dbits | ((databaseThread & 0x1F) << 1));
            dbits = (Int16)(dbits | ((errorThread & 0x3FF) << 6));

            data.AddRange(BitConverter.GetBytes(dbits));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167436) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
