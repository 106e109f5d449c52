/*
 * Converts an 81-byte block to and from fields: 3 status bytes, one byte split into two 4-bit
 * values, four 12-byte ComposerThread records, one whole byte, one byte of which only bit 0 is
 * kept, and 27 parameter bytes (3 + 1 + 48 + 1 + 1 + 27 = 81). The byte-array constructor decodes
 * in that order from one BinaryReader, and ResolveReader encodes in the same order, printing and
 * logging the length. A constructor must run before ResolveReader, because ResolveReader
 * dereferences every array and record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Common;
using WeldaRex.Resolver;

namespace WeldaRex.Mappers
{
    public class ProccesorAdvisorMapper
    {
        private const byte REGEX_CONFIG_TRANSFORMER = 200;
        /// <summary>
        /// Sets both the allocated size and the number of bytes read for the trailing parameters,
        /// so changing it changes the block length.
        /// </summary>
        private const byte PARAMETERS_COUNT = 27;
        private WeldaRex.Rules.HelperField systemThread;

        public byte[] m_StatusThread;          // 3 byte

        public byte _TagThread;            // 4 bit
        public byte _ProductThread;         // 4 bit

        public ComposerThread _RuleThread;       // 12 byte   // Order to TWS
        public ComposerThread _ComparatorThread;      // 12 byte   // Order from TWS

        public ComposerThread singletonThread;              // 12 byte   // Contract to TWS
        public ComposerThread broadcasterThread;         // 12 byte    // Contract to TWS

        public byte watcherThread;          // 1 byte
        public byte m_WorkerThread;          // 1 bit

        public byte[] parameterThread;      // 27 byte
                                                   // 81 byte
        public ProccesorAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
            systemThread = WeldaRex.Rules.HelperField.CalculateError();
            m_StatusThread = new byte[3];
            parameterThread = new byte[PARAMETERS_COUNT];

            m_StatusThread = new byte[3];
            _TagThread = 4;               // 0x4
            _ProductThread = 0;            // DEFAULT

            // The four records get rising defaults of 0, 200, 400 and 800. For example, 800 is
            // 0x0320 and is written as 20 03 on a little-endian machine.
            _RuleThread = new ComposerThread();
            _RuleThread.predicateThread = 0;         // 0 MINIMUM

            _ComparatorThread = new ComposerThread();
            _ComparatorThread.predicateThread = REGEX_CONFIG_TRANSFORMER;  // 200 MINIMUM

            singletonThread = new ComposerThread();
            singletonThread.predicateThread = 400;        // 400 MINIMUM

            broadcasterThread = new ComposerThread();
            broadcasterThread.predicateThread = 800;       // 800 MINIMUM

            watcherThread = 0;           // DEFAULT
            m_WorkerThread = 0;           // DEFAULT

            for (int i = 0; i < parameterThread.Length; i++)
                parameterThread[i] = 0;      // DEFAULT
        }

        /// <summary>
        /// Expects at least 81 bytes and ignores anything beyond them. A short array makes ReadByte
        /// or ReadUInt16 throw EndOfStreamException.
        /// </summary>
        public ProccesorAdvisorMapper(byte[] def)
        {
            InvocationVisitorResolver.PopFilter();
            systemThread = WeldaRex.Rules.HelperField.CalculateError();
            m_StatusThread = new byte[3];
            parameterThread = new byte[PARAMETERS_COUNT];

            CloneReader();

            MemoryStream stream = new MemoryStream(def);
            BinaryReader config = new BinaryReader(stream);

            m_StatusThread = config.ReadBytes(3);

            // Worked example: 0x34 yields _TagThread = 0x34 & 0x0F = 4 and _ProductThread = (0x34
            // >> 4) & 0x0F = 3.
            byte x = config.ReadByte();
            _TagThread = (byte)(x & 0x0F);        // bit 0, 1, 2, 3
            _ProductThread = (byte)((x >> 4) & 0x0F);     // bit 4, 5, 6, 7

            _RuleThread = ComposerThread.CollectReader(config); // order to TWS
            _ComparatorThread = ComposerThread.CollectReader(config); // order from TWS

            singletonThread = ComposerThread.CollectReader(config);  // contract to TWS
            broadcasterThread = ComposerThread.CollectReader(config); // contract from TWS

            watcherThread = config.ReadByte();

            // Only bit 0 is kept, so 0x03 reads back as 1, and ResolveReader writes the upper
            // seven bits as zero.
            x = config.ReadByte();
            m_WorkerThread = (byte)(x & 0x01);        // bit 0

            parameterThread = config.ReadBytes(PARAMETERS_COUNT);
        }

        private void CloneReader()
        {
            m_StatusThread = null;

            _RuleThread = null;
            _ComparatorThread = null;

            singletonThread = null;
            broadcasterThread = null;
        }

        internal byte[] ResolveReader()
        {
            List<byte> b = new List<byte>();

            b.AddRange(m_StatusThread);

            // The masks keep each nibble in place, so a _TagThread above 15 loses its high bits;
            // for example, 18 is written as 2.
            byte x = (byte)(_TagThread & 0x0F);           // bit 0, 1, 2, 3
            x |= (byte)((_ProductThread & 0x0F) << 4);    // bit 4, 5, 6, 7
            b.Add(x);

            // order to TWS
            b.AddRange(_RuleThread.RateReader());

            // order from TWS
            b.AddRange(_ComparatorThread.RateReader());

            // contract to TWS
            b.AddRange(singletonThread.RateReader());
            b.AddRange(broadcasterThread.RateReader());

            // Written whole, so any value 0 to 255 round-trips.
            b.Add(watcherThread);

            x = (byte)(m_WorkerThread & 0x01);        // bit 0
            b.Add(x);

            // parameters
            b.AddRange(parameterThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168558) + b.Count);
            systemThread.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168558) + b.Count);

            return b.ToArray();

        }

    }
}
