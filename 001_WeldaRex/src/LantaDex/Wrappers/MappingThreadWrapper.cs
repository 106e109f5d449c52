/*
 * Holds many byte-to-string lookup tables and a registry of WatcherFieldWatcher objects keyed by
 * name. It also turns the XML elements kept in globalAdvisor into either a WatcherFieldWatcher
 * tree or a WinForms TreeView. Instances come from the static ConnectPage, ComputePage and
 * FindPage through a MockAdvisor's printerAdvisor. Registration (RegisterPage, CreateThread,
 * PatchThread) fills fieldAdvisor and advisorAdvisor, and must come before RevertPage or
 * PrepareThread, because their recursive walkers look items up in advisorAdvisor and overwrite the
 * objects they find. Reverse lookups return a table entry or a formatted fallback, while forward
 * lookups build a string-to-byte cache on first use and throw for unknown names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WeldaRex.Services;
using WeldaRex.Resolver;
using WeldaRex.Maps;
using LantaDex.Composer.ObserverListener;
using WeldaRex.Watchers;
using WeldaRex.Readers;
using System.Xml;
using WeldaRex.Common;
using LantaDex.Readers;
using WeldaRex.Definitions;
using WeldaRex.Rules;
using LantaDex.Connections;
using LantaDex.Composer;
using LantaDex.Definitions;



namespace LantaDex.Wrappers
{
    /// <summary>
    /// 接收方對應函式與API旗標值之間的對應關係
    /// </summary>
    public class MappingThreadWrapper
    {
        /// <summary>
        /// 進行接收方函式配置 自動或 手動配置時 是否進行 重新載入 清除 config.xml 對應表中的內容
        /// </summary>
        public List<string> fieldAdvisor = new List<string>();
        /// <summary>
        /// 已配置的函式與 WatcherFieldWatcher 物件的對應表
        /// </summary>
        public Dictionary<string, WatcherFieldWatcher> advisorAdvisor = new Dictionary<string, WatcherFieldWatcher>();
        public List<SpecificationSerializer> _ObserverAdvisor = new List<SpecificationSerializer>();
        /// <summary>
        /// Items registered by the last RegisterPage call; their observerCandidate names are what
        /// the next RegisterPage call removes from fieldAdvisor and advisorAdvisor before
        /// registering the new set.
        /// </summary>
        public List<WatcherFieldWatcher> m_ListenerAdvisor = new List<WatcherFieldWatcher>();


        /// <summary>
        /// Read by Event for reverse lookups and used by DisableThread as the source of its cached
        /// m_HelperAdvisor table.
        /// </summary>
        public Dictionary<byte, string> databaseAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _ErrorAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Read by MapThread and used by LoginThread as the source of candidateAdvisor.
        /// </summary>
        public Dictionary<byte, string> serializerAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Only QueryThread reads this table, and it keeps just the entries keyed 0x05, 0x06 and
        /// 0x07.
        /// </summary>
        public Dictionary<byte, string> publisherAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Read by IncludeThread and used by GetThread as the source of _RoleAdvisor.
        /// </summary>
        public Dictionary<byte, string> m_PageAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Read by ForgotThread and used by ManageThread as the source of _CustomerAdvisor.
        /// </summary>
        public Dictionary<byte, string> _ThreadAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> annotationAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Cache filled from m_PageAdvisor on the first GetThread call and kept afterwards; later
        /// changes to m_PageAdvisor are not seen unless this field is set back to null.
        /// </summary>
        public Dictionary<string, byte> _RoleAdvisor = null;
        /// <summary>
        /// Cache for ManageThread, built from _ThreadAdvisor on first use; the same rule applies,
        /// where only a null value makes it rebuild.
        /// </summary>
        public Dictionary<string, byte> _CustomerAdvisor = null;
        public Dictionary<byte, string> m_ConsumerAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Cache for DisableThread, built from databaseAdvisor on first use and rebuilt only after
        /// being set to null.
        /// </summary>
        public Dictionary<string, byte> m_HelperAdvisor = null;
        /// <summary>
        /// Cache for LoginThread, built from serializerAdvisor on first use and rebuilt only after
        /// being set to null.
        /// </summary>
        public Dictionary<string, byte> candidateAdvisor = null;
        /// <summary>
        /// Reverse table for LED_State; m_AdapterAdvisor and m_ParamsAdvisor below serve LED_Tip
        /// and LED_Status in the same way.
        /// </summary>
        public Dictionary<byte, string> _StateAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_AdapterAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_ParamsAdvisor = new Dictionary<byte, string>();

        /// <summary>
        /// Reverse table for LED_Event; _IteratorAdvisor, processAdvisor, m_InfoAdvisor and
        /// m_ExceptionAdvisor below serve DeleteThread, LEDOnff, LEDIdle and AwakeThread.
        /// </summary>
        public Dictionary<byte, string> decoratorAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _IteratorAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> processAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_InfoAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_ExceptionAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Reverse table read by VerifyThread.
        /// </summary>
        public Dictionary<byte, string> _RulesAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _ObjectAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_ReaderAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> instanceAdvisor = new Dictionary<byte, string>();
        public Dictionary<string, string> _ParserAdvisor = new Dictionary<string, string>();
        /// <summary>
        /// Read by LED3_STATUS and used by MoveThread as the source of systemAdvisor.
        /// </summary>
        public Dictionary<byte, string> m_BaseAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Reverse table read by ResetThread.
        /// </summary>
        public Dictionary<byte, string> m_RefAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Cache for MoveThread, built from m_BaseAdvisor on first use and rebuilt only after being
        /// set to null.
        /// </summary>
        public Dictionary<string, byte> systemAdvisor = null;
        /// <summary>
        /// Read by LED3_MODE and filtered by substring in CollectThread and RateThread.
        /// </summary>
        public Dictionary<byte, string> _StatusAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Reverse table for LED3_ON; each of the eight tables that follow, up to
        /// _ParameterAdvisor, backs one LED3_ method in declaration order, from LED3_OFF to
        /// LED3_BREATH_LED_OFF.
        /// </summary>
        public Dictionary<byte, string> tagAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _ProductAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> ruleAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _ComparatorAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_SingletonAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> m_BroadcasterAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _WatcherAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _WorkerAdvisor = new Dictionary<byte, string>();
        public Dictionary<byte, string> _ParameterAdvisor = new Dictionary<byte, string>();

        public Dictionary<string, string> m_ComposerAdvisor = new Dictionary<string, string>();
        public Dictionary<ushort, string> _PredicateAdvisor = new Dictionary<ushort, string>();
        public Dictionary<int, string> accountAdvisor = new Dictionary<int, string>();
        public Dictionary<byte, string> m_PropertyAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Reverse table read by PopThread.
        /// </summary>
        public Dictionary<byte, string> policyAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// Reverse table read by CustomizeThread.
        /// </summary>
        public Dictionary<byte, string> m_AttributeAdvisor = new Dictionary<byte, string>();
        /// <summary>
        /// 載入 config.xml時暫存的實體設定檔文件 hack update摘要用
        /// </summary>
        public List<XmlElement> globalAdvisor = new List<XmlElement>();
        /// <summary>
        /// Scratch list rebuilt by both RevertPage and PrepareThread. RevertPage collects tree
        /// items with a non-empty _CandidateCandidate for CancelThread, while PrepareThread
        /// collects every item shown in the TreeView, so its contents depend on which of the two
        /// ran last.
        /// </summary>
        public List<WatcherFieldWatcher> serverAdvisor = new List<WatcherFieldWatcher>();
        /// <summary>
        /// Filled by AddPage with one entry per XML item, keyed by its AwakeSingleton(47804)
        /// attribute, and checked by PrintPage against the registered items.
        /// </summary>
        public Dictionary<string, WatcherFieldWatcher> _MappingAdvisor = new Dictionary<string, WatcherFieldWatcher>();
        /// <summary>
        /// 透過 config.xml集合重組 出來的樹狀結構 ConsumerHelper
        /// </summary>
        public HelperPublisherDef _ConfigAdvisor = null;
        /// <summary>
        /// 對應表 On 或 Off 這個開關的值
        /// </summary>
        public byte specificationAdvisor = 0;
        /// <summary>
        /// 對應表 On 或 Off 這個開關的值
        /// </summary>
        public byte m_FilterAdvisor = 0;
        /// <summary>
        /// 取值函式名稱 條件+運算+判斷 set get
        /// </summary>
        public string getterAdvisor = "";
        /// <summary>
        /// 策略函式名稱 條件+運算+判斷 set get
        /// </summary>
        public string _StrategyAdvisor = "";
        /// <summary>
        /// 分析器自己想要監聽 get方法名稱 get class 函式名稱 add方法名稱 add class  函式名稱 監聽策略的
        /// </summary>
        public string callbackAdvisor = "";
        /// <summary>
        /// 內部作用 來自於 anaylizer 監聽 toolvispackage 的 get add 對應關係 初始化
        /// </summary>
        public MappingThreadWrapper()
        {
            // Each construction runs the static PopFilter of InvocationVisitorResolver; the tables
            // above are already created by then, since field initialisers run before the
            // constructor body.
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// 將專案存檔時 監聽者的 監聽方式 分為 get 與 定義出來的監聽方式 其他的都要進行 提示
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static MappingThreadWrapper ConnectPage(WatcherListenerMap param)
        {
            // When comparatorSerializer exists and ResetListener returns a watcher, the instance
            // comes from that watcher through ComputePage. Otherwise it is looked up from the two
            // bytes policySerializer and attributeSerializer through FindPage. On the first path
            // ResetListener is invoked twice, once for the test and once for the argument.
            if (param.comparatorSerializer != null && param.comparatorSerializer.ResetListener() != null)
            {
                return ComputePage(param.comparatorSerializer.ResetListener());
            }
            return FindPage(param.policySerializer, param.attributeSerializer);
        }
        /// <summary>
        /// Turns a BaseFieldWatcher into an instance: CheckHelper gives a class name, a MockAdvisor
        /// built from that name supplies printerAdvisor, and _StrategyAdvisor is then set from the
        /// watcher's CustomizeListener, which FindPage does not do.
        /// </summary>
        public static MappingThreadWrapper ComputePage(BaseFieldWatcher asset) {
            // 先檢查 這個類別是否有實作 api 接收方維護介面
            string className = GlobalListener.CheckHelper(asset);
            MappingThreadWrapper res = new MockAdvisor(className).printerAdvisor;
            res._StrategyAdvisor = asset.CustomizeListener();
            return res;
        }
        /// <summary>
        /// 根據 以前 存檔時的紀錄 讀取出來 讓他看起來與 實體對應關係 一樣
        /// </summary>
        /// <param name="previous_def"></param>
        /// <param name="num_visitor"></param>
        /// <returns></returns>
        public static MappingThreadWrapper FindPage(byte previous_def, byte num_visitor)
        {
            try
            {
                // The two bytes are turned into a name by ViewHelper, and a MockAdvisor built from
                // that name supplies the returned instance.
                string item = GlobalListener.ViewHelper(previous_def, num_visitor);
                MappingThreadWrapper res = new MockAdvisor(item).printerAdvisor;
                return res;
            }
            catch (Exception e)
            {
                // Every failure is reported to CompareError first and then rethrown, so the caller
                // still sees the exception.
                HelperField.CalculateError().CompareError(e);
                throw e;
            }
        }
        /// <summary>
        /// 設定接收方的函式與 api供能碼之間的對應關係
        /// </summary>
        /// <param name="spec"></param>
        public void RegisterPage(List<WatcherFieldWatcher> spec)
        {
            // Only names that belonged to the previous m_ListenerAdvisor are removed, so entries
            // added directly through CreateThread or PatchThread under other names survive.
            // Example: an old list A,B and a new list B,C leave fieldAdvisor holding B and C, plus
            // any such extra names.
            foreach (WatcherFieldWatcher v in m_ListenerAdvisor)
            {
                if (fieldAdvisor.Contains(v.observerCandidate))
                {
                    fieldAdvisor.Remove(v.observerCandidate);
                }
                if (advisorAdvisor.ContainsKey(v.observerCandidate))
                {
                    advisorAdvisor.Remove(v.observerCandidate);
                }
            }
            // Passing m_ListenerAdvisor itself as spec leaves it empty, because the list is
            // cleared before the copy is made.
            m_ListenerAdvisor.Clear();
            m_ListenerAdvisor.AddRange(spec);

            // PatchThread tolerates repeated names in spec, so for a given name the last item wins
            // in advisorAdvisor.
            foreach (WatcherFieldWatcher spec1 in m_ListenerAdvisor)
            {
                PatchThread(spec1.observerCandidate, spec1);
            }
        }
        /// <summary>
        /// 打印目前的設定
        /// </summary>
        public void PrintPage()
        {
            // For each _MappingAdvisor entry whose key ends with the AwakeSingleton(47580) suffix
            // and whose _PageCandidate equals AwakeSingleton(19730), the key is printed and must
            // match a registered item's name. The first missing one throws, and entries after it
            // are not checked.
            Dictionary<string, WatcherFieldWatcher> dict = new Dictionary<string, WatcherFieldWatcher>();
            foreach (WatcherFieldWatcher spec in m_ListenerAdvisor)
            {
                // Repeated names collapse to one key here; only their presence matters for the
                // check below.
                dict[spec.observerCandidate] = spec;
            }
            foreach (KeyValuePair<string, WatcherFieldWatcher> v in _MappingAdvisor)
            {
                if (!v.Key.EndsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47580)))
                {
                    continue;
                }
                if (!v.Value._PageCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
                {
                    continue;
                }
                Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47590) + v.Key);
                if (!dict.ContainsKey(v.Key))
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47658) + v.Key);
                }
            }
        }
        /// <summary>
        /// 設定接收方的函式與 api供能碼之間的對應關係
        /// </summary>
        /// <returns></returns>
        public string SetupPage()
        {
            // A null or empty registry is treated as an error rather than producing an empty
            // string.
            if (m_ListenerAdvisor == null || m_ListenerAdvisor.Count == 0)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47704));
            StringBuilder sb = new StringBuilder();
            foreach (WatcherFieldWatcher v in m_ListenerAdvisor)
            {
                string method = v.observerCandidate;
                // Names carrying the AwakeSingleton(47580) suffix lose their last three characters
                // before output.
                if (method.EndsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47580)))
                    method = method.Substring(0, method.Length - 3);
                // Each registered item produces one line. The line holds m_FieldCandidate, the
                // AwakeSingleton(5336) constant, the method name, the constant again and
                // databaseCandidate, each part followed by the AwakeSingleton(5332) separator
                // except the last, which ends with Environment.NewLine.
                sb.Append(v.m_FieldCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                sb.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5336)).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                sb.Append(method).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                sb.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5336)).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                sb.Append(v.databaseCandidate).Append(Environment.NewLine);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 讀取 config.xml的根節點；逐一比對YourMethod中的item.Key欄位。
        /// 如果key尾數為 #則是 get數據 否則在 計算時 不須計算這一項目。
        /// </summary>
        public void AddPage()
        {
            // Clearing first lets AddPage be called again; without it, FillPage would throw on
            // keys left over from the previous load.
            _MappingAdvisor.Clear();
            foreach (XmlElement spec in globalAdvisor)
            {
                FillPage(spec);
            }
        }
        /// <summary>
        /// 讀取 config.xml的節點；逐一比對YourMethod中的item.Key欄位。
        /// 如果key尾數為 #則是 get數據 否則在 計算時 不須計算這一項目。
        /// 類似反射技術 剖析對應設定檔
        /// </summary>
        /// <param name="spec"></param>
        private void FillPage(XmlElement spec)
        {
            // Two kinds of child elements are taken: groups named by AwakeSingleton(47756), which
            // are walked recursively, and items named by AwakeSingleton(47780), which become
            // entries at this level.
            List<XmlElement> node_list = PrototypeObserverService.ExcludePublisher(spec, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
            List<XmlElement> item_list = PrototypeObserverService.ExcludePublisher(spec, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47780));
            foreach (XmlElement node in node_list)
            {
                string thread = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                // Recursion is depth-first, so the items of nested groups are added before the
                // items of this group.
                FillPage(node);
            }
            foreach (XmlElement item in item_list)
            {
                string action = item.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47804));
                string notify = item.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                // Action keys must be unique across every element of globalAdvisor and every
                // nesting level; a repeat throws with the action and its AwakeSingleton(42370)
                // attribute.
                if (_MappingAdvisor.ContainsKey(action))
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47812) + action + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47848) + notify);
                WatcherFieldWatcher ef = new WatcherFieldWatcher();
                WriteThread(ef, item);
                // After WriteThread copies the item's own attributes, m_VisitorCandidate records
                // the same AwakeSingleton(42370) attribute of the enclosing element, so each entry
                // knows its group.
                ef.m_VisitorCandidate = spec.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                _MappingAdvisor[action] = ef;
            }
        }
        /// <summary>
        /// 類似遞歸的方式 將TVP xml文件中的對應關係 轉換到程式內 項目中
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public List<WatcherFieldWatcher> RevertPage(List<string> item = null)
        {
            // Top-level elements whose AwakeSingleton(42370) attribute equals
            // AwakeSingleton(47866) or AwakeSingleton(47882) are skipped. Every other one becomes
            // a root in the returned list, even if SetThread finds nothing under it. Item names
            // listed in the optional argument are left out of the tree.
            List<WatcherFieldWatcher> def = new List<WatcherFieldWatcher>();
            // Cleared so that CancelThread only links items collected during this run.
            serverAdvisor.Clear();
            foreach (XmlElement node in globalAdvisor)
            {
                string thread = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                if (thread.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47866)))
                {
                    continue;
                }
                if (thread.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47882)))
                {
                    continue;
                }
                WatcherFieldWatcher ef = new WatcherFieldWatcher();
                ef.listenerCandidate = thread;
                ef._IssuerCandidate = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47892));
                ef._PageCandidate = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920));
                def.Add(ef);
                // SetThread fills the root's _ObjectCandidate in place, after the root is already
                // in the result list.
                SetThread(node, ef, item);
            }
            // Linking runs once after every root is built, because a source and the items that
            // depend on it can sit in different groups.
            CancelThread();
            return def;
        }
        /// <summary>
        /// 和 awaker 接線
        /// </summary>
        private void CancelThread()
        {
            // Splits serverAdvisor by _CandidateCandidate. A value ending with the
            // AwakeSingleton(47938) suffix marks a source, keyed by the value without that suffix;
            // any other value groups dependants by the full value. Each dependant group with a
            // matching source gets iteratorCandidate set to the source's observerCandidate.
            // Example: a source P whose value is "K" plus the suffix and whose observerCandidate
            // is "m1", and dependants Q and R with "K", leave Q and R with iteratorCandidate "m1".
            // Groups without a source keep the value that WriteThread copied.
            Dictionary<string, WatcherFieldWatcher> dic = new Dictionary<string, WatcherFieldWatcher>();
            Dictionary<string, List<WatcherFieldWatcher>> dic2 = new Dictionary<string, List<WatcherFieldWatcher>>();
            foreach (WatcherFieldWatcher spec in serverAdvisor)
            {
                if (spec._CandidateCandidate == null || spec._CandidateCandidate.Length == 0)
                {
                    continue;
                }
                if (spec._CandidateCandidate.EndsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47938)))
                {
                    // Replace removes every occurrence of the suffix in the value. If two sources
                    // share a key, the later one in serverAdvisor wins.
                    string thread = spec._CandidateCandidate.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47938), "");
                    dic[thread] = spec;
                }
                else
                {
                    List<WatcherFieldWatcher> ls = null;
                    if (dic2.ContainsKey(spec._CandidateCandidate))
                    {
                        ls = dic2[spec._CandidateCandidate];
                    }
                    else
                    {
                        ls = new List<WatcherFieldWatcher>();
                        dic2[spec._CandidateCandidate] = ls;
                    }
                    ls.Add(spec);
                }
            }
            foreach (KeyValuePair<string, List<WatcherFieldWatcher>> x in dic2)
            {
                if (!dic.ContainsKey(x.Key))
                {
                    continue;
                }
                string deff = dic[x.Key].observerCandidate;
                foreach (WatcherFieldWatcher y in x.Value)
                {
                    y.iteratorCandidate = deff;
                }
            }
        }
        /// <summary>
        /// 類似遞歸的方式 將TVP xml文件中的對應關係 轉換到程式內 項目中
        /// </summary>
        /// <param name="ident"></param>
        /// <param name="pol"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        private int SetThread(XmlElement ident, WatcherFieldWatcher pol, List<string> dic = null)
        {
            List<XmlElement> node_list = PrototypeObserverService.ExcludePublisher(ident, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
            List<XmlElement> item_list = PrototypeObserverService.ExcludePublisher(ident, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47780));
            // A group with no children returns 0 without touching pol, so its _ObjectCandidate may
            // stay null.
            if (node_list.Count == 0 && item_list.Count == 0)
                return 0;
            if (pol._ObjectCandidate == null)
                pol._ObjectCandidate = new List<WatcherFieldWatcher>();
            int norm = 0;
            foreach (XmlElement node in node_list)
            {
                string thread = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));

                WatcherFieldWatcher ef = new WatcherFieldWatcher();
                ef.listenerCandidate = thread;
                ef._IssuerCandidate = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47892));
                ef._PageCandidate = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920));
                // A child group is attached only when its own subtree has content, which prunes
                // empty branches.
                if (SetThread(node, ef, dic) > 0)
                {
                    pol._ObjectCandidate.Add(ef);
                    norm++;
                }
            }
            foreach (XmlElement item in item_list)
            {
                string action = item.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47804));
                WatcherFieldWatcher def = null;
                // Only items already registered in advisorAdvisor enter the tree, and unregistered
                // ones are skipped silently, so registration must come before RevertPage.
                if (advisorAdvisor.ContainsKey(action))
                {
                    def = advisorAdvisor[action];
                }
                else
                {
                    continue;
                }
                // Names listed in dic are excluded even when they are registered.
                if (dic != null && dic.Contains(action))
                {
                    continue;
                }
                // WriteThread overwrites the registered object itself, so advisorAdvisor, the tree
                // and serverAdvisor share one instance. An action appearing twice in the XML is
                // added twice and keeps the attributes of its last occurrence.
                WriteThread(def, item);
                pol._ObjectCandidate.Add(def);
                // Only items with a non-empty _CandidateCandidate are handed on to CancelThread.
                if (def._CandidateCandidate != null && def._CandidateCandidate.Length > 0)
                {
                    serverAdvisor.Add(def);
                }
            }
            // Child groups are counted twice, once in norm and once in _ObjectCandidate. Example:
            // two non-empty child groups and three registered items give 2 + 5 = 7; callers only
            // test whether the result is positive.
            return norm + pol._ObjectCandidate.Count;
        }
        /// <summary>
        /// 類似遞歸的方式 將max_pop的關係 bind 到 tree
        /// </summary>
        /// <param name="task"></param>
        public void PrepareThread(TreeView task)
        {
            // Unlike RevertPage, no top-level element is skipped, and each one gets a tree node
            // even when empty. serverAdvisor is refilled with every item shown.
            task.Nodes.Clear();
            serverAdvisor.Clear();
            foreach (XmlElement node in globalAdvisor)
            {
                string thread = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                TreeNode am = new TreeNode(thread);
                task.Nodes.Add(am);
                SortThread(node, am);
            }
        }
        /// <summary>
        /// 類似遞歸的方式 將max_pop的關係 bind 到 tree
        /// </summary>
        /// <param name="last"></param>
        /// <param name="cont"></param>
        /// <returns></returns>
        private int SortThread(XmlElement last, TreeNode cont)
        {
            // Same walk as SetThread but building TreeNode objects: a child node is added only
            // when its subtree holds at least one shown item.
            List<XmlElement> node_list = PrototypeObserverService.ExcludePublisher(last, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47756));
            List<XmlElement> item_list = PrototypeObserverService.ExcludePublisher(last, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47780));
            int norm = 0;
            foreach (XmlElement node in node_list)
            {
                string thread = node.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                TreeNode am = new TreeNode(thread);
                if (SortThread(node, am) > 0)
                {
                    cont.Nodes.Add(am);
                    norm++;
                }
            }
            List<WatcherFieldWatcher> ls = new List<WatcherFieldWatcher>();
            foreach (XmlElement item in item_list)
            {
                // Only items whose AwakeSingleton(47920) attribute equals AwakeSingleton(19730)
                // are shown; this is the same value PrintPage checks against _PageCandidate.
                if (!item.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920)).Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
                {
                    continue;
                }

                WatcherFieldWatcher spec = null;
                string action = item.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47804));
                // Unlike SetThread, an unregistered action is still shown, using a fresh
                // WatcherFieldWatcher and printing a console message that names it.
                if (advisorAdvisor.ContainsKey(action))
                {
                    spec = advisorAdvisor[action];
                }
                else
                {
                    spec = new WatcherFieldWatcher();
                    Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47944) + action);
                }
                // A registered object is overwritten in place with this item's attributes.
                WriteThread(spec, item);
                ls.Add(spec);
            }
            if (ls.Count > 0)
            {
                // The node's Tag holds the list of WatcherFieldWatcher objects shown under it, and
                // is set only when that list is non-empty.
                cont.Tag = ls;
                serverAdvisor.AddRange(ls);
            }
            // Returns the count of non-empty child nodes plus shown items; only a positive result
            // matters to the caller.
            return norm + ls.Count;
        }
        /// <summary>
        /// 讀取XML屬性 儲存到本地端
        /// </summary>
        /// <param name="def"></param>
        /// <param name="map"></param>
        private void WriteThread(WatcherFieldWatcher def, XmlElement map)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so every
            // field set here is non-null afterwards.
            def.observerCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47804));
            def.listenerCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
            def._PageCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920));
            def.m_FieldCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47990));
            def.m_AdvisorCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48012));
            def.roleCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48040));
            def.annotationCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48052));
            def.publisherCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48064));
            def._CandidateCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48076));
            // iteratorCandidate starts equal to _CandidateCandidate; CancelThread may later point
            // it at a source's observerCandidate.
            def.iteratorCandidate = def._CandidateCandidate;
            def.m_ProcessCandidate = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48090));
            string getter = map.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48112));
            // The attribute is a semicolon-separated list. A segment starting with
            // AwakeSingleton(48126) sets _ConsumerCandidate, and one starting with
            // AwakeSingleton(48138) sets helperCandidate, each to the segment without its first
            // four characters. A later segment overwrites an earlier one, and other segments are
            // ignored. When the attribute is empty, both fields keep their previous values.
            if (getter.Length > 0)
            {
                string[] words = getter.Split(new char[] { ';' });
                foreach (string wword in words)
                {
                    if (wword.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48126)))
                    {
                        def._ConsumerCandidate = wword.Substring(4);
                    }
                    else if (wword.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48138)))
                    {
                        def.helperCandidate = wword.Substring(4);
                    }
                }
            }
        }
        /// <summary>
        /// 建立接收方函式與api供能碼之間的對應關係
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cfg"></param>
        public void CreateThread(string name, WatcherFieldWatcher cfg)
        {
            // Strict variant: a name already in fieldAdvisor throws and leaves both collections
            // unchanged.
            if (fieldAdvisor.Contains(name))
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48150) + name);
            fieldAdvisor.Add(name);
            advisorAdvisor[name] = cfg;
        }
        /// <summary>
        /// 建立接收方函式與api供能碼之間的對應關係
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ivk"></param>
        public void PatchThread(string key, WatcherFieldWatcher ivk)
        {
            // Lenient variant: adds the name only once and replaces any existing mapping for it.
            if (!fieldAdvisor.Contains(key))
            {
                fieldAdvisor.Add(key);
            }
            advisorAdvisor[key] = ivk;
        }
        /// <summary>
        /// 當優先順序為VERIFY時 反向查詢返回 結果
        /// </summary>
        /// <param name="min_value"></param>
        /// <returns></returns>
        public string VerifyThread(byte min_value)
        {
            // Every reverse lookup works the same way. It returns the table entry, or else the
            // AwakeSingleton(5078) prefix followed by the byte formatted with the
            // AwakeSingleton(2022) format string and left-padded with '0' to at least two
            // characters. Example: a one-character format result such as "7" becomes "07", while
            // longer results are unchanged.
            if (_RulesAdvisor.ContainsKey(min_value))
            {
                return _RulesAdvisor[min_value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + min_value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為NON時 反向查詢返回 結果
        /// </summary>
        /// <param name="def_offset"></param>
        /// <returns></returns>
        public string CustomizeThread(byte def_offset)
        {
            // Same fallback as VerifyThread, applied to m_AttributeAdvisor.
            if (m_AttributeAdvisor.ContainsKey(def_offset))
            {
                return m_AttributeAdvisor[def_offset];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + def_offset.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為MAX時 反向查詢返回 結果
        /// </summary>
        /// <param name="max_key"></param>
        /// <returns></returns>
        public string PopThread(byte max_key)
        {
            // Same fallback, applied to policyAdvisor.
            if (policyAdvisor.ContainsKey(max_key))
            {
                return policyAdvisor[max_key];
            }
            else
            {
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + max_key.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
            }
        }
        /// <summary>
        /// 當優先順序為DELETE時 反向查詢返回 結果
        /// </summary>
        /// <param name="lengthkey"></param>
        /// <returns></returns>
        public string DeleteThread(byte lengthkey)
        {
            // The null check treats a table that was set to null as having no entries, so the
            // fallback is returned; the same holds in the lookups below.
            if (_IteratorAdvisor != null)
            {
                if (_IteratorAdvisor.ContainsKey(lengthkey))
                    return _IteratorAdvisor[lengthkey];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + lengthkey.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為INIT時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LED_Event(byte value)
        {
            // Reads decoratorAdvisor, with the usual fallback.
            if (decoratorAdvisor != null)
            {
                if (decoratorAdvisor.ContainsKey(value))
                    return decoratorAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為UPDATE時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LED_Tip(byte value)
        {
            // Reads m_AdapterAdvisor, with the usual fallback.
            if (m_AdapterAdvisor != null)
            {
                if (m_AdapterAdvisor.ContainsKey(value))
                    return m_AdapterAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為START時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LED_Status(byte value)
        {
            // Reads m_ParamsAdvisor, with the usual fallback.
            if (m_ParamsAdvisor != null)
            {
                if (m_ParamsAdvisor.ContainsKey(value))
                    return m_ParamsAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為LOAD時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LED_State(byte value)
        {
            // Reads _StateAdvisor, with the usual fallback.
            if (_StateAdvisor != null)
            {
                if (_StateAdvisor.ContainsKey(value))
                    return _StateAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為INSERT時 反向查詢返回 結果
        /// </summary>
        /// <param name="previous_spec"></param>
        /// <returns></returns>
        public string AwakeThread(byte previous_spec)
        {
            // Reads m_ExceptionAdvisor, with the usual fallback.
            if (m_ExceptionAdvisor != null)
            {
                if (m_ExceptionAdvisor.ContainsKey(previous_spec))
                    return m_ExceptionAdvisor[previous_spec];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + previous_spec.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為DESTROY時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LEDIdle(byte value)
        {
            // Reads m_InfoAdvisor, with the usual fallback.
            if (m_InfoAdvisor != null)
            {
                if (m_InfoAdvisor.ContainsKey(value))
                    return m_InfoAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為FORGOT時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string LEDOnff(byte value)
        {
            // Reads processAdvisor, with the usual fallback.
            if (processAdvisor != null)
            {
                if (processAdvisor.ContainsKey(value))
                    return processAdvisor[value];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為為LOGIN時 正向查詢返回 結果
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public byte LoginThread(string spec)
        {
            // Forward lookups differ from reverse ones. The string-to-byte table is produced once
            // by PostSerializer from serializerAdvisor and then cached, and a missing name throws
            // with the AwakeSingleton(48194) text instead of returning a fallback.
            if (candidateAdvisor == null)
                candidateAdvisor = PrototypeObserverService.PostSerializer(serializerAdvisor);
            if (candidateAdvisor.ContainsKey(spec))
                return candidateAdvisor[spec];
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48194) + spec);
        }
        /// <summary>
        /// 當優先順序為MANAGE時 正向查詢返回 結果
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public byte ManageThread(string task)
        {
            // Same pattern as LoginThread, with _ThreadAdvisor cached into _CustomerAdvisor.
            if (_CustomerAdvisor == null)
                _CustomerAdvisor = PrototypeObserverService.PostSerializer(_ThreadAdvisor);
            if (_CustomerAdvisor.ContainsKey(task))
                return _CustomerAdvisor[task];
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48194) + task);
        }
        /// <summary>
        /// 當優先順序為MAP時 反向查詢返回 結果
        /// </summary>
        /// <param name="config_length"></param>
        /// <returns></returns>
        public string MapThread(byte config_length)
        {
            // Reverse counterpart of LoginThread, over the same serializerAdvisor table.
            if (serializerAdvisor != null)
            {
                if (serializerAdvisor.ContainsKey(config_length))
                    return serializerAdvisor[config_length];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + config_length.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為READ時 反向查詢返回 結果
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public string ForgotThread(byte instance)
        {
            // Reverse counterpart of ManageThread, over _ThreadAdvisor.
            if (_ThreadAdvisor != null)
            {
                if (_ThreadAdvisor.ContainsKey(instance))
                    return _ThreadAdvisor[instance];
            }
            return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + instance.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為FIND時 正向查詢返回 結果
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public byte DisableThread(string info)
        {
            // Same pattern as LoginThread, with databaseAdvisor cached into m_HelperAdvisor.
            if (m_HelperAdvisor == null)
                m_HelperAdvisor = PrototypeObserverService.PostSerializer(databaseAdvisor);
            if (m_HelperAdvisor.ContainsKey(info))
                return m_HelperAdvisor[info];
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48194) + info);
        }
        /// <summary>
        /// 當優先順序為FEEDBACK時 正向查詢返回 結果
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        public byte GetThread(string setup)
        {
            // Same pattern as LoginThread, with m_PageAdvisor cached into _RoleAdvisor.
            if (_RoleAdvisor == null)
                _RoleAdvisor = PrototypeObserverService.PostSerializer(m_PageAdvisor);
            if (_RoleAdvisor.ContainsKey(setup))
                return _RoleAdvisor[setup];
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48194) + setup);
        }
        /// <summary>
        /// 當優先順序為EVENT時 反向查詢返回 結果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Event(byte value)
        {
            // Reverse counterpart of DisableThread, over databaseAdvisor.
            if (databaseAdvisor != null && databaseAdvisor.ContainsKey(value))
                return databaseAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 當優先順序為INCLUDE時 反向查詢返回 結果
        /// </summary>
        /// <param name="mean_task"></param>
        /// <returns></returns>
        public string IncludeThread(byte mean_task)
        {
            // Reverse counterpart of GetThread, over m_PageAdvisor.
            if (m_PageAdvisor != null && m_PageAdvisor.ContainsKey(mean_task))
                return m_PageAdvisor[mean_task];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + mean_task.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// 取差集 從一個集合中 排除掉 目標集合中元素的集合
        /// </summary>
        /// <param name="i"></param>
        /// <param name="cust"></param>
        /// <returns></returns>
        public static List<byte> CloneThread(Dictionary<byte, string> i, Dictionary<byte, string> cust)
        {
            // Collects the keys of i that cust lacks, in i's enumeration order; values are
            // ignored. Example: keys 1,2,3 in i and key 2 in cust give [1, 3].
            List<byte> ls = new List<byte>();
            foreach (KeyValuePair<byte, string> x in i)
            {
                if (!cust.ContainsKey(x.Key))
                {
                    ls.Add(x.Key);
                }
            }
            return ls;
        }
        /// <summary>
        /// 從一個集合中 移除另一個集合中 元素集合
        /// </summary>
        /// <param name="task"></param>
        /// <param name="cfg"></param>
        /// <returns></returns>
        public static Dictionary<byte, string> ResolveThread(Dictionary<byte, string> task, List<byte> cfg)
        {
            // Builds a new dictionary and leaves both inputs unchanged; cfg.Contains scans the
            // list for each entry. Example: task with keys 1,2,3 and cfg [1, 3] keeps only key 2.
            // ResolveThread(task, CloneThread(task, other)) therefore yields the entries of task
            // whose keys also appear in other.
            Dictionary<byte, string> v = new Dictionary<byte, string>();
            foreach (KeyValuePair<byte, string> x in task)
            {
                if (cfg.Contains(x.Key)) { continue; }
                v[x.Key] = x.Value;
            }
            return v;
        }
        /// <summary>
        /// 透德 all report
        /// </summary>
        /// <returns></returns>
        public Dictionary<byte, string> CollectThread()
        {
            Dictionary<byte, string> dic = new Dictionary<byte, string>();
            foreach (KeyValuePair<byte, string> kv in _StatusAdvisor)
            {
                // Keeps the _StatusAdvisor entries whose value contains any one of four
                // substrings, from AwakeSingleton 48236, 48258, 48272 and 48288; the grouping
                // parentheses do not change the plain OR.
                if ((kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48236)) != -1 || kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48258)) != -1 || kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48272)) != -1)
                    || kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48288)) != -1)
                {
                    dic[kv.Key] = kv.Value;
                }
            }
            return dic;
        }
        /// <summary>
        /// report 項目
        /// </summary>
        /// <param name="checkdef"></param>
        /// <returns></returns>
        public Dictionary<byte, string> RateThread(bool checkdef = false)
        {
            Dictionary<byte, string> dic = new Dictionary<byte, string>();
            foreach (KeyValuePair<byte, string> kv in _StatusAdvisor)
            {
                // Always keeps values containing the AwakeSingleton(48304) or
                // AwakeSingleton(48288) substring. When checkdef is set, values containing
                // AwakeSingleton(48236) are added as well, so two of CollectThread's substrings
                // appear here too.
                if ((kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48304)) != -1)
                    || kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48288)) != -1)
                {
                    dic[kv.Key] = kv.Value;
                }
                if (checkdef)
                {
                    if ((kv.Value.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48236)) != -1))
                    {
                        dic[kv.Key] = kv.Value;
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Reverse lookup on m_BaseAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_STATUS(byte value)
        {
            if (m_BaseAdvisor != null && m_BaseAdvisor.ContainsKey(value))
                return m_BaseAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on m_RefAdvisor, with the usual fallback.
        /// </summary>
        public string ResetThread(byte insert_INITAt)
        {
            if (m_RefAdvisor != null && m_RefAdvisor.ContainsKey(insert_INITAt))
                return m_RefAdvisor[insert_INITAt];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + insert_INITAt.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// True only when the name is in the systemAdvisor cache, built once from m_BaseAdvisor,
        /// and its byte is at least 112. Unknown names give false rather than an exception.
        /// </summary>
        public bool MoveThread(string item)
        {
            if (systemAdvisor == null)
                systemAdvisor = PrototypeObserverService.PostSerializer(m_BaseAdvisor);
            if (!systemAdvisor.ContainsKey(item))
                return false;
            return systemAdvisor[item] >= 112;
        }
        /// <summary>
        /// Reverse lookup on _StatusAdvisor, the same table that CollectThread and RateThread
        /// filter.
        /// </summary>
        public string LED3_MODE(byte value)
        {
            if (_StatusAdvisor != null && _StatusAdvisor.ContainsKey(value))
                return _StatusAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on tagAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_ON(byte value)
        {
            if (tagAdvisor != null && tagAdvisor.ContainsKey(value))
                return tagAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on _ProductAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_OFF(byte value)
        {
            if (_ProductAdvisor != null && _ProductAdvisor.ContainsKey(value))
                return _ProductAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on ruleAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_IDLE(byte value)
        {
            if (ruleAdvisor != null && ruleAdvisor.ContainsKey(value))
                return ruleAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on _ComparatorAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_H2L_SHAPE_H(byte value)
        {
            if (_ComparatorAdvisor != null && _ComparatorAdvisor.ContainsKey(value))
                return _ComparatorAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on m_SingletonAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_H2L_SHAPE_L(byte value)
        {
            if (m_SingletonAdvisor != null && m_SingletonAdvisor.ContainsKey(value))
                return m_SingletonAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on m_BroadcasterAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_BREATH_LED_ON(byte value)
        {
            if (m_BroadcasterAdvisor != null && m_BroadcasterAdvisor.ContainsKey(value))
                return m_BroadcasterAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on _WatcherAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_L2H_SHAPE_H(byte value)
        {
            if (_WatcherAdvisor != null && _WatcherAdvisor.ContainsKey(value))
                return _WatcherAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on _WorkerAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_L2H_SHAPE_L(byte value)
        {
            if (_WorkerAdvisor != null && _WorkerAdvisor.ContainsKey(value))
                return _WorkerAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Reverse lookup on _ParameterAdvisor, with the usual fallback.
        /// </summary>
        public string LED3_BREATH_LED_OFF(byte value)
        {
            if (_ParameterAdvisor != null && _ParameterAdvisor.ContainsKey(value))
                return _ParameterAdvisor[value];
            else
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + value.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// With no _ConfigAdvisor tree every byte is accepted; otherwise the answer comes from its
        /// CompareConsumer.
        /// </summary>
        public bool RemoveThread(byte num_first)
        {
            if (_ConfigAdvisor == null)
                return true;
            return _ConfigAdvisor.CompareConsumer(num_first);
        }
        /// <summary>
        /// Copies the publisherAdvisor entries keyed 0x05, 0x06 or 0x07 into a new dictionary, so
        /// the result has at most three entries.
        /// </summary>
        public Dictionary<byte, string> QueryThread()
        {
            Dictionary<byte, string> dic = new Dictionary<byte, string>();
            foreach (KeyValuePair<byte, string> kv in publisherAdvisor)
            {
                if (kv.Key == 0x05 || kv.Key == 0x06 || kv.Key == 0x07)
                {
                    dic[kv.Key] = kv.Value;
                }
            }
            return dic;
        }
    }
}
