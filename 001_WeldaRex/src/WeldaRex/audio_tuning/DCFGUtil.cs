/*
 * Restores audio tuning state from DCFG text lines into the shared AudioParams object. loadDCFG
 * clears the current EQ data and tuning parameters, then Base64-decodes each line. Lines before
 * the asterisk separator go through putVal, which fills the tuning parameter table or, for EQ
 * coefficients, a shared key map; lines after the separator go straight into that map as key=value
 * pairs. The map then drives a chip-series check, the microphone flags and a fixed sequence of
 * restoreEQ, restoreHTFilter and restoreMbDrc calls, which build EQ_Data objects and lists and
 * store them on AudioParams. getEQ_start_name supplies the coefficient key prefix for each EQ type
 * and preset.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WeldaRex.audio_tuning
{
    public class DCFGUtil
    {
        /// <summary>
        /// Shared logger for the errors caught in restoreEQ and restoreMbDrc, and for the value
        /// errors in putVal.
        /// </summary>
        static LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// lines is the whole file, and an ic_series_index_target below zero skips the chip check.
        /// Bad Base64, bad flag values in Convert calls and a series mismatch throw out of this
        /// method; EQ and MBDRC problems are caught and logged further down.
        /// </summary>
        public static void loadDCFG(string[] lines, int ic_series_index_target)
        {
            AudioParams ap = AudioParams.getAudioParams();
            // Clearing happens before any parsing, so a throw later on (bad Base64 or a series
            // mismatch) leaves AudioParams with its EQ data and tuning params empty.
            ap.clearEQ();
            ap._dicTuningParams.Clear();

            // Turns false at the separator line and stays false from then on: lines before it are
            // parameter lines, and lines after it are key=value entries.
            var is_not_cust_param = true;

            // Key map shared by both sections: it receives EQ coefficient items from putVal and
            // every key=value entry from the custom section, and a later duplicate key overwrites
            // the earlier one.
            var dicEQ = new Dictionary<String, String>();

            foreach (var line in lines)
            {
                // Lines starting with # are comments and are never decoded, in either section.
                if (!line.StartsWith("#"))
                {
                    // The separator line itself is not decoded; it only flips the section flag.
                    if(line.StartsWith("*****************************"))
                    {
                        is_not_cust_param = false;
                        continue;
                    }

                    // Every other line must be valid Base64 of UTF-8 text;
                    // Convert.FromBase64String throws FormatException otherwise, and nothing in
                    // this method catches it.
                    var line_str = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(line));

                    if (is_not_cust_param)
                    {
                        putVal(ap, line_str, dicEQ);
                    }
                    else
                    {
                        // Splits at the first '=', so a value may itself contain '=', and lines
                        // with no '=' are dropped. Example: 'cust_dual_mic=True' gives key
                        // 'cust_dual_mic' and value 'True'.
                        var index_eq = line_str.IndexOf("=");

                        if (index_eq != -1)
                        {
                            var key = line_str.Substring(0, index_eq);
                            var value = line_str.Substring(index_eq + 1);
                            dicEQ[key] = value;
                        }

                    }
                    
                }
            }

            // A file without the ic_sereis_index key counts as series 0.
            var dcfg_ic_series_index= 0;
            if(dicEQ.ContainsKey("ic_sereis_index"))
            {
                dcfg_ic_series_index = Convert.ToInt32(dicEQ["ic_sereis_index"]);
            }

            // Only the "is series 2" property is compared, so series 0 and 1 are accepted in place
            // of each other. Example: file series 2 with target 0 compares true with false and
            // throws; file series 1 with target 0 compares false with false and passes.
            if (ic_series_index_target >= 0)
            {
                var is_target_bPAU1x = (dcfg_ic_series_index == 2 ? true : false);
                var is_tool_bPAU1x = (ic_series_index_target == 2 ? true : false);
                if(is_target_bPAU1x != is_tool_bPAU1x)
                {
                    // The message names the file's series: 0 or any unlisted value keeps the first
                    // name, 1 and 2 replace it.
                    String ic_name = "PAU16xx";
                    if(dcfg_ic_series_index == 1)
                    {
                        ic_name = "PAU18xx";
                    }
                    else if (dcfg_ic_series_index == 2)
                    {
                        ic_name = "PAU17xx/19xx";
                    }
                    throw new Exception("DCFG format not match (" + ic_name + ")");
                }
            }
            
            // The microphone and ANC settings are left untouched when _is_from_mmi_v2 or
            // is_load_cust_image is set; otherwise they are reset and then read from the file.
            if(ConnectObj.getConnectObj()._is_from_mmi_v2 || ap.is_load_cust_image)
            {
                
                Console.WriteLine("can_not_replase_cust_data");
            }
            else
            {
                // Defaults are applied before reading, so a key missing from the file yields false
                // or 0 rather than the previous value. use_digital_mic and use_dmic_for_voice are
                // not reset and keep their previous values when absent.
                ap.dual_mic = false;
                ap.support_anc = false;
                ap.dig_ana_mic_mix = false;
                ap.voice_mic_channel = 0;
                ap.ht_mic_channel = 0;

                if (dicEQ.ContainsKey("cust_dual_mic"))
                {
                    ap.dual_mic = Convert.ToBoolean(dicEQ["cust_dual_mic"]);
                }

                if (dicEQ.ContainsKey("cust_support_anc"))
                {
                    ap.support_anc = Convert.ToBoolean(dicEQ["cust_support_anc"]);
                }

                if (dicEQ.ContainsKey("dig_ana_mic_mix"))
                {
                    ap.dig_ana_mic_mix = Convert.ToBoolean(dicEQ["dig_ana_mic_mix"]);
                }
                if (dicEQ.ContainsKey("voice_mic_channel"))
                {
                    ap.voice_mic_channel = Convert.ToByte(dicEQ["voice_mic_channel"]);
                }
                if (dicEQ.ContainsKey("ht_mic_channel"))
                {
                    ap.ht_mic_channel = Convert.ToByte(dicEQ["ht_mic_channel"]);
                }

                if (dicEQ.ContainsKey("use_digital_mic"))
                {
                    ap.use_digital_mic = Convert.ToByte(dicEQ["use_digital_mic"]);
                }

                if (dicEQ.ContainsKey("use_dmic_for_voice"))
                {
                    ap.use_dmic_for_voice = Convert.ToBoolean(dicEQ["use_dmic_for_voice"]);
                }
            }

            // These flags and the series index are always reset and read from the file, whether or
            // not the block above ran.
            ap.is_same_as_441k = false;
            ap.is_enable_ht_biquad_q_format = false;
            ap.is_dcfg_has_281_eq_offset = false;
            ap.ic_sereis_index = dcfg_ic_series_index;

            if (dicEQ.ContainsKey("tool_is_same_as_441k"))
            {
                ap.is_same_as_441k = Convert.ToBoolean(dicEQ["tool_is_same_as_441k"]);
            }

            // dig_ana_mic_mix is read again here so that it takes effect even when the block above
            // was skipped.
            if (dicEQ.ContainsKey("dig_ana_mic_mix"))
            {
                ap.dig_ana_mic_mix = Convert.ToBoolean(dicEQ["dig_ana_mic_mix"]);
            }
            if (dicEQ.ContainsKey("is_enable_ht_biquad_q_format"))
            {
                ap.is_enable_ht_biquad_q_format = Convert.ToBoolean(dicEQ["is_enable_ht_biquad_q_format"]);
            }

            if (dicEQ.ContainsKey("has281_eq_offset"))
            {
                ap.is_dcfg_has_281_eq_offset = Convert.ToBoolean(dicEQ["has281_eq_offset"]);
            }

            Console.WriteLine("ap.dual_mic=" + ap.dual_mic);
            Console.WriteLine("ap.support_anc=" + ap.support_anc);
            Console.WriteLine("ap.is_same_as_441k=" + ap.is_same_as_441k);
            Console.WriteLine("ap.dig_ana_mic_mix=" + ap.dig_ana_mic_mix);
            Console.WriteLine("ap.is_enable_ht_biquad_q_format=" + ap.is_enable_ht_biquad_q_format);
            Console.WriteLine("ap.is_dcfg_has_281_eq_offset=" + ap.is_dcfg_has_281_eq_offset);
            Console.WriteLine("ap.ic_sereis_index=" + ap.ic_sereis_index);

            // Each restoreEQ call does nothing when the file has no '_<type>_name' key, and a
            // failure inside one is logged without stopping the calls after it.
            restoreEQ(ConnectObj.EQ_Type.audio, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_mic, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_32k_mic, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_mic2, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_spk, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.ht, dicEQ);

            // The HT coefficients are rebuilt from the raw HTEq keys only when the Q-format flag
            // is set and _eq_data_l_ht is still null after the ht restore above, for instance when
            // restoreEQ returned without assigning it.
            if (ap.is_enable_ht_biquad_q_format)
            {
                if(ap._eq_data_l_ht == null)
                {
                    restoreHTFilter(dicEQ);
                }
            }

            restoreEQ(ConnectObj.EQ_Type.voice_8k_mic, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_8k_mic2, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.voice_8k_spk, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.audio_48k, dicEQ);

            //sr1
            restoreEQ(ConnectObj.EQ_Type.sr1, dicEQ);
            // Indexes 1 to 3 fill the sr1 fields suffixed _48k, _88k and _96k; the unindexed call
            // above fills the base sr1 field.
            restoreEQ(ConnectObj.EQ_Type.sr1, dicEQ, 1);
            restoreEQ(ConnectObj.EQ_Type.sr1, dicEQ, 2);
            restoreEQ(ConnectObj.EQ_Type.sr1, dicEQ, 3);

            //sr2
            restoreEQ(ConnectObj.EQ_Type.sr2, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.sr2, dicEQ, 1);
            restoreEQ(ConnectObj.EQ_Type.sr2, dicEQ, 2);
            restoreEQ(ConnectObj.EQ_Type.sr2, dicEQ, 3);

            restoreEQ(ConnectObj.EQ_Type.audio_88k, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.audio_96k, dicEQ);

            // Indexed presets use key prefixes such as '_audio_3_', and only their left-channel
            // EQ_Data is stored into the arrays. The audio_48k presets are looped with the length
            // of _eq_data_audio.
            for(var i=0; i < ap._eq_data_audio.Length; i++)
            {
                restoreEQ(ConnectObj.EQ_Type.audio, dicEQ, i);
                restoreEQ(ConnectObj.EQ_Type.audio_48k, dicEQ, i);
            }

            // The audio_96k presets are looped with the length of _eq_data_audio_88k in the same
            // way.
            for (var i = 0; i < ap._eq_data_audio_88k.Length; i++)
            {
                restoreEQ(ConnectObj.EQ_Type.audio_88k, dicEQ, i);
                restoreEQ(ConnectObj.EQ_Type.audio_96k, dicEQ, i);
            }

            restoreEQ(ConnectObj.EQ_Type.audio_pre_44k, dicEQ);
            restoreEQ(ConnectObj.EQ_Type.audio_pre_48k, dicEQ);

            restoreMbDrc(dicEQ);

            if (dicEQ.ContainsKey("tool_version"))
            {
                Console.WriteLine("tool_version=" + dicEQ["tool_version"]);
            }

            ap.fetchHTVolTbl();

            // The volume tables come only from the custom section, because putVal skips the raw
            // table lines. A table is replaced only when HAS_VOLTB is set and the parsed list is
            // non-empty; otherwise the previous list stays.
            if (AudioParams.HAS_VOLTB)
            {
                if (dicEQ.ContainsKey("_listAudioSpkVolTbl"))
                {
                    var ary_val = Utils.toListInt32(dicEQ["_listAudioSpkVolTbl"]);
                    if (ary_val.Count > 0)
                    {
                        ap._listAudioSpkVolTbl = ary_val;
                    }
                }

                if (dicEQ.ContainsKey("_listVoiceSpkVolTbl"))
                {
                    var ary_val = Utils.toListInt32(dicEQ["_listVoiceSpkVolTbl"]);
                    if (ary_val.Count > 0)
                    {
                        ap._listVoiceSpkVolTbl = ary_val;
                    }
                }
            }
            
        }

        /// <summary>
        /// Copies up to four MBDRC lists from the key map, each only when its parsed length is
        /// exactly 28, or 65 for the 3-band table; other lengths are ignored silently. All four
        /// share one try block, so a parse error in one is logged and skips the ones after it.
        /// </summary>
        private static void restoreMbDrc(Dictionary<String, String> dicEQ)
        {
            try
            {
                AudioParams ap = AudioParams.getAudioParams();
                if (dicEQ.ContainsKey("AudioMbDrc0_StartFreq"))
                {
                    var list = Utils.toListUInt32(dicEQ["AudioMbDrc0_StartFreq"]);
                    if (list.Count == 28)
                    {
                        ap._listMBDRC_Audio = list;
                        Console.WriteLine("load [MBDRC_AudioMbDrc] OK");
                    }
                }
                if (dicEQ.ContainsKey("VoiceRxMbDrc0_StartFreq"))
                {
                    var list = Utils.toListUInt32(dicEQ["VoiceRxMbDrc0_StartFreq"]);
                    if (list.Count == 28)
                    {
                        ap._listMBDRC_VoiceRx = list;
                        Console.WriteLine("load [MBDRC_VoiceRx] OK");
                    }
                }
                if (dicEQ.ContainsKey("VoiceTxMbDrc0_StartFreq"))
                {
                    var list = Utils.toListUInt32(dicEQ["VoiceTxMbDrc0_StartFreq"]);
                    if (list.Count == 28)
                    {
                        ap._listMBDRC_VoiceTx = list;
                        Console.WriteLine("load [MBDRC_VoiceTx] OK");
                    }
                }

                if (dicEQ.ContainsKey("3BandDRCEq_0"))
                {
                    var list = Utils.toListUInt32(dicEQ["3BandDRCEq_0"]);
                    if (list.Count == 65)
                    {
                        ap._listMBDRC_Audio_3band = list;
                        Console.WriteLine("load [MBDRC_AudioMbDrc_3Band] OK");
                    }
                }
            
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }

        /// <summary>
        /// Maps an EQ type and preset index to the first coefficient key, which ends in '0';
        /// restoreEQ strips that digit to build per-coefficient keys. Unlisted indexes fall to the
        /// user-defined name for the audio types and to the base name for sr1 and sr2, so -1 with
        /// audio gives 'EqUserDef_L0'. Unlisted types throw.
        /// </summary>
        public static String getEQ_start_name(ConnectObj.EQ_Type eqt,int ep_type_index,Boolean is279eq48k = false)
        {
            if (eqt == ConnectObj.EQ_Type.audio)
            {
                if (ep_type_index == 0) return "EqRock_L0";

                if (ep_type_index == 1) return "EqPop_L0";
                if (ep_type_index == 2) return "EqClassic_L0";
                if (ep_type_index == 3) return "EqDance_L0";
                if (ep_type_index == 4) return "EqJazz_L0";
                if (ep_type_index == 5) return "EqRnB_L0";
                if (ep_type_index == 6) return "EqAudioEx0_L0";
                if (ep_type_index == 7) return "EqAudioEx1_L0";
                if (ep_type_index == 8) return "EqAudioEx2_L0";
                if (ep_type_index == 9) return "EqAudioEx3_L0";
                if (ep_type_index == 10) return "EqAudioEx4_L0";
                if (ep_type_index == 11) return "EqAudioEx5_L0";
                return "EqUserDef_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_spk)
            {
                return "VoiceSpkEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_mic)
            {
                return "VoiceMicEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_32k_mic)
            {
                return "Voice32KMicEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_mic2)
            {
                return "Voice16KMicEq2_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.ht)
            {
                return "HTEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_8k_spk)
            {
                return "Voice8KSpkEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_8k_mic)
            {
                return "Voice8KMicEq_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.voice_8k_mic2)
            {
                return "Voice8KMicEq2_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.audio_48k)
            {
                // With is279eq48k set, the first six presets use the 'Eq48K..._L0' names; without
                // it they reuse the audio preset names with an '_R0' suffix. Indexes 6 and above
                // ignore the flag.
                if (is279eq48k)
                {
                    if (ep_type_index == 0) return "Eq48KRock_L0";

                    if (ep_type_index == 1) return "Eq48KPop_L0";
                    if (ep_type_index == 2) return "Eq48KClassic_L0";
                    if (ep_type_index == 3) return "Eq48KDance_L0";
                    if (ep_type_index == 4) return "Eq48KJazz_L0";
                    if (ep_type_index == 5) return "Eq48KRnB_L0";
                }
                else
                {
                    if (ep_type_index == 0) return "EqRock_R0";

                    if (ep_type_index == 1) return "EqPop_R0";
                    if (ep_type_index == 2) return "EqClassic_R0";
                    if (ep_type_index == 3) return "EqDance_R0";
                    if (ep_type_index == 4) return "EqJazz_R0";
                    if (ep_type_index == 5) return "EqRnB_R0";
                }

                if (ep_type_index == 6) return "Eq48KAudioEx0_L0";
                if (ep_type_index == 7) return "Eq48KAudioEx1_L0";
                if (ep_type_index == 8) return "Eq48KAudioEx2_L0";
                if (ep_type_index == 9) return "Eq48KAudioEx3_L0";
                if (ep_type_index == 10) return "Eq48KAudioEx4_L0";
                if (ep_type_index == 11) return "Eq48KAudioEx5_L0";
                return "Eq48KUserDef_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.sr1)
            {
                if(ep_type_index == 1) return "EqSr1_1_L0";
                if(ep_type_index == 2) return "EqSr1_2_L0";
                if(ep_type_index == 3) return "EqSr1_3_L0";
                return "EqSr1_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.sr2)
            {
                if(ep_type_index == 1) return "EqSr2_1_L0";
                if(ep_type_index == 2) return "EqSr2_2_L0";
                if(ep_type_index == 3) return "EqSr2_3_L0";
                return "EqSr2_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.audio_88k)
            {
                if (ep_type_index == 0) return "Eq88KRock_L0";

                if (ep_type_index == 1) return "Eq88KPop_L0";
                if (ep_type_index == 2) return "Eq88KClassic_L0";
                if (ep_type_index == 3) return "Eq88KDance_L0";
                if (ep_type_index == 4) return "Eq88KJazz_L0";
                if (ep_type_index == 5) return "Eq88KRnB_L0";
                return "Eq88KUserDef_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.audio_96k)
            {
                if (ep_type_index == 0) return "Eq96KRock_L0";
                if (ep_type_index == 1) return "Eq96KPop_L0";
                if (ep_type_index == 2) return "Eq96KClassic_L0";
                if (ep_type_index == 3) return "Eq96KDance_L0";
                if (ep_type_index == 4) return "Eq96KJazz_L0";
                if (ep_type_index == 5) return "Eq96KRnB_L0";
                return "Eq96KUserDef_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.audio_pre_44k)
            {
                return "EqAudioPre44K_L0";
            }
            else if (eqt == ConnectObj.EQ_Type.audio_pre_48k)
            {
                return "EqAudioPre48K_L0";
            }


            throw new Exception("unkonw_eqp_type=" + eqt.ToString() + ", eqp_type_index=" + ep_type_index);
        }

        /// <summary>
        /// Builds the HT EQ_Data from up to 54 keys, HTEq_L0 to HTEq_L53, each read as a UInt32 and
        /// turned into a signed 24-bit number, and stores it in _eq_data_l_ht_dcfg. If HTEq_L0 is
        /// absent, the stored EQ_Data has an empty coefficient array. A later missing key or a
        /// non-numeric value throws; it is not caught here and passes out of loadDCFG.
        /// </summary>
        static void restoreHTFilter(Dictionary<String, String> dicEQ)
        {
            var idf = new EQ_Data();

            var listVal = new List<String>();

            var name_prefix = "HTEq_L0";
            // Drops the trailing '0', leaving 'HTEq_L', so the loop index becomes the key suffix.
            name_prefix = name_prefix.Substring(0, name_prefix.Length - 1);

            for (var i = 0; i < 54; i++)
            {
                if (i == 0 && !dicEQ.ContainsKey(name_prefix + i))
                {
                    break;
                }

                var bytes = System.BitConverter.GetBytes(Convert.ToUInt32(dicEQ[name_prefix + i]));
                // Keeps the low three bytes and sign-extends the third one through the sbyte cast;
                // the top byte is dropped. Example on a little-endian machine: 0x00FFFFFF gives
                // bytes FF FF FF, so 0xFF | 0xFF00 | (-1 << 16) = -1, while 0x00123456 gives
                // 0x123456 = 1193046.
                var newVal = bytes[0] | bytes[1] << 8 | (sbyte)bytes[2] << 16;
                listVal.Add(newVal.ToString());
            }

            idf.coef = listVal.ToArray();

            AudioParams.getAudioParams()._eq_data_l_ht_dcfg = idf;
        }

        

        //index = -1 is not use
        static void restoreEQ(ConnectObj.EQ_Type eqt, Dictionary<string, string> dicEQ, int index = -1)
        {
            // Reads one EQ type, or one indexed preset, from the key map into left and right
            // EQ_Data and stores them on AudioParams. A missing required key or a bad number
            // throws inside the try; the catch logs 'load EQ NG' and nothing is assigned.
            var l = new EQ_Data();
            var r = new EQ_Data();

            try
            {

                var is_ac_sr1_eq = (eqt == ConnectObj.EQ_Type.sr1 || eqt == ConnectObj.EQ_Type.sr2);

                // Key prefix example: audio with index -1 gives '_audio_', and with index 3 gives
                // '_audio_3_'. The '<prefix>name' key must exist for anything to load.
                var up = "_" + eqt.ToString() + "_";

                if(index >= 0)
                {
                    up = "_"+eqt.ToString()+"_"+index.ToString()+"_";
                }

                if (!dicEQ.ContainsKey(up + "name"))
                {
                    return;
                }


                l.name = dicEQ[up + "name"];
                // Once the name exists, sample_rate, global_gain_db, is_linear_view and
                // is_same_as_lch are all required; a missing one raises KeyNotFoundException and
                // goes to the catch.
                l.sample_rate = Convert.ToUInt32(dicEQ[up + "sample_rate"]);
                l.global_gain_db = Convert.ToSingle(dicEQ[up + "global_gain_db"]);
                l.is_linear_view = Convert.ToBoolean(dicEQ[up + "is_linear_view"]);
                l.is_same_as_lch = Convert.ToBoolean(dicEQ[up + "is_same_as_lch"]);

                // Reads up to ten band items per channel, and gaps are allowed because each index
                // is checked separately. A value is 'a,b,c' or 'a,b,c,type', with a parsed as
                // UInt32 and b and c as Single; fewer than three fields throws.
                for (var i = 0; i < 10; i++)
                {
                    var l_name = up + "data_item_l_" + i;
                    if (dicEQ.ContainsKey(l_name))
                    {
                        var ary_s = dicEQ[l_name].Split(new char[] { ',' });
                        var item = l.addItem(Convert.ToUInt32(ary_s[0]), Convert.ToSingle(ary_s[1]), Convert.ToSingle(ary_s[2]));
                        if (ary_s.Length >= 4)
                        {
                            item.type = Convert.ToUInt32(ary_s[3]);
                        }
                    }
                }


                for (var i = 0; i < 10; i++)
                {

                    var l_name = up + "data_item_r_" + i;
                    if (dicEQ.ContainsKey(l_name))
                    {
                        var ary_s = dicEQ[l_name].Split(new char[] { ',' });
                        var item = r.addItem(Convert.ToUInt32(ary_s[0]), Convert.ToSingle(ary_s[1]), Convert.ToSingle(ary_s[2]));
                        if (ary_s.Length >= 4)
                        {
                            item.type = Convert.ToUInt32(ary_s[3]);
                        }
                    }
                }


                // The response strings are optional and ';'-separated.
                if (dicEQ.ContainsKey(up + "resp_l"))
                {
                    l.resp = dicEQ[up + "resp_l"].Split(new char[]{';'});
                }

                if (dicEQ.ContainsKey(up + "resp_r"))
                {
                    r.resp = dicEQ[up + "resp_r"].Split(new char[] { ';' });
                }

                // Example: audio index 0 gives 'EqRock_L0'. The left prefix drops the last
                // character to get 'EqRock_L'; the right prefix drops two characters and appends
                // 'R' to get 'EqRock_R'. Coefficients are then read from EqRock_L0 onward and
                // EqRock_R0 onward.
                var coef_name_prefix = getEQ_start_name(eqt, index);
                var coef_rname_prefix  = coef_name_prefix.Substring(0, coef_name_prefix.Length - 1);
                var coef_gname_prefix = coef_name_prefix.Substring(0, coef_name_prefix.Length - 2) + "R";

                // For an indexed preset whose default start key is absent, the alternative 48K
                // name is tried, and only the left prefix changes. Example: audio_48k index 0
                // looks for 'EqRock_R0'; if it is missing and 'Eq48KRock_L0' exists, the left
                // coefficients are read from Eq48KRock_L0 onward.
                if(index>=0 && !dicEQ.ContainsKey(coef_name_prefix))
                {
                    var eq279_48k_name = getEQ_start_name(eqt,index,true);
                    if(dicEQ.ContainsKey(eq279_48k_name))
                    {
                        coef_name_prefix = getEQ_start_name(eqt,index,true);
                        coef_rname_prefix  = coef_name_prefix.Substring(0, coef_name_prefix.Length - 1);
                    }
                }

                var listL = new List<String>();
                var listR = new List<String>();



                // Reads up to 54 consecutive keys. An absent first key gives an empty list, while
                // a gap after it throws and sends the whole EQ to the catch.
                for (var i = 0; i < 54; i++)
                {
                    if (i == 0 && !dicEQ.ContainsKey(coef_rname_prefix + i))
                    {
                        break;
                    }
                    listL.Add(dicEQ[coef_rname_prefix + i]);
                }

                // For sr1 and sr2 the right channel reuses the left list; only the left EQ_Data is
                // stored for these types below anyway.
                if (is_ac_sr1_eq)
                {
                    listR = listL; //L/R eq 係數是一樣的
                }
                else
                {
                    for (var i = 0; i < 54; i++)
                    {
                        if (i == 0 && !dicEQ.ContainsKey(coef_gname_prefix + i))
                        {
                            break;
                        }
                        listR.Add(dicEQ[coef_gname_prefix + i]);
                    }
                }

                l.coef = listL.ToArray();
                r.coef = listR.ToArray();
                

                var ap = AudioParams.getAudioParams();

                // Only the left EQ_Data is kept for indexed presets and for voice_mic2,
                // voice_8k_mic2, sr1, sr2, audio_88k, audio_96k, the two pre EQs and
                // voice_32k_mic; the right one is discarded.
                if (eqt == ConnectObj.EQ_Type.audio)
                {
                    if(index == -1 )
                    {
                        ap._eq_data_l_audio = l;
                        ap._eq_data_r_audio = r;
                    }
                    else
                    {
                        // An index past the end of the array throws here, the catch logs it, and
                        // the preset is not stored.
                        ap._eq_data_audio[index] = l;
                    }
                }
                else if (eqt == ConnectObj.EQ_Type.voice_spk)
                {
                    ap._eq_data_l_speak_mic = l;
                    ap._eq_data_r_speak_mic = r;
                }
                else if (eqt == ConnectObj.EQ_Type.voice_mic)
                {
                    ap._eq_data_l_voice_mic = l;
                    ap._eq_data_r_voice_mic = r;
                }
                else if (eqt == ConnectObj.EQ_Type.voice_mic2)
                {
                    ap._eq_data_l_voice_mic2 = l;
                }
                else if (eqt == ConnectObj.EQ_Type.ht)
                {
                    ap._eq_data_l_ht = l;
                    ap._eq_data_r_ht = r;
                }
                else if (eqt == ConnectObj.EQ_Type.voice_8k_spk)
                {
                    ap._eq_data_l_speak_8k_mic = l;
                    ap._eq_data_r_speak_8k_mic = r;
                }
                else if (eqt == ConnectObj.EQ_Type.voice_8k_mic)
                {
                    ap._eq_data_l_voice_8k_mic = l;
                    ap._eq_data_r_voice_8k_mic = r;
                }
                else if (eqt == ConnectObj.EQ_Type.voice_8k_mic2)
                {
                    ap._eq_data_l_voice_8k_mic2 = l;
                }
                else if (eqt == ConnectObj.EQ_Type.audio_48k)
                {
                    if (index == -1)
                    {
                        ap._eq_data_l_audio_48k = l;
                        ap._eq_data_r_audio_48k = r;
                    }
                    else
                    {
                        ap._eq_data_audio_48k[index] = l;
                    }
                }
                else if (eqt == ConnectObj.EQ_Type.sr1)
                {
                    // Indexes 1, 2 and 3 select the 48k, 88k and 96k fields; -1 and any other
                    // index fall to the base field.
                    if (index == 1)
                    {
                        ap._eq_data_l_sr1_48k = l;
                    }
                    else if (index == 2)
                    {
                        ap._eq_data_l_sr1_88k = l;
                    }
                    else if (index == 3)
                    {
                        ap._eq_data_l_sr1_96k = l;
                    }
                    else
                    {
                        ap._eq_data_l_sr1 = l;
                    }
                }
                else if (eqt == ConnectObj.EQ_Type.sr2)
                {
                    if (index == 1)
                    {
                        ap._eq_data_l_sr2_48k = l;
                    }
                    else if (index == 2)
                    {
                        ap._eq_data_l_sr2_88k = l;
                    }
                    else if (index == 3)
                    {
                        ap._eq_data_l_sr2_96k = l;
                    }
                    else
                    {
                        ap._eq_data_l_sr2 = l;
                    }
                }
                else if (eqt == ConnectObj.EQ_Type.audio_88k)
                {
                    if (index == -1)
                    {
                        ap._eq_data_l_audio_88k = l;
                    }
                    else
                    {
                        ap._eq_data_audio_88k[index] = l;
                    }
                    
                }
                else if (eqt == ConnectObj.EQ_Type.audio_96k)
                {
                    if (index == -1)
                    {
                        ap._eq_data_l_audio_96k = l;
                    }
                    else
                    {
                        ap._eq_data_audio_96k[index] = l;
                    }
                }
                else if (eqt == ConnectObj.EQ_Type.audio_pre_44k)
                {
                    ap._eq_data_l_audio_pre_44k = l;
                }
                else if (eqt == ConnectObj.EQ_Type.audio_pre_48k)
                {
                    ap._eq_data_l_audio_pre_48k = l;
                }else if(eqt == ConnectObj.EQ_Type.voice_32k_mic)
                {
                    ap._eq_data_l_voice_32k_mic = l;
                }

                Console.WriteLine(up + " load EQ OK");
            }
            catch (Exception e)
            {
                Console.WriteLine(eqt.ToString() + " load EQ NG");
                _log.writeError(e);
            }
        }

        /// <summary>
        /// Parses one 'name,value' parameter line. EQ coefficient names go to the key map as text,
        /// while HTVolTbl0, HTVolTbl1 and any ParamName member name go to _dicTuningParams as
        /// UInt32. Lines without a comma, unknown names and values that cannot be parsed are
        /// reported and otherwise ignored.
        /// </summary>
        static void putVal(AudioParams ap, String line,Dictionary<string,String> dicEQ)
        {
            // Splits at the first comma and removes one trailing ';'. Example: 'HTVolTbl0,123;'
            // gives item 'HTVolTbl0' and value '123'.
            var i = line.IndexOf(",");

            if (i == -1) return;

            var item = line.Substring(0, i);
            var das_val = line.Substring(i + 1);

            if (das_val.EndsWith(";"))
            {
                das_val = das_val.Substring(0, das_val.Length - 1);
            }

            try
            {
                if (AudioParams.isEqCoef(item))
                {
                    dicEQ[item] = das_val;
                    return;
                }

                // Skips any item that is a leading part of these names, such as 'AudioSpkVolTbl'
                // or 'VoiceSpkVolTbl_0'; loadDCFG takes the volume tables from the custom section
                // instead.
                if ("AudioSpkVolTbl_0".StartsWith(item) ||
                    "VoiceSpkVolTbl_0".StartsWith(item))
                {
                    return;
                }

                if (item.Equals("HTVolTbl0") ||
                    item.Equals("HTVolTbl1"))
                {
                    ap._dicTuningParams[item] = Convert.ToUInt32(das_val);
                    return;
                }

                //parse ag parameter value
                var param_name = (AudioParams.ParamName)Enum.Parse(typeof(AudioParams.ParamName), item);
                
            }
            catch (Exception)
            {
                // Also reached when an HTVolTbl value fails to convert, because that conversion
                // sits inside this try.
                Console.WriteLine("unknow_dsp_parameter : " + item);
                return;
            }

            // Reached only when Enum.Parse above accepted the item; otherwise the first catch has
            // already returned. Values that do not fit UInt32, such as '-1' or '1.5', are logged
            // and not stored.
            try { 
                ap._dicTuningParams[item] = Convert.ToUInt32(das_val);
            }
            catch (Exception)
            {
                _log.log("dsp_parameter_value_error, name="+item+",val="+das_val);
            }
        }
    }
}
