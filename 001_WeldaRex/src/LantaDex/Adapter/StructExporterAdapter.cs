/*
 * Compares two sets of per-task configuration images, a left set held in _ValueMessage and a right
 * set held in bridgeMessage, and turns the differences into report data. Either constructor loads
 * the left side and fills configurationStub with one text rendering per TaskPriority.
 * InstantiateConfiguration or RemoveConfiguration then supplies the right side and runs the
 * comparison. RemoveConfiguration clears every result list and diffs the CUST_DEFAULT, DSP_PARAM
 * and MP_DATA entries item by item. It then adds a summary row for each task in a fixed order and
 * handles AUDIO_DATA last when m_ServerStub is set. Summary rows go into _WrapperStub as
 * dictionaries sharing six keys, and item-level differences become InterceptorItemReader records
 * in separate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LantaDex.Instances;
using LantaDex.Visitors;
using LantaDex.Identifiers;
using LantaDex.Readers;
using LantaDex.Dictionaries;
using WeldaRex.Common;
using WeldaRex.Candidates;
using WeldaRex.Specifications;
using WeldaRex.Filter;
using WeldaRex.Listeners;
using TaskPriority = WeldaRex.Specifications.ServiceWrapperSpec.TaskPriority;

namespace LantaDex.Adapter
{
    /// <summary>
    /// An instance keeps its left side for its whole lifetime. Each RemoveConfiguration call
    /// replaces the right side and rebuilds all results, so the results of an earlier call are
    /// cleared.
    /// </summary>
    public class StructExporterAdapter
    {

        /// <summary>
        /// One difference record. accountIndexer holds the left-side value and statusIndexer the
        /// right-side value, and a builder leaves one of them empty when the item exists on only
        /// one side. No record is created for items that are equal on both sides.
        /// </summary>
        public class InterceptorItemReader
        {
            public string m_AnnotationIndexer;
            public string _ServiceIndexer;
            public string m_DefinitionIndexer;
            public string _InterpreterIndexer;
            public string accountIndexer;
            public string statusIndexer;

            public InterceptorItemReader() => ReaderProduct.FlushInitializer();
        }

        /// <summary>
        /// Collects exceptions caught while the second constructor renders single tasks, so one
        /// failing task leaves its text empty instead of stopping construction.
        /// </summary>
        private ContextMessage identifierMessage;
        /// <summary>
        /// Left side of the comparison, loaded only by the constructors.
        /// </summary>
        private ReponseMessage _ValueMessage;
        /// <summary>
        /// Right side of the comparison, replaced by each RemoveConfiguration call.
        /// </summary>
        private ReponseMessage bridgeMessage;
        public string m_ProcMessage;
        public string rulesStub;
        /// <summary>
        /// Summary rows, one dictionary per compared task or sub-section, in the order the
        /// comparison steps run.
        /// </summary>
        public List<Dictionary<string, string>> _WrapperStub;
        /// <summary>
        /// Item-level difference lists. workerStub is filled by PushInterceptor and
        /// ResolveInterceptor, _MessageStub by FindInterceptor, and m_StubStub by
        /// RestartInterceptor.
        /// </summary>
        public List<InterceptorItemReader> workerStub, _MessageStub , m_StubStub;
        /// <summary>
        /// ruleStub holds AUDIO_DATA differences, m_ParserStub those from CallInterceptor, and
        /// m_ItemStub those from ExcludeInterceptor.
        /// </summary>
        public List<InterceptorItemReader> ruleStub, m_ParserStub, m_ItemStub;
        /// <summary>
        /// _ConnectionStub is shared by InterruptInterceptor, CalculateInterceptor and
        /// WriteInterceptor. creatorStub is filled by PopInterceptor.
        /// </summary>
        public List<InterceptorItemReader> _ConnectionStub, creatorStub;
        /// <summary>
        /// When true, AUDIO_DATA is left out of the plain summary loop and is compared in detail by
        /// CountConfiguration instead.
        /// </summary>
        private bool m_ServerStub;
        /// <summary>
        /// Left-side text per task, used as the left column of the rows DefineInterceptor builds. A
        /// missing key is treated as empty text.
        /// </summary>
        private Dictionary<TaskPriority, string> configurationStub;

        /// <summary>
        /// Return the left and right messages the comparison works on; the right one changes
        /// whenever RemoveConfiguration is given a different selection.
        /// </summary>
        public ReponseMessage CheckConfiguration() => _ValueMessage;
        public ReponseMessage OrderConfiguration() => bridgeMessage;

        /// <summary>
        /// Builds the left side from raw images. Every byte array is fed to _ValueMessage, then
        /// each entry reported by QueryConfiguration(true) is rendered with NewTemplate into
        /// configurationStub. m_ServerStub stays true, so AUDIO_DATA is later compared in detail.
        /// </summary>
        public StructExporterAdapter(params byte[][] full_image_datas)
        {
            ReaderProduct.FlushInitializer();
            identifierMessage = ContextMessage.PostConnection();
            _ValueMessage = new ReponseMessage();
            bridgeMessage = new ReponseMessage();
            m_ProcMessage = "";
            rulesStub = "";
            _WrapperStub = new List<Dictionary<string, string>>();
            workerStub = new List<InterceptorItemReader>();
            _MessageStub = new List<InterceptorItemReader>();
            m_StubStub = new List<InterceptorItemReader>();
            ruleStub = new List<InterceptorItemReader>();
            m_ParserStub = new List<InterceptorItemReader>();
            m_ItemStub = new List<InterceptorItemReader>();
            _ConnectionStub = new List<InterceptorItemReader>();
            creatorStub = new List<InterceptorItemReader>();
            m_ServerStub = true;
            configurationStub = new Dictionary<TaskPriority, string>();
            m_ServerStub = true;

            foreach (byte[] _input in full_image_datas)
            {
                _ValueMessage.FlushConfiguration(_input);
            }
            // Assigning through the indexer means entries with the same descriptorIndexer
            // overwrite each other, and the last one listed wins.
            List<ReponseMessage.ProcessProccesorRole> empyt_st = _ValueMessage.QueryConfiguration(true);
            configurationStub.Clear();
            foreach (ReponseMessage.ProcessProccesorRole descriptor in empyt_st)
            {
                configurationStub[descriptor.descriptorIndexer] = descriptor.NewTemplate();
            }
        }
        /// <summary>
        /// Builds the left side from a spec. For each task that ivk lists, the item read through
        /// spec is either converted to bytes and loaded into _ValueMessage for later item-level
        /// comparison, or rendered directly to text in configurationStub. removethird sets
        /// m_ServerStub and also decides whether AUDIO_DATA is loaded as bytes.
        /// </summary>
        public StructExporterAdapter(PageIssuerVisitor spec , ReponseMessage ivk , bool removethird)
        {
            ReaderProduct.FlushInitializer();
            identifierMessage = ContextMessage.PostConnection();
            _ValueMessage = new ReponseMessage();
            bridgeMessage = new ReponseMessage();
            m_ProcMessage = "";
            rulesStub = "";
            _WrapperStub = new List<Dictionary<string, string>>();
            workerStub = new List<InterceptorItemReader>();
            _MessageStub = new List<InterceptorItemReader>();
            m_StubStub = new List<InterceptorItemReader>();
            ruleStub = new List<InterceptorItemReader>();
            m_ParserStub = new List<InterceptorItemReader>();
            m_ItemStub = new List<InterceptorItemReader>();
            _ConnectionStub = new List<InterceptorItemReader>();
            creatorStub = new List<InterceptorItemReader>();
            m_ServerStub = true;
            configurationStub = new Dictionary<TaskPriority, string>();
            m_ServerStub = removethird;

            ServiceWrapperSpec tuning_null= spec.AwakeMessage();
            // Without the ServiceWrapperSpec from spec no item can be read, so construction stops
            // here with an exception.
            if (tuning_null == null) throw new Exception(CallbackProduct.ConnectDatabase(3980));
            List<ReponseMessage.ProcessProccesorRole> selected_console = ivk.QueryConfiguration(true);
            configurationStub.Clear();
            foreach (ReponseMessage.ProcessProccesorRole descriptor in selected_console)
            {
                // Pre-set to empty, so a task keeps empty text when it has no item, when it is
                // loaded as bytes, or when its rendering throws.
                configurationStub[descriptor.descriptorIndexer] = "";
                ServiceWrapperSpec.WriterItemWriter _instance = tuning_null.PostItem(descriptor.descriptorIndexer);
                if (_instance == null) continue;
                else if (!(descriptor.descriptorIndexer != TaskPriority.CUST_DEFAULT && descriptor.descriptorIndexer != TaskPriority.DSP_PARAM
                    && !(descriptor.descriptorIndexer == TaskPriority.AUDIO_DATA && removethird)) || descriptor.descriptorIndexer == TaskPriority.MP_DATA)
                {
                    // This branch is taken for CUST_DEFAULT, DSP_PARAM, MP_DATA, and for
                    // AUDIO_DATA only when removethird is true. AUDIO_DATA with removethird false
                    // fails the test and falls through to the final else. These tasks are the ones
                    // compared item by item later, so their bytes go into _ValueMessage and not
                    // text into configurationStub.
                    List<byte> _postMessage = spec.SortMessage(_instance, 20000);
                    ListenerStubListener.CalculateServer(_postMessage, 4, 255);
                    _ValueMessage.FlushConfiguration(_postMessage.ToArray());
                }
                else if(descriptor.descriptorIndexer == default(TaskPriority) || descriptor.descriptorIndexer == TaskPriority.AP_Code || descriptor.descriptorIndexer == TaskPriority.AP_Parameter)
                {
                    // default(TaskPriority), AP_Code and AP_Parameter are rendered by collecting
                    // candidates through BaseWorkerFilter. The candidates are packed into a fresh
                    // ProcessProccesorRole and its NewTemplate text is used.
                    try
                    {
                        BaseWorkerFilter _normalizer = new BaseWorkerFilter(spec);
                        List<ValueCandidate> _optionsMessage = _normalizer.PopCode(_instance, 10000);
                        ReponseMessage.ProcessProccesorRole _parseConfiguration = new ReponseMessage.ProcessProccesorRole();
                        ReponseMessage.CompareConfiguration(_parseConfiguration, _optionsMessage);
                        configurationStub[descriptor.descriptorIndexer] = _parseConfiguration.NewTemplate();
                    }
                    catch (Exception ex) { identifierMessage.PatchConnection(ex); }
                }
                else if(descriptor.descriptorIndexer == TaskPriority.DSP_CODE || descriptor.descriptorIndexer == TaskPriority.DHA_CODE)
                {
                    // DSP_CODE and DHA_CODE take their text from the ValueCandidate that
                    // spec.ValidateMessage returns.
                    try
                    {
                        ValueCandidate _normalizer = spec.ValidateMessage(_instance, 10000);
                        configurationStub[descriptor.descriptorIndexer] = _normalizer.VisitParser();
                    }
                    catch (Exception ex) { identifierMessage.PatchConnection(ex); }
                }
                else
                {
                    // Every other task is rendered through the AnnotationWrapperSpec from
                    // spec.InitMessage.
                    try
                    {
                        AnnotationWrapperSpec send_select = spec.InitMessage(_instance, 10000);
                        configurationStub[descriptor.descriptorIndexer] = send_select.CreateParser();
                    }
                    catch (Exception ex) { identifierMessage.PatchConnection(ex); }
                }
            }
        }

        /// <summary>
        /// Feeds each image to bridgeMessage, then compares using that same object as the right
        /// side. isvar1 is passed on as the strictness flag of RemoveConfiguration.
        /// </summary>
        public void InstantiateConfiguration(bool isvar1 , params byte[][] full_image_datas)
        {
            foreach (byte[] _input in full_image_datas)
            {
                bridgeMessage.FlushConfiguration(_input);
            }
            this.RemoveConfiguration(isvar1 , bridgeMessage);
        }


        /// <summary>
        /// Runs one full comparison of the left side against selection. With wantident true, a
        /// one-sided CUST_DEFAULT, DSP_PARAM or MP_DATA entry throws, and DefineInterceptor keeps
        /// rows that have text on only one side. With false, both of these cases are skipped
        /// silently.
        /// </summary>
        public void RemoveConfiguration(bool wantident, ReponseMessage selection)
        {
            bridgeMessage = selection;
            // All result lists are cleared before any step runs, because the count columns of
            // later rows read list sizes and would otherwise include results of an earlier call.
            _WrapperStub.Clear(); workerStub.Clear();
            _MessageStub.Clear(); m_StubStub.Clear();
            m_ParserStub.Clear(); m_ItemStub.Clear();
            _ConnectionStub.Clear(); creatorStub.Clear(); ruleStub.Clear();

            // These three run first, so their rows head _WrapperStub in the order CUST_DEFAULT,
            // DSP_PARAM, MP_DATA, followed by rows for the fixed task list below.
            this.ConnectInterceptor(wantident);
            this.RevertConfiguration(wantident);
            this.SelectConfiguration( wantident);
            // The order of this list sets the order of the plain summary rows. CUST_DEFAULT,
            // DSP_PARAM and MP_DATA are not listed, so they get rows only from their dedicated
            // comparisons.
            TaskPriority[] _inputs = new TaskPriority[]
            {
                /*follow spec order*/
                TaskPriority.MCU_CODE , TaskPriority.DSP_CODE,TaskPriority.DHA_CODE,
                TaskPriority.AUDIO_DATA,
                TaskPriority.ANC_Parameter
                , TaskPriority.AP_Code, TaskPriority.AP_Parameter,
                TaskPriority.Customer0 , TaskPriority.Customer1,
                TaskPriority.HA_Parameter, TaskPriority.Customer3,
            };

            foreach (TaskPriority task in _inputs)
            {
                // When m_ServerStub is set, AUDIO_DATA gets a detailed row from CountConfiguration
                // at the end, so skipping it here keeps it to one row.
                if (m_ServerStub && task == TaskPriority.AUDIO_DATA) continue;
                this.DefineInterceptor(wantident, task);
            }
            if (m_ServerStub)
            {
                this.CountConfiguration(wantident);
            }
        }
        /// <summary>
        /// Compares the AUDIO_DATA entries of both sides. Each present side is wrapped in a
        /// BridgeCandidate. The fourth and fifth values are that side's InstantiateDatabase result,
        /// or -1 for an absent side, and RunSchema differences go into ruleStub only when both
        /// sides yield a BroadcasterCreator.
        /// </summary>
        private void CountConfiguration(bool validatekey)
        {

            ReponseMessage.ProcessProccesorRole _proceed = _ValueMessage.ChangeConfiguration(TaskPriority.AUDIO_DATA);
            ReponseMessage.ProcessProccesorRole _prepSelect = bridgeMessage.ChangeConfiguration(TaskPriority.AUDIO_DATA);

            if (_proceed == null && _prepSelect == null) return; /*all null*/
            // A one-sided entry stops the method only when the message holding the present side
            // returns true from ReadConfiguration. Otherwise a row is still written, with -1 for
            // the missing side.
            if (_ValueMessage.ReadConfiguration() && _prepSelect == null) return; //! 給了 左 沒給右 !*/
            if (bridgeMessage.ReadConfiguration() && _proceed == null) return;//! 給了 左 沒給右 !*/
            // A BridgeCandidate is built only for a side that has an entry, and the null checks
            // carry through to its creator and its count.
            BridgeCandidate _lhsCursor = (_proceed == null) ? null : new BridgeCandidate(_proceed.m_ModelIndexer);
            BridgeCandidate _rhsCursor = (_prepSelect == null) ? null : new BridgeCandidate(_prepSelect.m_ModelIndexer);
            BroadcasterCreator _proceedSpec = (_lhsCursor == null) ? null : _lhsCursor.LoginServer();
            BroadcasterCreator _prepSpec = (_rhsCursor == null) ? null : _rhsCursor.LoginServer();
            // For example, a left count of 12 with no right entry gives the values "12" and "-1",
            // and the sixth value is set to empty because no diff runs.
            int masterCursor = (_lhsCursor == null) ? -1 : _lhsCursor.InstantiateDatabase();
            int prcIvk = (_rhsCursor == null) ? -1 : _rhsCursor.InstantiateDatabase();
            Dictionary<string, string> ivkLede = new Dictionary<string, string>();
            // The first value is fixed text from CallbackProduct, not the task name that the other
            // rows use.
            ivkLede[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(2954);
            ivkLede[CallbackProduct.ConnectDatabase(47200)] = (_proceed == null) ? "" : _proceed.NewTemplate();
            ivkLede[CallbackProduct.ConnectDatabase(47234)] = (_prepSelect == null) ? "" : _prepSelect.NewTemplate();
            ivkLede[CallbackProduct.ConnectDatabase(47268)] = masterCursor.ToString();
            ivkLede[CallbackProduct.ConnectDatabase(47298)] = prcIvk.ToString();
            // The row is added before its sixth value is set. Because the dictionary is a
            // reference type, the entry in _WrapperStub still receives that value.
            _WrapperStub.Add(ivkLede);
            if (_proceedSpec != null && _prepSpec != null)
            {
                ruleStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
                // Only this method adds to ruleStub, and it was cleared in RemoveConfiguration, so
                // its size equals the number of differences just found.
                ivkLede[CallbackProduct.ConnectDatabase(47328)] = ruleStub.Count.ToString();
            }
            else
            {
                ivkLede[CallbackProduct.ConnectDatabase(47328)] = "";
            }
        }

        /// <summary>
        /// Compares the MP_DATA entries. ReaderWorkerFilter.ListAdapter parses each side into a
        /// list of dictionaries, and RestartInterceptor diffs them into m_StubStub. The row records
        /// each side's InvokeAdapter text, each side's entry count, and the number of differences.
        /// </summary>
        private void SelectConfiguration(bool firststop)
        {
            ReponseMessage.ProcessProccesorRole _proceed = _ValueMessage.ChangeConfiguration(TaskPriority.MP_DATA);
            ReponseMessage.ProcessProccesorRole _prepSelect = bridgeMessage.ChangeConfiguration(TaskPriority.MP_DATA);

            if (_proceed == null && _prepSelect == null) return; /*all null*/
            else if (_proceed != null && _prepSelect == null)//! 給了 左 沒給右 !*/
            {
                // In strict mode a one-sided entry is an error. Otherwise the method ends without
                // adding a row.
                if (firststop) throw new Exception(CallbackProduct.ConnectDatabase(47352));
            }
            else if (_proceed == null && _prepSelect != null)//! 沒給 左 但給右 !
            {
                if (firststop) throw new Exception(CallbackProduct.ConnectDatabase(47406));
            }
            else
            {
                ReaderWorkerFilter _proceedWorker = new ReaderWorkerFilter(_proceed.m_ModelIndexer);
                ReaderWorkerFilter _prepWorker = new ReaderWorkerFilter(_prepSelect.m_ModelIndexer);
                // Each list holds one dictionary per item, with the item's name and value under
                // the two CallbackProduct keys that RestartInterceptor reads.
                List<Dictionary<string, string>> _ivkStub = _proceedWorker.ListAdapter();
                List<Dictionary<string, string>> _masterStub = _prepWorker.ListAdapter();
                RestartInterceptor(_ivkStub, _masterStub);

                Dictionary<string, string> TpMgMpData = new Dictionary<string, string>();
                TpMgMpData[CallbackProduct.ConnectDatabase(47176)] = TaskPriority.MP_DATA.ToString();
                TpMgMpData[CallbackProduct.ConnectDatabase(47200)] = _proceedWorker.InvokeAdapter();
                TpMgMpData[CallbackProduct.ConnectDatabase(47234)] = _prepWorker.InvokeAdapter();
                TpMgMpData[CallbackProduct.ConnectDatabase(47268)] = _ivkStub.Count.ToString();
                TpMgMpData[CallbackProduct.ConnectDatabase(47298)] = _masterStub.Count.ToString();
                // Only RestartInterceptor fills m_StubStub, so this is the number of MP_DATA
                // differences.
                TpMgMpData[CallbackProduct.ConnectDatabase(47328)] = m_StubStub.Count.ToString();
                _WrapperStub.Add(TpMgMpData);

            }
        }

        /// <summary>
        /// Compares the DSP_PARAM entries, using HelperIssuerVisitor to read each side.
        /// LogoutSchema yields grouped items for FindInterceptor, RevertSchema gives the row text,
        /// and ConnectRegistry gives the per-side count. The sixth value is the size of
        /// _MessageStub, which only FindInterceptor fills.
        /// </summary>
        private void RevertConfiguration(bool removefirst)
        {
            ReponseMessage.ProcessProccesorRole _proceed = _ValueMessage.ChangeConfiguration(TaskPriority.DSP_PARAM);
            ReponseMessage.ProcessProccesorRole _prepSelect = bridgeMessage.ChangeConfiguration(TaskPriority.DSP_PARAM);

            if (_proceed == null && _prepSelect == null) return; /*all null*/
            else if (_proceed != null && _prepSelect == null)//! 給了 左 沒給右 !*/
            {
                if (removefirst) throw new Exception(CallbackProduct.ConnectDatabase(47460));
            }
            else if (_proceed == null && _prepSelect != null)//! 沒給 左 但給右 !
            {
                if (removefirst) throw new Exception(CallbackProduct.ConnectDatabase(47518));
            }
            else
            {
                HelperIssuerVisitor _proceedMessage = new HelperIssuerVisitor(_proceed.m_ModelIndexer);
                HelperIssuerVisitor _prepMessage = new HelperIssuerVisitor(_prepSelect.m_ModelIndexer);
                FindInterceptor(_proceedMessage.LogoutSchema(), _prepMessage.LogoutSchema());
                Dictionary<string, string> DspMgDspParam = new Dictionary<string, string>();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47176)] = TaskPriority.DSP_PARAM.ToString();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47200)] = _proceedMessage.RevertSchema();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47234)] = _prepMessage.RevertSchema();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47268)] = _proceedMessage.ConnectRegistry().ToString();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47298)] = _prepMessage.ConnectRegistry().ToString();
                DspMgDspParam[CallbackProduct.ConnectDatabase(47328)] = _MessageStub.Count.ToString();
                _WrapperStub.Add(DspMgDspParam);
            }
        }

        /// <summary>
        /// Compares the CUST_DEFAULT entries. Each side is loaded into a CreatorItemReader, and
        /// PushInterceptor diffs the keyed entries and raw blocks into workerStub. A main row is
        /// then written, and six sub-section comparisons each add a row of their own.
        /// </summary>
        private void ConnectInterceptor( bool novalue)
        {
            ReponseMessage.ProcessProccesorRole _proceed = _ValueMessage.ChangeConfiguration(TaskPriority.CUST_DEFAULT);
            ReponseMessage.ProcessProccesorRole _prepSelect = bridgeMessage.ChangeConfiguration(TaskPriority.CUST_DEFAULT);
            if (_proceed == null && _prepSelect == null) return; /*all null*/
            else if (_proceed != null && _prepSelect == null)//! 給了 左 沒給右 !*/
            {
                if (novalue) throw new Exception(CallbackProduct.ConnectDatabase(47576));
            }
            else if (_proceed == null && _prepSelect != null)//! 沒給 左 但給右 !
            {
                if (novalue) throw new Exception(CallbackProduct.ConnectDatabase(47624));
            }
            else
            {
                CreatorItemReader _proceedName = new CreatorItemReader();
                _proceedName.CheckDatabase(_proceed.m_ModelIndexer);
                // paramsCreator has to be set before the sub-section comparisons below, because
                // each of them passes it to its registry call.
                _proceedName.paramsCreator = MethodWorkerFilter.IncludeInterceptor(_proceedName);
                CreatorItemReader _prepName = new CreatorItemReader();
                _prepName.CheckDatabase(_prepSelect.m_ModelIndexer);
                _prepName.paramsCreator = MethodWorkerFilter.IncludeInterceptor(_prepName);
                PushInterceptor(_proceedName, _prepName);
                Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
                MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = TaskPriority.CUST_DEFAULT.ToString();
                MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = _proceedName.CallSchema();
                MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = _prepName.CallSchema();
                MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = _proceedName.ExcludeSchema().ToString();
                MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = _prepName.ExcludeSchema().ToString();
                // Read after PushInterceptor has run. workerStub is filled only by PushInterceptor
                // and ResolveInterceptor, so this is the number of differing items.
                MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = workerStub.Count.ToString();
                _WrapperStub.Add(MpRegMpReg);


                // Order matters for _ConnectionStub. InterruptInterceptor, CalculateInterceptor
                // and WriteInterceptor all add to it and each writes its running total, so a later
                // row's count includes the differences of earlier rows.
                CallInterceptor(_proceedName,_prepName);
                ExcludeInterceptor(_proceedName, _prepName);
                InterruptInterceptor(_proceedName, _prepName);
                CalculateInterceptor(_proceedName, _prepName);
                WriteInterceptor(_proceedName, _prepName);
                PopInterceptor(_proceedName, _prepName);
            }
        }


        /// <summary>
        /// Three-way diff of two item lists, with task as the left side and selection as the right.
        /// Each item's name is read with the first CallbackProduct key and its value with the
        /// second. Left-only items are reported with an empty right value, changed items with both
        /// values, and right-only items with an empty left value. Example: left {a:1, b:2} and
        /// right {b:3, c:4} give a(1,""), b(2,3) and c("",4).
        /// </summary>
        private void RestartInterceptor(List<Dictionary<string, string>> task ,
            List<Dictionary<string, string>> selection)
        {
            Dictionary<string, string> selectionMap = new Dictionary<string, string>();
            foreach (Dictionary<string, string> dic in selection)
            {
                // Each dictionary must contain both keys, otherwise the lookup throws
                // KeyNotFoundException. A name repeated on the right keeps its last value.
                string annotat = dic[CallbackProduct.ConnectDatabase(47672)];
                string eeprom = dic[CallbackProduct.ConnectDatabase(47682)];
                selectionMap[annotat] = eeprom;
            }
            List<string> taskUtil = new List<string>();
            foreach (Dictionary<string, string> dic in task)
            {
                string annotat = dic[CallbackProduct.ConnectDatabase(47672)];
                string eeprom = dic[CallbackProduct.ConnectDatabase(47682)];
                if (!selectionMap.ContainsKey(annotat))
                {
                    this.PrepareInterceptor(annotat, eeprom, "");
                }
                else
                {
                    // Recorded so the final loop does not report this name a second time as
                    // right-only.
                    taskUtil.Add(annotat);
                    string dataType2 = selectionMap[annotat];
                    if (eeprom.Equals(dataType2)) continue;//same don't print
                    else this.PrepareInterceptor(annotat, eeprom, dataType2);
                }
            }
            foreach (Dictionary<string, string> dic in selection)
            {
                string annotat = dic[CallbackProduct.ConnectDatabase(47672)];
                if (taskUtil.Contains(annotat)) continue;
                string eeprom = dic[CallbackProduct.ConnectDatabase(47682)];
                this.PrepareInterceptor(annotat, "", eeprom);
            }
        }

        /// <summary>
        /// Adds a plain summary row for one task: left text from configurationStub, right text from
        /// bridgeMessage's NewTemplate, and empty count columns. No row is added when both texts
        /// are empty. When isspec is false, a row is also dropped if either side is empty, so only
        /// tasks present on both sides appear.
        /// </summary>
        private void DefineInterceptor(bool isspec, TaskPriority pred)
        {
            ReponseMessage.ProcessProccesorRole _dataConfig = bridgeMessage.ChangeConfiguration((pred));
            // A task that has text only on the right still gets a row in strict mode, with empty
            // left text.
            string _dataProxy = configurationStub.ContainsKey(pred) ? configurationStub[pred] : "";
            string selectStub = (_dataConfig != null) ? _dataConfig.NewTemplate() : "";
            if(_dataProxy.Length == 0 && selectStub.Length == 0)
            {
                //select and proxy both empty please return , don't include this addr
                return;
            }
            if (!isspec)
            {
                    if (_dataProxy.Length == 0) return;
                    if (selectStub.Length == 0) return;
            }
            Dictionary<string, string> premierListener2 = new Dictionary<string, string>();
            premierListener2[CallbackProduct.ConnectDatabase(47176)] = pred.ToString();
            premierListener2[CallbackProduct.ConnectDatabase(47200)] = _dataProxy;
            premierListener2[CallbackProduct.ConnectDatabase(47234)] = selectStub;
            premierListener2[CallbackProduct.ConnectDatabase(47268)] = "";
            premierListener2[CallbackProduct.ConnectDatabase(47298)] = "";
            premierListener2[CallbackProduct.ConnectDatabase(47328)] = "";
            _WrapperStub.Add(premierListener2);
        }
        /// <summary>
        /// Builds an m_StubStub record from an MP_DATA item name. The name is split on commas: the
        /// first part becomes m_AnnotationIndexer and the second m_DefinitionIndexer, so "A,B"
        /// yields A and B. Extra parts are ignored, and a name without a comma throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void PrepareInterceptor(string key, string cfg, string state)
        {
            string[] avoider = key.Split(new char[] { ',' });
            InterceptorItemReader generator = new InterceptorItemReader();
            generator.m_AnnotationIndexer = avoider[0];
            generator.m_DefinitionIndexer = avoider[1];
            generator._ServiceIndexer = CallbackProduct.ConnectDatabase(47696);
            generator._InterpreterIndexer = "";
            generator.accountIndexer = cfg;
            generator.statusIndexer = state;
            m_StubStub.Add(generator);
        }
        /// <summary>
        /// Builds a DSP_PARAM difference record for _MessageStub, with no annotation part, only the
        /// item identifier and the two values.
        /// </summary>
        private void RunInterceptor(string ident, string reg, string util)
        {
            InterceptorItemReader generator = new InterceptorItemReader();
            generator.m_AnnotationIndexer = "";
            generator.m_DefinitionIndexer = ident;
            generator._ServiceIndexer = CallbackProduct.ConnectDatabase(47704);
            generator._InterpreterIndexer = "";
            generator.accountIndexer = reg;
            generator.statusIndexer = util;
            _MessageStub.Add(generator);
        }
        /// <summary>
        /// Builds a CUST_DEFAULT difference record for workerStub. The six arguments map in order
        /// to annotation, definition, service, interpreter, left value and right value.
        /// </summary>
        private void DestroyInterceptor(string spec, string token, string
            dic, string token2, string reference3, string task4)
        {
            InterceptorItemReader generator = new InterceptorItemReader();
            generator.m_AnnotationIndexer = spec;
            generator.m_DefinitionIndexer = token;
            generator._ServiceIndexer = dic;
            generator._InterpreterIndexer = token2;
            generator.accountIndexer = reference3;
            generator.statusIndexer = task4;
            workerStub.Add(generator);
        }


        /// <summary>
        /// Three-way diff of DSP_PARAM items, with res as the left side and pred as the right. The
        /// nested lists are flattened and items are matched by _AuthenticationCallback. Matched
        /// items count as equal when their exceptionCallback values compare equal with ==, while
        /// the reported values are FillTokenizer results turned into strings.
        /// </summary>
        private void FindInterceptor(List<List<StateCreatorInstance.ProducerWorkerFilter>> res, List<List<StateCreatorInstance.ProducerWorkerFilter>> pred)
        {
            Dictionary<string, StateCreatorInstance.ProducerWorkerFilter> picker = new Dictionary<string, StateCreatorInstance.ProducerWorkerFilter>();
            foreach (List<StateCreatorInstance.ProducerWorkerFilter> reg_ini in pred)
            {
                foreach (StateCreatorInstance.ProducerWorkerFilter reg in reg_ini)
                {
                    // An identifier repeated on the right keeps the last item seen.
                    picker[reg._AuthenticationCallback] = reg;
                }
            }
            List<string> _ignoreStub = new List<string>();
            foreach (List<StateCreatorInstance.ProducerWorkerFilter> reg_ini2 in res)
            {

                foreach (StateCreatorInstance.ProducerWorkerFilter reg in reg_ini2)
                {
                    if (!picker.ContainsKey(reg._AuthenticationCallback))
                    {
                        this.RunInterceptor(reg._AuthenticationCallback, ""+reg.FillTokenizer(),"");
                        continue;
                    }
                    // Remembered so the last loop skips it, which means a matched item is never
                    // reported as right-only.
                    _ignoreStub.Add(reg._AuthenticationCallback);
                    StateCreatorInstance.ProducerWorkerFilter store = picker[reg._AuthenticationCallback];
                    if (reg.exceptionCallback== store.exceptionCallback) continue;
                    this.RunInterceptor(reg._AuthenticationCallback, "" + reg.FillTokenizer(), ""+store.FillTokenizer());

                }
            }
            foreach (List<StateCreatorInstance.ProducerWorkerFilter> reg_ini2 in pred)
            {

                foreach (StateCreatorInstance.ProducerWorkerFilter reg in reg_ini2)
                {
                    if (_ignoreStub.Contains(reg._AuthenticationCallback)) continue;
                    this.RunInterceptor(reg._AuthenticationCallback, "", "" + reg.FillTokenizer());
                }
            }

        }

        /// <summary>
        /// Sub-section row for the refCreator part. Each count is the FindDecorator size, or 0 when
        /// a side lacks the part, and the sixth value starts as their absolute difference, so 5 and
        /// 3 give 2. No row is written when both counts are 0. When both sides have the part,
        /// PopDecorator results are diffed into creatorStub and the sixth value becomes that list's
        /// size.
        /// </summary>
        private void PopInterceptor(CreatorItemReader item, CreatorItemReader visitor)
        {
            int count1 = (item.refCreator != null) ? item.refCreator.FindDecorator().Count : 0;
            int count2 = (visitor.refCreator != null) ? visitor.refCreator.FindDecorator().Count : 0;
            if (count1 == 0 && count2 == 0) return;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47714);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            // With only one side present, the absolute difference stays as the final sixth value.
            if (item.refCreator == null || visitor.refCreator == null) return;
            BroadcasterCreator _proceedSpec = item.refCreator.PopDecorator();
            BroadcasterCreator _prepSpec = visitor.refCreator.PopDecorator();
            creatorStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = creatorStub.Count.ToString();
        }
        /// <summary>
        /// Same pattern for modelCreator, counting threadServer entries. Each text column holds a
        /// fixed CallbackProduct label when that side is present and is empty otherwise.
        /// Differences go into the shared _ConnectionStub.
        /// </summary>
        private void WriteInterceptor(CreatorItemReader param, CreatorItemReader col)
        {
            int count1 = (param.modelCreator != null) ? param.modelCreator.threadServer.Length : 0;
            int count2 = (col.modelCreator != null) ? col.modelCreator.threadServer.Length : 0;
            if (count1 == 0 && count2 == 0) return;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47746);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = (param.modelCreator != null)
                ? CallbackProduct.ConnectDatabase(47772) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = (col.modelCreator != null)
                ? CallbackProduct.ConnectDatabase(47772) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            if (param.modelCreator == null || col.modelCreator == null) return;
            BroadcasterCreator _proceedSpec = param.modelCreator.UpdateRegistry(param.paramsCreator);
            BroadcasterCreator _prepSpec = col.modelCreator.UpdateRegistry(col.paramsCreator);
            _ConnectionStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            // This is the running total of _ConnectionStub, which already includes the differences
            // that InterruptInterceptor and CalculateInterceptor added earlier in
            // ConnectInterceptor.
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = _ConnectionStub.Count.ToString();
        }
        /// <summary>
        /// Same pattern for _IteratorCreator, counting m_CallbackServer entries and using
        /// InvokeRegistry to build each side's comparable form.
        /// </summary>
        private void CalculateInterceptor(CreatorItemReader last, CreatorItemReader attr)
        {
            int count1 = (last._IteratorCreator != null) ? last._IteratorCreator.m_CallbackServer.Length : 0;
            int count2 = (attr._IteratorCreator != null) ? attr._IteratorCreator.m_CallbackServer.Length : 0;
            if (count1 == 0 && count2 == 0) return;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47746);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = (last._IteratorCreator != null)
                ? CallbackProduct.ConnectDatabase(47788) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = (attr._IteratorCreator != null)
                ? CallbackProduct.ConnectDatabase(47788) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            if (last._IteratorCreator == null || attr._IteratorCreator == null) return;
            BroadcasterCreator _proceedSpec = last._IteratorCreator.InvokeRegistry(last.paramsCreator);
            BroadcasterCreator _prepSpec = attr._IteratorCreator.InvokeRegistry(attr.paramsCreator);
            _ConnectionStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            // Running total of _ConnectionStub, which includes the differences
            // InterruptInterceptor added before this call.
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = _ConnectionStub.Count.ToString();
        }
        /// <summary>
        /// Same pattern for m_DescriptorCreator, whose queueCreator value is used directly as the
        /// count. It is the first of the three methods that write to _ConnectionStub, so its count
        /// covers only its own differences.
        /// </summary>
        private void InterruptInterceptor(CreatorItemReader ident, CreatorItemReader attr)
        {
            int count1 = (ident.m_DescriptorCreator != null)
                ? ident.m_DescriptorCreator.queueCreator : 0;
            int count2 = (attr.m_DescriptorCreator != null)
               ? attr.m_DescriptorCreator.queueCreator : 0;
            if (count1 == 0 && count2 == 0) return;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47746);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = (ident.m_DescriptorCreator != null)
                ? CallbackProduct.ConnectDatabase(47800) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = (attr.m_DescriptorCreator != null)
                ? CallbackProduct.ConnectDatabase(47800) : "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            if (ident.m_DescriptorCreator == null || attr.m_DescriptorCreator == null) return;
            BroadcasterCreator _proceedSpec = ident.m_DescriptorCreator.CalcRegistry(ident.paramsCreator);
            BroadcasterCreator _prepSpec = attr.m_DescriptorCreator.CalcRegistry(attr.paramsCreator);
            _ConnectionStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = _ConnectionStub.Count.ToString();
        }
        /// <summary>
        /// Sub-section row for mockCreator, with _ComparatorCreator as the count. There is no early
        /// return here, so this row is written even when both counts are 0. Differences from
        /// MoveRegistry go into m_ParserStub.
        /// </summary>
        private void CallInterceptor(CreatorItemReader last, CreatorItemReader token)
        {
            int count1 =(last.mockCreator != null)
                ? last.mockCreator._ComparatorCreator : 0;
            int count2 = (token.mockCreator != null)
               ? token.mockCreator._ComparatorCreator : 0;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47810);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            if (last.mockCreator == null || token.mockCreator == null) return;
            BroadcasterCreator _proceedSpec = last.mockCreator.MoveRegistry(last.paramsCreator);
            BroadcasterCreator _prepSpec = token.mockCreator.MoveRegistry(token.paramsCreator);
            m_ParserStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = m_ParserStub.Count.ToString();
        }
        /// <summary>
        /// Same as CallInterceptor but for _ProcessCreator, also without an early return, with its
        /// differences going into m_ItemStub.
        /// </summary>
        private void ExcludeInterceptor(CreatorItemReader init, CreatorItemReader connection)
        {
            int count1 = (init._ProcessCreator != null)
                ? init._ProcessCreator._ComparatorCreator : 0;
            int count2 = (connection._ProcessCreator != null)
               ? connection._ProcessCreator._ComparatorCreator : 0;
            Dictionary<string, string> MpRegMpReg = new Dictionary<string, string>();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47176)] = CallbackProduct.ConnectDatabase(47842);
            MpRegMpReg[CallbackProduct.ConnectDatabase(47200)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47234)] = "";
            MpRegMpReg[CallbackProduct.ConnectDatabase(47268)] = count1.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47298)] = count2.ToString();
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = Math.Abs(count1 - count2).ToString();
            _WrapperStub.Add(MpRegMpReg);
            if (init._ProcessCreator == null || connection._ProcessCreator == null) return;
            BroadcasterCreator _proceedSpec = init._ProcessCreator.MoveRegistry(init.paramsCreator);
            BroadcasterCreator _prepSpec = connection._ProcessCreator.MoveRegistry(connection.paramsCreator);
            m_ItemStub.AddRange(BroadcasterCreator.RunSchema(_proceedSpec, _prepSpec, true));
            MpRegMpReg[CallbackProduct.ConnectDatabase(47328)] = m_ItemStub.Count.ToString();
        }

        /// <summary>
        /// Diffs two loaded CUST_DEFAULT readers in two passes, and every record goes to
        /// workerStub. The first pass covers the keyed groups in m_ErrorCreator: a group on one
        /// side only has each of its items reported with the other value empty, and a group on both
        /// sides is diffed item by item in ResolveInterceptor. The second pass covers the raw
        /// blocks in m_ReaderCreator, reporting blocks found on one side only and pairs for which
        /// LogoutServer returns false.
        /// </summary>
        public void PushInterceptor(CreatorItemReader spec, CreatorItemReader token)
        {
            List<byte> listener = new List<byte>();
            foreach (KeyValuePair<byte, ConsumerConnectionDic> dataOne in spec.m_ErrorCreator)
            {
                ConsumerConnectionDic entity1 = dataOne.Value;
                ConsumerConnectionDic entity2;
                //not compare
                if (!token.m_ErrorCreator.ContainsKey(dataOne.Key))
                {
                    foreach (ConsumerConnectionDic.DefinitionFacadeStatus pair in entity1._RepositoryCreator)
                    {
                        DestroyInterceptor(dataOne.Key.ToString(), pair.m_RegRequest, dataOne.Value._ExceptionCreator,
                            pair.structRequest, pair.RevertProxy(), "");
                    }
                }
                else
                {
                    entity2 = token.m_ErrorCreator[dataOne.Key];
                    ResolveInterceptor(entity1, entity1._RepositoryCreator, entity2._RepositoryCreator);
                    // The second loop checks the right side's keys against these recorded values
                    // to skip groups already diffed.
                    listener.Add(entity2.m_FactoryCreator);
                }
            }

            foreach (KeyValuePair<byte, ConsumerConnectionDic> dataTwo in token.m_ErrorCreator)
            {
                if (listener.Contains(dataTwo.Key)) continue;
                ConsumerConnectionDic entity2 = dataTwo.Value;
                foreach (ConsumerConnectionDic.DefinitionFacadeStatus pair in entity2._RepositoryCreator)
                {
                    DestroyInterceptor(dataTwo.Key.ToString(), pair.m_RegRequest, dataTwo.Value._ExceptionCreator,
                            pair.structRequest, "", pair.RevertProxy());
                }
            }
            // listener is reused for the raw-block pass, so it is emptied first.
            listener.Clear();
            foreach (KeyValuePair<byte, byte[]> dataOne in spec.m_ReaderCreator)
            {
                string TabRelation = "";
                // Blocks with key 2 get the label that InterruptInterceptor, CalculateInterceptor
                // and WriteInterceptor use for their rows. Blocks with key 4 get the label of
                // CallInterceptor's row, and any other key gets an empty label.
                if (dataOne.Key == 2) TabRelation = CallbackProduct.ConnectDatabase(47746);
                else if (dataOne.Key == 4) TabRelation = CallbackProduct.ConnectDatabase(47810);
                //not compare
                if (!token.m_ReaderCreator.ContainsKey(dataOne.Key))
                {
                    DestroyInterceptor(dataOne.Key.ToString(), CallbackProduct.ConnectDatabase(47876), TabRelation, "",
                        ListenerStubListener.StopServer(dataOne.Value, 8, false), "");
                }
                else
                {
                    listener.Add(dataOne.Key);
                    byte[] obj0 = dataOne.Value;
                    byte[] obj1 = token.m_ReaderCreator[dataOne.Key];
                    // Equal blocks are not reported. A differing pair produces one record holding
                    // both renderings.
                    if (!ListenerStubListener.LogoutServer(obj0, obj1))
                    {
                        DestroyInterceptor(dataOne.Key.ToString(), CallbackProduct.ConnectDatabase(47876), TabRelation, "",
                        ListenerStubListener.StopServer(obj0, 8, false), ListenerStubListener.StopServer(obj1, 8, false));
                    }
                }
            }

            foreach (KeyValuePair<byte, byte[]> dataTwo in token.m_ReaderCreator)
            {
                if (listener.Contains(dataTwo.Key)) continue;
                string TabRelation = "";
                if (dataTwo.Key == 2) TabRelation = CallbackProduct.ConnectDatabase(47746);
                else if (dataTwo.Key == 4) TabRelation = CallbackProduct.ConnectDatabase(47810);
                DestroyInterceptor(dataTwo.Key.ToString(), CallbackProduct.ConnectDatabase(47876), TabRelation, "", "",
                    ListenerStubListener.StopServer(dataTwo.Value, 8, false));
            }
        }
        /// <summary>
        /// Item-level diff inside one keyed group. Items are matched by m_RegRequest and compared
        /// by their RevertProxy text. Left-only items get an empty right value, changed items both
        /// values, and right-only items an empty left value. Each record takes its first and third
        /// fields from the left group's m_FactoryCreator and _ExceptionCreator. For example, pol
        /// {x:"1"} and rule {x:"2", y:"3"} yield x("1","2") and y("","3").
        /// </summary>
        private void ResolveInterceptor(ConsumerConnectionDic item, List<ConsumerConnectionDic.DefinitionFacadeStatus> pol, List<ConsumerConnectionDic.DefinitionFacadeStatus> rule)
        {
            Dictionary<string, ConsumerConnectionDic.DefinitionFacadeStatus> alienMp = new Dictionary<string, ConsumerConnectionDic.DefinitionFacadeStatus>();
            foreach (ConsumerConnectionDic.DefinitionFacadeStatus dataOne in rule)
            {
                // An m_RegRequest repeated on the right keeps the last item.
                alienMp[dataOne.m_RegRequest] = dataOne;
            }
            List<string> bridgestub = new List<string>();
            foreach (ConsumerConnectionDic.DefinitionFacadeStatus dataOne in pol)
            {
                if(!alienMp.ContainsKey(dataOne.m_RegRequest))
                {
                    DestroyInterceptor(item.m_FactoryCreator.ToString(), dataOne.m_RegRequest,
                        item._ExceptionCreator, dataOne.structRequest, dataOne.RevertProxy(), "");
                }
                else
                {
                    ConsumerConnectionDic.DefinitionFacadeStatus alien = alienMp[dataOne.m_RegRequest];
                    bridgestub.Add(alien.m_RegRequest);
                    string _proceedReg = dataOne.RevertProxy();
                    string _prepReg = alien.RevertProxy();
                    if (dataOne.RevertProxy().Equals(alien.RevertProxy())) continue;
                    else this.DestroyInterceptor(item.m_FactoryCreator.ToString(), dataOne.m_RegRequest,
                        item._ExceptionCreator, dataOne.structRequest, dataOne.RevertProxy(), alien.RevertProxy());
                }
            }
            foreach (ConsumerConnectionDic.DefinitionFacadeStatus dataOne in rule)
            {
                // Items matched in the loop above are skipped, so they are not reported twice.
                if (bridgestub.Contains(dataOne.m_RegRequest)) continue;
                DestroyInterceptor(item.m_FactoryCreator.ToString(), dataOne.m_RegRequest,
                        item._ExceptionCreator, dataOne.structRequest,"" , dataOne.RevertProxy());
            }
        }
    }

}
