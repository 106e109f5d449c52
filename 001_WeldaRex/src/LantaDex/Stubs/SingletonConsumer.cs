/*
 * Holds one configuration set: sample-rate and clock values, an event-type index, option strings,
 * a string-to-string map, a keyed map of CodeError entries and a nested key=value option block.
 * SearchTag fills the fields from XML children that carry a val attribute. CompareTag writes the
 * current fields and every non-null CodeError entry back out as XML text. ViewTag resets most
 * fields and empties both maps. A private change flag is raised by InsertTag, by PublishTag and by
 * ChangeTag when a value is new or different, and ConnectTag reports it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using WeldaRex.Filters;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace LantaDex.Stubs
{
    public class SingletonConsumer
    {
        #region [ ttt ] 변수 선언 [ ttt ]
        /// <summary>
        /// Public, mutable static tables shared by every instance, so a change made through one
        /// reference is seen by all of them.
        /// </summary>
        public static double[] m_BroadcasterConsumer = { 50781.25, 101562.5, 203125, 406250, 812500, 15931.4, 32500 };
        public static double[] watcherConsumer = { 13e6, 6.5e6 };
        public static double[] workerConsumer = { 44100, 48000, 88200, 96000 };
        public static double[] parameterConsumer = { 15931.4, 32500 };

        public static readonly double m_ComposerConsumer = 101562.5;
        public static readonly double m_PredicateConsumer = 203125;
        public static readonly double accountConsumer = 406250;
        public static readonly double propertyConsumer = 812500;
        public static readonly double policyConsumer = 15931.4;
        public static readonly double m_AttributeConsumer = 32500;

        /// <summary>
        /// Starts at the same value that ViewTag restores, so a fresh instance and a reset one
        /// agree on the sampling frequency.
        /// </summary>
        private double _GlobalConsumer = m_PredicateConsumer; // 샘플링 주파수 = 203,125
        private double serverConsumer = 44100;
        /// <summary>
        /// ViewTag does not reset this field, so after a reset it keeps whatever the constructor,
        /// SearchTag or the SampleRateHT setter last stored.
        /// </summary>
        private double mappingConsumer = policyConsumer;
        private double _ConfigConsumer = 13e6 / 1;

        public static string[] m_StrategyConsumer = { "NO", "AVERAGE", "DERIV" };

        private bool specificationConsumer = false;
        public bool filterConsumer = false;
        /// <summary>
        /// Event-type index. LogoutTag turns it into a tag and CompareTag writes it as eventtype.
        /// CalcTag and RestartTag instead read the field of the same name on the status object they
        /// fetch, and use it to index tables where only 0 to 3 are valid.
        /// </summary>
        public int m_GetterConsumer = 0;

        /// <summary>
        /// Defaults to "NO", the first entry of m_StrategyConsumer, and SearchTag falls back to the
        /// same value when its element is missing.
        /// </summary>
        public string _CallbackConsumer = m_StrategyConsumer[0];



        public string _ValConsumer = "";

        public static readonly string mockConsumer = "MFC", m_PrinterConsumer = "NORMAL";


        /// <summary>
        /// Free-form string settings, written by ChangeTag and read by ReflectTag, and emptied by
        /// ViewTag.
        /// </summary>
        private Dictionary<string, string> structConsumer = new Dictionary<string, string>();
        /// <summary>
        /// CodeError entries keyed by name. SearchTag, PublishTag and CallTag fill it, DestroyTag
        /// looks entries up, and CompareTag serialises every non-null entry.
        /// </summary>
        public Dictionary<string, CodeError> setterConsumer = new Dictionary<string, CodeError>();

        public static readonly string m_InterpreterConsumer = "m_InterpreterConsumer";
        public static readonly string _TemplateConsumer = "m_MasterConsumer";

        public static readonly string[] _MerchantConsumer = {
                                                       m_InterpreterConsumer, _TemplateConsumer,
                                                   };

        /// <summary>
        /// Both tables have four entries, indexed by event type, so index 2 picks "m_ClientError"
        /// here and "m_ProxyItem" in the next table. The second entry of the next table ends with a
        /// space, and _EventConsumer below holds the same text, so keys built from either one
        /// match.
        /// </summary>
        public static string[] proxyConsumer = { "m_ManagerError", "m_ImporterError", "m_ClientError", "m_ServerError" };
        public static string[] m_InvocationConsumer = { "m_ProxyEvent", "m_ProxyQueue ", "m_ProxyItem", "m_ProxyValue" };

        /// <summary>
        /// Change flag. It can only become true, through InsertTag, ChangeTag or PublishTag, and
        /// ViewTag leaves it as it is.
        /// </summary>
        private bool _CreatorConsumer = false;

        #endregion [ ttt ] 변수 선언 [ ttt ]

        #region [ ttt ] set get function [ ttt ]
        public double SampleRate
        {
            get { return _GlobalConsumer; }
            set { _GlobalConsumer = value; }
        }

        public double SampleRateMusic
        {
            get { return serverConsumer; }
            set { serverConsumer = value; }
        }

        public double SampleRateHT
        {
            get { return mappingConsumer; }
            set { mappingConsumer = value; }
        }

        public double ANA_CLK
        {
            get { return _ConfigConsumer; }
            set { _ConfigConsumer = value; }
        }

        public bool Enable_Music
        {
            get { return specificationConsumer; }
            set { specificationConsumer = value; }
        }

        /// <summary>
        /// Index 3 maps to "TX"; any other index is shown one-based. For example, 0 gives "T1", 2
        /// gives "T3" and 4 gives "T5".
        /// </summary>
        public string LogoutTag()
        {
            return "T" + (m_GetterConsumer == 3 ? "X" : (m_GetterConsumer + 1).ToString());
        }

        public static string CalcTag()
        {
            // The index comes from the status object returned by the filter, not from this
            // instance. Any value outside 0 to 3 throws instead of returning a tag.
            int idx = ServiceResolverFilter.GetStatus().RestartStatus().m_GetterConsumer;
            if (idx < 0 || idx >= proxyConsumer.Length) throw new Exception("event type error : " + idx);
            return proxyConsumer[idx];
        }

        public static string RestartTag()
        {
            int idx = ServiceResolverFilter.GetStatus().RestartStatus().m_GetterConsumer;
            if (idx < 0 || idx >= m_InvocationConsumer.Length) throw new Exception("event type error : " + idx);
            return m_InvocationConsumer[idx];
        }

        #endregion

        #region [ ttt ] 생성자 [ ttt ]
        public SingletonConsumer()
        {
        }
        #endregion

        #region [ ttt ] 함수 [ ttt ]

        public bool ConnectTag()
        {
            return _CreatorConsumer;
        }

        public void InsertTag()
        {
            _CreatorConsumer = true;
        }

        /// <summary>
        /// Restores the start values for sampling frequency, clock, music rate, the indeximproved
        /// option, event type and music switch, and empties both maps. SampleRateHT, the algorithm
        /// string, _ValConsumer and the change flag keep their current values.
        /// </summary>
        public void ViewTag()
        {
            structConsumer.Clear();
            setterConsumer.Clear();

            SampleRate = m_PredicateConsumer; // 샘플링 주파수 = 203,125
            ANA_CLK = 13e6;

            SampleRateMusic = 44100;
            filterConsumer = false;
            m_GetterConsumer = 0;

            Enable_Music = false;
        }

        /// <summary>
        /// 설정을 읽어 오는 함수
        /// </summary>
        /// <param name="first"> 날것 xml </param>
        private void SearchTag(string first)
        {
            // Parses the whole string at once, so malformed XML makes LoadXml throw before any
            // field is changed.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources such as DTDs are not fetched while the document
            // loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(first);
            XmlElement touchElement = xmlDoc.DocumentElement;

            SampleRate = Convert.ToDouble(PrototypeObserverService.PushPublisher(touchElement, "m_BroadcasterConsumer").GetAttribute("val"));
            // Each optional element is looked up twice, once to test that it exists and once to
            // read it. A missing element leaves its field at the current value, so the result also
            // depends on what ViewTag or an earlier load left behind.
            if (PrototypeObserverService.PushPublisher(touchElement, "watcherConsumer") != null)
            {
                ANA_CLK = Convert.ToDouble(PrototypeObserverService.PushPublisher(touchElement, "watcherConsumer").GetAttribute("val"));
            }
            if (PrototypeObserverService.PushPublisher(touchElement, "m_GetterConsumer") != null)
            {
                m_GetterConsumer = Convert.ToInt32(PrototypeObserverService.PushPublisher(touchElement, "m_GetterConsumer").GetAttribute("val"));
            }

            if (PrototypeObserverService.PushPublisher(touchElement, "workerConsumer") != null)
            {
                SampleRateMusic = Convert.ToDouble(PrototypeObserverService.PushPublisher(touchElement, "workerConsumer").GetAttribute("val"));
            }

            if (PrototypeObserverService.PushPublisher(touchElement, "parameterConsumer") != null)
            {
                SampleRateHT = Convert.ToDouble(PrototypeObserverService.PushPublisher(touchElement, "parameterConsumer").GetAttribute("val"));
            }

            // Only the exact text "T" counts as true. "t", "True" or an empty attribute all give
            // false.
            if (PrototypeObserverService.PushPublisher(touchElement, "m_AttributeConsumer") != null)
            {
                filterConsumer = PrototypeObserverService.PushPublisher(touchElement, "m_AttributeConsumer").GetAttribute("val").Equals("T");
            }

            if (PrototypeObserverService.PushPublisher(touchElement, "m_TaskConsumer") != null)
            {
                Enable_Music = PrototypeObserverService.PushPublisher(touchElement, "m_TaskConsumer").GetAttribute("val").Equals("T");
            }


            // Unlike the numeric settings, the algorithm and _ValConsumer fall back to fixed
            // defaults when their element is missing, rather than keeping their old value.
            if (PrototypeObserverService.PushPublisher(touchElement, "m_StrategyConsumer") != null)
            {
                _CallbackConsumer = PrototypeObserverService.PushPublisher(touchElement, "m_StrategyConsumer").GetAttribute("val");
            }
            else
            {
                _CallbackConsumer = m_StrategyConsumer[0];
            }

            if (PrototypeObserverService.PushPublisher(touchElement, "_ValConsumer") != null)
            {
                _ValConsumer = PrototypeObserverService.PushPublisher(touchElement, "_ValConsumer").GetAttribute("val");
            }
            else
            {
                _ValConsumer = m_PrinterConsumer;
            }

            // Each m_ManagerConsumer child becomes a CodeError entry stored under its name
            // attribute. With duplicate names the later child wins, and entries not in the XML
            // stay in the map.
            List<XmlElement> childXmlList = PrototypeObserverService.ExcludePublisher(touchElement, "m_ManagerConsumer");
            foreach (XmlElement x in childXmlList)
            {
                string name = x.GetAttribute("name");
                CodeError _errors = new CodeError(x);

                setterConsumer[name] = _errors;
                Console.WriteLine(" PressureOffset Manage config << key : " + name + "=" + _errors.m_ImporterError.Length + " / old data " + _errors.clientError.Length);
            }
        }

        /// <summary>
        /// Builds the XML text line by line from the current field values. Numbers use the default
        /// ToString of the current culture, and booleans are written as T or F.
        /// </summary>
        private string CompareTag()
        {
            StringBuilder tokenString = new StringBuilder();

            tokenString.Append("<comcProto2>").Append(Environment.NewLine);
            tokenString.Append("<sampling_frequency val=\"" + SampleRate.ToString() + "\" />").Append(Environment.NewLine);

            tokenString.Append("<ana_clk val=\"" + ANA_CLK.ToString() + "\" />").Append(Environment.NewLine);
            tokenString.Append("<eventtype val=\"" + m_GetterConsumer.ToString() + "\" />").Append(Environment.NewLine);
            tokenString.Append("<sound_freq val=\"" + SampleRateMusic.ToString() + "\" />").Append(Environment.NewLine);

            tokenString.Append("<sampling_garbage val=\"" + SampleRateHT.ToString() + "\" />").Append(Environment.NewLine);
            tokenString.Append("<indeximproved val=\"" + (filterConsumer ? "T" : "F") + "\" />").Append(Environment.NewLine);

            tokenString.Append("<Enable_Music val=\"" + (Enable_Music ? "T" : "F") + "\" />").Append(Environment.NewLine);
            tokenString.Append("<algorithm val=\"" + _CallbackConsumer + "\" />").Append(Environment.NewLine);
            tokenString.Append("<configxml val=\"" + _ValConsumer + "\" />").Append(Environment.NewLine);

            foreach (KeyValuePair<string, CodeError> kv in setterConsumer)
            {
                // Null entries, which PublishTag or CallTag may have stored, are skipped. Every
                // other entry writes its own markup through ResetIterator, given its key.
                if (kv.Value == null) { continue; }
                tokenString.Append(kv.Value.ResetIterator(kv.Key));
            }
            tokenString.Append("</comcProto2>").Append(Environment.NewLine);

            return tokenString.ToString();
        }

        /// <summary>
        /// Raises the change flag only when the key is new or its value differs, so storing the
        /// same value again leaves the flag unchanged. The value is stored in every case.
        /// </summary>
        public void ChangeTag(string param, string vis)
        {
            // Equals is called on the stored value, so a null already stored under param throws
            // here.
            if (!structConsumer.ContainsKey(param) || !structConsumer[param].Equals(vis))
            {
                _CreatorConsumer = true;
            }

            structConsumer[param] = vis;
        }

        /// <summary>
        /// Stores the entry, even a null one, under spec, replacing any previous entry, and always
        /// raises the change flag.
        /// </summary>
        public void PublishTag(string spec, CodeError visitor)
        {
            setterConsumer[spec] = visitor;
            _CreatorConsumer = true;
        }

        /// <summary>
        /// Returns null for a missing key, the same result as a key that was stored with a null
        /// value.
        /// </summary>
        public string ReflectTag(string task)
        {
            if (structConsumer.ContainsKey(task))
            {
                return structConsumer[task];
            }
            return null;
        }

        /// <summary>
        /// Returns the largest m_ServerError among the clientError items of the two CodeError
        /// entries selected by the current event type. The result is never below 20000. For
        /// example, items at 15000 and 25000.7 give 25000, because the cast truncates.
        /// </summary>
        public int UpdateTag()
        {
            int maxoffset = 20000;

            // Both tag lookups throw for an event type outside 0 to 3, before any entry is read,
            // and a missing entry contributes nothing.
            CodeError onePressureErrorStruct = DestroyTag(CalcTag());
            CodeError twoPressureErrorStruct = DestroyTag(RestartTag());

            List<ProductFieldWatcher> list = new List<ProductFieldWatcher>();
            if (onePressureErrorStruct != null) list.AddRange(onePressureErrorStruct.clientError);
            if (twoPressureErrorStruct != null) list.AddRange(twoPressureErrorStruct.clientError);

            foreach (ProductFieldWatcher struc in list)
            {
                if (struc.m_ServerError > maxoffset)
                {
                    maxoffset = (int)struc.m_ServerError;
                }
            }

            return maxoffset;
        }


        /// <summary>
        /// Returns null when the key is absent, and callers such as UpdateTag test for that.
        /// </summary>
        public CodeError DestroyTag(string i)
        {
            if (setterConsumer.ContainsKey(i))
            {
                return setterConsumer[i];
            }
            return null;
        }

        /// <summary>
        /// Merges the given entries into the map, overwriting existing keys and keeping the others.
        /// Unlike PublishTag, it does not raise the change flag.
        /// </summary>
        public void CallTag(Dictionary<string, CodeError> setup)
        {
            foreach (KeyValuePair<string, CodeError> kv in setup)
            {
                setterConsumer[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Returns a new dictionary with the same keys and values, so callers who add or remove
        /// keys do not change this instance's map.
        /// </summary>
        public Dictionary<string, CodeError> VisitTag()
        {
            Dictionary<string, CodeError> outData = new Dictionary<string, CodeError>();
            foreach (KeyValuePair<string, CodeError> kv in setterConsumer)
            {
                outData[kv.Key] = kv.Value;
            }
            return outData;
        }
        #endregion

        #region [ ttt ] comc2 option [ ttt ]
        /// <summary>
        /// Nested option block stored as newline-separated name=value text. OrderComparator writes
        /// all ten options, and RestartComparator reads them back with defaults.
        /// </summary>
        public class TagConsumerListener
        {
            public int _InstanceParams = 2000;
            public bool parserParams = true;
            public bool _BaseParams = true;
            public bool refParams = false;
            public bool m_SystemParams = false;
            public bool _StatusParams = false;
            public bool tagParams = false;
            public bool _ProductParams = true;
            public bool _RuleParams = false;
            public bool m_ComparatorParams = false;

            /// <summary>
            /// Booleans are written through bool.ToString as "True" or "False", which
            /// Convert.ToBoolean in RestartComparator accepts back.
            /// </summary>
            public string OrderComparator()
            {
                StringBuilder tokenString = new StringBuilder();
                tokenString.Append("m_ComparatorMin" + "=" + _InstanceParams.ToString()).Append('\n');
                tokenString.Append("m_InterceptNG" + "=" + parserParams.ToString()).Append('\n');
                tokenString.Append("m_ExportAD" + "=" + _BaseParams.ToString()).Append('\n');
                tokenString.Append("m_CallbackRD" + "=" + refParams.ToString()).Append('\n');
                tokenString.Append("m_RestartRX" + "=" + m_SystemParams.ToString()).Append('\n');
                tokenString.Append("type" + "=" + _StatusParams.ToString()).Append('\n');
                tokenString.Append("type4" + "=" + tagParams.ToString()).Append('\n');
                tokenString.Append("m_ImageryMark" + "=" + _ProductParams.ToString()).Append('\n');
                tokenString.Append("m_ParserLPF" + "=" + _RuleParams.ToString()).Append('\n');
                tokenString.Append("m_AdapterDelay" + "=" + m_ComparatorParams.ToString()).Append('\n');
                return tokenString.ToString();
            }

            /// <summary>
            /// Lines that are blank or have no '=' are ignored. For a repeated name, the last line
            /// wins.
            /// </summary>
            public void RestartComparator(string i)
            {
                string[] s = i.Split('\n');
                Dictionary<string, string> m = new Dictionary<string, string>();
                foreach (string ss in s)
                {
                    if (ss.Trim().Length == 0)
                    {
                        continue;
                    }

                    int idx = ss.IndexOf("=");
                    if (idx == -1)
                    {
                        continue;
                    }

                    // Only the value is trimmed. A line such as "type = True" stores the name
                    // "type ", which matches no option, so that option takes its default.
                    string name = ss.Substring(0, idx);
                    string val = ss.Substring(idx + 1).Trim();

                    m[name] = val;
                }

                // A missing m_ComparatorMin keeps the current number, but a value that cannot be
                // parsed resets it to 2000.
                if (m.ContainsKey("m_ComparatorMin"))
                {
                    try
                    {
                        _InstanceParams = Convert.ToInt32(m["m_ComparatorMin"]);
                    }
                    catch (Exception)
                    {
                        _InstanceParams = 2000;
                    }
                }
                // Each boolean option is reassigned on every call. A missing or unparsable value
                // gives its fixed default, not its previous value. For example,
                // "m_InterceptNG=yes" gives true and "m_CallbackRD=yes" gives false.
                parserParams = ValidateComparator(m, "m_InterceptNG", true);
                _BaseParams = ValidateComparator(m, "m_ExportAD", true);
                refParams = ValidateComparator(m, "m_CallbackRD", false);
                m_SystemParams = ValidateComparator(m, "m_RestartRX", false);
                _StatusParams = ValidateComparator(m, "type", false);
                tagParams = ValidateComparator(m, "type4", false);
                _ProductParams = ValidateComparator(m, "m_ImageryMark", true);
                _RuleParams = ValidateComparator(m, "m_ParserLPF", false);
                m_ComparatorParams = ValidateComparator(m, "m_AdapterDelay", false);
            }

            /// <summary>
            /// Parses the text stored for token with Convert.ToBoolean, which accepts "true" or
            /// "false" in any letter case, and returns isres when the key is missing or the text
            /// does not parse.
            /// </summary>
            private bool ValidateComparator(Dictionary<string, string> i, string token, bool isres)
            {
                bool res;
                if (i.ContainsKey(token))
                {
                    try
                    {
                        res = Convert.ToBoolean(i[token]);
                    }
                    catch (Exception)
                    {
                        res = isres;
                    }
                }
                else
                {
                    res = isres;
                }
                return res;
            }
        }

        /// <summary>
        /// Each SingletonConsumer owns its own option block, created with the field defaults.
        /// </summary>
        public TagConsumerListener m_PoolConsumer = new TagConsumerListener();
        #endregion

        /// <summary>
        /// String constants shared by every instance. _ExporterConsumer through _ParamConsumer
        /// repeat the proxyConsumer entries, queueConsumer through _ValueConsumer repeat the
        /// m_InvocationConsumer entries, and m_CodeConsumer matches the child element name that
        /// SearchTag collects.
        /// </summary>
        public static readonly string m_WrapperConsumer = "m_SoapWrapper";
        public static readonly string m_SchemaConsumer = "m_ControlSchema";
        public static readonly string m_AttrConsumer = "m_MetaInter**t2";
        public static readonly string _ConfigurationConsumer = "m_AttrConsumer";
        public static readonly string _PrototypeConsumer = "m_ControlConsumer";
        public static readonly string m_WriterConsumer = "m_InterfaceConsumer";
        public static readonly string _RecordConsumer = "m_ServiceConsumer";
        public static readonly string m_CodeConsumer = "m_ManagerConsumer";
        public static readonly string _ExporterConsumer = "m_ManagerError";
        public static readonly string importerConsumer = "m_ImporterError";
        public static readonly string clientConsumer = "m_ClientError";
        public static readonly string _ParamConsumer = "m_ServerError";
        public static readonly string _EventConsumer = "m_ProxyQueue ";
        public static readonly string queueConsumer = "m_ProxyEvent";
        public static readonly string _ItemConsumer = "m_ProxyItem";
        public static readonly string _ValueConsumer = "m_ProxyValue";
        public static readonly string producerConsumer = "m_ProxyProducer";
        public static readonly string identifierConsumer = "m_ProxyIdentifier";
        public static readonly string containerConsumer = "m_Container";
        public static readonly string _CollectionConsumer = "m_Collection";
    }
}
