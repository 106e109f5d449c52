/*
 * Computes the normalized coefficients of a second-order (biquad) IIR filter from a filter kind,
 * frequency, bandwidth, decibel gain and sample rate, and stores them in a ProductFieldWatcher
 * that GetIterator exposes. The constructor checks the inputs and derives the angular frequency
 * and a bandwidth term. It then picks a coefficient set by the ServerListenerMap value, divides
 * everything by the denominator's leading coefficient, and zeroes four more fields of the watcher.
 * All the work happens during construction, and the object keeps no state beyond the watcher.
 */
using System;
using WeldaRex.Watchers;
using WeldaRex.Rules;
using static LantaDex.Objects.SetterCustomerObject;
using WeldaRex.Resolver;

namespace LantaDex.Definitions
{
    public class ConfigurationError
    {
        /// <summary>
        /// Holds π, used for the angular frequency w1 and for the tan(π·f/fs) term in the two
        /// low-pass branches.
        /// </summary>
        private readonly double m_PrototypeError;
        /// <summary>
        /// Holds ln 2, which converts between natural logarithms and octaves in the Alpha and tmp
        /// formulas.
        /// </summary>
        private readonly double _WriterError;

        /// <summary>
        /// Receives the normalized coefficients. GetIterator hands out this same instance rather
        /// than a copy, so changes a caller makes to it (for example LoginIterator's rescaling) are
        /// seen here as well.
        /// </summary>
        private ProductFieldWatcher recordError;
        public ProductFieldWatcher GetIterator() => recordError;

        public ConfigurationError(ServerListenerMap spec, double dbGain, double frequency, double bandwidth, double sampleRate)
        {
            InvocationVisitorResolver.PopFilter();
            this.m_PrototypeError = Math.PI;
            this._WriterError = Math.Log(2.0);
            this.recordError = new ProductFieldWatcher();
            // A zero sample rate would divide by zero in the Nyquist checks and in w1, so it is
            // rejected before anything else runs.
            if (sampleRate == 0.0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(148588));

            // The frequency must lie in [0, sampleRate/2) and the bandwidth must not be negative.
            // For example, at 48000 Hz a frequency of exactly 24000 Hz is rejected.
            if (frequency >= sampleRate / 2.0 || frequency < 0.0 || bandwidth < 0.0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(148602));

            // These three kinds ignore the caller's bandwidth and always use 1.0, which makes
            // Alpha below about 1.3885.
            if (spec == ServerListenerMap.LPF1 || spec == ServerListenerMap.LPF2 || spec == ServerListenerMap.HPF)
                bandwidth = 1.0;

            double Gain, w1, Alpha, a0, a1, a2, b0, b1, b2;

            // Q is used only to cap the ratio. For example, frequency 1000 and bandwidth 0.001
            // give Q = 1,000,000; at 48000 Hz that is capped to 24000, which raises the bandwidth
            // to 1000/24000 ≈ 0.0417. A zero bandwidth with a positive frequency gives an infinite
            // Q and is capped the same way.
            double Q = frequency / bandwidth;
            if (Q > sampleRate / 2.0)
            {
                Q = sampleRate / 2.0;
                bandwidth = frequency / Q;
            }
            // Because asinh(x) = ln(x + √(x²+1)), Alpha equals 2·asinh(1/(2·bandwidth))/ln 2. With
            // bandwidth 1 that is 2·0.4812/0.6931 ≈ 1.3885.
            Alpha = 2.0 * Math.Log((Math.Sqrt((4.0 * Math.Pow(bandwidth, 2.0)) + 1.0) + 1.0) / (2.0 * bandwidth)) / _WriterError;
            
            // Angular frequency in radians per sample: 1000 Hz at 48000 Hz gives 2π/48 ≈ 0.1309.
            w1 = 2.0 * m_PrototypeError * frequency / sampleRate;
            double c = Math.Cos(w1);
            double s = Math.Sin(w1);

            // tmp = sin(w1)·sinh(ln2/2 · Alpha · w1/sin(w1)) is the damping term used by the PEAK,
            // HPF, BPF and NOTCH branches. The two shelf branches replace it, and the two low-pass
            // branches do not use it.
            double tmp = s * Math.Sinh(_WriterError / 2.0 * Alpha * w1 / s);

            // The amplitude factor is 10^(dB/40), the square root of the linear gain: +6 dB gives
            // 10^0.15 ≈ 1.4125, and 0 dB gives exactly 1.
            Gain = Math.Pow(10.0, (dbGain / 40.0));
            double gain2 = Math.Sqrt(Gain + Gain);

            if (spec == ServerListenerMap.LOWSH)
            {
                // For shelves the bandwidth acts as a slope. The term under the root is (Gain +
                // 1/Gain)(1/bandwidth − 1) + 2, so bandwidth 1 reduces tmp to sin(w1)/2 · √2.
                tmp = s / 2.0 * Math.Sqrt((Gain + 1.0 / Gain) * (1.0 / bandwidth - 1.0) + 2.0);
                a0 = Gain * (Gain + 1.0 - (Gain - 1.0) * c + 2.0 * Math.Sqrt(Gain) * tmp);
                a1 = 2.0 * Gain * (Gain - 1.0 - (Gain + 1) * c);
                a2 = Gain * (Gain + 1.0 - (Gain - 1.0) * c - 2.0 * Math.Sqrt(Gain) * tmp);
                b0 = Gain + 1.0 + (Gain - 1) * c + 2.0 * Math.Sqrt(Gain) * tmp;
                b1 = -2.0 * (Gain - 1.0 + (Gain + 1.0) * c);
                b2 = Gain + 1.0 + (Gain - 1.0) * c - 2.0 * Math.Sqrt(Gain) * tmp;
            }
            else if (spec == ServerListenerMap.HIGHSH)
            {
                tmp = s / 2.0 * Math.Sqrt((Gain + 1.0 / Gain) * (1.0 / bandwidth - 1.0) + 2.0);
                a0 = Gain * (Gain + 1.0 + (Gain - 1) * c + 2.0 * Math.Sqrt(Gain) * tmp);
                a1 = -2.0 * Gain * (Gain - 1.0 + (Gain + 1.0) * c);
                a2 = Gain * (Gain + 1.0 + (Gain - 1.0) * c - 2.0 * Math.Sqrt(Gain) * tmp);
                b0 = Gain + 1.0 - (Gain - 1.0) * c + 2.0 * Math.Sqrt(Gain) * tmp;
                b1 = 2.0 * (Gain - 1.0 - (Gain + 1.0) * c);
                b2 = Gain + 1.0 - (Gain - 1.0) * c - 2.0 * Math.Sqrt(Gain) * tmp;
            }
            else if (spec == ServerListenerMap.PEAK)
            {
                // Gain multiplies tmp in the numerator and divides it in the denominator. With
                // dbGain 0 the numerator equals the denominator and the section passes the signal
                // unchanged.
                a0 = 1.0 + (tmp * Gain);
                a1 = -2.0 * c;
                a2 = 1.0 - (tmp * Gain);
                b0 = 1.0 + (tmp / Gain);
                b1 = -2.0 * c;
                b2 = 1.0 - (tmp / Gain);
            }
            else if (spec == ServerListenerMap.LPF1)
            {
                // First-order section: a2 and b2 are zero. The DC gain (a0+a1)/(b0+b1) =
                // 2·tan/(2·tan) is exactly 1.
                double tan = Math.Tan(m_PrototypeError * frequency / sampleRate);
                a0 = tan;
                a1 = tan;
                a2 = 0.0;
                b0 = 1.0 + tan;
                b1 = tan - 1.0;
                b2 = 0.0;
            }
            else if (spec == ServerListenerMap.LPF2)
            {
                double tan = Math.Tan(m_PrototypeError * frequency / sampleRate);

                double tan2 = Math.Pow(tan, 2.0);

                // tan3 is tan²/b0, so a0 = tan3·b0 is tan² again and the numerator is tan²·(1, 2,
                // 1). Both numerator and denominator sum to 4·tan², which gives unity DC gain.
                double tan3 = tan2 / (1.0 + Math.Sqrt(2.0) * tan + tan2);
                b0 = 1.0 + Math.Sqrt(2.0) * tan + tan2;
                a0 = 1.0 * tan3 * b0;
                a1 = 2.0 * tan3 * b0;
                a2 = a0;
                b1 = 2.0 * (-1.0 + tan2);
                b2 = 1.0 - Math.Sqrt(2.0) * tan + tan2;
            }
            else if (spec == ServerListenerMap.HPF)
            {
                // The numerator (1+c)/2·(1, −2, 1) puts a double zero at DC. The bandwidth used in
                // tmp was forced to 1 above.
                a0 = (1.0 + c) / 2.0;
                a1 = -(1.0 + c);
                a2 = (1.0 + c) / 2.0;
                b0 = 1.0 + tmp;
                b1 = -2.0 * c;
                b2 = 1.0 - tmp;
            }
            else if (spec == ServerListenerMap.BPF)
            {
                // a1 = 0 and a2 = −a0 put one zero at DC and one at the Nyquist frequency.
                a0 = tmp;
                a1 = 0.0;
                a2 = -tmp;
                b0 = 1.0 + tmp;
                b1 = -2.0 * c;
                b2 = 1.0 - tmp;
            }
            else if (spec == ServerListenerMap.NOTCH)
            {
                // The numerator 1 − 2c·z⁻¹ + z⁻² places a pair of zeros on the unit circle at
                // angle w1.
                a0 = 1.0;
                a1 = -2.0 * c;
                a2 = 1.0;
                b0 = 1.0 + tmp;
                b1 = -2.0 * c;
                b2 = 1.0 - tmp;
            }
            else
            {
                // Any other ServerListenerMap value has no coefficient set and ends construction
                // here. This includes AB_PARAMETER, the default that ProductFieldWatcher assigns.
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(148632) + spec.ToString());
            }
            // Dividing by b0 makes the denominator's leading coefficient 1, which is why only b1
            // and b2 are stored. LoginIterator relies on that fixed leading 1 when it solves the
            // denominator.
            this.recordError.m_SingletonError = a0 / b0; 
            this.recordError.m_BroadcasterError = a1 / b0; 
            this.recordError.m_WatcherError = a2 / b0; 

            this.recordError._WorkerError = b1 / b0; 
            this.recordError.m_ParameterError = b2 / b0;

            // Apart from these four zeroed fields, the watcher keeps the defaults set by its
            // parameterless constructor.
            this.recordError.m_TagError = 0.0;
            this.recordError._ProductError = 0.0;
            this.recordError.ruleError = 0.0;
            this.recordError.m_ComparatorError = 0.0;
        }
    }
}
