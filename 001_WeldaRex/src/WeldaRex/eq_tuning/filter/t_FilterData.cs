/*
 * Holds one biquad section in two forms: double coefficients a_0..a_4, and fixed-point copies of
 * them scaled by ONE_Q. Alongside these it keeps the design parameters, a pole/zero description
 * and shelving values. The XML constructor reads the same attributes that toXML writes. The
 * integer copies are not written out, so the constructor rebuilds them with toInt.
 * ab_param_to_pole_zero derives pole and zero positions from the coefficients, and is_unstable
 * judges stability from the result.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using WeldaRex.audio_tuning;   //EQ_Data_Item,EQ_SettingUI

namespace WeldaRex.eq_tuning.filter
{
    public class t_FilterData
    {
        public double x_1 = 0;
        public double x_2 = 0;
        public double y_1 = 0;
        public double y_2 = 0;

        /// <summary>
        /// a_0..a_2 are the numerator; a_3 and a_4 are the denominator terms after its leading 1.
        /// </summary>
        public double a_0 = 0;
        public double a_1 = 0;
        public double a_2 = 0;
        public double a_3 = 0;
        public double a_4 = 0;

        /// <summary>
        /// Fixed-point images of a_0..a_4. Only toInt refreshes them and only toDbl reads them
        /// back, so changing a coefficient leaves them stale.
        /// </summary>
        public int a_0_int = 0;
        public int a_1_int = 0;
        public int a_2_int = 0;
        public int a_3_int = 0;
        public int a_4_int = 0;

        /// <summary>
        /// Scale of 2^22 (4194304): a coefficient below 2 in magnitude stays below 2^23 after
        /// scaling, which is the same bound hasGreater2 checks in double form.
        /// </summary>
        public double ONE_Q = (double)0x400000;
        public int QNumber = 24;

        public uint freq = 0;
        public float gain = 0;
        public float Q = 2.5f;
        /// <summary>
        /// Defaults to AB_PARAMETER, a type BiQuad_CreatFilter has no design for.
        /// </summary>
        public EQ_ANC.FilterType type_str = EQ_ANC.FilterType.AB_PARAMETER;

        public bool is_filter_enabled = true;
        /// <summary>
        /// For each pair flag, a set flag means the first value is a radius and the second an angle
        /// divided by π. A clear flag means both values are real roots r stored as (r + 1)/2.
        /// </summary>
        public bool is_pole_pair = true;
        public bool is_zero_pair = true;
        public double pole1 = 0.5;
        public double pole2 = 0.25;
        public double zero1 = 1;
        public double zero2 = 1;
        public double pole_zero_system_gain = 1;

        public uint shelving_frequency_low = 0;
        public uint shelving_frequency_high = 20000;
        public double shelving_gain_l = (double)0;
        public double shelving_gain_h = (double)0;
        public double shelving_gain_c = (double)0;

        public t_FilterData()
        {
        }

        public t_FilterData(XmlElement xe)
        {
            // If one of these fails to parse, the values read before it stay, the rest keep their
            // defaults, and the filter is disabled; toInt then scales whatever resulted.
            try
            {
                a_0 = Convert.ToDouble(xe.GetAttribute("a_0"));
                a_1 = Convert.ToDouble(xe.GetAttribute("a_1"));
                a_2 = Convert.ToDouble(xe.GetAttribute("a_2"));
                a_3 = Convert.ToDouble(xe.GetAttribute("a_3"));
                a_4 = Convert.ToDouble(xe.GetAttribute("a_4"));
                ONE_Q = Convert.ToDouble(xe.GetAttribute("ONE_Q"));
            }
            catch (Exception ee)
            {
                LogBinMsg.getLog().writeError(ee);
                // The disable here is kept by the is_filter_enabled read below.
                is_filter_enabled = false;  //未知错误,禁用掉这个滤波器
            }
            toInt();

            // These are outside any catch. GetAttribute returns an empty string for an absent
            // attribute, so a missing or malformed freq, gain or Q ends the constructor with an
            // exception.
            freq = Convert.ToUInt32(xe.GetAttribute("freq"));
            gain = Convert.ToSingle(xe.GetAttribute("gain"));
            Q = Convert.ToSingle(xe.GetAttribute("Q"));

            try
            {
                // Matching ignores case, so "peak" and "PEAK" both parse.
                type_str = (EQ_ANC.FilterType)Enum.Parse(typeof(EQ_ANC.FilterType), xe.GetAttribute("type_str"), true);
            }
            catch (Exception)
            {
                throw new Exception("unknow filter type : " + xe.GetAttribute("type_str"));
            }

            // Anything other than exactly "Y", including a missing attribute, leaves the filter
            // disabled, and so does a coefficient that failed to parse above.
            is_filter_enabled = is_filter_enabled && xe.GetAttribute("is_filter_enabled").Equals("Y");

            // The six pole/zero attributes are taken only as a set. If any one is absent, all keep
            // their defaults: a pole pair with pole1 0.5 and pole2 0.25, and zeros of 1.
            if (xe.GetAttribute("is_pole_pair").Length > 0
                && xe.GetAttribute("is_zero_pair").Length > 0
                && xe.GetAttribute("pole1").Length > 0
                && xe.GetAttribute("pole2").Length > 0
                && xe.GetAttribute("zero1").Length > 0
                && xe.GetAttribute("zero2").Length > 0)
            {
                is_pole_pair = xe.GetAttribute("is_pole_pair").Equals("Y");
                is_zero_pair = xe.GetAttribute("is_zero_pair").Equals("Y");

                pole1 = Convert.ToDouble(xe.GetAttribute("pole1"));
                pole2 = Convert.ToDouble(xe.GetAttribute("pole2"));
                zero1 = Convert.ToDouble(xe.GetAttribute("zero1"));
                zero2 = Convert.ToDouble(xe.GetAttribute("zero2"));
            }

            if( xe.GetAttribute("pole_zero_system_gain").Length > 0 )
            {
                pole_zero_system_gain = Convert.ToDouble(xe.GetAttribute("pole_zero_system_gain"));
            }

            // Shelving values likewise need all five attributes; otherwise low 0, high 20000 and
            // zero gains remain.
            if (xe.GetAttribute("shelving_frequency_low").Length > 0
                && xe.GetAttribute("shelving_frequency_high").Length > 0
                && xe.GetAttribute("shelving_gain_l").Length > 0
                && xe.GetAttribute("shelving_gain_h").Length > 0
                && xe.GetAttribute("shelving_gain_c").Length > 0)
            {
                shelving_frequency_low = Convert.ToUInt32(xe.GetAttribute("shelving_frequency_low"));
                shelving_frequency_high = Convert.ToUInt32(xe.GetAttribute("shelving_frequency_high"));
                shelving_gain_l = Convert.ToDouble(xe.GetAttribute("shelving_gain_l"));
                shelving_gain_h = Convert.ToDouble(xe.GetAttribute("shelving_gain_h"));
                shelving_gain_c = Convert.ToDouble(xe.GetAttribute("shelving_gain_c"));
            }
        }

        /// <summary>
        /// 有大于等于2的系数
        /// </summary>
        /// <returns></returns>
        public bool hasGreater2()
        {
            // True when any coefficient is 2 or more in magnitude; for example, a_3 = −2.0 counts
            // but −1.999 does not.
            return Math.Abs(a_0) >= 2 || Math.Abs(a_1) >= 2 || Math.Abs(a_2) >= 2 || Math.Abs(a_3) >= 2 || Math.Abs(a_4) >= 2;
        }

        /// <summary>
        /// 有NaN值,表示这是一个无效的滤波器
        /// </summary>
        /// <returns></returns>
        public bool hasNaN()
        {
            return Double.IsNaN(a_0) || Double.IsNaN(a_1) || Double.IsNaN(a_2) || Double.IsNaN(a_3) || Double.IsNaN(a_4);
        }

        /// <summary>
        /// Static switch shared by all instances; when true, ab_param_to_pole_zero writes its roots
        /// and coefficients to the console.
        /// </summary>
        static bool IS_DEBUG = false;

        /// <summary>
        /// Field-by-field copy.
        /// </summary>
        public t_FilterData copy()
        {
            // Every field is a value type, so the copy shares no state with the original.
            var r = new t_FilterData
            {
                x_1 = x_1,
                x_2 = x_2,
                y_1 = y_1,
                y_2 = y_2,

                a_0 = a_0,
                a_1 = a_1,
                a_2 = a_2,
                a_3 = a_3,
                a_4 = a_4,

                a_0_int = a_0_int,
                a_1_int = a_1_int,
                a_2_int = a_2_int,
                a_3_int = a_3_int,
                a_4_int = a_4_int,

                ONE_Q = ONE_Q,
                QNumber = QNumber,

                freq = freq,
                gain = gain,
                Q = Q,
                type_str = type_str,

                is_filter_enabled = is_filter_enabled,
                is_pole_pair = is_pole_pair,
                is_zero_pair = is_zero_pair,
                pole1 = pole1,
                pole2 = pole2,
                zero1 = zero1,
                zero2 = zero2,
                pole_zero_system_gain = pole_zero_system_gain,
                shelving_frequency_low = shelving_frequency_low,
                shelving_frequency_high = shelving_frequency_high,
                shelving_gain_l = shelving_gain_l,
                shelving_gain_h = shelving_gain_h,
                shelving_gain_c = shelving_gain_c,
            };
            return r;
        }

        /// <summary>
        /// 这个滤波器是否不稳定
        /// </summary>
        /// <returns> 不稳定返回true </returns>
        public bool is_unstable()
        {
            // This call rewrites the pole, zero, pair and gain fields and divides a_0..a_2 by a_0,
            // so checking stability changes the object. With all five coefficients zero nothing is
            // recomputed, so the existing pole fields decide; a new instance's defaults report
            // stable.
            ab_param_to_pole_zero();

            if (is_pole_pair)
            {
                // With complex poles, pole1 is the radius, so a radius of 1 or more means the
                // poles lie on or outside the unit circle.
                return pole1 >= 1;
            }
            else
            {
                // Since a real root r is stored as (r + 1)/2, a stored value strictly between 0
                // and 1 means −1 < r < 1. For example, a_3 = a_4 = −0.5 gives roots −0.5 and 1,
                // stored as 0.25 and 1, so the filter counts as unstable.
                return pole1 >= 1 || pole1 <= 0 || pole2 >= 1 || pole2 <= 0;
            }
        }
        
        /// <summary>
        /// 通过a_0--a_4,计算pole和zero的系数
        /// </summary>
        public void ab_param_to_pole_zero()
        {
            // Past this check a_0 must be nonzero, because both the zero roots and the final
            // normalisation divide by it.
            if (a_0 == 0 && a_1 == 0 && a_2 == 0 && a_3 == 0 && a_4 == 0)
            {
                return;
            }

            double a, b, c, D;
            a = a_0;
            b = a_1;
            c = a_2;

            // Zeros are the roots of a_0·z² + a_1·z + a_2. A positive discriminant gives two real
            // roots; zero or negative is handled as a pair described by radius and angle.
            D = Math.Pow(b, 2) - 4 * a * c;
            if (D > 0)
            {   //zero no pair
                is_zero_pair = false;
                if (IS_DEBUG) Console.WriteLine("zero no_pair,D=" + D.ToString());
                zero1 = (-b - Math.Sqrt(D)) / 2 / a;
                zero2 = (-b + Math.Sqrt(D)) / 2 / a;
                //由于我的滤波器是基于等效连续时间做的,所以需要如下处理
                zero1 = (zero1 + 1) / 2;
                zero2 = (zero2 + 1) / 2;
            }
            else
            {   //zero pair
                is_zero_pair = true;
                if (IS_DEBUG) Console.WriteLine("zero pair,D=" + D.ToString());
                // Here (b² + |D|)/(4a²) equals a_2/a_0, the squared root magnitude, and atan2
                // gives an angle in [0, π] that is stored divided by π. At D = 0 this yields the
                // repeated root's magnitude with an angle of 0 or 1.
                zero1 = Math.Sqrt((Math.Pow(b, 2) + Math.Abs(D)) / 4 / Math.Pow(a, 2));
                zero2 = Math.Atan2(Math.Sqrt(Math.Abs(D)), (-b)) / Math.PI;
            }

            // Poles come from the monic denominator z² + a_3·z + a_4. For example, a_3 = −1 and
            // a_4 = 0.5 give D = −1, pole1 = √0.5 ≈ 0.707 and pole2 = 0.25.
            a = 1.0;
            b = a_3;
            c = a_4;

            D = Math.Pow(b, 2) - 4 * a * c;
            if (D > 0)
            {   //pole no pair
                is_pole_pair = false;
                if (IS_DEBUG) Console.WriteLine("pole no_pair,D=" + D.ToString());
                pole1 = (-b - Math.Sqrt(D)) / 2 / a;
                pole2 = (-b + Math.Sqrt(D)) / 2 / a;
                //由于我的滤波器是基于等效连续时间做的,所以需要如下处理
                pole1 = (pole1 + 1) / 2;
                pole2 = (pole2 + 1) / 2;
            }
            else
            {   //pole pair
                is_pole_pair = true;
                if (IS_DEBUG) Console.WriteLine("pole pair,D=" + D.ToString());
                pole1 = Math.Sqrt((Math.Pow(b, 2) + Math.Abs(D)) / 4 / Math.Pow(a, 2));
                pole2 = Math.Atan2(Math.Sqrt(Math.Abs(D)), (-b)) / Math.PI;
            }
            
            //是否带有增益状态
            pole_zero_system_gain = a_0;
            // Moves the overall gain out of the numerator and leaves a_0 at 1, so a second call
            // records a gain of 1. a_3, a_4 and the *_int copies are untouched.
            a_0 = a_0 / pole_zero_system_gain;
            a_1 = a_1 / pole_zero_system_gain;
            a_2 = a_2 / pole_zero_system_gain;


            if (IS_DEBUG)
            {
                Console.WriteLine("----------------------------ab_param_to_pole_zero----------------------------");
                Console.WriteLine("a0=" + a_0.ToString());
                Console.WriteLine("a1=" + a_1.ToString());
                Console.WriteLine("a2=" + a_2.ToString());
                Console.WriteLine("a3=" + a_3.ToString());
                Console.WriteLine("a4=" + a_4.ToString());
                Console.WriteLine("---------->");
                Console.WriteLine("is_pole_pair=" + is_pole_pair.ToString());
                Console.WriteLine("pole1=" + pole1.ToString());
                Console.WriteLine("pole2=" + pole2.ToString());
                Console.WriteLine("is_zero_pair=" + is_zero_pair.ToString());
                Console.WriteLine("zero1=" + zero1.ToString());
                Console.WriteLine("zero2=" + zero2.ToString());
                Console.WriteLine("");
            }
        }

        public void toInt()
        {
            // Scales by ONE_Q and rounds to nearest, with ties going to even as in Math.Round's
            // default; at the default scale a_0 = 0.5 becomes 2097152.
            a_0_int = (int)(Math.Round(a_0 * ONE_Q));
            a_1_int = (int)(Math.Round(a_1 * ONE_Q));
            a_2_int = (int)(Math.Round(a_2 * ONE_Q));
            a_3_int = (int)(Math.Round(a_3 * ONE_Q));
            a_4_int = (int)(Math.Round(a_4 * ONE_Q));
        }

        public void toDbl()
        {
            // Inverse of toInt; a round trip moves each coefficient by at most 0.5/ONE_Q, about
            // 1.2e-7 at the default scale.
            a_0 = a_0_int / ONE_Q;
            a_1 = a_1_int / ONE_Q;
            a_2 = a_2_int / ONE_Q;
            a_3 = a_3_int / ONE_Q;
            a_4 = a_4_int / ONE_Q;
        }

        public string toABparam()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Environment.NewLine);
            sb.Append("\ta_0=" + a_0.ToString()).Append(Environment.NewLine);
            sb.Append("\ta_1=" + a_1.ToString()).Append(Environment.NewLine);
            sb.Append("\ta_2=" + a_2.ToString()).Append(Environment.NewLine);
            sb.Append("\ta_3=" + a_3.ToString()).Append(Environment.NewLine);
            sb.Append("\ta_4=" + a_4.ToString()).Append(Environment.NewLine);
            return sb.ToString();
        }

        public string toXML()
        {
            // Omits the *_int copies, QNumber and the x/y history. Numbers use the current
            // culture's ToString, matching the culture the reader's Convert calls parse with.
            StringBuilder sb = new StringBuilder();
            sb.Append("<filter ");
            sb.Append(" a_0='" + a_0.ToString() + "' ");
            sb.Append(" a_1='" + a_1.ToString() + "' ");
            sb.Append(" a_2='" + a_2.ToString() + "' ");
            sb.Append(" a_3='" + a_3.ToString() + "' ");
            sb.Append(" a_4='" + a_4.ToString() + "' ");
            sb.Append(" ONE_Q='" + ONE_Q.ToString() + "' ");
            sb.Append(" freq='" + freq.ToString() + "' ");
            sb.Append(" gain='" + gain.ToString() + "' ");
            sb.Append(" Q='" + Q.ToString() + "' ");
            sb.Append(" type_str='" + type_str.ToString() + "' ");
            sb.Append(" is_filter_enabled='" + (is_filter_enabled ? "Y" : "N") + "' ");
            //极零
            sb.Append(" is_pole_pair='" + (is_pole_pair ? "Y" : "N") + "' ");
            sb.Append(" is_zero_pair='" + (is_zero_pair ? "Y" : "N") + "' ");
            sb.Append(" pole1='" + pole1.ToString() + "' ");
            sb.Append(" pole2='" + pole2.ToString() + "' ");
            sb.Append(" zero1='" + zero1.ToString() + "' ");
            sb.Append(" zero2='" + zero2.ToString() + "' ");
            sb.Append(" pole_zero_system_gain='" + pole_zero_system_gain.ToString() + "' ");
            //shelving
            sb.Append(" shelving_frequency_low='" + shelving_frequency_low.ToString() + "' ");
            sb.Append(" shelving_frequency_high='" + shelving_frequency_high.ToString() + "' ");
            sb.Append(" shelving_gain_l='" + shelving_gain_l.ToString() + "' ");
            sb.Append(" shelving_gain_h='" + shelving_gain_h.ToString() + "' ");
            sb.Append(" shelving_gain_c='" + shelving_gain_c.ToString() + "' ");
            sb.Append(" />").Append(Environment.NewLine);
            return sb.ToString();
        }


        /// <summary>
        /// 将本类型包转成 EQ_Data_Item
        /// </summary>
        /// <returns></returns>
        public EQ_Data_Item to_EQ_Data_Item()
        {
            // FilterData is this object itself, not a copy, so edits made through the item reach
            // it; the other fields are copied at call time.
            return new EQ_Data_Item
            {
                FilterType = type_str,
                freq = freq,
                gain = gain,
                Q = Q,
                is_filter_enabled = is_filter_enabled,
                FilterData = this
            };
        }
    }
}
