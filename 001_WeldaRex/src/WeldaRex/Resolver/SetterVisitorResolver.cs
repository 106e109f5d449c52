/*
 * Builds second-order filter sections from a ValCustomerObject and evaluates their combined
 * response on 1024 frequency bins. The constructor allocates per-section tables of 80 rows by 1024
 * bins, sets the sample rate and two band sections, and runs FindDecorator only when helperError
 * equals 1. FindDecorator copies ten band sections, designs each one with nonzero instanceError
 * through PrintDecorator, has RegisterDecorator write its magnitude and phase into the next packed
 * row, and adds those rows into pageError and m_PublisherError. It then prints fixed-point gain
 * and coefficient values and appends one frequency and level pair per bin to annotationError and
 * m_RoleError.
 */
using System;
using System.Collections.Generic;
using WeldaRex.Watchers;
using WeldaRex.Rules;

namespace WeldaRex.Resolver
{
    public class SetterVisitorResolver
    {
        private LantaDex.Objects.ValCustomerObject _DatabaseError;
        /// <summary>
        /// Magnitude in dB (_ErrorError) and phase in degrees (serializerError), one row per
        /// enabled section and one column per bin.
        /// </summary>
        private double[,] _ErrorError;
        private double[,] serializerError;
        /// <summary>
        /// Per-bin sums over all enabled sections: phase in m_PublisherError, magnitude in dB in
        /// pageError.
        /// </summary>
        private float[] m_PublisherError;
        private float[] pageError;
        private ProductFieldWatcher[] _ThreadError;

        /// <summary>
        /// Each FindDecorator run appends 1024 entries to these lists without clearing them first.
        /// </summary>
        public List<double> annotationError;
        public List<double> m_RoleError;

        public SetterVisitorResolver()
        {
            InvocationVisitorResolver.PopFilter();
            _DatabaseError = null;

            _ErrorError = new double[80, 1024];
            serializerError = new double[80, 1024];
            m_PublisherError = new float[1024];
            pageError = new float[1024];
            _ThreadError = new ProductFieldWatcher[80];
            annotationError = new List<double>();   // x axis data init
            m_RoleError = new List<double>();       // y axis data init

            _DatabaseError = new LantaDex.Objects.ValCustomerObject();

            _DatabaseError._CandidateError = (int)44100;

            _DatabaseError.adapterError.instanceError = 5000;
            _DatabaseError.adapterError.m_ParserError = (float)2.0;
            _DatabaseError.adapterError.m_BaseError = (float)1.5;

            _DatabaseError.m_InfoError.instanceError = 15000;
            _DatabaseError.m_InfoError.m_ParserError = (float)-2.0;
            _DatabaseError.m_InfoError.m_BaseError = (float)1.5;

            if (_DatabaseError.helperError == 1){
                FindDecorator();
            }
        }

        private void FindDecorator()
        {
            int band;
            int bin;

            //10 EQ Band
            int bandCount = 10;

            //Enabled Band 
            int enabledCount = 0;

            //Get FS
            int sampleRate;
            //df
            float frequencyStep;
            int gainShift;

            float linearGain, maxDb, maxIndex;
            int gainMantissa, dbMax;

            //Get Struct Array
            LantaDex.Objects.StructCustomerObject[] bands = new LantaDex.Objects.StructCustomerObject[10];
            for (int index = 0; index < bands.Length; index++)
            {
                bands[index] = new LantaDex.Objects.StructCustomerObject();
            }

            sampleRate = _DatabaseError._CandidateError;

            // Converts m_StateError from decibels to a linear factor, e.g. 6 gives about 1.995.
            linearGain = (float)Math.Pow(10.0, _DatabaseError.m_StateError / 20f);

            bands[0].instanceError = _DatabaseError.adapterError.instanceError;
            bands[0].m_ParserError = _DatabaseError.adapterError.m_ParserError;
            bands[0].m_BaseError = _DatabaseError.adapterError.m_BaseError;
            bands[1].instanceError = _DatabaseError.m_ParamsError.instanceError;
            bands[1].m_ParserError = _DatabaseError.m_ParamsError.m_ParserError;
            bands[1].m_BaseError = _DatabaseError.m_ParamsError.m_BaseError;
            bands[2].instanceError = _DatabaseError.m_DecoratorError.instanceError;
            bands[2].m_ParserError = _DatabaseError.m_DecoratorError.m_ParserError;
            bands[2].m_BaseError = _DatabaseError.m_DecoratorError.m_BaseError;
            bands[3].instanceError = _DatabaseError.m_IteratorError.instanceError;
            bands[3].m_ParserError = _DatabaseError.m_IteratorError.m_ParserError;
            bands[3].m_BaseError = _DatabaseError.m_IteratorError.m_BaseError;
            bands[4].instanceError = _DatabaseError._ProcessError.instanceError;
            bands[4].m_ParserError = _DatabaseError._ProcessError.m_ParserError;
            bands[4].m_BaseError = _DatabaseError._ProcessError.m_BaseError;
            bands[5].instanceError = _DatabaseError.m_InfoError.instanceError;
            bands[5].m_ParserError = _DatabaseError.m_InfoError.m_ParserError;
            bands[5].m_BaseError = _DatabaseError.m_InfoError.m_BaseError;
            bands[6].instanceError = _DatabaseError.exceptionError.instanceError;
            bands[6].m_ParserError = _DatabaseError.exceptionError.m_ParserError;
            bands[6].m_BaseError = _DatabaseError.exceptionError.m_BaseError;
            bands[7].instanceError = _DatabaseError.rulesError.instanceError;
            bands[7].m_ParserError = _DatabaseError.rulesError.m_ParserError;
            bands[7].m_BaseError = _DatabaseError.rulesError.m_BaseError;
            bands[8].instanceError = _DatabaseError.objectError.instanceError;
            bands[8].m_ParserError = _DatabaseError.objectError.m_ParserError;
            bands[8].m_BaseError = _DatabaseError.objectError.m_BaseError;
            bands[9].instanceError = _DatabaseError._ReaderError.instanceError;
            bands[9].m_ParserError = _DatabaseError._ReaderError.m_ParserError;
            bands[9].m_BaseError = _DatabaseError._ReaderError.m_BaseError;

            // Bin width is half the sample rate over 1024 bins; 44100 gives about 21.53 per bin,
            // matching RegisterDecorator's step of π/1024.
            frequencyStep = (float)sampleRate / 2 / 1024;
            gainShift = 0;
            // Halves the linear gain until it is below 1, counting halvings in gainShift, then
            // scales it by 8388607 into an integer mantissa. Example: 1.995 becomes 0.998 after
            // one halving, so gainShift is 1 and gainMantissa about 8.37 million; a gain already
            // below 1 leaves gainShift at 0.
            while (linearGain >= 1.0)
            {
                linearGain = linearGain / 2;
                gainShift++;
            }
            gainMantissa = (int)(linearGain * 8388607);

            // Cleared first because the band loop only adds into these sums.
            for (bin = 0; bin < 1024; bin++)
            {
                m_PublisherError[bin] = 0;
                pageError[bin] = 0;
            }

            for (band = 0; band < bandCount; band++)
            {
                // A zero instanceError marks a band as disabled; enabled bands fill rows 0, 1, 2
                // and on in order, so row numbers differ from band numbers once a band is skipped.
                if (bands[band].instanceError != 0)
                {
                    _ThreadError[enabledCount] = PrintDecorator(
                        bands[band].m_ParserError,
                        bands[band].instanceError,
                        bands[band].m_BaseError,
                        sampleRate
                        );

                    RegisterDecorator(_ThreadError[enabledCount], _ErrorError, serializerError, 1024, enabledCount);
                    for (bin = 0; bin < 1024; bin++)
                    {
                        // Decibel magnitudes and phase angles add across cascaded sections, so
                        // these sums give the response of the whole chain.
                        m_PublisherError[bin] += (float)(serializerError[enabledCount, bin]);
                        pageError[bin] += (float)(_ErrorError[enabledCount, bin]);
                    }
                    enabledCount++;
                }
            }

            // Peak of the total level plus m_StateError, starting from -100, so a lower peak is
            // never reported. dbMax rounds by adding 0.5 and truncating toward zero, e.g. 3.6
            // gives 4 and -3.7 gives -3.
            maxDb = -100.0f;
            for (band = 0; band < 1024; band++)
            {
                float level = pageError[band] + _DatabaseError.m_StateError;
                if (level > maxDb)
                {
                    maxDb = level;
                    maxIndex = band;
                }
            }
            dbMax = (int)(maxDb + 0.5f);
            Console.WriteLine("N:" + enabledCount);
            Console.WriteLine("nGain:" + gainMantissa);
            Console.WriteLine("nGain:" + gainShift);
            Console.WriteLine("dbMax:" + dbMax);

            for (band = 0; band < enabledCount; band++)
            {
                // Coefficients are scaled by 4194304 (2^22) and truncated, e.g. 0.5 becomes
                // 2097152 and -1.9 becomes -7969177.
                int a0 = (int)(_ThreadError[band].m_SingletonError * 4194304);
                int a1 = (int)(_ThreadError[band].m_BroadcasterError * 4194304);
                int a2 = (int)(_ThreadError[band].m_WatcherError * 4194304);
                int b1 = (int)(_ThreadError[band]._WorkerError * 4194304);
                int b2 = (int)(_ThreadError[band].m_ParameterError * 4194304);
                Console.WriteLine("a0:" + a0);
                Console.WriteLine("a1:" + a1);
                Console.WriteLine("a2:" + a2);
                Console.WriteLine("b1:" + b1);
                Console.WriteLine("b2:" + b2);
            }
            // Prints a0:0 for each unused slot up to ten bands.
            for (band = enabledCount; band < bandCount; band++)
            {
                Console.WriteLine("a0:" + 0);
            }

            for (band = 0; band < 1024; band++)
            {
                // The bin frequency is truncated to an integer, e.g. bin 1 at 21.53 gives 21; the
                // level adds m_StateError to the summed section magnitudes.
                int frequency = (int)(frequencyStep * band);
                float level = pageError[band] + _DatabaseError.m_StateError;
                annotationError.Add((double)frequency);
                m_RoleError.Add((double)level);
            }

        }

        /// <summary>
        /// Evaluates one section at insert_CFG2At points w = k·π/insert_CFG2At, from 0 up to just
        /// below π, writing dB magnitude to col and phase in degrees to control at row vis3start.
        /// swSingleton is e^(-jw) and sw2Singleton its square; dMag is the numerator
        /// m_SingletonError + m_BroadcasterError·e^(-jw) + m_WatcherError·e^(-2jw) and dPhase the
        /// denominator 1 + _WorkerError·e^(-jw) + m_ParameterError·e^(-2jw).
        /// </summary>
        private void RegisterDecorator(ProductFieldWatcher init, double[,] col, double[,] control, int insert_CFG2At, int vis3start)
        {
            double w = 0;
            double wStep = 3.1415926535897932385 / insert_CFG2At;
            VisitorAdvisorRule swSingleton = new VisitorAdvisorRule();
            VisitorAdvisorRule sw2Singleton = new VisitorAdvisorRule();
            VisitorAdvisorRule dMagSingleton = new VisitorAdvisorRule();
            VisitorAdvisorRule dPhaseSingleton = new VisitorAdvisorRule();
            int bin;
            for (bin = 0; bin < insert_CFG2At; bin++)
            {
                swSingleton.m_CustomerError = Math.Cos(w);
                swSingleton.m_ConsumerError = -Math.Sin(w);
                sw2Singleton.m_CustomerError = swSingleton.m_CustomerError * swSingleton.m_CustomerError - swSingleton.m_ConsumerError * swSingleton.m_ConsumerError;
                sw2Singleton.m_ConsumerError = 2 * swSingleton.m_CustomerError * swSingleton.m_ConsumerError;
                dMagSingleton.m_CustomerError = init.m_SingletonError + init.m_BroadcasterError * swSingleton.m_CustomerError + init.m_WatcherError * sw2Singleton.m_CustomerError;
                dMagSingleton.m_ConsumerError = init.m_BroadcasterError * swSingleton.m_ConsumerError + init.m_WatcherError * sw2Singleton.m_ConsumerError;
                dPhaseSingleton.m_CustomerError = 1.0 + init._WorkerError * swSingleton.m_CustomerError + init.m_ParameterError * sw2Singleton.m_CustomerError;
                dPhaseSingleton.m_ConsumerError = init._WorkerError * swSingleton.m_ConsumerError + init.m_ParameterError * sw2Singleton.m_ConsumerError;

                double dMagnitudeCandidate = Math.Sqrt(dMagSingleton.m_CustomerError * dMagSingleton.m_CustomerError + dMagSingleton.m_ConsumerError * dMagSingleton.m_ConsumerError);
                double dPhaseCandidate = Math.Sqrt(dPhaseSingleton.m_CustomerError * dPhaseSingleton.m_CustomerError + dPhaseSingleton.m_ConsumerError * dPhaseSingleton.m_ConsumerError);
                // Phase is the numerator angle minus the denominator angle, each from Atan2 in
                // (-π, π], so the difference is not wrapped and can go beyond ±180 degrees.
                control[vis3start, bin] = (Math.Atan2(dMagSingleton.m_ConsumerError, dMagSingleton.m_CustomerError) - Math.Atan2(dPhaseSingleton.m_ConsumerError, dPhaseSingleton.m_CustomerError)) / 3.1415926535897932385 * 180.0;
                double val = dMagnitudeCandidate / dPhaseCandidate;
                // A zero numerator magnitude gives Log10(0), which is negative infinity.
                col[vis3start, bin] = 20.0 * Math.Log10(val);
                w += wStep;
            }
        }

        /// <summary>
        /// Returns null when reg2 is zero, col is negative or at least reg2/2, or field is
        /// negative; col/field is capped at reg2 here rather than reg2/2. With A = 10^(spec/40),
        /// numerator (1 + αA, -2cos w, 1 - αA) and denominator (1 + α/A, -2cos w, 1 - α/A) are
        /// divided by the denominator's first term, so the stored denominator starts at 1. At w =
        /// wCandidate the response is A², i.e. spec decibels; spec 0 gives A = 1 and a flat 0 dB
        /// section.
        /// </summary>
        private ProductFieldWatcher PrintDecorator(double spec, double col, double field, double reg2)
        {
            ProductFieldWatcher coeff1Candidate = new ProductFieldWatcher();
            if (reg2 == 0)
                return null;

            if (col >= reg2 / 2.0 || col < 0 || field < 0)
                return null;

            double q = col / field;
            if ((q) > reg2)
            {
                q = reg2;
                field = col / q;
            }
            double bwCandidate = 2.0F * Math.Log((Math.Sqrt((4 * field * field) + 1) + 1) / (2.0 * field)) / Math.Log(2);

            double wCandidate = (2.0 * Math.PI * (col) / reg2);
            double cosCandidate = Math.Cos(wCandidate);

            double sinCandidate = Math.Sin(wCandidate);
            double alphaCandidate = sinCandidate * (Math.Sinh((Math.Log(2)/(double)2.0) * bwCandidate * wCandidate / sinCandidate));
            double dlinearCandidate = Math.Pow(10.0, spec / (20.0 * 2.0));

            double resultCandidate = Math.Sqrt(dlinearCandidate + dlinearCandidate);
            double aa_1Candidate = 1.0 + alphaCandidate * dlinearCandidate;
            double aa_2Candidate = -2.0 * cosCandidate;
            double aa_3Candidate = 1.0 - alphaCandidate * dlinearCandidate;
            double bb_1Candidate = 1.0 + alphaCandidate / dlinearCandidate;
            double bb_2Candidate = -2.0 * cosCandidate;
            double bb_3Candidate = 1.0 - alphaCandidate / dlinearCandidate;

            coeff1Candidate.m_SingletonError = aa_1Candidate / bb_1Candidate;
            coeff1Candidate.m_BroadcasterError = aa_2Candidate / bb_1Candidate;
            coeff1Candidate.m_WatcherError = aa_3Candidate / bb_1Candidate;
            coeff1Candidate._WorkerError = bb_2Candidate / bb_1Candidate;
            coeff1Candidate.m_ParameterError = bb_3Candidate / bb_1Candidate;
            coeff1Candidate.m_ComparatorError = 0;
            coeff1Candidate.ruleError = 0;
            coeff1Candidate._ProductError = 0;
            coeff1Candidate.m_TagError = 0;
            return coeff1Candidate;
        }

    }
}
