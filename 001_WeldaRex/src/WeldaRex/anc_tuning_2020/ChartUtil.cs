/*
 * Static helpers for frequency-response curves, each stored as a list of double arrays whose index
 * 0 is a frequency in Hz and index 1 (and sometimes 2) a magnitude in dB or a phase in degrees.
 * toChartData parses text rows into such lists. The two-list interpolation aligns one curve onto
 * another's frequency points, and plus, mergeMagPhase, estimation_hb, estimation_ff and
 * estimation_fb then combine the curves point by point, with phase180 wrapping phases into
 * -180..180. draw and draw_step_phase180 copy the results into WinForms chart Series.
 * computeAxisY, setMagYAxisRoundRange and the grid_line_x overloads size the Y axis and add gray
 * vertical grid Series on the logarithmic X axis that newOne sets up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms.DataVisualization.Charting;

namespace WeldaRex.anc_tuning_2020
{
    /// <summary>
    /// Every method is static and acts only on its arguments, apart from the chart objects some of
    /// them change.
    /// </summary>
    public class ChartUtil
    {
        /// <summary>
        /// 取反向相位
        /// </summary>
        /// <param name="list_Phase"></param>
        /// <returns></returns>
        public static List<double[]> phase_inverted(List<double[]> list_Phase)
        {
            // Builds a new list and leaves the input untouched; each row needs at least two
            // entries, and any third column is dropped.
            List<double[]> ret = new List<double[]>();
            foreach (double[] freq_phase in list_Phase)
            {
                // Adds 180 degrees without wrapping, so 90 becomes 270; passing the result through
                // phase180 brings it back to -90.
                double[] freq_phase_inv = new double[] { freq_phase[0], freq_phase[1] + 180 };
                ret.Add(freq_phase_inv);
            }
            return ret;
        }
        /// <summary>
        /// 按刻度间隔把y轴的最大最小值取整，为了展示好看
        /// </summary>
        /// <param name="ca"></param>
        public static void setMagYAxisRoundRange(ChartArea ca)
        {
            // Reads the axis limits already set on the area, so Maximum and Minimum must hold real
            // numbers; if they are NaN, every comparison below is false and the interval falls to
            // 1.
            double axis_y_range = ca.AxisY.Maximum - ca.AxisY.Minimum;
            double tmp_interval;
            if (axis_y_range > 200)
            {
                // For wide ranges the interval is one eighth of the range, floored to a multiple
                // of 10: a range of 250 gives 31.25 and so 30. Above 200 the eighth is over 25, so
                // the result is never 0.
                tmp_interval = axis_y_range / 8;
                ca.AxisY.Interval = Math.Floor(tmp_interval / 10) * 10;
            }
            else if (axis_y_range > 100)
            {
                ca.AxisY.Interval = 20;
            }
            else if (axis_y_range > 50)
            {
                ca.AxisY.Interval = 10;
            }
            else if (axis_y_range > 18)
            {
                ca.AxisY.Interval = 5;
            }
            else if (axis_y_range > 12)
            {
                ca.AxisY.Interval = 2;
            }
            else if (axis_y_range > 6)
            {
                ca.AxisY.Interval = 1;
            }
            else
            {
                ca.AxisY.Interval = 1;
            }
            // Snaps the limits outward to multiples of the chosen interval so ticks fall on round
            // values: max 47.3 and min -12.8 give a range of 60.1, an interval of 10, and an axis
            // from -20 to 50.
            ca.AxisY.Maximum = ceiling_axis_y(ca.AxisY.Maximum, ca.AxisY.Interval);
            ca.AxisY.Minimum = floor_axis_y(ca.AxisY.Minimum, ca.AxisY.Interval);
        }
        /// <summary>
        /// Smallest multiple of interval not below val, e.g. val -7 and interval 5 gives
        /// Ceiling(-1.4) * 5 = -5; interval must be nonzero.
        /// </summary>
        public static double ceiling_axis_y(double val,double interval)
        {
            double re = Math.Ceiling(val / interval) * interval;
            return re;  
        }
        /// <summary>
        /// Largest multiple of interval not above val, e.g. -12.8 with interval 10 gives
        /// Floor(-1.28) * 10 = -20.
        /// </summary>
        public static double floor_axis_y(double val, double interval)
        {
            double re = Math.Floor(val / interval) * interval;
            return re;
        }
        /// <summary>
        /// 针对比较缓慢的FB相位做相位处理，比如ml5310a,很多biquad的相位变化小于180度，这样估算的时候会丢失biquad信息。
        /// 我们对fb相位做处理，人为的多加上(n-1)*360*freq/sample_rate,n是biquad个数。
        /// </summary>
        /// <param name="list_phase"></param>
        /// <param name="number_of_biquad"></param>
        /// <param name="sample_rate"></param>
        /// <returns></returns>
        public static List<double[]> fb_ltf_phase(List<double[]> list_phase,int number_of_biquad,int sample_rate)
        {
            List<double[]> re = new List<double[]>();
            foreach (double[] freq_phase in list_phase)
            {
                double freq = freq_phase[0];
                // Adds phase that grows linearly with frequency: with 3 biquads at 48000 Hz, a
                // 1200 Hz point gains 2 * 360 * 1200 / 48000 = 18 degrees; a single biquad adds
                // nothing.
                double pha = freq_phase[1] + (number_of_biquad-1)*360*freq/sample_rate;
                re.Add(new double[] { freq, pha });
            }
            return re;
        }
        /// <summary>
        /// 输出为 list_a + list_b,输入为 mag和phase
        /// </summary>
        /// <param name="list_a"></param>
        /// <param name="list_b"></param>
        /// <returns></returns>
        public static List<double[]> plus(List<double[]> list_a, List<double[]> list_b)
        {
            // The result uses list_b's frequency points inside the range both curves cover. tmp[0]
            // holds list_b's own values and tmp[1] list_a interpolated onto them.
            List<List<double[]>> tmp = interpolation(list_a, list_b);
            List<double[]> re = new List<double[]>();
            List<double[]> A = tmp[0];
            List<double[]> B = tmp[1];
            for(int i = 0; i < A.Count; i++)
            {
                double freq = A[i][0];
                // degree
                double a = A[i][1];
                double b = B[i][1];
                // Summing dB magnitudes or degree phases cascades the two responses, e.g. list_a
                // at 100 Hz = 3 and 200 Hz = 5 with list_b at 150 Hz = -1 gives 4 + (-1) = 3 at
                // 150 Hz.
                double c = a + b;
                re.Add(new double[] { freq, c });
            }
            return re;
        }
        public static List<double[]> mergeMagPhase(List<double[]> listMag, List<double[]> listPhase)
        {
            // The counts are compared before alignment, so the two inputs must have equal lengths
            // even though they are then interpolated.
            if (listMag.Count != listPhase.Count)
            {
                throw new Exception("number of mag and phase not the same");
            }
            List<double[]> re = new List<double[]>();
            try
            {
                // Phase is passed first, so tmp[0] keeps the magnitude values on their own
                // frequencies and tmp[1] is the phase interpolated onto those frequencies; each
                // output row is { freq, mag, phase }.
                List<List<double[]>> tmp = interpolation(listPhase, listMag);
                listMag = tmp[0];
                listPhase = tmp[1];

                for (int i = 0; i < listMag.Count && i < listPhase.Count; i++)
                {
                    double freq = listMag[i][0];
                    double mag = listMag[i][1];
                    double phase = listPhase[i][1];
                    re.Add(new double[] { freq, mag, phase });
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return re;
        }
        public static void split2MagPhase(List<double[]> list3column, List<double[]> listMag, List<double[]> listPhase)
        {
            // The caller owns both output lists; they are emptied and refilled, and every input
            // row must have at least three entries (see is3column).
            listMag.Clear();
            listPhase.Clear();
            foreach (double[] freq_mag_phase in list3column)
            {
                listMag.Add(new double[] { freq_mag_phase[0], freq_mag_phase[1] });
                listPhase.Add(new double[] { freq_mag_phase[0], freq_mag_phase[2] });
            }
        }
        public static bool is3column(List<double[]> list)
        {
            // An empty list passes, so true means only that no row is null or shorter than three
            // entries.
            foreach (double[] freq_mag_phase in list)
            {
                if(freq_mag_phase == null)
                {
                    return false;
                }
                if (freq_mag_phase.Length < 3)
                {
                    return false;
                }
            }
            return true;
        }
        public static List<double[]> toChartData(string[] lines)
        {
            List<double[]> list = new List<double[]>();
            foreach (string line in lines)
            {
                // Lines that are empty or whitespace only are skipped, and so are rows that split
                // into fewer than two columns.
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cols = Utils.split_str(line);
                if (cols.Length >= 2)
                {
                    try
                    {
                        double freq = Convert.ToDouble(cols[0].Trim());   // Hz
                        double mag_or_phase = Convert.ToDouble(cols[1].Trim()); ;    // dB or degree
                        // A third column is taken as phase; any further columns are ignored, and
                        // the list can mix two- and three-column rows.
                        if (cols.Length >= 3)
                        {
                            double phase = Convert.ToDouble(cols[2].Trim());
                            list.Add(new double[] { freq, mag_or_phase, phase });
                        }
                        else
                        {
                            list.Add(new double[] { freq, mag_or_phase });
                        }
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                }
            }
            return list;
        }
        public static List<double[]> estimation_hb(List<double[]> list_ff, List<double[]> list_fb)
        {
            // After this, list_ff holds the values of list_fb's own curve and list_fb the ff
            // values interpolated onto them. They are only summed, so the result is unchanged, and
            // its frequencies come from list_fb within the overlap.
            List<List<double[]>> tmp = interpolation(list_ff, list_fb);
            List<double[]> re = new List<double[]>();
            list_ff = tmp[0];
            list_fb = tmp[1];
            for (int i = 0; i < list_ff.Count; i++)
            {
                double freq_i = list_ff[i][0];
                double ff_i = list_ff[i][1];
                double fb_i = list_fb[i][1];
                double hb_i = ff_i + fb_i;
                re.Add(new double[] { freq_i, hb_i });
            }
            return re;
        }
            /// <summary>
            /// 根据target估计调试后的mag FB
            /// phase_est_fb计算有可能为错，估算不出正确的phase_est_fb，需要给出一个is_error 的flag。
            /// </summary>
            /// <param name="list_mag_target"></param>
            /// <param name="list_mag_manual"></param>
            /// <param name="list_phase_target"></param>
            /// <param name="list_phase_manual"></param>
            /// <param name="is_phase_est_fb_out_of_180_degree"></param>
            /// <returns></returns>
        public static List<List<double[]>> estimation_fb(List<double[]> list_mag_target,List<double[]> list_mag_manual,
            List<double[]> list_phase_target,List<double[]> list_phase_manual, ref bool is_phase_est_fb_out_of_180_degree)
        {
            // tmp[0] is the manual curve on its own points and tmp[1] the target interpolated onto
            // them. Magnitude and phase are aligned separately, so each curve's mag and phase
            // lists must share frequency points or the indexes below drift or run out of range.
            List<List<double[]>> tmp = interpolation(list_mag_target, list_mag_manual);
            list_mag_manual = tmp[0];
            list_mag_target = tmp[1];

            tmp = interpolation(list_phase_target, list_phase_manual);
            list_phase_manual = tmp[0];
            list_phase_target = tmp[1];

            // Wrapping both phases into -180..180 keeps the later sum of angles small; the cosine
            // and sine would give the same result either way.
            list_phase_manual = phase180(list_phase_manual);
            list_phase_target = phase180(list_phase_target);

            List<double[]> list_est_mag_fb = new List<double[]>();
            List<double[]> list_phase_est_fb = new List<double[]>();
            // The ref flag is reset here, so a value the caller passes in is ignored; it works
            // purely as an output.
            is_phase_est_fb_out_of_180_degree = false;
            // 这里的single都是线性的单位
            // h是声音从电信号变成声音的转移函数，fb是声音到电声信号的转移函数，所以是h/(1+hb)
            for (int i = 0; i < list_mag_manual.Count; i++)
            {
                double freq = list_mag_manual[i][0];
                double mag_target = list_mag_target[i][1];
                double mag_manual = list_mag_manual[i][1];
                double phase_target = list_phase_target[i][1];
                double phase_manual = list_phase_manual[i][1];

                double mag_target_single = Math.Pow(10, mag_target / 20);
                double mag_manual_single = Math.Pow(10, mag_manual / 20);
                double phase_target_single = (phase_target / 180) * Math.PI;//弧度制
                double phase_manual_single = (phase_manual / 180) * Math.PI;

                // a + jb is 1 + T·M, where T and M are the target and manual curves turned into
                // linear gain and radians; their product multiplies magnitudes and adds phases.
                // The estimate is 1 / (1 + T·M), so its phase is minus atan2(b, a), within
                // -180..180.
                double a = 1 + mag_target_single * mag_manual_single * Math.Cos(phase_target_single + phase_manual_single);
                double b = mag_target_single * mag_manual_single * Math.Sin(phase_target_single + phase_manual_single);
                // -10·log10(a² + b²) equals -20·log10|1 + T·M|: with both curves at 0 dB and 0
                // degrees, a = 2 and b = 0, giving -6.02 dB. When the sum nears 180 degrees at
                // equal gains, a² + b² nears zero and the value grows large.
                double mag_est = -10 * Math.Log10(a * a + b * b);
                list_est_mag_fb.Add(new double[] { freq, mag_est });

                // 计算fb phase
                // atan，直接替换为atan2，可以计算出-PI -> PI 即 -180 -> 180的值。
                double phase_est_fb = (-1) * Math.Atan2(b, a) / Math.PI * 180;
                list_phase_est_fb.Add(new double[] { freq, phase_est_fb });
                // 计算是否有意外
                if (freq < 100)  // 频率小于100时，角度返回-180和180，肯定是超出了限度，可以判定探头反相了。
                {
                    // All three frequency bands use the same 175 degree threshold, so any point
                    // whose estimated phase magnitude exceeds 175 sets the flag.
                    if (Math.Abs(phase_est_fb) > 175)
                    {
                        is_phase_est_fb_out_of_180_degree = true;
                    }
                }else if(freq<1000)
                {
                    if (Math.Abs(phase_est_fb) > 175)
                    {
                        is_phase_est_fb_out_of_180_degree = true;
                    }
                }
                else
                {
                    if (Math.Abs(phase_est_fb) > 175)
                    {
                        is_phase_est_fb_out_of_180_degree = true;
                    }
                }

            }
            // Index 0 holds the estimated magnitude and index 1 the estimated phase, both on the
            // manual curve's frequency points.
            List<List<double[]>> re = new List<List<double[]>>();
            re.Add(list_est_mag_fb);
            re.Add(list_phase_est_fb);
            return re;
        }

        public static List<double[]> phase180(List<double[]> list)
        {
            // An empty input comes back as the same list object, not a new one.
            if(list.Count == 0)
            {
                return list;
            }
            List<double[]> re = new List<double[]>();
            foreach (double[] freq_phase in list)
            {
                double freq = freq_phase[0];
                double phase = freq_phase[1];
                phase = phase180(phase);
                re.Add(new double[] { freq, phase });
            }
            return re;
        }
        /// <summary>
        /// 依据target 和 要调试的FF或 要达到的FF（调试4500以上频率时，要调成多少） 来估算FF 
        /// </summary>
        /// <param name="list_mag_target"></param>
        /// <param name="list_mag_manual"></param>
        /// <param name="list_phase_target"></param>
        /// <param name="list_phase_manual"></param>
        /// <returns></returns>
        public static List<double[]> estimation_ff(List<double[]> list_mag_target, List<double[]> list_mag_manual, List<double[]> list_phase_target, List<double[]> list_phase_manual)
        {
            // Same alignment as estimation_fb: the manual curve keeps its points and the target is
            // interpolated onto them, with the same rule that mag and phase lists share
            // frequencies.
            List<List<double[]>> tmp = interpolation(list_mag_target, list_mag_manual);
            list_mag_manual = tmp[0];
            list_mag_target = tmp[1];

            tmp = interpolation(list_phase_target, list_phase_manual);
            list_phase_manual = tmp[0];
            list_phase_target = tmp[1];

            list_phase_manual = phase180(list_phase_manual);
            list_phase_target = phase180(list_phase_target);

            List<double[]> re = new List<double[]>();
            for (int i = 0; i < list_mag_manual.Count; i++)
            {
                double freq = list_mag_target[i][0];
                double mag_target = list_mag_target[i][1];
                double mag_manual = list_mag_manual[i][1];
                double phase_target = list_phase_target[i][1];
                double phase_manual = list_phase_manual[i][1];

                double mag_target_single = Math.Pow(10, mag_target / 20);
                double mag_manual_single = Math.Pow(10, mag_manual / 20);
                double phase_target_single = phase_target / 360 * 2 * Math.PI;  // 弧度制
                double phase_manual_single = phase_manual / 360 * 2 * Math.PI;


                // left and right are the real and imaginary parts of T - M·e^(j(phase_manual -
                // phase_target)), so their squared sum is |T - M|² for the complex responses.
                double left = mag_target_single - mag_manual_single * Math.Cos(phase_manual_single - phase_target_single);
                double right = mag_manual_single * Math.Sin(phase_manual_single - phase_target_single);
                double mag = Math.Pow(left, 2) + Math.Pow(right, 2);
                // The result is 20·log10|T - M| minus the target in dB, i.e. |T - M| / |T|: with T
                // = 0 dB at 0 degrees and M = 0 dB at 180 degrees, left = 2 and the estimate is
                // 6.02 dB. Identical curves give log10(0), negative infinity.
                double ff_est = 10 * Math.Log10(mag) - mag_target;
                re.Add(new double[] { freq, ff_est });
            }
            return re;
        }
        public static double findY(Series s, double x)
        {
            // Scans point pairs in series order, so X values must ascend. Fewer than two points,
            // or an x outside the series, gives NaN.
            for (int i = 1; i < s.Points.Count; i++)
            {
                DataPoint a = s.Points[i - 1];
                DataPoint b = s.Points[i];
                if (x == a.XValue)
                {
                    return a.YValues[0];
                }
                if (x == b.XValue)
                {
                    return b.YValues[0];
                }
                if (x >= a.XValue && x <= b.XValue)
                {
                    // Linear interpolation: points (100, 2) and (200, 6) with x = 150 give 4.
                    return (b.YValues[0] - a.YValues[0]) * (x - a.XValue) / (b.XValue - a.XValue) + a.YValues[0];
                }
            }
            return double.NaN;
        }
        /// <summary>
        /// 增加一个start_index，优化速度
        /// </summary>
        /// <param name="list"></param>
        /// <param name="x"></param>
        /// <param name="start_index"></param>
        /// <returns></returns>
        public static double interpolation(List<double[]> list, double x, ref int start_index)
        {
            // The loop reads list[i - 1], so the start is clamped to 1.
            if(start_index < 1)
            {
                start_index = 1;
            }
            // The scan begins at the segment found by the last call and never goes back. Within
            // one pass, queries must therefore come in ascending x over ascending data, or an x
            // below list[start_index - 1] returns NaN.
            for(int i=start_index; i < list.Count;i++)
            {
                double x1 = list[i - 1][0];
                double x2 = list[i][0];
                if (x == x1)
                {
                    return list[i - 1][1];
                }
                if( x == x2)
                {
                    return list[i][1];
                }
                // Only a hit inside a segment moves start_index forward; exact matches on either
                // endpoint return without moving it.
                if (x >= x1 && x <= x2)
                {
                    double y1 = list[i - 1][1];
                    double re = (list[i][1] - y1) * (x - x1) / (x2 - x1) + y1;
                    start_index = i;
                    return re;
                }
              }
            // Reached when x lies outside the list or the list has fewer than two points.
            return double.NaN;
        }

        /// <summary>
        /// 插值，用target频点去插值
        /// </summary>
        /// <param name="list_target"></param>
        /// <param name="list_manual"></param>
        /// <returns></returns>
        public static List<List<double[]>> interpolation(List<double[]> list_target, List<double[]> list_manual)
        {
            // Both lists must be non-empty and ascending in frequency. A manual curve starting at
            // 0 Hz uses its second point as the lower bound.
            double manual_fre_min = list_manual[0][0];
            double manual_fre_max = list_manual[list_manual.Count - 1][0];
            if (manual_fre_min == 0)
            {
                if (list_manual.Count > 1)
                {
                    manual_fre_min = list_manual[1][0];
                }
            }

            // 插入扩展list_manual
            int start_index = 1;
            // The caller's manual list is not changed; new edge points go into this copy.
            List<double[]> copy_source = new List<double[]>();
            copy_source.AddRange(list_manual);
            // If the manual curve starts below the target, the lower bound is raised to the
            // target's first frequency and a manual value interpolated there is prepended, so the
            // overlap starts exactly at that edge.
            if (manual_fre_min < list_target[0][0])
            {
                manual_fre_min = list_target[0][0];
                start_index = 1;
                double y = interpolation(list_manual, manual_fre_min, ref start_index);
                if (!double.IsNaN(y))
                {
                    copy_source.Insert(0, new double[] { manual_fre_min, y });
                }
            }
            // The same at the top: the bound drops to the target's last frequency and an
            // interpolated manual point is appended.
            if (manual_fre_max > list_target[list_target.Count - 1][0])
            {
                manual_fre_max = list_target[list_target.Count - 1][0];
                start_index = 1;
                double y = interpolation(list_manual, manual_fre_max, ref start_index);
                if (!double.IsNaN(y))
                {
                    copy_source.Add(new double[] { manual_fre_max, y });
                }
            }

            List<double[]> intersection_target = new List<double[]>();
            List<double[]> intersection_source = new List<double[]>();
            // 前两个个插值结果，插完后的频率是两次相同的，应该进行取交集
            //         freq     mag           freq        mag
            //         1        2             1           5
            //         2        3     =       2    +      7
            //         3        5             3           2
            //         4        6
            start_index = 1;
            // The shared start_index lets each target lookup continue from the last one, which
            // works because copy_source ascends. Points outside the bounds, or where the target
            // gives NaN, are left out of both results.
            for (int i = 0; i < copy_source.Count; i++)
            {
                double fre_i = copy_source[i][0];
                double val_i = copy_source[i][1];
                // 两个列表取交集
                if (fre_i >= manual_fre_min && fre_i <= manual_fre_max)
                {
                    double target_val = interpolation(list_target, fre_i, ref start_index);
                    if (!double.IsNaN(target_val))
                    {
                        // The names are swapped relative to content: intersection_target receives
                        // the manual value and intersection_source the target value, both at the
                        // manual frequency.
                        intersection_target.Add(new double[] { fre_i, val_i });
                        intersection_source.Add(new double[] { fre_i, target_val });
                    }
                }
            }
            // Index 0 is the second argument's curve on its own points and index 1 the first
            // argument interpolated onto them; both lists have the same length and frequencies.
            List<List<double[]>> re = new List<List<double[]>>();
            re.Add(intersection_target);
            re.Add(intersection_source);
            return re;
        }
        public static string line_data_to_str(List<double[]> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (double[] item in list)
            {
                // One "freq,value" line per row with a trailing newline; only the first two
                // columns are written, formatted with the current culture.
                sb.Append(item[0].ToString() + "," + item[1].ToString()).Append(Environment.NewLine);
            }
            return sb.ToString();
        }
        public static void log_line_data(string fn, List<double[]> list)
        {
            List<string> lines = new List<string>();
            foreach (double[] item in list)
            {
                lines.Add(item[0].ToString() + "," + item[1].ToString());
            }
            // Writes the same two-column lines to fn, replacing any existing file.
            File.WriteAllLines(fn, lines.ToArray());
        }

        public static void computeAxisY(Series[] ss, ChartArea ca)
        {
            // The names are reversed: ymax starts at MaxValue and tracks the smallest y, while
            // ymin starts at MinValue and tracks the largest.
            double ymax = double.MaxValue, ymin = double.MinValue;
            double xmin = ca.AxisX.Minimum, xmax = ca.AxisX.Maximum;
            foreach (Series s in ss)
            {
                // Only enabled series count, so hidden curves do not stretch the axis.
                if (!s.Enabled)
                    continue;

                foreach(DataPoint p in s.Points)
                {
                    double x = p.XValue;
                    // Only points within the current X limits count. If those limits are NaN
                    // (automatic), both comparisons are false and every point is used.
                    if(x < xmin || x > xmax)
                    {
                        continue;
                    }

                    double y = p.YValues[0];
                    if(double.IsInfinity(y) || double.IsNaN(y))
                    {
                        continue;
                    }
                    if(y > ymin)
                    {
                        ymin = y;
                    }
                    if(y < ymax)
                    {
                        ymax = y;
                    }
                }
            }

            // No usable point was found, so a default span is set; the padding below turns it into
            // -11..11.
            if (ymax == double.MaxValue)
            {
                ymax = -10;
                ymin = 10;
            }

            // Pads each side by 5% of the span: y from -30 to 10 gives dist 2 and an axis from -32
            // to 12.
            double dist = (ymin - ymax) / 20;
            ymin += dist;
            ymax -= dist;
            // A single repeated value gives dist 0, and the axis becomes that value ±1.
            if (dist == 0)
            {
                if (ymax == ymin)
                {
                    ymax--;
                    ymin++;
                }
                else
                {
                    ymax = -1;
                    ymin = 1;
                }
            }
            // ymin holds the padded largest y, so it becomes the axis Maximum.
            ca.AxisY.Maximum = ymin;
            ca.AxisY.Minimum = ymax;
        }

        public static double phase180(double y)
        {
            // C#'s % keeps the sign of the dividend, so the remainder lies in (-360, 360) before
            // folding. 270 becomes -90, -270 becomes 90, and 540 becomes 180, which is kept; the
            // result is in -180..180.
            y = y % 360;
            if (y > 180)
            {
                y = -180 + (y - 180);
            }
            else if (y < -180)
            {
                y = 180 - (-180 - y);
            }
            return y;
        }
        public static void draw_step_phase180(Series series, List<double[]> list, bool is_column3 = false)
        {
            if (list.Count == 0)
            {
                return;
            }
            // Clearing Tag keeps grid_line_enable from treating this series as a grid line. New
            // points are added after any already in the series.
            series.Tag = null;
            int step = 1;
            // Lists over 500 points are thinned as they are drawn; shorter lists draw every finite
            // point.
            bool is_many = list.Count > 500;
            for (int i = 0; i < list.Count; i += step)
            {
                double[] x_y = list[i];
                if (is_column3 && x_y.Length <= 2)
                {
                    throw new Exception("data format not 3 columns");
                }
                double x = x_y[0];
                double y = is_column3 ? x_y[2] : x_y[1];
                if (!double.IsInfinity(x) && !double.IsNaN(x) && !double.IsInfinity(y) && !double.IsNaN(y))
                {
                    y = phase180(y);
                    // Points at x ≤ 0 are dropped because the X axis of charts built by newOne is
                    // logarithmic and cannot place them.
                    if (x <= 0)
                    {
                        continue;
                    }
                    if (is_many)
                    {
                        // The stride grows with frequency: below 3000 Hz it is 1, at 5000 Hz it is
                        // 4, at 20000 Hz it is 19. It is recomputed only after a point is drawn.
                        step = (int)(x / 1000) - 1;
                        if (step < 1)
                        {
                            step = 1;
                        }
                    }
                    series.Points.Add(new DataPoint(x, y));
                }
            }
        }


        /// <summary>
        /// Same thinning and filtering as draw_step_phase180, but y is drawn as given without phase
        /// wrapping, and the series Tag is left alone.
        /// </summary>
        public static void draw(Series series, List<double[]> list, bool is_column3=false)
        {
            if (list.Count == 0)
            {
                return;
            }
            int step = 1;
            bool is_many = list.Count > 500;
            for (int i = 0; i < list.Count; i += step)
            {
                double[] x_y = list[i];
                if (is_column3 && x_y.Length <= 2)
                {
                    throw new Exception("data format not 3 columns");
                }
                double x = x_y[0];
                double y = is_column3 ? x_y[2] : x_y[1];
                if (!double.IsInfinity(x) && !double.IsNaN(x) && !double.IsInfinity(y) && !double.IsNaN(y))
                {
                    if (x > 0)
                    {
                        if (is_many)
                        {
                            step = (int)(x / 1000) - 1;
                            if(step < 1)
                            {
                                step = 1;
                            }
                        }
                        series.Points.Add(new DataPoint(x, y));
                    }
                }
            }
        }

        public static void grid_line_enable(Chart c, bool is_enable)
        {
            foreach (Series s in c.Series)
            {
                // Toggles only series whose Tag was set to "grid_line" by grid_line_x.
                if (s.Tag != null && s.Tag.ToString().Equals("grid_line"))
                {
                    s.Enabled = is_enable;
                }
            }
        }

        public static List<Series> grid_line_x(ChartArea ca, Chart c = null)
        {
            // One gray vertical line per value from 20 Hz to 90 kHz; the values 100, 1000 and
            // 10000 are not in this list.
            double[] xx = { 20, 30, 40, 50, 60, 70, 80, 90, 200, 300, 400, 500, 600, 700, 800, 900, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000,
            20000,30000, 40000, 50000, 60000, 70000, 80000, 90000};
            List<Series> re = new List<Series>();
            foreach (double x in xx)
            {
                // Each name combines the frequency and the area name, so the grids of two areas
                // have different names.
                Series s = new Series(x.ToString() + "_" + ca.Name);
                s.Tag = "grid_line";
                // The two points span y from -1e6 to 1e6, far beyond any normal axis range, so
                // each line crosses the whole visible height.
                s.Points.Add(new DataPoint(x, -1000000));
                s.Points.Add(new DataPoint(x, 1000000));
                s.ChartType = SeriesChartType.Line;
                s.Color = Color.Gray;
                s.ChartArea = ca.Name;
                s.IsVisibleInLegend = false;
                re.Add(s);
                if (c != null)
                {
                    c.Series.Add(s);
                }
            }
            return re;
        }

        public static List<Series> grid_line_x(ChartArea ca, Series series)
        {
            // As in computeAxisY, ymax tracks the smallest and ymin the largest y, here over every
            // point of the series, regardless of X range or Enabled.
            double ymax = double.MaxValue, ymin = double.MinValue;
            foreach (DataPoint point in series.Points)
            {
                double y = point.YValues[0];
                if (y > ymin)
                {
                    ymin = y;
                }
                if (y < ymax)
                {
                    ymax = y;
                }
            }
            // Pads by 10% of the span on each side and rounds to one decimal: y from 0 to 20 gives
            // an axis from -2 to 22.
            double dist = (ymin - ymax) / 10;
            ymin += dist;
            ymax -= dist;
            ymin = Math.Round(ymin, 1);
            ymax = Math.Round(ymax, 1);
            // For an empty series, MinValue - MaxValue overflows to negative infinity, the limits
            // become infinite, and this fallback sets -1..1; a flat series also lands here.
            if (dist == 0 || double.IsInfinity(ymin) || double.IsInfinity(ymax))
            {
                ymax = -1;
                ymin = 1;
            }
            ca.AxisY.Maximum = ymin;
            ca.AxisY.Minimum = ymax;
            // The grid Series are returned but not added to any chart.
            return grid_line_x(ca);
        }

        public static void grid_line_x(Chart c, ChartArea ca, Series series, ChartArea ca2, Series series2)
        {
            List<Series> tmp = grid_line_x(ca, series);
            tmp.AddRange(grid_line_x(ca2, series2));
            // Clearing removes every series, old grid lines included, so repeated calls do not
            // pile up; the data series are added back before the grid lines.
            c.Series.Clear();
            c.Series.Add(series);
            c.Series.Add(series2);
            foreach (Series s in tmp)
            {
                c.Series.Add(s);
            }
        }
        public static void grid_line_x(Chart c, ChartArea ca, Series series)
        {
            List<Series> tmp = grid_line_x(ca, series);
            // Same as the two-area overload, for a single area and series.
            c.Series.Clear();
            c.Series.Add(series);
            foreach (Series s in tmp)
            {
                c.Series.Add(s);
            }
        }
        /// <summary>
        /// 用自定义标签的方式去标注 X轴
        /// </summary>
        /// <param name="ca"></param>
        public static void customer_label_x(ChartArea ca)
        {
            List<double> xx = new List<double>()
            {
                   10, 20, 30, 40, 50, 60, 70, 80, 100, 200, 300, 400, 500, 600, 700, 800, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000,
                  10000,20000,30000, 40000, 50000, 60000, 70000, 80000, 100000
            };
            // Auto-fit is turned off so the chart keeps the -60 degree angle and these custom
            // labels.
            ca.AxisX.IsLabelAutoFit = false;
            ca.AxisX.CustomLabels.Clear();
            ca.AxisX.LabelStyle.Angle = -60;
            for (int i = 0; i < xx.Count; i++)
            {
                CustomLabel cl = new CustomLabel();
                // Positions on a logarithmic axis are in powers of ten. FromPosition is
                // 2·log10(x), e.g. 6 for 1000 Hz, and with ToPosition left at 0 the label centres
                // on log10(x).
                cl.FromPosition = Math.Log10(xx[i]) * 2;
                cl.Text = xx[i].ToString();
                ca.AxisX.CustomLabels.Add(cl);
            }
        }

        public static void test_label_axis_X(ChartArea ca)
        {
            // Turns auto-fit back on and clears the custom labels, undoing customer_label_x.
            ca.AxisX.IsLabelAutoFit = true;
            ca.AxisX.CustomLabels.Clear();
            ca.AxisX.Interval = 0.25;
            ca.AxisX.LabelStyle.Angle = -90;
            ca.AxisX.LabelStyle.Format = "#0";
        }

        public static Chart newOne()
        {
            // Builds a docked chart with one black area named "ChartArea1" and one series bound to
            // it by that name.
            Chart chart0 = new Chart();
            ChartArea chartArea0 = new ChartArea();
            Series series0 = new Series();
            chart0.BorderlineColor = Color.Gray;
            chart0.BorderlineDashStyle = ChartDashStyle.Solid;
            chart0.ChartAreas.Add(chartArea0);
            chart0.Dock = System.Windows.Forms.DockStyle.Fill;
            chart0.Location = new Point(3, 2);
            chart0.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            chart0.Name = "chart0";
            chart0.Palette = ChartColorPalette.None;
            chart0.Series.Add(series0);
            chart0.Size = new Size(497, 196);
            chart0.TabIndex = 47;
            chart0.Text = "chart2";
            chartArea0.AxisX.MajorGrid.LineColor = Color.Gray;
            chartArea0.AxisY.MajorGrid.LineColor = Color.Gray;
            chartArea0.AxisY.Title = "CH1";
            chartArea0.BackColor = Color.Black;
            chartArea0.Name = "ChartArea1";
            chartArea0.AxisX.Maximum = 100000;
            chartArea0.AxisX.Minimum = 10;
            chartArea0.AxisX.IsLogarithmic = true;
            // NaN limits leave the Y range automatic until code such as computeAxisY sets it.
            chartArea0.AxisY.Maximum = double.NaN;
            chartArea0.AxisY.Minimum = double.NaN;
            chartArea0.AxisY.IsStartedFromZero = false;
            // This string must match chartArea0.Name or the series has no area to draw in.
            series0.ChartArea = "ChartArea1";
            series0.ChartType = SeriesChartType.Spline;
            series0.Color = Color.Lime;
            series0.LegendText = "L-Channel";
            series0.MarkerStyle = MarkerStyle.None;
            series0.Name = "Series0";
            return chart0;
        }

        /// <summary>
        /// A field-based record of one frequency point, the typed counterpart of a { freq, mag,
        /// phase } row.
        /// </summary>
        public class FreqMagPhase
        {
            public double freq;
            public double mag;
            public double phase;
        }


        private static LogBinMsg _log = LogBinMsg.getLog();
    }
}
