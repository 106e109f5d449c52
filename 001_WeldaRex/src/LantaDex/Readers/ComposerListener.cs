/*
 * Reads ten XML texts and assembles a FilterThreadWrapper from them. Eight of the texts become
 * name-to-byte lookups through ImporterErrorAdapter.FlushHelper. The first text lists entries
 * whose '$'-separated fields are resolved through those lookups into ProcAnnotationModel records
 * and, depending on a category field, into one of three further record kinds. The fifth text lists
 * a fifth kind, resolved through two other lookups. All lists are gathered first and copied into
 * the wrapper at the end. Any missing lookup name, short field list or unrecognised category
 * throws and stops the construction.
 */
using LantaDex.Models;
using LantaDex.Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LantaDex.Adapter;

namespace LantaDex.Readers {
    public class ComposerListener {
        public LantaDex.Wrappers.FilterThreadWrapper predicateListener;
        WeldaRex.Rules.HelperField m_AccountListener;

        /// <summary>
        /// Reads ten files in the order of the constructor's parameters and builds an instance from
        /// them. File.ReadAllText throws if any file is missing.
        /// </summary>
        public static void ReadHelper() {
            new ComposerListener(
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81904)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81954)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82000)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82042)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82090)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82140)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82186)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82242)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82284)),
                File.ReadAllText(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82326)
            ));
        }
        /// <summary>
        /// The fifth parameter, pol3, is parsed as an entry list, not a lookup. Every other
        /// parameter after ident becomes one of col1–col8, in order.
        /// </summary>
        public ComposerListener(string ident, string result, string @field, string pol2, string pol3, string visitor4, string selection5, string param6, string map7, string reg8) {

            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            predicateListener = new LantaDex.Wrappers.FilterThreadWrapper();
            m_AccountListener = WeldaRex.Rules.HelperField.CalculateError();

            Dictionary<string, byte> col1 = ImporterErrorAdapter.FlushHelper(result);
            Dictionary<string, byte> col2 = ImporterErrorAdapter.FlushHelper(@field);
            Dictionary<string, byte> col3 = ImporterErrorAdapter.FlushHelper(pol2);
            Dictionary<string, byte> col4 = ImporterErrorAdapter.FlushHelper(visitor4);
            Dictionary<string, byte> col5 = ImporterErrorAdapter.FlushHelper(selection5);
            Dictionary<string, byte> col6 = ImporterErrorAdapter.FlushHelper(param6);
            Dictionary<string, byte> col7 = ImporterErrorAdapter.FlushHelper(map7);
            Dictionary<string, byte> col8 = ImporterErrorAdapter.FlushHelper(reg8);
            List<ProcAnnotationModel> clients = new List<ProcAnnotationModel>();
            List<WeldaRex.Mappers.ModelAdvisorMapper> attrs = new List<WeldaRex.Mappers.ModelAdvisorMapper>();
            List<InfoAnnotationStub> policies = new List<InfoAnnotationStub>();
            List<LantaDex.Listeners.ParserConsumerListener> projects = new List<LantaDex.Listeners.ParserConsumerListener>();
            List<WeldaRex.Resolver.MethodSerializer> params1 = new List<WeldaRex.Resolver.MethodSerializer>();

            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(ident);
                XmlElement root = doc.DocumentElement;
                XmlNodeList interceptors = root.GetElementsByTagName(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
                foreach (XmlNode nInterceptor in interceptors) {
                    if (nInterceptor is XmlElement) {
                        XmlElement interceptor = (XmlElement) nInterceptor;
                        string[] parameters = interceptor.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81856)).Split('$');
                        // Fields are trimmed so that spaces around the '$' separators do not break
                        // the lookups below. Each entry needs at least 17 fields, or indexing
                        // throws.
                        for (int x = 0; x < parameters.Length; x++) parameters[x] = parameters[x].Trim();
                        string identifier = parameters[0];
                        string category = parameters[2];
                        // The second field is the quantity key, and the third (read above) is the
                        // category.
                        string quantity = parameters[1];
                        string type = parameters[3];
                        string message = parameters[4];
                        string action = parameters[5];
                        string draft = parameters[6];
                        string expires = parameters[7];
                        string insert = parameters[8];
                        string update = parameters[9];
                        string flush = parameters[10];
                        string delete = parameters[11];
                        string choice = parameters[12];
                        string search = parameters[13];
                        string query = parameters[14];
                        string sort = parameters[15];
                        string edit = parameters[16];
                        ProcAnnotationModel client = new ProcAnnotationModel();
                        client.m_AttrSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(parameters[0]);
                        // Each of the three groups takes four keys in the same pattern: two
                        // resolved through col6, one through col7 and one through col8.
                        client.wrapperSerializer.m_InitializerSerializer = col6[type];
                        client.wrapperSerializer.dispatcherSerializer = col6[message];
                        client.wrapperSerializer.m_DescriptorSerializer = col7[action];
                        client.wrapperSerializer.m_TokenizerSerializer = col8[draft];
                        client.poolSerializer.m_InitializerSerializer = col6[expires];
                        client.poolSerializer.dispatcherSerializer = col6[insert];
                        client.poolSerializer.m_DescriptorSerializer = col7[update];
                        client.poolSerializer.m_TokenizerSerializer = col8[flush];
                        // The flag is 1 only when the trimmed field equals the fixed string
                        // exactly. Any other value, including a case variant, gives 0.
                        client.poolSerializer._InterceptorSerializer = (byte) (delete.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? 1 : 0);
                        client.creatorSerializer.m_InitializerSerializer = col6[choice];
                        client.creatorSerializer.dispatcherSerializer = col6[search];
                        client.creatorSerializer.m_DescriptorSerializer = col7[query];
                        client.creatorSerializer.m_TokenizerSerializer = col8[sort];
                        client.creatorSerializer._InterceptorSerializer = (byte) (edit.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? 1 : 0);
                        // The client record is added before the category is checked. Every entry
                        // with a known category therefore lands both in clients and in exactly one
                        // category-specific list.
                        clients.Add(client);
                        // The category decides which lookup resolves the quantity key. The first
                        // value uses col1, the second col2, and any of four further values col3.
                        if (category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19016))) {
                            byte check = col1[quantity];
                            WeldaRex.Mappers.ModelAdvisorMapper actions = new WeldaRex.Mappers.ModelAdvisorMapper();
                            actions._ManagerSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(identifier);
                            actions._FacadeSerializer = check;
                            attrs.Add(actions);
                        } else if (category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82382))) {
                            byte entity = col2[quantity];
                            InfoAnnotationStub stub = new InfoAnnotationStub();
                            stub._ClassSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(identifier);
                            stub.m_ContextSerializer = entity;
                            policies.Add(stub);
                        } else if (category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82388)) || category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78792)) || category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49064)) || category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82394))) {
                            byte consumer = col3[quantity];
                            LantaDex.Listeners.ParserConsumerListener target = new LantaDex.Listeners.ParserConsumerListener();
                            target.m_UtilsSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(identifier);
                            target.m_TokenSerializer = new LantaDex.Listeners.InstanceConsumerListener();
                            target.m_TokenSerializer.modelSerializer = consumer;
                            // This kind sets both fields to zero. The fifth-text entries below
                            // fill the same InstanceConsumerListener fields with resolved values.
                            target.m_TokenSerializer.m_MessageSerializer = 00;
                            target.m_TokenSerializer.m_ProccesorSerializer = 00;
                            projects.Add(target);
                        } else {
                            // An unrecognised category aborts the whole constructor, and
                            // everything gathered so far is discarded.
                            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82400) + category);
                        }
                    }
                }
            }

            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(pol3);
                XmlElement root = doc.DocumentElement;
                XmlNodeList resources = root.GetElementsByTagName(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
                foreach (XmlNode nResource in resources) {
                    if (nResource is XmlElement) {
                        XmlElement resource = (XmlElement) nResource;
                        // Unlike the first text, these fields are not trimmed, so keys must match
                        // the lookup names exactly. At least four fields are needed.
                        string[] parameters = resource.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81856)).Split('$');
                        string identifier = parameters[0];
                        string category = parameters[1];
                        string message = parameters[2];
                        string token = parameters[3];
                        // The first field is a key into col4 and the fourth a key into col5. The
                        // third is registered directly, and the second only sets the 1/0 flag.
                        byte response = col4[identifier];
                        byte registry = col5[token];
                        WeldaRex.Resolver.MethodSerializer param = new WeldaRex.Resolver.MethodSerializer();
                        param.m_ReponseSerializer = response;
                        param.registrySerializer = new LantaDex.Listeners.InstanceConsumerListener();
                        param.registrySerializer.modelSerializer = registry;
                        param.registrySerializer.m_MessageSerializer = WeldaRex.Services.PrototypeObserverService.RegisterSerializer(message);
                        param.registrySerializer.m_ProccesorSerializer = (byte) (category.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82436)) ? 1 : 0);
                        params1.Add(param);
                    }
                }
            }

            // Each count is cast to byte beside its array, so it equals the array length only
            // while a list holds at most 255 records. attrs goes to the
            // m_ParamSerializer/m_QueueSerializer pair and policies to the last pair.
            predicateListener.importerSerializer = (byte) clients.Count;
            predicateListener.m_ClientSerializer = clients.ToArray();
            predicateListener.m_ParamSerializer = (byte) attrs.Count;
            predicateListener.m_QueueSerializer = attrs.ToArray();
            predicateListener.eventSerializer = (byte) projects.Count;
            predicateListener.m_ItemSerializer = projects.ToArray();
            predicateListener.valueSerializer = (byte) params1.Count;
            predicateListener.producerSerializer = params1.ToArray();
            predicateListener._IdentifierSerializer = (byte) policies.Count;
            predicateListener.m_SchemaSerializer = policies.ToArray();

        }
    }
}
