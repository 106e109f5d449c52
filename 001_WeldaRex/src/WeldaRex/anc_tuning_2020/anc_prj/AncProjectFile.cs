/*
 * Holds the state of one ANC tuning project and converts it to and from an XML document. The state
 * is a set of scalar settings (sample rates, analog clock, scenario index, music flag, IC series,
 * HT data source), a map of named text blobs and a map of named FilterCoefs. The setters for the
 * two maps keep a modified flag up to date. Static tables give the sample rates per IC and the
 * storage keys. The manual-tuning keys take their entry from the CurrentScenarioIndex of the
 * project held by AncOption2020, not from the instance they are used with. The nested
 * FunctionOption class stores UI options as key=value text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WeldaRex.eq_tuning.filter;
using WeldaRex.anc_tuning_2020.manual;

namespace WeldaRex.anc_tuning_2020.anc_prj
{
    public class AncProjectFile
    {
        /// <summary>
        /// The per-IC tables share their first five entries, each twice the one before; only the
        /// last two, which repeat the matching HT table, differ.
        /// </summary>
        public static readonly double[] SampleRates_279 = new double[] { 50781.25, 101562.5, 203125, 406250, 812500 , 15931.40,32500};
        public static readonly double[] SampleRates_281 = new double[] { 50781.25, 101562.5, 203125, 406250, 812500, 16250, 32500 };
        public static readonly double[] SampleRates_327 = new double[] { 50781.25, 101562.5, 203125, 406250, 812500 , 16927, 33854 };
        /// <summary>
        /// Mutable and shared by every instance; starts as the 279 table, and nothing in this class
        /// reassigns it.
        /// </summary>
        public static double[] SampleRates = SampleRates_279;
        public static readonly double[] ANA_CLKS = new double[] { 13000000, 6500000 };
        public static readonly double[] SampleRatesMusic = new double[] { 44100, 48000, 88200, 96000 };
        public static readonly double[] SampleRatesHT_279 = new double[] { 15931.40, 32500 };
        public static readonly double[] SampleRatesHT_281 = new double[] { 16250, 32500 };
        public static readonly double[] SampleRatesHT_327 = new double[] { 16927, 33854 };
        /// <summary>
        /// Shared and mutable like SampleRates; starts as the 279 HT pair.
        /// </summary>
        public static double[] SampleRatesHT = SampleRatesHT_279;
        public static readonly double SampleRate_ANC_LOW = 101562.5;
        public static readonly double SampleRate_ANC_HIGH = 203125;
        public static readonly double SampleRate_ANC_HIGH2 = 406250;
        public static readonly double SampleRate_ANC_HIGH3 = 812500;
        /// <summary>
        /// Equals the first 279 HT rate and is the default of SampleRateHT.
        /// </summary>
        public static readonly double SampleRate_HT_LOW = 15931.40;
        public static readonly double SampleRate_HT_HIGH = 32500;


        /// <summary>
        /// These scalar settings are written by toXML and restored by fromXML; clear resets only
        /// some of them.
        /// </summary>
        public double SampleRate { get; set; } = SampleRate_ANC_HIGH;
        public double SampleRateMusic { get; set; } = SampleRatesMusic[0];
        public double SampleRateHT { get; set; } = SampleRate_HT_LOW;
        public double ANA_CLK { get; set; } = ANA_CLKS[0];
        public bool IsAllowChangeClkSameRate = false;
        public int CurrentScenarioIndex = 0;
        public bool Enable_Music { get; set; } = false;
        /// <summary>
        /// Holds one of the IC_Series names; fromXML sets it back to the first one when the element
        /// is absent.
        /// </summary>
        public string IC_Series_Q_Format = IC_Series[0];
        public string HT_measure_data_from = HT_measure_data_from_n2fm_s2e;

        /// <summary>
        /// Indices 0, 1 and 2 correspond to PRU279, PRU281 and PRU327 in get_IC_Series; the PRU267
        /// name is not in this array. Not readonly, so replacing it affects all instances.
        /// </summary>
        public static string[] IC_Series = new string[] { "PAU18xx", "PAU19xx", "PAU20xx" };

        /// <summary>
        /// Maps an IC type to its series name, as used in the mismatch message of
        /// AB_Param_Utils.readAnc; any other type gives unknown.
        /// </summary>
        public static string get_IC_Series(ICType ictype)
        {
            if (ictype == ICType.PRU279) return (IC_Series[0]);
            if (ictype == ICType.PRU281) return (IC_Series[1]);
            if (ictype == ICType.PRU327) return (IC_Series[2]);
            if (ictype == ICType.PRU267) return ("PAU16xx");
            return ("unknown");
        }
        /// <summary>
        /// Same mapping for a type given by its enum name, as stored in a file's ICType entry. The
        /// match is exact and case-sensitive, so any other text gives unknown.
        /// </summary>
        public static string get_IC_Series(string ictype)
        {
            if ( ictype == ICType.PRU279.ToString() )
                return get_IC_Series(ICType.PRU279);
            if (ictype == ICType.PRU281.ToString())
                return get_IC_Series(ICType.PRU281);
            if (ictype == ICType.PRU327.ToString())
                return get_IC_Series(ICType.PRU327);
            if ( ictype == ICType.PRU267.ToString() )
                return get_IC_Series(ICType.PRU267);
            return ("unknown");
        }
        

        public static readonly string HT_measure_data_from_target_curve = "from_target_curve";
        public static readonly string HT_measure_data_from_n2fm_s2e = "from_n2fm_s2e";


        #region FILE_KEY
        public static readonly string KEY_FILTER_XML = "FILTER_XML";
        
        public static readonly string KEY_TARGET_CURVE = "TARGET_CURVE_";
        public static readonly string KEY_MAG_PHASE_POSTFIX_FF = "FF";
        public static readonly string KEY_MAG_PHASE_POSTFIX_FB = "FB";
        public static readonly string[] KEY_MAG_PHASE_POSTFIX = new string[] { KEY_MAG_PHASE_POSTFIX_FF, KEY_MAG_PHASE_POSTFIX_FB };
        public static readonly string KEY_TARGET_CURVE_MUSIC = "TARGET_CURVE_MUSIC";
        public static readonly string KEY_TARGET_CURVE_MUSIC_SAMPLE_RATE = "TARGET_CURVE_MUSIC_SAMPLE_RATE";
        public static readonly string KEY_PNC_CURVE = "PNC_CURVE";
        public static readonly string KEY_BARE_CURVE = "BARE_CURVE";
        public static readonly string KEY_FILTER_AI_TUNING = "FILTER_AI_TUNING";
        /// <summary>
        /// One key per scenario; index 0 uses the unsuffixed name.
        /// </summary>
        public static string[] KEY_FILTER_MANUAL_TUNING_FFS = new string[] { "FILTER_MANUAL_TUNING", "FILTER_MANUAL_TUNING_FF1", "FILTER_MANUAL_TUNING_FF2", "FILTER_MANUAL_TUNING_FF3" };
        /// <summary>
        /// Reads the scenario index of the project returned by
        /// AncOption2020.getAncOption2020().ProjectFile, so the key follows that project's
        /// scenario. An index outside 0..3 throws. Example: index 2 gives FILTER_MANUAL_TUNING_FF2.
        /// </summary>
        public static string KEY_FILTER_MANUAL_TUNING_FF
        {
            get {
                int index = AncOption2020.getAncOption2020().ProjectFile.CurrentScenarioIndex;
                if (index < 0 || index >= KEY_FILTER_MANUAL_TUNING_FFS.Length)
                    throw new Exception("unknown_index=" + index);
                return KEY_FILTER_MANUAL_TUNING_FFS[index];
            }
        }
        /// <summary>
        /// Indices 0 to 2 show as Scenario 1 to 3 and index 3 as Scenario MP; any other value
        /// prints index + 1.
        /// </summary>
        public string CurrentScenarioText { get
            {
                return "Scenario " + ( CurrentScenarioIndex==3?"MP": (CurrentScenarioIndex+1).ToString() );
            } }
        public static string[] KEY_FILTER_MANUAL_TUNING_FBS = new string[] { "FILTER_MANUAL_TUNING_FB", "FILTER_MANUAL_TUNING_FB1", "FILTER_MANUAL_TUNING_FB2", "FILTER_MANUAL_TUNING_FB3" };
        /// <summary>
        /// Same scenario lookup as the FF key, over the FB names; for example, index 1 gives
        /// FILTER_MANUAL_TUNING_FB1.
        /// </summary>
        public static string KEY_FILTER_MANUAL_TUNING_FB
        {
            get
            {
                int index = AncOption2020.getAncOption2020().ProjectFile.CurrentScenarioIndex;
                if (index < 0 || index >= KEY_FILTER_MANUAL_TUNING_FBS.Length)
                    throw new Exception("unknown_index=" + index);
                return KEY_FILTER_MANUAL_TUNING_FBS[index];
            }
        }
        public static string[] KEY_FILTER_MANUAL_TUNING_MUSICS = new string[] { "FILTER_MANUAL_TUNING_MUSIC", "FILTER_MANUAL_TUNING_MUSIC1", "FILTER_MANUAL_TUNING_MUSIC2", "FILTER_MANUAL_TUNING_MUSIC3" };
        /// <summary>
        /// Only on PRU327 does the music key follow the scenario index; every other IC type gets
        /// the first, unsuffixed name.
        /// </summary>
        public static string KEY_FILTER_MANUAL_TUNING_MUSIC
        {
            get
            {
                if (AncDutUtil.CurrentICType == ICType.PRU327)
                {
                    int index = AncOption2020.getAncOption2020().ProjectFile.CurrentScenarioIndex;
                    if (index < 0 || index >= KEY_FILTER_MANUAL_TUNING_MUSICS.Length)
                        throw new Exception("unknown_index=" + index);
                    return KEY_FILTER_MANUAL_TUNING_MUSICS[index];

                }
                return KEY_FILTER_MANUAL_TUNING_MUSICS[0];
            }
        }
        public static readonly string KEY_FILTER_MANUAL_TUNING_HT = "FILTER_MANUAL_TUNING_HT";
        public static readonly string KEY_AI_TUNING_MAGNITUDE_RESPONSE = "AI_TUNING_MAGNITUDE_RESPONSE";
        public static readonly string KEY_AI_TUNING_PHASE_RESPONSE = "AI_TUNING_PHASE_RESPONSE";
        public static readonly string KEY_AI_TUNING_SIMULATION_ANC_CURVE_DB = "AI_TUNING_SIMULATION_ANC_CURVE_DB";
        public static readonly string KEY_AI_TUNING_MAGNITUDE_RESPONSE_FIR = "AI_TUNING_MAGNITUDE_RESPONSE_FIR";
        public static readonly string KEY_AI_TUNING_PHASE_RESPONSE_FIR = "AI_TUNING_PHASE_RESPONSE_FIR";
        public static readonly string KEY_WEAR_TEST_RESULT = "WEAR_TEST_RESULT";
        public static readonly string KEY_ANC_ON_OFF_TEST_RESULT_ON_OFF = "ANC_ON_OFF_TEST_RESULT";
        public static readonly string KEY_ANC_ON_OFF_TEST_RESULT_ON = "ANC_ON_OFF_TEST_RESULT_ON";
        public static readonly string KEY_ANC_ON_OFF_TEST_RESULT_OFF = "ANC_ON_OFF_TEST_RESULT_OFF";
        public static readonly string KEY_WEAR_TEST_PRO_REF_DATA = "WEAR_TEST_PRO_REF_DATA";




        public static readonly string KEY_FUNCTION_OPTION = "KEY_FUNCTION_OPTION";
        /// <summary>
        /// UI options kept as text. toTxt writes one name=value line per field and fromTxt reads
        /// them back, so the names in both methods must stay in step.
        /// </summary>
        public class FunctionOption
        {
            /// <summary>
            /// Default that fromTxt also falls back to when the stored value is not an integer.
            /// </summary>
            public int sound_card_wait_time_after_play_tone = 2000;

            public bool filter_design_checkBox_ff_target = true;
            public bool filter_design_checkBox_ff_filter = true;
            public bool filter_design_checkBox_fb_target = false;
            public bool filter_design_checkBox_fb_filter = false;
            public bool filter_design_checkBox_music_target = false;
            public bool filter_design_checkBox_music_filter = false;
            public bool filter_design_checkBox_ff = true;
            public bool filter_design_checkBox_fb = false;
            public bool filter_design_checkBox_hb = false;


            /// <summary>
            /// bool.ToString writes True or False, which Convert.ToBoolean in getBool accepts.
            /// </summary>
            public string toTxt()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("sound_card_wait_time_after_play_tone=" + this.sound_card_wait_time_after_play_tone.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_ff_target=" + this.filter_design_checkBox_ff_target.ToString()).Append('\n');

                sb.Append("filter_design_checkBox_ff_filter=" + this.filter_design_checkBox_ff_filter.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_fb_target=" + this.filter_design_checkBox_fb_target.ToString()).Append('\n');

                sb.Append("filter_design_checkBox_fb_filter=" + this.filter_design_checkBox_fb_filter.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_music_target=" + this.filter_design_checkBox_music_target.ToString()).Append('\n');

                sb.Append("filter_design_checkBox_music_filter=" + this.filter_design_checkBox_music_filter.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_ff=" + this.filter_design_checkBox_ff.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_fb=" + this.filter_design_checkBox_fb.ToString()).Append('\n');
                sb.Append("filter_design_checkBox_hb=" + this.filter_design_checkBox_hb.ToString()).Append('\n');
                return sb.ToString();
            }

            /// <summary>
            /// Splits each line on its first '=', so a value may itself contain '='. The value is
            /// trimmed, which also drops a trailing carriage return, but the key is not trimmed. A
            /// missing wait time keeps its current value. A missing or unparsable flag falls back
            /// to its hard-coded default, not to the current field value.
            /// </summary>
            public void fromTxt(string txt)
            {
                string[] lines = txt.Split('\n');
                Dictionary<string, string> dicVal = new Dictionary<string, string>();
                foreach (string s in lines)
                {
                    if ( s.Trim().Length == 0)
                        continue;
                    int index = s.IndexOf("=");
                    if (index != -1)
                    {
                        string key = s.Substring(0, index);
                        string val = s.Substring(index + 1).Trim();
                        dicVal[key] = val;
                    }
                }
                if (dicVal.ContainsKey("sound_card_wait_time_after_play_tone"))
                {
                    try
                    {
                        // Convert.ToInt32 throws on text that is not an integer or is out of Int32
                        // range; that case resets the field to 2000.
                        this.sound_card_wait_time_after_play_tone = Convert.ToInt32(dicVal["sound_card_wait_time_after_play_tone"]);
                    } catch ( Exception ex)
                    {
                        this.sound_card_wait_time_after_play_tone = 2000;
                    }
                }

                this.filter_design_checkBox_ff_target = getBool(dicVal, "filter_design_checkBox_ff_target", true);
                this.filter_design_checkBox_ff_filter = getBool(dicVal, "filter_design_checkBox_ff_filter", true);
                this.filter_design_checkBox_fb_target = getBool(dicVal, "filter_design_checkBox_fb_target", false);
                this.filter_design_checkBox_fb_filter = getBool(dicVal, "filter_design_checkBox_fb_filter", false);
                this.filter_design_checkBox_music_target = getBool(dicVal, "filter_design_checkBox_music_target", false);
                this.filter_design_checkBox_music_filter = getBool(dicVal, "filter_design_checkBox_music_filter", false);
                this.filter_design_checkBox_ff = getBool(dicVal, "filter_design_checkBox_ff", true);
                this.filter_design_checkBox_fb = getBool(dicVal, "filter_design_checkBox_fb", false);
                this.filter_design_checkBox_hb = getBool(dicVal, "filter_design_checkBox_hb", false);
                
            }
            /// <summary>
            /// Returns default_val for an absent key or for text other than true or false in any
            /// letter case.
            /// </summary>
            private bool getBool(Dictionary<string, string> dic, string key, bool default_val)
            {
                if (dic.ContainsKey(key))
                {
                    try
                    {
                        return Convert.ToBoolean(dic[key]);
                    }
                    catch (Exception ex) { }
                }
                return default_val;
            }
        }
        public static readonly string ANC_EST_UPPER_LOWER = "ANC_EST_UPPER_LOWER";
        public static readonly string ANC_EST_UPPER_LOWER_FREQ = "ANC_EST_UPPER_LOWER_FREQ";
        #endregion

        public FunctionOption FuncOption = new FunctionOption();

        public AncProjectFile()
        {
        }

        /// <summary>
        /// Set by setModified and by the map setters; nothing in this class clears it, clear
        /// included.
        /// </summary>
        private bool _has_modified = false;
        public bool HasModified
        {
            get { return _has_modified; }
        }
        public void setModified()
        {
            _has_modified = true;
        }
        /// <summary>
        /// Empties both maps and resets sample rate, clock, music rate, the same-rate clock flag,
        /// scenario index and music flag. SampleRateHT, IC_Series_Q_Format, HT_measure_data_from,
        /// FuncOption and the modified flag keep their values.
        /// </summary>
        public void clear()
        {
            this._dicTextFileData.Clear();
            this._dicFilterCoef.Clear();
            this.SampleRate = AncProjectFile.SampleRate_ANC_HIGH;
            this.ANA_CLK = ANA_CLKS[0];
            this.SampleRateMusic = SampleRatesMusic[0];
            this.IsAllowChangeClkSameRate = false;
            this.CurrentScenarioIndex = 0;
            this.Enable_Music = false;
        }
        /// <summary>
        /// Rebuilds settings from XML of the form toXML writes. SampleRate is read without a
        /// presence check. The other scalar elements are optional and keep their current values
        /// when absent, except IC_Series_Q_Format and HT_measure_data_from, which return to their
        /// defaults. Filter sets are stored under their tag_name attribute, overwriting same-named
        /// entries and leaving others in place; the text-data map is not touched.
        /// </summary>
        private void fromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlElement ele = doc.DocumentElement;
            this.SampleRate = Convert.ToDouble(Utils.getSingleChild(ele, "SampleRate").GetAttribute("value"));
            if ( Utils.getSingleChild(ele,"ANA_CLK")!=null)
            {
                this.ANA_CLK = Convert.ToDouble(Utils.getSingleChild(ele, "ANA_CLK").GetAttribute("value"));
            }
            if (Utils.getSingleChild(ele, "CurrentScenarioIndex") != null)
            {
                this.CurrentScenarioIndex = Convert.ToInt32(Utils.getSingleChild(ele, "CurrentScenarioIndex").GetAttribute("value"));
            }
            if (Utils.getSingleChild(ele, "SampleRateMusic") != null)
            {
                this.SampleRateMusic = Convert.ToDouble(Utils.getSingleChild(ele, "SampleRateMusic").GetAttribute("value"));
            }
            if (Utils.getSingleChild(ele, "SampleRateHT") != null)
            {
                this.SampleRateHT = Convert.ToDouble(Utils.getSingleChild(ele, "SampleRateHT").GetAttribute("value"));
            }

            if (Utils.getSingleChild(ele, "IsAllowChangeClkSameRate") != null)
            {
                // Only the exact value Y means true, matching the Y/N that toXML writes.
                this.IsAllowChangeClkSameRate = Utils.getSingleChild(ele, "IsAllowChangeClkSameRate").GetAttribute("value").Equals("Y");
            }
            if (Utils.getSingleChild(ele, "Enable_Music") != null)
            {
                this.Enable_Music = Utils.getSingleChild(ele, "Enable_Music").GetAttribute("value").Equals("Y");
            }
            if (Utils.getSingleChild(ele, "IC_Series_Q_Format") != null)
            {
                this.IC_Series_Q_Format = Utils.getSingleChild(ele, "IC_Series_Q_Format").GetAttribute("value");
            }
            else
            {
                this.IC_Series_Q_Format = IC_Series[0];
            }
            if (Utils.getSingleChild(ele, "HT_measure_data_from") != null)
            {
                this.HT_measure_data_from = Utils.getSingleChild(ele, "HT_measure_data_from").GetAttribute("value");
            }
            else
            {
                this.HT_measure_data_from = HT_measure_data_from_n2fm_s2e;
            }



            foreach (XmlElement childEle in Utils.getChildren(ele, "FilterCoefs"))
            {
                string xml_tag_name = childEle.GetAttribute("tag_name");
                FilterCoefs fc = new FilterCoefs(childEle);
                this._dicFilterCoef[xml_tag_name] = fc;
            }
        }
        /// <summary>
        /// Writes each scalar setting as an element with a value attribute, then each non-null
        /// FilterCoefs through its own toXML with the map key. Null entries are therefore lost on a
        /// save-and-load round trip, and the text-data map is not included.
        /// </summary>
        private string toXML()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<anc_project>").Append(Environment.NewLine);
            sb.Append("<SampleRate value='" + this.SampleRate.ToString() + "' />").Append(Environment.NewLine);
            sb.Append("<ANA_CLK value='" + this.ANA_CLK.ToString() + "' />").Append(Environment.NewLine);
            sb.Append("<CurrentScenarioIndex value='" + this.CurrentScenarioIndex.ToString() + "' />").Append(Environment.NewLine);

            sb.Append("<SampleRateMusic value='" + this.SampleRateMusic.ToString() + "' />").Append(Environment.NewLine);
            sb.Append("<SampleRateHT value='" + this.SampleRateHT.ToString() + "' />").Append(Environment.NewLine);
            sb.Append("<IsAllowChangeClkSameRate value='" + (this.IsAllowChangeClkSameRate ? "Y" : "N") + "' />").Append(Environment.NewLine);
            sb.Append("<Enable_Music value='" + (this.Enable_Music ? "Y" : "N") + "' />").Append(Environment.NewLine);
            sb.Append("<IC_Series_Q_Format value='" + (this.IC_Series_Q_Format) + "' />").Append(Environment.NewLine);
            sb.Append("<HT_measure_data_from value='" + (this.HT_measure_data_from) + "' />").Append(Environment.NewLine);
            foreach (KeyValuePair<string, FilterCoefs> pair in this._dicFilterCoef)
            {
                if (pair.Value == null) continue;
                sb.Append(pair.Value.toXML(pair.Key));
            }
            sb.Append("</anc_project>").Append(Environment.NewLine);
            return sb.ToString();
        }



        #region file_data_str
        /// <summary>
        /// Named text blobs; setTextFileData with null removes a key and getTextFileData returns
        /// null for an absent key, so callers see no difference between the two.
        /// </summary>
        private Dictionary<string, string> _dicTextFileData = new Dictionary<string, string>();
        /// <summary>
        /// Marks the project modified only on a real change: removing an existing key, adding a new
        /// key, or replacing a value with different text. Setting the same text again, or null for
        /// an absent key, leaves the flag as it is.
        /// </summary>
        public void setTextFileData(string key, string data)
        {
            if ( data == null)
            {
                if ( this._dicTextFileData.ContainsKey(key))
                {
                    this._has_modified = true;
                    this._dicTextFileData.Remove(key);
                }
                return;
            }
            if ( !this._dicTextFileData.ContainsKey(key) || !this._dicTextFileData[key].Equals(data))
            {
                this._has_modified = true;
            }
            this._dicTextFileData[key] = data;
        }

        #endregion
        #region filter_coefs
        /// <summary>
        /// Public, so direct edits bypass the modified flag; setFilterCoef sets the flag, but
        /// copyFilterCoefsFrom does not.
        /// </summary>
        public Dictionary<string, FilterCoefs> _dicFilterCoef = new Dictionary<string, FilterCoefs>();


        /// <summary>
        /// Always marks the project modified, even when fc is the entry already stored. A null fc
        /// is stored and later skipped by toXML.
        /// </summary>
        public void setFilterCoef(string key, FilterCoefs fc)
        {
            this._dicFilterCoef[key] = fc;
            this._has_modified = true;
        }
        public string getTextFileData(string key)
        {
            if (this._dicTextFileData.ContainsKey(key))
                return _dicTextFileData[key];
            return null;
        }
        /// <summary>
        /// Returns the largest freq among the FF and FB manual-tuning filters of the current
        /// scenario, never below 20000. Example: filters at 18000 and 24000 give 24000, and with no
        /// such filters the result is 20000. The keys come from the global project's scenario
        /// index, so an out-of-range index throws here.
        /// </summary>
        public int maxFreq()
        {
            int max_freq = 20000;
            FilterCoefs fc_manual_d = this.getFilterCoef(KEY_FILTER_MANUAL_TUNING_FF);
            FilterCoefs fc_manual_m = this.getFilterCoef(KEY_FILTER_MANUAL_TUNING_FB);
            List<t_FilterData> needTest = new List<t_FilterData>();
            if (fc_manual_d != null)
                needTest.AddRange(fc_manual_d.FilterDataAll);
            if (fc_manual_m != null)
                needTest.AddRange(fc_manual_m.FilterDataAll);
            foreach (t_FilterData td in needTest)
            {
                if ((ulong)td.freq > ((ulong)max_freq))
                {
                    max_freq = (int)td.freq;
                }
            }
            return max_freq;
        }
        public FilterCoefs getFilterCoef(string key)
        {
            if (this._dicFilterCoef.ContainsKey(key))
                return _dicFilterCoef[key];
            return null;
        }
        /// <summary>
        /// Adds or overwrites entries by key and keeps keys not in dic; the modified flag is not
        /// set.
        /// </summary>
        public void copyFilterCoefsFrom(Dictionary<string, FilterCoefs> dic)
        {
            foreach (KeyValuePair<string, FilterCoefs> pair in dic)
            {
                this._dicFilterCoef[pair.Key] = pair.Value;
            }
        }
        /// <summary>
        /// Returns a new dictionary with the same keys and values, so callers can add or remove
        /// keys without changing the project's map.
        /// </summary>
        public Dictionary<string, FilterCoefs> toFilterCoefs()
        {
            Dictionary<string, FilterCoefs> dic = new Dictionary<string, FilterCoefs>();
            foreach (KeyValuePair<string, FilterCoefs> pair in this._dicFilterCoef)
            {
                dic[pair.Key] = pair.Value;
            }
            return dic;
        }
        #endregion
    }
}
