/*
 * Packs twelve flag and setting fields into a fixed 12-byte block: three bytes of bit fields, then
 * three whole bytes, then a 6-byte tail. PushReader decodes the block from a shared BinaryReader,
 * and InstantiateReader encodes it with the same masks and shifts. A value wider than its bit
 * width keeps only its low bits when written; for example, m_CallbackThread = 5 is written as 5 &
 * 0x03 = 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Connections
{
    public class GetterThread
    {
        public byte strategyThread;         // 1 bit    // For export
        public byte m_CallbackThread;         // 2 bit    // For TWS set
        public byte _MockThread;          // 5 bit    // For invoke
        public byte printerThread;         // 1 bit    // For testing
        public byte m_ValThread;            // 1 bit    // For finance
        public byte _StructThread;         // 6 bit    // For development
        public byte _SetterThread;         // 1 bit    // For flat
        public byte m_ContainerThread;          // 7 bit    // For debug
        public byte collectionThread;          // 1 byte    // For watch
        public byte m_InterpreterThread;         // 1 byte    // For sandbox  
        public byte m_TemplateThread;          // 1 byte    // For reserved
        public byte[] m_MerchantThread;      // 6 byte    // For extended
        /// <summary>
        /// Only printerThread (1) and collectionThread (5) are non-zero by default, so a default
        /// instance encodes as 00 01 00 05 00 00 followed by six zero bytes.
        /// </summary>
        public GetterThread()
        {
            InvocationVisitorResolver.PopFilter();
            m_MerchantThread = new byte[6];
            strategyThread = 0;            // EXPORT   0
            m_CallbackThread = 0;            // TWS      0
            _MockThread = 0;            // INVOKE   0
            printerThread = 1;            // TESTING  1
            m_ValThread = 0;            // FINANCE  0
            _StructThread = 0;            // DEVELOP  0
            _SetterThread = 0;            // FLAT     0
            m_ContainerThread = 0;            // DEBUG    0
            collectionThread = 5;            // WATCH    5
            m_InterpreterThread = 0;            // SANDBOX  0
            m_TemplateThread = 0;            // RESERVED 0
            for (int i = 0; i < m_MerchantThread.Length; i++)
                m_MerchantThread[i] = 0;     // RESERVED 0
        }

        /// <summary>
        /// Consumes exactly 12 bytes from the caller's reader and leaves it positioned for whatever
        /// is read next. Worked example: a first byte of 0x2D (45) gives strategyThread 45 &amp; 1
        /// = 1, m_CallbackThread (45 &gt;&gt; 1) &amp; 3 = 2 and _MockThread (45 &gt;&gt; 3) &amp;
        /// 0x1F = 5. A truncated stream makes ReadByte throw EndOfStreamException, while
        /// ReadBytes(6) may return fewer than six bytes.
        /// </summary>
        public static GetterThread PushReader(BinaryReader first)
        {
            GetterThread result = new GetterThread();

            byte x = first.ReadByte();
            result.strategyThread = (byte)(x & 0x01);        // bit 0
            result.m_CallbackThread = (byte)((x >> 1) & 0x03);        // bit 1,2
            result._MockThread = (byte)((x >> 3) & 0x1F);        // bit 3,4,5,6,7

            // The second byte splits into 1 + 1 + 6 bits and the third into 1 + 7 bits, mirroring
            // the packing in InstantiateReader.
            x = first.ReadByte();
            result.printerThread = (byte)(x & 0x01);        // bit 0
            result.m_ValThread = (byte)((x >> 1) & 0x01);        // bit 1
            result._StructThread = (byte)((x >> 2) & 0x3F);        // bit 2,3,4,5,6,7

            x = first.ReadByte();
            result._SetterThread = (byte)(x & 0x01);        // bit 0
            result.m_ContainerThread = (byte)((x >> 1) & 0x7F);        // bit 1,2,3,4,5,6,7

            result.collectionThread = first.ReadByte();
            result.m_InterpreterThread = first.ReadByte();
            result.m_TemplateThread = first.ReadByte();

            result.m_MerchantThread = first.ReadBytes(6);

            return result;
        }

        /// <summary>
        /// Inverse of PushReader: 1 | (2 &lt;&lt; 1) | (5 &lt;&lt; 3) rebuilds 0x2D. The masks keep
        /// each field inside its own bits so it cannot spill into a neighbour. The output is 12
        /// bytes only while m_MerchantThread stays 6 bytes long.
        /// </summary>
        public byte[] InstantiateReader()
        {
            List<byte> b = new List<byte>();

            // byte 0
            byte x = 0;
            x = (byte)(strategyThread & 0x01);        // bit 0
            x |= (byte)((m_CallbackThread & 0x03) << 1);    // bit 1,2
            x |= (byte)((_MockThread & 0x1F) << 3);    // bit 3,4,5,6,7

            b.Add(x);

            // byte 1
            x = 0;
            x = (byte)(printerThread & 0x01);        // bit 0
            x |= (byte)((m_ValThread & 0x01) << 1);    // bit 1
            x |= (byte)((_StructThread & 0x3F) << 2);    // bit 2,3,4,5,6,7

            b.Add(x);

            // byte 2
            x = 0;
            x = (byte)(_SetterThread & 0x01);        // bit 0
            x |= (byte)((m_ContainerThread & 0x7F) << 1);    // bit 1,2,3,4,5,6,7

            b.Add(x);

            // These three bytes are written whole, with no masking, so any value 0 to 255
            // round-trips.
            b.Add(collectionThread);
            b.Add(m_InterpreterThread);
            b.Add(m_TemplateThread);

            b.AddRange(m_MerchantThread);

            // Prints the encoded length after a message fetched by AwakeSingleton.
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169028) + b.Count);

            return b.ToArray();
        }

    }

}
