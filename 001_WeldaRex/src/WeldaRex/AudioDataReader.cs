/*
 * Parses the audio-data part of a binary image into a header_media_fs_t. The constructor
 * optionally reads and checks an image header, then reads the media header. For each sub-block
 * listed there it seeks to the block's offset, copies its bytes into a separate reader and
 * dispatches on the sub-id. That fills the tone table, the audio table, and the per-language
 * number tables, event tables and language codes. ToneStruct decodes and encodes fixed 12-byte
 * tone records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex
{
    public class AudioDataReader
    {
        LogBinMsg _log = LogBinMsg.getLog();

        public img_header_data_t _image_header;
        public header_media_fs_t header_media_fs;

        /// <summary>
        /// br must be positioned at the image header when has_image_header is true, otherwise at
        /// the media header. Throws "not_audio_image" when the checked signature does not name
        /// AUDIO_DATA.
        /// </summary>
        public AudioDataReader(BinaryReader br, bool has_image_header)
        {
            if (has_image_header)
            {
                this._image_header = img_header_data_t.read(br);
                // When a code header is present its signature is checked in place of the image's
                // own.
                if (_image_header.code_header != null)
                {
                    if (ImageSignature.getImageName(_image_header.code_header._image_signature)
                            != FileSystemTable.ImageName.AUDIO_DATA)
                        throw new Exception("not_audio_image");
                }
                else
                {
                    if (ImageSignature.getImageName(_image_header.image_signature)
                            != FileSystemTable.ImageName.AUDIO_DATA)
                        throw new Exception("not_audio_image");
                }
            }

            #region header_media_fs_t
            // Saved before reading so each _offset, which is relative to the media header, can be
            // turned into an absolute stream position.
            long start = br.BaseStream.Position;
            this.header_media_fs = header_media_fs_t.read(br);
            /////////////////////////////////////////////////
            if(IS_DEBUG)
            {
                _log.log("header_media_fs");
                _log.log(header_media_fs.ToString());
            }
            /////////////////////////////////////////////////
            foreach (sub_media_block_element_t smbe in header_media_fs._element)
            {
                /////////////////////////////
                if(IS_DEBUG)
                {
                    _log.log("_subid=" + smbe._subid.ToString());
                    _log.log("_subid_size__=" + smbe._size.ToString());
                    _log.log("_subid_offset=0x" + smbe._offset.ToString("X"));
                }
                /////////////////////////////
                long offset = start + smbe._offset;
                // Every listed block is read whatever its sub-id; ids not matched below are
                // skipped after reading.
                br.BaseStream.Seek(offset, SeekOrigin.Begin);
                // If the stream ends early ReadBytes returns fewer bytes than _size, which the
                // debug log below shows by printing both lengths.
                byte[] buf = br.ReadBytes((int)smbe._size);
                // Each block gets its own reader, so a table parser that reads beyond its block
                // hits the end of buf instead of the next block's bytes.
                BinaryReader br2 = new BinaryReader(new MemoryStream(buf));
                /////////////////////////////
                if(IS_DEBUG)
                {
                    _log.log("smbe._size=" + smbe._size.ToString()+",bb.Length="+buf.Length.ToString());
                    // The constant serves here only as a byte count, 0x20, so at most 32 bytes are
                    // dumped from each end; e.g. a 10-byte block is dumped whole twice.
                    int len = (buf.Length >= MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_2? MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_2 : buf.Length);
                    _log.log("bb_start=" + BitConverter.ToString(buf, 0, len));
                    _log.log("bb___end=" + BitConverter.ToString(buf, buf.Length - len, len));
                }
                /////////////////////////////
                if (smbe._subid == MEDIA_SUBID_TONE_TABLE)
                {
                    // A later tone or audio block would replace the table set here, whereas the
                    // per-language kinds below are appended.
                    header_media_fs.TONE_TABLE = header_tone_table_t.read(br2);

                    /////////////////////////////
                    if(IS_DEBUG)
                    {
                        _log.log("header_tone_table");
                        _log.log(header_media_fs.TONE_TABLE.ToString());
                    }
                    /////////////////////////////
                }
                else if (smbe._subid == MEDIA_SUBID_AUDIO_TABLE)
                {
                    header_media_fs.AUDIO_TABLE = header_media_table_t.read(br2);

                    /////////////////////////////
                    if(IS_DEBUG)
                    {
                        _log.log("header_media_table_t");
                        _log.log(header_media_fs.AUDIO_TABLE.ToString());
                    }
                    /////////////////////////////
                }
                else if (smbe._subid == MEDIA_SUBID_NUMBER_FOR_LANG_0
                        || smbe._subid == MEDIA_SUBID_NUMBER_FOR_LANG_1
                        || smbe._subid == MEDIA_SUBID_NUMBER_FOR_LANG_2
                        || smbe._subid == MEDIA_SUBID_NUMBER_FOR_LANG_3)
                {
                    // The list position follows the order the blocks appear in the header, not the
                    // _0 to _3 suffix of the sub-id.
                    header_media_fs.NUMBER_FOR_LANG.Add(header_media_table_t.read(br2));

                    //////////////////////////////
                    if(IS_DEBUG)
                    {
                        _log.log("header_media_table_t");
                        header_media_table_t tb = header_media_fs.NUMBER_FOR_LANG[header_media_fs.NUMBER_FOR_LANG.Count-1];
                        _log.log(tb.ToString());
                        foreach(media_element_t me in tb._element)
                        {
                            _log.log("\t" + me.ToString());
                        }
                    }
                    /////////////////////////////
                }
                else if (smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_0
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_1
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_2
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_3)
                {
                    header_media_fs.EVENT_TABLE_LANGUAGE.Add(header_event_language.read(br2));
                }
                else if (smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_0
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_1
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_2
                        || smbe._subid == MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_3)
                {
                    
                    // Language codes are kept as the raw block bytes without parsing.
                    header_media_fs.EVENT_TABLE_LANGUAGE_CODE.Add(buf);

                    /////////////////////////////
                    if(IS_DEBUG)
                    {
                        _log.log("LANGUAGE_CODE="+Encoding.UTF8.GetString(buf));
                    }
                    /////////////////////////////
                }
                if(IS_DEBUG)
                {
                    _log.log("------------------------------------------------------------------------");
                }
            }
            // Runs after all blocks so it sees every language table that was read.
            header_media_fs.createEmptyLangCode();
            #endregion
        }

        #region MEDIA_SUBID
        /// <summary>
        /// Matched against each sub-block's _subid; each per-language kind has four consecutive
        /// ids, one per language slot.
        /// </summary>
        public const int MEDIA_SUBID_TONE_TABLE   = 0x01;
        public const int MEDIA_SUBID_AUDIO_TABLE  = 0x02;
        public const int MEDIA_SUBID_NUMBER_FOR_LANG_0 = 0x0A;
        public const int MEDIA_SUBID_NUMBER_FOR_LANG_1 = 0x0B;
        public const int MEDIA_SUBID_NUMBER_FOR_LANG_2 = 0x0C;
        public const int MEDIA_SUBID_NUMBER_FOR_LANG_3 = 0x0D;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_0 = 0x14; // MEDIA_SUBID_NUMBER_FOR_LANG + 10
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_1 = 0x15;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_2 = 0x16;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_3 = 0x17;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_0 = 0x1E; //MEDIA_SUBID_EVENT_TABLE_LANGUAGE + 10
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_1 = 0x1F;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_2 = 0x20;
        public const int MEDIA_SUBID_EVENT_TABLE_LANGUAGE_CODE_3 = 0x21;
        #endregion MEDIA_SUBID
        
        public bool IS_DEBUG;
    }

    /// <summary>
    /// One tone record of 12 bytes: four ushort fields and four byte fields interleaved in the
    /// order getBytes writes and read reads them.
    /// </summary>
    public class ToneStruct
    {
        public ushort Duration;
        public byte Channel;
        public ushort EvelopeAttackTime;
        public byte Tone;
        public ushort EnvelopeDecayTime;
        public byte VolumeAttack;
        public ushort EnvelopeReleaseTime;
        public byte VolumeSustain;

        /// <summary>
        /// BitConverter writes each ushort as 2 bytes in the machine's byte order, so the result is
        /// 4×2 + 4×1 = 12 bytes.
        /// </summary>
        public byte[] getBytes()
        {
            List<byte> bl = new List<byte>();
            bl.AddRange(BitConverter.GetBytes(Duration));
            bl.Add(Channel);
            bl.AddRange(BitConverter.GetBytes(EvelopeAttackTime));
            bl.Add(Tone);
            bl.AddRange(BitConverter.GetBytes(EnvelopeDecayTime));
            bl.Add(VolumeAttack);
            bl.AddRange(BitConverter.GetBytes(EnvelopeReleaseTime));
            bl.Add(VolumeSustain);

            return bl.ToArray();
        }

        /// <summary>
        /// Counts whole 12-byte records only, e.g. 30 bytes give 2 tones and the last 6 bytes are
        /// ignored; an empty array gives an empty result.
        /// </summary>
        public static ToneStruct[] read(byte[] buf)
        {
            int num = buf.Length / 12;
            BinaryReader br = new BinaryReader(new MemoryStream(buf));
            
            ToneStruct[] ts = new ToneStruct[num];
            for (int i = 0; i < num; i++)
            {
                ts[i] = ToneStruct.read(br);
            }
            return ts;
        }

        /// <summary>
        /// BinaryReader reads each ushort little-endian; the fields must be read in exactly this
        /// order to match getBytes.
        /// </summary>
        public static ToneStruct read(BinaryReader br)
        {
            ToneStruct ts = new ToneStruct();

            ts.Duration              = br.ReadUInt16();
            ts.Channel               = br.ReadByte();
            ts.EvelopeAttackTime     = br.ReadUInt16();
            ts.Tone                  = br.ReadByte();
            ts.EnvelopeDecayTime     = br.ReadUInt16();
            ts.VolumeAttack          = br.ReadByte();
            ts.EnvelopeReleaseTime   = br.ReadUInt16();
            ts.VolumeSustain         = br.ReadByte();
            return ts;
        }

        /// <summary>
        /// Shows Channel, Duration and the Tone byte cast to the Tone type, whose name is printed;
        /// the envelope and volume fields are left out.
        /// </summary>
        public override string ToString()
        {
            Tone tone1 = (Tone)this.Tone;
            string channel = tone1.ToString();
            StringBuilder sb = new StringBuilder();
            sb.Append("Channel:").Append(this.Channel).Append(",");
            sb.Append("Duration(ms):").Append(this.Duration).Append(",");
            sb.Append("Tone:").Append(channel).Append(",");

            return sb.ToString();
        }
    }
}
