/*
 * Drives a BLE adapter over a serial port using length-prefixed binary packets. Public methods
 * build a command from a message-type byte, a payload length, a class byte, a command id and a
 * payload, write it, and usually block until the receive thread sees the matching response or
 * event. OnDataReceived runs on the serial port's event thread. It checks the packet at the start
 * of each read against the expectations stored by SendCommand and read_by_type, wakes waiting
 * callers with Monitor.Pulse, and feeds every byte to m_AdapterObserver, whose handlers fill the
 * per-connection attribute and handle tables. Calls share one expectation object per kind, so each
 * request/wait pair must finish before the next one starts.
 */
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Responses.Connection;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace WeldaRex.ble112
{
    public class BLE112DevObj
    {
        /// <summary>
        /// Every received byte is passed to this object's VisitResolver, and the typed handlers in
        /// this class are registered on it in the constructor.
        /// </summary>
        public LantaDex.Objects.CallbackCustomerObject m_AdapterObserver = new LantaDex.Objects.CallbackCustomerObject();
        /// <summary>
        /// 遥控串口
        /// </summary>
        private SerialPort _SerialPort = null;
        private LogBinMsg m_Logger = LogBinMsg.getLog();
        /// <summary>
        /// State for ConnectDirect: the address being connected, whether a matching status event
        /// has arrived, and the connection handle that event reported.
        /// </summary>
        private RegHelper m_ConnectState = new RegHelper();
        static readonly byte[] s_WriteUuid = new byte[] { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x11, 0xB5, 0x57, 0x41 };
        static readonly byte[] s_NotifyUuid = new byte[] { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x12, 0xB5, 0x57, 0x41 };
        static readonly byte[] s_AwcsWriteUuid = new byte[] { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x11, 0xB6, 0x57, 0x41 };
        static readonly byte[] s_AwcsNotifyUuid = new byte[] { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x12, 0xB6, 0x57, 0x41 };
        /// <summary>
        /// Keyed by connection handle. Only connections that find_information has registered here
        /// get their discovered attributes recorded.
        /// </summary>
        private Dictionary<byte, List<FindInformationFoundEventArgs>> m_AttributeLists = new Dictionary<byte, List<FindInformationFoundEventArgs>>();
        /// <summary>
        /// The four handle tables are keyed by connection handle. Each value is the byte form of a
        /// characteristic handle, appended unchanged after the connection byte of a write command.
        /// </summary>
        private Dictionary<byte, byte[]> m_WriteHandles = new Dictionary<byte, byte[]>();
        private Dictionary<byte, byte[]> m_NotifyHandles = new Dictionary<byte, byte[]>();
        private Dictionary<byte, byte[]> m_AwcsWriteHandles = new Dictionary<byte, byte[]>();
        private Dictionary<byte, byte[]> m_AwcsNotifyHandles = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Connection handles taken from class-3/command-4 events in OnDataReceived. The list is
        /// cleared at the start of each connect.
        /// </summary>
        internal List<byte> m_RefObserver = new List<byte>();
        /// <summary>
        /// Event expectation (connection, flag, result) used by WaitForEvent and read_by_type.
        /// </summary>
        private FacadeHelper m_EventState = new FacadeHelper();
        /// <summary>
        /// Response expectation (class, command id, flag, payload) set by SendCommand and filled by
        /// OnDataReceived.
        /// </summary>
        private PageAdvisorRule m_ResponseState = new PageAdvisorRule();
        public delegate void ObjectAnnotationStub(byte connection, byte[] data);
        /// <summary>
        /// Raised with the connection and value of each attribute event whose type is 1.
        /// </summary>
        public event ObjectAnnotationStub tagObserver;
        public BLE112DevObj()
        {
            _SerialPort = new SerialPort();

            // RTS/CTS flow control at 115200 baud, 8 data bits, no parity, one stop bit. Both
            // buffers are 409600 bytes.
            _SerialPort.Handshake = Handshake.RequestToSend;
            _SerialPort.BaudRate = 115200;
            _SerialPort.DataBits = 8;
            _SerialPort.StopBits = StopBits.One;
            _SerialPort.Parity = Parity.None;
            _SerialPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
            _SerialPort.ReadBufferSize = 409600;
            _SerialPort.WriteBufferSize = 409600;

            m_AdapterObserver.StopResolver(new StatusEventHandler(OnConnectionStatus));
            m_AdapterObserver.PostResolver(new DisconnectEventHandler(OnConnectionChanged));
            m_AdapterObserver.LogoutResolver(new FindInformationFoundEventHandler(OnInformationFound));
            m_AdapterObserver.AssetResolver(new ProcedureCompletedEventHandler(OnProcedureCompleted));
            m_AdapterObserver.OrderResolver(new AttributeValueEventHandler(OnAttributeEvent));
        }
        public bool isOpen()
        {
            return _SerialPort != null && _SerialPort.IsOpen;
        }
        /// <summary>
        /// Handles attribute-value events. Type 1 is forwarded to tagObserver. Type 3 for the
        /// connection read_by_type is waiting on stores the attribute handle as the read result.
        /// </summary>
        void OnAttributeEvent(Object key, AttributeValueEventArgs ord)
        {
            const int CODE_OUTGOING_DATA = 1;
            const int CODE_CMD_COMPLETE = 3;

            bool flag = ord.type == CODE_OUTGOING_DATA;
            if (flag && tagObserver != null)
            {
                tagObserver(ord.connection, ord.value);
            }

            //gatt_read_by_type_rsp.
            if (ord.type == CODE_CMD_COMPLETE)
            {
                // Only the connection recorded by read_by_type is accepted, so events for other
                // connections cannot overwrite the pending result.
                if (m_EventState._MethodHelper == ord.connection)
                {
                    m_EventState.reponseHelper = BitConverter.GetBytes(ord.atthandle);
                }
                m_Logger.log($"Receive command complete event, CMD={ord.connection}, Status={ord.atthandle.ToString("X")},handle={flag.ToString()}, cmd_response={BitConverter.ToString(ord.value)}");
            }
        }
        /// <summary>
        /// Adds each discovered attribute to the list that find_information registered for its
        /// connection, and remembers the handles of the recognised write and notify
        /// characteristics.
        /// </summary>
        void OnInformationFound(Object sender, FindInformationFoundEventArgs token)
        {
            m_Logger.log($"Receive attribure changes, CONN={token.connection}, Handle={token.chrhandle.ToString("X")}, data={BitConverter.ToString(token.uuid)}");
            if (m_AttributeLists.ContainsKey(token.connection))
            {
                var info = m_AttributeLists[token.connection];
                info.Add(token);
                // The write and notify characteristics are matched by either a 2-byte or a 16-byte
                // UUID. The AWCS pair is matched only by its 16-byte form, in a separate if so it
                // can be recorded next to a normal match.
                if (token.uuid.SequenceEqual(new byte[] { 0x11, 0xB5 }) || token.uuid.SequenceEqual(s_WriteUuid))
                {
                    m_WriteHandles[token.connection] = BitConverter.GetBytes(token.chrhandle);
                }
                else if (token.uuid.SequenceEqual(new byte[] { 0x12, 0xB5 }) || token.uuid.SequenceEqual(s_NotifyUuid))
                {
                    m_NotifyHandles[token.connection] = BitConverter.GetBytes(token.chrhandle);
                }
                if (token.uuid.SequenceEqual(s_AwcsWriteUuid))
                {
                    m_AwcsWriteHandles[token.connection] = BitConverter.GetBytes(token.chrhandle);
                }
                else if (token.uuid.SequenceEqual(s_AwcsNotifyUuid))
                {
                    m_AwcsNotifyHandles[token.connection] = BitConverter.GetBytes(token.chrhandle);
                }
            }
        }
        /// <summary>
        /// Wakes the find_information caller waiting on this connection's list. If no list is
        /// registered for the connection, the event is ignored.
        /// </summary>
        void OnProcedureCompleted(Object sender, ProcedureCompletedEventArgs cont)
        {
            if (m_AttributeLists.ContainsKey(cont.connection))
            {
                var places = m_AttributeLists[cont.connection];
                lock (places)
                {
                    Monitor.Pulse(places);
                }
            }
        }
        private void OnConnectionStatus(object sender, StatusEventArgs status)
        {
            // Both bits 0 and 2 must be set. For example, flags 0x05 and 0x07 pass, while 0x01 and
            // 0x04 do not.
            bool flag = (status.flags & 5) == 5;
            m_Logger.log($"Receive HOST_RESOLVED event, Address={BitConverter.ToString(status.address)}" + (flag ? ", Wait_Service_Resolution." : ""));

            if (flag)
            {
                // Only the address ConnectDirect is waiting for counts. Status events for other
                // devices are just logged.
                if (Utils.isSame(m_ConnectState.m_MessageHelper, status.address))
                {
                    m_ConnectState._ProccesorHelper = status.connection;
                    m_ConnectState._ModelHelper = true;
                    // Drops any write handle left from an earlier link that used this connection
                    // number, so stale handles are not reused before find_information runs again.
                    if (m_WriteHandles.ContainsKey(status.connection))
                    {
                        m_WriteHandles.Remove(status.connection);
                    }
                    // The flag is set before pulsing because Pulse is not remembered.
                    // ConnectDirect checks the flag first and waits only if the event has not yet
                    // arrived.
                    lock (m_ConnectState)
                    {
                        Monitor.Pulse(m_ConnectState);
                    }
                }
            }
        }
        private void OnConnectionChanged(object sender, DisconnectEventArgs state)
        {
            m_Logger.log($"Rceive Connected state changes,CONN_handle={state.connection}, status={state.result}");
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="commandName"></param>
        private void SendCommand(byte[] data, string commandName)
        {
            // Clears both flags and the previous payload and records the expected class (byte 2)
            // and command id (byte 3) before writing. A reply that arrives right after Write
            // therefore matches the new request and cannot be confused with an old one.
            m_ResponseState._RegistryHelper = false;
            m_ResponseState.contextHelper = data[2];
            m_ResponseState.classHelper = data[3];
            m_ResponseState.m_IndexerHelper = null;
            m_EventState._ManagerHelper = false;
            _SerialPort.Write(data, 0, data.Length);
            m_Logger.log($"Request: {BitConverter.ToString(data)}({commandName})");
        }
        /// <summary>
        /// Sends a read-by-type request over the full handle range for a 16-bit type and waits for
        /// the response, then for the completion event. Returns the attribute handle recorded by
        /// OnAttributeEvent, or throws if nothing arrives within 2000 ms.
        /// </summary>
        public byte[] read_by_type(byte connection_handle, UInt16 uuid)
        {
            // BitConverter uses machine byte order, which is little-endian on common hardware, so
            // for example 0x2A00 becomes 00 2A.
            byte[] uuidValue = BitConverter.GetBytes(uuid);
            m_EventState._ManagerHelper = false;
            // Both OnAttributeEvent and the event check in OnDataReceived compare against this
            // connection.
            m_EventState._MethodHelper = connection_handle;
            // Set to null so that a non-null value afterwards proves a result arrived for this
            // request.
            m_EventState.reponseHelper = null;
            // The packet is 12 bytes, so the length byte 0x08 is 12 - 4. Every command here counts
            // only the bytes after the four-byte header.
            byte[] cmds = { 0x00, 0x08, 0x04, 0x02, connection_handle, 0x01, 0x00, 0xFF, 0xFF, 0x02, uuidValue[0], uuidValue[1] };
            SendCommand(cmds, "gatt_read_by_type");

            WaitForResponse();//等待命令应答
            if (WaitForEvent(2000) && m_EventState.reponseHelper != null)
            {
                return m_EventState.reponseHelper;
            }
            else throw new Exception("Could not retrieve UUID: 0x" + uuid.ToString("X"));
        }

        /// <summary>
        /// Same as read_by_type, but for a 128-bit type, using the default 3000 ms event timeout.
        /// </summary>
        public byte[] read_by_type_128bit(byte connection_handle, byte[] uuid128bit)
        {
            m_EventState._ManagerHelper = false;
            m_EventState._MethodHelper = connection_handle;
            m_EventState.reponseHelper = null;
            // The length byte 0x16 (22) matches only when uuid128bit holds 16 bytes: 10 + 16 - 4.
            byte[] cmds = { 0x00, 0x16, 0x04, 0x02, connection_handle, 0x01, 0x00, 0xFF, 0xFF, 0x10 };
            List<byte> _outs = new List<byte>();
            _outs.AddRange(cmds);
            _outs.AddRange(uuid128bit);
            cmds = _outs.ToArray();
            SendCommand(cmds, "gatt_read_by_type");

            WaitForResponse();//等待命令应答
            if (WaitForEvent() && m_EventState.reponseHelper != null)
            {
                return m_EventState.reponseHelper;
            }
            else throw new Exception("Could not retrieve UUID: 0x" + BitConverter.ToString(uuid128bit));
        }
        /// <summary>
        /// Registers a fresh attribute list for the connection, asks for every attribute in the
        /// full handle range, and waits until OnProcedureCompleted pulses the list or 5000 ms pass.
        /// The list is returned either way, holding whatever attributes arrived.
        /// </summary>
        public List<FindInformationFoundEventArgs> find_information(byte connection_handle)
        {
            List<FindInformationFoundEventArgs> list = new List<FindInformationFoundEventArgs>();
            // The list must be registered before sending, because OnInformationFound ignores
            // connections that have no list.
            m_AttributeLists[connection_handle] = list;
            byte[] cmds = { 0x00, 0x05, 0x04, 0x03, connection_handle, 0x01, 0x00, 0xFF, 0xFF };
            SendCommand(cmds, "gatt_find_information");
            WaitForResponse();//等待命令应答

            lock (list)
            {
                Monitor.Wait(list, 5000);
            }

            return list;
        }
        /// <summary>
        /// Builds a long-write packet of five header bytes, the handle, a 2-byte offset, a length
        /// byte and the data. With a 2-byte handle and 10 data bytes the packet is 20 bytes and
        /// byte 1 becomes 16. Waits for the completion event rather than the command response.
        /// </summary>
        public void write_prepare(byte connection, byte[] atthandle, UInt16 offset, byte[] cmds)
        {
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { 0x00, 0x00, 0x04, 0x09, connection });
            list.AddRange(atthandle);
            list.AddRange(BitConverter.GetBytes(offset));
            // The length is cast to a byte, so the data must be at most 255 bytes.
            list.Add((byte)cmds.Length);
            list.AddRange(cmds);
            byte[] bytes = list.ToArray();
            bytes[1] = (byte)(bytes.Length - 4);
            SendCommand(bytes, "gatt_write_attribute_long");
            WaitForEvent();
        }
        /// <summary>
        /// Writes one attribute value and waits up to 3000 ms for the response, ignoring a timeout.
        /// A 20-byte value with a 2-byte handle gives 5 + 2 + 1 + 20 = 28 bytes, so byte 1 is 24.
        /// </summary>
        public void write_attr(byte connection, byte[] chrhandle511, byte[] cmds)
        {
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { 0x00, 0x00, 0x04, 0x06, connection });
            list.AddRange(chrhandle511);
            list.Add((byte)cmds.Length);
            list.AddRange(cmds);
            byte[] bytes = list.ToArray();
            bytes[1] = (byte)(bytes.Length - 4);
            SendCommand(bytes, "gatt_write_attribute_value");

            WaitForResponse();//等待命令应答
        }
        /// <summary>
        /// Picks a handle in this order: the AWCS handle if is_awcs is set and one is known, then
        /// the discovered write handle, then the fixed default 03-00. The data is sent in pieces of
        /// at most 20 bytes, one blocking write each.
        /// </summary>
        public void write_attr(byte connection, byte[] cmds, bool is_awcs = false)
        {
            byte[] handle = { 0x03, 0x00 };
            if (m_WriteHandles.ContainsKey(connection))
            {
                handle = m_WriteHandles[connection];
            }
            if (is_awcs)
            {
                if (m_AwcsWriteHandles.ContainsKey(connection))
                {
                    handle = m_AwcsWriteHandles[connection];
                }
            }
            // For example, 45 bytes are sent as three writes of 20, 20 and 5 bytes, in order.
            if (cmds.Length > 20)
            {
                List<byte> list = new List<byte>();
                foreach (byte _byte in cmds)
                {
                    list.Add(_byte);
                    if (list.Count == 20)
                    {
                        write_attr(connection, handle, list.ToArray());
                        list.Clear();
                    }
                }
                if (list.Count > 0)
                {
                    write_attr(connection, handle, list.ToArray());
                }
            }
            else
            {
                write_attr(connection, handle, cmds);
            }
        }
        public void disconnect(byte handle)
        {
            // 0xFF is the "no connection" value that ConnectDirect also starts with, so it is
            // skipped without sending anything.
            if (handle == 0xff) return;
            byte[] cmds = { 0x00, 0x01, 0x03, 0x00, handle };
            SendCommand(cmds, "connection_disconnect");

            WaitForResponse();//等待命令应答
        }
        /// <summary>
        /// Connects, waits 400 ms, then discovers attributes. Throws if no write handle has been
        /// recorded for any connection. Returns the connection handle used by all other
        /// per-connection methods.
        /// </summary>
        public byte connect(byte[] bd_addr, byte addr_type)
        {
            m_RefObserver.Clear();

            byte connection_handle = ConnectDirect(bd_addr, addr_type);
            m_Logger.log($"Connect device address:  {BitConverter.ToString(bd_addr)} Connection_handle: {connection_handle}");
            System.Threading.Thread.Sleep(400);
            find_information(connection_handle);
            // The check uses the count across all connections, not a lookup for this one.
            if (m_WriteHandles.Count == 0) throw new Exception("Could not retrieve service handle.");
            m_Logger.log($"Hand_handle:  {BitConverter.ToString(m_WriteHandles[connection_handle])}");
            m_Logger.log($"Char_handle:  {BitConverter.ToString(m_NotifyHandles[connection_handle])}");
            m_Logger.log($"Is_awcs:  {isSupportAWCS().ToString()}");

            return connection_handle;
        }
        /// <summary>
        /// Sends a fixed 3-byte payload through the AWCS write handle when one is known, otherwise
        /// through the normal handle.
        /// </summary>
        public void AwakeRole(byte positionasset)
        {
            byte[] cmds = { 0x80, 0xC1, 0x00 };
            write_attr(positionasset, cmds, true);
        }

        public bool isSupportAWCS()
        {
            // Counts entries across all connections, not only the current one.
            return m_AwcsWriteHandles.Count > 0 && m_AwcsNotifyHandles.Count > 0;
        }
        /// <summary>
        /// Fixed latency 0 and timeout 1000. The packet is 4 + 1 + 2×4 = 13 bytes, matching length
        /// byte 0x09. Throws if no response arrives within 3000 ms.
        /// </summary>
        public void update_connection(byte connection, UInt16 conn_interval_min, UInt16 conn_interval_max)
        {
            const UInt16 timeout = 1000, latency = 0;
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { 0x00, 0x09, 0x03, 0x02 });
            list.Add(connection);
            list.AddRange(BitConverter.GetBytes(conn_interval_min));
            list.AddRange(BitConverter.GetBytes(conn_interval_max));
            list.AddRange(BitConverter.GetBytes(latency));
            list.AddRange(BitConverter.GetBytes(timeout));
            byte[] bytes = list.ToArray();
            SendCommand(bytes, "connection_update");

            if (!WaitForResponse()) throw new Exception("connection_update timeout.");
        }
        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="addressType">设备地址类型</param>
        /// <returns>返回connection_handle</returns>
        private byte ConnectDirect(byte[] address, byte addressType)
        {
            // Only 6-byte addresses are accepted.
            if (!(address.Length == 6))
                throw new Exception("Invalid address:" + BitConverter.ToString(address));

            // The expectation is set before sending, so OnConnectionStatus can recognise a status
            // event that arrives while this thread is still waiting for the command response.
            m_ConnectState._ModelHelper = false;
            m_ConnectState.m_MessageHelper = address;
            m_ConnectState._ProccesorHelper = 0xFF;

            /**Timing flags**/
            UInt16 scan_interval = 25;
            UInt16 scan_window = 30;

            /**Connection flags**/
            scan_interval = 19;
            // The first pair of values is overwritten here, so only 19 and 38 are sent.
            scan_window = 38;

            /**Connection Parameters**/
            UInt16 timeout = 1000, latency = 0;

            List<byte> _list = new List<byte>();
            // Length 0x0F (15) = 6 address bytes + 1 type byte + 4 two-byte values.
            _list.AddRange(new byte[] { 0x00, 0x0F, 0x06, 0x03 });
            _list.AddRange(address);
            _list.Add(addressType);
            _list.AddRange(BitConverter.GetBytes(scan_interval));
            _list.AddRange(BitConverter.GetBytes(scan_window));
            _list.AddRange(BitConverter.GetBytes(timeout));
            _list.AddRange(BitConverter.GetBytes(latency));
            byte[] bytes = _list.ToArray();
            SendCommand(bytes, "gap_connect_direct");

            WaitForResponse();//等待命令应答
            // Waits only if the status event has not been seen yet, because a Pulse sent before
            // the Wait would be lost.
            if (!m_ConnectState._ModelHelper)
            {
                lock (m_ConnectState)
                {
                    Monitor.Wait(m_ConnectState, 5000);
                }
            }

            // Returns the handle taken from the status event. Otherwise the attempt is logged and
            // an exception carrying the address is thrown.
            if (m_ConnectState._ModelHelper) return m_ConnectState._ProccesorHelper;
            m_Logger.writeText($"Connect device address:  {BitConverter.ToString(address)} Connection_handle: {m_ConnectState._ProccesorHelper.ToString()}");
            throw new Exception("Could not connect to device, " + Utils.getBdAddrText(address));
        }
        /// <summary>
        /// Sends two commands built by m_AdapterObserver, in this order, waiting up to 3000 ms for
        /// each response and ignoring timeouts.
        /// </summary>
        public void MapRole()
        {
            byte[] cmds = m_AdapterObserver.DeleteResolver(200, 200, 1);
            SendCommand(cmds, "gap_set_scan_parameters");
            WaitForResponse();//等待命令应答
            cmds = m_AdapterObserver.CreateResolver(0x02);
            SendCommand(cmds, "gap_discover/gap_set_mode");
            WaitForResponse();//等待命令应答
        }

        /// <summary>
        /// Returns true once the completion event for m_EventState's connection has been seen, or
        /// false after the timeout. The flag is checked before waiting because it may already be
        /// set.
        /// </summary>
        private bool WaitForEvent(int timeout = 3000)
        {
            if (!m_EventState._ManagerHelper)
            {
                lock (m_EventState)
                {
                    //防止SerialPort没有响应
                    Monitor.Wait(m_EventState, timeout);
                }
            }
            return m_EventState._ManagerHelper;
        }
        /// <summary>
        /// Returns true once a response matching SendCommand's expected class and command id has
        /// arrived, or false after the timeout.
        /// </summary>
        private bool WaitForResponse(int timeout = 3000)
        {
            if (!m_ResponseState._RegistryHelper)
            {
                lock (m_ResponseState)
                {
                    //防止SerialPort没有响应
                    Monitor.Wait(m_ResponseState, timeout);
                }
            }
            return m_ResponseState._RegistryHelper;
        }
        /// <summary>
        /// Sends without waiting. The matching response only sets the flag, which the next
        /// SendCommand clears.
        /// </summary>
        public void GetRole()
        {
            byte[] cmds = { 0x00, 0x00, 0x06, 0x04 };
            SendCommand(cmds, "supported_commands");
        }

        /// <summary>
        /// Also sends without waiting for a response.
        /// </summary>
        public void reset()
        {
            byte[] cmds = { 0x00, 0x01, 0x00, 0x00, 0x01 };
            SendCommand(cmds, "gap_set_adv_data");
        }
        /// <summary>
        /// Opening must happen before any command is sent, because SendCommand writes to the port
        /// directly.
        /// </summary>
        public void open(string portName)
        {
            _SerialPort.PortName = portName;
            _SerialPort.Open();
            util.SerialEvents.watch(_SerialPort);

            // Drops bytes buffered so far so they are not parsed as replies to the first command.
            _SerialPort.DiscardInBuffer();
            _SerialPort.DiscardOutBuffer();
            Console.WriteLine("Open Port:" + _SerialPort.PortName);
            m_Logger.log("Open Port:" + _SerialPort.PortName);
        }
        public void close()
        {
            _SerialPort.Close();
            Console.WriteLine("Close Port:" + _SerialPort.PortName);
            m_Logger.log("Close Port:" + _SerialPort.PortName);
        }
        /// <summary>
        /// Runs on the serial port's event thread. Reads whatever is available, checks the packet
        /// at offset 0 against the pending response and event expectations, records connections
        /// reported by class-3/command-4 events, logs the bytes, then passes every byte to
        /// m_AdapterObserver.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            SerialPort port = (SerialPort)sender;
            //读数据
            int length = port.BytesToRead;
            if (length == 0) return;
            byte[] bytes = new byte[length];
            int readLen = port.Read(bytes, 0, length);
            if (readLen == 0) return;
            if (readLen != length) Array.Resize(ref bytes, readLen);

            // The response is accepted only if the class and command id match and the read holds
            // at least the declared length. For example, with byte 1 = 0x02 at least 6 bytes are
            // required.
            if (bytes.Length >= 4 && bytes[0] == 0x00)//收到数据命令回应
            {
                int tmp_length = bytes[1] + 4;
                if (bytes[2] == m_ResponseState.contextHelper && bytes[3] == m_ResponseState.classHelper && !(bytes.Length < tmp_length))
                {
                    m_ResponseState.m_IndexerHelper = bytes;
                    m_ResponseState._RegistryHelper = true;
                    lock (m_ResponseState)
                    {
                        //防止SerialPort没有响应
                        Monitor.Pulse(m_ResponseState);
                    }
                }
            }
            else if (bytes.Length >= 4 && bytes[0] == 0x80)
            {
                int event_length = bytes[1] + 4;
                // The completion event must carry the pending connection in byte 4 and zero in
                // bytes 5 and 6. Then the flag is set before the pulse, which WaitForEvent relies
                // on.
                if (bytes[2] == m_EventState._TokenHelper && bytes[3] == m_EventState.m_UtilsHelper
                    && bytes.Length >= event_length && bytes[4] == m_EventState._MethodHelper && bytes[5] == 0x00 && bytes[6] == 0x00)
                {
                    m_EventState._ManagerHelper = true;
                    lock (m_EventState)
                    {
                        //防止SerialPort没有响应
                        Monitor.Pulse(m_EventState);
                    }
                }
                // The connection and a 16-bit value are read from bytes 4 to 6, so at least 7
                // bytes are needed.
                if (!(bytes.Length < 7))
                {
                    if (bytes[2] == 3 && bytes[3] == 4)
                    {
                        byte connection_handle = bytes[4];
                        // Read in machine byte order, so bytes 5 and 6 of 16 02 give 0x0216 on
                        // little-endian hardware. Every value adds the connection; only two of
                        // them get an extra log line.
                        UInt16 command = BitConverter.ToUInt16(bytes, 5);
                        if (command == 0x0216)
                        {
                            m_Logger.log($"Discover device connection:{connection_handle}");
                        }
                        else if (command == 0x023E)
                        {
                            m_Logger.log($"Discover provision device connection:{connection_handle}");
                        }
                        m_Logger.log($"Add connection:{connection_handle}");
                        m_RefObserver.Add(connection_handle);
                    }
                }
            }
            string log = BitConverter.ToString(bytes);
            if (log.StartsWith("80-06"))
            {
                log += " (API Message)";
            }
            else if (log.StartsWith("00-06-04"))
            {
                log += " (Response)";
            }
            else if (log.StartsWith("80-03-00"))
            {
                log += " (Event Message)";
            }

            m_Logger.log("Receive:" + log);
            // The whole read, including any later packets in it, goes to the parser one byte at a
            // time.
            for (int i = 0; i < bytes.Length; i++)
            {
                m_AdapterObserver.VisitResolver(bytes[i]);
            }
        }
        /// <summary>
        /// 获取连接信号强度(RSSI)
        /// </summary>
        /// <returns></returns>
        public sbyte CollectRole(byte previous_setup)
        {
            byte[] cmds = { 0x00, 0x01, 0x03, 0x01, previous_setup };
            SendCommand(cmds, "connection_get_rssi");
            if (WaitForResponse())//等待命令应答
            {
                if (m_ResponseState.m_IndexerHelper != null && !(m_ResponseState.m_IndexerHelper.Length < 6))
                {
                    sbyte value = (sbyte)m_ResponseState.m_IndexerHelper[5];
                    m_Logger.writeText($"RSSI: {value.ToString()}");
                    return value;
                }
            }
            return SByte.MinValue;
        }
        /// <summary>
        /// Filled by ConnectDirect and OnConnectionStatus. ConnectDirect locks this object and
        /// waits on it.
        /// </summary>
        public class RegHelper
        {
            public bool _ModelHelper = false;
            public byte[] m_MessageHelper = new byte[0];
            public byte _ProccesorHelper;
        }
        /// <summary>
        /// Defaults expect event class 4, id 1 and no connection (0xFF). read_by_type sets the
        /// connection, and OnAttributeEvent stores the result.
        /// </summary>
        private class FacadeHelper
        {
            public bool _ManagerHelper = false;
            public byte _TokenHelper = 4;
            public byte m_UtilsHelper = 1;
            public byte _MethodHelper = 0xFF;
            public byte[] reponseHelper = new byte[0];
        }
        /// <summary>
        /// Written by SendCommand and OnDataReceived. WaitForResponse locks this object and waits
        /// on it.
        /// </summary>
        private class PageAdvisorRule
        {
            public bool _RegistryHelper = false;
            public byte contextHelper;
            public byte classHelper;
            public byte[] m_IndexerHelper;
        }
    }
}
