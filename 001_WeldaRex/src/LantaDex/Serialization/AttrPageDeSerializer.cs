using LantaDex.Adapter;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;

namespace LantaDex.Serialization
{
    /// <summary>
    /// Holds up to 16 sections. The file starts with a 128-byte directory of 16 (offset, length)
    /// uint pairs, and the section bodies follow it.
    /// </summary>
    public class AttrPageDeSerializer
    {
        /// <summary>
        /// One section. It has an 8-byte header (byte, entry count byte, bytes-per-entry ushort,
        /// uint) followed by the entries. Each entry is bytes-per-entry long and is split into
        /// 3-byte signed values.
        /// </summary>
        public class ValueObserverService
        {
            public uint m_ManagerCandidate;
            public uint _TokenCandidate;

            public byte m_UtilsCandidate;   //0

            public byte m_MethodCandidate;  //1
            public ushort m_ReponseCandidate;   //2-3

            public uint m_RegistryCandidate;    //4-7

            public string[] m_ContextCandidate;
            public double[] _ClassCandidate;
            public MerchantCustomer[] _IndexerCandidate;

            /// <summary>
            /// The names and rates arrays are paired by index. tag_low is the byte length of one
            /// entry, so the default 0xA2 is 162 bytes, or 54 values.
            /// </summary>
            public ValueObserverService(string[] asset, double[] token, byte tag_low = 0xA2)
            {
                m_UtilsCandidate = 1;
                m_MethodCandidate = 0;
                m_ReponseCandidate = 0;
                m_ContextCandidate = asset;
                _ClassCandidate = token;

                // The entry count is kept in one byte, so more than 255 names would wrap.
                m_MethodCandidate = (byte)asset.Length;
                m_ReponseCandidate = tag_low;
                _IndexerCandidate = new MerchantCustomer[m_MethodCandidate];
            }
            public void ComputeProduct(byte[] reference)
            {
                using (var ms = new MemoryStream(reference))
                {
                    var br = new BinaryReader(ms);
                    m_UtilsCandidate = br.ReadByte();
                    m_MethodCandidate = br.ReadByte();
                    m_ReponseCandidate = br.ReadUInt16();
                    m_RegistryCandidate = br.ReadUInt32();
                    // The entry count from the data replaces the count taken from the names in the
                    // constructor.
                    _IndexerCandidate = new MerchantCustomer[m_MethodCandidate];
                    // Each entry holds byte length / 3 values, for example 162 / 3 = 54.
                    int repeat_cnt = m_ReponseCandidate / 3;
                    for (int i = 0; i < _IndexerCandidate.Length; i++)
                    {
                        var q = new List<string>();
                        for (int j = 0; j < repeat_cnt; j++)
                        {
                            var raw = br.ReadBytes(3);
                            // This is a 24-bit little-endian value, sign-extended through the top
                            // byte. FF FF FF gives -1, and 00 00 80 gives -8388608.
                            int eq = raw[0] | (raw[1] << 8) | (unchecked((sbyte)raw[2]) << 16);
                            q.Add(eq.ToString());
                        }
                        _IndexerCandidate[i] = new MerchantCustomer();
                        _IndexerCandidate[i]._ImporterCustomer = q.ToArray();
                    }
                }
            }
            /// <summary>
            /// Writes the same layout that ComputeProduct reads, so the header order must match it.
            /// </summary>
            public List<byte> FindProduct()
            {
                var q = new List<byte>();
                q.Add(m_UtilsCandidate);    //0
                q.Add(m_MethodCandidate);   //1
                q.AddRange(BitConverter.GetBytes(m_ReponseCandidate));  //2-3
                q.AddRange(BitConverter.GetBytes(m_RegistryCandidate)); //4-7
                // The count byte written above must agree with the actual number of entries.
                if (m_MethodCandidate != _IndexerCandidate.Length)
                    throw new Exception("m_AssumeCandidate:" + _IndexerCandidate.Length);
                for (int j = 0; j < _IndexerCandidate.Length; j++)
                {
                    var ed = _IndexerCandidate[j];
                    if (ed == null || ed._ImporterCustomer == null)
                    {
                        // A null entry is written as a whole entry of zero bytes, so the section
                        // length stays fixed.
                        q.AddRange(new byte[m_ReponseCandidate]);
                    }
                    else
                    {
                        var lang = ed.SearchSystem();
                        // An entry must hold exactly bytes-per-entry / 3 values, or the following
                        // entries would be shifted.
                        if (lang.Count != (m_ReponseCandidate / 3))
                        {
                            throw new Exception("语言资料错误: " + lang.Count);
                        }
                        foreach (var fr in lang)
                        {
                            // Only the low three bytes of each value are kept, so values outside
                            // the 24-bit range lose their high bits.
                            var ja = BitConverter.GetBytes(fr);
                            q.Add(ja[0]);
                            q.Add(ja[1]);
                            q.Add(ja[2]);
                        }
                    }
                }
                return q;
            }
            /// <summary>
            /// Builds one message per value, named after the entry name without its last character
            /// plus the value index.
            /// </summary>
            public List<List<ItemErrorAdapter.ModelAdapter>> RegisterProduct()
            {
                var q = new List<List<ItemErrorAdapter.ModelAdapter>>();
                for (int i = 0; i < _IndexerCandidate.Length && i < m_ContextCandidate.Length; i++)
                {
                    if (_IndexerCandidate[i] == null)
                    {
                        continue;
                    }
                    if (_IndexerCandidate[i]._ImporterCustomer == null)
                    {
                        continue;
                    }
                    var ed = m_ContextCandidate[i];
                    // The last character of the name is dropped, so "CHAOS" gives "CHAO0",
                    // "CHAO1", and so on. An empty name throws here.
                    ed = ed.Substring(0, ed.Length - 1);
                    for (int j = 0; j < _IndexerCandidate[i]._ImporterCustomer.Length; j++)
                    {
                        try
                        {
                            var msg = new ItemErrorAdapter.ModelAdapter();
                            msg.m_MessageAdapter = "语言资料:" + ed + j;
                            msg.facadeAdapter = 1;
                            msg._ProccesorAdapter = "地址";
                            // Negative values wrap when cast to uint, so -1 becomes 0xFFFFFFFF.
                            // Text that is not numeric throws.
                            msg._ManagerAdapter = (uint)Convert.ToInt32(_IndexerCandidate[i]._ImporterCustomer[j]);
                            q.Add(new List<ItemErrorAdapter.ModelAdapter> { msg });
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }

                    }
                }
                return q;
            }
            /// <summary>
            /// Applies pending edits that are keyed the same way as the RegisterProduct names. An
            /// entry is replaced only when every one of its keys is present. Returns the number of
            /// values that changed.
            /// </summary>
            public int PrintProduct(Dictionary<string, uint> ident)
            {
                int ctx = m_ReponseCandidate / 3;
                int reg = 0;
                for (int i = 0; i < m_ContextCandidate.Length && i < _IndexerCandidate.Length; i++)
                {
                    var ed = m_ContextCandidate[i];
                    ed = ed.Substring(0, ed.Length - 1);
                    var ys = new List<string>();
                    for (int j = 0; j < ctx; j++)
                    {
                        var wa = ed + j;
                        if (!ident.ContainsKey(wa)) continue;
                        var ye = BitConverter.GetBytes(ident[wa]);
                        // The low three bytes of the stored uint are sign-extended, so 0x00FFFFFF
                        // reads back as -1.
                        int eq = ye[0] | (ye[1] << 8) | (unchecked((sbyte)ye[2]) << 16);
                        ys.Add(eq.ToString());
                    }
                    // If any key is missing, the whole entry is left unchanged.
                    if (ys.Count != ctx)
                        continue;
                    try
                    {
                        if (_IndexerCandidate[i] != null && _IndexerCandidate[i]._ImporterCustomer != null)
                        {
                            reg += AttrPageDeSerializer.PublishIterator(_IndexerCandidate[i]._ImporterCustomer, ys.ToArray());
                        }
                        else
                        {
                            // A null entry counts every value as changed.
                            reg += ctx;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    _IndexerCandidate[i] = new MerchantCustomer();
                    _IndexerCandidate[i]._ImporterCustomer = ys.ToArray();

                }
                return reg;
            }
            /// <summary>
            /// Returns the index of the first name that matches exactly, or -1.
            /// </summary>
            private int SetupProduct(string value)
            {
                int ind = -1;
                for (int i = 0; i < m_ContextCandidate.Length; i++)
                {
                    if (m_ContextCandidate[i].Equals(value))
                    {
                        ind = i;
                        break;
                    }
                }
                return ind;
            }
            /// <summary>
            /// Returns NaN when the name is absent or has no paired rate.
            /// </summary>
            public double AddProduct(string item)
            {
                int ind = SetupProduct(item);
                if (ind >= 0 && ind < _ClassCandidate.Length)
                {
                    return _ClassCandidate[ind];
                }
                return double.NaN;
            }
            public MerchantCustomer FillProduct(string task)
            {
                int ind = SetupProduct(task);
                if (ind == -1) return null;
                if (ind >= _IndexerCandidate.Length) return null;
                return _IndexerCandidate[ind];
            }
            public bool RevertProduct(string config, MerchantCustomer b) //setter
            {
                int ind = SetupProduct(config);
                if (ind == -1) return false;
                if (ind >= _IndexerCandidate.Length) return false;
                _IndexerCandidate[ind] = b;
                return true;
            }
            /// <summary>
            /// Counts differing values, then takes the other section's entries by reference,
            /// without copying them.
            /// </summary>
            public int CancelRule(ValueObserverService first)
            {
                if (first == null) return 0;
                int total = 0;
                for (int i = 0; i < _IndexerCandidate.Length; i++)
                {
                    if (i >= first._IndexerCandidate.Length) break;
                    // The null-conditional access lets a missing entry on either side count as a
                    // change instead of throwing.
                    total += AttrPageDeSerializer.PublishIterator(_IndexerCandidate[i]?._ImporterCustomer, first._IndexerCandidate[i]?._ImporterCustomer);
                    _IndexerCandidate[i] = first._IndexerCandidate[i];
                }
                return total;
            }
        }
        /// <summary>
        /// There are 16 slots, but only the first four are ever built. A null slot is written as an
        /// empty directory pair.
        /// </summary>
        private ValueObserverService[] tokenizerError;

        public static string[] m_AuthenticationError = new string[]{
            "功本",
            "先購買",
            "NORMAL BEZIER",
            "FLASH INVITATION",
            "PROSECUTOR LOGIN",
            "A pair of shining wings, soaring freely in the vast heavens.",
            "rNOrmal bezier",
            "WARNING:DigitaL PoLice INVASION!!",
            "FramE_271",
            "[空白]",
            " ",
            "淚もろいナイスセックス",
            "DEADLINE DUTY",
            "SAVE THE LAST DANCE",
            "CHAOS",
            "MOMENTS",
            "過ぎた日々の思い出よ",
            "PROMISE AGAIN",
            "WELCOME TO PEON",
            "申し訳ないが",
            "✻ title by HOSHINO",
            "Not Found SkrewRoute Data~!!",
            "Fin-説明タイトル-用",
            "強化人間 △",
            "IT'S TIMES ANCHOR",
            "FRESH MAIDENLY CONTACT",
            "DELAY LAB. PROGRAMMER",
            "配置・改装する商品の選定なのだが",
            "[Insert Mission]",
            "What's my pride?",
            "[Plz erase and insert new mission file]",
            "MERCENARY YURI!!",
            "NATION LIBRARY",
            "越えて　探し 続けゆく光へ",
            "還ってきた紅の果実と『白百合の君達・夜想曲(CONTINUED)』",
            "UNKNOWN_ENTRY_36_",
            "UNKNOWN_ENTRY_37_",
            "UNKNOWN_ENTRY_38_",
            "UNKNOWN_ENTRY_39_",
            "UNKNOWN_ENTRY_40",
        };
        public static string[] m_InterceptorError = new string[]{
            "嗚呼 幾年経テも",
            "ConTinental_FuSioN",
            "STRANGE CHAOS BATTLE",
            "AXE-HEAD",
            "見つからない答えを求めて 歩き続ける…",
            "もっと探して",
            "TAXビの 空の下",
            "もどして"
        };
        public static string[] m_StubError = new string[]{ "ﾌﾞﾗｽﾀｲｿ☆",
            "_KAnAdE_.[µJOi]μ::Goodbye&More!&Good.REmix★ver.v1.02",
            "過ぎた日々の思い出よ RE:ver 1.03",
            "今宵あなたに…　-.con mix-.V_1.07"
        };
        public static string[] _RepositoryError = new string[]{
            "FINAL_FANTASY(krome)Arr.+",
            "Anti-Synaptic_nAdEsIcO.@(Calmut.Gaba_Remix)"
        };
        /// <summary>
        /// Must stay index-aligned with m_AuthenticationError: 40 names and 40 rates.
        /// </summary>
        public static double[] _ExpressionError = new double[]
        {
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,88200,96000,
            44100,48000,
            44100,48000,
            44100,48000,
            44100,48000,
            44100,48000,
            44100,48000

        };
        public static double[] regError = new double[]
        {
            44100,48000,88200,96000,
            44100,48000,88200,96000,
        };        //8
        public static double[] m_ModelError = new double[]
        {
            44100,48000,88200,96000,
        };     //4
        public static double[] m_MessageError = new double[]
        {
            44100,48000,
        };    //2
        /// <summary>
        /// Holds pending edits that ChangeIterator applies and then clears.
        /// </summary>
        internal Dictionary<string, uint> proccesorError = new Dictionary<string, uint>();
        private static List<string> _FacadeError = new List<string>();
        /// <summary>
        /// The list is built once and then shared. It covers only the first three name tables, and
        /// callers receive the same list instance.
        /// </summary>
        public static List<string> InsertIterator()
        {
            if (_FacadeError.Count > 0) return _FacadeError;
            _FacadeError.AddRange(m_AuthenticationError);
            _FacadeError.AddRange(m_InterceptorError);
            _FacadeError.AddRange(m_StubError);
            return _FacadeError;
        }
        public AttrPageDeSerializer()
        {
            ViewIterator();
        }

        private void ViewIterator()
        {
            tokenizerError = new ValueObserverService[16];

            tokenizerError[0] = new ValueObserverService(m_AuthenticationError, _ExpressionError, 0xA2);
            tokenizerError[1] = new ValueObserverService(m_InterceptorError, regError, 0xA2);
            tokenizerError[2] = new ValueObserverService(m_StubError, m_ModelError, 0xA2);
            tokenizerError[3] = new ValueObserverService(_RepositoryError, m_MessageError, 0xA2);
        }
        /// <summary>
        /// True only when slot 3 survived loading. A directory pair of FFFFFFFF/FFFFFFFF drops that
        /// slot.
        /// </summary>
        public bool PostIterator() => tokenizerError != null && tokenizerError.Length >= 3 && tokenizerError[3] != null;
        public AttrPageDeSerializer(byte[] setup)
        {
            ViewIterator();
            using (var ms = new MemoryStream(setup))
            {
                var br = new BinaryReader(ms);
                // All 16 pairs are read, even for null slots, so that the reader ends up past the
                // 128-byte directory.
                for (int i = 0; i < 16; i++)
                {
                    var tag_page = br.ReadUInt32();
                    var tag_len = br.ReadUInt32();
                    if (tokenizerError[i] != null)
                    {
                        tokenizerError[i].m_ManagerCandidate = tag_page;
                        tokenizerError[i]._TokenCandidate = tag_len;
                    }
                    Console.WriteLine($"Directory {i}: {tag_page.ToString("X2")} {tag_len.ToString("X2")}");
                }
                for (int i = 0; i < tokenizerError.Length; i++)
                {
                    if (tokenizerError[i] == null) continue;
                    // Both fields set to FFFFFFFF marks the section as absent, and it is removed.
                    if (tokenizerError[i].m_ManagerCandidate == 0xFFFFFFFF && tokenizerError[i]._TokenCandidate == 0xFFFFFFFF)
                    {
                        tokenizerError[i] = null;
                        continue;
                    }
                    // If only one field is FFFFFFFF, the section keeps the layout built by the
                    // constructor and no data is read for it.
                    if (tokenizerError[i].m_ManagerCandidate == 0xFFFFFFFF) continue;
                    if (tokenizerError[i]._TokenCandidate == 0xFFFFFFFF) continue;
                    // Offsets in the directory are absolute from the start of the file.
                    br.BaseStream.Position = tokenizerError[i].m_ManagerCandidate;
                    var band = br.ReadBytes((int)tokenizerError[i]._TokenCandidate);
                    tokenizerError[i].ComputeProduct(band);
                }
                Console.WriteLine("Length:" + br.BaseStream.Position + "/" + br.BaseStream.Length);
            }
        }
        public List<List<ItemErrorAdapter.ModelAdapter>> SearchIterator()
        {
            var q = new List<List<ItemErrorAdapter.ModelAdapter>>();
            foreach (var t in tokenizerError)
            {
                if (t != null)
                {
                    q.AddRange(t.RegisterProduct());
                }
            }
            return q;
        }
        /// <summary>
        /// Queues one value for the next ChangeIterator. Null text and text containing a comma are
        /// ignored without error.
        /// </summary>
        public void CompareIterator(string asset, string selection)
        {
            if (selection is null) return; //for safty
            if (selection.IndexOf(",") != -1) return;
            try
            {
                proccesorError[asset] = WeldaRex.Services.PrototypeObserverService.ComputeSerializer(selection);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + Environment.NewLine + asset + "语言资料错误" + selection);
            }
        }
        /// <summary>
        /// The pending edits are cleared after they are applied to all sections.
        /// </summary>
        public int ChangeIterator()
        {
            int cnt = 0;
            foreach (var t in tokenizerError)
            {
                if (t != null)
                {
                    cnt += t.PrintProduct(proccesorError);
                }
            }
            proccesorError.Clear();
            return cnt;
        }
        /// <summary>
        /// Counts differing positions. If one side is null, every value on the other side counts as
        /// a change. Only the shared prefix is compared, so a difference in length adds nothing.
        /// Elements of instance must not be null.
        /// </summary>
        private static int PublishIterator(string[] instance, string[] second)
        {
            int cnt = 0;
            if (instance == null && second == null) return 0;
            if (instance == null && second != null) return second.Length;
            if (instance != null && second == null) return instance.Length;
            for (int i = 0; i < instance.Length && i < second.Length; i++)
            {
                cnt += instance[i].Equals(second[i]) ? 0 : 1;
            }
            return cnt;
        }
        /// <summary>
        /// Slots that are null on this side are skipped. If the other side is null, CancelRule
        /// returns 0.
        /// </summary>
        public int ReflectIterator(AttrPageDeSerializer setup)
        {
            int cnt = 0;
            for (int i = 0; i < tokenizerError.Length && i < setup.tokenizerError.Length; i++)
            {
                if (tokenizerError[i] == null) continue;
                cnt += tokenizerError[i].CancelRule(setup.tokenizerError[i]);
            }
            return cnt;
        }
        /// <summary>
        /// The first section that holds the name wins. Throws if no section has it.
        /// </summary>
        public double UpdateIterator(string v)
        {
            foreach (var service in tokenizerError)
            {
                if (service == null) continue;
                double t = service.AddProduct(v);
                if (!double.IsNaN(t))
                {
                    return t;
                }
            }
            throw new Exception("找不到资料:" + v);
        }
        public MerchantCustomer DestroyIterator(string res)
        {
            foreach (var service in tokenizerError)
            {
                if (service == null) continue;
                var cb = service.FillProduct(res);
                if (cb != null)
                {
                    return cb;
                }
            }
            return null;
        }
        /// <summary>
        /// The key is "&lt;name&gt;.&lt;index&gt;" and contains "#OFS". The text after the last dot
        /// is swapped for "WAV" to find the entry, so "A#OFS.12" sets value 12 of "A#OFS.WAV". Any
        /// failure is logged and returns false.
        /// </summary>
        public bool CallIterator(string reference, string second) //setter
        {
            try
            {
                if (reference.IndexOf("#OFS") is -1) return false;
                int oi = reference.LastIndexOf(".");
                string nm = reference.Substring(0, oi + 1) + "WAV";
                int ind = Convert.ToInt32(reference.Substring(oi + 1));
                var cb = DestroyIterator(nm);
                if (cb == null) return false;
                cb._ImporterCustomer[ind] = second;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return false;
        }
        public bool VisitIterator(string reference, MerchantCustomer pred) //setter
        {
            foreach (var service in tokenizerError)
            {
                if (service == null) continue;
                if (service.RevertProduct(reference, pred)) return true;
            }
            return false;
        }
        /// <summary>
        /// Data starts at 128 because the directory is 16 pairs of 8 bytes. With 40 entries of 162
        /// bytes, section 0 takes 8 + 6480 = 6488 bytes, so section 1 starts at 6616.
        /// </summary>
        public List<byte> NewIterator()
        {
            uint step = 128;
            var data = new List<byte>();
            for (int i = 0; i < tokenizerError.Length; i++)
            {
                if (tokenizerError[i] == null) continue;
                var band = tokenizerError[i].FindProduct();
                // The section's stored offset and length are updated as a side effect.
                tokenizerError[i].m_ManagerCandidate = step;
                tokenizerError[i]._TokenCandidate = (uint)band.Count;
                data.AddRange(band);
                step += tokenizerError[i]._TokenCandidate;
            }
            var q = new List<byte>();
            for (int i = 0; i < tokenizerError.Length; i++)
            {
                if (tokenizerError[i] == null)
                {
                    // An absent slot is written as FFFFFFFF/FFFFFFFF, which the reader drops.
                    q.AddRange(BitConverter.GetBytes(0xFFFFFFFF));
                    q.AddRange(BitConverter.GetBytes(0xFFFFFFFF));
                    continue;
                }
                q.AddRange(BitConverter.GetBytes(tokenizerError[i].m_ManagerCandidate));
                q.AddRange(BitConverter.GetBytes(tokenizerError[i]._TokenCandidate));
                Console.WriteLine(i + "down:" + tokenizerError[i].m_ManagerCandidate.ToString("X2") + "," + tokenizerError[i]._TokenCandidate.ToString("X2"));
            }
            q.AddRange(data);
            return q;
        }
    }
}
