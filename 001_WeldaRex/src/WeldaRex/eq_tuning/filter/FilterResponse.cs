/*
 * Computes the frequency response of biquad sections at evenly spaced points from 0 up to just
 * below Nyquist, storing magnitude in dB and unwrapped phase in degrees. The single-section
 * constructor evaluates H = (a0 + a1·z⁻¹ + a2·z⁻²) / (1 + a3·z⁻¹ + a4·z⁻²). The list constructor
 * adds the per-section dB and phase tables point by point, which gives the cascade's response. The
 * getters turn a table index into a frequency, add a global gain, and when enabled drop points to
 * make the higher frequencies sparser.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WeldaRex.eq_tuning.filter {
    public class FilterResponse {
        public const double EQ_PI = 3.14159265358979311600;
        const float CUSTOM_EQ_FFT_SIZE = 4096;
        bool _is_low_freq_more_sample = false;

        /// <summary>
        /// idx,magnitude,phase
        /// </summary>
        /// <param name="global_gain"></param>
        /// <param name="sample_rate"></param>
        /// <returns></returns>
        public List<double[]> getMagnitudePhase(double global_gain, double sample_rate) {
            // Index i maps to i × (fs/2)/size. At 48000 Hz with 4096 points each step is 5.859375
            // Hz, and the last index (4095) is about 23994 Hz.
            double step_freq = (sample_rate / 2) / this._gaintbl_size;
            List<double[]> list = new List<double[]>();
            for (int i = 0; i < this._list_gaintbl.Count; i++) {
                double noise_freq = step_freq * i;//频率从小到大
                // Magnitudes are rounded to six decimals; a zero numerator gives log10(0) =
                // -infinity, which is clamped to -120 dB.
                double mag = Math.Round(this._list_gaintbl[i] + global_gain, 6);
                double phase = Math.Round(this._list_phasetbl[i], 6);
                if (double.IsNegativeInfinity(mag)) {
                    mag = -120;
                }
                list.Add(new double[] { noise_freq, mag, phase });
            }
            return list;
        }

        /// <summary>
        /// Keeps a point only when its absolute index is a multiple of the step for its frequency.
        /// At 48000 Hz with 40960 points, 1500 Hz gives step 5+6 = 11, so indices 11, 22, 33 and so
        /// on are kept.
        /// </summary>
        public List<double[]> getGainTblValue(double global_gain, double sample_rate) {
            double step_freq = (sample_rate / 2) / this._gaintbl_size;
            List<double[]> list = new List<double[]>();
            int sample = 1;
            for (int i = 0; i < this._list_gaintbl.Count; i++) {
                double freq = step_freq * i;//频率从小到大
                double mag = Math.Round(this._list_gaintbl[i] + global_gain, 6);
                if (this._is_low_freq_more_sample) {
                    sample = this.sample_by_freq(freq, sample_rate);
                }
                if (double.IsNegativeInfinity(mag)) {
                    mag = -120;
                }
                if (sample == 1 || i % sample == 0) {
                    list.Add(new double[] { freq, mag });
                }
            }
            return list;
        }
        /// <summary>
        /// The step grows with frequency and gains an offset for sample rates up to 60000 Hz, so
        /// below that rate it is never 1 and even the lowest band is thinned. For 1500 Hz at
        /// 16000-32500 Hz the step is 5+8 = 13.
        /// </summary>
        private int sample_by_freq(double freq, double sample_rate) {
            int sample;
            if (freq < 100) {
                sample = 1;
            } else if (freq < 200) {
                sample = 1;
            } else if (freq < 300) {
                sample = 1;
            } else if (freq < 500) {
                sample = 2;
            } else if (freq < 1000) {
                sample = 3;
            } else if (freq < 10000) {
                sample = 5;
            } else {
                sample = 10;
            }
            if (sample_rate < 16000) {
                sample += 10;
            } else if (sample_rate <= 32500) {
                sample += 8;
            } else if (sample_rate <= 60000) {
                sample += 6;
            }
            return sample;
        }
        /// <summary>
        /// Same scheme as sample_by_freq, with steps that grow already from 100 Hz.
        /// </summary>
        private int sample_by_freq_backup(double freq, double sample_rate) {
            int sample;
            if (freq < 100) {
                sample = 1;
            } else if (freq < 200) {
                sample = 2;
            } else if (freq < 300) {
                sample = 3;
            } else if (freq < 500) {
                sample = 4;
            } else if (freq < 1000) {
                sample = 5;
            } else if (freq < 10000) {
                sample = 5;
            } else {
                sample = 10;
            }
            if (sample_rate < 16000) {
                sample += 10;
            } else if (sample_rate <= 32500) {
                sample += 8;
            } else if (sample_rate <= 60000) {
                sample += 6;
            }
            return sample;
        }
        /// <summary>
        /// Each entry is "frequency,dB" with the frequency truncated to an integer, so a point at
        /// 5.86 Hz is written as 5.
        /// </summary>
        public List<String> getGainTbl(double global_gain, double sample_rate) {
            List<double[]> val = this.getGainTblValue(global_gain, sample_rate);
            List<String> list = new List<string>();
            foreach (double[] it in val) {
                list.Add(((int)it[0]) + "," + it[1]);
            }
            return list;
        }

        /// <summary>
        /// Same indexing and thinning as the gain table, but without a global gain offset or a -120
        /// clamp; the values are unwrapped phase in degrees.
        /// </summary>
        public List<double[]> getPhaseTblValue(double sample_rate) {
            double step_freq = (sample_rate / 2) / this._gaintbl_size;
            List<double[]> list = new List<double[]>();
            int sample = 1;
            for (int i = 0; i < this._list_phasetbl.Count; i++) {
                double freq = step_freq * i;//频率从小到大
                double mag = Math.Round(this._list_phasetbl[i], 6);
                if (this._is_low_freq_more_sample) {
                    sample = this.sample_by_freq(freq, sample_rate);
                }
                if (sample == 1 || i % sample == 0) {
                    list.Add(new double[] { freq, mag });
                }
            }
            return list;
        }
        public List<String> getPhaseTbl(double sample_rate) {
            List<double[]> val = this.getPhaseTblValue(sample_rate);
            List<String> list = new List<string>();
            foreach (double[] it in val) {
                list.Add(((int)it[0]) + "," + it[1]);
            }
            return list;
        }
        List<double> _list_gaintbl = new List<double>();
        List<double> _list_phasetbl = new List<double>();
        int _gaintbl_size = 4096;
        /// <summary>
        /// Thinning mode uses ten times as many points (40960) for finer low-frequency detail.
        /// Every section is evaluated at that same size so the tables line up index by index; an
        /// empty list gives a flat 0 dB, 0° response.
        /// </summary>
        public FilterResponse(List<t_FilterData> list, bool is_low_freq_more_sample = false) {
            _is_low_freq_more_sample = is_low_freq_more_sample;
            int gaintbl_size = 4096;
            if (is_low_freq_more_sample) {
                gaintbl_size = 4096 * 10;//10 times，为了低频采样更多的点
            }
            _gaintbl_size = gaintbl_size;
            double[] gaintbl = new double[gaintbl_size];
            double[] phasetbl = new double[gaintbl_size];
            foreach (t_FilterData it in list) {
                FilterResponse rp = new FilterResponse(it, gaintbl_size);
                for (int i = 0; i < gaintbl_size; i++) {
                    // Adding dB values multiplies the linear magnitudes, and adding phases gives
                    // the cascade phase.
                    gaintbl[i] += rp._list_gaintbl[i];
                    phasetbl[i] += rp._list_phasetbl[i];
                }
            }
            this._list_gaintbl.AddRange(gaintbl);
            this._list_phasetbl.AddRange(phasetbl);
        }

        public double getMaxGain() {
            return this._list_gaintbl.Max();
        }


        /// <summary>
        /// Normalized frequency f runs from 0 in steps of π/size, so the last point is
        /// π(size-1)/size and Nyquist itself is never evaluated.
        /// </summary>
        public FilterResponse(t_FilterData pData, int gaintbl_size_specified = 0) {
            int gaintbl_size = 4096;
            if (gaintbl_size_specified > 0) {
                gaintbl_size = gaintbl_size_specified;
            }
            this._gaintbl_size = gaintbl_size;
            int i;
            double f = 0;
            double step = EQ_PI / gaintbl_size;
            Complex z, z2, num, den;
            z = new Complex();
            z2 = new Complex();
            num = new Complex();
            den = new Complex();
            for (i = 0; i < gaintbl_size; i++) {
                // z is e^(-jf), which serves as z⁻¹ on the unit circle; z2 squares it to get z⁻².
                z.Re = Math.Cos(f);
                z.Im = -Math.Sin(f);

                z2.Re = z.Re * z.Re - z.Im * z.Im;
                z2.Im = 2 * z.Re * z.Im;

                num.Re = pData.a_0 + pData.a_1 * z.Re + pData.a_2 * z2.Re;
                num.Im = pData.a_1 * z.Im + pData.a_2 * z2.Im;
                den.Re = 1 + pData.a_3 * z.Re + pData.a_4 * z2.Re;
                den.Im = pData.a_3 * z.Im + pData.a_4 * z2.Im;

                double num_magnitude = Math.Sqrt((num.Re * num.Re) + (num.Im * num.Im));
                double den_magnitude = Math.Sqrt((den.Re * den.Re) + (den.Im * den.Im));
                //计算相位
                double phase1 = Math.Atan2(num.Im, num.Re);
                double phase2 = Math.Atan2(den.Im, den.Re);
                double phase = phase1 - phase2;
                _list_phasetbl.Add(phase);

                double mag = (num_magnitude / den_magnitude);
                _list_gaintbl.Add(20 * Math.Log10(mag));
                f += step;
            }
            // Unwrapping runs on the whole table and also converts it to degrees, so both tables
            // are final once the constructor returns.
            this.unwrap(this._list_phasetbl, this._list_phasetbl.Count);
        }
        void unwrap(List<double> p, int N) {
            double[] tmp = new double[N];
            double du;
            int m;
            for (int i = 0; i < N; i++) {
                tmp[i] = p[i];
            }
            for (int i = 1; i < N; i++) {
                // Jumps are measured on the raw input, and each jump beyond ±π shifts every later
                // point by 2π. Raw values 3.1 then -3.1 give du = -6.2, so the second point and
                // all after it gain 2π, making it about 3.18.
                du = p[i] - p[i - 1];
                if (du > EQ_PI) {
                    for (m = i; m < N; m++) tmp[m] -= (2 * EQ_PI);
                } else if (du < -EQ_PI) {
                    for (m = i; m < N; m++) tmp[m] += (2 * EQ_PI);
                }
            }
            for (int i = 0; i < N; i++) {
                // Converts radians to degrees after unwrapping.
                p[i] = tmp[i] / Math.PI * 180;
            }
        }

    }
}
