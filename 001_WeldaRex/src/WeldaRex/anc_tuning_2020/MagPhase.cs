/*
 * Turns frequency-response text into lists of frequency, magnitude and phase points, lines one
 * curve up with another's frequencies, adds curves together, and plots magnitude and phase into
 * chart series. readAPcsv and toChartData build the point lists. interpolation(list_target,
 * list_manual) keeps the second list's frequencies and resamples the first list at each of them,
 * using the single-point interpolation overload. plus relies on that pairing. Both interpolation
 * routines search forward from a moving index, so every list must be sorted by ascending
 * frequency.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using WeldaRex.anc_tuning_2020.measure;

namespace WeldaRex.anc_tuning_2020 {
    public class MagPhase {

        /// <summary>
        /// One sample of a response curve. Equals compares all three values exactly, so two points
        /// that differ by any rounding error are not equal.
        /// </summary>
        public class Data {
            public double freq;
            public double mag, phase;

            public override bool Equals(object obj) {
                if(!(obj is Data)) { return false; }
                Data d = (Data)obj;
                return freq == d.freq && mag == d.mag && phase == d.phase;
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Wraps each phase in place into the range -180 to 180. For example, 270 becomes -90, -270
        /// becomes 90, and 540 becomes 180, because % keeps the sign of the dividend and 540 % 360
        /// is 180.
        /// </summary>
        public static void phase180(List<Data> list) {
            if(list.Count == 0) { return; }
            foreach(Data d in list) {
                double p_s = d.phase;
                p_s = p_s % 360;
                if(p_s > 180) {
                    p_s = -180 + (p_s - 180);
                } else if(p_s < -180) {
                    p_s = 180 - (-180 - p_s);
                }
                d.phase = p_s;
            }
        }

        /// <summary>
        /// Adds the two curves point by point after aligning them. The frequencies come from
        /// list_b's points, because interpolation returns its second argument's points first.
        /// Magnitudes and phases are summed as they are.
        /// </summary>
        public static List<Data> plus(List<Data> list_a, List<Data> list_b) {
            List<Data> r = new List<Data>();
            List<List<Data>> lists = interpolation(list_a, list_b);
            List<Data> list_a2 = lists[0];
            List<Data> list_b2 = lists[1];
            // The two aligned lists always have the same count, because interpolation adds their
            // points in pairs.
            for(int a = 0; a < list_a2.Count; a++) {
                Data d = new Data();
                d.freq = list_a2[a].freq;
                d.mag = list_a2[a].mag + list_b2[a].mag;
                d.phase = list_a2[a].phase + list_b2[a].phase;
                r.Add(d);
            }
            return r;
        }

        /// <summary>
        /// Treats the lists as already aligned when they have the same non-zero count and equal
        /// frequencies at the first, middle and last index. For 5 points, those are indices 0, 2
        /// and 4.
        /// </summary>
        public static bool is_interpolation(List<Data> list_target, List<Data> list_manual) {
            if(list_target.Count != list_manual.Count) {
                return false;
            }
            int d = list_target.Count;
            if(d == 0) { return false; }
            double fq1 = list_target[0].freq;
            double fq2 = list_target[d / 2].freq;
            double fq3 = list_target[d - 1].freq;
            double m1 = list_manual[0].freq;
            double m2 = list_manual[d / 2].freq;
            double m3 = list_manual[d - 1].freq;
            return fq1 == m1 && fq2 == m2 && fq3 == m3;
        }

        /// <summary> 把兩個圖表插補，讓兩者的列片數一致 </summary>
        public static List<List<Data>> interpolation(List<Data> list_target, List<Data> list_manual, double freq_from = double.NaN, double from_to = double.NaN) {
            // With no range given, the range runs from the first to the last frequency of
            // list_manual, clamped to list_target's span. An empty list_manual throws here.
            double r_fr = freq_from, r_to = from_to;
            int start_index = 1;  //用於遍歷
            List<Data> list_manual_new = new List<Data>();
            list_manual_new.AddRange(list_manual);
            if(double.IsNaN(freq_from) || double.IsNaN(from_to)) {
                r_fr = list_manual[0].freq;
                r_to = list_manual[list_manual.Count - 1].freq;
                // A leading 0 Hz point is left out of the range when another point follows it.
                if(r_fr == 0 && list_manual.Count > 1) {
                    r_fr = list_manual[1].freq;
                }
                // If list_manual starts below list_target, a list_manual point is interpolated at
                // list_target's first frequency and put in front. Example: target 100..1000 and
                // manual 0, 50, 200, 2000. The start becomes 50, then 100, and a point at 100 is
                // inserted.
                if(r_fr < list_target[0].freq) {
                    r_fr = list_target[0].freq;
                    start_index = 1;
                    Data list = interpolation(list_manual, r_fr, ref start_index);
                    if(list != null) {
                        list_manual_new.Insert(0, list);
                    }
                }
                // In the same way, a point interpolated at list_target's last frequency is
                // appended. In the example, that is 1000, found between 200 and 2000.
                if(r_to > list_target[list_target.Count - 1].freq) {
                    r_to = list_target[list_target.Count - 1].freq;
                    start_index = 1;
                    Data d2 = interpolation(list_manual, r_to, ref start_index);
                    if(d2 != null) {
                        list_manual_new.Add(d2);
                    }
                }
            }

            List<Data> list_manual2 = new List<Data>();
            List<Data> list_target2 = new List<Data>();

            // The search index only moves forward, so list_manual_new must stay in ascending
            // order. The inserted and appended points keep that order, because the points they
            // pass are skipped by the range test.
            start_index = 1;  //用於遍歷
            for(int a = 0; a < list_manual_new.Count; a++) {
                double freq = list_manual_new[a].freq;
                if(freq < r_fr) { continue; }
                if(freq > r_to) { continue; }
                Data list = list_manual_new[a];
                Data di = interpolation(list_target, freq, ref start_index);
                // A null result means the frequency lies outside list_target. Such a point is
                // dropped from both outputs, so their counts stay equal.
                if(di != null) {
                    list_manual2.Add(list);
                    list_target2.Add(di);
                }
            }
            // Index 0 holds the kept list_manual points, and index 1 holds list_target resampled
            // at those frequencies.
            List<List<Data>> lists = new List<List<Data>>();
            lists.Add(list_manual2);
            lists.Add(list_target2);

            ConsoleX.WriteLine("\tinterpolation1=" + list_target.Count.ToString() + "=>" + list_target2.Count.ToString());
            ConsoleX.WriteLine("\tinterpolation2=" + list_manual.Count.ToString() + "=>" + list_manual2.Count.ToString());
            return lists;
        }

        /// <summary>
        /// Finds the segment holding x by linear search from start_index and returns a new point at
        /// x. It returns null if x is outside the list or the list has fewer than two points.
        /// </summary>
        public static Data interpolation(List<Data> list, double x, ref int start_index) {
            if(start_index < 1) { start_index = 1; }
            Data r = new Data();
            r.freq = x;
            for(int a = start_index; a < list.Count; a++) {
                double x1 = list[a - 1].freq;
                double x2 = list[a].freq;

                if(x == x1) {
                    //x1對應的 y 直接回傳，以避免找到兩個相同x對應不同y。
                    r.mag = list[a - 1].mag;
                    r.phase = list[a - 1].phase;
                    return r;
                } else if(x == x2) {
                    r.mag = list[a].mag;
                    r.phase = list[a].phase;
                    return r;
                } else if(x >= x1 && x <= x2) {
                    // Example: x1=100 with mag 2 and x2=200 with mag 6. At x=150 the result is
                    // (6-2)*(150-100)/(200-100)+2 = 4. Phase is worked out the same way.
                    double f_x = list[a - 1].mag;
                    double f_y = list[a].mag;
                    r.mag = (f_y - f_x) * (x - x1) / (x2 - x1) + f_x;
                    f_x = list[a - 1].phase;
                    f_y = list[a].phase;
                    r.phase = (f_y - f_x) * (x - x1) / (x2 - x1) + f_x;
                    // Only this branch advances start_index, so the next call with a higher x
                    // resumes from this segment.
                    start_index = a;
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the magnitude table and the phase table from the same lines and joins them row by
        /// row.
        /// </summary>
        public static List<Data> readAPcsv(string[] lines) {
            List<double[]> list_mag = ParseAPCsv.readAPcsv(lines, true);
            List<double[]> list_phase = ParseAPCsv.readAPcsv(lines, false);
            if(list_mag.Count != list_phase.Count) {
                throw new Exception("mag and phase count not the same");
            }
            List<Data> list_data = new List<Data>();
            for(int i = 0; i < list_mag.Count; i++) {
                Data d = new Data();
                d.freq = list_mag[i][0];
                d.mag = list_mag[i][1];
                // The phase table's own frequency column is not read, so rows are paired by
                // position only.
                d.phase = list_phase[i][1];
                list_data.Add(d);
            }
            return list_data;
        }

        /// <summary>讀成 Data 結構，折線圖用的格式 </summary>
        public static List<Data> toChartData(string[] lines) {
            List<Data> ld = new List<Data>();
            foreach(string s in lines) {
                if(s.Trim().Length == 0) { continue; }
                string[] ss = Utils.split_str(s);
                if(ss.Length < 3) { continue; }
                try {
                    Data d = new Data();
                    d.freq = Convert.ToDouble(ss[0].Trim());
                    d.mag = Convert.ToDouble(ss[1].Trim());
                    d.phase = Convert.ToDouble(ss[2].Trim());
                    ld.Add(d);
                } catch(Exception ex) {
                    throw ex;
                }
            }
            return ld;
        }

        /// <summary>
        /// Adds the magnitude points to the series, skipping points that cannot be plotted.
        /// </summary>
        public static void draw_mag(Series series, List<Data> list) {
            if(list.Count == 0) {
                return;
            }
            int step = 1;
            bool is_big = list.Count > 500;
            for(int i = 0; i < list.Count; i += step) {
                Data d = list[i];
                double x = d.freq;
                double y = d.mag;
                // When a list has more than 500 points, each point above 10000 Hz makes the loop
                // advance by 4. The new step takes effect on the next increment.
                if(x > 10000 && is_big) {
                    step = 4;
                }
                // Frequencies of zero or below, and any NaN or infinite value, are left out.
                if(x <= 0) { continue; }
                if(double.IsInfinity(x)) { continue; }
                if(double.IsNaN(x)) { continue; }
                if(double.IsInfinity(y)) { continue; }
                if(double.IsNaN(y)) { continue; }
                series.Points.Add(new DataPoint(x, y));
            }
        }

        /// <summary>
        /// Plots phase wrapped into -180 to 180 without changing the list. Above 1000 Hz only every
        /// fourth point is taken, whatever the list size.
        /// </summary>
        public static void draw_step_phase180(Series series, List<Data> list) {
            if(list.Count == 0) { return; }
            // Clears any object held in the series Tag before plotting.
            series.Tag = null;
            int skip = 1;
            for(int j = 0; j < list.Count; j += skip) {
                Data data = list[j];
                double freq = data.freq;
                double phase = data.phase;
                if(double.IsInfinity(freq)) { continue; }
                if(double.IsNaN(freq)) { continue; }
                if(double.IsInfinity(phase)) { continue; }
                if(double.IsNaN(phase)) { continue; }

                // Uses the same wrap as phase180, applied to a local copy.
                phase = phase % 360;
                if(phase > 180) {
                    phase = -180 + (phase - 180);
                } else if(phase < -180) {
                    phase = 180 - (-180 - phase);
                }

                if(freq <= 0) { continue; }
                if(freq > 1000) {
                    skip = 4;
                }
                series.Points.Add(new DataPoint(freq, phase));
            }


        }
    }
}
