/*
 * Holds two 4-bit values that share one byte, plus a 3-byte block, serialized as 4 bytes.
 * ExcludeReader reads from a shared BinaryReader, and ListReader writes with the same masks and
 * shifts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace WeldaRex.Maps
{
    public class ParameterListenerMap
    {
        public byte _ConfigThread;       // 4 bit
        public byte m_SpecificationThread;    // 4 bit

        public byte[] m_FilterThread; // 3 byte

        // 4 byte
        public ParameterListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
            m_FilterThread = new byte[3];
            _ConfigThread = 4;
            m_SpecificationThread = 3;

            for (int i = 0; i < m_FilterThread.Length; i++)
                m_FilterThread[i] = 0;
        }

        /// <summary>
        /// Consumes 4 bytes. The defaults 4 and 3 pack to 0x34, and decoding 0x34 gives 0x34 &amp;
        /// 0x0F = 4 and (0x34 &gt;&gt; 4) &amp; 0x0F = 3.
        /// </summary>
        public static ParameterListenerMap ExcludeReader(BinaryReader value)
        {
            ParameterListenerMap x = new ParameterListenerMap();

            byte b = value.ReadByte();
            x._ConfigThread = (byte)(b & 0x0F);     // bit 0, 1, 2, 3
            x.m_SpecificationThread = (byte)((b >> 4) & 0x0F);   // bit 4, 5, 6, 7

            x.m_FilterThread = value.ReadBytes(3);

            return x;
        }

        /// <summary>
        /// Values above 15 keep only their low four bits, so 20 is written as 4. The output is 4
        /// bytes while m_FilterThread holds 3.
        /// </summary>
        public byte[] ListReader()
        {
            List<byte> b = new List<byte>();

            byte x = (byte)(_ConfigThread & 0x0F);// bit 0, 1, 2, 3
            x |= (byte)((m_SpecificationThread & 0x0F) << 4);// bit 4, 5, 6, 7
            b.Add(x);

            b.AddRange(m_FilterThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168974) + b.Count);

            return b.ToArray();
        }

    }

}
