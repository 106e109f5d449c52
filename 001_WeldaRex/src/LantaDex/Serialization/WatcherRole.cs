/*
 * Shares one SerialPort between a PredicateListenerMap reader and a RepositoryAdvisorMapper, and
 * chooses which of them gets the port's incoming bytes and register writes. _AttributeRole is the
 * switch: false sends data to the reader's parser and allows LogoutBase, while true sends it to
 * the mapper's annotation handler and allows CalcBase. DestroyBase or UpdateBase must open the
 * port first. Opening resets both sides, selects the reader and hooks the data and error events.
 * NewBase then stops the reader and moves to the mapper, and RunBase closes the port and goes back
 * to the reader side.
 */
using LantaDex.Models;
using System;
using System.IO.Ports;
using System.Threading;
using WeldaRex.Filters;
using WeldaRex.Mappers;
using WeldaRex.Maps;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Serialization
{
    public class WatcherRole
    {
        /// <summary>
        /// Created once per constructor and handed to both front ends; later calls only
        /// reconfigure, reopen or close it.
        /// </summary>
        private SerialPort m_WorkerRole;

        /// <summary>
        /// Logger that receives every log line and error report in this class.
        /// </summary>
        protected HelperField _ParameterRole;
        /// <summary>
        /// Last requested port name; UpdateBase reopens with it, and only the second constructor
        /// presets it.
        /// </summary>
        private string m_ComposerRole;
        /// <summary>
        /// Baud rate passed to DestroyBase, overwritten with the port's value after a successful
        /// open.
        /// </summary>
        private int predicateRole;
        private PredicateListenerMap m_AccountRole;
        private RepositoryAdvisorMapper m_PropertyRole;

        /// <summary>
        /// Set to -1 by both constructors and not otherwise changed here.
        /// </summary>
        public int _PolicyRole;

        /// <summary>
        /// Routing switch: false means the reader side is active, true means the mapper side is
        /// active.
        /// </summary>
        public bool _AttributeRole;

        /// <summary>
        /// Read by SelectBase and written by StopBase; starts as true.
        /// </summary>
        private bool _GlobalRole;

        #region BaseFunction

        /// <summary>
        /// 取得自動鍵入狀態
        /// </summary>
        /// <returns>現行模式</returns>
        public bool SelectBase()
        {
            return _GlobalRole;
        }
        /// <summary>
        /// 設置自動模式
        /// </summary>
        /// <param name="testconfig">手動動模式</param>
        public void StopBase(bool testconfig)
        {
            _GlobalRole = testconfig;
        }

        /// <summary>
        /// 獲得裝置名
        /// </summary>
        /// <returns>裝置名</returns>
        public string InitBase()
        {
            return m_WorkerRole?.PortName ?? "";
        }
        /// <summary>
        /// 是否開啟
        /// </summary>
        /// <returns></returns>
        public bool ReflectBase()
        {
            return ((m_WorkerRole != null) && m_WorkerRole.IsOpen);
        }
        #endregion

        /// <summary>
        /// 獲取指令結構
        /// </summary>
        /// <returns></returns>
        public PredicateListenerMap.DicAdapter DefineBase()
        {
            // The constructors assign the result of this same call to the mapper's
            // m_MethodAdvisor.
            return m_AccountRole.SearchBase();
        }

        /// <summary>
        /// 獲取讀取器
        /// </summary>
        /// <returns>指令結構</returns>
        /// <exception cref="Exception"></exception>
        public PredicateListenerMap LogoutBase()
        {
            // The reader may only be fetched while the reader side is active.
            if (_AttributeRole) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(178566));
            return m_AccountRole;
        }
        public RepositoryAdvisorMapper CalcBase()
        {
            // The mirror check of LogoutBase: the mapper is only available after NewBase has
            // switched sides.
            if (_AttributeRole==false) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(178656));
            return m_PropertyRole;
        }
        /// <summary>
        /// 獲取當前有效外圍設備
        /// </summary>
        /// <returns>外圍設備</returns>
        public ReaderSerializer RestartBase()
        {
            // Both front ends are returned as ReaderSerializer, so callers such as VisitBase act
            // on whichever side is active.
            if (_AttributeRole) return m_PropertyRole;
            return m_AccountRole;
        }
		
		/// <summary>
        /// 初始化
        /// </summary>
        public WatcherRole()
        {
            InvocationVisitorResolver.PopFilter();

            _ParameterRole = HelperField.CalculateError();
            _PolicyRole = -1;
            _AttributeRole = false;
            _GlobalRole = true;
				
            // The port must exist before either front end, because each one receives it in its
            // constructor.
            m_WorkerRole = new SerialPort();
            m_PropertyRole = new RepositoryAdvisorMapper(m_WorkerRole);
            m_AccountRole = new PredicateListenerMap(m_WorkerRole);

            // Links the mapper to the reader's adapter, so resets in DestroyBase and RunBase reach
            // it through both paths.
            m_PropertyRole.m_MethodAdvisor = m_AccountRole.SearchBase();

            _AttributeRole = false;
        }
        public WatcherRole(string FastBoldForegroundColor)
        {
            InvocationVisitorResolver.PopFilter();

            _ParameterRole = HelperField.CalculateError();
            _PolicyRole = -1;
            _AttributeRole = false;
            _GlobalRole = true;

            m_ComposerRole = FastBoldForegroundColor;
            m_WorkerRole = new SerialPort();
            m_PropertyRole = new RepositoryAdvisorMapper(m_WorkerRole);
            m_AccountRole = new PredicateListenerMap(m_WorkerRole);

            m_PropertyRole.m_MethodAdvisor = m_AccountRole.SearchBase();

            _AttributeRole = false;
        }
        /// <summary>
        /// 刷新連接
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void UpdateBase()
        {
            // Always reopens at 115200, whatever rate was used last. For example, after
            // DestroyBase("X", 9600), this call reopens at 115200. If no name was ever stored, the
            // null port name fails inside DestroyBase, which logs the error and rethrows it.
            DestroyBase(m_ComposerRole, 115200);
        }
        /// <summary>
        /// 刷新連接
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void DestroyBase(string value, int end_selection = 115200)
        {
            try
            {
                m_ComposerRole = value;
                predicateRole = end_selection;

                // Detaching first keeps repeated calls from attaching the handlers twice; removing
                // a handler that is not attached does nothing.
                m_WorkerRole.DataReceived -= PostBase;
                m_WorkerRole.ErrorReceived -= CallBase;
                // SerialPort rejects a PortName change while it is open, so the port is closed
                // first.
                if (m_WorkerRole.IsOpen)
                    m_WorkerRole.Close();

                m_WorkerRole.PortName = m_ComposerRole;
                m_WorkerRole.BaudRate = end_selection;
                m_WorkerRole.Parity = Parity.None;
                m_WorkerRole.StopBits = StopBits.One;

                // Buffer sizes can only be set on a closed port, so they are set before Open.
                m_WorkerRole.ReadBufferSize = 409600;
                _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14526) + m_WorkerRole.ReadBufferSize.ToString());
                m_WorkerRole.WriteBufferSize = 409600;
                _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14570) + m_WorkerRole.WriteBufferSize.ToString());

                m_WorkerRole.Open();
                _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14616));

                m_WorkerRole.WriteTimeout = 3000;
                m_WorkerRole.ReadTimeout = 3000;
                // Drops any stale bytes so the cleared parsers start from fresh data.
                m_WorkerRole.DiscardInBuffer();
                m_WorkerRole.DiscardOutBuffer();

                // Clears the state of both sides before any new data can arrive.
                m_AccountRole.SearchBase().DisableComparator();
                m_PropertyRole.m_MethodAdvisor.DisableComparator();
                m_AccountRole.ChangeParser();
                m_PropertyRole._ManagerAdvisor.CountAnnotation();

                _AttributeRole = false;

                // Handlers are attached only after the reset, so the first received bytes land in
                // cleared state.
                m_WorkerRole.DataReceived += PostBase;
                m_WorkerRole.ErrorReceived += CallBase;

                m_ComposerRole = m_WorkerRole.PortName;
                predicateRole = m_WorkerRole.BaudRate;

                m_AccountRole.m_InfoRole = m_ComposerRole;

                _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14156) + value + AnnotationAdvisorRule.AwakeSingleton(14172) + end_selection.ToString());
            }
            catch (Exception e)
            {
                // Closes the port and rethrows after logging. If the failure came before the
                // handlers were reattached, the events stay detached.
                if (m_WorkerRole != null)
                    m_WorkerRole.Close();
                _ParameterRole.CompareError(e);
                throw e;
            }
        }

        /// <summary>
        /// 錯誤發生
        /// </summary>
        /// <param name="last">發送方實例</param>
        /// <param name="group">事件參數</param>
        private void CallBase(object last, SerialErrorReceivedEventArgs group)
        {
            // Only logs the error type; it changes no routing or port state.
            _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(178746) + group.EventType.ToString());
        }

        /// <summary>
        /// Writes a fixed sequence of register calls through the active front end, chosen by the
        /// flag. Read and Null use the same addresses and third arguments, with Null writing zeros.
        /// Execution and Write differ only in the low values sent to the first three middle
        /// registers (4 for Execution, 2 for Write). A flag outside these four writes nothing.
        /// </summary>
        public void VisitBase(WeldaRex.Filters.Interpreter.ReflectionPermissionFlag reference)
        {
            var b = RestartBase();
            if (WeldaRex.Filters.Interpreter.ReflectionPermissionFlag.Read == reference)
            {
                b.common_write_register(0x4001CF78, 0x00008000, uint.MaxValue);
                b.common_write_register(0x4001CF7C, 0x200, 0x200);
                b.common_write_register(0x4001CF48, 0xf00, 0xf00);
                b.common_write_register(0x4001CF7C, 0x400, 0x400);
                b.common_write_register(0x4001CF50, 0xf00, 0xf00);
            }
            else if (reference == WeldaRex.Filters.Interpreter.ReflectionPermissionFlag.Execution)
            {
                // The calls run in this order: this register is cleared, four registers are
                // written, then it and its neighbour are set last.
                b.common_write_register(0x4001CF7C, 0x00000000, uint.MaxValue);

                b.common_write_register(0x4001CF60, 0x00000004, uint.MaxValue);
                b.common_write_register(0x4001CF64, 0x00000004, uint.MaxValue);
                b.common_write_register(0x4001CF68, 0x00008004, uint.MaxValue);
                b.common_write_register(0x4001CF6C, 0x00000100, uint.MaxValue);

                b.common_write_register(0x4001CF7C, 0x00000011, uint.MaxValue);
                b.common_write_register(0x4001CF78, 0x00008000, uint.MaxValue);
            }
            else if (WeldaRex.Filters.Interpreter.ReflectionPermissionFlag.Null == reference)
            {
                b.common_write_register(0x4001CF78, 0, uint.MaxValue);
                b.common_write_register(0x4001CF7C, 0, 0x200);
                b.common_write_register(0x4001CF48, 0, 0xf00);
                b.common_write_register(0x4001CF7C, 0, 0x400);
                b.common_write_register(0x4001CF50, 0, 0xf00);
            }
            else if (WeldaRex.Filters.Interpreter.ReflectionPermissionFlag.Write == reference)
            {
                b.common_write_register(0x4001CF7C, 0x00000000, uint.MaxValue);

                b.common_write_register(0x4001CF60, 0x00000002, uint.MaxValue);
                b.common_write_register(0x4001CF64, 0x00000002, uint.MaxValue);
                b.common_write_register(0x4001CF68, 0x00008002, uint.MaxValue);
                b.common_write_register(0x4001CF6C, 0x00000100, uint.MaxValue);

                b.common_write_register(0x4001CF7C, 0x00000011, uint.MaxValue);
                b.common_write_register(0x4001CF78, 0x00008000, uint.MaxValue);
            }
        }

        /// <summary>
        /// 連接裝置使其可以正常工作
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void NewBase()
        {
            // Fails if the mapper side is already active, so a second call needs RunBase or
            // DestroyBase in between.
            if (_AttributeRole) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(178790));

            // The reader is stopped before the switch, so it gets no bytes meant for the mapper.
            m_AccountRole.MoveBase(); // 停止讀取器
            m_AccountRole.CancelBase(); // 向讀取器傳送停止指令
            // From here PostBase sends incoming bytes to the mapper.
            _AttributeRole = true;
            
            m_WorkerRole.BaudRate = 115200;
            m_AccountRole._RulesRole.ExcludeParser();
            m_PropertyRole._ManagerAdvisor.CountAnnotation();
            m_WorkerRole.DiscardInBuffer();
            m_WorkerRole.DiscardOutBuffer();

            // Up to three attempts, each preceded by a 200 ms pause. If attempts 1 and 2 throw and
            // attempt 3 succeeds, the loop breaks. If attempt 3 also throws, that exception
            // escapes and the mapper side stays active.
            int maxTries = 3;
            int tryCount = 1;
            while (tryCount <= maxTries)
            {
                try
                {
                    Thread.Sleep(200);
                    _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(178826) + tryCount.ToString());
                    // CalcBase passes its check here because _AttributeRole was set to true above.
                    CalcBase().reset(1000);
                }
                catch (Exception ex)
                {
                    if (tryCount == maxTries)
                        throw ex;
                    else
                    {
                        tryCount++;
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// 數據收到
        /// </summary>
        /// <param name="param">發送方實例</param>
        /// <param name="map">事件參數</param>
        private void PostBase(object param, SerialDataReceivedEventArgs map)
        {
            // Reads exactly the byte count reported when the event fires; SerialPort raises
            // DataReceived on a secondary thread.
            var port = (SerialPort)param;
            int bytesToRead = port.BytesToRead;

            if (bytesToRead == 0) return;

            byte[] buffer = new byte[bytesToRead];
            int numBytes = port.Read(buffer, 0, bytesToRead);
            if (numBytes<=0) return;

            // A short read is reported as an error, and processing still continues.
            if (numBytes!=bytesToRead)
            {
                _ParameterRole.PublishError(AnnotationAdvisorRule.AwakeSingleton(16496) + m_ComposerRole + AnnotationAdvisorRule.AwakeSingleton(174876) + bytesToRead.ToString() +AnnotationAdvisorRule.AwakeSingleton(28612) +  numBytes.ToString());
            }

            try
            {
                // The routing switch decides which parser gets this chunk.
                if (_AttributeRole)
                {
                    // The hex dump is written only when the mapper side's own flag is set.
                    if (m_PropertyRole._ManagerAdvisor.m_RegistryAdvisor)
                        _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(16496) + m_ComposerRole + AnnotationAdvisorRule.AwakeSingleton(175022) + BitConverter.ToString(buffer));

                    m_PropertyRole._ManagerAdvisor.OrderAnnotation(buffer);
                }
                else
                {
                    // The same dump, gated by the reader side's flag.
                    if (m_AccountRole._RulesRole.m_StateRole)
                        _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(16496) + m_ComposerRole + AnnotationAdvisorRule.AwakeSingleton(175022) + BitConverter.ToString(buffer));

                    m_AccountRole._RulesRole.RemoveParser(buffer);
                }
            }
            catch (Exception exception)
            {
                // Parser exceptions are logged and kept inside the event handler.
                _ParameterRole.CompareError(exception);
            }
        }

        /// <summary>
        /// 關閉連接
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void RunBase()
        {
            if (m_WorkerRole == null) return;
            // The data handler is detached before closing, so no further bytes are dispatched.
            m_WorkerRole.DataReceived -= PostBase;
            _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14352) + m_ComposerRole);
            m_WorkerRole.Close();
            _ParameterRole.log(AnnotationAdvisorRule.AwakeSingleton(14396) + m_ComposerRole);

            // Returns to the reader side and clears both sides, so a later DestroyBase starts
            // clean.
            _AttributeRole = false;

            m_AccountRole.SearchBase().DisableComparator();
            m_PropertyRole.m_MethodAdvisor.DisableComparator();
        }
    }
}
