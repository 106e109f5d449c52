/*
 * Loads one record, chosen by the integer passed to the constructor, from several data tables
 * returned by ManagerListener. It turns that record into an in-memory model and a text rendering
 * made of several sections. The constructor reads the main row into a DatabaseDatabase and groups
 * setup rows into SpecificationSerializer entries through InsertCandidate. It fills a
 * MappingThreadWrapper's per-section dictionaries through EnableCandidate and, in one case,
 * refills one more dictionary in RemoveCandidate. ExcludeCandidate then writes all of it into one
 * StringBuilder in a fixed order. The static section-name strings link the two halves: the same
 * name selects rows while loading and labels the block while writing.
 */
using WeldaRex.Resolver;
using WeldaRex.Rules;
using System;
using System.Collections.Generic;
using System.Data;
using LantaDex.Composer;
using LantaDex.Definitions;
using LantaDex.Listeners;
using LantaDex.Readers;
using LantaDex.Wrappers;
using WeldaRex.Common;
using WeldaRex.Services;
using System.Text;

namespace WeldaRex.Filters
{
    public class ProxyListener
    {
        /// <summary>
        /// Section names, one per section dictionary of MappingThreadWrapper. Each is read from
        /// AnnotationAdvisorRule once, in the static constructor, and used both as the row filter
        /// in EnableCandidate and as the block label in PushCandidate, so loading and writing stay
        /// keyed by the same value.
        /// </summary>
        public static readonly string invocationListener;

        public static readonly string _ExporterListener;

        public static readonly string importerListener;

        public static readonly string _ClientListener;

        public static readonly string m_ParamListener;

        public static readonly string queueListener;

        public static readonly string _EventListener;

        public static readonly string _ItemListener;

        public static readonly string m_ValueListener;

        public static readonly string _ProducerListener;

        public static readonly string identifierListener;

        public static readonly string m_SchemaListener;

        public static readonly string _AttrListener;

        public static readonly string _WrapperListener;

        public static readonly string m_PoolListener;

        public static readonly string creatorListener;

        public static readonly string _DicListener;

        public static readonly string _ConnectionListener;

        public static readonly string testsListener;

        public static readonly string serviceListener;

        public static readonly string m_DispatcherListener;

        public static readonly string m_DescriptorListener;

        public static readonly string _InitializerListener;

        public static readonly string m_TokenizerListener;

        public static readonly string _AuthenticationListener;

        public static readonly string interceptorListener;

        public static readonly string m_StubListener;

        public static readonly string repositoryListener;

        /// <summary>
        /// The main record, built from the first row of ResetState. It is set once in the
        /// constructor and read by ListCandidate, RemoveCandidate and the three accessors.
        /// </summary>
        private DatabaseDatabase expressionListener;

        /// <summary>
        /// Grouped entries from InsertCandidate, one per distinct byte key. The field is public and
        /// mutable, StartCandidate sorts it in place, and ExcludeCandidate refuses to render while
        /// it is null.
        /// </summary>
        public List<SpecificationSerializer> _RegListener;

        /// <summary>
        /// Section dictionaries filled by EnableCandidate, plus _StrategyAdvisor and
        /// m_ComposerAdvisor, which the constructor sets afterwards.
        /// </summary>
        public MappingThreadWrapper modelListener;

        /// <summary>
        /// Runs once, before the type is first used. PopFilter is called before any name is
        /// fetched, and each field then receives the string AwakeSingleton returns for its id.
        /// </summary>
        static ProxyListener()
        {
            InvocationVisitorResolver.PopFilter();
            invocationListener = AnnotationAdvisorRule.AwakeSingleton(70128);
            _ExporterListener = AnnotationAdvisorRule.AwakeSingleton(35000);
            importerListener = AnnotationAdvisorRule.AwakeSingleton(78070);
            _ClientListener = AnnotationAdvisorRule.AwakeSingleton(87144);
            m_ParamListener = AnnotationAdvisorRule.AwakeSingleton(87166);
            queueListener = AnnotationAdvisorRule.AwakeSingleton(87224);
            _EventListener = AnnotationAdvisorRule.AwakeSingleton(87272);
            _ItemListener = AnnotationAdvisorRule.AwakeSingleton(69418);
            m_ValueListener = AnnotationAdvisorRule.AwakeSingleton(69494);
            _ProducerListener = AnnotationAdvisorRule.AwakeSingleton(69566);
            identifierListener = AnnotationAdvisorRule.AwakeSingleton(48762);
            m_SchemaListener = AnnotationAdvisorRule.AwakeSingleton(87316);
            _AttrListener = AnnotationAdvisorRule.AwakeSingleton(87344);
            _WrapperListener = AnnotationAdvisorRule.AwakeSingleton(87380);
            m_PoolListener = AnnotationAdvisorRule.AwakeSingleton(87404);
            creatorListener = AnnotationAdvisorRule.AwakeSingleton(87430);
            _DicListener = AnnotationAdvisorRule.AwakeSingleton(87452);
            _ConnectionListener = AnnotationAdvisorRule.AwakeSingleton(87470);
            testsListener = AnnotationAdvisorRule.AwakeSingleton(87490);
            serviceListener = AnnotationAdvisorRule.AwakeSingleton(87512);
            m_DispatcherListener = AnnotationAdvisorRule.AwakeSingleton(87548);
            m_DescriptorListener = AnnotationAdvisorRule.AwakeSingleton(87584);
            _InitializerListener = AnnotationAdvisorRule.AwakeSingleton(87624);
            m_TokenizerListener = AnnotationAdvisorRule.AwakeSingleton(87660);
            _AuthenticationListener = AnnotationAdvisorRule.AwakeSingleton(87696);
            interceptorListener = AnnotationAdvisorRule.AwakeSingleton(87738);
            m_StubListener = AnnotationAdvisorRule.AwakeSingleton(87778);
            repositoryListener = AnnotationAdvisorRule.AwakeSingleton(87836);
        }

        /// <summary>
        /// Builds the whole model for the record chosen by value_Low. The steps must run in this
        /// order: ValidateCandidate needs expressionListener.serializerDatabase, and
        /// RemoveCandidate needs both expressionListener and modelListener.
        /// </summary>
        public ProxyListener(int value_Low)
        {
            InvocationVisitorResolver.PopFilter();
            DataTable dataTable = ManagerListener.ResetState(value_Low);
            // With no main row there is no record. The constructor throws with a message ending in
            // value_Low before any other table is read.
            if (dataTable.Rows.Count == 0)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(85168) + value_Low);
            }
            // Only the first row is used; any further rows are ignored.
            expressionListener = DatabaseDatabase.CreateAdapter(dataTable.Rows[0]);
            DataTable setup = ManagerListener.CollectState(value_Low);
            DataTable selection = ManagerListener.CloneState(value_Low);
            // Extra rows that InsertCandidate uses to enrich entries. They are looked up by the
            // main record's serializerDatabase, not by value_Low.
            DataTable counter = ManagerListener.ValidateCandidate(expressionListener.serializerDatabase, "");
            _RegListener = InsertCandidate(setup, counter);
            // selection, not setup, feeds the section dictionaries.
            modelListener = EnableCandidate(selection);
            // _StrategyAdvisor takes decoratorDatabase, the same value that QueryCandidate
            // returns.
            modelListener._StrategyAdvisor = expressionListener.decoratorDatabase;
            // Must run after modelListener is assigned, because it writes into
            // modelListener.m_ComposerAdvisor.
            RemoveCandidate();
        }

        /// <summary>
        /// Replaces m_ComposerAdvisor with rows from IncludeState, but only when the main record's
        /// serializerDatabase matches ReaderConsumerListener._IssuerDatabase. Otherwise the
        /// dictionary keeps whatever MappingThreadWrapper starts with, because EnableCandidate does
        /// not fill it.
        /// </summary>
        private void RemoveCandidate()
        {
            if (expressionListener.serializerDatabase != ReaderConsumerListener._IssuerDatabase)
            {
                return;
            }
            DataTable dataTable = ManagerListener.IncludeState();
            // Cleared first so the result holds only the rows below. A key repeated across rows
            // keeps the value from its last row.
            modelListener.m_ComposerAdvisor.Clear();
            foreach (DataRow item in dataTable.Rows)
            {
                string key = item[AnnotationAdvisorRule.AwakeSingleton(48834)].ToString();
                string value = item[AnnotationAdvisorRule.AwakeSingleton(86546)].ToString();
                modelListener.m_ComposerAdvisor[key] = value;
            }
        }

        public DatabaseDatabase ViewCandidate()
        {
            return expressionListener;
        }

        public string QueryCandidate()
        {
            return expressionListener.decoratorDatabase;
        }

        public int CompareCandidate()
        {
            return expressionListener.m_ErrorDatabase;
        }

        /// <summary>
        /// Renders the full text in this order: two opening lines, the main-record fields, a
        /// separator line, the sorted entries, the section blocks, then two closing lines. As a
        /// side effect it sorts _RegListener, through StartCandidate.
        /// </summary>
        public string ExcludeCandidate()
        {
            // _RegListener is a public field and can be set to null from outside. This check turns
            // that into an exception before anything is written.
            if (_RegListener == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(32550));
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(69056)).Append(Environment.NewLine);
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86110)).Append(Environment.NewLine);
            ListCandidate(stringBuilder);
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(71696)).Append(Environment.NewLine);
            StartCandidate(stringBuilder);
            PushCandidate(stringBuilder);
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(71820)).Append(Environment.NewLine);
            stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(69362)).Append(Environment.NewLine);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends each main-record field between its own label fragment and a shared trailing
        /// fragment, in a fixed order, then ends the group with one newline. Only _StateDatabase is
        /// formatted, using a format string from AnnotationAdvisorRule; the parameter named key is
        /// the output builder.
        /// </summary>
        public void ListCandidate(StringBuilder key)
        {
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86136));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86156) + expressionListener.m_PageDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86198) + expressionListener.m_ThreadDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86230) + expressionListener.annotationDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86270) + expressionListener.m_RoleDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86312) + expressionListener.m_ErrorDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86346) + expressionListener.serializerDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86374) + expressionListener._CustomerDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86412) + expressionListener._StateDatabase.ToString(AnnotationAdvisorRule.AwakeSingleton(86438)) + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(86568) + expressionListener.decoratorDatabase + AnnotationAdvisorRule.AwakeSingleton(69216));
            key.Append(AnnotationAdvisorRule.AwakeSingleton(85060)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes one block per section in this order, which sets the output order and differs from
        /// the fill order in EnableCandidate; empty dictionaries write nothing. Byte-keyed sections
        /// go through FlushCandidate. The two string-keyed ones, _ParserAdvisor and
        /// m_ComposerAdvisor, go through InstantiateCandidate, and the ushort-keyed
        /// _PredicateAdvisor goes through ReadCandidate.
        /// </summary>
        public void PushCandidate(StringBuilder first)
        {
            // The fourth argument here, and in the _RulesAdvisor and m_BaseAdvisor calls, is the
            // list of keys that FlushCandidate tags with an extra marker. CloneThread builds it
            // from a dictionary and the alias field that EnableCandidate pointed at that same
            // dictionary.
            FlushCandidate(first, _ExporterListener, modelListener.databaseAdvisor, MappingThreadWrapper.CloneThread(modelListener.databaseAdvisor, modelListener._ErrorAdvisor));
            FlushCandidate(first, invocationListener, modelListener.serializerAdvisor);
            FlushCandidate(first, importerListener, modelListener.publisherAdvisor);
            FlushCandidate(first, queueListener, modelListener.m_PageAdvisor);
            FlushCandidate(first, m_ParamListener, modelListener._ThreadAdvisor);
            FlushCandidate(first, _EventListener, modelListener.annotationAdvisor);
            // These two labels are fetched by id directly. They use the same ids as the static
            // initializers of m_ValueListener and _ProducerListener.
            FlushCandidate(first, AnnotationAdvisorRule.AwakeSingleton(69494), modelListener.processAdvisor);
            FlushCandidate(first, AnnotationAdvisorRule.AwakeSingleton(69566), modelListener.m_InfoAdvisor);
            FlushCandidate(first, _ItemListener, modelListener._RulesAdvisor, MappingThreadWrapper.CloneThread(modelListener._RulesAdvisor, modelListener._ObjectAdvisor));
            FlushCandidate(first, m_SchemaListener, modelListener.m_ReaderAdvisor);
            FlushCandidate(first, _AttrListener, modelListener.instanceAdvisor);
            InstantiateCandidate(first, _WrapperListener, modelListener._ParserAdvisor);
            FlushCandidate(first, identifierListener, modelListener.m_ExceptionAdvisor);
            FlushCandidate(first, m_PoolListener, modelListener.m_BaseAdvisor, MappingThreadWrapper.CloneThread(modelListener.m_BaseAdvisor, modelListener.m_RefAdvisor));
            FlushCandidate(first, creatorListener, modelListener._StatusAdvisor);
            ReadCandidate(first, m_StubListener, modelListener._PredicateAdvisor);
            FlushCandidate(first, _DicListener, modelListener.tagAdvisor);
            FlushCandidate(first, _ConnectionListener, modelListener._ProductAdvisor);
            FlushCandidate(first, testsListener, modelListener.ruleAdvisor);
            FlushCandidate(first, serviceListener, modelListener._ComparatorAdvisor);
            FlushCandidate(first, m_DispatcherListener, modelListener.m_SingletonAdvisor);
            FlushCandidate(first, m_DescriptorListener, modelListener.m_BroadcasterAdvisor);
            FlushCandidate(first, _InitializerListener, modelListener._WatcherAdvisor);
            FlushCandidate(first, m_TokenizerListener, modelListener._WorkerAdvisor);
            FlushCandidate(first, _AuthenticationListener, modelListener._ParameterAdvisor);
            InstantiateCandidate(first, interceptorListener, modelListener.m_ComposerAdvisor);
            FlushCandidate(first, repositoryListener, modelListener.m_PropertyAdvisor);
            FlushCandidate(first, _ClientListener, modelListener.m_ConsumerAdvisor);
        }

        /// <summary>
        /// Writes a string-keyed section as a header carrying the name, one line per entry with the
        /// key before the value, and a footer. An empty dictionary writes no header either, so the
        /// section is absent from the text. Entries appear in the dictionary's enumeration order.
        /// </summary>
        private static void InstantiateCandidate(StringBuilder builder, string connection, Dictionary<string, string> c)
        {
            if (c.Count == 0)
            {
                return;
            }
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(86602) + connection + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            foreach (KeyValuePair<string, string> item in c)
            {
                builder.Append(AnnotationAdvisorRule.AwakeSingleton(79416) + item.Key + AnnotationAdvisorRule.AwakeSingleton(86642) + item.Value + AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            }
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Same block shape as InstantiateCandidate, but each line puts the entry's value before
        /// its key.
        /// </summary>
        private static void TestCandidate(StringBuilder i, string ivk, Dictionary<string, string> rule)
        {
            if (rule.Count == 0)
            {
                return;
            }
            i.Append(AnnotationAdvisorRule.AwakeSingleton(86602) + ivk + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            foreach (KeyValuePair<string, string> item in rule)
            {
                i.Append(AnnotationAdvisorRule.AwakeSingleton(79416) + item.Value + AnnotationAdvisorRule.AwakeSingleton(86642) + item.Key + AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            }
            i.Append(AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes a byte-keyed section: a header, then per entry the value, the key formatted with
        /// a format string from AnnotationAdvisorRule, an optional marker and a closing fragment,
        /// then a footer. With reference2 null, or the key absent from it, the marker is empty. For
        /// reference2 [7, 9], key 7 gets the marker and key 8 does not.
        /// </summary>
        private static void FlushCandidate(StringBuilder config, string attr, Dictionary<byte, string> state, List<byte> reference2 = null)
        {
            if (state.Count == 0)
            {
                return;
            }
            config.Append(AnnotationAdvisorRule.AwakeSingleton(86602) + attr + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            foreach (KeyValuePair<byte, string> item in state)
            {
                string empty = string.Empty;
                if (reference2 != null && reference2.Contains(item.Key))
                {
                    empty = AnnotationAdvisorRule.AwakeSingleton(86664);
                }
                config.Append(AnnotationAdvisorRule.AwakeSingleton(79416) + item.Value + AnnotationAdvisorRule.AwakeSingleton(86690) + item.Key.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(69216) + empty + AnnotationAdvisorRule.AwakeSingleton(85060)).Append(Environment.NewLine);
            }
            config.Append(AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Same as FlushCandidate except that keys and the marked-key list are ushort, so keys
        /// above 255 from CalculateCandidate can be written. PushCandidate passes no marked list
        /// here, so no entry gets the marker.
        /// </summary>
        private static void ReadCandidate(StringBuilder first, string ord, Dictionary<ushort, string> helper, List<ushort> config2 = null)
        {
            if (helper.Count == 0)
            {
                return;
            }
            first.Append(AnnotationAdvisorRule.AwakeSingleton(86602) + ord + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            foreach (KeyValuePair<ushort, string> item in helper)
            {
                string empty = string.Empty;
                if (config2 != null && config2.Contains(item.Key))
                {
                    empty = AnnotationAdvisorRule.AwakeSingleton(86664);
                }
                first.Append(AnnotationAdvisorRule.AwakeSingleton(79416) + item.Value + AnnotationAdvisorRule.AwakeSingleton(86690) + item.Key.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(69216) + empty + AnnotationAdvisorRule.AwakeSingleton(85060)).Append(Environment.NewLine);
            }
            first.Append(AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Sorts _RegListener by _FilterSerializer, then writes one block per entry: a header with
        /// the entry's key and m_GetterSerializer, one line per InfoState, and a closing line. Each
        /// InfoState line is built in its own StringBuilder and then wrapped in a leading and a
        /// trailing fragment.
        /// </summary>
        public void StartCandidate(StringBuilder spec)
        {
            // Sorts the shared list in place. When the list comes from InsertCandidate every entry
            // has a distinct key, so List.Sort's lack of stability cannot reorder ties.
            _RegListener.Sort(OrderProduct);
            foreach (SpecificationSerializer item in _RegListener)
            {
                spec.Append(AnnotationAdvisorRule.AwakeSingleton(76866) + item._FilterSerializer + AnnotationAdvisorRule.AwakeSingleton(76900) + item.m_GetterSerializer + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                foreach (SpecificationSerializer.InfoState item2 in item.m_StrategySerializer)
                {
                    // The first field combines the state's m_RulesState with its entry's byte key,
                    // so the same rule name in different groups still gives distinct text.
                    string text = item2.m_RulesState + AnnotationAdvisorRule.AwakeSingleton(40502) + item._FilterSerializer;
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86716) + text).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(69270) + item2.m_ExceptionState).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86732) + item2._ObjectState).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86750) + item2.PushRule()).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    // These three fields come from ToString in InsertCandidate, so they are tested
                    // only for length. Each is written only when non-empty.
                    if (item2.m_InstanceState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86774) + item2.m_InstanceState + AnnotationAdvisorRule.AwakeSingleton(69216));
                    }
                    if (item2.m_AccountState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86790) + item2.m_AccountState + AnnotationAdvisorRule.AwakeSingleton(69216));
                    }
                    if (item2.m_PredicateState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86816) + item2.m_PredicateState + AnnotationAdvisorRule.AwakeSingleton(69216));
                    }
                    // The next five fields are set only when InsertCandidate found a matching
                    // extra row, so they are also checked for null. m_ReaderState and _BaseState
                    // pass through ObserverListener.ConcatConsumer, and these two plus
                    // m_ProductState end with a different trailing fragment from the other fields.
                    if (item2.m_ReaderState != null && item2.m_ReaderState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86842) + ObserverListener.ConcatConsumer(item2.m_ReaderState)).Append(AnnotationAdvisorRule.AwakeSingleton(38356));
                    }
                    if (item2._BaseState != null && item2._BaseState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(70696) + ObserverListener.ConcatConsumer(item2._BaseState)).Append(AnnotationAdvisorRule.AwakeSingleton(38356));
                    }
                    if (item2.m_SystemState != null && item2.m_SystemState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86874) + item2.m_SystemState).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    }
                    if (item2._ParserState != null && item2._ParserState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86890) + item2._ParserState).Append(AnnotationAdvisorRule.AwakeSingleton(69216));
                    }
                    if (item2.m_ProductState != null && item2.m_ProductState.Length > 0)
                    {
                        stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(86930) + item2.m_ProductState).Append(AnnotationAdvisorRule.AwakeSingleton(38356));
                    }
                    spec.Append(AnnotationAdvisorRule.AwakeSingleton(86956) + stringBuilder + AnnotationAdvisorRule.AwakeSingleton(85060)).Append(Environment.NewLine);
                }
                spec.Append(AnnotationAdvisorRule.AwakeSingleton(76838)).Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Creates a MappingThreadWrapper and fills each listed dictionary from the rows of setup
        /// whose section cell equals that section's name. Each call scans every row, so the table
        /// is walked once per section. The first three calls also strip a prefix from values.
        /// m_ComposerAdvisor and _StrategyAdvisor are left for the constructor to set.
        /// </summary>
        public static MappingThreadWrapper EnableCandidate(DataTable setup)
        {
            MappingThreadWrapper mappingThreadWrapper = new MappingThreadWrapper();
            CheckCandidate(mappingThreadWrapper.serializerAdvisor, setup, invocationListener, AnnotationAdvisorRule.AwakeSingleton(48708));
            CheckCandidate(mappingThreadWrapper.databaseAdvisor, setup, _ExporterListener, AnnotationAdvisorRule.AwakeSingleton(48688));
            CheckCandidate(mappingThreadWrapper.publisherAdvisor, setup, importerListener, AnnotationAdvisorRule.AwakeSingleton(48912));
            CheckCandidate(mappingThreadWrapper._ThreadAdvisor, setup, m_ParamListener);
            CheckCandidate(mappingThreadWrapper.m_PageAdvisor, setup, queueListener);
            CheckCandidate(mappingThreadWrapper.annotationAdvisor, setup, _EventListener);
            CheckCandidate(mappingThreadWrapper._RulesAdvisor, setup, _ItemListener);
            CheckCandidate(mappingThreadWrapper.processAdvisor, setup, m_ValueListener);
            CheckCandidate(mappingThreadWrapper.m_InfoAdvisor, setup, _ProducerListener);
            CheckCandidate(mappingThreadWrapper.m_ExceptionAdvisor, setup, identifierListener);
            CheckCandidate(mappingThreadWrapper.m_ReaderAdvisor, setup, m_SchemaListener);
            CheckCandidate(mappingThreadWrapper.instanceAdvisor, setup, _AttrListener);
            InterruptCandidate(mappingThreadWrapper._ParserAdvisor, setup, _WrapperListener);
            CheckCandidate(mappingThreadWrapper.m_BaseAdvisor, setup, m_PoolListener);
            CheckCandidate(mappingThreadWrapper._StatusAdvisor, setup, creatorListener);
            CalculateCandidate(mappingThreadWrapper._PredicateAdvisor, setup, m_StubListener);
            CheckCandidate(mappingThreadWrapper.tagAdvisor, setup, _DicListener);
            CheckCandidate(mappingThreadWrapper._ProductAdvisor, setup, _ConnectionListener);
            CheckCandidate(mappingThreadWrapper.ruleAdvisor, setup, testsListener);
            CheckCandidate(mappingThreadWrapper._ComparatorAdvisor, setup, serviceListener);
            CheckCandidate(mappingThreadWrapper.m_SingletonAdvisor, setup, m_DispatcherListener);
            CheckCandidate(mappingThreadWrapper.m_BroadcasterAdvisor, setup, m_DescriptorListener);
            CheckCandidate(mappingThreadWrapper._WatcherAdvisor, setup, _InitializerListener);
            CheckCandidate(mappingThreadWrapper._WorkerAdvisor, setup, m_TokenizerListener);
            CheckCandidate(mappingThreadWrapper._ParameterAdvisor, setup, _AuthenticationListener);
            CheckCandidate(mappingThreadWrapper.m_PropertyAdvisor, setup, repositoryListener);
            // These fields now refer to the same dictionary objects filled above, not copies. As
            // built here, PushCandidate's CloneThread calls therefore receive one dictionary
            // twice.
            mappingThreadWrapper._ErrorAdvisor = mappingThreadWrapper.databaseAdvisor;
            mappingThreadWrapper._ObjectAdvisor = mappingThreadWrapper._RulesAdvisor;
            mappingThreadWrapper.m_RefAdvisor = mappingThreadWrapper.m_BaseAdvisor;
            CheckCandidate(mappingThreadWrapper.m_ConsumerAdvisor, setup, _ClientListener);
            return mappingThreadWrapper;
        }

        /// <summary>
        /// Fills a string-keyed dictionary from rows whose section cell equals state, taking the
        /// key and value from two other columns. A repeated key keeps the last row's value. The
        /// match uses the cell's own Equals, so a DBNull cell never matches.
        /// </summary>
        private static void InterruptCandidate(Dictionary<string, string> key, DataTable selection, string state)
        {
            foreach (DataRow item in selection.Rows)
            {
                if (!item[AnnotationAdvisorRule.AwakeSingleton(86978)].Equals(state))
                {
                    continue;
                }
                string key2 = item[AnnotationAdvisorRule.AwakeSingleton(87000)].ToString();
                string value = item[AnnotationAdvisorRule.AwakeSingleton(87020)].ToString();
                key[key2] = value;
            }
        }

        /// <summary>
        /// Fills a byte-keyed dictionary from matching rows, and a duplicate key keeps the last
        /// row. The key cell must convert to 0–255. Convert.ToByte throws for a value such as 300
        /// or for a DBNull cell, which aborts the whole load.
        /// </summary>
        private static void CheckCandidate(Dictionary<byte, string> init, DataTable counter, string proc, string second2 = "")
        {
            foreach (DataRow item in counter.Rows)
            {
                if (!item[AnnotationAdvisorRule.AwakeSingleton(86978)].Equals(proc))
                {
                    continue;
                }
                byte key = Convert.ToByte(item[AnnotationAdvisorRule.AwakeSingleton(87044)]);
                string value = item[AnnotationAdvisorRule.AwakeSingleton(87020)].ToString();
                // When second2 is given and the value starts with it, Replace removes every
                // occurrence, not only the leading one: with second2 "ab", "abcab" becomes "c". An
                // empty second2 leaves values untouched.
                if (second2.Length > 0 && value.StartsWith(second2))
                {
                    value = value.Replace(second2, "");
                }
                init[key] = value;
            }
        }

        /// <summary>
        /// Same as CheckCandidate but with ushort keys, so the key cell must convert to 0–65535.
        /// EnableCandidate calls it without a prefix.
        /// </summary>
        private static void CalculateCandidate(Dictionary<ushort, string> i, DataTable map, string third, string config2 = "")
        {
            foreach (DataRow item in map.Rows)
            {
                if (!item[AnnotationAdvisorRule.AwakeSingleton(86978)].Equals(third))
                {
                    continue;
                }
                ushort key = Convert.ToUInt16(item[AnnotationAdvisorRule.AwakeSingleton(87044)]);
                string value = item[AnnotationAdvisorRule.AwakeSingleton(87020)].ToString();
                if (config2.Length > 0 && value.StartsWith(config2))
                {
                    value = value.Replace(config2, "");
                }
                i[key] = value;
            }
        }

        /// <summary>
        /// Groups rows of last into SpecificationSerializer entries by the byte in one column,
        /// adding one InfoState per row. It enriches an InfoState from reg when a reg row has the
        /// same text in the same two key columns. The list follows first appearance: rows with keys
        /// 2, 1, 2 give [entry 2 with two states, entry 1].
        /// </summary>
        public static List<SpecificationSerializer> InsertCandidate(DataTable last, DataTable reg = null)
        {
            List<SpecificationSerializer> list = new List<SpecificationSerializer>();
            Dictionary<string, DataRow> dictionary = new Dictionary<string, DataRow>();
            // reg is indexed first so that each row of last costs only one dictionary lookup. A
            // repeated pair in reg keeps its last row.
            if (reg != null)
            {
                foreach (DataRow item2 in reg.Rows)
                {
                    // The join key is the text of two cells with a fixed separator between them. A
                    // DBNull cell adds an empty string, because ?. skips only a true null.
                    string key2 = item2[AnnotationAdvisorRule.AwakeSingleton(85126)]?.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) + item2[AnnotationAdvisorRule.AwakeSingleton(85232)]?.ToString();
                    dictionary[key2] = item2;
                }
            }
            Dictionary<byte, SpecificationSerializer> dictionary2 = new Dictionary<byte, SpecificationSerializer>();
            foreach (DataRow item3 in last.Rows)
            {
                byte b = Convert.ToByte(item3[AnnotationAdvisorRule.AwakeSingleton(85232)]);
                string value = item3[AnnotationAdvisorRule.AwakeSingleton(81516)].ToString();
                SpecificationSerializer specificationSerializer = null;
                // The first row for a key creates the entry and sets m_GetterSerializer. Later
                // rows with the same key only add states, and their value is ignored.
                if (dictionary2.ContainsKey(b))
                {
                    specificationSerializer = dictionary2[b];
                }
                else
                {
                    specificationSerializer = new SpecificationSerializer();
                    specificationSerializer._FilterSerializer = b;
                    specificationSerializer.m_GetterSerializer = value;
                    dictionary2[b] = specificationSerializer;
                    list.Add(specificationSerializer);
                }
                SpecificationSerializer.InfoState infoState = new SpecificationSerializer.InfoState();
                // Enum.Parse ignores case but throws when the text matches no FormatterStyle
                // member, and that aborts the constructor.
                infoState.m_ExceptionState = (SpecificationSerializer.FormatterStyle)Enum.Parse(typeof(SpecificationSerializer.FormatterStyle), item3[AnnotationAdvisorRule.AwakeSingleton(47990)].ToString(), ignoreCase: true);
                infoState.m_RulesState = item3[AnnotationAdvisorRule.AwakeSingleton(85126)].ToString();
                infoState._ObjectState = Convert.ToInt32(item3[AnnotationAdvisorRule.AwakeSingleton(81592)]);
                infoState._ComposerState = item3[AnnotationAdvisorRule.AwakeSingleton(81606)].ToString();
                infoState.m_InstanceState = item3[AnnotationAdvisorRule.AwakeSingleton(81684)].ToString();
                infoState.m_AccountState = item3[AnnotationAdvisorRule.AwakeSingleton(87064)].ToString();
                infoState.m_PredicateState = item3[AnnotationAdvisorRule.AwakeSingleton(87086)].ToString();
                // _TagState reads the same column as _ComposerState, so the two start equal.
                infoState._TagState = item3[AnnotationAdvisorRule.AwakeSingleton(81606)].ToString();
                // Built like the reg keys, from raw cell text, so it matches only identical text.
                // The byte key reads "05" and "5" alike, but the join key does not.
                string text = item3[AnnotationAdvisorRule.AwakeSingleton(85126)]?.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) + item3[AnnotationAdvisorRule.AwakeSingleton(85232)]?.ToString();
                if (dictionary.ContainsKey(text))
                {
                    DataRow dataRow = dictionary[text];
                    infoState.m_ReaderState = dataRow[AnnotationAdvisorRule.AwakeSingleton(85250)].ToString();
                    infoState._ParserState = dataRow[AnnotationAdvisorRule.AwakeSingleton(87108)].ToString();
                    infoState._BaseState = dataRow[AnnotationAdvisorRule.AwakeSingleton(85278)].ToString();
                    infoState.m_SystemState = dataRow[AnnotationAdvisorRule.AwakeSingleton(81648)].ToString();
                    infoState.m_ProductState = dataRow[AnnotationAdvisorRule.AwakeSingleton(48090)].ToString();
                }
                specificationSerializer.m_StrategySerializer.Add(infoState);
            }
            return list;
        }

        /// <summary>
        /// Gives ascending order by key. With both keys in the byte range that InsertCandidate
        /// produces, the difference lies within -255..255 and cannot overflow.
        /// </summary>
        private static int OrderProduct(SpecificationSerializer x, SpecificationSerializer y)
        {
            return x._FilterSerializer - y._FilterSerializer;
        }
    }
}
