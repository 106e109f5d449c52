/*
 * Assembles a complete binary image from per-kind payloads. Callers first register a
 * DatabaseHelper for each kind with GetProcess or CloneProcess. CollectProcess then picks a layout
 * from _CandidateSerializer and the length argument, and fills a buffer of the layout's size with
 * 0xFF. It writes the layout's info block and each registered payload at its entry offset, then
 * prefixes a header carrying a value computed over the buffer. IncludeProcess and ResolveProcess
 * both require an MCU_CODE helper and throw without one.
 */
using LantaDex.Adapter;
using LantaDex.Authentication;
using LantaDex.Composer;
using LantaDex.Connections;
using LantaDex.Converter;
using LantaDex.Definitions;
using LantaDex.IOService;
using LantaDex.IOService.Readers;
using LantaDex.IOService.Sender;
using LantaDex.Models;
using LantaDex.Processing;
using LantaDex.Serialization;
using LantaDex.Stubs;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Helpers;
using WeldaRex.Mappers;
using WeldaRex.Resolver;
using WeldaRex.Services;
using static WeldaRex.Consumers.AdvisorVisitor;

namespace WeldaRex.Rules
{
    public class AdvisorAdvisorRule
    {
        public byte[] _RoleSerializer;
        public AdvisorVisitor customerSerializer;
        /// <summary>
        /// One helper per kind; a later registration for the same kind replaces the earlier one.
        /// </summary>
        public Dictionary<CompositionEventState, WeldaRex.Resolver.RepositoryField.DatabaseHelper> _ConsumerSerializer;
        public byte m_HelperSerializer;
        public byte _CandidateSerializer;
        public ProcessAnnotationStub stateSerializer;
        public FilterThreadWrapper adapterSerializer;
        public IndexerSerializer _ParamsSerializer;
        public MessageAdvisorMapper m_DecoratorSerializer;
        public QueueErrorAdapter _IteratorSerializer;
        public LantaDex.Authentication.DicRoleAuth m_ProcessSerializer;
        public void GetProcess(CompositionEventState spec,RepositoryField.DatabaseHelper caller)
        {
            _ConsumerSerializer[spec] = caller;
        }
        public bool IncludeProcess()
        {
            if (!_ConsumerSerializer.ContainsKey(CompositionEventState.MCU_CODE)) throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(155618));
            return ProcConsumer.FindException(_ConsumerSerializer[CompositionEventState.MCU_CODE].pageHelper);
        }
        public void CloneProcess(CompositionEventState state,byte[] pol)
        {
            RepositoryField.DatabaseHelper helper = new WeldaRex.Resolver.RepositoryField.DatabaseHelper();
            helper.errorHelper = state;
            helper._PublisherHelper = pol;
            _ConsumerSerializer[state] = helper;
        }

        public bool ResolveProcess()
        {
            if (!_ConsumerSerializer.ContainsKey(CompositionEventState.MCU_CODE))
            {
                throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(155648));
            }
            RepositoryField.DatabaseHelper helper = _ConsumerSerializer[CompositionEventState.MCU_CODE];
            return ProcConsumer.FindException(helper.pageHelper);
        }

        /// <summary>
        /// 100% 파일을 생산하는 빌더.
        /// </summary>
        /// <param name="length_config"></param>
        public byte[] CollectProcess(byte length_config)
        {
            AttrError header = new AttrError();
            header.wrapperError = length_config;
            header._PoolError = m_HelperSerializer;
            header.m_ConnectionError = _CandidateSerializer;


            // The first test picks one of two layouts from the definition found for these values
            // and throws for any other issuer. The second picks by length_config, and anything
            // else uses ListDatabase with _AuthAdapter.
            if (ProcConsumer.LogoutException(_CandidateSerializer))
            {
                HelperPublisherDef definition = LantaDex.Definitions.HelperPublisherDef.CalculateConsumer(_CandidateSerializer, length_config,m_HelperSerializer);
                if (definition._IssuerListener == TestPublisherConnector._AuthAdapter)
                    customerSerializer = TestDatabase();
                else if (definition._IssuerListener == TestPublisherConnector._DefinitionsAdapter)
                    customerSerializer = QueryDatabase();
                else throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(155700));
            }
            else if (ProcConsumer.InvokeException(_CandidateSerializer))
            {
                if (ProcConsumer.StartException(length_config))
                {
                    customerSerializer = ReadDatabase(); 
                }
                else
                {
                    customerSerializer = FlushDatabase();
                }
            }
            else
            {
                customerSerializer = ListDatabase(TestPublisherConnector._AuthAdapter);
            }
            // Unwritten bytes stay 0xFF, so gaps between payloads and the unused tail of short
            // payloads read as 0xFF.
            byte[] buffer = new byte[customerSerializer.m_ExceptionVisitor];
            
            for (int index = 0; index < buffer.Length; index++) buffer[index] = 0xff;
            byte[] info = customerSerializer.CheckDatabase(); //정보 취합
            int offset = 0;
            // The info block starts at index 4, leaving the first four bytes as 0xFF; Array.Copy
            // throws if it does not fit.
            Array.Copy(info, 0, buffer, 0 + 4, info.Length);
            foreach(ConnectionPageDeSerializer entry in customerSerializer.SearchDatabase())//그룹별로 수집
            {
                // Kinds with no registered payload, and entries failing SetProduct, keep their
                // range at 0xFF.
                if (!_ConsumerSerializer.ContainsKey(entry.m_RegistryConsumer)) continue;
                byte[] data = _ConsumerSerializer[entry.m_RegistryConsumer]._PublisherHelper;
                if (!entry.SetProduct()) continue;
                try
                {
                    // Array 초과시 Exception Handling
                    if (data.Length > entry._IndexerConsumer)
                        throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(46362) + entry.ToString());
                    // offset stays zero, so classConsumer is the absolute position; a range
                    // passing the buffer end makes Array.Copy throw.
                    int position = (int)(offset + entry.classConsumer);
                    
                    Array.Copy(data, 0, buffer, position, data.Length);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
            // Computed only after every copy, so it covers the final buffer contents.
            header.dispatcherError = VisitorVisitor.ManageDatabase(buffer);
            // ReadIterator is called before CheckIterator turns the header into the bytes placed
            // ahead of the buffer.
            header.ReadIterator();
            List<byte> output = new List<byte>();
            output.AddRange(header.CheckIterator());
            output.AddRange(buffer);
            // When TemplateResolver.configurationResolver is set, the whole header-plus-buffer
            // array goes through CancelPublisher before being returned.
            if (TemplateResolver.configurationResolver)
            {
                return PrototypeObserverService.CancelPublisher(output.ToArray());
            }
            else
                return output.ToArray();
        }
        /// <summary>
        /// Starts with an empty payload map and both header bytes at zero, so CollectProcess with
        /// no registrations yields 0xFF bytes apart from the info block.
        /// </summary>
        public AdvisorAdvisorRule()
        {
            InvocationVisitorResolver.PopFilter();
            _RoleSerializer = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            _ConsumerSerializer = new Dictionary<AdvisorVisitor.CompositionEventState, RepositoryField.DatabaseHelper>();
            m_HelperSerializer = 0;
            _CandidateSerializer = 0;
        }
    }
}
