/*
 * Keeps a table of up to eight typed sections (offset and size) behind a header record named after
 * RequestType.TABL. It either builds the table for one of two CompositionEventState values or
 * parses it from a binary reader, and it can write the table and all payloads back out as one byte
 * image. A new table is empty: all entries hold uint.MaxValue. PublishReader fills an entry after
 * size and capacity checks, and PostReader or NewReader packs the offsets upward from 4096.
 * StopReader serializes the header and table, and ConcatReader places each payload at its offset
 * after them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LantaDex;
using WeldaRex.Consumers;
using WeldaRex.Mappers;
using WeldaRex.Services;
using WeldaRex.Watchers;
using LantaDex.Composer;
using WeldaRex.Rules;
using LantaDex.Models;

namespace WeldaRex.Resolver
{
    public class StubThread
    {
        /// <summary>
        /// Holds the header record; MoveListener stores it and ResetListener returns it. Its
        /// _RefResolver value decides the state and capacity, and its watcherResolver value gives
        /// the byte length of the table that is read.
        /// </summary>
        private AttributeResolver repositoryThread;

        /// <summary>
        /// The section table. ViewReader always rebuilds it as exactly eight entries in a fixed
        /// type order. StopReader writes it in list order and SearchReader reads it back in that
        /// order, so an entry's type comes from its position, not from the stream.
        /// </summary>
        private List<InstanceAnnotationStub> m_ExpressionThread;

        /// <summary>
        /// Each constructor sets these six public entries to fresh Unknown entries; they are
        /// separate objects from the entries in m_ExpressionThread.
        /// </summary>
        public InstanceAnnotationStub m_RegThread;

        public InstanceAnnotationStub m_ModelThread;

        public InstanceAnnotationStub _MessageThread;

        public InstanceAnnotationStub proccesorThread;

        public InstanceAnnotationStub facadeThread;

        public InstanceAnnotationStub m_ManagerThread;

        /// <summary>
        /// Either AP_Code or AP_Parameter. CheckReader uses it in PublishReader to pick the size
        /// limit for each type.
        /// </summary>
        private AdvisorVisitor.CompositionEventState m_TokenThread;

        public AdvisorVisitor.CompositionEventState InitReader()
        {
            return m_TokenThread;
        }

        /// <summary>
        /// Declaration order matters: InterruptReader returns the first name that is a prefix of
        /// its input. TABL names the header, and Unknown marks empty or padding slots.
        /// </summary>
        public enum RequestType
        {
            TABL,
            APP,
            KWS,
            CVC,
            OPS,
            HRS,
            Unknown
        }

        /// <summary>
        /// One table slot: a type, an offset (_CodeAdapter) and a size (proxyAdapter).
        /// uint.MaxValue in either number means the slot is empty.
        /// </summary>
        public class InstanceAnnotationStub : IComparable<InstanceAnnotationStub>
        {
            public RequestType writerAdapter;

            public string m_RecordAdapter;

            public uint _CodeAdapter;

            public uint proxyAdapter;

            public BaseFieldWatcher m_InvocationAdapter;

            public string m_ExporterAdapter;

            public InstanceAnnotationStub()
            {
                InvocationVisitorResolver.PopFilter();
                writerAdapter = RequestType.Unknown;
                m_RecordAdapter = "";
            }

            /// <summary>
            /// Sets the type, offset and size directly; ViewReader uses it with uint.MaxValue for
            /// both numbers to make empty slots.
            /// </summary>
            public InstanceAnnotationStub(RequestType key, uint cust_max, uint third_min)
            {
                InvocationVisitorResolver.PopFilter();
                writerAdapter = RequestType.Unknown;
                m_RecordAdapter = "";
                writerAdapter = key;
                _CodeAdapter = cust_max;
                proxyAdapter = third_min;
            }

            /// <summary>
            /// True only for a slot that has a known type and a real offset and size. For example,
            /// APP with offset 4096 and size 100 gives true, but APP with size uint.MaxValue gives
            /// false.
            /// </summary>
            public bool AwakeComparator()
            {
                if (writerAdapter == RequestType.Unknown)
                {
                    return false;
                }
                if (_CodeAdapter != uint.MaxValue && proxyAdapter != uint.MaxValue)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Joins the type name, the offset and the size with separator strings from
            /// AnnotationAdvisorRule. Both numbers use the same format string.
            /// </summary>
            public override string ToString()
            {
                object obj = ((AnnotationAdvisorRule.AwakeSingleton(16496) + writerAdapter.ToString()) + AnnotationAdvisorRule.AwakeSingleton(203478)) + _CodeAdapter.ToString(AnnotationAdvisorRule.AwakeSingleton(2022));
                uint num = proxyAdapter;
                return ((string)obj) + AnnotationAdvisorRule.AwakeSingleton(199120) + num.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(15762);
            }

            /// <summary>
            /// Orders slots by offset alone, so two slots at the same offset compare equal whatever
            /// their types. A null argument sorts before any slot.
            /// </summary>
            public int CompareTo(InstanceAnnotationStub first)
            {
                if (first == null)
                {
                    return 1;
                }
                uint num = _CodeAdapter;
                uint num2 = first._CodeAdapter;
                if (num == num2)
                {
                    return 0;
                }
                if (num >= num2)
                {
                    return 1;
                }
                return -1;
            }
        }

        /// <summary>
        /// Tries every enum value in declaration order, including Unknown, and returns the first
        /// whose name starts the string. "KWS01" gives KWS, and a string with no matching prefix
        /// gives Unknown. A null reference throws on StartsWith.
        /// </summary>
        public static RequestType InterruptReader(string reference)
        {
            RequestType[] array = (RequestType[])Enum.GetValues(typeof(RequestType));
            foreach (RequestType requestType in array)
            {
                if (reference.StartsWith(requestType.ToString()))
                {
                    return requestType;
                }
            }
            return RequestType.Unknown;
        }

        /// <summary>
        /// Returns the largest payload size PublishReader accepts for a type in the given state.
        /// Any state other than AP_Code or AP_Parameter throws.
        /// </summary>
        public static uint CheckReader(AdvisorVisitor.CompositionEventState init, RequestType selection)
        {
            if (init == AdvisorVisitor.CompositionEventState.AP_Code)
            {
                return CalculateReader(selection);
            }
            if (init == AdvisorVisitor.CompositionEventState.AP_Parameter)
            {
                return InsertReader(selection);
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169286) + init.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) + selection.ToString());
        }

        /// <summary>
        /// Limits for AP_Code: APP gets 28672, and KWS, CVC, OPS and HRS each get 36864. TABL and
        /// Unknown throw.
        /// </summary>
        public static uint CalculateReader(RequestType config)
        {
            if (config == RequestType.APP)
            {
                return 28672u;
            }
            if (config == RequestType.KWS)
            {
                return 36864u;
            }
            if (config == RequestType.CVC)
            {
                return 36864u;
            }
            if (config == RequestType.OPS)
            {
                return 36864u;
            }
            if (config == RequestType.HRS)
            {
                return 36864u;
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169316) + config.ToString());
        }

        /// <summary>
        /// Limits for AP_Parameter. APP gets 0, so PublishReader rejects any APP payload in this
        /// state, because it only accepts non-empty payloads. KWS and CVC get 122880, OPS and HRS
        /// get 32768, and TABL and Unknown throw.
        /// </summary>
        public static uint InsertReader(RequestType res)
        {
            if (res == RequestType.APP)
            {
                return 0u;
            }
            if (res == RequestType.KWS)
            {
                return 122880u;
            }
            if (res == RequestType.CVC)
            {
                return 122880u;
            }
            if (res == RequestType.OPS)
            {
                return 32768u;
            }
            if (res == RequestType.HRS)
            {
                return 32768u;
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169316) + res.ToString());
        }

        /// <summary>
        /// Builds a new, empty table for one state. The state is checked before the header is
        /// touched, so an invalid state throws without changing the header.
        /// </summary>
        public StubThread(AdvisorVisitor.CompositionEventState last)
        {
            InvocationVisitorResolver.PopFilter();
            repositoryThread = new AttributeResolver();
            m_ExpressionThread = new List<InstanceAnnotationStub>();
            m_RegThread = new InstanceAnnotationStub();
            m_ModelThread = new InstanceAnnotationStub();
            _MessageThread = new InstanceAnnotationStub();
            proccesorThread = new InstanceAnnotationStub();
            facadeThread = new InstanceAnnotationStub();
            m_ManagerThread = new InstanceAnnotationStub();
            m_TokenThread = AdvisorVisitor.CompositionEventState.AP_Code;
            if (last != AdvisorVisitor.CompositionEventState.AP_Code && last != AdvisorVisitor.CompositionEventState.AP_Parameter)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169366));
            }
            m_TokenThread = last;
            // The first two bytes of the state's byte array become _RefResolver. SearchReader and
            // UpdateReader later turn that value back into a state.
            byte[] byArray = FactoryAnnotationModel.ComputeDatabase(last);
            repositoryThread.MoveListener(BaseFieldWatcher.PrepareListener(RequestType.TABL.ToString()));
            repositoryThread.ResetListener()._RefResolver = BitConverter.ToUInt16(byArray, 0);
            repositoryThread.ResetListener().CancelListener(new byte[6]
            {
            2,
            2,
            0,
            0,
            0,
            0
            });
            repositoryThread.ResetListener().rulesResolver = ProcConsumer.m_RecordPublisher;
            // The header's m_InfoResolver comes from the first four bytes of one of two
            // FactoryAnnotationModel arrays, chosen by state.
            if (last == AdvisorVisitor.CompositionEventState.AP_Code)
            {
                repositoryThread.ResetListener().m_InfoResolver = BitConverter.ToUInt32(FactoryAnnotationModel.predicateVisitor, 0);
            }
            else if (last == AdvisorVisitor.CompositionEventState.AP_Parameter)
            {
                repositoryThread.ResetListener().m_InfoResolver = BitConverter.ToUInt32(FactoryAnnotationModel.m_AccountVisitor, 0);
            }
            // Fills the table with eight empty slots; without this the list would stay empty and
            // every lookup would fail.
            ViewReader();
        }

        /// <summary>
        /// Parses a serialized image from a byte array. The reader is disposed right after parsing,
        /// so SearchReader reads every payload it needs before returning. When verifycaller is
        /// true, only the header and the table are read.
        /// </summary>
        public StubThread(byte[] value, bool verifycaller = false)
        {
            InvocationVisitorResolver.PopFilter();
            repositoryThread = new AttributeResolver();
            m_ExpressionThread = new List<InstanceAnnotationStub>();
            m_RegThread = new InstanceAnnotationStub();
            m_ModelThread = new InstanceAnnotationStub();
            _MessageThread = new InstanceAnnotationStub();
            proccesorThread = new InstanceAnnotationStub();
            facadeThread = new InstanceAnnotationStub();
            m_ManagerThread = new InstanceAnnotationStub();
            m_TokenThread = AdvisorVisitor.CompositionEventState.AP_Code;
            using (BinaryReader instance = new BinaryReader((Stream)new MemoryStream(value)))
            {
                SearchReader(instance, verifycaller);
            }
        }

        /// <summary>
        /// Parses from the caller's reader without disposing it. SearchReader moves its position to
        /// 0 before each payload it reads.
        /// </summary>
        public StubThread(BinaryReader instance, bool containsreg = false)
        {
            InvocationVisitorResolver.PopFilter();
            repositoryThread = new AttributeResolver();
            m_ExpressionThread = new List<InstanceAnnotationStub>();
            m_RegThread = new InstanceAnnotationStub();
            m_ModelThread = new InstanceAnnotationStub();
            _MessageThread = new InstanceAnnotationStub();
            proccesorThread = new InstanceAnnotationStub();
            facadeThread = new InstanceAnnotationStub();
            m_ManagerThread = new InstanceAnnotationStub();
            m_TokenThread = AdvisorVisitor.CompositionEventState.AP_Code;
            SearchReader(instance, containsreg);
        }

        /// <summary>
        /// Clears the list first, so calling this again resets the table. It then adds six slots in
        /// the order APP, KWS, CVC, HRS, Unknown, OPS and pads with Unknown slots until there are
        /// eight. All offsets and sizes are uint.MaxValue.
        /// </summary>
        private void ViewReader()
        {
            m_ExpressionThread.Clear();
            List<InstanceAnnotationStub> list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.APP, uint.MaxValue, uint.MaxValue));
            list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.KWS, uint.MaxValue, uint.MaxValue));
            list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.CVC, uint.MaxValue, uint.MaxValue));
            list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.HRS, uint.MaxValue, uint.MaxValue));
            list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.Unknown, uint.MaxValue, uint.MaxValue));
            list = m_ExpressionThread;
            list.Add(new InstanceAnnotationStub(RequestType.OPS, uint.MaxValue, uint.MaxValue));
            InstanceAnnotationStub item = default(InstanceAnnotationStub);
            for (int i = 0; m_ExpressionThread.Count < 8; i++)
            {
                item = new InstanceAnnotationStub();
                item.writerAdapter = RequestType.Unknown;
                item._CodeAdapter = uint.MaxValue;
                item.proxyAdapter = uint.MaxValue;
                m_ExpressionThread.Add(item);
            }
        }

        /// <summary>
        /// Reads the header and picks the state from _RefResolver; a value matching neither known
        /// array throws. The header name must equal "TABL". Then up to eight 8-byte entries are
        /// read into the existing slots, and their payloads are read unless removecfg is true.
        /// </summary>
        private void SearchReader(BinaryReader ident, bool removecfg)
        {
            repositoryThread.MoveListener(BaseFieldWatcher.SortListener(ident, true));
            if (repositoryThread.ResetListener()._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_ValVisitor, 0))
            {
                m_TokenThread = AdvisorVisitor.CompositionEventState.AP_Code;
            }
            else if (repositoryThread.ResetListener()._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor, 0))
            {
                m_TokenThread = AdvisorVisitor.CompositionEventState.AP_Parameter;
            }
            else
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169394));
            }
            if (!repositoryThread.ResetListener().PatchListener().Equals(RequestType.TABL.ToString()))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169422));
            }
            uint watcherResolver = repositoryThread.ResetListener().watcherResolver;
            // The slots are reset before reading, so slots beyond the stored table length stay
            // empty.
            ViewReader();
            int num = 0;
            int num2 = 0;
            // Stops at the eighth slot or once the table length is used up. For example,
            // watcherResolver 48 reads six entries and leaves two empty, and any value above 64
            // still reads only eight.
            while (num < m_ExpressionThread.Count && num2 < watcherResolver)
            {
                InstanceAnnotationStub task = m_ExpressionThread[num];
                RunReader(task, ident);
                num++;
                num2 += 8;
            }
            if (removecfg)
            {
                return;
            }
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.AwakeComparator())
                {
                    // Setting Position to 0 and then seeking by the offset from Current gives an
                    // absolute seek to the offset.
                    ident.BaseStream.Position = 0L;
                    ident.BaseStream.Seek((long)m_Expression._CodeAdapter, SeekOrigin.Current);
                    // Limits the read to the bytes left in the stream, never below zero. For
                    // example, with length 5000, offset 4096 and size 2000, the space left is 904,
                    // so 904 bytes are read. An offset past the end gives an empty array.
                    long available = ident.BaseStream.Length - (long)m_Expression._CodeAdapter;
                    int count = (int)Math.Max(0L, Math.Min((long)m_Expression.proxyAdapter, available));
                    byte[] item = ident.ReadBytes(count);
                    CompareReader(m_Expression, item);
                }
            }
        }

        /// <summary>
        /// Parses a payload into the slot's watcher, copies the watcher's name into
        /// m_RecordAdapter, and stores the result of PrintDatabase over the whole payload as
        /// _PolicyResolver.
        /// </summary>
        private void CompareReader(InstanceAnnotationStub config, byte[] vis)
        {
            try
            {
                using (BinaryReader instance = new BinaryReader((Stream)new MemoryStream(vis)))
                {
                    config.m_InvocationAdapter = BaseFieldWatcher.SortListener(instance, true);
                    config.m_RecordAdapter = config.m_InvocationAdapter.PatchListener();
                }
                List<byte> list = new List<byte>();
                list.AddRange(vis);
                config.m_InvocationAdapter._PolicyResolver = InterceptorAdvisorMapper.PrintDatabase(list, false, false).ToArray();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                string text = AnnotationAdvisorRule.AwakeSingleton(31296);
                if (message == null || !message.Equals(text))
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the header first, then the watcher of each valid slot in table order. Slots
        /// whose payload was never parsed, such as after a removecfg read, are left out.
        /// </summary>
        public List<BaseFieldWatcher> ChangeReader()
        {
            List<BaseFieldWatcher> list = new List<BaseFieldWatcher>();
            list.Add(repositoryThread.ResetListener());
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.AwakeComparator() && m_Expression.m_InvocationAdapter != null)
                {
                    list.Add(m_Expression.m_InvocationAdapter);
                }
            }
            return list;
        }

        /// <summary>
        /// Stores or resizes the slot for a type. The checks run in this order: the type is not
        /// Unknown or TABL, the payload is non-empty, the payload fits the type's limit for the
        /// current state, and the table fits the capacity. Only then is the first slot of that type
        /// changed.
        /// </summary>
        public InstanceAnnotationStub PublishReader(RequestType ident, BaseFieldWatcher second, bool validatethird)
        {
            if (ident == RequestType.Unknown)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169474));
            }
            if (ident == RequestType.TABL)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169516));
            }
            if (second._PolicyResolver == null || second._PolicyResolver.Length == 0)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169550));
            }
            // num is the type's limit, not the payload length, so later steps size the slot for
            // the largest allowed payload.
            uint num = CheckReader(m_TokenThread, ident);
            if (second._PolicyResolver.Length > num)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169580));
            }
            // Capacity is checked with the limit as the new size. If the type already has a valid
            // slot, ReflectReader counts that slot's current size instead.
            if (ReflectReader(ident, num))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169652));
            }
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter == ident)
                {
                    if (validatethird)
                    {
                        // Appends the slot after all laid-out slots. In this branch only the
                        // offset and size change, and the slot's watcher is left as it was.
                        NewReader(m_Expression, num);
                    }
                    else
                    {
                        m_Expression.proxyAdapter = num;
                        m_Expression.m_InvocationAdapter = second;
                        // Packs all offsets again, so slots after this one move when its size
                        // changes.
                        PostReader();
                    }
                    return m_Expression;
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169706) + ident.ToString());
        }

        /// <summary>
        /// Adds 4096 plus the sizes of all valid slots, plus col_min unless type v already has a
        /// valid slot, and reports whether the total exceeds UpdateReader. For example, in AP_Code
        /// with one valid slot of size 100000 and a new APP of 28672, the total is 132768, which is
        /// not above 262144, so it returns false.
        /// </summary>
        public bool ReflectReader(RequestType v = RequestType.Unknown, uint col_min = 0u)
        {
            int num = UpdateReader();
            uint num2 = 4096u;
            bool flag = false;
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.AwakeComparator())
                {
                    num2 += m_Expression.proxyAdapter;
                    if (m_Expression.writerAdapter == v)
                    {
                        flag = true;
                    }
                }
            }
            if (!flag)
            {
                num2 += col_min;
            }
            if ((long)num2 > (long)num)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Capacity of the whole image, taken from the header's _RefResolver: 262144 for AP_Code
        /// and 380928 for AP_Parameter. Any other state throws.
        /// </summary>
        public int UpdateReader()
        {
            AdvisorVisitor.CompositionEventState compositionEventState = FactoryAnnotationModel.ValidateDatabase(repositoryThread.ResetListener()._RefResolver);
            if (compositionEventState == AdvisorVisitor.CompositionEventState.AP_Code)
            {
                return 262144;
            }
            if (compositionEventState == AdvisorVisitor.CompositionEventState.AP_Parameter)
            {
                return 380928;
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169740) + compositionEventState.ToString());
        }

        /// <summary>
        /// Empties every slot but keeps its type, so PublishReader can fill it again. Once all
        /// slots are cleared, PostReader has nothing left to lay out.
        /// </summary>
        public void DestroyReader()
        {
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                m_Expression._CodeAdapter = uint.MaxValue;
                m_Expression.proxyAdapter = uint.MaxValue;
                m_Expression.m_InvocationAdapter = null;
                m_Expression.m_RecordAdapter = "";
                PostReader();
            }
        }

        /// <summary>
        /// Empties only the first slot of the given type and packs the remaining slots again, so
        /// later slots move down. Returns false if no slot has that type.
        /// </summary>
        public bool CallReader(RequestType init)
        {
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter == init)
                {
                    m_Expression._CodeAdapter = uint.MaxValue;
                    m_Expression.proxyAdapter = uint.MaxValue;
                    m_Expression.m_InvocationAdapter = null;
                    m_Expression.m_RecordAdapter = "";
                    PostReader();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first slot of that type, or null. The slot is the live object, so changes to
        /// it change the table.
        /// </summary>
        public InstanceAnnotationStub VisitReader(RequestType res)
        {
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter == res)
                {
                    return m_Expression;
                }
            }
            return null;
        }

        /// <summary>
        /// Lays out every slot that has a known type and a size, starting at 4096, and then puts
        /// res at the end. Because res is overwritten last, it ends up after the others even if it
        /// was counted in the loop.
        /// </summary>
        private void NewReader(InstanceAnnotationStub res, uint row_ord)
        {
            uint num = 4096u;
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter != RequestType.Unknown && m_Expression.proxyAdapter != uint.MaxValue)
                {
                    m_Expression._CodeAdapter = num;
                    num += m_Expression.proxyAdapter;
                }
            }
            res._CodeAdapter = num;
            res.proxyAdapter = row_ord;
        }

        /// <summary>
        /// Places slots one after another in list order, starting at 4096. For example, KWS of size
        /// 100 and CVC of size 50 get offsets 4096 and 4196. A slot counts if it has a known type
        /// and a size, even when its offset is still uint.MaxValue.
        /// </summary>
        private void PostReader()
        {
            uint num = 4096u;
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter != RequestType.Unknown && m_Expression.proxyAdapter != uint.MaxValue)
                {
                    m_Expression._CodeAdapter = num;
                    num += m_Expression.proxyAdapter;
                }
            }
        }

        /// <summary>
        /// Reads two 32-bit values from the stream, the offset and then the size.
        /// </summary>
        private void RunReader(InstanceAnnotationStub task, BinaryReader col)
        {
            task._CodeAdapter = col.ReadUInt32();
            task.proxyAdapter = col.ReadUInt32();
        }

        /// <summary>
        /// The array is new, but its elements are the same slot objects as in the table.
        /// </summary>
        public InstanceAnnotationStub[] SelectReader()
        {
            return m_ExpressionThread.ToArray();
        }

        /// <summary>
        /// Writes each of the eight slots as a 4-byte offset and a 4-byte size in list order, 64
        /// bytes in all, including empty slots, and hands them to GetException with the header.
        /// </summary>
        public List<byte> StopReader()
        {
            if (repositoryThread == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169780));
            }
            List<byte> list = new List<byte>();
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                list.AddRange(BitConverter.GetBytes(m_Expression._CodeAdapter));
                list.AddRange(BitConverter.GetBytes(m_Expression.proxyAdapter));
            }
            return StrategyPublisher.GetException(repositoryThread, list);
        }

        /// <summary>
        /// The image length is the largest offset plus size among valid slots, and never less than
        /// 4096. For example, slots ending at 4196 and 4246 give 4246.
        /// </summary>
        public List<byte> ConcatReader()
        {
            int num = 4096;
            foreach (InstanceAnnotationStub m_Expression in m_ExpressionThread)
            {
                if (m_Expression.writerAdapter != RequestType.Unknown && m_Expression._CodeAdapter != uint.MaxValue && m_Expression.proxyAdapter != uint.MaxValue)
                {
                    int num2 = (int)(m_Expression._CodeAdapter + m_Expression.proxyAdapter);
                    if (num2 > num)
                    {
                        num = num2;
                    }
                }
            }
            // The serialized header and table and the computed length go to LogoutSerializer. Each
            // slot's stored payload is then copied into the result at that slot's offset.
            byte[] array = PrototypeObserverService.LogoutSerializer(StopReader().ToArray(), num);
            foreach (InstanceAnnotationStub m_Expression2 in m_ExpressionThread)
            {
                if (m_Expression2.writerAdapter != RequestType.Unknown && m_Expression2._CodeAdapter != uint.MaxValue && m_Expression2.proxyAdapter != uint.MaxValue && m_Expression2.m_InvocationAdapter != null && m_Expression2.m_InvocationAdapter._PolicyResolver != null)
                {
                    // Copies the full _PolicyResolver length, not the slot size, starting at the
                    // slot's offset.
                    Array.Copy(m_Expression2.m_InvocationAdapter._PolicyResolver, 0L, array, m_Expression2._CodeAdapter, m_Expression2.m_InvocationAdapter._PolicyResolver.Length);
                }
            }
            List<byte> list = new List<byte>();
            list.AddRange(array);
            return list;
        }
    }
}
