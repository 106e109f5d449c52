using System;
using System.Collections.Generic;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// The hearing-aid parameter image (signature CUST_2): a data header, then a block table (a
    /// ushort, two bytes and 32 entries of offset and size, offsets counted from the table's start)
    /// and the blocks it points to. Each block is a flag byte, a count byte, a ushort size and the
    /// payload (size bytes, or count levels of size bytes for the MEQ and WDRC tables). Layout as in
    /// the scrambled copy (Resolver/InterpreterVisitorResolver); that copy indexes the table with an
    /// enum no file holds, so the block indexes below are this build's own, and blocks it does not
    /// know are kept as read.
    /// </summary>
    public partial class HA_Image
    {
        public enum Block { DSPParameter = 0, APParameter = 1, MEQTable = 2, WDRCTable = 3 }
        public const int BLOCK_COUNT = 32;

        public img_header_data_t _header;
        public ushort TableVersion = 1;
        public byte TableFlag0, TableFlag1;
        public HA_DSPParameter_Table DSPParameter = new HA_DSPParameter_Table();
        public HA_APParameter APParameter = new HA_APParameter();
        public HA_DSPParameter_MEQTable DSPParameter_MEQTable = new HA_DSPParameter_MEQTable();
        public HA_DSPParameter_WDRCTable DSPParameter_WDRCTable = new HA_DSPParameter_WDRCTable();
        private readonly Dictionary<int, byte[]> _otherBlocks = new Dictionary<int, byte[]>();

        public HA_Image()
        {
            _header = img_header_data_t.toDefault();
            _header.format_version = 1;
            _header.image_signature = BitConverter.ToUInt16(ImageSignature.CUST_2, 0);
            _header._image_version[0] = 2;
            _header._image_version[1] = 200;
        }

        public HA_Image(byte[] data)
        {
            var blocks = new byte[BLOCK_COUNT][];
            using (var br = new BinaryReader(new MemoryStream(data)))
            {
                _header = img_header_data_t.read(br);
                if (_header == null || _header.image_signature != BitConverter.ToUInt16(ImageSignature.CUST_2, 0))
                {
                    throw new Exception("not a hearing-aid image");
                }
                long basePos = br.BaseStream.Position;
                TableVersion = br.ReadUInt16();
                TableFlag0 = br.ReadByte();
                TableFlag1 = br.ReadByte();
                var offset = new uint[BLOCK_COUNT];
                var size = new uint[BLOCK_COUNT];
                for (int i = 0; i < BLOCK_COUNT; i++)
                {
                    offset[i] = br.ReadUInt32();
                    size[i] = br.ReadUInt32();
                }
                for (int i = 0; i < BLOCK_COUNT; i++)
                {
                    if (size[i] == 0) continue;
                    br.BaseStream.Seek(basePos + offset[i], SeekOrigin.Begin);
                    blocks[i] = br.ReadBytes((int)size[i]);
                }
            }
            for (int i = 0; i < BLOCK_COUNT; i++)
            {
                if (blocks[i] == null) continue;
                byte count = blocks[i][1];
                ushort len = BitConverter.ToUInt16(blocks[i], 2);
                byte[] payload = new byte[blocks[i].Length - 4];
                Array.Copy(blocks[i], 4, payload, 0, payload.Length);
                switch ((Block)i)
                {
                    case Block.DSPParameter: DSPParameter = new HA_DSPParameter_Table(payload); break;
                    case Block.APParameter: APParameter = new HA_APParameter(payload); break;
                    case Block.MEQTable: DSPParameter_MEQTable = new HA_DSPParameter_MEQTable(payload, count, len); break;
                    case Block.WDRCTable: DSPParameter_WDRCTable = new HA_DSPParameter_WDRCTable(payload, count, len); break;
                    default: _otherBlocks[i] = blocks[i]; break;
                }
            }
        }

        private static byte[] block(byte count, ushort size, IEnumerable<byte> payload)
        {
            var b = new List<byte> { 1, count };
            b.AddRange(BitConverter.GetBytes(size));
            b.AddRange(payload);
            return b.ToArray();
        }

        public List<byte> toImageData()
        {
            var blocks = new byte[BLOCK_COUNT][];
            byte[] dsp = DSPParameter.toImageData().ToArray();
            byte[] ap = APParameter.toBinaryData();
            blocks[(int)Block.DSPParameter] = block(0, (ushort)dsp.Length, dsp);
            blocks[(int)Block.APParameter] = block(0, (ushort)ap.Length, ap);
            blocks[(int)Block.MEQTable] = block((byte)DSPParameter_MEQTable.number_of_element, (ushort)DSPParameter_MEQTable.size_of_element, DSPParameter_MEQTable.toImageData());
            blocks[(int)Block.WDRCTable] = block((byte)DSPParameter_WDRCTable.number_of_element, (ushort)DSPParameter_WDRCTable.size_of_element, DSPParameter_WDRCTable.toImageData());
            foreach (var kv in _otherBlocks) blocks[kv.Key] = kv.Value;

            var table = new List<byte>();
            table.AddRange(BitConverter.GetBytes(TableVersion));
            table.Add(TableFlag0);
            table.Add(TableFlag1);
            var body = new List<byte>();
            uint offset = 4 + BLOCK_COUNT * 8;
            foreach (byte[] b in blocks)
            {
                table.AddRange(BitConverter.GetBytes(b == null ? 0 : offset));
                table.AddRange(BitConverter.GetBytes(b == null ? 0 : (uint)b.Length));
                if (b == null) continue;
                body.AddRange(b);
                offset += (uint)b.Length;
            }
            table.AddRange(body);
            return PackImageData.packHeaderBody(_header, table);
        }
    }
}
