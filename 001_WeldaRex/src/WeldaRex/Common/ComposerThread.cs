/*
 * Holds a 16-bit value and a 10-byte block, serialized as 12 bytes. CollectReader reads the two in
 * that order from a shared reader, and RateReader writes them back in the same order.
 * ProccesorAdvisorMapper stores four of these records back to back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace WeldaRex.Common
{

    public class ComposerThread
    {
        public ushort predicateThread; // 2 byte

        public byte[] _AccountThread;  // 10 byte

        public ComposerThread()
        {
            InvocationVisitorResolver.PopFilter();
            _AccountThread = new byte[10];
            predicateThread = 0;

            for (int i = 0; i < _AccountThread.Length; i++)
                _AccountThread[i] = 0;
        }

        /// <summary>
        /// Consumes 12 bytes from the caller's reader. At the end of the stream ReadUInt16 throws,
        /// while ReadBytes(10) may return fewer bytes.
        /// </summary>
        public static ComposerThread CollectReader(BinaryReader config)
        {
            ComposerThread x = new ComposerThread();

            x.predicateThread = config.ReadUInt16();
            x._AccountThread = config.ReadBytes(10);

            return x;
        }

        /// <summary>
        /// A value of 200 is written as C8 00 on a little-endian machine, followed by the ten block
        /// bytes.
        /// </summary>
        public byte[] RateReader()
        {
            List<byte> b = new List<byte>();

            b.AddRange(BitConverter.GetBytes(predicateThread));
            b.AddRange(_AccountThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168628) + b.Count);

            return b.ToArray();

        }

    }
}
