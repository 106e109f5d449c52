/*
 * Builds, reads and rewrites a binary table image made of a header record, a directory of eight
 * slots, and section payloads placed at or after byte 4096. Each slot holds a kind, an offset and
 * a size. One constructor makes an empty table for a task kind. The others parse an existing
 * image: they set the task kind from the header id, load the slot pairs and, unless told not to,
 * read each valid slot's bytes. VerifyPage, AssetPage and PatchPage change slots and repack their
 * offsets. InstantiatePage writes the header, the directory and the payloads back out as one byte
 * list. Both the per-kind size limits and the total-size ceiling depend on the task kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.Listeners;
using WeldaRex.Candidates;
using WeldaRex.Specifications;
using WeldaRex.Objects;
using LantaDex.Visitors;
using LantaDex.Roles;
using LantaDex.Identifiers;
using LantaDex.Writers;

using DWORD = System.UInt32;

namespace WeldaRex.Common
{
    /// <summary>
    /// Owns one header and one fixed eight-slot directory; every method works on that shared state.
    /// </summary>
    public class SetterExporter
    {
        #region member variable
        /// <summary>
        /// The header record. DisableParser gives the ValueCandidate whose id (m_ProxyWrapper),
        /// name and directory length (_SerializerWrapper) are read and written here.
        /// </summary>
        AnnotationWrapperSpec m_ContextExporter;
        /// <summary>
        /// The directory. After RatePage it holds exactly eight slots in a fixed kind order, and
        /// list order is also the order in which the offset/size pairs are stored.
        /// </summary>
        List<ManagerWrapperSpec> m_DicExporter;
        public ManagerWrapperSpec eventExporter;
        public ManagerWrapperSpec m_PolicyExporter;
        public ManagerWrapperSpec helperExporter;
        public ManagerWrapperSpec strategyExporter;
        public ManagerWrapperSpec m_TemplateExporter;
        public ManagerWrapperSpec proxyExporter;
        #endregion
        #region message
        /// <summary>
        /// Message texts are fetched by number from CallbackProduct on each access and used only as
        /// exception text.
        /// </summary>
        static string DEBUG_MESSAGE { get { return CallbackProduct.ConnectDatabase(178928); } }
        static string DEBUG_MESSAGE2 { get { return CallbackProduct.ConnectDatabase(6312); } }
        static string DEBUG_MESSAGE3 { get { return CallbackProduct.ConnectDatabase(178958); } }
        static string WRONG_TABLE { get { return CallbackProduct.ConnectDatabase(179008); } }
        static string NO_TASK { get { return CallbackProduct.ConnectDatabase(179036); } }
        static string NO_TABLE { get { return CallbackProduct.ConnectDatabase(179064); } }
        static string DEBUG_TAG_3 { get { return CallbackProduct.ConnectDatabase(31114); } }
        static string DEBUG_TAG_4 { get { return CallbackProduct.ConnectDatabase(179116); } }
        static string DEBUG_TAG_5 { get { return CallbackProduct.ConnectDatabase(179158); } }
        static string DEBUG_TAG_6 { get { return CallbackProduct.ConnectDatabase(179192); } }
        static string DEBUG_TAG_7 { get { return CallbackProduct.ConnectDatabase(179222); } }
        static string DEBUG_TAG_8 { get { return CallbackProduct.ConnectDatabase(179294); } }
        static string DEBUG_TAG_9 { get { return CallbackProduct.ConnectDatabase(179348); } }
        static string DEBUG_TAG_10 { get { return CallbackProduct.ConnectDatabase(179382); } }
        static string DEBUG_TAG_11 { get { return CallbackProduct.ConnectDatabase(179422); } }
        static string DEBUG_TAG_12 { get { return CallbackProduct.ConnectDatabase(179454); } }
        static string DEBUG_TAG_13 { get { return CallbackProduct.ConnectDatabase(179466); } }
        static string DEBUG_TAG_14 { get { return CallbackProduct.ConnectDatabase(179482); } }
        static string TOKEN_SIZE_ERROR { get { return CallbackProduct.ConnectDatabase(179526); } }
        #endregion
        #region property
        /// <summary>
        /// Task kind of this table. It starts as AP_Code and is replaced by the constructor or by
        /// the header id.
        /// </summary>
        ServiceWrapperSpec.TaskPriority m_TaskExporter;
        public ServiceWrapperSpec.TaskPriority SelectPage()
        {
            return m_TaskExporter;
        }
        #endregion
        #region enum
        /// <summary>
        /// Section kinds. TABL names the header record itself, and Unknown marks spare or
        /// unrecognised slots.
        /// </summary>
        public enum TokenStubListener
        {
            TABL = 0, APP, KWS, CVC, OPS, HRS, Unknown
        }
        #endregion
        #region static function
        /// <summary>
        /// Matches the name by prefix, trying kinds in declaration order, and the first match wins.
        /// For example "KWS01" gives KWS and "TABLE" gives TABL. An empty or unmatched name gives
        /// Unknown.
        /// </summary>
        public static TokenStubListener ForgotPage(string first)
        {
            TokenStubListener[] array = (TokenStubListener[])Enum.GetValues(typeof(TokenStubListener));
            foreach (TokenStubListener each in array)
            {
                string temp = each.ToString();
                if (first.StartsWith(temp))
                {
                    return each;
                }
            }
            return TokenStubListener.Unknown;
        }

        /// <summary>
        /// Returns the byte limit for one section kind. AP_Code reads from CancelPage and
        /// AP_Parameter from ListPage; any other task kind throws. For example, AP_Parameter with
        /// OPS gives 32768.
        /// </summary>
        public static DWORD PublishPage(ServiceWrapperSpec.TaskPriority init, TokenStubListener visitor)
        {
            if (init == ServiceWrapperSpec.TaskPriority.AP_Code) return CancelPage(visitor);
            else if (init == ServiceWrapperSpec.TaskPriority.AP_Parameter) return ListPage(visitor);
            else throw new Exception(DEBUG_MESSAGE + init.ToString() + DEBUG_MESSAGE2 + visitor.ToString());
        }

        /// <summary>
        /// Limits under AP_Code. TABL and Unknown have no limit and throw.
        /// </summary>
        public static DWORD CancelPage(TokenStubListener param)
        {
            if (param == TokenStubListener.APP) return 28672;
            else if (param == TokenStubListener.KWS) return 36864;
            else if (param == TokenStubListener.CVC) return 36864;
            else if (param == TokenStubListener.OPS) return 36864;
            else if (param == TokenStubListener.HRS) return 36864;
            else throw new Exception(DEBUG_MESSAGE3 + param.ToString());
        }

        /// <summary>
        /// Limits under AP_Parameter. APP gives 0 here, so any non-empty APP payload fails the
        /// length checks in VerifyPage and CountPage.
        /// </summary>
        public static DWORD ListPage(TokenStubListener last)
        {
            if (last == TokenStubListener.APP) return 0;
            else if (last == TokenStubListener.KWS) return 122880;
            else if (last == TokenStubListener.CVC) return 122880;
            else if (last == TokenStubListener.OPS) return 32768;
            else if (last == TokenStubListener.HRS) return 32768;
            else throw new Exception(DEBUG_MESSAGE3 + last.ToString());
        }
        #endregion
        #region constructor
        /// <summary>
        /// Creates an empty table for a task kind; only AP_Code and AP_Parameter are accepted.
        /// </summary>
        public SetterExporter(ServiceWrapperSpec.TaskPriority value)
        {
            ReaderProduct.FlushInitializer();
            m_ContextExporter = new AnnotationWrapperSpec();
            m_DicExporter = new List<ManagerWrapperSpec>();
            eventExporter = new ManagerWrapperSpec();
            m_PolicyExporter = new ManagerWrapperSpec();
            helperExporter = new ManagerWrapperSpec();
            strategyExporter = new ManagerWrapperSpec();
            m_TemplateExporter = new ManagerWrapperSpec();
            proxyExporter = new ManagerWrapperSpec();
            m_TaskExporter = ServiceWrapperSpec.TaskPriority.AP_Code;
            if (value != ServiceWrapperSpec.TaskPriority.AP_Code && value != ServiceWrapperSpec.TaskPriority.AP_Parameter)
            {
                throw new Exception(WRONG_TABLE);
            }
            m_TaskExporter = value;
            // The header id bytes come from GlobalWorker for this kind. Their first two bytes
            // become m_ProxyWrapper, which ComparePage and MapPage later map back to the task
            // kind.
            byte[] temp = GlobalWorker.CallConnection(value);
            // Naming the header TABL lets ComparePage's name check accept this table when it is
            // read back.
            m_ContextExporter.TestParser(ValueCandidate.CloneParser(TokenStubListener.TABL.ToString()));
            m_ContextExporter.DisableParser().m_ProxyWrapper = BitConverter.ToUInt16(temp, 0);
            m_ContextExporter.DisableParser().ResolveParser(new byte[] {2, 2, 0, 0, 0, 0 });
            m_ContextExporter.DisableParser().dicWrapper = ReaderProccesorRole.m_ObserverServer;
            // The constructor already rejected every other kind, so exactly one of these two
            // branches runs.
            if (value == ServiceWrapperSpec.TaskPriority.AP_Code) m_ContextExporter.DisableParser().m_SetterWrapper = BitConverter.ToUInt32(GlobalWorker.clientWorker, 0);
            else if (value == ServiceWrapperSpec.TaskPriority.AP_Parameter) m_ContextExporter.DisableParser().m_SetterWrapper = BitConverter.ToUInt32(GlobalWorker._PrinterWorker, 0);
            // Fills the directory with eight empty slots.
            RatePage();
        }
        /// <summary>
        /// Parses an image held in a byte array. Passing ispol as true loads only the header and
        /// the directory, not the payloads.
        /// </summary>
        public SetterExporter(Byte[] setup, bool ispol = false)
        {
            ReaderProduct.FlushInitializer();
            m_ContextExporter = new AnnotationWrapperSpec();
            m_DicExporter = new List<ManagerWrapperSpec>();
            eventExporter = new ManagerWrapperSpec();
            m_PolicyExporter = new ManagerWrapperSpec();
            helperExporter = new ManagerWrapperSpec();
            strategyExporter = new ManagerWrapperSpec();
            m_TemplateExporter = new ManagerWrapperSpec();
            proxyExporter = new ManagerWrapperSpec();
            m_TaskExporter = ServiceWrapperSpec.TaskPriority.AP_Code;
            using (BinaryReader def = new BinaryReader(new MemoryStream(setup))) //using으로 선언된 메모리 stream은 다 쓴 후 메모리 반납됩니다.
            {
                ComparePage(def, ispol);
            }
        }

        /// <summary>
        /// Parses an image from a reader. Payload offsets are measured from stream position 0, so
        /// the image must start at the beginning of the reader's stream.
        /// </summary>
        public SetterExporter(BinaryReader res, bool isvisitor = false)
        {
            ReaderProduct.FlushInitializer();
            m_ContextExporter = new AnnotationWrapperSpec();
            m_DicExporter = new List<ManagerWrapperSpec>();
            eventExporter = new ManagerWrapperSpec();
            m_PolicyExporter = new ManagerWrapperSpec();
            helperExporter = new ManagerWrapperSpec();
            strategyExporter = new ManagerWrapperSpec();
            m_TemplateExporter = new ManagerWrapperSpec();
            proxyExporter = new ManagerWrapperSpec();
            m_TaskExporter = ServiceWrapperSpec.TaskPriority.AP_Code;
            ComparePage(res, isvisitor);
        }

        /// <summary>
        /// Resets the directory to APP, KWS, CVC, HRS, Unknown and OPS, then pads it with Unknown
        /// slots up to eight. Every slot gets MaxValue offset and size, which means empty. Slot
        /// kinds come from this order, never from the file.
        /// </summary>
        void RatePage()
        {
            m_DicExporter.Clear();
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.APP, DWORD.MaxValue, DWORD.MaxValue));
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.KWS, DWORD.MaxValue, DWORD.MaxValue));
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.CVC, DWORD.MaxValue, DWORD.MaxValue));
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.HRS, DWORD.MaxValue, DWORD.MaxValue));
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.Unknown, DWORD.MaxValue, DWORD.MaxValue));
            m_DicExporter.Add(new ManagerWrapperSpec(TokenStubListener.OPS, DWORD.MaxValue, DWORD.MaxValue));
            // Runs until the list holds eight slots, which adds two spares after the six above.
            for (int i = 0; m_DicExporter.Count < 8; i++)
            {
                ManagerWrapperSpec temp = new ManagerWrapperSpec();
                temp.getterCallback = TokenStubListener.Unknown;
                temp._ThreadCallback = DWORD.MaxValue;
                temp.m_StateCallback = DWORD.MaxValue;
                m_DicExporter.Add(temp);
            }
        }

        void ComparePage(BinaryReader res, bool removeselection)
        {
            (m_ContextExporter).TestParser(ValueCandidate.CollectParser(res, true));
            // Maps the header id to a task kind; an id that matches neither kind throws NO_TASK.
            if (m_ContextExporter.DisableParser().m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.m_RefWorker,0))
            {
                m_TaskExporter = ServiceWrapperSpec.TaskPriority.AP_Code;
            }
            else if (m_ContextExporter.DisableParser().m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker._AttributeWorker, 0))
            {
                m_TaskExporter = ServiceWrapperSpec.TaskPriority.AP_Parameter;
            }
            else
            {
                throw new Exception(NO_TASK);
            }
            // The header must be named TABL, otherwise the image is rejected.
            if (!m_ContextExporter.DisableParser().PrintParser().Equals(TokenStubListener.TABL.ToString()))
            {
                throw new Exception(NO_TABLE);
            }
            // This is the directory length in bytes, at 8 bytes per pair, rounded up and capped at
            // eight slots. For example, 48 reads six pairs and 50 reads seven. Slots that are not
            // read stay empty.
            DWORD i = m_ContextExporter.DisableParser()._SerializerWrapper;
            // The slots are reset before reading, so each pair read only overwrites the offset and
            // size of the slot at that position.
            RatePage();
            for (int k = 0, countme = 0; k < m_DicExporter.Count && countme < (long)i; k++, countme += 8)
            {
                ManagerWrapperSpec each = m_DicExporter[k];
                StartPage(each, res);
            }
            // When true, each _ClassCallback stays null, so PostPage then returns only the header.
            if (removeselection)
                return;
            foreach (ManagerWrapperSpec eachtypereader in m_DicExporter)
            {
                if (!eachtypereader.ConnectTokenizer()) continue;
                // Setting Position to 0 and then seeking from Current makes the offset absolute
                // within the stream.
                res.BaseStream.Position = 0;
                res.BaseStream.Seek(eachtypereader._ThreadCallback, SeekOrigin.Current);
                // If the stream ends early, ReadBytes returns fewer bytes than the stored size.
                byte[] read_temp = res.ReadBytes((int)eachtypereader.m_StateCallback);
                InsertPage(eachtypereader, read_temp);
            }
        }

        /// <summary>
        /// Parses a payload's own header into a ValueCandidate and caches its name. The full
        /// payload bytes, including the part the parser consumed, then pass through
        /// ResolveConnection, and the result is stored as testsWrapper, which InstantiatePage
        /// copies back as is.
        /// </summary>
        void InsertPage(ManagerWrapperSpec reference, byte[] second)
        {
            try
            {
                using (BinaryReader source = new BinaryReader(new MemoryStream(second)))
                {
                    reference._ClassCallback = ValueCandidate.CollectParser(source, true);
                    reference._SerializerCallback = reference._ClassCallback.PrintParser();
                }
                List<byte> all_list = new List<byte>();
                all_list.AddRange(second);
                reference._ClassCallback.testsWrapper = WorkerStubObject.ResolveConnection(all_list, false, false).ToArray();
            }
            catch (Exception e)
            {
                if (e.Message != null && e.Message.Equals(DEBUG_TAG_3))
                {
                    // An exception whose message equals DEBUG_TAG_3 is swallowed. The slot keeps
                    // whatever was assigned before the failure and reading continues with the next
                    // slot. Any other exception is rethrown.
                    return;
                }
                throw e;
            }
        }
        #endregion
        #region read function
        /// <summary>
        /// Returns the header first, then the parsed sections in slot order. Slots that are valid
        /// but have no parsed payload are left out.
        /// </summary>
        public List<ValueCandidate> PostPage()
        {
            List<ValueCandidate> result = new List<ValueCandidate>();
            result.Add(m_ContextExporter.DisableParser());
            foreach (ManagerWrapperSpec callers in m_DicExporter)
            {
                if (callers.ConnectTokenizer() && callers._ClassCallback != null)
                {
                    result.Add(callers._ClassCallback);
                }
            }
            return result;
        }
        #endregion
        #region write functions

        /// <summary>
        /// Checks run in this order: kind, non-empty payload, the per-kind limit, then the total
        /// ceiling. With copen true, the slot only reserves space at the end and no payload is
        /// attached. Otherwise the payload is attached and all offsets are repacked.
        /// </summary>
        public ManagerWrapperSpec VerifyPage(TokenStubListener key, ValueCandidate second, bool copen)
        {
            if (key == TokenStubListener.Unknown) throw new Exception(DEBUG_TAG_4);
            if (key == TokenStubListener.TABL) throw new Exception(DEBUG_TAG_5);
            if (second.testsWrapper == null || second.testsWrapper.Length == 0) throw new Exception(DEBUG_TAG_6);

            // For example, under AP_Code a KWS payload may be up to 36864 bytes, so a 40000-byte
            // payload throws DEBUG_TAG_7.
            DWORD offhit = PublishPage(m_TaskExporter, key);
            if (second.testsWrapper.Length > offhit)
            {
                throw new Exception(DEBUG_TAG_7);
            }
            // If the kind already holds a valid slot, its current size is counted instead of
            // offhit.
            if (ComputePage(key, offhit))
            {
                throw new Exception(DEBUG_TAG_8);
            }
            foreach (ManagerWrapperSpec searching in m_DicExporter)
            {
                if (searching.getterCallback == key)
                {
                    if (copen)
                    {
                        SearchPage(searching, offhit);
                    }
                    else
                    {
                        // The size recorded is the kind's full limit, not the payload length, so
                        // each section reserves its maximum space in the image.
                        searching.m_StateCallback = offhit;
                        searching._ClassCallback = second;
                        ConcatPage();
                    }
                    return searching;
                }
            }
            throw new Exception(DEBUG_TAG_9 + key.ToString());
        }

        /// <summary>
        /// Adds 4096 to the sizes of all valid slots, plus resultcount if the key has no valid slot
        /// yet, and returns true when the sum exceeds MapPage. For example, under AP_Code with APP
        /// (28672) and KWS (36864) present, adding CVC (36864) gives 106496, which is not above
        /// 262144. With the default arguments it checks only the current layout, because Unknown
        /// never counts as a valid slot.
        /// </summary>
        public bool ComputePage(TokenStubListener key = TokenStubListener.Unknown, DWORD resultcount = 0)
        {
            int max = MapPage();
            DWORD sum = 4096;
            bool isinit = false;
            foreach (ManagerWrapperSpec used in m_DicExporter)
            {
                if (used.ConnectTokenizer())
                {
                    sum += used.m_StateCallback;
                    if (used.getterCallback == key)
                    {
                        isinit = true;
                    }
                }
            }
            if (!isinit)
            {
                sum += resultcount;
            }
            return (sum > max);
        }

        /// <summary>
        /// The ceiling is taken from the header id rather than m_TaskExporter: 262144 for AP_Code
        /// and 380928 for AP_Parameter. Any other kind throws.
        /// </summary>
        public int MapPage()
        {
            ServiceWrapperSpec.TaskPriority mode = GlobalWorker.CalculateConnection(m_ContextExporter.DisableParser().m_ProxyWrapper);
            if (mode == ServiceWrapperSpec.TaskPriority.AP_Code) return 262144;
            else if (mode == ServiceWrapperSpec.TaskPriority.AP_Parameter) return 380928;
            else throw new Exception(DEBUG_TAG_10 + mode.ToString());
        }

        /// <summary>
        /// Empties every slot but keeps its kind, so the directory layout stays fixed.
        /// </summary>
        public void PatchPage()
        {
            foreach (ManagerWrapperSpec each in m_DicExporter)
            {
                each._ThreadCallback = DWORD.MaxValue;
                each.m_StateCallback = DWORD.MaxValue;
                each._ClassCallback = null;
                each._SerializerCallback = "";
                ConcatPage();
            }
        }

        /// <summary>
        /// Empties the first slot of the given kind and returns false if no slot has it. Passing
        /// Unknown clears the first spare slot and returns true.
        /// </summary>
        public bool AssetPage(TokenStubListener def)
        {
            foreach (ManagerWrapperSpec each in m_DicExporter)
            {
                if (each.getterCallback == def)
                {
                    each._ThreadCallback = DWORD.MaxValue;
                    each.m_StateCallback = DWORD.MaxValue;
                    each._ClassCallback = null;
                    each._SerializerCallback = "";
                    ConcatPage();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the live slot object, or null if none has the kind, so changes made to it apply
        /// to this table.
        /// </summary>
        public ManagerWrapperSpec LoginPage(TokenStubListener value)
        {
            foreach (ManagerWrapperSpec checking in m_DicExporter)
            {
                if (checking.getterCallback == value)
                {
                    return checking;
                }
            }
            return null;
        }
        /// <summary>
        /// Packs every sized, known-kind slot from 4096 onward in list order, then places info
        /// after them with size ivk_X. For example, with only APP sized (28672), APP goes to 4096
        /// and a KWS info gets offset 32768.
        /// </summary>
        void SearchPage(ManagerWrapperSpec info, DWORD ivk_X)
        {
            DWORD sum = 4096;
            foreach (ManagerWrapperSpec y in m_DicExporter)
            {
                if (y.getterCallback == TokenStubListener.Unknown) continue;
                if (y.m_StateCallback == DWORD.MaxValue) continue;
                y._ThreadCallback = sum;
                sum += y.m_StateCallback;
            }
            info._ThreadCallback = sum;
            info.m_StateCallback = ivk_X;
        }
        /// <summary>
        /// The same packing without adding a tail slot. A slot whose size is set but whose offset
        /// is still MaxValue is packed too, which is how VerifyPage gives a newly filled slot its
        /// offset.
        /// </summary>
        void ConcatPage()
        {
            DWORD sum = 4096;
            foreach (ManagerWrapperSpec x in m_DicExporter)
            {
                if (x.getterCallback == TokenStubListener.Unknown) continue;
                if (x.m_StateCallback == DWORD.MaxValue) continue;
                x._ThreadCallback = sum;
                sum += x.m_StateCallback;
            }
        }
        void StartPage(ManagerWrapperSpec first, BinaryReader cfg)
        {
            // BinaryReader reads both values little-endian, as offset then size.
            first._ThreadCallback = cfg.ReadUInt32();
            first.m_StateCallback = cfg.ReadUInt32();
        }
        #endregion
        #region getter
        /// <summary>
        /// The array is new, but its elements are the same slot objects as in the table.
        /// </summary>
        public ManagerWrapperSpec[] CheckPage() { return m_DicExporter.ToArray(); }
        #endregion
        #region furthermore inner
        /// <summary>
        /// Serialises the eight offset/size pairs (64 bytes) in slot order, matching what StartPage
        /// reads, and hands them to ConnectCode together with the header.
        /// </summary>
        public List<byte> OrderPage()
        {
            if (m_ContextExporter == null) throw new Exception(DEBUG_TAG_11);
            List<byte> arr = new List<byte>();
            foreach (ManagerWrapperSpec each in m_DicExporter)
            {
                arr.AddRange(BitConverter.GetBytes(each._ThreadCallback));
                arr.AddRange(BitConverter.GetBytes(each.m_StateCallback));
            }
            return ExceptionConfigurationID.ConnectCode(m_ContextExporter, arr);
        }
        public List<byte> InstantiatePage()
        {
            // The image length is the largest end (offset plus size) of any valid slot, and at
            // least 4096. For example, APP ending at 32768 and KWS at 32768+36864 give 69632.
            int sum = 4096;
            foreach (ManagerWrapperSpec SUM_X in m_DicExporter)
            {
                if (SUM_X.getterCallback == TokenStubListener.Unknown) continue;
                if (SUM_X._ThreadCallback == DWORD.MaxValue) continue;
                if (SUM_X.m_StateCallback == DWORD.MaxValue) continue;
                int value = (int)(SUM_X._ThreadCallback + SUM_X.m_StateCallback);
                if (value > sum) sum = value;
            }
            // The array returned here must reach every slot's end, or the Array.Copy calls below
            // throw.
            byte[] arr = ListenerStubListener.PopServer(OrderPage().ToArray(), sum);
            foreach (ManagerWrapperSpec each in m_DicExporter)
            {
                if (each.getterCallback == TokenStubListener.Unknown) continue;
                if (each._ThreadCallback == DWORD.MaxValue) continue;
                if (each.m_StateCallback == DWORD.MaxValue) continue;
                // Slots reserved without a payload, such as through VerifyPage with copen, are
                // skipped, and their region keeps the contents returned by PopServer.
                if (each._ClassCallback == null) continue;
                if (each._ClassCallback.testsWrapper == null) continue;
                Array.Copy(each._ClassCallback.testsWrapper, 0, arr, each._ThreadCallback, each._ClassCallback.testsWrapper.Length);
            }
            List<byte> result = new List<byte>();
            result.AddRange(arr);
            return result;
        }
        /// <summary>
        /// One directory slot: its kind, offset (_ThreadCallback), size (m_StateCallback), parsed
        /// payload, cached payload name, and a tag string set by CountPage.
        /// </summary>
        public class ManagerWrapperSpec : IComparable<ManagerWrapperSpec>
        {
            #region member variable
            public TokenStubListener getterCallback;
            public string _SerializerCallback;
            public uint _ThreadCallback;
            public uint m_StateCallback;
            public ValueCandidate _ClassCallback;
            public string _FieldCallback;
            #endregion
            #region constructor
            public ManagerWrapperSpec()
            {
                ReaderProduct.FlushInitializer();
                getterCallback = TokenStubListener.Unknown;
                _SerializerCallback = "";
            }
            /// <summary>
            /// Both constructors leave the name empty. A slot built here with MaxValue offset and
            /// size counts as empty.
            /// </summary>
            public ManagerWrapperSpec(TokenStubListener first, DWORD counter, DWORD c)
            {
                ReaderProduct.FlushInitializer();
                getterCallback = TokenStubListener.Unknown;
                _SerializerCallback = "";
                getterCallback = first;
                _ThreadCallback = counter;
                m_StateCallback = c;
            }
            #endregion
            /// <summary>
            /// A slot is valid only when its kind is known and both its offset and its size are
            /// set.
            /// </summary>
            public bool ConnectTokenizer()
            {
                if (getterCallback == TokenStubListener.Unknown) return false;
                if (_ThreadCallback == DWORD.MaxValue) return false;
                if (m_StateCallback == DWORD.MaxValue) return false;
                return true;
            }
            public override string ToString()
            {
                // Debug text that shows the offset and size in hexadecimal.
                return ("me:") + getterCallback.ToString() + " ; " + _ThreadCallback.ToString(("X")) + " , " + m_StateCallback.ToString(("X")) + " ! ";
            }

            /// <summary>
            /// Orders slots by offset only, so slots with equal offsets compare as 0 whatever their
            /// kinds. A null argument sorts before this slot.
            /// </summary>
            public int CompareTo(ManagerWrapperSpec param)
            {
                if (param == null) return 1;
                if (_ThreadCallback == param._ThreadCallback) return 0;
                if (_ThreadCallback < param._ThreadCallback) return -1;
                return 1;
            }
        }
        #endregion
        #region 필터링 함수
        /// <summary>
        /// Imports sections from another record whose task kind must equal this table's. A single
        /// record imports only its first parameter entry, while a whole table image is parsed and
        /// each of its slots is imported.
        /// </summary>
        public void RemovePage(ReponseMessage.ProcessProccesorRole reference, string ord = "")
        {
            if (!(m_TaskExporter == reference.descriptorIndexer)) throw new Exception(DEBUG_TAG_12 + m_TaskExporter.ToString() + DEBUG_TAG_13);
            if (reference.SortTemplate())
            {
                reference = ReponseMessage.PublishConfiguration(reference.m_ModelIndexer);
                CountPage(reference.descriptorIndexer, reference.m_ParamsIndexer[0], ord);
            }
            else if (reference.FlushTemplate())
            {
                // Passing false reads the payloads, so each slot carries the _ClassCallback that
                // CountPage needs.
                SetterExporter lobby = new SetterExporter(reference.m_ModelIndexer, false);
                foreach (ManagerWrapperSpec each in lobby.CheckPage())
                {
                    CountPage(reference.descriptorIndexer, each._ClassCallback, ord);
                }
            }
            else
            {
                throw new Exception(DEBUG_TAG_14);
            }
        }
        void CountPage(ServiceWrapperSpec.TaskPriority task, ValueCandidate cust, string third)
        {
            // Slots without a parsed payload or payload bytes are skipped quietly.
            if (cust == null || cust.testsWrapper == null) return;
            TokenStubListener holder = ForgotPage(cust.PrintParser());

            if (holder == TokenStubListener.TABL) return;//그냥 통과
            if (holder == TokenStubListener.Unknown) return;//ETC부분은 통과되어서는 안됨

            // The limit is checked here first so that the error names the kind. VerifyPage then
            // repeats it along with the total-ceiling check.
            DWORD kan = PublishPage(task, holder);
            if (cust.testsWrapper.Length > kan)
            {
                throw new Exception(TOKEN_SIZE_ERROR + holder.ToString());
            }

            // Replaces any existing payload of the same kind, sets the slot size to the kind's
            // limit and repacks the offsets. The tag and the payload name are then stored on that
            // slot.
            ManagerWrapperSpec caller = VerifyPage(holder, cust, false);
            caller._FieldCallback = third;
            caller._SerializerCallback = cust.PrintParser();
        }
        #endregion
    }
}
