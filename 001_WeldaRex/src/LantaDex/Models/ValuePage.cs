/*
 * Assembles a 43-byte record from one flag byte followed by seven fixed-size sub-blocks, each
 * handled by its own class. The byte-array constructor parses the sub-blocks in a fixed order from
 * one BinaryReader. ReflectObject writes them back in the same order, so the order in both places
 * has to stay identical. Default construction instead builds each sub-block with its own defaults.
 * ReflectObject also logs and prints the resulting length through the LogBinMsg obtained from
 * getLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LantaDex.Composer;
using System.IO;
using LantaDex.Authentication;
using LantaDex.Connections;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Maps;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Models
{
    public class ValuePage
    {
        WeldaRex.LogBinMsg producerPage;

        public byte m_IdentifierPage;
        public byte schemaPage;
        public byte _AttrPage;

        public ManagerDatabaseComp wrapperPage;
        public StubPage _PoolPage;
        public IndexerPage _CreatorPage;
        public FieldResolverConsumer _DicPage;
        public TestsRoleAuth m_ConnectionPage;
        public DefinitionPage _TestsPage;
        public VisitorThread servicePage;

        public ValuePage()
        {
            InvocationVisitorResolver.PopFilter();
            producerPage = WeldaRex.LogBinMsg.getLog();
            m_IdentifierPage = 0;
            schemaPage = 0;
            _AttrPage = 0;

            wrapperPage = new ManagerDatabaseComp();
            _PoolPage = new StubPage();
            _CreatorPage = new IndexerPage();
            _DicPage = new FieldResolverConsumer();
            m_ConnectionPage = new TestsRoleAuth();
            _TestsPage = new DefinitionPage();
            servicePage = new VisitorThread();
        }

        /// <summary>
        /// Reads 43 bytes. A shorter array makes a sub-block reader throw when the stream runs out,
        /// and bytes past the 43rd are ignored.
        /// </summary>
        public ValuePage(byte[] task)
        {
            InvocationVisitorResolver.PopFilter();
            producerPage = WeldaRex.LogBinMsg.getLog();
            PublishObject();
            MemoryStream ms = new MemoryStream(task);
            BinaryReader bw = new BinaryReader(ms);

            //Boolean Variables
            byte somebits = bw.ReadByte();
            // The first byte holds two 1-bit flags in bits 0 and 1 and a 6-bit value in bits 2–7.
            m_IdentifierPage = (byte)(somebits & 1);
            schemaPage = (byte)((somebits >> 1) & 1);
            _AttrPage = (byte)((somebits >> 2) & 63);

            // Each call below advances the same reader, by 4, 8, 8, 8, 8, 3 and 3 bytes in turn.
            wrapperPage = ManagerDatabaseComp.DestroyObject(bw);
            _PoolPage = StubPage.VisitObject(bw);
            _CreatorPage = IndexerPage.SelectObject(bw);
            _DicPage = FieldResolverConsumer.ConcatObject(bw);
            m_ConnectionPage = TestsRoleAuth.AssetObject(bw);
            _TestsPage = DefinitionPage.InvokeObject(bw);
            servicePage = VisitorThread.CountObject(bw);
            
        }

        /// <summary>
        /// Sets the three flag fields to 0 and every sub-block reference to null. The parsing
        /// constructor runs this before any read and then assigns every field from the stream.
        /// </summary>
        private void PublishObject()
        {
            m_IdentifierPage = 0;
            schemaPage = 0;
            _AttrPage = 0;

            wrapperPage = null;
            _PoolPage = null;
            _CreatorPage = null;
            _DicPage = null;
            m_ConnectionPage = null;
            _TestsPage = null;
            servicePage = null;
        }

        /// <summary>
        /// Needs every sub-block to be non-null. Every bit of each packed byte belongs to some
        /// field, so on a little-endian machine new ValuePage(x).ReflectObject() reproduces the
        /// first 43 bytes of x.
        /// </summary>
        public byte[] ReflectObject()
        {
            List<byte> data = new List<byte>();
            byte bits = (byte)(m_IdentifierPage & 1);
            bits = (byte)(bits | ((schemaPage & 1) << 1));
            bits = (byte)(bits | ((_AttrPage & 0x3F) << 2));

            data.Add(bits);
            data.AddRange(wrapperPage.CallObject());
            data.AddRange(_PoolPage.NewObject());
            data.AddRange(_CreatorPage.StopObject());
            data.AddRange(_DicPage.InitObject());
            data.AddRange(m_ConnectionPage.DefineObject());
            data.AddRange(_TestsPage.LogoutObject());
            data.AddRange(servicePage.CalcObject());
            producerPage.log(AnnotationAdvisorRule.AwakeSingleton(166882));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(166996) + data.Count.ToString());
            producerPage.log(AnnotationAdvisorRule.AwakeSingleton(166996) + data.Count.ToString());
            return data.ToArray();
        }

        /// <summary>
        /// Produces only the first three bytes of wrapperPage's 4-byte encoding. This matches
        /// CallObject without its last packed byte and without its console line.
        /// </summary>
        internal byte[] UpdateObject()
        {
            List<byte> data = new List<byte>();
            byte bits = 0;
             bits = (byte)(wrapperPage._DispatcherPage & 1);
            bits = (byte)(bits | ((wrapperPage.m_DescriptorPage & 0x7F) << 1));
            //first byte done all bits in the bits byte are filled out
            data.Add(bits);
            data.Add(wrapperPage._InitializerPage);
            data.Add(wrapperPage._TokenizerPage);
            return data.ToArray();
        }
    }
}
