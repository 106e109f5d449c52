/*
 * Copies five bytes between a BinaryReader and the fields. CreateRules reads them in declaration
 * order and PatchRules writes them back in that same order, so the pair round-trips a five-byte
 * record without any bit packing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Serialization
{
    public class PoolPageDeSerializer
    {
        public byte _TokenizerPublisher;
        public byte _AuthenticationPublisher;
        public byte interceptorPublisher;
        public byte stubPublisher;
        public byte m_RepositoryPublisher;

        public PoolPageDeSerializer()
        {
            InvocationVisitorResolver.PopFilter();
            _TokenizerPublisher = 0;
            _AuthenticationPublisher = 0;
            interceptorPublisher = 0;
            stubPublisher = 0;
            m_RepositoryPublisher = 0;
        }

        public static PoolPageDeSerializer CreateRules(BinaryReader v)
        {
            PoolPageDeSerializer rules = new PoolPageDeSerializer();
            // The reads run in this fixed order. A stream with fewer than five bytes left throws
            // EndOfStreamException partway through, and the instance built so far is lost.
            rules._TokenizerPublisher = v.ReadByte();
            rules._AuthenticationPublisher = v.ReadByte();
            rules.interceptorPublisher = v.ReadByte();
            rules.stubPublisher = v.ReadByte();
            rules.m_RepositoryPublisher = v.ReadByte();
            return rules;
        }

        public byte[] PatchRules()
        {
            List<byte> arr = new List<byte>();
            arr.Add(_TokenizerPublisher);
            arr.Add(_AuthenticationPublisher);
            arr.Add(interceptorPublisher);
            arr.Add(stubPublisher);
            arr.Add(m_RepositoryPublisher);
            Console.WriteLine("written n bytes:" + arr.Count);
            return arr.ToArray();
        }
    }
}
