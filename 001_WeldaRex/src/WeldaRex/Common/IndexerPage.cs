/*
 * Wraps one CreatorPageDeSerializer and hands reading and writing to it. SelectObject consumes its
 * 8 bytes from the reader. StopObject turns its list into an array after printing a label with the
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LantaDex.Serialization;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Common
{
    public class IndexerPage
    {
        public CreatorPageDeSerializer m_AlgoPage;
        /// <summary>
        /// The default sub-block keeps CreatorPageDeSerializer's own defaults, so an IndexerPage
        /// that was never read still encodes to 8 bytes.
        /// </summary>
        public IndexerPage()
        {
            InvocationVisitorResolver.PopFilter();
            m_AlgoPage = new CreatorPageDeSerializer();
            
        }

        public static IndexerPage SelectObject(BinaryReader instance)
        {
            IndexerPage _returner = new IndexerPage();
            _returner.m_AlgoPage = CreatorPageDeSerializer.PostObject(instance);
            return _returner;
        }

        public byte[] StopObject()
        {
            List<byte> data = new List<byte>();
            // The empty list made above is replaced by the one RunObject returns.
            data = CreatorPageDeSerializer.RunObject(m_AlgoPage);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167190) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
