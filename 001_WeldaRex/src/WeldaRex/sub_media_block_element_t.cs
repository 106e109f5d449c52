/*
 * Describes one entry of the sub-table block: an id, a size stored in three bytes, and a 4-byte
 * offset to its buffer.
 */
using System;
using System.Text;
using System.IO;

namespace WeldaRex
{
    /// <summary>
    /// 语音区的一子元素
    /// </summary>
    public class sub_media_block_element_t
    {
        public Byte _subid;
        public Byte _size_L;
        public Byte _size_M;
        public Byte _size_H;
        public UInt32 _size;

        public UInt32 _offset;
        public Byte[] _buffer;

        public static sub_media_block_element_t read(BinaryReader br)
        {
            var ret = new sub_media_block_element_t();
            ret._subid = br.ReadByte();
            ret._size_L = br.ReadByte();
            ret._size_M = br.ReadByte();
            ret._size_H = br.ReadByte();
            // The three size bytes form a little-endian 24-bit value; for example 0x10, 0x27 and
            // 0x00 give 10000.
            var tmp = new byte[4] { ret._size_L, ret._size_M, ret._size_H, 0 };
            ret._size = BitConverter.ToUInt32(tmp,0);
            ret._offset = br.ReadUInt32();
            return ret;
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("_subid=" + _subid).Append("\n");
            sb.Append("_size=" + _size).Append("\n");
            sb.Append("_offset=" + _offset).Append("\n");
            return sb.ToString();
        }
    }
}
