/*
 * Holds one configuration made of keyed byte sections behind a header, and converts it between
 * three forms: the binary form that DeleteProcess parses and ConnectIterator/WriteBroadcaster
 * rebuild, a list of watcher key/value entries read by the third constructor, and flat Order/Value
 * rows produced by CreateProcess. DeleteProcess resets all state, reads the header, then splits
 * the body into key, UInt16 length and data. AwakeProcess turns known keys into typed fields, and
 * any section it cannot fully consume stays raw in m_ProcError. issuerSerializer records the key
 * order that ConnectIterator follows when writing, so code that adds a section must also list its
 * key. The four nested classes hold the fixed-size 0xD8–0xDB sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LantaDex.Composer;
using LantaDex.Serialization;
using WeldaRex.Consumers;
using WeldaRex.Maps;
using WeldaRex.Pools;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

using LantaDex.Definitions;
using LantaDex.Models;
using LantaDex.Stubs;

using WatcherFieldWatcher = LantaDex.Composer.ObserverListener.WatcherFieldWatcher;




namespace WeldaRex.Filters
{
    /// <summary>
    /// Each instance owns one configuration. The typed fields and raw dictionaries below are filled
    /// either by DeleteProcess or by the watcher-list constructor, and CustomizeProcess clears all
    /// of them.
    /// </summary>
    public class MethodError:FieldAdvisorRule
    {
        /// <summary>
        /// Fixed-layout 0xD8 section: a 3-byte value followed by seventeen 6-byte entries, which is
        /// 105 bytes when read by SortRule.
        /// </summary>
        public class RequestCandidate
        {
            public UInt32 bridgeCandidate;
            /// <summary>
            /// The array always has 17 entries. SortRule and WriteRule both walk the whole array,
            /// so changing its length changes the section layout.
            /// </summary>
            public UInt64[] _MapperCandidate;


            /// <summary>
            /// These are the defaults used when PrepareProcess creates a missing 0xD8 section:
            /// bridgeCandidate is 1 and every entry is 0.
            /// </summary>
            public RequestCandidate()
            {
                _MapperCandidate = new UInt64[17];
                bridgeCandidate = 1;

            }



            /// <summary>
            /// Reads 3 bytes for bridgeCandidate through ReadPublisher, then seventeen 6-byte
            /// groups through TestPublisher. At the end of the stream BinaryReader.ReadBytes
            /// returns fewer bytes instead of throwing, so a short section hands short arrays to
            /// the converters.
            /// </summary>
            public static RequestCandidate SortRule(BinaryReader instance)
            {

                RequestCandidate result = new RequestCandidate();
                result.bridgeCandidate = PrototypeObserverService.ReadPublisher(instance.ReadBytes(3));
                for(int i= 0; i< result._MapperCandidate.Length;i++)
                {
                    var objBuffer = instance.ReadBytes(6);
                    result._MapperCandidate[i] = PrototypeObserverService.TestPublisher(objBuffer);
                }

                return result;
            }

            /// <summary>
            /// Writes bridgeCandidate through FlushPublisher and then each entry through
            /// InstantiatePublisher, in the same order that SortRule reads them.
            /// </summary>
            public Byte[] WriteRule()
            {
                List<Byte> buffer = new List<byte>();
                buffer.AddRange(PrototypeObserverService.FlushPublisher(bridgeCandidate));
                foreach (var MapperItem in _MapperCandidate)
                {
                    // Each entry is written in the 6 bytes it was read from.
                    var aMapperItem = MapperItem;
                    buffer.AddRange(PrototypeObserverService.InstantiatePublisher(aMapperItem));
                }

                return buffer.ToArray();

            }
        }
        /// <summary>
        /// Fixed-layout 0xD9 section. CreateRule reads a 3-byte value, a signed byte, 17 bytes, a
        /// signed byte, 17 signed bytes, a signed byte, 17 bytes, a signed byte and 17 signed
        /// bytes: 3+1+17+1+17+1+17+1+17 = 75 bytes in all.
        /// </summary>
        public class CustomerDatabasePool
        {
            public UInt32 factoryCandidate;
            public SByte m_TaskCandidate;
            public Byte[] m_DefinitionCandidate;

            public SByte _ProcCandidate;
            public SByte[] _IssuerState;

            public SByte m_ResolverState;
            public Byte[] m_VisitorState;

            public SByte fieldState;
            public SByte[] advisorState;

            /// <summary>
            /// Defaults for a new 0xD9 section: both byte arrays are filled with the ASCII letter
            /// 'n', the signed arrays and the single signed values are zero, and factoryCandidate
            /// is 1.
            /// </summary>
            public CustomerDatabasePool()
            {
                m_DefinitionCandidate = new Byte[17];
                _IssuerState = new SByte[17];
                m_VisitorState = new Byte[17];
                advisorState = new SByte[17];
                factoryCandidate = 1;
                m_TaskCandidate = 0;


                _ProcCandidate = 0;



                m_ResolverState = 0;

                fieldState = 0;

                for (int i = 0; i < m_DefinitionCandidate.Length; i++)
                    m_DefinitionCandidate[i] = (Byte)'n';


                for (int i = 0; i < _IssuerState.Length; i++)
                    _IssuerState[i] = 0;

                for (int i = 0; i < m_VisitorState.Length; i++)
                    m_VisitorState[i] = (Byte)'n';

                for (int i = 0; i < advisorState.Length; i++)
                    advisorState[i] = 0;
            }




            /// <summary>
            /// Fields are read strictly in declaration order. m_DefinitionCandidate and
            /// m_VisitorState are replaced by whatever arrays ReadBytes returns, which can be
            /// shorter than 17 near the end of the stream. The signed arrays are filled in place
            /// one ReadSByte at a time, and each ReadSByte throws EndOfStreamException if the data
            /// runs out.
            /// </summary>
            public static CustomerDatabasePool CreateRule(BinaryReader value)
            {
                CustomerDatabasePool classObject = new CustomerDatabasePool();
                classObject.factoryCandidate = PrototypeObserverService.ReadPublisher(value.ReadBytes(3));
                classObject.m_TaskCandidate = value.ReadSByte();

                classObject.m_DefinitionCandidate = value.ReadBytes(17);


                classObject._ProcCandidate = value.ReadSByte();


                for (int i = 0; i < 17; i++)
                    classObject._IssuerState[i] = value.ReadSByte();

                classObject.m_ResolverState = value.ReadSByte();

                classObject.m_VisitorState = value.ReadBytes(17);

                classObject.fieldState = value.ReadSByte();

                for (int i = 0; i < 17; i++)
                    classObject.advisorState[i] = value.ReadSByte();

                return classObject;
            }

            /// <summary>
            /// Writes the fields back in the same order. Signed bytes are cast to Byte, so -1 is
            /// written as 0xFF and ReadSByte reads it back as -1.
            /// </summary>
            public Byte[] PatchRule()
            {
                List<Byte> buffer = new List<byte>();
                buffer.AddRange(PrototypeObserverService.FlushPublisher(factoryCandidate));
                buffer.Add((byte)(m_TaskCandidate));
                buffer.AddRange(m_DefinitionCandidate);

                buffer.Add((Byte)(_ProcCandidate));

                for (int i = 0; i < _IssuerState.Length; i++)
                    buffer.Add((Byte)(_IssuerState[i]));

                buffer.Add((Byte)(m_ResolverState));
                buffer.AddRange(m_VisitorState);
                buffer.Add((Byte)(fieldState));

                for (int i = 0; i < advisorState.Length; i++)
                    buffer.Add((Byte)(advisorState[i]));

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Fixed-layout 0xDA section: a 3-byte value, then four signed bytes and two unsigned
        /// bytes, 9 bytes in all as read by VerifyRule.
        /// </summary>
        public class ValueErrorAdapter
        {
            public UInt32 m_ObserverState;
            public SByte m_ListenerState;
            public SByte _DatabaseState;
            public SByte m_ErrorState;
            public SByte serializerState;
            public Byte _PublisherState;
            public Byte m_PageState;

            /// <summary>
            /// Only m_ObserverState gets a non-zero default; the six single-byte fields stay at 0.
            /// </summary>
            public ValueErrorAdapter()
            {
                m_ObserverState = 0x00000001;
            }

            public static ValueErrorAdapter VerifyRule(BinaryReader last)
            {
                ValueErrorAdapter classObject = new ValueErrorAdapter();
                classObject.m_ObserverState = PrototypeObserverService.ReadPublisher(last.ReadBytes(3));

                classObject.m_ListenerState = last.ReadSByte();
                classObject._DatabaseState = last.ReadSByte();
                classObject.m_ErrorState = last.ReadSByte();
                classObject.serializerState = last.ReadSByte();
                classObject._PublisherState = last.ReadByte();
                classObject.m_PageState = last.ReadByte();

                return classObject;
            }

            /// <summary>
            /// Emits the fields in the same order that VerifyRule reads them.
            /// </summary>
            public Byte[] CustomizeRule()
            {
                List<Byte> buffer = new List<byte>();
                buffer.AddRange(PrototypeObserverService.FlushPublisher(m_ObserverState));
                buffer.Add((Byte)(m_ListenerState));
                buffer.Add((Byte)(_DatabaseState));
                buffer.Add((Byte)(m_ErrorState));
                buffer.Add((Byte)(serializerState));
                buffer.Add((Byte)(_PublisherState));
                buffer.Add((Byte)(m_PageState));
                return buffer.ToArray();
            }

        }

        /// <summary>
        /// Fixed-layout 0xDB section: a 3-byte value, two 10-byte arrays and one byte, 24 bytes in
        /// all as read by PopRule.
        /// </summary>
        public class ServicePageDeSerializer
        {
            public UInt32 _ThreadState;
            public Byte[] annotationState;
            public Byte[] m_RoleState;
            public Byte m_CustomerState;

            /// <summary>
            /// Defaults fill both 10-byte arrays with the ASCII letter 'x'. _ThreadState is 1 and
            /// m_CustomerState is 0.
            /// </summary>
            public ServicePageDeSerializer()
            {
                annotationState = new Byte[10];
                m_RoleState = new Byte[10];
                _ThreadState = 1;
                for (int i = 0; i < annotationState.Length; i++)
                    annotationState[i] = (Byte)'x';
                for (int i = 0; i < m_RoleState.Length; i++)
                    m_RoleState[i] = (Byte)'x';
            }


            /// <summary>
            /// Both arrays are replaced by whatever ReadBytes returns. A truncated section
            /// therefore yields shorter arrays, and DeleteRule then writes fewer bytes.
            /// </summary>
            public static ServicePageDeSerializer PopRule(BinaryReader asset)
            {
                ServicePageDeSerializer classObject = new ServicePageDeSerializer();

                classObject._ThreadState = PrototypeObserverService.ReadPublisher(asset.ReadBytes(3));
                classObject.annotationState = asset.ReadBytes(10);
                classObject.m_RoleState = asset.ReadBytes(10);
                classObject.m_CustomerState = asset.ReadByte();

                return classObject;
            }
            public Byte[] DeleteRule()
            {
                List<Byte> buffer = new List<byte>();
                buffer.AddRange(PrototypeObserverService.FlushPublisher(_ThreadState));
                buffer.AddRange(annotationState);
                buffer.AddRange(m_RoleState);
                buffer.Add(m_CustomerState);

                return buffer.ToArray();
            }


        }

        private HelperField m_ReponseError;

        /// <summary>
        /// Static key-to-description table shared by all instances. PatchProcess fills it on first
        /// use.
        /// </summary>
        private static Dictionary<Byte, String> _RegistryError = new Dictionary<byte, string>();

        /// <summary>
        /// Header of the binary form. DeleteProcess reads it before the sections, and
        /// WriteBroadcaster passes it on together with the rebuilt body.
        /// </summary>
        public AttributeResolver m_ContextError;

        /// <summary>
        /// Six-byte value of section 0x01. ConnectIterator writes it only when its length is
        /// exactly 6.
        /// </summary>
        public byte[] classError = new byte[0];

        /// <summary>
        /// Parsed section 0x02.
        /// </summary>
        public List<WorkerListenerMap> indexerError;

        /// <summary>
        /// Parsed section 0x03. Entries are matched by m_GlobalPublisher, and InvokeIterator and
        /// OrderIterator also match on _MappingPublisher.
        /// </summary>
        public List<ListenerAdvisorRule> m_AlgoError;

        /// <summary>
        /// m_RequestError, bridgeError and _MapperError hold sections 0x04, 0x05 and 0x07, all in
        /// the same OrderDatabaseComp format.
        /// </summary>
        public OrderDatabaseComp m_RequestError;

        public OrderDatabaseComp bridgeError;

        public OrderDatabaseComp _MapperError;

        /// <summary>
        /// Parsed section 0x08.
        /// </summary>
        public List<ContainerVisitorResolver> _FactoryError;

        /// <summary>
        /// Parsed section 0x0B. ConnectIterator writes its _WatcherPublisher bytes.
        /// </summary>
        public WrapperPageDeSerializer taskError;

        /// <summary>
        /// key: channel ID
        /// </summary>
        public Dictionary<byte, byte[]> _DefinitionError = new Dictionary<byte, byte[]>();

        /// <summary>
        /// key: channel ID
        /// </summary>
        public Dictionary<byte, byte[]> m_ProcError = new Dictionary<byte, byte[]>();

        /// <summary>
        /// Order in which ConnectIterator writes sections. A key missing from this list is never
        /// written, even when its field is set. A listed key with no data is also skipped, because
        /// empty sections are dropped.
        /// </summary>
        private List<byte> issuerSerializer = new List<byte>();

        /// <summary>
        /// Optional fixed-layout sections 0xD8, 0xD9, 0xDA and 0xDB. SetProcess clears all four
        /// together, and PrepareProcess creates any that are missing.
        /// </summary>
        public RequestCandidate resolverSerializer;
        public CustomerDatabasePool m_VisitorSerializer;
        public ValueErrorAdapter fieldSerializer;

        public ServicePageDeSerializer advisorSerializer;


        /// <summary>
        /// Starts with no header and an empty order list, so ConnectIterator writes no sections
        /// until DeleteProcess or another setter fills state.
        /// </summary>
        public MethodError()
        {
            m_ReponseError = HelperField.CalculateError();
        }
        /// <summary>
        /// Parses init right away through DeleteProcess, which first resets all state.
        /// </summary>
        public MethodError(byte[] init)
        {
            m_ReponseError = HelperField.CalculateError();
            DeleteProcess(init);
        }
        #region Remix From UI
        
        /// <summary>
        /// for program auto-setting or config
        /// 
        /// 會依照 key/val 自動補值，沒有給的項目，不會覆蓋掉設定值
        /// 
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="d">valueMap, 如果有需要特別取代的ID</param>
        public MethodError(List<WatcherFieldWatcher> asset, Dictionary<string,string> d = null):this()
        {

            var tmpDic = new Dictionary<byte, List<WatcherFieldWatcher>>();
            // A default 0x0B section is loaded here from the string that AnnotationAdvisorRule
            // returns, converted by RemovePublisher. The watcher switch below has no case for
            // 0x0B.
            var tgtKey = PrototypeObserverService.RemovePublisher(AnnotationAdvisorRule.AwakeSingleton(151516));
            using (var stream = new MemoryStream(tgtKey))
            {
                taskError = WrapperPageDeSerializer.ValidateInfo(new BinaryReader(stream));
            }

            // Entries for sections 0x04, 0x05 and 0x07 are gathered in these lists. They are
            // converted only after the loop, each into its own OrderDatabaseComp by
            // RestartIterator.
            var tmp_Mappings = new List<WatcherFieldWatcher>();
            var tmp_Lan_MKTInfo = new List<WatcherFieldWatcher>();
            var tmp_AssetInfo = new List<WatcherFieldWatcher>();

            // Default write order is 0x01, 0x02, 0x03, 0x04, 0x05, 0x07, 0x08, 0x0B. Sections
            // added later go after these.
            issuerSerializer.Add(0x01);
            issuerSerializer.Add(0x02);
            issuerSerializer.Add(0x03);
            issuerSerializer.Add(0x04);
            issuerSerializer.Add(0x05);
            issuerSerializer.Add(0x07);
            issuerSerializer.Add(0x08);
            issuerSerializer.Add(0x0B);
            foreach (var itemX in asset)
            {
                // Entries with an empty _ProcHelper are skipped. A continue inside this switch
                // continues the foreach.
                switch (itemX._ProcHelper.Length)
                {
                    case 0: continue;
                }

                // The value comes from m_AdapterCandidate unless d holds an override under
                // 'observerCandidate:_ProcHelper'. For example, key 'A:3' replaces the value of
                // the entry whose observerCandidate is 'A' and whose _ProcHelper is '3'.
                var aError = itemX.m_AdapterCandidate;

                var getKey = itemX.observerCandidate + ":" + itemX._ProcHelper;
                if (d != null && d.ContainsKey(getKey))
                    aError = d[getKey];

                // Convert.ToByte parses _ProcHelper as decimal, so '7' selects 0x07. Text that is
                // not a number from 0 to 255 throws, and numbers with no case here are ignored.
                switch (Convert.ToByte(itemX._ProcHelper))
                {
                    case (0x01):
                        AssetIterator(aError);
                        break;
                    case (0x02):
                        {
                            var cur = aError;
                            // Sections 0x02, 0x03 and 0x08 skip any value without ':'. They throw
                            // when the comma-separated part count is not the expected 2, 3 or 3
                            // respectively.
                            if (cur.IndexOf(":") == -1) continue;
                            var tmp = cur.Split(',');
                            if (tmp.Length != 2) throw new Exception("String format error: "+ 0x02);
                            if (indexerError == null) indexerError = new List<WorkerListenerMap>();
                            var tmpMapping = new WorkerListenerMap();
                            // Hex parts may carry an optional 0x prefix and are parsed in base 16.
                            tmpMapping._PolicyPublisher = Convert.ToByte(tmp[0].StartsWith("0x") ? tmp[0].Substring(2) : tmp[0], 16);
                            tmpMapping.m_AttributePublisher = Convert.ToUInt32(tmp[1].StartsWith("0x") ? tmp[1].Substring(2) : tmp[1], 16);

                            indexerError.Add(tmpMapping);
                        }
                        break;
                    case (0x03):
                        {
                            var cur = aError;
                            if (cur.IndexOf(":") == -1) continue;
                            var tmp = cur.Split(',');
                            if (tmp.Length != 3) throw new Exception("String format error: " + 0x03);
                            if (m_AlgoError == null) m_AlgoError = new List<ListenerAdvisorRule>();
                            var tmpAdapter = new ListenerAdvisorRule();
                            // Parts for 0x03 are, in order, the global key, the server value and
                            // the mapping value. RegisterSerializer and FindSerializer convert the
                            // text.
                            tmpAdapter.m_GlobalPublisher = PrototypeObserverService.RegisterSerializer(tmp[0]);
                            tmpAdapter.m_ServerPublisher = PrototypeObserverService.FindSerializer(tmp[1]);
                            tmpAdapter._MappingPublisher = PrototypeObserverService.FindSerializer(tmp[2]);
                            m_AlgoError.Add(tmpAdapter);
                        }
                        break;
                    case (0x04):
                        tmp_Lan_MKTInfo.Add(itemX);//mapping
                        break;
                    case (0x05):
                        tmp_AssetInfo.Add(itemX);//mapping
                        break;
                    case (0x07):
                        tmp_Mappings.Add(itemX);//mapping
                        break;
                    case (0x08):
                        {
                            var cur = aError;

                            if (cur.IndexOf(":") == -1) continue;
                            var tmp = cur.Split(',');
                            if (tmp.Length != 3) throw new Exception("String format error: " + 0x08);
                            if (_FactoryError == null) _FactoryError = new List<ContainerVisitorResolver>();
                            
                            var tmpFilter = new ContainerVisitorResolver();
                            // The three 0x08 parts go to configPublisher, m_SpecificationPublisher
                            // and _FilterPublisher, each parsed as a 32-bit hex value.
                            tmpFilter.configPublisher = Convert.ToUInt32(tmp[0].StartsWith("0x") ? tmp[0].Substring(2) : tmp[0], 16);
                            tmpFilter.m_SpecificationPublisher = Convert.ToUInt32(tmp[1].StartsWith("0x") ? tmp[1].Substring(2) : tmp[1], 16);
                            tmpFilter._FilterPublisher = Convert.ToUInt32(tmp[2].StartsWith("0x") ? tmp[2].Substring(2) : tmp[2], 16);
                            _FactoryError.Add(tmpFilter);
                        }
                        break;
                }
            }

            // All three tables are created even when no entries were collected, so their sections
            // exist with zero items.
            m_RequestError = new OrderDatabaseComp();
            bridgeError = new OrderDatabaseComp();
            _MapperError = new OrderDatabaseComp();

            RestartIterator(m_RequestError, tmp_Lan_MKTInfo, d);
            RestartIterator(bridgeError, tmp_AssetInfo, d);
            RestartIterator(_MapperError, tmp_Mappings, d);



            // Header tag: four ASCII bytes read as one UInt32 by BitConverter, which uses machine
            // byte order.
            var l_DefHeader = new byte[] { (byte)'P', (byte)'X', (byte)'D', (byte)'C' };
            m_ContextError = new AttributeResolver();
            m_ContextError._GlobalResolver = BitConverter.ToUInt32(l_DefHeader, 0); //document別
            m_ContextError.InstantiateListener(0x01); //version


            m_ContextError.m_MappingResolver = 0x00000000; //latch & option

            // The same FactoryAnnotationModel._SpecificationVisitor value is also set in
            // ComputeIterator and on patches in FindIterator.
            m_ContextError.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel._SpecificationVisitor, 0));

            // Both bytes of specificationResolver are set to 1 here. ComputeIterator replaces the
            // whole array instead.
            m_ContextError.specificationResolver[0x00] = 1;
            m_ContextError.specificationResolver[0x01] = 1;


            // The body is built here only to measure it. The count passed to EnableListener
            // reflects the sections as they stand at this point.
            var tt = new List<byte>();
            ConnectIterator(tt);
            m_ContextError.EnableListener((UInt16)tt.Count);
        }


        #endregion


        #region Helper

        /// <param name="setup">XX:XX:XX:XX:XX:XX</param>
        public void InitIterator(string setup)
        {
            try
            {
                // Colons are removed before conversion. The resulting array is reversed before the
                // 6-byte length check.
                var ipAddrBuf = PrototypeObserverService.RemovePublisher(setup.Replace(":", ""));
                Array.Reverse(ipAddrBuf);
                if (ipAddrBuf.Length != 6) throw new Exception("Flex.MACInfo must be 48 bits!");
                classError = ipAddrBuf;

            }
            catch (Exception ee)
            {
                // Any exception in the try block, including the length check, is rethrown as a
                // plain Exception with this message prefix, so the original exception type is
                // lost.
                throw new Exception("Flex.MACInfo error: " + ee.Message);
            }
        }

        /// <param name="key">MAC info</param>
        public void AssetIterator(string key)
        {
            // BitConverter turns the number from ValidateSerializer into bytes in machine order,
            // and the first six bytes are kept. A type narrower than six bytes makes the copy loop
            // throw IndexOutOfRangeException.
            var ipAddrBuf = BitConverter.GetBytes(PrototypeObserverService.ValidateSerializer(key));

            classError = new byte[0x06];

            for (int i = 0; i < classError.Length; i++)
            {
                classError[i] = ipAddrBuf[i];
            }
        }

        public string DefineIterator()
        {
            // Returns an empty string for a null or empty value, and LoginPublisher's text
            // otherwise. CustomizeProcess leaves an empty array, so a reset instance returns "".
            if (classError == null || classError.Length == 0) return "";
            else
                return PrototypeObserverService.LoginPublisher(classError);
        }



        #region Build B.IndexRule
        /// <summary>
        /// Upserts a 0x03 entry keyed by column_asset and compcounter. An existing match only has
        /// m_ServerPublisher replaced; otherwise a new entry is appended. The order list is not
        /// touched, so the section is written only if 0x03 is already listed.
        /// </summary>
        public void InvokeIterator(Byte column_asset
                                    , UInt16 insert_IVKAt, UInt16 compcounter)
        {
            switch (m_AlgoError)
            {
                case (null): break;
                default:
                    {
                        foreach (var itemX in m_AlgoError)
                        {
                            if (itemX.m_GlobalPublisher == column_asset && itemX._MappingPublisher == compcounter)
                            {
                                itemX.m_ServerPublisher = insert_IVKAt;
                                return;
                            }
                        }


                    }

                    break;
            }

            var tmpMapping = new ListenerAdvisorRule();
            tmpMapping.m_GlobalPublisher = column_asset;
            tmpMapping.m_ServerPublisher = insert_IVKAt;
            tmpMapping._MappingPublisher = compcounter;
            if (m_AlgoError == null) m_AlgoError = new List<ListenerAdvisorRule>();
            m_AlgoError.Add(tmpMapping);
        }

        /// <summary>
        /// Returns the first 0x03 entry whose m_GlobalPublisher equals instancemin, whatever its
        /// _MappingPublisher. Returns null when no entry matches or the list is null.
        /// </summary>
        public ListenerAdvisorRule LogoutIterator(Byte instancemin)
        {
            switch (m_AlgoError)
            {
                case (null): break;
                default:
                    {
                        foreach (var itemX in m_AlgoError)
                        {
                            if (itemX.m_GlobalPublisher == instancemin)
                            {
                                return itemX;
                            }
                        }


                    }

                    break;
            }

            return null;
        }


        #endregion


        #region B.B2

        /// <summary>
        /// Sets m_ServerPublisher on the first 0x03 entry whose global key is 0x40, then returns.
        /// When the list is null or has no such entry, the method throws.
        /// </summary>
        public void CountIterator(UInt16 previousconfig)
        {
            switch (m_AlgoError)
            {
                case (null): break;
                default:
                    {
                        foreach (var itemX in m_AlgoError)
                        {
                            switch (itemX.m_GlobalPublisher)
                            {
                                case (0x40):
                                    {
                                        itemX.m_ServerPublisher = previousconfig;
                                        return;
                                    }
                            }
                        }


                    }

                    break;
            }

            throw new Exception("Flex does not have B.Link!");

        }

        /// <summary>
        /// Reads back the value that CountIterator sets, using the same first-match and throw
        /// rules.
        /// </summary>
        public UInt16 CalcIterator()
        {
            switch (m_AlgoError)
            {
                case (null): break;
                default:
                    {
                        foreach (var itemX in m_AlgoError)
                        {
                            switch (itemX.m_GlobalPublisher)
                            {
                                case (0x40):
                                    {
                                        return itemX.m_ServerPublisher;
                                    }
                            }
                        }


                    }

                    break;
            }

            throw new Exception("Flex does not have B.Link!");
        }

        #endregion

        #region Merge Profile
        /// <summary>
        /// Builds a merged configuration in which token supplies the base and last supplies
        /// overrides. Both are parsed into fresh instances. The result then takes last's 0x01
        /// value, selected 0x03 entries, custom keys from 0x80 up, and last's 0xD8–0xDB objects.
        /// These objects are shared by reference with the temporary instance, not cloned.
        /// </summary>
        public static MethodError OrderIterator(byte[] last, byte[] token)
        {
            MethodError tmpDef = new MethodError();
            MethodError tmpMerge = new MethodError();

            tmpDef.DeleteProcess(last);
            tmpMerge.DeleteProcess(token);

            // The 0x01 value is taken over even when last had none, which leaves an empty array
            // after the reset in DeleteProcess.
            tmpMerge.classError = tmpDef.classError;


            var ii02Adapter = new List<ListenerAdvisorRule>();


            // Only 0x03 entries whose global key is 0x40, 0x31 or 0x41 are carried over from last.
            if (tmpDef.m_AlgoError != null && tmpDef.m_AlgoError.Count > 0)
            {
                foreach (var itemX in tmpDef.m_AlgoError)
                {
                    switch (itemX.m_GlobalPublisher)
                    {
                        case (0x40):
                        case (0x31):
                        case (0x41):
                            ii02Adapter.Add(itemX);
                            break;
                        default:
                            break;
                    }
                }
            }
            // If token had no 0x03 section, a list is created and 0x03 is added to the order so
            // that the copied entries get written.
            if (ii02Adapter.Count > 0 && tmpMerge.m_AlgoError == null)
            {
                tmpMerge.m_AlgoError = new List<ListenerAdvisorRule>();
                if (!tmpMerge.issuerSerializer.Contains(0x03)) tmpMerge.issuerSerializer.Add(0x03);
            }
            foreach (var itemX in ii02Adapter)
            {
                bool bFound = false;

                foreach (var cur in tmpMerge.m_AlgoError)
                {
                    #region foreach m_AlgoError.1



                    // Entries match on both the global and the mapping key, so a match only takes
                    // last's server value. For example, if last has (0x40, mapping 1, server 0x20)
                    // and token has (0x40, 1, 0x10), the merged entry ends with server 0x20.
                    if (cur.m_GlobalPublisher == itemX.m_GlobalPublisher && cur._MappingPublisher == itemX._MappingPublisher)
                    {

                        cur._MappingPublisher = itemX._MappingPublisher;
                        cur.m_ServerPublisher = itemX.m_ServerPublisher;
                        bFound = true;
                        break;
                    }
                    #endregion
                }

                // Unmatched entries are appended as the same objects that the temporary instance
                // holds.
                if (bFound == false)
                {
                    tmpMerge.m_AlgoError.Add(itemX);
                }

            }

            // Only raw sections with keys 0x80 to 0xFF are copied. Each replaces token's bytes for
            // that key and is appended to the order if new. m_ProcError holds only sections that
            // AwakeProcess could not fully consume, so known keys normally do not appear here.
            foreach (var val in tmpDef.m_ProcError)
            {
                if (val.Key >= 0x80)
                {
                    if (!tmpMerge.issuerSerializer.Contains(val.Key))
                    {
                        tmpMerge.issuerSerializer.Add(val.Key);
                    }

                    tmpMerge.m_ProcError[val.Key] = val.Value;
                }
            }

            // Each fixed section present in last replaces token's and is appended to the order if
            // missing. A section absent in last leaves token's unchanged.
            if (tmpDef.resolverSerializer != null)
            {
                tmpMerge.resolverSerializer = tmpDef.resolverSerializer;
                if (!tmpMerge.issuerSerializer.Contains(0xD8)) tmpMerge.issuerSerializer.Add(0xD8);
            }

            if (tmpDef.m_VisitorSerializer != null)
            {
                tmpMerge.m_VisitorSerializer = tmpDef.m_VisitorSerializer;
                if (!tmpMerge.issuerSerializer.Contains(0xD9)) tmpMerge.issuerSerializer.Add(0xD9);
            }

            if (tmpDef.fieldSerializer != null)
            {
                tmpMerge.fieldSerializer = tmpDef.fieldSerializer;
                if (!tmpMerge.issuerSerializer.Contains(0xDA)) tmpMerge.issuerSerializer.Add(0xDA);
            }

            if (tmpDef.advisorSerializer != null)
            {
                tmpMerge.advisorSerializer = tmpDef.advisorSerializer;
                if (!tmpMerge.issuerSerializer.Contains(0xDB)) tmpMerge.issuerSerializer.Add(0xDB);
            }


            return tmpMerge;
        }

        #endregion




        #endregion




        #region Parser
        /// <summary>
        /// Fills one OrderDatabaseComp from watcher entries. predicatePublisher is fixed at 4 and
        /// m_AccountPublisher is the entry count cast to byte. The array gets one slot per entry,
        /// even for entries that are skipped afterwards.
        /// </summary>
        private void RestartIterator(OrderDatabaseComp key, List<WatcherFieldWatcher> caller, Dictionary<string, string> tag)
        {
            key.predicatePublisher = 4;
            key.m_AccountPublisher = (byte)caller.Count;
            key._PropertyPublisher = new ExceptionAnnotationStub[caller.Count];

            for (int i = 0; i < caller.Count; i++)
            {
                // This path reads errorCandidate rather than the m_AdapterCandidate that the main
                // loop uses, but the same override key in tag applies.
                string aError = caller[i].errorCandidate;

                var getKey = caller[i].observerCandidate + ":" + caller[i]._ProcHelper;
                if (tag != null && tag.ContainsKey(getKey))
                    aError = tag[getKey];

                // Values without ':' leave their slot null. WriteProcess later writes such a slot
                // with an empty value.
                switch (aError.IndexOf(":"))
                {
                    case -1: continue;
                }

                // 0x1x,0x2x
                var curInfo = aError.Split(',', ':');
                // Splitting on both ',' and ':' turns '1:0x2A:0x0010' into the parts '1', '0x2A'
                // and '0x0010'. That gives workerPublisher 1 (signed, decimal), parameterPublisher
                // 0x2A and composerPublisher 0x0010. Fewer than three parts throws
                // IndexOutOfRangeException.
                key._PropertyPublisher[i] = new ExceptionAnnotationStub();
                key._PropertyPublisher[i].workerPublisher = Convert.ToSByte(curInfo[0]);
                key._PropertyPublisher[i].parameterPublisher = Convert.ToByte(curInfo[1].StartsWith("0x") ? curInfo[1].Substring(2) : curInfo[1], 16);
                key._PropertyPublisher[i].composerPublisher = Convert.ToUInt16(curInfo[2].StartsWith("0x") ? curInfo[2].Substring(2) : curInfo[2], 16);

            }

        }

        /// <summary>
        /// Returns an empty string when no header is set, and otherwise the header's own text from
        /// RateListener.
        /// </summary>
        public string ValidateIterator()
        {
            if (m_ContextError == null)
                return "";
            
            return m_ContextError.RateListener();
        }


        //全靠這幾個內部個體來整合..
        private void ConnectIterator(List<Byte> i)
        {
            // Appends each listed section to i as a key byte, a two-byte length from BitConverter
            // in machine order, and the data, following issuerSerializer's order. For example, key
            // 0xC1 with data AA BB becomes C1 02 00 AA BB on a little-endian machine. The length
            // is held in a UInt16, so a section must stay under 65536 bytes.
            foreach (var item in issuerSerializer)
            {
                byte[] aBytes = null;

                switch (item)
                {


                    case (0x01): //DefaultTicket_BunchInfo
                        // A 0x01 value of any length other than 6 is dropped rather than written.
                        if (classError != null && classError.Length == 6)
                        {
                            aBytes = classError;
                        }
                        break;

                    case (0x02):
                        // A static writer that returns null or an empty array causes the section
                        // to be skipped below.
                        aBytes = WorkerListenerMap.PrintInfo(indexerError);
                        break;

                    case (0x03):
                        aBytes = ListenerAdvisorRule.AddInfo(m_AlgoError);
                        break;

                    case (0x04):
                        if (m_RequestError != null)
                        {
                            aBytes = m_RequestError.FindInfo();
                        }
                        break;

                    case (0x05):
                        if (bridgeError != null)
                        {
                            aBytes = bridgeError.FindInfo();
                        }
                        break;

                    case (0x07):
                        if (_MapperError != null)
                        {
                            aBytes = _MapperError.FindInfo();
                        }
                        break;

                    case (0x08):
                        aBytes = ContainerVisitorResolver.RevertInfo(_FactoryError);
                        break;

                    case (0x0B):
                        // taskError is dereferenced directly here, so it must be set whenever 0x0B
                        // is in the order list.
                        aBytes = taskError._WatcherPublisher;
                        break;

                    case (0xD8):
                        if (resolverSerializer != null)
                        {
                            aBytes = resolverSerializer.WriteRule();
                        }
                        break;
                    case (0xD9):
                        if (m_VisitorSerializer != null)
                        {
                            aBytes = m_VisitorSerializer.PatchRule();
                        }
                        break;

                    case (0xDA):
                        if (fieldSerializer != null)
                        {
                            aBytes = fieldSerializer.CustomizeRule();
                        }
                        break;

                    case (0xDB):
                        if (advisorSerializer != null)
                        {
                            aBytes = advisorSerializer.DeleteRule();
                        }
                        break;

                    // Other keys use raw bytes from m_ProcError. A key from 0x80 up with no bytes
                    // is written as nothing, and a lower key with no case and no bytes throws.
                    default:
                        //item 是自定義來的，要轉byte[]
                        if (m_ProcError.ContainsKey(item))
                        {
                            aBytes = m_ProcError[item];
                        }
                        else if (item >= 0x80)
                        {
                            //目前先允許不存在的區段，但寫入0 length
                        }
                        else
                        {
                            throw new Exception("Not a valid item, 0x" + item);
                        }

                        break;
                }

                if (aBytes == null)
                    aBytes = new byte[0];

                // Empty sections are never written, so a listed key can vanish from the output.
                if (aBytes.Length == 0) continue;

                var iLength = (UInt16)aBytes.Length;
                i.Add(item);
                i.AddRange(BitConverter.GetBytes(iLength));
                i.AddRange(aBytes);

            }
        }


        #endregion

        #region Override

        /// <summary>
        /// Replaces the header with a fresh one from LoginListener whose specificationResolver is
        /// the given 2 bytes. Any other length throws before the old header is touched.
        /// </summary>
        public void ComputeIterator(byte[] key)
        {
            if (key.Length != 2)
                throw new Exception("WKD Format Error!");
            m_ContextError = AttributeResolver.LoginListener();
            m_ContextError.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel._SpecificationVisitor, 0));
            m_ContextError.InstantiateListener(0x01);

            m_ContextError.specificationResolver = key;

            // MoveListener receives null right after setup. FindIterator passes a built patch to
            // the same method.
            m_ContextError.MoveListener(null);

        }

        /// <summary>
        /// 填入全部詳細資訊，單一Patch值
        /// </summary>
        /// <param name="no__instance"></param>
        /// <param name="token"></param>
        public void FindIterator(UInt32 no__instance, byte[] token = null, bool templateneeded = false)
        {



            // Needs a header from the list constructor, DeleteProcess or ComputeIterator, and
            // throws without one. It builds one patch record and hands it to the header through
            // MoveListener.
            if (m_ContextError != null)
            {
                // The patch starts from a template that PrepareListener loads, then gets the
                // shared _RefResolver value and a watcherResolver of 0.
                var dpPatch = BaseFieldWatcher.PrepareListener(AnnotationAdvisorRule.AwakeSingleton(36516));
                dpPatch._RefResolver = BitConverter.ToUInt16(FactoryAnnotationModel._SpecificationVisitor, 0);
                dpPatch.watcherResolver = 0x00000000;
                if (token != null)
                {
                    // token, when given, must be 6 bytes long and is copied one byte per field in
                    // order. A null token leaves those fields as the template set them.
                    if (token.Length != 6)
                        throw new Exception("MAC Format error: " + PrototypeObserverService.PopPublisher(token));

                    dpPatch.systemResolver = token[0];
                    dpPatch.m_StatusResolver = token[1];
                    dpPatch._TagResolver = token[2];
                    dpPatch.m_ProductResolver = token[3];
                    dpPatch._RuleResolver = token[4];
                    dpPatch.comparatorResolver = token[5];
                }

                if (templateneeded)
                {
                    dpPatch.rulesResolver = ProcConsumer.m_RecordPublisher;
                }

                // no__instance is stored under tag 0x07 as its BitConverter bytes. NewListener,
                // given broadcasterResolver, then produces _ComposerResolver.
                var tigerSpec = new StrategyResolver();
                tigerSpec.VisitListener(0x07, BitConverter.GetBytes(no__instance));
                dpPatch._ComposerResolver = tigerSpec.NewListener((int)dpPatch.broadcasterResolver, false);

                m_ContextError.MoveListener(dpPatch);
            }
            else
            {
                throw new Exception("You have to call Pool.Env_Set_NCM_Info() first!");
            }
        }
        #endregion





        #region Read Write



        /// <summary>
        /// Shows a raw section as comma-separated Int32 values when its length is a multiple of 4;
        /// for example, 01 00 00 00 02 00 00 00 gives '1,2' on a little-endian machine. Other
        /// lengths fall back to PatchPublisher's text, a zero-length section gives "", and an
        /// unknown key gives "".
        /// </summary>
        public string RegisterIterator(byte rowspec)
        {
            if (m_ProcError.ContainsKey(rowspec))
            {
                var retVal = new StringBuilder();
                var i_Val = m_ProcError[rowspec];
                if (i_Val.Length % 4 != 0)
                {
                    return PrototypeObserverService.PatchPublisher(i_Val, 0x08, false, 0);
                }

                for (int iNTIDX = 0; iNTIDX < i_Val.Length; iNTIDX += 4)
                {
                    int iNTInX = BitConverter.ToInt32(i_Val, iNTIDX);
                    if (retVal.Length > 0) retVal.Append(",");
                    retVal.Append("" + iNTInX);
                }

                return retVal.ToString();
            }

            return "";
        }

        /// <summary>
        /// Returns the text form of a raw section through WritePublisher, or "" if the key has no
        /// raw bytes.
        /// </summary>
        public string PrintIterator(byte nextitem)
        {
            if (m_ProcError.ContainsKey(nextitem))
            {
                return PrototypeObserverService.WritePublisher(m_ProcError[nextitem]);
            }

            return "";
        }

        #region MethodJ
        /// <summary>
        /// Same as RevertIterator.
        /// </summary>
        public void SetupIterator(Byte last_Ptr, Byte[] counter)
        {
            RevertIterator(last_Ptr, counter);

        }

        /// <summary>
        /// Returns uppercase hex with no separators, so 0A FF gives '0AFF'. Returns "" when the key
        /// has no raw bytes.
        /// </summary>
        public string AddIterator(Byte value_end)
        {
            var fillResult = FillIterator(value_end);
            if (fillResult != null)
                return BitConverter.ToString(fillResult).Replace("-", "");
            return "";
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so changes made to it show up in later
        /// writes.
        /// </summary>
        public byte[] FillIterator(Byte value_min)
        {
            if (m_ProcError.ContainsKey(value_min))
            {
                return m_ProcError[value_min];
            }
            return null;
        }

        /// <summary>
        /// Stores ord as a raw section and appends the key to the order if it is new. The same
        /// array goes into both dictionaries. For a key that ConnectIterator handles with its own
        /// case, such as 0x03 or 0xD8, the typed field is still what gets written.
        /// </summary>
        public void RevertIterator(Byte insertINITAt, byte[] ord)
        {
            if (!issuerSerializer.Contains(insertINITAt))
                issuerSerializer.Add(insertINITAt);

            m_ProcError[insertINITAt] = ord;
            _DefinitionError[insertINITAt] = ord;
        }

        /// <summary>
        /// Removes the key's first occurrence from the order list and its raw bytes.
        /// _DefinitionError and any typed field keep their values, so PopProcess still returns the
        /// old bytes.
        /// </summary>
        public void CancelProcess(Byte v_X)
        {
            if (issuerSerializer.Contains(v_X))
                issuerSerializer.Remove(v_X);
            if (m_ProcError.ContainsKey(v_X))
                m_ProcError.Remove(v_X);
        }

        #region Other Setting

        /// <summary>
        /// Drops all four fixed sections and their keys. List.Remove removes one occurrence of each
        /// key.
        /// </summary>
        public void SetProcess()
        {
            resolverSerializer = null;
            m_VisitorSerializer = null;
            fieldSerializer = null;
            advisorSerializer = null;

            issuerSerializer.Remove(0xD8);
            issuerSerializer.Remove(0xD9);
            issuerSerializer.Remove(0xDA);
            issuerSerializer.Remove(0xDB);
        }
        /// <summary>
        /// Lists the four fixed sections and creates default objects for any that are missing;
        /// existing objects keep their values. New keys are appended at the end of the order.
        /// </summary>
        public void PrepareProcess()
        {
            if (!issuerSerializer.Contains(0xD8)) issuerSerializer.Add(0xD8);
            if (!issuerSerializer.Contains(0xD9)) issuerSerializer.Add(0xD9);
            if (!issuerSerializer.Contains(0xDA)) issuerSerializer.Add(0xDA);
            if (!issuerSerializer.Contains(0xDB)) issuerSerializer.Add(0xDB);

            if (resolverSerializer == null) resolverSerializer = new RequestCandidate();
            if (m_VisitorSerializer == null) m_VisitorSerializer = new CustomerDatabasePool();
            if (fieldSerializer == null) fieldSerializer = new ValueErrorAdapter();
            if (advisorSerializer == null) advisorSerializer = new ServicePageDeSerializer();
        }


        #endregion
        #endregion
        #endregion

        #region Brocaster

        /// <summary>
        /// Rebuilds the body from current state in order-list order, and returns what
        /// StrategyPublisher.GetException makes of the header and body.
        /// </summary>
        public List<Byte> WriteBroadcaster()
        {
            var returnNode = new List<byte>();
            ConnectIterator(returnNode);

            return StrategyPublisher.GetException(m_ContextError, returnNode);
        }
        #endregion

        #region Export / Import Brocaster
        /// <summary>
        /// Adds one row in which Order is vis and template joined by ':' and Value is the given
        /// text.
        /// </summary>
        private void SortProcess(List<Dictionary<string, string>> spec, string vis, string template, String task2)
        {
            var _X = new Dictionary<string, string>();
            _X["Order"] = vis + ":" + template;
            _X["Value"] = task2;
            spec.Add(_X);
        }

        /// <summary>
        /// Writes an OrderDatabaseComp as rows: first predicatePublisher under the label
        /// m_AccountPublisher, then one row per slot ordered 'vis:i'. A null slot gets an empty
        /// value, and a null table adds nothing.
        /// </summary>
        private void WriteProcess(List<Dictionary<string, string>> last, string vis, OrderDatabaseComp helper)
        {
            switch (helper)
            {
                case (null): return;
            }

            var keyBase = "0x" + vis;

            SortProcess(last, keyBase, "m_AccountPublisher", helper.predicatePublisher.ToString());
            for (int i = 0; i < helper._PropertyPublisher.Length; i++)
            {
                var curData = helper._PropertyPublisher[i];
                var order = vis + ":" + i.ToString();
                if (curData == null) { SortProcess(last, keyBase, order, ""); continue; }
                // worker 1, parameter 0x2A and composer 0x10 give '1:2A:0010'. The hex has no 0x
                // prefix, which RestartIterator also accepts.
                var value = curData.workerPublisher.ToString() + ":" + curData.parameterPublisher.ToString("X2").PadLeft(2, '0') + ":" + curData.composerPublisher.ToString("X4").PadLeft(4, '0');
                SortProcess(last, keyBase, order, value);
            }
        }


        /// <summary>
        /// 寫入設定檔
        /// </summary>
        public List<Dictionary<string, string>> CreateProcess()
        {
            // Emits rows section by section in a fixed order: 0x01, 0x02, 0x03, 0x04, 0x05, 0x07,
            // 0x08, 0x0B, 0xD8–0xDB, then every raw section. This order does not follow
            // issuerSerializer, and a section is included when its field is non-null, not when it
            // is listed.
            var retVal = new List<Dictionary<string, string>>();
            #region 0x01, Platform MAC adderss
            // An empty 0x01 value is non-null, so a reset instance still gets a 0x01 row.
            if (classError != null)
            {
                SortProcess(retVal, "0x01"
                            , "DefaultTicket_BunchInfo", PrototypeObserverService.LoginPublisher(classError));
            }
            #endregion

            #region 0x02
            if (indexerError != null)
            {
                foreach (var itemX in indexerError)
                {
                    // For example, _PolicyPublisher 0x1A and m_AttributePublisher 0x10 give Order
                    // '0x02:0x1A' and Value '0x00000010'.
                    var order = "0x" + itemX._PolicyPublisher.ToString("X2").PadLeft(2, '0');
                    var value = "0x" + itemX.m_AttributePublisher.ToString("X8").PadLeft(8, '0');
                    SortProcess(retVal, "0x02",
                                            order,
                                            value);
                }
            }
            #endregion


            #region 0x03
            if (m_AlgoError != null)
            {
                #region 0x02
                foreach (var itemX in m_AlgoError)
                {
                    // For example, global 0x40, mapping 1 and server 0x20 give Order
                    // '0x03:0x40:0x0001' and Value '0x0020'.
                    var childKey = "0x" + itemX.m_GlobalPublisher.ToString("X2").PadLeft(2, '0');
                    var parent = "0x" + itemX.m_ServerPublisher.ToString("X4").PadLeft(4, '0');
                    var spec = "0x" + itemX._MappingPublisher.ToString("X4").PadLeft(4, '0');
                    childKey = childKey + ":" + spec;
                    SortProcess(retVal, "0x03", childKey, parent);
                }
                #endregion


            }
            #endregion


            #region 0x04
            WriteProcess(retVal, "0x04", m_RequestError);
            #endregion

            #region 0x05
            WriteProcess(retVal, "0x05", bridgeError);
            #endregion

            #region 0x07
            WriteProcess(retVal, "0x07", _MapperError);
            #endregion


            #region 0x08
            if (_FactoryError != null)
            {
                foreach (var itemX in _FactoryError)
                {
                    // Order carries config and filter and Value carries the specification, each
                    // written as 8 hex digits.
                    var valueArry = "0x" + itemX.configPublisher.ToString("X8").PadLeft(8, '0') + ":" + itemX._FilterPublisher.ToString("X8").PadLeft(8, '0');
                    var childKey = "0x" + itemX.m_SpecificationPublisher.ToString("X8").PadLeft(8, '0');
                    SortProcess(retVal, "0x08", valueArry, childKey);
                }
            }
            #endregion

            #region 0x0B
            if (taskError != null)
            {
                // 0x0B is written field by field: six flags as True/False, seven numbers in
                // decimal, four as 4-digit hex, then three more in decimal.
                SortProcess(retVal, "0x0B", "_DecoratorPublisher", (taskError._DecoratorPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "iteratorPublisher", (taskError.iteratorPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "m_ProcessPublisher", (taskError.m_ProcessPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "infoPublisher", (taskError.infoPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "_ExceptionPublisher", (taskError._ExceptionPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "m_RulesPublisher", (taskError.m_RulesPublisher ? "True" : "False"));
                SortProcess(retVal, "0x0B", "objectPublisher", taskError.objectPublisher.ToString());
                SortProcess(retVal, "0x0B", "_ReaderPublisher", taskError._ReaderPublisher.ToString());
                SortProcess(retVal, "0x0B", "_InstancePublisher", taskError._InstancePublisher.ToString());
                SortProcess(retVal, "0x0B", "_ParserPublisher", taskError._ParserPublisher.ToString());
                SortProcess(retVal, "0x0B", "m_BasePublisher", taskError.m_BasePublisher.ToString());
                SortProcess(retVal, "0x0B", "m_RefPublisher", taskError.m_RefPublisher.ToString());
                SortProcess(retVal, "0x0B", "_SystemPublisher", taskError._SystemPublisher.ToString());
                SortProcess(retVal, "0x0B", "_StatusPublisher", "0x" + taskError._StatusPublisher.ToString("X4").PadLeft(4, '0'));
                SortProcess(retVal, "0x0B", "m_TagPublisher", "0x" + taskError.m_TagPublisher.ToString("X4").PadLeft(4, '0'));
                SortProcess(retVal, "0x0B", "m_ProductPublisher", "0x" + taskError.m_ProductPublisher.ToString("X4").PadLeft(4, '0'));
                SortProcess(retVal, "0x0B", "m_RulePublisher", "0x" + taskError.m_RulePublisher.ToString("X4").PadLeft(4, '0'));
                SortProcess(retVal, "0x0B", "comparatorPublisher", taskError.comparatorPublisher.ToString());
                SortProcess(retVal, "0x0B", "_SingletonPublisher", taskError._SingletonPublisher.ToString());
                SortProcess(retVal, "0x0B", "m_BroadcasterPublisher", taskError.m_BroadcasterPublisher.ToString());
            }
            #endregion


            #region 0xD8
            // Each fixed section is dumped as the bytes its writer produces, formatted by
            // PatchPublisher with the same arguments used for raw sections.
            if (resolverSerializer != null) SortProcess(retVal, "0xD8", "bridgeCandidate", PrototypeObserverService.PatchPublisher(resolverSerializer.WriteRule(), 0x08, false, 0));
            #endregion

            #region 0xD9
            if (m_VisitorSerializer != null) SortProcess(retVal, "0xD9", "InstancePublisher", PrototypeObserverService.PatchPublisher(m_VisitorSerializer.PatchRule(), 0x08, false, 0));
            #endregion

            #region 0xDA
            if (fieldSerializer != null) SortProcess(retVal, "0xDA", "m_ObserverState", PrototypeObserverService.PatchPublisher(fieldSerializer.CustomizeRule(), 0x08, false, 0));
            #endregion

            #region 0xDB
            if (advisorSerializer != null) SortProcess(retVal, "0xDB", "_ThreadState", PrototypeObserverService.PatchPublisher(advisorSerializer.DeleteRule(), 0x08, false, 0));
            #endregion

            #region Other
            // Raw sections use the registry description as the Order prefix followed by the key in
            // decimal, so key 0xC1 gives '<description>:193'. Keys 0xC1, 0xC3, 0xC4, 0xC5 and 0xD0
            // are shown through PrintIterator, and 0xD1 and 0xD4–0xD7 as Int32 lists. All other
            // keys keep PatchPublisher's form.
            foreach (var item in m_ProcError)
            {
                var keyID = VerifyProcess(item.Key);
                var Key1 = item.Key.ToString();
                var Val = PrototypeObserverService.PatchPublisher(item.Value, 0x08, false, 0);
                switch (item.Key)
                {
                    case (0xC1):
                    case (0xC3):
                    case (0xC4):
                    case (0xC5):
                    case (0xD0):
                        Val = PrintIterator(item.Key);
                        break;

                    case (0xD7):
                    case (0xD1):
                    case (0xD4):
                    case (0xD5):
                    case (0xD6):
                        Val = RegisterIterator(item.Key);
                        break;

                }
                SortProcess(retVal, keyID, Key1, Val);
            }

            #endregion
            return retVal;
        }


        #endregion




        #region Common

        /// <summary>
        /// Fills the shared table on the first call, when it is empty, and returns it; later calls
        /// return the same dictionary. Each text is a padded name, two numbers and a note joined by
        /// commas, except 0xE0 to 0xE2, which come from AnnotationAdvisorRule.AwakeSingleton.
        /// </summary>
        public static Dictionary<Byte, String> PatchProcess()
        {
            // 第一位就是值域，提醒別人最大範圍
            if (_RegistryError.Count == 0)
            {
                _RegistryError[0xC1] = "    Listener State,  " + 2 + ",  " + 2 + "," + "Method callback!";
                _RegistryError[0xC2] = "    Publisher Control, " + 0 + "," + 1 + "," + "Boolean & Object.Serialization";
                _RegistryError[0xC3] = "    Status Stub,    " + 2 + ",  " + 3 + "," + "Factory status.";
                _RegistryError[0xC4] = "    Resolver Part,   " + 2 + ",  " + 255 + "," + "Control Event for Worker.";
                _RegistryError[0xC5] = "    Broadcast Method,     " + 2 + ",  " + 2 + "," + "Early Filter!";
                _RegistryError[0xC8] = "    Channel Content,     " + -1 + "," + -1 + "," + "CMD File Content(CDATA)";
                _RegistryError[0xC9] = "    License Auth,       " + -1 + "," + -1 + "," + "CMD File Relative Path";
                _RegistryError[0xCA] = "    Factor Input,      " + -1 + "," + -1 + "," + "Control Event for Worker.";
                _RegistryError[0xCB] = "    Target Config,     " + 4 + "," + 4 + "," + "Control Event for Service.";
                _RegistryError[0xCC] = "    Decor OS,          " + 4 + "," + 4 + "," + "Registered detector name";
                _RegistryError[0xCD] = "    Window ID,         " + 4 + "," + 4 + "," + "Bear the ud's.";
                _RegistryError[0xCE] = "    Layer Index,       " + 4 + "," + 4 + "," + "Gauge Level.";
                _RegistryError[0xCF] = "    Dashboard device type,           " + 4 + "," + -1 + "," + "Half";
                _RegistryError[0xD0] = "    Data Transacter,          " + 4 + "," + -1 + "," + "Full";
                _RegistryError[0xD1] = "    Provider Support,    " + 4 + "," + 4 + "," + "2D/3D.";
                _RegistryError[0xD2] = "    Interface Type,      " + 4 + "," + 4 + "," + "Traden.";
                _RegistryError[0xD3] = "    Service Auth,        " + 4 + "," + 4 + "," + "Jump to page.";
                _RegistryError[0xD4] = "    Automation Compilation,       " + 4 + "," + 255 + "," + "SpeedLimit";
                _RegistryError[0xD5] = "    Interpreter Happen,           " + 4 + "," + -1 + "," + "NationalPricing";
                _RegistryError[0xD6] = "    Library Identity,        " + 4 + "," + -1 + "," + "Series";
                _RegistryError[0xD7] = "    Model Optn,          " + 4 + "," + 1 + "," + "Only support 2 class.";
                _RegistryError[0xD8] = "    Resolver Rule,           " + 4 + "," + -1 + "," + "AccessInfo";
                _RegistryError[0xD9] = "    Manager Visitor,          " + 4 + "," + 7 + "," + "Using";
                _RegistryError[0xDA] = "    Publisher Width,        " + 4 + "," + 1 + "," + "Note: Just for Dec.";
                _RegistryError[0xDB] = "    Request Height,           " + 2 + "," + 255 + "," + "Note: Just for Dec.";
                _RegistryError[0xDC] = "    State Brand,             " + 4 + "," + 255 + "," + "Note: Just for Dec.";
                _RegistryError[0xDD] = "    Decor Brand,            " + 4 + "," + 255 + "," + "Note: Just for Dec.";
                _RegistryError[0xDE] = "    Gauge Gardient,          " + 4 + "," + 255 + "," + "Note: Just for Dec.";
                _RegistryError[0xDF] = "    Dashboard Gradient,         " + 4 + "," + 255 + "," + "Note: Just for Dec.";
                _RegistryError[0xE0] = AnnotationAdvisorRule.AwakeSingleton(154902);
                _RegistryError[0xE1] = AnnotationAdvisorRule.AwakeSingleton(154950);
                _RegistryError[0xE2] = AnnotationAdvisorRule.AwakeSingleton(154998);
                _RegistryError[0xE6] = "    Transfer Role,     " + 4 + "," + 1 + "," + " 0:Single Gie, 1: Half Gie";
                _RegistryError[0xE7] = "    Provider Ctrl,     " + 4 + "," + 4 + "," + " 1: Worker Backward Sorting";
                _RegistryError[0xE8] = "    Interface Part,      " + 4 + "," + 2 + "," + " 1: Port Flag";
                _RegistryError[0xE9] = "    Service Stub,        " + 4 + "," + 4 + "," + " ?? not clear";
                _RegistryError[0xEA] = "    Factory Element,      " + 4 + "," + 2 + "," + " 1: Worker Control & 2:Filter Selection";
                _RegistryError[0xEB] = "    Library Data,      " + 4 + "," + 1 + "," + " 1: Two example";
                _RegistryError[0xEC] = "    Identity Device,    " + 4 + "," + 2 + "," + "Number of window";
                _RegistryError[0xED] = "    Automation Accessor,      " + 4 + "," + 4 + "," + "Item.No";
            }
            return _RegistryError;
        }

        /// <summary>
        /// Makes sure the table is filled, then returns the text for keyZ. A key without an entry,
        /// such as 0xC6, gets a fixed message.
        /// </summary>
        public static string VerifyProcess(Byte keyZ)
        {
            PatchProcess();
            if (_RegistryError.ContainsKey(keyZ))
                return _RegistryError[keyZ];
            else
                return "Exceed Max ID: 2*16-1";
        }



        #endregion





        #region Deserializer

        #region Reset
        /// <summary>
        /// Call this before you convert a configuration to the next!
        /// </summary>
        public void CustomizeProcess()
        {
            // Clears every piece of state, including the order list and both dictionaries, so
            // sections from a previous configuration cannot carry into the next. classError
            // becomes an empty array rather than null.
            m_ContextError = null;

            classError = new Byte[0];

            indexerError = null;

            m_AlgoError = null;

            m_RequestError = null;

            bridgeError = null;

            _MapperError = null;

            _FactoryError = null;

            taskError = null;

            issuerSerializer.Clear();


            m_ProcError.Clear();

            resolverSerializer = null;
            m_VisitorSerializer = null;
            fieldSerializer = null;

            advisorSerializer = null;
            _DefinitionError.Clear();
        }
        #endregion

        /// <summary>
        /// Returns the raw bytes that DeleteProcess last read or RevertIterator stored for the key,
        /// or an empty array.
        /// </summary>
        public byte[] PopProcess(Byte first_max)
        {
            if (_DefinitionError.ContainsKey(first_max))
            {
                return _DefinitionError[first_max];
            }
            return new byte[0];
        }

        /// <summary>
        /// Same as DeleteProcess.
        /// </summary>
        public void SortBroadcaster(Byte[] item)
        {
            DeleteProcess(item);
        }
        /// <summary>
        /// build basic stub
        /// </summary>
        /// <param name="param"></param>
        public void DeleteProcess(byte[] param)
        {
            // Parsing starts from a full reset, so a failure part-way leaves only the sections
            // read so far.
            CustomizeProcess();

            var vecCMSData = new MemoryStream(param);
            var binVecCMSData = new BinaryReader(vecCMSData);
            // The header is read from the same reader, so the sections start right after it.
            m_ContextError = AttributeResolver.DisableListener(binVecCMSData);
            m_ContextError.IncludeListener(AdvisorVisitor.CompositionEventState.MP_DATA);
            // 1. 讀取每一個區段，存到字典表單中先保存

            using (binVecCMSData)
            {
                // Each pass reads a key, a little-endian UInt16 length and that many bytes. The
                // loop ends on key 255, or when the stream is exhausted right after a section. A
                // stream that ends right after a key byte makes ReadUInt16 throw
                // EndOfStreamException.
                while (true)
                {
                    //所有channel & B.Ext 0xFFs, 不要用 <= 255
                    var issueColumn = binVecCMSData.ReadByte();
                    if (issueColumn == 255)
                    {
                        CustomerPublisherDef.OrderListener("parse config finish");
                        break;
                    }

                    UInt16 Len = binVecCMSData.ReadUInt16();

                    var repeatXon = binVecCMSData.ReadBytes(Len);

                    // Every section, known or not, is recorded in the order list and in
                    // _DefinitionError with its raw bytes, so reading and then writing keeps the
                    // section order.
                    issuerSerializer.Add(issueColumn);
                    _DefinitionError[issueColumn] = repeatXon;

                    // Sections that AwakeProcess cannot fully account for are also kept raw in
                    // m_ProcError.
                    if (!AwakeProcess(issueColumn, repeatXon))
                    {
                        m_ProcError[issueColumn] = repeatXon;
                    }

                    if (binVecCMSData.BaseStream.Position == binVecCMSData.BaseStream.Length)
                        break;
                }
            }
        }

        /// <summary>
        /// Parses a known key into its typed field and returns true only if the parser used every
        /// byte. Unknown keys return false without changing state. A known section with trailing
        /// bytes is still parsed, and the caller also keeps it raw. Single-value reads past the
        /// section end throw EndOfStreamException, while ReadBytes just returns fewer bytes.
        /// </summary>
        private bool AwakeProcess(Byte instance_count, byte[] col)
        {
            var vecCMSData = new MemoryStream(col);
            var binVecCMSData = new BinaryReader(vecCMSData);

            using (binVecCMSData)
            {
                switch (instance_count)
                {
                    case (0x01): // MAC
                        // A 0x01 section shorter than 6 bytes yields a shorter array, which
                        // ConnectIterator then does not write.
                        classError = binVecCMSData.ReadBytes(6);
                        break;

                    case (0x02):
                        indexerError = WorkerListenerMap.SetupInfo(binVecCMSData);
                        break;

                    case (0x03):
                        m_AlgoError = ListenerAdvisorRule.FillInfo(binVecCMSData);
                        break;

                    case (0x04):
                        m_RequestError = OrderDatabaseComp.RegisterInfo(binVecCMSData);
                        break;

                    case (0x05):
                        bridgeError = OrderDatabaseComp.RegisterInfo(binVecCMSData);
                        break;

                    case (0x07):
                        _MapperError = OrderDatabaseComp.RegisterInfo(binVecCMSData);
                        break;

                    case (0x08):
                        _FactoryError = ContainerVisitorResolver.CancelException(binVecCMSData);
                        break;

                    case (0x0B):
                        taskError = WrapperPageDeSerializer.ValidateInfo(binVecCMSData);
                        break;

                    case (0xD8):
                        resolverSerializer = RequestCandidate.SortRule(binVecCMSData);
                        break;

                    case (0xD9):
                        m_VisitorSerializer = CustomerDatabasePool.CreateRule(binVecCMSData);
                        break;

                    case (0xDA):
                        fieldSerializer = ValueErrorAdapter.VerifyRule(binVecCMSData);
                        break;

                    case (0xDB):
                        advisorSerializer = ServicePageDeSerializer.PopRule(binVecCMSData);
                        break;


                    default:
                        return false;
                }
                // For example, a 9-byte 0xDA section returns true, while a 10-byte one returns
                // false because one byte stays unread.
                return binVecCMSData.BaseStream.Position == binVecCMSData.BaseStream.Length;
            }

        }

        /// <summary>
        /// Returns the number of entries in the order list, counting a key again each time it was
        /// added.
        /// </summary>
        public int CreateBroadcaster()
        {
            return issuerSerializer.Count;
        }

        #endregion
    }
}
