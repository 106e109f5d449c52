/*
 * Decodes and encodes a 15-byte settings record. SortRules builds an instance from a BinaryReader,
 * and WriteRules packs the fields back in the same byte order. The flag bytes carry single bits,
 * most other fields take a whole byte, and testsPublisher takes four bytes. m_ItemPublisher,
 * _AttrPublisher and _InitializerPublisher are set to zero on read and are not written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Adapter
{
    public class ParamErrorAdapter
    {

        public byte queuePublisher;
        public byte m_EventPublisher;
        public byte m_ItemPublisher;
        public byte _ValuePublisher;
        public byte _ProducerPublisher;
        public byte _IdentifierPublisher;
        public byte m_SchemaPublisher;
        public byte _AttrPublisher;
        public byte m_WrapperPublisher;
        public byte poolPublisher;
        public byte m_CreatorPublisher;
        public byte _DicPublisher;
        public byte m_ConnectionPublisher;
        public uint testsPublisher;
        public byte m_ServicePublisher;
        public byte dispatcherPublisher;
        public byte _DescriptorPublisher;
        public byte _InitializerPublisher;

        /// <summary>
        /// Sets defaults for an instance built in code; SortRules overwrites every field after
        /// calling this constructor.
        /// </summary>
        public ParamErrorAdapter()
        {
            InvocationVisitorResolver.PopFilter();
            queuePublisher = 1;
            m_EventPublisher = 1;
            m_ItemPublisher = 0;
            _ValuePublisher = 0;
            m_EventPublisher = 1;
            _IdentifierPublisher = 0;
            m_SchemaPublisher = 0;
            _AttrPublisher = 0;
            m_WrapperPublisher = 0;
            poolPublisher = 6;
            m_CreatorPublisher = 2;
            _DicPublisher = 0;
            m_ConnectionPublisher = 0;
            testsPublisher = 0;
            m_ServicePublisher = 3;
            dispatcherPublisher = 3;
            _DescriptorPublisher = 0;
            _InitializerPublisher = 0;
        }

        public static ParamErrorAdapter SortRules(BinaryReader ident)
        {
            ParamErrorAdapter rules = new ParamErrorAdapter();
            // First flag byte: bit 0 goes to queuePublisher and bit 1 to m_EventPublisher, and
            // higher bits are dropped. For example, 0x03 sets both to 1, while 0x06 gives 0 and 1.
            byte k = ident.ReadByte();
            rules.queuePublisher = (byte)((k) & 1);
            rules.m_EventPublisher = (byte)((k >> 1) & 1);
            rules.m_ItemPublisher = 0;

            rules._ValuePublisher = ident.ReadByte();

            // Second flag byte uses bits 0 to 2; a byte of 0x05 gives _ProducerPublisher 1,
            // _IdentifierPublisher 0 and m_SchemaPublisher 1.
            k = ident.ReadByte();
            rules._ProducerPublisher = (byte)((k) & 1);
            rules._IdentifierPublisher = (byte)((k >> 1) & 1);
            rules.m_SchemaPublisher = (byte)((k >> 2) & 1);
            rules._AttrPublisher = 0;

            rules.m_WrapperPublisher = ident.ReadByte();
            rules.poolPublisher = ident.ReadByte();
            rules.m_CreatorPublisher = ident.ReadByte();
            rules._DicPublisher = ident.ReadByte();
            rules.m_ConnectionPublisher = ident.ReadByte();
            // Four bytes read little-endian, at offsets 8 to 11 of the record, after five
            // single-byte fields.
            rules.testsPublisher = ident.ReadUInt32();
            rules.m_ServicePublisher = ident.ReadByte();
            rules.dispatcherPublisher = ident.ReadByte();

            k = ident.ReadByte();
            rules._DescriptorPublisher = (byte)((k) & 1);
            rules._InitializerPublisher = 0;

            return rules;
        }

        public byte[] WriteRules()
        {
            List<byte> arr = new List<byte>();
            byte k = 0;
            // Each flag is masked to one bit before shifting, so a field holding 2 writes as 0 and
            // a field holding 3 writes as 1.
            k = (byte)(((queuePublisher) & 1)
                       | ((m_EventPublisher & 1) << 1));
            arr.Add(k);
            arr.Add(_ValuePublisher);
            k = (byte)(((_ProducerPublisher) & 1)
                       | ((_IdentifierPublisher & 1) << 1)
                       | ((m_SchemaPublisher & 1) << 2));
            arr.Add(k);
            arr.Add(m_WrapperPublisher);
            arr.Add(poolPublisher);
            arr.Add(m_CreatorPublisher);
            arr.Add(_DicPublisher);
            arr.Add(m_ConnectionPublisher);
            // BitConverter uses host byte order, which matches the little-endian ReadUInt32 in
            // SortRules on little-endian machines.
            arr.AddRange(BitConverter.GetBytes(testsPublisher));
            arr.Add(m_ServicePublisher);
            arr.Add(dispatcherPublisher);
            k = (byte)(((_DescriptorPublisher) & 1));
            arr.Add(k);

            Console.WriteLine("written n bytes:" + arr.Count);
            return arr.ToArray();
        }


    }
}
