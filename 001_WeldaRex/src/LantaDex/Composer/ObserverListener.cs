/*
 * Loads a spreadsheet workbook through ExcelDataReader, turns its sheets into row objects and
 * pre-rendered text fragments, and assembles them into one text document, TreeView nodes and
 * DataTables. The loading constructor reads the global sheet first, because it sets the header
 * table, the mode text and the candidate column names that later sheets and outputs depend on. It
 * then fills three row lists, builds one fragment per other sheet, checks the two header lookups
 * in SetupConsumer and publishes everything in m_SingletonListener. ReflectConsumer later joins
 * header values, fragments and a tree built from the rows (StopConsumer, InitConsumer) into the
 * final text. The static factories load only a few sheets into an empty instance.
 */
using LantaDex.Adapter;
using LantaDex.Authentication;
using LantaDex.Readers;
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using WeldaRex.Services;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Maps;
using WeldaRex.Mappers;

namespace LantaDex.Composer
{

    // 설계도 DesgingDeltail 을 읽음
    public class ObserverListener
    {
        /// <summary>
        /// Mode text read from row 0, column 6 of the global sheet, or the text from
        /// AwakeSingleton(12890) when that cell is blank. Many methods compare it with
        /// AwakeSingleton(19730) and AwakeSingleton(12890) to choose sheet lists, output blocks and
        /// which object CallConsumer builds. A value equal to neither skips both mode blocks in
        /// CountConsumer.
        /// </summary>
        private string _ListenerListener;
        /// <summary>
        /// Byte that SetupConsumer gets from PrototypeObserverService.RegisterSerializer for the
        /// m_BroadcasterListener value of serializerListener. ReflectConsumer writes it with the
        /// format from AwakeSingleton(2022), padded on the left with '0' to two characters.
        /// </summary>
        public byte m_DatabaseListener;
        /// <summary>
        /// Byte produced the same way from the _WatcherListener value of _PublisherListener.
        /// UpdateConsumer tests it against 6.
        /// </summary>
        public byte m_ErrorListener;
        /// <summary>
        /// Text of the global sheet's row 1, column 1, set by SetupConsumer. It must be a key of
        /// m_BroadcasterListener, and ReflectConsumer puts it in the resource text when no override
        /// text is passed.
        /// </summary>
        public string serializerListener;
        /// <summary>
        /// Text of the global sheet's row 2, column 1. SetupConsumer requires it as a key of
        /// _WatcherListener, and DestroyConsumer reads it again before use.
        /// </summary>
        public string _PublisherListener;
        /// <summary>
        /// Index into each row's m_StateCandidate that InitConsumer reads. Every ForgotHelper call
        /// overwrites it with its argument, so it holds the index from the latest call; within
        /// ReflectConsumer that is 0.
        /// </summary>
        private int pageListener;
        /// <summary>
        /// Composite name that ReflectConsumer builds as a side effect from the resource text, the
        /// candidate name, the lot id and the current time. ReflectConsumer is the only method of
        /// this class that writes it.
        /// </summary>
        public string _ThreadListener;
        /// <summary>
        /// ReflectConsumer stores this override text and the role dictionary below for
        /// InitConsumer. When both are set, a row whose key is found in the dictionary gets its
        /// _PageCandidate output replaced by one of two fixed texts.
        /// </summary>
        private string _AnnotationListener;
        private Dictionary<string, bool> roleListener;
        /// <summary>
        /// Cached sorted row list from DisableHelper. RunConsumer fills and validates it once.
        /// StopConsumer replaces it on every call.
        /// </summary>
        public List<WatcherFieldWatcher> m_CustomerListener;
        /// <summary>
        /// Logger from HelperField.CalculateError(). SetupConsumer, VerifyHelper and PopHelper pass
        /// the exceptions they catch to its CompareError.
        /// </summary>
        private HelperField _ConsumerListener;
        /// <summary>
        /// Rows of the global sheet as read by MoveHelper. When ComputeConsumer builds the
        /// instance, they are the worker-sheet rows from FindConsumer instead. Most output builders
        /// walk it in sheet order.
        /// </summary>
        public List<WatcherFieldWatcher> m_HelperListener;
        /// <summary>
        /// Candidate column names that ResetHelper finds in the global sheet's header row. Position
        /// i names m_StateCandidate[i] of every global row, which MoveHelper reads from sheet
        /// column 22 + i.
        /// </summary>
        public List<string> m_CandidateListener;
        /// <summary>
        /// Rows of the sheet named by AwakeSingleton(78014), read by AwakeHelper or DeleteHelper.
        /// After loading, every row's _ProcHelper is set to the text from AwakeSingleton(49056).
        /// </summary>
        public List<WatcherFieldWatcher> _StateListener;
        /// <summary>
        /// Rows of the sheet named by AwakeSingleton(47374). FillConsumer completes their
        /// _ProcHelper and m_AdapterCandidate, and AddConsumer checks each value against the row's
        /// publisher list.
        /// </summary>
        public List<WatcherFieldWatcher> adapterListener;
        /// <summary>
        /// One fragment per parameter or predicate sheet, appended by PopHelper in load order. The
        /// loading constructor parses each one as XML and registers it in m_SingletonListener under
        /// its root attribute. CountConsumer writes all of them at the start of its output.
        /// </summary>
        private List<string> m_ParamsListener;
        /// <summary>
        /// Fragment built by CustomizeHelper. CountConsumer writes it only in the
        /// AwakeSingleton(12890) mode, and the constructor also publishes it.
        /// </summary>
        private string m_DecoratorListener;
        /// <summary>
        /// These two fragments come from one sheet through VerifyHelper and differ only in the
        /// column that supplies the names. Both stay empty when that sheet is absent.
        /// </summary>
        private string iteratorListener;
        private string m_ProcessListener;
        /// <summary>
        /// Fragment built by PatchHelper from eight fixed rows. PostConsumer passes it to
        /// ImporterErrorAdapter, and CountConsumer writes it.
        /// </summary>
        private string _InfoListener;
        /// <summary>
        /// Two fragments built by CreateHelper from two name columns that share one value column.
        /// </summary>
        private string exceptionListener;
        private string _RulesListener;
        /// <summary>
        /// Fragment built by WriteHelper. DefineConsumer writes it after LogoutConsumer's block,
        /// and PostConsumer passes it on.
        /// </summary>
        private string m_ObjectListener;
        /// <summary>
        /// Set by WriteHelper from the number of rows it writes. PatchHelper and DefineConsumer
        /// embed it, so it is still 0 unless WriteHelper ran first.
        /// </summary>
        private int readerListener;
        /// <summary>
        /// Fragment built by SortHelper. DefineConsumer writes it in the AwakeSingleton(12890)
        /// mode, and NewConsumer passes it to ComposerListener.
        /// </summary>
        private string m_InstanceListener;
        /// <summary>
        /// Fragment built by PrepareHelper. It is written together with m_InstanceListener and also
        /// passed to ComposerListener.
        /// </summary>
        private string _ParserListener;
        /// <summary>
        /// Fragment built by SetHelper. DefineConsumer writes it in every mode other than
        /// AwakeSingleton(12890), and VisitConsumer passes it to PropertyListener.
        /// </summary>
        private string _BaseListener;
        /// <summary>
        /// Fragments from CancelHelper and RevertConsumer. CountConsumer writes these three only in
        /// the AwakeSingleton(19730) mode.
        /// </summary>
        private string _RefListener;
        private string _SystemListener;
        private string statusListener;
        /// <summary>
        /// Fragments that FillConsumer builds from adapter rows with three fixed observer names. A
        /// later row with the same name overwrites an earlier one, and each fragment stays empty
        /// when no row matches.
        /// </summary>
        private string tagListener;
        private string productListener;
        private string _RuleListener;
        /// <summary>
        /// The whole global sheet. Header values are read from fixed cells: row 0 columns 1 and 6,
        /// row 1 columns 1 and 4, and row 2 column 1. The sheet therefore needs at least three rows
        /// and seven columns.
        /// </summary>
        public DataTable m_ComparatorListener;
        /// <summary>
        /// Named inputs published at the end of the loading constructor: the three row lists,
        /// several fragments, and every parameter fragment under its root attribute. VisitConsumer,
        /// NewConsumer and PostConsumer look up their values here by key.
        /// </summary>
        public Dictionary<string, object> m_SingletonListener;
        /// <summary>
        /// Command-to-name maps that PopHelper builds for two specially named sheets. SetupConsumer
        /// requires serializerListener and _PublisherListener as keys. ExcludeHelper and PushHelper
        /// return these same instances.
        /// </summary>
        private Dictionary<string, string> m_BroadcasterListener;
        private Dictionary<string, string> _WatcherListener;
        /// <summary>
        /// Sheet name that ComputeConsumer reads into m_HelperListener through FindConsumer. It is
        /// set once, before the type is first used.
        /// </summary>
        public static readonly string workerListener;

        static ObserverListener()
        {
            InvocationVisitorResolver.PopFilter();
            workerListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81814);
        }

        /// <summary>
        /// True when the mode text equals AwakeSingleton(19730). CallConsumer uses it to choose
        /// between VisitConsumer and NewConsumer.
        /// </summary>
        public bool RemoveHelper()
        {
            return _ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730));
        }

        /// <summary>
        /// Builds the full document for candidate column v. It stores pol and role for
        /// InitConsumer, reads the document, model and line ids (each throws when its source is
        /// missing), then writes the header, DefineConsumer's definitions and AssetConsumer's tree
        /// section, in that order. DefineConsumer's OrderConsumer calls ForgotHelper(0), which sets
        /// pageListener to 0, so InitConsumer reads each row's first candidate value here. v only
        /// chooses the candidate name placed in _ThreadListener.
        /// </summary>
        public string ReflectConsumer(int v = 0, string pol = "", Dictionary<string, bool> role = null)
        {
            // A null table means the global sheet was never loaded; every header value below comes
            // from it.
            if (m_ComparatorListener == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68968));

            _AnnotationListener = pol;
            roleListener = role;
            string docid = RestartConsumer();
            string modelid = ValidateConsumer();
            string lineid = ConnectConsumer();

            // recipe and operdt are two renderings of the current time with different format
            // strings. Both the header and _ThreadListener use them concatenated.
            string recipe = (DateTime.Now).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69008));
            string operdt = (DateTime.Now).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69024));
            // Step count is the number of global rows plus state rows; e.g. 40 and 12 rows give
            // "52". Rows later left out of the tree still count.
            string steps = (m_HelperListener.Count + _StateListener.Count).ToString();
            // Lot id joins the document, model and line ids with the separator from
            // AwakeSingleton(210); e.g. ids D, 7 and L3 give D, separator, 7, separator, L3.
            string lotid = docid + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210) + modelid + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210) + lineid;
            // Device text from row 1, column 4 of the global sheet, replaced by a fixed default
            // when the cell is blank.
            string devic = m_ComparatorListener.Rows[1][4].ToString();
            if (devic.Length == 0) devic = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47478);
            // A non-empty pol replaces serializerListener at the start of the resource text, which
            // both _ThreadListener and a header line use.
            string resource = (pol.Length == 0 ? serializerListener : pol) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42392) + _PublisherListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380);
            // m_CandidateListener[v] throws ArgumentOutOfRangeException when v is negative or not
            // below the number of candidate names.
            _ThreadListener = resource + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69036) + m_CandidateListener[v] + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + lotid + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42392) + recipe + operdt + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69042);
            StringBuilder obj = new StringBuilder();

            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69056)).Append(Environment.NewLine);
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69136));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69162));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69194) + lotid + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69224) + steps + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69238));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69258) + resource + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69270) + devic + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69286) + recipe + operdt + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69302) + _ListenerListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            // Both header bytes use the same format and are padded on the left with '0', so a
            // one-character result such as "5" is written as "05".
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69320) + m_DatabaseListener.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0') + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69336) + m_ErrorListener.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0') + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69354)).Append(Environment.NewLine);
            DefineConsumer(obj);
            AssetConsumer(obj);
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69362));
            return obj.ToString();
        }

        /// <summary>
        /// True when the byte SetupConsumer resolved from _PublisherListener equals 6. It stays 0,
        /// and the result false, on instances that never ran SetupConsumer.
        /// </summary>
        public bool UpdateConsumer()
        {
            return m_ErrorListener == 6;
        }

        /// <summary>
        /// Builds a one-line name from ident, the publisher code, an id, candidate
        /// selection_amount, the current time and size_tag. It rereads _PublisherListener from row
        /// 2, column 1, overwriting the stored value. Unlike ReflectConsumer's lot id, the id here
        /// joins document, model and line ids with no separator; e.g. D, 7 and L3 give D7L3.
        /// </summary>
        public string DestroyConsumer(string ident, int selection_amount, ushort size_tag)
        {
            _PublisherListener = m_ComparatorListener.Rows[2][1].ToString();
            string docid = m_ComparatorListener.Rows[0][1].ToString();
            string d = ValidateConsumer();
            string e = ConnectConsumer();
            string f = docid + d + e;
            StringBuilder obj = new StringBuilder();
            obj.Append(ident);
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42392)).Append(_PublisherListener).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
            obj.Append(f).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69036));
            // selection_amount must be a valid index into m_CandidateListener, or the indexer
            // throws.
            obj.Append(m_CandidateListener[selection_amount]).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502));
            obj.Append(DateTime.Now.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69390))).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69410));
            // BitConverter.GetBytes uses the machine's byte order. On a little-endian machine,
            // size_tag 0x1234 gives bytes 34 12, and BitConverter.ToString gives "34-12". The text
            // from AwakeSingleton(3580) is then removed from that result.
            obj.Append(BitConverter.ToString(BitConverter.GetBytes(size_tag)).Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3580), ""));
            obj.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(46310));
            return obj.ToString();
        }

        /// <summary>
        /// Creates a WatcherListenerMap from ForgotHelper's groups, then adds PostConsumer's object
        /// and one mode-dependent object. The default max_setup of -1 makes ForgotHelper use each
        /// row's errorCandidate. Any other value selects a candidate column and also becomes
        /// pageListener. The added objects throw when their keys are missing from
        /// m_SingletonListener.
        /// </summary>
        public WatcherListenerMap CallConsumer(int max_setup = -1)
        {
            WatcherListenerMap _instance = new WatcherListenerMap(ForgotHelper(max_setup, null), true);
            _instance._SingletonSerializer = PostConsumer().parameterListener;
            if (RemoveHelper()) _instance._WorkerSerializer = VisitConsumer().m_PolicyListener;
            else _instance._WatcherSerializer = NewConsumer().predicateListener;
            return _instance;
        }

        /// <summary>
        /// Builds a PropertyListener from _BaseListener and four published values, checking each
        /// key first so that a missing one raises its own message. The constructor's fixed
        /// assignments write only AwakeSingleton(69494) and AwakeSingleton(69566). The other two
        /// keys exist only when a parameter fragment's root attribute supplied them or a caller
        /// added them to the public dictionary.
        /// </summary>
        public PropertyListener VisitConsumer()
        {
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69418))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69438));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69494))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69512));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69566))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69584));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69638));
            string v = _BaseListener;
            string g = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69418)].ToString();
            string h = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69494)].ToString();
            string i = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69566)].ToString();
            string j = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762)].ToString();
            PropertyListener obj = new PropertyListener(v, g, h, i, j);
            return obj;
        }

        /// <summary>
        /// Builds a ComposerListener from _ParserListener, m_InstanceListener and published values,
        /// checking seven keys first. The constructor's fixed assignments write only
        /// AwakeSingleton(69706), AwakeSingleton(69494) and AwakeSingleton(69566). The other keys
        /// must come from parameter fragments or from callers.
        /// </summary>
        public ComposerListener NewConsumer()
        {
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69706))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69728));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69786))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69804));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69858))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69882));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69942))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69974));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69494))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69512));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69566))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69584));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69638));
            string v = _ParserListener;
            string d = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69706)].ToString();
            string e = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69786)].ToString();
            string f = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69858)].ToString();
            string g = m_InstanceListener;
            string k = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70042)].ToString();
            string h = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69942)].ToString();
            string i = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69494)].ToString();
            string j = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69566)].ToString();
            string w = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762)].ToString();
            ComposerListener _instance = new ComposerListener(v, d, e, f, g, k, h, i, j, w);
            return _instance;
        }

        /// <summary>
        /// Builds an ImporterErrorAdapter from the PatchHelper and WriteHelper fragments plus two
        /// published values. Both keys must be present, or it throws a message naming the missing
        /// one.
        /// </summary>
        public ImporterErrorAdapter PostConsumer()
        {
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70064))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70078));
            if (!m_SingletonListener.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70128))) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70156));
            string c = _InfoListener;
            string d = m_ObjectListener;
            string g = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70064)].ToString();
            string h = m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70128)].ToString();
            ImporterErrorAdapter _instance = new ImporterErrorAdapter(c, d, g, h);
            return _instance;
        }

        /// <summary>
        /// Returns the map PopHelper built for the sheet AwakeSingleton(80946), keyed by command
        /// text with name values. The stored instance itself is returned, not a copy.
        /// </summary>
        public Dictionary<string, string> ExcludeHelper()
        {
            return m_BroadcasterListener;
        }

        /// <summary>
        /// Returns the stored map for the sheet AwakeSingleton(80960), which has the same shape.
        /// </summary>
        public Dictionary<string, string> PushHelper()
        {
            return _WatcherListener;
        }

        /// <summary>
        /// Builds the combined sorted rows with DisableHelper(false) and checks them with
        /// SelectConsumer on the first call only. Later calls return the cached list, unless
        /// StopConsumer has replaced it in the meantime.
        /// </summary>
        public List<WatcherFieldWatcher> RunConsumer()
        {
            if (m_CustomerListener == null)
            {
                m_CustomerListener = DisableHelper(false);
                SelectConsumer(m_CustomerListener);
            }
            return m_CustomerListener;
        }

        /// <summary>
        /// Throws on the first repeated issuer and on the first repeated pair of _ProcHelper and
        /// observerCandidate. Issuers are compared as raw text, so "1.2" and "1.02" are distinct
        /// here, although they parse to the same numbers. Rows missing either part of the pair are
        /// left out of the pair check. List.Contains makes each check linear in the rows seen so
        /// far.
        /// </summary>
        private void SelectConsumer(List<WatcherFieldWatcher> ident)
        {
            List<string> issuers = new List<string>();
            List<string> c = new List<string>();
            foreach (WatcherFieldWatcher e in ident)
            {
                if (issuers.Contains(e._IssuerCandidate)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70220) + e._IssuerCandidate);
                issuers.Add(e._IssuerCandidate);
                if (e._ProcHelper.Length > 0 && e.observerCandidate.Length > 0)
                {
                    // The pair key joins _ProcHelper and observerCandidate with the separator from
                    // AwakeSingleton(5332).
                    string p = e._ProcHelper + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + e.observerCandidate;
                    if (c.Contains(p)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70274) + p);
                    c.Add(p);
                }
            }
        }

        /// <summary>
        /// Builds TreeView nodes from the sorted rows and returns the roots. A one-number issuer
        /// becomes a root. A longer one goes under the row keyed by its numbers minus the last one,
        /// or failing that minus the last two. Parents must already be registered, which
        /// DisableHelper's numeric sort ensures. E.g. issuers 1, 1.1 (blank advisor), 1.1.1 and
        /// 1.2.1 give root 1 with children 1.1 and 1.2.1, and 1.1.1 under 1.1. A row with no parent
        /// throws.
        /// </summary>
        public List<TreeNode> StopConsumer(bool includeparam = true)
        {
            // Every call rebuilds the row list, replaces the cached m_CustomerListener and parses
            // every issuer again.
            m_CustomerListener = DisableHelper(false);
            Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
            List<TreeNode> c = new List<TreeNode>();
            foreach (WatcherFieldWatcher e in m_CustomerListener)
            {
                if (includeparam)
                {
                    // With includeparam, rows with a m_FieldCandidate are kept only when
                    // _PageCandidate equals AwakeSingleton(19730). Rows without one are always
                    // kept.
                    if (e.m_FieldCandidate.Length > 0 && !e._PageCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
                    {
                        continue;
                    }
                }
                // The label uses m_VisitorCandidate, then listenerCandidate, then
                // observerCandidate, whichever is first non-blank.
                string f = e.m_VisitorCandidate.Length > 0 ? e.m_VisitorCandidate : e.listenerCandidate;
                if (f.Length == 0) f = e.observerCandidate;

                // A one-number issuer such as "3" makes a root, and it is registered as a parent
                // whatever its advisor text.
                if (e._RulesCandidate.Length == 1)
                {
                    TreeNode o = new TreeNode(e._IssuerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094) + f);
                    o.Tag = e;
                    nodes[e.CallProduct()] = o;
                    c.Add(o);
                    continue;
                }
                TreeNode s = new TreeNode(e._IssuerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094) + f);
                s.Tag = e;
                // Only rows with a blank m_AdvisorCandidate register as parents. A row with an
                // advisor is still attached, but rows numbered under it find no parent through it.
                if (e.m_AdvisorCandidate.Length == 0)
                {
                    nodes[e.CallProduct()] = s;
                }
                // For issuer 1.2.3, VisitProduct(1) gives the key of 1.2 and VisitProduct(2) the
                // key of 1.
                string v = e.VisitProduct(1);
                if (nodes.ContainsKey(v))
                {
                    nodes[v].Nodes.Add(s);
                    continue;
                }
                else
                {
                    v = e.VisitProduct(2);
                    if (nodes.ContainsKey(v))
                    {
                        nodes[v].Nodes.Add(s);
                        continue;
                    }
                }
                // No parent was found one or two levels up; the message names the issuer and the
                // label.
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70336) + e._IssuerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + f);
            }
            return c;
        }

        /// <summary>
        /// Applies three fixed text substitutions in order, logging the whole current text before
        /// each one that applies. Each later search runs on the output of the earlier replacements,
        /// so a replacement containing a later search text gets replaced again. A null info throws
        /// NullReferenceException at the first IndexOf.
        /// </summary>
        public static string ConcatConsumer(string info)
        {
            if (!(info.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(37918)) == -1))
            {
                HelperField.CalculateError().log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70374) + info);
                info = info.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(37918), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70422));
            }
            if (!(info.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70428)) == -1))
            {
                HelperField.CalculateError().log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70374) + info);
                info = info.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70428), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70434));
            }
            if (!(info.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70462)) == -1))
            {
                HelperField.CalculateError().log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70374) + info);
                info = info.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70462), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70468));
            }
            return info;
        }

        /// <summary>
        /// Writes the subtree under map recursively, taking each row from its node's Tag, so the
        /// nodes must come from StopConsumer. A leaf becomes one block of setting lines for its
        /// row. A node with children becomes an opening line with its label, attribute and issuer,
        /// then its children's text, then a closing line.
        /// </summary>
        private void InitConsumer(StringBuilder instance, TreeNode map)
        {
            foreach (TreeNode d in map.Nodes)
            {
                WatcherFieldWatcher e = (WatcherFieldWatcher)d.Tag;
                if (d.Nodes.Count == 0)
                {
                    // file joins observerCandidate and _ProcHelper with the separator from
                    // AwakeSingleton(40502).
                    string file = e.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + e._ProcHelper;

                    string adapname = e.m_AdvisorCandidate;
                    // For advisor AwakeSingleton(70496), the written name is built from
                    // m_FieldCandidate: AwakeSingleton(70508) is swapped for
                    // AwakeSingleton(70516), AwakeSingleton(70524) is removed, and the advisor
                    // text is put in front.
                    if (adapname.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70496)))
                    {
                        adapname = e.m_FieldCandidate;
                        if (adapname.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70508))) adapname = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70516);
                        adapname = e.m_AdvisorCandidate + adapname.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70524), "");
                    }

                    string req = e.errorCandidate;

                    // The value comes from candidate column pageListener when the row's array
                    // reaches that index. A null or shorter array uses m_AdapterCandidate.
                    if (e.m_StateCandidate != null && pageListener < e.m_StateCandidate.Length)
                    {
                        req = e.m_StateCandidate[pageListener];
                    }
                    else
                    {
                        req = e.m_AdapterCandidate;
                    }
                    string t = e._PageCandidate;
                    // config에서 변수 override하는 기능 
                    if (_AnnotationListener.Length > 0 && roleListener != null)
                    {
                        // The lookup key is the row's ReflectProduct key plus the separator and
                        // the override text. True writes AwakeSingleton(19730), false writes
                        // AwakeSingleton(12890), and the change is echoed to the console.
                        string key = e.ReflectProduct() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + _AnnotationListener;

                        if (roleListener.ContainsKey(key))
                        {
                            t = roleListener[key] ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
                            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70530) + key + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762) + e._PageCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(29768) + t);
                        }
                    }

                    // Setting lines follow in a fixed order. listenerCandidate and roleCandidate
                    // pass through ConcatConsumer's substitutions; the other values are written as
                    // stored.
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70568) + file + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70604) + ConcatConsumer(e.listenerCandidate) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70620) + adapname + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70636) + req + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70656) + e.databaseCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70674) + t + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69216));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70696) + ConcatConsumer(e.roleCandidate) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70712) + e.annotationCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70728) + e._CandidateCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    // Advisors AwakeSingleton(49342) and AwakeSingleton(70746) also write
                    // publisherCandidate, and advisor AwakeSingleton(70780) writes a fixed line
                    // instead. Other advisors write neither.
                    if (e.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49342)) || e.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70746)))
                    {
                        instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70764) + e.publisherCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    }
                    else if (e.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780)))
                    {
                        instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70794));
                    }
                    // custom joins the two optional texts, each with its own prefix, with
                    // AwakeSingleton(41910) between them when both are present. When both are
                    // blank, the line is left out.
                    string custom = "";
                    if (e._ConsumerCandidate.Length > 0) custom = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48126) + e._ConsumerCandidate;
                    if (e.helperCandidate.Length > 0)
                    {
                        if (custom.Length > 0) custom += WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(41910);
                        custom += WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48138) + e.helperCandidate;
                    }
                    if (custom.Length > 0) instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70826) + custom + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70844) + e.m_FieldCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70870) + e.m_AdvisorCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(38356));
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70902)).Append(Environment.NewLine);
                }
                else
                {
                    // Inner nodes get the same roleListener override as leaves, applied to the
                    // attribute text m instead of t.
                    string m = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70674) + e._PageCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70422);
                    if (_AnnotationListener.Length > 0 && roleListener != null)
                    {
                        string key = e.ReflectProduct() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + _AnnotationListener;
                        if (roleListener.ContainsKey(key))
                        {
                            bool flag = roleListener[key];
                            m = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70674) + (flag ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890)) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70422);
                            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70530) + key + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762) + e._PageCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(29768) + m);
                        }
                    }
                    // One fixed issuer echoes its final attribute text to the console.
                    if (e._IssuerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70910)))
                    {
                        Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70922) + m);
                    }
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70948) + e.m_VisitorCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70988) + m + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71022) + e._IssuerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);

                    // Children are written between this node's opening and closing lines, so the
                    // nesting of the text follows the tree.
                    InitConsumer(instance, d);
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Writes the tree section: a fixed preamble, then each root from StopConsumer(false)
        /// wrapped in an opening and a closing line, with InitConsumer's output between them. A
        /// root's attribute uses its stored _PageCandidate without the roleListener override that
        /// InitConsumer applies to inner nodes. StopConsumer(false) keeps every row that
        /// DisableHelper returns.
        /// </summary>
        private void AssetConsumer(StringBuilder info)
        {
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71096)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71180)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71300)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71386)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71500)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71578)).Append(Environment.NewLine);
            info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            List<TreeNode> list = StopConsumer(false);
            foreach (TreeNode d in list)
            {
                WatcherFieldWatcher e = (WatcherFieldWatcher)d.Tag;
                string f = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70674) + e._PageCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70422);
                info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70948) + e.m_VisitorCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70988) + f + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71022) + e._IssuerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                InitConsumer(info, d);
                info.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes the definitions section in a fixed order: group layouts (OrderConsumer), a count
        /// line from readerListener, slot sizing (CalcConsumer), fragments (CountConsumer), fixed
        /// blocks (LogoutConsumer), WriteHelper's fragment, mode fragments and grouped adapter rows
        /// (InvokeConsumer). OrderConsumer's ForgotHelper(0) call also sets pageListener to 0.
        /// </summary>
        private void DefineConsumer(StringBuilder first)
        {
            first.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71696)).Append(Environment.NewLine);
            OrderConsumer(first);
            // readerListener is 0 here when the WriteHelper sheet was absent.
            first.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71724) + readerListener.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            CalcConsumer(first);
            CountConsumer(first);
            LogoutConsumer(first);
            first.Append(m_ObjectListener);
            // Mode AwakeSingleton(12890) writes the SortHelper and PrepareHelper fragments; every
            // other mode writes SetHelper's fragment.
            if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890)))
            {
                first.Append(m_InstanceListener);
                first.Append(_ParserListener);
            }
            else
            {
                first.Append(_BaseListener);
            }
            InvokeConsumer(first);
            first.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71820)).Append(Environment.NewLine);
        }

        private void InvokeConsumer(StringBuilder param)
        {
            List<string> procs = new List<string>();
            Dictionary<string, List<WatcherFieldWatcher>> c = new Dictionary<string, List<WatcherFieldWatcher>>();
            List<WatcherFieldWatcher> d = null;
            foreach (WatcherFieldWatcher f in adapterListener)
            {
                if (f.m_FieldCandidate.Length == 0)
                {
                    continue;
                }
                if (f._ProcHelper.Length == 0)
                {
                    continue;
                }
                if (!c.ContainsKey(f._ProcHelper))
                {
                    c[f._ProcHelper] = new List<WatcherFieldWatcher>();
                    procs.Add(f._ProcHelper);
                }
                c[f._ProcHelper].Add(f);
            }
            param.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71850)).Append(Environment.NewLine);
            foreach (string h in procs)
            {
                d = c[h];
                param.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71892) + h + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71920) + d[0].databaseCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                for (int j = 0; j < d.Count; j++)
                {
                    param.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71940) + (j + 1).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71970) + d[j]._PageCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71988) + d[j].errorCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
                }
                param.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72022)).Append(Environment.NewLine);
            }
            param.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72044)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes per-row blocks, then a long fixed tail. Only global and state rows whose advisor
        /// is AwakeSingleton(70780) and whose observerCandidate does not start with
        /// AwakeSingleton(72066) get a block. Global headers include _ProcHelper; state headers do
        /// not. The tail switches several texts on the AwakeSingleton(19730) mode.
        /// </summary>
        private void LogoutConsumer(StringBuilder def)
        {
            foreach (WatcherFieldWatcher e in m_HelperListener)
            {
                if (e.observerCandidate.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72066)))
                {
                    continue;
                }
                if (!e.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780)))
                {
                    continue;
                }
                string g = e.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + e._ProcHelper;
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72078) + g + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72122)).Append(Environment.NewLine);
                // databaseCandidate must be integer text, or Convert.ToInt32 throws
                // FormatException. A count of 0 or less writes only the header and the closing
                // line.
                int h = Convert.ToInt32(e.databaseCandidate);
                // m_FieldCandidate AwakeSingleton(70516) writes one line per entry, numbered from
                // 1. Any other value writes a three-line group per entry, numbered from 0. E.g.
                // count 3 gives 1, 2, 3 or 0, 1, 2.
                for (int j = 1; j <= h; j++)
                {
                    if (e.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70516)))
                    {
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72130) + j.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72180)).Append(Environment.NewLine);
                    }
                    else
                    {
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70948) + (j - 1).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72218)).Append(Environment.NewLine);
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72252)).Append(Environment.NewLine);
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
                    }
                }
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72340)).Append(Environment.NewLine);
            }
            // State rows get the same treatment, with only observerCandidate in the header.
            foreach (WatcherFieldWatcher f in _StateListener)
            {
                if (f.observerCandidate.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72066)))
                {
                    continue;
                }
                if (!f.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780)))
                {
                    continue;
                }
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72078) + f.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72374)).Append(Environment.NewLine);
                int m = Convert.ToInt32(f.databaseCandidate);
                for (int o = 1; o <= m; o++)
                {
                    if (f.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70516)))
                    {
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72130) + o.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72180)).Append(Environment.NewLine);
                    }
                    else
                    {
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70948) + (o - 1).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72218)).Append(Environment.NewLine);
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72252)).Append(Environment.NewLine);
                        def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
                    }
                }
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72340)).Append(Environment.NewLine);
            }
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72388)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72454)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72548)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72630)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72340)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72690)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72758)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72848)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72906)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72990)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73064)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73160)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73232)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73336)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72340)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73410)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73476)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73560)).Append(Environment.NewLine);
            // In these choices, mode AwakeSingleton(19730) takes the first alternative and every
            // other mode the second.
            if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730))) def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73648)).Append(Environment.NewLine); else def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73712)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
            {
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73788)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73882)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(73942)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74002)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74062)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            }
            else
            {
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74122)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74224)).Append(Environment.NewLine);
                def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            }
            // mathf and datef are each placed into three otherwise fixed blocks below.
            String mathf = _ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74296) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49342);
            String datef = _ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)) ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74316) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74340)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74504)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74670)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74840) + mathf + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74926) + datef + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74966)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75130)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75296)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75466) + mathf + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74926) + datef + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75552)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75644)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75704)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75764)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75928)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76094)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76264) + mathf + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(74926) + datef + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76350)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75644)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(75704)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71066)).Append(Environment.NewLine);
            def.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72340)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes every parameter and predicate fragment in load order, then mode blocks, then
        /// eight fragments in a fixed order. Mode AwakeSingleton(12890) adds six lines numbered 1
        /// to 6 and the CustomizeHelper fragment. Mode AwakeSingleton(19730) adds the CancelHelper
        /// and RevertConsumer fragments. Any other mode adds neither. Fragments from absent sheets
        /// are empty and add nothing.
        /// </summary>
        private void CountConsumer(StringBuilder task)
        {
            foreach (string c in m_ParamsListener)
            {
                task.Append(c);
            }
            if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890)))
            {
                task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76442)).Append(Environment.NewLine);
                for (int i = 1; i <= 6; i++)
                {
                    task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76510) + i.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76536) + i.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
                }
                task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
                task.Append(m_DecoratorListener);
            }
            if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
            {
                task.Append(_RefListener);
                task.Append(_SystemListener);
                task.Append(statusListener);
            }
            task.Append(iteratorListener);
            task.Append(m_ProcessListener);
            task.Append(tagListener);
            task.Append(productListener);
            task.Append(_RuleListener);
            task.Append(_InfoListener);
            task.Append(exceptionListener);
            task.Append(_RulesListener);
        }

        /// <summary>
        /// Writes one line per sized state row and a total found by packing row sizes into slots of
        /// 24. UB rows use their count as the size; U24 and F24 rows use 24 times their count; any
        /// other m_FieldCandidate throws. Every addition to total is 24 or a multiple of 24, so
        /// total/8 is exact, three per slot. E.g. UB 10, UB 10, UB 8 and U24 2 fill slots of 24, 24
        /// and 48, so total is 96 and the line shows 12.
        /// </summary>
        private void CalcConsumer(StringBuilder last)
        {
            int total = 0;
            int c = 0;
            StringBuilder d = new StringBuilder();
            // Rows lacking m_FieldCandidate, observerCandidate or databaseCandidate are skipped
            // and add nothing to the total.
            foreach (WatcherFieldWatcher f in _StateListener)
            {
                if (f.m_FieldCandidate.Length == 0)
                {
                    continue;
                }
                if (f.observerCandidate.Length == 0)
                {
                    continue;
                }
                if (f.databaseCandidate.Length == 0)
                {
                    continue;
                }
                // The written value is PostProduct's text, or the fixed text AwakeSingleton(70780)
                // for rows with that advisor.
                string g = f.PostProduct();
                if (f.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780))) g = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780);
                d.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76588) + f.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76622) + f.m_FieldCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76648) + f.databaseCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76670) + g + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808));
                d.Append(Environment.NewLine);
                int h = Convert.ToInt32(f.databaseCandidate);
                int j = 0;
                if (ConnectionRoleAuth.RecordState.UB.ToString().Equals(f.m_FieldCandidate)) j = h;
                else if (ConnectionRoleAuth.RecordState.U24.ToString().Equals(f.m_FieldCandidate)) j = h * 24;
                else if (ConnectionRoleAuth.RecordState.F24.ToString().Equals(f.m_FieldCandidate)) j = h * 24;
                else throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76698) + f.m_FieldCandidate);
                // A row that would overflow a partly used slot closes it as a full 24 first; e.g.
                // c 20 plus j 8 closes the slot and starts over at 0.
                if (c > 0 && c + j > 24)
                {
                    total += 24;
                    c = 0;
                }
                c += j;
                // Reaching 24 closes the slot and must leave no remainder. E.g. a UB row of 30 on
                // an empty slot gives 30 % 24 = 6 and throws, while U24 with count 2 gives 48 and
                // passes.
                if (!(c < 24))
                {
                    total += c;
                    if (c % 24 != 0) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76726) + f.ToString());
                    c = 0;
                }
            }
            // A partly used final slot still counts as a full 24.
            if (c > 0)
            {
                total += 24;
            }
            last.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76758) + (total / 8).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72122)).Append(Environment.NewLine);
            last.Append(d);
            last.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76838)).Append(Environment.NewLine);

        }

        /// <summary>
        /// Writes one block per group from ForgotHelper(0, null): a header with the group key, the
        /// getter text from the group's first row and RestartProcess(), then one line per member
        /// with name and group key, style, size and value. Because of the 0 argument, every value
        /// comes from candidate column 0, and pageListener is left at 0.
        /// </summary>
        private void OrderConsumer(StringBuilder instance)
        {
            List<SpecificationSerializer> specs = ForgotHelper(0, null);
            foreach (SpecificationSerializer item in specs)
            {
                instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76866) + item._FilterSerializer.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76900) + item.m_GetterSerializer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76920) + item.RestartProcess().ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72122)).Append(Environment.NewLine);
                foreach (SpecificationSerializer.InfoState item2 in item.m_StrategySerializer)
                {
                    string p = item2._ComposerState;
                    // Rows with advisor AwakeSingleton(70780) write that fixed text instead of
                    // their value.
                    if (item2.m_StatusState.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780)))
                    {
                        p = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780);
                    }
                    string q = item2.m_RulesState + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + item._FilterSerializer.ToString();
                    instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76588) + q + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71920) + item2.m_ExceptionState.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76648) + item2._ObjectState.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76670) + p + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
                }
                instance.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76838)).Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Returns the document id from row 0, column 1 of the global sheet. Any failure, including
        /// a null table, becomes an exception with a fixed message, and the original exception is
        /// not kept.
        /// </summary>
        public string RestartConsumer()
        {
            try
            {
                return m_ComparatorListener.Rows[0][1].ToString();
            }
            catch (Exception)
            {
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76944));
            }
        }

        /// <summary>
        /// Returns the model id: the first candidate value of the first global row whose
        /// observerCandidate is AwakeSingleton(76992) and whose array is not empty. A value
        /// starting with AwakeSingleton(5078) loses its first two characters, and the rest is read
        /// as hexadecimal and returned in decimal; e.g. a remaining "1F" gives "31". Non-hex text
        /// throws FormatException. Throws when no row qualifies.
        /// </summary>
        public string ValidateConsumer()
        {
            foreach (WatcherFieldWatcher d in m_HelperListener)
            {
                if (d.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76992)) && d.m_StateCandidate.Length != 0)
                {
                    string f = d.m_StateCandidate[0];
                    if (f.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078)))
                    {
                        f = f.Substring(2);
                        f = Convert.ToInt32(f, 16).ToString();
                    }
                    return f;
                }
            }
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77020));
        }

        /// <summary>
        /// Returns the line id: m_AdapterCandidate of the first state row whose observerCandidate
        /// is AwakeSingleton(77076). Throws when there is no such row.
        /// </summary>
        public string ConnectConsumer()
        {
            foreach (WatcherFieldWatcher c in _StateListener)
            {
                if (c.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77076)))
                {
                    return c.m_AdapterCandidate;
                }
            }
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77092));
        }

        /// <summary>
        /// Creates an empty instance: lists and maps empty, text fields empty, and the mode at its
        /// default AwakeSingleton(12890). The static factories start from this state and fill only
        /// what they load.
        /// </summary>
        public ObserverListener()
        { 
            InvocationVisitorResolver.PopFilter();
  
            _ListenerListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
            m_DatabaseListener = 0;
            m_ErrorListener = 0;
            serializerListener = "";
            _PublisherListener = "";
            pageListener = 0;
            _ThreadListener = "";
            _AnnotationListener = "";
            roleListener = null;
            m_CustomerListener = null;
            _ConsumerListener = HelperField.CalculateError();
            m_HelperListener = new List<WatcherFieldWatcher>();
            m_CandidateListener = new List<string>();
            _StateListener = new List<WatcherFieldWatcher>();
            adapterListener = new List<WatcherFieldWatcher>();
            m_ParamsListener = new List<string>();
            m_DecoratorListener = "";
            iteratorListener = "";
            m_ProcessListener = "";
            _InfoListener = "";
            exceptionListener = "";
            _RulesListener = "";
            m_ObjectListener = "";
            readerListener = 0;
            m_InstanceListener = "";
            _ParserListener = "";
            _BaseListener = "";
            _RefListener = "";
            _SystemListener = "";
            statusListener = "";
            tagListener = "";
            productListener = "";
            _RuleListener = "";
            m_SingletonListener = new Dictionary<string, object>();
            m_BroadcasterListener = new Dictionary<string, string>();
            _WatcherListener = new Dictionary<string, string>();
        }
        /// <summary>
        /// Loads the whole workbook at asset and prepares every fragment. The global sheet sets the
        /// mode, which selects the parameter and predicate lists. WriteHelper sets readerListener
        /// before PatchHelper embeds it. SetupConsumer needs the maps that PopHelper built. An
        /// absent sheet is skipped and leaves its fields empty, but SetupConsumer throws without
        /// the global sheet or a matching map entry.
        /// </summary>
        public ObserverListener(string asset)
        {
            InvocationVisitorResolver.PopFilter();

            _ListenerListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
            m_DatabaseListener = 0;
            m_ErrorListener = 0;
            serializerListener = "";
            _PublisherListener = "";
            pageListener = 0;
            _ThreadListener = "";
            _AnnotationListener = "";
            roleListener = null;
            m_CustomerListener = null;
            _ConsumerListener = HelperField.CalculateError();
            m_HelperListener = new List<WatcherFieldWatcher>();
            m_CandidateListener = new List<string>();
            _StateListener = new List<WatcherFieldWatcher>();
            adapterListener = new List<WatcherFieldWatcher>();
            m_ParamsListener = new List<string>();
            m_DecoratorListener = "";
            iteratorListener = "";
            m_ProcessListener = "";
            _InfoListener = "";
            exceptionListener = "";
            _RulesListener = "";
            m_ObjectListener = "";
            readerListener = 0;
            m_InstanceListener = "";
            _ParserListener = "";
            _BaseListener = "";
            _RefListener = "";
            _SystemListener = "";
            statusListener = "";
            tagListener = "";
            productListener = "";
            _RuleListener = "";
            m_SingletonListener = new Dictionary<string, object>();
            m_BroadcasterListener = new Dictionary<string, string>();
            _WatcherListener = new Dictionary<string, string>();

            Console.WriteLine(asset);
            // Start time for the elapsed seconds printed when loading ends.
            DateTime n_time = DateTime.Now;
            // Two pairs of comma-separated sheet-name lists; in the AwakeSingleton(19730) mode,
            // the first pair replaces the second.
            string altparamlist = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77138);
            string altpredlist = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77490);
            String paramlist = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77588);
            String predlist = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77916);
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (FileStream file = new FileStream(asset, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(file))
                {
                    // Every sheet becomes a DataTable, indexed by sheet name for the lookups
                    // below.
                    DataSet ds = reader.AsDataSet();
                    Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
                    foreach (DataTable item in ds.Tables)
                    {
                        dic[item.TableName] = item;
                    }
                    // 반드시 global 영역을 가장 처음으로 처리해야 함 
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990))) MoveHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990)]);
                    // State rows are loaded next, and every one is put in the fixed group
                    // AwakeSingleton(49056), whatever its sheet says.
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014))) AwakeHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)], _StateListener);
                    foreach (WatcherFieldWatcher ww in _StateListener) ww._ProcHelper = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49056);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47374)))
                    {
                        // Adapter rows need FillConsumer right away to inherit _ProcHelper and
                        // complete m_AdapterCandidate. AddConsumer runs even without the adapter
                        // sheet and then checks an empty list.
                        AwakeHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47374)], adapterListener);
                        FillConsumer();
                    }
                    AddConsumer();
                    // The mode read from the global sheet chooses which sheet lists apply.
                    if (_ListenerListener.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
                    {   
                        paramlist = altparamlist;
                        predlist = altpredlist;
                    }
                    List<string> paramtables = new List<string>();
                    List<string> predtables = new List<string>();
                    paramtables.AddRange(paramlist.Split(','));
                    predtables.AddRange(predlist.Split(','));
                    // Parameter sheets take names from column 0 and predicate sheets from column
                    // 2. A listed name with no matching sheet is skipped.
                    foreach (string kk in paramtables)
                    {
                        if (dic.ContainsKey(kk)) PopHelper(dic[kk], false);
                    }
                    foreach (string kk in predtables)
                    {
                        if (dic.ContainsKey(kk)) PopHelper(dic[kk], true);
                    }
                    // Each remaining fixed sheet fills its own fields. Of these, only PatchHelper
                    // depends on another, through the readerListener that WriteHelper set.
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78038))) CustomizeHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78038)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78070))) VerifyHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78070)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78100))) CreateHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78100)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78118))) WriteHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78118)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78142))) PatchHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78142)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78174))) SortHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78174)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78214))) PrepareHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78214)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78244))) SetHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78244)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78266))) CancelHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78266)]);
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762))) RevertConsumer(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48762)]);
                }
            }
            // Requires the global sheet and both maps, and resolves the two header bytes.
            SetupConsumer();
            // Publishes the lists and fragments under fixed keys. The lists are stored by
            // reference, so later changes to them also show here.
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990)] = m_HelperListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)] = _StateListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47374)] = adapterListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78292)] = m_DecoratorListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78324)] = iteratorListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69706)] = m_ProcessListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78354)] = _InfoListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69494)] = exceptionListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(69566)] = _RulesListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78384)] = m_ObjectListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78408)] = m_InstanceListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78432)] = _ParserListener;
            m_SingletonListener[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78478)] = _BaseListener;

            // Registers each fragment under its root element's AwakeSingleton(42370) attribute. A
            // fragment that is not well-formed XML throws. A key that is already present throws,
            // including any fixed key written just above. A null XmlResolver stops the parser from
            // fetching external resources.
            foreach (string item in m_ParamsListener)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(item);
                    XmlElement root = doc.DocumentElement;
                    String src = root.GetAttribute(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(42370));
                    if (m_SingletonListener.ContainsKey(src)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78516) + src);
                    m_SingletonListener[src] = item;
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78546) + DateTime.Now.Subtract(n_time).TotalSeconds.ToString());
        }

        /// <summary>
        /// Loads only the global sheet, the state sheet and the sheet named by workerListener into
        /// a new empty instance. When the worker sheet is present, FindConsumer's rows replace the
        /// global rows that MoveHelper read. No fragments, maps or header bytes are built. The file
        /// is opened without the FileShare.ReadWrite option that the loading constructor passes.
        /// </summary>
        public static ObserverListener ComputeConsumer(string asset)
        {
            ObserverListener _instance = new ObserverListener();
            using (FileStream file = File.Open(asset, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(file))
                {
                    DataSet ds = reader.AsDataSet();
                    Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
                    foreach (DataTable item in ds.Tables)
                    {
                        dic[item.TableName] = item;
                    }
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990)))
                    {
                        _instance.MoveHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990)]);
                    }
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)))
                    {
                        _instance.AwakeHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)], _instance._StateListener);
                        foreach (WatcherFieldWatcher item3 in _instance._StateListener) item3._ProcHelper = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49056);
                    }
                    if (dic.ContainsKey(workerListener))
                    {
                        DataTable d = dic[workerListener];
                        _instance.m_HelperListener = ObserverListener.FindConsumer(d);

                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Converts each row of a fixed layout of columns 0 to 18 into a row object, skipping rows
        /// whose first cell equals AwakeSingleton(78560). Columns 17 and 18 become a two-entry
        /// candidate array, whatever m_CandidateListener holds. _ProcHelper and observerCandidate
        /// are kept untrimmed; the other fields are trimmed. A narrower table throws on the first
        /// row it reads.
        /// </summary>
        public static List<WatcherFieldWatcher> FindConsumer(DataTable item)
        {
            List<WatcherFieldWatcher> list = new List<WatcherFieldWatcher>();
            foreach (DataRow m in item.Rows)
            {
                if (m[0].ToString().Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78560)))
                {
                    continue;
                }
                WatcherFieldWatcher e = new WatcherFieldWatcher();
                e._ProcHelper = m[0].ToString();
                e._IssuerCandidate = m[1].ToString().Trim();
                e.m_VisitorCandidate = m[2].ToString().Trim();
                e.m_FieldCandidate = m[3].ToString().Trim();
                e.m_AdvisorCandidate = m[4].ToString().Trim();
                e.observerCandidate = m[5].ToString();
                e.listenerCandidate = m[6].ToString().Trim();
                e.databaseCandidate = m[7].ToString().Trim();
                e.errorCandidate = m[8].ToString().Trim();
                e.publisherCandidate = m[9].ToString().Trim();
                e._PageCandidate = m[10].ToString().Trim();
                e.annotationCandidate = m[11].ToString().Trim();
                e.roleCandidate = m[12].ToString().Trim();
                e.customerCandidate = m[13].ToString().Trim();
                e._ConsumerCandidate = m[14].ToString().Trim();
                e.helperCandidate = m[15].ToString().Trim();
                e._CandidateCandidate = m[16].ToString().Trim();
                e.m_StateCandidate = new string[2];
                e.m_StateCandidate[0] = m[17].ToString().Trim();
                e.m_StateCandidate[1] = m[18].ToString().Trim();
                try
                {
                    // DestroyProduct parses the issuer, so a non-blank issuer with an empty or
                    // non-numeric part throws FormatException and stops the whole load.
                    e.DestroyProduct();
                }
                catch (Exception err)
                {
                    throw err;
                }
                list.Add(e);
            }
            return list;
        }

        /// <summary>
        /// Loads only the global sheet into a new instance, which sets the header table, the mode,
        /// the candidate names and the global rows.
        /// </summary>
        public static ObserverListener RegisterConsumer(string i)
        {
            ObserverListener _instance = new ObserverListener();
            using (FileStream file = File.Open(i, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(file))
                {
                    DataSet ds = reader.AsDataSet();
                    Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
                    foreach (DataTable item in ds.Tables)
                    {
                        dic[item.TableName] = item;
                    }
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990))) _instance.MoveHelper(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(77990)]);
                }
            }
            return _instance;
        }


        /// <summary>
        /// Loads only the state sheet, which must exist. A sheet of 10 or fewer columns is read
        /// with DeleteHelper's short layout, a wider one with AwakeHelper. Every state row then
        /// gets the fixed _ProcHelper and an m_ThreadCandidate computed from its observerCandidate
        /// by ItemErrorAdapter.CreateMap, which replaces any value AwakeHelper read from column 14.
        /// </summary>
        public static ObserverListener PrintConsumer(string asset)
        {
            ObserverListener _instance = new ObserverListener();
            using (FileStream file = File.Open(asset, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(file))
                {
                    DataSet ds = reader.AsDataSet();
                    Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
                    foreach (DataTable item in ds.Tables)
                    {
                        dic[item.TableName] = item;
                    }
                    if (dic.ContainsKey(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)))
                    {
                        DataTable d = dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78014)];
                        int col = d.Columns.Count;
                        if (!(col > 10))
                        {
                            _instance.DeleteHelper(d, _instance._StateListener);
                        }
                        else
                        {
                            _instance.AwakeHelper(d, _instance._StateListener);
                        }
                        foreach (WatcherFieldWatcher item3 in _instance._StateListener)
                        {
                            item3._ProcHelper = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49056);
                            item3.m_ThreadCandidate = ItemErrorAdapter.CreateMap(item3.observerCandidate).ToString();
                        }
                    }
                    else
                    {
                        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78578));
                    }

                }
            }
            return _instance;
        }

        /// <summary>
        /// Reads serializerListener and _PublisherListener from rows 1 and 2, column 1, requires
        /// each as a key of its map, and converts the mapped texts to bytes. A conversion failure
        /// is logged in full and rethrown with a fixed message.
        /// </summary>
        private void SetupConsumer()
        {
            if (m_ComparatorListener == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78638));
            serializerListener = m_ComparatorListener.Rows[1][1].ToString();
            _PublisherListener = m_ComparatorListener.Rows[2][1].ToString();
            if (!m_BroadcasterListener.ContainsKey(serializerListener)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78682) + serializerListener);
            if (!_WatcherListener.ContainsKey(_PublisherListener)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78716) + _PublisherListener);
            try
            {
                m_DatabaseListener = PrototypeObserverService.RegisterSerializer(m_BroadcasterListener[serializerListener]);
                m_ErrorListener = PrototypeObserverService.RegisterSerializer(_WatcherListener[_PublisherListener]);
            }
            catch (Exception err)
            {
                _ConsumerListener.CompareError(err);
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78750));
            }
        }
        /// <summary>
        /// Checks each adapter row that has an observerCandidate against its publisher list. The
        /// checked code is m_AdapterCandidate, or its last comma part when it has commas. For
        /// _ProcHelper AwakeSingleton(78792) with exactly three parts, the middle part is used
        /// instead: "a,b,c" gives "c", or "b" for that group. It runs after FillConsumer and so
        /// sees the rewritten values. A rejected code throws with the observer, the value and the
        /// list.
        /// </summary>
        private void AddConsumer()
        {
            foreach (WatcherFieldWatcher h in adapterListener)
            {
                if (h.observerCandidate.Length == 0)
                {
                    continue;
                }
                string j = h.m_AdapterCandidate;
                if (!(h.m_AdapterCandidate.IndexOf(',') == -1))
                {
                    string[] k = h.m_AdapterCandidate.Split(',');
                    j = k[k.Length - 1];
                    if (h._ProcHelper.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78792)) && k.Length == 3)
                    {
                        j = k[1];
                    }
                }
                if (!h.PublishProduct(j))
                {
                    throw new Exception(h.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78798) + h.m_AdapterCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78856) + h.publisherCandidate);
                }
            }
        }

        /// <summary>
        /// Completes adapter rows in two passes. The first carries the last non-blank _ProcHelper
        /// down to following rows that have a m_FieldCandidate but no _ProcHelper; rows without a
        /// m_FieldCandidate neither set nor receive it. E.g. rows (X, P1), (Y, blank), (no field),
        /// (Z, blank) give Y and Z the group P1. The second pass fills or rewrites
        /// m_AdapterCandidate and sets three fragments.
        /// </summary>
        private void FillConsumer()
        {
            String lastname = "";
            foreach (WatcherFieldWatcher item in adapterListener)
            {
                if (item.m_FieldCandidate.Length == 0)
                {
                    continue;
                }
                if (item._ProcHelper.Length > 0)
                {
                    lastname = item._ProcHelper;
                    continue;
                }
                item._ProcHelper = lastname;
            }

            foreach (WatcherFieldWatcher item in adapterListener)
            {
                // A blank m_AdapterCandidate takes errorCandidate unchanged. Next to a comma-list
                // errorCandidate, a value replaces that list's last part: errorCandidate "1,2,3"
                // with value "9" gives "1,2", then AwakeSingleton(5332), then "9".
                if (item.m_AdapterCandidate.Length == 0)
                {
                    item.m_AdapterCandidate = item.errorCandidate;
                }
                else if (item.errorCandidate.Split(',').Length > 1 && item.m_AdapterCandidate.Length > 0)
                {
                    int pos = item.errorCandidate.LastIndexOf(',');
                    item.m_AdapterCandidate = item.errorCandidate.Substring(0, pos) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + item.m_AdapterCandidate;

                }

                // Rows with one of three fixed observer names each set one fragment that wraps
                // their publisherCandidate.
                if (item.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78876)))
                {
                    tagListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78900) + Environment.NewLine + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78960) + item.publisherCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79010) + Environment.NewLine;
                }
                else if (item.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79048)))
                {
                    productListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79074) + Environment.NewLine + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78960) + item.publisherCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79010) + Environment.NewLine;
                }
                else if (item.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79136)))
                {
                    _RuleListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79162) + Environment.NewLine + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78960) + item.publisherCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79010) + Environment.NewLine;
                }
            }
        }


        /// <summary>
        /// Builds two fragments from one sheet, skipping row 0 and rows whose name or value is
        /// blank. Columns 6 and 7 go to _SystemListener, and columns 3 and 4 go to statusListener.
        /// A sheet with fewer than 8 columns is ignored, and both fragments stay empty.
        /// </summary>
        private void RevertConsumer(DataTable first)
        {
            if (first.Columns.Count < 8) return;
            StringBuilder last1 = new StringBuilder();
            StringBuilder last2 = new StringBuilder();
            last1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79224) + first.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            last2.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79316) + first.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < first.Rows.Count; i++)
            {
                DataRow row = first.Rows[i];
                string observer = row[6].ToString().Trim();
                string value = row[7].ToString().Trim();
                if (observer.Length == 0 || value.Length == 0)
                {
                    continue;
                }
                last1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + value + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            for (int i = 1; i < first.Rows.Count; i++)
            {
                DataRow row = first.Rows[i];
                string obs2 = row[3].ToString().Trim();
                string val2 = row[4].ToString().Trim();
                if (obs2.Length == 0 || val2.Length == 0)
                {
                    continue;
                }
                last2.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + obs2 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + val2 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            last1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            last2.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);

            _SystemListener = last1.ToString();
            statusListener = last2.ToString();
        }

        /// <summary>
        /// Builds _RefListener from names in column 0 and values in column 3, skipping row 0 and
        /// rows where either is blank.
        /// </summary>
        private void CancelHelper(DataTable ident)
        {
            StringBuilder b = new StringBuilder();
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79464) + ident.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < ident.Rows.Count; i++)
            {
                DataRow row = ident.Rows[i];
                string observer = row[0].ToString().Trim();
                string value = row[3].ToString().Trim();
                if (observer.Length == 0 || value.Length == 0)
                {
                    continue;
                }
                b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + value + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            _RefListener = b.ToString();
        }
        /// <summary>
        /// Builds _BaseListener with one line per data row: columns 1 to 17, each trimmed and
        /// followed by AwakeSingleton(79636), including after the last. No row is skipped, so a
        /// blank row gives a line of separators. The sheet needs at least 18 columns. Unlike
        /// PrepareHelper, the opening and closing lines get no line break.
        /// </summary>
        private void SetHelper(DataTable param)
        {
            StringBuilder b = new StringBuilder();
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79552) + param.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056));
            for (int i = 1; i < param.Rows.Count; i++)
            {
                DataRow row = param.Rows[i];
                string watch = "";
                for (int j = 1; j <= 17; j++)
                {
                    watch = watch + row[j].ToString().Trim() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636);
                }
                b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79642) + watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79682));
            _BaseListener = b.ToString();
        }
        /// <summary>
        /// Same row layout as SetHelper, written to _ParserListener, with line breaks after the
        /// opening and closing lines.
        /// </summary>
        private void PrepareHelper(DataTable value)
        {
            StringBuilder b = new StringBuilder();
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79552) + value.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < value.Rows.Count; i++)
            {
                DataRow row = value.Rows[i];
                string watch = "";
                for (int j = 1; j <= 17; j++)
                {
                    watch = watch + row[j].ToString().Trim() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636);
                }
                b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79642) + watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79682)).Append(Environment.NewLine);
            _ParserListener = b.ToString();
        }


        /// <summary>
        /// Builds m_InstanceListener from columns 0 to 3 of rows with a non-blank first cell,
        /// joined by AwakeSingleton(79636).
        /// </summary>
        private void SortHelper(DataTable reference)
        {
            StringBuilder b = new StringBuilder();
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79706) + reference.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < reference.Rows.Count; i++)
            {
                DataRow row = reference.Rows[i];
                string watch = row[0].ToString().Trim();
                if (watch.Length == 0)
                {
                    continue;
                }
                watch = watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + row[1].ToString().Trim();
                watch = watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + row[2].ToString().Trim();
                watch = watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + row[3].ToString().Trim();
                b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79642) + watch + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79796)).Append(Environment.NewLine);
            m_InstanceListener = b.ToString();
        }

        /// <summary>
        /// Builds m_ObjectListener with one line per row named in column 1. Columns 2 to 9 holding
        /// the marker AwakeSingleton(19016) are listed as prefixed zero-based indexes, and columns
        /// 11 to 42 holding it as one-based indexes. E.g. marks in columns 3 and 5 give 1 and 3;
        /// marks in columns 11 and 14 give 1 and 4. Column 10 is copied as is. The sheet needs at
        /// least 43 columns.
        /// </summary>
        private void WriteHelper(DataTable first)
        {
            StringBuilder task = new StringBuilder();
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79826) + first.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            int count = 0;
            for (int i = 1; i < first.Rows.Count; i++)
            {
                DataRow row = first.Rows[i];
                string observer = row[1].ToString().Trim();
                if (observer.Length == 0)
                {
                    continue;
                }
                string attr = "";
                string mty = row[10].ToString().Trim();
                string defr = "";
                for (int j = 2; j <= 9; j++)
                {
                    string ch = row[j].ToString().Trim();
                    if (ch.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19016)))
                    {
                        if (attr.Length > 0) attr += WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332);
                        attr = attr + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79906) + (j - 2).ToString();
                    }
                }
                for (int j = 11; j <= 42; j++)
                {
                    string ch = row[j].ToString().Trim();
                    if (ch.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19016)))
                    {
                        if (defr.Length > 0) defr += WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332);
                        defr += (j - 10).ToString();
                    }
                }
                observer = observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + attr + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + mty + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79636) + defr;
                task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79918) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
                count++;
            }
            // E.g. 5 written rows give 9 + 35 = 44; the count includes only rows named in column
            // 1.
            readerListener = 9 + count * 7;
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79958)).Append(Environment.NewLine);
            m_ObjectListener = task.ToString();
        }

        /// <summary>
        /// Builds two fragments with values from column 9: names in column 5 make
        /// exceptionListener, and names in column 6 make _RulesListener. A row with a name but a
        /// blank value is still written.
        /// </summary>
        private void CreateHelper(DataTable item)
        {
            StringBuilder task = new StringBuilder();
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79988) + item.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < item.Rows.Count; i++)
            {
                DataRow row = item.Rows[i];
                string observer = row[5].ToString().Trim();
                string value = row[9].ToString().Trim();
                if (observer.Length == 0)
                {
                    continue;
                }
                task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + value + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            exceptionListener = task.ToString();
            task = new StringBuilder();
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80070) + item.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < item.Rows.Count; i++)
            {
                DataRow row = item.Rows[i];
                string observer = row[6].ToString().Trim();
                string value = row[9].ToString().Trim();
                if (observer.Length == 0)
                {
                    continue;
                }
                task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + value + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
            }
            task.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            _RulesListener = task.ToString();
        }

        /// <summary>
        /// Builds _InfoListener from the fixed rows 4 to 11, so the sheet needs at least 12 rows,
        /// and puts readerListener in its header. The type in column 1 is written as read, plus a
        /// second form: AwakeSingleton(80286) for type AwakeSingleton(80270), otherwise the type
        /// with AwakeSingleton(80294) removed. Rows with a blank name are skipped.
        /// </summary>
        private void PatchHelper(DataTable config)
        {
            StringBuilder work = new StringBuilder();
            work.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80152) + readerListener.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80238) + config.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 4; i <= 11; i++)
            {
                DataRow row = config.Rows[i];
                string obs = row[0].ToString().Trim();
                string ty = row[1].ToString().Trim();
                string req = "";
                if (ty.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80270))) req = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80286); else req = ty.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80294), "");

                if (obs.Length == 0)
                {
                    continue;
                }
                work.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76510) + obs + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76536) + ty + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80302) + req + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            }
            work.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            _InfoListener = work.ToString();
        }

        /// <summary>
        /// Builds iteratorListener from names in column 0 and m_ProcessListener from names in
        /// column 3, both with commands from column 2, skipping rows where either is blank. An
        /// exception is logged and not rethrown. After a failure in the second loop, for example,
        /// the first field is set and the second is still empty.
        /// </summary>
        private void VerifyHelper(DataTable ident)
        {
            try
            {
                StringBuilder v1 = new StringBuilder();
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80326) + ident.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                for (int i = 1; i < ident.Rows.Count; i++)
                {
                    DataRow row1 = ident.Rows[i];
                    string observer1 = row1[0].ToString().Trim();
                    string cmd1 = row1[2].ToString().Trim();
                    if (observer1.Length == 0 || cmd1.Length == 0)
                    {
                        continue;
                    }
                    v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76510) + observer1 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76536) + cmd1 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
                }
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
                iteratorListener = v1.ToString();

                v1 = new StringBuilder();
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80420) + ident.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                for (int i = 1; i < ident.Rows.Count; i++)
                {
                    DataRow row1 = ident.Rows[i];
                    string observer1 = row1[3].ToString().Trim();
                    string cmd1 = row1[2].ToString().Trim();
                    if (observer1.Length == 0 || cmd1.Length == 0)
                    {
                        continue;
                    }
                    v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76510) + observer1 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76536) + cmd1 + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
                }
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
                m_ProcessListener = v1.ToString();


            }
            catch (Exception err)
            {
                _ConsumerListener.CompareError(err);
            }
        }

        /// <summary>
        /// Builds m_DecoratorListener from five untrimmed columns of every row after row 0, with no
        /// rows skipped.
        /// </summary>
        private void CustomizeHelper(DataTable spec)
        {
            StringBuilder b = new StringBuilder();
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80506) + spec.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
            for (int i = 1; i < spec.Rows.Count; i++)
            {
                DataRow row = spec.Rows[i];
                string observer = row[0].ToString();
                string value = row[1].ToString();
                string format = row[2].ToString();
                string target = row[3].ToString();
                string app = row[4].ToString();
                b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76510) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76536) + value + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80602) + format + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80624) + target + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80650) + app + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71808)).Append(Environment.NewLine);
            }
            b.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
            m_DecoratorListener = b.ToString();

        }

        /// <summary>
        /// Builds a fragment from a parameter sheet (names in column 0) or a predicate sheet (names
        /// in column 2), with commands in column 1, and appends it to m_ParamsListener. The title
        /// comes from row 0, column 0 or 2, and one fixed title adds a line. Each command maps to
        /// its name, and a later duplicate command overwrites the earlier entry. Any failure, e.g.
        /// a sheet with no rows, is logged and rethrown with the sheet name and the message.
        /// </summary>
        public void PopHelper(DataTable spec, bool ispred = false)
        {
            try
            {
                Dictionary<string, string> p = new Dictionary<string, string>();
                StringBuilder v1 = new StringBuilder();
                string obs = spec.Rows[0][0].ToString();
                if (ispred) obs = spec.Rows[0][2].ToString();
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80672) + obs + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80712) + spec.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
                if (obs.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80746)))
                {
                    v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80762)).Append(Environment.NewLine);
                }
                int _rowpos = 0;
                if (ispred) _rowpos = 2;

                for (int i = 1; i < spec.Rows.Count; i++)
                {
                    DataRow row = spec.Rows[i];
                    string observer = row[_rowpos].ToString().Trim();
                    string cmd = row[1].ToString().Trim();
                    if (observer.Length == 0 || cmd.Length == 0)
                    {
                        continue;
                    }
                    v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79416) + observer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(79442) + cmd + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(72010)).Append(Environment.NewLine);
                    p[cmd] = observer;
                }
                v1.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(76558)).Append(Environment.NewLine);
                m_ParamsListener.Add(v1.ToString());
                // For the two specially named sheets, the command map becomes
                // m_BroadcasterListener or _WatcherListener, replacing any earlier map.
                if (spec.TableName.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80946)))
                {
                    m_BroadcasterListener = p;
                }
                else if (spec.TableName.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80960)))
                {
                    _WatcherListener = p;
                }                
            }
            catch (Exception err)
            {
                _ConsumerListener.CompareError(err);
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(80986) + spec.TableName + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15610) + err.Message);
            }
        }

        /// <summary>
        /// Short-layout reader. It clears result, then skips rows until the first cell, trimmed and
        /// lower-cased, equals AwakeSingleton(81058). Each later row fills fields from columns 0 to
        /// 4 and 6 to 8; column 5 is not read. Rows lacking observerCandidate, m_FieldCandidate or
        /// databaseCandidate are dropped. Without the marker row, the list stays empty.
        /// </summary>
        public void DeleteHelper(DataTable last, List<WatcherFieldWatcher> result)
        {
            bool TEXTODB = false;
            result.Clear();
            foreach (DataRow row in last.Rows)
            {
                if (!TEXTODB)
                {
                    if (row[0].ToString().Trim().ToLower().Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81058)))
                    {
                        TEXTODB = true;
                        continue;
                    }
                    else continue;
                }
                WatcherFieldWatcher item = new WatcherFieldWatcher();
                item.definitionHelper = row[0].ToString().Trim();
                item._ProcHelper = row[1].ToString().Trim();
                item.m_ResolverCandidate = row[2].ToString().Trim();
                item.m_FieldCandidate = row[3].ToString().Trim();
                item.observerCandidate = row[4].ToString().Trim();
                item.databaseCandidate = row[6].ToString().Trim();
                item.errorCandidate = row[7].ToString().Trim();
                item.m_AdapterCandidate = row[8].ToString().Trim();
                if (item.observerCandidate.Length == 0 || item.m_FieldCandidate.Length == 0 || item.databaseCandidate.Length == 0)
                {
                    continue;
                }
                result.Add(item);
            }
        }

        /// <summary>
        /// Full-layout reader. It clears reg, then skips rows until the trimmed first cell equals
        /// AwakeSingleton(81080); unlike DeleteHelper, case matters. Each later row fills fields
        /// from columns 0 to 21.
        /// </summary>
        public void AwakeHelper(DataTable res, List<WatcherFieldWatcher> reg)
        {
            bool TEXTODB = false;
            reg.Clear();
            foreach (DataRow row in res.Rows)
            {
                if (!TEXTODB)
                {
                    if (row[0].ToString().Trim().Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81080)))
                    {
                        TEXTODB = true;
                        continue;
                    }
                    else continue;
                }
                WatcherFieldWatcher item = new WatcherFieldWatcher();
                item.definitionHelper = row[0].ToString().Trim();
                item._ProcHelper = row[1].ToString().Trim();
                item._IssuerCandidate = row[2].ToString().Trim();
                item.m_ResolverCandidate = row[3].ToString().Trim();
                item.m_VisitorCandidate = row[4].ToString().Trim();
                item.m_FieldCandidate = row[5].ToString().Trim();
                item.m_AdvisorCandidate = row[6].ToString().Trim();
                item.observerCandidate = row[7].ToString().Trim();
                item.listenerCandidate = row[8].ToString().Trim();
                item.databaseCandidate = row[9].ToString().Trim();
                item.errorCandidate = row[10].ToString().Trim();
                item._SerializerCandidate = row[11].ToString().Trim();
                item.publisherCandidate = row[12].ToString().Trim();
                item._PageCandidate = row[13].ToString().Trim();
                item.m_ThreadCandidate = row[14].ToString().Trim();
                item.annotationCandidate = row[15].ToString().Trim();
                item.roleCandidate = row[16].ToString().Trim();
                item.customerCandidate = row[17].ToString().Trim();
                item._ConsumerCandidate = row[18].ToString().Trim();
                item.helperCandidate = row[19].ToString().Trim();
                item._CandidateCandidate = row[20].ToString().Trim();
                item.m_AdapterCandidate = row[21].ToString().Trim();
                // A row is dropped only when _IssuerCandidate, m_FieldCandidate,
                // databaseCandidate, errorCandidate and _PageCandidate are all blank.
                if (item._IssuerCandidate.Length == 0 && item.m_FieldCandidate.Length == 0 && item.databaseCandidate.Length == 0 && item.errorCandidate.Length == 0 && item._PageCandidate.Length == 0)
                {
                    continue;
                }
                reg.Add(item);
                // Reading stops after the row whose observerCandidate equals
                // AwakeSingleton(81102), so that row is the last one kept.
                if (item.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81102))) break;
            }
        }

        /// <summary>
        /// Returns the state rows that have a m_FieldCandidate, after ManageHelper checks each one.
        /// All problems are collected first and thrown together as one message, so nothing is
        /// returned if any row fails.
        /// </summary>
        public List<WatcherFieldWatcher> LoginHelper()
        {
            List<WatcherFieldWatcher> list = new List<WatcherFieldWatcher>();
            StringBuilder error_message = new StringBuilder();
            foreach (WatcherFieldWatcher item in _StateListener)
            {
                if (item.m_FieldCandidate.Length == 0)
                {
                    continue;
                }
                ManageHelper(item, error_message);
                list.Add(item);
            }
            if (error_message.Length > 0)
            {
                throw new Exception(error_message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Appends a line to attr for each problem instead of throwing. A problem is a
        /// m_FieldCandidate that Enum.Parse cannot read as a FormatterStyle (case ignored; numeric
        /// text such as "3" is accepted), or a databaseCandidate that is not an integer. Rows with
        /// advisor AwakeSingleton(49342) and _PageCandidate AwakeSingleton(19730) also have
        /// publisherCandidate checked by InfoState.CloneRule, which uses U8 and 0 when the parses
        /// failed.
        /// </summary>
        private void ManageHelper(WatcherFieldWatcher setup, StringBuilder attr)
        {
            SpecificationSerializer.FormatterStyle prom = SpecificationSerializer.FormatterStyle.U8;
            try
            {
                prom = (SpecificationSerializer.FormatterStyle)Enum.Parse(typeof(SpecificationSerializer.FormatterStyle), setup.m_FieldCandidate, true);
            }
            catch (Exception)
            {
                attr.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49178) + setup.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49240) + setup.m_FieldCandidate).Append(Environment.NewLine);
            }
            int nIndex;
            if (!int.TryParse(setup.databaseCandidate, out nIndex))
            {
                attr.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49262) + setup.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49318) + setup.databaseCandidate).Append(Environment.NewLine);
            }
            if (setup.m_AdvisorCandidate != null && setup.m_AdvisorCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49342)) && setup._PageCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
            {
                SpecificationSerializer.InfoState infoState = new SpecificationSerializer.InfoState();
                infoState.m_ExceptionState = prom;
                infoState._ObjectState = nIndex;
                if (!infoState.CloneRule(setup.publisherCandidate))
                {
                    attr.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81120) + setup.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16938) + setup.publisherCandidate).Append(Environment.NewLine);
                }
                Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81164) + setup.observerCandidate);
            }
        }

        /// <summary>
        /// Global-row counterpart of LoginHelper. It checks rows with a non-blank databaseCandidate
        /// and a _ProcHelper, the same rows that ForgotHelper groups.
        /// </summary>
        public List<WatcherFieldWatcher> MapHelper()
        {
            List<WatcherFieldWatcher> list = new List<WatcherFieldWatcher>();
            StringBuilder error_message = new StringBuilder();
            foreach (WatcherFieldWatcher item in m_HelperListener)
            {
                if (item.databaseCandidate.Trim().Length == 0)
                {
                    continue;
                }
                if (item._ProcHelper.Length == 0)
                {
                    continue;
                }
                ManageHelper(item, error_message);
                list.Add(item);
            }
            if (error_message.Length > 0)
            {
                throw new Exception(error_message.ToString());
            }

            return list;
        }

        /// <summary>
        /// Groups global rows that have databaseCandidate and _ProcHelper by _ProcHelper read as a
        /// byte, in order of first appearance; e.g. groups 3, 1, 3 give group 3 with two members,
        /// then group 1. A group's getter text comes from its first row. config_counter -1 gives
        /// every member its errorCandidate; any other value picks that candidate column, falling
        /// back to errorCandidate when blank. col, when given, overrides by observerCandidate and
        /// group key.
        /// </summary>
        public List<SpecificationSerializer> ForgotHelper(int config_counter = 0, Dictionary<string, string> col = null)
        {
            // Side effect: the chosen index becomes pageListener, which InitConsumer reads later.
            pageListener = config_counter;
            List<SpecificationSerializer> list = new List<SpecificationSerializer>();
            Dictionary<byte, SpecificationSerializer> dictionary = new Dictionary<byte, SpecificationSerializer>();
            foreach (WatcherFieldWatcher item in m_HelperListener)
            {
                if (item.databaseCandidate.Trim().Length == 0)
                {
                    continue;
                }
                if (item._ProcHelper.Length == 0)
                {
                    continue;
                }
                // Convert.ToByte throws for non-numeric text and for values outside 0 to 255.
                byte bKey = Convert.ToByte(item._ProcHelper);
                SpecificationSerializer manager = null;
                if (dictionary.ContainsKey(bKey))
                {
                    manager = dictionary[bKey];
                }
                else
                {
                    manager = new SpecificationSerializer();
                    manager._FilterSerializer = bKey;
                    manager.m_GetterSerializer = item.m_ResolverCandidate;
                    list.Add(manager);
                    dictionary[bKey] = manager;
                }
                SpecificationSerializer.InfoState formatter = new SpecificationSerializer.InfoState();
                formatter.m_RulesState = item.observerCandidate;
                try
                {
                    // Unlike ManageHelper, an unreadable style or size throws here at once.
                    formatter.m_ExceptionState = (SpecificationSerializer.FormatterStyle)Enum.Parse(typeof(SpecificationSerializer.FormatterStyle), item.m_FieldCandidate, true);
                }
                catch (Exception)
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49178) + formatter.m_RulesState + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49240) + item.m_FieldCandidate);
                }

                if (!int.TryParse(item.databaseCandidate, out formatter._ObjectState))
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49262) + formatter.m_RulesState + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49318) + item.databaseCandidate);
                }
                formatter.m_ReaderState = item.listenerCandidate;
                formatter.m_InstanceState = item.annotationCandidate;
                formatter._BaseState = item.roleCandidate;
                formatter._RefState = item.customerCandidate;
                formatter.m_StatusState = item.m_AdvisorCandidate;
                // An index beyond the row's candidate array throws IndexOutOfRangeException.
                formatter._ComposerState = (pageListener == -1 ? item.errorCandidate : item.m_StateCandidate[pageListener]);
                if (formatter._ComposerState.Length == 0)
                {
                    formatter._ComposerState = item.errorCandidate;
                }
                if (col != null)
                {
                    string key = item.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + item._ProcHelper;
                    if (col.ContainsKey(key))
                    {
                        formatter._ComposerState = col[key];
                        Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81184) + key + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762) + formatter._ComposerState);
                    }
                }
                manager.m_StrategySerializer.Add(formatter);
            }
            return list;
        }

        /// <summary>
        /// Merges global and state rows that have an issuer with adapter rows that have an issuer
        /// and _PageCandidate AwakeSingleton(19730), parses their issuers and sorts them. The list
        /// holds the same row objects, not copies, so changes made here reach the source lists.
        /// With moveinfo, global rows have both candidate values converted in place by GetHelper,
        /// and state rows get a new two-entry array of converted m_AdapterCandidate.
        /// </summary>
        public List<WatcherFieldWatcher> DisableHelper(bool moveinfo = false)
        {
            List<WatcherFieldWatcher> rs = new List<WatcherFieldWatcher>();
            foreach (WatcherFieldWatcher itm in m_HelperListener)
            {
                if (itm._IssuerCandidate.Length == 0)
                {
                    continue;
                }
                itm.DestroyProduct();
                if (moveinfo && itm.databaseCandidate.Length > 0 && itm.m_FieldCandidate.Length > 0)
                {
                    itm.m_StateCandidate[0] = GetHelper(itm, itm.m_StateCandidate[0]);
                    itm.m_StateCandidate[1] = GetHelper(itm, itm.m_StateCandidate[1]);
                }
                rs.Add(itm);
            }
            foreach (WatcherFieldWatcher itm in _StateListener)
            {
                if (itm._IssuerCandidate.Length == 0)
                {
                    continue;
                }
                itm.DestroyProduct();
                if (moveinfo && itm.databaseCandidate.Length > 0 && itm.m_FieldCandidate.Length > 0)
                {
                    itm.m_StateCandidate = new string[2];
                    itm.m_StateCandidate[0] = GetHelper(itm, itm.m_AdapterCandidate);
                    itm.m_StateCandidate[1] = itm.m_StateCandidate[0];
                }
                rs.Add(itm);
            }
            foreach (WatcherFieldWatcher itm in adapterListener)
            {
                if (itm._IssuerCandidate.Length == 0)
                {
                    continue;
                }
                if (!itm._PageCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730)))
                {
                    continue;
                }
                itm.DestroyProduct();
                // Adapter rows with databaseCandidate and m_FieldCandidate always receive a
                // two-entry array of their raw m_AdapterCandidate, whatever moveinfo is.
                if (itm.databaseCandidate.Length > 0 && itm.m_FieldCandidate.Length > 0)
                {
                    itm.m_StateCandidate = new string[2];
                    itm.m_StateCandidate[0] = itm.m_AdapterCandidate;
                    itm.m_StateCandidate[1] = itm.m_StateCandidate[0];
                }
                rs.Add(itm);
            }
            // List.Sort is not stable, so rows with equal number sequences may come out in any
            // order.
            rs.Sort((x, y) => x.NewProduct(y));
            return rs;
        }

        /// <summary>
        /// Converts ivk according to the row's m_FieldCandidate and returns it in
        /// PrototypeObserverService's serialized form. databaseCandidate is read as the integer n
        /// first, so a non-numeric size fails for every type. Lists split on commas when the text
        /// contains AwakeSingleton(5332), otherwise on spaces. Every failure, including an unknown
        /// type, is logged and rethrown with the observer, value, type and size.
        /// </summary>
        private static string GetHelper(WatcherFieldWatcher reference, string ivk)
        {
            try
            {
                int n = Convert.ToInt32(reference.databaseCandidate);
                List<string> list = new List<string>();
                // Each comma part, after one fixed substitution, must fit a signed byte, -128 to
                // 127; e.g. "200" throws OverflowException.
                if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81218)))
                {
                    string[] ss = ivk.Split(',');
                    for (int ne = 0; ne < ss.Length; ne++)
                    {
                        if (ss[ne].ToLower().Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81226))) ss[ne] = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81238);
                        list.Add(Convert.ToSByte(ss[ne]).ToString());
                    }
                    return PrototypeObserverService.NewSerializer(list);
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70516)))
                {
                    // At most n parts are converted, and extra ones are ignored; e.g. n 2 with
                    // three parts keeps two.
                    string[] ss = ivk.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332)) != -1 ? ivk.Split(',') : ivk.Split(' ');
                    for (int ne = 0; ne < ss.Length && ne < n; ne++)
                    {
                        // For one fixed observer and one fixed value, a part that does not start
                        // with AwakeSingleton(5078) is converted to its first UTF-8 byte instead.
                        if (reference.observerCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81250)) && !ss[ne].ToLower().StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078)) && ivk.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81270)))
                        {
                            byte o = System.Text.Encoding.UTF8.GetBytes(ss[ne])[0];
                            list.Add(o.ToString());
                        }
                        else list.Add(PrototypeObserverService.RegisterSerializer(ss[ne]).ToString());
                    }
                    return PrototypeObserverService.NewSerializer(list);
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81288)))
                {
                    string[] usersplit = ivk.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332)) != -1 ? ivk.Split(',') : ivk.Split(' ');
                    for (int ne = 0; ne < usersplit.Length; ne++)
                    {
                        // Each part goes through FindSerializer, and the list size is not limited
                        // by n.
                        list.Add(PrototypeObserverService.FindSerializer(usersplit[ne]).ToString());
                    }
                    return PrototypeObserverService.NewSerializer(list);
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81298)))
                {
                    string[] usersplit = ivk.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332)) != -1 ? ivk.Split(',') : ivk.Split(' ');
                    for (int ne = 0; ne < usersplit.Length; ne++)
                    {
                        list.Add(PrototypeObserverService.ComputeSerializer(usersplit[ne]).ToString());
                    }
                    return PrototypeObserverService.NewSerializer(list);
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70508)))
                {
                    // When the text contains AwakeSingleton(2094), only the part before the first
                    // space is converted.
                    if (!(ivk.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094)) == -1)) ivk = ivk.Split(' ')[0];
                    return PrototypeObserverService.ComputeSerializer(ivk).ToString();
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81308)))
                {
                    // The value passes unchanged if its UTF-8 form fits in n bytes. Non-ASCII
                    // characters take two or more bytes, so with n 4, "abcd" passes but "abcé" (5
                    // bytes) throws.
                    byte[] buff = Encoding.UTF8.GetBytes(ivk);
                    if (buff.Length > n) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81318));
                    return ivk;
                }
                else if (reference.m_FieldCandidate.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81374)))
                {
                    string[] usersplit = ivk.IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332)) != -1 ? ivk.Split(',') : ivk.Split(' ');
                    for (int ne = 0; ne < usersplit.Length; ne++)
                    {
                        // A part equal to AwakeSingleton(81226) becomes AwakeSingleton(81238), a
                        // part starting with AwakeSingleton(3580) is kept as written, and any
                        // other part is converted.
                        if (usersplit[ne].Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81226)))
                        {
                            list.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81238));
                        }
                        else if (usersplit[ne].StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3580)))
                        {
                            list.Add(usersplit[ne]);
                        }
                        else
                        {
                            list.Add(PrototypeObserverService.ComputeSerializer(usersplit[ne]).ToString());
                        }
                    }
                    return PrototypeObserverService.NewSerializer(list);

                }
                // Types not handled above end here, and the catch below wraps this exception like
                // any other.
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81384));
            }
            catch (Exception err)
            {
                HelperField.CalculateError().CompareError(err);
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81410) + reference.observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81464) + ivk + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81482) + reference.m_FieldCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81498) + reference.databaseCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15610) + err.Message);
            }
        }



        /// <summary>
        /// Table of the rows DisableHelper(false) returns, with one column per public field of
        /// WatcherFieldWatcher. It parses every issuer again and throws on a bad one.
        /// </summary>
        public DataTable IncludeHelper()
        {
            List<WatcherFieldWatcher> list = DisableHelper(false);
            return CloneHelper(list);
        }

        /// <summary>
        /// Builds columns from WatcherFieldWatcher's public fields found by reflection, then copies
        /// each row's values by field name. Columns take the default string type. Their order
        /// follows Type.GetMembers, which does not promise any order.
        /// </summary>
        private static DataTable CloneHelper(List<WatcherFieldWatcher> spec)
        {
            DataTable Table = new DataTable();
            MemberInfo[] members = typeof(WatcherFieldWatcher).GetMembers();
            List<MemberInfo> list = new List<MemberInfo>();
            foreach (MemberInfo item in members)
            {
                if (!(item.MemberType == MemberTypes.Field))
                {
                    continue;
                }
                if (!item.DeclaringType.IsNestedPublic)
                {
                    continue;
                }
                Table.Columns.Add(item.Name);
                list.Add(item);
            }
            foreach (WatcherFieldWatcher item in spec)
            {
                DataRow row = Table.NewRow();
                foreach (MemberInfo item2 in list)
                {
                    object val = typeof(WatcherFieldWatcher).GetField(item2.Name).GetValue(item);
                    row[item2.Name] = val;
                }
                Table.Rows.Add(row);
            }
            return Table;
        }

        /// <summary>
        /// Unlike IncludeHelper, these two take the whole adapter or state list, including rows
        /// without an issuer, and neither parse nor sort it.
        /// </summary>
        public DataTable ResolveHelper()
        {
            return CloneHelper(adapterListener);
        }

        public DataTable CollectHelper()
        {
            return CloneHelper(_StateListener);
        }

        /// <summary>
        /// Table of the global rows in sheet order: twenty fixed columns, then one per candidate
        /// name, filled from m_StateCandidate by position. DataTable rejects repeated column names,
        /// so a candidate name matching a fixed column or another candidate throws
        /// DuplicateNameException. A row whose array is shorter than the candidate list throws
        /// IndexOutOfRangeException.
        /// </summary>
        public DataTable RateHelper()
        {
            DataTable Table = new DataTable();
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78560));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47892));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81516));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49142));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48980));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81536));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(44664));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81564));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81592));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81606));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81636));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81648));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81662));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81684));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81696));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68256));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81738));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81748));
            Table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81758));

            foreach (string item2 in m_CandidateListener)
            {
                Table.Columns.Add(item2);
            }
            foreach (WatcherFieldWatcher item3 in m_HelperListener)
            {

                DataRow row = Table.NewRow();
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78560)] = item3._ProcHelper;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47892)] = item3._IssuerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81516)] = item3.m_ResolverCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49142)] = item3.m_VisitorCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(48980)] = item3.m_FieldCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81536)] = item3.m_AdvisorCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(44664)] = item3.observerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81564)] = item3.listenerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81592)] = item3.databaseCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81606)] = item3.errorCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81636)] = item3._SerializerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81648)] = item3.publisherCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(47920)] = item3._PageCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81662)] = item3.m_ThreadCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81684)] = item3.annotationCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81696)] = item3.roleCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(68256)] = item3.customerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81738)] = item3._ConsumerCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81748)] = item3.helperCandidate;
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81758)] = item3._CandidateCandidate;

                for (int i = 0; i < m_CandidateListener.Count; i++)
                {
                    string colname = m_CandidateListener[i];
                    row[colname] = item3.m_StateCandidate[i];
                }

                Table.Rows.Add(row);
            }
            return Table;
        }
        /// <summary>
        /// Collects the cells of one row from the marker AwakeSingleton(81772) onward, marker
        /// included, that start with AwakeSingleton(81796) or AwakeSingleton(81804). Cells before
        /// the marker are ignored, and a row without the marker gives an empty list.
        /// </summary>
        private List<string> ResetHelper(DataRow task)
        {
            List<string> list = new List<string>();
            bool TEXTODB = false;
            for (int i = 0; i < task.Table.Columns.Count; i++)
            {
                string val = task[i].ToString();
                if (val.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81772)))
                {
                    TEXTODB = true;
                }
                if (TEXTODB && (val.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81796)) || val.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(81804))))
                {
                    list.Add(val);
                }
            }
            return list;
        }
        /// <summary>
        /// Reads the global sheet: stores the table, takes the mode from row 0, column 6, and
        /// rebuilds the global rows and candidate names. Rows up to and including the first whose
        /// column 1 equals AwakeSingleton(78560) are header rows. Each header row reads the
        /// candidate names again, so the last one decides them, and each name is echoed to the
        /// console.
        /// </summary>
        private void MoveHelper(DataTable item)
        {

            m_ComparatorListener = item;
            m_HelperListener.Clear();
            m_CandidateListener.Clear();
            _ListenerListener = m_ComparatorListener.Rows[0][6].ToString().Trim();
            if (_ListenerListener.Length == 0) _ListenerListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
            bool TEXTODB = false;
            string lastname = "";
            foreach (DataRow row in item.Rows)
            {
                string linedt = row[1].ToString();
                if (!TEXTODB)
                {
                    if (linedt.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(78560))) TEXTODB = true;
                    m_CandidateListener = ResetHelper(row);
                    foreach (string cand in m_CandidateListener)
                    {
                        Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(35706) + cand);
                    }


                    continue;
                }
                else
                {
                    string observer = row[7].ToString().Trim();
                    if (linedt.Length > 0)
                    {
                        lastname = linedt;
                    }
                    WatcherFieldWatcher item2 = new WatcherFieldWatcher();
                    // A row with an observerCandidate takes the last non-blank column-1 value
                    // seen, so group 4 carries on through later rows left blank. A row without one
                    // keeps its own column-1 text, possibly blank.
                    item2._ProcHelper = (observer.Length > 0) ? lastname : linedt;
                    item2._IssuerCandidate = row[2].ToString().Trim();
                    item2.m_ResolverCandidate = row[3].ToString().Trim();
                    item2.m_VisitorCandidate = row[4].ToString().Trim();
                    item2.m_FieldCandidate = row[5].ToString().Trim();
                    item2.m_AdvisorCandidate = row[6].ToString().Trim();
                    item2.observerCandidate = observer;
                    item2.listenerCandidate = row[8].ToString().Trim();
                    item2.databaseCandidate = row[9].ToString().Trim();
                    item2.errorCandidate = row[10].ToString().Trim();
                    item2._SerializerCandidate = row[11].ToString().Trim();
                    item2.publisherCandidate = row[12].ToString().Trim();
                    item2._PageCandidate = row[13].ToString().Trim();
                    item2.m_ThreadCandidate = row[14].ToString().Trim();
                    item2.annotationCandidate = row[15].ToString().Trim();
                    item2.roleCandidate = row[16].ToString().Trim();
                    item2.customerCandidate = row[17].ToString().Trim();
                    item2._ConsumerCandidate = row[18].ToString().Trim();
                    item2.helperCandidate = row[19].ToString().Trim();
                    item2._CandidateCandidate = row[20].ToString().Trim();
                    item2.definitionHelper = "";
                    item2.m_StateCandidate = new string[m_CandidateListener.Count];
                    // Column 21 is skipped; candidate i is read from column 22 + i, e.g. two names
                    // read columns 22 and 23.
                    for (int j = 22, link_no = 0; link_no < item2.m_StateCandidate.Length; j++, link_no++)
                    {
                        item2.m_StateCandidate[link_no] = row[j].ToString().Trim();
                    }
                    m_HelperListener.Add(item2);
                    continue;
                }
            }
        }

        /// <summary>
        /// One row of any sheet, with raw cell texts in public fields; which fields are filled
        /// depends on the reader that built it. _IssuerCandidate is a dot-separated number sequence
        /// that DestroyProduct parses into _RulesCandidate. That sequence gives the row's keys, its
        /// tree parent and its sort order.
        /// </summary>
        public class WatcherFieldWatcher
        {
            public string definitionHelper;

            /// <summary>
            /// Group key used by ForgotHelper, InvokeConsumer and FillConsumer, and half of the
            /// ReflectProduct key.
            /// </summary>
            public string _ProcHelper;
            /// <summary>
            /// Dot-separated numbers such as "1.2.3". A blank issuer keeps the row out of
            /// DisableHelper's list.
            /// </summary>
            public string _IssuerCandidate;
            public string m_ResolverCandidate;
            public string m_VisitorCandidate;
            /// <summary>
            /// Parsed as a FormatterStyle by ManageHelper and ForgotHelper, and matched against
            /// fixed texts by GetHelper, CalcConsumer and LogoutConsumer.
            /// </summary>
            public string m_FieldCandidate;
            public string m_AdvisorCandidate;
            public string observerCandidate;
            public string listenerCandidate;
            /// <summary>
            /// Integer text used as a count or size by LogoutConsumer, CalcConsumer, GetHelper and
            /// ForgotHelper.
            /// </summary>
            public string databaseCandidate;
            public string errorCandidate;
            public string _SerializerCandidate;
            /// <summary>
            /// Semicolon-separated key=value entries, checked by PublishProduct.
            /// </summary>
            public string publisherCandidate;
            public string _PageCandidate;
            public string m_ThreadCandidate;
            public string annotationCandidate;
            public string roleCandidate;
            public string customerCandidate;
            public string _ConsumerCandidate;
            public string helperCandidate;
            public string _CandidateCandidate;
            /// <summary>
            /// One value per candidate column. MoveHelper sizes it to the candidate count,
            /// FindConsumer to two, and DisableHelper to two for state and adapter rows.
            /// </summary>
            public string[] m_StateCandidate;

            public string m_AdapterCandidate;
            public string _ParamsCandidate;
            public string m_DecoratorCandidate;
            public string iteratorCandidate;
            public string m_ProcessCandidate;
            public string infoCandidate;
            public string _ExceptionCandidate;
            /// <summary>
            /// Numbers parsed from _IssuerCandidate; null until DestroyProduct runs, and { 999 }
            /// for a blank issuer.
            /// </summary>
            public int[] _RulesCandidate;
            /// <summary>
            /// Child rows; SelectProduct reports when there are none.
            /// </summary>
            public List<WatcherFieldWatcher> _ObjectCandidate;

            /// <summary>
            /// _RulesCandidate starts null, so CallProduct and VisitProduct need DestroyProduct to
            /// run first.
            /// </summary>
            public WatcherFieldWatcher()
            {
                InvocationVisitorResolver.PopFilter();
                _RulesCandidate = null;
            }

            /// <summary>
            /// Copies the fields listed below into a new row. The arrays and the list are shared
            /// with the original, not copied. _ParamsCandidate, m_DecoratorCandidate and
            /// m_ProcessCandidate are not assigned, so they are null on the copy.
            /// </summary>
            public WatcherFieldWatcher ChangeProduct()
            {
                WatcherFieldWatcher _instance = new WatcherFieldWatcher();
                _instance.definitionHelper = definitionHelper;
                _instance._ProcHelper = _ProcHelper;
                _instance._IssuerCandidate = _IssuerCandidate;
                _instance.m_ResolverCandidate = m_ResolverCandidate;
                _instance.m_VisitorCandidate = m_VisitorCandidate;
                _instance.m_FieldCandidate = m_FieldCandidate;
                _instance.m_AdvisorCandidate = m_AdvisorCandidate;
                _instance.observerCandidate = observerCandidate;
                _instance.listenerCandidate = listenerCandidate;
                _instance.databaseCandidate = databaseCandidate;
                _instance.errorCandidate = errorCandidate;
                _instance._SerializerCandidate = _SerializerCandidate;
                _instance.publisherCandidate = publisherCandidate;
                _instance._PageCandidate = _PageCandidate;
                _instance.m_ThreadCandidate = m_ThreadCandidate;
                _instance.annotationCandidate = annotationCandidate;
                _instance.roleCandidate = roleCandidate;
                _instance.customerCandidate = customerCandidate;
                _instance._ConsumerCandidate = _ConsumerCandidate;
                _instance.helperCandidate = helperCandidate;
                _instance._CandidateCandidate = _CandidateCandidate;
                _instance.m_StateCandidate = m_StateCandidate;
                _instance.m_AdapterCandidate = m_AdapterCandidate;
                _instance.iteratorCandidate = iteratorCandidate;
                _instance.infoCandidate = infoCandidate;
                _instance._ExceptionCandidate = _ExceptionCandidate;
                _instance._RulesCandidate = _RulesCandidate;
                _instance._ObjectCandidate = _ObjectCandidate;
                return _instance;
            }

            /// <summary>
            /// True when _ObjectCandidate is null or empty.
            /// </summary>
            public bool SelectProduct()
            {
                if (_ObjectCandidate == null || _ObjectCandidate.Count == 0) return true;
                return false;
            }

            /// <summary>
            /// Checks code against publisherCandidate: entries split on ';', each entry splits on
            /// '=', and its second piece must equal code exactly. E.g. "A=1;B=2" accepts "2" and
            /// rejects "3". Entries without '=' are ignored, and a null or empty publisher text
            /// accepts any code.
            /// </summary>
            public bool PublishProduct(string code)
            {
                if (publisherCandidate == null || publisherCandidate.Length == 0) return true;
                string[] ss = publisherCandidate.Split(';');
                bool isOk = false;
                foreach (string item in ss)
                {
                    string[] ss1 = item.Split('=');
                    if (ss1.Length < 2) continue;
                    if (ss1[1].Equals(code))
                    {
                        isOk = true;
                        break;
                    }
                }
                return isOk;
            }

            /// <summary>
            /// Identity key: observerCandidate, separator and _ProcHelper when both are non-blank;
            /// otherwise the issuer, or "" when that is null. InitConsumer adds the override text
            /// to this key for the roleListener lookup.
            /// </summary>
            public string ReflectProduct()
            {
                if (_ProcHelper != null && _ProcHelper.Length > 0 && observerCandidate != null && observerCandidate.Length > 0)
                {
                    return observerCandidate + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + _ProcHelper;
                }
                else return _IssuerCandidate == null ? "" : _IssuerCandidate;
            }

            /// <summary>
            /// Returns the issuer with its last number raised by one, keeping the text before the
            /// last dot. "1.2.9" gives "1.2", AwakeSingleton(210), then "10"; a result below 10
            /// gets AwakeSingleton(28658) in front. An issuer without a dot throws
            /// ArgumentOutOfRangeException, and a non-numeric last part throws FormatException.
            /// </summary>
            public string UpdateProduct()
            {
                int lastIndex = _IssuerCandidate.LastIndexOf('.');
                string line = _IssuerCandidate.Substring(0, lastIndex);
                int endIndex = Convert.ToInt32(_IssuerCandidate.Substring(lastIndex + 1));
                endIndex++;
                return line + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210) + (endIndex < 10 ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(28658) : "") + endIndex.ToString();
            }

            /// <summary>
            /// Parses the issuer into _RulesCandidate; a blank issuer gives { 999 }, which sorts
            /// after any sequence that starts below 999. Each part goes through Convert.ToInt32, so
            /// "1.02" gives { 1, 2 } like "1.2". An empty part, as in "1..2", or a non-numeric part
            /// throws FormatException.
            /// </summary>
            public void DestroyProduct()
            {
                if (_IssuerCandidate == null || _IssuerCandidate.Trim().Length == 0)
                {
                    _RulesCandidate = new int[1] { 999 };
                    return;
                }
                string[] wkrate = _IssuerCandidate.Split('.');
                _RulesCandidate = new int[wkrate.Length];
                for (int i = 0; i < wkrate.Length; i++)
                {
                    _RulesCandidate[i] = Convert.ToInt32(wkrate[i]);
                }
            }

            /// <summary>
            /// Key text of the full number sequence joined with AwakeSingleton(210). It needs
            /// DestroyProduct first, or _RulesCandidate is null.
            /// </summary>
            public string CallProduct()
            {
                StringBuilder lot = new StringBuilder();
                for (int i = 0; i < _RulesCandidate.Length; i++)
                {
                    if (lot.Length > 0) lot.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210));
                    lot.Append(_RulesCandidate[i]);
                }
                return lot.ToString();
            }

            /// <summary>
            /// Key of the sequence without its last itemY numbers, or "" when nothing would remain.
            /// For { 1, 2, 3 }: 1 gives the key of { 1, 2 }, 2 gives { 1 }, and 3 gives "".
            /// </summary>
            public string VisitProduct(int itemY = 1)
            {
                if (_RulesCandidate.Length <= itemY)
                    return "";
                StringBuilder lot = new StringBuilder();
                for (int i = 0; i < _RulesCandidate.Length - itemY; i++)
                {
                    if (lot.Length > 0) lot.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210));
                    lot.Append(_RulesCandidate[i]);
                }
                return lot.ToString();
            }

            /// <summary>
            /// Orders rows by their numbers, parsing either issuer first if needed. The first
            /// differing number decides, compared as numbers, so { 1, 10 } follows { 1, 9 }. When
            /// one sequence is a prefix of the other, the shorter comes first, e.g. { 1, 2 } before
            /// { 1, 2, 1 }.
            /// </summary>
            public int NewProduct(WatcherFieldWatcher asset)
            {
                if (_RulesCandidate == null) DestroyProduct();
                if (asset._RulesCandidate == null) asset.DestroyProduct();
                int len = _RulesCandidate.Length < asset._RulesCandidate.Length ? _RulesCandidate.Length : asset._RulesCandidate.Length;
                for (int i = 0; i < len; i++)
                {
                    int res = _RulesCandidate[i].CompareTo(asset._RulesCandidate[i]);
                    if (res != 0) return res;
                }
                return _RulesCandidate.Length - asset._RulesCandidate.Length;
            }

            /// <summary>
            /// Value text: m_AdapterCandidate when non-blank, else errorCandidate, else "".
            /// </summary>
            public string PostProduct()
            {
                if (m_AdapterCandidate != null && m_AdapterCandidate.Length > 0)
                    return m_AdapterCandidate;
                else if (errorCandidate != null && errorCandidate.Length > 0)
                    return errorCandidate;
                else return "";
            }

            /// <summary>
            /// Joins the first twenty-one text fields in declaration order, each followed by
            /// AwakeSingleton(5332); the arrays and the later fields are left out. CalcConsumer
            /// puts this text in its error message.
            /// </summary>
            public override string ToString()
            {
                StringBuilder text = new StringBuilder();
                text.Append(definitionHelper).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_ProcHelper).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_IssuerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(m_ResolverCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(m_VisitorCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(m_FieldCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(m_AdvisorCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(observerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(listenerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(databaseCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(errorCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_SerializerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(publisherCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_PageCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(m_ThreadCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(annotationCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(roleCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(customerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_ConsumerCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(helperCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                text.Append(_CandidateCandidate).Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));
                return text.ToString();
            }

            /// <summary>
            /// True when init equals one of eleven fixed texts, among them the advisor texts
            /// InitConsumer checks: AwakeSingleton(70496), AwakeSingleton(49342),
            /// AwakeSingleton(70746) and AwakeSingleton(70780).
            /// </summary>
            public static bool RunProduct(string init)
            {
                return init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199354))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70496))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199370))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(49342))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199382))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199392))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70746))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199404))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199432))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(199454))
                    || init.Equals(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(70780));
            }
        }
    }
}
