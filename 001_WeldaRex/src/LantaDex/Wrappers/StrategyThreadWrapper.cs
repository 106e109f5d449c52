/*
 * Keeps one shared connection and data-transfer session for a device that is driven through two
 * Interpreter objects: a primary one and an optional secondary one, used only when the session was
 * opened in dual mode. A parameter image in memory (m_StateCustomer) can be loaded from a file,
 * supplied by a caller or read from the device. It is then transformed by the ItemErrorAdapter map
 * and written back, and settings read from the device are copied into that map's role fields.
 * Settings changes are queued first: single values from WinForms controls, whole tables and raw
 * blocks. A later ConnectRef, PrintRef or CalcRef call sends the queue to each active interpreter.
 * For an SPP link whose side query reports GRS_L or GRS_R, each send is done once, followed by
 * DeleteAdvisor and SortAdvisor, and then done again. Callers must open a link first (UpdateRef,
 * DestroyRef, InsertRef, ReflectRef, ChangeRef or CollectRef), because ResetSystem gates most
 * checks and table sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LantaDex.Adapter;
using LantaDex.Composer;
using LantaDex.Readers;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Filters;
using WeldaRex.Maps;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace LantaDex.Wrappers
{
    public partial class StrategyThreadWrapper
    {
#region socket wrapper
        /// <summary>
        /// Names the parameter tables a caller can queue or send. ValidateRef maps each name to one
        /// of the numeric type codes below. Names it does not list, such as audio_peak_table, fall
        /// back to type code 0 and write-mode value 1.
        /// </summary>
        public enum RegistryKeyPermissionCheck
        {
            voice_spk,
            voice_mic,
            voice_mic2,
            audio,
            ht,
            voice_8k_spk,
            voice_8k_mic,
            voice_8k_mic2,
            audio_48k,
            audio_88k,
            audio_96k,
            sr1,
            sr2,
            audio_peak_table,
            spk_eq,
            audio_pre_44k,
            audio_pre_48k,
        };
        /// <summary>
        /// The single shared instance handed out by IncludeRef; the constructor is private, so all
        /// callers share this state. It is a static field initializer, so it is built before the
        /// static constructor body runs.
        /// </summary>
        private static StrategyThreadWrapper serializerCustomer = new StrategyThreadWrapper();
        /// <summary>
        /// Primary interpreter; every operation goes through it. CollectRef can replace it with a
        /// caller-supplied one.
        /// </summary>
        private Interpreter m_PublisherCustomer = new Interpreter();
        /// <summary>
        /// Secondary interpreter. Transfers and table sends reach it only while consumerCustomer is
        /// true.
        /// </summary>
        private Interpreter _PageCustomer = new Interpreter();

        /// <summary>
        /// Dual-mode flag: true after DestroyRef, or after ReflectRef with istoken set. While true,
        /// RemoveRef, CalcRef, RestartRef, ConnectRef, RegisterRef and PrintRef also act on
        /// _PageCustomer. UpdateRef, InsertRef and CollectRef clear it.
        /// </summary>
        public bool consumerCustomer = false;
        /// <summary>
        /// Queue of single-value writes built by SelectRef, StopRef, InitRef and AssetRef. FindRef
        /// sends it, and PrintRef clears it afterwards unless _MockRole is set.
        /// </summary>
        public List<DispatcherPageDeSerializer> m_DecoratorCustomer = new List<DispatcherPageDeSerializer>();
        /// <summary>
        /// Queue of table sends recorded by CountRef. ComputeRef reads each entry back through the
        /// same three string keys.
        /// </summary>
        public List<Dictionary<string, object>> _IteratorCustomer = new List<Dictionary<string, object>>();
        /// <summary>
        /// Queue of raw blocks, each a type byte plus data arrays, added by InvokeRef and LogoutRef
        /// and replayed by OrderRef from ConnectRef.
        /// </summary>
        public List<ResolverParams> _ProcessCustomer = new List<ResolverParams>();

        public byte infoCustomer = 7, _ExceptionCustomer = 7;
        /// <summary>
        /// Text stored through CreateSystem. SetupRef passes it to ProcConsumer.FindException to
        /// choose between its two command paths.
        /// </summary>
        private string specificationCustomer = "";
        /// <summary>
        /// Dot-separated text that CloneRef parses, and that RemoveRef passes to
        /// ProcConsumer.ConnectException to read byte 4. CallRef resets it to empty, which makes
        /// CloneRef return false until LoginSystem sets it again.
        /// </summary>
        private string m_FilterCustomer = "";
        private string getterCustomer = "";
        /// <summary>
        /// Map last given to ExcludeRef; StartRef reads device settings from it.
        /// </summary>
        private WatcherListenerMap _StrategyCustomer;
        /// <summary>
        /// Table type codes that ValidateRef passes to CountVisitor before a table's data. For
        /// example, ht sends 2, voice_mic2 sends 24, and both audio_pre names send 27.
        /// </summary>
        public static readonly byte rulesCustomer = 0,
        objectCustomer = 1,
        _ReaderCustomer = 2,
        _InstanceCustomer = 3,
        _ParserCustomer = 4,
        baseCustomer = 5,
        refCustomer = 6,
        m_SystemCustomer = 7,
        _StatusCustomer = 8,
        tagCustomer = 9,
        _ProductCustomer = 10,
        _RuleCustomer = 11,
        comparatorCustomer = 12,
        _SingletonCustomer = 13,
        broadcasterCustomer = 14,
        watcherCustomer = 15,
        m_WorkerCustomer = 16,
        m_ParameterCustomer = 17,
        _ComposerCustomer = 18,
        _PredicateCustomer = 19,
        _AccountCustomer = 20,
        propertyCustomer = 21,
        _PolicyCustomer = 22,
        _AttributeCustomer = 23,
        m_GlobalCustomer = 24,
        serverCustomer = 25,
        _MappingCustomer = 26,
        configCustomer = 27;

        /// <summary>
        /// Static field initializers run before this body, so the singleton's own constructor call
        /// to PopFilter happens first.
        /// </summary>
        static StrategyThreadWrapper()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Private, so the only instance is the static one returned by IncludeRef.
        /// </summary>
        private StrategyThreadWrapper()
        {
            InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Current parameter image as a byte list. QueryRef fills it from a file, ExcludeRef from a
        /// caller's array and PushRef from the device; MoveRef and RemoveRef replace it with the
        /// transformed copy. CallRef sets it to null unless _CallbackCustomer is true, and most
        /// image methods throw while it is null.
        /// </summary>
        internal List<byte> m_StateCustomer = null;
        /// <summary>
        /// Second block read from the device through pageVisitor. FlushRef caches it, ReadRef
        /// parses it, and ExcludeRef, InstantiateRef and CallRef set it to null so the next
        /// FlushRef reads it again.
        /// </summary>
        internal List<byte> _AdapterCustomer = null;
        /// <summary>
        /// When true, RemoveRef and ListRef first parse the image header and pass it to
        /// ProcConsumer before writing, and CallRef and PostRef keep the image and the map.
        /// </summary>
        public bool _ParamsCustomer = false;
        public bool _CallbackCustomer = false;

        /// <summary>
        /// Accessor for the shared instance; FindRef also uses it to query CancelSystem and
        /// PrepareSystem.
        /// </summary>
        public static StrategyThreadWrapper IncludeRef()
        {
            return serializerCustomer;
        }

        /// <summary>
        /// While connected, a true result from either ProcConsumer check on the primary
        /// interpreter's WriteField value wins. Otherwise, including when not connected, the result
        /// comes from ItemErrorAdapter's _AdvisorCustomer being 0. CancelSystem and PrepareSystem
        /// follow the same pattern with code 1 and code 2.
        /// </summary>
        public bool FillRef()
        {
            if (ResetSystem())
            {
                if (ProcConsumer.UpdateException(CloneSystem().WriteField()) || ProcConsumer.ReflectException(CloneSystem().WriteField()))
                {
                    return true;
                }
            }
            return ItemErrorAdapter.WriteMap()._AdvisorCustomer == 0;
        }
        /// <summary>
        /// FindRef reads this result to choose the 0x107 and 0x108 addresses for the wind settings.
        /// </summary>
        public bool CancelSystem()
        {
            if (ResetSystem())
            {
                if (ProcConsumer.SearchException(CloneSystem().WriteField()))
                {
                    return true;
                }
            }
            return ItemErrorAdapter.WriteMap()._AdvisorCustomer == 1;
        }
        /// <summary>
        /// FindRef checks this only when CancelSystem is false; it selects the 0xF3 and 0xF4
        /// addresses for the wind settings.
        /// </summary>
        public bool PrepareSystem()
        {
            if (ResetSystem())
            {
                if (ProcConsumer.ViewException(CloneSystem().WriteField()))
                {
                    return true;
                }
            }
            return ItemErrorAdapter.WriteMap()._AdvisorCustomer == 2;
        }
        public string WriteSystem()
        {
            return specificationCustomer;
        }
        public void CreateSystem(String info)
        {
            specificationCustomer = info;
        }
        /// <summary>
        /// True when the fifth field of m_FilterCustomer is at least 9; PopSystem below uses 8.
        /// Both share CloneRef's rules for the empty, malformed and not-connected cases.
        /// </summary>
        public bool VerifySystem()
        {
            return CloneRef(9);
        }
        public bool PopSystem()
        {
            return CloneRef(8);
        }
        /// <summary>
        /// Needs exactly six dot-separated fields. Example: "1.2.3.4.9.6" gives 9, so the result is
        /// true for a threshold of 9 or 8; "1.2.3.4.7.6" gives false for both. A fifth field that
        /// is not an integer gives false.
        /// </summary>
        private bool CloneRef(int def_X)
        {
            if (m_FilterCustomer.Length == 0)
                return false;
            string[] items = m_FilterCustomer.Split('.');
            // Any other field count, such as five or seven, returns false before the connection
            // state is looked at.
            if (items.Length != 6)
                return false;
            // Not connected returns true once the text has passed the format check. Connected, a
            // true result from either ProcConsumer check on WriteField skips the number
            // comparison.
            if (ResetSystem())
            {
                uint memory = CloneSystem().WriteField();
                if (ProcConsumer.SearchException(memory) || ProcConsumer.ViewException(memory))
                {
                    return true;
                }
                int param = 0;
                if (Int32.TryParse(items[4], out param))
                    return param >= def_X;
                else
                    return false;
            }
            else
                return true;
        }

        public string AwakeSystem()
        {
            return m_FilterCustomer;
        }
        public void LoginSystem(string var1)
        {
            m_FilterCustomer = var1;
        }

        public string MapSystem()
        {
            return getterCustomer;
        }
        public void ForgotSystem(String first)
        {
            getterCustomer = first;
        }

        /// <summary>
        /// Reports dual mode, meaning whether the secondary interpreter takes part in sends.
        /// </summary>
        public bool GetSystem()
        {
            return consumerCustomer;
        }
        public Interpreter CloneSystem()
        {
            return m_PublisherCustomer;
        }

        public Interpreter CollectSystem()
        {
            return _PageCustomer;
        }

        /// <summary>
        /// Link type of the current session; it picks the open, send and close paths. It starts as
        /// UART and is set by CollectRef, UpdateRef, DestroyRef, CheckRef, CalculateRef and
        /// InsertRef.
        /// </summary>
        private ValidationResult _HelperCustomer = ValidationResult.UART;
        /// <summary>
        /// Connected flag returned by ResetSystem. It is set by the open methods and ChangeRef, and
        /// cleared by SearchRef, PostRef and the start of ChangeRef. CountRef, CalcRef and
        /// RestartRef throw while it is false.
        /// </summary>
        private bool m_CandidateCustomer = false;
        public bool ResetSystem()
        {
            return m_CandidateCustomer;
        }

        public void ResolveRef(bool allowitem)
        {
            m_CandidateCustomer = allowitem;
        }
        public ValidationResult RemoveSystem()
        {
            return _HelperCustomer;
        }
        /// <summary>
        /// Adopts an interpreter that is already open: it becomes the primary, the link type is
        /// stored, and the session is marked connected in single mode. The secondary interpreter is
        /// left as it was.
        /// </summary>
        public void CollectRef(ValidationResult config, Interpreter vis)
        {
            _HelperCustomer = config;
            m_PublisherCustomer = vis;
            m_CandidateCustomer = true;
            consumerCustomer = false;
        }

        /// <summary>
        /// True when there is no image yet. Otherwise it runs the map transform and negates
        /// ResetPublisher's comparison of the stored image with the transformed copy. RemoveRef
        /// throws on a true ResetPublisher result unless _MockRole is set, so a true result here
        /// matches the case where that check passes.
        /// </summary>
        public bool RateRef()
        {
            if (m_StateCustomer == null)
            {
                return true;
            }
            List<byte> compressedTable = ItemErrorAdapter.WriteMap().replaceFlashData(m_StateCustomer);
            return !(PrototypeObserverService.ResetPublisher(m_StateCustomer, compressedTable));
        }

        /// <summary>
        /// Gives the transformed image as an array without storing it; it throws when no image is
        /// loaded.
        /// </summary>
        public byte[] ResetRef()
        {
            if (m_StateCustomer == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(32550));
            List<byte> compressedTable = ItemErrorAdapter.WriteMap().replaceFlashData(m_StateCustomer);
            return compressedTable.ToArray();

        }
        /// <summary>
        /// Writes the transformed image to the given path and then keeps it as the current image.
        /// </summary>
        public void MoveRef(string init)
        {
            if (m_StateCustomer == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185702));
            }
            List<byte> compressedTable = ItemErrorAdapter.WriteMap().replaceFlashData(m_StateCustomer);
            // Runs on the transformed copy before it is written, with the fixed arguments 4 and
            // 255, so the file holds the processed bytes and so does m_StateCustomer afterwards.
            PrototypeObserverService.CalcSerializer(compressedTable, (byte)4, (byte)255);
            System.IO.File.WriteAllBytes(init, compressedTable.ToArray());
            m_StateCustomer = compressedTable;
        }

        /// <summary>
        /// Sends the current image to the device. Steps in order: optional header check, transform,
        /// size check against the device capacity, then a write path chosen by link type and dual
        /// mode. On success the transformed image replaces the stored one.
        /// </summary>
        public void RemoveRef()
        {
            if (m_StateCustomer == null)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185702));
            }
            // With _CallbackCustomer set, the header parsed from the untransformed image is passed
            // to ProcConsumer together with the primary interpreter's WriteField value before
            // anything is written.
            if (_CallbackCustomer)
            {
                PolicySerializerReader probe = new PolicySerializerReader(m_StateCustomer.ToArray());
                uint _Field = this.m_PublisherCustomer.WriteField();
                ProcConsumer.CheckException(probe.m_PrinterSerializer, _Field);
                // For these two field values only, byte 4 of the ConnectException result for
                // m_FilterCustomer must equal the header's m_SetterSerializer. Both are printed,
                // and a mismatch throws with both numbers.
                if (_Field == ProcConsumer.m_MockPublisher || _Field == ProcConsumer._PrinterPublisher)
                {
                    byte typeinpage = ProcConsumer.ConnectException(m_FilterCustomer)[4];
                    byte typeIn = probe.m_SetterSerializer;
                    System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(185738)
                 + typeinpage.ToString());
                    System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(185766)
                 + typeIn.ToString());
                    if (typeinpage != typeIn)
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185794)
                            + typeinpage.ToString()
                            + AnnotationAdvisorRule.AwakeSingleton(185878)
                            + typeIn.ToString());
                }
                // Runs for every field value, after the comparison above when it applies.
                ProcConsumer.EnableException(_Field, probe.ForgotInfo());
            }
            // The transformed copy is what gets sent and stored. ResetPublisher compares it with
            // the stored image, and a true result stops the write unless _MockRole is set.
            List<byte> compressedTable = ItemErrorAdapter.WriteMap().replaceFlashData(m_StateCustomer);
            bool result = PrototypeObserverService.ResetPublisher(m_StateCustomer, compressedTable);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(185924)
                + result.ToString());
            if (result == true && !(ItemErrorAdapter._MockRole == true))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185938));
            }
            // The device descriptor must exist and report SetProduct true before its capacity is
            // read.
            AdvisorVisitor visitor = m_PublisherCustomer.RestartSingleton();
            if (visitor == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18706));
            if (!visitor.threadVisitor.SetProduct())
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185980));
            // Refuses an image larger than the device's _IndexerConsumer capacity. The message
            // gives the capacity in whole KB and the image size in KB to two decimals. Example:
            // capacity 524288 shows 512, and an image of 600000 bytes shows 585.94.
            if (compressedTable.Count > visitor.threadVisitor._IndexerConsumer)
            {
                string strWarn = AnnotationAdvisorRule.AwakeSingleton(186028) + AdvisorVisitor.CompositionEventState.DSP_PARAM.ToString() + AnnotationAdvisorRule.AwakeSingleton(186046);
                strWarn += System.Environment.NewLine + AnnotationAdvisorRule.AwakeSingleton(186108) + (visitor.threadVisitor._IndexerConsumer / 1024).ToString() + AnnotationAdvisorRule.AwakeSingleton(186152);
                strWarn += System.Environment.NewLine + AnnotationAdvisorRule.AwakeSingleton(186162) + Math.Round((double)compressedTable.Count / 1024.0, 2).ToString() + AnnotationAdvisorRule.AwakeSingleton(186152);
                throw new Exception(strWarn);
            }
            // Queries the link side with a 3000 ms timeout. On SPP, GRS_L or GRS_R selects
            // InitField, which is given the table twice; other answers use StopField with true.
            XPathAxis configH = m_PublisherCustomer.ResetField(3000);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                    + configH.ToString());
            DateTime timeThrough = DateTime.Now;
            if (_HelperCustomer == ValidationResult.SPP)
            {
                if (configH == XPathAxis.GRS_L
                    || configH == XPathAxis.GRS_R)
                {
                    m_PublisherCustomer.InitField(compressedTable, compressedTable);
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186226) + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
                }
                else
                {
                    m_PublisherCustomer.StopField(compressedTable, true);
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186314) + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
                }
                // Stored here for the SPP branch; the final assignment below stores it again for
                // every path.
                m_StateCustomer = compressedTable;
            }
            else
            {
                // In dual mode both interpreters get the table with StopField false, and a single
                // CustomizeAdvisor(1, 20000) call goes to one of them.
                if (consumerCustomer)
                {
                    m_PublisherCustomer.StopField(compressedTable, false);
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186386) + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
                    // Adds a 200 ms pause between the primary write and the secondary state query,
                    // on BLE112 links only.
                    if (_HelperCustomer == ValidationResult.BLE112)
                    {
                        Thread.Sleep(200);
                    }
                    // The secondary's MoveField answer is read before the secondary write.
                    // GRS_L_Primary or GRS_R_Primary sends CustomizeAdvisor to the secondary; any
                    // other answer sends it to the primary.
                    MSGFLT aimState = _PageCustomer.MoveField(3000);
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186456) + aimState.ToString());
                    _PageCustomer.StopField(compressedTable, false);
                    if (aimState == MSGFLT.GRS_L_Primary
                        || aimState == MSGFLT.GRS_R_Primary)
                    {
                        _PageCustomer.CustomizeAdvisor(1, 20000);
                    }
                    else
                    {
                        m_PublisherCustomer.CustomizeAdvisor(1, 20000);
                    }
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186470) + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
                }
                else
                {
                    // Single mode writes through the primary with StopField true.
                    m_PublisherCustomer.StopField(compressedTable, true);
                    m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186540) + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
                }
            }
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186602)
            + DateTime.Now.Subtract(timeThrough).TotalSeconds.ToString());
            m_StateCustomer = compressedTable;
        }
        /// <summary>
        /// Loads an image from a container file. The file must parse into at least one entry and
        /// contain a DSP_PARAM section; only that section's bytes become m_StateCustomer, and they
        /// are then loaded into the ItemErrorAdapter map through ViewMap.
        /// </summary>
        public void QueryRef(string var1)
        {
            byte[] mapp = System.IO.File.ReadAllBytes(var1);
            RepositoryField modecol = new RepositoryField(mapp, false);
            if (modecol._RegField.Count == 0)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(714));
            RepositoryField.DatabaseHelper aimResponse=
                modecol.MovePage(AdvisorVisitor.CompositionEventState.DSP_PARAM);
            if (aimResponse == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(186660));
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186688)                + mapp.Length.ToString());
            // A fresh list replaces any earlier image, so older bytes are not carried over.
            m_StateCustomer = new List<byte>();
            m_StateCustomer.AddRange(aimResponse._PublisherHelper);
            ItemErrorAdapter.WriteMap().ViewMap(m_StateCustomer);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186734)
                + aimResponse._PublisherHelper.Length.ToString());
        }

        /// <summary>
        /// Sets the image from a caller's bytes instead of reading the device. It clears the cached
        /// page block and pulls the role settings from the supplied map right away through
        /// StartRef.
        /// </summary>
        public void ExcludeRef(WatcherListenerMap ident, byte[] caller)
        {
            _StrategyCustomer = ident;
            m_StateCustomer = new List<byte>();
            m_StateCustomer.AddRange(caller);
            ItemErrorAdapter.WriteMap().ViewMap(m_StateCustomer);
            _AdapterCustomer = null;
            StartRef(_StrategyCustomer);
        }

        /// <summary>
        /// Header step shared with RemoveRef: with _CallbackCustomer set, passes the parsed header
        /// and the primary's field value to ProcConsumer. It has no byte-4 comparison and nothing
        /// happens when the flag is false. It reads m_StateCustomer, so the image must be present
        /// when the flag is set.
        /// </summary>
        public void ListRef()
        {
            if (_CallbackCustomer)
            {
                PolicySerializerReader probe = new PolicySerializerReader(m_StateCustomer.ToArray());
                uint _Field = this.m_PublisherCustomer.WriteField();
                ProcConsumer.CheckException(probe.m_PrinterSerializer, _Field);
                ProcConsumer.EnableException(_Field, probe.ForgotInfo());
            }
        }

        /// <summary>
        /// Reads the whole parameter state back from the device. After the header step, the
        /// threadVisitor region becomes the image and is loaded into the map. The pageVisitor
        /// region becomes _AdapterCustomer and is parsed into role settings by ReadRef. Each read
        /// has a 600000 ms timeout, and the time each one takes is logged.
        /// </summary>
        public void PushRef()
        {
            ListRef();
            
            customerCustomer = m_PublisherCustomer.ListField();
            if (customerCustomer == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
            System.DateTime myDate = System.DateTime.Now;
            // Replaces the image. ListRef above read the previous image, so the header check uses
            // the old bytes.
            m_StateCustomer =
            m_PublisherCustomer.FlushField(customerCustomer.threadVisitor, 600000);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186780)
                + System.DateTime.Now.Subtract(myDate).TotalSeconds.ToString());
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186780)
                + System.DateTime.Now.Subtract(myDate).TotalSeconds.ToString());
            ItemErrorAdapter.WriteMap().ViewMap(m_StateCustomer);
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186838));
            myDate = System.DateTime.Now;
            // Stores the page block without going through FlushRef's cache check, so the block is
            // read again even if one was already cached.
            _AdapterCustomer =
            m_PublisherCustomer.FlushField(customerCustomer.pageVisitor, 600000);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186868)
                + System.DateTime.Now.Subtract(myDate).TotalSeconds.ToString());
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(186916));
            // Errors while parsing the block are passed to the interpreter's PublishAdvisor and
            // are not rethrown.
            ReadRef();
        }

        /// <summary>
        /// Sets one configuration entry in the device's page block, on SPP links only; other link
        /// types throw. After the first write, a GRS_L or GRS_R side answer leads to
        /// DeleteAdvisor(true) and SortAdvisor(5000), each of which must succeed, and then the same
        /// write is repeated.
        /// </summary>
        public void InstantiateRef(bool forceconfig)
        {
            if(_HelperCustomer != ValidationResult.SPP)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(186944));
            _AdapterCustomer = null;
            TestRef(forceconfig);
            XPathAxis configH = m_PublisherCustomer.ResetField(3000);
            System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                    + configH.ToString());
            // Any other side answer ends here after a single write.
            if (configH != XPathAxis.GRS_L
                && configH != XPathAxis.GRS_R)
                return;
            if (!m_PublisherCustomer.DeleteAdvisor(true))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
            if (!m_PublisherCustomer.SortAdvisor(5000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
            TestRef(forceconfig);
            return;
        }
        /// <summary>
        /// Reads the page block, parses it into a fresh map, sets the m_ParameterState of one entry
        /// under key 12 to one of two strings depending on isconfig, rebuilds the bytes with
        /// WriteBroadcaster and writes them back with StopField true. The cached _AdapterCustomer
        /// is not updated.
        /// </summary>
        public void TestRef(bool isconfig)
        {
            AdvisorVisitor visitor = m_PublisherCustomer.ListField();
            if (visitor == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
            List<byte> resultLoaded = m_PublisherCustomer.FlushField(visitor.pageVisitor, 600000);
            WatcherListenerMap test = new WatcherListenerMap();
            test.InvokeProcess(resultLoaded);
            (test.m_TagSerializer[(byte)12])
                .ConnectProcess(AnnotationAdvisorRule.AwakeSingleton(157020)).m_ParameterState = isconfig? 
                            AnnotationAdvisorRule.AwakeSingleton(19016) : AnnotationAdvisorRule.AwakeSingleton(28658);
            List<byte> cmdbyte = test.WriteBroadcaster();
            m_PublisherCustomer.StopField(cmdbyte,true);
        }
        /// <summary>
        /// Returns the cached page block when there is one; otherwise reads it through pageVisitor
        /// (600000 ms timeout) and caches it until ExcludeRef, InstantiateRef or CallRef clears it.
        /// </summary>
        public List<byte> FlushRef()
        {
            if (_AdapterCustomer != null)
                return _AdapterCustomer;
            customerCustomer = m_PublisherCustomer.ListField();
            if (customerCustomer == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
            _AdapterCustomer =
            m_PublisherCustomer.FlushField(customerCustomer.pageVisitor, 600000);
            return _AdapterCustomer;

        }
        /// <summary>
        /// Any exception, including one from StartRef, is handed to the primary interpreter's
        /// PublishAdvisor and not rethrown. A null block returns without changes.
        /// </summary>
        private void ReadRef()
        {
            try
            {
                if (_AdapterCustomer == null)
                    return;
                WatcherListenerMap propertyRes = new WatcherListenerMap();
                propertyRes.InvokeProcess(_AdapterCustomer);
                StartRef(propertyRes);
            }
            catch (System.Exception ex)
            {
                m_PublisherCustomer.PublishAdvisor(ex);
            }
        }

        /// <summary>
        /// Copies device settings from a parsed map into the shared ItemErrorAdapter role fields.
        /// The first four lookups are required, so a failure there propagates and leaves
        /// m_ClassRole unchanged. The next four are optional: each field is given its default first
        /// (false, 0, 1, false), and a failed lookup is ignored, so the default stays.
        /// </summary>
        private void StartRef(WatcherListenerMap info)
        {
            ItemErrorAdapter aimMap  = ItemErrorAdapter.WriteMap();
            // Boolean roles are true only when the entry's PushRule text equals one fixed string;
            // any other text gives false.
            aimMap.m_IndexerRole 
            = info.InsertProcess(23, AnnotationAdvisorRule.AwakeSingleton(187010)).PushRule().Equals(AnnotationAdvisorRule.AwakeSingleton(19016));
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187030)
                + aimMap.m_IndexerRole.ToString());
            aimMap.algoRole
            = info.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(179960)).MoveRule();
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187052)
                + aimMap.algoRole.ToString());
            aimMap.requestRole
            = info.InsertProcess(13, AnnotationAdvisorRule.AwakeSingleton(187092)).MoveRule();
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187112)
                + aimMap.requestRole.ToString());
            aimMap._BridgeRole
            = info.InsertProcess(13, AnnotationAdvisorRule.AwakeSingleton(187134)).MoveRule();
            m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187152)
                + aimMap._BridgeRole.ToString());
            // The default is set before the try so a missing entry does not leave a value from an
            // earlier session.
            aimMap._TaskRole = false;
            try
            {
                aimMap._TaskRole = info.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(179926)).PushRule().Equals(AnnotationAdvisorRule.AwakeSingleton(19016));
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187172)
                    + aimMap._TaskRole.ToString());
            }
            catch (Exception)
            {
            }
            aimMap.definitionRole = 0;
            try
            {
                aimMap.definitionRole = info.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(179998)).MoveRule();
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187208)
                    + aimMap.definitionRole.ToString());
            }catch(Exception)
            {
            }
            aimMap._ProcRole = 1;
            try
            {
                aimMap._ProcRole = info.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(180030)).MoveRule();
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187242)
                    + aimMap._ProcRole.ToString());
            }
            catch (Exception)
            {
            }
            aimMap._IssuerCustomer = false;
            try
            {
                aimMap._IssuerCustomer = info.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(180064)).PushRule().Equals(AnnotationAdvisorRule.AwakeSingleton(19016));
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187278)
                    + aimMap._IssuerCustomer.ToString());
            }
            catch (Exception)
            {
            }
            // Set last, so it only becomes true when all four required lookups succeeded.
            aimMap.m_ClassRole = true;
        }
        /// <summary>
        /// Connection helper used on BLE112 links: CalculateRef opens it, ReflectRef connects
        /// through it, and SearchRef and ViewRef close it.
        /// </summary>
        private StateObserver m_ThreadCustomer = new StateObserver();
        public StateObserver EnableRef()
        {
            return m_ThreadCustomer;
        }

        /// <summary>
        /// Connection helper used on BLE267 links, built with the fixed argument 921600. CheckRef,
        /// ReflectRef, SearchRef and ViewRef use it.
        /// </summary>
        private WeldaRex.Mappers.RepositoryAdvisorMapper annotationCustomer = new WeldaRex.Mappers.RepositoryAdvisorMapper(921600);
        public WeldaRex.Mappers.RepositoryAdvisorMapper InterruptRef()
        {
            return annotationCustomer;
        }

        /// <summary>
        /// Prepares a BLE267 session: clears the session text and caches, passes ident to the
        /// mapper, and records the link type. The session is not marked connected until ReflectRef.
        /// </summary>
        public void CheckRef(string ident)
        {
            CallRef();
            annotationCustomer.MapAnnotation(ident);
            _HelperCustomer = ValidationResult.BLE267;
        }
        /// <summary>
        /// BLE112 counterpart of CheckRef; the asset string goes to the StateObserver.
        /// </summary>
        public void CalculateRef(string asset)
        {
            CallRef();
            m_ThreadCustomer.IncludeRole(asset);
            _HelperCustomer = ValidationResult.BLE112;
        }

        private ListDatabaseComp _RoleCustomer = new ListDatabaseComp();
        private AdvisorVisitor customerCustomer = null;
        /// <summary>
        /// Opens an HID link on the primary interpreter in single mode. Device kind FT260 is
        /// refused with an error, and AWTXh gets StartParams(true) before the interpreter is
        /// attached. SetupField(240, 1000) gets one retry with a log entry before the method
        /// throws. Unlike UpdateRef, it does not mark the session connected.
        /// </summary>
        public void InsertRef(string spec)
        {
            CallRef();
            _RoleCustomer.connect(spec);
            _HelperCustomer = ValidationResult.HID;
            consumerCustomer = false;
            if (_RoleCustomer.QueryParams() == ListDatabaseComp.JobPriorityClass.FT260)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187320)
                    + _RoleCustomer.QueryParams().ToString());
            }
            if (_RoleCustomer.QueryParams() == ListDatabaseComp.JobPriorityClass.AWTXh)
            {
                _RoleCustomer.StartParams(true);
            }
            m_PublisherCustomer.ListAdvisor(_RoleCustomer);
            if (!m_PublisherCustomer.SetupField(240, 1000).configurationField)
            {
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(934));
                if (!m_PublisherCustomer.SetupField(240, 1000).configurationField)
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
            }
        }
        /// <summary>
        /// Full close for the BLE and HID links: disables the map, runs SearchRef to disconnect the
        /// handles, and then closes the transport helper for the current link type.
        /// </summary>
        public void ViewRef()
        {
            ItemErrorAdapter.WriteMap().DisableMap();
            SearchRef();
            if (_HelperCustomer == ValidationResult.BLE267)
                annotationCustomer.ForgotAnnotation();
            else if (_HelperCustomer == ValidationResult.BLE112)
                m_ThreadCustomer.CloneRole();
            else if (_HelperCustomer == ValidationResult.HID)
                if (_RoleCustomer.GetDecorator())
                    _RoleCustomer.CallParams();
        }
        /// <summary>
        /// Marks the session disconnected first, so ResetSystem is false even if a later step
        /// fails. Errors are logged through HelperField and not rethrown.
        /// </summary>
        public void SearchRef()
        {
            m_CandidateCustomer = false;
            try
            {
                if (_HelperCustomer == ValidationResult.BLE267)
                {
                    annotationCustomer.disconnect(m_PublisherCustomer.CollectAdvisor());
                    annotationCustomer.disconnect(_PageCustomer.CollectAdvisor());
                }
                else if (_HelperCustomer == ValidationResult.BLE112)
                {
                    m_ThreadCustomer.disconnect(m_PublisherCustomer.ResolveAdvisor());
                    m_ThreadCustomer.disconnect(_PageCustomer.ResolveAdvisor());
                    // Disconnects every remaining BLE112 index from 0 to 7, skipping the two
                    // handled above. Example: if the interpreters report 1 and 4, the loop
                    // disconnects 0, 2, 3, 5, 6 and 7.
                    for (byte i = 0; i < 8; ++i)
                    {
                        if (i == m_PublisherCustomer.ResolveAdvisor())
                            continue;
                        if (i == _PageCustomer.ResolveAdvisor())
                            continue;
                        m_ThreadCustomer.disconnect(i);
                    }

                }
                else if (_HelperCustomer == ValidationResult.HID)
                {
                    if (_RoleCustomer.GetDecorator())
                    {
                        m_PublisherCustomer.MoveVisitor(false,1000);
                    }
                }
            }
            catch (Exception isViewErr)
            {
                HelperField.CalculateError().CompareError(isViewErr);
            }
        }
        /// <summary>
        /// Sends MoveVisitor(false) and a disconnect to target 255, each with a 1000 ms timeout.
        /// Errors are logged and not rethrown, and the connected flag is not changed.
        /// </summary>
        public void CompareRef()
        {
            try
            {
                m_PublisherCustomer.MoveVisitor(false, 1000);
                m_PublisherCustomer.send_TX_DG_DISCONNECT_EX(255, 1000);
            }
            catch (Exception isViewErr)
            {
                HelperField.CalculateError().CompareError(isViewErr);
            }
        }
        /// <summary>
        /// Sends init from device Dev00 to DevFF and waits for the link to come back. It polls
        /// CloneVisitor every 2 s while under 10 s have passed, which gives about five checks.
        /// After a success it waits 1 s and checks again, and that second answer decides the
        /// result.
        /// </summary>
        public void ChangeRef(byte[] init)
        {
            m_PublisherCustomer.PrepareField();
            byte src = (byte)(ndsp232.dsp232_device.Dev00);
            byte dst = (byte)(ndsp232.dsp232_device.DevFF);
            m_CandidateCustomer = false;
            m_PublisherCustomer.CollectVisitor(src, dst, init, 3000);
            DateTime time = DateTime.Now;
            bool ret = false;
            while (DateTime.Now.Subtract(time).TotalSeconds < 10) 
            {
                Thread.Sleep(2000);
                ret = m_PublisherCustomer.CloneVisitor();
                if (ret)
                {
                    // The repeat check can turn a success into a failure, which then throws below.
                    Thread.Sleep(1000);
                    ret = m_PublisherCustomer.CloneVisitor();
                    break;
                }
                
            }
            HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(187356) + ret.ToString());
            // On success, the link is set up again (MoveVisitor true, SetupField 240 with 2680)
            // and marked connected. A failed SetupField throws before the flag is set.
            if (ret)
            {
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(187384));
                m_PublisherCustomer.MoveVisitor(true, 3000);
                if (!m_PublisherCustomer.SetupField(240, 2680).configurationField)
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
                m_PublisherCustomer.DeleteAdvisor(true);
                m_CandidateCustomer = true;
            }
            else
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(45204));
            }
        }

        public bool PublishRef()
        {
            return m_ThreadCustomer.LoginRole();
        }

        /// <summary>
        /// Attaches one interpreter to a BLE connection: istoken selects the secondary, otherwise
        /// the primary. BLE112 connects through the StateObserver and points the interpreter at the
        /// returned index; BLE267 connects through the mapper and passes it the returned bytes. Any
        /// other link type throws.
        /// </summary>
        public void ReflectRef(byte[] v, bool istoken, byte proccounter)
        {
            Interpreter worker = istoken ? _PageCustomer : m_PublisherCustomer;
            if (_HelperCustomer == ValidationResult.BLE112)
            {
                byte idx = m_ThreadCustomer.connect(v, proccounter);
                worker.ExcludeAdvisor(m_ThreadCustomer);
                worker.ResetAdvisor(idx);
            }
            else if (_HelperCustomer == ValidationResult.BLE267)
            {
                try
                {
                    // A BLE267 failure is reported through the primary's PublishAdvisor and
                    // rethrown with the original message appended.
                    byte[] bArray = annotationCustomer.connect(v);
                    worker.RemoveAdvisor(annotationCustomer, null);
                    worker.RateAdvisor(bArray);
                }
                catch (System.Exception ex)
                {
                    m_PublisherCustomer.PublishAdvisor(ex);
                    throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(45164) + ex.Message);
                }
            }
            else
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187432) + _HelperCustomer.ToString());
            }
            // Attaching the secondary switches dual mode on; a later call for the primary switches
            // it off again.
            consumerCustomer = istoken;
            m_CandidateCustomer = true;
        }


        /// <summary>
        /// Opens the primary interpreter on the named port: SPP uses ViewAdvisor, every other link
        /// type uses SearchAdvisor with the fixed 409600 argument. A failure throws with the port
        /// name. On success the session is single mode and connected.
        /// </summary>
        public void UpdateRef(ValidationResult value, string vis, int consumer_high)
        {
            CallRef();
            m_PublisherCustomer.MoveAdvisor();
            if (value == ValidationResult.SPP)
            {
                if (!m_PublisherCustomer.ViewAdvisor(vis, consumer_high, true))
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187484) + vis);
                }
            }
            else
            {
                if (!m_PublisherCustomer.SearchAdvisor(vis, consumer_high, false, true, false, 409600))
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187484) + vis);
                }
            }
            _HelperCustomer = value;
            consumerCustomer = false;
            m_CandidateCustomer = true;
        }

        /// <summary>
        /// Opens both interpreters with the same settings and the two names ivk and template, then
        /// switches dual mode on. If the second open fails, the primary stays open but the session
        /// is not marked connected.
        /// </summary>
        public void DestroyRef(ValidationResult res, string ivk, string template, int row_res2)
        {
            CallRef();
            m_PublisherCustomer.MoveAdvisor();
            if (!m_PublisherCustomer.SearchAdvisor(ivk, row_res2, false, true, false, 409600))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187484) + ivk);
            }
            _PageCustomer.MoveAdvisor();
            if (!_PageCustomer.SearchAdvisor(template, row_res2, false, true, false, 409600))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187484) + template);
            }
            _HelperCustomer = res;
            consumerCustomer = true;
            m_CandidateCustomer = true;
        }

        /// <summary>
        /// Resets session data before a new link is opened. The image survives only when
        /// _CallbackCustomer is set; the page block and all three strings are cleared, which makes
        /// CloneRef return false.
        /// </summary>
        private void CallRef()
        {
            if (!_CallbackCustomer)
            {
                m_StateCustomer = null;
            }
            _AdapterCustomer = null;
            specificationCustomer = "";
            m_FilterCustomer = "";
            getterCustomer = "";
        }
        public void VisitRef()
        {
        }

        /// <summary>
        /// Close dispatcher by link type: value 0 or SPP goes to PostRef, and the BLE and HID kinds
        /// go to ViewRef. Other values do nothing.
        /// </summary>
        public void NewRef()
        {
            if ((int)_HelperCustomer == 0 
                || _HelperCustomer == ValidationResult.SPP)
            {
                PostRef();
            }
            else if (_HelperCustomer == ValidationResult.BLE
                || _HelperCustomer == ValidationResult.BLE112
                || _HelperCustomer == ValidationResult.BLE267
                || _HelperCustomer == ValidationResult.HID)
            {
                ViewRef();
            }
        }
        /// <summary>
        /// Serial-style close: stops both interpreters and marks the session disconnected. The map
        /// is disabled unless _CallbackCustomer is set.
        /// </summary>
        public void PostRef()
        {
            if (!_CallbackCustomer)
                ItemErrorAdapter.WriteMap().DisableMap();
            m_CandidateCustomer = false;
            m_PublisherCustomer.StopAdvisor(false);
            _PageCustomer.StopAdvisor(false);
        }

        /// <summary>
        /// Empties all three pending send queues without sending anything.
        /// </summary>
        public void RunRef()
        {
            m_DecoratorCustomer.Clear();
            _IteratorCustomer.Clear();
            _ProcessCustomer.Clear();
        }
        /// <summary>
        /// Queues one setting by enum name, using the value stored in the map's configurationRole.
        /// An unknown name makes Enum.Parse throw, and a name with no resolver entry throws. A name
        /// the map has no value for is printed and returns 0 without queueing. Otherwise the queued
        /// value is returned.
        /// </summary>
        public uint SelectRef(string ident)
        {
            ItemErrorAdapter.CheckinOptions item = (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), ident);
            if (!AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer.ContainsKey(item))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187544) + ident);
            }
            AdvisorResolverConsumer.ProxyVisitorResolver resolver = AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer[item];

            uint r = resolver._RegistryAdapter;
            if (!ItemErrorAdapter.WriteMap().configurationRole.ContainsKey(ident))
            {
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(187592) + ident);
                return 0;
            }
            uint _data = ItemErrorAdapter.WriteMap().configurationRole[ident];
            m_DecoratorCustomer.Add(new DispatcherPageDeSerializer(r, _data, ident.ToString()));
            return _data;
        }
        /// <summary>
        /// Queues one setting from a WinForms control. Disabled or hidden controls are skipped
        /// unless isproc is true. The name must parse and have a resolver entry before AssetRef
        /// reads the control.
        /// </summary>
        public void StopRef(Control value, string cfg, bool isproc = false)
        {
            if (!isproc)
            {
                if (!value.Enabled) return;
                if (!value.Visible) return;
            }
            ItemErrorAdapter.CheckinOptions item = (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), cfg);
            if (!AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer.ContainsKey(item))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187544) + cfg);
            }
            AssetRef(value, item);
        }

        public uint ConcatRef(ItemErrorAdapter.CheckinOptions item)
        {
            AdvisorResolverConsumer.ProxyVisitorResolver resolver = AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer[item];
            return resolver._RegistryAdapter;
        }

        public void InitRef(ItemErrorAdapter.CheckinOptions def, uint ID_second)
        {
            AdvisorResolverConsumer.ProxyVisitorResolver resolver = AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer[def];
            m_DecoratorCustomer.Add(new DispatcherPageDeSerializer(resolver._RegistryAdapter, ID_second, def.ToString()));
        }
        /// <summary>
        /// Turns the control's current value into the 32-bit value for the resolver's address and
        /// queues it. Controls other than ComboBox, CheckBox and NumericUpDown are printed and not
        /// queued.
        /// </summary>
        public void AssetRef(Control value, ItemErrorAdapter.CheckinOptions visitor)
        {
            AdvisorResolverConsumer.ProxyVisitorResolver resolver = AdvisorResolverConsumer.CustomizeRef()._ErrorCustomer[visitor];
            uint r = resolver._RegistryAdapter;
            if(value is ComboBox)
            {
                ComboBox c = (ComboBox)value;
                if (c == null) return;
                // The selection's text is converted to uint, so a missing selection throws with
                // the setting name.
                if (c.SelectedValue == null) throw new Exception(visitor.ToString()+ AnnotationAdvisorRule.AwakeSingleton(187640));
                uint _data = Convert.ToUInt32(c.SelectedValue.ToString());
                System.Console.WriteLine(visitor.ToString() + AnnotationAdvisorRule.AwakeSingleton(4034) 
                    + r.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) 
                    + _data.ToString());
                m_DecoratorCustomer.Add(new DispatcherPageDeSerializer(r, _data, visitor.ToString()));
            }
            else if (value is CheckBox)
            {
                CheckBox c = (CheckBox)value;
                System.Console.WriteLine(visitor.ToString() + AnnotationAdvisorRule.AwakeSingleton(4034) 
                    + r.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332)
                    + c.Checked.ToString());
                uint _data = Convert.ToUInt32(c.Checked);
                // These two settings are sent inverted: checked sends 0 and unchecked sends 1.
                if (visitor == ItemErrorAdapter.CheckinOptions.DMHpfDis
                    || visitor == ItemErrorAdapter.CheckinOptions.SpkNRHpfDis)
                {
                    _data = c.Checked? (uint)0:(uint)1;
                }
                // Unchecked sends 0. Checked sends 3, 1 or 2 according to the map's m_TemplateRole
                // (WIND64K, WIND7K, WIND32K), and 0 when the role is none of these.
                if (visitor == ItemErrorAdapter.CheckinOptions.WindNRHpfDis)
                {
                    _data = 0;
                    if (c.Checked)
                    {
                        if (ItemErrorAdapter.WriteMap().m_TemplateRole == ItemErrorAdapter.AuthorParseNodeFlags.WIND64K)
                            _data = 3;
                        else if (ItemErrorAdapter.WriteMap().m_TemplateRole == ItemErrorAdapter.AuthorParseNodeFlags.WIND7K)
                            _data = 1;
                        else if (ItemErrorAdapter.WriteMap().m_TemplateRole == ItemErrorAdapter.AuthorParseNodeFlags.WIND32K)
                            _data = 2;
                    }
                }
                m_DecoratorCustomer.Add(new DispatcherPageDeSerializer(r, _data, visitor.ToString()));
            }
            else if (value is NumericUpDown)
            {
                NumericUpDown c = (NumericUpDown)value;
                System.Console.WriteLine(visitor.ToString() + AnnotationAdvisorRule.AwakeSingleton(4034) 
                    + r.ToString() + AnnotationAdvisorRule.AwakeSingleton(5332)
                    + c.Value.ToString());
                uint _data;
                // Sent as a magnitude. Example: -30 becomes 30.
                if (visitor == ItemErrorAdapter.CheckinOptions.H_DrcThd)
                {
                    _data = (uint)Math.Abs(Convert.ToInt32(c.Value));
                }
                else if (visitor == ItemErrorAdapter.CheckinOptions.H_DrcInvRatio)
                {
                    // Sent as 2^23 divided by the entered value. Example: 4 becomes 8388608 / 4 =
                    // 2097152.
                    _data = (uint)(Math.Pow(2, 23) / Convert.ToDouble(c.Value));
                }
                else
                {
                    _data = Convert.ToUInt32(c.Value);
                }

                m_DecoratorCustomer.Add(new DispatcherPageDeSerializer(r, _data, visitor.ToString()));
            }
            else
            {
                System.Console.WriteLine(value.GetType().ToString() + AnnotationAdvisorRule.AwakeSingleton(187658));
            }
        }

        /// <summary>
        /// Converts each value to four bytes in machine byte order and zeroes the last one. On a
        /// little-endian machine 0x12345678 becomes {0x78, 0x56, 0x34, 0x00}, so only the low 24
        /// bits are kept.
        /// </summary>
        private List<byte[]> DefineRef(List<uint> res)
        {
            List<byte[]> ret = new List<byte[]> { };
            foreach (uint d in res)
            {
                byte[] dat = BitConverter.GetBytes(d);
                dat[3] = (byte)0;
                ret.Add(dat);
            }
            return ret;
        }
        public void InvokeRef(byte icounter, List<byte[]> map)
        {
            ResolverParams par = new ResolverParams();
            par.visitorParams = icounter;
            par.fieldParams = map;
            _ProcessCustomer.Add(par);
        }
        /// <summary>
        /// Queues a raw block built from 28 values.
        /// </summary>
        public void LogoutRef(byte def_end, List<uint> map)
        {

            // Any other count is ignored without an error.
            if (map.Count != 28)
                return;
            ResolverParams par = new ResolverParams();
            par.visitorParams = def_end;
            par.fieldParams = DefineRef(map);
            _ProcessCustomer.Add(par);
        }
        /// <summary>
        /// Queues a table for a later ConnectRef. It throws when not connected and ignores a null
        /// primary table. The second table is stored only when non-null, which ComputeRef checks
        /// with ContainsKey.
        /// </summary>
        public void CountRef(RegistryKeyPermissionCheck task,
            MerchantCustomer vis, MerchantCustomer comp)
        {
            if (!ResetSystem())
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187690));
            if (vis == null)
            {
                return;
            }
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic[AnnotationAdvisorRule.AwakeSingleton(187720)] = task;
            dic[AnnotationAdvisorRule.AwakeSingleton(187730)] = vis;
            if (comp != null)
                dic[AnnotationAdvisorRule.AwakeSingleton(187752)] = comp;
            _IteratorCustomer.Add(dic);
        }
        
        /// <summary>
        /// Sends raw blocks immediately, followed by the queued single values. This runs on the
        /// primary, repeats on SPP after the GRS side switch, and then runs on the secondary in
        /// dual mode. The queue is not cleared here, so the same values go out each time.
        /// </summary>
        public void CalcRef(List<ResolverParams> reference)
        {
            if (!ResetSystem())
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187690));
            OrderRef(m_PublisherCustomer, reference, true);
            if (_HelperCustomer == ValidationResult.SPP)
            {
                XPathAxis configH = m_PublisherCustomer.ResetField(3000);
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                        + configH.ToString());
                if (configH == XPathAxis.GRS_L
                    || configH == XPathAxis.GRS_R)
                {
                    if (!m_PublisherCustomer.DeleteAdvisor(true))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!m_PublisherCustomer.SortAdvisor(5000))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    OrderRef(m_PublisherCustomer, reference, true);
                }
            }
            if (consumerCustomer)
            {
                OrderRef(_PageCustomer, reference, true); 
            }
        }
        /// <summary>
        /// Each block is sent as three calls in order: type byte, data, then RestartVisitor. When
        /// appendstate is true, the pending single values are posted after the blocks.
        /// </summary>
        public void OrderRef(Interpreter value, List<ResolverParams> pol, bool appendstate)
        {
            foreach (ResolverParams item in pol)
            {
                value.CountVisitor(item.visitorParams);
                value.CalcVisitor(item.fieldParams);
                value.RestartVisitor();
            }
            if (appendstate)
            {
                FindRef(value);
            }
        }
        
         
        /// <summary>
        /// Sends one table immediately, with the same per-interpreter order as CalcRef: primary, a
        /// repeat on SPP for GRS sides, then the secondary in dual mode. It throws when not
        /// connected and does nothing for a null table.
        /// </summary>
        public void RestartRef(RegistryKeyPermissionCheck item,
            MerchantCustomer map, MerchantCustomer helper)
        {
            if (!ResetSystem())
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187690));
            if (map == null)
            {
                return;
            }
            ValidateRef(m_PublisherCustomer, item, map, helper);
            if (_HelperCustomer == ValidationResult.SPP)
            {
                XPathAxis configH = m_PublisherCustomer.ResetField(3000);
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                        + configH.ToString());
                if (configH == XPathAxis.GRS_L
                    || configH == XPathAxis.GRS_R)
                {
                    if (!m_PublisherCustomer.DeleteAdvisor(true))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!m_PublisherCustomer.SortAdvisor(5000))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    ValidateRef(m_PublisherCustomer, item, map, helper);
                }
            }
            if (consumerCustomer)
            {
                ValidateRef(_PageCustomer, item, map, helper);
            }
        }
        /// <summary>
        /// Sends one table and then its write command. The table name selects the type code sent
        /// before the data. The data is the primary table's arrays, plus the second table's arrays
        /// unless a skip condition holds. Afterwards spk_eq, sr1 and sr2 send no command. The pre
        /// tables send command 8 with {10, 1}, and every other table sends command 62 with {a, 1}.
        /// </summary>
        public void ValidateRef(Interpreter res, RegistryKeyPermissionCheck col, 
            MerchantCustomer dic, MerchantCustomer value2)
        {
            byte type = rulesCustomer;
            if (col == RegistryKeyPermissionCheck.ht)
                type = _ReaderCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_spk)
                type = _InstanceCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_mic)
                type = _ParserCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_8k_spk)
                type = m_SystemCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_8k_mic)
                type = _StatusCustomer;
            else if (col == RegistryKeyPermissionCheck.audio_48k)
                type = tagCustomer;
            else if (col == RegistryKeyPermissionCheck.sr1)
                type = _ProductCustomer;
            else if (col == RegistryKeyPermissionCheck.sr2)
                type = _SingletonCustomer;
            else if (col == RegistryKeyPermissionCheck.audio_88k)
                type = m_ParameterCustomer;
            else if (col == RegistryKeyPermissionCheck.audio_96k)
                type = _ComposerCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_mic2)
                type = m_GlobalCustomer;
            else if (col == RegistryKeyPermissionCheck.voice_8k_mic2)
                type = serverCustomer;
            else if (col == RegistryKeyPermissionCheck.spk_eq)
                type = _MappingCustomer;
            else if (col == RegistryKeyPermissionCheck.audio)
                type = rulesCustomer;
            else if (col == RegistryKeyPermissionCheck.audio_pre_44k)
                type = configCustomer;
            else if (col == RegistryKeyPermissionCheck.audio_pre_48k)
                type = configCustomer;

            // sr1, sr2, or a true CountMap result on the shared map, leaves out the second table.
            bool key = false;
            if (col == RegistryKeyPermissionCheck.sr1)
                key = true;
            else if (col == RegistryKeyPermissionCheck.sr2)
                key = true;
            if (ItemErrorAdapter.WriteMap().CountMap())
                key = true;
            res.CountVisitor(type);
            List<byte[]> tmpArray = new List<byte[]> { };
            List<byte[]> tmpArray2 = dic.ReflectSystem();
            tmpArray.AddRange(tmpArray2);
            if (key == false && value2 != null)
            {
                List<byte[]> tmpArray4 = value2.ReflectSystem();
                tmpArray.AddRange(tmpArray4);
            }
            res.CalcVisitor(tmpArray);
            res.RestartVisitor();
            // spk_eq stops after the data, with no write command.
            if (col == RegistryKeyPermissionCheck.spk_eq)
                return;
            // Example: voice_mic2 gives a = 4, so command 62 goes out with {4, 1}; audio_96k is
            // not listed and keeps a = 1.
            uint a = 1, b = 1;
            if (col == RegistryKeyPermissionCheck.ht)
                a = 2;
            else if (col == RegistryKeyPermissionCheck.voice_spk)
                a = 3;
            else if (col == RegistryKeyPermissionCheck.voice_mic)
                a = 4;
            else if (col == RegistryKeyPermissionCheck.voice_mic2)
                a = 4;
            else if (col == RegistryKeyPermissionCheck.voice_8k_spk)
                a = 3;
            else if (col == RegistryKeyPermissionCheck.voice_8k_mic)
                a = 4;
            else if (col == RegistryKeyPermissionCheck.voice_8k_mic2)
                a = 4;
            else if (col == RegistryKeyPermissionCheck.audio_48k)
                a = 1;
            else
            {
                // sr1 and sr2 end here, after their data, with no command.
                if (col == RegistryKeyPermissionCheck.sr1)
                    return;
                else if (col == RegistryKeyPermissionCheck.sr2)
                    return;
            }
            // Both audio_pre tables map to code 27 and use the fixed command 8 {10, 1} instead of
            // 62.
            if (type == configCustomer)
            {
                res.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(187774), 8, new UInt32[] { 10, 1});
            }
            else
            {
                res.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(187804), 62, new UInt32[] { a, b});
            }
        }
        /// <summary>
        /// Sends everything queued, per interpreter: single values, then the CountRef tables, then
        /// raw blocks. This runs on the primary, repeats after the GRS side switch on SPP, and then
        /// runs on the secondary in dual mode. None of the three queues is cleared here.
        /// </summary>
        public void ConnectRef()
        {
            FindRef(m_PublisherCustomer);
            ComputeRef(m_PublisherCustomer);
            OrderRef(m_PublisherCustomer, _ProcessCustomer, false);
            if (_HelperCustomer == ValidationResult.SPP)
            {
                XPathAxis configH = m_PublisherCustomer.ResetField(3000);
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                        + configH.ToString());
                if (configH == XPathAxis.GRS_L
                    || configH == XPathAxis.GRS_R)
                {
                    if (!m_PublisherCustomer.DeleteAdvisor(true))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!m_PublisherCustomer.SortAdvisor(5000))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    FindRef(m_PublisherCustomer);
                    ComputeRef(m_PublisherCustomer);
                    OrderRef(m_PublisherCustomer, _ProcessCustomer, false);
                }
            }
            if (consumerCustomer)
            {
                FindRef(_PageCustomer);
                ComputeRef(_PageCustomer); 
                OrderRef(_PageCustomer, _ProcessCustomer, false);
            }

        }
        /// <summary>
        /// Replays the tables queued by CountRef, in the order they were added, through
        /// ValidateRef. An entry whose primary table is null is skipped.
        /// </summary>
        private void ComputeRef(Interpreter key)
        {
            foreach (Dictionary<string, object> dic in _IteratorCustomer)
            {
                RegistryKeyPermissionCheck col = (RegistryKeyPermissionCheck)dic[AnnotationAdvisorRule.AwakeSingleton(187720)];
                MerchantCustomer vis = (MerchantCustomer)dic[AnnotationAdvisorRule.AwakeSingleton(187730)];
                MerchantCustomer comp = null;
                if (dic.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(187752)))
                    comp = (MerchantCustomer)dic[AnnotationAdvisorRule.AwakeSingleton(187752)];
                if (vis == null)
                    continue;
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(187826)
                    + col.ToString());
                ValidateRef(key, col, vis, comp);
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(187880)
                    + col.ToString());
            }
        }
        /// <summary>
        /// Posts each queued single value with command 8 as {address, value}. A failed post throws
        /// with the address and name. Special kinds post fixed command-38 triples instead.
        /// </summary>
        private void FindRef(Interpreter v)
        {
            // Both states are read once before the loop. CancelSystem takes priority, and
            // PrepareSystem is only used when it is false.
            bool cancelState = IncludeRef().CancelSystem();
            bool prepareState = IncludeRef().PrepareSystem();
            foreach (DispatcherPageDeSerializer val in m_DecoratorCustomer)
            {
                if (val.CalculateComparator() == ComVariantType.consumerSerializer)
                {
                    uint a = val._TaskAdapter;
                    uint b = val.definitionAdapter;
                    if (cancelState)
                    {
                        // The two wind settings are moved to other addresses, and the level is
                        // also lowered by one. Example: WindNRLevel 3 with CancelSystem true posts
                        // {0x107, 2}; under PrepareSystem it posts {0xF3, 2}.
                        if (val.m_ProcAdapter.Equals(ItemErrorAdapter.CheckinOptions.WindNRLevel.ToString()))
                        {
                            a = 0x107;
                            b--;
                        }
                        else
                        if (val.m_ProcAdapter.Equals(ItemErrorAdapter.CheckinOptions.WindBandwidth.ToString()))
                        {
                            a = 0x108;
                        }
                    }
                    else
                    if (prepareState)
                    {
                        if (val.m_ProcAdapter.Equals(ItemErrorAdapter.CheckinOptions.WindNRLevel.ToString()))
                        {
                            a = 0xF3;
                            b--;
                        }
                        else
                        if (val.m_ProcAdapter.Equals(ItemErrorAdapter.CheckinOptions.WindBandwidth.ToString()))
                        {
                            a = 0xF4;
                        }
                    }
                    // The error message uses the original queued address, even when it was
                    // replaced above.
                    bool ret = v.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(187916) + val.m_ProcAdapter, 8, new uint[] { a, b });
                    System.Console.WriteLine(val.m_ProcAdapter + AnnotationAdvisorRule.AwakeSingleton(4034)
                        + (ret ? AnnotationAdvisorRule.AwakeSingleton(15784) : AnnotationAdvisorRule.AwakeSingleton(187948)));
                    if (!ret)
                    {
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(187958)
                            + val._TaskAdapter.ToString() + AnnotationAdvisorRule.AwakeSingleton(188046)
                            + val.m_ProcAdapter);
                    }
                    continue;
                }
                // Entries built with only a kind carry no address or value; each kind posts its
                // own triple under command 38.
                if (val.CalculateComparator() == ComVariantType.listVis)
                {
                    if (!v.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(188066), 38, new UInt32[] { 11, 0, 0 }))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188116));
                    continue;
                }
                if (val.CalculateComparator() == ComVariantType.watcherVis)
                {
                    if (!v.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(188176), 38, new UInt32[] { 11, 0, 1 }))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188242));
                    continue;
                }
                if (val.CalculateComparator() == ComVariantType.m_WorkerVis)
                {
                    if (!v.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(188318), 38, new UInt32[] { 11, 1, 1 }))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188388));
                    continue;
                }
                if (val.CalculateComparator() == ComVariantType.m_ParameterVis)
                {
                    if (!v.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(188468), 38, new UInt32[] { 11, 2, 1 }))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188528));
                    continue;
                }
            }
        }
        /// <summary>
        /// Sends ComputeVisitor(testdef) to the primary, repeats it after the GRS side switch on
        /// SPP, and then sends it to the secondary in dual mode.
        /// </summary>
        public void RegisterRef(bool testdef)
        {
            m_PublisherCustomer.ComputeVisitor(testdef);
            if (_HelperCustomer == ValidationResult.SPP)
            {
                XPathAxis configH = m_PublisherCustomer.ResetField(3000);
                System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                        + configH.ToString());
                if (configH == XPathAxis.GRS_L
                    || configH == XPathAxis.GRS_R)
                {
                    if (!m_PublisherCustomer.DeleteAdvisor(true))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!m_PublisherCustomer.SortAdvisor(5000))
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    m_PublisherCustomer.ComputeVisitor(testdef);
                }
            }
            if (consumerCustomer)
            {
                _PageCustomer.ComputeVisitor(testdef); 
            }
        }

        /// <summary>
        /// Posts the pending single values to the primary, with the SPP repeat for GRS sides.
        /// Failures there are published and rethrown. Failures on the secondary in dual mode are
        /// only published. The queue is cleared afterwards unless _MockRole is set, but a rethrown
        /// primary failure exits before the clear, so the queue survives.
        /// </summary>
        public void PrintRef()
        {
           
            try
            {
                FindRef(m_PublisherCustomer);
                if (_HelperCustomer == ValidationResult.SPP)
                {
                    XPathAxis configH = m_PublisherCustomer.ResetField(3000);
                    System.Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(186190)
                            + configH.ToString());
                    if (configH == XPathAxis.GRS_L
                        || configH == XPathAxis.GRS_R)
                    {
                        if (!m_PublisherCustomer.DeleteAdvisor(true))
                            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                        if (!m_PublisherCustomer.SortAdvisor(5000))
                            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                        FindRef(m_PublisherCustomer);
                    }

                }
            }
            catch (System.Exception ex)
            {
                m_PublisherCustomer.PublishAdvisor(ex);
                throw ex;
            }
            // Failures here are published on the secondary and not rethrown, so the queue is still
            // cleared.
            try
            {
                if (consumerCustomer)
                {
                    FindRef(_PageCustomer);
                }
            }
            catch (System.Exception ex)
            {
                _PageCustomer.PublishAdvisor(ex);
            }
            if(ItemErrorAdapter._MockRole == false)
                m_DecoratorCustomer.Clear();
        }
        /// <summary>
        /// With a true FindException result for the stored specification text, a failed
        /// UpdateVisitor throws. Otherwise a text command built around one of two strings is sent
        /// and its reply is logged, with no failure check.
        /// </summary>
        public void SetupRef(bool wantvar1)
        {
            if (ProcConsumer.FindException(specificationCustomer))
            {
                if (!m_PublisherCustomer.UpdateVisitor(wantvar1,3000))
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188598)
                        + (wantvar1? AnnotationAdvisorRule.AwakeSingleton(188642):AnnotationAdvisorRule.AwakeSingleton(188632))
                        + AnnotationAdvisorRule.AwakeSingleton(3700));
            }
            else
            {
                String fm = m_PublisherCustomer.ConcatVisitor(AnnotationAdvisorRule.AwakeSingleton(188650)
                    + (wantvar1 ? AnnotationAdvisorRule.AwakeSingleton(188642) : AnnotationAdvisorRule.AwakeSingleton(188632)) 
                    + AnnotationAdvisorRule.AwakeSingleton(188688));
                m_PublisherCustomer.log(AnnotationAdvisorRule.AwakeSingleton(188696) + fm);
            }
        }
        /// <summary>
        /// Runs a fixed sequence on the primary: posts command 8 with {Dev25, 0}, triggers {8},
        /// calls SetupRef(true), waits 1 s, triggers {1, 3}, waits 3.6 s, calls SetupRef(false),
        /// waits 1 s and then returns SelectVisitor(1). The pauses add up to at least 5.6 s. A
        /// failed post or trigger throws.
        /// </summary>
        public List<uint> AddRef()
        {
            byte def = (byte)ndsp232.dsp232_device.Dev25;
            uint authorNode = (uint)0;
            if (!m_PublisherCustomer.PostVisitor
                (AnnotationAdvisorRule.AwakeSingleton(188718), 8,
                    new uint[] { def, authorNode }))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188772));
            }
            if (!m_PublisherCustomer.InvokeVisitor(new uint[] { 8 }))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188846));
            SetupRef(true);
            Thread.Sleep(1000);
            if (!m_PublisherCustomer.InvokeVisitor(new uint[] { 1, 3 }))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(188896));
            Thread.Sleep(3600);
            SetupRef(false);
            Thread.Sleep(1000);
            uint res = 1;
            return m_PublisherCustomer.SelectVisitor(res);
        }

        /// <summary>
        /// One raw block for OrderRef: the type byte sent through CountVisitor and the arrays sent
        /// through CalcVisitor.
        /// </summary>
        public class ResolverParams
        {
            public byte visitorParams;
            public List<byte[]> fieldParams;
            public ResolverParams() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// One pending single-value write: resolver address, value and setting name. The kind
        /// defaults to consumerSerializer; other kinds make FindRef post a fixed command instead.
        /// </summary>
        public class DispatcherPageDeSerializer
        {
            public uint _TaskAdapter;
            public uint definitionAdapter;
            public string m_ProcAdapter;
            private ComVariantType m_IssuerParams = ComVariantType.consumerSerializer;
            public ComVariantType CalculateComparator()
            {
                return m_IssuerParams;
            }
            /// <summary>
            /// Kind-only entry: address and value stay 0 and the name stays null.
            /// </summary>
            public DispatcherPageDeSerializer(ComVariantType item)
            {
                InvocationVisitorResolver.PopFilter();
                m_IssuerParams = item;
            }
            /// <summary>
            /// Value entry used by the queueing methods. The kind keeps its consumerSerializer
            /// default, so FindRef posts it as {address, value}.
            /// </summary>
            public DispatcherPageDeSerializer(uint idx_item,
                uint cust_Z,
                string third)
            {
                InvocationVisitorResolver.PopFilter();
                _TaskAdapter = idx_item;
                definitionAdapter = cust_Z;
                m_ProcAdapter = third;
            }
            public override string ToString()
            {
                StringBuilder ret = new StringBuilder();
                ret.Append(AnnotationAdvisorRule.AwakeSingleton(168496)).Append(m_ProcAdapter).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                ret.Append(AnnotationAdvisorRule.AwakeSingleton(203690)).Append(_TaskAdapter).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                ret.Append(AnnotationAdvisorRule.AwakeSingleton(203714)).Append(definitionAdapter);
                return ret.ToString();
            }
        }
#endregion
    }
}
