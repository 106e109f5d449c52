/*
 * Reduces a frequency response, given as [frequency, gain] pairs, to one level stored in
 * AreaCenter. Only points from 30 Hz to 14 kHz are used, on a log10 frequency axis. The
 * constructor runs method2, which sums the area under the curve with rectangles and divides by the
 * log-frequency span, giving a log-weighted mean gain. method1 instead resamples the curve at even
 * log steps and searches offsets around the gain midpoint for the level where getDelta finds the
 * area above and below in balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace WeldaRex.eq_tuning.filter
{
    public class ComputeFreqResponseCenter
    {
        public double AreaCenter;

        public ComputeFreqResponseCenter(List<double[]> resp_val)
        {
            method2(resp_val);

            
        }
        private void method2(List<double[]> resp_val)
        {
            DateTime timeStart = DateTime.Now;

            double pt1Y              =         0;
            double min_x            =   double.MaxValue;
            double max_x            =   double.MinValue;

            // Each segment adds (log10 f2 - log10 f1) * gain at its left point. For example,
            // (100,2), (1000,4), (10000,0) gives 1*2 + 1*4 = 6 over a span of 4 - 2 = 2, so
            // AreaCenter = 3.
            for (int i = 0; i < resp_val.Count - 1; i++)
            {
                double[] point_1 = resp_val[i];
                double[] point_2 = resp_val[i + 1];

                // Only the segment's start frequency is range-checked, so the last kept segment
                // may end above 14000 Hz.
                if (point_1[0] <= 0 || point_2[0] <= 0 || point_1[0] < 30 || point_1[0] > 14000)
                    continue;

                double x1 = Math.Log10(point_1[0]);
                double x2 = Math.Log10(point_2[0]);

                // min_x and max_x are taken from segment endpoints, so the span equals the covered
                // range when frequencies ascend.
                if (x1 < min_x) min_x = x1;
                if (x2 > max_x) max_x = x2;
                
                double h = x2 - x1;
                pt1Y = pt1Y + h * point_1[1];

            }

            AreaCenter = pt1Y / (max_x - min_x);

            Console.WriteLine("AreaCenter_method2=" + AreaCenter.ToString() + ", time=" + DateTime.Now.Subtract(timeStart).TotalMilliseconds.ToString() );
        }

        private void method1(List<double[]> resp_val)
        {
            DateTime timeStart = DateTime.Now;

            double max_gain = double.MinValue;
            double min_gain = double.MaxValue;

            List<double[]> source = new List<double[]>();

            foreach (var resp in resp_val)
            {
                double x = resp[0];

                if (x <= 0 || x < 30 || x > 14000)
                    continue;

                double y = resp[1];

                double[] point = new double[2];
                point[0] = Math.Log10(x);
                point[1] = y;
                source.Add(point);

                if (y > max_gain) max_gain = y;
                if (y < min_gain) min_gain = y;

            }

            double min_x = source[0][0];
            double max_x = source[source.Count - 1][0];
            double range_x = max_x - min_x;
            Console.WriteLine("min_x=" + min_x.ToString());
            Console.WriteLine("max_x=" + max_x.ToString());
            Console.WriteLine("range_x=" + range_x.ToString());

            // This gives 1024 equal log steps; the inclusive loop below yields about 1025 samples.
            double step_x = range_x / 1024;

            Console.WriteLine("step_x=" + step_x.ToString());

            Console.WriteLine("max_gain=" + max_gain.ToString());
            Console.WriteLine("min_gain=" + min_gain.ToString());

            List<double> processed_response = new List<double>();

            List<string> output = new List<string>();
            //插值得到均分的1024个点的数据
            int ifk = 0;
            for (double f = min_x; f <= max_x; f += step_x)
            {
                double gain = WeldaRex.anc_tuning_2020.ChartUtil.interpolation(source, f,ref ifk);
                processed_response.Add(gain);

                output.Add(f.ToString() + "," + gain.ToString());
            }

            Console.WriteLine(processed_response.Count);

            // Writes each log-frequency,gain pair as one CSV line, overwriting any existing file
            // at that path.
            System.IO.File.WriteAllLines("d:\\aaa.csv", output);

            //compute center
            double gain_center = (max_gain - min_gain) / 2 + min_gain;
            Console.WriteLine("gain_center=" + gain_center.ToString());

            List<double> offset = new List<double>();
            // The candidate offsets are 0, then -0.1, +0.1, -0.2, +0.2 and so on up to about ±3. o
            // accumulates 0.1 in floating point, so only the first pass is exactly 0. The midpoint
            // they are added to works like this: gains from -4 to 6 give a centre of 1.
            for (double o = 0; o < 3; o += 0.1)
            {
                if (o == 0)
                    offset.Add(0);
                else
                {
                    offset.Add(-o);
                    offset.Add(o);
                }
            }


            double min_delta = double.MaxValue;
            double target = gain_center;

            foreach (var o in offset)
            {
                double delta = getDelta(processed_response, gain_center + o);

                // The strict < keeps the first best candidate on ties, so smaller offsets win and
                // the negative side wins over the positive.
                if (delta < min_delta)
                {
                    min_delta = delta;
                    target = gain_center + o;
                }
            }

            Console.WriteLine("target=" + target.ToString() + ",min_delta=" + min_delta.ToString() );

            AreaCenter = target;

            Console.WriteLine("AreaCenter_method1=" + AreaCenter.ToString() + ", time=" + DateTime.Now.Subtract(timeStart).TotalMilliseconds.ToString());
        }


        /// <summary>
        /// Returns the absolute difference between the total distance of gains above center and the
        /// total below; points equal to center add nothing. For example, gains 0 and 4 with center
        /// 2 give |2 - 2| = 0.
        /// </summary>
        private double getDelta(List<double> list_gain, double center)
        {
            double delta_all_above_center = 0;
            double delta_all_below_center = 0;

            foreach (var gain in list_gain)
            {
                if (gain > center)
                {
                    delta_all_above_center += gain -  center;
                }
                else if (gain < center)
                {
                    delta_all_below_center += center - gain;
                }
            }

            return Math.Abs(delta_all_above_center - delta_all_below_center);
        }

        /// <summary>
        /// Computes a dot product over arrayA's length; the length check is a Debug.Assert, so only
        /// debug builds stop on a mismatch.
        /// </summary>
        private float SumProduct(float[] arrayA, float[] arrayB)
        {
            Debug.Assert(arrayA.Length == arrayB.Length); //断言  

            float ret = 0.0f;
            for (int i = 0; i < arrayA.Count(); ++i)
            {
                ret += arrayA[i] * arrayB[i];
            }
            return ret;
        }
    }
}
