/*
 * Loads image data into a list of typed DatabaseHelper entries (_RegField), checks them against a
 * mode taken from a header byte, and can rebuild one full image from them. The byte-array
 * constructor calls LoginPage. Container sizes go to ManagePage, which strips and checks a leading
 * header, reads the layout table into _FacadeField and slices each table item into an entry
 * through QueryPage. Other input goes to QueryPage directly, which picks ExcludePage, PushPage
 * (then FlushPage) or ReadPage from the first four bytes. modelField carries the page bytes and a
 * 16-byte digest used by the passphrase methods. DeletePage needs _FacadeField set, by ManagePage
 * or VerifyPage, and an MCU_CODE entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using WeldaRex.Consumers;
using VELROVIO;
using WeldaRex.Rules;
using LantaDex.Serialization;
using LantaDex.Authentication;
using WeldaRex.Maps;
using LantaDex.Models;
using WeldaRex.Mappers;
using WeldaRex.Services;
using WeldaRex.Watchers;
using WeldaRex.Pools;
using WeldaRex.Filters;
using ST = WeldaRex.Rules.AnnotationAdvisorRule;
using LantaDex.Listeners;
using WeldaRex.Resolver;
using static LantaDex.Listeners.ReaderConsumerListener;
using LantaDex.Connections;
using LantaDex.Definitions;
using WeldaRex.Common;

namespace WeldaRex.Resolver
{
    /// <summary>
    /// Tws图像对象
    /// </summary>
    public class RepositoryField
    {
        /// <summary>
        /// Tws图像文件的Map对象包装类
        /// </summary>
        public class DatabaseHelper
        {
            /// <summary>
            /// 图像类型
            /// </summary>
            public AdvisorVisitor.CompositionEventState errorHelper = AdvisorVisitor.CompositionEventState.UNKNOW;
            /// <summary>
            /// 版本信息(4个字节)
            /// </summary>
            public byte[] m_SerializerHelper;
            /// <summary>
            /// ①FOTA:压缩之后的数据
            /// ②SPEC：原始数据
            /// ③DFUPARAM：原始数据，4个字节
            /// ④AP资源map对象，原始数据
            /// </summary>
            public byte[] _PublisherHelper;
            /// <summary>
            /// ①FOTA：文件名
            /// ②SPEC：RESOURCE_NAME_ZH_CN
            /// ③DFUPARAM：DSP_PARAM
            /// </summary>
            public string pageHelper;
            /// <summary>
            /// 扩展信息：SOC/MCU判断
            /// FOTA
            /// </summary>
            public string threadHelper;
            /// <summary>
            /// Copied from the watcher's rulesResolver or the resolver's PushListener();
            /// CustomizePage compares it with ProcConsumer.m_RecordPublisher to accept or reject
            /// the entry for the chosen check code.
            /// </summary>
            public ushort annotationHelper;
            /// <summary>
            /// Copied from accountResolver of the describing watcher; set to 0 when the entry comes
            /// from an AttributeResolver that has no watcher.
            /// </summary>
            public uint roleHelper;
            public string m_CustomerHelper = "";
            public DateTime m_ConsumerHelper = DateTime.Now;
            /// <summary>
            /// True when the entry was filled from a BaseFieldWatcher (ExcludePage, TestPage,
            /// FlushPage) and left false by ReadPage and by InstantiatePage without a watcher;
            /// CustomizePage requires it to equal its enableTF flag for the configuration-like
            /// types.
            /// </summary>
            public bool _HelperHelper = false;
            /// <summary>
            /// The single watcher that describes the entry; VerifyProduct, DeleteProduct and
            /// PatchProduct try it when _AdapterHelper gives no answer.
            /// </summary>
            public BaseFieldWatcher candidateHelper;
            internal AttributeResolver _StateHelper;
            /// <summary>
            /// Every record read in sequence by PushPage or taken from a StubThread map, in stream
            /// order; several members read element 0 or the last element, so the array is expected
            /// to be non-empty when set.
            /// </summary>
            internal BaseFieldWatcher[] _AdapterHelper;
            internal StubThread.InstanceAnnotationStub paramsHelper;
            /// <summary>
            /// Built by FlushPage as the SetListener() texts of all records joined with the
            /// ST.AwakeSingleton(40502) separator, or taken from a single watcher or resolver;
            /// MapProduct appends it as the last line.
            /// </summary>
            internal string _DecoratorHelper;
            internal Dictionary<string, string> iteratorHelper = new Dictionary<string, string>();
            public int processHelper = -1;
            public string _InfoHelper = "";
            public byte[] _ExceptionHelper;
            #region 函数
            /// <summary>
            /// Returns the declared size of the entry: for an AP table entry (PopProduct true) the
            /// sum of the three size fields of every record, otherwise the stored byte length, or 0
            /// when nothing is stored.
            /// </summary>
            public int WriteProduct()
            {
                if (PopProduct())
                {
                    if (_AdapterHelper != null && _AdapterHelper.Length > 0)
                    {
                        uint l = 0;
                        foreach (BaseFieldWatcher obj in _AdapterHelper)
                        {
                            // Example: records with fields 16+32+100 and 16+32+60 give 148 + 108 =
                            // 256; the sum is uint and is cast to int on return.
                            l += obj.m_ExceptionResolver + obj.broadcasterResolver + obj.watcherResolver;
                        }
                        return (int)l;
                    }
                }
                if (_PublisherHelper != null) return _PublisherHelper.Length;
                return 0;
            }
            /// <summary>
            /// Returns the describing objects in priority order: the whole record array, else the
            /// single watcher, else the attribute resolver; an entry with none of them gives an
            /// empty array.
            /// </summary>
            public Object[] CreateProduct()
            {
                List<Object> allspec = new List<object>();
                if (_AdapterHelper != null)
                {
                    allspec.AddRange(_AdapterHelper);
                }
                else if (candidateHelper != null)
                {
                    allspec.Add(candidateHelper);
                }
                else if (_StateHelper != null)
                {
                    allspec.Add(_StateHelper);
                }
                return allspec.ToArray();
            }
            public byte[] PatchProduct()
            {
                // Prefers the composer of the last record; when the array exists but its last
                // record has no composer, control falls to the single-watcher branch. A set
                // _AdapterHelper is expected to hold at least one element.
                if (_AdapterHelper != null && _AdapterHelper[_AdapterHelper.Length - 1] != null && _AdapterHelper[_AdapterHelper.Length - 1]._ComposerResolver != null)
                {
                    StrategyResolver ap = new StrategyResolver(_AdapterHelper[_AdapterHelper.Length - 1]._ComposerResolver, false);
                    return ap.InsertListener();
                }
                else if (candidateHelper != null && candidateHelper._ComposerResolver != null)
                {
                    StrategyResolver ap = new StrategyResolver(candidateHelper._ComposerResolver, false);
                    return ap.InsertListener();
                }
                return null;
            }
            /// <summary>
            /// True only for NAD, DSP_CODE or DHA_CODE entries whose single watcher, or else whose
            /// last record, has _InstanceResolver equal to 236; GetPage asks this of every entry.
            /// </summary>
            public bool VerifyProduct()
            {
                if (!(errorHelper == AdvisorVisitor.CompositionEventState.NAD
                    || errorHelper == AdvisorVisitor.CompositionEventState.DSP_CODE
                    || errorHelper == AdvisorVisitor.CompositionEventState.DHA_CODE))
                {
                    return false;
                }
                if (candidateHelper != null && candidateHelper._InstanceResolver == 236)
                {
                    return true;
                }
                if (_AdapterHelper != null && _AdapterHelper.Length > 0
                    && _AdapterHelper[_AdapterHelper.Length - 1]._InstanceResolver == 236)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// True only for an AP_Code or AP_Parameter entry made of exactly one record whose type
            /// text maps through StubThread.InterruptReader to a known type other than TABL.
            /// </summary>
            public bool CustomizeProduct()
            {
                if (_AdapterHelper == null)
                {
                    return false;
                }
                if (_AdapterHelper.Length != 1)
                {
                    return false;
                }
                if (errorHelper != AdvisorVisitor.CompositionEventState.AP_Code
                    && errorHelper != AdvisorVisitor.CompositionEventState.AP_Parameter)
                {
                    return false;
                }
                StubThread.RequestType propty = StubThread.InterruptReader(_AdapterHelper[0].PatchListener());
                if (propty == StubThread.RequestType.TABL || propty == StubThread.RequestType.Unknown)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Detects an AP entry whose first record is a table of records: the first record's
            /// type text must equal the enum name produced by RequestType.TABL.ToString().
            /// WriteProduct uses this to switch to summing record sizes.
            /// </summary>
            public bool PopProduct()
            {
                if (_AdapterHelper == null) return false;
                if (_AdapterHelper.Length == 0) return false;
                if (errorHelper != AdvisorVisitor.CompositionEventState.AP_Code
                    && errorHelper != AdvisorVisitor.CompositionEventState.AP_Parameter)
                {
                    return false;
                }
                return _AdapterHelper[0].PatchListener().Equals(StubThread.RequestType.TABL.ToString());
            }
            /// <summary>
            /// Maps the type text of the first record, or of the single watcher when there is no
            /// record array, to a RequestType; Unknown when neither exists.
            /// </summary>
            public StubThread.RequestType DeleteProduct()
            {
                if (_AdapterHelper != null && _AdapterHelper.Length > 0)
                {
                    return StubThread.InterruptReader(_AdapterHelper[0].PatchListener());
                }
                else if (candidateHelper != null)
                {
                    return StubThread.InterruptReader(candidateHelper.PatchListener());
                }
                return StubThread.RequestType.Unknown;
            }
            /// <summary>
            /// Builds one line per record: its type text, the ST.AwakeSingleton(3490) text, its
            /// CustomizeListener() text and the ST.AwakeSingleton(3380) text, lines joined by
            /// Environment.NewLine. FlushPage stores this in threadHelper.
            /// </summary>
            public string AwakeProduct()
            {
                StringBuilder sb = new StringBuilder();
                if (_AdapterHelper != null)
                {
                    foreach (BaseFieldWatcher obj in _AdapterHelper)
                    {
                        if (sb.Length > 0) sb.Append(Environment.NewLine);
                        sb.Append(obj.PatchListener() + ST.AwakeSingleton(3490) + obj.CustomizeListener() + ST.AwakeSingleton(3380));
                    }
                }
                return sb.ToString();
            }
            public string LoginProduct()
            {
                // Joins the name, the separator text used elsewhere in this class, and
                // threadHelper as rendered by GlobalListener.VisitHelper.
                return pageHelper + ST.AwakeSingleton(40502) + GlobalListener.VisitHelper(threadHelper);
            }
            /// <summary>
            /// Returns a new list holding a copy of the stored bytes, so callers may add to it;
            /// empty when nothing is stored.
            /// </summary>
            public List<byte> ManageProduct()
            {
                List<byte> allspec = new List<byte>();
                if (_PublisherHelper != null) allspec.AddRange(_PublisherHelper);
                return allspec;
            }
            /// <summary>
            /// Produces up to three lines: the trimmed name, the trimmed threadHelper when it is
            /// not blank, and _DecoratorHelper; a newline is added only between non-empty parts.
            /// </summary>
            public string MapProduct()
            {
                StringBuilder sb = new StringBuilder();
                if (pageHelper != null) sb.Append(pageHelper.Trim());
                if (threadHelper != null && threadHelper.Trim().Length > 0)
                {
                    if (sb.Length > 0) sb.Append(Environment.NewLine);
                    sb.Append(threadHelper.Trim());
                }
                if (_DecoratorHelper != null)
                {
                    if (sb.Length > 0) sb.Append(Environment.NewLine);
                    sb.Append(_DecoratorHelper);
                }
                return sb.ToString();
            }
            public override string ToString()
            {
                StringBuilder allspec = new StringBuilder();
                allspec.Append(ST.AwakeSingleton(168496)).Append(errorHelper).Append(ST.AwakeSingleton(5332));
                allspec.Append(ST.AwakeSingleton(31548)).Append(pageHelper);
                return allspec.ToString();
            }
            #endregion
        }
        #region 类变量
        /// <summary>
        /// Receives the exception when PrototypeObserverService.AddSerializer rejects input in
        /// LoginPage, so that construction returns with _RegField empty instead of throwing.
        /// </summary>
        private Rules.HelperField _ExpressionField = Rules.HelperField.CalculateError();
        /// <summary>
        /// 目前使用的文件列表
        /// </summary>
        public List<DatabaseHelper> _RegField = new List<DatabaseHelper>();
        /// <summary>
        /// Header state: the three page bytes, the passphrase length (creatorError) and digest
        /// (m_DescriptorError), and the checksum DeletePage writes. ManagePage replaces it only for
        /// a 32-byte header, PatchPage replaces it outright.
        /// </summary>
        private AttrError modelField = new AttrError();  //文件头信息

        /// <summary>
        /// Set from the byte that follows a DSP_PARAM record in ExcludePage; read through ViewPage
        /// and carried over by ComputePublisher.
        /// </summary>
        byte tokenField = 0;
        /// <summary>
        /// Holds the writecaller argument of the byte-array constructor; ComputePublisher copies it
        /// to the clone.
        /// </summary>
        bool _MessageField = false;

        /// <summary>
        /// 起始页(AA 212 326)
        /// </summary>
        /// <returns></returns>
        public byte StartPage()
        {
            // This header byte selects the check mode in CustomizePage, is passed to
            // AdvisorVisitor.EnableDatabase in ManagePage, and is derived from the MCU_CODE or ROM
            // name when the header lacks its flag.
            return modelField.m_ConnectionError;
        }
        /// <summary>
        /// 跳转页(AA 000 222)
        /// </summary>
        /// <returns></returns>
        public byte InterruptPage()
        {
            return modelField.wrapperError;
        }
        /// <summary>
        /// 计算页(AA 050 314)
        /// </summary>
        /// <returns></returns>
        public byte CalculatePage()
        {
            return modelField._PoolError;
        }
        public byte ViewPage()
        {
            return tokenField;
        }
        /// <summary>
        /// 计算结果(AA 034 376)
        /// </summary>
        /// <returns></returns>
        public AttrError ComparePage()
        {
            // ComputePublisher uses the same FlushIterator call to give its clone a header.
            return modelField.FlushIterator();
        }

        /// <summary>
        /// Base name for PopPage; its marker text, old code and suffix are rewritten there.
        /// </summary>
        public string m_ManagerField = "";
        /// <summary>
        /// Raw bytes of the NVDS table item, kept aside by ManagePage without parsing; DeletePage
        /// writes them back at the NVDS offset when asked to with istoken and they fit.
        /// </summary>
        byte[] m_UtilsField = null;
        /// <summary>
        /// Layout table read by ManagePage or installed by VerifyPage: it gives the image size,
        /// each item's offset (classConsumer) and capacity (_IndexerConsumer), and per-type enable
        /// state.
        /// </summary>
        AdvisorVisitor _FacadeField;
        /// <summary>
        /// 返回ExceptionPageDeSerializer
        /// </summary>
        /// <returns></returns>
        public AdvisorVisitor CancelPage()
        {
            return _FacadeField;
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// Leaves _FacadeField null, so DisablePage is false and CustomizePage returns at once
        /// until a table is installed.
        /// </summary>
        public RepositoryField()
        {
        }
        /// <summary>
        /// 构建起始type的TWS对象：会读取当前磁盘数据
        /// </summary>
        /// <param name="def">当前type的文件数据</param>
        /// <param name="writecaller">默认是TRUE，传输文件时需要当前类对像的_RegField；计算数据对象时为FALSE</param>
        public RepositoryField(byte[] def, bool writecaller = true)
        {
            // Stored before LoginPage runs; the elapsed parse time in seconds is then logged
            // through CustomerPublisherDef.OrderListener.
            _MessageField = writecaller;
            DateTime dt = DateTime.Now;
            LoginPage(def);
            CustomerPublisherDef.OrderListener(ST.AwakeSingleton(45238) + DateTime.Now.Subtract(dt).TotalSeconds);
        }
        /// <summary>
        /// Makes a second object sharing the parsed data: the list is new but holds the same
        /// DatabaseHelper objects, and the byte arrays and the layout table are shared references,
        /// so changing an entry through one object is seen by the other.
        /// </summary>
        public RepositoryField ComputePublisher()
        {
            var clone = new RepositoryField();
            clone._RegField.AddRange(_RegField);
            clone.modelField = modelField.FlushIterator();
            clone._MessageField = _MessageField;
            clone.proccesorField = proccesorField;
            clone._FacadeField = _FacadeField;
            clone.m_ManagerField = m_ManagerField;
            clone.tokenField = tokenField;
            clone.m_UtilsField = m_UtilsField;
            return clone;
        }
        /// <summary>
        /// A zero passphrase length accepts any input. Otherwise the input is tried first against
        /// the 16-byte hash form, then against the stored bytes shifted down by two.
        /// </summary>
        public bool FindPublisher(string v)
        {
            if (modelField.creatorError == 0) return true;

            if (SetupPublisher(v)) return true;
            if (PrintPublisher(v)) return true;
            return false;
        }
        /// <summary>
        /// True when FillPublisher (or a loaded header) has recorded a non-zero digest length.
        /// </summary>
        public bool RegisterPublisher()
        {
            return modelField.creatorError > 0;
        }
        /// <summary>
        /// Accepts the input when the stored bytes, each decreased by 2 and decoded with
        /// Encoding.Default, equal it exactly; tried only for recorded lengths 1 to 16. Example:
        /// stored 0x43 0x44 become 0x41 0x42, which matches "AB".
        /// </summary>
        private bool PrintPublisher(string init)
        {
            byte l = modelField.creatorError;
            if (l > 0 && l <= 16)
            {
                //尝试其他的可能性
                byte[] psw = (byte[])modelField.m_DescriptorError.Clone();
                for (int i = 0; i < psw.Length; i++)
                {
                    // Byte arithmetic wraps, so a stored 0x01 becomes 0xFF rather than failing.
                    psw[i] -= 2;
                }
                string psw2 = Encoding.Default.GetString(psw);
                return init.Equals(psw2);
            }
            return false;
        }
        private bool SetupPublisher(string config)
        {
            // Hashes the input the same way FillPublisher did and leaves the comparison with the
            // stored digest to PrototypeObserverService.RatePublisher.
            byte[] hashval = RevertPublisher(config);
            byte[] pw = modelField.m_DescriptorError;
            return PrototypeObserverService.RatePublisher(hashval, pw);
        }


        /// <summary>
        /// Resetting the length to 0 first makes FindPublisher accept any input; the digest area is
        /// then overwritten with 16 fresh random bytes, which needs m_DescriptorError to hold at
        /// least 16 bytes.
        /// </summary>
        public void AddPublisher()
        {
            modelField.creatorError = 0;
            // random
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            System.Array.Copy(salt, 0, modelField.m_DescriptorError, 0, salt.Length);
        }
        /// <summary>
        /// An empty string is rejected; otherwise the 16-byte digest and its length 16 are stored,
        /// so RegisterPublisher becomes true.
        /// </summary>
        public void FillPublisher(string first)
        {
            if (first.Length == 0)
                throw new Exception(ST.AwakeSingleton(45274));
            byte[] psw = RevertPublisher(first);
            modelField.creatorError = (byte)psw.Length;
            modelField.m_DescriptorError = psw;
        }
        /// <summary>
        /// Reduces a string to 16 bytes: SHA-256 over its UTF-8 bytes gives 32 bytes, of which the
        /// first 14 are kept, followed by two one-byte checksums.
        /// </summary>
        private static byte[] RevertPublisher(string def)
        {
            SHA256 sHA256s = new SHA256CryptoServiceProvider();
            byte[] data = Encoding.UTF8.GetBytes(def);

            byte[] sha256 = sHA256s.ComputeHash(data);
            List<byte> lstByte = new List<byte>();
            for (int i = 0; i < 14; i++)
            {
                lstByte.Add(sha256[i]);
            }
            byte sum;
            sum = 0;
            // Sums the bytes at even indexes 0, 2 … 30 modulo 256; e.g. a total of 300 is stored
            // as 44.
            for (int i = 0; i < sha256.Length; i += 2)
            {
                sum += sha256[i];
            }
            lstByte.Add(sum);
            // The running sum is not reset, so this byte is the sum of all 32 hash bytes modulo
            // 256: 44 plus odd-index bytes totalling 200 gives 244.
            for (int i = 1; i < sha256.Length; i += 2)
            {
                sum += sha256[i];
            }
            lstByte.Add(sum);
            return lstByte.ToArray();
        }
        #endregion
        #region
        /// <summary>
        /// 检查并返回页面信息(闪存组织结构信息记录在此，目前无用)
        /// </summary>
        /// <returns></returns>
        public string SetPage()
        {
            // Reports the start page in decimal and the jump and calculation pages with the format
            // text ST.AwakeSingleton(2022), one per line.
            StringBuilder sb = new StringBuilder();
            sb.Append(ST.AwakeSingleton(45328)).Append(modelField.m_ConnectionError).Append(Environment.NewLine);
            sb.Append(ST.AwakeSingleton(45354)).Append(InterruptPage().ToString(ST.AwakeSingleton(2022))).Append(Environment.NewLine);
            sb.Append(ST.AwakeSingleton(45368)).Append(modelField._PoolError.ToString(ST.AwakeSingleton(2022))).Append(Environment.NewLine);

            return sb.ToString();
        }
        /// <summary>
        /// 从写底层对象PATCH
        /// </summary>
        /// <param name="info">要写入文件数据</param>
        public void WritePage(string info)
        {
            // Needs a CUST_DEFAULT entry and throws without one; its bytes are replaced by what
            // WatcherListenerMap.ViewProcess makes from the old bytes and the given text.
            var page = MovePage(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);
            if (page == null) throw new Exception(ST.AwakeSingleton(45438));
            byte[] src = WatcherListenerMap.ViewProcess(page._PublisherHelper, info);
            page._PublisherHelper = src;
        }
        /// <summary>
        /// 获取配置页面PATCH
        /// </summary>
        /// <returns></returns>
        public string CreatePage()
        {
            // Reads back from the CUST_DEFAULT bytes through WatcherListenerMap.ChangeProcess;
            // throws when that entry is absent.
            var page = MovePage(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);
            if (page == null) throw new Exception(ST.AwakeSingleton(45438));
            return WatcherListenerMap.ChangeProcess(page._PublisherHelper);
        }
        /// <summary>
        /// attr页的数据写入
        /// </summary>
        /// <param name="first_min"></param>
        /// <param name="end_counter"></param>
        /// <param name="idx_c"></param>
        public void PatchPage(byte first_min, byte end_counter, byte idx_c)
        {
            // A fresh AttrError replaces the whole header, so the passphrase length and digest,
            // the checksum and any flag that DisablePage reads are reset along with the three page
            // bytes.
            modelField = new AttrError();
            modelField.wrapperError = first_min;//high
            modelField._PoolError = end_counter;//low
            modelField.m_ConnectionError = idx_c;
        }
        public void VerifyPage(AdvisorVisitor init)
        {
            // Installing a layout table here is what lets DeletePage and CustomizePage work on an
            // object built without a container.
            _FacadeField = init;
        }
        /// <summary>
        /// 修正
        /// 1.泛位图像尺寸为106496
        /// 2.拔码开关会影响计算数据结果(数据一致，文件大小从0x200020变为0x200010)：去掉最后4字节
        /// </summary>
        /// <returns></returns>
        public void CustomizePage(bool isitem = false)
        {
            // Validates every entry against the mode chosen from the start page and throws on the
            // first mismatch; it does nothing unless a layout table exists and the header reports
            // its flag.
            if (!DisablePage())
            {
                return;
            }
            bool enableTF = true;
            // Every branch below either sets the check code or throws, so this starting value only
            // matters for the first case, which also turns enableTF off.
            uint _checkcode = ProcConsumer.m_MockPublisher;
            if (StartPage() == m_DefinitionListener)
            {
                _checkcode = ProcConsumer.m_MockPublisher;
                enableTF = false;
            }
            else if (StartPage() == procListener)
            {
                _checkcode = ProcConsumer._PrinterPublisher;
            }
            else if (StartPage() == _IssuerDatabase)
            {
                _checkcode = ProcConsumer.m_SetterPublisher;
            }
            else if (ProcConsumer.LogoutException(StartPage()))
            {
                _checkcode = ProcConsumer.containerPublisher;
            }
            else if (ProcConsumer.InvokeException(StartPage()))
            {
                _checkcode = ProcConsumer._MerchantPublisher;
            }
            else if (ProcConsumer.DefineException(StartPage()))
            {
                _checkcode = ProcConsumer.m_ConfigurationPublisher;
            }
            else throw new Exception(ST.AwakeSingleton(45492) + StartPage().ToString());
            //Check MCU OTA Dsp.BIN匹配，MCU-MCU OTA, DSP-DSP OTA
            var page1 = MovePage(AdvisorVisitor.CompositionEventState.MCU_CODE);
            var page2 = MovePage(AdvisorVisitor.CompositionEventState.DSP_CODE);
            if (page1 != null && page2 != null)
            {
                ProcConsumer.InterruptException(page1.pageHelper, page2.pageHelper);
            }
            foreach (var tws in _RegField)
            {
                //Check OTA标志
                if (_FacadeField != null)
                {
                    var temp = _FacadeField.InsertDatabase(tws.errorHelper);
                    if (temp == null || !temp.SetProduct())
                    {
                        continue;
                    }
                }
                // NAD, DSP_CODE and DHA_CODE entries must carry a name accepted for the chosen
                // check code.
                if ((tws.errorHelper == AdvisorVisitor.CompositionEventState.NAD
                    || tws.errorHelper == AdvisorVisitor.CompositionEventState.DSP_CODE) || tws.errorHelper == AdvisorVisitor.CompositionEventState.DHA_CODE)
                {
                    if (!ProcConsumer.CalculateException(_checkcode, tws.pageHelper))
                    {
                        throw new Exception(tws.errorHelper.ToString() + ST.AwakeSingleton(45532) + tws.pageHelper);
                    }
                    else
                    {
                        //实施计算模式与文件类型匹配情况
                        byte newTarget = ProcConsumer.CalcException(tws.pageHelper);
                        // A name that maps to _AdvisorDatabase is treated as m_ResolverDatabase
                        // when that is the start page, so the NAD comparison below accepts it.
                        if (newTarget == _AdvisorDatabase && StartPage() == m_ResolverDatabase)
                        {
                            newTarget = m_ResolverDatabase;  //hard convert
                        }
                        // Only the NAD entry must map to exactly the start page; DSP and DHA
                        // entries need only pass the name check above.
                        if (tws.errorHelper == AdvisorVisitor.CompositionEventState.NAD)
                        {
                            if (newTarget != StartPage())
                            {
                                string str = ST.AwakeSingleton(45598) + Environment.NewLine;
                                str += ST.AwakeSingleton(45654) + ProcConsumer.CountException(StartPage()) + Environment.NewLine;
                                str += tws.errorHelper.ToString() + ST.AwakeSingleton(45724) + tws.pageHelper;
                                throw new Exception(str);
                            }
                        }
                    }
                }
                // The condition holds when the type is CUST_DEFAULT, DSP_PARAM, MP_DATA,
                // AUDIO_DATA or Customer0; for those the watcher-built flag must match enableTF,
                // so in the m_DefinitionListener mode they must have been read without a watcher.
                if (
                    !(tws.errorHelper != AdvisorVisitor.CompositionEventState.CUST_DEFAULT
                    && tws.errorHelper != AdvisorVisitor.CompositionEventState.DSP_PARAM
                    && tws.errorHelper != AdvisorVisitor.CompositionEventState.MP_DATA
                    && tws.errorHelper != AdvisorVisitor.CompositionEventState.AUDIO_DATA)
                     || tws.errorHelper == AdvisorVisitor.CompositionEventState.Customer0)
                {
                    if (!(enableTF == tws._HelperHelper))
                    {
                        string info = tws.errorHelper.ToString() + ST.AwakeSingleton(45762) + Environment.NewLine;
                        if (page1 != null) info += ST.AwakeSingleton(45814) + tws.pageHelper + Environment.NewLine;
                        info += tws.errorHelper.ToString() + ST.AwakeSingleton(45846) + (tws._HelperHelper ? ST.AwakeSingleton(45894) : ST.AwakeSingleton(45884)) + ST.AwakeSingleton(2094) + Environment.NewLine;
                        throw new Exception(info);
                    }
                }
                // CP PATCH/PARAM Code Check文件大小 默认1024k
                if (ProcConsumer.SearchException(_checkcode) || ProcConsumer.ViewException(_checkcode))
                {
                    if (tws.annotationHelper != ProcConsumer.m_RecordPublisher)
                    {
                        throw new Exception(tws.errorHelper.ToString() + ST.AwakeSingleton(45904) + tws.annotationHelper.ToString());
                    }
                }
                else if (_checkcode == ProcConsumer.m_MockPublisher || _checkcode == ProcConsumer._PrinterPublisher)
                {
                    if (tws.annotationHelper == ProcConsumer.m_RecordPublisher)
                    {
                        throw new Exception(tws.errorHelper.ToString() + ST.AwakeSingleton(46020) + tws.annotationHelper.ToString());
                    }
                }
                // 芯片类型
                if (isitem && page1 != null && enableTF)
                {
                    if (!ProcConsumer.RestartException(page1.pageHelper, tws.pageHelper)
                        && !ProcConsumer.OrderException(page1.pageHelper, tws.pageHelper))
                    {
                        string info = ST.AwakeSingleton(46142) + Environment.NewLine;
                        info += ST.AwakeSingleton(46236) + page1.pageHelper + Environment.NewLine;
                        info += tws.errorHelper.ToString() + ST.AwakeSingleton(45724) + tws.pageHelper;
                        throw new Exception(info);
                    }
                }
            }
        }
        /// <summary>
        /// 生成带标志和编号的名称
        /// </summary>
        public string PopPage(ushort info_Low, bool getattr = false, bool ispool = true)
        {
            string name = m_ManagerField;
            bool replaced = false;
            string poolMark = ST.AwakeSingleton(46290);
            string otherMark = ST.AwakeSingleton(46300);
            string suffix = ST.AwakeSingleton(46310);
            string separator = ST.AwakeSingleton(40502);
            if (getattr)
            {
                if (name.IndexOf(poolMark) != -1)
                {
                    name = name.Replace(poolMark, ispool ? poolMark : otherMark);
                    replaced = true;
                }
                else if (name.IndexOf(otherMark) != -1)
                {
                    name = name.Replace(otherMark, ispool ? poolMark : otherMark);
                    replaced = true;
                }
            }
            // The suffix test is made on the lower-cased name, and the suffix is then cut by its
            // length from the original name.
            if (name.ToLower().EndsWith(suffix))
            {
                name = name.Substring(0, name.Length - suffix.Length);
            }
            // Everything from the last separator on is dropped, which removes a code added by an
            // earlier call.
            if (name.LastIndexOf(separator) != -1)
            {
                name = name.Substring(0, name.LastIndexOf(separator));
            }
            if (getattr && !replaced)
            {
                name += ispool ? poolMark : otherMark;
            }
            // BitConverter.GetBytes uses machine byte order, so on a little-endian machine 0x1234
            // gives the bytes 34 12 and the text "34-12" before the ST.AwakeSingleton(3580) text
            // is removed from it.
            string code = BitConverter.ToString(BitConverter.GetBytes(info_Low)).Replace(ST.AwakeSingleton(3580), "");
            return name + separator + code + suffix;
        }
        /// <summary>
        /// 生成完整的图像文件
        /// </summary>
        public byte[] DeletePage(bool resclose = true, bool istoken = false)
        {
            if (resclose) CustomizePage(false);
            byte[] table = _FacadeField.CheckDatabase();
            byte[] image = new byte[_FacadeField.m_ExceptionVisitor];
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = 0xff;
            }
            int offset = 0;
            // Offset 4 mirrors ManagePage, where the first four body bytes are kept in
            // proccesorField and the table follows them; here those four bytes stay 0xFF.
            System.Array.Copy(table, 0, image, offset + 4, table.Length);
            var _dct = ForgotPage();
            // An MCU_CODE entry must exist even though this method only writes the bytes of types
            // found in the table.
            if (MovePage(AdvisorVisitor.CompositionEventState.MCU_CODE) == null) throw new Exception(ST.AwakeSingleton(46322));
            foreach (var twsItem in _FacadeField.SearchDatabase())
            {
                // With istoken, the NVDS item is filled from the kept raw bytes when they fit its
                // capacity; otherwise it takes the general path, where it is placed only if an
                // NVDS entry exists.
                if (istoken && twsItem.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.NVDS
                    && m_UtilsField != null && m_UtilsField.Length <= twsItem._IndexerConsumer)
                {
                    int start = (int)(offset + twsItem.classConsumer);
                    System.Array.Copy(m_UtilsField, 0, image, start, m_UtilsField.Length);
                }
                else
                {
                    if (!_dct.ContainsKey(twsItem.m_RegistryConsumer))
                    {
                        continue;
                    }
                    if (!twsItem.SetProduct())
                    {
                        continue;
                    }
                    byte[] data = _dct[twsItem.m_RegistryConsumer];
                    // Example: an item at classConsumer 0x1000 with capacity 0x400 takes 300 bytes
                    // at 0x1000–0x112B; 0x500 bytes would throw instead of overwriting the next
                    // item.
                    if (data.Length > twsItem._IndexerConsumer) throw new Exception(ST.AwakeSingleton(46362) + twsItem.ToString());
                    int start = (int)(offset + twsItem.classConsumer);
                    System.Array.Copy(data, 0, image, start, data.Length);
                }
            }
            // The checksum is computed over the finished body before the header is serialized, so
            // it must come after every copy above.
            modelField.dispatcherError = VisitorVisitor.ManageDatabase(image);
            modelField.ReadIterator();
            List<byte> allspec = new List<byte>();
            allspec.AddRange(modelField.CheckIterator());
            allspec.AddRange(image);
            // When TemplateResolver.configurationResolver is set, the whole result is passed
            // through PrototypeObserverService.CancelPublisher before return.
            if (TemplateResolver.configurationResolver)
            {
                return PrototypeObserverService.CancelPublisher(allspec.ToArray());
            }
            return allspec.ToArray();
        }
        /// <summary>
        /// 返回信息fotaField码及拔码等信息
        /// </summary>
        /// <returns></returns>
        public DatabaseHelper QueryPage(byte[] item)
        {
            // Classifies one entry by its first four bytes, read little-endian by BinaryReader,
            // and returns null for an unknown start; the raw bytes are stored first and may be
            // replaced by the chosen reader.
            DatabaseHelper tws = new DatabaseHelper();
            tws._PublisherHelper = item;
            List<byte> lstBytes = new List<byte>();
            lstBytes.AddRange(item);
            BinaryReader br = new BinaryReader(new MemoryStream(item));
            uint _f = br.ReadUInt32();
            br.BaseStream.Position = 0;
            if (_f == BitConverter.ToUInt32(FactoryAnnotationModel.predicateVisitor, 0)  //OTA文件头
                || _f == BitConverter.ToUInt32(FactoryAnnotationModel.m_AccountVisitor, 0))  //BIN文件头（zip版本）
            {
                // The first record header is read only to decide the path; the stream is rewound
                // so each path reads from byte 0.
                BaseFieldWatcher mapObj = BaseFieldWatcher.SortListener(br, true);
                br.BaseStream.Position = 0;
                // A table record with a PATCH or PARAM identifier is read as a StubThread map: its
                // records describe the entry and its concatenated content becomes the stored
                // bytes.
                if (mapObj.PatchListener().Equals(StubThread.RequestType.TABL.ToString())
                    && (mapObj._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_ValVisitor, 0)
                      || mapObj._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor, 0)))
                {
                    StubThread resourcesMap = new StubThread(br, false);
                    FlushPage(tws, resourcesMap.ChangeReader());
                    tws._PublisherHelper = resourcesMap.ConcatReader().ToArray();
                }
                else if (mapObj._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.policyVisitor, 0)  //OTA文件
                    || mapObj._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_ValVisitor, 0)  //SPEC文件(PATCH)
                    || mapObj._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor, 0))  //SPEC文件(PARAM)
                {
                    PushPage(tws, br);
                }
                else
                {
                    // Anything else with the same start is treated as one record whose payload is
                    // decoded from the whole byte list.
                    ExcludePage(tws, br, lstBytes);
                }
            }
            else if (_f == BitConverter.ToUInt32(FactoryAnnotationModel.m_PropertyVisitor, 0))  //BIN PWR
            {
                // This start is read as a single AttributeResolver entry.
                ReadPage(tws, br, lstBytes);
            }
            else
            {
                return null;
            }
            return tws;
        }
        /// <summary>
        /// 把原始OTA文件读取为泛化的TwsH对象
        /// </summary>
        /// <param name="last"></param>
        /// <param name="caller"></param>
        /// <param name="control"></param>
        private void ExcludePage(DatabaseHelper last, BinaryReader caller, List<byte> control)
        {
            // Fills an entry from one record header and replaces its bytes with
            // InterceptorAdvisorMapper.PrintDatabase output; for CUST_DEFAULT, MP_DATA and
            // DSP_PARAM it adds type-specific details.
            BaseFieldWatcher dd = BaseFieldWatcher.SortListener(caller, true);
            last.pageHelper = dd.CustomizeListener();
            last.m_SerializerHelper = BitConverter.GetBytes(dd._RefResolver);
            last.annotationHelper = dd.rulesResolver;
            last.threadHelper = dd.m_PredicateResolver;  //下一个区间
            last.roleHelper = dd.accountResolver;
            last.errorHelper = FactoryAnnotationModel.ValidateDatabase(dd._RefResolver);
            last._HelperHelper = true;
            last.candidateHelper = dd;
            last._DecoratorHelper = dd.SetListener();  //展览信息
            try
            {
                last._PublisherHelper = InterceptorAdvisorMapper.PrintDatabase(control,false, false).ToArray();  //原始数据：不唯一
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // For systemResolver 2 or 3 the watcherResolver size must be a multiple of 4: 20
            // passes, 18 throws with the type and size in the message.
            if (last.candidateHelper.systemResolver == 2 || last.candidateHelper.systemResolver == 3)
            {
                if (last.candidateHelper.watcherResolver % 4 != 0)//有开头的'SF'那一项
                {
                    throw new Exception(ST.AwakeSingleton(46628) + last.errorHelper.ToString() + ST.AwakeSingleton(46706) + last.candidateHelper.watcherResolver.ToString());
                }
            }
            if (last.errorHelper == AdvisorVisitor.CompositionEventState.CUST_DEFAULT)
            {
                //BASE_FIELD_WATCHER
                string content = WatcherListenerMap.CompareProcess(last._PublisherHelper);
                string ver = WatcherListenerMap.ChangeProcess(last._PublisherHelper);
                last.threadHelper = ver + (content.Length > 0 ? ST.AwakeSingleton(3490) + content + ST.AwakeSingleton(3380) : "");
            }
            else if (last.errorHelper == AdvisorVisitor.CompositionEventState.MP_DATA) //MP_DATA
            {
                MethodError mpDataDetail = new MethodError(last._PublisherHelper); //显示MACHINE,PRODUCT等信息
                last.threadHelper = PrototypeObserverService.LoginPublisher(mpDataDetail.classError);
            }
            else if (last.errorHelper == AdvisorVisitor.CompositionEventState.DSP_PARAM) //DFU_PARAM
            {
                // Takes the byte at the reader's current position, just after what SortListener
                // consumed.
                tokenField = caller.ReadByte();
            }
        }
        /// <summary>
        /// Reads a standalone run of records with comparecomp on, so every record also keeps its
        /// own padded bytes; the reader is disposed on return.
        /// </summary>
        internal static DatabaseHelper ListPage(byte[] v)
        {
            DatabaseHelper tws = new DatabaseHelper();
            using (BinaryReader br = new BinaryReader(new MemoryStream(v)))
            {
                PushPage(tws, br, true);
            }
            return tws;
        }
        /// <summary>
        /// Reads records until the header parser fails or the stream ends: each record's length is
        /// the sum of its three size fields, padded to 16 bytes; all records and their padded bytes
        /// become the entry.
        /// </summary>
        internal static void PushPage(DatabaseHelper setup, BinaryReader col, bool comparecomp = false)
        {
            List<BaseFieldWatcher> allBFWRs = new List<BaseFieldWatcher>();
            List<byte> allBytes = new List<byte>();
            while (true)
            {
                BaseFieldWatcher bfw;
                // The position is saved so a failed header leaves the loop, and a good one can be
                // re-read whole from its start.
                long si = col.BaseStream.Position;
                try
                {
                    bfw = BaseFieldWatcher.SortListener(col, true);
                }
                catch (Exception)
                {
                    break;
                }
                col.BaseStream.Position = si;
                uint nSize = bfw.m_ExceptionResolver + bfw.broadcasterResolver + bfw.watcherResolver;
                byte[] bData = col.ReadBytes((int)nSize);
                byte[] fill = new byte[0];
                // Example: nSize 100 leaves 100 % 16 = 4, so 12 fill bytes are read, giving 112
                // bytes for this record; a size already on a 16-byte boundary reads no fill.
                if (nSize % 16 != 0)
                {
                    uint nAdd = 16 - nSize % 16;
                    fill = col.ReadBytes((int)nAdd);
                }
                List<byte> allSpec = new List<byte>();
                allSpec.AddRange(bData);
                // Run on a copy of the record bytes; the returned list is not kept here.
                InterceptorAdvisorMapper.PrintDatabase(allSpec, false, false);  //非ZIP内容
                allBFWRs.Add(bfw);
                allBytes.AddRange(bData);
                allBytes.AddRange(fill);
                if (comparecomp)
                {
                    var tmp = new List<byte>();
                    tmp.AddRange(bData);
                    tmp.AddRange(fill);
                    bfw._PolicyResolver = tmp.ToArray();
                }
                if (col.BaseStream.Position == col.BaseStream.Length)
                {
                    break;
                }
            }
            // A stream whose first header cannot be read yields no records and throws.
            if (allBFWRs.Count == 0) throw new Exception(ST.AwakeSingleton(46738));
            setup._PublisherHelper = allBytes.ToArray();
            FlushPage(setup, allBFWRs);
        }
        /// <summary>
        /// With a watcher the entry is described by it and flagged true; otherwise the resolver
        /// supplies name, type and size, with role 0, empty text and the flag false that
        /// CustomizePage later compares.
        /// </summary>
        public static void InstantiatePage(DatabaseHelper value, AttributeResolver connection)
        {
            value._StateHelper = connection;
            if (connection.ResetListener() != null)
            {
                TestPage(value, connection.ResetListener());
                value.candidateHelper = connection.ResetListener();
                value._HelperHelper = true;
            }
            else
            {
                value.pageHelper = connection.RateListener();
                value.errorHelper = FactoryAnnotationModel.ValidateDatabase(connection.QueryListener());
                value.m_SerializerHelper = BitConverter.GetBytes(connection.QueryListener());
                value.annotationHelper = connection.PushListener();
                value.roleHelper = 0;
                value.threadHelper = "";
                value._HelperHelper = false;
            }
        }
        /// <summary>
        /// Copies name, type, identifier bytes, size, role and text from the record and flags the
        /// entry as watcher-built.
        /// </summary>
        public static void TestPage(DatabaseHelper i, BaseFieldWatcher reg)
        {
            i.pageHelper = reg.CustomizeListener();
            i.errorHelper = FactoryAnnotationModel.ValidateDatabase(reg._RefResolver);
            i.m_SerializerHelper = BitConverter.GetBytes(reg._RefResolver);
            i.annotationHelper = reg.rulesResolver;
            i.roleHelper = reg.accountResolver;
            i.threadHelper = reg.m_PredicateResolver;  //长度
            i._HelperHelper = true;
            i.candidateHelper = reg;
        }
        /// <summary>
        /// Stores all records and their joined display texts, then lets the first record's
        /// identifier pick the type: the policy identifier makes an MCU_CODE entry described by the
        /// last record; PATCH or PARAM makes an AP entry described by the first record. Other
        /// identifiers leave type and name unchanged.
        /// </summary>
        public static void FlushPage(DatabaseHelper target, List<BaseFieldWatcher> cfg)
        {
            if (cfg.Count == 0) throw new Exception(ST.AwakeSingleton(46772));
            target._AdapterHelper = cfg.ToArray();
            target._DecoratorHelper = "";
            foreach (BaseFieldWatcher bfw1 in cfg)
            {
                if (target._DecoratorHelper.Length > 0) target._DecoratorHelper += ST.AwakeSingleton(40502);
                target._DecoratorHelper += bfw1.SetListener();  //展览信息
            }
            if (cfg[0]._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.policyVisitor, 0))  //0x4d53
            {
                BaseFieldWatcher bfw1 = cfg[cfg.Count - 1];
                target.pageHelper = bfw1.CustomizeListener();
                target.errorHelper = AdvisorVisitor.CompositionEventState.MCU_CODE;
                target.m_SerializerHelper = BitConverter.GetBytes(bfw1._RefResolver);
                target.annotationHelper = bfw1.rulesResolver;
                target.roleHelper = bfw1.accountResolver;
                target.threadHelper = bfw1.m_PredicateResolver;
                target._HelperHelper = true;
                target.candidateHelper = bfw1;
            }
            else if (cfg[0]._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_ValVisitor, 0)  //0x5641
               || cfg[0]._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor, 0))  //0x5654
            {
                BaseFieldWatcher bfw1 = cfg[0];
                target.pageHelper = bfw1.CustomizeListener();
                target.errorHelper = AdvisorVisitor.CompositionEventState.AP_Code;  //归类CP PATCH
                target.m_SerializerHelper = BitConverter.GetBytes(bfw1._RefResolver);
                target.annotationHelper = bfw1.rulesResolver;
                target.roleHelper = bfw1.accountResolver;
                target._HelperHelper = true;
                target.candidateHelper = bfw1;
                // A fresh AttributeResolver is built from the first record so the entry also has a
                // resolver view.
                target._StateHelper = new AttributeResolver();
                target._StateHelper.MoveListener(bfw1);
                // A lone record of unknown type gets its own text, plus the per-record listing
                // unless its type text is one of three ST.AwakeSingleton strings; several records,
                // or a known type, get the listing alone.
                if (cfg.Count == 1 && StubThread.InterruptReader(bfw1.PatchListener()) == StubThread.RequestType.Unknown)
                {
                    target.threadHelper = bfw1.m_PredicateResolver;  //不含回车的资源字符串
                    if (!bfw1.PatchListener().Equals(ST.AwakeSingleton(46804))  //CMAP
                        && !bfw1.PatchListener().Equals(ST.AwakeSingleton(46820))  //NCST
                        && !bfw1.PatchListener().Equals(ST.AwakeSingleton(46834)))  //CCSP
                    {
                        target.threadHelper += target.AwakeProduct(); //包含回车的manager描述
                    }
                }
                else
                {
                    target.threadHelper = target.AwakeProduct(); //包含回车的manager描述
                }
                //参数文件
                if (bfw1._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor, 0))
                {
                    target.errorHelper = AdvisorVisitor.CompositionEventState.AP_Parameter;
                }
            }
        }
        /// <summary>
        /// Reads one AttributeResolver entry; the full byte list must pass
        /// InterceptorAdvisorMapper.SetupDatabase or it throws. _HelperHelper keeps its default
        /// false here.
        /// </summary>
        private void ReadPage(DatabaseHelper item, BinaryReader pred, List<byte> proc)
        {
            AttributeResolver res = AttributeResolver.DisableListener(pred);
            item.pageHelper = res.RateListener();
            item.m_SerializerHelper = BitConverter.GetBytes(res.QueryListener());

            if (!InterceptorAdvisorMapper.SetupDatabase(proc, false, false))  //ZIP文件(带密码)
            {
                throw new Exception(ST.AwakeSingleton(21154));
            }
            item.errorHelper = FactoryAnnotationModel.ValidateDatabase(res.QueryListener());
            item.annotationHelper = res.PushListener();
            item._StateHelper = res;
            item._DecoratorHelper = res.MapListener();  //说明信息
            pred.BaseStream.Position = 0;
            // Keeps only the declared part: with 64 and 4000 from the two listeners, the first
            // 4064 bytes are stored and anything after them is dropped.
            item._PublisherHelper = pred.ReadBytes((int)(res.StartListener() + res.CheckListener()));
            if (item.errorHelper == AdvisorVisitor.CompositionEventState.CUST_DEFAULT)   //资源件
            {
                //BASE_FIELD_WATCHER
                string content = WatcherListenerMap.CompareProcess(item._PublisherHelper);
                string ver = WatcherListenerMap.ChangeProcess(item._PublisherHelper);
                item.threadHelper = ver + (content.Length > 0 ? ST.AwakeSingleton(3490) + content + ST.AwakeSingleton(3380) : "");
            }
            else if (item.errorHelper == AdvisorVisitor.CompositionEventState.MP_DATA) //MP_DATA
            {
                MethodError mpDataDetail = new MethodError(item._PublisherHelper); //显示MACHINE,PRODUCT等信息
                item.threadHelper = PrototypeObserverService.LoginPublisher(mpDataDetail.classError);
            }
        }
        /// <summary>
        /// Total stored byte length of the entries ResetPage returns, so MP_DATA is left out unless
        /// setfirst is true; entries with no bytes count 0.
        /// </summary>
        public int ResolvePage(bool setfirst = false)
        {
            int len = 0;
            var _m = ResetPage(setfirst);
            foreach (var obj in _m)
            {
                len += obj._PublisherHelper == null ? 0 : obj._PublisherHelper.Length;
            }
            return len;
        }
        /// <summary>
        /// The four body bytes read before the table in ManagePage; ComputePublisher copies them.
        /// </summary>
        byte[] proccesorField;
        #endregion
        #region "其他"
        /// <summary>
        /// 尝试移除此资源
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public bool PreparePage(AdvisorVisitor.CompositionEventState instance)
        {
            DatabaseHelper dh = null;
            foreach (DatabaseHelper ttt in _RegField)
            {
                if (ttt.errorHelper == instance)
                {
                    dh = ttt;
                    break;
                }
            }
            if (dh != null)
            {
                return _RegField.Remove(dh);
            }
            return false;
        }
        /// <summary>
        /// Parses replacement data with writecaller false and takes its first entry, which must
        /// have the requested type; it replaces the first entry of that type in place, keeping list
        /// order, or is appended when none exists.
        /// </summary>
        public DatabaseHelper SortPage(AdvisorVisitor.CompositionEventState v, byte[] caller)
        {
            RepositoryField rep = new RepositoryField(caller, false);
            // Input that parses to nothing, including data AddSerializer rejected, ends here with
            // an exception.
            if (rep._RegField.Count == 0) throw new Exception(ST.AwakeSingleton(714));
            var tws2 = rep._RegField[0];
            if (tws2.errorHelper != v)
                throw new Exception(ST.AwakeSingleton(45384) + tws2.errorHelper.ToString() + ST.AwakeSingleton(45430) + v.ToString());
            bool _find = false;
            for (int j = 0; j < _RegField.Count; j++)
            {
                if (_RegField[j].errorHelper == v)
                {
                    _RegField[j] = tws2;
                    _find = true;
                    break;
                }
            }
            if (!_find)
            {
                _RegField.Add(tws2);
            }
            return tws2;
        }
        /// <summary>
        /// Maps each type to its entry; with duplicates the later entry in the list wins, e.g. two
        /// NAD entries leave the second.
        /// </summary>
        public Dictionary<AdvisorVisitor.CompositionEventState, DatabaseHelper> CollectPage()
        {
            Dictionary<AdvisorVisitor.CompositionEventState, DatabaseHelper> allspec = new Dictionary<AdvisorVisitor.CompositionEventState, DatabaseHelper>();
            foreach (var stub in _RegField)
            {
                allspec[stub.errorHelper] = stub;
            }
            return allspec;
        }
        /// <summary>
        /// Null or empty input returns ResetPage(), which leaves out MP_DATA. Otherwise entries
        /// follow the order of the given names, matched by their ToString text; names with no entry
        /// are skipped and a repeated name adds the entry again.
        /// </summary>
        public List<DatabaseHelper> RatePage(AW_ImageName[] item)
        {
            if (item == null || item.Length == 0)
            {
                return ResetPage();
            }
            List<DatabaseHelper> ls = new List<DatabaseHelper>();
            foreach (var v in item)
            {
                foreach (var vv in _RegField)
                {
                    if (v.ToString().Equals(vv.errorHelper.ToString()))
                    {
                        ls.Add(vv);
                        break;
                    }
                }
            }
            return ls;
        }
        /// <summary>
        /// 返回除了MP_DATA外的资源件（OTA添加宏控制配置重新厂商配置）
        /// </summary>
        /// <returns></returns>
        public List<DatabaseHelper> ResetPage(bool overrideasset = false)
        {
            // MP_DATA is left out unless overrideasset is true; the list is new but the entries
            // are shared.
            List<DatabaseHelper> allspec = new List<DatabaseHelper>();
            foreach (var stub in _RegField)
            {
                //OTA时 MP_DATA不重置
                if (stub.errorHelper == AdvisorVisitor.CompositionEventState.MP_DATA && !overrideasset)
                    continue;
                allspec.Add(stub);
            }
            return allspec;
        }
        #endregion

        /// <summary>
        /// 获取指定类型的TwsH对象
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public DatabaseHelper MovePage(AdvisorVisitor.CompositionEventState asset)
        {
            // Returns the first entry of the type, or null; later duplicates are not reachable
            // through this method.
            foreach (var tws in _RegField)
            {
                if (tws.errorHelper == asset)
                {
                    return tws;
                }
            }
            return null;
        }

        #region
        /// <summary>
        /// 移除文件的前version_map个字节后文件
        /// </summary>
        /// <param name="last"></param>
        /// <param name="version_map"></param>
        /// <returns></returns>
        private static byte[] RemovePage(byte[] last, int version_map)
        {
            // Everything after the first version_map bytes is kept; its 16-bit checksum must equal
            // the value at bytes 14–15 of the original, read with BitConverter, or an exception is
            // thrown. version_map must be at least 16 so those bytes lie in the removed header.
            byte[] R2 = new byte[last.Length - version_map];
            System.Array.Copy(last, version_map, R2, 0, R2.Length);
            ushort CRC = R2.ManageDatabase();
            byte[] CRC1 = new byte[2];
            System.Array.Copy(last, 14, CRC1, 0, CRC1.Length);
            ushort orgCRC = (ushort)BitConverter.ToInt16(CRC1.ToArray<byte>(), 0);
            if (CRC != orgCRC) throw new Exception(ST.AwakeSingleton(23300));
            return R2;
        }
        /// <summary>
        /// 尝试移除文件前的版本信息，失败时返回原始数据
        /// </summary>
        internal static byte[] AwakePage(byte[] asset)
        {
            // For these five sizes the excess over the base size is the header: 1048592 gives 16,
            // 1048608 and 2097184 give 32, and the two base sizes give 0 and are returned
            // unchanged.
            if (asset.Length == 1048608 || asset.Length == 1048592 || asset.Length == 1048576
                || asset.Length == 2097152 || asset.Length == 2097184)
            {
                int nPadded = asset.Length - 1048576;
                if (asset.Length >= 2097152) nPadded = asset.Length - 2097152;
                if (nPadded == 0)
                {
                    return asset;
                }
                // A failed checksum is ignored here and the input is returned as it was.
                try
                {
                    return RemovePage(asset, nPadded);
                }
                catch (Exception)
                {
                }
            }
            return asset;
        }
        /// <summary>
        /// Fixed container sizes go straight to ManagePage; a recognised standalone file becomes
        /// one entry; anything else is first decoded by AddSerializer and then handled as a
        /// container.
        /// </summary>
        public void LoginPage(byte[] first)
        {
            if (first.Length == 1048576 || first.Length == 1048608      //MCU和DSP文件必须是1024k+8
                || first.Length == 2097152 || first.Length == 2097184   //8MB(zip-otadiff), 8MB+32(zip-otadiff MD5)
                || first.Length == 8388608 || first.Length == 8388640)   //8MB(zip-otafull), 8MB+32(zip-otafull MD5)
            {
                ManagePage(first);
            }
            else
            {
                if (FactoryAnnotationModel.CalcDatabase(first))
                {
                    DatabaseHelper tws = QueryPage(first);
                    // A length that is not a multiple of 4, such as 1001, is accepted only when
                    // the entry's name maps to m_DefinitionListener or procListener.
                    if (first.Length % 4 != 0)
                    {
                        byte eq = ProcConsumer.CalcException(tws.pageHelper);
                        if (eq != m_DefinitionListener && eq != procListener)
                        {
                            throw new Exception(ST.AwakeSingleton(46420) + first.Length);
                        }
                    }
                    if (tws != null) _RegField.Add(tws);
                }
                else
                {
                    // A decode failure is recorded in _ExpressionField and the method returns with
                    // no entries loaded.
                    try
                    {
                        first = PrototypeObserverService.AddSerializer(first);
                    }
                    catch (Exception ex)
                    {
                        _ExpressionField.CompareError(ex);
                        return;
                    }
                    ManagePage(first);
                }
            }
        }
        private void ManagePage(byte[] task)
        {
            //移除版本信息
            int nPadded = task.Length - 1048576;
            if (task.Length >= 2097152) nPadded = task.Length - 2097152;
            if (task.Length >= 8388608) nPadded = task.Length - 8388608;
            if (nPadded > 0)
            {
                // The stripped copy is not used; the call acts as the checksum check, throwing on
                // mismatch, and the header is skipped below by reading it.
                RemovePage(task, nPadded);
            }
            MemoryStream ms = new MemoryStream(task);
            BinaryReader br = new BinaryReader(ms);
            byte[] headfile = br.ReadBytes(nPadded);  //否则返回空字符数组
            // Only a 32-byte header replaces modelField; with a 16-byte or empty header the
            // current header is kept, and its start page drives the table read below.
            if (headfile.Length == 32)  //OTA Diff MD5报头
            {
                modelField = new AttrError(headfile);
            }
            // _position marks the body start; table offsets are counted from here, four bytes
            // before the table itself.
            long _position = br.BaseStream.Position;
            proccesorField = br.ReadBytes(4);  //Node.JS需要预先计算OTA文件校验码

            // The start page must be final before this call, so the header above has to be read
            // first.
            _FacadeField = AdvisorVisitor.EnableDatabase(br, StartPage());

            m_UtilsField = null;
            foreach (var twsItem in _FacadeField.SearchDatabase())
            {
                // Items whose size or offset is 0xffffffff, and OTA_Tmp items, are not read.
                if (twsItem._IndexerConsumer == 0xffffffff)
                {
                    continue;
                }
                if (twsItem.classConsumer == 0xffffffff)
                {
                    continue;
                }
                if (twsItem.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.OTA_Tmp)
                {
                    continue;
                }

                // Each item is read by seeking from the body start, so items may be listed in any
                // order.
                br.BaseStream.Position = _position;
                br.BaseStream.Seek(twsItem.classConsumer, SeekOrigin.Current);
                byte[] data = br.ReadBytes((int)twsItem._IndexerConsumer);
                if (twsItem.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.NVDS)
                {
                    m_UtilsField = data;
                    continue;
                }
                try
                {
                    DatabaseHelper srcTws = QueryPage(data);
                    if (srcTws != null)
                    {
                        // For each parsed item the table records its 16-bit checksum, a checksum
                        // from CollectionResolver.ValidateListener seeded with 0xffffffff, and the
                        // stored length.
                        twsItem._ResolverHelper = srcTws._PublisherHelper.ManageDatabase(); //检查校验码
                        twsItem.m_VisitorHelper = CollectionResolver.ValidateListener(srcTws._PublisherHelper, 0xffffffff);
                        twsItem.m_IssuerHelper = (uint)srcTws._PublisherHelper.Length;
                        _RegField.Add(srcTws);
                    }
                }
                catch (Exception ex)
                {
                    // Any parse error is logged and rethrown with the item type in front of its
                    // message, so one bad item stops the whole load.
                    Console.WriteLine(twsItem.m_RegistryConsumer.ToString() + ST.AwakeSingleton(42162) + ex.Message);
                    throw new Exception(twsItem.m_RegistryConsumer.ToString() + ST.AwakeSingleton(42162) + ex.Message);
                }
            }
            // When the header lacks the flag InterruptIterator reads, the start page is derived
            // from the MCU_CODE name, or the ROM name when there is no MCU entry; with neither the
            // load fails.
            if (!modelField.InterruptIterator())  //兼容旧的1M配置文件
            {
                var tws = MovePage(AdvisorVisitor.CompositionEventState.MCU_CODE);
                if (tws == null) tws = MovePage(AdvisorVisitor.CompositionEventState.ROM);
                if (tws == null) throw new Exception(ST.AwakeSingleton(46322));
                modelField.m_ConnectionError = ProcConsumer.CalcException(tws.pageHelper);
            }
        }
        #endregion
        /// <summary>
        /// Replaces the bytes of each CUST_DEFAULT entry with StrategyResolver.PostListener output
        /// for the given data; other entries are untouched.
        /// </summary>
        public void MapPage(byte[] spec)
        {
            foreach (var tws in _RegField)
            {
                if (tws.errorHelper == AdvisorVisitor.CompositionEventState.CUST_DEFAULT) //配置文件
                {
                    tws._PublisherHelper = StrategyResolver.PostListener(tws.errorHelper, tws._PublisherHelper, spec).ToArray();  //更新MAP.
                }
            }
        }
        /// <summary>
        /// Type-to-bytes lookup for DeletePage; with duplicate types the later entry wins, matching
        /// CollectPage.
        /// </summary>
        private Dictionary<AdvisorVisitor.CompositionEventState, byte[]> ForgotPage()
        {
            var _dct = new Dictionary<AdvisorVisitor.CompositionEventState, byte[]>();
            foreach (var v in _RegField)
            {
                _dct[v.errorHelper] = v._PublisherHelper;
            }
            return _dct;
        }
        /// <summary>
        /// 包含OTA标志，OTAPW信息
        /// </summary>
        /// <returns></returns>
        public bool DisablePage()
        {
            // CustomizePage runs its checks only when this is true.
            return _FacadeField != null && modelField.InterruptIterator();
        }
        public bool GetPage()
        {
            // True as soon as one entry passes VerifyProduct; false for an empty list.
            foreach (var obj in _RegField)
            {
                if (obj.VerifyProduct())
                    return true;
            }
            return false;
        }
        public string IncludePage()
        {
            // Throws when there is no CUST_DEFAULT entry.
            var page1 = MovePage(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);
            if (page1 == null) throw new Exception(ST.AwakeSingleton(46544));
            return WatcherListenerMap.CompareProcess(page1._PublisherHelper);
        }
        public bool ClonePage()
        {
            var page1 = MovePage(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);  //不存在抛异常
            if (page1 == null) throw new Exception(ST.AwakeSingleton(46544));
            // Field 15 of the configuration bytes is read through
            // WatcherListenerMap.ReflectProcess; a null or empty result throws.
            byte[] src = WatcherListenerMap.ReflectProcess(15, page1._PublisherHelper);  //回读标志
            if (src != null && src.Length > 0)
            {
                byte flag = src[0];
                // Only bit 1 is tested: a flag byte of 0x01 returns true, 0x03 returns false.
                return (flag & 2) == 0;  //这里清除标志表示支持回读
            }
            else
                throw new Exception(ST.AwakeSingleton(46584));
        }
    }
}
