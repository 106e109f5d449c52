/*
 * Combines a 3-byte header, a ParameterListenerMap and a GetterThread into one 19-byte block (3 +
 * 4 + 12). The byte-array constructor reads the three parts in that order from one BinaryReader,
 * and each part reader advances it past its own bytes. QueryReader writes the parts back in the
 * same order, prints the header length and then prints and logs the total.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LantaDex.Connections;
using WeldaRex.Maps;
using WeldaRex.Resolver;

namespace LantaDex.Objects
{
    public class ContainerCustomerObject
    {
        private WeldaRex.LogBinMsg attributeThread;

        public byte[] globalThread;       // 3 byte

        public ParameterListenerMap m_ServerThread;
        public GetterThread mappingThread;

        public ContainerCustomerObject()
        {
            InvocationVisitorResolver.PopFilter();
            attributeThread = WeldaRex.LogBinMsg.getLog();
            globalThread = new byte[3];


            globalThread = new byte[3];
            m_ServerThread = new ParameterListenerMap();
            mappingThread = new GetterThread();
        }

        /// <summary>
        /// The array must hold all 19 bytes. A short array makes a ReadByte call in the part
        /// readers throw EndOfStreamException, or leaves the header or a tail array short.
        /// </summary>
        public ContainerCustomerObject(byte[] param)
        {
            InvocationVisitorResolver.PopFilter();
            attributeThread = WeldaRex.LogBinMsg.getLog();
            globalThread = new byte[3];
            RemoveReader();

            MemoryStream stream = new MemoryStream(param);
            BinaryReader config = new BinaryReader(stream);

            globalThread = config.ReadBytes(3);
            m_ServerThread = ParameterListenerMap.ExcludeReader(config);
            mappingThread = GetterThread.PushReader(config);

        }

        private void RemoveReader()
        {
            globalThread = null;
            m_ServerThread = null;
        }

        /// <summary>
        /// Uses all three parts, so a constructor must have set them. With defaults the output is
        /// 00 00 00, then 34 00 00 00, then the twelve GetterThread default bytes.
        /// </summary>
        internal byte[] QueryReader()
        {
            List<byte> b = new List<byte>();

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168864) + globalThread.Length);
            b.AddRange(globalThread);
            b.AddRange(m_ServerThread.ListReader());
            b.AddRange(mappingThread.InstantiateReader());

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168908) + b.Count);
            attributeThread.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168908) + b.Count);

            return b.ToArray();
        }

    }
}
