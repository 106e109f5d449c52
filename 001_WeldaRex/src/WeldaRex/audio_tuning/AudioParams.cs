using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using WeldaRex.anc_tuning_2020.anc_prj;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.enum_struct;

namespace WeldaRex.audio_tuning
{
    /// <summary>
    /// The tuning values of one DSP parameter image, shared by the tuning screens: DSP parameters by
    /// name, EQ curves and the custom flags read from a DCFG profile or the customer image.
    /// </summary>
    public class AudioParams
    {
        public static bool HAS_VOLTB = true;
        public static bool IS_STRESS_TEST = false;
        public static bool IS_281_EQ_OFFSET = true;

        private static AudioParams _audioParams = new AudioParams();
        public static AudioParams getAudioParams() { return _audioParams; }

        /// <summary>
        /// DSP parameters the tuning code names; table rows and DCFG lines naming others are skipped.
        /// </summary>
        public enum ParamName
        {
            TblVer, A_IIREQEna, DMHpfDis, H_DrcInvRatio, H_DrcThd, JNRC2_Enable, MicNRFloorTrackSpeed,
            SpkNRHpfDis, WindBandwidth, WindNRHpfDis, WindNRLevel, HTVolTbl0, HTVolTbl1, HTSampleRate,
            ANCSampleRate, ANCIIR_Para_Arch_En, ANCProfileID_Num, ANCHybridType, AncFitSysOfs,
            ANCMicGain_L, ANCMicGain_R, ANCMicBoost_L, ANCMicBoost_R,
        }

        public enum ParamGroup { DSP, EQ, ANC_0, ANC_1, ANC_2, ANC_3, ANCEq44K, ANCEq48K, ANCEq88K, ANCEq96K, HTEq }

        public static class ParamGroupName
        {
            public const ParamGroup DSP = ParamGroup.DSP;
        }

        public enum MIC_Type { single, dual, beamforming, mic3 }

        /// <summary>
        /// One parameter of a 24-bit register word: UB fields take width bits, U24/F24 a whole word.
        /// </summary>
        public class DSP_param_witdh
        {
            public string type = "";
            public string name = "";
            public int width = 1;
            public ParamGroup group = ParamGroup.DSP;
            public uint val;
            public string display_name = "";
            public string display_description = "";
            public string enum_ = "";

            public int Bits { get { return type.Equals("UB") ? width : 24; } }

            /// <summary>F24 values are signed 24-bit; the rest are returned as stored.</summary>
            public int getVal()
            {
                if (type.Equals("F24") && val <= 0xFFFFFF && (val & 0x800000) != 0)
                {
                    return (int)(val | 0xFF000000);
                }
                return (int)val;
            }

            public DSP_param_witdh copy()
            {
                return (DSP_param_witdh)MemberwiseClone();
            }

            public override string ToString()
            {
                return name + "=" + getVal();
            }
        }

        public Dictionary<string, uint> _dicTuningParams = new Dictionary<string, uint>();

        public int ic_sereis_index = 0;
        public bool dual_mic, support_anc, dig_ana_mic_mix, use_dmic_for_voice;
        public byte voice_mic_channel, ht_mic_channel, use_digital_mic, a2dp_vol, sco_vol;
        public bool is_same_as_441k, is_enable_ht_biquad_q_format, is_dcfg_has_281_eq_offset, is_load_cust_image;
        public bool IsSingleChannelEQ { get; set; }

        public ICType ICType
        {
            get
            {
                switch (ic_sereis_index)
                {
                    case ConnectObj.IC_SERIES_267: return ICType.PRU267;
                    case ConnectObj.IC_SERIES_279: return ICType.PRU279;
                    case ConnectObj.IC_SERIES_281: return ICType.PRU281;
                    case ConnectObj.IC_SERIES_327: return ICType.PRU327;
                }
                return ICType.unknown;
            }
        }

        /// <summary>
        /// Taken from the customer flags: one mic unless dual_mic, then by the voice mic channel count.
        /// </summary>
        public MIC_Type mic_type
        {
            get
            {
                if (!dual_mic) return MIC_Type.single;
                if (voice_mic_channel >= 3) return MIC_Type.mic3;
                if (voice_mic_channel == 2) return MIC_Type.beamforming;
                return MIC_Type.dual;
            }
        }

        public EQ_Data _eq_data_l_audio, _eq_data_r_audio, _eq_data_l_audio_48k, _eq_data_r_audio_48k;
        public EQ_Data _eq_data_l_audio_88k, _eq_data_l_audio_96k, _eq_data_l_audio_pre_44k, _eq_data_l_audio_pre_48k;
        public EQ_Data _eq_data_l_speak_mic, _eq_data_r_speak_mic, _eq_data_l_voice_mic, _eq_data_r_voice_mic;
        public EQ_Data _eq_data_l_voice_mic2, _eq_data_l_voice_32k_mic, _eq_data_l_ht, _eq_data_r_ht, _eq_data_l_ht_dcfg;
        public EQ_Data _eq_data_l_speak_8k_mic, _eq_data_r_speak_8k_mic, _eq_data_l_voice_8k_mic, _eq_data_r_voice_8k_mic;
        public EQ_Data _eq_data_l_voice_8k_mic2;
        public EQ_Data _eq_data_l_sr1, _eq_data_l_sr1_48k, _eq_data_l_sr1_88k, _eq_data_l_sr1_96k;
        public EQ_Data _eq_data_l_sr2, _eq_data_l_sr2_48k, _eq_data_l_sr2_88k, _eq_data_l_sr2_96k;
        /// <summary>Presets 0..11 and the user preset (see DCFGUtil.getEQ_start_name); 88k/96k have 0..5 and the user preset.</summary>
        public EQ_Data[] _eq_data_audio, _eq_data_audio_48k, _eq_data_audio_88k, _eq_data_audio_96k;

        public List<uint> _listMBDRC_Audio, _listMBDRC_VoiceRx, _listMBDRC_VoiceTx, _listMBDRC_Audio_3band;
        public List<int> _listAudioSpkVolTbl = new List<int>();
        public List<int> _listVoiceSpkVolTbl = new List<int>();
        public List<int> _listHTVolTbl = new List<int>();

        private AudioParams()
        {
            clearEQ();
        }

        public void clearEQ()
        {
            foreach (var f in typeof(AudioParams).GetFields().Where(x => x.FieldType == typeof(EQ_Data)))
            {
                f.SetValue(this, null);
            }
            _eq_data_audio = new EQ_Data[13];
            _eq_data_audio_48k = new EQ_Data[13];
            _eq_data_audio_88k = new EQ_Data[7];
            _eq_data_audio_96k = new EQ_Data[7];
            _listMBDRC_Audio = _listMBDRC_VoiceRx = _listMBDRC_VoiceTx = _listMBDRC_Audio_3band = null;
        }

        /// <summary>The volume tables as the table gives them (AudioSpkVolTbl_30n / VoiceSpkVolTbl_30n).</summary>
        public void toDefaultVolTable()
        {
            _listAudioSpkVolTbl = volTable("AudioSpkVolTbl_30");
            _listVoiceSpkVolTbl = volTable("VoiceSpkVolTbl_30");
        }

        private List<int> volTable(string name)
        {
            var list = new List<int>();
            for (int i = 0; i < 17 && _dicTuningParams.ContainsKey(name + i); i++)
            {
                list.Add((int)_dicTuningParams[name + i]);
            }
            return list;
        }

        public void fetchHTVolTbl()
        {
            _listHTVolTbl = new List<int>();
            foreach (string name in new[] { "HTVolTbl0", "HTVolTbl1" })
            {
                if (_dicTuningParams.ContainsKey(name)) _listHTVolTbl.Add((int)_dicTuningParams[name]);
            }
        }

        /// <summary>Takes the parameter values of a DSP parameter image.</summary>
        public void readFlashData(List<byte> listBuf)
        {
            var dpi = new DSP_Param_Image(listBuf.ToArray());
            foreach (string name in Enum.GetNames(typeof(ParamName)))
            {
                if (dpi.isExist(name))
                {
                    _dicTuningParams[name] = (uint)Convert.ToInt32(dpi.getValue(name));
                }
            }
        }

        /// <summary>The image with the tuned values written in; an unchanged image comes back the same.</summary>
        public List<byte> replaceFlashData(List<byte> listBuf)
        {
            var dpi = new DSP_Param_Image(listBuf.ToArray());
            foreach (var kv in _dicTuningParams)
            {
                if (dpi.isExist(kv.Key))
                {
                    dpi.setValue(kv.Key, ((int)kv.Value).ToString());
                }
            }
            return dpi.toImageData();
        }

        /// <summary>The register layout of the built-in parameter table, filled from an image's bytes.</summary>
        public List<List<DSP_param_witdh>> toParamObj(byte[] data)
        {
            var rows = new List<mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item>();
            foreach (string line in Properties.Resources.dsp_tuning_params.Split('\n'))
            {
                string[] els = line.Split(',');
                if (els.Length != 20) continue;
                string user = els[19].Trim();
                rows.Add(new mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item
                {
                    type = els[5].Trim(), name = els[7].Trim(), width = els[9].Trim(),
                    User_Value = user.Length > 0 ? user : els[10].Trim(),
                });
            }
            return toParamObj(DSP_Param_Image.toDspParamList(rows), data);
        }

        /// <summary>
        /// After the image header each register is three bytes, low byte first; its parameters take
        /// their bits from bit 0 up, in list order.
        /// </summary>
        public List<List<DSP_param_witdh>> toParamObj(List<List<DSP_param_witdh>> list, byte[] data)
        {
            using (var br = new BinaryReader(new MemoryStream(data)))
            {
                img_header_data_t.read(br);
                foreach (var li in list)
                {
                    byte[] b = br.ReadBytes(3);
                    if (b.Length < 3) break;
                    uint word = (uint)(b[0] | b[1] << 8 | b[2] << 16);
                    int shift = 0;
                    foreach (var dpw in li)
                    {
                        dpw.val = (word >> shift) & mask(dpw.Bits);
                        shift += dpw.Bits;
                    }
                }
            }
            return list;
        }

        private static uint mask(int bits)
        {
            return bits >= 32 ? uint.MaxValue : (1u << bits) - 1;
        }

        public static int countBit(List<DSP_param_witdh> li)
        {
            return li.Sum(x => x.Bits);
        }

        public static bool isExceed24bit(List<DSP_param_witdh> li, DSP_param_witdh dpw)
        {
            return countBit(li) + dpw.Bits > 24;
        }

        public static byte[] to24bit(List<DSP_param_witdh> li)
        {
            uint word = 0;
            int shift = 0;
            foreach (var dpw in li)
            {
                word |= (dpw.val & mask(dpw.Bits)) << shift;
                shift += dpw.Bits;
            }
            return new byte[] { (byte)word, (byte)(word >> 8), (byte)(word >> 16) };
        }

        /// <summary>EQ coefficient keys: EqRock_L0, Eq48KPop_R12, EqSr1_2_L3, VoiceMicEq_L0, HTEq_L53 ...</summary>
        public static bool isEqCoef(string name)
        {
            return Regex.IsMatch(name, @"^(Eq[A-Za-z0-9]*(_[0-9])?|Voice[A-Za-z0-9]*Eq2?|HTEq)_[LR][0-9]+$");
        }

        public static ParamGroup getGroupTag(string name)
        {
            Match m = Regex.Match(name, @"^ANC_(?:([123])_)?[LR][0-9]+$");
            if (m.Success)
            {
                return m.Groups[1].Success ? ParamGroup.ANC_0 + Convert.ToInt32(m.Groups[1].Value) : ParamGroup.ANC_0;
            }
            foreach (ParamGroup pg in new[] { ParamGroup.ANCEq44K, ParamGroup.ANCEq48K, ParamGroup.ANCEq88K, ParamGroup.ANCEq96K, ParamGroup.HTEq })
            {
                if (Regex.IsMatch(name, "^" + pg + "_[LR][0-9]+$")) return pg;
            }
            return isEqCoef(name) ? ParamGroup.EQ : ParamGroup.DSP;
        }

        public static double getSampleRate(ParamGroup pg)
        {
            switch (pg)
            {
                case ParamGroup.ANC_0:
                case ParamGroup.ANC_1:
                case ParamGroup.ANC_2:
                case ParamGroup.ANC_3: return AncProjectFile.SampleRate_ANC_HIGH;
                case ParamGroup.HTEq: return AncProjectFile.SampleRate_HT_LOW;
                case ParamGroup.ANCEq48K: return 48000;
                case ParamGroup.ANCEq88K: return 88200;
                case ParamGroup.ANCEq96K: return 96000;
            }
            return 44100;
        }

        /// <summary>
        /// Writes the coefficient words over the parameters from start_name on, in register order
        /// (FF then FB for an ANC pair).
        /// </summary>
        public static void replaceANC(List<List<DSP_param_witdh>> listDsp, string start_name, List<byte[]> coef)
        {
            var all = listDsp.SelectMany(x => x).ToList();
            int start = all.FindIndex(x => x.name == start_name);
            if (start < 0 || start + coef.Count > all.Count)
            {
                throw new Exception("dsp_parameter_not_found=" + start_name);
            }
            for (int i = 0; i < coef.Count; i++)
            {
                all[start + i].val = BitConverter.ToUInt32(coef[i], 0);
            }
        }
    }
}
