/*
 * Derives two per-band arrays from a MerchantCustomer: for each entry of _ExporterCustomer,
 * ComputeDecorator stores cos(wc) in m_AdvisorError and the bandwidth term alpha in _FieldError at
 * that band's index, with spec.m_WriterCustomer as the rate. Entries whose _SchemaCustomer is 0
 * are also mapped, in order, to packed indices in _ListenerError. ConnectDecorator builds a
 * ten-entry sample at 44100 and ValidateDecorator runs the constructor on it.
 */
using System;
using System.Collections.Generic;
using LantaDex.Wrappers;
using WeldaRex.Resolver;

namespace WeldaRex.Mappers{
    public class RegAdvisorMapper{
        public double[] _FieldError;

        public double[] m_AdvisorError;

        public int observerError;
        public Dictionary<int, int> _ListenerError;

        public RegAdvisorMapper(MerchantCustomer spec){
            InvocationVisitorResolver.PopFilter();
            
            observerError = 10;

            _ListenerError = new Dictionary<int, int>();

            int bandCount = spec._ExporterCustomer.Count;
            _FieldError = new double[bandCount];
            m_AdvisorError = new double[bandCount];
            int enabledIndex = 0;
            for (int band = 0; band < bandCount; band++){

                ComputeDecorator(
                    spec._ExporterCustomer[band].m_ValueCustomer,
                    spec._ExporterCustomer[band].m_IdentifierCustomer,
                    spec.m_WriterCustomer,                      // sample rate
                    _FieldError,
                    m_AdvisorError,
                    band);

                if (spec._ExporterCustomer[band]._SchemaCustomer == 0)
                {
                    // Indices count only entries with _SchemaCustomer 0; e.g. if band 1 is
                    // skipped, band 2 maps to 1.
                    _ListenerError[band] = enabledIndex;
                    enabledIndex++;
                }
            }

            // Validation
            if (!(_FieldError.Length == m_AdvisorError.Length))
                throw new Exception("b and a don't have the same length");

            observerError = _FieldError.Length;
        }

        /// <summary>
        /// Validation function
        /// </summary>
        public static void ValidateDecorator()
        {
            new RegAdvisorMapper(ConnectDecorator());
        }

        public static MerchantCustomer ConnectDecorator()
        {
            MerchantCustomer filter = new MerchantCustomer()
            {
                m_WriterCustomer = 44100
            };

            filter.EnableSystem(31, 0.0f, 1.5f);
            filter.EnableSystem(62, 0.0f, 1.5f);
            filter.EnableSystem(125, 0.0f, 1.5f);
            filter.EnableSystem(250, 0.0f, 1.5f);
            filter.EnableSystem(500, 0.0f, 2.0f);
            filter.EnableSystem(1000, 0.0f, 3.0f);
            filter.EnableSystem(2000, 0.0f, 3.0f);
            filter.EnableSystem(4000, 0.0f, 3.0f);
            filter.EnableSystem(8000, 0.0f, 3.0f);
            filter.EnableSystem(16000, 0.0f, 3.0f);

            return filter;
        }

        /// <summary>
        /// Writes slot value4_High of pol2 and reg3 only when dir is nonzero, 0 &lt;= value &lt;
        /// dir/2 and attr &gt;= 0; otherwise both slots keep their prior contents, zero in freshly
        /// made arrays.
        /// </summary>
        public static void ComputeDecorator(double value, double attr, double dir, double[] pol2, double[] reg3, int value4_High)
        {
            if (dir == 0)
                return;

            if (value >= dir / 2.0 || value < 0 || attr < 0)
                return;

            double bwDefinition;
            double wc;
            double cosWc;
            double alpha;

            // value/attr is capped at dir/2 and attr recomputed to match; bwDefinition then turns
            // attr into octaves, e.g. attr 3 gives about 0.48.
            double q = value / attr;
            if ((q) > dir / 2.0)
            {
                q = dir / 2.0;
                attr = value / q;
            }
            bwDefinition = 2.0f * (Math.Log((Math.Sqrt(4 * attr * attr + 1) + 1) / (2 * attr))) / Math.Log(2);

            // Example: value 1000 at dir 44100 gives wc of about 0.1425 radians.
            wc = (2.0 * Math.PI * (value) / dir);
            cosWc = Math.Cos(wc);
            reg3[value4_High] = cosWc;

            double sinWc = Math.Sin(wc);
            double temp = Math.Log(2) / 2.0 * bwDefinition * wc / sinWc;
            alpha = sinWc * (Math.Sinh(temp));
            pol2[value4_High] = alpha;
        }
    
    }
}
