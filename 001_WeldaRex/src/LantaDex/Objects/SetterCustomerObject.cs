/*
 * Turns a list of filter descriptions into five-value coefficient sets, then into fixed-point
 * integer strings written back onto the same input object. The constructor first splits the
 * input's level into a mantissa and an exponent with VerifyIterator. It then fills each map's
 * filter with coefficients from one of the design helpers or from ConfigurationError, and keeps
 * the enabled ones. Next it picks a headroom shift, quantizes every enabled filter at
 * 2^(bitWidth-1-scaleShift) into a fixed-length string array, and in the Music and Audio modes
 * derives response data through CandidatePublisherDef. The static m_StatusError flag gates all
 * diagnostic logging, and PatchIterator turns a mantissa and shift back into decibels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.Consumers;
using WeldaRex.Maps;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;
using LantaDex.Definitions;
using LantaDex.Services;
using LantaDex.Wrappers;

namespace LantaDex.Objects
{
    public class SetterCustomerObject
    {
        /// <summary>
        /// Populated by the constructor and exposed through FilterCoefs; it is a separate object
        /// from the CodeError built from the input at the end of the constructor.
        /// </summary>
        private CodeError m_SystemError;

        /// <summary>
        /// Static, so one setting turns diagnostic logging on or off for every instance and for
        /// CreateIterator.
        /// </summary>
        internal static bool m_StatusError;

        public CodeError FilterCoefs
        {
            get
            {
                return m_SystemError;
            }
        }

        /// <summary>
        /// All results land on ident: _ImporterCustomer gets the string table, and for Music and
        /// Audio m_ClientCustomer, queueCustomer and _EventCustomer get response data. The map loop
        /// must run before the publishers and shift calculations, because both read the
        /// coefficients it writes.
        /// </summary>
        public SetterCustomerObject(MerchantCustomer ident, bool callerclose, bool checkcontrol, ComparatorConsumer x2, EvtSeekFlags item3)
        {
            InvocationVisitorResolver.PopFilter();
            m_SystemError = new CodeError();
            int shift = 0;
            int gainValue = 0;
            // shift and gainValue start at 0 and stay there when the level is NaN or infinite,
            // since VerifyIterator then leaves its ref arguments untouched. In Music and Audio the
            // per-filter scaling later adds to this same shift.
            VerifyIterator(ident._RecordCustomer, ref gainValue, ref shift, callerclose, x2, item3);

            List<ProductFieldWatcher> activeFilters = new List<ProductFieldWatcher>();
            List<ProductFieldWatcher> allFilters = new List<ProductFieldWatcher>();
            foreach (PolicyListenerMap map in ident._ExporterCustomer)
            {
                // AB_PARAMETER and POLE_ZERO fall through with no recalculation, so whatever
                // coefficients their filter already holds are kept and still go into the lists
                // below.
                if (map.AssetSystem() == ServerListenerMap.AB_PARAMETER)
                {
                }
                else
                {
                    if (map.AssetSystem() == ServerListenerMap.POLE_ZERO)
                    {
                    }
                    else
                    {
                        if (map.AssetSystem() == ServerListenerMap.ALL_PASS)
                        {
                            // A zero frequency skips the map entirely, so it reaches neither list,
                            // unlike the shelving and HPF1 cases, which have no such check.
                            if (map.m_ValueCustomer == 0u)
                            {
                                continue;
                            }
                            // WriteIterator takes the first argument as the frequency and the
                            // second as q.
                            map.ConcatSystem(WriteIterator(map.m_ValueCustomer, map.m_IdentifierCustomer, ident.m_WriterCustomer));
                        }
                        else
                        {
                            if (map.AssetSystem() == ServerListenerMap.HPF1)
                            {
                                map.ConcatSystem(SortIterator(map.m_ValueCustomer, map.m_IdentifierCustomer, ident.m_WriterCustomer));
                            }
                            else
                            {
                                if (map.AssetSystem() == ServerListenerMap.SHELVING1)
                                {
                                    // SHELVING1 and SHELVING2 work on the filter object returned
                                    // by DeleteIterator and read their frequencies and gains from
                                    // its fields, not from the map.
                                    map.ConcatSystem(PrepareIterator(map.LogoutSystem().DeleteIterator(), ident.m_WriterCustomer));
                                }
                                else
                                {
                                    if (map.AssetSystem() == ServerListenerMap.SHELVING2)
                                    {
                                        map.ConcatSystem(SetIterator(map.LogoutSystem().DeleteIterator(), ident.m_WriterCustomer));
                                    }
                                    else
                                    {
                                        if (map.m_ValueCustomer == 0u)
                                        {
                                            continue;
                                        }
                                        // Every remaining type, PEAK through NOTCH, is designed by
                                        // ConfigurationError, which also receives the map's
                                        // producer field.
                                        ConfigurationError generator = new ConfigurationError(map.AssetSystem(), map.m_ProducerCustomer, map.m_ValueCustomer, map.m_IdentifierCustomer, ident.m_WriterCustomer);
                                        map.ConcatSystem(generator.GetIterator());
                                    }
                                }
                            }
                        }
                    }
                }
                // The enable flag is copied onto the filter. Only enabled filters are quantized,
                // while allFilters keeps every map that was not skipped.
                map.LogoutSystem()._FilterError = map._WrapperCustomer;
                if (map._WrapperCustomer)
                {
                    activeFilters.Add(map.LogoutSystem());
                }
                allFilters.Add(map.LogoutSystem());
            }
            // Guarantees at least one filter to quantize; this one has only its first coefficient
            // set to 1.
            if (activeFilters.Count == 0)
            {
                ProductFieldWatcher unityFilter = new ProductFieldWatcher();
                unityFilter.m_SingletonError = 1;
                activeFilters.Add(unityFilter);
            }
            // For MD with PRU281 the active list is padded to two entries, so a single enabled
            // filter is followed by one more whose first coefficient is 1.
            if (x2 == ComparatorConsumer.MD && item3 == EvtSeekFlags.PRU281)
            {
                if (activeFilters.Count == 1)
                {
                    ProductFieldWatcher paddingFilter = new ProductFieldWatcher();
                    paddingFilter.m_SingletonError = 1;
                    activeFilters.Add(paddingFilter);
                }
            }
            // Stays 0 outside Music and Audio; in those modes it later replaces slot 3 of the
            // string table.
            int maxLevel = 0;
            if (x2 == ComparatorConsumer.Music || x2 == ComparatorConsumer.Audio)
            {
                CandidatePublisherDef publisher = new CandidatePublisherDef(activeFilters, false);
                ident.m_ClientCustomer = publisher.ListIterator(ident._RecordCustomer, ident.m_WriterCustomer).ToArray<double>();
                ident.queueCustomer = publisher.QueryIterator(ident._RecordCustomer, ident.m_WriterCustomer);
                ident._EventCustomer = publisher.PushIterator(ident.m_WriterCustomer);
                // Starting at -100 means an empty response leaves maxLevel at -100. The rounding
                // below turns 3.2 into 4 and keeps 5.0 as 5; because the cast truncates toward
                // zero, -2.5 becomes -1.
                double peak = -100;
                foreach (double[] point in ident.queueCustomer)
                {
                    if (point[1] > peak)
                    {
                        peak = point[1];
                    }
                }
                if ((peak - (int)peak) != 0)
                {
                    maxLevel = (int)peak + 1;
                }
                else
                {
                    maxLevel = (int)peak;
                }
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146062) + maxLevel);
            }
            // PRU281 and the Music and Audio modes fix the shift at 1. Otherwise CreateIterator
            // derives it from the largest coefficient, so that every coefficient times 2^-shift
            // stays below 1 within the bit width.
            int scaleShift = item3 == EvtSeekFlags.PRU281 ? 1 : CreateIterator(activeFilters);
            if (x2 == ComparatorConsumer.Music || x2 == ComparatorConsumer.Audio) scaleShift = 1;
            if (m_StatusError)
            {
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146480) + x2.ToString() + AnnotationAdvisorRule.AwakeSingleton(146502) + ident.m_WriterCustomer.ToString() + AnnotationAdvisorRule.AwakeSingleton(146534) + scaleShift);
            }
            if (x2 == ComparatorConsumer.Audio || x2 == ComparatorConsumer.Music)
            {
                foreach (ProductFieldWatcher filter in activeFilters)
                {
                    double[] coefs = new double[5];
                    coefs[0] = filter.m_SingletonError;
                    coefs[1] = filter.m_BroadcasterError;
                    coefs[2] = filter.m_WatcherError;
                    coefs[3] = filter._WorkerError;
                    coefs[4] = filter.m_ParameterError;
                    int filterShift;
                    double maxAbs = 0;
                    // Only the three numerator coefficients count here. For example, a largest
                    // magnitude of 4.6 gives filterShift 2, so b0, b1 and b2 are divided by 4 and
                    // shift grows by 2; magnitudes below 2 leave the filter unchanged. Because
                    // shift accumulates over the filters, it records the total gain taken out of
                    // the chain.
                    for (int k = 0; k < 3; k++)
                    {
                        double absValue = coefs[k];
                        if (coefs[k] < 0) absValue = -coefs[k];
                        if (absValue > maxAbs) maxAbs = absValue;
                    }
                    filterShift = (int)(maxAbs / 2);
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146568) + filterShift);
                    if (filterShift > 0)
                    {
                        shift += filterShift;
                        filter.m_SingletonError = filter.m_SingletonError * Math.Pow(2, -filterShift);
                        filter.m_BroadcasterError = filter.m_BroadcasterError * Math.Pow(2, -filterShift);
                        filter.m_WatcherError = filter.m_WatcherError * Math.Pow(2, -filterShift);
                    }
                }
            }
            // These are the values FilterCoefs exposes; the quantized coefficients exist only as
            // strings in the table.
            m_SystemError._ParamError = shift;
            m_SystemError._InvocationError = ident._RecordCustomer;
            m_SystemError.m_ImporterError = activeFilters.ToArray();
            m_SystemError.clientError = allFilters.ToArray();
            m_SystemError.m_ProxyError = activeFilters.Count;
            m_SystemError.queueError = scaleShift;
            // The table opens with four header values in this order: active filter count, level
            // mantissa, total shift and headroom shift. Slot 3 may be overwritten at the end.
            List<string> values = new List<string>();
            values.Add(activeFilters.Count.ToString());
            values.Add(gainValue.ToString());
            values.Add(shift.ToString());
            values.Add(scaleShift.ToString());

            int bitWidth = CancelIterator(item3, x2);
            // For the default 24-bit width and a shift of 1, the scale is 2^22 = 4194304, so a
            // coefficient of 0.5 becomes 2097152.
            double scale = Math.Pow(2, bitWidth - 1 - scaleShift);
            if (m_StatusError)
            {
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146602) + scaleShift);
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146632) + ident._RecordCustomer);
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146664) + scale);
            }
            foreach (ProductFieldWatcher filter in activeFilters)
            {
                if (m_StatusError) HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146684) + filter.MapIterator());
                filter.attributeError = scale;
                filter.globalError = bitWidth;
                // The width and scale are set and ManageIterator runs before the coefficients are
                // read, so anything it changes shows up in the table.
                filter.ManageIterator();
                // Audio truncates toward zero while every other mode rounds to nearest; a scaled
                // value of 0.7 becomes 0 in Audio and 1 otherwise.
                if (x2 == ComparatorConsumer.Audio)
                {
                    values.Add(((int)(filter.m_SingletonError * scale)).ToString());
                    values.Add(((int)(filter.m_BroadcasterError * scale)).ToString());
                    values.Add(((int)(filter.m_WatcherError * scale)).ToString());
                    values.Add(((int)(filter._WorkerError * scale)).ToString());
                    values.Add(((int)(filter.m_ParameterError * scale)).ToString());

                }
                else
                {
                    values.Add(((int)Math.Round(filter.m_SingletonError * scale)).ToString());
                    values.Add(((int)Math.Round(filter.m_BroadcasterError * scale)).ToString());
                    values.Add(((int)Math.Round(filter.m_WatcherError * scale)).ToString());
                    values.Add(((int)Math.Round(filter._WorkerError * scale)).ToString());
                    values.Add(((int)Math.Round(filter.m_ParameterError * scale)).ToString());
                }
            }
            // Pads to 54 entries, which is four header values plus ten filters of five. With more
            // than ten filters the count is negative, the loop does nothing and the table is
            // longer.
            int padCount = 54 - values.Count;
            for (int k = 0; k < padCount; k++) values.Add(AnnotationAdvisorRule.AwakeSingleton(28658));
            ident._ImporterCustomer = values.ToArray<string>();
            // Built from ident after _ImporterCustomer is set. It is used only for logging and the
            // Music republish, and is not stored in m_SystemError.
            CodeError result = new CodeError(ident, x2, item3);
            if (m_StatusError)
            {
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146694) + result._InvocationError);
                foreach (ProductFieldWatcher filter in result.m_ImporterError)
                {
                    HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146726) + filter.MapIterator());
                }
            }
            if (x2 != ComparatorConsumer.Audio)
            {
                if (x2 == ComparatorConsumer.Music)
                {
                    // Music recomputes the response from the new CodeError's filters, this time
                    // passing checkcontrol, and replaces the data computed earlier with false;
                    // m_ClientCustomer is not refreshed.
                    List<ProductFieldWatcher> filters = new List<ProductFieldWatcher>();
                    filters.AddRange(result.m_ImporterError);
                    CandidatePublisherDef finalPublisher = new CandidatePublisherDef(filters, checkcontrol);
                    ident.queueCustomer = finalPublisher.QueryIterator(ident._RecordCustomer, ident.m_WriterCustomer);
                    ident._EventCustomer = finalPublisher.PushIterator(ident.m_WriterCustomer);
                }
            }
            if (x2 == ComparatorConsumer.Music || x2 == ComparatorConsumer.Audio)
            {
                // Slot 3 held the headroom shift; these modes store the rounded-up response peak
                // there instead.
                ident._ImporterCustomer[3] = maxLevel.ToString();
            }
            if (x2 == ComparatorConsumer.HT)
            {
                // Sets bit 16 (65536) on whatever slot 3 holds, so a shift of 2 becomes 65538.
                // Convert.ToInt32 requires the slot to hold an integer string.
                int flags = Convert.ToInt32(ident._ImporterCustomer[3]) | 65536;
                ident._ImporterCustomer[3] = flags.ToString();
            }
        }

        /// <summary>
        /// The numeric values matter only through the AssetSystem comparisons in the constructor;
        /// every name before POLE_ZERO is routed to ConfigurationError.
        /// </summary>
        public enum ServerListenerMap : int
        {
            PEAK = 0,
            LOWSH = 1,
            HIGHSH = 2,
            LPF1 = 3,
            LPF2 = 4,
            HPF1 = 5,
            HPF = 6,
            BPF = 7,
            NOTCH = 8,
            POLE_ZERO = 9,
            AB_PARAMETER = 10,
            ALL_PASS = 11,
            SHELVING1 = 12,
            SHELVING2 = 13
        }

        /// <summary>
        /// Returns the bit width used for the quantization scale: 28 only for PRU327 with FF, and
        /// 24 for every other pair.
        /// </summary>
        public static int CancelIterator(EvtSeekFlags task, ComparatorConsumer ord)
        {
            if (task == EvtSeekFlags.PRU327)
            {
                if (ord == ComparatorConsumer.FF)
                {
                    return 28;
                }
            }
            return 24;
        }

        /// <summary>
        /// Cascades two first-order sections that share a base gain; gains are read in decibels,
        /// and the two outer gains are taken relative to the base. Each section contributes a zero
        /// and a pole (1-k)/(1+k), and the lines below expand (1 - z1 x)(1 - z2 x), so b1 =
        /// -G(z1+z2) and b2 = G·z1·z2. The passed filter is modified in place and returned.
        /// </summary>
        private ProductFieldWatcher SetIterator(ProductFieldWatcher filter, double sampleRate)
        {
            double freq1 = filter.m_SetterError;
            double freq2 = filter.containerError;
            double gain1 = filter._CollectionError;
            double baseGain = filter.templateError;
            double gain2 = filter._InterpreterError;
            double rel1 = gain1 - baseGain;
            double rel2 = gain2 - baseGain;
            double w1 = 2 * Math.PI * freq1 / sampleRate;
            double w2 = 2 * Math.PI * freq2 / sampleRate;
            // Converts decibels to linear amplitude: 6 dB gives about 1.995 and 0 dB gives 1.
            double lin1 = Math.Pow(10, rel1 / 20);
            double lin2 = Math.Pow(10, rel2 / 20);
            double linBase = Math.Pow(10, baseGain / 20);
            double k1 = 4 * Math.Tan(w1 / 2) / (1 + lin1);
            double k2 = (1 + lin2) * Math.Tan(w2 / 2) / 4;
            double g1 = (1 + k1 * lin1) / (1 + k1);
            double g2 = lin2 * (1 + k2 / lin2) / (1 + k2);
            double b0 = linBase * g1 * g2;
            double b1 = -(linBase * g1 * g2 * ((1 - k1 * lin1) / (1 + k1 * lin1) + (lin2 - k2) / (lin2 + k2)));
            double b2 = linBase * g1 * g2 * ((1 - k1 * lin1) / (1 + k1 * lin1)) * ((lin2 - k2) / (lin2 + k2));
            double a0 = 1;
            // The denominator comes from the same expansion using the two poles. a0 is 1, so the
            // divisions below change nothing.
            double a1 = -((1 - k1) / (1 + k1) + (1 - k2) / (1 + k2));
            double a2 = ((1 - k1) / (1 + k1)) * ((1 - k2) / (1 + k2));
            filter.m_SingletonError = b0 / a0;
            filter.m_BroadcasterError = b1 / a0;
            filter.m_WatcherError = b2 / a0;
            filter._WorkerError = a1 / a0;
            filter.m_ParameterError = a2 / a0;
            return filter;
        }

        /// <summary>
        /// A first-order section with overall gain gain2 and a relative ratio for gain1. When the
        /// two gains are equal, the ratio is 1, the zero (1-k)/(1+k) equals the pole and the result
        /// is a flat gain of lin2. b2 and a2 are zero, so the five-value layout still holds.
        /// </summary>
        private ProductFieldWatcher PrepareIterator(ProductFieldWatcher filter, double sampleRate)
        {
            double freq = filter.m_SetterError;
            double gain1 = filter._CollectionError;
            double gain2 = filter._InterpreterError;
            double w = 2 * Math.PI * freq / sampleRate;
            double lin2 = Math.Pow(10, gain2 / 20);
            double ratio = Math.Pow(10, (gain1 - gain2) / 20);
            double k = 4 * Math.Tan(w / 2) / (1 + ratio);
            double b0 = lin2 * (1 + k * ratio) / (1 + k);
            double b1 = -b0 * (1 - k * ratio) / (1 + k * ratio);
            double b2 = 0;
            double a0 = 1;
            double a1 = -(1 - k) / (1 + k);
            double a2 = 0;
            filter.m_SingletonError = b0 / a0;
            filter.m_BroadcasterError = b1 / a0;
            filter.m_WatcherError = b2 / a0;
            filter._WorkerError = a1 / a0;
            filter.m_ParameterError = a2 / a0;
            return filter;
        }

        /// <summary>
        /// A first-order highpass from the bilinear transform with t = tan(πf/fs); b0 and b1 sum to
        /// zero, so the DC response is zero. For f = 12000 and fs = 48000, t = 1, which gives b0 =
        /// 0.5, b1 = -0.5 and a1 = 0. A new filter object is returned.
        /// </summary>
        private ProductFieldWatcher SortIterator(double frequency, double q, double sampleRate)
        {
            double t = Math.Tan(Math.PI * frequency / sampleRate);
            double b0 = 1d;
            double b1 = -1d;
            double b2 = 0;
            double a0 = 1 + t;
            double a1 = t - 1;
            double a2 = 0;
            ProductFieldWatcher result = new ProductFieldWatcher();
            result.m_SingletonError = b0 / a0;
            result.m_BroadcasterError = b1 / a0;
            result.m_WatcherError = b2 / a0;
            result._WorkerError = a1 / a0;
            result.m_ParameterError = a2 / a0;
            return result;
        }

        /// <summary>
        /// A second-order allpass: before dividing, the numerator is the denominator reversed (b0 =
        /// a2, b1 = a1, b2 = a0), which gives unit magnitude at every frequency. alpha grows as q
        /// shrinks.
        /// </summary>
        private ProductFieldWatcher WriteIterator(double frequency, double q, double sampleRate)
        {
            double w = 2 * Math.PI * frequency / sampleRate;
            double alpha = Math.Sin(w) / (2 * q);
            double a0 = 1 + alpha;
            double a1 = -2 * Math.Cos(w);
            double a2 = 1 - alpha;
            double b0 = 1 - alpha;
            double b1 = -2 * Math.Cos(w);
            double b2 = 1 + alpha;
            ProductFieldWatcher result = new ProductFieldWatcher();
            result.m_SingletonError = b0 / a0;
            result.m_BroadcasterError = b1 / a0;
            result.m_WatcherError = b2 / a0;
            result._WorkerError = a1 / a0;
            result.m_ParameterError = a2 / a0;
            return result;
        }

        /// <summary>
        /// Takes the largest absolute value of all five coefficients across every filter and halves
        /// it until it drops below 1, counting the halvings. For example, 1.9 gives 1, exactly 1.0
        /// also gives 1, and 4.0 gives 3 (2, 1, 0.5); an empty list, or values all below 1, give 0.
        /// </summary>
        private int CreateIterator(List<ProductFieldWatcher> filters)
        {
            double maxCoef = 0;
            double filterMax = 0;
            foreach (ProductFieldWatcher filter in filters)
            {
                double[] coefs = new double[5];
                coefs[0] = filter.m_SingletonError;
                coefs[1] = filter.m_BroadcasterError;
                coefs[2] = filter.m_WatcherError;
                coefs[3] = filter._WorkerError;
                coefs[4] = filter.m_ParameterError;
                filterMax = 0;
                for (int k = 0; k < 5; k++)
                {
                    double absValue = coefs[k];
                    if (coefs[k] < 0) absValue = -coefs[k];
                    if (absValue > filterMax) filterMax = absValue;
                }
                if (filterMax > maxCoef)
                {
                    maxCoef = filterMax;
                }
            }
            int shift = 0;
            while (true)
            {
                if (maxCoef < 1)
                {
                    break;
                }
                maxCoef /= 2;
                shift++;
            }
            // The logged maximum is the already halved value, not the original.
            if (m_StatusError)
            {
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146736) + maxCoef);
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(146602) + shift);
            }
            if (shift == 0) return shift; else return shift;
        }

        /// <summary>
        /// Reverses the mantissa and shift encoding. It scales var1_count by 1/8388607, doubles it
        /// maxcounter times, reports the sign through role and returns 20·log10 of the magnitude
        /// rounded to three decimals. For example, 4194304 with one doubling is about 1.0000001 and
        /// rounds to 0 dB; a count of 0 gives negative infinity.
        /// </summary>
        public static double PatchIterator(int var1_count, int maxcounter, ref bool role)
        {
            double level = var1_count / 8388607.0;
            for (int k = 0; k < maxcounter; k++)
            {
                level *= 2;
            }
            if (level < 0) role = true; else role = false;
            level = Math.Log10(Math.Abs(level)) * 20;
            level = Math.Round(level, 3);
            return level;
        }

        /// <summary>
        /// Splits a decibel level into a mantissa scaled by 8388607, written to cfg, and a halving
        /// count, written to comp; isv2 negates the mantissa. For NaN or infinite input, neither
        /// ref argument is written.
        /// </summary>
        public static void VerifyIterator(double setup, ref int cfg, ref int comp, bool isv2, ComparatorConsumer setup3, EvtSeekFlags token4)
        {
            if (double.IsNaN(setup) || double.IsInfinity(setup))
            {
            }
            else
            {
                double level = setup;
                level = Math.Pow(10, level / 20);
                comp = 0;
                // For PRU281 with MD or FB the level is not normalized: comp stays 0 and the
                // mantissa is the raw linear gain times 8388607. Levels above 36 dB throw.
                if (token4 == EvtSeekFlags.PRU281 && (setup3 == ComparatorConsumer.MD || setup3 == ComparatorConsumer.FB))
                {
                    if (setup > 36) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(146762));
                    comp = 0;
                }
                else
                {
                    // Halves until the linear level is below 1, so 0 dB gives a level of 0.5 and
                    // comp 1.
                    while (level >= 1)
                    {
                        level /= 2;
                        comp++;
                    }
                    if (setup3 == ComparatorConsumer.Audio)
                    {
                        Console.WriteLine("");
                    }
                    else if (setup3 == ComparatorConsumer.Music)
                    {
                        // Keeps halving while bit 21 or 22 of the rounded mantissa is set, which
                        // stops once the mantissa is below 2^21. For 0 dB the mantissa goes
                        // 4194304, then 2097152, then 1048576, so comp ends at 3 and cfg at
                        // 1048576.
                        int raw = (int)Math.Round(level * 8388607.0);
                        int topBits = (raw >> 21) & 3;
                        while (topBits > 0)
                        {
                            level /= 2;
                            comp++;
                            raw = (int)Math.Round(level * 8388607.0);
                            topBits = (raw >> 21) & 3;
                        }
                    }
                    else
                    {
                        // Other modes always end with at least six halvings; 0 dB gives comp 6, a
                        // level of 1/64 and cfg 131072.
                        while (comp < 6)
                        {
                            level /= 2;
                            comp++;
                        }
                    }
                }

                // Audio truncates the mantissa while other modes round, the same split as the
                // coefficient quantization in the constructor.
                if (setup3 == ComparatorConsumer.Audio)
                {
                    cfg = (int)(level * 8388607.0);
                }
                else
                {
                    cfg = (int)Math.Round(level * 8388607.0);
                }
                if (isv2)
                {
                    cfg = cfg * (-1);
                }
            }
        }
    }
}
