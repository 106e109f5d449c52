/*
 * Builds a WinForms panel that sends CBC2 requests through the object returned by the host's
 * getDev() and shows each reply as two strings, taken from the reply's getter called with true and
 * with false. Each refresh button clears its pair of string fields and hands a new thread to the
 * host's waiting. That thread runs PublishInstance or SelectInstance, which stores the reply in
 * the fields, repaints every text box from them through SearchInstance and calls the host's
 * waitCompleted in finally. The Test and Stop buttons instead start and stop DestroyInstance, a
 * loop on its own thread that repeats three reads while a shared flag stays set. InvokeInstance
 * must supply the host before any button is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using WeldaRex.Rules;
using DRABETRA;
using WeldaRex.cbc;

namespace WeldaRex.Resolver
{
    /// <summary>
    /// Data always flows one way: a worker thread writes the string fields, then SearchInstance
    /// copies them into read-only text boxes on the UI thread. The fields, not the boxes, hold the
    /// current replies.
    /// </summary>
    public class TemplateVisitorResolver : UserControl
    {
        /// <summary>
        /// Log object used only by the worker-side catch blocks, which write the exception here
        /// before passing its message to the host.
        /// </summary>
        private LogBinMsg _RefAnnotation;
        /// <summary>
        /// Host object, set only by InvokeInstance. It supplies showMsg, waiting, waitCompleted and
        /// getDev, and every handler and worker dereferences it, including inside their catch
        /// blocks.
        /// </summary>
        private ICBCParent m_SystemAnnotation;
        /// <summary>
        /// The twelve strings are six reply pairs, each mirrored into two fixed boxes by
        /// SearchInstance. In order: m_StatusAnnotation/_TagAnnotation for CBC2_READ_BD_ADDR,
        /// productAnnotation/_RuleAnnotation for CBC2_GET_BAT_VOLTAGE,
        /// m_ComparatorAnnotation/_SingletonAnnotation for CBC2_READ_BD_NAME,
        /// _BroadcasterAnnotation/watcherAnnotation for CBC2_READ_IMAGE_SUB_VERSION,
        /// workerAnnotation/parameterAnnotation for CBC2_READ_MP_DATA_IDS, and
        /// m_ComposerAnnotation/_PredicateAnnotation for the raw command. In each pair, the first
        /// string gets the getter's true result and the second gets its false result.
        /// </summary>
        private string m_StatusAnnotation;
        private string _TagAnnotation;
        private string productAnnotation;
        private string _RuleAnnotation;
        private string m_ComparatorAnnotation;
        private string _SingletonAnnotation;
        private string _BroadcasterAnnotation;
        private string watcherAnnotation;
        private string workerAnnotation;
        private string parameterAnnotation;
        private string m_ComposerAnnotation;
        private string _PredicateAnnotation;
        /// <summary>
        /// Run flag for the DestroyInstance loop. UpdateInstance sets it, and NewInstance or the
        /// loop's own catch block clears it. The worker reads it between requests.
        /// </summary>
        private bool _AccountAnnotation;
        private Thread m_PropertyAnnotation;
        /// <summary>
        /// Component container; Dispose disposes it only when it is non-null, and the constructor
        /// sets it to null.
        /// </summary>
        private IContainer m_PolicyAnnotation;
        /// <summary>
        /// Group box holding the five query rows, the timeout panel and the raw command panel.
        /// CallInstance disables it while the test loop runs, which disables every refresh button
        /// in it at once.
        /// </summary>
        private GroupBox m_AttributeAnnotation;
        private TextBox _GlobalAnnotation;
        private TextBox m_ServerAnnotation;
        private Label _MappingAnnotation;
        private Label _ConfigAnnotation;
        private TextBox _SpecificationAnnotation;
        private Label filterAnnotation;
        private Button getterAnnotation;
        private Label strategyAnnotation;
        /// <summary>
        /// Checkbox beside the "Data present" text. Every sender turns it into the byte 1 when
        /// checked and 0 when unchecked.
        /// </summary>
        private CheckBox m_CallbackAnnotation;
        private Label _MockAnnotation;
        /// <summary>
        /// _PrinterAnnotation sits beside the "Data timeout" label and m_ValAnnotation beside the
        /// "Ret timeout" label. Senders pass m_ValAnnotation as the second argument of
        /// CMD_SEND_CBC2_RAW_MANUAL and _PrinterAnnotation as the third.
        /// </summary>
        private NumericUpDown _PrinterAnnotation;
        private NumericUpDown m_ValAnnotation;
        private Panel _StructAnnotation;
        private Label _SetterAnnotation;
        private Label _ContainerAnnotation;
        private Button collectionAnnotation;
        private Button interpreterAnnotation;
        private TextBox templateAnnotation;
        private TextBox merchantAnnotation;
        private TextBox configurationAnnotation;
        private Button m_PrototypeAnnotation;
        private TextBox writerAnnotation;
        private TextBox m_RecordAnnotation;
        private Label codeAnnotation;
        private Button proxyAnnotation;
        private Button m_InvocationAnnotation;
        private TextBox _ExporterAnnotation;
        private TextBox m_ImporterAnnotation;
        private Button _ClientAnnotation;
        private TextBox paramAnnotation;
        private TextBox _QueueAnnotation;
        private Label m_EventAnnotation;
        private Button _ItemAnnotation;
        private Label m_ValueAnnotation;
        private TextBox m_ProducerAnnotation;
        private Panel identifierAnnotation;
        private TextBox _SchemaAnnotation;
        private TextBox m_AttrAnnotation;
        /// <summary>
        /// The "Arg hasData" checkbox. Only SelectInstance reads it, as the last argument of the
        /// send; PublishInstance and DestroyInstance always pass true there.
        /// </summary>
        private CheckBox m_WrapperAnnotation;

        /// <summary>
        /// Must run before any button is clicked, because every handler calls the host even when
        /// reporting its own failure.
        /// </summary>
        public void InvokeInstance(ICBCParent item) { m_SystemAnnotation = item; }

        /// <summary>
        /// Resets every reply string and the run flag, then builds the controls.
        /// </summary>
        public TemplateVisitorResolver()
        {
            InvocationVisitorResolver.PopFilter();
            _RefAnnotation = LogBinMsg.getLog();
            m_StatusAnnotation = "";
            _TagAnnotation = "";
            productAnnotation = "";
            _RuleAnnotation = "";
            m_ComparatorAnnotation = "";
            _SingletonAnnotation = "";
            _BroadcasterAnnotation = "";
            watcherAnnotation = "";
            workerAnnotation = "";
            parameterAnnotation = "";
            m_ComposerAnnotation = "";
            _PredicateAnnotation = "";
            _AccountAnnotation = false;
            m_PolicyAnnotation = null;
            // Must come before the next line: StopInstance is what creates proxyAnnotation, and
            // until it runs that field is null.
            StopInstance();  
            // The Stop button starts disabled because no loop is running yet. After this, only
            // CallInstance changes it.
            proxyAnnotation.Enabled = false;   
        }

        /// <summary>
        /// Clears the first ten reply strings, repaints the boxes, then stops any running test
        /// loop. Because NewInstance clears _AccountAnnotation, a caller that wants the loop to run
        /// must set the flag after calling this, as UpdateInstance does.
        /// </summary>
        public void InsertInstance()
        {
            m_StatusAnnotation = "";
            _TagAnnotation = "";
            productAnnotation = "";
            _RuleAnnotation = "";
            m_ComparatorAnnotation = "";
            _SingletonAnnotation = "";
            _BroadcasterAnnotation = "";
            watcherAnnotation = "";
            workerAnnotation = "";
            parameterAnnotation = "";                    
            // The raw command pair m_ComposerAnnotation/_PredicateAnnotation is not cleared above,
            // so this repaint puts the last raw reply back into its two boxes.
            SearchInstance();
            NewInstance();
        }

        /// <summary>
        /// Click handler of the refresh button in the row at y=72. It clears the battery-voltage
        /// pair on the UI thread, then queues ConcatInstance, which calls
        /// PublishInstance(CBC2_GET_BAT_VOLTAGE). This catch only sees failures while creating or
        /// handing over the thread; failures during the request are handled inside PublishInstance.
        /// </summary>
        private void ViewInstance(object res, EventArgs vis)
        {
            try
            {
                m_SystemAnnotation.showMsg("", false);
                productAnnotation = "";
                _RuleAnnotation = "";
                // The thread is not started here; it is handed to the host's waiting.
                Thread rh = new Thread(ConcatInstance);
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// Repaints all twelve boxes from the fields. Off the UI thread, Invoke runs this same
        /// method on the UI thread and blocks until it finishes, so a worker's assignments made
        /// before the call are what gets shown. Every call copies all six pairs; for example, after
        /// a battery refresh, the other rows' boxes receive their unchanged fields, which are still
        /// empty strings if those rows were never queried.
        /// </summary>
        private void SearchInstance()
        {
            if (this.InvokeRequired)
            {
                Action DISPLAY_DATA = SearchInstance;
                this.Invoke(DISPLAY_DATA);
            }
            else
            {
                m_ServerAnnotation.Text = m_StatusAnnotation;
                merchantAnnotation.Text = _TagAnnotation;
                _SpecificationAnnotation.Text = productAnnotation;
                configurationAnnotation.Text = _RuleAnnotation;
                _GlobalAnnotation.Text = m_ComparatorAnnotation;
                templateAnnotation.Text = _SingletonAnnotation;
                m_RecordAnnotation.Text = _BroadcasterAnnotation;
                writerAnnotation.Text = watcherAnnotation;
                _QueueAnnotation.Text = workerAnnotation;
                paramAnnotation.Text =  parameterAnnotation  ;
                m_AttrAnnotation.Text = m_ComposerAnnotation;
                _SchemaAnnotation.Text = _PredicateAnnotation;
            }
        }

        /// <summary>
        /// Click handler of the refresh button in the row at y=103. It clears the device-name pair
        /// and queues InitInstance, which sends CBC2_READ_BD_NAME.
        /// </summary>
        private void CompareInstance(object var1, EventArgs col)
        {
            try
            {
                m_SystemAnnotation.showMsg("", false);
                m_ComparatorAnnotation = "";
                _SingletonAnnotation = "";
                Thread rh = new Thread(InitInstance);
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// Click handler of the refresh button in the row at y=41. It clears the address pair and
        /// queues AssetInstance, which sends CBC2_READ_BD_ADDR.
        /// </summary>
        private void ChangeInstance(object setup, EventArgs pol)
        {
            try
            {
                m_SystemAnnotation.showMsg("", false);
                m_StatusAnnotation = "";
                _TagAnnotation = "";
                Thread rh = new Thread(AssetInstance);
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }            
        }

        /// <summary>
        /// Worker body shared by the five query rows, run on the thread the click handler gave to
        /// waiting. The timeout boxes are read at the start of each call, so an edited value
        /// applies to the next request. Each NumericUpDown allows 0 to 4000, so the casts to ushort
        /// keep the value, for example 1000 stays 1000.
        /// </summary>
        private void PublishInstance(params byte[] cbc_id)
        {
            try
            {
                ushort _MethodReponse = (ushort)m_ValAnnotation.Value;
                ushort _PropertyCallbackCount = (ushort)_PrinterAnnotation.Value;
                byte _PropertyCallback_Exist = (byte)(m_CallbackAnnotation.Checked ? 1 : 0);

                // Row requests always pass true as the last argument; only SelectInstance lets the
                // user choose it.
                CBC2_RX_DATA rx_data = m_SystemAnnotation.getDev().CMD_SEND_CBC2_RAW_MANUAL(cbc_id, _MethodReponse, _PropertyCallbackCount, _PropertyCallback_Exist, true);
                // cbc_id[0] picks the command and also which fields receive the reply; any further
                // bytes are arguments. With the default box, ReflectInstance sends {
                // CBC2_READ_IMAGE_SUB_VERSION, 1 }.
                if (cbc_id[0] == CBC_Commands.CBC2_READ_BD_ADDR)
                {
                    m_StatusAnnotation = rx_data.getBdAddr(true);
                    _TagAnnotation = rx_data.getBdAddr(false);
                }
                else if (cbc_id[0] == CBC_Commands.CBC2_GET_BAT_VOLTAGE)
                {
                    productAnnotation = rx_data.getBatVoltage(true).ToString();
                    _RuleAnnotation = rx_data.getBatVoltage(false).ToString();
                }
                else if (cbc_id[0] == CBC_Commands.CBC2_READ_BD_NAME)
                {
                    m_ComparatorAnnotation = rx_data.getDeviceName(true);
                    _SingletonAnnotation = rx_data.getDeviceName(false);
                }
                else if (cbc_id[0] == CBC_Commands.CBC2_READ_IMAGE_SUB_VERSION)
                {
                    _BroadcasterAnnotation = rx_data.getCustmerVersion(true);
                    watcherAnnotation = rx_data.getCustmerVersion(false);
                }
                else if (cbc_id[0] == CBC_Commands.CBC2_READ_MP_DATA_IDS)
                {
                    workerAnnotation = rx_data.getDataHexStr(true);
                    parameterAnnotation = rx_data.getDataHexStr(false);
                }
                // This runs even when cbc_id[0] matches none of the five commands. In that case no
                // field changes and the boxes are simply repainted with their current values.
                SearchInstance();
            }
            catch (Exception ex)
            {
                // The click handler cleared this row's fields without repainting, so after a
                // failure the boxes still show the previous reply. They stay that way until a
                // later successful request repaints every box from the fields, which shows this
                // row as empty.
                _RefAnnotation.writeError(ex);
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
            finally
            {
                // Runs on success and failure alike, so each waiting call made by a click handler
                // gets exactly one matching waitCompleted.
                m_SystemAnnotation.waitCompleted();
            }
        }

        /// <summary>
        /// Customer version row. It sends CBC2_READ_IMAGE_SUB_VERSION followed by the byte typed in the box
        /// beside it.
        /// </summary>
        private void ReflectInstance(object setup, EventArgs visitor)
        {
            try
            {
                byte _IdentifierAdapter = 0;
                m_SystemAnnotation.showMsg("", false);
                _BroadcasterAnnotation = "";
                watcherAnnotation = "";
                // Convert.ToByte accepts decimal text from "0" to "255". For example, "256" throws
                // OverflowException, and "abc" or an empty box throws FormatException. The catch
                // below then shows the message, and no thread is created even though this row's
                // fields were already cleared.
                _IdentifierAdapter = Convert.ToByte(_ExporterAnnotation.Text);
                // The byte is parsed before the thread exists, so editing the box afterwards does
                // not change a request that is already queued.
                Thread rh = new Thread(() => PublishInstance(CBC_Commands.CBC2_READ_IMAGE_SUB_VERSION, _IdentifierAdapter));
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// Test button handler. InsertInstance must come first, because its NewInstance call clears
        /// _AccountAnnotation; setting the flag after it keeps the new loop alive.
        /// </summary>
        private void UpdateInstance(object first, EventArgs ivk)
        {
            try
            {                
                m_SystemAnnotation.showMsg("", false); 
                InsertInstance();
                // Disables the group box and the Test button and enables Stop before the worker
                // starts. DestroyInstance's finally reverses this state.
                CallInstance(true);
                _AccountAnnotation = true;
                Thread rh = new Thread(DefineInstance);
                // Started directly instead of through the host's waiting, and never stored in
                // m_PropertyAnnotation. The loop ends only when it sees the flag cleared or when a
                // request throws.
                rh.Start();                
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true); 
            }
        }

        /// <summary>
        /// Test loop body, run on the thread UpdateInstance started. The timeout values are read
        /// once here rather than on every pass. The replies go only to showMsg and never to the
        /// string fields or text boxes.
        /// </summary>
        private void DestroyInstance()
        {
            int count = 0;
            try
            {               
                ushort _MethodReponse = (ushort)m_ValAnnotation.Value;
                ushort _PropertyCallbackCount = (ushort)_PrinterAnnotation.Value;
                byte _PropertyCallback_Exist = (byte)(m_CallbackAnnotation.Checked ? 1 : 0);

                // Each pass sends CBC2_READ_BD_ADDR, CBC2_GET_BAT_VOLTAGE and CBC2_READ_BD_NAME in
                // that order, reusing one single-byte request array.
                while (_AccountAnnotation)
                {
                    //Get Status
                    byte[] cbc_id = new byte[1];
                    CBC2_RX_DATA rx_data;

                    cbc_id[0] = CBC_Commands.CBC2_READ_BD_ADDR;
                    rx_data = m_SystemAnnotation.getDev().CMD_SEND_CBC2_RAW_MANUAL(cbc_id, _MethodReponse, _PropertyCallbackCount, _PropertyCallback_Exist, true);
                    // The message combines texts from AnnotationAdvisorRule.AwakeSingleton with
                    // the pass counter and both getter variants. The ids 171086 and 171152 recur
                    // in every message of the loop, so the messages share that framing.
                    m_SystemAnnotation.showMsg(AnnotationAdvisorRule.AwakeSingleton(171086) + count.ToString() + AnnotationAdvisorRule.AwakeSingleton(171102) + rx_data.getBdAddr(true)
                            + AnnotationAdvisorRule.AwakeSingleton(171152) + rx_data.getBdAddr(false), false);
                    // The flag is checked after the first and second request and again at the loop
                    // head after the third. So Stop takes effect after at most one more request,
                    // and a request that is already running is not cut short by the flag.
                    if (!_AccountAnnotation) break;

                    //Power voltage
                    cbc_id[0] = CBC_Commands.CBC2_GET_BAT_VOLTAGE;
                    rx_data = m_SystemAnnotation.getDev().CMD_SEND_CBC2_RAW_MANUAL(cbc_id, _MethodReponse, _PropertyCallbackCount, _PropertyCallback_Exist, true);
                    m_SystemAnnotation.showMsg(AnnotationAdvisorRule.AwakeSingleton(171086) + count.ToString() + AnnotationAdvisorRule.AwakeSingleton(171164)
                        + rx_data.getBatVoltage(true).ToString() + AnnotationAdvisorRule.AwakeSingleton(171152) + rx_data.getBatVoltage(false).ToString(), false);
                    if (!_AccountAnnotation) break;

                    //Device name
                    cbc_id[0] = CBC_Commands.CBC2_READ_BD_NAME;
                    rx_data = m_SystemAnnotation.getDev().CMD_SEND_CBC2_RAW_MANUAL(cbc_id, _MethodReponse, _PropertyCallbackCount, _PropertyCallback_Exist, true);
                    m_SystemAnnotation.showMsg(AnnotationAdvisorRule.AwakeSingleton(171086) + count.ToString() + AnnotationAdvisorRule.AwakeSingleton(171220)
                        + rx_data.getDeviceName(true) + AnnotationAdvisorRule.AwakeSingleton(171152) + rx_data.getDeviceName(false), false);

                    // count is the number of completed passes, and the messages of pass n show
                    // n-1. For example, if Stop lands after the address read of the third pass,
                    // count stays 2, and every third-pass message showed 2.
                    count++;
                    // With the default ret timeout of 1000, all three requests of the first pass
                    // send 1000, and every later pass sends 0.
                    _MethodReponse = 0; //For interval test only delay for first time => number = 0x00
                }
            }
            catch (Exception ex)
            {
                _RefAnnotation.writeError(ex);
                m_SystemAnnotation.showMsg(AnnotationAdvisorRule.AwakeSingleton(171086) + count.ToString() + AnnotationAdvisorRule.AwakeSingleton(171270) + ex.Message, true);
                _AccountAnnotation = false;
            }            
            finally
            {
                // Runs on normal exit too, restoring the enabled state of the group box, Test and
                // Stop. CallInstance marshals this to the UI thread.
                CallInstance(false);
            }            
        }

        /// <summary>
        /// acceptv is true while the loop runs. True gives: group box disabled, Stop enabled, Test
        /// disabled; false reverses all three. Off the UI thread, the bool travels in the object
        /// array passed to Invoke.
        /// </summary>
        private void CallInstance(bool acceptv)
        {
            if (this.InvokeRequired)
            {
                Action<bool> DISPLAY_DATA = CallInstance;
                this.Invoke(DISPLAY_DATA, new object[] { acceptv });
            }
            else
            {
                m_AttributeAnnotation.Enabled = !acceptv;
                proxyAnnotation.Enabled = acceptv;
                m_InvocationAnnotation.Enabled = !acceptv;
            }
        }

        /// <summary>
        /// Stop button handler.
        /// </summary>
        private void VisitInstance(object def, EventArgs b)
        {
            NewInstance();
        }
        /// <summary>
        /// Clears the run flag, so the loop exits at its next check. InsertInstance also calls
        /// this, which stops a running loop whenever the boxes are reset.
        /// </summary>
        private void NewInstance()
        {
            _AccountAnnotation = false;

            if (m_PropertyAnnotation != null)
            {
                // Interrupt raises ThreadInterruptedException in the target thread when it blocks
                // in a wait, sleep or join. Nulling the field afterwards makes a second call skip
                // this block.
                m_PropertyAnnotation.Interrupt();
                m_PropertyAnnotation = null;
            }
        }
        /// <summary>
        /// TX command row. It sends CBC2_READ_MP_DATA_IDS followed by the byte from its box, and the
        /// reply is shown as hex.
        /// </summary>
        private void PostInstance(object def, EventArgs selection)
        {
            // Click handler of the refresh button in the row at y=159. The argument box starts at
            // "0", and parsing follows the same rules and failure path as ReflectInstance.
            try
            {
                byte attrAdapter = 0;
                m_SystemAnnotation.showMsg("", false);
                workerAnnotation = "";
                parameterAnnotation = "";
                attrAdapter = Convert.ToByte(m_ImporterAnnotation.Text);
                Thread rh = new Thread(() => PublishInstance(CBC_Commands.CBC2_READ_MP_DATA_IDS, attrAdapter));
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// Send Command handler for the raw panel. It clears the two reply boxes directly but
        /// leaves the raw reply fields unchanged, and any later SearchInstance would put those
        /// fields back. The text is trimmed before Utils.fromStr parses it.
        /// </summary>
        private void RunInstance(object i, EventArgs cust)
        {
            try
            {
                m_AttrAnnotation.Text = "";
                _SchemaAnnotation.Text = "";
                m_SystemAnnotation.showMsg("", false);
                byte[] _PoolAdapter = Utils.fromStr(m_ProducerAnnotation.Text.Trim());
                // A null or zero-length parse result becomes an exception whose message comes from
                // AwakeSingleton(32550). The catch below shows that message, and no thread is
                // created.
                if (_PoolAdapter == null || _PoolAdapter.Length == 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(32550));
                // The whole parsed array is sent as is, with its first byte as the command byte.
                Thread rh = new Thread(() => SelectInstance(_PoolAdapter));
                m_SystemAnnotation.waiting(rh);
            }
            catch (Exception ex)
            {
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// Raw-command worker. Unlike PublishInstance, it takes hasData from the "Arg hasData"
        /// checkbox, does not branch on the command byte, and always stores the reply as hex in
        /// both variants, into m_ComposerAnnotation/_PredicateAnnotation.
        /// </summary>
        private void SelectInstance(params byte[] raw_data)
        {
            try
            {
                ushort _MethodReponse = (ushort)m_ValAnnotation.Value;
                ushort _PropertyCallbackCount = (ushort)_PrinterAnnotation.Value;
                byte _PropertyCallback_Exist = (byte)(m_CallbackAnnotation.Checked ? 1 : 0);
                bool b_has_data = m_WrapperAnnotation.Checked;

                CBC2_RX_DATA rx_data = m_SystemAnnotation.getDev().CMD_SEND_CBC2_RAW_MANUAL(raw_data, _MethodReponse, _PropertyCallbackCount, _PropertyCallback_Exist, b_has_data);
                m_ComposerAnnotation = rx_data.getDataHexStr(true);
                _PredicateAnnotation = rx_data.getDataHexStr(false);
                SearchInstance();
            }
            catch (Exception ex)
            {
                _RefAnnotation.writeError(ex);
                m_SystemAnnotation.showMsg(ex.Message, true);
            }
            finally
            {
                m_SystemAnnotation.waitCompleted();
            }
        }

        /// <summary>
        /// Follows the standard WinForms dispose pattern: the container is disposed only when
        /// disposing is true and it exists. base.Dispose then disposes the child controls held in
        /// Controls.
        /// </summary>
        protected override void Dispose(bool var1reguired)
        {
            if (var1reguired && (m_PolicyAnnotation != null))
            {
                m_PolicyAnnotation.Dispose();
            }
            base.Dispose(var1reguired);
        }

        /// <summary>
        /// Creates and lays out every control and wires the click handlers. Inside the group box,
        /// five rows at y=41, 72, 103, 131 and 159 each hold two read-only boxes, at x=183 and
        /// x=410, and a refresh button at x=638. The timeout panel is at y=201 and the raw command
        /// panel at y=315. Test and Stop sit below, outside the group box.
        /// </summary>
        private void StopInstance()
        {
            this.m_AttributeAnnotation = new System.Windows.Forms.GroupBox();
            this.identifierAnnotation = new System.Windows.Forms.Panel();
            this.m_WrapperAnnotation = new System.Windows.Forms.CheckBox();
            this._SchemaAnnotation = new System.Windows.Forms.TextBox();
            this.m_AttrAnnotation = new System.Windows.Forms.TextBox();
            this.m_ValueAnnotation = new System.Windows.Forms.Label();
            this._ItemAnnotation = new System.Windows.Forms.Button();
            this.m_ProducerAnnotation = new System.Windows.Forms.TextBox();
            this.m_ImporterAnnotation = new System.Windows.Forms.TextBox();
            this._ClientAnnotation = new System.Windows.Forms.Button();
            this.paramAnnotation = new System.Windows.Forms.TextBox();
            this._QueueAnnotation = new System.Windows.Forms.TextBox();
            this.m_EventAnnotation = new System.Windows.Forms.Label();
            this._ExporterAnnotation = new System.Windows.Forms.TextBox();
            this.m_PrototypeAnnotation = new System.Windows.Forms.Button();
            this.writerAnnotation = new System.Windows.Forms.TextBox();
            this.m_RecordAnnotation = new System.Windows.Forms.TextBox();
            this.codeAnnotation = new System.Windows.Forms.Label();
            this._SetterAnnotation = new System.Windows.Forms.Label();
            this._ContainerAnnotation = new System.Windows.Forms.Label();
            this.collectionAnnotation = new System.Windows.Forms.Button();
            this.interpreterAnnotation = new System.Windows.Forms.Button();
            this.templateAnnotation = new System.Windows.Forms.TextBox();
            this.merchantAnnotation = new System.Windows.Forms.TextBox();
            this.configurationAnnotation = new System.Windows.Forms.TextBox();
            this._StructAnnotation = new System.Windows.Forms.Panel();
            this.strategyAnnotation = new System.Windows.Forms.Label();
            this.m_CallbackAnnotation = new System.Windows.Forms.CheckBox();
            this.m_ValAnnotation = new System.Windows.Forms.NumericUpDown();
            this._MockAnnotation = new System.Windows.Forms.Label();
            this._PrinterAnnotation = new System.Windows.Forms.NumericUpDown();
            this.getterAnnotation = new System.Windows.Forms.Button();
            this._GlobalAnnotation = new System.Windows.Forms.TextBox();
            this.m_ServerAnnotation = new System.Windows.Forms.TextBox();
            this._MappingAnnotation = new System.Windows.Forms.Label();
            this._ConfigAnnotation = new System.Windows.Forms.Label();
            this._SpecificationAnnotation = new System.Windows.Forms.TextBox();
            this.filterAnnotation = new System.Windows.Forms.Label();
            this.m_InvocationAnnotation = new System.Windows.Forms.Button();
            this.proxyAnnotation = new System.Windows.Forms.Button();
            // These calls pair with ResumeLayout and EndInit at the end. During BeginInit, a
            // NumericUpDown does not check Value against its limits, so the setting order inside
            // this block cannot trigger a range exception.
            this.m_AttributeAnnotation.SuspendLayout();
            this.identifierAnnotation.SuspendLayout();
            this._StructAnnotation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ValAnnotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._PrinterAnnotation)).BeginInit();
            this.SuspendLayout();
            // 
            // m_AttributeAnnotation
            // 
            this.m_AttributeAnnotation.Controls.Add(this.identifierAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.m_ImporterAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._ClientAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.paramAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._QueueAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.m_EventAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._ExporterAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.m_PrototypeAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.writerAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.m_RecordAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.codeAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._SetterAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._ContainerAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.collectionAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.interpreterAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.templateAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.merchantAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.configurationAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._StructAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.getterAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._GlobalAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.m_ServerAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._MappingAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._ConfigAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this._SpecificationAnnotation);
            this.m_AttributeAnnotation.Controls.Add(this.filterAnnotation);
            // DockStyle.Top stretches the box across the width inside the control's padding of 5,
            // so its Location and width come from docking; the height of 409 is kept.
            this.m_AttributeAnnotation.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_AttributeAnnotation.Location = new System.Drawing.Point(5, 5);
            this.m_AttributeAnnotation.Name = "m_AttributeAnnotation";
            this.m_AttributeAnnotation.Size = new System.Drawing.Size(1050, 409);
            this.m_AttributeAnnotation.TabIndex = 0;
            this.m_AttributeAnnotation.TabStop = false;
            this.m_AttributeAnnotation.Text = "Device";
            // 
            // identifierAnnotation
            // 
            this.identifierAnnotation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.identifierAnnotation.Controls.Add(this.m_WrapperAnnotation);
            this.identifierAnnotation.Controls.Add(this._SchemaAnnotation);
            this.identifierAnnotation.Controls.Add(this.m_AttrAnnotation);
            this.identifierAnnotation.Controls.Add(this.m_ValueAnnotation);
            this.identifierAnnotation.Controls.Add(this._ItemAnnotation);
            this.identifierAnnotation.Controls.Add(this.m_ProducerAnnotation);
            this.identifierAnnotation.Location = new System.Drawing.Point(26, 315);
            this.identifierAnnotation.Name = "identifierAnnotation";
            this.identifierAnnotation.Size = new System.Drawing.Size(665, 78);
            this.identifierAnnotation.TabIndex = 32;
            //
            // m_WrapperAnnotation
            //
            this.m_WrapperAnnotation.AutoSize = true;
            // Starts checked, so raw commands send hasData true until the user unchecks it.
            this.m_WrapperAnnotation.Checked = true;
            this.m_WrapperAnnotation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_WrapperAnnotation.Location = new System.Drawing.Point(19, 45);
            this.m_WrapperAnnotation.Name = "m_WrapperAnnotation";
            this.m_WrapperAnnotation.Size = new System.Drawing.Size(101, 16);
            this.m_WrapperAnnotation.TabIndex = 20;
            this.m_WrapperAnnotation.Text = "Arg hasData";
            this.m_WrapperAnnotation.UseVisualStyleBackColor = true;
            //
            // _SchemaAnnotation
            //
            this._SchemaAnnotation.Location = new System.Drawing.Point(383, 45);
            this._SchemaAnnotation.Name = "_SchemaAnnotation";
            this._SchemaAnnotation.ReadOnly = true;
            this._SchemaAnnotation.Size = new System.Drawing.Size(221, 22);
            this._SchemaAnnotation.TabIndex = 31;
            //
            // m_AttrAnnotation
            //
            this.m_AttrAnnotation.Location = new System.Drawing.Point(156, 45);
            this.m_AttrAnnotation.Name = "m_AttrAnnotation";
            this.m_AttrAnnotation.ReadOnly = true;
            this.m_AttrAnnotation.Size = new System.Drawing.Size(221, 22);
            this.m_AttrAnnotation.TabIndex = 30;
            //
            // m_ValueAnnotation
            //
            this.m_ValueAnnotation.AutoSize = true;
            this.m_ValueAnnotation.Location = new System.Drawing.Point(17, 20);
            this.m_ValueAnnotation.Name = "m_ValueAnnotation";
            this.m_ValueAnnotation.Size = new System.Drawing.Size(111, 12);
            this.m_ValueAnnotation.TabIndex = 20;
            this.m_ValueAnnotation.Text = "Command Data:";
            //
            // _ItemAnnotation
            //
            this._ItemAnnotation.Location = new System.Drawing.Point(607, 17);
            this._ItemAnnotation.Name = "_ItemAnnotation";
            this._ItemAnnotation.Size = new System.Drawing.Size(53, 31);
            this._ItemAnnotation.TabIndex = 22;
            this._ItemAnnotation.Text = "Send Command";
            this._ItemAnnotation.UseVisualStyleBackColor = true;
            // The raw panel's Send Command button starts RunInstance.
            this._ItemAnnotation.Click += new System.EventHandler(this.RunInstance);
            //
            // m_ProducerAnnotation
            //
            this.m_ProducerAnnotation.Location = new System.Drawing.Point(156, 17);
            this.m_ProducerAnnotation.Name = "m_ProducerAnnotation";
            this.m_ProducerAnnotation.Size = new System.Drawing.Size(448, 22);
            this.m_ProducerAnnotation.TabIndex = 21;
            //
            // m_ImporterAnnotation
            //
            this.m_ImporterAnnotation.Location = new System.Drawing.Point(143, 159);
            this.m_ImporterAnnotation.Name = "m_ImporterAnnotation";
            this.m_ImporterAnnotation.Size = new System.Drawing.Size(34, 22);
            this.m_ImporterAnnotation.TabIndex = 31;
            this.m_ImporterAnnotation.Text = "0";
            //
            // _ClientAnnotation
            //
            this._ClientAnnotation.Image = global::WeldaRex.Properties.Resources.refresh;
            this._ClientAnnotation.Location = new System.Drawing.Point(638, 159);
            this._ClientAnnotation.Name = "_ClientAnnotation";
            this._ClientAnnotation.Size = new System.Drawing.Size(53, 22);
            this._ClientAnnotation.TabIndex = 30;
            this._ClientAnnotation.UseVisualStyleBackColor = true;
            this._ClientAnnotation.Click += new System.EventHandler(this.PostInstance);
            //
            // paramAnnotation
            //
            this.paramAnnotation.Location = new System.Drawing.Point(410, 159);
            this.paramAnnotation.Name = "paramAnnotation";
            this.paramAnnotation.ReadOnly = true;
            this.paramAnnotation.Size = new System.Drawing.Size(221, 22);
            this.paramAnnotation.TabIndex = 29;
            //
            // _QueueAnnotation
            //
            this._QueueAnnotation.Location = new System.Drawing.Point(183, 159);
            this._QueueAnnotation.Name = "_QueueAnnotation";
            this._QueueAnnotation.ReadOnly = true;
            this._QueueAnnotation.Size = new System.Drawing.Size(221, 22);
            this._QueueAnnotation.TabIndex = 28;
            //
            // m_EventAnnotation
            //
            this.m_EventAnnotation.AutoSize = true;
            this.m_EventAnnotation.Location = new System.Drawing.Point(24, 162);
            this.m_EventAnnotation.Name = "m_EventAnnotation";
            this.m_EventAnnotation.Size = new System.Drawing.Size(77, 12);
            this.m_EventAnnotation.TabIndex = 27;
            this.m_EventAnnotation.Text = "TX Command:";
            //
            // _ExporterAnnotation
            //
            this._ExporterAnnotation.Location = new System.Drawing.Point(143, 131);
            this._ExporterAnnotation.Name = "_ExporterAnnotation";
            this._ExporterAnnotation.Size = new System.Drawing.Size(34, 22);
            this._ExporterAnnotation.TabIndex = 26;
            // Default argument byte for the customer version row; the default request is {
            // CBC2_READ_IMAGE_SUB_VERSION, 1 }.
            this._ExporterAnnotation.Text = "1";
            //
            // m_PrototypeAnnotation
            //
            this.m_PrototypeAnnotation.Image = global::WeldaRex.Properties.Resources.refresh;
            this.m_PrototypeAnnotation.Location = new System.Drawing.Point(638, 131);
            this.m_PrototypeAnnotation.Name = "m_PrototypeAnnotation";
            this.m_PrototypeAnnotation.Size = new System.Drawing.Size(53, 22);
            this.m_PrototypeAnnotation.TabIndex = 25;
            this.m_PrototypeAnnotation.UseVisualStyleBackColor = true;
            this.m_PrototypeAnnotation.Click += new System.EventHandler(this.ReflectInstance);
            //
            // writerAnnotation
            //
            this.writerAnnotation.Location = new System.Drawing.Point(410, 131);
            this.writerAnnotation.Name = "writerAnnotation";
            this.writerAnnotation.ReadOnly = true;
            this.writerAnnotation.Size = new System.Drawing.Size(221, 22);
            this.writerAnnotation.TabIndex = 24;
            //
            // m_RecordAnnotation
            //
            this.m_RecordAnnotation.Location = new System.Drawing.Point(183, 131);
            this.m_RecordAnnotation.Name = "m_RecordAnnotation";
            this.m_RecordAnnotation.ReadOnly = true;
            this.m_RecordAnnotation.Size = new System.Drawing.Size(221, 22);
            this.m_RecordAnnotation.TabIndex = 23;
            //
            // codeAnnotation
            //
            this.codeAnnotation.AutoSize = true;
            this.codeAnnotation.Location = new System.Drawing.Point(24, 134);
            this.codeAnnotation.Name = "codeAnnotation";
            this.codeAnnotation.Size = new System.Drawing.Size(108, 12);
            this.codeAnnotation.TabIndex = 22;
            this.codeAnnotation.Text = "RSP Power Vlotage:";
            //
            // _SetterAnnotation
            //
            this._SetterAnnotation.AutoSize = true;
            this._SetterAnnotation.Location = new System.Drawing.Point(440, 26);
            this._SetterAnnotation.Name = "_SetterAnnotation";
            this._SetterAnnotation.Size = new System.Drawing.Size(31, 12);
            this._SetterAnnotation.TabIndex = 21;
            this._SetterAnnotation.Text = "Value";
            //
            // _ContainerAnnotation
            //
            this._ContainerAnnotation.AutoSize = true;
            this._ContainerAnnotation.Location = new System.Drawing.Point(234, 26);
            this._ContainerAnnotation.Name = "_ContainerAnnotation";
            this._ContainerAnnotation.Size = new System.Drawing.Size(24, 12);
            this._ContainerAnnotation.TabIndex = 20;
            this._ContainerAnnotation.Text = "Hex";
            //
            // collectionAnnotation
            //
            this.collectionAnnotation.Image = global::WeldaRex.Properties.Resources.refresh;
            this.collectionAnnotation.Location = new System.Drawing.Point(638, 103);
            this.collectionAnnotation.Name = "collectionAnnotation";
            this.collectionAnnotation.Size = new System.Drawing.Size(53, 22);
            this.collectionAnnotation.TabIndex = 19;
            this.collectionAnnotation.UseVisualStyleBackColor = true;
            this.collectionAnnotation.Click += new System.EventHandler(this.CompareInstance);
            //
            // interpreterAnnotation
            //
            this.interpreterAnnotation.Image = global::WeldaRex.Properties.Resources.refresh;
            this.interpreterAnnotation.Location = new System.Drawing.Point(638, 41);
            this.interpreterAnnotation.Name = "interpreterAnnotation";
            this.interpreterAnnotation.Size = new System.Drawing.Size(53, 22);
            this.interpreterAnnotation.TabIndex = 18;
            this.interpreterAnnotation.UseVisualStyleBackColor = true;
            this.interpreterAnnotation.Click += new System.EventHandler(this.ChangeInstance);
            //
            // templateAnnotation
            //
            this.templateAnnotation.Location = new System.Drawing.Point(410, 103);
            this.templateAnnotation.Name = "templateAnnotation";
            this.templateAnnotation.ReadOnly = true;
            this.templateAnnotation.Size = new System.Drawing.Size(221, 22);
            this.templateAnnotation.TabIndex = 17;
            //
            // merchantAnnotation
            //
            this.merchantAnnotation.Location = new System.Drawing.Point(410, 41);
            this.merchantAnnotation.Name = "merchantAnnotation";
            this.merchantAnnotation.ReadOnly = true;
            this.merchantAnnotation.Size = new System.Drawing.Size(221, 22);
            this.merchantAnnotation.TabIndex = 16;
            //
            // configurationAnnotation
            //
            this.configurationAnnotation.Location = new System.Drawing.Point(410, 72);
            this.configurationAnnotation.Name = "configurationAnnotation";
            this.configurationAnnotation.ReadOnly = true;
            this.configurationAnnotation.Size = new System.Drawing.Size(221, 22);
            this.configurationAnnotation.TabIndex = 15;
            //
            // _StructAnnotation
            //
            this._StructAnnotation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._StructAnnotation.Controls.Add(this.strategyAnnotation);
            this._StructAnnotation.Controls.Add(this.m_CallbackAnnotation);
            this._StructAnnotation.Controls.Add(this.m_ValAnnotation);
            this._StructAnnotation.Controls.Add(this._MockAnnotation);
            this._StructAnnotation.Controls.Add(this._PrinterAnnotation);
            this._StructAnnotation.Location = new System.Drawing.Point(26, 201);
            this._StructAnnotation.Name = "_StructAnnotation";
            this._StructAnnotation.Size = new System.Drawing.Size(665, 108);
            this._StructAnnotation.TabIndex = 14;
            //
            // strategyAnnotation
            //
            this.strategyAnnotation.AutoSize = true;
            this.strategyAnnotation.Location = new System.Drawing.Point(21, 13);
            this.strategyAnnotation.Name = "strategyAnnotation";
            this.strategyAnnotation.Size = new System.Drawing.Size(135, 12);
            this.strategyAnnotation.TabIndex = 15;
            this.strategyAnnotation.Text = "Ret timeout（ms）：";
            //
            // m_CallbackAnnotation
            //
            this.m_CallbackAnnotation.AutoSize = true;
            // Starts checked, so every sender passes the byte 1 for this option by default.
            this.m_CallbackAnnotation.Checked = true;
            this.m_CallbackAnnotation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CallbackAnnotation.Location = new System.Drawing.Point(150, 69);
            this.m_CallbackAnnotation.Name = "m_CallbackAnnotation";
            this.m_CallbackAnnotation.Size = new System.Drawing.Size(117, 16);
            this.m_CallbackAnnotation.TabIndex = 19;
            this.m_CallbackAnnotation.Text = "Data present：";
            this.m_CallbackAnnotation.UseVisualStyleBackColor = true;
            //
            // m_ValAnnotation
            //
            this.m_ValAnnotation.Location = new System.Drawing.Point(165, 11);
            // The decimal(int[]) constructor takes lo, mid, hi and flags, so {4000,0,0,0} is 4000.
            // That cap keeps the later cast to ushort in range.
            this.m_ValAnnotation.Maximum = new decimal(new int[] {
            4000,
            0,
            0,
            0});
            this.m_ValAnnotation.Name = "m_ValAnnotation";
            this.m_ValAnnotation.Size = new System.Drawing.Size(105, 22);
            this.m_ValAnnotation.TabIndex = 17;
            // Default ret timeout of 1000, which DestroyInstance uses only for its first pass.
            this.m_ValAnnotation.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            //
            // _MockAnnotation
            //
            this._MockAnnotation.AutoSize = true;
            this._MockAnnotation.Location = new System.Drawing.Point(21, 43);
            this._MockAnnotation.Name = "_MockAnnotation";
            this._MockAnnotation.Size = new System.Drawing.Size(133, 12);
            this._MockAnnotation.TabIndex = 16;
            this._MockAnnotation.Text = "Data timeout（ms）：";
            //
            // _PrinterAnnotation
            //
            this._PrinterAnnotation.Location = new System.Drawing.Point(165, 41);
            this._PrinterAnnotation.Maximum = new decimal(new int[] {
            4000,
            0,
            0,
            0});
            this._PrinterAnnotation.Name = "_PrinterAnnotation";
            this._PrinterAnnotation.Size = new System.Drawing.Size(105, 22);
            this._PrinterAnnotation.TabIndex = 18;
            // Default data timeout of 100, sent unchanged on every request.
            this._PrinterAnnotation.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            //
            // getterAnnotation
            //
            this.getterAnnotation.Image = global::WeldaRex.Properties.Resources.refresh;
            this.getterAnnotation.Location = new System.Drawing.Point(638, 72);
            this.getterAnnotation.Name = "getterAnnotation";
            this.getterAnnotation.Size = new System.Drawing.Size(53, 22);
            this.getterAnnotation.TabIndex = 13;
            this.getterAnnotation.UseVisualStyleBackColor = true;
            this.getterAnnotation.Click += new System.EventHandler(this.ViewInstance);
            //
            // _GlobalAnnotation
            //
            this._GlobalAnnotation.Location = new System.Drawing.Point(183, 103);
            this._GlobalAnnotation.Name = "_GlobalAnnotation";
            this._GlobalAnnotation.ReadOnly = true;
            this._GlobalAnnotation.Size = new System.Drawing.Size(221, 22);
            this._GlobalAnnotation.TabIndex = 5;
            //
            // m_ServerAnnotation
            //
            this.m_ServerAnnotation.Location = new System.Drawing.Point(183, 41);
            this.m_ServerAnnotation.Name = "m_ServerAnnotation";
            this.m_ServerAnnotation.ReadOnly = true;
            this.m_ServerAnnotation.Size = new System.Drawing.Size(221, 22);
            this.m_ServerAnnotation.TabIndex = 4;
            //
            // _MappingAnnotation
            //
            this._MappingAnnotation.AutoSize = true;
            this._MappingAnnotation.Location = new System.Drawing.Point(24, 106);
            this._MappingAnnotation.Name = "_MappingAnnotation";
            this._MappingAnnotation.Size = new System.Drawing.Size(67, 12);
            this._MappingAnnotation.TabIndex = 3;
            this._MappingAnnotation.Text = "BD MAC Addr:";
            //
            // _ConfigAnnotation
            //
            this._ConfigAnnotation.AutoSize = true;
            this._ConfigAnnotation.Location = new System.Drawing.Point(24, 44);
            this._ConfigAnnotation.Name = "_ConfigAnnotation";
            this._ConfigAnnotation.Size = new System.Drawing.Size(61, 12);
            this._ConfigAnnotation.TabIndex = 2;
            this._ConfigAnnotation.Text = "Battery Status:";
            //
            // _SpecificationAnnotation
            //
            this._SpecificationAnnotation.Location = new System.Drawing.Point(183, 72);
            this._SpecificationAnnotation.Name = "_SpecificationAnnotation";
            this._SpecificationAnnotation.ReadOnly = true;
            this._SpecificationAnnotation.Size = new System.Drawing.Size(221, 22);
            this._SpecificationAnnotation.TabIndex = 1;
            //
            // filterAnnotation
            //
            this.filterAnnotation.AutoSize = true;
            this.filterAnnotation.Location = new System.Drawing.Point(24, 77);
            this.filterAnnotation.Name = "filterAnnotation";
            this.filterAnnotation.Size = new System.Drawing.Size(67, 12);
            this.filterAnnotation.TabIndex = 0;
            this.filterAnnotation.Text = "Device Name:";
            //
            // m_InvocationAnnotation
            //
            this.m_InvocationAnnotation.Location = new System.Drawing.Point(537, 463);
            this.m_InvocationAnnotation.Name = "m_InvocationAnnotation";
            this.m_InvocationAnnotation.Size = new System.Drawing.Size(78, 54);
            this.m_InvocationAnnotation.TabIndex = 26;
            this.m_InvocationAnnotation.Text = "Test";
            this.m_InvocationAnnotation.UseVisualStyleBackColor = true;
            // The Test button starts UpdateInstance, and the Stop button below calls
            // VisitInstance.
            this.m_InvocationAnnotation.Click += new System.EventHandler(this.UpdateInstance);
            //
            // proxyAnnotation
            //
            this.proxyAnnotation.Location = new System.Drawing.Point(621, 463);
            this.proxyAnnotation.Name = "proxyAnnotation";
            this.proxyAnnotation.Size = new System.Drawing.Size(78, 54);
            this.proxyAnnotation.TabIndex = 27;
            this.proxyAnnotation.Text = "Stop";
            this.proxyAnnotation.UseVisualStyleBackColor = true;
            this.proxyAnnotation.Click += new System.EventHandler(this.VisitInstance);
            //
            // TemplateVisitorResolver
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Test and Stop are added directly to the control rather than to the group box, so
            // CallInstance can disable the whole group while Stop stays usable.
            this.Controls.Add(this.proxyAnnotation);
            this.Controls.Add(this.m_AttributeAnnotation);
            this.Controls.Add(this.m_InvocationAnnotation);
            this.Name = "TemplateVisitorResolver";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(1060, 652);
            this.m_AttributeAnnotation.ResumeLayout(false);
            this.m_AttributeAnnotation.PerformLayout();
            this.identifierAnnotation.ResumeLayout(false);
            this.identifierAnnotation.PerformLayout();
            this._StructAnnotation.ResumeLayout(false);
            this._StructAnnotation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ValAnnotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._PrinterAnnotation)).EndInit();
            this.ResumeLayout(false);
        }

        #region Addional Subroutine
        /// <summary>
        /// Parameterless wrappers that fit the ThreadStart delegate, so the click handlers can hand
        /// a fixed command to a new Thread.
        /// </summary>
        private void ConcatInstance() => PublishInstance(CBC_Commands.CBC2_GET_BAT_VOLTAGE);
        private void InitInstance() => PublishInstance(CBC_Commands.CBC2_READ_BD_NAME);
        private void AssetInstance() => PublishInstance(CBC_Commands.CBC2_READ_BD_ADDR);
        /// <summary>
        /// Entry point of the test-loop thread that UpdateInstance starts directly.
        /// </summary>
        private void DefineInstance() => DestroyInstance();
        #endregion
    }
}
