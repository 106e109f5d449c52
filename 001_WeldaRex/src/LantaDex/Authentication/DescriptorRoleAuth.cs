using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using MySql.Data;
using MySql.Data.MySqlClient;
using ExcelDataReader;
using NAudio.Wave;
using System.IO;
using NAudio.Dmo;

namespace LantaDex.Authentication
{
    /// <summary>
    /// A class containing various Antenna Calculation functions
    /// </summary>
    public class DescriptorRoleAuth
    {
        private static WeldaRex.Rules.HelperField _StatusConsumer;

        #region delay task
        /// <summary>
        /// converts (Frequency, Phase delay) points to (Frequency,System Phase) points
        /// Adds 180 degrees to each point
        /// </summary>
        /// <param name="i"></param>
        /// <returns>an array of frequency, system Phase pairs</returns>
        public static List<double[]> ConnectStatus(List<double[]> i)
        {
            List<double[]> contAdvisors  = new List<double[]>();
            foreach (double[] e in i)
            {
                // The result is not wrapped, so values can pass 180, and any third column is
                // dropped.
                double[] o = { e[0], e[1] + 180 };
                contAdvisors.Add(o);
                           }

            return contAdvisors;
        }

        /// <summary>
        /// Sets the Y-Axis Maximum and Minimum values To Fit the current series points
        /// </summary>
        /// <param name="param">The chartArea to resize</param>
        public static void ComputeStatus(ChartArea param)
        {
            // Reads the axis Maximum and Minimum as they are, so both must already be numbers. NaN
            // (automatic) limits give NaN here.
            double length = param.AxisY.Maximum - param.AxisY.Minimum;
            if (length>100) param.AxisY.Interval = 20; else
            if (length > 50) param.AxisY.Interval = 10; else
            if (length > 18) param.AxisY.Interval = 5; else
            if (length > 12) param.AxisY.Interval = 2; else
            if (length > 6) param.AxisY.Interval = 1;
                else {param.AxisY.Interval = 1; }

            // Rounds the limits outward to the chosen interval. Example: -12.3..24.7 has a span of
            // 37, so the interval is 5 and the limits become -15..25.
            param.AxisY.Maximum = FindStatus(param.AxisY.Maximum, param.AxisY.Interval);
            param.AxisY.Minimum = RegisterStatus(param.AxisY.Minimum, param.AxisY.Interval);
        }

        public static double FindStatus(double last, double vis)
        {
            // Rounds up to a multiple of vis, so 24.7 with 5 gives 25. A zero vis gives a
            // non-finite result.
            return Math.Ceiling(last / vis) * vis;
        }

        public static double RegisterStatus(double value, double reg)
        {
            // Rounds down to a multiple of reg, so -12.3 with 5 gives -15.
            return Math.Floor(value / reg) * reg;
        }


        public static List<double[]> PrintStatus(List<double[]> task, int vis, int min_util)
        {
            List<double[]> returnedItems = new List<double[]>();
            foreach (double[] e in task)
            {
                double f = e[0];
                double p = e[1];

                // Adds a phase that grows linearly with frequency: (vis - 1)·360·f / min_util
                // degrees. Example: vis 2, min_util 1000 and f 500 add 180. A vis of 1 leaves the
                // phase unchanged, and a min_util of 0 gives an infinity.
                double p2 = p + (vis - 1) * 360 * f / min_util;
                returnedItems.Add(new double[] { f, p2 });
            }

            return returnedItems;
        }

        public static List<double[]> SetupStatus(List<double[]> last, List<double[]> caller)
        {
            List<double[]> returnedItems = new List<double[]>();
            List<List<double[]>> dobj = VerifyTag(last, caller);
            // VerifyTag returns caller's points first and last's interpolated values second. The
            // sum does not depend on the order, so each output point is last + caller at caller's
            // frequencies within the common range.
            List<double[]> pSp = dobj[0];
            List<double[]> pC = dobj[1];
            for (int i = 0; i < pSp.Count; i++)
            {
                double f = pSp[i][0];
                double p_sys = pSp[i][1];
                double p_cable = pC[i][1];
                returnedItems.Add(new double[] { f, p_sys + p_cable });
            }
            return returnedItems;
        }

        public static List<double[]> AddStatus(List<double[]> instance, List<double[]> caller)
        {
            // The counts must match before either list is resampled. The loop then stops at the
            // shorter list, and each output point holds frequency, system phase and cable phase.
            if (instance.Count != caller.Count) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195716));
            List<double[]> returnedItems = new List<double[]>();
            try
            {
                // The number of Cable delays may not be the same as number of Sys Phase delays, 
                // So Normalise caller
                List<List<double[]>> norm = VerifyTag(caller, instance);
                instance = norm[0];
                caller = norm[1];
                // Merge the 2
                for (int i = 0; i < instance.Count && i < caller.Count; i++)
                {
                    double f = instance[i][0];
                    double p_sys = instance[i][1];
                    double p_cable = caller[i][1];

                    returnedItems.Add(new double[3] { f, p_sys, p_cable });
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnedItems;
        }

        public static void FillStatus(List<double[]> item, List<double[]> cont, List<double[]> tag)
        {
            // Both output lists are cleared and refilled from the triples, so item must hold at
            // least three values per point.
            cont.Clear();
            tag.Clear();
            foreach (double[] c in item)
            {
                cont.Add(new double[] { c[0], c[1] });
                tag.Add(new double[] { c[0], c[2] });
            }
        }

        public static bool RevertStatus(List<double[]> v)
        {
            foreach (double[] c in v)
            {
                // A null entry or any point without a third value fails the check. An empty list
                // passes.
                if (c == null || c.Length < 3) return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieves all the data points in the given lines
        /// Deliniated with spaces/ tabs / commas / semi colons
        /// This could be anything, like:
        /// x	s21dB	s21Phase
        /// 1.2	-1.234	432
        /// Converts the first 2 values of each line into Frequency Hz, Value pairs,
        /// and adds the third value when present.
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public static List<double[]> CancelTag(string[] spec)
        {
            List<double[]> i = new List<double[]>();
            foreach(string o in spec)
            {
                if(o.Trim().Length == 0) 
                {
                    continue;
                }

                string[] s = WeldaRex.Services.PrototypeObserverService.StartSerializer(o);
                if (s.Length < 2)
                {
                    continue;
                }

                try
                {
                    double x = Convert.ToDouble(s[0].Trim());
                    double v = Convert.ToDouble(s[1].Trim());
                    if (s.Length >= 3)
                    {
                        double y = Convert.ToDouble(s[2].Trim());
                        i.Add(new double[] { x, v, y });
                    }
                    else
                    {
                        i.Add(new double[] { x, v });
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return i;
        }

        /// <summary>
        /// Adds the cable phase to the phase at each common frequency point
        /// </summary>
        /// <param name="v">Phase as a function of frequency</param>
        /// <param name="col">Cable phase as a function of frequency</param>
        /// <returns>Total phase as a function of frequency</returns>
        public static List<double[]> SetTag(List<double[]> v, List<double[]> col)
        {
            List<List<double[]>> temp = VerifyTag(v, col);
            List<double[]> returnedPoints = new List<double[]>();
            // temp[0] is col's own points and temp[1] is v interpolated onto them. Because the sum
            // is symmetric, the result is v + col at col's frequencies.
            v = temp[0]; col = temp[1];

            for (int f = 0; f < v.Count; f++)
            {
                double _Frequency = v[f][0];

                // cable phase as a function of X* Frequency.
                double pCable = col[f][1];
                // total phase as a function of Frequency
                returnedPoints.Add(new double[] { _Frequency, v[f][1] + pCable });
            }

            return returnedPoints;
        }

        /// <summary>
        /// Combines two magnitude/phase responses into resulting dB and phase series
        /// </summary>
        /// <param name="task">data points with frequency and dB values</param>
        /// <param name="attr">data points with frequency and dB values</param>
        /// <param name="dic">data points with frequency and phase values</param>
        /// <param name="param2">data points with frequency and phase values</param>
        /// <param name="cont3">set when a resulting phase is outside +/-175 degrees</param>
        /// <returns>the dB series and the phase series</returns>
        public static List<List<double[]>> PrepareTag(List<double[]> task, List<double[]> attr, List<double[]> dic, List<double[]> param2, ref bool cont3)
        {
            // Result [0] is the points of attr and [1] is task interpolated onto them, which is
            // why attr takes element 0. The loop runs over attr.Count, so the phase pair must
            // share at least as many common points as the dB pair.
            List<List<double[]>> s13 = VerifyTag(task, attr);
            attr = s13[0];
            task = s13[1];

            s13 = VerifyTag(dic, param2);
            param2 = s13[0];
            dic = s13[1];

            param2 = SortTag(param2);
            dic = SortTag(dic);

            List<double[]> retDB = new List<double[]>();
            List<double[]> retPhase = new List<double[]>();
            // Cleared first, then set if any point in any band exceeds 175 degrees. All three
            // bands test the same limit.
            cont3 = false;
            for (int i = 0; i < attr.Count; i++)
            {
                double f = task[i][0];
                double dB_s1 = task[i][1];
                double dB_s2 = attr[i][1];
                double pDeg_s1 = dic[i][1];
                double pDeg_s2 = param2[i][1];

                // convert dB to linear magnitudes
                double s1 = Math.Pow(10, dB_s1 / 20); //original match mag
                double s2 = Math.Pow(10, dB_s2 / 20); // actual mag


                // convert phase to rad
                double p1 = pDeg_s1 / 180 * Math.PI;
                double p2 = pDeg_s2 / 180 * Math.PI;

                // v = 1 + s1·s2·e^(j(p1+p2)). The dB result is -20·log10|v| and the phase is
                // -arg(v). Example: both at -20 dB (0.1) with zero phase give v = 1.01 and about
                // -0.086 dB.
                double vx = 1 + s1 * s2 * Math.Cos(p1 + p2);
                double vy = s1 * s2 * Math.Sin(p1 + p2);


                // Return Frequecy, dB and converted Frequency, Phase
                double db = -10 * Math.Log10((vx * vx) + (vy * vy));
                retDB.Add(new double[]{f, db});


                double ph = -1 * Math.Atan2(vy, vx) / Math.PI * 180;
                retPhase.Add(new double[]{f, ph});

                if (f < 100)
                {  // 10MHz..100Mhz: 30deg, highest accuracy:
                    if (Math.Abs(ph) > 175)
                    {
                        cont3 = true;
                        // Phase is out of instruments accepted range.
                    }
                }
                else
                    if (f < 1000)
                    { //100M..1GHz: 15deg, high accuracy
                        if (Math.Abs(ph) > 175)
                        {
                            cont3 = true;
                            // Phase is out of instruments accepted range.
                        }
                    }
                    else
                    {                         //1GHz and above :7.5deg, normal accuracy	
                        if (Math.Abs(ph) > 175)
                        {
                            cont3 = true;
                            // Phase is out of instruments accepted range.
                        }
                    }
            }

            List<List<double[]>> ret = new List<List<double[]>>();
            ret.Add(retDB);
            ret.Add(retPhase);
            return ret;
        }

        /// <summary>
        /// Wraps the values of a data series into the range -180..180 degrees
        /// </summary>
        /// <param name="item">Points to wrap</param>
        /// <returns>points with wrapped values</returns>
        public static List<double[]> SortTag(List<double[]> item)
        {
            // An empty input is returned as the same list. Otherwise a new list holds only
            // frequency and wrapped value, and any third column is dropped.
            if (item.Count == 0) return item;
            else
            {
                List<double[]> returnedPoints = new List<double[]>();
                foreach (double[] v in item)
                {
                    double f = v[0];
                    double value = v[1];

                    value = LoginTag(value);

                    returnedPoints.Add(new double[] { f, value });
                }
                return returnedPoints;
            }
        }

        /// <summary>
        /// Removes the cable from a measured response.
        /// Magnitudes are converted from dB and phases from degrees to radians.
        /// </summary>
        /// <param name="first">S21 dB of the response</param>
        /// <param name="cust">dB losses of the cable</param>
        /// <param name="c">Phase of the cable</param>
        /// <param name="caller2">Phase of the response</param>
        /// <returns>frequency and resulting dB pairs</returns>
        public static List<double[]> WriteTag(List<double[]> first, List<double[]> cust, List<double[]> c, List<double[]> caller2)
        {
            //We make sure that the vectors are the same size
            List<List<double[]>> dobj = VerifyTag(first, cust);
            // dobj[0] is the cable points and dobj[1] is the response interpolated onto them. The
            // loop counts over the cable points, so the phase pair must share at least as many
            // points.
            cust = dobj[0];
            first = dobj[1];
            dobj = VerifyTag(c, caller2);
            caller2 = dobj[0];
            c = dobj[1];

            // Wrap phases into -180..180
            caller2 = SortTag(caller2);
            c = SortTag(c);

            List<double[]> returnedResult = new List<double[]>();

            for (int i = 0; i < cust.Count; i++)
            {

                double _Frequency = first[i][0];

                double dbResp = first[i][1];   // dB   (response)
                double dbCable = cust[i][1]; // dB_1 (cable 1)

                double pCable = c[i][1];     // Phase_1 (cable 1)
                double pResp = caller2[i][1]; // Phase (response)

                double resp = Math.Pow(10, dbResp / 20);  // Pow(x,y) x+^(y+)
                double cable = Math.Pow(10, dbCable / 20);


                double pCableRad = pCable / 360 * 2 * Math.PI;
                double pRespRad = pResp / 360 * 2 * Math.PI;

                // V = resp - cable·e^(j·Δ), with its imaginary part's sign flipped, which does not
                // change |V|. The result is 20·log10(|V|/resp). Example: resp 0 dB, cable -20 dB
                // and Δ = 0 give V = 0.9 and about -0.92 dB. Equal magnitudes at Δ = 0 give
                // log10(0), which is negative infinity.
                double Vx = resp - cable * Math.Cos(pRespRad - pCableRad);
                double Vy = cable * Math.Sin(pRespRad - pCableRad);

                // 10*log(Vx^2+Vy^2) - response dB
                double p21 = (10 *
                              Math.Log10(Math.Pow(Vx, 2) + Math.Pow(Vy, 2))
                             ) - dbResp;

                returnedResult.Add(new double[] { _Frequency, p21 });
            }

            return returnedResult;
        }

        #region drawing code

        public static double CreateTag(Series res, double cust)
        {
            // We're going to interpolate between the point before and the point after
            // So we need at least 2 points :)
            for (int i = 1; i < res.Points.Count; i++)
            {
                DataPoint p1 = res.Points[i - 1];
                DataPoint p2 = res.Points[i];
                // As in PatchTag, the exact matches return before the range test, so two points
                // with equal X never divide by zero. Points must ascend in X. Fewer than two
                // points, or a value outside the series, give NaN. Example: (10, 1) and (20, 3) at
                // 15 give 2.
                if (cust == p1.XValue) return p1.YValues[0];
                if (cust == p2.XValue) return p2.YValues[0];
                if (cust >= p1.XValue && cust <= p2.XValue)
                {
                    return (p2.YValues[0] - p1.YValues[0]) * (cust - p1.XValue) / (p2.XValue - p1.XValue) + p1.YValues[0];
                }
            }

            return Double.NaN; // Not Found
        }

        public static double PatchTag(List<double[]> init, double token, ref int helper)
        {
            // helper is a resume index into init and is at least 1. The search only looks at
            // segments from helper on, so across calls that share it the tokens must not decrease,
            // or earlier segments are never searched and NaN is returned.
            if (helper < 1) helper = 1;

            int i = helper;
            while (i < init.Count)
            {
                double x1 = init[i - 1][0];
                double x2 = init[i][0];

                // The exact-match tests come before the range test, so a segment whose two x
                // values are equal returns here and never reaches the division.
                if (token == x1) return init[i - 1][1];
                if (token == x2) return init[i][1];

                if (token < x1)
                {
                    // nothing
                }
                else if (token > x2)
                {
                    // nothing
                }
                else
                {
                    double y1 = init[i - 1][1];
                    double y2 = init[i][1];

                    double y3 = (y2 - y1) * (token - x1) / (x2 - x1) + y1;

                    // Only an interpolated hit moves the resume index. Exact matches on a sample
                    // leave it where it was.
                    helper = i;
                    return y3;
                }

                i++;
            }

            return double.NaN;
        }

        /// <summary>
        /// Brings two series onto the same frequency points within their common range
        /// </summary>
        /// <param name="param">series interpolated onto the points of reg</param>
        /// <param name="reg">series whose points are used</param>
        /// <returns>the points of reg and the matching interpolated points of param</returns>
        public static List<List<double[]>> VerifyTag(List<double[]> param, List<double[]> reg)
        {

            // Keeps the x values of reg and interpolates param onto them, clipped to the range
            // both series cover. Both lists must be non-empty and sorted by ascending x. Result
            // [0] holds reg's own points and result [1] holds param's interpolated values. A first
            // reg point at frequency 0 is not used as the lower bound when more points follow.
            double minT = reg[0][0], maxT = (reg[reg.Count - 1][0]);
            if (minT == 0 && reg.Count > 1) minT = reg[1][0];
            int helper = 1;

            List<double[]> newList = new List<double[]>();
            newList.AddRange(reg);


            // Append items to the beginning and the end, for long lines
            if (minT < param[0][0])
            {
                minT = param[0][0];
                helper = 1;
                double dbinter = PatchTag(reg, minT, ref helper);
                if (!Double.IsNaN(dbinter))
                {
                    newList.Insert(0, new double[] { minT, dbinter });
                }
            }
            if (maxT > param[param.Count - 1][0])
            {
                maxT = param[param.Count - 1][0];
                helper = 1;
                double dbinter = PatchTag(reg, maxT, ref helper);
                if (!Double.IsNaN(dbinter))
                {
                    newList.Add(new double[] { maxT, dbinter });
                }
            }

            List<double[]> reg2 = new List<double[]>();
            List<double[]> full2 = new List<double[]>();

            // Collect the points within bounds.
            helper = 1;
            for (int i = 0; i < newList.Count; i++)
            {
                double x = newList[i][0]; // x-axis values for both series;

                // Dont waste time processing impossible frequencies
                if (x < minT) continue;
                if (x > maxT) continue;

                double y = PatchTag(param, x, ref helper); // Interpolate-y val for full width

                if (Double.IsNaN(y)) continue;

                reg2.Add(new double[] { x, newList[i][1] });
                full2.Add(new double[] { x, y });

            }

            List<List<double[]>> ret = new List<List<double[]>>();

            ret.Add(reg2);
            ret.Add(full2);

            return ret;
        }

        public static string CustomizeTag(List<double[]> key)
        {
            StringBuilder b = new StringBuilder();


            foreach (double[] f in key)
            {
                // Writes one line per point, with only the first two columns, formatted with the
                // current culture.
                b.Append(f[0].ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + f[1].ToString()).Append(Environment.NewLine);
            }
            return b.ToString();
        }

        public static void PopTag(string i, List<double[]> counter)
        {
            List<string> strs = new List<string>();
            foreach (double[] f in counter)
            {
                strs.Add(f[0].ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + f[1].ToString());
            }
            // Overwrites any existing file at path i.
            File.WriteAllLines(i, strs.ToArray());
        }

        public static void DeleteTag(Series[] reference, ChartArea cust)
        {


            // Ensure Y axis has enough space.
            // Set y limits to the data range plus a padding of a twentieth of it
            double miny = Double.MaxValue;
            double maxy = Double.MinValue;

            double minx = cust.AxisX.Minimum;
            double maxx = cust.AxisX.Maximum;

            // Only enabled series count, and only points inside the current X limits. If those
            // limits are NaN, neither comparison is true and every point counts.
            foreach (Series series in reference)
            {
                if (!series.Enabled) continue; // Not active on chart
                foreach (DataPoint p in series.Points)
                {
                    double f = p.XValue;
                    if (f < minx) continue;
                    if (f > maxx) continue;
                    double nextY = p.YValues[0];
                    if (Double.IsInfinity(nextY) || Double.IsNaN(nextY)) continue; // not magical
                    if (nextY > maxy) maxy = nextY;
                    if (nextY < miny) miny = nextY;
                }
            }


            // No finite point was found. The fallback -10..10 is still padded below, which gives
            // -11..11.
            if (miny == Double.MaxValue)
            {
                miny = -10;
                maxy = 10;
            }

            double pad;

            // The pad is a twentieth of the span, so 0..100 becomes -5..105. A flat series gives
            // zero pad and is widened by 1 on each side.
            pad = (maxy - miny) / 20;
            maxy += pad;
            miny -= pad;
            if (pad == 0)
            {
                if (miny == maxy)
                {
                    miny -= 1;
                    maxy += 1;
                }
                else
                {
                    miny = -1;
                    maxy = 1;
                }
            }

            cust.AxisY.Maximum = maxy;

            cust.AxisY.Minimum = miny;
        }

        public static void AwakeTag(Series i, List<double[]> counter, bool excludecomp = false)
        {
            if (counter.Count == 0) return;
            // A null Tag keeps this series out of MapTag's grid-line toggling.
            i.Tag = null;

            int skip = 1;
            bool largeSet = counter.Count > 500;

            for (int v = 0; v < counter.Count; v += skip)
            {
                double[] point = counter[v];
                if (excludecomp && point.Length <= 2)
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195792));
                }
                double x = point[0];
                double y = (excludecomp ? point[2] : point[1]);

                if (Double.IsInfinity(x) || Double.IsNaN(x) || Double.IsInfinity(y) || Double.IsNaN(y)) continue;

                y = LoginTag(y);

                // Optimise large flat series?
                if (x > 0)
                {
                    if (largeSet)
                    {
                        // For sets over 500 points, the step to the next index grows with
                        // frequency: floor(x / 1000) - 1, but at least 1. Example: x = 5000 takes
                        // every fourth point after this one. A point skipped as non-finite keeps
                        // the previous step.
                        skip = ((int)(x / 1000)) - 1; if (skip < 1) skip = 1;
                    }
                    i.Points.AddXY(x, y);
                }
            }
        }

        public static double LoginTag(double key)
        {
            // C# % keeps the sign of the dividend, so key is now within -360..360. The steps below
            // bring it into -180..180 with both ends kept: 370 gives 10, 190 gives -170, -190
            // gives 170, and 540 gives 180.
            key %= 360;
            if (key > 180)
            {
                key = -180 + (key - 180);
            }
            else if (key < -180)
            {
                key = 180 - (-180 - key);
            }

            return key;
        }

        public static void ManageTag(Series task, List<double[]> selection, bool skipcomp = false)
        {
            if (selection.Count == 0) return;

            int skip = 1;
            bool largeSet = selection.Count > 500;

            for (int i = 0; i < selection.Count; i += skip)
            {
                double[] point = selection[i];
                if (skipcomp && point.Length <= 2)
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195792));
                }
                double x = point[0];
                double y = (skipcomp ? point[2] : point[1]);

                if (Double.IsInfinity(x) || Double.IsNaN(x) || Double.IsInfinity(y) || Double.IsNaN(y)) continue;

                // Optimise large flat series?
                if (x > 0)
                {
                    if (largeSet)
                    {
                        skip = ((int)(x / 1000)) - 1; if (skip < 1) skip = 1;
                    }
                    task.Points.AddXY(x, y);
                }
            }
        }
        public static void MapTag(Chart spec, bool injectresult)
        {
            // Only series whose Tag text equals the marker ForgotTag sets are shown or hidden.
            // Series with a null Tag, such as data from AwakeTag, are left alone.
            foreach (Series s in spec.Series)
            {
                if (s.Tag == null)
                {
                    continue;
                }
                else if (!s.Tag.ToString().Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195846)))
                {
                    continue;
                }

                s.Enabled = injectresult;
            }


        }

        public static List<Series> ForgotTag(ChartArea i, Chart b = null)
        {
            // Grey vertical lines at the log-scale frequency divisions
            double[] ticksA = { 20, 30, 40, 50, 60, 70, 80, 90,
                200, 300, 400, 500, 600, 700, 800, 900,
                2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000,
                20000, 30000, 40000, 50000, 60000, 70000, 80000, 90000 };
            List<Series> ret = new List<Series>();

            foreach (double tick in ticksA)
            {
                // The series name joins the tick and the area name, so the same tick in two areas
                // of one chart does not collide.
                Series newSeries = new Series(tick.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + i.Name)
                {
                    Tag = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195846)
                }; //The name must be unqiue

                // Each grid line is a two-point vertical line at one frequency that spans far past
                // any fitted Y range.
                newSeries.Points.AddXY(tick, -1000000);  // Must be less than minimum value on Y
                newSeries.Points.AddXY(tick, +1000000);  // Must be greater than max value on Y

                newSeries.ChartType = SeriesChartType.Line;  // put in a line
                newSeries.Color = System.Drawing.Color.Gray; // make it grey.
                newSeries.ChartArea = i.Name;
                newSeries.IsVisibleInLegend = false;
                ret.Add(newSeries);

                if (b != null) b.Series.Add(newSeries);
            }
            return ret;
        }

        /// <summary>
        /// Fits the Y axis of the chart area to the points of the series
        /// and returns the vertical grid line series for that area.
        /// </summary>
        /// <param name="ident"></param>
        /// <param name="pred"></param>
        public static List<Series> DisableTag(ChartArea ident, Series pred)
        {
            double miny = Double.MaxValue;
            double maxy = Double.MinValue;
            foreach (DataPoint p in pred.Points)
            {
                double val = p.YValues[0];
                if (val > maxy) maxy = val;
                if (val < miny) miny = val;
            }
            // The pad is a tenth of the span, rounded to one decimal, so 2..12 becomes 1..13. A
            // flat series, or an empty one, which leaves the start values and gives infinities,
            // falls back to -1..1.
            double delta = (maxy - miny) / 10;
            maxy += delta;

            miny -= delta;
            // Limited Significant a Figures
            maxy = Math.Round(maxy, 1);
            miny = Math.Round(miny, 1);
  
            if(delta == 0 ||Double.IsInfinity(maxy) ||Double.IsInfinity( miny))
            {
                miny = -1;
                maxy = 1;
            }
            ident.AxisY.Maximum = maxy;

            ident.AxisY.Minimum = miny;
            // The grid-line series come back without being added to any chart, and the caller adds
            // them.
            return ForgotTag(ident, null);
        }

        public static void GetTag(Chart item, ChartArea cont, Series field, ChartArea cont2, Series spec3)
        {
            // Plot Series
            List<Series> TicksOne = DisableTag(cont, field);
            TicksOne.AddRange(DisableTag(cont2, spec3));
            // Clearing removes every earlier series, old grid lines included, before the two data
            // series and both areas' grid lines are added back.
            item.Series.Clear();
            // Load up the chart with all these Series          
            item.Series.Add(field);
            item.Series.Add(spec3);
            foreach (Series ser in TicksOne) item.Series.Add(ser);
        }

        public static void IncludeTag(Chart config, ChartArea visitor, Series filter) {

            // Plot Series
            List<Series> Ticks = DisableTag(visitor, filter);
            // Same as GetTag for a chart with a single area.
            config.Series.Clear();
            // Load up the chart with all these Series          
            config.Series.Add(filter);
            foreach (Series ser in Ticks) config.Series.Add(ser);
        }

        public static void CloneTag(ChartArea spec)
        {
            // Plot Series
            List<double> Arfg = new List<double>() {10,20,30,40,50,60,70,80,100,
                200,300,400,500,600,700,800,1000,
                2000,3000,4000,5000,6000,7000,8000,10000,
                20000,30000,40000,50000,60000,70000,80000,100000};
            spec.AxisX.IsLabelAutoFit = false;
            spec.AxisX.CustomLabels.Clear();
            spec.AxisX.LabelStyle.Angle = -60;

            for (int i = 0; i < Arfg.Count; i++)
            {
                // Labels along the bottom
                CustomLabel lbl = new CustomLabel();
                // Positions are log10 of the value times two, so 100 is placed at 4 and 1000 at 6.
                lbl.FromPosition = Math.Log10(Arfg[i]) * 2;
                lbl.Text = Arfg[i].ToString();

                spec.AxisX.CustomLabels.Add(lbl);
            }

        }

        public static void ResolveTag(ChartArea _param)
        {
            // reset axis labels
            _param.AxisX.IsLabelAutoFit = true;
            // Undoes the custom labels, fixed fit and angle that CloneTag sets.
            _param.AxisX.CustomLabels.Clear(); // Custom labels may have been added, and cloned as axisX, reset to deffault.
            _param.AxisX.Interval = .25;
            _param.AxisX.LabelStyle.Angle = -90;
            _param.AxisX.LabelStyle.Format = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195868);
        }



        /// <summary>
        /// Creates a chart with one chart area on a logarithmic frequency axis and one series.
        /// </summary>
        public static Chart CollectTag()
        {
            Chart chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            // 
            // chart1
            // 
            chart1.BorderlineColor = System.Drawing.Color.Gray;
            chart1.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            chart1.ChartAreas.Add(chartArea1);
            chart1.Dock = System.Windows.Forms.DockStyle.Fill;
            chart1.Location = new System.Drawing.Point(3, 2);
            chart1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            chart1.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195876);
            chart1.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.None;
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(497, 196);
            chart1.TabIndex = 47;
            chart1.Text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195892);

            // 
            // chartArea1
            // 
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gray;

            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;
            chartArea1.AxisY.Title = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195908);
            chartArea1.BackColor = System.Drawing.Color.Black;
            chartArea1.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195918);
            // The 10..100000 log range matches the tick and label lists used by ForgotTag and
            // CloneTag. The NaN Y limits leave the Y range automatic.
            chartArea1.AxisX.Maximum = 100000;
            chartArea1.AxisX.Minimum = 10;
            chartArea1.AxisX.IsLogarithmic = true;
            chartArea1.AxisY.Maximum = Double.NaN;
            chartArea1.AxisY.Minimum = Double.NaN;
            chartArea1.AxisY.IsStartedFromZero = false;
            //
            // series1
            //
            series1.ChartArea = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195918);
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
            series1.Color = System.Drawing.Color.Lime;
            series1.LegendText = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195942);
            series1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            series1.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195964);

            return chart1;

        }

        public DescriptorRoleAuth()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }

        static DescriptorRoleAuth()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _StatusConsumer = WeldaRex.Rules.HelperField.CalculateError();
        }

        public class StatusConsumerListener
        {
            public double _IteratorParams;
            public double m_ProcessParams;
            public double _InfoParams;

            public StatusConsumerListener()
            {
                WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            }
        }

        #endregion
    };
    #endregion
}
