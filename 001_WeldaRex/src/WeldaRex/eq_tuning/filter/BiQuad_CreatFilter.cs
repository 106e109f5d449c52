/*
 * Designs one second-order IIR section from a filter type, a gain in dB, a frequency, Q and a
 * sample rate, and does all of it in the constructor. It checks the inputs and works out the
 * shared angle, bandwidth and gain terms. It then fills the raw numerator B0..B2 and denominator
 * A0..A2 for the chosen type. Finally it divides them all by A0 into the t_FilterData that
 * FilterData returns, with the sample history cleared.
 */
using System;
using System.Windows.Forms;
using WeldaRex.audio_tuning;

namespace WeldaRex.eq_tuning.filter
{
    public class BiQuad_CreatFilter
    {
        #region 局部变量
        private t_FilterData _pData = new t_FilterData();
        #endregion
        #region 访问器
        public t_FilterData FilterData
        {
            get { return _pData; }
        }
        #endregion

        #region 全局表征变量
        private readonly double EQ_PI = Math.PI;//3.14159265358979323846  /**< @brief Mathematical constant PI. */
        private readonly double EQ_LN_2 = 0.6931471805599453;    /**< @brief Mathematical constant. */

        #endregion

        public BiQuad_CreatFilter(EQ_ANC.FilterType type, double gain_db, double fc, double Q, double fs)
        {
            if (fs == 0)
            {
                throw new Exception("fs==0");
            }
            // fc must lie in [0, fs/2) and Q must not be negative, so at fs = 48000 a value of fc
            // = 24000 is rejected.
            if (fc >= fs / 2 || fc < 0 || Q < 0)
            {
                throw new Exception("fc/fs/Q error");
            }

            double a, w0, alpha, A, B, BW, s;

            #region 初始化参数

            // These types ignore the caller's Q. With Q = 1 and fc already below fs/2, the cap on
            // s just below never applies to them.
            if (type == EQ_ANC.FilterType.LPF1
                || type == EQ_ANC.FilterType.LPF2
                || type == EQ_ANC.FilterType.HPF)
            {    //低通,高通滤波器固定Q=1
                Q = 1;
            }
            // When fc/Q would pass fs/2 it is capped there and Q is raised to match: fc = 1000, Q
            // = 0.02, fs = 48000 gives 50000, which is capped to 24000, so Q becomes about 0.0417.
            s = fc / Q;
            if (s > fs / 2)
            {
                s = fs / 2;
                Q = fc / s;
            }
            // Bandwidth in octaves that matches Q; Q = 1 gives about 1.39 octaves.
            BW = 2 * Math.Log(((Math.Sqrt(4 * Q * Q + 1) + 1) / (2 * Q))) / EQ_LN_2;       //这个指的是频带带宽,OCTAVES

            w0 = 2.0 * EQ_PI * fc / fs;

            // alpha holds cos(w0) and a holds sin(w0). B, built from the bandwidth, is the damping
            // term used by the peak, HPF, band-pass and notch designs.
            alpha = Math.Cos(w0);
            a = Math.Sin(w0);
            B = a * Math.Sinh(EQ_LN_2 / 2 * BW * w0 / a);
            // A is the square root of the linear gain, so 6 dB gives A ≈ 1.413. Only the shelves
            // and the peak use it, so gain_db has no effect on the other types.
            A = Math.Pow(10, gain_db / 40);

            double B0, B1, B2, A0, A1, A2;
            #endregion

            if (type == EQ_ANC.FilterType.LOWSH)
            {
                // Here Q acts as the shelf slope: at Q = 1 the (1/Q − 1) factor is 0, and B
                // becomes sin(w0)/√2 for any gain.
                B = a / 2 * Math.Sqrt((A + (1 / A)) * ((1 / Q) - 1) + 2);
                B0 = A * (A + 1 - (A - 1) * alpha + 2 * Math.Sqrt(A) * B);
                B1 = 2 * A * (A - 1 - (A + 1) * alpha);
                B2 = A * (A + 1 - (A - 1) * alpha - 2 * Math.Sqrt(A) * B);
                A0 = (A + 1) + (A - 1) * alpha + 2 * Math.Sqrt(A) * B;
                A1 = -2 * (A - 1 + (A + 1) * alpha);
                A2 = (A + 1) + (A - 1) * alpha - 2 * Math.Sqrt(A) * B;
            }
            else if (type == EQ_ANC.FilterType.HIGHSH)
            {
                B = a / 2 * Math.Sqrt((A + (1 / A)) * ((1 / Q) - 1) + 2);
                B0 = A * (A + 1 + (A - 1) * alpha + 2 * Math.Sqrt(A) * B);
                B1 = -2 * A * (A - 1 + (A + 1) * alpha);
                B2 = A * (A + 1 + (A - 1) * alpha - 2 * Math.Sqrt(A) * B);
                A0 = (A + 1) - (A - 1) * alpha + 2 * Math.Sqrt(A) * B;
                A1 = 2 * (A - 1 - (A + 1) * alpha);
                A2 = (A + 1) - (A - 1) * alpha - 2 * Math.Sqrt(A) * B;
            }
            else if (type == EQ_ANC.FilterType.PEAK)
            {
                // At 0 dB, A = 1 makes the numerator and denominator equal, which gives a flat
                // response.
                B0 = 1 + (B * A);
                B1 = -2 * alpha;
                B2 = 1 - (B * A);
                A0 = 1 + (B / A);
                A1 = -2 * alpha;
                A2 = 1 - (B / A);
            }
            else
            {
                double t;
                switch (type)
                {
                    case EQ_ANC.FilterType.LPF1:
                        t = Math.Tan(EQ_PI * fc / fs);
                        B0 = t;
                        B1 = t;
                        B2 = 0;
                        A0 = 1.0 + t;
                        A1 = t - 1.0;
                        A2 = 0;
                        break;

                    case EQ_ANC.FilterType.LPF2:
                        t = Math.Tan(EQ_PI * fc / fs);
                        double t2 = Math.Pow(t, 2);
                        // With t = tan(π·fc/fs), C·A0 equals t², so before normalising B0 = B2 =
                        // t² and B1 = 2t².
                        double C = t2 / (1.0 + Math.Sqrt(2) * t + t2);
                        A0 = 1.0 + Math.Sqrt(2) * t + t2;
                        B0 = 1.0 * C * A0;
                        B1 = 2 * C * A0;
                        B2 = B0;
                        A1 = 2.0 * (-1.0 + t2);
                        A2 = 1 - Math.Sqrt(2) * t + t2;
                        break;

                    case EQ_ANC.FilterType.HPF:
                        B0 = (1 + alpha) / 2;
                        B1 = -(1 + alpha);
                        B2 = (1 + alpha) / 2;
                        A0 = 1 + B;
                        A1 = -2 * alpha;
                        A2 = 1 - B;
                        break;

                    case EQ_ANC.FilterType.BPF:
                        B0 = B;
                        B1 = 0;
                        B2 = -B;
                        A0 = 1 + B;
                        A1 = -2 * alpha;
                        A2 = 1 - B;
                        break;

                    case EQ_ANC.FilterType.NOTCH:
                        B0 = 1;
                        B1 = -2 * alpha;
                        B2 = 1;
                        A0 = 1 + B;
                        A1 = -2 * alpha;
                        A2 = 1 - B;
                        break;

                    // Any other type, AB_PARAMETER included, has no design here.
                    default:
                        throw new Exception("unknow_type=" + type.ToString());
                }
            }

            // After dividing by A0 the leading denominator term is 1 and is not stored; A1/A0 and
            // A2/A0 go to a_3 and a_4 without a sign change.
            _pData.a_0 = B0 / A0;
            _pData.a_1 = B1 / A0;
            _pData.a_2 = B2 / A0;
            _pData.a_3 = A1 / A0;
            _pData.a_4 = A2 / A0;

            _pData.x_1 = 0f;
            _pData.x_2 = 0f;
            _pData.y_1 = 0f;
            _pData.y_2 = 0f;
        }
    }
}
