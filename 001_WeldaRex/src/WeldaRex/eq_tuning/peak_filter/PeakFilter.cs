/*
 * Precomputes, for each band of an equalizer setting, the two values a peaking biquad filter
 * needs: cos(w0) and alpha, stored at the band's own index. The constructor walks eqd.Items in
 * order and calls CreatPeakFilterTable for each band. It also builds DicNotEmptyIndex, which maps
 * a band's index to its position among the bands whose type is 0. getDefault builds a ten-band
 * setting at 44100 Hz, and test passes it to the constructor.
 */
using System;
using System.Collections.Generic;

namespace WeldaRex.eq_tuning.peak_filter
{
    public class PeakFilter
    {
        public const double EQ_PI = 3.1415926535897932384626433832795;
        public const double EQ_LN_2 = 0.69314718055994530941723212145818;
        public const double M_PI = 3.14159265358979323846;
        public double[] AlphaTable;
        public double[] CosTable;
        public int Count = 10;
        public Dictionary<int, int> DicNotEmptyIndex = new Dictionary<int, int>();

        public PeakFilter(WeldaRex.audio_tuning.EQ_Data eqd)
        {
            var count = eqd.Items.Count;
            AlphaTable = new double[count];
            CosTable = new double[count];
            var k = 0;
            for (var i = 0; i < count; i++)
            {
                // Any band that CreatPeakFilterTable rejects keeps 0 in both tables, because new
                // double arrays start zeroed.
                CreatPeakFilterTable(eqd.Items[i].freq, eqd.Items[i].Q,
                    eqd.sample_rate, AlphaTable, CosTable, i);
                // Only bands of type 0 get a dense index; for example, types 0,1,0 give {0:0,
                // 2:1}.
                if (eqd.Items[i].type == 0)
                {
                    DicNotEmptyIndex[i] = k;
                    k++;
                }
            }
            if (AlphaTable.Length != CosTable.Length)
            {
                throw new Exception("peak filter error");
            }
            Count = AlphaTable.Length;
        }

        public static void test()
        {
            PeakFilter pf = new PeakFilter(getDefault());
        }
        public static WeldaRex.audio_tuning.EQ_Data getDefault()
        {
            WeldaRex.audio_tuning.EQ_Data data = new WeldaRex.audio_tuning.EQ_Data();
            data.sample_rate = 44100;
            data.addItem(31, 0, 1.5f);
            data.addItem(62, 0, 1.5f);
            data.addItem(125, 0, 1.5f);
            data.addItem(250, 0, 1.5f);
            data.addItem(500, 0, 2);
            data.addItem(1000, 0, 3);
            data.addItem(2000, 0, 3);
            data.addItem(4000, 0, 3);
            data.addItem(8000, 0, 3);
            data.addItem(16000, 0, 3);
            return data;
        }
        public static void CreatPeakFilterTable(double fc, double Q, double fs, double[] AlphaTable, double[] CosTable, int index)
        {
            // The method returns early for a zero sample rate, a centre at or above Nyquist, or a
            // negative frequency or Q. In those cases the table slots are left as they were.
            if (fs == 0)
                return;

            if (fc >= fs / 2 || fc < 0 || Q < 0)
            {
                return;
            }

            double w0;
            double sin_w0;
            double cos_w0;
            double alpha;
            double bw;
            // A Q so low that fc/Q exceeds Nyquist is raised to fc/(fs/2). For example, fc=16000
            // and Q=0.5 at 44100 Hz give 32000 > 22050, so Q becomes about 0.726.
            bw = fc / Q;
            if (bw > (fs / 2))
            {
                bw = fs / 2;
                Q = fc / bw;
            }
            // Turns Q into a bandwidth in octaves, equal to 2*asinh(1/(2Q))/ln 2; for Q=3 this is
            // about 0.479.
            bw = 2 * (Math.Log((Math.Sqrt(4.0 * Q * Q + 1) + 1) / (2 * Q)) / EQ_LN_2);

            w0 = 2 * M_PI * fc / fs;
            cos_w0 = Math.Cos(w0);
            CosTable[index] = cos_w0;
            sin_w0 = Math.Sin(w0);
            // Uses the bandwidth form of alpha with the w0/sin(w0) term. For example, fc=1000, Q=3
            // and fs=44100 give w0≈0.1425, cos≈0.9899 and alpha≈0.0237.
            alpha = sin_w0 * Math.Sinh(EQ_LN_2 / 2 * bw * w0 / sin_w0);
            AlphaTable[index] = alpha;
        }
    }
}
