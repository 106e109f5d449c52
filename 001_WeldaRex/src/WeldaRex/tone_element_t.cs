using System;
using System.Text;
using System.IO;

namespace WeldaRex
{
    /// <summary>
    /// One tone entry of the tone table: 16-bit offset and size of its ToneStruct data.
    /// </summary>
    public class tone_element_t
    {
        public string comment = "";

        public UInt16 _offset;
        public UInt16 _size;
        public byte[] _data;

        public static tone_element_t read(BinaryReader br)
        {
            var ret = new tone_element_t();
            ret._offset = br.ReadUInt16();
            ret._size = br.ReadUInt16();
            return ret;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("_offset=" + _offset).Append(",_size=" + _size).Append("\n");
            return sb.ToString();
        }

        public tone_element_t copy()
        {
            var ret = new tone_element_t();
            ret._offset = this._offset;
            ret._size = this._size;
            ret._data = this._data;
            ret.comment = this.comment;
            return ret;
        }
    }
}
