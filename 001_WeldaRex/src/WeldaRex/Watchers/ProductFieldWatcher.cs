/*
 * Holds one biquad section: five normalized coefficients plus derived values and configuration
 * values, with conversions between them. Coefficients arrive either from ConfigurationError, which
 * writes the fields directly, or from the XML constructor, which parses attributes and then calls
 * ManageIterator to make scaled integer copies. LoginIterator turns the numerator and denominator
 * into root pairs and rescales the numerator so its leading term is 1; AwakeIterator runs it and
 * then tests the denominator roots. DeleteIterator clones, PopIterator checks for NaN, MapIterator
 * and ForgotIterator render text, and DisableIterator feeds a PolicyListenerMap.
 */
using LantaDex.Objects;
using System;
using System.Xml;
using System.Text;
using LantaDex;
using WeldaRex.Maps;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using System.ComponentModel.Design;

namespace WeldaRex.Watchers
{
    public class ProductFieldWatcher
    {
        /// <summary>
        /// ConfigurationError zeroes these four fields, and DeleteIterator copies them. Nothing
        /// else in this class reads them or writes them.
        /// </summary>
        public double m_TagError;
        public double _ProductError;
        public double ruleError;
        public double m_ComparatorError;
        /// <summary>
        /// Numerator coefficients a0, a1 and a2, already divided by the denominator's leading term.
        /// LoginIterator later divides all three by m_SingletonError, so after that call
        /// m_SingletonError is 1.
        /// </summary>
        public double m_SingletonError;
        public double m_BroadcasterError;
        public double m_WatcherError;
        /// <summary>
        /// Denominator coefficients for z⁻¹ and z⁻². The leading denominator term is implicitly 1.
        /// </summary>
        public double _WorkerError;
        public double m_ParameterError;
        /// <summary>
        /// Integer copies of the five coefficients, scaled by attributeError and truncated toward
        /// zero. Only ManageIterator refreshes them.
        /// </summary>
        public Int32 _ComposerError;
        public Int32 m_PredicateError;
        public Int32 accountError;
        public Int32 m_PropertyError;
        public Int32 policyError;
        /// <summary>
        /// Scale factor for the integer copies, 4194304 (2^22) by default. At that scale 0.5
        /// becomes 2097152, and a coefficient of magnitude 512 or more gives a product outside the
        /// Int32 range.
        /// </summary>
        public double attributeError;
        public int globalError;
        public UInt32 m_ServerError;
        public float mappingError;
        public float configError;
        public SetterCustomerObject.ServerListenerMap m_SpecificationError;
        /// <summary>
        /// Starts true. The XML constructor clears it when the coefficient attributes fail to parse
        /// or when its own attribute does not match the true string.
        /// </summary>
        public bool _FilterError;
        /// <summary>
        /// LoginIterator sets m_GetterError (for the denominator) and _StrategyError (for the
        /// numerator) to true when it finds complex or repeated roots. In that case callbackError
        /// and _PrinterError hold a magnitude, and mockError and m_ValError hold an angle divided
        /// by π. When the flags are false, those fields hold the two real roots mapped through (x +
        /// 1)/2.
        /// </summary>
        public bool m_GetterError;
        public bool _StrategyError;
        public double callbackError;
        public double mockError;
        public double _PrinterError;
        public double m_ValError;
        public double _StructError;
        public UInt32 m_SetterError;
        public UInt32 containerError;
        public double _CollectionError;
        public double _InterpreterError;
        public double templateError;

        /// <summary>
        /// Static switch shared by all instances. When it is set, LoginIterator writes its
        /// discriminants and results to the console.
        /// </summary>
        static bool m_MerchantError = false;
        /// <summary>
        /// Sets defaults only. The five coefficients and their integer copies stay 0, which
        /// LoginIterator treats as nothing to solve.
        /// </summary>
        public ProductFieldWatcher()
        {
            InvocationVisitorResolver.PopFilter();
            this.attributeError = 4194304.0;

            this.globalError = 24;
            this.m_ServerError = 0;
            this.mappingError = 0;

            this.configError = 2.5f;

            this.m_SpecificationError = SetterCustomerObject.ServerListenerMap.AB_PARAMETER;

            this._FilterError = true;
            this.m_GetterError = true;

            this._StrategyError = true;
            this.callbackError = 0.5;
            this.mockError = 0.25;
            this._PrinterError = 1.0;
            this.m_ValError = 1.0;
            this._StructError = 1.0; // gain

            this.m_SetterError = 0;
            this.containerError = 20000;
            _CollectionError = 0; _InterpreterError = 0; templateError = 0;
        }
        /// <summary>
        /// Sets the same defaults as the parameterless constructor first, so every attribute group
        /// below that is absent or skipped falls back to them.
        /// </summary>
        public ProductFieldWatcher(XmlElement last)
        {
            InvocationVisitorResolver.PopFilter();
            this.attributeError = 4194304.0;

            this.globalError = 24;
            this.m_ServerError = 0;
            this.mappingError = 0;

            this.configError = 2.5f;

            this.m_SpecificationError = SetterCustomerObject.ServerListenerMap.AB_PARAMETER;

            this._FilterError = true;
            this.m_GetterError = true;

            this._StrategyError = true;
            this.callbackError = 0.5;
            this.mockError = 0.25;
            this._PrinterError = 1.0;
            this.m_ValError = 1.0;
            this._StructError = 1.0; // gain

            this.m_SetterError = 0;
            this.containerError = 20000;
            _CollectionError = 0; _InterpreterError = 0; templateError = 0;

            try
            {
                this.m_SingletonError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146862)));
                this.m_BroadcasterError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146872)));
                this.m_WatcherError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146882)));
                this._WorkerError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146892)));
                this.m_ParameterError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146902)));
                this.attributeError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146912)));
            }
            catch (Exception ex)
            {
                var helper = HelperField.CalculateError();
                helper.CompareError(ex);
                // A failed coefficient read is logged and not rethrown. Its only other effect is
                // clearing _FilterError, and the AND below keeps it false.
                this._FilterError = false;
            }
            // Scales the coefficients as parsed, before any LoginIterator normalization, so the
            // integer copies follow the unnormalized numerator.
            ManageIterator();

            // These three reads sit outside any try block, so a missing or malformed value throws
            // out of the constructor.
            this.m_ServerError = Convert.ToUInt32(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146926)));
            this.mappingError = Convert.ToSingle(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146938)));

            this.configError = Convert.ToSingle(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146950)));

            try
            {
                // The enum name is parsed case-insensitively. Any failure is replaced by a new
                // Exception whose message carries the raw attribute text; the original exception
                // is not attached.
                m_SpecificationError = (SetterCustomerObject.ServerListenerMap)Enum.Parse(typeof(SetterCustomerObject.ServerListenerMap), last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146956)), true);
            }
            catch (Exception) { throw new Exception(AnnotationAdvisorRule.AwakeSingleton(146976) + last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(146956))); }

            // Exact, case-sensitive comparison with the string ForgotIterator writes for a true
            // flag. Any other text, including an empty one, makes the flag false.
            this._FilterError = this._FilterError && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147022)).Equals(AnnotationAdvisorRule.AwakeSingleton(19730));

            // All six attributes must be non-empty for any of them to apply. If even one is
            // missing, the defaults true, true, 0.5, 0.25, 1.0 and 1.0 stay in place.
            if (last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147060)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147088)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147116)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147130)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147144)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147158)).Length > 0
            )
            {
                this.m_GetterError = last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147060)).Equals(AnnotationAdvisorRule.AwakeSingleton(19730));

                this._StrategyError = last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147088)).Equals(AnnotationAdvisorRule.AwakeSingleton(19730));
                this.callbackError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147116)));
                this.mockError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147130)));
                this._PrinterError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147144)));
                this.m_ValError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147158)));
            }
            // Optional attribute: when it is absent, _StructError stays 1.0.
            if (last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147172)).Length > 0)
            {
                this._StructError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147172)));
            }
            // The same all-or-nothing rule applies to these five, with defaults 0, 20000, 0, 0 and
            // 0. If all five are present but one is malformed, the conversion throws out of the
            // constructor.
            if (
            last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147218)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147266)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147316)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147350)).Length > 0
            && last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147384)).Length > 0
            )
            {
                this.m_SetterError = Convert.ToUInt32(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147218)));
                this.containerError = Convert.ToUInt32(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147266)));
                this._CollectionError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147316)));
                this._InterpreterError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147350)));
                this.templateError = Convert.ToDouble(last.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(147384)));
            }
        }
        /// <summary>
        /// De Morgan form of "any of the five coefficients is NaN". It returns true, for example,
        /// after LoginIterator divides by a zero m_SingletonError while other coefficients are
        /// nonzero, because 0/0 gives NaN.
        /// </summary>
        public bool PopIterator()
        {
            return !(!Double.IsNaN(this.m_SingletonError) && !Double.IsNaN(this.m_BroadcasterError) && !Double.IsNaN(this.m_WatcherError) && !Double.IsNaN(this._WorkerError) && !Double.IsNaN(this.m_ParameterError));
        }
        /// <summary>
        /// Field-by-field clone into a fresh instance built by the parameterless constructor. Every
        /// field is a value type, so the clone shares nothing with the source. A newly added field
        /// must also be copied here, or the clone keeps the constructor default.
        /// </summary>
        public ProductFieldWatcher DeleteIterator()
        {
            ProductFieldWatcher parameter = new ProductFieldWatcher();
            parameter.m_TagError = this.m_TagError;
            parameter._ProductError = this._ProductError;
            parameter.ruleError = this.ruleError;
            parameter.m_ComparatorError = this.m_ComparatorError;

            parameter.m_SingletonError = this.m_SingletonError;
            parameter.m_BroadcasterError = this.m_BroadcasterError;
            parameter.m_WatcherError = this.m_WatcherError;
            parameter._WorkerError = this._WorkerError;
            parameter.m_ParameterError = this.m_ParameterError;
            parameter._ComposerError = this._ComposerError;
            parameter.m_PredicateError = this.m_PredicateError;
            parameter.accountError = this.accountError;
            parameter.m_PropertyError = this.m_PropertyError;
            parameter.policyError = this.policyError;
            parameter.attributeError = this.attributeError;
            parameter.globalError = this.globalError;

            parameter.m_ServerError = this.m_ServerError;
            parameter.mappingError = this.mappingError;

            parameter.configError = this.configError;
            parameter.m_SpecificationError = this.m_SpecificationError;

            parameter._FilterError = this._FilterError;
            parameter.m_GetterError = this.m_GetterError;
            parameter._StrategyError = this._StrategyError;
            parameter.callbackError = this.callbackError;
            parameter.mockError = this.mockError;
            parameter._PrinterError = this._PrinterError;
            parameter.m_ValError = this.m_ValError;
            parameter._StructError = this._StructError;

            parameter.m_SetterError = this.m_SetterError;
            parameter.containerError = this.containerError;
            parameter._CollectionError = this._CollectionError;
            parameter._InterpreterError = this._InterpreterError;
            parameter.templateError = this.templateError;
            return parameter;
        }

        /// <summary>
        /// Calls LoginIterator first, which rescales the numerator and recomputes the root fields
        /// before any test. With complex or repeated denominator roots, the result is whether the
        /// magnitude callbackError (√m_ParameterError) is exactly 1.0. With real roots, it is
        /// whether either mapped root is exactly 1.0, meaning a root at 1. The comparisons are
        /// exact, so 0.9999999 gives false. If all coefficients are zero, the existing flag and
        /// values are tested unchanged.
        /// </summary>
        public bool AwakeIterator()
        {
            LoginIterator();
            if (this.m_GetterError)
            {
                return this.callbackError == 1.0;
            }
            else
            {
                return this.callbackError == 1.0 || this.mockError == 1.0;
            }
        }

        public void LoginIterator()
        {
            // When all five coefficients are zero (the parameterless default), every field is left
            // unchanged and the root fields keep their previous values.
            if (this.m_SingletonError == 0.0 && this.m_BroadcasterError == 0.0 && this.m_WatcherError == 0.0 && this._WorkerError == 0.0 && this.m_ParameterError == 0.0) return;

            // The numerator is treated as the quadratic a·x² + b·x + c, with a = m_SingletonError.
            double a = this.m_SingletonError;
            double b = this.m_BroadcasterError;
            double c = this.m_WatcherError;
            double d = Math.Pow(b, 2.0) - 4.0 * a * c;
            // A positive discriminant means two distinct real roots. The smaller one comes first
            // when a > 0, and each is mapped by (x + 1)/2, so a root at −1 maps to 0 and a root at
            // 1 maps to 1.
            if (d > 0.0)
            {
                if (m_MerchantError) Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147418) + d.ToString());
                this._StrategyError = false;
                this._PrinterError = (-b - Math.Sqrt(d)) / 2 / a;
                this.m_ValError = (-b + Math.Sqrt(d)) / 2 / a;
                this._PrinterError = (this._PrinterError + 1.0) / 2.0;
                this.m_ValError = (this.m_ValError + 1.0) / 2.0;
            }
            else
            {
                if (m_MerchantError) Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147452) + d.ToString());
                this._StrategyError = true;
                // With a zero or negative discriminant, b² + |d| equals 4ac, so the magnitude is
                // √(c/a) and the angle atan2(√|d|, −b)/π lies in [0, 1]. Numerator 1, 0, 1 gives d
                // = −4, magnitude 1 and angle 0.5. Numerator 1, 2, 1 gives d = 0, magnitude 1 and
                // angle 1.
                this._PrinterError = Math.Sqrt((Math.Pow(b, 2.0) + Math.Abs(d)) / 4 / Math.Pow(a, 2.0));
                this.m_ValError = Math.Atan2(Math.Sqrt(Math.Abs(d)), -b) / Math.PI;
            }

            // The denominator gets the same treatment, with its leading term fixed at 1 because
            // ConfigurationError divided by b0. Here the complex-case magnitude is
            // √m_ParameterError.
            a = 1.0;
            b = this._WorkerError;
            c = this.m_ParameterError;
            d = Math.Pow(b, 2.0) - 4.0 * a * c;
            if (d > 0.0)
            {
                if (m_MerchantError) Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147480) + d.ToString());
                this.m_GetterError = false;
                this.callbackError = (-b - Math.Sqrt(d)) / 2 / a;
                this.mockError = (-b + Math.Sqrt(d)) / 2 / a;
                this.callbackError = (this.callbackError + 1.0) / 2.0;
                this.mockError = (this.mockError + 1.0) / 2.0;
            }
            else
            {
                if (m_MerchantError) Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147514) + d.ToString());
                this.m_GetterError = true;
                this.callbackError = Math.Sqrt((Math.Pow(b, 2.0) + Math.Abs(d)) / 4 / Math.Pow(a, 2.0));
                this.mockError = Math.Atan2(Math.Sqrt(Math.Abs(d)), -b) / Math.PI;
            }

            // Moves the numerator's overall scale into _StructError and leaves m_SingletonError at
            // 1; the roots found above do not change with this scaling. For example, a0 = 0.2 sets
            // _StructError to 0.2. A second call sees a leading coefficient of 1 and overwrites
            // _StructError with 1. The integer copies are not refreshed here, so call
            // ManageIterator afterwards if they must match.
            this._StructError = this.m_SingletonError;
            this.m_SingletonError /= this._StructError;
            this.m_BroadcasterError /= this._StructError;
            this.m_WatcherError /= this._StructError;

            // Prints the normalized coefficients and the root fields, only when m_MerchantError is
            // set.
            if (m_MerchantError)
            {
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147542));

                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146092) + this.m_SingletonError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146102) + this.m_BroadcasterError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146112) + this.m_WatcherError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146122) + this._WorkerError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(146132) + this.m_ParameterError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147700));

                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147726) + this.m_GetterError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147756) + this.callbackError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147772) + this.mockError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147788) + this._StrategyError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147818) + this._PrinterError.ToString());
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(147834) + this.m_ValError.ToString());

                Console.WriteLine("");
            }
        }

        /// <summary>
        /// The casts truncate toward zero. At the default scale, 0.3 × 4194304 = 1258291.2 becomes
        /// 1258291, and −0.3 becomes −1258291.
        /// </summary>
        public void ManageIterator()
        {
            this._ComposerError = (int)(this.m_SingletonError * this.attributeError);
            this.m_PredicateError = (int)(this.m_BroadcasterError * this.attributeError);
            this.accountError = (int)(this.m_WatcherError * this.attributeError);
            this.m_PropertyError = (int)(this._WorkerError * this.attributeError);
            this.policyError = (int)(this.m_ParameterError * this.attributeError);
        }
        /// <summary>
        /// Returns a leading newline followed by one labeled line for each of the five
        /// coefficients, with values in default current-culture formatting.
        /// </summary>
        public String MapIterator()
        {
            StringBuilder str = new StringBuilder();
            str.Append(Environment.NewLine);
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147850) + this.m_SingletonError.ToString()).Append(Environment.NewLine);
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147864) + this.m_BroadcasterError.ToString()).Append(Environment.NewLine);
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147878) + this.m_WatcherError.ToString()).Append(Environment.NewLine);
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147892) + this._WorkerError.ToString()).Append(Environment.NewLine);
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147906) + this.m_ParameterError.ToString()).Append(Environment.NewLine);
            return str.ToString();
        }

        /// <summary>
        /// Renders the coefficients, the configuration fields and the root fields as one string,
        /// each value between its label string and the separator string. Booleans are written as
        /// the true string that the XML constructor compares against, or as a second string. The
        /// four fields zeroed by ConfigurationError, the integer copies and globalError are not
        /// included.
        /// </summary>
        public String ForgotIterator()
        {
            StringBuilder str = new StringBuilder();
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147920));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147940) + this.m_SingletonError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147956) + this.m_BroadcasterError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147972) + this.m_WatcherError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(147988) + this._WorkerError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148004) + this.m_ParameterError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148020) + this.attributeError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148040) + this.m_ServerError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148058) + this.mappingError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148076) + this.configError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148088) + this.m_SpecificationError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148114) + (this._FilterError ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890)) + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148158) + (this.m_GetterError ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890)) + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148192) + (this._StrategyError ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890)) + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148226) + this.callbackError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148246) + this.mockError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148266) + this._PrinterError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148286) + this.m_ValError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148306) + this._StructError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148358) + this.m_SetterError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148412) + this.containerError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148468) + this._CollectionError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148508) + this._InterpreterError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(148548) + this.templateError.ToString() + AnnotationAdvisorRule.AwakeSingleton(69216));
            str.Append(AnnotationAdvisorRule.AwakeSingleton(85060)).Append(Environment.NewLine);
            return str.ToString();
        }
        /// <summary>
        /// Builds a PolicyListenerMap from the spec, three configuration values and _FilterError.
        /// It then passes this instance itself to CountSystem, not a DeleteIterator clone.
        /// </summary>
        public PolicyListenerMap DisableIterator()
        {
            var liMap = new PolicyListenerMap();
            liMap.DefineSystem(this.m_SpecificationError);
            liMap.m_ValueCustomer = this.m_ServerError;
            liMap.m_ProducerCustomer = this.mappingError;
            liMap.m_IdentifierCustomer = this.configError;
            liMap._WrapperCustomer = this._FilterError;
            liMap.CountSystem(this);
            return liMap;
        }
    }
}
