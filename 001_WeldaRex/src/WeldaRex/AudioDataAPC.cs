/*
 * Saves a header_media_fs_t as a zip project and loads it back. save clears the item list and
 * calls saveAsXml. saveAsXml turns the tone, audio, event and phone-number tables into an XML
 * string and queues each sound's raw and WAV bytes as numbered zip items. save then writes every
 * item into the archive, including the XML as xml.apc. load unpacks all entries into _dicUnzipBuf
 * by name and passes the XML to loadFromXml, which rebuilds the tables and reattaches byte arrays
 * through each element's zip_id, so loadFromXml depends on load having filled _dicUnzipBuf first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Xml;

namespace WeldaRex
{
    public class AudioDataAPC
    {
        LogBinMsg _log = LogBinMsg.getLog();

        public static readonly String IMAGE_VERSION_267C       = "1.1";
        public static readonly String IMAGE_VERSION_267G       = "1.3.0.0.0.0";
        public static readonly String IMAGE_VERSION_279        = "2.0.0.0.0.0";
        /// <summary>
        /// The byte casts are appended as plain numbers, so this gives "2.2.0.0.0.0" and the dongle
        /// and adapter variants below give "2.100.0.0.0.0" and "2.101.0.0.0.0".
        /// </summary>
        public static readonly String IMAGE_VERSION_279C       = "2." + ((byte)2) + ".0.0.0.0";
        public static readonly String IMAGE_VERSION_279C_dongle= "2." + ((byte)100) + ".0.0.0.0";
        public static readonly String IMAGE_VERSION_279C_adapter = "2." + ((byte)101) + ".0.0.0.0";
        public static readonly String IMAGE_VERSION_281        = "3.1.0.0.0.0";
        public static readonly String IMAGE_VERSION_281_dongle = "3.100.0.0.0.0";
        public static readonly String IMAGE_VERSION_281C       = "3.2.0.0.0.0";
        public static readonly String IMAGE_VERSION_281C_dongle = "3.101.0.0.0.0";
        public static readonly String IMAGE_VERSION_327        = "4.1.0.0.0.0";
        

        internal string _buildImagePath = "";
        internal bool _includeAll = true;
        /// <summary>
        /// Written to the image_version element on save and replaced with the file's text by
        /// loadFromXml.
        /// </summary>
        public string _image_version = "1.1";
        /// <summary>
        /// Every entry of the last loaded zip, keyed by entry name; loadFromXml looks up
        /// "buf"+zip_id and "wav"+zip_id here, so it only sees what load last put in.
        /// </summary>
        private Dictionary<string, byte[]> _dicUnzipBuf = new Dictionary<string, byte[]>();

        /// <summary>
        /// One zip entry for save to write: Name becomes the entry name and Data its content, with
        /// a null Data giving an empty entry.
        /// </summary>
        public class ZipItemInfo
        {
            public byte[] Data;
            public string Name = "";
            public string Comment = "";
        }

        /// <summary>
        /// Items queued during saveAsXml, in the order save writes them; save clears it first so
        /// items from an earlier save are not written again.
        /// </summary>
        private List<ZipItemInfo> _listWavFn = new List<ZipItemInfo>();
        
        /// <summary>
        /// Only grows; save does not reset it, so a second save on one instance continues the
        /// numbering, which still loads because the XML stores the same ids the entries are named
        /// with.
        /// </summary>
        private int _zipId;
        private const string ZIP_ENTRY_XML = "xml.apc";

        /// <summary>
        /// Pre-increments, so the first id on a new instance is 1.
        /// </summary>
        private int getZipId()
        {
            _zipId++;
            return _zipId;
        }

        /// <summary>
        /// Queues two entries for one sound under a shared id, e.g. id 3 gives "buf3" holding _data
        /// and "wav3" holding the WAV bytes, and returns the id for the XML's zip_id. The WAV bytes
        /// come from _wav_data when it is non-empty, otherwise from the file at path if it exists;
        /// if neither is available the wav entry is written empty.
        /// </summary>
        private int addZipItem(media_element_t me)
        {
            int id = getZipId();

            ZipItemInfo zii = new ZipItemInfo();
            zii.Name = "buf" + id.ToString();
            zii.Data = me._data;
            zii.Comment = me.comment;
            _listWavFn.Add(zii);

            ZipItemInfo zii2 = new ZipItemInfo();
            zii2.Name = "wav" + id.ToString();
            zii2.Comment = me.comment;
            _listWavFn.Add(zii2);

            if (me._wav_data != null && me._wav_data.Length > 0)
            {
                zii2.Data = me._wav_data;
            }
            else if (File.Exists(me.path) == true)
            {
                zii2.Data = File.ReadAllBytes(me.path);
            }

            return id;
        }

        /// <summary>
        /// Builds the XML by hand, escaping text through SecurityElement.Escape, writes it to fn,
        /// copies the bytes into an xml.apc item and deletes fn again, so the file exists only
        /// during the call. Elements whose sound lives only in memory are changed in place on fs:
        /// they gain a path, comment, bit_rate and _wav_data, so a later save reaches addZipItem
        /// through _wav_data instead.
        /// </summary>
        public void saveAsXml(header_media_fs_t fs, string fn)
        {
            FileInfo fi = new FileInfo(fn);
            string name = fi.Name.Replace(".xml", "");
            string PATH_CURRENT = System.Environment.CurrentDirectory;
            // Used with PATH_CURRENT to shorten phone-number paths further down.
            string PATH_DIR = fi.Directory.FullName;

            StringBuilder sb = new StringBuilder();

            #region common
            sb.Append("<setting>");
            sb.Append("<include_all>").Append(_includeAll ? "Y" : "N").Append("</include_all>");
            sb.Append("<build_image_path>").Append(SecurityElement.Escape(_buildImagePath)).Append("</build_image_path>");
            sb.Append("<image_version>").Append(SecurityElement.Escape(_image_version)).Append("</image_version>");
            #endregion common


            #region header_media_fs
            sb.Append("<tones>");
            for (int idx = 0; idx < fs.TONE_TABLE._element.Count; idx++)
            {
                tone_element_t tone = fs.TONE_TABLE._element[idx];
                sb.Append("<tone>");
                sb.Append("<index>").Append(idx.ToString()).Append("</index>");
                sb.Append("<comment>").Append(SecurityElement.Escape(tone.comment)).Append("</comment>");
                // BitConverter gives hyphen-separated hex, e.g. bytes 0x01,0xAB become "01-AB";
                // loadFromXml turns it back through Utils.fromStr.
                sb.Append("<data>").Append(BitConverter.ToString(tone._data)).Append("</data>");
                sb.Append("</tone>");
            }
            sb.Append("</tones>");

            sb.Append("<audios>");
            Console.WriteLine();
            
            for (int idx = 0; idx < fs.AUDIO_TABLE._element.Count; idx++)
            {
                media_element_t my = fs.AUDIO_TABLE._element[idx];
                //프로그램 내에서 만들었거나 수정한 wav의 경우 처리
                if (my.path.Length == 0 && my._data != null && my._data.Length > 0 )
                {
                    // The raw data is rendered to a temporary WAV named by fs.findFileName through
                    // AudioUtil.playWav, read back into _wav_data and deleted; the name stays as
                    // comment and path so the XML refers to it.
                    string fn2 = fs.findFileName(idx, my);
                    using (FileStream fs2 = new FileStream(fn2, FileMode.Create, FileAccess.Write))
                    {
                        AudioUtil.playWav(my._data, fs2);
                    }
                                
                    my.comment  = fn2;
                    my.path     = fn2;
                    my.bit_rate = "16800";
                    my._wav_data= File.ReadAllBytes(fn2);
                    File.Delete(fn2);
                }

                // Must come after the conversion above so addZipItem finds the fresh _wav_data.
                int id = this.addZipItem(my);

                string xmlPath = my.path;
                // Audio entries keep only the file name, e.g. "C:\snd\beep.wav" becomes
                // "beep.wav".
                if (xmlPath.Length > 0) xmlPath = new FileInfo(xmlPath).Name;

                sb.Append("<audio>");
                sb.Append("<index>")     .Append(idx.ToString()).Append("</index>");
                sb.Append("<path>")      .Append(SecurityElement.Escape(xmlPath)).Append("</path>");
                sb.Append("<comment>")   .Append(SecurityElement.Escape(my.comment)).Append("</comment>");
                sb.Append("<bit_rate>")  .Append(my.bit_rate).Append("</bit_rate>");
                sb.Append("<sample_rate>").Append(my.sample_rate).Append("</sample_rate>");
                sb.Append("<wave_duration>").Append(my.wave_duration).Append("</wave_duration>");
                sb.Append("<zip_id>")    .Append(id).Append("</zip_id>");
                sb.Append("</audio>");
            }
            sb.Append("</audios>");

            // Only as many languages as both tables hold are written, e.g. 3 event tables and 2
            // number tables give 2. EVENT_TABLE_LANGUAGE_CODE is indexed with the same idx_lang,
            // so it must hold at least num_lang entries.
            int num_lang = (fs.EVENT_TABLE_LANGUAGE.Count < fs.NUMBER_FOR_LANG.Count) ? fs.EVENT_TABLE_LANGUAGE.Count : fs.NUMBER_FOR_LANG.Count;
            sb.Append("<languages>");
            for (int idx_lang = 0; idx_lang < num_lang; idx_lang++)
            {
                header_event_language hel = fs.EVENT_TABLE_LANGUAGE[idx_lang];
                header_media_table_t nfl  = fs.NUMBER_FOR_LANG[idx_lang];
                byte[] buf = fs.EVENT_TABLE_LANGUAGE_CODE[idx_lang];
                // Decoded as UTF-8, the same encoding loadFromXml uses to turn lang_code back into
                // bytes.
                string lang_code = Encoding.UTF8.GetString(buf);
                sb.Append("<language>");
                sb.Append("<events>");
                sb.Append("<comment>")   .Append(SecurityElement.Escape(hel.comment)).Append("</comment>");
                sb.Append("<lang_code>") .Append(SecurityElement.Escape(lang_code)).Append("</lang_code>");
                for (int idx_event = 0; idx_event < hel._element.Count; idx_event++)
                {
                    event_element_t evt = hel._element[idx_event];
                    sb.Append("<event>");
                    sb.Append("<event_id>")  .Append(evt.event_id).Append("</event_id>");
                    sb.Append("<prompt_index>").Append(evt.prompt_index).Append("</prompt_index>");
                    sb.Append("<prompt_type>").Append(evt.prompt_type).Append("</prompt_type>");
                    sb.Append("<data_index>").Append(evt.data_index).Append("</data_index>");
                    sb.Append("</event>");
                }
                sb.Append("</events>");

                sb.Append("<phone_numbers>");
                sb.Append("<has_phone_number>").Append(nfl._has_phone_number ? "Y" : "N").Append("</has_phone_number>");
                sb.Append("<bit_rate>")         .Append(nfl._bit_rate).Append("</bit_rate>");
                for (int idx_nfl = 0; idx_nfl < nfl._element.Count; idx_nfl++)
                {
                    media_element_t fl = nfl._element[idx_nfl];

                    //프로그램 내에서 만들었거나 수정한 wav의 경우 처리
                    if (fl.path.Length == 0 && fl._data != null && fl._data.Length > 0 )
                    {
                        // The temporary name is relative, e.g. "lang_0_number_3.wav", so it is
                        // created in the current directory and, having no directory prefix, is
                        // stored in the XML unchanged.
                        string old_fn2 = "lang_" + idx_lang.ToString()+"_number_"+idx_nfl.ToString()+".wav";
                        using (FileStream fs2 = new FileStream(old_fn2, FileMode.Create, FileAccess.Write))
                        {
                            AudioUtil.playWav(fl._data, fs2);
                        }
                                
                        fl.comment  = "number_"+idx_nfl.ToString();
                        fl.bit_rate = "16800";
                        fl.path     = old_fn2;
                        fl._wav_data= File.ReadAllBytes(old_fn2);
                        File.Delete(old_fn2);
                    }

                    int id = this.addZipItem(fl);

                    string xmlPath = fl.path;
                    // Phone-number paths keep their subfolder: the current directory or else the
                    // XML's folder is cut off, then one leading backslash, e.g. PATH_DIR "C:\p"
                    // and "C:\p\n\1.wav" give "n\1.wav"; paths under neither stay absolute.
                    if (xmlPath.StartsWith(PATH_CURRENT)) xmlPath = xmlPath.Substring(PATH_CURRENT.Length);
                    else if(xmlPath.StartsWith(PATH_DIR)) xmlPath = xmlPath.Substring(PATH_DIR.Length);

                    if (xmlPath.StartsWith("\\")) xmlPath = xmlPath.Substring(1);

                    sb.Append("<phone_number>");
                    sb.Append("<index>").Append(idx_nfl.ToString()).Append("</index>");
                    sb.Append("<path>").Append(SecurityElement.Escape(xmlPath)).Append("</path>");
                    sb.Append("<bit_rate>").Append(fl.bit_rate).Append("</bit_rate>");
                    sb.Append("<sample_rate>").Append(fl.sample_rate).Append("</sample_rate>");
                    sb.Append("<zip_id>").Append(id).Append("</zip_id>");
                    sb.Append("</phone_number>");
                }
                sb.Append("</phone_numbers>");
                sb.Append("</language>");
            }
            sb.Append("</languages>");
            #endregion header_media_fs
            
            sb.Append("</setting>");

            // Save to XML File
            if (File.Exists(fn))
            {
                File.Delete(fn);
                System.Console.WriteLine("deleted : " + fn);
            }

            //Save XML
            StreamWriter sw = new StreamWriter(fn);
            // A StreamWriter given only a path writes UTF-8, which load relies on when decoding
            // xml.apc.
            sw.Write(sb.ToString());
            sw.Flush();
            sw.Close();

            //Adding XML
            ZipItemInfo zii = new ZipItemInfo();
            zii.Data = File.ReadAllBytes(fn);
            zii.Name = ZIP_ENTRY_XML;
            // Added last, so xml.apc follows all sound entries in the archive.
            _listWavFn.Add(zii);
            
            File.Delete(fn);
        }
       
        /// <summary>
        /// Saves the project: saveAsXml, then every collected item as one entry of the zip file fn.
        /// </summary>
        public void save(header_media_fs_t fs, string fn)
        {
            // Needed because saveAsXml only appends to the list.
            _listWavFn.Clear();
            // The temporary XML sits next to the zip under fn plus ".xml" and is removed again
            // inside saveAsXml.
            saveAsXml(fs, fn + ".xml");
            // Create mode opens fn as a new file, so a file already at fn makes this call fail.
            using (ZipArchive zip = ZipFile.Open(fn, ZipArchiveMode.Create))
            {
                foreach (ZipItemInfo zii in _listWavFn)
                {
                    using (Stream s = zip.CreateEntry(zii.Name).Open())
                    {
                        // A null Data still produces an entry, just an empty one.
                        if (zii.Data != null) s.Write(zii.Data, 0, zii.Data.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a project saved by save: unpacks its items into _dicUnzipBuf and loads the XML into fs.
        /// </summary>
        public void load(header_media_fs_t fs, string fn)
        {
            // Cleared so entries from a previously loaded zip cannot be matched by zip_id.
            _dicUnzipBuf.Clear();
            using (ZipArchive zip = ZipFile.OpenRead(fn))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    // An entry whose name repeats an earlier one replaces it.
                    _dicUnzipBuf[e.Name] = ms.ToArray();
                }
            }
            string path = new FileInfo(fn).DirectoryName;
            // An archive without xml.apc throws KeyNotFoundException here, before fs is touched.
            loadFromXml(fs, Encoding.UTF8.GetString(_dicUnzipBuf[ZIP_ENTRY_XML]), path, path);
        }

        /// <summary>
        /// Clears every table of fs first, so a failure part-way leaves fs holding only what was
        /// read so far. It then rebuilds tones, audios and each language's events, code and phone
        /// numbers in file order, taking bytes from _dicUnzipBuf by zip_id.
        /// </summary>
        public void loadFromXml( header_media_fs_t fs,string xml,string path1,string path2)
        {
            #region 초기화
            fs.TONE_TABLE._element.Clear();
            fs.AUDIO_TABLE._element.Clear();
            fs.EVENT_TABLE_LANGUAGE.Clear();
            fs.EVENT_TABLE_LANGUAGE_CODE.Clear();
            fs.NUMBER_FOR_LANG.Clear();
            #endregion 초기화

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(xml);
            XmlElement root = xDoc.DocumentElement;

            this._image_version = Utils.getSingleChildText(root, "image_version");
            // Any text other than exactly "Y" counts as false.
            this._includeAll    = Utils.getSingleChildText(root, "include_all").Equals("Y");
            this._buildImagePath= Utils.getSingleChildText(root, "build_image_path");
            
            XmlElement xTones = Utils.getSingleChild(root, "tones");
            foreach (XmlElement xTone in Utils.getChildren(xTones, "tone"))
            {
                tone_element_t tone = new tone_element_t();
                tone.comment = Utils.getSingleChildText(xTone, "comment");
                tone._data = Utils.fromStr(Utils.getSingleChildText(xTone, "data"));
                fs.TONE_TABLE._element.Add(tone);
            }

            XmlElement xAudios = Utils.getSingleChild(root, "audios");
            foreach (XmlElement xAudio in Utils.getChildren(xAudios, "audio"))
            {
                media_element_t media = new media_element_t();
                media.path = Utils.getSingleChildText(xAudio, "path");
                media.comment = Utils.getSingleChildText(xAudio, "comment");
                media.bit_rate = Utils.getSingleChildText(xAudio, "bit_rate");
                media.wave_duration = Utils.getSingleChildText(xAudio, "wave_duration");
                // zip_id stays text and is joined to "buf" or "wav" to find the bytes; a missing
                // entry leaves _data or _wav_data unset instead of failing.
                media.zip_id = Utils.getSingleChildText(xAudio, "zip_id");
                media.sample_rate = Utils.getSingleChildText(xAudio, "sample_rate"); //v1.1 추가
                if (media.sample_rate.Length == 0) media.sample_rate = "16000";

                if (_dicUnzipBuf.ContainsKey("buf" + media.zip_id))
                    media._data = _dicUnzipBuf["buf" + media.zip_id];

                if (_dicUnzipBuf.ContainsKey("wav" + media.zip_id))
                    media._wav_data = _dicUnzipBuf["wav" + media.zip_id];

                fs.AUDIO_TABLE._element.Add(media);
            }

            XmlElement xLanguages = Utils.getSingleChild(root, "languages");
            foreach (XmlElement xLang in Utils.getChildren(xLanguages, "language"))
            {
                header_event_language hel = new header_event_language();
                XmlElement xEvents = Utils.getSingleChild(xLang, "events");
                hel.comment = Utils.getSingleChildText(xEvents, "comment");
                foreach (XmlElement xEvent in Utils.getChildren(xEvents, "event"))
                {
                    event_element_t evt = new event_element_t();
                    // Convert.ToByte throws on text that is not a number from 0 to 255; data_index
                    // goes through ToSByte, so it takes -128 to 127, e.g. "-1".
                    evt.event_id    = Convert.ToByte (Utils.getSingleChildText(xEvent, "event_id"));
                    evt.prompt_index= Convert.ToByte (Utils.getSingleChildText(xEvent, "prompt_index"));
                    evt.prompt_type = Convert.ToByte (Utils.getSingleChildText(xEvent, "prompt_type"));
                    evt.data_index  = Convert.ToSByte(Utils.getSingleChildText(xEvent, "data_index"));
                    hel._element.Add(evt);
                }
                fs.EVENT_TABLE_LANGUAGE.Add(hel);

                // The event table, code and number table are each added once per language element,
                // keeping the three lists the same length and in the same order.
                string lang_code = Utils.getSingleChildText(xEvents, "lang_code");
                fs.EVENT_TABLE_LANGUAGE_CODE.Add(System.Text.Encoding.UTF8.GetBytes(lang_code));
                
                header_media_table_t nfl = new header_media_table_t();
                XmlElement xNFL = Utils.getSingleChild(xLang, "phone_numbers");
                nfl._has_phone_number   = Utils.getSingleChildText(xNFL, "has_phone_number").Equals("Y");
                nfl._bit_rate           = Utils.getSingleChildText(xNFL, "bit_rate");
                foreach (XmlElement xPhoneNum in Utils.getChildren(xNFL, "phone_number"))
                {
                    media_element_t e = new media_element_t();
                    e.path = Utils.getSingleChildText(xPhoneNum, "path");
                    e.bit_rate = Utils.getSingleChildText(xPhoneNum, "bit_rate");
                    e.zip_id = Utils.getSingleChildText(xPhoneNum, "zip_id");
                    e.sample_rate = Utils.getSingleChildText(xPhoneNum, "sample_rate"); //v1.1 추가
                    if (e.sample_rate.Length == 0) e.sample_rate = "16000";

                    if (_dicUnzipBuf.ContainsKey("buf" + e.zip_id))
                        e._data = _dicUnzipBuf["buf" + e.zip_id];

                    if (_dicUnzipBuf.ContainsKey("wav" + e.zip_id))
                        e._wav_data = _dicUnzipBuf["wav" + e.zip_id];

                    nfl._element.Add(e);
                }
                fs.NUMBER_FOR_LANG.Add(nfl);
            }
            // Called last, as AudioDataReader also does after parsing the binary image.
            fs.createEmptyLangCode();
        }
    }
}
