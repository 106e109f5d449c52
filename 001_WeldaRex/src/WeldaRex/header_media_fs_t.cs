/*
 * Builds and serializes a block of sub-tables: the tone table, the audio table, per-language
 * number tables, per-language event tables and per-language code buffers. write first calls
 * compute_sub_media_block_element, which turns each present table into a buffer with its own id.
 * It then emits a 4-byte header, one 8-byte entry per buffer, and the buffers in entry order.
 * keepEventSelectedOnly can run before writing to drop tone and audio entries that no event uses
 * and to renumber the events to match. The find methods search the event tables to map a tone or
 * audio index back to an event id or a file name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace WeldaRex
{
    /// <summary>
    /// 音频表格，MCU烧入的格式
    /// 包头消息
    /// </summary>
    public class header_media_fs_t
    {
        public UInt16 _version;
        public Byte _sub_media_count;
        public Byte _reserved_0;

        /// <summary>
        /// Read from a stream by read, or rebuilt from the tables by
        /// compute_sub_media_block_element on every write.
        /// </summary>
        public List<sub_media_block_element_t> _element;
        public header_tone_table_t TONE_TABLE;
        public header_media_table_t AUDIO_TABLE;

        public List<header_media_table_t> NUMBER_FOR_LANG = new List<header_media_table_t>();
        public List<header_event_language> EVENT_TABLE_LANGUAGE = new List<header_event_language>();
        /// <summary>
        /// One raw buffer per language, written with sub-ids from 0x1e upward; a null entry is
        /// written as empty.
        /// </summary>
        public List<byte[]> EVENT_TABLE_LANGUAGE_CODE = new List<byte[]>();

        /// <summary>
        /// 一般不用
        /// </summary>
        public static header_media_fs_t read(BinaryReader br)
        {
            // Reads only the header and its entries; the buffers and the table fields stay unset.
            header_media_fs_t ret = new header_media_fs_t();
            ret._version = br.ReadUInt16();
            ret._sub_media_count = br.ReadByte();
            ret._reserved_0 = br.ReadByte();
            ret._element = new List<sub_media_block_element_t>();
            for (int i = 0; i < ret._sub_media_count; i++)
            {
                var sub_element = sub_media_block_element_t.read(br);
                ret._element.Add(sub_element);
            }
            return ret;
        }
        public void createEmptyLangCode()
        {
            // An existing list is kept as it is. Otherwise one empty buffer is added per event
            // table, so each language gets a code entry of size 0.
            if (EVENT_TABLE_LANGUAGE_CODE.Count > 0)
            {
                return;
            }
            for (int i = 0; i < EVENT_TABLE_LANGUAGE.Count; i++)
            {
                EVENT_TABLE_LANGUAGE_CODE.Add(new byte[] { });
            }
        }
        public long computeImageSize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            // write rebuilds _version, _sub_media_count and _element as a side effect, so
            // measuring the size also refreshes those fields.
            this.write(bw);
            //crc32的得加16
            long ret = ms.Length + 16;
            bw.Close();
            ms.Close();
            return ret;
        }

        public header_media_fs_t copy()
        {
            var ret = new header_media_fs_t();


            ret._version = _version;
            ret._sub_media_count = _sub_media_count;
            ret._reserved_0 = _reserved_0;

            // The entry list and, below, the code byte arrays are shared with the original. The
            // tables are duplicated through their own copy methods.
            ret._element = _element;
            ret.TONE_TABLE = this.TONE_TABLE == null ? null : this.TONE_TABLE.copy();
            ret.AUDIO_TABLE = this.AUDIO_TABLE == null ? null : this.AUDIO_TABLE.copy();

            ret.NUMBER_FOR_LANG = new List<header_media_table_t>();
            foreach (var e in this.NUMBER_FOR_LANG)
            {
                ret.NUMBER_FOR_LANG.Add(e.copy());
            }
            ret.EVENT_TABLE_LANGUAGE = new List<header_event_language>();
            foreach (var e in this.EVENT_TABLE_LANGUAGE)
            {
                ret.EVENT_TABLE_LANGUAGE.Add(e.copy());
            }
            ret.EVENT_TABLE_LANGUAGE_CODE = new List<byte[]>();
            foreach (var e in EVENT_TABLE_LANGUAGE_CODE)
            {
                ret.EVENT_TABLE_LANGUAGE_CODE.Add(e);
            }

            return ret;
        }

        /// <summary>
        /// Shrinks the tone and audio tables to the entries that events reference, then renumbers
        /// the events. With no event tables, both tables are emptied. Otherwise entries are kept in
        /// order of first reference across all languages; prompt_type 0 means a tone and any other
        /// type means audio. For example, events pointing at tones 5, 2 and 5 give a tone table of
        /// old 5 then old 2, and their indices become 0, 1 and 0.
        /// </summary>
        public void keepEventSelectedOnly()
        {
            if (this.EVENT_TABLE_LANGUAGE == null || this.EVENT_TABLE_LANGUAGE.Count == 0)
            {
                if (this.TONE_TABLE != null && TONE_TABLE._element != null)
                {
                    TONE_TABLE._element.Clear();
                }
                if (this.AUDIO_TABLE != null && AUDIO_TABLE._element != null)
                {
                    AUDIO_TABLE._element.Clear();
                }
                return;
            }

            Dictionary<sbyte, sbyte> mapTone = new Dictionary<sbyte, sbyte>();
            Dictionary<sbyte, sbyte> mapAudio = new Dictionary<sbyte, sbyte>();
            sbyte idx_tone = -1;
            sbyte idx_audio = -1;

            var tone_tmp = new List<tone_element_t>();
            var audio_tmp = new List<media_element_t>();

            foreach (var einfo in EVENT_TABLE_LANGUAGE)
            {
                if (einfo._element != null)
                {
                    foreach (var element in einfo._element)
                    {
                        // Negative indices are left out of both the mapping and the renumbering.
                        if (element.data_index < 0)
                        {
                            continue;
                        }
                        if (element.prompt_type == 0)
                        {
                            if (!mapTone.ContainsKey(element.data_index))
                            {
                                idx_tone++;
                                mapTone[element.data_index] = idx_tone;
                                tone_tmp.Add(this.TONE_TABLE._element[element.data_index]);
                            }
                        }
                        else if (element.prompt_type > 0)
                        {
                            if (!mapAudio.ContainsKey(element.data_index))
                            {
                                idx_audio++;
                                mapAudio[element.data_index] = idx_audio;
                                audio_tmp.Add(this.AUDIO_TABLE._element[element.data_index]);
                            }
                        }
                    }
                }
            }
            TONE_TABLE._element = tone_tmp;
            AUDIO_TABLE._element = audio_tmp;

            // A second pass is needed because the maps are complete only after every event has
            // been seen; each updated element repacks its prompt_index.
            foreach (var einfo in EVENT_TABLE_LANGUAGE)
            {
                if (einfo._element != null)
                {
                    foreach (var element in einfo._element)
                    {
                        if (element.data_index < 0)
                        {
                            continue;
                        }
                        if (element.prompt_type == 0)
                        {
                            element.data_index = mapTone[element.data_index];
                            element.combinePromptIndex();
                        }
                        else if (element.prompt_type > 0)
                        {
                            element.data_index = mapAudio[element.data_index];
                            element.combinePromptIndex();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets _version to 1 and _reserved_0 to 0xff and rebuilds the entry list with fixed id
        /// ranges. Event tables use 20 upward, number tables 0xa upward, the tone table 1, the
        /// audio table 2, and code buffers 0x1e upward. Each per-language range is capped at 10
        /// entries by the i &gt; 9 checks.
        /// </summary>
        void compute_sub_media_block_element()
        {
            this._version = 1;
            this._reserved_0 = 0xff;
            this._sub_media_count = 0;
            this._element = new List<sub_media_block_element_t>();
            if (this.TONE_TABLE != null)
            {
                this._sub_media_count++;
            }
            if (this.AUDIO_TABLE != null)
            {
                this._sub_media_count++;
            }
            // This estimate assumes equal numbers of event and number tables; the final count is
            // taken from the entries actually written, further below.
            int lang_count = this.NUMBER_FOR_LANG.Count < this.EVENT_TABLE_LANGUAGE.Count ? this.NUMBER_FOR_LANG.Count : this.EVENT_TABLE_LANGUAGE.Count;
            this._sub_media_count += (byte)(lang_count * 2);
            this._sub_media_count += (byte)(this.EVENT_TABLE_LANGUAGE_CODE.Count);

            for (int i = 0; i < this.EVENT_TABLE_LANGUAGE.Count; i++)
            {
                if (i > 9)
                {
                    break;
                }
                var tmp1 = this.EVENT_TABLE_LANGUAGE[i];
                var element = new sub_media_block_element_t();
                element._subid = (byte)(20 + i);
                element._buffer = tmp1.getBytes();
                element._size = (UInt32)element._buffer.Length;
                this._element.Add(element);
            }

            for (int i = 0; i < this.NUMBER_FOR_LANG.Count; i++)
            {
                if (i > 9)
                {
                    break;
                }
                var langNum = this.NUMBER_FOR_LANG[i];
                var element = new sub_media_block_element_t();
                element._subid = (byte)(0xa + i);
                element._buffer = langNum.getBytes();
                element._size = (UInt32)element._buffer.Length;
                this._element.Add(element);
            }
            if (this.TONE_TABLE != null)
            {
                var element = new sub_media_block_element_t();
                element._subid = 1;
                element._buffer = this.TONE_TABLE.getBytes();
                element._size = (UInt32)element._buffer.Length;
                this._element.Add(element);
            }
            if (this.AUDIO_TABLE != null)
            {
                var element = new sub_media_block_element_t();
                element._subid = 2;
                element._buffer = this.AUDIO_TABLE.getBytes();
                element._size = (UInt32)element._buffer.Length;
                this._element.Add(element);
            }
            for (int i = 0; i < this.EVENT_TABLE_LANGUAGE_CODE.Count; i++)
            {
                if (i > 9)
                {
                    break;
                }
                var element = new sub_media_block_element_t();
                element._subid = (byte)(0x1e + i);
                element._buffer = this.EVENT_TABLE_LANGUAGE_CODE[i];
                if (element._buffer == null)
                {
                    element._buffer = new byte[] { };
                }
                element._size = (UInt32)element._buffer.Length;
                this._element.Add(element);
            }

            this._sub_media_count = (byte)this._element.Count;

            // Offsets count from the start of this block, after the 4 header bytes and 8 bytes per
            // entry. For example, three buffers of 100, 20 and 0 bytes get offsets 28, 128 and
            // 148. Each size is also stored as the first three bytes of its BitConverter output,
            // so a size must fit in 24 bits.
            var pos = (UInt32)(4 + 8 * this._element.Count);
            for (int i = 0; i < this._element.Count; i++)
            {
                var element = this._element[i];
                var arr = BitConverter.GetBytes(element._size);
                element._size_L = arr[0];
                element._size_M = arr[1];
                element._size_H = arr[2];
                element._offset = pos;

                pos = pos + element._size;
            }
        }

        /// <summary>
        /// 烧入固件的格式；MCU先读取本部分结构再读取音频表格
        /// </summary>
        /// <param name="bw"></param>
        public void write(BinaryWriter bw)
        {
            this.compute_sub_media_block_element();
            // Each entry is the id, the three size bytes and a 4-byte offset, which matches the 8
            // bytes per entry assumed when the offsets were computed.
            bw.Write(_version);
            bw.Write(_sub_media_count);
            bw.Write(_reserved_0);
            for (int i = 0; i < this._element.Count; i++)
            {
                var element = this._element[i];
                bw.Write(element._subid);
                bw.Write(element._size_L);
                bw.Write(element._size_M);
                bw.Write(element._size_H);
                bw.Write(element._offset);
            }

            // The buffers follow in the same order as the entries, which is what makes the
            // computed offsets land on them.
            for (int i = 0; i < this._element.Count; i++)
            {
                var element = this._element[i];
                bw.Write(element._buffer);
            }
        }

        public int findToneEventId(int tone_index)
        {
            return this.findEventId(tone_index, true);
        }
        public int findFileEventId(int index)
        {
            return this.findEventId(index, false);
        }
        /// <summary>
        /// Scans languages in order and returns the event_id of the first element whose type is 0
        /// for tones or 0x80 for files and whose data_index equals index. Returns -1 when nothing
        /// matches or there are no event tables.
        /// </summary>
        public int findEventId(int index, bool is_tone)
        {
            if (this.EVENT_TABLE_LANGUAGE == null)
            {
                return -1;
            }
            byte tneType = (byte)(is_tone ? 0 : 0x80);
            foreach (var einfo in EVENT_TABLE_LANGUAGE)
            {
                foreach (var element in einfo._element)
                {
                    if (element.prompt_type == tneType && element.data_index == index)
                    {
                        return element.event_id;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Names an audio entry after the first non-tone event that refers to data_index, as lang_,
        /// the language position, an underscore, the AudioUtil.EventName result and .wav. It also
        /// sets me.comment and me.path, and sets me.bit_rate to 24000. When nothing refers to the
        /// index, me.path is left unchanged and noused_ plus the index plus .wav is returned.
        /// </summary>
        public string findFileName(int data_index, media_element_t me)
        {
            for (int li = 0; li < this.EVENT_TABLE_LANGUAGE.Count; li++)
            {
                var einfo = this.EVENT_TABLE_LANGUAGE[li];
                foreach (var element in einfo._element)
                {
                    if (element.prompt_type != 0 && element.data_index == data_index)
                    {
                        var tmp = AudioUtil.EventName(element.event_id);
                        var sb = new StringBuilder();
                        sb.Append("lang_");
                        sb.Append(li);
                        sb.Append("_");
                        sb.Append(tmp);
                        sb.Append(".wav");
                        me.comment = tmp;
                        me.path = sb.ToString();
                        me.bit_rate = "24000";
                        return me.path;
                    }
                }
            }
            me.comment = "no_used";
            me.bit_rate = "24000";
            return "noused_" + data_index + ".wav";
        }

        /// <summary>
        /// Lists the header and each sub-element entry, not the buffer contents.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("_version=").Append(_version).Append("\n");
            sb.Append("_sub_media_count=").Append(_sub_media_count).Append("\n");

            for (int i = 0; i < _element.Count; i++)
            {
                sb.Append("sub").Append("\n");
                sb.Append(_element[i].ToString());
            }
            return sb.ToString();
        }
    }
}
