/*
 * Holds one set of biquad sections together with its global gain for a given ANC type and IC type,
 * and converts it between a firmware integer list, XML, a keyed dictionary, a packed byte image
 * and EQ_Data. The integer layout is [0] section count, [1] global gain int, [2] global gain
 * scale, [3] gain scale, then five ints per section from index 4. The integer-based constructors
 * divide each coefficient by 2^(QNumber-1-GainScale) to get doubles. The XML constructor keeps
 * every section in FilterDataAll and only the enabled ones in FilterData, and the serializers pad
 * or cut FilterData to a slot count chosen by IC and ANC type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;

namespace WeldaRex.eq_tuning.filter {
    public class FilterCoefs {
        public int NumberOfFilter;
        public double GlobalGain;
        public int GlobalGainInt;
        /// <summary>
        /// Sections that the serializers emit, in order; after the XML constructor it holds only
        /// the enabled sections.
        /// </summary>
        public t_FilterData[] FilterData;
        /// <summary>
        /// Every section, including disabled ones, used by toXML and to_EQ_Data; the integer
        /// constructors make it the same array as FilterData.
        /// </summary>
        public t_FilterData[] FilterDataAll;
        public int GlobalGainScale;
        public int GainScale;
        public bool Inverted;

        /// <summary>
        /// 8388607 is 2^23-1 and 4194304 is 2^22.
        /// </summary>
        public const double ONE_Q23 = 8388607;//不能去掉 NOTE
        public const double ONE_Q22 = 4194304;
        public string name;

        ANCType _anc_type;
        /// <summary>
        /// Stays PRU279 for an XML-loaded set that has no ic_type element.
        /// </summary>
        ICType _ic_type = ICType.PRU279;

        public FilterCoefs(ANCType anc_type, ICType ic_type) {
            _anc_type = anc_type;
            _ic_type = ic_type;
        }
        public FilterCoefs(List<int> list, ANCType anc_type, ICType ic_type) {
            // The element count is validated before any fixed index below is read.
            EQ_ANC.checkCoefNumber(anc_type, ic_type, list.Count);
            this._anc_type = anc_type;
            this._ic_type = ic_type;
            this.NumberOfFilter = list[0];
            int GlobalGainInt = list[1];
            int GlobalGainScale = list[2];
            this.GainScale = list[3];
            // Music always uses gain scale 1. For HT, a value whose upper 16 bits equal 1 keeps
            // only its low half: 0x00010003 becomes 3.
            if (anc_type == ANCType.Music) {
                this.GainScale = 1;
            } else if (anc_type == ANCType.HT && this.GainScale >> 16 == 1) {
                this.GainScale = this.GainScale & 0xFFFF;
            }
            this.GlobalGainScale = GlobalGainScale;
            // The conversion also sets Inverted through the ref argument.
            this.GlobalGain = EQ_ANC.toGlobalGaindB(GlobalGainInt, GlobalGainScale, ref Inverted);
            this.GlobalGainInt = GlobalGainInt;
            int QNumber = EQ_ANC.getQNumber(ic_type, anc_type);
            // Scaling divisor: if getQNumber returned 24 and GainScale were 1, one_q would be 2^22
            // = 4194304, so a stored 2097152 becomes 0.5.
            double one_q = Math.Pow(2, QNumber - 1 - GainScale);
            this.FilterData = new t_FilterData[NumberOfFilter];
            for (int i = 0; i < NumberOfFilter; i++) {
                t_FilterData p = new t_FilterData();
                // Section i reads list indices 4+5i to 8+5i; section 1, for example, uses indices
                // 9 through 13.
                p.a_0_int = list[4 + i * 5];
                p.a_1_int = list[4 + i * 5 + 1];
                p.a_2_int = list[4 + i * 5 + 2];
                p.a_3_int = list[4 + i * 5 + 3];
                p.a_4_int = list[4 + i * 5 + 4];

                p.a_0 = p.a_0_int / one_q;
                p.a_1 = p.a_1_int / one_q;
                p.a_2 = p.a_2_int / one_q;
                p.a_3 = p.a_3_int / one_q;
                p.a_4 = p.a_4_int / one_q;
                p.ONE_Q = one_q;
                p.QNumber = QNumber;
                this.FilterData[i] = p;
            }
            // Both fields refer to the same array, which copy preserves through reference
            // matching.
            this.FilterDataAll = this.FilterData;
        }
        public FilterCoefs(EQ_Data eq, ANCType anc_type, ICType ic_type) {
            List<int> list = eq.getCoefInt();
            EQ_ANC.checkCoefNumber(anc_type, ic_type, list.Count);
            this._anc_type = anc_type;
            this._ic_type = ic_type;
            this.NumberOfFilter = list[0];
            int GlobalGainInt = list[1];
            int GlobalGainScale = list[2];
            int GainScale = list[3];
            this.GlobalGainScale = GlobalGainScale;
            this.GlobalGainInt = GlobalGainInt;
            // Unlike the list constructor, Audio is treated like Music here. The GlobalGainScale
            // field was already stored above, so zeroing the local scale only affects the dB
            // conversion, and only when the gain int equals the scale.
            if (anc_type == ANCType.Music || anc_type == ANCType.Audio) {//音乐没有GainScale,在FW计算
                GainScale = 1;
                if (GlobalGainInt == GlobalGainScale) {
                    GlobalGainScale = 0;
                }
            } else if (anc_type == ANCType.HT && GainScale >> 16 == 1) {
                GainScale = GainScale & 0xFFFF;
            }
            this.GainScale = GainScale;
            this.GlobalGain = EQ_ANC.toGlobalGaindB(GlobalGainInt, GlobalGainScale, ref Inverted);
            int QNumber = EQ_ANC.getQNumber(ic_type, anc_type);
            double one_q = Math.Pow(2, QNumber - 1 - GainScale);
            this.FilterData = new t_FilterData[NumberOfFilter];
            for (int i = 0; i < NumberOfFilter; i++) {
                int[] p = new int[5];
                p[0] = list[4 + i * 5];
                p[1] = list[4 + i * 5 + 1];
                p[2] = list[4 + i * 5 + 2];
                p[3] = list[4 + i * 5 + 3];
                p[4] = list[4 + i * 5 + 4];
                if (EQ_ANC.IS_DEBUG) {
                    LogBinMsg.getLog().log("p[0]=0x" + p[0].ToString("X"));
                    LogBinMsg.getLog().log("p[1]=0x" + p[1].ToString("X"));
                    LogBinMsg.getLog().log("p[2]=0x" + p[2].ToString("X"));
                    LogBinMsg.getLog().log("p[3]=0x" + p[3].ToString("X"));
                    LogBinMsg.getLog().log("p[4]=0x" + p[4].ToString("X"));

                    LogBinMsg.getLog().log("p[0]=" + p[0].ToString());
                    LogBinMsg.getLog().log("p[1]=" + p[1].ToString());
                    LogBinMsg.getLog().log("p[2]=" + p[2].ToString());
                    LogBinMsg.getLog().log("p[3]=" + p[3].ToString());
                    LogBinMsg.getLog().log("p[4]=" + p[4].ToString());
                }
                t_FilterData f_data = new t_FilterData();

                f_data.a_0 = p[0] / one_q;
                f_data.a_1 = p[1] / one_q;
                f_data.a_2 = p[2] / one_q;
                f_data.a_3 = p[3] / one_q;
                f_data.a_4 = p[4] / one_q;
                f_data.ONE_Q = one_q;
                // This path does not copy p into the a_*_int fields; it sets the doubles and ONE_Q
                // and then calls toInt.
                f_data.toInt();
                f_data.QNumber = QNumber;
                FilterData[i] = f_data;
                if (EQ_ANC.IS_DEBUG) {
                    LogBinMsg.getLog().log(f_data.toABparam());
                    LogBinMsg.getLog().log(f_data.toXML());
                }
            }
            this.FilterDataAll = this.FilterData;
        }
        /// <summary>
        /// Each value comes from a child element's "value" attribute. GlobalGainInt is not read
        /// here and stays 0, which is what toImageData and toDic then write.
        /// </summary>
        public FilterCoefs(XmlElement xe) {
            this.NumberOfFilter = Convert.ToInt32(Utils.getSingleChild(xe, "NumberOfFilter").GetAttribute("value"));
            this.GlobalGain = Convert.ToDouble(Utils.getSingleChild(xe, "GlobalGain").GetAttribute("value"));
            this.GlobalGainScale = Convert.ToInt32(Utils.getSingleChild(xe, "GlobalGainScale").GetAttribute("value"));
            this.GainScale = Convert.ToInt32(Utils.getSingleChild(xe, "GainScale").GetAttribute("value"));
            this.Inverted = Utils.getSingleChild(xe, "Inverted").GetAttribute("value").Equals("Y");

            // If either enum value fails to parse, both fall back, to the current IC type and FF.
            // An absent element instead leaves the field default unchanged.
            try {
                if (Utils.getSingleChild(xe, "ic_type") != null) {
                    this._ic_type = (ICType)Enum.Parse(typeof(ICType), Utils.getSingleChild(xe, "ic_type").GetAttribute("value"));
                }
                if (Utils.getSingleChild(xe, "anc_type") != null) {
                    this._anc_type = (ANCType)Enum.Parse(typeof(ANCType), Utils.getSingleChild(xe, "anc_type").GetAttribute("value"));
                }
            } catch (Exception ex) {
                this._ic_type = AncDutUtil.CurrentICType;
                this._anc_type = ANCType.FF;
            }
            List<XmlElement> xe_filters = Utils.getChildren(xe, "filter");
            List<t_FilterData> list = new List<t_FilterData>();
            foreach (XmlElement it in xe_filters) {
                try {
                    list.Add(new t_FilterData(it));
                } catch (Exception ex) {
                    throw ex;
                }
            }
            // Every section is kept for XML and EQ_Data output, while only the sections with
            // is_filter_enabled go into FilterData, which is what firmware output uses.
            this.FilterDataAll = list.ToArray();
            List<t_FilterData> list1 = new List<t_FilterData>();
            foreach (t_FilterData it in this.FilterDataAll) {
                if (it.is_filter_enabled) {
                    list1.Add(it);
                }
            }
            this.FilterData = list1.ToArray();
        }
        /// <summary>
        /// 只返回固件需要的，FB是5，其他是8
        /// </summary>
        /// <returns></returns>
        public String[] toCoefTxt() {
            // Output length is 4 + 5 × slots. The default is 10 slots (54 strings); PRU327 uses 5
            // slots for FB (29 strings) and 8 for other types (44 strings). Missing sections are
            // padded with a default t_FilterData, and sections beyond the slot count are dropped.
            List<string> list = new List<string>();
            int cnt = 10;
            if (this._ic_type == ICType.PRU327) {
                if (this._anc_type == ANCType.FB) {
                    cnt = 5;
                } else {
                    cnt = 8;
                }
            }
            list.Add(this.NumberOfFilter.ToString());
            list.Add(this.GlobalGainInt.ToString());
            list.Add(this.GlobalGainScale.ToString());
            list.Add(this.GainScale.ToString());
            for (int i = 0; i < cnt; i++) {
                t_FilterData f;
                if (i < this.FilterData.Length) {
                    f = this.FilterData[i];
                } else {
                    f = new t_FilterData();
                }
                list.Add(f.a_0_int.ToString());
                list.Add(f.a_1_int.ToString());
                list.Add(f.a_2_int.ToString());
                list.Add(f.a_3_int.ToString());
                list.Add(f.a_4_int.ToString());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Keys are key_prefix plus the integer-layout index, always covering 10 sections up to
        /// index 53 whatever the IC type. Existing keys are overwritten.
        /// </summary>
        public void toDic(Dictionary<string, int> dic, string key_prefix) {
            dic[key_prefix + "0"] = this.NumberOfFilter;
            dic[key_prefix + "1"] = this.GlobalGainInt;
            dic[key_prefix + "2"] = this.GlobalGainScale;
            dic[key_prefix + "3"] = this.GainScale;
            // For PRU281, indices 1 and 2 hold the two parts that split281_L1_to_L2 makes from
            // GlobalGainInt, replacing the gain int and the gain scale.
            if (this._ic_type == ICType.PRU281) {
                UInt32 global_gain_int_l1, global_gain_int_l2;
                AncDutUtil.split281_L1_to_L2((UInt32)this.GlobalGainInt, out global_gain_int_l1, out global_gain_int_l2);
                dic[key_prefix + "1"] = (int)global_gain_int_l1;
                dic[key_prefix + "2"] = (int)global_gain_int_l2;
            }
            for (int i = 0; i < 10; i++) {
                t_FilterData f;
                if (i < this.FilterData.Length) {
                    f = this.FilterData[i];
                } else {
                    f = new t_FilterData();
                }
                dic[key_prefix + (4 + i * 5).ToString()] = f.a_0_int;
                dic[key_prefix + (4 + i * 5 + 1).ToString()] = f.a_1_int;
                dic[key_prefix + (4 + i * 5 + 2).ToString()] = f.a_2_int;
                dic[key_prefix + (4 + i * 5 + 3).ToString()] = f.a_3_int;
                dic[key_prefix + (4 + i * 5 + 4).ToString()] = f.a_4_int;
            }
        }
        /// <summary>
        /// Builds a blank set by running an empty EQ_Data through EQ_ANC and taking its
        /// FilterCoefs.
        /// </summary>
        public static FilterCoefs empty(ANCType anc_type = ANCType.FF) {
            return new EQ_ANC(new EQ_Data(), false, false, anc_type, AncDutUtil.CurrentICType).FilterCoefs;
        }
        public static FilterCoefs empty(ANCType anc_type, ICType ic_type) {
            return new EQ_ANC(new EQ_Data(), false, false, anc_type, ic_type).FilterCoefs;
        }

        /// <summary>
        /// Deep copy: sections are copied one by one. Any FilterDataAll entry that is the same
        /// object as a FilterData entry is mapped to that entry's copy, so the sharing survives.
        /// With All = [f0,f1,f2] and FilterData = [f0,f2], the copy's All is [c0, copy of f1, c2].
        /// </summary>
        public FilterCoefs copy() {
            FilterCoefs fillter = new FilterCoefs(this._anc_type, this._ic_type);
            fillter.NumberOfFilter = this.NumberOfFilter;
            fillter.GlobalGain = this.GlobalGain;
            fillter.GlobalGainInt = this.GlobalGainInt;
            if (this.FilterData != null) {
                fillter.FilterData = new t_FilterData[FilterData.Length];
                for (int i = 0; i < this.FilterData.Length; i++) {
                    fillter.FilterData[i] = this.FilterData[i].copy();
                }
            }
            if (this.FilterDataAll != null) {
                fillter.FilterDataAll = new t_FilterData[FilterDataAll.Length];
                for (int i = 0; i < this.FilterDataAll.Length; i++) {
                    int j = this.FilterData == null ? -1 : Array.FindIndex(this.FilterData, x => ReferenceEquals(x, this.FilterDataAll[i]));
                    fillter.FilterDataAll[i] = j >= 0 ? fillter.FilterData[j] : this.FilterDataAll[i].copy();
                }
            }
            fillter.GlobalGainScale = this.GlobalGainScale;
            fillter.GainScale = this.GainScale;
            fillter.Inverted = this.Inverted;
            fillter._ic_type = this._ic_type;
            fillter._anc_type = this._anc_type;
            fillter.name = this.name;
            return fillter;
        }
        public List<byte> toImageData() {
            List<int> list = new List<int>();
            list.Add(this.NumberOfFilter);
            // The integer sequence follows the same layout as toCoefTxt, except that PRU281
            // replaces the gain int and scale with the two split parts.
            if (this._ic_type == ICType.PRU281) {
                UInt32 global_gain_int_l1, global_gain_int_l2;
                AncDutUtil.split281_L1_to_L2((UInt32)this.GlobalGainInt, out global_gain_int_l1, out global_gain_int_l2);
                list.Add((int)global_gain_int_l1);
                list.Add((int)global_gain_int_l2);
            } else {
                list.Add(this.GlobalGainInt);
                list.Add(this.GlobalGainScale);
            }
            list.Add(this.GainScale);

            int cnt = 10;
            if (this._ic_type == ICType.PRU327) {
                if (this._anc_type == ANCType.FB) {
                    cnt = 5;
                } else {
                    cnt = 8;
                }
            }
            // Slots past FilterData's length are filled with five zeros; sections beyond the slot
            // count are not written.
            for (int i = 0; i < cnt; i++) {
                if (i < this.FilterData.Length) {
                    list.Add(this.FilterData[i].a_0_int);
                    list.Add(this.FilterData[i].a_1_int);
                    list.Add(this.FilterData[i].a_2_int);
                    list.Add(this.FilterData[i].a_3_int);
                    list.Add(this.FilterData[i].a_4_int);
                } else {
                    list.Add(0);
                    list.Add(0);
                    list.Add(0);
                    list.Add(0);
                    list.Add(0);
                }
            }
            List<byte> img = new List<byte>();
            // The flag is true only for PRU327. Then every int takes 4 bytes; otherwise only the
            // first 3 bytes from BitConverter are kept. On a little-endian machine that is the low
            // 24 bits, so -1 becomes FF FF FF. A default set of 54 ints gives 162 bytes, and
            // PRU327 FB gives 29 × 4 = 116 bytes.
            bool is_281_or_286 = this._ic_type == ICType.PRU327;
            foreach (int i in list) {
                byte[] i_buf = BitConverter.GetBytes(i);
                img.Add(i_buf[0]);
                img.Add(i_buf[1]);
                img.Add(i_buf[2]);
                if (is_281_or_286) {
                    img.Add(i_buf[3]);
                }
            }

            return img;
        }
        /// <summary>
        /// Writes the same element names the XML constructor reads, and it writes FilterDataAll, so
        /// disabled sections come back on reload. The axis limits and is_enable_fb are fixed
        /// values.
        /// </summary>
        public string toXML(string tag_name) {
            StringBuilder xml = new StringBuilder();
            xml.Append("<FilterCoefs tag_name='" + tag_name + "' >").Append(Environment.NewLine);
            xml.Append("<NumberOfFilter value='" + this.NumberOfFilter.ToString() + "' />").Append(Environment.NewLine);
            xml.Append("<GlobalGain value='" + this.GlobalGain.ToString() + "' />").Append(Environment.NewLine);
            xml.Append("<GlobalGainScale value='" + this.GlobalGainScale.ToString() + "' />").Append(Environment.NewLine);
            xml.Append("<GainScale value='" + this.GainScale.ToString() + "' />").Append(Environment.NewLine);
            xml.Append("<Inverted value='" + (this.Inverted ? "Y" : "N") + "' />").Append(Environment.NewLine);
            xml.Append("<x_axis_min value='10' />").Append(Environment.NewLine);
            xml.Append("<x_axis_max value='20000' />").Append(Environment.NewLine);
            xml.Append("<is_enable_fb value='Y' />").Append(Environment.NewLine);
            xml.Append("<ic_type value='" + this._ic_type.ToString() + "' />").Append(Environment.NewLine);
            xml.Append("<anc_type value='" + this._anc_type.ToString() + "' />").Append(Environment.NewLine);
            if (this.FilterDataAll != null) {
                foreach (t_FilterData it in this.FilterDataAll) {
                    xml.Append(it.toXML());
                }
            }
            xml.Append("</FilterCoefs>").Append(Environment.NewLine);
            return xml.ToString();
        }

        /// <summary>
        /// Items are built from every section in FilterDataAll; a section whose conversion returns
        /// null is skipped.
        /// </summary>
        public EQ_Data to_EQ_Data(double sample_rate) {
            EQ_Data eq_data = new EQ_Data();
            eq_data.sample_rate = sample_rate;
            eq_data.global_gain_db = (float)this.GlobalGain;
            eq_data.Items.Clear();
            if (this.FilterDataAll != null) {
                foreach (t_FilterData it in this.FilterDataAll) {
                    EQ_Data_Item item = it.to_EQ_Data_Item();
                    if (item != null)
                        eq_data.Items.Add(item);
                }
            }
            return eq_data;
        }

    }
}
