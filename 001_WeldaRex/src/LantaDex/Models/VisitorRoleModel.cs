/*
 * Defines one fixed-layout role record of 39 bytes: six role bytes, one more byte, two 16-bit
 * values, thirteen per-kind bytes and a 15-byte append slot. ReadReader decodes a record from a
 * shared BinaryReader, and StartReader encodes the current instance in the same field order.
 * EnableReader applies that same layout to the record passed in rather than to this instance.
 * ServiceRoleAuth and ResolverRoleModel read several records through one reader, so any change to
 * field order or width shifts every record that follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Models
{
    public class VisitorRoleModel
    {
        public byte clientThread;            // client (excel) 0x01
        /// <summary>
        /// Signed fields keep the same bit pattern as a byte. The byte casts on write and ReadSByte
        /// on read preserve it, so the wire byte 0xFF is held as -1 in memory and written back as
        /// 0xFF.
        /// </summary>
        public sbyte paramThread;            // param (excel) 0x60
        public byte m_QueueThread;            // queue (excel) 0x10
        public byte m_EventThread;            // event (excel) 0x80
        public sbyte _ItemThread;            // item (excel) 0x60
        public sbyte _ValueThread;            // value (excel) 0x18

        public byte _ProducerThread;         // 1 byte

        /// <summary>
        /// BitConverter writes this value in the machine's byte order and BinaryReader reads it as
        /// little-endian, so 0x69 travels as 69 00 on a little-endian machine.
        /// </summary>
        public short identifierThread;         // 2 byte
        public ushort schemaThread;         // 2 byte

        public byte m_AttrThread;            // atter (private) 0x7A
        public byte wrapperThread;            // wrappers (exe_file) 0x06
        public byte _PoolThread;             // pool (xls_file) 0x9A
        public sbyte m_CreatorThread;            // creator (raw_data) 0x1A
        public byte _DicThread;            // dic  (dat_file) 0x06
        public byte _ConnectionThread;            // content (xls_file) 0xCD
        public sbyte m_TestsThread;            // tests (png_file) 0x26
        public byte serviceThread;            // service (prm_file) 0x0D
        public byte _DispatcherThread;            // dispatcher (pix_file) 0xCD
        public sbyte m_DescriptorThread;            // resolver (png_file) 0x63
        public byte initializerThread;            // renewal (pdf_file) 0x0A
        public byte _TokenizerThread;            // module (svg_file) 0x26
        public byte m_AuthenticationThread;            // handler (dat_file) 0x20

        /// <summary>
        /// Must stay 15 bytes for the record to be 39 bytes long; serialization writes whatever
        /// length the array holds.
        /// </summary>
        public byte[] m_InterceptorThread;       // append slot 15 byte

        /// <summary>
        /// Fills every field with a fixed bit pattern. ReadReader starts from such an instance and
        /// then overwrites every field, so these defaults appear only in records built directly
        /// with this constructor.
        /// </summary>
        public VisitorRoleModel()
        {
            InvocationVisitorResolver.PopFilter();
            m_InterceptorThread = new byte[15];

            #region under-discussion

            clientThread = 0x01;   // client (excel)   0000 0001    // stage only
            paramThread = 0x60;   // param (excel)    0110 0000    // admin   // clear read write remove inquiry classify
            m_QueueThread = 0x10;   // queue (excel)    0001 0000    // guest
            m_EventThread = 0x80;   // event (excel)    1000 0000    // user
            _ItemThread = 0x60;   // item (excel)     0110 0000    // distributor // clear read write remove inquiry classify resist work
            _ValueThread = 0x18;   // value (excel)    0001 1000    // manager // upload download export import resist work

            _ProducerThread = 0x01;   // 0000 0001

            identifierThread = 0x69;   // 0000 0000 0110 1001
            schemaThread = 0x0F;   // 0000 0000 0000 1111

            m_AttrThread = 0x7A;   // atter (private)      0111 1010
            wrapperThread = 0x06;   // wrappers (exe_file)  0000 0110
            _PoolThread = 0x9A;   // pool (xls_file)      1001 1010
            m_CreatorThread = 0x1A;   // creator (raw_data)   0001 1010
            _DicThread = 0x06;   // dic  (dat_file)      0000 0110
            _ConnectionThread = 0xCD;   // content (xls_file)   1100 1101
            m_TestsThread = 0x26;   // tests (png_file)     0010 0110
            serviceThread = 0x0D;   // service (prm_file)   0000 1101
            _DispatcherThread = 0xCD;   // dispatcher (pix_file) 1100 1101
            m_DescriptorThread = 0x63;   // resolver (png_file)  0110 0011
            initializerThread = 0x0A;   // renewal (pdf_file)   0000 1010
            _TokenizerThread = 0x26;   // module (svg_file)    0010 0110
            m_AuthenticationThread = 0x20;   // handler (dat_file)   0010 0000

            for (int i = 0; i < m_InterceptorThread.Length; i++)
                m_InterceptorThread[i] = 0;
                                           // 39 byte
            #endregion

        }

        /// <summary>
        /// Reads exactly 39 bytes in declaration order, with two bytes for each 16-bit field. If
        /// the stream ends early, the single-byte and 16-bit reads throw EndOfStreamException,
        /// while ReadBytes(15) returns only the bytes that remain.
        /// </summary>
        public static VisitorRoleModel ReadReader(BinaryReader our)
        {
            VisitorRoleModel v = new VisitorRoleModel();

            v.clientThread = our.ReadByte();
            v.paramThread = our.ReadSByte();
            v.m_QueueThread = our.ReadByte();
            v.m_EventThread = our.ReadByte();
            v._ItemThread = our.ReadSByte();
            v._ValueThread = our.ReadSByte();

            v._ProducerThread = our.ReadByte();

            v.identifierThread = our.ReadInt16();
            v.schemaThread = our.ReadUInt16();

            v.m_AttrThread = our.ReadByte();
            v.wrapperThread = our.ReadByte();
            v._PoolThread = our.ReadByte();
            v.m_CreatorThread = our.ReadSByte();
            v._DicThread = our.ReadByte();
            v._ConnectionThread = our.ReadByte();
            v.m_TestsThread = our.ReadSByte();
            v.serviceThread = our.ReadByte();
            v._DispatcherThread = our.ReadByte();
            v.m_DescriptorThread = our.ReadSByte();
            v.initializerThread = our.ReadByte();
            v._TokenizerThread = our.ReadByte();
            v.m_AuthenticationThread = our.ReadByte();


            v.m_InterceptorThread = our.ReadBytes(15);

            return v;
        }

        /// <summary>
        /// Writes this record as 39 bytes in the order ReadReader consumes them, so ReadReader over
        /// the output rebuilds an equal record. On a little-endian machine a default record begins
        /// 01 60 10 80 60 18 01 69 00 0F 00.
        /// </summary>
        public byte[] StartReader()
        {
            List<byte> d = new List<byte>();

            d.Add(clientThread);
            d.Add((byte)paramThread);
            d.Add(m_QueueThread);
            d.Add(m_EventThread);
            d.Add((byte)_ItemThread);
            d.Add((byte)_ValueThread);

            d.Add(_ProducerThread);

            d.AddRange(BitConverter.GetBytes(identifierThread));
            d.AddRange(BitConverter.GetBytes(schemaThread));

            d.Add(m_AttrThread);
            d.Add(wrapperThread);
            d.Add(_PoolThread);
            d.Add((byte)m_CreatorThread);
            d.Add(_DicThread);
            d.Add(_ConnectionThread);
            d.Add((byte)m_TestsThread);
            d.Add(serviceThread);
            d.Add(_DispatcherThread);
            d.Add((byte)m_DescriptorThread);
            d.Add(initializerThread);
            d.Add(_TokenizerThread);
            d.Add(m_AuthenticationThread);

            d.AddRange(m_InterceptorThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169174) + d.Count);

            return d.ToArray();
        }

        /// <summary>
        /// Serializes the argument rather than this instance, byte for byte like StartReader, so
        /// spec must be non-null. The printed line carries spec.clientThread and the length between
        /// two messages fetched by AwakeSingleton.
        /// </summary>
        public byte[] EnableReader(VisitorRoleModel spec)
        {
            List<byte> d = new List<byte>();

            d.Add(spec.clientThread);
            d.Add((byte)spec.paramThread);
            d.Add(spec.m_QueueThread);
            d.Add(spec.m_EventThread);
            d.Add((byte)spec._ItemThread);
            d.Add((byte)spec._ValueThread);

            d.Add(spec._ProducerThread);

            d.AddRange(BitConverter.GetBytes(spec.identifierThread));
            d.AddRange(BitConverter.GetBytes(spec.schemaThread));

            d.Add(spec.m_AttrThread);
            d.Add(spec.wrapperThread);
            d.Add(spec._PoolThread);
            d.Add((byte)spec.m_CreatorThread);
            d.Add(spec._DicThread);
            d.Add(spec._ConnectionThread);
            d.Add((byte)spec.m_TestsThread);
            d.Add(spec.serviceThread);
            d.Add(spec._DispatcherThread);
            d.Add((byte)spec.m_DescriptorThread);
            d.Add(spec.initializerThread);
            d.Add(spec._TokenizerThread);
            d.Add(spec.m_AuthenticationThread);

            d.AddRange(spec.m_InterceptorThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169222) + spec.clientThread + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169236) + d.Count);

            return d.ToArray();
        }
    }
}
