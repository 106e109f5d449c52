/*
 * Reduces a curve of points, each holding a frequency at [0] and a level at [1], to one reference
 * level kept in _RefError. The constructor calls InvocationVisitorResolver.PopFilter, zeroes
 * _RefError and runs SetupDecorator, which takes the mean level over log10 frequency between 30
 * and 14000 by summing rectangle areas. AddDecorator reaches a reference another way: it resamples
 * the band onto 1024 log steps through DescriptorRoleAuth.PatchTag, then picks the level near the
 * min/max midpoint whose areas above and below the curve balance best, as scored by FillDecorator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

namespace LantaDex.Adapter
{
    public class ClientErrorAdapter
    {
        /// <summary>
        /// Result of the last run: the area-weighted mean level from SetupDecorator or the
        /// balancing level from AddDecorator; zero until one of them finishes.
        /// </summary>
        public double _RefError;

        public ClientErrorAdapter(List<double[]> spec)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _RefError = 0;
            SetupDecorator(spec);
        }

        private void SetupDecorator(List<double[]> init)
        {
            DateTime time = DateTime.Now;

            double area = 0;      // area total
            // x values must be increasingly sorted
            double minX = double.MaxValue;       // x0
            double maxX = double.MinValue;       // xn

            // Each segment from a point to the next adds its width in log10 frequency times the
            // left point's level. A segment is skipped when either frequency is not positive or
            // the left one lies outside 30..14000; the right end is not range-checked, so the last
            // kept segment may end above 14000. Example: (100,2),(1000,4),(10000,6) gives area
            // 2+4=6 over width 2, so _RefError is 3.
            for (int index = 0; index < init.Count - 1; index++)
            {
                double[] point = init[index];           //  x
                double[] next = init[index + 1];        // next x
                if (point[0] <= 0)     // because we want to use logarithmic x axis
                    continue;
                if (next[0] <= 0)     // because we want to use logarithmic x axis
                    continue;
                if (point[0] < 30)
                    continue; 
                if (point[0] > 14000)
                    continue;
                
                
                double x = Math.Log10(point[0]);       // x
                double nextX = Math.Log10(next[0]);    // next x

                if (x < minX)
                    minX = x;

                if (nextX > maxX)
                    maxX = nextX;

                double dx = nextX - x; // dx
                area += dx * point[1]; // adds A
            }

            _RefError = area / (maxX - minX);   // area/total width
            Console.WriteLine(
                "PartialResult" + _RefError
                 +"_time"+ DateTime.Now.Subtract(time).TotalMilliseconds);
        }

        private void AddDecorator(List<double[]> v)
        {
            DateTime time = DateTime.Now;

            double rcol = double.MinValue;       // max level
            // x values must be increasingly sorted
            double last = double.MaxValue;       // min level
            List<double[]> col2 = new List<double[]>();

            foreach (double[] reg in v)
            {
                double frequency = reg[0];           //  x
                if (frequency <= 0)     // because we want to use logarithmic x axis
                    continue;
                if (frequency < 30)
                    continue;
                if (frequency > 14000)
                    continue;

                double level = reg[1];
                col2.Add(new double[] { Math.Log10(frequency), level });

                if (level > rcol)
                    rcol = level;

                if (level < last)
                    last = level;
            }

            // Points at non-positive frequency or outside 30..14000 are dropped, so if none remain
            // col2 is empty and this index throws.
            double el = col2[0][0];
            double not = col2[col2.Count - 1][0];
            double app = not - el; // dx

            Console.WriteLine("fMin:" + el);
            Console.WriteLine("fMax:" + not);
            Console.WriteLine("fRange:" + app);

            // The log range is split into 1024 steps; with 30 and 14000 at the ends that is about
            // 2.67/1024, roughly 0.0026 each. The loop runs while position <= not, so
            // floating-point accumulation can yield 1024 or 1025 samples.
            double widht = app / 1024;
            Console.WriteLine("step:" + widht);
            Console.WriteLine("maxSPL:" + rcol);
            Console.WriteLine("istanceSPL:" + last);

            double ho = ho = rcol;
            double lo = lo = last;

            var x = new List<double>();
            var ident = new List<string>();
            int timeout = 0;

            for (double position = el; position <= not; position += widht)
            {
                double level = LantaDex.Authentication.DescriptorRoleAuth.PatchTag(col2, position, ref timeout);
                x.Add(level);
                ident.Add(position.ToString() + ":" + level.ToString());
            }
            Console.WriteLine(x.Count);
            System.IO.File.WriteAllLines("reforence_mess.csv", ident);

            // Midpoint between the highest and lowest level, e.g. max 10 and min 2 give 6; the
            // search below starts here.
            double field = ((ho - lo) / 2 + lo);
            Console.WriteLine("avgie_mess" + field);

            var mts = new List<double>();
            // Offsets 0, -0.1, +0.1 and so on up to about ±2.9; the zero test matches only the
            // first pass.
            for (double range_Nl = 0; range_Nl < 3; range_Nl += 0.1)
            {
                if (range_Nl == 0)
                {
                    mts.Add(0);
                }
                else
                {
                    mts.Add(-range_Nl);
                    mts.Add(range_Nl);
                }
            }

            double range = Double.MaxValue;
            double range2 = field;
            // Keeps the lowest score; the strict < makes ties keep the earlier candidate, so the
            // zero offset wins over an equal later one.
            foreach (double offset in mts)
            {
                double tes = FillDecorator(x, field + offset);
                if (tes < range)
                {
                    range = tes;
                    range2 = field + offset;
                }
            }
            Console.WriteLine("reference:" + range2 + " AD:" + range);

            _RefError = range2;
            Console.WriteLine("fResult" + _RefError
                 + "_time" + DateTime.Now.Subtract(time).TotalMilliseconds);
            
        }


        /// <summary>
        /// Sums how far values lie above and below cust and returns the absolute difference; values
        /// equal to cust add nothing. Example: values 1 and 5 with cust 2 give |3 - 1| = 2.
        /// </summary>
        private double FillDecorator(List<double> ident, double cust)
        {
            double above = 0;      // area above
            double below = 0;      // area below
            foreach (double value in ident)
            {
                if (value > cust)
                    above += value - cust;
                else if (value < cust)
                    below += cust - value;
            }
            return Math.Abs(above - below);
        }

        /// <summary>
        /// Sum of pairwise products over param's length; col must be at least as long or indexing
        /// throws.
        /// </summary>
        private float RevertDecorator(float[] param, float[] col)
        {
            float sum = 0;
            for (int index = 0; index < Enumerable.Count(param); index++)
            {
                sum += param[index] * col[index];
            }
            return sum;
        }
    }
}
