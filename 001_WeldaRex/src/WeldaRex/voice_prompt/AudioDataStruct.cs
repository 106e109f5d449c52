/*
 * Holds a voice-prompt image as its image header plus its parsed media tables, built from raw
 * bytes by AudioDataReader. toImageData serialises the media tables back and rewraps them with the
 * stored header through PackImageData.packHeaderBody. toCompareData turns the event, tone, audio
 * and number tables into rows keyed by language index and name, each holding a CRC32 of the prompt
 * data. getDataCount totals events per language. The other methods depend on the fields that
 * loadImage fills.
 */
using System.Collections.Generic;
using System.IO;
using WeldaRex.enum_struct;
using WeldaRex.mmi_mapping;

namespace WeldaRex.voice_prompt
{
    public class AudioDataStruct : IImage
    {
        public img_header_data_t _image_header;
        public header_media_fs_t _header_media_fs;
        public AudioDataStruct(byte[] data)
        {
            loadImage(data);
        }

        public void loadImage(byte[] data)
        {
            // The parsed header and media tables are copied out of the reader before the using
            // block disposes the BinaryReader.
            using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
            {
                AudioDataReader reader = new AudioDataReader(br, true);
                _image_header = reader._image_header;
                _header_media_fs = reader.header_media_fs;
            }
        }

        public List<byte> toImageData()
        {
            // 將媒體檔轉成byte[], 重新包上imgage header後回傳
            var msBody = new MemoryStream();
            BinaryWriter bwBody = new BinaryWriter(msBody);
            // Only the media tables are written here. packHeaderBody adds the image header back,
            // so edits to _image_header show up in the packed output.
            _header_media_fs.write(bwBody);
            List<byte> imageData = new List<byte>();
            imageData.AddRange(msBody.ToArray());
            return PackImageData.packHeaderBody(_image_header, imageData);
        }

        public CompareData toCompareData()
        {
            // The project id comes from the header's version string and selects which event table
            // AudioUtil loads. The event names below depend on it, so the reinit must run before
            // any EventName call.
            byte proj_id = VersionCheckUtil.toProjectId(_image_header.ToVersionString());
            // 一個bin只會壓到一種language, 因此這邊用 eventid   直接全覆蓋文字
            AudioUtil.reInitEventId(new MMI_Mapping { _dic_VP_Event = AudioUtil.readEventByProject(proj_id) });
            CompareData cd = new CompareData();
            cd.key_columns = new string[] { "lang_index", "name" };
            cd.value_columns = new string[] { "content" };
            // Each event in each language yields one row. Example: language 0 with event_id 0x5
            // and prompt_type 1 gives the name "<event name> (0x05)" and the content
            // "0x<CRC>,File". PadLeft only pads single-digit ids, so 0x1A stays "0x1A".
            for (int i = 0; i < _header_media_fs.EVENT_TABLE_LANGUAGE.Count; i++)
            {
                header_event_language hel = _header_media_fs.EVENT_TABLE_LANGUAGE[i];
                for (int j = 0; j < hel._element.Count; j++)
                {
                    string eventName = AudioUtil.EventName(hel._element[j].event_id);
                    string type = hel._element[j].prompt_type > 0 ? "File" : "Tone";
                    string eventId = "0x" + hel._element[j].event_id.ToString("X").PadLeft(2, '0');
                    int data_idx = hel._element[j].data_index;
                    byte[] promptData;
                    // data_index points into the audio table for file prompts and into the tone
                    // table otherwise; an index outside that table throws.
                    if (hel._element[j].prompt_type > 0)    // 提示音
                        promptData = _header_media_fs.AUDIO_TABLE._element[data_idx]._data;
                    else    // 單音        
                        promptData = _header_media_fs.TONE_TABLE._element[data_idx]._data;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["lang_index"] = i.ToString();
                    dic["name"] = eventName + " (" + eventId + ")";
                    // The CRC is formatted with "X" and no padding, so a small value such as 0x1F
                    // prints as only two hex digits.
                    dic["content"] = "0x" + Crc32.crc32_mpeg2(promptData, uint.MaxValue).ToString("X") + "," + type;
                    cd._listData.Add(dic);
                }
            }
            for (int i = 0; i < _header_media_fs.NUMBER_FOR_LANG.Count; i++)
            {
                header_media_table_t table = _header_media_fs.NUMBER_FOR_LANG[i];
                
                // Slots 0 to 9 of each number table are the digits. Missing, null or empty slots
                // produce no row, so a language can have fewer than ten digit rows.
                for (int j = 0; j < 10; j++)
                {
                    if (j < table._element.Count && table._element[j]._data != null && table._element[j]._data.Length > 0)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic["lang_index"] = i.ToString();
                        dic["name"] = "Number" + j.ToString();
                        dic["content"] = "0x" + Crc32.crc32_mpeg2(table._element[j]._data, uint.MaxValue).ToString("X");
                        cd._listData.Add(dic);
                    }
                }
                // Other Phone Number 接在後面
                for (int j = 0; j < AudioUtil.OtherPhoneNumber.Length; j++)
                {
                    // Other phone number entries follow the digits, so OtherPhoneNumber[0] names
                    // slot 10, OtherPhoneNumber[1] names slot 11, and so on.
                    int idx = j + 10;
                    if (idx < table._element.Count && table._element[idx]._data != null && table._element[idx]._data.Length > 0)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic["lang_index"] = i.ToString();
                        dic["name"] = AudioUtil.OtherPhoneNumber[j];
                        dic["content"] = "0x" + Crc32.crc32_mpeg2(table._element[idx]._data, uint.MaxValue).ToString("X");
                        cd._listData.Add(dic);
                    }
                }

            }
            return cd;
        }

        public int getDataCount()
        {
            // Returns 0 instead of throwing when either the media tables or the event table are
            // null.
            if (_header_media_fs == null) return 0;
            if (_header_media_fs.EVENT_TABLE_LANGUAGE == null) return 0;//不是語音bin檔
            int ret = 0;
            // Adds up each language's declared _event_count rather than counting _element,
            // skipping null languages. For example, two languages with 12 events each return 24.
            for(int i=0; i<_header_media_fs.EVENT_TABLE_LANGUAGE.Count; i++)   
            {
                header_event_language hel = _header_media_fs.EVENT_TABLE_LANGUAGE[i];
                if (hel != null) ret = ret + hel._event_count;
            }
            return ret;
        }
    }
}
