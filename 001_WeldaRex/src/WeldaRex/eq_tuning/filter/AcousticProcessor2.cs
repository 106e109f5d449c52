/*
 * Computes the combined magnitude and phase response of up to ten peaking-EQ bands and prints
 * their fixed-point coefficients. The constructor fills a ProcessConfig, and because Function
 * defaults to GET_EQ_RESPONSE it calls Get_Custom_EQ straight away. That method turns each band
 * with a nonzero Fc into normalized biquad coefficients through BiQuad_CreatFilter2.
 * GetFilterResponse then evaluates each filter at 1024 points into the shared per-filter tables.
 * Get_Custom_EQ sums the dB and phase curves, prints summary values and Q22 coefficients, and
 * appends the total curve, shifted by the global gain, to listX and listY.
 */
using System;
using System.Collections.Generic;


namespace WeldaRex.eq_tuning.filter
{
    public class AcousticProcessor2
    {
        public const int FILTER_TEST = 0;
        
        public const int FRAME_SIZE = 2048;

        public const int SPK_EQ_SIZE = 1024;

        public const int MAX_ENABLED_FILTER = 80;
        public const int MAX_COMPS_FILTER = 70;

        public const int GAIN_TABLE_SIZE = 512;
        public const int CUSTOM_EQ_FFT_SIZE = 1024;
        
        public const Int32 ONE_Q23 = 8388607;  //2^23
        public const Int32 ONE_Q22 = 4194304;  //2^22

        public const int GET_ACOUSTIC_RESPONSE_MLS = 0;
        public const int AUTO_SPK_TUNING = 2;

        public const int GET_EQ_RESPONSE = 1;

        public const double EQ_PI = 3.141592653589793;
        public const double EQ_LN_2 = 0.6931471805599453;

        ProcessConfig Config;

        /// <summary>
        /// The row index is the enabled-filter slot and the column is the frequency bin; with at
        /// most ten bands, only the first ten rows are ever filled.
        /// </summary>
        double[,] GainTblDb = new double[MAX_ENABLED_FILTER, SPK_EQ_SIZE];
        double[,] PhaseTbl = new double[MAX_ENABLED_FILTER, SPK_EQ_SIZE];
        /// <summary>
        /// These hold running sums across the enabled filters and are reset at the start of
        /// Get_Custom_EQ; adding dB curves matches multiplying the linear gains of the cascaded
        /// filters.
        /// </summary>
        float[] TotalPhaseResponse = new float[SPK_EQ_SIZE];
        float[] TotalFilterResponse = new float[SPK_EQ_SIZE];

        t_FilterData[] pFilterParemeter = new t_FilterData[MAX_ENABLED_FILTER];

        /// <summary>
        /// Plot data holds each bin's frequency in whole Hz and the total response in dB; points
        /// are appended and never cleared here.
        /// </summary>
        public List<double> listX = new List<double>();
        public List<double> listY = new List<double>();

        public AcousticProcessor2()
        {
            Config = new ProcessConfig();

            // With these defaults two bands are active (Band0 and Band5) and GlobalGaindB stays 0,
            // so the curve shows a +2 dB bump near 5 kHz and a -2 dB dip near 15 kHz.
            Config.SampleRate = 44100;
            Config.Band0.Fc = 5000;
            Config.Band0.GaindB = 2f;
            Config.Band0.Qvalue = 1.5f;
            Config.Band5.Fc = 15000;
            Config.Band5.GaindB = -2f;
            Config.Band5.Qvalue = 1.5f;

            if (Config.Function == GET_EQ_RESPONSE)
            {
                Get_Custom_EQ();
            }
        }

        #region Custom_EQ_Implementation

        /*Custom_EQ_Implementation*/
        private void Get_Custom_EQ()
        {
            int total_filter_count = 10;
            int EnabledFilterCount = 0;

            int sample_freq;
            float scale_factor;
            float freq_step;


            int GlobalGainInt;

            int PeakResponse;
            int Scale = 0;

            EqParameter[] eq_parameters = new EqParameter[10];

            for (int i = 0; i < eq_parameters.Length; i++)
            {
                eq_parameters[i] = new EqParameter();
            }

            sample_freq = Config.SampleRate;
            scale_factor = (float)Math.Pow(10, Config.GlobalGaindB / 20f);

            eq_parameters[0].Fc = Config.Band0.Fc;
            eq_parameters[0].GaindB = Config.Band0.GaindB;
            eq_parameters[0].Qvalue = Config.Band0.Qvalue;

            eq_parameters[1].Fc = Config.Band1.Fc;
            eq_parameters[1].GaindB = Config.Band1.GaindB;
            eq_parameters[1].Qvalue = Config.Band1.Qvalue;

            eq_parameters[2].Fc = Config.Band2.Fc;
            eq_parameters[2].GaindB = Config.Band2.GaindB;
            eq_parameters[2].Qvalue = Config.Band2.Qvalue;

            eq_parameters[3].Fc = Config.Band3.Fc;
            eq_parameters[3].GaindB = Config.Band3.GaindB;
            eq_parameters[3].Qvalue = Config.Band3.Qvalue;

            eq_parameters[4].Fc = Config.Band4.Fc;
            eq_parameters[4].GaindB = Config.Band4.GaindB;
            eq_parameters[4].Qvalue = Config.Band4.Qvalue;

            eq_parameters[5].Fc = Config.Band5.Fc;
            eq_parameters[5].GaindB = Config.Band5.GaindB;
            eq_parameters[5].Qvalue = Config.Band5.Qvalue;

            eq_parameters[6].Fc = Config.Band6.Fc;
            eq_parameters[6].GaindB = Config.Band6.GaindB;
            eq_parameters[6].Qvalue = Config.Band6.Qvalue;

            eq_parameters[7].Fc = Config.Band7.Fc;
            eq_parameters[7].GaindB = Config.Band7.GaindB;
            eq_parameters[7].Qvalue = Config.Band7.Qvalue;

            eq_parameters[8].Fc = Config.Band8.Fc;
            eq_parameters[8].GaindB = Config.Band8.GaindB;
            eq_parameters[8].Qvalue = Config.Band8.Qvalue;

            eq_parameters[9].Fc = Config.Band9.Fc;
            eq_parameters[9].GaindB = Config.Band9.GaindB;
            eq_parameters[9].Qvalue = Config.Band9.Qvalue;

            // This is the width of one response bin: 44100/2/1024 ≈ 21.53 Hz, so bin i sits at
            // i*21.53 Hz, matching the w grid in GetFilterResponse.
            freq_step = (float)sample_freq / 2 / SPK_EQ_SIZE;
            // The loop halves the linear gain until it is below 1 and counts the halvings in
            // Scale, so the mantissa fits a Q23 fraction. For 0 dB, 1 becomes 0.5 with Scale = 1,
            // and GlobalGainInt = (int)(0.5 * 8388607) = 4194303.
            while (scale_factor >= 1)
            {
                scale_factor /= 2;
                Scale++;
            }
            GlobalGainInt = (int)(scale_factor * ONE_Q23);

            for (int i = 0; i < SPK_EQ_SIZE; i++)
            {
                this.TotalPhaseResponse[i] = 0;
                this.TotalFilterResponse[i] = 0;
            }

            for (int i = 0; i < total_filter_count; i++)
            {
                //判断输入的band的参数，不是0，那么生成这个band的滤波器参数，并返回Filter表达式相关的参数
                if (eq_parameters[i].Fc != 0)
                {
                    // This must run before GetFilterResponse, which reads the coefficients stored
                    // in this slot.
                    this.pFilterParemeter[EnabledFilterCount] = BiQuad_CreatFilter2(eq_parameters[i].GaindB, eq_parameters[i].Fc, eq_parameters[i].Qvalue, sample_freq);

                    GetFilterResponse(pFilterParemeter[EnabledFilterCount], GainTblDb, PhaseTbl, SPK_EQ_SIZE, EnabledFilterCount);

                    for (int j = 0; j < SPK_EQ_SIZE; j++)
                    {
                        this.TotalPhaseResponse[j] += (float)PhaseTbl[EnabledFilterCount, j];
                        //叠加很多band对应的波形
                        this.TotalFilterResponse[j] += (float)GainTblDb[EnabledFilterCount, j];
                    }

                    EnabledFilterCount++;
                }
            }

            //求出TotalFilterResponse数组中的最大值
            float FinalPeakDb = -100;
            // The peak includes the global gain; it starts at -100, so any response above -100 dB
            // replaces the start value.
            for (int i = 0; i < SPK_EQ_SIZE; i++)
            {
                float temp = this.TotalFilterResponse[i] + Config.GlobalGaindB;
                if (temp > FinalPeakDb)
                {
                    FinalPeakDb = temp;
                }
            }

            // Adding 0.5 before truncating rounds the peak; for example, a peak of 2.0 dB gives 2.
            PeakResponse = (int)(FinalPeakDb + 0.5f);

            Console.WriteLine("EnabledFilterCount=" + EnabledFilterCount.ToString());
            Console.WriteLine("GlobalGainInt=" + GlobalGainInt.ToString());
            Console.WriteLine("Scale=" + Scale.ToString());
            Console.WriteLine("PeakResponse=" + PeakResponse.ToString());

            //Alogorithm
            //a0 * X`(k)  + a1 * X`(k-1) +  a2 * X`(k-2)
            //bo * Y`(k)  + b1 * Y`(k-1) +  b2 * Y`(k-2)
            //OutputFp*
            for (int i = 0; i < EnabledFilterCount; i++)
            {
                // Each coefficient is scaled by 2^22 and truncated toward zero, so 1.0 becomes
                // 4194304. Values of magnitude up to 2, such as the normalized -2*cos term, stay
                // within 2^23.
                Int32 i32a0 = (int)(this.pFilterParemeter[i].a_0 * ONE_Q22);
                Int32 i32a1 = (int)(this.pFilterParemeter[i].a_1 * ONE_Q22);
                Int32 i32a2 = (int)(this.pFilterParemeter[i].a_2 * ONE_Q22);
                Int32 i32a3 = (int)(this.pFilterParemeter[i].a_3 * ONE_Q22);
                Int32 i32a4 = (int)(this.pFilterParemeter[i].a_4 * ONE_Q22);
                Console.WriteLine("a0=" + i32a0.ToString());
                Console.WriteLine("a1=" + i32a1.ToString());
                Console.WriteLine("a2=" + i32a2.ToString());
                Console.WriteLine("a3=" + i32a3.ToString());
                Console.WriteLine("a4=" + i32a4.ToString());
            }

            // A zero placeholder is printed for each of the ten band slots that produced no
            // filter.
            for (int i = EnabledFilterCount; i < total_filter_count; i++)
            {
                Console.WriteLine("OutputFp,0=" + (0).ToString());
            }

            for (int i = 0; i < SPK_EQ_SIZE; i++)
            {
                // The bin frequency is truncated; for example, bin 100 gives 2153 Hz.
                int x = (int)(freq_step * i);

                float y = this.TotalFilterResponse[i] + Config.GlobalGaindB;
                listX.Add(x);
                listY.Add(y);
            }
        }

        /// <summary>
        /// Evaluates H = (a_0 + a_1 e^-jw + a_2 e^-2jw) / (1 + a_3 e^-jw + a_4 e^-2jw) for w from 0
        /// to just below pi. Magnitude goes into row EnabledFilterCount of gaintbl in dB, and phase
        /// into the same row of phasetbl in degrees. The literal 1 in the denominator relies on
        /// BiQuad_CreatFilter2 having normalized the coefficients.
        /// </summary>
        private void GetFilterResponse(t_FilterData pData,
            double[,] gaintbl,
            double[,] phasetbl,
            int gaintbl_size,
            int EnabledFilterCount)
        {
            int i;
            double w = 0;
            // A step of pi/N makes N points cover 0 up to Nyquist, not including it; with N = 1024
            // the last bin is at 1023/1024 of Nyquist.
            double wstep = EQ_PI / gaintbl_size;
            Complex exp = new Complex();
            Complex exp_sqr = new Complex();
            Complex molecule = new Complex();//phase_mol
            Complex denominator = new Complex();//denominator about complex

            for (i = 0; i < gaintbl_size; i++)
            {
                exp.Re = Math.Cos(w);
                exp.Im = -Math.Sin(w);

                // Squaring e^-jw gives e^-2jw without another trig call.
                exp_sqr.Re = exp.Re * exp.Re - exp.Im * exp.Im;
                exp_sqr.Im = 2 * exp.Re * exp.Im;

                molecule.Re = pData.a_0 + pData.a_1 * exp.Re + pData.a_2 * exp_sqr.Re;
                molecule.Im = pData.a_1 * exp.Im + pData.a_2 * exp_sqr.Im;

                denominator.Re = (1 + pData.a_3 * exp.Re + pData.a_4 * exp_sqr.Re);
                denominator.Im = pData.a_3 * exp.Im + pData.a_4 * exp_sqr.Im;

                double mole = Math.Sqrt(molecule.Re * molecule.Re + molecule.Im * molecule.Im);
                double deno = Math.Sqrt(denominator.Re * denominator.Re + denominator.Im * denominator.Im);


                // The phase is the difference of two atan2 angles and is not wrapped, so it can
                // fall outside ±180 degrees.
                phasetbl[EnabledFilterCount, i] = (Math.Atan2(molecule.Im, molecule.Re) - Math.Atan2(denominator.Im, denominator.Re)) / EQ_PI * 180;

                double db = (mole / deno);

                // At w = 0 a peaking filter gives a ratio of 1 and so 0 dB, because the numerator
                // and denominator both reduce to 2 - 2cos(w0) before normalization.
                gaintbl[EnabledFilterCount, i] = 20d * Math.Log10(db);

                w += wstep;
            }
        }

        /// <summary>
        /// Builds a peaking-EQ biquad for centre fc, quality Q and gain in dB at sample rate fs.
        /// Returns the coefficients divided by the denominator's leading term. Returns null when fs
        /// is 0, when fc is at or above fs/2, or when fc or Q is negative.
        /// </summary>
        private t_FilterData BiQuad_CreatFilter2(double gain_db, double fc, double Q, double fs)
        {
            t_FilterData pData = new t_FilterData();

            double omega_s;
            double numerator, a_0_quot;
            double a_1_neg, a_2_neg;
            double a_3_neg, a_4_neg;
            double cs, sn, gain;
            double alpha, alpha_div_gain;
            double bw;
            double bw_octaves;

            if (fs == 0)
            {
                return null;
            }

            if (fc >= fs / 2 || fc < 0 || Q < 0)
            {
                return null;
            }

            // Q = 0 passes the checks above; fc/0 is infinity, so bw is clamped to fs and Q
            // becomes fc/fs.
            bw = fc / Q;
            if (bw > fs)
            {
                bw = fs;
                Q = fc / bw;
            }

            // Converts Q to bandwidth in octaves; Q ≈ 1.414 gives 1 octave and Q = 1.5 gives about
            // 0.94.
            bw_octaves = 2 * Math.Log((Math.Sqrt(4 * Q * Q + 1) + 1) / (2 * Q)) / EQ_LN_2;

            //BandWidth to the 2 or 4 form to get the Q of the calculation
            omega_s = EQ_PI * 2 * fc / fs;
            // omega_s is the centre frequency in radians per sample; 5000 Hz at 44100 gives about
            // 0.712.
            cs = Math.Cos(omega_s);
            sn = Math.Sin(omega_s);

            // alpha sets the peak's width from the octave bandwidth; sinh grows with its argument,
            // so a wider band gives a larger alpha.
            alpha = sn * Math.Sinh(EQ_LN_2 / 2 * bw_octaves * omega_s / sn);

            // A = 10^(dB/40) is the square root of the linear peak gain; +2 dB gives A ≈ 1.122 and
            // a centre gain of A^2 ≈ 1.259.
            gain = Math.Pow(10, gain_db / 40);

            // Peaking EQ
            // b0 = 1 + alpha*A
            // b1 = -2*cos(w0)
            // b2 = 1 - alpha*A
            // a0 = 1 + alpha/A
            // a1 = -2*cos(w0)
            // a2 = 1 - alpha/A

            numerator = 1 + alpha * gain;
            // numerator, a_0_quot and a_1_neg hold the feed-forward terms b0, b1 and b2 from the
            // formulas above; a_2_neg, a_3_neg and a_4_neg hold the feedback terms a0, a1 and a2.
            a_0_quot = -2.0 * cs;
            a_1_neg = 1 - alpha * gain;

            a_2_neg = 1 + alpha / gain;
            a_3_neg = -2.0 * cs;
            a_4_neg = 1 - alpha / gain;



            // Dividing everything by a_2_neg (1 + alpha/A) makes the denominator's first term 1;
            // a_3 and a_4 keep the plus-sign form that GetFilterResponse adds.
            pData.a_0 = numerator / a_2_neg;
            pData.a_1 = a_0_quot / a_2_neg;
            pData.a_2 = a_1_neg / a_2_neg;

            pData.a_3 = a_3_neg / a_2_neg;
            pData.a_4 = a_4_neg / a_2_neg;

            //初始化状态
            pData.x_1 = pData.x_2 = pData.y_1 = pData.y_2 = 0;
            return pData;
        }


        #endregion


    }

    #region Auxiliary class

    /// <summary>
    /// Complex is a mutable real/imaginary pair used as scratch space in GetFilterResponse.
    /// </summary>
    public class Complex
    {
        public double Re;
        public double Im;
    }

    public class ProcessConfig
    {
        /// <summary>
        /// This default is what makes the AcousticProcessor2 constructor compute the response.
        /// </summary>
        public int Function = AcousticProcessor2.GET_EQ_RESPONSE;
        public int SampleRate;
        public float GlobalGaindB;
        public EqParameter Band0 = new EqParameter();
        public EqParameter Band1 = new EqParameter();
        public EqParameter Band2 = new EqParameter();
        public EqParameter Band3 = new EqParameter();
        public EqParameter Band4 = new EqParameter();
        public EqParameter Band5 = new EqParameter();
        public EqParameter Band6 = new EqParameter();
        public EqParameter Band7 = new EqParameter();
        public EqParameter Band8 = new EqParameter();
        public EqParameter Band9 = new EqParameter();
    }

    public class EqParameter
    {
        /// <summary>
        /// An Fc of 0 disables the band in Get_Custom_EQ; Fc is in whole Hz.
        /// </summary>
        public int Fc;
        public float GaindB;
        public float Qvalue;
    }

    #endregion
}
