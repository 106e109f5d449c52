/*
 * Holds a list of PolicyListenerMap entries, each carrying a uint and two floats, plus two string
 * arrays: comma-separated pairs in m_ClientCustomer and integer strings in _ImporterCustomer.
 * Entries are appended only through EnableSystem, which is called directly, by InterruptSystem for
 * each XML child element, and by the named presets in InsertSystem. The entry list is then
 * rendered as text (CalculateSystem), packed into a fixed binary record (ViewSystem) or
 * deep-copied (ReadSystem). The string arrays are parsed by StartSystem, CheckSystem,
 * SearchSystem, PublishSystem and ReflectSystem, and ChangeSystem writes ReflectSystem's bytes to
 * a file through CompareSystem. The static flag configurationCustomer changes the layout that
 * ViewSystem produces.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using WeldaRex.Maps;
using LantaDex.Objects;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Consumers;
using WeldaRex.Mappers;

namespace LantaDex.Wrappers
{
    public class MerchantCustomer
    {
        /// <summary>
        /// Set to true by the static constructor and shared by all instances. While it is true,
        /// ViewSystem swaps its fixed 4-byte header for a string's UTF-8 bytes and writes each
        /// entry's _SchemaCustomer, so each entry takes 16 bytes instead of 12.
        /// </summary>
        public static bool configurationCustomer;
        public static string m_PrototypeCustomer;
        /// <summary>
        /// Defaults to 44100. ViewSystem writes it through Convert.ToUInt32, which rounds to the
        /// nearest integer and throws OverflowException for negative or too-large values.
        /// </summary>
        public double m_WriterCustomer;
        /// <summary>
        /// Written by ViewSystem as the float that follows m_WriterCustomer. Several presets set
        /// it.
        /// </summary>
        public float _RecordCustomer;
        public bool m_CodeCustomer;
        public bool proxyCustomer;
        public string _InvocationCustomer;
        /// <summary>
        /// Kept in insertion order. ViewSystem and CalculateSystem use only the first ten entries,
        /// so any entry after the tenth is kept but never written.
        /// </summary>
        public List<PolicyListenerMap> _ExporterCustomer;
        /// <summary>
        /// Integer strings in which blank items are skipped. The constructor does not create this
        /// array, so it stays null until assigned.
        /// </summary>
        public string[] _ImporterCustomer;
        /// <summary>
        /// Lines of the form "a,b" that StartSystem and CheckSystem read. The array stays null
        /// until assigned.
        /// </summary>
        public string[] m_ClientCustomer;
        public string[] _ParamCustomer;
        public List<double[]> queueCustomer;
        public List<double[]> _EventCustomer;
        /// <summary>
        /// Holds the two-element pairs that StartSystem parses from m_ClientCustomer.
        /// </summary>
        public List<double[]> _ItemCustomer;

        static MerchantCustomer()
        {
            InvocationVisitorResolver.PopFilter();
            configurationCustomer = true;
            m_PrototypeCustomer = AnnotationAdvisorRule.AwakeSingleton(190586);
        }

        /// <summary>
        /// Leaves _ImporterCustomer, m_ClientCustomer and _ParamCustomer null. CheckSystem and
        /// SearchSystem do not test for null, so calling them before assignment throws
        /// NullReferenceException.
        /// </summary>
        public MerchantCustomer()
        {
            InvocationVisitorResolver.PopFilter();
            m_WriterCustomer = 44100d;
            _RecordCustomer = 0f;
            m_CodeCustomer = false;
            proxyCustomer = true;
            _InvocationCustomer = "";
            _ExporterCustomer = new List<PolicyListenerMap>();
            _ItemCustomer = new List<double[]>();
        }

        /// <summary>
        /// Returns the first _ImporterCustomer item parsed as an int, and 0 when the array is null
        /// or empty or the item does not parse. For example, {" 7", "x"} gives 7 because
        /// surrounding whitespace is accepted, and {"x"} gives 0.
        /// </summary>
        public int DestroySystem()
        {
            try
            {
                if (_ImporterCustomer != null && _ImporterCustomer.Length != 0)
                {
                    return Convert.ToInt32(_ImporterCustomer[0]);
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        public void CallSystem(int instance_size)
        {
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(188950) + instance_size.ToString());
        }

        /// <summary>
        /// Deep-copies the entries through InitSystem, so changing an entry in the copy leaves the
        /// source unchanged. The three string arrays are shared by reference, and _ItemCustomer
        /// receives the same double[] objects, so editing those elements affects both instances.
        /// </summary>
        public MerchantCustomer ReadSystem()
        {
            MerchantCustomer resizeCustomer = new MerchantCustomer();
            resizeCustomer.m_WriterCustomer = m_WriterCustomer;
            resizeCustomer._RecordCustomer = _RecordCustomer;
            resizeCustomer.m_CodeCustomer = m_CodeCustomer;
            resizeCustomer.proxyCustomer = proxyCustomer;
            resizeCustomer._InvocationCustomer = _InvocationCustomer;
            foreach (PolicyListenerMap upCustomer in _ExporterCustomer)
            {
                resizeCustomer._ExporterCustomer.Add(upCustomer.InitSystem());
            }
            resizeCustomer._ImporterCustomer = _ImporterCustomer;
            resizeCustomer.m_ClientCustomer = m_ClientCustomer;
            resizeCustomer._ParamCustomer = _ParamCustomer;
            resizeCustomer._ItemCustomer.AddRange(_ItemCustomer);
            return resizeCustomer;
        }

        /// <summary>
        /// Returns true when the list is null or empty, or when every entry's m_ValueCustomer is 0,
        /// and returns false at the first non-zero entry. The last preset in InsertSystem, which
        /// holds ten zero-valued entries, therefore yields true.
        /// </summary>
        public bool NewSystem()
        {
            if (_ExporterCustomer == null || _ExporterCustomer.Count == 0)
            {
                return true;
            }
            foreach (PolicyListenerMap mapping_logger in _ExporterCustomer)
            {
                if (mapping_logger.m_ValueCustomer != 0U)
                {
                    return false;
                }
            }
            return true;
        }

        public void PostSystem(bool outputident)
        {
            Console.WriteLine(outputident);
        }

        /// <summary>
        /// Clears _ItemCustomer and refills it from m_ClientCustomer by splitting each non-blank
        /// line on commas and parsing the first two fields as doubles with the current culture.
        /// Fields after the second are ignored, so "1.5, 2,9" becomes {1.5, 2}. It returns whether
        /// at least one pair was added. A null array returns false before anything is cleared.
        /// </summary>
        public bool StartSystem()
        {
            try
            {
                if (m_ClientCustomer == null)
                {
                    return false;
                }
                _ItemCustomer.Clear();
                foreach (string o in m_ClientCustomer)
                {
                    if (o.Trim().Length == 0)
                    {
                        continue;
                    }
                    string[] array = o.Split(new char[]
                    {
                        ','
                    });
                    double num = Convert.ToDouble(array[0]);
                    double num2 = Convert.ToDouble(array[1]);
                    double[] count = new double[]
                    {
                        num,
                        num2
                    };
                    _ItemCustomer.Add(count);
                }
                return _ItemCustomer.Count > 0;
            }
            catch (Exception ex)
            {
                HelperField.CalculateError().CompareError(ex);
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188990) + ex.Message);
            }
        }

        /// <summary>
        /// The new entry takes the remaining fields from PolicyListenerMap's constructor defaults
        /// and is appended without any duplicate check. It is returned so that callers such as
        /// InsertSystem can set _SchemaCustomer on it.
        /// </summary>
        public PolicyListenerMap EnableSystem(uint i_amount, float selection, float filter)
        {
            PolicyListenerMap configsPin = new PolicyListenerMap();
            configsPin.m_ValueCustomer = i_amount;
            configsPin.m_ProducerCustomer = selection;
            configsPin.m_IdentifierCustomer = filter;
            _ExporterCustomer.Add(configsPin);
            return configsPin;
        }

        public void InterruptSystem(string reference)
        {
            // With no resolver, external resources that the input refers to are not fetched while
            // it loads.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(reference);
            XmlElement xmlElement = xmlDocument.DocumentElement;
            // Only element children of the root become entries, so text and comment nodes are
            // skipped. Entries are appended to the existing list, and any added before a failing
            // child remain in it.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlElement2 = (XmlElement)xmlNode;
                    // For each of the three tag names, this takes the first matching descendant.
                    // If a tag is missing, the indexer returns null and reading InnerText throws
                    // NullReferenceException.
                    string innerText = ((XmlElement)xmlElement2.GetElementsByTagName(AnnotationAdvisorRule.AwakeSingleton(189038))[0]).InnerText;
                    string innerText2 = ((XmlElement)xmlElement2.GetElementsByTagName(AnnotationAdvisorRule.AwakeSingleton(189066))[0]).InnerText;
                    string innerText3 = ((XmlElement)xmlElement2.GetElementsByTagName(AnnotationAdvisorRule.AwakeSingleton(146950))[0]).InnerText;
                    // Convert.ToUInt32 throws OverflowException for a negative value and
                    // FormatException for non-numeric text.
                    uint num = Convert.ToUInt32(innerText);
                    float num2 = Convert.ToSingle(innerText2);
                    float num3 = Convert.ToSingle(innerText3);
                    EnableSystem(num, num2, num3);
                }
            }
        }

        /// <summary>
        /// Builds one string from both arrays. One builder collects the first field of each
        /// m_ClientCustomer line and a second collects the second field, each item wrapped in the
        /// same prefix and suffix. A third builder joins both between fixed strings and then
        /// appends one wrapped item per non-blank _ImporterCustomer integer. Neither array is
        /// tested for null, and a line with no comma throws IndexOutOfRangeException.
        /// </summary>
        public string CheckSystem()
        {
            StringBuilder stringBuilder = new StringBuilder();
            StringBuilder stringBuilder2 = new StringBuilder();
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189078));
            stringBuilder2.Append(AnnotationAdvisorRule.AwakeSingleton(189152));
            foreach (string o in m_ClientCustomer)
            {
                if (o.Trim().Length == 0)
                {
                    continue;
                }
                string[] array = o.Split(new char[]
                {
                    ','
                });
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189216) + array[0] + AnnotationAdvisorRule.AwakeSingleton(189238));
                stringBuilder2.Append(AnnotationAdvisorRule.AwakeSingleton(189216) + array[1] + AnnotationAdvisorRule.AwakeSingleton(189238));
            }
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189262));
            stringBuilder2.Append(AnnotationAdvisorRule.AwakeSingleton(189290));
            StringBuilder stringBuilder3 = new StringBuilder();
            stringBuilder3.Append(AnnotationAdvisorRule.AwakeSingleton(189308));
            stringBuilder3.Append(stringBuilder);
            stringBuilder3.Append(stringBuilder2);
            stringBuilder3.Append(AnnotationAdvisorRule.AwakeSingleton(189362));
            stringBuilder3.Append(AnnotationAdvisorRule.AwakeSingleton(189400));
            foreach (string s in _ImporterCustomer)
            {
                if (s.Trim().Length == 0)
                {
                    continue;
                }
                int num = Convert.ToInt32(s.Trim());
                // For negative values, byte 3 of the machine-order bytes is cleared, which on a
                // little-endian machine is the high byte. For example, -1 (FF FF FF FF) becomes FF
                // FF FF 00, or 16777215, and -2 becomes 16777214. Positive values are unchanged.
                if (num < 0)
                {
                    byte[] array2 = BitConverter.GetBytes(num);
                    array2[3] = 0;
                    num = BitConverter.ToInt32(array2, 0);
                }
                stringBuilder3.Append(AnnotationAdvisorRule.AwakeSingleton(189480) + num.ToString() + AnnotationAdvisorRule.AwakeSingleton(189508));
            }
            stringBuilder3.Append(AnnotationAdvisorRule.AwakeSingleton(189538));
            return stringBuilder3.ToString();
        }

        /// <summary>
        /// Produces five separator-terminated segments for each of the first ten entries and
        /// returns an empty string when there are none. The label text is the 1-based position, so
        /// the third entry is labelled "3".
        /// </summary>
        public string CalculateSystem()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int j = 0; j < 10; j++)
            {
                if (j >= _ExporterCustomer.Count)
                {
                    break;
                }
                PolicyListenerMap paramsSystem = _ExporterCustomer[j];
                string text = (j + 1).ToString();
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189576) + text + AnnotationAdvisorRule.AwakeSingleton(189610)).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189634) + paramsSystem.m_ValueCustomer.ToString() + AnnotationAdvisorRule.AwakeSingleton(189688)).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189722) + paramsSystem.m_ProducerCustomer.ToString() + AnnotationAdvisorRule.AwakeSingleton(189290)).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189760) + paramsSystem.m_IdentifierCustomer.ToString() + AnnotationAdvisorRule.AwakeSingleton(189792)).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(189804) + text + AnnotationAdvisorRule.AwakeSingleton(70462)).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
            }
            return stringBuilder.ToString();
        }

        public static MerchantCustomer InsertSystem(string presetName)
        {
            MerchantCustomer profileCustomer = new MerchantCustomer();
            // Names are matched by ordinal, case-sensitive Equals, and the first matching branch
            // wins. An unmatched name returns a new default instance with no entries, and a null
            // name throws NullReferenceException.
            if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189840)))
            {
                profileCustomer.EnableSystem(32U, 5.919924f, 0.402672f);
                profileCustomer.EnableSystem(250U, 0.741847f, 0.312182f);
                profileCustomer.EnableSystem(1000U, -1.416174f, 0.322203f);
                profileCustomer.EnableSystem(4000U, 0.428054f, 0.612658f);
                profileCustomer.EnableSystem(16000U, 5.996511f, 0.36854f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189858)))
            {
                profileCustomer._RecordCustomer = -1.5f;
                profileCustomer.EnableSystem(32U, -0.099879f, 0.986203f);
                profileCustomer.EnableSystem(125U, 0.749007f, 0.419317f);
                profileCustomer.EnableSystem(750U, 4.881009f, 0.581858f);
                profileCustomer.EnableSystem(4000U, 0.749007f, 0.419317f);
                profileCustomer.EnableSystem(16000U, -0.114402f, 0.804542f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189874)))
            {
                profileCustomer._RecordCustomer = 4.5f;
                profileCustomer.EnableSystem(250U, 1.959586f, 1.840475f);
                profileCustomer.EnableSystem(750U, -7.340243f, 0.21371f);
                profileCustomer.EnableSystem(16000U, 0.05431f, 0.116117f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189898)))
            {
                profileCustomer._RecordCustomer = 4f;
                profileCustomer.EnableSystem(125U, -1.850996f, 0.862648f);
                profileCustomer.EnableSystem(250U, 1.583172f, 1.135405f);
                profileCustomer.EnableSystem(750U, -5.691179f, 0.27314f);
                profileCustomer.EnableSystem(16000U, 0.029974f, 0.184466f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189916)))
            {
                profileCustomer._RecordCustomer = 0f;
                profileCustomer.EnableSystem(64U, 6.24946f, 0.516473f);
                profileCustomer.EnableSystem(250U, -2.594755f, 0.694856f);
                profileCustomer.EnableSystem(2000U, 4.523103f, 0.512832f);
                profileCustomer.EnableSystem(16000U, -0.159085f, 0.381178f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189936)))
            {
                profileCustomer._RecordCustomer = 0f;
                profileCustomer.EnableSystem(64U, 5.078813f, 2.883853f);
                profileCustomer.EnableSystem(500U, -5.039328f, 0.689533f);
                profileCustomer.EnableSystem(4000U, 0.062067f, 0.207254f);
                profileCustomer.EnableSystem(16000U, 0.837454f, 0.889508f);
                profileCustomer.EnableSystem(20000U, 0.550457f, 1.026196f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189952)))
            {
                profileCustomer._RecordCustomer = 0f;
                profileCustomer.EnableSystem(7000U, -3f, 3f);
                // Entries are appended in the order written rather than sorted, and ViewSystem
                // writes them in that same order, so reordering these calls changes the output.
                profileCustomer.EnableSystem(16000U, -3f, 1.8f)._SchemaCustomer = 3U;
                profileCustomer.EnableSystem(180U, 4f, 1.2f);
                profileCustomer.EnableSystem(11000U, 4f, 5f);
                profileCustomer.EnableSystem(20U, 4f, 5f)._SchemaCustomer = 4U;
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189974)))
            {
                profileCustomer._RecordCustomer = 0f;
                profileCustomer.EnableSystem(8000U, -3f, 5f);
                profileCustomer.EnableSystem(16000U, 0f, 2.5f)._SchemaCustomer = 3U;
                profileCustomer.EnableSystem(40U, 0f, 2.5f)._SchemaCustomer = 4U;
                profileCustomer.EnableSystem(1200U, 3f, 2.5f);
                profileCustomer.EnableSystem(10500U, 6f, 5f);
                profileCustomer.EnableSystem(400U, -3f, 1f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(189996)))
            {
                // This branch discards the instance created above and returns whatever
                // ConnectDecorator builds.
                profileCustomer = RegAdvisorMapper.ConnectDecorator();
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(190018)))
            {
                profileCustomer._RecordCustomer = 2f;
                // This preset adds nine entries, so ViewSystem pads its tenth slot with a default
                // entry.
                profileCustomer.EnableSystem(40U, 0f, 2.5f)._SchemaCustomer = 4U;
                profileCustomer.EnableSystem(80U, 6f, 1.8125f);
                profileCustomer.EnableSystem(150U, 5f, 1.8125f);
                profileCustomer.EnableSystem(500U, -3f, 1f)._SchemaCustomer = 2U;
                profileCustomer.EnableSystem(3000U, 3f, 1f)._SchemaCustomer = 2U;
                profileCustomer.EnableSystem(2000U, 2.5f, 1f);
                profileCustomer.EnableSystem(4000U, 4f, 1f);
                profileCustomer.EnableSystem(6000U, 3f, 1f);
                profileCustomer.EnableSystem(500U, -3f, 0.5f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(190050)))
            {
                profileCustomer._RecordCustomer = 2f;
                profileCustomer.EnableSystem(450U, -4f, 0.6875f);
                profileCustomer.EnableSystem(4000U, 3f, 0.8125f);
                profileCustomer.EnableSystem(12000U, 1.5f, 1.5f);
                profileCustomer.EnableSystem(2000U, 0f, 1f);
                profileCustomer.EnableSystem(4000U, 0f, 1f);
                profileCustomer.EnableSystem(6000U, 0f, 1f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(190082)))
            {
                profileCustomer._RecordCustomer = 2f;
                profileCustomer.EnableSystem(700U, -3f, 3f);
                profileCustomer.EnableSystem(16000U, 0f, 2.5f)._SchemaCustomer = 3U;
                profileCustomer.EnableSystem(180U, 4f, 1.1875f);
                profileCustomer.EnableSystem(11000U, 4f, 5f);
                profileCustomer.EnableSystem(20U, 0f, 2.5f)._SchemaCustomer = 4U;
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(190114)))
            {
                profileCustomer._RecordCustomer = 3f;
                profileCustomer.EnableSystem(70U, 6f, 0.5f);
                profileCustomer.EnableSystem(250U, 4f, 1f);
                profileCustomer.EnableSystem(700U, -4f, 2f);
                profileCustomer.EnableSystem(2000U, 3f, 1f);
                profileCustomer.EnableSystem(8000U, 3f, 1f);
            }
            else if (presetName.Equals(AnnotationAdvisorRule.AwakeSingleton(190146)))
            {
                // Adds ten entries whose m_ValueCustomer is 0, which fills every slot that
                // ViewSystem writes and makes NewSystem return true.
                for (int j = 0; j < 10; j++)
                {
                    profileCustomer.EnableSystem(0U, 0f, 2.5f);
                }
            }
            return profileCustomer;
        }

        /// <summary>
        /// Writes the header bytes, 4 zero bytes, the uint 1, 16 zero bytes, m_WriterCustomer as a
        /// uint and _RecordCustomer as a float, then exactly ten entry records. Missing slots are
        /// filled from a new PolicyListenerMap (0, 0f, 2.5f, schema 0), and extra entries are
        /// dropped. With the flag false, the size is 32 + 10 × 12 = 152 bytes. Byte order is the
        /// machine's, as BitConverter produces it.
        /// </summary>
        public byte[] ViewSystem()
        {
            List<byte> list = new List<byte>();
            byte[] array = new byte[]
            {
                102,
                102,
                6,
                64
            };
            if (configurationCustomer)
            {
                // The header then takes the string's UTF-8 length, which shifts every later offset
                // by that length minus 4.
                array = Encoding.UTF8.GetBytes(AnnotationAdvisorRule.AwakeSingleton(190158));
            }
            list.AddRange(array);
            byte[] array2 = new byte[4];
            list.AddRange(array2);
            uint value = 1U;
            list.AddRange(BitConverter.GetBytes(value));
            byte[] array3 = new byte[16];
            list.AddRange(array3);
            list.AddRange(BitConverter.GetBytes(Convert.ToUInt32(m_WriterCustomer)));
            list.AddRange(BitConverter.GetBytes(_RecordCustomer));
            for (int j = 0; j < 10; j++)
            {
                PolicyListenerMap paramsSystem = null;
                if (j < _ExporterCustomer.Count)
                {
                    paramsSystem = _ExporterCustomer[j];
                }
                else
                {
                    paramsSystem = new PolicyListenerMap();
                }
                if (configurationCustomer)
                {
                    list.AddRange(BitConverter.GetBytes(paramsSystem._SchemaCustomer));
                }
                list.AddRange(BitConverter.GetBytes(paramsSystem.m_ValueCustomer));
                list.AddRange(BitConverter.GetBytes(paramsSystem.m_ProducerCustomer));
                list.AddRange(BitConverter.GetBytes(paramsSystem.m_IdentifierCustomer));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Parses each non-blank item and returns the values in order, so {"5", "", "-3"} gives [5,
        /// -3]. Any parse failure propagates, and a null array throws NullReferenceException.
        /// </summary>
        public List<int> SearchSystem()
        {
            List<int> list = new List<int>();
            foreach (string text in _ImporterCustomer)
            {
                if (text.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    int item = Convert.ToInt32(text);
                    list.Add(item);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps the first three bytes of each of ReflectSystem's 54 arrays, which always gives 162
        /// bytes. On a little-endian machine, 0x00123456 contributes 56 34 12.
        /// </summary>
        public List<byte> CompareSystem()
        {
            List<byte[]> list = ReflectSystem();
            List<byte> list2 = new List<byte>();
            foreach (byte[] array in list)
            {
                list2.Add(array[0]);
                list2.Add(array[1]);
                list2.Add(array[2]);
            }
            return list2;
        }

        /// <summary>
        /// Formats each of the 162 bytes with a format string, pads it to two characters with '0'
        /// and wraps it in fixed strings. A newline follows every tenth byte, giving 16 full lines
        /// and a last line of two. Because CompareSystem runs first, its exceptions stop the method
        /// before any file is written.
        /// </summary>
        public void ChangeSystem(StrategyThreadWrapper.RegistryKeyPermissionCheck key, string pred = null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            List<byte> list = CompareSystem();
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(190170) + Environment.NewLine);
            for (int j = 0; j < list.Count; j++)
            {
                stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(5078) + list[j].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0')).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                if ((j + 1) % 10 == 0)
                {
                    stringBuilder.Append(Environment.NewLine);
                }
            }
            stringBuilder.Append(Environment.NewLine + AnnotationAdvisorRule.AwakeSingleton(190176));
            // With no path given, the file name is built from fixed strings, key.ToString() and
            // the current time. Otherwise pred is used as the path. File.WriteAllText overwrites
            // an existing file in either case.
            if (pred == null)
            {
                File.WriteAllText(AnnotationAdvisorRule.AwakeSingleton(190182) + key.ToString() + DateTime.Now.ToString(AnnotationAdvisorRule.AwakeSingleton(190202)) + AnnotationAdvisorRule.AwakeSingleton(190238), stringBuilder.ToString());
                return;
            }
            File.WriteAllText(pred, stringBuilder.ToString());
        }

        /// <summary>
        /// Converts each non-blank item to its four machine-order bytes and masks byte 3 according
        /// to the item's position among the non-blank items. Byte 3 is changed after Add, which is
        /// visible in the list because the array is the same object. When the count of non-blank
        /// items is not 54, the method throws only after parsing them all.
        /// </summary>
        public List<byte[]> PublishSystem(EvtSeekFlags first, ComparatorConsumer pred)
        {
            if (_ImporterCustomer == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190250));
            }
            List<byte[]> list = new List<byte[]>();
            // The flag is computed once, before the loop, from how
            // SetterCustomerObject.CancelIterator rates the two arguments.
            bool flag = SetterCustomerObject.CancelIterator(first, pred) == 28;
            foreach (string s in _ImporterCustomer)
            {
                if (s.Trim().Length == 0)
                {
                    continue;
                }
                int value = Convert.ToInt32(s);
                byte[] array = BitConverter.GetBytes(value);
                list.Add(array);
                // Masking rule by position: the second array under PRU281 keeps the low 6 bits of
                // byte 3; from the fifth array on, while the flag is set, the low 4 bits are kept;
                // every other array gets byte 3 set to 0. For example, with -1 (FF FF FF FF), byte
                // 3 becomes 3F, 0F or 00 respectively. Under PRU281 only the second item takes the
                // first branch, and the rest fall through to the flag test.
                if (first == EvtSeekFlags.PRU281 && list.Count == 2)
                {
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190274) + value.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                    array[3] = (byte)(array[3] & 63);
                }
                else
                {
                    if (flag && list.Count > 4)
                    {
                        array[3] = (byte)(array[3] & 15);
                    }
                    else
                    {
                        array[3] = 0;
                    }
                }
            }
            if (list.Count != 54)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190286));
            }
            return list;
        }

        /// <summary>
        /// Works like PublishSystem but always sets byte 3 to 0, so on a little-endian machine each
        /// value is reduced to its low 24 bits. It also requires exactly 54 non-blank items, and
        /// CompareSystem and ChangeSystem depend on that count.
        /// </summary>
        public List<byte[]> ReflectSystem()
        {
            if (_ImporterCustomer == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190250));
            }
            List<byte[]> list = new List<byte[]>();
            foreach (string s in _ImporterCustomer)
            {
                if (s.Trim().Length == 0)
                {
                    continue;
                }
                int value = Convert.ToInt32(s);
                byte[] array = BitConverter.GetBytes(value);
                list.Add(array);
                array[3] = 0;
            }
            if (list.Count != 54)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190286));
            }
            return list;
        }

        /// <summary>
        /// Reads a whole file and prints its fields in the order that ViewSystem writes them with
        /// the flag false: 4, 4 and 4 (uint) bytes, 16 bytes, a uint, a float, then ten records of
        /// a uint and two floats. With the flag true, the 4-byte schema field in each record would
        /// misalign these reads. Every exception is caught and printed rather than rethrown.
        /// </summary>
        public void UpdateSystem()
        {
            try
            {
                string hapticCustomer = AnnotationAdvisorRule.AwakeSingleton(190312);
                FileInfo fileInfo = new FileInfo(hapticCustomer);
                byte[] array = null;
                using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(hapticCustomer)))
                {
                    // The file length is cast to int, so the file is read in one call and then
                    // parsed from memory.
                    array = binaryReader.ReadBytes((int)fileInfo.Length);
                }
                BinaryReader binaryReader2 = new BinaryReader(new MemoryStream(array));
                byte[] array2 = binaryReader2.ReadBytes(4);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(31412) + BitConverter.ToString(array2));
                byte[] array3 = binaryReader2.ReadBytes(4);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190400) + BitConverter.ToString(array3));
                byte[] array4 = binaryReader2.ReadBytes(4);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190414) + BitConverter.ToString(array4));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190414) + BitConverter.ToUInt32(array4, 0).ToString());
                byte[] array5 = binaryReader2.ReadBytes(16);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190436) + BitConverter.ToString(array5));
                // Past the end of the data, ReadBytes returns fewer than 4 bytes, and the
                // BitConverter conversions then throw ArgumentException, which the catch below
                // prints.
                byte[] array6 = binaryReader2.ReadBytes(4);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190486) + BitConverter.ToString(array6));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190486) + BitConverter.ToUInt32(array6, 0).ToString());
                byte[] array7 = binaryReader2.ReadBytes(4);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190514) + BitConverter.ToString(array7));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190514) + BitConverter.ToSingle(array7, 0).ToString());
                for (int j = 0; j < 10; j++)
                {
                    byte[] array8 = binaryReader2.ReadBytes(4);
                    byte[] array9 = binaryReader2.ReadBytes(4);
                    byte[] array10 = binaryReader2.ReadBytes(4);
                    Console.WriteLine(j.ToString());
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190548) + BitConverter.ToString(array8));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190548) + BitConverter.ToUInt32(array8, 0).ToString());
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190558) + BitConverter.ToString(array9));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190558) + BitConverter.ToSingle(array9, 0).ToString());
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190578) + BitConverter.ToString(array10));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(190578) + BitConverter.ToSingle(array10, 0).ToString());
                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
