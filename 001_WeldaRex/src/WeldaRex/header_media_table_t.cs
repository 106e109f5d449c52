/*
 * Reads and writes a table of audio entries, each an offset and a size pointing at a data buffer.
 * read takes the entries first, then seeks to each offset to load its buffer. getBytes does the
 * reverse: it stores each distinct buffer only once and points duplicate entries at the first
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace WeldaRex
{
    /// <summary>
    /// 固件烧入的语音头结构
    /// </summary>
    public class header_media_table_t
    {
        public UInt16 _version;
        public Byte _media_count;
        public Byte _reserved_0;
        public List<media_element_t> _element;

        /// <summary>
        /// Set by read when at least 10 entries have non-empty data.
        /// </summary>
        public bool _has_phone_number;
        public string _bit_rate = "";

        public static header_media_table_t read(BinaryReader br)
        {
            var ret = new header_media_table_t();

            ret._version = br.ReadUInt16();
            ret._media_count = br.ReadByte();
            ret._reserved_0 = br.ReadByte();
            // A version of 0xffff together with a count of 0xff marks an empty table, so no
            // entries are read.
            if (ret._version == 0xffff && ret._media_count == 0xff)
            {
                return ret;
            }
            for (int i = 0; i < ret._media_count; i++)
            {
                ret._element.Add(media_element_t.read(br));
            }
            var validCount = 0;
            foreach (var element in ret._element)
            {
                // Offsets are taken as positions from the start of the stream, while getBytes
                // produces them relative to the table start.
                br.BaseStream.Seek((Int64)element._offset, SeekOrigin.Begin);
                var data_tmp = br.ReadBytes((int)element._size);
                if (element._size != data_tmp.Length)
                {
                    throw new Exception("[read_len_error]" + element._size + "=" + data_tmp.Length);
                }
                element._data = data_tmp;
                if (data_tmp != null && data_tmp.Length != 0)
                {
                    // The first data byte selects the sample rate: 1 gives 32000, 0 gives 16000,
                    // and any other value keeps the default.
                    if (data_tmp[0] == 1)
                    {
                        element.sample_rate = "32000";
                    }
                    else if (data_tmp[0] == 0)
                    {
                        element.sample_rate = "16000";
                    }
                }
                if (data_tmp.Length != 0)
                {
                    validCount++;
                }
            }
            if (validCount >= 10)
            {
                ret._has_phone_number = true;
            }
            return ret;
        }
        public header_media_table_t()
        {
            this._element = new List<media_element_t>();
        }
        /// <summary>
        /// Entries whose data have equal MD5 hashes share one stored copy. The layout is a 4-byte
        /// header, 8 bytes per entry (offset, then size), then the distinct buffers in order of
        /// first appearance. For example, A of 100 bytes, B equal to A and C of 50 bytes get sizes
        /// 100, 0 and 50 and offsets 28, 128 and 128. The entries written are A's (28, 100) twice
        /// and C's (128, 50), followed by A's data and then C's.
        /// </summary>
        public byte[] getBytes()
        {
            var crc2pos = new Dictionary<string, int>();
            var pos2pos = new Dictionary<int, int>();
            var lstUE = new List<byte[]>();
            using (MD5 md5 = MD5.Create())
            {
                for (int i = 0; i < _element.Count; i++)
                {
                    var data = _element[i]._data;
                    if (data == null || data.Length == 0)
                    {
                        continue;
                    }
                    var h = BitConverter.ToString(md5.ComputeHash(data));
                    if (crc2pos.ContainsKey(h))
                    {
                        var samePos = crc2pos[h];
                        pos2pos[i] = samePos;
                        continue;
                    }
                    lstUE.Add(data);
                    pos2pos[i] = i;
                    crc2pos[h] = i;
                }
            }
            // The header fields are overwritten here, so _media_count always reflects the current
            // element list.
            this._version = 1;
            this._media_count = (byte)(_element == null ? 0 : _element.Count);
            this._reserved_0 = 0xff;
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes(_version));
            ret.Add(this._media_count);
            ret.Add(this._reserved_0);
            if (_element == null)
            {
                return ret.ToArray();
            }
            for (int i = 0; i < _element.Count; i++)
            {
                // Null buffers and duplicates get size 0, so the running offset advances only past
                // data that is actually stored.
                if (_element[i]._data == null)
                {
                    _element[i]._size = 0;
                    continue;
                }
                if (pos2pos.ContainsKey(i) && pos2pos[i] != i)
                {
                    _element[i]._size = 0;
                    continue;
                }
                _element[i]._size = (UInt32)_element[i]._data.Length;
            }
            var pos = (UInt32)(8 * this._element.Count + ret.Count);
            for (int i = 0; i < _element.Count; i++)
            {
                _element[i]._offset = pos;
                pos += _element[i]._size;
            }
            for (int i = 0; i < _element.Count; i++)
            {
                var idx2 = i;
                // A duplicate takes the offset and size of the entry that holds its data.
                if (pos2pos.ContainsKey(i))
                {
                    idx2 = pos2pos[i];
                }
                ret.AddRange(BitConverter.GetBytes(_element[idx2]._offset));
                ret.AddRange(BitConverter.GetBytes(_element[idx2]._size));
            }

            foreach (var data in lstUE)
            {
                ret.AddRange(data);
            }
            return ret.ToArray();
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("_version=").Append(_version).Append("\n");
            sb.Append("_media_count=").Append(_media_count).Append("\n");
            if (this._version == 0xffff && this._media_count == 0xff)
            {
                return sb.ToString();
            }
            if (ImageStruct.IS_PRINT_AUDIO_ELEMENT)
            {
                for (int i = 0; i < _element.Count; i++)
                {
                    sb.Append("sub").Append("\n");
                    sb.Append(_element[i].ToString());
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Each element goes through media_element_t.copy, which shares its data array.
        /// </summary>
        public header_media_table_t copy()
        {
            var ret = new header_media_table_t();
            ret._version = _version;
            ret._reserved_0 = _reserved_0;
            ret._media_count = _media_count;
            ret._element = new List<media_element_t>();
            ret._has_phone_number = this._has_phone_number;
            ret._bit_rate = this._bit_rate;
            foreach (var e in _element)
            {
                ret._element.Add(e.copy());
            }
            return ret;
        }
    }
}
