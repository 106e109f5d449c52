/*
 * Builds a ProcessAnnotationStub from four XML strings. The first string gives an eight-byte
 * status table. The third and fourth become name-to-byte lookups through FlushHelper. The second
 * lists entries whose '$'-separated fields are resolved through those lookups into
 * RecordSerializer records. The lookups must exist before the entry list is parsed, since every
 * entry indexes them. A name absent from a lookup throws KeyNotFoundException, which aborts the
 * whole construction. FlushHelper is public and static, so the other readers in this document
 * reuse it for their own inputs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Adapter {
    public class ImporterErrorAdapter {
        public LantaDex.Stubs.ProcessAnnotationStub parameterListener;
        public ImporterErrorAdapter(string asset, string token, string rule, string cont2) {

            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            parameterListener = new LantaDex.Stubs.ProcessAnnotationStub();

            {
                XmlDocument oDoc = new XmlDocument();
                oDoc.XmlResolver = null;
                oDoc.LoadXml(asset);
                XmlElement root = oDoc.DocumentElement;
                XmlNodeList modules = root.GetElementsByTagName(AnnotationAdvisorRule.AwakeSingleton(49342));
                // The table always has eight slots: matching elements past the eighth are ignored,
                // and slots with no element stay 0.
                parameterListener.m_ConfigurationSerializer = new byte[8];
                for (int x = 0; x < modules.Count; x++) {
                    if (x >= 8) break;
                    XmlElement module = (XmlElement) modules[x];
                    String status = module.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
                    if (status.Equals(AnnotationAdvisorRule.AwakeSingleton(80270))) {
                        parameterListener.m_ConfigurationSerializer[x] = (byte) 0xBF;
                        parameterListener.m_ConfigurationSerializer[x] = (byte) 0xBF;
                    } else if (status.StartsWith(AnnotationAdvisorRule.AwakeSingleton(81846))) {
                        // The text after the prefix must parse as 0–255, or Convert.ToByte throws.
                        // Only its low five bits are kept, so 5 and 37 both give 0xA0 | 0x05 =
                        // 0xA5.
                        byte id = Convert.ToByte(status.Replace(AnnotationAdvisorRule.AwakeSingleton(81846), AnnotationAdvisorRule.AwakeSingleton(2875)));
                        parameterListener.m_ConfigurationSerializer[x] = (byte) (0xA0 | (id & 0x1F));
                    } else {
                        parameterListener.m_ConfigurationSerializer[x] = (byte) 0;
                    }
                }
            }

            // Both lookups are built before the entry list below, because each entry indexes them
            // by its first and third fields.
            Dictionary<string, byte> col1 = FlushHelper(rule);
            Dictionary<string, byte> col2 = FlushHelper(cont2);

            {
                XmlDocument oDoc = new XmlDocument();
                oDoc.XmlResolver = null;
                oDoc.LoadXml(token);
                XmlElement root = oDoc.DocumentElement;
                XmlNodeList modules = root.GetElementsByTagName(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
                List<LantaDex.Models.RecordSerializer> mounts = new List<LantaDex.Models.RecordSerializer>();
                foreach (XmlNode nModule in modules) {
                    if (nModule is XmlElement) {
                        XmlElement module = (XmlElement) nModule;
                        LantaDex.Models.RecordSerializer mount = new LantaDex.Models.RecordSerializer();
                        // Fields are not trimmed here, so keys must match the lookup names
                        // exactly. At least four fields are needed, or indexing throws.
                        string[] parameters = module.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(81856)).Split('$');
                        List<String> errors = WeldaRex.Services.PrototypeObserverService.SelectSerializer(parameters[1]);
                        byte details = 0;
                        foreach (string error in errors) {
                            if (!error.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79906))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81868) + error);
                            int send = Convert.ToInt32(error.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79906), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2875)));
                            // Each numbered entry sets one bit of the byte, so numbers 0 and 3
                            // give 1 | 8 = 9.
                            details |= (byte) Math.Pow(2, send);
                        }
                        mount._ExporterSerializer = col1[parameters[0]];
                        mount.proxySerializer = details;
                        mount.invocationSerializer = col2[parameters[2]];
                        mount.codeSerializer = TestHelper(parameters[3]);
                        mounts.Add(mount);
                    }
                }
                // The count is stored as a byte beside the array, so it matches the array length
                // only up to 255 entries.
                parameterListener.prototypeSerializer = (byte) mounts.Count;
                parameterListener._WriterSerializer = mounts.ToArray();
            }

        }
        /// <summary>
        /// Turns a comma-separated list of 1-based bit positions into a mask. After the reverse,
        /// position 1 is the lowest bit: "1,3" sets chars 0 and 2, the reverse moves them to the
        /// end, and the result is binary 101 = 5. Positions outside 1–32 throw
        /// IndexOutOfRangeException, an empty string fails in Convert.ToInt32, and repeated
        /// positions are harmless.
        /// </summary>
        private uint TestHelper(string reference) {
            char[] result = Convert.ToString(00000, 2).PadLeft(32, '0').ToCharArray();
            string[] deactivation = reference.Split(',');
            foreach (string activation in deactivation) {
                int key = Convert.ToInt32(activation) - 1;
                result[key] = '1';
            }
            Array.Reverse(result);
            return Convert.ToUInt32(new string(result), 2);
        }
        /// <summary>
        /// Builds a name-to-byte table from elements that carry two attributes. An element missing
        /// either attribute is skipped, because GetAttribute then returns an empty string. A
        /// repeated name keeps the value from its last element, since the indexer overwrites.
        /// </summary>
        public static Dictionary<string, byte> FlushHelper(string last) {
            Dictionary<string, byte> col = new Dictionary<string, byte>();
            {
                XmlDocument oDoc = new XmlDocument();
                oDoc.XmlResolver = null;
                oDoc.LoadXml(last);
                XmlElement root = oDoc.DocumentElement;
                XmlNodeList modules = root.GetElementsByTagName(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49342));
                foreach (XmlNode nModule in modules) {
                    if (nModule is XmlElement) {
                        XmlElement module = (XmlElement) nModule;
                        string key = module.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47350));
                        string value = module.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47360));
                        if (key.Length == 0) continue;
                        if (value.Length == 0) continue;
                        col[key] = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(value);
                    }
                }
            }
            return col;
        }
    }
}
