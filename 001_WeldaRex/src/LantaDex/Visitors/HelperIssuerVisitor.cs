/*
 * Holds one configuration made of a header (m_InstanceCreator), entries grouped into lists
 * (annotationCreator) with a name index over them (m_ServiceCreator), and, for some header kinds,
 * a CustomerConnection (_MerchantCreator) that carries trailing patch data. The constructors fill
 * this state either from importer records through RemoveSchema or from serialized bytes through
 * DefineRegistry and StateCreatorInstance. Values are read and written by key through MapSchema,
 * InstantiateSchema and StartSchema, and keys the index does not know are passed to
 * _MerchantCreator when it exists. OrderDatabase writes the groups back to bytes and appends patch
 * data according to the header kind. PrepareRegistry must run after annotationCreator is replaced,
 * or name lookups will still see the old entries.
 */
using LantaDex.Dictionaries;
using LantaDex.Identifiers;
using LantaDex.Instances;
using LantaDex.Models;
using LantaDex.Writers;
using LantaDex.Roles;
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.Common;
using WeldaRex.Candidates;
using WeldaRex.Specifications;
using WeldaRex.Objects;
using WeldaRex.Records;
using WeldaRex.Listeners;
using LantaDex.Adapter;
using ProducerWorkerFilter = LantaDex.Instances.StateCreatorInstance.ProducerWorkerFilter;
using ConsumerImporter = LantaDex.Roles.SystemProccesorRole.ConsumerImporter;

namespace LantaDex.Visitors
{
    /// <summary>
    /// The header, the groups, the name index and the patch holder declared below are shared state.
    /// Constructors and CheckDatabase replace them together, and the other methods only read or
    /// edit them in place.
    /// </summary>
    public class HelperIssuerVisitor : IndexerCreator
    {
#region Declaration
        /// <summary>
        /// Header object of the config.
        /// </summary>
        public AnnotationWrapperSpec m_InstanceCreator = null;
        /// <summary>
        /// List of grouped objects.
        /// sub list is Producer class.
        /// </summary>
        public List<List<ProducerWorkerFilter>> annotationCreator = new List<List<ProducerWorkerFilter>>();

        /// <summary>
        /// Dic: key name => object
        /// </summary>
        private Dictionary<string, ProducerWorkerFilter> m_ServiceCreator = new Dictionary<string, ProducerWorkerFilter>();
        /// <summary>
        /// ANC Profile config number 
        /// </summary>
        public byte m_DefinitionCreator = 0;
        /// <summary>
        /// Only the constructor that takes an importer list and an optional dictionary assigns this
        /// list. Every other constructor leaves it null.
        /// </summary>
        public List<ConsumerImporter> _InterpreterCreator = null;
        /// <summary>
        /// object count
        /// </summary>
        private int accountCreator = 0;
        public int m_StatusCreator = 0;
        /// <summary>
        /// internal use only.
        /// </summary>
        public int _SingletonCreator = 0;
        /// <summary>
        /// Stays null unless DefineRegistry finds trailing patch data for a PRU327 or PRU281
        /// header, or OrderDatabase creates a holder for one of those kinds. Methods below treat
        /// null as no patch mode: they return early, throw, return zero or false, or drop keys they
        /// cannot route.
        /// </summary>
        private CustomerConnection _MerchantCreator = null;
#endregion
#region Constructor
        /// <summary>
        /// With this constructor the header stays null and the group list stays empty. ResetSchema
        /// then returns false and OrderDatabase throws until RunRegistry or CheckDatabase supplies
        /// a header.
        /// </summary>
        public HelperIssuerVisitor()
        {
            // Every constructor makes this call first, before any field of this instance is set.
            ReaderProduct.FlushInitializer();
            _InterpreterCreator = null;
        }
        /// <summary>
        /// Constructor from Object
        /// </summary>
        /// <param name="item">Object to convert to source code</param>
        /// <param name="pol">strings collection of all; maybe, null</param>
        public HelperIssuerVisitor(List<ConsumerImporter> item, Dictionary<string, string> pol = null)
        {
            ReaderProduct.FlushInitializer();
            _InterpreterCreator = null;
            // The same list is also passed to RemoveSchema on the next line, which reads it and
            // does not change it.
            _InterpreterCreator = item;
            // Groups are built from the importer records. Where pol holds the record name plus a
            // fixed suffix, that entry replaces the record's default value text.
            annotationCreator = HelperIssuerVisitor.RemoveSchema(item, pol);
            // This must run before the header is built: it sets m_DefinitionCreator from the first
            // entry of the first group, and that value is copied into broadcasterWrapper[1] a few
            // lines below.
            PrepareRegistry();
            // These four fixed bytes are packed into a uint by BitConverter, in the machine's byte
            // order, and stored as the header's utilsWrapper.
            byte[] temp = new byte[] { 80, 88, 68, 67 };
            m_InstanceCreator = new AnnotationWrapperSpec();
            m_InstanceCreator.utilsWrapper = BitConverter.ToUInt32(temp, 0);
            m_InstanceCreator.ReflectParser(1);
            m_InstanceCreator.m_ClientWrapper = 0;
            // The first two bytes of GlobalWorker._ResolverWorker are read as a ushort by
            // BitConverter.
            m_InstanceCreator.NewParser(BitConverter.ToUInt16(GlobalWorker._ResolverWorker, 0));
            m_InstanceCreator.broadcasterWrapper[0] = (byte)1;
            m_InstanceCreator.broadcasterWrapper[1] = this.m_DefinitionCreator;
            // The value written is three times the number of groups: for example, 10 groups give
            // 30.
            m_InstanceCreator.SetParser((ushort)(annotationCreator.Count * 3));
        }
        /// <summary>
        /// Constructor from table, file read bytes
        /// </summary>
        /// <param name="instance">null if is binary</param>
        /// <param name="connection">binary, length update</param>
        public HelperIssuerVisitor(List<ConsumerImporter> instance, byte[] connection)
        {
            ReaderProduct.FlushInitializer();
            _InterpreterCreator = null;
            // This parses the header and any trailing patch bytes and sets _MerchantCreator. It
            // must come first, because it also resets the holder to null.
            DefineRegistry(connection);
            annotationCreator = HelperIssuerVisitor.RemoveSchema(instance);
            // The header is parsed a second time from the start of the bytes, which replaces the
            // object DefineRegistry set. The patch holder built from the trailing bytes is kept.
            using (MemoryStream ms = new MemoryStream(connection))
            {
                BinaryReader br = new BinaryReader(ms);
                m_InstanceCreator = AnnotationWrapperSpec.ViewParser(br);
            }
            annotationCreator = StateCreatorInstance.CustomizeDic().LogoutDic(annotationCreator, connection);
            // The index is rebuilt only after the final group list is in place, so lookups see the
            // values read from the bytes.
            PrepareRegistry();
        }
        public HelperIssuerVisitor(byte[] spec)
        {
            ReaderProduct.FlushInitializer();
            _InterpreterCreator = null;
            // CheckDatabase builds the whole state from the bytes alone: header, patch holder,
            // groups and index.
            CheckDatabase(spec);
        }
#endregion
#region get set
        /// <summary>
        /// return false if no header found.
        /// </summary>
        public bool ResetSchema()
        {
            // With no header there is nothing to test. Otherwise the header string from
            // FlushParser decides the result through ReadCode.
            if (m_InstanceCreator == null) return false;
            return (ReaderProccesorRole.ReadCode(m_InstanceCreator.FlushParser()));
        }

        /// <param name="offset_def">ANC default value</param>
        public void ReflectSchema(byte offset_def)
        {
            // ChangeSchema returns null when the header has no class bytes, and in that case
            // nothing is updated.
            SingletonStubListener li = ChangeSchema();
            if (li == null) return;
            li.MapParser(offset_def);
            // The listener works on its own copy, so the edit is kept only when it is serialized
            // with ConcatParser(16, true) and written back into classWrapper. PopRegistry,
            // AssetSchema and OrderDatabase use the same write-back pattern.
            m_InstanceCreator.DisableParser().classWrapper = li.ConcatParser((int)16, true);
        }
        /// <summary>
        /// Return all object groups, including patch groups.
        /// </summary>
        public List<List<ProducerWorkerFilter>> LogoutSchema()
        {
            // Without a patch holder the live group list is returned rather than a copy, so
            // callers that change it change this instance.
            if (_MerchantCreator == null) return annotationCreator;
            // With a holder, a new list is built each call: the normal groups first, then the
            // groups IncludeAdapter returns.
            List<List<ProducerWorkerFilter>> nw = _MerchantCreator.IncludeAdapter();
            List<List<ProducerWorkerFilter>> ss = new List<List<ProducerWorkerFilter>>();
            ss.AddRange(annotationCreator);
            ss.AddRange(nw);
            // The object count is the entry count plus the patch groups, recomputed on each call.
            accountCreator = annotationCreator.Sum(g => g.Count) + nw.Count;
            // Example: two groups of 24 and 10 entries plus 3 patch groups set the object count to
            // 37 before this list is returned.
            return ss;
        }

        public CustomerConnection UpdateSchema()
        {
            // May return null. AssetSchema calls this on the instance being merged in to decide
            // how to merge patch data.
            return _MerchantCreator;
        }
        public ParamsConnectionDic QuerySchema(byte ressize)
        {
            SingletonStubListener li = ChangeSchema();
            // Returns null both when there is no header and when the header has no class bytes, so
            // callers cannot tell these cases apart.
            if (li == null) return null;
            return li.AssetParser(ressize);
        }
        public SingletonStubListener ChangeSchema()
        {
            // Each null or empty step returns null rather than throwing, so every caller can test
            // a single result.
            if (m_InstanceCreator == null) return null;
            if (m_InstanceCreator.DisableParser() == null) return null;
            if (m_InstanceCreator.DisableParser().classWrapper == null || m_InstanceCreator.DisableParser().classWrapper.Length == 0) return null;
            // A new listener is built over the current classWrapper on every call. Changes made to
            // it are lost unless they are written back through ConcatParser.
            return new SingletonStubListener(m_InstanceCreator.DisableParser().classWrapper, false);
        }

        #endregion
        #region Registry
        public bool FindRegistry()
        {
            // Without class bytes the flag counts as clear.
            SingletonStubListener classItem = ChangeSchema();
            if (classItem == null) return false;
            // Tag 201 holds the flag byte. A missing or empty tag is read as false.
            byte[] sheet = classItem.LoginParser(201);
            if (sheet == null || sheet.Length < 1) return false;
            // Only bit 0x02 of the first byte is tested: a value of 0x03 gives true, and 0x01
            // gives false.
            return (sheet[0] & 0x02) > 0;
        }
        public void PopRegistry(bool forceconfig)
        {
            SingletonStubListener li = ChangeSchema();
            // With no class bytes yet, the method starts from an empty listener, so the flag can
            // still be set.
            if (li == null) li = new SingletonStubListener();
            byte[] item = li.LoginParser(201);
            // A missing tag is replaced by one zero byte, so the bit operation below always has a
            // byte to work on.
            if (item == null || item.Length < 1) item = new byte[1];
            // True ORs in 0x02. False masks with 0xFD, which clears only that bit and keeps the
            // others: for example, 0x03 becomes 0x01.
            if (forceconfig) item[0] = (byte)(item[0] | 0x02);
            else
                item[0] = (byte)(item[0] & 0xFD);
            li.SearchParser(201, item);
            // At this point m_InstanceCreator and its DisableParser() object must both be
            // non-null, since the result is written into them.
            m_InstanceCreator.DisableParser().classWrapper = li.ConcatParser((int)16, true);
        }

        /// <summary>
        /// Configuration ANC profile
        /// </summary>
        public int ANCProfileID_Num
        {
            get
            {
                // ListSchema tries the exact name and then the name with a suffix, and throws if
                // neither is in the index.
                ProducerWorkerFilter ic = ListSchema(WeldaRex.Common.CallbackProduct.ConnectDatabase(161146));
                return ic.FillTokenizer();
            }
            set
            {
                // The int value is cast to uint, so a negative value keeps its bits: -1 is stored
                // as 0xFFFFFFFF.
                ProducerWorkerFilter ic = ListSchema(WeldaRex.Common.CallbackProduct.ConnectDatabase(161146));
                ic.exceptionCallback = (uint)value;
            }
        }
        /// <summary>
        /// in Server No patch mode, this Config() clear. then use SetupSchema(byte[]) to set it.
        /// </summary>
        public void SetSchema()
        {
            // This mode needs a patch holder. Without one the call throws instead of doing
            // nothing.
            if (_MerchantCreator == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161182));
            // This empties the list of server-number blocks that SetupSchema appends to.
            _MerchantCreator.m_MapperConnection.Clear();
        }
        /// <summary>
        /// Servernomode: param length is 1168!
        /// </summary>
        /// <param name="param"></param>
        public void SetupSchema(byte[] param)
        {
            if (_MerchantCreator == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161182));
            // Both null and a wrong length throw before the list is changed.
            if (param == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161196));
            // 0x490 is 1168, the only block length accepted.
            int size = 0x490;
            if (param.Length != size)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161220) + size.ToString());

            // Blocks are appended in call order, and the same block can be added more than once.
            // PublishSchema reads them back by that position.
            _MerchantCreator.m_MapperConnection.Add(param);
        }
        /// <summary>
        /// only in servernomode, return current setup server no num.
        /// </summary>
        /// <returns></returns>
        public int ForgotSchema()
        {
            // Returns the number of blocks added through SetupSchema since the last SetSchema.
            if (_MerchantCreator == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161182));
            return _MerchantCreator.m_MapperConnection.Count;
        }
        /// <summary>
        /// only in servernomode, return Setuped server no bytes[]
        /// </summary>
        /// <param name="minparam"></param>
        /// <returns></returns>
        public byte[] PublishSchema(int minparam)
        {
            if (_MerchantCreator == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161182));
            // An index outside 0 to count minus 1 makes the List indexer throw
            // ArgumentOutOfRangeException.
            return _MerchantCreator.m_MapperConnection[minparam];
        }


        #region state setup
        public void CancelSchema(ImporterServerModel[] i)
        {
            // The header kind is read before branching. The text path below runs first, whatever
            // that kind is.
            SessionEndReasons codeb = CountSchema();
            // When the first element carries text, that text is split into lines and handled by
            // StartSchema as key-and-value lines. The other elements are then ignored.
            if (i != null && i.Length != 0 && i[0] != null && i[0].m_ReaderExporter != null)
            {
                string[] spstr = i[0].m_ReaderExporter.Split(new char[] { '\n' });
                StartSchema(spstr);
                return;
            }
            // For a PRU327 header, i must be non-null with at least as many elements as
            // CustomerConnection.m_ParserCreator, and _MerchantCreator must exist. Elements where
            // i[k], FF or FB is null are skipped.
            if (codeb == SessionEndReasons.PRU327)
            {
                for (int k = 0; k < CustomerConnection.m_ParserCreator.Length; k++)
                {//SN patch bytes
                    if (i[k] == null) continue;
                    if (i[k].FF == null) continue;
                    if (i[k].FB == null) continue;
                    // The FF strings come first and the FB strings follow, in one array that
                    // VisitAdapter stores under the name at the same index in m_ParserCreator.
                    List<string> asset = new List<string>();
                    asset.AddRange(i[k].FF.MapParameter());
                    asset.AddRange(i[k].FB.MapParameter());
                    MockProccesorRole sel = new MockProccesorRole();
                    sel.dispatcherIssuer = true;
                    sel.facadeIssuer = asset.ToArray();
                    _MerchantCreator.VisitAdapter(CustomerConnection.m_ParserCreator[k], sel);
                }
                return;
            }
            // In every other case, PatchParameter collects name-to-value pairs into cm. The names
            // come from HelperIndexer.strategyIndexer and _TemplateIndexer at the element's index.
            Dictionary<string, int> cm = new Dictionary<string, int>();
            for (int k = 0; k < i.Length; k++)
            {
                if (i[k] == null) continue;
                if (i[k].FF == null) continue;
                if (i[k].FB == null) continue;
                i[k].FF.PatchParameter(cm, HelperIndexer.strategyIndexer[k]);
                i[k].FB.PatchParameter(cm, HelperIndexer._TemplateIndexer[k]);
            }
            // The number of collected pairs is written to the console before any value is applied.
            Console.WriteLine(WeldaRex.Common.CallbackProduct.ConnectDatabase(161250) + cm.Count.ToString());
            foreach (KeyValuePair<string, int> pair in cm)
            {
                // ListSchema throws on an unknown name. Pairs applied before that name keep their
                // new values, and the rest are not applied.
                ProducerWorkerFilter ic = ListSchema(pair.Key);
                ic.exceptionCallback = (uint)pair.Value;
            }
        }

        private ProducerWorkerFilter ListSchema(string first)
        {
            // The exact name wins. Only when it is missing is the name with a fixed suffix tried,
            // the same fallback InstantiateSchema uses in its boolean mode.
            if (m_ServiceCreator.ContainsKey(first))
            {
                return m_ServiceCreator[first];
            }
            first += WeldaRex.Common.CallbackProduct.ConnectDatabase(47902);
            if (m_ServiceCreator.ContainsKey(first))
            {
                return m_ServiceCreator[first];
            }
            // The exception message contains the name with the suffix added, because first has
            // already been changed on the line above.
            throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161284) + first + WeldaRex.Common.CallbackProduct.ConnectDatabase(2734));
        }

        /// <summary>
        /// Return Registry involves of state bytes[]
        /// </summary>
        public Dictionary<string, FactoryConfigurationID> RateSchema()
        {
            // Without a patch holder an empty dictionary is returned, and nothing is checked.
            Dictionary<string, FactoryConfigurationID> tcc = new Dictionary<string, FactoryConfigurationID>();
            if (_MerchantCreator == null) return tcc;
            SessionEndReasons ct = ReaderProccesorRole.LogoutCode(m_InstanceCreator.FlushParser());
            // Any header kind other than PRU327 throws here.
            if (ct != SessionEndReasons.PRU327) throw new Exception(CallbackProduct.ConnectDatabase(161296));
            for (int k = 0; k < CustomerConnection.m_ParserCreator.Length; k++)
            {
                MockProccesorRole se = _MerchantCreator.DeleteAdapter(CustomerConnection.m_ParserCreator[k]);
                if (se.facadeIssuer == null) continue;
                // Each name's string count and the text from CountCreator are logged before the
                // length check.
                ContextMessage.PostConnection().log(k.ToString() + CallbackProduct.ConnectDatabase(161326) + se.facadeIssuer.Length.ToString());
                ContextMessage.PostConnection().log(k.ToString() + CallbackProduct.ConnectDatabase(161408) + ListenerStubListener.CountCreator(se.facadeIssuer.ToList<string>()));
                // Only a block of exactly 73 strings is used. It is split into its first 44
                // strings (indexes 0 to 43) and the remaining 29 (indexes 44 to 72), and blocks of
                // any other length add nothing.
                if (se.facadeIssuer.Length == 73)
                {
                    MockProccesorRole sta = new MockProccesorRole();
                    sta.dispatcherIssuer = true;
                    sta.facadeIssuer = new string[44];
                    MockProccesorRole fun = new MockProccesorRole();
                    fun.dispatcherIssuer = true;
                    fun.facadeIssuer = new string[29];
                    Array.Copy(se.facadeIssuer, sta.facadeIssuer, sta.facadeIssuer.Length);
                    Array.Copy(se.facadeIssuer, sta.facadeIssuer.Length, fun.facadeIssuer, 0, fun.facadeIssuer.Length);
                    ContextMessage.PostConnection().log(k.ToString() + CallbackProduct.ConnectDatabase(161492) + sta.InstantiatePolicy().ToString());
                    ContextMessage.PostConnection().log(k.ToString() + CallbackProduct.ConnectDatabase(161548) + fun.InstantiatePolicy().ToString());
                    // A half is added only when InstantiatePolicy returns more than zero, under
                    // the strategyIndexer name for the first half or the _TemplateIndexer name for
                    // the second.
                    if (sta.InstantiatePolicy() > 0)
                        tcc[HelperIndexer.strategyIndexer[k]] =
                            new FactoryConfigurationID(sta, TestsInterceptorSerializer.FF, ct);
                    if (fun.InstantiatePolicy() > 0)
                        tcc[HelperIndexer._TemplateIndexer[k]] =
                            new FactoryConfigurationID(fun, TestsInterceptorSerializer.FB, ct);
                }
            }
            // A second pass over CustomerConnection.messageCreator adds blocks under taskIndexer
            // names with the Music kind. A null block or one whose InstantiatePolicy is zero is
            // skipped.
            for (int n = 0; n < CustomerConnection.messageCreator.Length; n++)
            {
                MockProccesorRole music = _MerchantCreator.DeleteAdapter(CustomerConnection.messageCreator[n]);
                if (music == null) continue;
                if (music.InstantiatePolicy() == 0) continue;
                tcc[HelperIndexer.taskIndexer[n]] =
                    new FactoryConfigurationID(music, TestsInterceptorSerializer.Music, ct);
            }
            return tcc;
        }
        /// <summary>
        ///  Return state bytes
        /// </summary>
        public Dictionary<string, FactoryConfigurationID> CompareSchema()
        {
            // When ReflectCode accepts the header string, the result comes from the patch holder
            // through RateSchema and not from the groups.
            if (ReaderProccesorRole.ReflectCode(m_InstanceCreator.FlushParser()))
            {
                #region latest sn patch mode
                return RateSchema();
                #endregion
            }
            Dictionary<string, FactoryConfigurationID> tcc = new Dictionary<string, FactoryConfigurationID>();
            #region ANC
            // The array position n also picks the result key, strategyIndexer[n] or
            // _TemplateIndexer[n], so this order must match those arrays.
            StateCreatorInstance.RegStubListener[] ancc = { StateCreatorInstance.RegStubListener.ANC_0
            , StateCreatorInstance.RegStubListener.ANC_1 , StateCreatorInstance.RegStubListener.ANC_2
            , StateCreatorInstance.RegStubListener.ANC_3 };
            for (int n = 0; n < ancc.Length; n++)
            {
                // VerifySchema returns null unless there are exactly 54 or 108 entries of the
                // kind. Only the two-block result for 108 entries adds anything here; a 54-entry
                // result is ignored.
                MockProccesorRole[] se = VerifySchema(ancc[n]);
                if (se == null) continue;
                if (se.Length == 2)
                {
                    if (se[0].InstantiatePolicy() > 0)
                        tcc[HelperIndexer.strategyIndexer[n]] = new FactoryConfigurationID(se[0], TestsInterceptorSerializer.FF, StateCreatorInstance.CustomizeDic().ICType);
                    if (se[1].InstantiatePolicy() > 0)
                        tcc[HelperIndexer._TemplateIndexer[n]] = new FactoryConfigurationID(se[1], TestsInterceptorSerializer.FB, StateCreatorInstance.CustomizeDic().ICType);
                }
            }
            #endregion

            //addtional ANC state
            StateCreatorInstance.RegStubListener[] addc = { StateCreatorInstance.RegStubListener.ANCEq44K
            , StateCreatorInstance.RegStubListener.ANCEq48K
            , StateCreatorInstance.RegStubListener.ANCEq88K
            , StateCreatorInstance.RegStubListener.ANCEq96K };
            // These kinds use only a single 54-entry block, stored under _ProxyIndexer[n]. A
            // 108-entry result adds nothing.
            for (int n = 0; n < addc.Length; n++)
            {
                MockProccesorRole[] se = VerifySchema(addc[n]);
                if (se == null) continue;
                if (se.Length == 1 && se[0].InstantiatePolicy() > 0)
                {
                    tcc[HelperIndexer._ProxyIndexer[n]] = new FactoryConfigurationID(se[0], TestsInterceptorSerializer.Music, StateCreatorInstance.CustomizeDic().ICType);
                }
            }

            //for HT only
            StateCreatorInstance.RegStubListener[] moreFC = { StateCreatorInstance.RegStubListener.HTEq };
            bool htfc = QuerySchema(0xC1) != null;
            foreach (StateCreatorInstance.RegStubListener tp in moreFC)
            {
                // HTEq also needs a single 54-entry block with a positive InstantiatePolicy, and
                // it is stored under the one key m_TokenizerIndexer.
                MockProccesorRole[] se = VerifySchema(tp);
                if (se == null) continue;
                if (se.Length == 1 && se[0].InstantiatePolicy() > 0)
                    tcc[HelperIndexer.m_TokenizerIndexer] = new FactoryConfigurationID(se[0], TestsInterceptorSerializer.HT, StateCreatorInstance.CustomizeDic().ICType);
            }
            return tcc;
        }

#endregion
#endregion

#region CheckAdapter
        /// <summary>
        /// Return key num
        /// Servernomode: The same declare will show more number.
        /// </summary>
        public Dictionary<StateCreatorInstance.RegStubListener, int> InsertSchema()
        {
            // Counts the entries of each kind across all normal groups. Patch groups from
            // _MerchantCreator are not included: for example, 108 entries of kind ANC_0 give 108
            // for ANC_0.
            Dictionary<StateCreatorInstance.RegStubListener, int> ss = new Dictionary<StateCreatorInstance.RegStubListener, int>();
            foreach (List<ProducerWorkerFilter> der in annotationCreator)
            {
                foreach (ProducerWorkerFilter it in der)
                {
                    if (ss.ContainsKey(it.repositoryCallback))
                    {
                        ss[it.repositoryCallback] = ss[it.repositoryCallback] + 1;
                    }
                    else
                    {
                        ss[it.repositoryCallback] = 1;
                    }
                }
            }
            return ss;
        }
        /// <summary>
        /// Return result avg value
        /// </summary>
        /// <param name="res"></param>
        public double PostSchema(StateCreatorInstance.RegStubListener res)
        {
            // The four ANC kinds read a mode number from a stored key. The header test below
            // chooses which key is read and how many modes exist.
            if (res == StateCreatorInstance.RegStubListener.ANC_0 || res == StateCreatorInstance.RegStubListener.ANC_1
                || res == StateCreatorInstance.RegStubListener.ANC_2 || res == StateCreatorInstance.RegStubListener.ANC_3)
            {
                // When ReadCode accepts the header string, modes 0, 1 and 2 are recognized.
                // Otherwise a different key is read, and only modes 0 and 1 are recognized.
                if (ReaderProccesorRole.ReadCode(this.SelectSchema()))
                {//exist head, sn patch mode
                    try
                    {
                        // MapSchema throws on an unknown key, and Convert.ToInt32 throws on text
                        // that is not a number. Either exception is printed to the console, and
                        // the method falls through to the default at the end.
                        int ha = Convert.ToInt32(this.MapSchema(WeldaRex.Common.CallbackProduct.ConnectDatabase(161604)));
                        if (ha == 0)//average
                        {
                            return CandidateWrapperSpec.tokenIssuer;
                        }
                        else if (ha == 1)//first key
                        {
                            return CandidateWrapperSpec.regIssuer;
                        }
                        else if (ha == 2)//last key
                        {
                            return CandidateWrapperSpec.m_MappingIssuer;
                        }
                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
                else
                {
                    try
                    {
                        // A mode such as 3, which matches no branch, also ends at the default
                        // FillDic result.
                        int ha = Convert.ToInt32(this.MapSchema(WeldaRex.Common.CallbackProduct.ConnectDatabase(161634)));
                        if (ha == 0)//average
                        {
                            return CandidateWrapperSpec.tokenIssuer;
                        }
                        else if (ha == 1)//last key
                        {
                            return CandidateWrapperSpec.m_ValIssuer;
                        }
                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
            }
            else if (res == StateCreatorInstance.RegStubListener.HTEq)
            {
                try
                {
                    // HTEq has its own key, with mode 0 and mode 1. Other values and errors fall
                    // through to the same default.
                    int ha = Convert.ToInt32(this.MapSchema(WeldaRex.Common.CallbackProduct.ConnectDatabase(161676)));
                    if (ha == 0)//average
                    {
                        return CandidateWrapperSpec._StructIssuer;
                    }
                    else if (ha == 1)//first key
                    {
                        return CandidateWrapperSpec.customerIssuer;
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
            // Kinds that are neither ANC nor HTEq, and every unmatched mode, get the value FillDic
            // gives for the kind.
            return StateCreatorInstance.FillDic(res);
        }
        /// <summary>
        /// return {x,x} when 108 objects found, {x} when 54 objects found, else null.
        /// </summary>
        /// <param name="config">database-defined config ANC_0-3 | ANCEq44K-ANCEq96K | HTEq</param>
        public MockProccesorRole[] VerifySchema(StateCreatorInstance.RegStubListener config)
        {
            // Entries of the requested kind are collected in group order, and that order decides
            // which 54 values go into each block.
            List<ProducerWorkerFilter> dc = new List<ProducerWorkerFilter>();
            foreach (List<ProducerWorkerFilter> der in annotationCreator)
            {
                foreach (ProducerWorkerFilter it in der)
                {
                    if (it.repositoryCallback == config)
                    {
                        dc.Add(it);
                    }
                }
            }
            // The header test and the ANC test together decide whether positions 1 and 2 of each
            // block are rewritten below.
            bool nsnpatch = this.ResetSchema();
            bool hth = (config == StateCreatorInstance.RegStubListener.ANC_0 || config == StateCreatorInstance.RegStubListener.ANC_1
                || config == StateCreatorInstance.RegStubListener.ANC_2 || config == StateCreatorInstance.RegStubListener.ANC_3);
            // Any count other than 54 or 108 returns null, including counts such as 53 or 55.
            if (dc.Count == 54
                || dc.Count == 108)
            {
                MockProccesorRole omu = new MockProccesorRole();
                MockProccesorRole kou = null;
                omu.facadeIssuer = new string[54];
                for (int k = 0; k < omu.facadeIssuer.Length; k++)
                {
                    ProducerWorkerFilter new_clip = dc[k];
                    // The first 54 entries of the kind become the first block, as decimal text of
                    // their FillTokenizer values.
                    omu.facadeIssuer[k] = new_clip.FillTokenizer().ToString();
                }
                if (nsnpatch && hth)
                {
                    // When the header passes ResetSchema and the kind is ANC, entries 1 and 2 are
                    // packed by ComputeSchema into position 1, and position 2 is set to 0.
                    uint rescnt = HelperIssuerVisitor.ComputeSchema(dc[1].exceptionCallback, dc[2].exceptionCallback);
                    uint pps = 0;
                    // The packed value is cast to int before ToString, so a value with the top bit
                    // set prints as negative: 0xE5345678 becomes "-449554824".
                    omu.facadeIssuer[1] = ((int)rescnt).ToString();
                    omu.facadeIssuer[2] = pps.ToString();
                }
                // With 108 entries, the second block takes entries 54 to 107, and its packing uses
                // entries 55 and 56, the same offsets as in the first block.
                if (dc.Count == 108)
                {
                    kou = new MockProccesorRole();
                    kou.facadeIssuer = new string[54];
                    for (int k = 0; k < kou.facadeIssuer.Length; k++)
                    {
                        ProducerWorkerFilter new_clip = dc[k + 54];
                        kou.facadeIssuer[k] = new_clip.FillTokenizer().ToString();
                    }
                    if (nsnpatch && hth)
                    {
                        uint rescnt = HelperIssuerVisitor.ComputeSchema(dc[55].exceptionCallback, dc[56].exceptionCallback);
                        uint pps = 0;
                        kou.facadeIssuer[1] = ((int)rescnt).ToString();
                        kou.facadeIssuer[2] = pps.ToString();
                    }
                }
                // The result has two elements for 108 entries and one element for 54, which is how
                // callers tell the two layouts apart.
                if (kou != null)
                    return new MockProccesorRole[2] { omu, kou };
                return new MockProccesorRole[1] { omu };

            }
            return null;
        }
#endregion
        /// <summary>
        /// low 24 bits of setuphigh, low 6 bits of col_count moved to bit 24.
        /// </summary>
        /// <param name="setuphigh">[1] base count expression</param>
        /// <param name="col_count">[2] moved 24 bits left.</param>
        /// <returns>[new rescnt]</returns>
        public static uint ComputeSchema(uint setuphigh, uint col_count)
        {
            // Bits 0 to 23 are kept from setuphigh. The low 6 bits of col_count go into bits 24 to
            // 29, and bit 5 of that field is copied into bits 30 and 31.
            uint sethigh = setuphigh & 0x00FFFFFF;
            uint low = col_count & 0x3F;
            sethigh |= (low << 24);
            if ((low & 0x20) != 0)
            {
                // Example: setuphigh 0x12345678 and col_count 0x25 give 0x00345678, then
                // 0x25345678, and because 0x25 has bit 0x20 set, the result is 0xE5345678.
                sethigh |= 3221225472;//0xC0000000;
            }
            return sethigh;
        }
        /// <param name="task">key name</param>
        public string MapSchema(string task)
        {
            // An exact key returns its value as decimal text.
            if (m_ServiceCreator.ContainsKey(task))
            {
                return m_ServiceCreator[task].FillTokenizer().ToString();
            }
            else if (task.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161704)) ||
                task.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161742)))
            {
                // For the two listed names, the keys name0 to name16 are read. Missing ones are
                // skipped, and the values found are passed to CountCreator in index order.
                List<string> intd = new List<string>();
                for (int n = 0; n < 17; n++)
                {
                    string bush = task + n.ToString();
                    if (m_ServiceCreator.ContainsKey(bush))
                    {
                        intd.Add(m_ServiceCreator[bush].FillTokenizer().ToString());
                    }
                }
                return WeldaRex.Listeners.ListenerStubListener.CountCreator(intd);
            }



            // Any other key that is not in the index throws, with the key added to the message.
            throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161780) + task);
        }
        public bool PatchSchema(string asset)
        {
            // These prefixes and names count as known even when none of their numbered entries
            // exist. This is the same test InstantiateSchema uses to choose its list mode.
            if (asset.StartsWith(WeldaRex.Common.CallbackProduct.ConnectDatabase(161704)) ||
                asset.StartsWith(WeldaRex.Common.CallbackProduct.ConnectDatabase(161742)) ||
                asset.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161832)) ||
                asset.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161864))) return true;
            return m_ServiceCreator.ContainsKey(asset);
        }
        /// <summary>
        /// Merge from Param @ dif, return count.
        /// </summary>
        public int AssetSchema(HelperIssuerVisitor param)
        {
            // Counts entries whose values changed, plus any count the patch holder reports for
            // patch data.
            int o = 0;
            // Both headers need a DisableParser object: m_InstanceCreator must be non-null on both
            // instances for this test to run.
            if (m_InstanceCreator.DisableParser() != null && param.m_InstanceCreator.DisableParser() != null)
            {
                SingletonStubListener ss = new SingletonStubListener(m_InstanceCreator.DisableParser().classWrapper, false);
                SingletonStubListener sx = new SingletonStubListener(param.m_InstanceCreator.DisableParser().classWrapper, false);

                // A non-zero value from VerifyParser on this header is copied into the other
                // header's class data, but only when ResetSchema accepts this header.
                uint V_this = ss.VerifyParser();
                if (V_this > 0 && ResetSchema())
                {
                    sx.PostParser(V_this);
                }
                // This header's class bytes are replaced by the other instance's class data,
                // including any value copied in above.
                m_InstanceCreator.DisableParser().classWrapper = sx.ConcatParser((int)16, true);
            }
            foreach (KeyValuePair<string, ProducerWorkerFilter> kk in param.m_ServiceCreator)
            {
                // The version entry is never copied across.
                if (kk.Key.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(77776))) continue;//version key will not merged.
                // A key missing from this index is passed as text to the patch holder when there
                // is one, and is dropped when there is not. Neither case adds to the count.
                if (!m_ServiceCreator.ContainsKey(kk.Key))
                {//if not exist
                    if (_MerchantCreator != null)
                    {
                        _MerchantCreator.CloneAdapter(kk.Key, kk.Value.exceptionCallback.ToString());
                        continue;
                    }
                    continue;
                }
                // Equal values are skipped. Only real changes count: for example, 3 differing keys
                // add 3.
                if (m_ServiceCreator[kk.Key].exceptionCallback == kk.Value.exceptionCallback) continue;
                m_ServiceCreator[kk.Key].exceptionCallback = kk.Value.exceptionCallback;
                o++;
            }
            // If the other instance has a patch holder, MoveAdapter merges it. If not, pending
            // entries in this holder's _ProccesorCreator are committed through CollectAdapter.
            if (_MerchantCreator != null)
            {
                if (param.UpdateSchema() != null)
                {
                    o += _MerchantCreator.MoveAdapter(param.UpdateSchema());
                }
                else if (_MerchantCreator._ProccesorCreator.Count > 0)
                {
                    o += _MerchantCreator.CollectAdapter();
                }
            }
            return o;
        }
#region ServerNo

        public bool LoginSchema(string v, MockProccesorRole selection)
        {
            // Routing a selection needs a patch holder, so without one the call throws.
            if (_MerchantCreator == null)
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161896));
            return _MerchantCreator.VisitAdapter(v, selection);
        }

        private int SearchSchema(string[] param)
        {
            // Without a patch holder the lines are ignored and zero is returned.
            if (_MerchantCreator == null) return 0;
            foreach (string line in param)
            {
                if (line.Trim().Length == 0) continue;
                // A line is used only if one comma splits it into exactly two parts. A line such
                // as "a,1,2" is skipped.
                string[] parts = line.Split(new char[] { ',' });
                if (parts.Length != 2) continue;
                string key = parts[0].Trim();
                string value = parts[1].Trim();
                // If the value ends with a fixed marker, that final character is removed before it
                // is used.
                if (value.EndsWith(CallbackProduct.ConnectDatabase(42116))) value = value.Substring(0, value.Length - 1);
                // The database key is not stored. ConcatSchema checks it against the current
                // ICType and throws on a mismatch, which stops the remaining lines.
                if (key.Equals(HelperIndexer.m_DatabaseIndexer))
                {
                    ConcatSchema(value);
                }
                else
                    _MerchantCreator.CloneAdapter(key, value);
            }
            // The count comes from CollectAdapter after every line has been handed to the holder,
            // not from the number of lines read.
            return _MerchantCreator.CollectAdapter();
        }

        private void ConcatSchema(string value)
        {
            // A value equal to the current ICType text returns quietly. Any other value always
            // throws.
            if (StateCreatorInstance.CustomizeDic().ICType.ToString().Equals(value)) return;
            // Both values go through LoginStrategy, so the message shows the current type and the
            // wanted type in the same form.
            string current = CandidateWrapperSpec.LoginStrategy(StateCreatorInstance.CustomizeDic().ICType.ToString());
            string wanted = CandidateWrapperSpec.LoginStrategy(value);
            string msg = CallbackProduct.ConnectDatabase(161930);
            msg = msg + CallbackProduct.ConnectDatabase(161976) + current + CallbackProduct.ConnectDatabase(14800);
            msg = msg + CallbackProduct.ConnectDatabase(161994) + wanted + CallbackProduct.ConnectDatabase(14800);
            throw new Exception(msg);
        }

        public int StartSchema(string[] spec)
        {
            // When ReflectCode accepts the header string, every line goes to the patch holder
            // through SearchSchema, and nothing is written to the groups.
            if (ReaderProccesorRole.ReflectCode(m_InstanceCreator.FlushParser()))
            {
                return SearchSchema(spec);
            }
            int count = 0;
            foreach (string line in spec)
            {
                if (line.Trim().Length == 0) continue;
                string[] parts = line.Split(new char[] { ',' });
                // The same two-part rule as in SearchSchema applies. A value containing commas
                // never reaches InstantiateSchema from here.
                if (parts.Length != 2) continue;
                string key = parts[0].Trim();
                string value = parts[1].Trim();
                if (value.EndsWith(CallbackProduct.ConnectDatabase(42116))) value = value.Substring(0, value.Length - 1);
                if (key.Equals(HelperIndexer.m_DatabaseIndexer))
                {
                    ConcatSchema(value);
                }
                else
                {
                    try
                    {
                        // A line accepted by InstantiateSchema adds one to the count even when the
                        // value did not change.
                        InstantiateSchema(key, value);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        // Without a patch holder, a rejected line throws with its key, its value
                        // and the original message. Lines before it stay applied.
                        if (_MerchantCreator == null)
                            throw new Exception(CallbackProduct.ConnectDatabase(162018) + key + CallbackProduct.ConnectDatabase(162080) + value + Environment.NewLine + ex.Message);
                        // With a holder, a rejected line is passed on as text instead of failing.
                        _MerchantCreator.CloneAdapter(key, value);
                    }
                }
            }
            if (_MerchantCreator != null)
            {
                // Lines the holder accepts are added to the total, so the count can be higher than
                // the number of lines written to the groups.
                count += _MerchantCreator.CollectAdapter();
            }
            return count;
        }

        public void CheckSchema(string ident, string attr)
        {
            // Does nothing without a patch holder. Unlike LoginSchema, it does not throw.
            if (_MerchantCreator == null) return;
            _MerchantCreator.CloneAdapter(ident, attr);
        }

        public bool OrderSchema(string i, string reg)
        {
            // Returns false both when there is no holder and when ManageAdapter rejects the pair.
            if (_MerchantCreator != null && _MerchantCreator.ManageAdapter(i, reg))
            {
                return true;
            }
            return false;
        }

#endregion
        /// <summary>
        /// set config values by stringkey + value.
        /// throws an exception if the key does not match.
        /// </summary>
        /// <param name="first">client stringview</param>
        /// <param name="pred">typer cast to tableview</param>
        public bool InstantiateSchema(string first, string pred)
        {
            // The return value reports whether a stored value changed.
            bool kl = false;
            // These names take a comma-separated list in pred. Element n goes to key name plus n,
            // or failing that to name, a fixed separator and n.
            if (first.StartsWith(WeldaRex.Common.CallbackProduct.ConnectDatabase(161704)) ||
                first.StartsWith(WeldaRex.Common.CallbackProduct.ConnectDatabase(161742)) ||
                first.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161832)) ||
                first.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(161864)))
            {//maxmin mode
                string[] values = pred.Split(new char[] { ',' });
                for (int n = 0; n < values.Length; n++)
                {
                    string bush = first + n.ToString();
                    string burst = first + CallbackProduct.ConnectDatabase(40688) + n.ToString();
                    if (m_ServiceCreator.ContainsKey(bush))
                    {
                        // Each element is parsed as a signed int and stored with the same bits as
                        // a uint: -1 becomes 0xFFFFFFFF. Text that is not a number makes Convert
                        // throw.
                        int val = Convert.ToInt32(values[n]);
                        // kl is overwritten on every element, so in this mode the result reflects
                        // only whether the last element changed.
                        kl = m_ServiceCreator[bush].exceptionCallback !=
                            BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                        m_ServiceCreator[bush].exceptionCallback = BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                        continue;
                    }
                    else if (m_ServiceCreator.ContainsKey(burst))
                    {
                        int val = Convert.ToInt32(values[n]);
                        kl = m_ServiceCreator[burst].exceptionCallback !=
                            BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                        m_ServiceCreator[burst].exceptionCallback = BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
                        continue;
                    }
                    // The first index with no matching key throws. Elements before it have already
                    // been written.
                    throw new Exception(CallbackProduct.ConnectDatabase(162100) + first);
                }
                return kl;
            }
            //boolean mode
            if (!m_ServiceCreator.ContainsKey(first))
            {
                // The same suffix fallback as ListSchema: the exact key first, then the key with
                // the suffix, and a throw if neither exists.
                if (m_ServiceCreator.ContainsKey(first + CallbackProduct.ConnectDatabase(47902)))
                {
                    first = first + CallbackProduct.ConnectDatabase(47902);
                }
                else
                {
                    throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(161780) + first);
                }
            }
            try
            {
                // PushServer converts pred to an int, and the comparison is made on the stored
                // value cast to int.
                kl = (int)m_ServiceCreator[first].exceptionCallback != ListenerStubListener.PushServer(pred);
                m_ServiceCreator[first].exceptionCallback = (uint)ListenerStubListener.PushServer(pred);
                return kl;
            }
            catch (Exception smc)
            {
                throw smc;
            }
        }
#region NewNote
        /// <summary>
        /// Return a list of general nol data.
        /// </summary>
        public static List<List<ProducerWorkerFilter>> RemoveSchema(List<ConsumerImporter> i, Dictionary<string, string> result = null)
        {
            // Entries are built from importer records in order. Each entry is placed into a group
            // that is closed when PrepareEvent signals a break, or when DefineEvent reports 24.
            List<List<ProducerWorkerFilter>> uiss = new List<List<ProducerWorkerFilter>>();
            List<ProducerWorkerFilter> unity = new List<ProducerWorkerFilter>();
            byte byteuid = 0;//version number
            foreach (ConsumerImporter omnis in i)
            {
                // Records with an empty type name are skipped and create no entry.
                if (omnis.m_ExceptionImporter.Length == 0) continue;
                ProducerWorkerFilter gk = new ProducerWorkerFilter();
                gk._ParamsCallback = omnis.m_ExceptionImporter;
                gk._AuthenticationCallback = omnis.recordImporter;
                gk.m_FactoryCallback = Convert.ToInt32(omnis._InstanceImporter);
                // The kind is derived from the entry name, so renamed entries can change kind.
                gk.repositoryCallback = StateCreatorInstance.CalcDic(gk._AuthenticationCallback);
                string expvalue = omnis.m_ObjectImporter;
                if (result != null)//apply UI value
                {
                    // Overrides are found by the record name plus a fixed suffix. Without a match,
                    // the record's own value text is used.
                    string xxx = omnis.recordImporter + CallbackProduct.ConnectDatabase(162144);
                    if (result.ContainsKey(xxx))
                    {
                        expvalue = result[xxx];
                    }
                }
                // A null value is replaced by a fixed default text, so the parsing below always
                // has a string.
                if (expvalue == null) expvalue = CallbackProduct.ConnectDatabase(27978);

                // If the new entry must start a new group, the current non-empty group is closed
                // first.
                if (unity.Count > 0
                    && StateCreatorInstance.PrepareEvent(unity, gk))
                {
                    uiss.Add(unity);
                    unity = new List<ProducerWorkerFilter>();
                }
                // These types with a count above 1 are expanded: no entry for the record itself is
                // added, only count copies named name, separator, index. A type matching 82074
                // with a count of 1 or less goes to single-value mode instead.
                if ((gk._ParamsCallback.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(82074)) ||
                    gk._ParamsCallback.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(162154)))
                    && gk.m_FactoryCallback > 1)
                {//mode 1: multiple values
                    string[] kindlow = expvalue.Split(new char[] { ',' });
                    for (int kk = 0; kk < gk.m_FactoryCallback; kk++)
                    {
                        ProducerWorkerFilter newobj = gk.CalcTokenizer();
                        newobj._AuthenticationCallback = gk._AuthenticationCallback + CallbackProduct.ConnectDatabase(40688) + kk.ToString();
                        newobj.m_FactoryCallback = 1;
                        newobj.repositoryCallback = StateCreatorInstance.CalcDic(newobj._AuthenticationCallback);
                        unity.Add(newobj);
                        // Each copy is put into a group of its own, and the group is closed at
                        // once. Its value is set after it is added, which still works because the
                        // list holds the same object.
                        uiss.Add(unity);
                        unity = new List<ProducerWorkerFilter>();
                        // When there are fewer comma values than the count, the extra copies keep
                        // the value CalcTokenizer gave them.
                        if (kk >= kindlow.Length)
                        {
                            //out of bounds, skip value transfer.
                        }
                        else if (kindlow[kk].Equals(CallbackProduct.ConnectDatabase(81926)))
                        {//empty value
                            // The empty-value marker stores -118 as unsigned bits, which is
                            // 0xFFFFFF8A.
                            newobj.exceptionCallback = BitConverter.ToUInt32(BitConverter.GetBytes(-118), 0);
                        }
                        else if (kindlow[kk].StartsWith(CallbackProduct.ConnectDatabase(4130)))
                        {//negative value
                            // Values with this prefix are parsed as signed int and stored with the
                            // same bits: "-2" becomes 0xFFFFFFFE.
                            int kts = Convert.ToInt32(kindlow[kk]);
                            newobj.exceptionCallback = BitConverter.ToUInt32(BitConverter.GetBytes(kts), 0);
                        }
                        else
                        {
                            newobj.exceptionCallback = Convert.ToUInt32(kindlow[kk]);
                        }
                    }
                }
                else if (gk._ParamsCallback.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(71208))
                    || gk._ParamsCallback.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(82074)))
                {//mode 2: single value
                    // The entry is added to the current group before its value is parsed, so a
                    // parse failure throws after the group already holds it.
                    unity.Add(gk);
                    try
                    {
                        if (expvalue.ToLower().StartsWith(CallbackProduct.ConnectDatabase(5644)))
                        {//hex value
                            // The first two characters are dropped, and the rest is parsed as base
                            // 16: a remainder of "1F" gives 31.
                            gk.exceptionCallback = Convert.ToUInt32(expvalue.Substring(2), 16);
                        }
                        else if (expvalue.StartsWith(CallbackProduct.ConnectDatabase(4130)))
                        {//negative value
                            int kts = Convert.ToInt32(expvalue);
                            gk.exceptionCallback = BitConverter.ToUInt32(BitConverter.GetBytes(kts), 0);
                        }
                        else
                        {
                            gk.exceptionCallback = Convert.ToUInt32(expvalue);
                        }
                    }
                    catch (Exception ics)
                    {
                        // The parse error is logged, then thrown again with the entry name and
                        // value added to the message.
                        ContextMessage.PostConnection().PatchConnection(ics);
                        throw new Exception(ics.Message + CallbackProduct.ConnectDatabase(14800) + gk._AuthenticationCallback + CallbackProduct.ConnectDatabase(162164) + expvalue);
                    }
                    if (gk._AuthenticationCallback.Equals(CallbackProduct.ConnectDatabase(77776)))
                    {//读取nolversion
                        // Convert.ToByte throws OverflowException if the version value is above
                        // 255.
                        byteuid = Convert.ToByte(gk.exceptionCallback);
                    }
                }
                else
                {
                    // A type that matches neither mode throws and stops the whole build.
                    throw new Exception(CallbackProduct.ConnectDatabase(162192) + gk._ParamsCallback + CallbackProduct.ConnectDatabase(162232) + gk._AuthenticationCallback);
                }
                // A group is also closed when DefineEvent returns 24 for it.
                if (StateCreatorInstance.DefineEvent(unity) == 24)
                {
                    uiss.Add(unity);
                    unity = new List<ProducerWorkerFilter>();
                }
            }
            // The last open group is kept when it holds any entries.
            if (unity.Count > 0)
            {
                uiss.Add(unity);
            }
            return uiss;
        }

        public SessionEndReasons CountSchema()
        {
            // With no header, SelectSchema returns an empty string, and that string is what
            // LogoutCode classifies.
            return ReaderProccesorRole.LogoutCode(this.SelectSchema());
        }
        public string SelectSchema()
        {
            if (m_InstanceCreator != null)
            {
                // FlushParser gives the header string that every kind test in this class starts
                // from.
                return m_InstanceCreator.FlushParser();
            }
            return "";
        }

        public string RevertSchema()
        {//watermark for debug
            // The header string comes first. It is followed by a separator and a value for every
            // version entry found in the groups.
            StringBuilder sf = new StringBuilder();
            if (m_InstanceCreator != null)
            {
                sf.Append(m_InstanceCreator.FlushParser());
            }
            foreach (List<ProducerWorkerFilter> der in annotationCreator)
            {
                foreach (ProducerWorkerFilter it in der)
                {
                    if (it._AuthenticationCallback.Equals(CallbackProduct.ConnectDatabase(77776)))
                    {//有静态nolversion
                        sf.Append(CallbackProduct.ConnectDatabase(210));
                        sf.Append(it.FillTokenizer());
                    }
                }
            }

            return sf.ToString();
        }

        /// <summary>
        /// object count.
        /// </summary>
        /// <returns></returns>
        public int ConnectRegistry()
        {
            // Holds the value set by the last PrepareRegistry call, or by the last LogoutSchema
            // call made with a patch holder, whichever came later.
            return accountCreator;
        }
#endregion
#region ObjectHandle
        public void RestartRegistry(List<byte> last)
        {
            // A copy of the list is parsed, so the caller's list is not kept.
            this.CheckDatabase(last.ToArray());
        }

        public void CheckDatabase(byte[] data)
        {
            // This replaces the header and patch holder first. Then the groups come from InvokeDic
            // over the same bytes, and the index is rebuilt from them.
            DefineRegistry(data);
            this.annotationCreator = StateCreatorInstance.CustomizeDic().InvokeDic(data);
            PrepareRegistry();
        }

        private void DefineRegistry(byte[] item)
        {
            // The holder is cleared first, so bytes without trailing patch data leave this
            // instance with no patch mode.
            this._MerchantCreator = null;
            using (MemoryStream ms = new MemoryStream(item))
            {
                BinaryReader br = new BinaryReader(ms);
                // The header is read from the start of the stream. The reader is left just after
                // it, which is where any trailing bytes below are read from.
                m_InstanceCreator = AnnotationWrapperSpec.ViewParser(br);
                SessionEndReasons ct = ReaderProccesorRole.LogoutCode(this.SelectSchema());
                if (ct == SessionEndReasons.PRU327)
                {//Server_No patch bytes should be put at last of data bytes.
                    // For PRU327, ChangeParser gives how many bytes to read as patch data right
                    // after the header. BinaryReader.ReadBytes returns fewer bytes if the stream
                    // ends first.
                    int sig = (int)m_InstanceCreator.ChangeParser();
                    byte[] rest = br.ReadBytes(sig);
                    _MerchantCreator = new CustomerConnection(ct, rest);
                }
                else if (ct == SessionEndReasons.PRU281)
                {//headtest bytes should be put at last of data bytes.
                    // For PRU281, patch data is read only when procFacade is set and the header
                    // has a class object.
                    if (StateCreatorInstance.procFacade && m_InstanceCreator.DisableParser() != null)
                    {
                        SingletonStubListener li = new SingletonStubListener(m_InstanceCreator.DisableParser().classWrapper, false);
                        // VerifyParser gives the offset of the patch data within the body. A zero
                        // offset means there is none, and the holder stays null.
                        uint vpos = li.VerifyParser();
                        if (vpos == 0) return;
                        // Example: a ChangeParser value of 500 and an offset of 420 skip 420 body
                        // bytes and read the 80 bytes after them as patch data.
                        int sig = (int)(m_InstanceCreator.ChangeParser() - vpos);
                        if (sig == 0) return;
                        try
                        {
                            br.ReadBytes((int)vpos);//ignore jump
                            byte[] rest = br.ReadBytes(sig);
                            _MerchantCreator = new CustomerConnection(ct, rest);
                        }
                        catch (Exception)
                        {
                            // A failed read is logged, and the holder stays null, so the rest of
                            // the object is still usable.
                            ContextMessage.PostConnection().log(WeldaRex.Common.CallbackProduct.ConnectDatabase(162248));
                        }
                    }

                }
            }
        }


        private void PrepareRegistry()
        {
            // m_DefinitionCreator takes the value of the first entry of the first group.
            // Convert.ToByte throws if that value is above 255.
            if (annotationCreator.Count > 0)
                m_DefinitionCreator = Convert.ToByte(annotationCreator[0][0].exceptionCallback);
            // The index is cleared before it is refilled, so it never keeps names from a previous
            // group list.
            m_ServiceCreator.Clear();
            int o = 0;
            foreach (List<ProducerWorkerFilter> der in annotationCreator)
            {
                o += der.Count;
                foreach (ProducerWorkerFilter it in der)
                {
                    string key = it._AuthenticationCallback;
                    // A name that appears twice in any group throws. Names indexed before it stay
                    // in the index, and accountCreator is not updated.
                    if (m_ServiceCreator.ContainsKey(it._AuthenticationCallback)) throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(162290) + it._AuthenticationCallback);
                    m_ServiceCreator[it._AuthenticationCallback] = it;
                }
            }
            // Counts the entries in the normal groups only. LogoutSchema can later overwrite this
            // count with one that includes patch groups.
            accountCreator = o;
        }
        /// <summary>
        /// Refresh!
        /// </summary>
        public void RunRegistry(byte[] spec)
        {
            // spec must be exactly 2 bytes. Other lengths throw before the header is replaced.
            if (spec.Length != 2) throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(154882));
            // Only the header is replaced. Groups, index and patch holder stay as they were.
            m_InstanceCreator = AnnotationWrapperSpec.FillParser();
            m_InstanceCreator.NewParser(BitConverter.ToUInt16(GlobalWorker._ResolverWorker, 0));
            m_InstanceCreator.ReflectParser(1);
            // The array itself is stored, not a copy, so later changes to spec also change the
            // header.
            m_InstanceCreator.broadcasterWrapper = spec;
        }
        /// <summary>
        /// throws if config not exists
        /// </summary>
        /// <param name="version_info">version value</param>
        /// <param name="selection">6 bytes or null</param>
        /// <param name="ishelper">[ishelper]</param>
        public void DestroyRegistry(uint version_info, byte[] selection = null, bool ishelper = false)
        {
            if (m_InstanceCreator != null)
            {
                // A candidate is built from a named template. It gets the same ushort read from
                // _ResolverWorker that the constructors use.
                ValueCandidate ch = ValueCandidate.CloneParser(CallbackProduct.ConnectDatabase(36444));
                ch.m_ProxyWrapper = BitConverter.ToUInt16(GlobalWorker._ResolverWorker, 0);
                ch._SerializerWrapper = 0;
                if (selection != null)
                {
                    // The six selection bytes are copied in order. Any other length throws, with
                    // the bytes shown in the message.
                    if (selection.Length != 6) throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(154934) + ListenerStubListener.AwakeServer(selection));
                    ch.taskWrapper = selection[0];
                    ch._TokenizerWrapper = selection[1];
                    ch._DatabaseWrapper = selection[2];
                    ch.m_AlgoWrapper = selection[3];
                    ch._PropertyWrapper = selection[4];
                    ch.m_ExpressionWrapper = selection[5];
                }
                if (ishelper)
                {
                    ch.dicWrapper = ReaderProccesorRole.m_ObserverServer;
                }
                SingletonStubListener composite_client = null;
                // With existing class bytes, tag 7 is overwritten only when version_info is
                // non-zero, so 0 keeps the old version. Without class bytes, a new listener always
                // writes tag 7, even for 0.
                if (m_InstanceCreator.DisableParser() != null && m_InstanceCreator.DisableParser().classWrapper != null
                    && m_InstanceCreator.DisableParser().classWrapper.Length != 0)
                {
                    composite_client = new SingletonStubListener(m_InstanceCreator.DisableParser().classWrapper, false);
                    if (version_info != 0)
                        composite_client.SearchParser(7, BitConverter.GetBytes(version_info));
                }
                else
                {
                    composite_client = new SingletonStubListener();
                    composite_client.SearchParser(7, BitConverter.GetBytes(version_info));
                }
                // Unlike the other write-backs, the serialization width here comes from the
                // candidate's _GetterWrapper, not the fixed 16.
                ch.classWrapper = composite_client.ConcatParser((int)ch._GetterWrapper, true);
                m_InstanceCreator.TestParser(ch);
            }
            else
            {
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(155004));
            }
        }

        /// <summary>
        /// Return bytes which represents config file.
        /// </summary>
        public List<byte> OrderDatabase()
        {
            // A header is required. Without one the method throws before writing anything.
            if (m_InstanceCreator == null) throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(160052));
            List<byte> tsa = new List<byte>();
            foreach (List<ProducerWorkerFilter> der in annotationCreator)
            {
                // The body is the concatenation of each group's bytes, in group order.
                tsa.AddRange(StateCreatorInstance.ConnectEvent(der));
            }
            SessionEndReasons ct = ReaderProccesorRole.LogoutCode(this.SelectSchema());
            if (ct == SessionEndReasons.PRU327)
            {//Server_No patch bytes should be put at last of data bytes.
                // For PRU327 a holder is created if needed. It receives the body, and the output
                // becomes whatever CustomizeAdapter returns.
                if (_MerchantCreator == null) _MerchantCreator = new CustomerConnection(ct);
                _MerchantCreator.ResolveAdapter(tsa.ToArray());
                tsa = _MerchantCreator.CustomizeAdapter();
            }
            else if (ct == SessionEndReasons.PRU281)
            {//headtest bytes should be put at last of data bytes.
                SingletonStubListener ca = new SingletonStubListener();
                if (m_InstanceCreator != null && m_InstanceCreator.DisableParser() != null && m_InstanceCreator.DisableParser().classWrapper != null)
                {
                    ca = new SingletonStubListener(m_InstanceCreator.DisableParser().classWrapper, false);
                }
                // For PRU281, patch data is appended only when procFacade is set, the header has a
                // class object, and m_DefinitionCreator is at least 49.
                if (StateCreatorInstance.procFacade && m_InstanceCreator.DisableParser() != null && m_DefinitionCreator >= 49)
                {
                    // The body length before the patch bytes is recorded as their offset. This is
                    // the offset DefineRegistry reads back: 420 body bytes give an offset of 420.
                    uint cnt = (uint)tsa.Count;//record current start offset
                    ca.PostParser(cnt);
                    m_InstanceCreator.DisableParser().classWrapper = ca.ConcatParser((int)16, true);
                    if (_MerchantCreator == null) _MerchantCreator = new CustomerConnection(ct);
                    tsa.AddRange(_MerchantCreator.CustomizeAdapter());
                }
                else
                {//with headtest but do not need to add biddata
                    // When no patch bytes are appended but an offset is still recorded, tag 209 is
                    // written with null, and the class bytes are serialized again.
                    if (ca.VerifyParser() != 0)
                    {
                        ca.SearchParser(209, null);
                        m_InstanceCreator.DisableParser().classWrapper = ca.ConcatParser((int)16, true);
                    }
                }
            }

            // ConnectCode combines the header and the body into the final byte list.
            List<byte> sil = ExceptionConfigurationID.ConnectCode(m_InstanceCreator, tsa);
            return sil;
        }

        public int InstantiateDatabase()
        {
            // Returns the same object count as ConnectRegistry.
            return this.ConnectRegistry();
        }
#endregion
    }
}
