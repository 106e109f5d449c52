/*
 * Holds one DSP parameter image: a header plus a table of named parameters packed into 24-bit
 * words, with an optional EQ block appended after the table. The image is built from UI setting
 * items (with an empty header), or from raw bytes, or from both, where the items give the layout
 * and the bytes give the values. Once built, list2dic indexes every parameter by name. Values are
 * then read or changed by name, or merged in from another image or from comma-separated
 * coefficient text. toImageData packs the table, places the EQ block according to the IC type and
 * wraps it all with the header. The IC type, taken from the header's version string, decides
 * whether EQ data lives in _dsp_param_eq, in plain table entries, or nowhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WeldaRex.audio_tuning;

namespace WeldaRex.enum_struct
{
    public class DSP_Param_Image : IImage
    {
        /// <summary>
        /// Header read from or written to the image. Its code_header carries the
        /// optional-information bytes that hold EQ offsets, EQ info and flags.
        /// </summary>
        public img_header_data_t _img_header;
        /// <summary>
        /// Lowest TblVer for which toImageData writes a 281 EQ offset and appends the EQ block
        /// after the table.
        /// </summary>
        private const byte DSP_TBL_VERSION_281_EQ_OFFSET = 49;
        /// <summary>
        /// Set by list2dic from the value of the first entry in the first table word.
        /// </summary>
        public byte TblVer;
        public List<mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item> _listUI;
        /// <summary>
        /// Parameter table in image order. Each inner list is turned into one word by
        /// AudioParams.to24bit, and the first constructor sizes the image at three bytes per inner
        /// list.
        /// </summary>
        public List<List<AudioParams.DSP_param_witdh>> _listDsp = new List<List<AudioParams.DSP_param_witdh>>();
        /// <summary>
        /// Total entry count, set by list2dic and overwritten by getDspParamListOffsetEQ.
        /// </summary>
        private int _param_count;
        /// <summary>
        /// Maps each parameter name to the same objects held in _listDsp, so writing val through
        /// this dictionary changes what toImageData packs.
        /// </summary>
        private Dictionary<string, AudioParams.DSP_param_witdh> _dicValue = new Dictionary<string, AudioParams.DSP_param_witdh>();
        private const string KEY_ANCProfileID_Num = "ANCProfileID_Num";

        /// <summary>
        /// EQ block, which exists only when loadOffsetEQ found one or toImageData created one. The
        /// PAC methods, the 327 merges and the EQ temp path all depend on it.
        /// </summary>
        private DSP_Param_EQ _dsp_param_eq;

        public int project_id = 0;
        public int ct_setting_id = 0;

        public DSP_Param_Image()
        {

        }
        /// <summary>
        /// Builds a new image from the UI items. list2dic must run before the header is filled,
        /// because the header's second version byte is copied from TblVer. The CRC is left at zero
        /// here.
        /// </summary>
        public DSP_Param_Image(List<mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item> list, Dictionary<string, string> dicValue = null)
        {
            _listUI = list;
            _listDsp = toDspParamList(list, dicValue);
            this.list2dic();
            // Four fixed bytes read as a little-endian UInt32 to form the header signature.
            byte[] drMg = new byte[4] { 80, 88, 68, 67 };
            _img_header = new img_header_data_t();
            _img_header._signature = BitConverter.ToUInt32(drMg, 0);
            _img_header.format_version = 1;
            _img_header._crc16 = 0;//crc16
            _img_header.image_signature = BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0); ;
            _img_header._image_version[0] = 1;//spec say version is 1
            _img_header._image_version[1] = this.TblVer;
            // Three bytes per table word, for example 150 words give a length of 450. This count
            // leaves out any EQ block.
            _img_header.image_length = (UInt16)(_listDsp.Count * 3);
        }

        /// <summary>
        /// Takes the layout from the UI items and the values from the image bytes. loadOffsetEQ
        /// runs first so that the header, IC type and any EQ block are known.
        /// AudioParams.toParamObj then fills the freshly built layout from data before names are
        /// indexed.
        /// </summary>
        public DSP_Param_Image(List<mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item> list, byte[] data)
        {
            loadOffsetEQ(data);
            _listDsp = toDspParamList(list, null);
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                _img_header = img_header_data_t.read(br);
            }
            _listDsp = AudioParams.getAudioParams().toParamObj(_listDsp, data);
            this.list2dic();
        }

        /// <summary>
        /// Takes both layout and values from the bytes alone, through loadImage.
        /// </summary>
        public DSP_Param_Image(byte[] data)
        {
            this.loadImage(data);
        }

        /// <summary>
        /// Returns false when no header has been loaded. Otherwise it tests the header's version
        /// string.
        /// </summary>
        public bool is281image()
        {
            if (this._img_header == null) return false;
            return VersionCheckUtil.is281image(this._img_header.ToVersionString());
        }

        public bool is327image()
        {
            if (this._img_header == null) return false;
            return VersionCheckUtil.is327image(this._img_header.ToVersionString());
        }

        /// <summary>
        /// Removes the EQ entry with this id from the optional information and writes the
        /// re-serialized bytes back. getOptionalInformation returns a fresh parsed copy, so this
        /// write-back is what makes the removal stick. Does nothing when there is no optional data.
        /// </summary>
        public void remoteEQInfo(byte id)
        {
            OptionalInformation opti = this.getOptionalInformation();
            if (opti == null) return;
            opti.removeEQ(id);
            _img_header.code_header._optional_data = opti.toBytes(16, true);
        }

        /// <summary>
        /// Appends the EQ block's words after the table. _param_count becomes the table's entry
        /// count plus the EQ words, recomputed on each call.
        /// </summary>
        public List<List<AudioParams.DSP_param_witdh>> getDspParamListOffsetEQ()
        {
            if (_dsp_param_eq == null) return this._listDsp;
            List<List<AudioParams.DSP_param_witdh>> eq_list = _dsp_param_eq.toDpwList();
            List<List<AudioParams.DSP_param_witdh>> output = new List<List<AudioParams.DSP_param_witdh>>();
            output.AddRange(_listDsp);
            output.AddRange(eq_list);
            _param_count = _listDsp.Sum(g => g.Count) + eq_list.Count;
            return output;
        }

        public DSP_Param_EQ get_DSP_Param_EQ()
        {
            return _dsp_param_eq;
        }

        public DSP_EQ_info getEQInfo(byte id)
        {
            OptionalInformation opti = this.getOptionalInformation();
            if (opti == null) return null;
            return opti.getEQ(id);
        }

        /// <summary>
        /// Parses the code header's optional bytes into a new object on each call. Changes to the
        /// returned object have no effect until toBytes is stored back into _optional_data. Returns
        /// null when the header, the code header or its optional bytes are missing or empty.
        /// </summary>
        public OptionalInformation getOptionalInformation()
        {
            if (_img_header == null) return null;
            if (_img_header.code_header == null) return null;
            if (_img_header.code_header._optional_data == null || _img_header.code_header._optional_data.Length == 0) return null;
            return new OptionalInformation(_img_header.code_header._optional_data,false);
        }

        /// <summary>
        /// Reads and sets bit 0x02 of the first byte of optional item 201, leaving the other bits
        /// of that byte as they were. A missing item reads as false.
        /// </summary>
        public bool IsEnableHTBiquadQFormat
        {
            get
            {
                OptionalInformation opti = this.getOptionalInformation();
                if (opti == null) return false;
                byte[] bs = opti.getData(201);
                if (bs == null || bs.Length < 1) return false;
                return ((bs[0] & 0x02) > 0);
            }
            // Creates optional information and a one-byte item when they are missing, so setting
            // true on an image with none yields item 201 = 0x02. The result is written into
            // code_header, which therefore has to exist.
            set
            {
                OptionalInformation opti = this.getOptionalInformation();
                if (opti == null) opti = new OptionalInformation();
                byte[] bs = opti.getData(201);
                if (bs == null || bs.Length < 1) bs = new byte[1];

                if (value)
                {
                    bs[0] = (byte)(bs[0] | 0x02);
                }
                else
                {
                    bs[0] = (byte)(bs[0] & ~0x02);
                }
                opti.addData(201, bs);
                _img_header.code_header._optional_data = opti.toBytes(16, true);
            }
        }
        /// <summary>
        /// Goes through get_DSP_param_witdh, so a parameter stored as ANCProfileID_Num_30 is also
        /// found. It throws when neither name exists, and the setter stores the int's bit pattern
        /// as UInt32.
        /// </summary>
        public int ANCProfileID_Num
        {
            get
            {
                return this.get_DSP_param_witdh(KEY_ANCProfileID_Num).getVal();
            }
            set
            {
                this.get_DSP_param_witdh(KEY_ANCProfileID_Num).val = (UInt32)value;
            }
        }


        /// <summary>
        /// used to clear all DSP_PAC data
        /// </summary>
        public void clear_ANC_PAC()
        {
            // Every PAC accessor throws when there is no EQ block, because the PAC list lives
            // inside _dsp_param_eq.
            if (_dsp_param_eq == null) throw new Exception("error");
            _dsp_param_eq._list_PAC.Clear();
        }

        /// <summary>
        /// used to append one PAC, size of data should be 1168
        /// </summary>
        /// <param name="data"></param>
        public void append_ANC_PAC(byte[] data)
        {
            if (_dsp_param_eq == null) throw new Exception("error");
            if (data == null) throw new Exception("data_error");

            int ANC_PAC_dataLength = 1168;
            // Any other length is refused before it reaches the list, so each stored PAC has the
            // same size.
            if (data.Length != ANC_PAC_dataLength) throw new Exception("not_PAC_size=" + ANC_PAC_dataLength);

            this._dsp_param_eq._list_PAC.Add(data);
        }


        /// <summary>
        /// used to get current PAC count
        /// </summary>
        /// <returns></returns>
        public int get_ANC_PAC_Count()
        {
            if (_dsp_param_eq == null) throw new Exception("error");
            return this._dsp_param_eq._list_PAC.Count;
        }


        /// <summary>
        /// used to get one PAC for index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public byte[] get_ANC_PAC(int index)
        {
            if (_dsp_param_eq == null) throw new Exception("error");
            // An index outside 0 to get_ANC_PAC_Count()-1 makes the List indexer throw.
            return _dsp_param_eq._list_PAC[index];
        }


        /// <summary>
        /// Applies ANC coefficient files to the image. When the first file carries full text, that
        /// text alone is merged as name,value lines. Otherwise, on PRU327, each file's FF and FB
        /// coefficients are joined into one 32-bit EQ entry. On other ICs, the coefficients become
        /// named table values.
        /// </summary>
        public void mergeANC(enum_struct.anc.ANC_File[] ancfs)
        {
            anc_tuning_2020.manual.ICType icType = this.getICType();

            // When ancfs is null or empty, the else branch is still taken.
            if (ancfs != null && ancfs.Length != 0 && ancfs[0] != null && ancfs[0].anc_file_alltxt != null)
            {
                //14.0 coef file for 350
                string[] lines = ancfs[0].anc_file_alltxt.Split(new char[] { '\n' });
                // Only the first file's text is used. Lines go through merge(string[]), which also
                // checks the IC series.
                this.merge(lines);
            }
            else
            {
                //13.2 coef file
                if (icType == anc_tuning_2020.manual.ICType.PRU327)
                {
                    // The loop stops at whichever is shorter, the file array or EQ_Names_ANC_FF,
                    // so extra files are ignored. Files that lack FF or FB are skipped.
                    for (int i = 0; ancfs != null && i < ancfs.Length && i < DSP_Param_EQ.EQ_Names_ANC_FF.Length; i++)
                    {
                        if (ancfs[i] == null) continue;
                        if (ancfs[i].FF == null || ancfs[i].FB == null) continue;
                        // FF text comes first and FB text after it. getAncFilterCoefs327 relies on
                        // this order when it splits a 73-entry array into 44 FF and 29 FB
                        // coefficients.
                        List<string> coeff_list = new List<string>();
                        coeff_list.AddRange(ancfs[i].FF.toCoefTxt());
                        coeff_list.AddRange(ancfs[i].FB.toCoefTxt());

                        EQ_Data eqd = new EQ_Data();
                        eqd.is_32bit = true;
                        eqd.coef = coeff_list.ToArray();
                        this._dsp_param_eq.set_EQ_Data(DSP_Param_EQ.EQ_Names_ANC_FF[i], eqd);
                    }
                }
                else
                {
                    // File i uses the i-th FF and FB key prefixes, and toDic collects the values
                    // under named keys. Every collected name must then resolve through
                    // get_DSP_param_witdh, or the loop throws partway through.
                    Dictionary<string, int> dic = new Dictionary<string, int>();
                    for (int i = 0; i < ancfs.Length; i++)
                    {
                        if (ancfs[i] == null) continue;
                        if (ancfs[i].FF == null || ancfs[i].FB == null) continue;
                        ancfs[i].FF.toDic(dic, anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FF_KEY[i]);
                        ancfs[i].FB.toDic(dic, anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FB_KEY[i]);
                    }
                    System.Console.WriteLine("mergeANC_count=" + dic.Count);
                    foreach (KeyValuePair<string, int> kv in dic)
                    {
                        this.get_DSP_param_witdh(kv.Key).val = (UInt32)kv.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the exact name first, then the same name with "_30" appended. The exception
        /// message shows the suffixed name.
        /// </summary>
        private AudioParams.DSP_param_witdh get_DSP_param_witdh(string key)
        {
            if (_dicValue.ContainsKey(key))
            {
                return _dicValue[key];
            }
            key = key + "_30";
            if (_dicValue.ContainsKey(key))
            {
                return _dicValue[key];
            }
            throw new Exception("get " + key + " fail");
        }

        /// <summary>
        /// Builds filter coefficient sets from a PRU327 EQ block and throws for any other IC type.
        /// An image with no EQ block yields an empty dictionary.
        /// </summary>
        public Dictionary<string, eq_tuning.filter.FilterCoefs> getAncFilterCoefs327()
        {
            Dictionary<string, eq_tuning.filter.FilterCoefs> result = new Dictionary<string, eq_tuning.filter.FilterCoefs>();
            if (_dsp_param_eq == null) return result;

            anc_tuning_2020.manual.ICType icType = VersionCheckUtil.getICType(_img_header.ToVersionString());
            if (icType != anc_tuning_2020.manual.ICType.PRU327) throw new Exception("IC Type Error");

            for (int i = 0; i < DSP_Param_EQ.EQ_Names_ANC_FF.Length; i++)
            {
                EQ_Data eqd_ff_fb = _dsp_param_eq.get_EQ_Data(DSP_Param_EQ.EQ_Names_ANC_FF[i]);
                // Only an FF entry holding exactly 73 coefficients is split into 44 FF and 29 FB
                // values. Arrays of any other length add nothing for that index.
                if (eqd_ff_fb.coef == null) continue;

                LogBinMsg.getLog().log(i + ".getAncFilterCoefs327.anc.eqd.coef.num=" + eqd_ff_fb.coef.Length);
                LogBinMsg.getLog().log(i + ".getAncFilterCoefs327.anc.eqd.coef.data=" + Utils.toStr(eqd_ff_fb.coef.ToList()));

                //for 350 data mis align.
                if (eqd_ff_fb.coef.Length == 73)
                {
                    EQ_Data eqd_ff = new EQ_Data();
                    eqd_ff.is_32bit = true;
                    eqd_ff.coef = new string[44];
                    EQ_Data eqd_fb = new EQ_Data();
                    eqd_fb.is_32bit = true;
                    eqd_fb.coef = new string[29];

                    Array.Copy(eqd_ff_fb.coef, eqd_ff.coef, eqd_ff.coef.Length);
                    Array.Copy(eqd_ff_fb.coef, eqd_ff.coef.Length, eqd_fb.coef, 0, eqd_fb.coef.Length);

                    LogBinMsg.getLog().log(i + ".eqd_ff.NumOfBiquadFilter=" + eqd_ff.NumOfBiquadFilter);
                    LogBinMsg.getLog().log(i + ".eqd_fb.NumOfBiquadFilter=" + eqd_fb.NumOfBiquadFilter);

                    // Each half is added only if it holds at least one biquad, so an unused FF or
                    // FB half leaves its key out of the result.
                    if (eqd_ff.NumOfBiquadFilter > 0)
                    {
                        result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FF_KEY[i]] = new eq_tuning.filter.FilterCoefs(eqd_ff, anc_tuning_2020.manual.ANCType.FF, icType);
                    }
                    if (eqd_fb.NumOfBiquadFilter > 0)
                    {
                        result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FB_KEY[i]] = new eq_tuning.filter.FilterCoefs(eqd_fb, anc_tuning_2020.manual.ANCType.FB, icType);
                    }
                }
            }

            // Music EQs come from the FBC names by index, and each is added only when present with
            // at least one biquad.
            for (int i = 0; i < DSP_Param_EQ.EQ_Names_ANC_FBC_327.Length; i++)
            {
                EQ_Data eqd_fbc = _dsp_param_eq.get_EQ_Data(DSP_Param_EQ.EQ_Names_ANC_FBC_327[i]);
                if (eqd_fbc == null) continue;
                if (eqd_fbc.NumOfBiquadFilter == 0) continue;
                result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_MUSIC_KEY_327[i]] = new eq_tuning.filter.FilterCoefs(eqd_fbc, anc_tuning_2020.manual.ANCType.Music, icType);
            }
            return result;
        }

        /// <summary>
        /// Non-327 path. ANC_0 to ANC_3 must each resolve to exactly two EQ arrays (108 entries),
        /// giving FF and FB. The music groups and HTEq must each resolve to exactly one array (54
        /// entries). Groups of any other size are skipped, and index i picks the matching key array
        /// entry.
        /// </summary>
        public Dictionary<string, eq_tuning.filter.FilterCoefs> getAncFilterCoefs()
        {
            if (VersionCheckUtil.is327image(this._img_header.ToVersionString()))
            {
                return this.getAncFilterCoefs327();
            }

            Dictionary<string, eq_tuning.filter.FilterCoefs> result = new Dictionary<string, eq_tuning.filter.FilterCoefs>();

            AudioParams.ParamGroup[] pgs = new AudioParams.ParamGroup[] { AudioParams.ParamGroup.ANC_0, AudioParams.ParamGroup.ANC_1, AudioParams.ParamGroup.ANC_2, AudioParams.ParamGroup.ANC_3 };
            for (int i = 0; i < pgs.Length; i++)
            {
                AudioParams.ParamGroup pg = pgs[i];
                EQ_Data[] eqd = get_EQ_Data(pg);
                if (eqd == null || eqd.Length != 2) continue;
                if (eqd[0].NumOfBiquadFilter > 0)
                {
                    result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FF_KEY[i]] = new eq_tuning.filter.FilterCoefs(eqd[0], anc_tuning_2020.manual.ANCType.FF, AudioParams.getAudioParams().ICType);
                }
                if (eqd[1].NumOfBiquadFilter > 0)
                {
                    result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_FB_KEY[i]] = new eq_tuning.filter.FilterCoefs(eqd[1], anc_tuning_2020.manual.ANCType.FB, AudioParams.getAudioParams().ICType);
                }
            }

            AudioParams.ParamGroup[] pgsMusic = new AudioParams.ParamGroup[] { AudioParams.ParamGroup.ANCEq44K, AudioParams.ParamGroup.ANCEq48K, AudioParams.ParamGroup.ANCEq88K, AudioParams.ParamGroup.ANCEq96K };
            for (int i = 0; i < pgsMusic.Length; i++)
            {
                AudioParams.ParamGroup pg = pgsMusic[i];
                EQ_Data[] eqd = get_EQ_Data(pg);
                if (eqd == null || eqd.Length != 1) continue;
                if (eqd[0].NumOfBiquadFilter == 0) continue;
                result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_MUSIC_KEY[i]] = new eq_tuning.filter.FilterCoefs(eqd[0], anc_tuning_2020.manual.ANCType.Music, AudioParams.getAudioParams().ICType);
            }

            AudioParams.ParamGroup[] pgsHT = new AudioParams.ParamGroup[] { AudioParams.ParamGroup.HTEq };
            this.getEQInfo(193);
            for (int i = 0; i < pgsHT.Length; i++)
            {
                AudioParams.ParamGroup pg = pgsHT[i];
                EQ_Data[] eqd = get_EQ_Data(pg);
                if (eqd == null || eqd.Length != 1) continue;
                if (eqd[0].NumOfBiquadFilter == 0) continue;
                result[anc_tuning_2020.ab_param.AB_Param_Utils.ANC_HT_KEY] = new eq_tuning.filter.FilterCoefs(eqd[0], anc_tuning_2020.manual.ANCType.HT, AudioParams.getAudioParams().ICType);
            }
            return result;
        }

        /// <summary>
        /// Counts table entries per parameter group. A group with 108 entries is the one
        /// get_EQ_Data splits into two EQ arrays.
        /// </summary>
        public Dictionary<AudioParams.ParamGroup, int> summaryGroup()
        {
            Dictionary<AudioParams.ParamGroup, int> dic = new Dictionary<AudioParams.ParamGroup, int>();
            foreach (List<AudioParams.DSP_param_witdh> li in this._listDsp)
            {
                foreach (AudioParams.DSP_param_witdh dpw in li)
                {
                    if (dic.ContainsKey(dpw.group))
                    {
                        dic[dpw.group] = dic[dpw.group] + 1;
                    }
                    else
                    {
                        dic[dpw.group] = 1;
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Reads the ANC or HT sample-rate selector from the table. A selector that is missing
        /// throws inside getValue; it is caught, logged, and the method falls back to the static
        /// AudioParams.getSampleRate(pg). Selector values not listed below fall back the same way.
        /// </summary>
        public double getSampleRate(AudioParams.ParamGroup pg)
        {
            if (pg == AudioParams.ParamGroup.ANC_0 || pg == AudioParams.ParamGroup.ANC_1 || pg == AudioParams.ParamGroup.ANC_2 || pg == AudioParams.ParamGroup.ANC_3)
            {
                if (VersionCheckUtil.is281image(toVersionText()))
                {
                    //250 && 350
                    try
                    {
                        // For 281 images, selector 0, 1 and 2 choose the three HIGH rates. Other
                        // images use ANCIIR_Para_Arch_En instead, with 0 for HIGH and 1 for LOW.
                        int rate = Convert.ToInt32(getValue("ANCSampleRate"));
                        if (rate == 0) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_ANC_HIGH;
                        else if (rate == 1) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_ANC_HIGH2;
                        else if (rate == 2) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_ANC_HIGH3;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        int rate = Convert.ToInt32(getValue("ANCIIR_Para_Arch_En"));
                        if (rate == 0) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_ANC_HIGH;
                        else if (rate == 1) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_ANC_LOW;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else if (pg == AudioParams.ParamGroup.HTEq)
            {
                try
                {
                    int rate = Convert.ToInt32(getValue("HTSampleRate"));
                    if (rate == 0) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_HT_LOW;
                    else if (rate == 1) return anc_tuning_2020.anc_prj.AncProjectFile.SampleRate_HT_HIGH;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return AudioParams.getSampleRate(pg);
        }

        /// <summary>
        /// Gathers this group's entries in table order. Only a count of 54 or 108 forms EQ data: 54
        /// gives one array, and 108 gives two arrays of 54, with entries 54 to 107 filling the
        /// second. Any other count returns null.
        /// </summary>
        public EQ_Data[] get_EQ_Data(AudioParams.ParamGroup pg)
        {

            List<AudioParams.DSP_param_witdh> temp_list = new List<AudioParams.DSP_param_witdh>();

            foreach (List<AudioParams.DSP_param_witdh> li in _listDsp)
            {
                foreach (AudioParams.DSP_param_witdh dpw in li)
                {
                    if (dpw.group == pg)
                    {
                        temp_list.Add(dpw);
                    }
                }
            }
            bool is_281_image = this.is281image();
            bool is_281_anc_group = (pg == AudioParams.ParamGroup.ANC_0 || pg == AudioParams.ParamGroup.ANC_1 ||
                pg == AudioParams.ParamGroup.ANC_2 || pg == AudioParams.ParamGroup.ANC_3);

            if (temp_list.Count == 54 || temp_list.Count == 108)
            {
                EQ_Data eqd = new EQ_Data();
                EQ_Data eqd2 = null;
                eqd.coef = new string[54];
                for (int i = 0; i < eqd.coef.Length; i++)
                {
                    AudioParams.DSP_param_witdh dpw = temp_list[i];
                    // Coefficients are kept as the decimal text of getVal().
                    eqd.coef[i] = dpw.getVal().ToString();
                }

                // For ANC groups of a 281 image, entries 1 and 2 together hold one value.
                // merge281_L12_to_L1 joins them into coefficient 1, and coefficient 2 is set to 0.
                // The second array does the same with entries 55 and 56.
                if (is_281_image & is_281_anc_group)
                {
                    UInt32 L12_FF = merge281_L12_to_L1(temp_list[1].val, temp_list[2].val);
                    UInt32 L12_FB = 0;
                    eqd.coef[1] = ((Int32)L12_FF).ToString();
                    eqd.coef[2] = L12_FB.ToString();
                }

                if (temp_list.Count == 108)
                {
                    eqd2 = new EQ_Data();
                    eqd2.coef = new string[54];
                    for (int i = 0; i < eqd2.coef.Length; i++)
                    {
                        AudioParams.DSP_param_witdh dpw = temp_list[i + 54];
                        eqd2.coef[i] = dpw.getVal().ToString();
                    }
                    if (is_281_image & is_281_anc_group)
                    {
                        UInt32 L12_FF = merge281_L12_to_L1(temp_list[55].val, temp_list[56].val);
                        UInt32 L12_FB = 0;
                        eqd2.coef[1] = ((Int32)L12_FF).ToString();
                        eqd2.coef[2] = L12_FB.ToString();
                    }
                }
                if (eqd2 != null)
                {
                    return new EQ_Data[] { eqd, eqd2 };
                }
                return new EQ_Data[] { eqd };
            }
            return null;
        }

        /// <summary>
        /// Keeps the low 24 bits of l1 and puts the low 6 bits of l2 above them, giving a 30-bit
        /// value. If bit 5 of l2 (bit 29 of the result) is set, bits 30 and 31 are also set, which
        /// sign-extends it. Example: l1=0x123456 and l2=0x21 give 0x21123456, then 0xE1123456,
        /// which is negative as Int32.
        /// </summary>
        public static UInt32 merge281_L12_to_L1(UInt32 l1, UInt32 l2)
        {
            UInt32 real_l1 = l1 & (0x00FFFFFF);
            UInt32 real_l2 = l2 & (0x0000003F);
            real_l1 = real_l1 | (real_l2 << 24);
            if ((real_l2 & 0x0000_0020) > 0)
            {
                real_l1 = real_l1 | (0xC000_0000);
            }
            return real_l1;
        }

        /// <summary>
        /// Returns the decimal text of a parameter's value and throws when the name is unknown. For
        /// the two _30 volume table names, it instead collects entries name+0 to name+16 that
        /// exist, with no underscore before the index, and joins them with Utils.toStr.
        /// </summary>
        public string getValue(string name)
        {
            if (_dicValue.ContainsKey(name))
            {
                return _dicValue[name].getVal().ToString();
            }
            //special case for 250 EQ offset item
            if (name.Equals("AudioSpkVolTbl_30") || name.Equals("VoiceSpkVolTbl_30"))
            {
                List<string> vals = new List<string>();
                for (int i = 0; i < 17; i++)
                {
                    string eqVolName = name + i;
                    if (this._dicValue.ContainsKey(eqVolName))
                    {
                        vals.Add(this._dicValue[eqVolName].getVal().ToString());
                    }
                }
                return Utils.toStr(vals);
            }

            throw new Exception("dsp_parameter_not_found=" + name);
        }

        public bool isExist(string name)
        {
            // The volume table names always count as present, even with no matching entry, because
            // setValue expands them into per-index entries.
            if (name.StartsWith("AudioSpkVolTbl_30") || name.StartsWith("VoiceSpkVolTbl_30")) return true;
            if (name.Equals("AudioSpkVolTbl") || name.Equals("VoiceSpkVolTbl")) return true;
            return _dicValue.ContainsKey(name);
        }

        /// <summary>
        /// Copies values from another image into this one and returns how many were applied. The
        /// other image's optional data replaces this one's, but a nonzero 281 EQ offset already
        /// stored here is kept for 281 images. Names unknown here go to the EQ temp store when an
        /// EQ block exists, and are dropped otherwise.
        /// </summary>
        public int merge(DSP_Param_Image dpi)
        {
            int change_count = 0;
            //merge EQ OFFSET information first
            if (_img_header.code_header != null && dpi._img_header.code_header != null)
            {
                OptionalInformation cur_opti = new OptionalInformation(_img_header.code_header._optional_data, false);
                OptionalInformation other_opti = new OptionalInformation(dpi._img_header.code_header._optional_data, false);

                uint eq_offset = cur_opti.getEQOffset281();
                if (eq_offset > 0 && this.is281image())
                {
                    other_opti.setEQOffset281(eq_offset);
                }
                this._img_header.code_header._optional_data = other_opti.toBytes(16, true);
            }

            foreach (KeyValuePair<string, AudioParams.DSP_param_witdh> kv in dpi._dicValue)
            {
                // TblVer is never copied, so this image keeps its own table version.
                if (kv.Key.Equals("TblVer"))
                {
                    continue;//skip version field.
                }
                if (!this._dicValue.ContainsKey(kv.Key))
                {
                    if (_dsp_param_eq != null)
                        _dsp_param_eq.putValue2EQTemp(kv.Key, kv.Value.val.ToString());
                }
                else
                {
                    // Only values that actually differ are written and counted, so merging an
                    // identical image returns 0 from this loop.
                    if (this._dicValue[kv.Key].val != kv.Value.val)// in case there is some difference in image DSP file
                    {
                        this._dicValue[kv.Key].val = kv.Value.val;
                        change_count++;
                    }
                }
            }
            // The other image's EQ block is merged when it has one. Otherwise, names parked in the
            // temp store above are moved into EQ data, and those changes are counted too.
            if (_dsp_param_eq != null)
            {
                if (dpi.get_DSP_Param_EQ() != null)
                    change_count += _dsp_param_eq.merge(dpi.get_DSP_Param_EQ());
                else if (_dsp_param_eq._dicTemp.Count > 0)
                {
                    change_count += _dsp_param_eq.moveTemp2EQData();
                }
            }
            return change_count;
        }

        /// <summary>
        /// Stores one EQ entry by its start name. It needs an EQ block and throws without one, and
        /// the result of set_EQ_Data is passed through.
        /// </summary>
        public bool merge327anc(string anc_start_name, EQ_Data eqd)
        {
            if (_dsp_param_eq == null) throw new Exception("not327dsp_image");
            return _dsp_param_eq.set_EQ_Data(anc_start_name, eqd);
        }

        /// <summary>
        /// 327 form of the line merge. Every name,value line other than the IC type check goes into
        /// the EQ temp store. The return value is whatever moveTemp2EQData reports, and without an
        /// EQ block it returns 0.
        /// </summary>
        private int merge327anc(string[] lines)
        {
            if (_dsp_param_eq == null) return 0;
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0) continue;
                string[] kv = line.Split(new char[] { ',' });
                if (kv.Length != 2) continue;
                string name = kv[0].Trim();
                string val = kv[1].Trim();
                if (val.EndsWith(";"))
                {
                    val = val.Substring(0, val.Length - 1);
                }
                if (name.Equals(anc_tuning_2020.ab_param.AB_Param_Utils.ANC_ICType))
                {
                    check_ANC_IC_Type(val);
                    continue;
                }
                _dsp_param_eq.putValue2EQTemp(name, val);
            }
            return _dsp_param_eq.moveTemp2EQData();
        }

        /// <summary>
        /// Compares the enum name of the configured IC type with the IC type text from the file. On
        /// a mismatch it throws with both IC series descriptions, which stops the merge at that
        /// line.
        /// </summary>
        private void check_ANC_IC_Type(string ic_type)
        {
            if (AudioParams.getAudioParams().ICType.ToString().Equals(ic_type) == false)
            {
                string ic_user_string_350 = anc_tuning_2020.anc_prj.AncProjectFile.get_IC_Series(AudioParams.getAudioParams().ICType.ToString());
                string ic_user_string_anc = anc_tuning_2020.anc_prj.AncProjectFile.get_IC_Series(ic_type);
                throw new Exception(
                    "IC Series not match\r\n" +
                    "Image :" + ic_user_string_350 + "\r\n" +
                    "ANC File :" + ic_user_string_anc + "\r\n"
                    );
            }
        }

        /// <summary>
        /// Merges lines of the form "name, value;". For example "X, 12;" gives name X and value 12.
        /// Lines that are blank or do not split into exactly two comma-separated parts are skipped.
        /// 327 images are sent to merge327anc instead.
        /// </summary>
        public int merge(string[] lines)
        {
            if (VersionCheckUtil.is327image(this._img_header.ToVersionString()))
            {
                return this.merge327anc(lines);
            }
            int change_count = 0;
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0) continue;
                string[] kv = line.Split(new char[] { ',' });
                if (kv.Length != 2) continue;
                string name = kv[0].Trim();
                string val = kv[1].Trim();
                if (val.EndsWith(";"))
                {
                    val = val.Substring(0, val.Length - 1);
                }
                if (name.Equals(anc_tuning_2020.ab_param.AB_Param_Utils.ANC_ICType))
                {
                    check_ANC_IC_Type(val);
                    continue;
                }

                // The count grows for each name setValue accepts, whether or not the value
                // changed. A name setValue rejects goes to the EQ temp store when an EQ block
                // exists. Without one, it throws with the name and value attached.
                try
                {
                    this.setValue(name, val);
                    change_count++;
                }
                catch (Exception ex)
                {
                    if (this._dsp_param_eq == null) throw new Exception("parameter format error, name=" + name + ", value=" + val + Environment.NewLine + ex.Message);
                    _dsp_param_eq.putValue2EQTemp(name, val);
                }
            }
            if (this._dsp_param_eq != null)
            {
                change_count += this._dsp_param_eq.moveTemp2EQData();
            }
            return change_count;
        }

        /// <summary>
        /// Does nothing when there is no EQ block.
        /// </summary>
        public void putValue2EQTemp(string name, string val)
        {
            if (this._dsp_param_eq == null) return;
            this._dsp_param_eq.putValue2EQTemp(name, val);
        }

        /// <summary>
        /// Returns true only when an EQ block exists and accepts the item. Otherwise the table is
        /// left alone.
        /// </summary>
        public bool setValue_eq_offset(string name, string val)
        {
            if (_dsp_param_eq != null && _dsp_param_eq.set_EQ_Item_Data(name, val) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets one value by name and returns whether it changed. The volume table names take a
        /// comma-separated list whose i-th value goes to entry name+i or, failing that, name+"_"+i.
        /// Each value is stored as its Int32 bit pattern, so "-3" becomes 0xFFFFFFFD.
        /// </summary>
        public bool setValue(string name, string val)
        {
            bool RSDB = false;
            if (name.StartsWith("AudioSpkVolTbl_30") ||
                name.StartsWith("VoiceSpkVolTbl_30") ||
                name.Equals("AudioSpkVolTbl") ||
                name.Equals("VoiceSpkVolTbl"))
            {
                string[] vols = val.Split(new char[] { ',' });
                for (int i = 0; i < vols.Length; i++)
                {
                    string key1 = name + i;
                    string key2 = name + "_" + i;
                    if (_dicValue.ContainsKey(key1))
                    {
                        int cur_val = Convert.ToInt32(vols[i]);
                        RSDB = _dicValue[key1].val != BitConverter.ToUInt32(BitConverter.GetBytes(cur_val), 0);
                        _dicValue[key1].val = BitConverter.ToUInt32(BitConverter.GetBytes(cur_val), 0);
                    }
                    else if (_dicValue.ContainsKey(key2))
                    {
                        int cur_val = Convert.ToInt32(vols[i]);
                        RSDB = _dicValue[key2].val != BitConverter.ToUInt32(BitConverter.GetBytes(cur_val), 0);
                        _dicValue[key2].val = BitConverter.ToUInt32(BitConverter.GetBytes(cur_val), 0);
                    }
                    else
                    {
                        // Throws on the first index with no entry. Values at earlier indexes have
                        // already been written by then.
                        throw new Exception("dsp_param_not_found=" + name);
                    }
                }
                return RSDB;
            }
            else if (!_dicValue.ContainsKey(name))
            {
                // A plain name falls back to its "_30" form, matching get_DSP_param_witdh.
                if (_dicValue.ContainsKey(name + "_30"))
                    name = name + "_30";
                else
                    throw new Exception("dsp_parameter_not_found=" + name);
            }
            try
            {
                RSDB = _dicValue[name].val != (UInt32)Utils.toInt32(val);
                _dicValue[name].val = (UInt32)Utils.toInt32(val);
                return RSDB;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Turns UI items into table words. Scalar UB and U24 items share a word until adding one
        /// would pass 24 bits, or the word reaches exactly 24 bits. Array items (U24 or F24 with
        /// width &gt; 1) become entries name_0 to name_{width-1}. Each array entry closes the word
        /// right after it is added. Items with an empty type are skipped, and unknown types throw.
        /// </summary>
        public static List<List<AudioParams.DSP_param_witdh>> toDspParamList(List<mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item> list, Dictionary<string, string> dicValue = null)
        {
            List<List<AudioParams.DSP_param_witdh>> _listDsp = new List<List<AudioParams.DSP_param_witdh>>();
            List<AudioParams.DSP_param_witdh> li = new List<AudioParams.DSP_param_witdh>();

            foreach (mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item uis in list)
            {
                if (uis.type.Length == 0) continue;
                AudioParams.DSP_param_witdh dpw = new AudioParams.DSP_param_witdh();
                dpw.type = uis.type;
                dpw.name = uis.name;
                dpw.width = Convert.ToInt32(uis.width);
                dpw.group = AudioParams.getGroupTag(dpw.name);

                // The default is the item's User_Value, replaced by the dicValue entry keyed
                // "name,30" when one is given. A null default becomes "0".
                string defaultVal = uis.User_Value;
                if (dicValue != null)
                {
                    String keyName = uis.name + ",30";
                    if (dicValue.ContainsKey(keyName))
                    {
                        defaultVal = dicValue[keyName];
                    }
                }

                if (defaultVal == null) defaultVal = "0";
                // The open word is closed before an item that would push it past 24 bits.
                if (li.Count > 0 && AudioParams.isExceed24bit(li, dpw))
                {
                    //must be exchange EQ, because parameter register 24bit limit.
                    _listDsp.Add(li);
                    li = new List<AudioParams.DSP_param_witdh>();
                }
                if ((dpw.type.Equals("U24") || dpw.type.Equals("F24")) && dpw.width > 1)
                {
                    //Array
                    string[] defaultDatas = defaultVal.Split(new char[] { ',' });

                    for (int i = 0; i < dpw.width; i++)
                    {
                        AudioParams.DSP_param_witdh dpw_item = dpw.copy();
                        dpw_item.name = dpw.name + "_" + i;
                        dpw_item.width = 1;
                        dpw_item.group = AudioParams.getGroupTag(dpw_item.name);
                        li.Add(dpw_item);
                        _listDsp.Add(li);
                        li = new List<AudioParams.DSP_param_witdh>();
                        // Array defaults are comma-separated, and entries past the end of the list
                        // keep the value from copy(). "mute" stores -118, and negative text stores
                        // its Int32 bit pattern.
                        if (i < defaultDatas.Length)
                        {
                            if (defaultDatas[i].Equals("mute"))
                            {
                                dpw_item.val = BitConverter.ToUInt32(BitConverter.GetBytes(-118), 0);
                            }
                            else if (defaultDatas[i].StartsWith("-"))
                            {
                                int val = Convert.ToInt32(defaultDatas[i]);
                                dpw_item.val = BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                            }
                            else
                            {
                                dpw_item.val = Convert.ToUInt32(defaultDatas[i]);
                            }
                        }
                    }
                }
                else if (dpw.type.Equals("UB") || dpw.type.Equals("U24"))
                {
                    li.Add(dpw);

                    try
                    {
                        // Scalars accept hex with a 0x prefix (for example "0x1F" gives 31),
                        // negative decimals as Int32 bit patterns, and plain decimals. A parse
                        // failure is logged and rethrown with the parameter name and text.
                        if (defaultVal.ToLower().StartsWith("0x"))
                        {
                            dpw.val = Convert.ToUInt32(defaultVal.Substring(2), 16);
                        }
                        else if (defaultVal.StartsWith("-"))
                        {
                            int val = Convert.ToInt32(defaultVal);
                            dpw.val = BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                        }
                        else
                        {
                            dpw.val = Convert.ToUInt32(defaultVal);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogBinMsg.getLog().writeError(ex);
                        throw new Exception(ex.Message + "\r\n" + dpw.name + ",user_value=" + defaultVal);
                    }
                    if (dpw.name.Equals("TblVer"))
                    {
                        byte version = Convert.ToByte(dpw.val);
                    }
                }
                else
                {
                    throw new Exception("unknow type, type=" + dpw.type + ",name=" + dpw.name);
                }

                if (AudioParams.countBit(li) == 24)//exactly is max value
                {
                    _listDsp.Add(li);
                    li = new List<AudioParams.DSP_param_witdh>();
                }
            }
            // Whatever is still open becomes the last word, so no item is lost when the list does
            // not end on a full word.
            if (li.Count > 0) _listDsp.Add(li);
            return _listDsp;
        }

        public anc_tuning_2020.manual.ICType getICType()
        {
            return VersionCheckUtil.getICType(this.toVersionText());
        }

        /// <summary>
        /// Returns an empty string when there is no header. getICType uses this text.
        /// </summary>
        public string toVersionText()
        {
            if (_img_header != null)
            {
                return _img_header.ToVersionString();
            }
            return "";
        }

        /// <summary>
        /// Returns the header version text, followed by "." and the value for each entry named
        /// TblVer.
        /// </summary>
        public string getVersion()
        {
            StringBuilder builder = new StringBuilder();
            if (_img_header != null)
            {
                builder.Append(_img_header.ToVersionString());
            }
            foreach (var li in this._listDsp)
            {
                foreach (var dpw in li)
                {
                    if (dpw.name.Equals("TblVer"))
                    {
                        builder.Append(".");
                        builder.Append(dpw.getVal());
                    }
                }
            }
            return builder.ToString();
        }

        public int getParamCount()
        {
            return this._param_count;
        }

        public void loadImage(List<byte> listBuf)
        {
            this.loadImage(listBuf.ToArray());
        }

        /// <summary>
        /// The header and EQ block are read before the table, so the table parse follows the header
        /// already loaded.
        /// </summary>
        public void loadImage(byte[] data)
        {
            //Check for EQ offset, it should be parse first to ensure not overwrite other setting.
            this.loadOffsetEQ(data);

            this._listDsp = AudioParams.getAudioParams().toParamObj(data);
            this.list2dic();
        }

        /// <summary>
        /// Reads the header and resets the EQ block before any EQ data is found. On PRU327, the
        /// whole body of image_length bytes after the header is the EQ block. On PRU281 with the
        /// EQ-offset switch on, the optional information gives the table size. That many bytes are
        /// skipped and the rest, up to image_length, are read as EQ data. Other IC types leave the
        /// EQ block null.
        /// </summary>
        private void loadOffsetEQ(byte[] data)
        {
            this._dsp_param_eq = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                _img_header = img_header_data_t.read(br);
                anc_tuning_2020.manual.ICType icType = VersionCheckUtil.getICType(this.toVersionText());
                if (icType == anc_tuning_2020.manual.ICType.PRU327)
                {
                    int eq_offset_len = (int)this._img_header.image_length;
                    byte[] eq_offset_byte = br.ReadBytes(eq_offset_len);
                    this._dsp_param_eq = new DSP_Param_EQ(icType, eq_offset_byte);
                    return;
                }
                else if (icType == anc_tuning_2020.manual.ICType.PRU281)
                {
                    if (AudioParams.IS_281_EQ_OFFSET && this._img_header.code_header != null)
                    {
                        OptionalInformation opti = new OptionalInformation(_img_header.code_header._optional_data, false);
                        UInt32 eq_offset = opti.getEQOffset281();
                        if (eq_offset == 0) return;
                        // Example: image_length 600 and offset 450 skip 450 bytes and read 150. An
                        // offset of 0, or one equal to the length, means there is no EQ block.
                        int eq_offset_len = (int)(this._img_header.image_length - eq_offset);

                        if (eq_offset_len == 0) return;
                        try
                        {
                            byte[] remain = br.ReadBytes((int)eq_offset);
                            byte[] eq_offset_byte = br.ReadBytes(eq_offset_len);
                            this._dsp_param_eq = new DSP_Param_EQ(icType, eq_offset_byte);
                        }
                        catch (Exception)
                        {
                            LogBinMsg.getLog().log("load_EQ_OFFSET_fail");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the name index from _listDsp and recounts the entries. It throws if any name
        /// appears twice, because lookups and setValue rely on names being unique.
        /// </summary>
        private void list2dic()
        {
            if (_listDsp.Count > 0)
            {
                TblVer = Convert.ToByte(_listDsp[0][0].val);
            }
            _dicValue.Clear();
            int count = 0;
            foreach (List<AudioParams.DSP_param_witdh> li in _listDsp)
            {
                count += li.Count;
                foreach (AudioParams.DSP_param_witdh dpw in li)
                {
                    string key = dpw.name;
                    if (_dicValue.ContainsKey(key))
                    {
                        throw new Exception("DSP param name duplicated, name=" + key);
                    }
                    _dicValue[key] = dpw;
                }
            }
            _param_count = count;
        }
        /// <summary>
        /// Replaces the header with a default one carrying the given two version bytes. It throws
        /// unless exactly two bytes are given.
        /// </summary>
        public void changeDataHeaderFormat(byte[] version)
        {
            if (version.Length != 2)
            {
                throw new Exception("image_length_should_be_2");
            }
            _img_header = img_header_data_t.toDefault();
            _img_header.image_signature = BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0); ;
            _img_header.format_version = 1;
            _img_header._image_version = version;
        }
        /// <summary>
        /// Replaces the code header with a default one. Existing optional data is kept, and a
        /// nonzero customer_version is added to it as item 7. When there is no optional data, item
        /// 7 is always written, even for 0. The header must already exist.
        /// </summary>
        public void changeCodeHeaderFormat(UInt32 customer_version, byte[] image_version = null, bool is_crc32 = false)
        {
            if (this._img_header != null)
            {
                fs_code_image_header_t chtd = fs_code_image_header_t.toDefault("IMGDATA");
                chtd._image_signature = BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0); ;
                chtd._image_length = 0;
                if (image_version != null)
                {
                    // The six bytes fill, in order, the project, main, sub, HWAIF, CT data and
                    // resource version fields.
                    if (image_version.Length != 6) throw new Exception("image_version_length_should_be_6=" + Utils.toVersionText(image_version));
                    chtd._image_version_PRJ = image_version[0];
                    chtd._image_version_MAIN = image_version[1];
                    chtd._image_version_SUB = image_version[2];
                    chtd._image_version_HWAIF = image_version[3];
                    chtd._image_version_CT_DATA = image_version[4];
                    chtd._image_version_RESOURCE = image_version[5];
                }

                if (is_crc32)
                {
                    chtd._version = VersionCheckUtil.FORMAT_VERSION_CRC32;
                }
                OptionalInformation opti = null;
                if (this._img_header.code_header != null && this._img_header.code_header._optional_data != null && this._img_header.code_header._optional_data.Length > 0)
                {
                    opti = new OptionalInformation(this._img_header.code_header._optional_data, false);
                    if (customer_version != 0)
                        opti.addData(7, BitConverter.GetBytes(customer_version));
                }
                else
                {
                    opti = new OptionalInformation();
                    opti.addData(7, BitConverter.GetBytes(customer_version));
                }

                // The optional data is serialized using the new code header's image offset.
                chtd._optional_data = opti.toBytes((int)chtd._image_offset, true);
                this._img_header.code_header = chtd;
            }
            else
            {
                throw new Exception("header not found");
            }
        }


        /// <summary>
        /// Packs each table word into 24-bit bytes, then adds any EQ data for the IC type and wraps
        /// everything with the header. On PRU327, the EQ block builds the whole body from the
        /// table, and an empty EQ block is created if there was none.
        /// </summary>
        public List<byte> toImageData()
        {
            if (_img_header == null) throw new Exception("No data");

            //for version after 13.0
            List<byte> dataList = new List<byte>();
            foreach (List<AudioParams.DSP_param_witdh> li in _listDsp)
            {
                //for 24bit not swap adoption (only for DSP table)
                dataList.AddRange(AudioParams.to24bit(li));
            }
            anc_tuning_2020.manual.ICType ic_type = VersionCheckUtil.getICType(this.toVersionText());
            if (ic_type == anc_tuning_2020.manual.ICType.PRU327)
            {
                if (_dsp_param_eq == null)
                {
                    this._dsp_param_eq = new DSP_Param_EQ(ic_type);
                }

                this._dsp_param_eq.set_DSP_Table(dataList.ToArray());
                dataList = this._dsp_param_eq.toImageData();
            }
            else if (ic_type == anc_tuning_2020.manual.ICType.PRU281)
            {
                //250's setting, EQ offset opti. is it sill working for 350?, EQ offset is 32bit inter, So use orignal algorithm for offset count.
                OptionalInformation opti = new OptionalInformation();
                if (_img_header != null && _img_header.code_header != null && _img_header.code_header._optional_data != null)
                {
                    opti = new OptionalInformation(_img_header.code_header._optional_data, false);
                }
                // On PRU281 with a code header and TblVer of at least 49, the EQ offset equals the
                // table's byte length, for example 150 words give 450. The EQ block is then
                // appended right after the table.
                if (AudioParams.IS_281_EQ_OFFSET && _img_header.code_header != null && this.TblVer >= DSP_TBL_VERSION_281_EQ_OFFSET)
                {
                    UInt32 eq_offset = (UInt32)(dataList.Count);
                    opti.setEQOffset281(eq_offset);
                    _img_header.code_header._optional_data = opti.toBytes(16, true);

                    if (_dsp_param_eq == null)
                    {
                        this._dsp_param_eq = new DSP_Param_EQ(ic_type);
                    }
                    dataList.AddRange(_dsp_param_eq.toImageData());
                }
                else
                {
                    // If the table version is too low, or the switch is off, but a nonzero offset
                    // is present, item 209 is re-added with null and the optional data is
                    // re-serialized.
                    if (opti.getEQOffset281() > 0)
                    {
                        opti.addData(209, null);
                        _img_header.code_header._optional_data = opti.toBytes(16, true);
                    }
                }
            }
            return PackImageData.packHeaderBody(this._img_header, dataList);
        }

        /// <summary>
        /// Returns the same count as getParamCount.
        /// </summary>
        public int getDataCount()
        {
            return getParamCount();
        }
    }
}
