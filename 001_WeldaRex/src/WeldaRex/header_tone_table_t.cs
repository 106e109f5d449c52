/*
 * Reads and writes the tone table: a 4-byte header, then 4 bytes per tone for its offset and size,
 * then the tone data. read loads each tone's data by seeking to its offset from the start of the
 * stream. getBytes recomputes the count, sizes and offsets from the element list before
 * serializing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
	
namespace WeldaRex
{
	/// <summary>
	/// 烧入进芯片的audio信息
	/// </summary>
	public class header_tone_table_t
	{
		public UInt16 _version;
		public Byte _tone_count;
        public Byte _reserved_0;
        public List<tone_element_t> _element;

        public static header_tone_table_t read(BinaryReader br)
		{
            var ret = new header_tone_table_t();
            ret._version = br.ReadUInt16();
            ret._tone_count = br.ReadByte();
            ret._reserved_0 = br.ReadByte();
            ret._element = new List<tone_element_t>();
            // An erased table, with version 0xFFFF and count 0xFF, is returned with a count of 0
            // and no elements.
            if (ret._version == 0xFFFF && ret._tone_count == 0xFF)
            {
                ret._tone_count = 0;
                return ret;
            }
            for (int i = 0; i < ret._tone_count; i++)
            {
                ret._element.Add(tone_element_t.read(br));
            }
            foreach (var element in ret._element) 
			{
				br.BaseStream.Seek((Int64)element._offset, SeekOrigin.Begin);
				var data_tmp=br.ReadBytes ((int)element._size);
				// A short read, where the offset plus size runs past the end of the stream, throws
				// instead of keeping truncated data.
				if (element._size != data_tmp.Length) 
				{
					throw new Exception ("[read_len_error]"+element._size+"="+data_tmp.Length);
				}
				element._data = data_tmp;
			}
            return ret;
        }
        public header_tone_table_t copy()
        {
            var ret = new header_tone_table_t();
            ret._version = this._version;
            ret._tone_count = this._tone_count;
            ret._reserved_0 = this._reserved_0;
            ret._element = new List<tone_element_t>();
            if(this._element != null)
            {
                foreach(var e in this._element)
                {
                    ret._element.Add(e.copy());
                }
            }

            return ret;
        }
        /// <summary>
        /// Overwrites _version, _reserved_0 and _tone_count and assigns each element's size and
        /// offset, so the element list is the only input. Offsets start after the header and the
        /// entry table; for two tones of 10 and 6 bytes they are 12 and 22. Positions are counted
        /// in 16 bits.
        /// </summary>
        public byte[] getBytes()
        {
            this._version = 1;
            this._reserved_0 = 0xff;
            this._tone_count = (byte)(this._element == null ? 0 : this._element.Count);
            var list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(this._version));
            list.Add(this._tone_count);
            list.Add(this._reserved_0);
            if(this._element == null)
            {
                return list.ToArray();
            }
            for (int i = 0; i < this._element.Count; i++)
            {
                this._element[i]._size = (UInt16)this._element[i]._data.Length;
            }
            var pos = (UInt16)(list.Count + this._element.Count * 4);
            for (int i = 0; i < this._element.Count; i++)
            {
                this._element[i]._offset = pos;
                pos += this._element[i]._size;
            }
            for (int i = 0; i < this._element.Count; i++)
            {
                list.AddRange(BitConverter.GetBytes(this._element[i]._offset));
                list.AddRange(BitConverter.GetBytes(this._element[i]._size));
            }
            for (int i = 0; i < this._element.Count; i++)
            {
                list.AddRange(this._element[i]._data);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Element details are included only when ImageStruct.IS_PRINT_AUDIO_ELEMENT is set.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("_version=" + _version).Append("\n");
            sb.Append("_tone_count=" + _tone_count).Append("\n");
            if (ImageStruct.IS_PRINT_AUDIO_ELEMENT) 
			{
				for (int i = 0; i < _element.Count; i++)
				{
					sb.Append("\t").Append(_element[i].ToString());
				}
			}
			return sb.ToString();
		}
	}
}
