/*
 * Holds one audio entry: the offset and size read from a table, its data buffer, and text fields
 * such as path and comment that are filled in elsewhere.
 */
using System;
using System.Text;
using System.IO;

namespace WeldaRex
{
	/// <summary>
	/// 语音头的子元素
	/// </summary>
	public class media_element_t
	{
        public string path = "";
        public string comment = "";
        public string bit_rate = "";

		public UInt32 _offset;
		public UInt32 _size;
		public byte[] _data;
		public byte[] _wav_data;
		public sbyte old_index;
		public string sample_rate ="16000";
		public string wave_duration = "";
		public string zip_id = "";
		/// <summary>
		/// Reads only the 8-byte entry; the table's read loads _data afterwards.
		/// </summary>
		public static media_element_t read(BinaryReader br)
		{
			var ret = new media_element_t();
			ret._offset = br.ReadUInt32();
			ret._size = br.ReadUInt32();
			return ret;
		}
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("_offset=" + _offset).Append("\n");
			sb.Append("_size=" + _size).Append("\n");
			sb.Append("_data=" + _data.Length).Append("\n");
			return sb.ToString();
		}
		/// <summary>
		/// The copy shares the _data array and leaves _wav_data, old_index, wave_duration and
		/// zip_id at their defaults.
		/// </summary>
		public media_element_t copy()
		{
			var ret = new media_element_t();
			ret._offset = this._offset;
			ret._size = this._size;
			ret._data = this._data;
            ret.path = this.path;
            ret.comment = this.comment;
            ret.bit_rate = this.bit_rate;
            ret.sample_rate = this.sample_rate;

            return ret;
		}
	}
}
