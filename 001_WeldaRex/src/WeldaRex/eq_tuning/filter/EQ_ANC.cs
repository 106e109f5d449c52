/*
 * Turns a list of equalizer items into biquad coefficients and a fixed-size string coefficient
 * array for several ANC and audio paths. The EQ_ANC constructor does this in one pass. It computes
 * each item's coefficients by filter type and keeps the enabled ones. It may reorder them with
 * SortingBiquadGain, pads the list and works out scale bits. It converts the global gain from dB
 * to an integer plus scale with toGlobalGainInt, then writes the coefficient strings and response
 * tables back into the EQ_Data it was given. The static helpers convert global gain between dB and
 * integer form, give the Q number per chip and path, and check coefficient counts.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;

namespace WeldaRex.eq_tuning.filter
{
    /// <summary>
    /// The constructor does all the work. Callers read the result through FilterCoefs, and eq_data
    /// is changed as a side effect: coef, resp_val and phase_resp_val always, and resp and
    /// phase_resp for Music or Audio.
    /// </summary>
    public class EQ_ANC
    {
        /// <summary> 一般狀況下 54 個 Q/A 值</summary>
        public const int CoefNumber054 = 54;

        /// <summary> FF 為 44</summary>
        public const int CoefNumber327_FF = 44;

        /// <summary> FB 共有 8 組 Q/A，5 個 Biquad (5*5=25) + 加四個 0 = 29 個 Q/A 值</summary>
        public const int CoefNumber327_FB = 29;

        /// <summary> FB for 4 Channel</summary>
        public const int CoefNumber327_FBC = 44;

        /// <summary> FF 目前有 4 組，4 個 Biquad</summary>
        public const int BiquadNumber_327_FF = 8;

        /// <summary> FB 有 5 個 Biquad</summary>
        public const int BiquadNumber_327_FB = 5;

        /// <summary> 在不特別設定下，GlobalGain 為負值時，並沒有排序 BiquadGain 的從大到小</summary>
        public static bool IsSortingBiquadGain = false;

        /// <summary>
        /// Created first in the constructor and filled only after scaling, before the integer
        /// conversion loop.
        /// </summary>
        private FilterCoefs _fc;

        /// <summary>
        /// Static switch shared by every instance; it gates the log lines only.
        /// </summary>
        internal static bool IS_DEBUG;

        public FilterCoefs FilterCoefs
        {
            get { return _fc; }
        }

        /// <summary> 會進行 A 與 Q 值的轉換，轉換成 FilterCoefs 的內容，
        /// 此功能會轉換，F 跟 Q 與 ANC 的 A/Q 值 </summary>
        public EQ_ANC(audio_tuning.EQ_Data eq_data, bool is_inverted, bool is_low_freq_more_sample, ANCType anc_type, ICType ic_type)
        {
            this._fc = new FilterCoefs(anc_type, ic_type);

            // Both stay 0 if global_gain_db is NaN or infinite, because toGlobalGainInt then
            // returns without writing them. For Music and Audio, globalGainScale grows further
            // when numerator coefficients are shifted down below.
            int global_gain_int = 0;
            int globalGainScale = 0;
            toGlobalGainInt(eq_data.global_gain_db, ref global_gain_int, ref globalGainScale, is_inverted, anc_type, ic_type);
            // enableFilterData feeds sorting, response, scaling and the output array.
            // allFilterData also keeps disabled items and is stored only as FilterDataAll.
            List<t_FilterData> enableFilterData = new List<t_FilterData>();
            List<t_FilterData> allFilterData = new List<t_FilterData>();
            foreach (audio_tuning.EQ_Data_Item item in eq_data.Items)
            {
                // AB_PARAMETER and POLE_ZERO items keep whatever FilterData they already hold and
                // still reach both lists below.
                if (item.FilterType == EQ_ANC.FilterType.AB_PARAMETER || item.FilterType == EQ_ANC.FilterType.POLE_ZERO)
                {
                    //do nothing
                }
                else if (item.FilterType == EQ_ANC.FilterType.ALL_PASS)
                {
                    // An ALL_PASS item with freq 0 is skipped completely and lands in neither
                    // list; the final branch does the same for its types.
                    if (item.freq == 0) { continue; }
                    item.setFilterCoef(this.to_ALL_PASS(item.freq, item.Q, eq_data.sample_rate));
                }
                else if (item.FilterType == EQ_ANC.FilterType.HPF1)
                {
                    // HPF1 and the two shelving types have no freq check. Q is passed to to_HPF1
                    // but not used there.
                    item.setFilterCoef(this.to_HPF1(item.freq, item.Q, eq_data.sample_rate));
                }
                else if (item.FilterType == EQ_ANC.FilterType.SHELVING1)
                {
                    // The shelving methods fill and return a copy of the item's FilterData, which
                    // setFilterCoef then stores.
                    item.setFilterCoef(this.to_SHELVING1(item.FilterData.copy(), eq_data.sample_rate));
                }
                else if (item.FilterType == EQ_ANC.FilterType.SHELVING2)
                {
                    item.setFilterCoef(this.to_SHELVING2(item.FilterData.copy(), eq_data.sample_rate));
                }
                else { //PEAK, LOWSH, HIGHSH, LPF1, LPF2, BPF, NOTCH, HPF
                    if (item.freq == 0) { continue; }
                    BiQuad_CreatFilter bcf = new BiQuad_CreatFilter(item.FilterType, item.gain, item.freq, item.Q, eq_data.sample_rate);
                    item.setFilterCoef(bcf.FilterData);
                }
                // The enabled flag is copied onto FilterData so that FilterDataAll entries carry
                // it.
                item.FilterData.is_filter_enabled = item.is_filter_enabled;
                if(item.is_filter_enabled){
                    enableFilterData.Add(item.FilterData);
                }
                allFilterData.Add(item.FilterData);
            }
            //排序 BiquadGain
            if (IsSortingBiquadGain)
            {
                // Sorting runs only when the static switch is on, and only for FF or FB.
                // SortingBiquadGain reorders enableFilterData in place, so every later step uses
                // the sorted order.
                if ((anc_type == ANCType.FF) || (anc_type == ANCType.FB))
                {
                    new SortingBiquadGain(eq_data.global_gain_db, enableFilterData);
                }
            }

            // With no enabled filters, a single pass-through filter with only a_0 = 1 set is used,
            // so the output always has at least one biquad.
            if (enableFilterData.Count == 0)
            {
                t_FilterData fd = new t_FilterData();
                fd.a_0 = 1;
                enableFilterData.Add(fd);
            }

            // PRU281 FF gets a second pass-through filter when only one is present, so that path
            // always has at least two.
            if ((anc_type == ANCType.FF) && (ic_type==ICType.PRU281) && (enableFilterData.Count == 1))
            {
                t_FilterData fd = new t_FilterData();
                fd.a_0 = 1;
                enableFilterData.Add(fd);
            }
            
            // Stays 0 except for Music and Audio, where it becomes the peak of the response and
            // later replaces coef[3].
            int resp_gain_in_pc = 0;
            if ((anc_type == ANCType.Music) || (anc_type == ANCType.Audio))
            {
                // These tables come from the coefficients before integer conversion. resp and
                // phase_resp are set only here, while resp_val and phase_resp_val are overwritten
                // later for every type but Audio.
                FilterResponse fr = new FilterResponse(enableFilterData, false);
                eq_data.resp = fr.getGainTbl(eq_data.global_gain_db, eq_data.sample_rate).ToArray();
                eq_data.resp_val = fr.getGainTblValue(eq_data.global_gain_db, eq_data.sample_rate);
                eq_data.phase_resp = fr.getPhaseTbl(eq_data.sample_rate).ToArray();
                eq_data.phase_resp_val = fr.getPhaseTblValue(eq_data.sample_rate);

                // Index 1 of each resp_val row is compared as the gain. Starting at -100 means a
                // response lying entirely at or below -100 leaves -100.
                double max_resp = -100;
                foreach (double[] gain_tbl in eq_data.resp_val)
                {
                    if (gain_tbl[1] > max_resp)
                    {
                        max_resp = gain_tbl[1];
                    }
                }

                // Rounds the peak response up to a whole dB for non-integers: 3.2 gives 4 and 3.0
                // gives 3. A negative fraction also rounds up, so -2.5 gives -2.
                if(max_resp - (int)max_resp != 0){
                    resp_gain_in_pc = (int)Math.Ceiling(max_resp);
                }
                else
                {
                    resp_gain_in_pc = (int)max_resp;
                }
                
                // PRU327 Music always reports 0, whatever the peak.
                if ((anc_type == ANCType.Music) && (ic_type == ICType.PRU327))
                {
                    resp_gain_in_pc = 0;
                }
            }

            // Defaults to 1. PRU279 replaces it with reScale's count of halvings, and Music and
            // Audio force it back to 1 on any chip.
            int CoefScaleBit = 1;
            if (ic_type == ICType.PRU279)
            {
                CoefScaleBit = this.reScale(enableFilterData);
            }
            if ((anc_type == ANCType.Music) || (anc_type == ANCType.Audio))
            {
                CoefScaleBit = 1;
            }
            if (EQ_ANC.IS_DEBUG)
            {
                LogBinMsg.getLog().log("anc_type=" + anc_type.ToString() + ", sample_rate=" + eq_data.sample_rate.ToString() + ",CoefScaleBit =" + CoefScaleBit.ToString());
            }
            // For Music and Audio, each filter's numerator a_0..a_2 is divided by a power of two
            // and the shift is added to globalGainScale, so the global scale carries that gain.
            // For example, a largest numerator magnitude of 3.0 gives num_shift 1 and halves the
            // three values. A magnitude of 5.0 gives 2 and divides by 4, and anything below 2
            // gives 0 with no change. Shifts add up across filters.
            if ((anc_type == ANCType.Audio) || (anc_type == ANCType.Music))
            {
                double max_coef_all = 0;
                foreach (t_FilterData item in enableFilterData)
                {
                    double[] coefs = new double[] { item.a_0, item.a_1, item.a_2, item.a_3, item.a_4 };

                    double max_coef = 0;
                    for(int i=0;i<3;i++){ //a3 and a4 always less than 1
                        double tarVal = coefs[i];
                        if (coefs[i] < 0)
                        {
                            tarVal = -coefs[i];
                        }
                        if (tarVal > max_coef)
                        {
                            max_coef = tarVal;
                        }
                    }
                    if (max_coef > max_coef_all)
                    {
                        max_coef_all = max_coef;
                    }
                    int num_shift = (int)(max_coef / 2); // 2 = 1(max:a3 & a4) << 1 => (max/2 << 1= self add)
                    if (num_shift > 0)
                    {
                        globalGainScale += (num_shift);

                        item.a_0 = item.a_0 * Math.Pow(2, -num_shift);
                        item.a_1 = item.a_1 * Math.Pow(2, -num_shift);
                        item.a_2 = item.a_2 * Math.Pow(2, -num_shift);
                    }
                }
            }

            // NumberOfFilter counts the padded enabled list, and GainScale takes CoefScaleBit.
            this._fc.GlobalGainScale = globalGainScale;
            this._fc.GlobalGain = eq_data.global_gain_db;
            this._fc.FilterData = enableFilterData.ToArray();
            this._fc.FilterDataAll = allFilterData.ToArray();
            this._fc.NumberOfFilter = enableFilterData.Count;
            this._fc.GainScale = CoefScaleBit;

            // The header is the filter count, global gain integer, global gain scale and
            // CoefScaleBit at indices 0 to 3, followed by five values per enabled filter. So 54 =
            // 4 + 10×5, 44 = 4 + 8×5 and 29 = 4 + 5×5.
            List<string> tmp_parameter = new List<string>();
            tmp_parameter.Add(enableFilterData.Count.ToString());
            tmp_parameter.Add(global_gain_int.ToString());
            tmp_parameter.Add(globalGainScale.ToString());
            tmp_parameter.Add(CoefScaleBit.ToString());
            int aQ = getQNumber(ic_type, anc_type);
            // Fixed-point unit for coefficients: Q number 24 with CoefScaleBit 1 gives 2^22 =
            // 4194304, so a coefficient of 0.5 becomes 2097152. For PRU279, reScale picks
            // CoefScaleBit so that the largest coefficient times this unit stays below 2^23.
            double ONE_Q_1 = Math.Pow(2, aQ - 1 - CoefScaleBit);


            if (EQ_ANC.IS_DEBUG)
            {
                LogBinMsg.getLog().log("CoefScaleBit=" + CoefScaleBit.ToString());
                LogBinMsg.getLog().log("AA_GlobalGain=" + eq_data.global_gain_db.ToString());
                LogBinMsg.getLog().log("ONE_Q_1=" + ONE_Q_1.ToString());
            }
            foreach (t_FilterData fd in enableFilterData)
            {
                if (EQ_ANC.IS_DEBUG)
                {
                    LogBinMsg.getLog().log("AA=" + fd.toABparam());
                }
                // ONE_Q and QNumber must be set before toInt and toDbl run on each filter; Audio
                // skips toDbl.
                fd.ONE_Q = ONE_Q_1;
                fd.QNumber = aQ;
                fd.toInt();
                if (anc_type != ANCType.Audio)
                    fd.toDbl();

                // Audio truncates toward zero with the cast, while other types round. So 1.6 gives
                // 1 for Audio and 2 otherwise, and -1.6 gives -1 and -2.
                if (anc_type == ANCType.Audio)
                {
                    tmp_parameter.Add(((int)(fd.a_0 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)(fd.a_1 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)(fd.a_2 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)(fd.a_3 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)(fd.a_4 * ONE_Q_1)).ToString());
                }
                else
                {
                    tmp_parameter.Add(((int)Math.Round(fd.a_0 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)Math.Round(fd.a_1 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)Math.Round(fd.a_2 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)Math.Round(fd.a_3 * ONE_Q_1)).ToString());
                    tmp_parameter.Add(((int)Math.Round(fd.a_4 * ONE_Q_1)).ToString());
                }
            }

            // Zeros pad the array to the size for chip and path: 54 by default, 44 for PRU327 FF
            // and Music, 29 for PRU327 FB. For example, PRU327 FB with 3 filters has 4 + 15 = 19
            // entries and gets 10 zeros. When the list is already longer, diff is negative and
            // nothing is added or removed.
            int diff = CoefNumber054 - tmp_parameter.Count;
            if (ic_type == ICType.PRU327)
            {
                if ((anc_type == ANCType.FF))
                {
                    diff = CoefNumber327_FF - tmp_parameter.Count;
                }
                else if (anc_type == ANCType.FB)
                {
                    diff = CoefNumber327_FB - tmp_parameter.Count;
                }
                else if (anc_type == ANCType.Music)
                {
                    diff = CoefNumber327_FF - tmp_parameter.Count;
                }
            }
            for (int i = 0; i < diff; i++)
            {
                tmp_parameter.Add("0");
            }
            eq_data.coef = tmp_parameter.ToArray();
            // A second FilterCoefs is built from the string array just stored in eq_data. For
            // every type but Audio, the response tables are recomputed from its FilterData rather
            // than from enableFilterData.
            FilterCoefs fc = new FilterCoefs(eq_data, anc_type, ic_type);

            if (EQ_ANC.IS_DEBUG)
            {
                LogBinMsg.getLog().log("BB_GlobalGain=" + fc.GlobalGain.ToString());
                foreach (t_FilterData fd in fc.FilterData)
                {
                    LogBinMsg.getLog().log("BB="+fd.toABparam());
                }
            }
            if (anc_type != ANCType.Audio)
            {
                List<t_FilterData> lfd = new List<t_FilterData>();
                lfd.AddRange(fc.FilterData);
                FilterResponse fr = new FilterResponse(lfd, is_low_freq_more_sample);
                eq_data.resp_val = fr.getGainTblValue(eq_data.global_gain_db, eq_data.sample_rate);
                eq_data.phase_resp_val = fr.getPhaseTblValue(eq_data.sample_rate);
            }
            // For Music and Audio, the CoefScaleBit slot at index 3 is replaced by the rounded
            // peak response.
            if ((anc_type == ANCType.Music) || (anc_type == ANCType.Audio))
            {
                eq_data.coef[3] = resp_gain_in_pc.ToString();
            }

            // For HT, bit 16 (0x10000) is set on the CoefScaleBit value at index 3, so 1 becomes
            // 65537.
            if (anc_type == ANCType.HT)
            {
                int v = Convert.ToInt32(eq_data.coef[3]) | (0x10000);
                eq_data.coef[3] = v.ToString();
            }

        }

        /// <summary>
        /// The constructor leaves AB_PARAMETER and POLE_ZERO coefficients as they are. It computes
        /// ALL_PASS, HPF1, SHELVING1 and SHELVING2 with the methods below, and every other value
        /// through BiQuad_CreatFilter.
        /// </summary>
        public enum FilterType { PEAK, LOWSH, HIGHSH, LPF1, LPF2, HPF1, HPF, BPF, NOTCH, POLE_ZERO, AB_PARAMETER, ALL_PASS, SHELVING1, SHELVING2 }
        /// <summary>
        /// PRU327 uses 32 for FF and FB and 28 for Music; every other chip and path uses 24. The
        /// constructor turns this into the unit 2^(Q - 1 - CoefScaleBit).
        /// </summary>
        public static int getQNumber(ICType ic_type, ANCType anc_type)
        {
            if (ic_type == ICType.PRU327)
            {
                if (anc_type == ANCType.FF || anc_type == ANCType.FB)
                {
                    return 32;
                }
                else if (anc_type == ANCType.Music)
                {
                    return 28;
                }
            }
            return 24;
        }
        #region EQ value convert
        /// <summary>
        /// Builds one second-order section from a low shelf and a high shelf around the middle
        /// gain, with the low and high gains taken relative to it. The denominator is (1 -
        /// pl·z^-1)(1 - ph·z^-1), with pl = (1-l)/(1+l) and ph = (1-h)/(1+h). The numerator has
        /// zeros at (1-l·ll_a1)/(1+l·ll_a1) and (lh_a2-h)/(lh_a2+h) and is scaled by a_m·a_1·a_2.
        /// For example, three equal gains of 6 dB make ll_a1 = lh_a2 = 1, so the zeros equal the
        /// poles and the result is a flat gain of about 1.995.
        /// </summary>
        private t_FilterData to_SHELVING2(t_FilterData fd, double fs)
        {
            double fc_l = fd.shelving_frequency_low;
            double fc_h = fd.shelving_frequency_high;
            double gain_l = fd.shelving_gain_l;
            double gain_m = fd.shelving_gain_c;
            double gain_h = fd.shelving_gain_h;
            double gain_l2m = gain_l - gain_m;
            double gain_h2m = gain_h - gain_m;
            double wearing_fc_l_in_rad = 2 * Math.PI * fc_l / fs;
            double wearing_fc_h_in_rad = 2 * Math.PI * fc_h / fs;
            double ll_a1 = Math.Pow(10, gain_l2m / 20);
            double lh_a2 = Math.Pow(10, gain_h2m / 20);
            double a_m = Math.Pow(10, gain_m / 20);

            double l = (4 * Math.Tan(wearing_fc_l_in_rad / 2) / (1 + ll_a1));
            double h = (1 + lh_a2) * Math.Tan(wearing_fc_h_in_rad / 2) / 4;

            double a_1 = (1 + l * ll_a1) / (1 + l);
            double a_2 = lh_a2 * (1 + h / lh_a2) / (1 + h);

            double b_0 = a_m * a_1 * a_2;
            double b_1 = -(a_m * a_1 * a_2 * ((1 - (l * ll_a1)) / (1 + (l * ll_a1)) + ((lh_a2 - h) / (lh_a2 + h))));
            double b_2 = a_m * a_1 * a_2 * ((1 - (l * ll_a1)) / (1 + (l * ll_a1))) * ((lh_a2 - h) / (lh_a2 + h));

            double a_0 = 1;
            double a_a_1 = -((1 - l) / (1 + l) + ((1 - h) / (1 + h)));
            double a_a_2 =  ((1 - l) / (1 + l)) * ((1 - h) / (1 + h));

            // Layout used by every to_ method: a_0..a_2 hold numerator b0..b2 and a_3, a_4 hold
            // denominator a1, a2, each divided by the leading denominator term, which here is 1.
            fd.a_0 = b_0 / a_0;
            fd.a_1 = b_1 / a_0;
            fd.a_2 = b_2 / a_0;
            fd.a_3 = a_a_1 / a_0;
            fd.a_4 = a_a_2 / a_0;
            return fd;
        }

        /// <summary>
        /// First-order shelf in biquad form, with a_2 and a_4 left at 0. At z = 1 the terms reduce
        /// to 10^(gain_l/20) and at z = -1 to 10^(gain_h/20), so gain_l holds at DC and gain_h at
        /// Nyquist. Equal gains make the zero equal the pole and give a flat response.
        /// </summary>
        private t_FilterData to_SHELVING1(t_FilterData fd, double fs)
        {
            double fc = fd.shelving_frequency_low;
            double gain_l = fd.shelving_gain_l;
            double gain_h = fd.shelving_gain_h;

            double wearing_fc_in_rad = 2 * Math.PI * fc / fs;
            double gain_l_c = Math.Pow(10, gain_l / 20);
            double gain_h_c = Math.Pow(10, gain_h / 20);
            double gain_l_l_h = Math.Pow(10, (gain_l-gain_h) / 20);
            double a = (4 * Math.Tan(wearing_fc_in_rad / 2) / (1 + gain_l_l_h));

            double b_0 = (gain_h_c * (1 + a * gain_l_l_h) / (1 + a));
            double b_1 = -b_0 * (1 - a * gain_l_l_h) / (1 + a * gain_l_l_h);
            double b_2 = 0;

            double a_0 = 1;
            double a_a_1 = -((1 - a) / (1 + a));
            double a_a_2 = 0;

            fd.a_0 = b_0 / a_0;
            fd.a_1 = b_1 / a_0;
            fd.a_2 = b_2 / a_0;
            fd.a_3 = a_a_1 / a_0;
            fd.a_4 = a_a_2 / a_0;
            return fd;
        }

        /// <summary>
        /// First-order high-pass by the bilinear transform, with omg = π·fc/fs, half the angular
        /// cutoff. b0 + b1 = 0 gives zero gain at DC, and the gain is 1 at Nyquist. For example, fc
        /// = fs/4 gives tan = 1 and a0 = 2, so a_0 = 0.5, a_1 = -0.5 and a_3 = 0.
        /// </summary>
        private t_FilterData to_HPF1(double fc, double Q, double fs)
        {
            double omg = Math.PI * fc / fs;
            double tanOmg = System.Math.Tan(omg);
            double b0 = 1;
            double b1 = -1;
            double b2 = 0;
            double a0 = 1 + tanOmg;
            double a1 = tanOmg - 1;
            double a2 = 0;

            return new t_FilterData
            {
                a_0 = b0 / a0,
                a_1 = b1 / a0,
                a_2 = b2 / a0,
                a_3 = a1 / a0,
                a_4 = a2 / a0
            };
        }

        /// <summary>
        /// Second-order all-pass with alpha = sin(ω)/(2Q). The numerator is the denominator
        /// reversed (1-α, -2cos ω, 1+α against 1+α, -2cos ω, 1-α), so the magnitude is 1 at every
        /// frequency and only the phase turns around fc.
        /// </summary>
        private t_FilterData to_ALL_PASS(double fc, double Q, double fs)
        {
            double omg = 2 * Math.PI * fc / fs;
            double alpha = System.Math.Sin(omg) / (2 * Q);
            double a0 = 1 + alpha;
            double a1 = -2 * System.Math.Cos(omg);
            double a2 = 1 - alpha;
            double b0 = 1 - alpha;
            double b1 = -2 * System.Math.Cos(omg);
            double b2 = 1 + alpha;

            return new t_FilterData
            {
                a_0 = b0 / a0,
                a_1 = b1 / a0,
                a_2 = b2 / a0,
                a_3 = a1 / a0,
                a_4 = a2 / a0
            };
        }
        #endregion
        /// <summary>
        /// Finds the largest magnitude among all five coefficients of every filter and counts the
        /// halvings needed to bring it below 1. For example, 1.9 gives 1, 3.5 gives 2 (1.75, then
        /// 0.875), and anything under 1 gives 0. This keeps value × 2^(23 - scaleBit) under 2^23
        /// for Q number 24.
        /// </summary>
        private int reScale(List<t_FilterData> listFd)
        {
            double MaxCoefAll = 0;
            foreach (t_FilterData fd in listFd)
            {
                double[] t_CoefsAB = new double[] { fd.a_0, fd.a_1, fd.a_2, fd.a_3, fd.a_4 };

                double MaxCoef = 0;
                for (int i = 0; i < 5; i++)
                {
                    double tarVal = t_CoefsAB[i];
                    if (t_CoefsAB[i] < 0)
                    {
                        tarVal = -t_CoefsAB[i];
                    }
                    if (tarVal > MaxCoef)
                    {
                        MaxCoef = tarVal;
                    }

                }
                if (MaxCoef > MaxCoefAll)
                {
                    MaxCoefAll = MaxCoef;
                }
            }
            int scaleBit = 0;
            while (MaxCoefAll >= 1)
            {
                MaxCoefAll /= 2; // 2**n
                scaleBit++;
            }

            if (EQ_ANC.IS_DEBUG)
            {
                LogBinMsg.getLog().log("MaxCoefAll=" + MaxCoefAll.ToString());
                LogBinMsg.getLog().log("CoefScaleBit=" + scaleBit.ToString());
            }

            return scaleBit;
        }

        public static double toGlobalGaindB(int GlobalGainInt, int Scale, ref bool is_inverted)
        {
            // 8388607 is 2^23 - 1, the largest 24-bit signed value, used as full scale. Example:
            // integer 261523 with Scale 6 gives about 0.03118 × 64 ≈ 1.995, which is 6.0 dB. An
            // integer of 0 gives Log10(0), which is negative infinity.
            double value = (double)GlobalGainInt / 8388607;
            for (int i = 0; i < Scale; i++)
            {
                value = value * 2;
            }
            if (value < 0)
            {
                is_inverted = true;
            }
            else
            {
                is_inverted = false;
            }
            value = System.Math.Log10(Math.Abs(value));
            value *= 20;
            value = Math.Round(value, 3);
            return value;
        }
        /// <param name="is_inverted"> + or - </param>
        public static void toGlobalGainInt(double global_gain_db, ref int GlobalGainInt, ref int Scale, bool is_inverted, ANCType anc_type, ICType ic_type)
        {
            // The outputs stay as the caller set them when the input is NaN or infinite.
            if (Double.IsNaN(global_gain_db) || Double.IsInfinity(global_gain_db)) return;

            double gain = global_gain_db;
            gain = System.Math.Pow(10, gain / 20);

            Scale = 0;

            // PRU281 FF/FB and PRU327 FF/FB/Music keep Scale 0 and use the linear gain without
            // reduction. So 6 dB gives about 1.995 × 8388607 ≈ 16.7 million, above the 24-bit
            // range, and anything over 36 dB throws.
            bool is_fb_better = false;
            if (ic_type == ICType.PRU281)
            {
                if ((anc_type == ANCType.FF) || (anc_type == ANCType.FB))
                {
                    is_fb_better = true;
                }
            }
            if (ic_type == ICType.PRU327)
            {
                if ((anc_type == ANCType.FF) || (anc_type == ANCType.FB) || (anc_type == ANCType.Music))
                {
                    is_fb_better = true;
                }
            }
            if (is_fb_better)
            {
                if (global_gain_db > 36)
                {
                    throw new Exception("PAU19xx : Global Gain can not greater than 36 dB");
                }
                Scale = 0;
            }
            else
            {
                // Halves until below 1, counting each halving in Scale. Audio stops there. Music
                // keeps halving while bits 21 or 22 of the integer are set, and other paths halve
                // until Scale is 6. For example, 6 dB gives 0.9976 at Scale 1, then 0.0312 at
                // Scale 6, an integer of about 261500. -6 dB gives 0.501 at Scale 0 and ends near
                // 65700.
                while (gain >= 1)
                {
                    gain /= 2;
                    Scale++;
                }
                if (anc_type == ANCType.Audio)
                {
                    System.Console.WriteLine("");
                }
                else if (anc_type == ANCType.Music)
                {
                    // Example: 0.9976 gives 8368726, whose bits 21–22 equal 3. Halving gives
                    // 4184363, with bits equal to 1. Halving again gives 2092181, below 2^21, so
                    // the loop ends with Scale 3.
                    int tmp_answer = ((int)(Math.Round(gain * 8388607))) >> 21 & 0x3;
                    while (tmp_answer > 0)
                    {
                        gain /= 2;
                        Scale++;
                        tmp_answer = ((int)(Math.Round(gain * 8388607))) >> 21 & 0x3;
                    }
                }
                else
                {
                    while (Scale < 6)
                    {
                        gain /= 2;
                        Scale++;
                    }
                }
            }

            // Audio truncates and other paths round. The sign for is_inverted is applied after the
            // rounding.
            if (anc_type == ANCType.Audio)
            {
                GlobalGainInt = (int)(gain * 8388607);
            }
            else
            {
                GlobalGainInt = (int)(Math.Round(gain * 8388607));
            }
            if (is_inverted)
            {
                GlobalGainInt *= -1;
            }
        }
        /// <summary>
        /// PRU327 FF and Music expect 44 and PRU327 FB expects 29; other PRU327 paths pass
        /// unchecked. Every other chip expects 54 on any path.
        /// </summary>
        public static void checkCoefNumber(ANCType anc_type, ICType ic_type, int coef_count)
        {
            if (ic_type == ICType.PRU327)
            {
                if ((anc_type == ANCType.FF) || (anc_type==ANCType.Music))
                {
                    if (coef_count != EQ_ANC.CoefNumber327_FF)
                    {
                        throw new Exception("number of coef should be " + CoefNumber327_FF.ToString());
                    }
                }
                else if (anc_type == ANCType.FB)
                {
                    if (coef_count != EQ_ANC.CoefNumber327_FB)
                    {
                        throw new Exception("number of coef should be " + CoefNumber327_FB.ToString());
                    }
                }
            }
            else
            {
                if (coef_count != EQ_ANC.CoefNumber054)
                {
                    throw new Exception("number of coef should be " + CoefNumber054.ToString());
                }
            }
        }
    }
    /// <summary>
    /// Reorders the caller's own List object in place so that the peak gain of each partial
    /// cascade, plus the global gain, stays low. The constructor does all the work.
    /// </summary>
    public class SortingBiquadGain
    {
        private bool IS_DEBUG;

        private double _global_gain;
        private List<t_FilterData> _listFd;
        /// <summary>
        /// Every order of filter indices, filled by permutations for method1.
        /// </summary>
        private List<int[]> _listAllSeq = new List<int[]>();
        /// <summary>
        /// Caches prefix gains keyed by the index prefix text. Permutations share this cache, so a
        /// prefix common to many orders is computed once.
        /// </summary>
        private Dictionary<string,double> _dicGain = new Dictionary<string,double>();
        private List<string> _listCsv = new List<string>();
        /// <summary>
        /// Pairs a filter's index in _listFd with its own peak gain for method2.
        /// </summary>
        class GainIndex
        {
            public int index;
            public double gain;
            public GainIndex()
            {

            }
        }
        public SortingBiquadGain(double global_gain, List<t_FilterData> listFd)
        {
            // With zero or one filter there is nothing to order. Up to 5 filters are searched
            // exhaustively (5 gives 120 orders); larger lists use the single-biquad heuristic.
            if (listFd.Count <= 1) return;
            this._global_gain = global_gain;
            this._listFd = listFd;
            if (listFd.Count <= 5)
            {
                method1_all_permutation();
            }
            else
            {
                method2_sort_single_biquad();
            }
        }
        private void method1_all_permutation()
        {
            DateTime dt = System.DateTime.Now;
            HashSet<Int32> items = new HashSet<Int32>();
            for (int i = 0; i < _listFd.Count; i++) 
            {
                items.Add(i);
            }
            _listAllSeq.Clear();
            this.permutations(items, new Stack<Int32>(), items.Count);
            System.Console.WriteLine("_listAllSeq.Count="+_listAllSeq.Count.ToString());

            if (IS_DEBUG)
            {
                _listCsv.Add("biquad_seq,sub_seq,sub_seq_max_gain,biquad_max,biquad_range");
            }
            // A permutation replaces the current choice only when both its highest prefix gain and
            // its spread (max minus min) are strictly lower. For example, with the current choice
            // at peak 8 and spread 4, a candidate of (7, 5) is passed over and (7, 3) is taken.
            // The first permutation with finite gains is always taken, because both bounds start
            // at double.MaxValue.
            double min_max_gain = double.MaxValue; //gain
            double min_range_gain = double.MaxValue;  // range
            int[] target_seq_index = null;
            foreach (int[] seq_index in _listAllSeq)
            {
                string str = Utils.toStr(seq_index);
                List<double> list_accum_gain = compute_accumulation_gain(str, seq_index);
                double max_gain = list_accum_gain.Max();
                double min_gain = list_accum_gain.Min();
                double diff_gain = max_gain - min_gain;
                if (IS_DEBUG)
                {
                    _listCsv.Add("\"" + str + "\",,summary," + max_gain.ToString() + "," + diff_gain.ToString());
                }
                if (max_gain < min_max_gain)
                {
                    if (diff_gain < min_range_gain)
                    {
                        min_max_gain = max_gain;
                        min_range_gain = diff_gain;
                        target_seq_index = seq_index;
                    }
                }
            }

            if (IS_DEBUG)
            {
                _listCsv.Add(",,,,");
                _listCsv.Add("target_seq_index,\"" + Utils.toStr(target_seq_index) + "\"");
                System.IO.File.WriteAllLines(@"d:\all_biquad_gain.csv", _listCsv.ToArray());
            }
            System.Console.WriteLine("target_seq_index=" + Utils.toStr(target_seq_index));
            System.Console.WriteLine("SortingBiquadGain_time=" + System.DateTime.Now.Subtract(dt).TotalMilliseconds.ToString() + "ms");

            //do adjust _listFd
            List<t_FilterData> tmp = new List<t_FilterData>();
            // A copy is needed because _listFd is cleared and refilled in the chosen order, which
            // the caller then sees.
            tmp.AddRange(_listFd);
            _listFd.Clear();
            foreach (int index in target_seq_index)
            {
                _listFd.Add(tmp[index]);
            }

        }

        /// <summary>
        /// Returns the gain of each prefix of the order, lengths 1 to n-1. For [2,0,1] these are
        /// [2] and [2,0]. The full cascade is left out because cascaded sections give the same
        /// overall response in any order.
        /// </summary>
        private List<double> compute_accumulation_gain(string name, int[] seq_index)
        {
            List<double> list_accum_gain = new List<double>();
            for (int i = 0; i < seq_index.Length - 1; i++)
            {
                List<t_FilterData> biquad_sub_seq = new List<t_FilterData>();
                List<Int32> biquad_sub_seq_back = new List<int>();
                for (int j = 0; j <= i; j++)
                {
                    int n = seq_index[j];
                    biquad_sub_seq.Add(_listFd[n]);
                    biquad_sub_seq_back.Add(n);
                }
                string str = Utils.toStr(biquad_sub_seq_back.ToArray());
                double gain;
                if (_dicGain.ContainsKey(str))
                {
                    gain = _dicGain[str];
                    if (IS_DEBUG)
                    {
                        System.Console.WriteLine("[from_cache][" + str + "] = " + gain.ToString());
                    }
                }
                else
                {
                    FilterResponse resp = new FilterResponse(biquad_sub_seq, false);
                    // The peak of the prefix's response plus _global_gain, stored in the cache
                    // before use.
                    gain = resp.getMaxGain() + _global_gain;
                    _dicGain[str] = gain;
                    if (IS_DEBUG)
                    {
                        System.Console.WriteLine("[" + name + "][" + str + "] = " + gain.ToString());
                    }
                }
                list_accum_gain.Add(gain);
                if (IS_DEBUG)
                {
                    string row = "\"" + name + "\",";
                    row += "\"" + str + "\",";
                    row += gain.ToString();
                    _listCsv.Add(row);
                }
            }
            return list_accum_gain;
        }
        /// <summary>
        /// Used for more than 5 filters. It sorts filters by their own peak gain and builds an
        /// order that starts at the median and alternates outward. With sorted s0..s5, mid is 3 and
        /// the order is s3, s2, s4, s1, s5, s0.
        /// </summary>
        private void method2_sort_single_biquad()
        {
            List<GainIndex> all = new List<GainIndex>();
            for (int i = 0; i < _listFd.Count; i++)
            {
                FilterResponse resp = new FilterResponse(new List<t_FilterData>() { _listFd[i] }, false);
                GainIndex gi = new GainIndex();
                gi.index = i;
                gi.gain = resp.getMaxGain() + _global_gain;
                all.Add(gi);
            }
            // Ascending by gain. List.Sort is not stable, so filters with equal gain may come in
            // either order.
            all.Sort(
                delegate(GainIndex x, GainIndex y)
                {
                    if (x.gain > y.gain)
                    {
                        return 1;
                    }
                    else if (x.gain < y.gain)
                    {
                        return -1;
                    }
                    return 0;
                }
                );
            System.Console.WriteLine("method2_sort_single_biquad_before");
            foreach (GainIndex item in all)
            {
                System.Console.WriteLine(item.index.ToString()+"="+item.gain.ToString());
            }
            List<GainIndex> target = new List<GainIndex>();
            int mid = all.Count / 2;
            target.Add(all[mid]);
            int i_head = mid;
            int i_tail = mid;
            // Each round adds one lower and one higher neighbour while they exist, until all are
            // placed.
            while (target.Count < all.Count)
            {
                i_head--;
                i_tail++;
                if (i_head >= 0)
                {
                    target.Add(all[i_head]);
                }
                if (i_tail < all.Count)
                {
                    target.Add(all[i_tail]);
                }
            }
            int[] seq_index = new int[target.Count];
            for (int i = 0; i < seq_index.Length; i++)
            {
                seq_index[i] = target[i].index;
            }
            string str = Utils.toStr(seq_index);
            // The accumulated gains are only printed here and do not change the order.
            List<Double> list_accum_gain = compute_accumulation_gain(str, seq_index);
            foreach (double tv in list_accum_gain )
            {
                System.Console.WriteLine("\tgain_acc="+tv.ToString());
            }
            //do adjust _listFd
            System.Console.WriteLine("method2_sort_single_biquad_after");
            List<t_FilterData> tmp = new List<t_FilterData>();
            tmp.AddRange(_listFd);
            _listFd.Clear();
            foreach (GainIndex item in target)
            {
                System.Console.WriteLine(item.index.ToString() + "=" + item.gain.ToString());
                _listFd.Add(tmp[item.index]);
            }
        }
        /// <summary>
        /// Backtracking. The loop walks a snapshot of items because items is changed inside it.
        /// Stack.ToArray returns the last pushed item first, so each array is the push order
        /// reversed; since every order is produced, the set is complete, with n! entries.
        /// </summary>
        private void permutations(HashSet<Int32> items, Stack<Int32> permutation, int size)
        {
            if (permutation.Count == size)
            {
                int[] seq = permutation.ToArray();
                _listAllSeq.Add(seq);
                if (IS_DEBUG)
                {
                    System.Console.WriteLine(Utils.toStr(seq));
                }
            }
            foreach (int item in items.ToArray())
            {
                permutation.Push(item);
                items.Remove(item);

                // Possibilities with the remaining items and the current permutation
                permutations(items, permutation, size);

                // Backtrack
                items.Add(permutation.Pop());
            }
        }
    }
}
