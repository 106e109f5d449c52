/*
 * Holds four 16-bit values and converts them to and from an 8-byte block. AssetObject reads them
 * from a BinaryReader in field order, and DefineObject writes them back in that same order, so a
 * block produced by one is accepted by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LantaDex.Serialization;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Authentication
{
    public class TestsRoleAuth
    {
        public Int16 bridgePage;
        public Int16 mapperPage;
        public Int16 m_FactoryPage;
        public Int16 taskPage;

        public TestsRoleAuth()
        {
            InvocationVisitorResolver.PopFilter();
            bridgePage = 0;
            mapperPage = 800;
            m_FactoryPage = 0;
            taskPage = 800;
        }

        /// <summary>
        /// Consumes exactly 8 bytes from the reader and leaves it positioned for whatever is parsed
        /// next. ReadInt16 throws if fewer bytes remain.
        /// </summary>
        public static TestsRoleAuth AssetObject(BinaryReader ident)
        {
            TestsRoleAuth _returner = new TestsRoleAuth();
            _returner.bridgePage = ident.ReadInt16();
            _returner.mapperPage = ident.ReadInt16();
            _returner.m_FactoryPage = ident.ReadInt16();
            _returner.taskPage = ident.ReadInt16();
            return _returner;
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, which matches ReadInt16's little-endian
        /// reading on little-endian machines. The console line prints a label and the byte count,
        /// which is always 8 here.
        /// </summary>
        public byte[] DefineObject()
        {
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(bridgePage));
            data.AddRange(BitConverter.GetBytes(mapperPage));
            data.AddRange(BitConverter.GetBytes(m_FactoryPage));
            data.AddRange(BitConverter.GetBytes(taskPage));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167306) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
