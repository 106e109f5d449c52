/*
 * Keeps one process-wide list of definitions read from an XML file, and lets callers filter it or
 * look entries up in it. The list fills lazily: InterruptConsumer loads it only while it is empty,
 * and CalculateConsumer reloads the file and searches again after a miss. ViewConsumer builds the
 * file path, creates a TagFieldWatcher when no file exists there, and then SearchConsumer clears
 * the list and adds one new instance per listed element. Instance methods sort the address string
 * into an OpenState by its prefix and check whether a byte is absent from the array
 * QueueErrorAdapter.DefineReader returns for that state and the protocol byte.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using LantaDex.Connections;
using LantaDex.Adapter;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;
using WeldaRex.Consumers;
using WeldaRex.Resolver;

namespace LantaDex.Definitions
{
    using Listeners_b = Listeners.ReaderConsumerListener;

    using ByteVb = System.Byte;
    using StringV = System.String;
    using IntV = System.Int32;

    public class HelperPublisherDef
    {
        public ByteVb _BridgeObserver;// 장비ID
        public ByteVb _MapperObserver;// 시간축ID
        public ByteVb factoryObserver;// AI/AO ID
        public StringV m_TaskObserver;// 단위
        public StringV m_DefinitionObserver;// 계수단위
        public StringV _ProcObserver;// Address ex)W100//DM100
        public TestPublisherConnector _IssuerListener;// 비트구분
        public IntV _ResolverListener;// Decimal 자리수
        public ByteVb visitorListener;// 프로토콜
        public IntV _FieldListener;// 비트
        /// <summary>
        /// All callers share this one list object. SearchConsumer clears and refills it in place,
        /// so a reference returned earlier by InterruptConsumer also sees each reload.
        /// </summary>
        private static List<HelperPublisherDef> advisorListener;// 계수 정의용 리스트

        /// <summary>
        /// Entries loaded from the file overwrite both defaults. Only instances built elsewhere
        /// keep the default bit kind and 2 decimal places.
        /// </summary>
        public HelperPublisherDef()
        {
            InvocationVisitorResolver.PopFilter();
            _IssuerListener = default(TestPublisherConnector);
            _ResolverListener = 2;
        }

        static HelperPublisherDef()
        {
            InvocationVisitorResolver.PopFilter();
            // The list starts empty, so the first InterruptConsumer call triggers a load.
            advisorListener = new List<HelperPublisherDef>();
        }

        /// <summary>
        /// Loads only when the list is empty. If the file yields no elements, every call reads and
        /// parses it again.
        /// </summary>
        public static List<HelperPublisherDef> InterruptConsumer()
        {
            if (advisorListener.Count > 0)
                return advisorListener;
            ViewConsumer();
            return advisorListener;
        }

        /// <summary>
        /// Builds a new list, so the cached one is never changed here. Entries keep their file
        /// order, and the result is empty when no protocol matches.
        /// </summary>
        public static List<HelperPublisherDef> CheckConsumer(ByteVb init_Ptr)
        {
            List<HelperPublisherDef> source = InterruptConsumer();
            List<HelperPublisherDef> list = new List<HelperPublisherDef>();

            foreach (var info in source)
            {
                if (info.visitorListener == init_Ptr)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        public static HelperPublisherDef CalculateConsumer(ByteVb config, ByteVb vis_length, ByteVb third)
        {
            // Before the search, a value equal to _AdvisorDatabase is replaced by
            // m_ResolverDatabase, so both values find the same entries.
            if (config == Listeners_b._AdvisorDatabase)
            {
                config = Listeners_b.m_ResolverDatabase;
            }

            HelperPublisherDef def = InsertConsumer(config, vis_length, third);
            if (def != null) return def;
            // A miss in the cached list forces one reload from the file. If the second search also
            // misses, the exception reports all three inputs.
            ViewConsumer();
            def = InsertConsumer(config, vis_length, third);
            if (def != null) return def;

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68456) + config.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68504) + vis_length.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68518) + third.ToString());
        }

        /// <summary>
        /// The first match in file order wins. Protocol and time-axis ID must both be equal, and
        /// the AI/AO ID may equal either compZ or the value ProcConsumer.ReadException derives from
        /// size_v and compZ. For example, if that value is 7 for compZ 3, an entry with ID 7 also
        /// matches a request for 3.
        /// </summary>
        private static HelperPublisherDef InsertConsumer(ByteVb size_v, ByteVb selection, ByteVb compZ)
        {
            ByteVb f_unit = ProcConsumer.ReadException(size_v, compZ);
            foreach (var info in advisorListener)
            {
                if (info.visitorListener == size_v && info._MapperObserver == selection && (info.factoryObserver == compZ || info.factoryObserver == f_unit))
                {
                    return info;
                }
            }

            return null;
        }

        private static void ViewConsumer()
        {
            // SearchConsumer builds the same path on its own, so the two must stay the same.
            StringV file_path = GlobalListener.RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68534);
            if (!File.Exists(file_path))
                new TagFieldWatcher();

            SearchConsumer();
        }

        private static void SearchConsumer()
        {
            // The list is cleared before parsing, so a failure partway leaves only the entries
            // added before the failing element.
            advisorListener.Clear();

            try
            {
                String filePath = GlobalListener.RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68534);

                StringV xml_data = PrototypeObserverService.RevertSerializer(filePath);
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external resources that the document
                // refers to.
                doc.XmlResolver = null;
                doc.LoadXml(xml_data);

                XmlElement root = doc.DocumentElement;
                XmlElement analog_list_el = PrototypeObserverService.PushPublisher(root, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68578));

                List<XmlElement> list = PrototypeObserverService.ExcludePublisher(analog_list_el, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68608));

                foreach (XmlElement xe in list)
                {
                    HelperPublisherDef df = new HelperPublisherDef();

                    df._BridgeObserver = PrototypeObserverService.RegisterSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68636)));
                    df._MapperObserver = PrototypeObserverService.RegisterSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48366)));
                    df.factoryObserver = PrototypeObserverService.RegisterSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48374)));
                    df.m_TaskObserver = xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68674));
                    df.m_DefinitionObserver = xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68696));
                    df._ProcObserver = xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68716));
                    // The attribute is compared with one fixed string: equal gives 1, anything
                    // else gives 0, and the number is then cast to the enum.
                    df._IssuerListener = (TestPublisherConnector)(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68744)).Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68768)) ? 1 : 0);
                    df._ResolverListener = PrototypeObserverService.ConnectSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68776)));
                    df.visitorListener = PrototypeObserverService.RegisterSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68800)));
                    df._FieldListener = PrototypeObserverService.ConnectSerializer(xe.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68824)));

                    advisorListener.Add(df);
                }
            }
            catch (Exception e)
            {
                // The original exception goes only to the logger. Callers receive a new exception
                // with a fixed message and no inner exception.
                HelperField.CalculateError().CompareError(e);
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68842));
            }
        }

        /// <summary>
        /// True when initoffset is not among the bytes DefineReader allows for this entry's
        /// protocol and address kind.
        /// </summary>
        public bool CompareConsumer(ByteVb initoffset)
        {
            ByteVb[] array = QueueErrorAdapter.DefineReader(visitorListener, ChangeConsumer());
            return PublishConsumer(array, initoffset) == false;
        }

        /// <summary>
        /// Prefixes are tested in this order and the first match wins. An address that matches none
        /// of them gets _VisitorState. _ProcObserver must not be null, which holds for loaded
        /// entries because GetAttribute always returns a string.
        /// </summary>
        public QueueErrorAdapter.OpenState ChangeConsumer()
        {
            if (_ProcObserver.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68912)))
            {
                return QueueErrorAdapter.OpenState._CallerState;
            }

            if (_ProcObserver.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68926)))
            {
                return QueueErrorAdapter.OpenState._HolderState;
            }

            if (_ProcObserver.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68940)))
            {
                return QueueErrorAdapter.OpenState.distributorState;
            }

            if (_ProcObserver.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68954)))
            {
                return QueueErrorAdapter.OpenState.observerState;
            }

            return QueueErrorAdapter.OpenState._VisitorState;
        }

        /// <summary>
        /// Linear scan; an empty array gives false.
        /// </summary>
        private Boolean PublishConsumer(ByteVb[] first, ByteVb pol_start)
        {
            foreach (var info in first)
            {
                if (info == pol_start) return true;
            }
            return false;
        }
    }
}
