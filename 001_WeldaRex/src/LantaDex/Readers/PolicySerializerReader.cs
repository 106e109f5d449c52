/*
 * Keeps a set of named 32-bit values in ordered groups, built either from a list of
 * WatcherFieldWatcher descriptors (MapInfo) or from a byte buffer (SortBroadcaster/CloneInfo), and
 * writes them back out with WriteBroadcaster. Every constructor fills _ValSerializer first, and
 * ResolveInfo then indexes each entry by name in m_StructSerializer; name lookups and edits go
 * through that index, and because both hold the same objects, an edit also shows up in the groups
 * that get serialized. m_PrinterSerializer carries a record of tagged byte values, edited by
 * decoding it into a StrategyResolver, changing it and re-encoding it with NewListener(0x10,
 * true). An optional AttrPageDeSerializer holds extra trailing bytes, and it also receives names
 * and values this reader cannot place. Other methods reshape the values into MerchantCustomer
 * pairs per column, merge another reader's values and report counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using LantaDex.Serialization;
using LantaDex.Adapter;
using LantaDex.Composer;
using LantaDex.Composer.ObserverListener;
using LantaDex.Wrappers;
using LantaDex.Stubs;
using WeldaRex.Rules;
using WeldaRex.Consumers;
using WeldaRex.Pools;
using WeldaRex.Watchers;
using WeldaRex.Services;
using WeldaRex.Resolver;
using LantaDex.Models;
using ModelAdapter = LantaDex.Adapter.ItemErrorAdapter.ModelAdapter;
using EnumerateColumnsGrbit = LantaDex.Adapter.ItemErrorAdapter.EnumerateColumnsGrbit;

namespace LantaDex.Readers
{
    public class PolicySerializerReader : FieldAdvisorRule
    {
        /// <summary>
        /// Null until a constructor that builds or parses it, or CollectInfo; RegisterProcess,
        /// RevertProcess and ForgotInfo return a default when it is null, while RateInfo and
        /// WriteBroadcaster throw.
        /// </summary>
        public AttributeResolver m_PrinterSerializer;
        /// <summary>
        /// Ordered groups of entries; WriteBroadcaster serializes them group by group in this
        /// order, so the grouping set by MapInfo or CloneMap is kept on output.
        /// </summary>
        public List<List<ModelAdapter>> _ValSerializer;
        /// <summary>
        /// Name-to-entry index rebuilt by ResolveInfo; it holds the same objects as _ValSerializer,
        /// and each name may appear once.
        /// </summary>
        Dictionary<string, ModelAdapter> m_StructSerializer;
        /// <summary>
        /// Low byte of the first entry's value, set by ResolveInfo; WriteBroadcaster only writes
        /// the trailing region when it is at least 0x31.
        /// </summary>
        public byte m_SetterSerializer;
        public List<WatcherFieldWatcher> _ContainerSerializer;
        /// <summary>
        /// Entry count set by ResolveInfo; SetupProcess overwrites it with a total that includes
        /// the extra region's group count, and GetInfo returns whichever was set last.
        /// </summary>
        int collectionSerializer;
        public int m_InterpreterSerializer;
        public int _TemplateSerializer;
        /// <summary>
        /// Extra trailing region; CloneInfo clears it and fills it only when the record says bytes
        /// follow the entries, and WriteBroadcaster creates an empty one when needed.
        /// </summary>
        AttrPageDeSerializer _MerchantSerializer;

        /// <summary>
        /// Leaves the reader empty with no m_PrinterSerializer, so record-based queries report
        /// false or null until a buffer is loaded.
        /// </summary>
        public PolicySerializerReader()
        {
            InvocationVisitorResolver.PopFilter();

            _ValSerializer = new List<List<ModelAdapter>>();
            m_StructSerializer = new Dictionary<string, ModelAdapter>();
            m_SetterSerializer = 0x00;
            _ContainerSerializer = null;
            collectionSerializer = 0;
        }
        /// <summary>
        /// Builds the entries from descriptors, with visitor optionally overriding value texts, and
        /// then creates a fresh m_PrinterSerializer rather than parsing one.
        /// </summary>
        public PolicySerializerReader(List<WatcherFieldWatcher> setup, Dictionary<string, string> visitor = null)
        {
            InvocationVisitorResolver.PopFilter();

            _ValSerializer = new List<List<ModelAdapter>>();
            m_StructSerializer = new Dictionary<string, ModelAdapter>();
            m_SetterSerializer = 0x00;
            _ContainerSerializer = null;
            collectionSerializer = 0;

            _ContainerSerializer = setup;
            
            // MapInfo must run before ResolveInfo, because ResolveInfo reads _ValSerializer[0][0]
            // to set m_SetterSerializer, and that byte is copied into specificationResolver[0x01]
            // below.
            _ValSerializer = MapInfo(setup, visitor);
            ResolveInfo();
            byte[] db = new byte[] { 0x50, 0x58, 0x44, 0x43 };
            m_PrinterSerializer = new AttributeResolver();
            // BitConverter.ToUInt32 reads the four bytes in the machine's byte order.
            m_PrinterSerializer._GlobalResolver = BitConverter.ToUInt32(db, 0);
            m_PrinterSerializer.InstantiateListener(0x01);
            m_PrinterSerializer.m_MappingResolver = 0;
            m_PrinterSerializer.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel._ServerVisitor, 0));
            m_PrinterSerializer.specificationResolver[0x00] = 0x01;
            m_PrinterSerializer.specificationResolver[0x01] = m_SetterSerializer;
            // Passes three times the group count, e.g. 10 groups gives 30; the ushort cast wraps
            // once the product passes 65535.
            m_PrinterSerializer.EnableListener((ushort)(_ValSerializer.Count * 3));
        }
        /// <summary>
        /// Takes the entries from descriptors but takes m_PrinterSerializer and the trailing region
        /// from a serialized buffer, then lets RemoveMap reconcile the two before indexing.
        /// </summary>
        public PolicySerializerReader(List<WatcherFieldWatcher> res, byte[] counter)
        {
            InvocationVisitorResolver.PopFilter();

            _ValSerializer = new List<List<ModelAdapter>>();
            m_StructSerializer = new Dictionary<string, ModelAdapter>();
            m_SetterSerializer = 0x00;
            _ContainerSerializer = null;
            collectionSerializer = 0;

            // CloneInfo runs first so the trailing region is captured; m_PrinterSerializer is then
            // parsed again from a new stream at offset 0, which replaces the object CloneInfo
            // created.
            CloneInfo(counter);

            _ValSerializer = MapInfo(res);
            Console.WriteLine(AwakeSingleton(158206) + _ValSerializer.Count);
            using (MemoryStream ms = new MemoryStream(counter))
            {
                BinaryReader serializer = new BinaryReader(ms);
                m_PrinterSerializer = AttributeResolver.DisableListener(serializer);
            }
            // The list returned by RemoveMap replaces the descriptor-built groups, and the name
            // index is built from this final list.
            _ValSerializer = ItemErrorAdapter.WriteMap().RemoveMap(_ValSerializer, counter);            

            ResolveInfo();
        }
        /// <summary>
        /// Loads all state from one buffer through SortBroadcaster.
        /// </summary>
        public PolicySerializerReader(byte[] setup)
        {
            InvocationVisitorResolver.PopFilter();
            _ValSerializer = new List<List<ModelAdapter>>();
            m_StructSerializer = new Dictionary<string, ModelAdapter>();
            m_SetterSerializer = 0x00;
            _ContainerSerializer = null;
            collectionSerializer = 0;
            SortBroadcaster(setup);
        }
        /// <summary>
        /// False when there is no m_PrinterSerializer; otherwise ProcConsumer.ConcatException
        /// judges the text from RateListener, and CreateInfo and WriteBroadcaster branch on that
        /// result.
        /// </summary>
        public bool RegisterProcess()
        {
            if (m_PrinterSerializer == null) return false;
            return ProcConsumer.ConcatException(m_PrinterSerializer.RateListener());
        }
        /// <summary>
        /// Changes only the decoded copy from RevertProcess and then stores its re-encoding back,
        /// so nothing changes when there is no record to decode.
        /// </summary>
        public void PrintProcess(byte sum_setup)
        {
            StrategyResolver ss = RevertProcess();
            if (ss == null) return;
            ss.ReflectListener(sum_setup);
            m_PrinterSerializer.ResetListener()._ComposerResolver = ss.NewListener(0x10, true);
        }
        /// <summary>
        /// With no trailing region this returns _ValSerializer itself rather than a copy. Otherwise
        /// the count becomes the sum of entries plus the number of extra groups, e.g. groups of 3
        /// and 4 plus 2 extra groups gives 9.
        /// </summary>
        public List<List<ModelAdapter>> SetupProcess()
        {
            if (_MerchantSerializer == null) return _ValSerializer;
            List<List<ModelAdapter>> addition_region = _MerchantSerializer.SearchIterator();            
            List<List<ModelAdapter>> region = new List<List<ModelAdapter>>();
            region.AddRange(_ValSerializer);
            region.AddRange(addition_region);
            collectionSerializer = _ValSerializer.Sum(g => g.Count) + addition_region.Count;
            return region;
        }
        public AttrPageDeSerializer AddProcess()
        {
            return _MerchantSerializer;
        }
        /// <summary>
        /// Looks up the tag through the decoded record; returns null when there is no record, and
        /// PrepareInfo uses this with tag 0xC1.
        /// </summary>
        public CallbackThreadWrapper FillProcess(byte position_task)
        {
            StrategyResolver ss = RevertProcess();
            if (ss == null) return null;
            return ss.DestroyListener(position_task);
            
            
        }
        /// <summary>
        /// Returns null when m_PrinterSerializer, its ResetListener() result or the record bytes
        /// are absent or empty. Each call decodes a new StrategyResolver, so a caller that edits it
        /// must re-encode and store the result itself.
        /// </summary>
        public StrategyResolver RevertProcess()
        {
            if (m_PrinterSerializer == null) return null;
            if (m_PrinterSerializer.ResetListener() == null) return null;
            if (m_PrinterSerializer.ResetListener()._ComposerResolver == null ||
                m_PrinterSerializer.ResetListener()._ComposerResolver.Length == 0) return null;

            return new StrategyResolver(m_PrinterSerializer.ResetListener()._ComposerResolver, false);
        }
        /// <summary>
        /// Tests bit 0x02 of the first byte under tag 0xC9, e.g. 0x03 gives true and 0x01 gives
        /// false; it is false when there is no record or the value is empty.
        /// </summary>
        public bool ResetInfo()
        {
            StrategyResolver ss = RevertProcess();
            if (ss == null) return false;
            byte[] context = ss.CallListener(0xC9);
            if (context == null || context.Length < 1) return false;
            return (context[0] & 0x02) > 0;
        }
        /// <summary>
        /// Sets or clears only bit 0x02 under tag 0xC9 and keeps the other bits; an empty record
        /// or missing tag starts from a single zero byte, and with no header or record entry this
        /// does nothing. 0xFD is the mask with just that bit cleared, e.g.
        /// 0x03 becomes 0x01.
        /// </summary>
        public void MoveInfo(bool isasset)
        {
            if (m_PrinterSerializer == null || m_PrinterSerializer.ResetListener() == null) return;
            StrategyResolver ss = RevertProcess();
            if (ss == null) ss = new StrategyResolver();

            byte[] context = ss.CallListener(0xC9);
            if (context == null || context.Length < 1) context = new byte[1];

            if (isasset) context[0] = (byte)(context[0] | 0x02);
            else context[0] = (byte)(context[0] & 0xFD);

            ss.VisitListener(0xC9, context);
            // Re-encoding replaces the stored record bytes, so other tags carried by the decoded
            // copy are written back as well.
            m_PrinterSerializer.ResetListener()._ComposerResolver = ss.NewListener(0x10, true);
        }
        /// <summary>
        /// Reads or writes the entry whose name comes from AwakeSingleton(158242), through SetInfo,
        /// so a missing entry throws. The setter casts to uint, so -1 is stored as 0xFFFFFFFF.
        /// </summary>
        public int ANCProfileID_Num
        {
            get
            {
                ModelAdapter item = SetInfo(AwakeSingleton(158242));
                return item.CheckComparator();
            }
            set
            {
                ModelAdapter item = SetInfo(AwakeSingleton(158242));
                item._ManagerAdapter = (uint)value;
            }
        }
        /// <summary>
        /// If the first element carries errorAnnotation text, that text is split into lines and
        /// applied through DeleteInfo as "name, value" pairs. Otherwise FF and FB of every non-null
        /// element are collected into one name-to-value map, and each value is assigned through
        /// SetInfo.
        /// </summary>
        public void CancelInfo(EventErrorAdapter[] reference)
        {
            if (reference != null && reference.Length != 0 && reference[0] != null && reference[0].errorAnnotation != null)
            {
                string[] key = reference[0].errorAnnotation.Split('\n');
                DeleteInfo(key);
            }
            else
            {
                Dictionary<string, int> ModelAdapters = new Dictionary<string, int>();
                for (int i = 0; i < reference.Length; i++)
                {
                    if (reference[i] == null) continue;
                    if (reference[i].FF == null || reference[i].FB == null) continue;
                    // Element i takes its names from index i of dicConsumer and
                    // connectionConsumer, so the order of the array decides which names are
                    // filled; a later element writing the same key replaces the earlier value.
                    reference[i].FF.CloneIterator(ModelAdapters, MerchantVisitorResolver.dicConsumer[i]);
                    reference[i].FB.CloneIterator(ModelAdapters, MerchantVisitorResolver.connectionConsumer[i]);
                }
                Console.WriteLine(AwakeSingleton(158278) + ModelAdapters.Count);
                foreach (KeyValuePair<string, int> it in ModelAdapters)
                {
                    // SetInfo throws on an unknown name, which stops the loop and leaves the
                    // earlier assignments in place.
                    ModelAdapter item = SetInfo(it.Key);
                    item._ManagerAdapter = (uint)it.Value;
                }
            }
        }
        /// <summary>
        /// Tries the exact name, then the name with AwakeSingleton(47580) appended, and throws if
        /// neither exists. The entry object itself is returned, so assigning to it changes both the
        /// index and the serialized groups.
        /// </summary>
        private ModelAdapter SetInfo(string reference)
        {
            if (m_StructSerializer.ContainsKey(reference))
            {
                return m_StructSerializer[reference];
            }
            reference = reference + AwakeSingleton(47580);
            if (m_StructSerializer.ContainsKey(reference))
            {
                return m_StructSerializer[reference];
            }
            throw new Exception(AwakeSingleton(158312) + reference + AwakeSingleton(3700));
        }
        /// <summary>
        /// Builds one CodeError per named column part. Each ANC_i column must yield exactly two
        /// parts (108 entries), stored under dicConsumer[i] and connectionConsumer[i]; each Eq
        /// column and HTEq must yield one part (54 entries). A part is kept only when
        /// DestroySystem() is positive.
        /// </summary>
        public Dictionary<string, CodeError> PrepareInfo()
        {
            Dictionary<string, CodeError> config = new Dictionary<string, CodeError>();
            EnumerateColumnsGrbit[] enumerable_line_point = new EnumerateColumnsGrbit[]{
                EnumerateColumnsGrbit.ANC_0,
                EnumerateColumnsGrbit.ANC_1,
                EnumerateColumnsGrbit.ANC_2,
                EnumerateColumnsGrbit.ANC_3
            };
            for (int i = 0; i < enumerable_line_point.Length; i++)
            {
                EnumerateColumnsGrbit col = enumerable_line_point[i];
                MerchantCustomer[] vis = CreateInfo(col);
                if (vis == null) continue;
                if (vis.Length != 2) continue;
                // Position i in this array matches position i in the name tables, so reordering
                // the columns would move values to other names.
                if (vis[0].DestroySystem() > 0) config[MerchantVisitorResolver.dicConsumer[i]] = new CodeError(vis[0], ComparatorConsumer.FF, ItemErrorAdapter.WriteMap().ComputeMap());
                if (vis[1].DestroySystem() > 0) config[MerchantVisitorResolver.connectionConsumer[i]] = new CodeError(vis[1], ComparatorConsumer.FB, ItemErrorAdapter.WriteMap().ComputeMap());
            }
            
            EnumerateColumnsGrbit[] context_publisher = new EnumerateColumnsGrbit[]{
                EnumerateColumnsGrbit.ANCEq44K,
                EnumerateColumnsGrbit.ANCEq48K,
                EnumerateColumnsGrbit.ANCEq88K,
                EnumerateColumnsGrbit.ANCEq96K
            };

            for (int i = 0; i < context_publisher.Length; i++)
            {
                EnumerateColumnsGrbit col = context_publisher[i];
                MerchantCustomer[] yy = CreateInfo(col);
                if (yy == null) continue;
                if (yy.Length != 1) continue;
                if (yy[0].DestroySystem() == 0) continue;
                config[MerchantVisitorResolver.testsConsumer[i]] = new CodeError(yy[0], ComparatorConsumer.Music, ItemErrorAdapter.WriteMap().ComputeMap());
            }
            EnumerateColumnsGrbit[] respondent_permission = new EnumerateColumnsGrbit[]{
                EnumerateColumnsGrbit.HTEq
            };
            // Tests whether the record has a tag 0xC1 entry; the result is written to the console.
            bool respondent = FillProcess(0xC1) != null;
            Console.WriteLine(AwakeSingleton(158324) + respondent);
            for (int i = 0; i < respondent_permission.Length; i++)
            {
                EnumerateColumnsGrbit col = respondent_permission[i];
                MerchantCustomer[] zz = CreateInfo(col);
                if (zz == null) continue;
                if (zz.Length != 1) continue;
                if (zz[0].DestroySystem() == 0) continue;
                config[MerchantVisitorResolver.m_ServiceConsumer] = new CodeError(zz[0], ComparatorConsumer.HT, ItemErrorAdapter.WriteMap().ComputeMap());
            }
            return config;
        }
        /// <summary>
        /// Counts the entries for each column value across all groups, e.g. a column with 108
        /// entries maps to 108; columns with no entries are absent from the result.
        /// </summary>
        public Dictionary<EnumerateColumnsGrbit, int> SortInfo()
        {
            Dictionary<EnumerateColumnsGrbit, int> context = new Dictionary<EnumerateColumnsGrbit, int>();
            foreach (List<ModelAdapter> it in _ValSerializer)
            {
                foreach (ModelAdapter item in it)
                {
                    if (context.ContainsKey(item._TokenAdapter))
                    {
                        context[item._TokenAdapter] = context[item._TokenAdapter] + 1;
                    }
                    else
                    {
                        context[item._TokenAdapter] = 1;
                    }
                }
            }
            return context;
        }
        /// <summary>
        /// For ANC and HTEq columns, reads a mode entry through VerifyInfo and returns a matching
        /// SingletonConsumer constant. Which entry is read for ANC columns depends on
        /// ConcatException over the record text. Unlisted modes, missing names and conversion
        /// errors (which are logged) fall through to ItemErrorAdapter.PatchMap.
        /// </summary>
        public double WriteInfo(EnumerateColumnsGrbit reference)
        {
            if (reference == EnumerateColumnsGrbit.ANC_0 ||
                reference == EnumerateColumnsGrbit.ANC_1 ||
                reference == EnumerateColumnsGrbit.ANC_2 ||
                reference == EnumerateColumnsGrbit.ANC_3)
            {
                // In this branch modes 0 to 2 are recognised; in the else branch only 0 and 1 are,
                // so a mode of 2 there falls through to PatchMap.
                if (ProcConsumer.ConcatException(ForgotInfo()))
                {
                    try
                    {
                        int it = Convert.ToInt32(VerifyInfo(AwakeSingleton(158352)));
                        if (it == 0) return SingletonConsumer.m_PredicateConsumer;
                        if (it == 1) return SingletonConsumer.accountConsumer;
                        if (it == 2) return SingletonConsumer.propertyConsumer;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        int it = Convert.ToInt32(VerifyInfo(AwakeSingleton(158382)));
                        if (it == 0) return SingletonConsumer.m_PredicateConsumer;
                        if (it == 1) return SingletonConsumer.m_ComposerConsumer;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }

            }
            else if (reference == EnumerateColumnsGrbit.HTEq)
            {
                try
                {
                    int it = Convert.ToInt32(VerifyInfo(AwakeSingleton(158424)));
                    if (it == 0) return SingletonConsumer.policyConsumer;
                    if (it == 1) return SingletonConsumer.m_AttributeConsumer;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            
            return ItemErrorAdapter.PatchMap(reference);
        }
        /// <summary>
        /// Gathers entries of the given column in group order and splits them into parts of 54
        /// value strings: one part for 54 entries, two for 108, and null for any other count, e.g.
        /// 60.
        /// </summary>
        public MerchantCustomer[] CreateInfo(EnumerateColumnsGrbit setup)
        {
            List<ModelAdapter> config = new List<ModelAdapter>();
            foreach (List<ModelAdapter> it in _ValSerializer)
            {
                foreach (ModelAdapter c in it)
                {
                    if (c._TokenAdapter == setup)
                    {
                        config.Add(c);
                    }
                }
            }

            // Slots 1 and 2 of each part are rewritten only when RegisterProcess is true and the
            // column is one of ANC_0 to ANC_3.
            bool resp = RegisterProcess();
            bool resp2 = setup == EnumerateColumnsGrbit.ANC_0 || setup == EnumerateColumnsGrbit.ANC_1 ||
                    setup == EnumerateColumnsGrbit.ANC_2 || setup == EnumerateColumnsGrbit.ANC_3;

            if (config.Count == 54 || config.Count == 108)
            {
                MerchantCustomer nasset = new MerchantCustomer();
                MerchantCustomer asset = null;

                nasset._ImporterCustomer = new string[54];
                for (int i = 0; i < nasset._ImporterCustomer.Length; i++)
                {
                    ModelAdapter job = config[i];
                    nasset._ImporterCustomer[i] = job.CheckComparator().ToString();
                }
                
                if (resp && resp2)
                {
                    // Combines the raw values at positions 1 and 2 with PatchInfo, stores the
                    // result in slot 1 as a signed number and sets slot 2 to "0", e.g. 0xE5345678
                    // prints as a negative value.
                    uint main = PatchInfo(config[1]._ManagerAdapter, config[2]._ManagerAdapter);
                    uint con = 0;
                    nasset._ImporterCustomer[1] = ((int)main).ToString();
                    nasset._ImporterCustomer[2] = con.ToString();
                }
                if (config.Count == 108)
                {
                    asset = new MerchantCustomer();
                    asset._ImporterCustomer = new string[54];
                    for (int i = 0; i < asset._ImporterCustomer.Length; i++)
                    {
                        // The second part reads positions 54 to 107, so its slots 1 and 2 come
                        // from positions 55 and 56.
                        ModelAdapter job = config[i + 54];
                        asset._ImporterCustomer[i] = job.CheckComparator().ToString();
                    }
                    if (resp && resp2)
                    {
                        uint main = PatchInfo(config[55]._ManagerAdapter, config[56]._ManagerAdapter);
                        uint con = 0;
                        asset._ImporterCustomer[1] = ((int)main).ToString();
                        asset._ImporterCustomer[2] = con.ToString();
                    }
                }
                if (asset != null) return new MerchantCustomer[] { nasset, asset };
                return new MerchantCustomer[] { nasset };
            }
            else return null;
        }
        /// <summary>
        /// Keeps the low 24 bits of start_key and places the low 6 bits of caller in bits 24 to 29.
        /// When bit 0x20 of that field is set, bits 30 and 31 are filled too, extending the sign of
        /// the 6-bit field. E.g. 0x12345678 and 0x25 give 0xE5345678, while 0x05 gives 0x05345678.
        /// </summary>
        public static uint PatchInfo(uint start_key, uint caller)
        {
            uint context = start_key & 0x00FFFFFF;
            uint cancel = caller & 0x3F;
            context |= ((uint)cancel << 24);

            if ((cancel & 0x20) != 0)
            {
                context |= 0xC0000000;
            }
            return context;
        }
        /// <summary>
        /// An exact name returns its value as text. For the two list prefixes, entries prefix+0
        /// through prefix+16 are gathered and joined by NewSerializer. Absent indices are skipped,
        /// so positions close up. Any other name throws.
        /// </summary>
        public string VerifyInfo(string info)
        {
            if (m_StructSerializer.ContainsKey(info))
            {
                return m_StructSerializer[info].CheckComparator().ToString();
            }
            else if (info.Equals(AwakeSingleton(158452)) || info.Equals(AwakeSingleton(158490)))
            {
                List<string> vis = new List<string>();
                for (int i = 0; i < 17; i++)
                {
                    string resp = info + i.ToString();
                    if (m_StructSerializer.ContainsKey(resp))
                    {
                        vis.Add(m_StructSerializer[resp].CheckComparator().ToString());
                    }
                }
                return PrototypeObserverService.NewSerializer(vis);
            }
            
            throw new Exception(AwakeSingleton(158528) + info);
        }
        /// <summary>
        /// Names with either list prefix, or equal to the two special names, count as known even
        /// when no such entry exists; any other name must be in the index.
        /// </summary>
        public bool CustomizeInfo(string info)
        {
            if (info.StartsWith(AwakeSingleton(158452)) || info.StartsWith(AwakeSingleton(158490)) || info.Equals(AwakeSingleton(158580)) ||
                info.Equals(AwakeSingleton(158612))) return true;
            return m_StructSerializer.ContainsKey(info);
        }
        /// <summary>
        /// Merges another reader into this one and returns the number of changes. Both readers need
        /// an m_PrinterSerializer, since ResetListener() is called on each without a null check.
        /// This reader takes the other's record but keeps its own count value from ChangeListener.
        /// Then matching entries take the other's values, and the trailing regions are merged.
        /// </summary>
        public int PopInfo(PolicySerializerReader reference)
        {
            int count_to_return = 0;
            if (m_PrinterSerializer.ResetListener() != null &&
                reference.m_PrinterSerializer.ResetListener() != null)
            {
                StrategyResolver booked = new StrategyResolver(m_PrinterSerializer.ResetListener()._ComposerResolver, false);
                StrategyResolver left = new StrategyResolver(reference.m_PrinterSerializer.ResetListener()._ComposerResolver, false);
                uint OfferNumOfBooks = booked.ChangeListener();               
                left.CompareListener(OfferNumOfBooks);
                m_PrinterSerializer.ResetListener()._ComposerResolver = left.NewListener(0x10, true);
            }
            foreach (KeyValuePair<string, ModelAdapter> it in reference.m_StructSerializer)
            {
                // The entry under this name is skipped; it is the same name MapInfo and
                // DisableInfo single out.
                if (it.Key.Equals(AwakeSingleton(77076))) { continue; }
                if (!m_StructSerializer.ContainsKey(it.Key))
                {
                    // Names this reader lacks are handed to the trailing region if there is one
                    // and are not counted.
                    if (_MerchantSerializer != null)
                    {
                        _MerchantSerializer.CompareIterator(it.Key, it.Value._ManagerAdapter.ToString());
                    }
                    continue;
                }
                // Only values that actually differ are copied and counted, e.g. 5 against 5 is
                // skipped.
                if (m_StructSerializer[it.Key]._ManagerAdapter == it.Value._ManagerAdapter) { continue; }
                m_StructSerializer[it.Key]._ManagerAdapter = it.Value._ManagerAdapter;
                count_to_return++;
            }
            // When the other reader has a trailing region it is merged in; otherwise only pending
            // items already held in proccesorError are applied through ChangeIterator.
            if (_MerchantSerializer != null)
            {
                if (reference.AddProcess() != null)
                {
                    count_to_return += _MerchantSerializer.ReflectIterator(reference.AddProcess());
                }
                else if (_MerchantSerializer.proccesorError.Count > 0)
                {
                    count_to_return += _MerchantSerializer.ChangeIterator();
                }
            }
            return count_to_return;
        }
        /// <summary>
        /// Applies lines of the form "name, value" and returns how many were applied. Blank lines
        /// and lines that do not split into exactly two parts are skipped, e.g. "a, 1,2" splits
        /// into three. A value ending in AwakeSingleton(41910) loses its last character. Failed
        /// lines throw when there is no trailing region and are handed to it otherwise.
        /// </summary>
        public int DeleteInfo(string[] key)
        {
            int count_to_return = 0;
            for (int i = 0; i < key.Length; i++)
            {
                if (key[i].Trim().Length == 0) { continue; }
                string[] temp = key[i].Split(',');
                if (temp.Length != 2) continue;
                string last = temp[0].Trim();
                string pol = temp[1].Trim();
                if (pol.EndsWith(AwakeSingleton(41910))) pol = pol.Substring(0, pol.Length - 1);
                try
                {
                    ManageInfo(last, pol);
                    // Counts every line that ManageInfo accepts, whether or not the value changed.
                    count_to_return++;
                }
                catch (Exception e)
                {
                    if (_MerchantSerializer == null)
                    {
                        throw new Exception(AwakeSingleton(158644) + last + AwakeSingleton(158706) + pol + Environment.NewLine + e.Message);
                    }
                    _MerchantSerializer.CompareIterator(last, pol);
                }
            }
            if (_MerchantSerializer != null)
            {
                count_to_return += _MerchantSerializer.ChangeIterator();
            }
            return count_to_return;
        }
        /// <summary>
        /// Forwards a name and value to the trailing region; does nothing when there is none.
        /// </summary>
        public void AwakeInfo(string name, string ivk)
        {
            if (_MerchantSerializer == null) return;
            _MerchantSerializer.CompareIterator(name, ivk);
        }
        /// <summary>
        /// True only when a trailing region exists and its CallIterator accepts the pair.
        /// </summary>
        public bool LoginInfo(string i, string token)
        {
            if (_MerchantSerializer != null)
            {
                if (_MerchantSerializer.CallIterator(i, token)) return true;
            }
            return false;
        }
        /// <summary>
        /// List-style names, with the same prefixes as CustomizeInfo, take a comma-separated value.
        /// Element i goes to name+i, or to the name with AwakeSingleton(40502) and i appended, and
        /// each element is parsed as int and stored as its bit pattern, e.g. "-1" becomes
        /// 0xFFFFFFFF. The flag is reassigned on each pass, so it reflects only the last element.
        /// An unknown key throws after the earlier elements have already been stored.
        /// </summary>
        public bool ManageInfo(string last, string pol)
        {
            bool changecomparatorResolver = false;
            if ((last.StartsWith(AwakeSingleton(158452)) || last.StartsWith(AwakeSingleton(158490)) || last.Equals(AwakeSingleton(158580)) ||
                last.Equals(AwakeSingleton(158612))))
            {
                string[] comparator_to_comparatorResolver = pol.Split(',');
                for(int i = 0; i < comparator_to_comparatorResolver.Length; i++)
                {
                    string key = last + i.ToString();
                    string key_legacy = last + AwakeSingleton(40502) + i.ToString();
                    if (m_StructSerializer.ContainsKey(key))
                    {
                        int temp = Convert.ToInt32(comparator_to_comparatorResolver[i]);
                        changecomparatorResolver = m_StructSerializer[key]._ManagerAdapter != BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);
                        m_StructSerializer[key]._ManagerAdapter = BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);                        
                    }
                    else if (m_StructSerializer.ContainsKey(key_legacy))
                    {
                        int temp = Convert.ToInt32(comparator_to_comparatorResolver[i]);
                        changecomparatorResolver = m_StructSerializer[key_legacy]._ManagerAdapter != BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);
                        m_StructSerializer[key_legacy]._ManagerAdapter = BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);   
                    }
                    else
                    {
                        throw new Exception(AwakeSingleton(158726) + last);
                    }                    
                }
                return changecomparatorResolver;
            }
            // Scalar names resolve like SetInfo, first exact and then with the
            // AwakeSingleton(47580) suffix, and the text is converted by
            // PrototypeObserverService.ConnectSerializer for both the comparison and the store.
            if (!m_StructSerializer.ContainsKey(last))
            {
                if (m_StructSerializer.ContainsKey(last + AwakeSingleton(47580)))
                {
                    last += AwakeSingleton(47580);
                }
                else
                {
                    throw new Exception(AwakeSingleton(158528) + last);
                }
            }
            try
            {
                changecomparatorResolver = (int)m_StructSerializer[last]._ManagerAdapter != PrototypeObserverService.ConnectSerializer(pol);
                m_StructSerializer[last]._ManagerAdapter = (uint)PrototypeObserverService.ConnectSerializer(pol);
                return changecomparatorResolver;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Turns descriptors into entry groups. Descriptors with an empty m_FieldCandidate are
        /// skipped. The value text comes from m_AdapterCandidate, is overridden by token when it
        /// has the name plus AwakeSingleton(158770), and falls back to AwakeSingleton(28658) when
        /// null. An unrecognised kind throws.
        /// </summary>
        public static List<List<ModelAdapter>> MapInfo(List<WatcherFieldWatcher> config, Dictionary<string, string> token = null)
        {
            List<List<ModelAdapter>> to_return = new List<List<ModelAdapter>>();
            List<ModelAdapter> list = new List<ModelAdapter>();
            byte dos_header = 0;
            foreach (WatcherFieldWatcher it in config)
            {
                if (it.m_FieldCandidate.Length == 0) continue;
                ModelAdapter thing = new ModelAdapter();
                thing._ProccesorAdapter = it.m_FieldCandidate;
                thing.m_MessageAdapter = it.observerCandidate ;
                thing.facadeAdapter = Convert.ToInt32(it.databaseCandidate);

                thing._TokenAdapter = ItemErrorAdapter.CreateMap(thing.m_MessageAdapter);
                string pol = it.m_AdapterCandidate;
                if (token != null)
                {
                    string key = it.observerCandidate + AwakeSingleton(158770);
                    if (token.ContainsKey(key))
                    {
                        pol = token[key];
                    }
                }                
                if (pol == null) pol = AwakeSingleton(28658);                
                // The boundary is checked before the new entry is added, so ConcatMap closes the
                // current group and the new entry begins the next one.
                if (list.Count > 0 && ItemErrorAdapter.ConcatMap(list, thing))
                {
                    to_return.Add(list);
                    list = new List<ModelAdapter>();
                }
                // The AwakeSingleton(81374) kind appears in both conditions: with a count above 1
                // it expands here, and with a count of 1 or less it falls to the single-value
                // branch below.
                if ((thing._ProccesorAdapter.Equals(AwakeSingleton(81374))|| thing._ProccesorAdapter.Equals(AwakeSingleton(158780))) && 
                                                                                            thing.facadeAdapter > 1)
                {
                    string[] hol = pol.Split(',');
                    // Each expanded element becomes its own one-entry group named with
                    // AwakeSingleton(40502) and its index. Values come from the comma list by
                    // position, so a count of 3 with the text "1,2" leaves the third element
                    // unassigned here.
                    for (int i = 0; i < thing.facadeAdapter; i++)
                    {
                        ModelAdapter item = thing.InterruptComparator();
                        item.m_MessageAdapter = thing.m_MessageAdapter + AwakeSingleton(40502) + i.ToString();
                        item.facadeAdapter = 1;
                        item._TokenAdapter = ItemErrorAdapter.CreateMap(item.m_MessageAdapter);
                        list.Add(item);
                        // The group is stored before the value is set; since it holds the same
                        // object, the later assignment still shows in the group.
                        to_return.Add(list);
                        list = new List<ModelAdapter>();
                        if (i >= hol.Length) { }
                        else if (hol[i].Equals(AwakeSingleton(81226)))
                        {
                            // This marker text stores the two's-complement bit pattern of -118.
                            item._ManagerAdapter = BitConverter.ToUInt32(BitConverter.GetBytes(-118), 0);
                        }
                        else if (hol[i].StartsWith(AwakeSingleton(3580)))
                        {
                            int temp = Convert.ToInt32(hol[i]);
                            item._ManagerAdapter = BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);
                        }
                        else
                        {
                            item._ManagerAdapter = Convert.ToUInt32(hol[i]);
                        }
                    }
                }
                else if (thing._ProccesorAdapter.Equals(AwakeSingleton(70508)) || thing._ProccesorAdapter.Equals(AwakeSingleton(81374)))
                {
                    list.Add(thing);
                    try
                    {
                        // The prefix test ignores case; the first two characters are then dropped
                        // and the rest is parsed as hexadecimal, e.g. a remainder of 1F gives 31.
                        if (pol.ToLower().StartsWith(AwakeSingleton(5078)))
                        {
                            thing._ManagerAdapter = Convert.ToUInt32(pol.Substring(2), 16);
                        }
                        else if (pol.StartsWith(AwakeSingleton(3580)))
                        {
                            // Parsed as a signed int and stored by bit pattern, so -2 becomes
                            // 0xFFFFFFFE; the plain branch below rejects negative text.
                            int temp = Convert.ToInt32(pol);
                            thing._ManagerAdapter = BitConverter.ToUInt32(BitConverter.GetBytes(temp), 0);
                        }
                        else
                        {
                            thing._ManagerAdapter = Convert.ToUInt32(pol);
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is logged first and then raised again with the entry name and
                        // its value text appended.
                        HelperField.CalculateError().CompareError(e);
                        throw new Exception(e.Message + AwakeSingleton(15610) + thing.m_MessageAdapter + AwakeSingleton(158790) + pol);
                    }
                    if (thing.m_MessageAdapter.Equals(AwakeSingleton(77076)))
                    {
                        dos_header = Convert.ToByte(thing._ManagerAdapter);
                    }
                }
                else
                {
                    throw new Exception(AwakeSingleton(158818) + thing._ProccesorAdapter + AwakeSingleton(158858) + thing.m_MessageAdapter);
                }
                // A StopMap result of 24 closes the group after the entry has been added.
                if (ItemErrorAdapter.StopMap(list) == 24)
                {
                    to_return.Add(list);
                    list = new List<ModelAdapter>();
                }
            }
            // The last unfinished group is kept.
            if (list.Count > 0)
            {
                to_return.Add(list);
            }
            return to_return;
        }
        /// <summary>
        /// Returns the record text from m_PrinterSerializer, or an empty string when there is none.
        /// </summary>
        public string ForgotInfo()
        {
            if (m_PrinterSerializer != null)
            {
                return m_PrinterSerializer.RateListener();
            }
            return "";
        }
        /// <summary>
        /// Appends, after the record text, a separator and the value of each entry named
        /// AwakeSingleton(77076).
        /// </summary>
        public string DisableInfo()
        {
            StringBuilder all = new StringBuilder();
            if (m_PrinterSerializer != null)
            {
                all.Append(m_PrinterSerializer.RateListener());
            }
            foreach(List<ModelAdapter>it in _ValSerializer)
            {
                foreach (ModelAdapter item in it)
                {
                    if (item.m_MessageAdapter.Equals(AwakeSingleton(77076)))
                    {
                        all.Append(AwakeSingleton(210));
                        all.Append(item.CheckComparator());
                    }
                }
            }
            return all.ToString();
        }
        /// <summary>
        /// Returns the count left by the most recent ResolveInfo or SetupProcess call.
        /// </summary>
        public int GetInfo()
        {
            return collectionSerializer;
        }        
        /// <summary>
        /// Copies the list to an array and reloads from it, replacing every group, the index and
        /// m_PrinterSerializer.
        /// </summary>
        public void IncludeInfo(List<byte> setup)
        {
            SortBroadcaster(setup.ToArray());     
        }
        /// <summary>
        /// CloneInfo must run first: it clears and possibly refills the trailing region and
        /// m_PrinterSerializer. CloneMap then rebuilds the groups from the same buffer, and
        /// ResolveInfo re-indexes them.
        /// </summary>
        public void SortBroadcaster(byte[]last)
        {
            CloneInfo(last);
            _ValSerializer = ItemErrorAdapter.WriteMap().CloneMap(last);
            ResolveInfo();
        }
        /// <summary>
        /// Parses m_PrinterSerializer from the start of the buffer. When collectionRole is set and
        /// a record exists, its count from ChangeListener is the number of entry bytes to skip from
        /// where parsing stopped, and StartListener minus that count is the trailing length. E.g.
        /// 500 and 420 skip 420 bytes and read 80 into the region.
        /// </summary>
        private void CloneInfo(byte[] value)
        {
            _MerchantSerializer = null;

            using (MemoryStream ms = new MemoryStream(value))
            {
                BinaryReader serializer = new BinaryReader(ms);
                m_PrinterSerializer = AttributeResolver.DisableListener(serializer);

                if (ItemErrorAdapter.collectionRole && m_PrinterSerializer.ResetListener() != null)
                {                    
                    StrategyResolver booked = new StrategyResolver(m_PrinterSerializer.ResetListener()._ComposerResolver, false);
                    uint OfferNumOfBooks = booked.ChangeListener();                    
                    // A zero count or zero trailing length leaves the region null.
                    if (OfferNumOfBooks == 0) return;
                    
                    int dos_header = (int)(m_PrinterSerializer.StartListener() - OfferNumOfBooks);
                    if (dos_header == 0) return;

                    try
                    {
                        // ReadBytes throws on a negative length, which is logged below; near the
                        // end of the buffer it returns fewer bytes without throwing.
                        serializer.ReadBytes((int)OfferNumOfBooks);
                        byte[] resulting_list = serializer.ReadBytes(dos_header);                        
                        _MerchantSerializer = new AttrPageDeSerializer(resulting_list);
                    }
                    catch (Exception)
                    {
                        // Errors while importing the regions are only logged
                        HelperField.CalculateError().log(AwakeSingleton(158874));
                    }
                }
            }
        }
        /// <summary>
        /// Sets m_SetterSerializer from the first entry of the first group. Convert.ToByte throws
        /// for values above 255, and an empty first group makes the [0] index throw.
        /// </summary>
        private void ResolveInfo()
        {
            if (_ValSerializer.Count > 0) m_SetterSerializer = Convert.ToByte(_ValSerializer[0][0]._ManagerAdapter);
            m_StructSerializer.Clear();
            int count_of_ids = 0;
            foreach (List<ModelAdapter> it in _ValSerializer)
            {
                count_of_ids += it.Count;
                foreach (ModelAdapter item in it)
                {
                    string to_visit = item.m_MessageAdapter;
                    // The index is cleared first, so a duplicate name throws with the index only
                    // partly rebuilt.
                    if (m_StructSerializer.ContainsKey(item.m_MessageAdapter)) throw new Exception(AwakeSingleton(158916)+ item.m_MessageAdapter);
                    m_StructSerializer[item.m_MessageAdapter] = item;
                }
            }
            collectionSerializer = count_of_ids;
        }
        /// <summary>
        /// Requires exactly two bytes, starts a fresh m_PrinterSerializer and stores the given
        /// array itself as specificationResolver.
        /// </summary>
        public void CollectInfo(byte[] res)
        {
            if (res.Length != 2) throw new Exception(AwakeSingleton(151942));
            m_PrinterSerializer = AttributeResolver.LoginListener();
            m_PrinterSerializer.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel._ServerVisitor, 0));
            m_PrinterSerializer.InstantiateListener(0x01);
            m_PrinterSerializer.specificationResolver = res;
        }
        /// <summary>
        /// Builds a new BaseFieldWatcher record and hands it to MoveListener; it throws when
        /// m_PrinterSerializer is null. vis must be six bytes, copied in order into the six fields,
        /// and checkc sets rulesResolver.
        /// </summary>
        public void RateInfo(uint task_Ptr, byte[] vis = null,bool checkc = false)
        {
            if (m_PrinterSerializer != null)
            {
                BaseFieldWatcher hoh = BaseFieldWatcher.PrepareListener(AwakeSingleton(36516));
                hoh._RefResolver = BitConverter.ToUInt16(FactoryAnnotationModel._ServerVisitor, 0);                
                hoh.watcherResolver = 0x00;
                if (vis != null)
                {
                    if (vis.Length != 6) throw new Exception(AwakeSingleton(151994) + PrototypeObserverService.PopPublisher(vis));
                    hoh.systemResolver = vis[0];
                    hoh.m_StatusResolver = vis[1];
                    hoh._TagResolver = vis[2];
                    hoh.m_ProductResolver = vis[3];
                    hoh._RuleResolver = vis[4];
                    hoh.comparatorResolver = vis[5];
                }
                if (checkc)
                {
                    hoh.rulesResolver = ProcConsumer.m_RecordPublisher ;
                }
                // With an existing record, tag 0x07 is replaced only when task_Ptr is nonzero;
                // with no record, a new one always gets tag 0x07, even for 0.
                StrategyResolver ss = null;
                if (m_PrinterSerializer.ResetListener() != null && 
                    m_PrinterSerializer.ResetListener()._ComposerResolver != null &&
                    m_PrinterSerializer.ResetListener()._ComposerResolver.Length != 0)
                {
                    ss = new StrategyResolver(m_PrinterSerializer.ResetListener()._ComposerResolver, false);
                    if (task_Ptr != 0) ss.VisitListener(0x07, BitConverter.GetBytes(task_Ptr));
                }
                else
                {
                    ss = new StrategyResolver();
                    ss.VisitListener(0x07, BitConverter.GetBytes(task_Ptr));
                }
                // Encodes with the new record's broadcasterResolver value as the first argument,
                // where the other methods here pass 0x10.
                hoh._ComposerResolver = ss.NewListener((int)hoh.broadcasterResolver, true);
                m_PrinterSerializer.MoveListener(hoh);
            }
            else
            {
                throw new Exception(AwakeSingleton(152064));
            }
        }
        /// <summary>
        /// Serializes every group through RunMap in order, updates the record and passes both to
        /// StrategyPublisher.GetException.
        /// </summary>
        public List<byte> WriteBroadcaster()
        {               
            if (m_PrinterSerializer == null) throw new Exception(AwakeSingleton(157112));

            List<byte> ptr = new List<byte>();
            foreach (List<ModelAdapter> it in _ValSerializer)
            {
                ptr.AddRange(ItemErrorAdapter.RunMap(it));
            }
            StrategyResolver bookkeeper = new StrategyResolver();
            if (m_PrinterSerializer != null &&
                    m_PrinterSerializer.ResetListener() != null &&
                    m_PrinterSerializer.ResetListener()._ComposerResolver != null)
            {
                bookkeeper = new StrategyResolver(m_PrinterSerializer.ResetListener()._ComposerResolver, false);
            }

            // When all four conditions hold, the entry byte count is written into the record,
            // which lets CloneInfo skip exactly that many bytes and find the trailing region
            // appended next, e.g. groups of 400, 400 and 200 bytes store 1000.
            if (ItemErrorAdapter.collectionRole && m_PrinterSerializer.ResetListener() != null && ProcConsumer.ConcatException(m_PrinterSerializer.RateListener()) && m_SetterSerializer >= 0x31)
            {
                uint llama = (uint)ptr.Count;
                bookkeeper.CompareListener(llama);
                m_PrinterSerializer.ResetListener()._ComposerResolver = bookkeeper.NewListener(0x10, true);
                if (_MerchantSerializer == null) _MerchantSerializer = new AttrPageDeSerializer();
                ptr.AddRange(_MerchantSerializer.NewIterator());
            }
            else
            {                
                // Otherwise a nonzero stored count is cleared through tag 0xD1 and re-encoded, so
                // a later CloneInfo finds no trailing region.
                if (bookkeeper.ChangeListener() != 0)
                {
                    bookkeeper.VisitListener(0xD1, null);
                    m_PrinterSerializer.ResetListener()._ComposerResolver = bookkeeper.NewListener(0x10, true);
                }                
            }            
            List<byte> command = StrategyPublisher.GetException(m_PrinterSerializer, ptr);
            
            return command;
        }
        /// <summary>
        /// Returns the same count as GetInfo.
        /// </summary>
        public int CreateBroadcaster()
        {            
            return GetInfo();             
        }        
    }
}
