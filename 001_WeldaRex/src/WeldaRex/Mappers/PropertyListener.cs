/*
 * Reads five XML texts and fills an IndexerSerializer with one BaseConsumerListener per entry of
 * the first text. The other four texts become name-to-byte lookups through
 * ImporterErrorAdapter.FlushHelper. Each entry's seventeen '$'-separated fields are resolved
 * through these lookups. Any key missing from its lookup throws KeyNotFoundException and stops the
 * construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace WeldaRex.Mappers {
    public class PropertyListener {
        public LantaDex.Composer.IndexerSerializer m_PolicyListener;
        WeldaRex.Rules.HelperField attributeListener;

        /// <summary>
        /// The last three paths use the same AwakeSingleton arguments as the last three in
        /// ComposerListener.ReadHelper, so both readers draw their final lookups from the same
        /// sources.
        /// </summary>
        public static void StartHelper() {
            new PropertyListener(
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82452)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82508)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82242)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82284)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82326)
            ));
        }

        /// <summary>
        /// The four lookup parameters map in order to col1–col4. Only ident is parsed as an entry
        /// list.
        /// </summary>
        public PropertyListener(string ident, string pol, string c, string ord2, string token3) {

            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_PolicyListener = new LantaDex.Composer.IndexerSerializer();
            attributeListener = WeldaRex.Rules.HelperField.CalculateError();

            Dictionary<string, byte> col1 = LantaDex.Adapter.ImporterErrorAdapter.FlushHelper(pol);
            Dictionary<string, byte> col2 = LantaDex.Adapter.ImporterErrorAdapter.FlushHelper(c);
            Dictionary<string, byte> col3 = LantaDex.Adapter.ImporterErrorAdapter.FlushHelper(ord2);
            Dictionary<string, byte> col4 = LantaDex.Adapter.ImporterErrorAdapter.FlushHelper(token3);

            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(ident);
                XmlElement root = doc.DocumentElement;
                // ExcludePublisher already returns XmlElement values, so this loop needs no
                // node-type check, unlike the other readers.
                List<XmlElement> adapters = WeldaRex.Services.PrototypeObserverService.ExcludePublisher(root, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
                List<LantaDex.Listeners.BaseConsumerListener> controllers = new List<LantaDex.Listeners.BaseConsumerListener>();
                foreach (XmlElement adapter in adapters) {
                    string[] parameters = adapter.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81856)).Split('$');
                    // Trimming lets spaces stand around '$'. Each entry needs at least 17 fields,
                    // or indexing throws.
                    for (int x = 0; x < parameters.Length; x++) parameters[x] = parameters[x].Trim();
                    string identifier = parameters[0];
                    string columns = parameters[1];
                    string title = parameters[2];
                    string header = parameters[3];
                    string action = parameters[4];
                    string message = parameters[5];
                    string annotation = parameters[6];
                    string proxy = parameters[7];
                    string properties = parameters[8];
                    string services = parameters[9];
                    string repository = parameters[10];
                    string access = parameters[11];
                    string read = parameters[12];
                    string receiver = parameters[13];
                    string issues = parameters[14];
                    string write = parameters[15];
                    string change = parameters[16];
                    LantaDex.Listeners.BaseConsumerListener mapper = new LantaDex.Listeners.BaseConsumerListener();
                    try {
                    // The second field is the only key resolved through col1, and the third is
                    // registered directly instead of looked up.
                    mapper.m_RequestSerializer = col1[columns];
                    mapper._BridgeSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(title); }
                    catch (Exception e) { throw e; }
                    // The remaining fields repeat one pattern three times over: two col2 keys, one
                    // col3 key and one col4 key. The second and third groups each end with a 1/0
                    // flag that is 1 only for an exact match with the fixed string.
                    mapper.mapperSerializer = col2[header];
                    mapper._FactorySerializer = col2[action];
                    mapper._TaskSerializer = col3[message];
                    mapper.m_DefinitionSerializer = col4[annotation];
                    mapper.issuerPublisher = col2[proxy];
                    mapper.resolverPublisher = col2[properties];
                    mapper.m_VisitorPublisher = col3[services];
                    mapper._FieldPublisher = col4[repository];
                    mapper.observerPublisher = (byte) (access.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? 1 : 0);
                    mapper.listenerPublisher = col2[read];
                    mapper.databasePublisher = col2[receiver];
                    mapper.m_ErrorPublisher = col3[issues];
                    mapper.serializerPublisher = col4[write];
                    mapper.m_PagePublisher = (byte) (change.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? 1 : 0);
                    controllers.Add(mapper);
                }
                // The array is assigned only after every entry has resolved, so a failed lookup
                // leaves _AlgoSerializer unset.
                m_PolicyListener._AlgoSerializer = controllers.ToArray();
            }

        }
    }
}
