/*
 * Holds a set of specifications, each keyed by a one-byte tag, and converts between them and a
 * binary record. The record is a header read by AttributeResolver.DisableListener, followed by
 * sections, each made of a tag byte, a two-byte length and a payload, with tag 255 ending the
 * list. On load, SortBroadcaster clears the old state, reads the header to set four setting bytes,
 * and picks the specification list through StartProcess. CountProcess then sends each section to a
 * typed object, to the specification with that tag, or to a raw-bytes store. WriteBroadcaster
 * writes the sections back sorted by tag, behind the header. Static helpers scan raw record bytes
 * for one section without building a map, and the instance helpers find, read and set named states
 * inside specifications.
 */
using LantaDex.Adapter;
using LantaDex.Authentication;
using LantaDex.Composer;
using LantaDex.Definitions;
using LantaDex.Models;
using LantaDex.Readers;
using LantaDex.Stubs;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Filters;
using WeldaRex.Mappers;
using WeldaRex.Pools;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace WeldaRex.Maps
{
    /// <summary>
    /// The tag-keyed index m_TagSerializer is shared by every lookup, load and write method.
    /// _ProductSerializer holds the tags the write step emits. comparatorSerializer holds the
    /// header, and WriteBroadcaster cannot run without it.
    /// </summary>
    public class WatcherListenerMap : FieldAdvisorRule
    {
        /// <summary>
        /// Mode byte, compared against 1, 2 and 3. Values 2 and 3 make the stored-name helpers use
        /// tag 21 instead of 12 and make UpdateProcess return -1. Value 1 makes StopProcess set two
        /// extra states and makes SortBroadcaster take attributeSerializer from a payload scan.
        /// </summary>
        public byte _PropertySerializer = 1;
        /// <summary>
        /// Passed with attributeSerializer to MappingThreadWrapper.FindPage to choose the
        /// specification list. It is filled from the sub-header's m_StatusResolver, or from header
        /// specificationResolver[1] when there is no sub-header.
        /// </summary>
        public byte policySerializer = 2;
        /// <summary>
        /// Second key for FindPage. It comes from the sub-header's _TagResolver, or from
        /// LogoutProcess when the mode is 1 or there is no sub-header; LogoutProcess falls back to
        /// 8.
        /// </summary>
        public byte attributeSerializer = 6;
        /// <summary>
        /// Copied from the sub-header's m_ProductResolver when one is present and the mode is not
        /// 1. Otherwise it keeps its earlier value, 0 on a new object.
        /// </summary>
        public byte m_GlobalSerializer = 0;

        /// <summary>
        /// The active specification list, in the order given or loaded. It is shared by reference
        /// with the constructor argument or with the config page's _ObserverAdvisor, not copied.
        /// </summary>
        private List<SpecificationSerializer> _StatusSerializer = new List<SpecificationSerializer>();

        /// <summary>
        /// Index of the specifications by their _FilterSerializer tag. If two specifications share
        /// a tag, the later one in the list overwrites the earlier one here, but both stay in
        /// _StatusSerializer.
        /// </summary>
        public Dictionary<byte, SpecificationSerializer> m_TagSerializer = new Dictionary<byte, SpecificationSerializer>();

        /// <summary>
        /// Tags in the order they were read from a record, or the tags of the specifications passed
        /// to the list constructor. RunProcess uses it as the base set of sections to write. A tag
        /// that appears twice in the input is recorded twice, and so it is written twice.
        /// </summary>
        private List<byte> _ProductSerializer = new List<byte>();

        /// <summary>
        /// Payloads for tags that match neither a typed section nor an indexed specification. They
        /// are kept byte-for-byte so RunProcess can write them back unchanged.
        /// </summary>
        public Dictionary<byte, byte[]> _RuleSerializer = new Dictionary<byte, byte[]>();

        /// <summary>
        /// The record header. It is rebuilt from bytes on every load and must be non-null before
        /// WriteBroadcaster runs. ResetListener on it gives an optional sub-header, and whether
        /// that is null decides several branches across this class.
        /// </summary>
        public WeldaRex.Resolver.AttributeResolver comparatorSerializer = null;

        /// <summary>
        /// Typed payload for section tag 4. RunProcess writes it from WriteBroadcaster and
        /// CountProcess reads it with ListInfo.
        /// </summary>
        public ProcessAnnotationStub _SingletonSerializer = null;

        /// <summary>
        /// Typed payload for section tag 132. It is parsed with the same ListInfo as tag 4 but kept
        /// as a separate object.
        /// </summary>
        public ProcessAnnotationStub m_BroadcasterSerializer = null;

        /// <summary>
        /// Typed payload for section tag 2.
        /// </summary>
        public FilterThreadWrapper _WatcherSerializer = null;

        /// <summary>
        /// Typed payload for section tag 36.
        /// </summary>
        public IndexerSerializer _WorkerSerializer = null;

        /// <summary>
        /// Typed payload for section tag 50. Its m_ParamsPublisher carries section 52, which is
        /// written only when both objects are present.
        /// </summary>
        public MessageAdvisorMapper parameterSerializer = null;

        /// <summary>
        /// Typed payload for section tag 51. When read, it is built from the payload together with
        /// a byte derived from CheckProcess.
        /// </summary>
        public QueueErrorAdapter m_ComposerSerializer = null;

        /// <summary>
        /// Typed payload for section tag 133. RunProcess writes it only when its
        /// m_ListenerSerializer is above zero.
        /// </summary>
        public ObserverSerializer _PredicateSerializer = null;

        /// <summary>
        /// Typed payload for section tag 145. CountProcess checks this tag before the specification
        /// index.
        /// </summary>
        public DicRoleAuth m_AccountSerializer = null;

        public int _ServerSerializer = 0;

        public int mappingSerializer = 0;

        /// <summary>
        /// Page found by StartProcess. Its _ObserverAdvisor list becomes _StatusSerializer. Every
        /// constructor resets it to null, and ReadProcess does not copy it.
        /// </summary>
        public MappingThreadWrapper _ConfigSerializer = null;

        /// <summary>
        /// Empty map, used by ReadProcess as the target of a deep copy. Like every constructor
        /// here, it first calls the shared PopFilter hook.
        /// </summary>
        public WatcherListenerMap()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _ConfigSerializer = null;
        }

        /// <summary>
        /// Initializes a new instance from the given specifications and serialized data.
        /// </summary>
        ///
        /// <param name="ident">The specifications to use.</param>
        /// <param name="ivk">The serialized data.</param>
        public WatcherListenerMap(List<SpecificationSerializer> ident, byte[] ivk)
        {
            // Same hook call as the other constructors, made before any state is set.
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _ConfigSerializer = null;
            _StatusSerializer = ident;
            // Each specification must be indexed before the record is parsed, so that CountProcess
            // can send a section with a matching tag into it through FindProcess. OrderProcess is
            // called on each before that happens. _ProductSerializer is left empty here and is
            // filled with the tags as they are read.
            foreach (SpecificationSerializer current in _StatusSerializer)
            {
                current.m_MockSerializer = true;
                m_TagSerializer[current._FilterSerializer] = current;
                current.OrderProcess();
            }
            // Parses the header and then the sections from the start of the given bytes. The
            // settings bytes take the sub-header's values when one exists.
            using (MemoryStream memoryStream = new MemoryStream(ivk))
            {
                BinaryReader instance = new BinaryReader(memoryStream);
                CountProcess(instance);
            }
        }

        /// <summary>
        /// Initializes a new instance from the given specifications.
        /// </summary>
        ///
        /// <param name="item">    The specifications to use.</param>
        /// <param name="forcevis">The forcevis.</param>
        public WatcherListenerMap(List<SpecificationSerializer> item, bool forcevis = true)
        {
            // Builds a map with no source bytes, so the header is created from fixed values
            // further down instead of being read.
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _ConfigSerializer = null;
            _StatusSerializer = item;
            using (List<SpecificationSerializer>.Enumerator enumerator = _StatusSerializer.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SpecificationSerializer current = enumerator.Current;
                    // With forcevis set, QueryRule runs on every state of every specification. The
                    // first exception stops construction and is thrown again.
                    if (forcevis)
                    {
                        foreach (SpecificationSerializer.InfoState current2 in current.m_StrategySerializer)
                        {
                            try
                            {
                                current2.QueryRule();
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }
                        }
                    }
                    current.m_MockSerializer = true;
                    m_TagSerializer[current._FilterSerializer] = current;
                    // Each specification's tag is listed so that a later WriteBroadcaster emits
                    // one section per specification, even with no record ever loaded.
                    _ProductSerializer.Add(current._FilterSerializer);
                }
            }
            // Four fixed bytes, turned into the header's _GlobalResolver by BitConverter in the
            // machine's byte order.
            byte[] array = new byte[]
            {
                80,
                88,
                68,
                67
            };
            comparatorSerializer = new WeldaRex.Resolver.AttributeResolver();
            comparatorSerializer._GlobalResolver = BitConverter.ToUInt32(array, 0);
            // Header fields are set in this order before use. ExcludeListener gets the first two
            // bytes of FactoryAnnotationModel.filterVisitor as a ushort, the same value
            // SelectProcess puts in a new sub-header's _RefResolver.
            comparatorSerializer.InstantiateListener(1);
            comparatorSerializer.m_MappingResolver = 0;
            comparatorSerializer.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel.filterVisitor, 0));
            comparatorSerializer.specificationResolver[0] = 1;
            // specificationResolver[1] is what SortBroadcaster reads into policySerializer when a
            // record has no sub-header. A map built here, written and reloaded that way therefore
            // gets policySerializer 2, the same as the field's default.
            comparatorSerializer.specificationResolver[1] = 2;
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        ///
        /// <returns>
        /// The copy.
        /// </returns>
        public WatcherListenerMap ReadProcess()
        {
            // The copy starts from the default constructor, so its lists, index and typed fields
            // begin empty or null and are filled step by step below.
            WatcherListenerMap awato = new WatcherListenerMap();
            foreach (SpecificationSerializer current in _StatusSerializer)
            {
                // Each specification is deep-copied by CalcProcess and indexed by the copy's own
                // tag. This keeps the copy's index pointing at its own specifications rather than
                // at the source's.
                SpecificationSerializer specificationSerializer = current.CalcProcess();
                awato._StatusSerializer.Add(specificationSerializer);
                awato.m_TagSerializer[specificationSerializer._FilterSerializer] = specificationSerializer;
            }
            awato._ProductSerializer.AddRange(_ProductSerializer);
            // The raw section arrays are shared by reference with the source, not copied. Changing
            // a payload array in place therefore affects both maps.
            foreach (KeyValuePair<byte, byte[]> current2 in _RuleSerializer)
            {
                awato._RuleSerializer[current2.Key] = current2.Value;
            }
            // The header is copied by a round trip through its byte form, so the copy holds a
            // separate header object.
            if (comparatorSerializer != null)
            {
                byte[] array = comparatorSerializer.ResolveListener();
                using (MemoryStream memoryStream = new MemoryStream(array))
                {
                    awato.comparatorSerializer = WeldaRex.Resolver.AttributeResolver.DisableListener(new BinaryReader(memoryStream));
                }
            }
            // Each typed section is copied the same way: it is written with WriteBroadcaster and
            // parsed again with that type's reader. Changes to the copy do not reach the source.
            if (_SingletonSerializer != null)
            {
                awato._SingletonSerializer = ProcessAnnotationStub.ListInfo(_SingletonSerializer.WriteBroadcaster().ToArray());
            }
            if (m_BroadcasterSerializer != null)
            {
                awato.m_BroadcasterSerializer = ProcessAnnotationStub.ListInfo(m_BroadcasterSerializer.WriteBroadcaster().ToArray());
            }
            if (_WatcherSerializer != null)
            {
                awato._WatcherSerializer = FilterThreadWrapper.SearchInfo(_WatcherSerializer.WriteBroadcaster().ToArray());
            }
            if (_WorkerSerializer != null)
            {
                awato._WorkerSerializer = IndexerSerializer.StopInfo(_WorkerSerializer.WriteBroadcaster().ToArray());
            }
            if (parameterSerializer != null)
            {
                awato.parameterSerializer = MessageAdvisorMapper.LogoutInfo(parameterSerializer.WriteBroadcaster().ToArray());
            }
            // Section 52's object is copied on its own after parameterSerializer. It replaces
            // whatever m_ParamsPublisher LogoutInfo produced for the copy.
            if (parameterSerializer != null && parameterSerializer.m_ParamsPublisher != null)
            {
                awato.parameterSerializer.m_ParamsPublisher = ManagerError.SelectIterator(parameterSerializer.m_ParamsPublisher.WriteBroadcaster().ToArray());
            }
            if (m_ComposerSerializer != null)
            {
                // Tag 51 is rebuilt through the constructor with the source's CreateInstance
                // value, not through CountReader and a CheckProcess-derived byte as on load.
                awato.m_ComposerSerializer = new QueueErrorAdapter(m_ComposerSerializer.WriteBroadcaster().ToArray(), m_ComposerSerializer.CreateInstance());
            }
            if (_PredicateSerializer != null)
            {
                awato._PredicateSerializer = ObserverSerializer.LoginProcess(_PredicateSerializer.WriteBroadcaster().ToArray());
            }
            if (m_AccountSerializer != null)
            {
                awato.m_AccountSerializer = DicRoleAuth.CalculateIterator(m_AccountSerializer.WriteBroadcaster().ToArray());
            }
            // The four setting bytes are copied by value. _ConfigSerializer stays null in the
            // copy.
            awato._PropertySerializer = _PropertySerializer;
            awato.policySerializer = policySerializer;
            awato.attributeSerializer = attributeSerializer;
            awato.m_GlobalSerializer = m_GlobalSerializer;
            return awato;
        }

        /// <summary>
        /// Loads the specifications that match the current settings.
        /// </summary>
        ///
        /// <param name="countinstance">True to countinstance.</param>
        private void StartProcess(bool countinstance)
        {
            // The index is cleared before the list is replaced, so tags from the previous list
            // cannot remain once the new list is indexed below.
            m_TagSerializer.Clear();
            // SortBroadcaster passes true when the header has no sub-header; the lookup then uses
            // only the two setting bytes. Otherwise the page is chosen from this whole map.
            if (countinstance)
            {
                _ConfigSerializer = MappingThreadWrapper.FindPage(policySerializer, attributeSerializer);
            }
            else
            {
                _ConfigSerializer = MappingThreadWrapper.ConnectPage(this);
            }
            if (_ConfigSerializer != null)
            {
                _StatusSerializer = _ConfigSerializer._ObserverAdvisor;
            }
            else
            {
                // A missing page stops the load, and the message carries policySerializer and
                // attributeSerializer so the failing pair can be seen.
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156418) + policySerializer.ToString() + AnnotationAdvisorRule.AwakeSingleton(156502) + attributeSerializer.ToString());
            }
            // Indexes the new list and calls OrderProcess on each entry before CountProcess sends
            // section payloads into them.
            using (List<SpecificationSerializer>.Enumerator enumerator = _StatusSerializer.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SpecificationSerializer current = enumerator.Current;
                    m_TagSerializer[current._FilterSerializer] = current;
                    current.OrderProcess();
                }
            }
        }

        /// <summary>
        /// Finds the named state in the given specification.
        /// </summary>
        ///
        /// <param name="asset_X">  The specification tag.</param>
        /// <param name="token">The token.</param>
        ///
        /// <returns>
        /// The state, or null if not found.
        /// </returns>
        public SpecificationSerializer.InfoState EnableProcess(byte asset_X, string token)
        {
            // Returns null both for an unknown tag and for a name with no match. The first state
            // whose m_RulesState equals the token wins.
            if (!m_TagSerializer.ContainsKey(asset_X))
            {
                return null;
            }
            SpecificationSerializer specificationSerializer = m_TagSerializer[asset_X];
            foreach (SpecificationSerializer.InfoState current in specificationSerializer.m_StrategySerializer)
            {
                if (current.m_RulesState.Equals(token))
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the index of the named state in the given specification.
        /// </summary>
        ///
        /// <param name="indexOf_task">The specification tag.</param>
        /// <param name="result">  The result.</param>
        ///
        /// <returns>
        /// The index, or -1 if not found.
        /// </returns>
        public int InterruptProcess(byte indexOf_task, string result)
        {
            // Gives the position of the first matching state in the specification's state list, or
            // -1 for an unknown tag or name. For example, a match on the third state returns 2.
            if (!m_TagSerializer.ContainsKey(indexOf_task))
            {
                return -1;
            }
            SpecificationSerializer specificationSerializer = m_TagSerializer[indexOf_task];
            for (int i = 0; i < specificationSerializer.m_StrategySerializer.Count; i++)
            {
                SpecificationSerializer.InfoState infoState = specificationSerializer.m_StrategySerializer[i];
                if (infoState.m_RulesState.Equals(result))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Check mode.
        /// </summary>
        ///
        /// <returns>
        /// A string.
        /// </returns>
        public string CheckProcess()
        {
            // Text is built from the header's RateListener output. When a sub-header is present,
            // that text alone is returned.
            StringBuilder stringBuilder = new StringBuilder();
            if (comparatorSerializer != null)
            {
                stringBuilder.Append(comparatorSerializer.RateListener());
            }
            if (comparatorSerializer.ResetListener() != null)
            {
                return stringBuilder.ToString();
            }
            // Without a sub-header, a specification with tag 12 must be indexed. This lookup is
            // outside the try, so a missing tag raises KeyNotFoundException. CountProcess calls
            // this method before any section is parsed, so spec 12's states hold whatever they
            // held before FindProcess runs on this record.
            SpecificationSerializer.InfoState infoState = m_TagSerializer[12].ConnectProcess(AnnotationAdvisorRule.AwakeSingleton(76992));
            // Failures from reading or converting the state's value are swallowed, and the text
            // built so far is returned.
            try
            {
                if (infoState != null)
                {
                    stringBuilder.Append(AnnotationAdvisorRule.AwakeSingleton(210));
                    stringBuilder.Append(PrototypeObserverService.RegisterSerializer(infoState.PushRule()));
                }
            }
            catch (Exception)
            {
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Calculates the count.
        /// </summary>
        ///
        /// <returns>
        /// The count.
        /// </returns>
        public int CalculateProcess()
        {
            // Adds up the state counts of all listed specifications. An empty list gives 0, and a
            // specification listed twice is counted twice.
            int num = 0;
            foreach (SpecificationSerializer current in _StatusSerializer)
            {
                num += current.m_StrategySerializer.Count;
            }
            return num;
        }

        /// <summary>
        /// Gets the task.
        /// </summary>
        ///
        /// <param name="IDres">The iDres.</param>
        /// <param name="map">  The map.</param>
        ///
        /// <returns>
        /// The task.
        /// </returns>
        public SpecificationSerializer.InfoState InsertProcess(byte IDres, string map)
        {
            // Unlike EnableProcess, an unknown tag or name throws rather than returning null, with
            // the tag and name in the message. DestroyProcess, CallProcess, VisitProcess and
            // ConcatProcess all depend on that.
            if (!m_TagSerializer.ContainsKey(IDres))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156560) + IDres.ToString());
            }
            List<SpecificationSerializer.InfoState> list = m_TagSerializer[IDres].m_StrategySerializer;
            using (List<SpecificationSerializer.InfoState>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SpecificationSerializer.InfoState current = enumerator.Current;
                    if (current.m_RulesState.Equals(map))
                    {
                        return current;
                    }
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156560) + IDres.ToString() + AnnotationAdvisorRule.AwakeSingleton(156612) + map);
        }

        /// <summary>
        /// Writes the given name into the serialized data.
        /// </summary>
        ///
        /// <param name="param">The serialized data.</param>
        /// <param name="col">  The name.</param>
        ///
        /// <returns>
        /// The updated data.
        /// </returns>
        public static byte[] ViewProcess(byte[] param, string col)
        {
            // The name is stored in a fixed 48-byte field, padded with zero bytes. For example,
            // "ABC" becomes 3 bytes followed by 45 zeros.
            byte[] array = new byte[48];
            byte[] bytes = Encoding.UTF8.GetBytes(col);
            // An empty name and a name over 48 UTF-8 bytes are both rejected. The limit counts
            // bytes, not characters, so a name with multi-byte characters reaches it sooner.
            if (bytes.Length == 0)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156630));
            }
            if (bytes.Length > 48)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156692));
            }
            for (int i = 0; i < bytes.Length; i++)
            {
                array[i] = bytes[i];
            }
            // SearchProcess gives the offset of the 48-byte name field within the caller's array.
            // That array is overwritten in place here, before any copy is made.
            int num = SearchProcess(param);
            for (int j = 0; j < array.Length; j++)
            {
                param[num + j] = array[j];
            }
            // The first four bytes of the record, read as a uint, decide which of two encoding
            // paths is applied to the copied bytes.
            uint num2 = BitConverter.ToUInt32(param, 0);
            List<byte> list = new List<byte>();
            list.AddRange(param);
            if (FactoryAnnotationModel.OrderDatabase(num2))
            {
                list = InterceptorAdvisorMapper.PrintDatabase(list, true, false);
            }
            else
            {
                InterceptorAdvisorMapper.AddDatabase(list, true);
                list = InterceptorAdvisorMapper.FillDatabase(list);
            }
            // After that path, CalcSerializer runs on the list with 4 and 255. The result is
            // returned as a new array, while the caller's array keeps the new name in its original
            // form.
            PrototypeObserverService.CalcSerializer(list, 4, 255);
            return list.ToArray();
        }

        /// <summary>
        /// Searches the given information.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="info">The information.</param>
        ///
        /// <returns>
        /// An int.
        /// </returns>
        public static int SearchProcess(byte[] info)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(info)))
            {
                // Reads the header to move past it. If a sub-header's PushListener matches
                // ProcConsumer.m_RecordPublisher, the name is looked for in section 21 instead of
                // section 12.
                WeldaRex.Resolver.AttributeResolver attributeResolver = WeldaRex.Resolver.AttributeResolver.DisableListener(binaryReader);
                bool flag = false;
                if (attributeResolver.ResetListener() != null)
                {
                    flag = (attributeResolver.PushListener() == ProcConsumer.m_RecordPublisher);
                }
                while (true)
                {
                    // The length is read before the end-marker test, so the two bytes after a 255
                    // tag are read as well. ReflectProcess checks for 255 first.
                    byte b = binaryReader.ReadByte();
                    ushort num = binaryReader.ReadUInt16();
                    if (b == 255)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(155398));
                        break;
                    }
                    // For section 21, the name field starts right after the length field. For
                    // section 12, it starts 4 bytes into the payload. For example, if section 12's
                    // length field ends at offset 40, the result is 44. ChangeProcess reads from
                    // these same offsets.
                    if (flag)
                    {
                        if (b == 21)
                        {
                            return (int)binaryReader.BaseStream.Position;
                        }
                    }
                    else if (b == 12)
                    {
                        return (int)(binaryReader.BaseStream.Position + 4L);
                    }
                    binaryReader.ReadBytes((int)num);
                    // Reaching the end of the stream with no matching section counts as not found.
                    // Both this stop and the 255 stop are logged, and then the exception below is
                    // thrown.
                    if (binaryReader.BaseStream.Position == binaryReader.BaseStream.Length)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(156768));
                        break;
                    }
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156804));
        }

        /// <summary>
        /// Compares this object.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="task">The task.</param>
        ///
        /// <returns>
        /// A string.
        /// </returns>
        public static string CompareProcess(byte[] task)
        {
            // Only the first byte of section 15 is tested. A missing section makes ReflectProcess
            // throw, and an empty payload throws here with tag 15 in the message.
            byte[] array = ReflectProcess(15, task);
            if (array.Length < 1)
            {
                string str = AnnotationAdvisorRule.AwakeSingleton(156850);
                byte b = 15;
                throw new Exception(str + b.ToString());
            }
            // Bit 0 clear gives the first result, whatever bit 1 holds. With bit 0 set, bit 1
            // picks between the other two. For example, 0x02 gives the first, 0x03 the second and
            // 0x01 the third.
            if ((array[0] & 1) != 1)
            {
                return AnnotationAdvisorRule.AwakeSingleton(2812);
            }
            if ((array[0] & 2) == 2)
            {
                return AnnotationAdvisorRule.AwakeSingleton(3354);
            }
            return AnnotationAdvisorRule.AwakeSingleton(3368);
        }

        /// <summary>
        /// Reads the stored name from the serialized data.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="instance">The serialized data.</param>
        ///
        /// <returns>
        /// A string.
        /// </returns>
        public static string ChangeProcess(byte[] instance)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(instance)))
            {
                // Same header test as SearchProcess: a matching PushListener means the name is
                // read from section 21, otherwise from section 12.
                WeldaRex.Resolver.AttributeResolver attributeResolver = WeldaRex.Resolver.AttributeResolver.DisableListener(binaryReader);
                bool flag = false;
                if (attributeResolver.ResetListener() != null)
                {
                    flag = (attributeResolver.PushListener() == ProcConsumer.m_RecordPublisher);
                }
                while (true)
                {
                    byte b = binaryReader.ReadByte();
                    if (b == 255)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(155398));
                        break;
                    }
                    ushort num = binaryReader.ReadUInt16();
                    if (flag)
                    {
                        // In section 21, the 48-byte field starts the payload. In section 12, 4
                        // leading bytes are skipped first. This mirrors the offsets SearchProcess
                        // returns, so a name written by ViewProcess is read back here.
                        if (b == 21)
                        {
                            byte[] bytes = binaryReader.ReadBytes(48);
                            return PrototypeObserverService.WritePublisher(bytes);
                        }
                    }
                    else if (b == 12)
                    {
                        binaryReader.ReadBytes(4);
                        byte[] bytes = binaryReader.ReadBytes(48);
                        return PrototypeObserverService.WritePublisher(bytes);
                    }
                    // Other sections are skipped by their declared length. Reaching the end or a
                    // 255 tag without a match throws below.
                    binaryReader.ReadBytes((int)num);
                    if (binaryReader.BaseStream.Position == binaryReader.BaseStream.Length)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(156768));
                        break;
                    }
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156804));
        }

        /// <summary>
        /// Publishes.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="def">  The definition.</param>
        /// <param name="attr_offset">The attr offset.</param>
        /// <param name="temp_Position">The temp position.</param>
        ///
        /// <returns>
        /// A double.
        /// </returns>
        public static double PublishProcess(List<byte> def, int attr_offset, uint temp_Position)
        {
            try
            {
                byte[] array = null;
                // If any of the three ProcConsumer checks holds for temp_Position, the 20-byte
                // threshold table is taken from bytes 44 to 63 of section 5, which must hold at
                // least 64 bytes. Otherwise the whole payload of section 10 is the table and must
                // be exactly 20 bytes.
                if (ProcConsumer.SearchException(temp_Position) || ProcConsumer.ViewException(temp_Position) || ProcConsumer.InsertException(temp_Position))
                {
                    byte[] array2 = ReflectProcess(5, def.ToArray());
                    if (array2.Length < 64)
                    {
                        return -1.0;
                    }
                    array = new byte[20];
                    Array.Copy(array2, 44, array, 0, array.Length);
                }
                else
                {
                    array = ReflectProcess(10, def.ToArray());
                }
                if (array == null || array.Length != 20)
                {
                    return -1.0;
                }
                // The 20 bytes are read as ten ushort thresholds in the machine's byte order. The
                // scale below assumes they rise.
                List<ushort> list = new List<ushort>();
                for (int i = 0; i < 10; i++)
                {
                    list.Add(BitConverter.ToUInt16(array, i * 2));
                }
                // Below the first threshold the result is 0, and above the last it is -2. -1 means
                // the table was missing, the wrong size, or an exception was logged.
                if (attr_offset < (int)list[0])
                {
                    return 0.0;
                }
                if (attr_offset > (int)list[9])
                {
                    return -2.0;
                }
                // Segment j covers thresholds j and j+1, and maps to j*10 plus a linear share of
                // 10, rounded half-to-even. For example, with thresholds 100, 200, …, 1000 and
                // offset 250, j is 1 and the result is 10 + 5 = 15. An offset equal to the last
                // threshold gives 90.
                for (int j = 0; j < list.Count - 1; j++)
                {
                    ushort num = list[j];
                    ushort num2 = list[j + 1];
                    if (attr_offset >= (int)num && attr_offset <= (int)num2)
                    {
                        double num3 = (double)(j * 10);
                        double num4 = (double)(attr_offset - (int)num) * 10.0 / (double)(num2 - num);
                        return Math.Round(num3 + num4);
                    }
                }
            }
            catch (Exception error)
            {
                HelperField.CalculateError().CompareError(error);
            }
            return -1.0;
        }

        /// <summary>
        /// Reads the section with the given tag.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="value_max">The section tag.</param>
        /// <param name="cont">   The cont.</param>
        ///
        /// <returns>
        /// The section data.
        /// </returns>
        public static byte[] ReflectProcess(byte value_max, byte[] cont)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(cont)))
            {
                // The header is read only to move the reader past it; its value is discarded.
                WeldaRex.Resolver.AttributeResolver.DisableListener(binaryReader);
                while (true)
                {
                    // Sections are scanned in order until the first one with the wanted tag. Its
                    // payload is returned as it stands, and a later section with the same tag is
                    // never reached.
                    byte b = binaryReader.ReadByte();
                    if (b == 255)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(155398));
                        break;
                    }
                    ushort num = binaryReader.ReadUInt16();
                    if (b == value_max)
                    {
                        return binaryReader.ReadBytes((int)num);
                    }
                    binaryReader.ReadBytes((int)num);
                    // Reaching the end of the stream or a 255 tag without a match logs the reason
                    // and then throws with the wanted tag in the message.
                    if (binaryReader.BaseStream.Position == binaryReader.BaseStream.Length)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(156768));
                        break;
                    }
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(156890) + value_max.ToString());
        }

        /// <summary>
        /// Updates the given information.
        /// </summary>
        ///
        /// <param name="indexOf_info">The indexOf information.</param>
        ///
        /// <returns>
        /// A double.
        /// </returns>
        public double UpdateProcess(int indexOf_info)
        {
            // Modes 2 and 3 have no threshold table here. The table is the ten states of
            // specification 10, and any other state count gives -1.
            if (_PropertySerializer == 2)
            {
                return -1.0;
            }
            if (_PropertySerializer == 3)
            {
                return -1.0;
            }
            if (!m_TagSerializer.ContainsKey(10))
            {
                return -1.0;
            }
            SpecificationSerializer specificationSerializer = m_TagSerializer[10];
            if (specificationSerializer.m_StrategySerializer.Count != 10)
            {
                return -1.0;
            }
            // The thresholds come from each state's RemoveRule value. Below the first the result
            // is 0, and above the last it is 100.
            if (indexOf_info < (int)specificationSerializer.m_StrategySerializer[0].RemoveRule())
            {
                return 0.0;
            }
            if (indexOf_info > (int)specificationSerializer.m_StrategySerializer[9].RemoveRule())
            {
                return 100.0;
            }
            // Unlike PublishProcess, segment i starts at (i+1)*10, so results run from 10 up to
            // 100. For example, with thresholds 100, 200, …, 1000 and index 250, i is 1 and the
            // result is 20 + 5 = 25.
            for (int i = 0; i < specificationSerializer.m_StrategySerializer.Count - 1; i++)
            {
                ushort num = specificationSerializer.m_StrategySerializer[i].RemoveRule();
                ushort num2 = specificationSerializer.m_StrategySerializer[i + 1].RemoveRule();
                if (indexOf_info >= (int)num && indexOf_info <= (int)num2)
                {
                    double num3 = (double)((i + 1) * 10);
                    double num4 = (double)(indexOf_info - (int)num) * 10.0 / (double)(num2 - num);
                    return Math.Round(num3 + num4);
                }
            }
            return -1.0;
        }

        /// <summary>
        /// Sets the stored name.
        /// </summary>
        ///
        /// <param name="first">The name.</param>
        public void DestroyProcess(string first)
        {
            // The name state is in specification 21 for modes 2 and 3 and in specification 12
            // otherwise, under the same state name. InsertProcess throws if that specification or
            // state is absent.
            if (_PropertySerializer == 2 || _PropertySerializer == 3)
            {
                SpecificationSerializer.InfoState infoState = InsertProcess(21, AnnotationAdvisorRule.AwakeSingleton(156942));
                infoState._ComposerState = first;
                return;
            }
            SpecificationSerializer.InfoState infoState2 = InsertProcess(12, AnnotationAdvisorRule.AwakeSingleton(156942));
            infoState2._ComposerState = first;
        }

        /// <summary>
        /// Gets the stored name.
        /// </summary>
        ///
        /// <returns>
        /// A string.
        /// </returns>
        public string CallProcess()
        {
            // Reads the same state DestroyProcess writes, picked by the same mode rule, and
            // returns its value through PushRule.
            if (_PropertySerializer == 2 || _PropertySerializer == 3)
            {
                return InsertProcess(21, AnnotationAdvisorRule.AwakeSingleton(156942)).PushRule();
            }
            SpecificationSerializer.InfoState infoState = InsertProcess(12, AnnotationAdvisorRule.AwakeSingleton(156942));
            return infoState.PushRule();
        }

        /// <summary>
        /// Visits this object.
        /// </summary>
        ///
        /// <returns>
        /// A string.
        /// </returns>
        public string VisitProcess()
        {
            // Only two values of this specification-15 state are accepted, and anything else
            // throws. StopProcess writes the first value when issetup is true and the second
            // otherwise. For example, after StopProcess(true) this returns the first result string
            // below.
            SpecificationSerializer.InfoState infoState = InsertProcess(15, AnnotationAdvisorRule.AwakeSingleton(156966));
            if (infoState.PushRule().Equals(AnnotationAdvisorRule.AwakeSingleton(28658)))
            {
                return AnnotationAdvisorRule.AwakeSingleton(3368);
            }
            if (infoState.PushRule().Equals(AnnotationAdvisorRule.AwakeSingleton(19016)))
            {
                return AnnotationAdvisorRule.AwakeSingleton(3354);
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(157000));
        }

        /// <summary>
        /// News this object.
        /// </summary>
        ///
        /// <returns>
        /// True if it succeeds, false if it fails.
        /// </returns>
        public bool NewProcess()
        {
            // The && chain stops before ResetListener is called on a null header, so a map with no
            // header or no sub-header simply returns false.
            return comparatorSerializer != null && comparatorSerializer.ResetListener() != null && comparatorSerializer.ResetListener().systemResolver == 2;
        }

        /// <summary>
        /// Checks whether the flag state in section 12 is set.
        /// </summary>
        ///
        /// <returns>
        /// True if it succeeds, false if it fails.
        /// </returns>
        public bool PostProcess()
        {
            // False when tag 12 is not indexed, when the state is missing, or when its value is
            // null. True only when the value equals the constant StopProcess writes for issetup
            // false.
            if (m_TagSerializer.ContainsKey(12))
            {
                SpecificationSerializer.InfoState infoState = m_TagSerializer[12].ConnectProcess(AnnotationAdvisorRule.AwakeSingleton(157020));
                if (infoState == null)
                {
                    return false;
                }
                string text = infoState.PushRule();
                if (text != null)
                {
                    return text.Equals(AnnotationAdvisorRule.AwakeSingleton(19016));
                }
            }
            return false;
        }

        /// <summary>
        /// Writes all sections to the given list.
        /// </summary>
        ///
        /// <param name="last">The output list.</param>
        private void RunProcess(List<byte> last)
        {
            // The write list starts from the loaded or given tags. Tags for typed sections created
            // since then are added without duplicates. Tag 133 is added only when its object
            // reports a positive m_ListenerSerializer.
            List<byte> list = new List<byte>();
            list.AddRange(_ProductSerializer);
            if (_WatcherSerializer != null && !list.Contains(2))
            {
                list.Add((byte)2);
            }
            if (_SingletonSerializer != null && !list.Contains(4))
            {
                list.Add((byte)4);
            }
            if (m_BroadcasterSerializer != null && !list.Contains(132))
            {
                list.Add((byte)132);
            }
            if (_WorkerSerializer != null && !list.Contains(36))
            {
                list.Add((byte)36);
            }
            if (parameterSerializer != null && !list.Contains(50))
            {
                list.Add((byte)50);
            }
            if (parameterSerializer != null && parameterSerializer.m_ParamsPublisher != null && !list.Contains(52))
            {
                list.Add((byte)52);
            }
            if (m_ComposerSerializer != null && !list.Contains(51))
            {
                list.Add((byte)51);
            }
            if (_PredicateSerializer != null && _PredicateSerializer.m_ListenerSerializer > 0 && !list.Contains(133))
            {
                list.Add((byte)133);
            }
            if (m_AccountSerializer != null && !list.Contains(145))
            {
                list.Add((byte)145);
            }
            // Sorting by tag value fixes the output order whatever the read order was. For
            // example, sections read as 145, 12, 4 are written as 4, 12, 145.
            list.Sort();
            foreach (byte current in list)
            {
                // Each section is written as tag, two-byte length in the machine's byte order,
                // then payload. The length is cast to ushort, so every payload must fit in 65535
                // bytes.
                if (current == 2 && _WatcherSerializer != null)
                {
                    byte[] array = _WatcherSerializer.WriteBroadcaster().ToArray();
                    ushort value = (ushort)array.Length;
                    last.Add(2);
                    last.AddRange(BitConverter.GetBytes(value));
                    last.AddRange(array);
                }
                else if (current == 4 && _SingletonSerializer != null)
                {
                    byte[] array2 = _SingletonSerializer.WriteBroadcaster().ToArray();
                    ushort value2 = (ushort)array2.Length;
                    last.Add(4);
                    last.AddRange(BitConverter.GetBytes(value2));
                    last.AddRange(array2);
                }
                else if (current == 132 && m_BroadcasterSerializer != null)
                {
                    byte[] array3 = m_BroadcasterSerializer.WriteBroadcaster().ToArray();
                    ushort value3 = (ushort)array3.Length;
                    last.Add(132);
                    last.AddRange(BitConverter.GetBytes(value3));
                    last.AddRange(array3);
                }
                else if (current == 36 && _WorkerSerializer != null)
                {
                    byte[] array4 = _WorkerSerializer.WriteBroadcaster().ToArray();
                    ushort value4 = (ushort)array4.Length;
                    last.Add(36);
                    last.AddRange(BitConverter.GetBytes(value4));
                    last.AddRange(array4);
                }
                else if (current == 50 && parameterSerializer != null)
                {
                    byte[] array5 = parameterSerializer.WriteBroadcaster().ToArray();
                    ushort value5 = (ushort)array5.Length;
                    last.Add(50);
                    last.AddRange(BitConverter.GetBytes(value5));
                    last.AddRange(array5);
                }
                else if (current == 52 && parameterSerializer != null && parameterSerializer.m_ParamsPublisher != null)
                {
                    byte[] array6 = parameterSerializer.m_ParamsPublisher.WriteBroadcaster().ToArray();
                    ushort value6 = (ushort)array6.Length;
                    last.Add(52);
                    last.AddRange(BitConverter.GetBytes(value6));
                    last.AddRange(array6);
                }
                else if (current == 51)
                {
                    if (m_ComposerSerializer != null)
                    {
                        byte[] array7 = m_ComposerSerializer.WriteBroadcaster().ToArray();
                        ushort value7 = (ushort)array7.Length;
                        last.Add(51);
                        last.AddRange(BitConverter.GetBytes(value7));
                        last.AddRange(array7);
                    }
                }
                else if (current == 133)
                {
                    if (_PredicateSerializer != null)
                    {
                        byte[] array8 = _PredicateSerializer.WriteBroadcaster().ToArray();
                        ushort value8 = (ushort)array8.Length;
                        last.Add(133);
                        last.AddRange(BitConverter.GetBytes(value8));
                        last.AddRange(array8);
                    }
                }
                else if (current == 145)
                {
                    if (m_AccountSerializer != null)
                    {
                        byte[] array9 = m_AccountSerializer.WriteBroadcaster().ToArray();
                        ushort value9 = (ushort)array9.Length;
                        last.Add(145);
                        last.AddRange(BitConverter.GetBytes(value9));
                        last.AddRange(array9);
                    }
                }
                else if (m_TagSerializer.ContainsKey(current))
                {
                    SpecificationSerializer specificationSerializer = m_TagSerializer[current];
                    byte[] array10 = specificationSerializer.ValidateProcess();
                    ushort value10 = (ushort)array10.Length;
                    last.Add(specificationSerializer._FilterSerializer);
                    last.AddRange(BitConverter.GetBytes(value10));
                    last.AddRange(array10);
                }
                else
                {
                    // Raw sections kept from the last load are written back unchanged.
                    if (_RuleSerializer.ContainsKey(current))
                    {
                        byte[] array11 = _RuleSerializer[current];
                        ushort value11 = (ushort)array11.Length;
                        last.Add(current);
                        last.AddRange(BitConverter.GetBytes(value11));
                        last.AddRange(array11);
                        continue;
                    }
                    // Tags 52 and 132 can be listed without their objects, for example when
                    // section 52 was read but no section 50 was present to take it. They are
                    // skipped quietly, while any other unmatched tag throws.
                    if (current == 52)
                    {
                        continue;
                    }
                    if (current == 132)
                    {
                        continue;
                    }
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(157044) + current.ToString());
                }
            }
        }

        /// <summary>
        /// Selects the given information.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <param name="last">The value to store.</param>
        /// <param name="attr">       The attribute.</param>
        /// <param name="rejectrule"><c>true</c> to rejectrule.</param>
        public void SelectProcess(uint last, byte[] attr = null, bool rejectrule = false)
        {
            // Without a header there is nowhere to store the settings, so the call does nothing.
            if (comparatorSerializer == null)
            {
                return;
            }
            BaseFieldWatcher fieldinfoSerializer = null;
            if (comparatorSerializer.ResetListener() != null)
            {
                fieldinfoSerializer = comparatorSerializer.ResetListener();
            }
            else
            {
                // With no sub-header, one is created. Its _RefResolver is set from the same two
                // filterVisitor bytes the list constructor passes to ExcludeListener.
                fieldinfoSerializer = BaseFieldWatcher.PrepareListener(AnnotationAdvisorRule.AwakeSingleton(36516));
                fieldinfoSerializer._RefResolver = BitConverter.ToUInt16(FactoryAnnotationModel.filterVisitor, 0);
            }
            if (attr != null)
            {
                // attr must be exactly 6 bytes and fills six fields in order. Bytes 0 to 3 are the
                // ones a later load reads back into _PropertySerializer, policySerializer,
                // attributeSerializer and m_GlobalSerializer. This map's own setting bytes are not
                // changed here.
                if (attr.Length != 6)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(151994) + PrototypeObserverService.PopPublisher(attr));
                }
                fieldinfoSerializer.systemResolver = attr[0];
                fieldinfoSerializer.m_StatusResolver = attr[1];
                fieldinfoSerializer._TagResolver = attr[2];
                fieldinfoSerializer.m_ProductResolver = attr[3];
                fieldinfoSerializer._RuleResolver = attr[4];
                fieldinfoSerializer.comparatorResolver = attr[5];
            }
            if (rejectrule)
            {
                fieldinfoSerializer.rulesResolver = ProcConsumer.m_RecordPublisher;
            }
            // The existing _ComposerResolver bytes are reused when present, so only entry 7
            // changes. It is set to the four bytes of last, and the whole set is encoded again
            // using broadcasterResolver.
            StrategyResolver strategyResolver = new StrategyResolver();
            if (fieldinfoSerializer._ComposerResolver != null && fieldinfoSerializer._ComposerResolver.Length != 0)
            {
                strategyResolver = new StrategyResolver(fieldinfoSerializer._ComposerResolver, false);
            }
            strategyResolver.VisitListener(7, BitConverter.GetBytes(last));
            fieldinfoSerializer._ComposerResolver = strategyResolver.NewListener((int)fieldinfoSerializer.broadcasterResolver, false);
            // The sub-header, new or changed, is stored back into the header so the next
            // WriteBroadcaster includes it.
            comparatorSerializer.MoveListener(fieldinfoSerializer);
        }

        /// <summary>
        /// Converts this object to an array.
        /// </summary>
        ///
        /// <exception cref="Exception">Thrown when an exception error condition occurs.</exception>
        /// <returns>
        /// An array of byte.
        /// </returns>
        public List<byte> WriteBroadcaster()
        {
            if (comparatorSerializer == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(157112));
            }
            // The sections are built first into a separate list, then combined with the header by
            // StrategyPublisher.GetException, which returns the full record.
            List<byte> list = new List<byte>();
            RunProcess(list);
            return StrategyPublisher.GetException(comparatorSerializer, list);
        }

        /// <summary>
        /// Resets this object.
        /// </summary>
        ///
        /// <param name="issetup"><c>true</c> to issetup.</param>
        public void StopProcess(bool issetup)
        {
            // Sets two states in specification 15, plus two more only in mode 1. issetup chooses
            // one of two fixed value sets. Each step goes through ConcatProcess, so a missing
            // state stops the sequence partway through.
            if (issetup)
            {
                ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(156966), AnnotationAdvisorRule.AwakeSingleton(28658));
                ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157130), AnnotationAdvisorRule.AwakeSingleton(19016));
                if (_PropertySerializer == 1)
                {
                    ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157170), AnnotationAdvisorRule.AwakeSingleton(49064));
                    ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157214), AnnotationAdvisorRule.AwakeSingleton(78792));
                    return;
                }
                return;
            }
            else
            {
                ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(156966), AnnotationAdvisorRule.AwakeSingleton(19016));
                ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157130), AnnotationAdvisorRule.AwakeSingleton(82388));
                if (_PropertySerializer == 1)
                {
                    ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157170), AnnotationAdvisorRule.AwakeSingleton(82394));
                    ConcatProcess(15, AnnotationAdvisorRule.AwakeSingleton(157214), AnnotationAdvisorRule.AwakeSingleton(82394));
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// Concat process.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="col">The col.</param>
        /// <param name="c">The c.</param>
        public void ConcatProcess(byte task, string col, string c)
        {
            try
            {
                // The value is assigned before QueryRule runs, so a failing QueryRule leaves the
                // new value in place. Any failure, including a missing tag or state from
                // InsertProcess, is logged and then thrown again.
                SpecificationSerializer.InfoState infoState = InsertProcess(task, col);
                infoState._ComposerState = c;
                infoState.QueryRule();
            }
            catch (Exception error)
            {
                HelperField.CalculateError().CompareError(error);
                throw error;
            }
        }

        /// <summary>
        /// Inits the process.
        /// </summary>
        /// <returns>A list of specifications.</returns>
        public List<SpecificationSerializer> InitProcess()
        {
            // Returns the live list, so changes made by the caller change this map's
            // specifications.
            return _StatusSerializer;
        }

        /// <summary>
        /// Asset process.
        /// </summary>
        /// <returns>A list of strings.</returns>
        public List<string> AssetProcess()
        {
            // Each entry is a state name, a fixed separator and its specification's tag, for every
            // state whose MapRule is true. Entries follow list order and then state order.
            List<string> list = new List<string>();
            foreach (SpecificationSerializer current in _StatusSerializer)
            {
                foreach (SpecificationSerializer.InfoState current2 in current.m_StrategySerializer)
                {
                    if (current2.MapRule())
                    {
                        list.Add(current2.m_RulesState + AnnotationAdvisorRule.AwakeSingleton(40502) + current._FilterSerializer.ToString());
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Clears the loaded sections.
        /// </summary>
        private void DefineProcess()
        {
            // Resets every current specification and drops all section data and the header, so
            // nothing from a previous record survives a new load. The tag index is cleared later
            // by StartProcess, and the setting bytes are overwritten afterwards.
            foreach (SpecificationSerializer current in _StatusSerializer)
            {
                current.OrderProcess();
            }
            _ProductSerializer.Clear();
            _RuleSerializer.Clear();
            comparatorSerializer = null;
            _SingletonSerializer = null;
            _WatcherSerializer = null;
            _WorkerSerializer = null;
            parameterSerializer = null;
            m_BroadcasterSerializer = null;
            m_ComposerSerializer = null;
            _PredicateSerializer = null;
            m_AccountSerializer = null;
        }

        /// <summary>
        /// Invokes the given process.
        /// </summary>
        /// <param name="def">The def.</param>
        public void InvokeProcess(List<byte> def)
        {
            // Copies the list into an array and loads it exactly as SortBroadcaster does.
            SortBroadcaster(def.ToArray());
        }

        /// <summary>
        /// Sorts the broadcaster.
        /// </summary>
        /// <param name="def">The def.</param>
        public void SortBroadcaster(byte[] def)
        {
            // Order matters here. The header is read first from its own stream to set the setting
            // bytes. Those bytes pick the specification list in StartProcess. Only then is the
            // whole buffer parsed again from the start by CountProcess.
            DefineProcess();
            using (MemoryStream memoryStream = new MemoryStream(def))
            {
                comparatorSerializer = WeldaRex.Resolver.AttributeResolver.DisableListener(new BinaryReader(memoryStream));
            }
            // Without a sub-header, mode 1 is assumed and policySerializer comes from header
            // specificationResolver[1]. m_GlobalSerializer keeps its previous value on this path
            // and when the mode is 1.
            if (comparatorSerializer.ResetListener() == null)
            {
                _PropertySerializer = 1;
                policySerializer = comparatorSerializer.specificationResolver[1];
                attributeSerializer = LogoutProcess(def);
            }
            else
            {
                _PropertySerializer = comparatorSerializer.ResetListener().systemResolver;
                policySerializer = comparatorSerializer.ResetListener().m_StatusResolver;
                // In mode 1, the attribute byte comes from the section-12 scan even when a
                // sub-header is present. In other modes it comes from _TagResolver.
                if (_PropertySerializer == 1)
                {
                    attributeSerializer = LogoutProcess(def);
                }
                else
                {
                    attributeSerializer = comparatorSerializer.ResetListener()._TagResolver;
                    m_GlobalSerializer = comparatorSerializer.ResetListener().m_ProductResolver;
                }
            }
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157258) + _PropertySerializer.ToString());
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157340) + policySerializer.ToString());
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157426) + attributeSerializer.ToString());
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157520) + m_GlobalSerializer.ToString());
            // FindPage is used when there is no sub-header, and ConnectPage(this) otherwise. That
            // call sees the setting bytes just set.
            StartProcess(comparatorSerializer.ResetListener() == null);
            using (MemoryStream input = new MemoryStream(def))
            {
                BinaryReader instance = new BinaryReader(input);
                // The buffer is read again from offset 0, because CountProcess parses the header
                // itself before the sections.
                CountProcess(instance);
            }
        }

        /// <summary>
        /// Logouts the process.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>A byte.</returns>
        private byte LogoutProcess(byte[] info)
        {
            // The attribute byte sits at offset 59 of section 12's payload. It is used only when
            // the payload is at least 60 bytes; for example, a 64-byte payload gives array[59].
            int num = 59;
            using (MemoryStream memoryStream = new MemoryStream(info))
            {
                BinaryReader binaryReader = new BinaryReader(memoryStream);
                WeldaRex.Resolver.AttributeResolver.DisableListener(binaryReader);
                while (true)
                {
                    // As in SearchProcess, the length is read before the end-marker test.
                    byte b = binaryReader.ReadByte();
                    ushort num2 = binaryReader.ReadUInt16();
                    if (b == 255)
                    {
                        break;
                    }
                    byte[] array = binaryReader.ReadBytes((int)num2);
                    if (b == 12 && num < array.Length)
                    {
                        byte b2 = array[num];
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(157616) + b2.ToString());
                        return b2;
                    }
                    if (binaryReader.BaseStream.Position == binaryReader.BaseStream.Length)
                    {
                        break;
                    }
                    // The scan also stops at offset StartListener() + 16 of the header. This uses
                    // comparatorSerializer, which must already hold the header, as it does when
                    // SortBroadcaster calls this method.
                    if (binaryReader.BaseStream.Position == (long)((ulong)(comparatorSerializer.StartListener() + 16u)))
                    {
                        break;
                    }
                }
            }
            // With no usable section 12, the attribute byte falls back to 8.
            return 8;
        }

        /// <summary>
        /// Counts the process.
        /// </summary>
        /// <param name="instance">The instance.</param>
        private void CountProcess(BinaryReader instance)
        {
            // The header is read from the reader's current position, and sections are read from
            // wherever that leaves the stream. The four setting bytes are overwritten only when a
            // sub-header exists.
            comparatorSerializer = WeldaRex.Resolver.AttributeResolver.DisableListener(instance);
            comparatorSerializer.IncludeListener(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);
            if (comparatorSerializer.ResetListener() != null)
            {
                _PropertySerializer = comparatorSerializer.ResetListener().systemResolver;
                policySerializer = comparatorSerializer.ResetListener().m_StatusResolver;
                attributeSerializer = comparatorSerializer.ResetListener()._TagResolver;
                m_GlobalSerializer = comparatorSerializer.ResetListener().m_ProductResolver;
            }
            // This byte is worked out once, before any section is read, and is used only when a
            // tag-51 section is parsed.
            byte b = ProcConsumer.CalcException(CheckProcess());
            ManagerError managerError = null;
            while (true)
            {
                byte b2 = instance.ReadByte();
                if (b2 == 255)
                {
                    CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157646));
                    break;
                }
                try
                {
                    ushort num = instance.ReadUInt16();
                    byte[] array = instance.ReadBytes((int)num);
                    // Every tag read is recorded, whether it ends up in a typed object, a
                    // specification or raw bytes, so the next write emits the same set of
                    // sections.
                    _ProductSerializer.Add(b2);
                    // Only tag 145 is checked before the specification index. Any other typed tag
                    // that is also a specification's tag goes to that specification instead of its
                    // typed object.
                    if (b2 == 145)
                    {
                        m_AccountSerializer = DicRoleAuth.CalculateIterator(array);
                    }
                    else if (m_TagSerializer.ContainsKey(b2))
                    {
                        try
                        {
                            m_TagSerializer[b2].FindProcess(array);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                    else if (b2 == 50)
                    {
                        parameterSerializer = MessageAdvisorMapper.LogoutInfo(array);
                    }
                    else if (b2 == 52)
                    {
                        // Section 52 is held until the loop ends, because it is attached to the
                        // tag-50 object, which may appear later in the record.
                        managerError = ManagerError.SelectIterator(array);
                    }
                    else if (b2 == 4)
                    {
                        _SingletonSerializer = ProcessAnnotationStub.ListInfo(array);
                    }
                    else if (b2 == 132)
                    {
                        m_BroadcasterSerializer = ProcessAnnotationStub.ListInfo(array);
                    }
                    else if (b2 == 2)
                    {
                        _WatcherSerializer = FilterThreadWrapper.SearchInfo(array);
                    }
                    else if (b2 == 36)
                    {
                        _WorkerSerializer = IndexerSerializer.StopInfo(array);
                    }
                    else if (b2 == 51)
                    {
                        m_ComposerSerializer = QueueErrorAdapter.CountReader(array, b);
                    }
                    else if (b2 == 133)
                    {
                        _PredicateSerializer = ObserverSerializer.LoginProcess(array);
                    }
                    else
                    {
                        _RuleSerializer[b2] = array;
                    }
                    // Parsing stops when the stream is used up, or when fewer than 4 bytes remain.
                    // For example, 3 leftover bytes are read and logged as hex and are not parsed
                    // as a section.
                    long num2 = instance.BaseStream.Length - instance.BaseStream.Position;
                    if (num2 == 0L)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157682));
                        break;
                    }
                    if (num2 < 4L)
                    {
                        CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(157716) + BitConverter.ToString(instance.ReadBytes((int)num2)));
                        break;
                    }
                }
                catch (Exception ex2)
                {
                    throw ex2;
                }
            }
            // Section 52 is attached only when section 50 was also present. Otherwise it is
            // dropped, though its tag stays in _ProductSerializer, which RunProcess then skips.
            if (parameterSerializer != null && managerError != null)
            {
                parameterSerializer.m_ParamsPublisher = managerError;
            }
        }

        /// <summary>
        /// Gets the total number of states.
        /// </summary>
        ///
        /// <returns>
        /// The count.
        /// </returns>
        public int CreateBroadcaster()
        {
            // Gives the same total as CalculateProcess: the sum of state counts over the listed
            // specifications.
            return CalculateProcess();
        }
    }
}
