/*
 * Drives a Bluetooth controller on a serial port by building H4-framed packets by hand: HCI
 * commands start with 0x01 or 0x0B, and ACL data starts with 0x02. After sending, each method
 * blocks until the shared HciBleParser reports the matching reply. Every request goes through
 * write, which clears the parser's reply slots and records the opcode or connection handle to
 * match. One of three wait methods then sleeps on the parser's _res, _cp or _are object until the
 * parser sets IS_OK or the timeout expires. Incoming bytes arrive on the serial port's event
 * thread in serialport_DataReceived and are handed to HciBleParser.processing, so requests and
 * parsing meet only through those shared objects. Because write clears the single shared reply
 * slots, a second request started before the first finishes would wipe the reply the first is
 * waiting for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WeldaRex.ble267
{
    /// <summary>
    /// Implements ICommonRW on top of one serial port and one HciBleParser. Besides HCI plumbing it
    /// covers LE scanning, connecting and ATT discovery, fragmented attribute writes, and commands
    /// for registers, GPIO, flash, OTP, NVDS, licences, I2C, and radio and audio tests.
    /// </summary>
    public class BLE267Obj : WeldaRex.enum_struct.ICommonRW
    {
        #region ctor //------------------
        /// <summary>
        /// Only the SerialPort overload of the constructor can leave this null. In that case the
        /// PortName, Baudrate and isOpen getters report an empty string, 0 and false, and write
        /// throws an exception of its own.
        /// </summary>
        System.IO.Ports.SerialPort serialport;

        /// <summary>
        /// ATT MTU that MTU_exchange requests and requires back from the peer. With IsLongPacket
        /// set, write_attr_cmd_20 splits payloads into MTU_Size - 3 = 244-byte pieces, which leaves
        /// room for the 1-byte Write Command opcode and the 2-byte attribute handle.
        /// </summary>
        public const ushort MTU_Size = 247;

        private IDisconnectedListener _disconnectedListener;

        /// <summary>
        /// Filled lazily by readFileSystemTable with the chip ID from readChipID, then reused on
        /// later calls without reading the register again.
        /// </summary>
        public WeldaRex.boot_mode.DevObjBootCmd.DeviceInfo DevInfo;

        /// <summary>
        /// Static, so it applies to every instance at once. When true, connect performs the MTU
        /// exchange and write_attr_cmd_20 uses 244-byte fragments. When false, the exchange is
        /// skipped and fragments are 20 bytes.
        /// </summary>
        public static bool IsLongPacket = true;

        /// <summary>
        /// The listener goes to the parser, which is where disconnection events are decoded; this
        /// class only forwards it.
        /// </summary>
        public void setDisconnectedListener(IDisconnectedListener l)
        {
            HciBleParser.setDisconnectedListener(l);
        }

        /// <summary>
        /// Configures 8-N-1 framing at the given rate and subscribes serialport_DataReceived, which
        /// is how replies reach HciBleParser for objects built this way. The port itself stays
        /// closed until open is called.
        /// </summary>
        public BLE267Obj(int baud_rate = 921600)
        {
            serialport = new System.IO.Ports.SerialPort();

            serialport.BaudRate = baud_rate;
            serialport.DataBits = 8;
            serialport.StopBits = System.IO.Ports.StopBits.One;
            serialport.Parity = System.IO.Ports.Parity.None;

            serialport.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(serialport_DataReceived);
            //必须要改
            serialport.ReadBufferSize = 4096 * 100;
            // Both driver buffers become 4096 * 100 = 409,600 bytes. The read buffer has to hold
            // whatever arrives between two DataReceived callbacks, such as chains of 240-byte
            // flash read replies.
            serialport.WriteBufferSize = 4096 * 100;
        }

        /// <summary>
        /// Adopts a caller-supplied port as is. Baud rate, framing and buffer sizes stay as the
        /// caller set them, and serialport_DataReceived is not subscribed here, unlike in the other
        /// constructor.
        /// </summary>
        public BLE267Obj(System.IO.Ports.SerialPort sp)
        {
            serialport = sp;
        }
        /// <summary>
        /// Shared logger from LogBinMsg.getLog. Field initialisers like this one and HciBleParser
        /// run before either constructor body.
        /// </summary>
        private LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Public parser instance whose reply objects (_res, _cp, _are, _cr) also serve as the
        /// monitors the wait methods block on. It is created once per object and kept across close
        /// and reopen; open only clears its byte buffer.
        /// </summary>
        public HciBleParser HciBleParser = new HciBleParser();

        /// <summary>
        /// Attribute handle used by write_attr_cmd and as the default in write_attr_cmd_no_wait. It
        /// starts at 3 and is replaced by the handle connect discovers for the write
        /// characteristic.
        /// </summary>
        private ushort _handleWriteTo = 3;
        #endregion //------------------

        #region port open/close
        public string PortName
        {
            get {
                if (serialport == null)
                {
                    return "";
                }
                else
                {
                    return serialport.PortName;
                }
                
            }
        }

        public int Baudrate
        {
            get {
                if (serialport == null)
                {
                    return 0;
                }
                else
                {
                    return serialport.BaudRate;
                }
                
            }
        }

        public bool isOpen()
        {
            if (serialport == null)
            {
                return false;
            }
            else
            {
                return serialport.IsOpen;
            }
        }

        /// <summary>
        /// Sets the rate before the port opens, then leaves the rest of the work to open(portName).
        /// </summary>
        public void open(string portName, int baud_rate)
        {
            serialport.BaudRate = baud_rate;
            this.open(portName);
        }

        public void open(string portName)
        {
            // Clears the parser's byte buffer before opening, so a frame left half-parsed in a
            // previous session is dropped rather than joined to new traffic.
            HciBleParser.clearBuf();

            serialport.PortName = portName;
            // SerialPort.Open throws if the port is missing or busy. By then PortName has already
            // changed and the parser buffer is already cleared.
            serialport.Open();
            util.SerialEvents.watch(serialport);
            // Pending bytes in both directions are thrown away right after opening, so the first
            // request starts from empty driver buffers; anything the controller sent earlier is
            // lost.
            serialport.DiscardInBuffer();
            serialport.DiscardOutBuffer();

            System.Console.WriteLine("open_" + serialport.PortName);
            _log.log("open_" + serialport.PortName + ",BaudRate=" + serialport.BaudRate.ToString());

        }

        /// <summary>
        /// Closes the port but leaves the parser's reply slots and the discovered handles as they
        /// are.
        /// </summary>
        public void close()
        {
            serialport.Close();
            System.Console.WriteLine("close_" + serialport.PortName);
            _log.log("close_" + serialport.PortName);
        }
        #endregion

        #region ble connection
        /// <summary>
        /// Sends HCI Read RSSI for a 2-byte little-endian connection handle and decodes the value
        /// from the command-complete reply.
        /// </summary>
        public sbyte getRSSI(byte[] connection_handle)
        {
            //0x1405	Read RSSI Command
            const int OGF = 0x05;
            const ushort OCF = 0x0005;
            // Per the note above, OGF 0x05 and OCF 0x0005 form opcode 0x1405. BitConverter writes
            // it as 05 14 on little-endian hosts.
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Every command packet here starts with H4 type 0x01, followed by the opcode and a
            // length placeholder that is patched once the parameters are appended.
            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.AddRange(connection_handle);

            byte[] cmds = data.ToArray();
            // The length counts everything after the 4-byte header of type, opcode and length.
            // With a 2-byte handle the packet is 6 bytes, so this byte becomes 2. The same patch
            // appears in most command builders below.
            cmds[3] = (byte)(cmds.Length - 4);//length

            write(cmds, "HCI_CMD_ST_READ_RSSI");

            // A missing reply throws after 3 s. A non-zero status does not throw in
            // waitResponseOpCode, which is why the status is checked again below.
            waitResponseOpCode(3000);

            byte[] res = HciBleParser._res.buf;
            // The reply buffer must be 10 bytes, with status 0 at index 6 and the RSSI byte at
            // index 9. Any other shape, or a non-zero status, ends in the exception below.
            if (res != null && res.Length == 10 && res[6] == 0x00)
            {
                // The byte is reinterpreted as sbyte and negated; for example 0x3C becomes 60 and
                // then -60.
                return (sbyte)(-(sbyte)res[9]);
            }
            throw new Exception("getRSSI fail");
        }

        /// <summary>
        /// Sends an ATT Exchange MTU Request over ACL and requires the peer to answer with exactly
        /// MTU_Size, throwing otherwise. connect calls this only while IsLongPacket is set.
        /// </summary>
        public void MTU_exchange(byte[] connection_handle)
        {
            // This value fills the ACL data-length field: 4 bytes of L2CAP header plus the 3-byte
            // ATT PDU (opcode 0x02 and the 2-byte MTU) give 7.
            ushort OPCode = 0x0007;
            // This value fills the L2CAP length field, which is the 3-byte ATT PDU alone.
            ushort attribute_handle = 3;
            List<byte> lst = new List<byte>();
            lst.Add(0x02);
            lst.AddRange(connection_handle);
            lst.AddRange(BitConverter.GetBytes(OPCode));//Att_ocf
            lst.AddRange(BitConverter.GetBytes(attribute_handle));//AttributeHandle
            // L2CAP channel ID 0x0004, the attribute protocol channel, written little-endian.
            lst.AddRange(new byte[] { 0x04, 0x00 });
            lst.Add(0x02);
            lst.AddRange(BitConverter.GetBytes(MTU_Size));
            // Arms the parser's ATT-response slot for this connection with 0x03 (Exchange MTU
            // Response) before sending, so a reply processed right after the write already finds
            // the expectation in place.
            HciBleParser._are.set(connection_handle, 0x03);
            write(lst.ToArray(), "ATTR_OPCODE_Exchange_MTU_Request,MTU_size=" + MTU_Size.ToString("X"));

            // Two waits in order: first the ACL-level completion the parser records in _cp for
            // this handle, then the ATT response in _are. Either one throws on timeout, using the
            // parser's disconnection message when it has one.
            waitResponseAclDataPacket();

            waitResponseAclDataEvent(5000);

            // The parser stores the MTU from the response in _MTU_Size. Any other value, such as a
            // peer answering 0x17, aborts with that value shown in hex.
            if (MTU_Size != HciBleParser._MTU_Size)
            {
                throw new Exception("not support long packet, reply MTU_Size=" + HciBleParser._MTU_Size.ToString("X"));
            }
        }

        /// <summary>
        /// Looks up a characteristic by 128-bit UUID with an ATT Read By Type Request. It returns
        /// the parser's HandleUUID, whose handle connect uses as the write or notify handle.
        /// </summary>
        public HciBleParser.HandleUUID read_by_type_request(byte[] connection_handle, byte[] uuid)
        {
            // Only 16-byte UUIDs are accepted. The bytes go out exactly in the order given, so the
            // caller supplies them already in wire order.
            if (uuid.Length != 16)
            {
                throw new Exception("UUID length should be 16");
            }

            // ACL data length 0x19 = 25: 4 bytes of L2CAP header plus a 21-byte ATT PDU (opcode 1,
            // start 2, end 2, UUID 16). The 0x15 = 21 below is the L2CAP length.
            ushort OPCode = 0x0019;
            ushort attribute_handle = 0x15;
            ushort s_handle = 0x0001;
            // The search range is 0x0001 to 0x00FF, so an attribute declared above handle 255 is
            // outside this request.
            ushort e_handle = 0xFF;

            List<byte> lst = new List<byte>();
            lst.Add(0x02);
            lst.AddRange(connection_handle);
            lst.AddRange(BitConverter.GetBytes(OPCode));//Att_ocf
            lst.AddRange(BitConverter.GetBytes(attribute_handle));//AttributeHandle
            lst.AddRange(new byte[] { 0x04, 0x00 });
            // ATT opcode 0x08, Read By Type Request, followed by the start handle, the end handle
            // and the UUID.
            lst.Add(0x08);
            lst.AddRange(BitConverter.GetBytes(s_handle));
            lst.AddRange(BitConverter.GetBytes(e_handle));
            lst.AddRange(uuid);
            // Sets 0x09 (Read By Type Response) as the expected reply and installs a fresh
            // HandleUUID carrying the UUID, for the parser to fill in with the found handle. Both
            // steps must come before write so the reply has somewhere to land.
            HciBleParser._are.set(connection_handle, 0x09);
            HciBleParser._AttributeHandle = new HciBleParser.HandleUUID();
            HciBleParser._AttributeHandle.UUID_128b = uuid;

            byte[] reqs = lst.ToArray();
            write(reqs, "ATTR_OPCODE_Read_By_Type_Request");

            waitResponseAclDataPacket();

            waitResponseAclDataEvent(5000);
            // Returns the object the parser filled. The next lookup assigns a new object to the
            // field, so a reference returned earlier is not altered by it.
            return HciBleParser._AttributeHandle;
        }

        /// <summary>
        /// Same request with a 16-bit UUID. The PDU shrinks to 7 bytes, giving ACL length 0x0B = 11
        /// and L2CAP length 0x0007. connect falls back to this form when the 128-bit lookup throws.
        /// </summary>
        public HciBleParser.HandleUUID read_by_type_request(byte[] connection_handle, ushort uuid)
        {
            ushort OPCode = 0x000B;
            ushort attribute_handle = 0x0007;
            ushort s_handle = 0x0001;
            ushort e_handle = 0xFF;

            List<byte> lst = new List<byte>();
            lst.Add(0x02);
            lst.AddRange(connection_handle);
            lst.AddRange(BitConverter.GetBytes(OPCode));//Att_ocf
            lst.AddRange(BitConverter.GetBytes(attribute_handle));//AttributeHandle
            lst.AddRange(new byte[] { 0x04, 0x00 });
            lst.Add(0x08);
            lst.AddRange(BitConverter.GetBytes(s_handle));
            lst.AddRange(BitConverter.GetBytes(e_handle));
            // The UUID goes out little-endian; for example 0xB511 is sent as 11 B5.
            lst.AddRange(BitConverter.GetBytes(uuid));
            HciBleParser._are.set(connection_handle, 0x09);
            HciBleParser._AttributeHandle = new HciBleParser.HandleUUID();
            HciBleParser._AttributeHandle.UUID = uuid;
            byte[] reqs = lst.ToArray();
            write(reqs, "ATTR_OPCODE_Read_By_Type_Request");

            waitResponseAclDataPacket();

            waitResponseAclDataEvent(5000);
            return HciBleParser._AttributeHandle;
        }

        /// <summary>
        /// Sends an ATT Find By Type Value Request over the full handle range, matching attributes
        /// of type 0x2803 whose value equals the given UUID. Results land in the parser's
        /// _listHandleUUID, which this method resets but does not return.
        /// </summary>
        public void find_by_type_value_request(byte[] connection_handle, ushort uuid)
        {
            // ACL length 13 = 4 bytes of L2CAP header plus a 9-byte PDU (opcode, start, end, type
            // and 2-byte value). The 0x0009 below is the L2CAP length.
            ushort OPCode = 0x000D;
            ushort attribute_handle = 0x0009;
            ushort s_handle = 0x0001;
            ushort e_handle = 0xFFFF;
            ushort gatt_service = 10243;//0x2803
            ushort le_service = uuid;

            List<byte> lst = new List<byte>();
            lst.Add(0x02);
            lst.AddRange(connection_handle);
            lst.AddRange(BitConverter.GetBytes(OPCode));//Att_ocf
            lst.AddRange(BitConverter.GetBytes(attribute_handle));//AttributeHandle
            lst.AddRange(new byte[] { 0x04, 0x00 });
            // ATT opcode 0x06, Find By Type Value Request; the response slot is armed for opcode
            // 0x07 a few lines below.
            lst.Add(0x06);
            lst.AddRange(BitConverter.GetBytes(s_handle));
            lst.AddRange(BitConverter.GetBytes(e_handle));
            lst.AddRange(BitConverter.GetBytes(gatt_service));
            lst.AddRange(BitConverter.GetBytes(le_service));

            HciBleParser._are.set(connection_handle, 0x07);
            HciBleParser._listHandleUUID = new List<HciBleParser.HandleUUID>();
            byte[] reqs = lst.ToArray();

            write(reqs, "ATTR_OPCODE_Find_By_Type_Value_Request");

            waitResponseAclDataPacket();

            waitResponseAclDataEvent(5000);
        }

        /// <summary>
        /// Collects handle/UUID pairs with an ATT Find Information Request over 0x0001 to 0xFFFF
        /// and returns the list the parser builds during the wait.
        /// </summary>
        public List<HciBleParser.HandleUUID> find_information(byte[] connection_handle)
        {
            // ACL length 9 = 4 + a 5-byte PDU (opcode 0x04, start, end), and L2CAP length 5
            // follows.
            ushort OPCode = 0x0009;
            ushort attribute_handle = 0x05;
            ushort s_handle = 0x0001;
            ushort e_handle = 0xFFFF;

            List<byte> lst = new List<byte>();
            lst.Add(0x02);
            lst.AddRange(connection_handle);
            lst.AddRange(BitConverter.GetBytes(OPCode));//Att_ocf
            lst.AddRange(BitConverter.GetBytes(attribute_handle));//AttributeHandle
            lst.AddRange(new byte[] { 0x04, 0x00 });
            lst.Add(0x04);
            lst.AddRange(BitConverter.GetBytes(s_handle));
            lst.AddRange(BitConverter.GetBytes(e_handle));

            HciBleParser._are.set(connection_handle, 0x05);
            // A fresh list is installed before sending, so entries from an earlier discovery
            // cannot mix in. The returned list is that same object after the parser has appended
            // to it.
            HciBleParser._listHandleUUID = new List<HciBleParser.HandleUUID>();
            byte[] reqs = lst.ToArray();

            write(reqs, "ATTR_OPCODE_Find_Information_Request");

            waitResponseAclDataPacket();

            waitResponseAclDataEvent(5000);

            return HciBleParser._listHandleUUID;
        }

        /// <summary>
        /// Asks the controller for a larger LE data length on one connection and only logs the
        /// outcome. A bad status or an odd reply size never throws here; only a timeout does.
        /// </summary>
        public void HCI_LE_Set_Data_Length(byte[] connection_handle)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x0022;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort tx_octets = 0xFB;
            ushort tx_time = 0x083E;

            // The 0xFB assigned above is overwritten, so the command carries TxOctets 0xF0 = 240
            // together with TxTime 0x083E.
            tx_octets = 0xF0;

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.AddRange(connection_handle);
            data.AddRange(BitConverter.GetBytes(tx_octets));
            data.AddRange(BitConverter.GetBytes(tx_time));

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_SET_DATA_LENGTH, TxOctets=" + tx_octets.ToString("X"));

            waitResponseOpCode(3000);
            // A 9-byte reply holds the status at index 6 and the echoed connection handle at
            // indexes 7–8, and both are logged. Other reply sizes pass without a log line.
            if (HciBleParser._res.buf != null && HciBleParser._res.buf.Length == 9)
            {
                byte status = HciBleParser._res.buf[6];
                string Connection_Handle = BitConverter.ToString(HciBleParser._res.buf, 7, 2);
                _log.log("HCI_CMD_LE_SET_DATA_LENGTH, status=" + status.ToString("X") + ",Connection_Handle=" + Connection_Handle);
            }
        }

        /// <summary>
        /// Reads the controller's suggested default LE data length for logging; nothing is returned
        /// to the caller.
        /// </summary>
        public void HCI_LE_Read_Suggested_Default_Data_Length()
        {
            const int OGF = 0x08;
            const ushort OCF = 0x0023;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_READ_SUGGESTED_DEFAULT_DATA_LENGTH");

            waitResponseOpCode(3000);
            // With at least 11 bytes, the little-endian ushorts at indexes 7 and 9 are the
            // suggested TX octets and TX time. For example, bytes FB 00 48 08 log as FB and 848.
            if (HciBleParser._res.buf != null && HciBleParser._res.buf.Length >= 11)
            {
                byte status = HciBleParser._res.buf[6];
                ushort SuggestedMaxTxOctets = BitConverter.ToUInt16(HciBleParser._res.buf, 7);
                ushort SuggestedMaxTxTime = BitConverter.ToUInt16(HciBleParser._res.buf, 9);
                _log.log("HCI_CMD_LE_READ_SUGGESTED_DEFAULT_DATA_LENGTH, SuggestedMaxTxOctets=" + SuggestedMaxTxOctets.ToString("X") + ",SuggestedMaxTxTime=" + SuggestedMaxTxTime.ToString("X"));
            }
        }

        /// <summary>
        /// Sets the controller's default suggested TX octets and time to the same 0xF0 and 0x083E
        /// that HCI_LE_Set_Data_Length sends per connection.
        /// </summary>
        public void HCI_LE_Write_Suggested_Default_Data_Length()
        {
            const int OGF = 0x08;
            const ushort OCF = 0x0024;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort SuggestedMaxTxOctets = 0xF0;
            ushort SuggestedMaxTxTime = 0x083E;

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.AddRange(BitConverter.GetBytes(SuggestedMaxTxOctets));
            data.AddRange(BitConverter.GetBytes(SuggestedMaxTxTime));

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_WRITE_SUGGESTED_DEFAULT_DATA_LENGTH");

            waitResponseOpCode(3000);
            // The status is logged only when the reply has at least 11 bytes. A shorter reply is
            // accepted silently, and a non-zero status never throws.
            if (HciBleParser._res.buf != null && HciBleParser._res.buf.Length >= 11)
            {
                byte status = HciBleParser._res.buf[6];
                _log.log("HCI_CMD_LE_READ_SUGGESTED_DEFAULT_DATA_LENGTH, status=" + status.ToString("X"));
            }
        }

        /// <summary>
        /// Configures LE scanning with fixed values: scanning type 0x01, interval and window both
        /// 200, own address type 0 and filter policy 0. Because window equals interval, the
        /// controller scans for the whole of each interval.
        /// </summary>
        public void HCI_LE_Set_Scan_Parameters()
        {
            const int OGF = 0x08;
            const ushort OCF = 0x000B;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte Scanning_Type = 0x01;//passive scanning, active scanning
            ushort Scanning_Interval = 200;
            ushort Scanning_Window = 200;
            byte Own_Address_Type = 0x00;
            byte Scanning_Filter_Policy = 0x00;

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.Add(Scanning_Type);
            data.AddRange(BitConverter.GetBytes(Scanning_Interval));
            data.AddRange(BitConverter.GetBytes(Scanning_Window));
            data.Add(Own_Address_Type);
            data.Add(Scanning_Filter_Policy);

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_SET_SCAN_PARAMETERS");
            waitResponseOpCode(3000);
        }

        /// <summary>
        /// Turns LE scanning on or off. Filter_Duplicates stays 0, so the controller does not drop
        /// repeated advertising reports.
        /// </summary>
        public void HCI_CMD_LE_SET_SCAN_ENABLE(bool b)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x000C;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);
            byte Scanning_Enable = 0x00;
            byte Filter_Duplicates = 0x00;

            if (b)
            {
                Scanning_Enable = 0x01;
            }

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.Add(Scanning_Enable);
            data.Add(Filter_Duplicates);

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_SET_SCAN_ENABLE Scanning enabled=" + b.ToString());
            waitResponseOpCode(3000);
        }

        /// <summary>
        /// Scan parameters must be in place before scanning is enabled. The 400 ms pause sits
        /// between the two commands, each of which already waits for its own reply.
        /// </summary>
        public void startScan()
        {
            HCI_LE_Set_Scan_Parameters();
            System.Threading.Thread.Sleep(400);
            HCI_CMD_LE_SET_SCAN_ENABLE(true);
        }

        public void stopScan()
        {
            HCI_CMD_LE_SET_SCAN_ENABLE(false);
        }

        /// <summary>
        /// Sends HCI Disconnect (OGF 1, OCF 6) with reason byte 0x13, and its length patches to 3
        /// (handle 2 + reason 1). A null handle returns without sending anything, and only the
        /// command reply is awaited, not the later disconnection event.
        /// </summary>
        public void disconnect(byte[] connection_handle)
        {
            if (connection_handle == null)
            {
                return;
            }
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(1, 6);
            byte Reason = 0x13;

            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.AddRange(connection_handle);
            data.Add(Reason);

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LC_DISCONNECT");
            waitResponseOpCode(3000);

        }

        /// <summary>
        /// Runs the whole link setup: create the LE connection, optionally exchange the MTU, then
        /// discover the write and notify handles by 128-bit UUID, falling back to 16-bit UUIDs
        /// 0xB511 and 0xB512 if any part of that throws. The parser's disconnection list is emptied
        /// first and checked last, so a disconnection reported for this handle during setup becomes
        /// an exception instead of a returned handle.
        /// </summary>
        public byte[] connect(byte[] bd_addr, byte addr_type)
        {
            HciBleParser._listDisConnectionHandle.Clear();
            byte[] connection_handle = connectImp(bd_addr, addr_type);

            _log.log("bd_addr=" + BitConverter.ToString(bd_addr) + ",connection_handle=" + BitConverter.ToString(connection_handle));

            // MTU_exchange throws when the peer reports a different MTU, and that exception leaves
            // connect before any handle discovery.
            if (IsLongPacket)
            {
                MTU_exchange(connection_handle);
            }

            try
            {
                byte[] uuidWrite = new byte[]{0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x11, 0xB5, 0x57, 0x41};
                byte[] uuidNotify = new byte[] { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x12, 0xB5, 0x57, 0x41};
                // Both lookups share one try block. If the notify lookup fails after the write
                // lookup succeeded, both are redone with 16-bit UUIDs, and an exception inside the
                // fallback propagates out of connect.
                _handleWriteTo = read_by_type_request(connection_handle, uuidWrite).handle;
                HciBleParser._handleNotify = read_by_type_request(connection_handle, uuidNotify).handle;
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                // The (ushort) casts select the 16-bit overload of read_by_type_request.
                _handleWriteTo = read_by_type_request(connection_handle, (ushort)0xB511).handle;
                HciBleParser._handleNotify = read_by_type_request(connection_handle, (ushort)0xB512).handle;
            }
            _log.log("_handleWriteTo=" + BitConverter.ToString(BitConverter.GetBytes(_handleWriteTo)));
            _log.log("_handleNotify=" + BitConverter.ToString(BitConverter.GetBytes(HciBleParser._handleNotify)));
            // The handle is read as a little-endian ushort to compare with the values the parser
            // records on disconnection; for example, bytes 40 00 give 0x0040.
            ushort conn_h = BitConverter.ToUInt16(connection_handle, 0);
            if (HciBleParser._listDisConnectionHandle.Contains(conn_h))
            {
                HciBleParser._listDisConnectionHandle.Clear();
                throw new Exception("DisConnection , Please Try Again.");
            }

            return connection_handle;
        }

        /// <summary>
        /// Issues LE Create Connection and then waits for the parser to complete _cr with the new
        /// connection handle. The first wait only covers the command's own reply; the connection
        /// result comes separately.
        /// </summary>
        private byte[] connectImp(byte[] bd_addr, byte addr_type)
        {
            // _cr is reset and given the target address before sending, so a completion processed
            // right after the write already sees which peer is expected.
            HciBleParser._cr.clear();
            HciBleParser._cr.bd_addr = bd_addr;

            //create connection
            const int OGF_LE = 0x08;
            const ushort OCF_LE_CREATE_CONNECTION = 0x000D;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF_LE, OCF_LE_CREATE_CONNECTION);

            // Values use the standard HCI units. The 0x0200 scan interval and window are 512 ×
            // 0.625 ms = 320 ms. The connection interval 0x0014–0x0018 is 20–24 × 1.25 ms = 25–30
            // ms. The supervision timeout 0x03E8 is 1000 × 10 ms = 10 s.
            ushort le_scan_interval = 0x0200;
            ushort le_scan_window = 0x0200;
            byte Initiator_Filter_Policy = 0x00;
            byte Peer_Address_Type = addr_type;
            byte[] Peer_Address = bd_addr;
            byte Own_Address_Type = 0x00;
            ushort Conn_Interval_Min = 0x0014;
            ushort Conn_Interval_Max = 0x0018;
            ushort Conn_Latency = 0x0000;
            ushort Supervision_Timeout = 0x03E8;
            ushort Minimum_CE_Length = 0x0001;
            ushort Maximum_CE_Length = 0x0001;

            List<byte> data = new List<byte>() {0x01};
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            data.AddRange(BitConverter.GetBytes(le_scan_interval));
            data.AddRange(BitConverter.GetBytes(le_scan_window));
            data.Add(Initiator_Filter_Policy);
            data.Add(Peer_Address_Type);
            // bd_addr is appended as given. With a 6-byte address the parameters total 25 bytes
            // (2+2+1+1+6+1+6×2), and the length byte patched below counts whatever was appended.
            data.AddRange(Peer_Address);
            data.Add(Own_Address_Type);
            data.AddRange(BitConverter.GetBytes(Conn_Interval_Min));
            data.AddRange(BitConverter.GetBytes(Conn_Interval_Max));
            data.AddRange(BitConverter.GetBytes(Conn_Latency));
            data.AddRange(BitConverter.GetBytes(Supervision_Timeout));
            data.AddRange(BitConverter.GetBytes(Minimum_CE_Length));
            data.AddRange(BitConverter.GetBytes(Maximum_CE_Length));

            byte[] cmds = data.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_CMD_LE_CREATE_CONNECTION");
            waitResponseOpCode(3000);

            // The completion may already have arrived while waitResponseOpCode ran. Only if it has
            // not does the method block, for up to 10 s, on _cr for the parser's signal.
            if (!HciBleParser._cr.IS_OK)
            {
                lock (HciBleParser._cr)
                {
                    System.Threading.Monitor.Wait(HciBleParser._cr, 10000);
                }
            }

            if (HciBleParser._cr.IS_OK)
            {
                _log.log("[HCI_CMD_LE_CREATE_CONNECTION][OK][" + BitConverter.ToString(bd_addr) + "] connected, connection_handle=" + BitConverter.ToString(HciBleParser._cr.connection_handle));
                return HciBleParser._cr.connection_handle;
            }
            else
            {
                // On timeout _cr is reset, so its partial state cannot satisfy the next connect,
                // and the caller gets "No Response".
                HciBleParser._cr.clear();
                throw new Exception("No Response");
            }
        }
        #endregion

        public void reset(int timeout = 3000)
        {
            // HCI Reset (OGF 3, OCF 3) has no parameters, so the 0x00 length byte is already
            // correct and is not patched. The caller chooses the timeout, 3 s by default.
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(3, 3);
            List<byte> data = new List<byte>() { 0x01 };
            data.AddRange(BitConverter.GetBytes(OPCode));
            data.Add(0x00);
            byte[] cmds = data.ToArray();

            write(cmds, "reset");

            waitResponseOpCode(timeout);
        }

        #region 20byte
        /// <summary>
        /// long packet; to be split
        /// </summary>
        /// <param name="connection_handle"></param>
        /// <param name="cmds"></param>
        public void write_attr_cmd_20(byte[] connection_handle, byte[] cmds)
        {
            // Fragment size is 20 bytes normally and MTU_Size - 3 = 244 once IsLongPacket is set.
            // For example, 500 bytes with long packets go out as 244, 244 and 12, each through
            // write_attr_cmd, which waits before the next piece is sent.
            int SPLIT_LEN = 20;

            if (IsLongPacket)
            {
                SPLIT_LEN = MTU_Size - 3;
            }
            // Payloads that fit in one fragment, including an empty array, go out as a single
            // write.
            if (cmds.Length > SPLIT_LEN)
            {
                List<byte> lst = new List<byte>();
                foreach (byte b in cmds)
                {
                    lst.Add(b);
                    if (lst.Count == SPLIT_LEN)
                    {
                        write_attr_cmd(connection_handle, lst.ToArray());
                        lst.Clear();
                    }
                }
                //最后一组不足20byte；必须形成一个包
                if (lst.Count > 0)
                {
                    write_attr_cmd(connection_handle, lst.ToArray());
                }
            }
            else
            {
                write_attr_cmd(connection_handle, cmds);
            }
        }

        /// <summary>
        /// 20 byte in one pckage; any more will be fragment
        /// </summary>
        /// <param name="connection_handle"></param>
        /// <param name="cmds"></param>
        /// <param name="attribute_handle"></param>
        public void write_attr_cmd_no_wait(byte[] connection_handle, byte[] cmds, byte[] attribute_handle = null)
        {
            // Builds the same Write Command packet as write_attr_cmd but returns straight after
            // sending, with no ACL completion wait. An explicit attribute_handle must be 2
            // little-endian bytes.
            if (attribute_handle == null)
            {
                attribute_handle = BitConverter.GetBytes(_handleWriteTo);
            }
            // Both length fields start as zero placeholders and are filled in once the payload has
            // been appended.
            ushort l2cap_length = 0x0000;
            ushort Attribute_Opcode = 0x0000;

            //**************message***********************************
            List<byte> message = new List<byte>();
            message.Add(0x02);
            message.AddRange(connection_handle);
            message.AddRange(BitConverter.GetBytes(l2cap_length));
            message.AddRange(BitConverter.GetBytes(Attribute_Opcode));
            message.AddRange(new byte[] { 0x04, 0x00 });
            //command
            message.Add(0x52);
            message.AddRange(attribute_handle);
            message.AddRange(cmds);
            // Lengths come from the finished list. Count - 5 drops the packet type, connection
            // handle and ACL length field; Count - 9 also drops the L2CAP length and channel ID.
            // With a 20-byte payload, Count = 32, giving ACL length 27 and L2CAP length 23.
            l2cap_length = (ushort)(message.Count - 5);
            Attribute_Opcode = (ushort)(message.Count - 9);
            byte[] array = BitConverter.GetBytes(l2cap_length);
            byte[] array2 = BitConverter.GetBytes(Attribute_Opcode);
            // The little-endian length bytes overwrite positions 3–6, where the two placeholders
            // were written.
            message[3] = array[0];
            message[4] = array[1];
            message[5] = array2[0];
            message[6] = array2[1];
            write(message.ToArray(), "Write_command");
        }

        //20byte is a package
        public void write_attr_cmd(byte[] connection_handle, byte[] cmds)
        {
            // Sends one Write Command to _handleWriteTo without splitting the payload, so callers
            // keep it within one fragment or go through write_attr_cmd_20.
            byte[] attribute_handle = BitConverter.GetBytes(_handleWriteTo);
            ushort l2cap_length = 0x0000;
            ushort Attribute_Opcode = 0x0000;

            //**************message***********************************
            List<byte> message = new List<byte>();
            message.Add(0x02);
            message.AddRange(connection_handle);
            message.AddRange(BitConverter.GetBytes(l2cap_length));
            message.AddRange(BitConverter.GetBytes(Attribute_Opcode));
            message.AddRange(new byte[] { 0x04, 0x00 });
            //command
            message.Add(0x52);
            message.AddRange(attribute_handle);
            message.AddRange(cmds);
            l2cap_length = (ushort)(message.Count - 5);
            Attribute_Opcode = (ushort)(message.Count - 9);
            byte[] array = BitConverter.GetBytes(l2cap_length);
            byte[] array2 = BitConverter.GetBytes(Attribute_Opcode);
            message[3] = array[0];
            message[4] = array[1];
            message[5] = array2[0];
            message[6] = array2[1];
            write(message.ToArray(), "Write_command");
            // Waiting here paces fragments: write_attr_cmd_20 sends the next piece only after the
            // parser reports the previous packet on this connection, and a 3 s silence throws and
            // abandons the remaining pieces.
            waitResponseAclDataPacket();
        }

        #endregion

        #region write read

        /// <summary>
        /// Every packet in the class leaves through here. Before sending, it resets _res and _cp
        /// and records what the reply must match: the opcode bytes for command packets (type 0x01,
        /// and 0x0B as used by the register commands) or the connection handle for ACL packets
        /// (type 0x02).
        /// </summary>
        private void write(byte[] cmd, string name)
        {
            HciBleParser._res.clear();//clear early 此时可能还是有数据返回的，容易引发问题
            HciBleParser._cp.clear();

            byte first = cmd[0];
            if (first == 0x01 || first == 0x0B)//HCI_CMD
            {
                // A new array is assigned each time, so a reference to an earlier OP_Code keeps
                // its old bytes.
                HciBleParser._res.OP_Code = new byte[2];
                HciBleParser._res.OP_Code[0] = cmd[1];
                HciBleParser._res.OP_Code[1] = cmd[2];
            }
            else if (first == 0x02)//ACL_Data
            {
                HciBleParser._cp.connection_handle = new byte[2];
                HciBleParser._cp.connection_handle[0] = cmd[1];
                HciBleParser._cp.connection_handle[1] = cmd[2];
            }
            if (serialport == null)
            {
                throw new Exception("serialport is NULL");
            }
            else
            {
                serialport.Write(cmd, 0, cmd.Length);
            }

            // The TX line is logged after the bytes are written, so RX lines for its own reply,
            // logged on the event thread, can appear before it.
            if (HciBleParser._isLogTxRx)
            {
                _log.log("[TX]" + BitConverter.ToString(cmd) + "[" + name + "]");
            }
        }

        /// <summary>
        /// 根据具体指令来调用
        /// </summary>
        /// <param name="timeout"></param>
        private void waitResponseAclDataEvent(int timeout = 5000)
        {
            // Checks IS_OK before locking, so a reply that arrived during the send is taken
            // without waiting. Otherwise it blocks on _are until the parser pulses it or the
            // timeout passes, then checks IS_OK again.
            if (!HciBleParser._are.IS_OK)
            {
                lock (HciBleParser._are)
                {
                    System.Threading.Monitor.Wait(HciBleParser._are, timeout);
                }
            }
            if (WeldaRex.ble267.HciBleParser.IS_DEBUG)
            {
                _log.log("\twaitResponseAclDataEvent end");
            }
            if (!HciBleParser._are.IS_OK)
            {
                _log.log("No Event, Reponse_Attribute_Opcode : 0x" + HciBleParser._are.Reponse_Attribute_Opcode.ToString("X"));
                // A disconnection message left by the parser takes precedence over the generic
                // text, so callers see why the link dropped rather than a plain timeout.
                if (HciBleParser._are.DisConnectionMsg != null)
                {
                    throw new Exception(HciBleParser._are.DisConnectionMsg);
                }
                else
                {
                    throw new Exception("No Response, please try again or re-connect !");
                }
            }
            else
            {
                // Clearing on success readies _are for the next request. On failure it keeps its
                // state, because write resets only _res and _cp; the next ATT request's _are.set
                // is what rearms it.
                HciBleParser._are.clear ();
            }
        }

        /// <summary>
        /// Same pattern on _cp, which write fills with the connection handle of the last ACL
        /// packet. A timeout logs that handle and throws, with the parser's disconnection message
        /// when one is present.
        /// </summary>
        private void waitResponseAclDataPacket(int timeout = 3000)
        {
            if (!HciBleParser._cp.IS_OK)
            {
                lock (HciBleParser._cp)
                {
                    System.Threading.Monitor.Wait(HciBleParser._cp, timeout);
                }
            }

            if (WeldaRex.ble267.HciBleParser.IS_DEBUG)
            {
                _log.log("\twaitResponseAclDataPacket end");
            }
            if (!HciBleParser._cp.IS_OK)
            {
                
                _log.log("No Response, connection_handle : "
                    + (HciBleParser._cp.connection_handle == null ? "" : BitConverter.ToString(HciBleParser._cp.connection_handle)));
                if (HciBleParser._cp.DisConnectionMsg != null)
                {
                    throw new Exception(HciBleParser._cp.DisConnectionMsg);
                }
                else
                {
                    throw new Exception("No Response, please try again or re-connect !");
                }
            }
            else 
            {
                // Success clears _cp here, and write clears it again before every send.
                HciBleParser._cp.clear();
            }
        }

        /// <summary>
        /// 响应PC命令
        /// </summary>
        /// <param name="timeout">在设备向BT射频异常，或者调方法时波特率异常的情况下会超时</param>
        private void waitResponseOpCode(int timeout = 3000)
        {
            // Blocks on _res until the parser has matched the command's reply or the timeout
            // passes. Only a missing reply throws. A non-zero Status is just logged and control
            // returns with _res still holding the reply, which is why most callers inspect buf or
            // return_param themselves.
            try
            {
                if (!HciBleParser._res.IS_OK)
                {
                    lock (HciBleParser._res)
                    {
                        System.Threading.Monitor.Wait(HciBleParser._res, timeout);
                    }
                }
                if (WeldaRex.ble267.HciBleParser.IS_DEBUG)
                {
                    _log.log("\twaitResponseOpCode end");
                }
                if (!HciBleParser._res.IS_OK)
                {
                    this.HciBleParser.getBufCount();
                    _log.log("No Response, OP_Code : " + (HciBleParser._res.OP_Code == null ? "" : BitConverter.ToString(HciBleParser._res.OP_Code)));
                    throw new Exception("No Response, please try again or re-connect !");
                }
                else
                {
                    if (HciBleParser._res.Status != 0x00)
                    {
                        _log.log("Response Error, OP_Code : " + (HciBleParser._res.OP_Code == null ? "" : BitConverter.ToString(HciBleParser._res.OP_Code)) 
                            + ", Status=" + HciBleParser._res.Status.ToString("X"));
                    }
                }
            }
            catch (Exception exp)
            {
                // Every exception here, including the timeout thrown just above, is logged and
                // then rethrown to the caller.
                _log.writeError(exp);
                throw exp;
            }
        }
        #endregion

        #region hci data recv

        /// <summary>
        /// Runs on the serial port's event thread, not the caller's. It drains what is available,
        /// trims the array if Read returned fewer bytes, and passes the chunk to the parser, which
        /// is what completes the objects the wait methods block on.
        /// </summary>
        private void serialport_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            System.IO.Ports.SerialPort sp = (System.IO.Ports.SerialPort)sender;
            int inCount = sp.BytesToRead;
            if (inCount == 0)
            {
                return;
            }
            byte[] data = new byte[inCount];
            int n = sp.Read(data, 0, inCount);
            // A chunk can end partway through a packet. Joining pieces across callbacks is up to
            // the parser's buffer, which open clears.
            if (n <= 0)
            {
                return;
            }
            if (n != inCount)
            {
                Array.Resize(ref data, n);
            }

            if (HciBleParser._isLogTxRx)
            {
                _log.log("[RW]" + BitConverter.ToString(data));
            }

            // Parser errors are logged and swallowed so later data is still delivered; a caller
            // waiting for the failed reply then times out.
            try
            {
                HciBleParser.processing(data);
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }

        }

        #endregion

        #region GPIO
        /// <summary>
        /// Writes 0 under mask 0xFF to both direction registers that GPIO_DIR1 and GPIO_DIR2 use.
        /// By GPIO_DIR1's is_input parameter, a cleared bit is an output.
        /// </summary>
        public void init_GPIO_DIR_ouput()
        {
            common_write_register(0x4001E008, 0, 0x000000FF);
            common_write_register(0x4001E00C, 0, 0x000000FF);
        }

        /// <summary>
        /// The wrappers from GPIO0_5V to GPIO3_ADC each drive one fixed bit, bits 0–3 of the first
        /// data register, through GPIO_DAT1.
        /// </summary>
        public void GPIO0_5V(bool is_high)
        {
            GPIO_DAT1(0, is_high);
        }

        public void GPIO1_ADAP(bool is_high)
        {
            GPIO_DAT1(1, is_high);
        }

        public void GPIO2_BAT(bool is_high)
        {
            GPIO_DAT1(2, is_high);
        }

        public void GPIO3_ADC(bool is_high)
        {
            GPIO_DAT1(3, is_high);
        }

        /// <summary>
        /// The wrappers from GPIO16_UART to GPIO20_RF use bits 0–4 of the second data register
        /// through GPIO_DAT2, so GPIO16 is bit 0 there.
        /// </summary>
        public void GPIO16_UART(bool is_high)
        {
            GPIO_DAT2(0, is_high);
        }

        public void GPIO17_33V_18V(bool is_high)
        {
            GPIO_DAT2(1, is_high);
        }

        public void GPIO18_RESET(bool is_high)
        {
            GPIO_DAT2(2, is_high);
        }

        public void GPIO19_PWON_N(bool is_high)
        {
            GPIO_DAT2(3, is_high);
        }

        public void GPIO20_RF(bool is_high)
        {
            GPIO_DAT2(4, is_high);
        }

        /// <summary>
        /// Writes 0 under mask 0x00000FFF (bits 0–11) of the first mux register and under mask
        /// 0x00007FF8 (bits 3–14) of the second.
        /// </summary>
        public void GPIO_MUX()
        {
            {
                uint mask = 0x00000FFF;
                uint data = 0x00000000;
                common_write_register(0x4001E040, data, mask);    
            }

            {
                uint mask = 0x00007FF8;
                uint data = 0x00000000;
                common_write_register(0x4001E04C, data, mask);
            }
        }

        //0:低电平 1:高电平 这个设定的是DAT
        public void GPIO_DAT1(int bit_n, bool is_high)
        {
            // Math.Pow(2, bit_n) gives the single-bit mask; for example, bit_n 3 gives 8. The data
            // is the mask itself to set the bit or 0 to clear it, so only that bit is in the
            // write. bit_n must stay within 0–31 for the cast to uint to yield one bit.
            uint mask = (uint)Math.Pow(2, bit_n);
            uint data = (uint)(is_high ? mask : 0);
            common_write_register(0x4001E000, data, mask);
        }

        public void GPIO_DAT2(int bit_n, bool is_high)
        {
            uint mask = (uint)Math.Pow(2, bit_n);
            uint data = (uint)(is_high ? mask : 0);
            common_write_register(0x4001E004, data, mask);
        }

        public void GPIO_DIR1(int bit_n, bool is_input)
        {
            // Same single-bit scheme on the first direction register, where a set bit means input
            // according to the parameter name.
            uint mask = (uint)Math.Pow(2, bit_n);
            uint data = (uint)(is_input ? mask : 0);
            common_write_register(0x4001E008, data, mask);
        }

        public void GPIO_DIR2(int bit_n, bool is_high)
        {
            // Same scheme on the second direction register. The parameter is named is_high, but
            // what it sets is the direction bit.
            uint mask = (uint)Math.Pow(2, bit_n);
            uint data = (uint)(is_high ? mask : 0);
            common_write_register(0x4001E00C, data, mask);
        }
        #endregion
        #region system cmd
        public FileSystemTable readFileSystemTable()
        {
            // Reads 144 bytes from flash address 0, skips the 4-byte flag word, and builds a
            // FileSystemTable from the remaining 140 bytes, decoded according to the project ID
            // derived from the chip ID.
            uint start_address = 0;
            uint len = 144;
            // The chip ID is read from the device only on first use and then comes from DevInfo.
            if (DevInfo == null)
            {
                DevInfo = new boot_mode.DevObjBootCmd.DeviceInfo();
                DevInfo.ChipID = readChipID();
            }
            byte projectId = enum_struct.PartNameUtil.getProjectId(DevInfo.ChipID);

            // 144 bytes fit in a single aw_read_flash call, since common_read_flash splits only
            // above 240 bytes.
            using (System.IO.MemoryStream inputStream = new System.IO.MemoryStream(common_read_flash(start_address, len).ToArray()))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(inputStream);
                reader.ReadBytes(4);//_DW_FLAG_OFFSET

                return new FileSystemTable(reader.ReadBytes(140), projectId);
            }
        }
        /// <summary>
        /// 从设备内存中读出当前chipid
        /// </summary>
        /// <returns></returns>
        public uint readChipID()
        {
            uint addr = 0x4001E688;
            return common_read_register(addr);
        }
        public void writeFlash(FileSystemTable.FileElement fe, ota_rd.ReadImageFile.ImageInfo ii, bool is_erase = true)
        {
            // Burns an image into the slot a file-system entry describes, then compares a host CRC
            // with one the device computes over the same flash range. The CRC width follows the
            // image's format_version.
            List<byte> data_burn = new List<byte>();
            data_burn.AddRange(ii.data);
            // The image copy goes through Utils.fourBytesAlignment with 4 and 0xFF. The two log
            // lines show the size before and after, and common_write_flash below refuses any
            // length not divisible by 4.
            Utils.fourBytesAlignment(data_burn, 4, 0xff);

            Console.WriteLine("image_origion_len=" + ii.data.Length.ToString());
            Console.WriteLine("image_align4__len=" + data_burn.Count.ToString());

            // The size check uses the padded length, so an image whose padding pushes it past
            // fe.size is refused before anything is erased.
            if (data_burn.Count > fe.size)
            {
                throw new Exception("image data exceed file system table allocated");
            }
            // Erasing works in 4 KB units, so fe.offset and fe.size must both be multiples of
            // 0x1000 or common_flash_erase throws. With is_erase false, the new data is written
            // over whatever is already there.
            if (is_erase)
            {
                common_flash_erase(fe.offset, fe.size);
            }

            uint to_burn_len = (uint)data_burn.Count;

            common_write_flash(fe.offset, data_burn.ToArray());

            if (ii.format_version == enum_struct.VersionCheckUtil.FORMAT_VERSION_CRC32)
            {
                // The host CRC32 covers the padded bytes with initial value 0xFFFFFFFF, and the
                // device computes its CRC32 over fe.offset for the same to_burn_len. Any mismatch
                // throws with the image name.
                uint crc32_1 = Crc32.crc32_mpeg2(data_burn.ToArray(), 0xFFFFFFFF);

                uint crc32_2 = common_flash_get_crc32(fe.offset, to_burn_len);

                Console.WriteLine("crc32_1=0x" + crc32_1.ToString("X"));
                Console.WriteLine("crc32_2=0x" + crc32_2.ToString("X"));

                if (crc32_1 != crc32_2)
                {
                    throw new Exception("CRC error : " + ii.name.ToString());
                }
            }
            else
            {
                // Otherwise a CRC16 is compared the same way, against the device's 16-bit checksum
                // command over the same range.
                uint crc16_1 = Crc16.ComputeCRC16(data_burn.ToArray());
                uint crc16_2 = common_flash_get_crc16(fe.offset, to_burn_len);
                Console.WriteLine("crc16_1=0x" + crc16_1.ToString("X"));
                Console.WriteLine("crc16_2=0x" + crc16_2.ToString("X"));

                if (crc16_1 != crc16_2)
                {
                    throw new Exception("CRC error : " + ii.name.ToString());
                }
            }
        }

        public void common_write_flash(uint addr, byte[] data, int timeout = 10000)
        {
            // Lengths not divisible by 4 are refused before anything is sent.
            if (data.Length % 4 != 0)
            {
                throw new Exception("common_write_flash data_length must be divisible by 4");
            }
            //q_flash limit 240bytes for each time
            int MIN_WRITE_LEN = 240;
            // Batches from Utils.formBatch are written in order, and the address advances by each
            // batch's size; aw_write_flash refuses any batch over 240 bytes. With 240-byte
            // batches, 1000 bytes at 0x1000 go out at 0x1000, 0x10F0, 0x11E0 and 0x12D0, plus a
            // 40-byte tail at 0x13C0.
            List<List<byte>> lstData = Utils.formBatch(data, MIN_WRITE_LEN, false);
            uint addr_index = addr;
            foreach (List<byte> d in lstData)
            {
                aw_write_flash(addr_index, d.ToArray());
                addr_index = (uint)(addr_index + d.Count);
            }
        }

        public void common_flash_erase(uint addr, uint len, int timeout = 5000)
        {
            // Both address and length must be 4 KB multiples. For example, 0x3000 and 0x2000 pass,
            // while 0x3100 is refused before anything is sent.
            if (addr % 0x1000 != 0)
            {
                throw new Exception("common_flash_erase addr must be divisible by 4k");
            }

            if (len % 0x1000 != 0)
            {
                throw new Exception("common_flash_erase len must be divisible by 4k");
            }

            List<byte> cmd = new List<byte>();
            // Header: command type 0x01, opcode bytes 8B FF, and parameter length 8 for the 4-byte
            // address plus the 4-byte length that follow.
            cmd.AddRange(new byte[] { 0x01, 0x8B, 0xFF, 0x08 });
            cmd.AddRange(BitConverter.GetBytes(addr));
            cmd.AddRange(BitConverter.GetBytes(len));

            write(cmd.ToArray(), "common_flash_erase");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // The erase reply must be exactly 7 bytes with status 0 at index 6; either mismatch
            // throws.
            if (res.Length != 7)
            {
                throw new Exception("common_flash_erase!=7");
            }
            if (res[6] != 0x00)
            {
                throw new Exception("common_flash_erase fail");
            }
        }

        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            List<byte> cmd = new List<byte>();
            // Same 8-byte address and length parameters as the erase, under opcode bytes 8C FF.
            // Unlike the CRC32 command, no alignment is checked.
            cmd.AddRange(new byte[] { 0x01, 0x8C, 0xFF, 0x08 });
            cmd.AddRange(BitConverter.GetBytes(addr));
            cmd.AddRange(BitConverter.GetBytes(len));

            write(cmd.ToArray(), "common_flash_get_crc16");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // A 9-byte reply carries the CRC as a little-endian ushort at index 7, widened to uint
            // for the caller.
            if (res.Length != 9)
            {
                throw new Exception("common_flash_get_crc16_reply_length!=9");
            }
            return BitConverter.ToUInt16(res, 7);
        }

        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            // Address and length must be multiples of 4. writeFlash passes the padded length, so
            // only fe.offset can break this there.
            if (addr % 4 != 0)
            {
                throw new Exception("CRC32 data addr must be divisible by 4");
            }

            if (len % 4 != 0)
            {
                throw new Exception("CRC32 data length must be divisible by 4");
            }

            const int OGF = 0x3F;
            const ushort OCF = 0x038E;//910
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // Parameter length 8: a 4-byte address and a 4-byte length.
            lst.Add(0x08);
            lst.AddRange(BitConverter.GetBytes(addr));
            lst.AddRange(BitConverter.GetBytes(len));

            write(lst.ToArray(), "common_flash_get_crc32");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // An 11-byte reply carries the 32-bit CRC little-endian at index 7.
            if (res.Length != 11)
            {
                throw new Exception("common_flash_get_crc32_reply_length!=11");
            }

            return BitConverter.ToUInt32(res, 7);
        }

        #endregion

        #region 寄存器底层操作
        public void common_write_register(uint addr, uint data, uint mask, int timeout = 2000)
        {
            //关掉了modem的clk之后寄存器也读写不了了
            List<byte> lst = new List<byte>();
            // Packet type 0x0B with opcode bytes 03 FD and length 0x0D = 13, which covers the 0x01
            // that follows plus address, mask and data at 4 bytes each. On the wire the order is
            // address, mask, data, unlike the parameter order.
            lst.AddRange(new byte[] { 0x0B, 0x03, 0xFD, 0x0D, 0x01 });
            lst.AddRange(BitConverter.GetBytes(addr));
            lst.AddRange(BitConverter.GetBytes(mask));
            lst.AddRange(BitConverter.GetBytes(data));

            write(lst.ToArray(), "common_write_register");

            // Only the command reply is awaited. The register is not read back, so a value the
            // hardware ignored goes unnoticed here.
            waitResponseOpCode(timeout);
        }

        private void aw_write_flash(uint addr, byte[] data, int timeout = 3000)
        {
            if (data.Length > 240)
            {
                throw new Exception("aw_write_flash exceed max length(240), len=" + data.Length.ToString());
            }

            // The parameter length is 8 (address and length fields) plus the data. 240 bytes give
            // 248 (0xF8), the largest value the 240 limit above allows.
            byte cmdSize = (byte)(8 + data.Length);
            // This holds the data length, sent after the address.
            uint address = (uint)data.Length;
            //0x01	H4_CMD_TYPE	CMD
            List<byte> lst = new List<byte>();
            lst.AddRange(new byte[] { 0x01, 0x84, 0xFF });
            lst.Add(cmdSize);
            lst.AddRange(BitConverter.GetBytes(addr));
            lst.AddRange(BitConverter.GetBytes(address));
            lst.AddRange(data);

            write(lst.ToArray(), "aw_write_flash");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // Success is a 7-byte reply with status 0 at index 6.
            if (res.Length != 7)
            {
                throw new Exception("aw_write_flash!=7");
            }
            if (res[6] != 0x00)
            {
                throw new Exception("aw_write_flash fail");
            }
        }

        private byte[] aw_read_flash(uint addr, uint len, int timeout = 3000)
        {
            if (len > 240)
            {
                throw new Exception("aw_read_flash exceed max length(240), len=" + len.ToString());
            }

            List<byte> lst = new List<byte>();
            lst.AddRange(new byte[] { 0x01, 0x83, 0xFF, 0x08 });
            lst.AddRange(BitConverter.GetBytes(addr));
            lst.AddRange(BitConverter.GetBytes(len));

            write(lst.ToArray(), "aw_read_flash");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // res[2] is the reply's parameter length. Minus the 4 bytes before the data (command
            // count, two opcode bytes, status), it must equal the requested length; 240 requested
            // needs 244 there. The data starts at index 7.
            if (res[2] - 4 != len)
            {
                throw new Exception("aw_read_flash reply_len_not_match=" + len.ToString());
            }
            else
            {
                List<byte> lst2 = new List<byte>();
                for (int i = 7; i < res.Length; i++)
                {
                    lst2.Add(res[i]);
                }
                return lst2.ToArray();
            }
        }
        #endregion

        #region 读写flash

        /// <summary>
        /// 数据是否为16*X的倍数不确定 可以对写入的数据无影响
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public List<byte> common_read_flash(uint addr, uint len, int timeout = 10000)
        {
            //方法一定要友好,能读1就是1
            int MAX_READ_LEN = 240;

            // Splits the read into requests of at most 240 bytes and joins the replies in order.
            // For example, 500 bytes become reads of 240, 240 and 20, and a length of 0 returns an
            // empty list without contacting the device.
            List<byte> lstbyte = new List<byte>();
            uint addr_index = addr;
            uint next_len = len;
            while (next_len > 0)
            {
                uint real_read_len = next_len > MAX_READ_LEN ? (uint)MAX_READ_LEN : next_len;

                byte[] data_tmp = aw_read_flash(addr_index, real_read_len);
                lstbyte.AddRange(data_tmp);

                next_len = next_len - real_read_len;
                addr_index = (uint)(addr_index + real_read_len);
            }
            return lstbyte;
        }
        /// <summary>
        /// 读寄存器
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public uint common_read_register(uint addr, int timeout = 2000)
        {
            List<byte> lst = new List<byte>();
            // Packet type 0x0B with opcode bytes 04 FD and length 5: the 0x01 that follows plus
            // the 4-byte address.
            lst.AddRange(new byte[] { 0x0B, 0x04, 0xFD, 0x05, 0x01 });
            lst.AddRange(BitConverter.GetBytes(addr));

            write(lst.ToArray(), "common_read_register");

            waitResponseOpCode(timeout);

            byte[] res = HciBleParser._res.buf;
            // The reply must be 11 bytes, with the value as a little-endian uint at index 7. A
            // reply that never came would already have thrown in waitResponseOpCode.
            if (res == null || res.Length != 11)
            {
                throw new Exception("common_read_register response length!=11");
            }
            return BitConverter.ToUInt32(res, 7);
        }


        public void common_write_register_PMU(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            // The register index is scaled by 4 to a byte offset from the block base, so index 3
            // lands at BASE_ADDR_PMU + 12. The RF, BB and AUDIO helpers below do the same with
            // their own bases, with AUDIO using BASE_ADDR_CODEC; the default mask 0xFFFFFFFF
            // covers the whole word.
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_PMU + addr * 4;
            common_write_register(addr, data, mask, timeout);
        }

        public uint common_read_register_PMU(uint addr, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_PMU + addr * 4;
            return common_read_register(addr, timeout);
        }

        public void common_write_register_RF(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_RF + addr * 4;
            common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_RF(uint addr, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_RF + addr * 4;
            return common_read_register(addr, timeout);
        }

        public void common_write_register_BB(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_BB + addr * 4;
            common_write_register(addr, data, mask, timeout);
        }

        public uint common_read_register_BB(uint addr, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_BB + addr * 4;
            return common_read_register(addr, timeout);
        }

        public void common_write_register_AUDIO(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_CODEC + addr * 4;
            common_write_register(addr, data, mask, timeout);
        }

        public uint common_read_register_AUDIO(uint addr, int timeout = 2000)
        {
            addr = boot_mode.DevObjBootCmd.BASE_ADDR_CODEC + addr * 4;
            return common_read_register(addr, timeout);
        }
        #endregion

        #region Controller & Baseband HCI_Read_Loopback_Mode-Power_Up_HCI_Write_Internal_Loopback
        public byte HCI_Read_Loopback_Mode()
        {
            const int OGF = 0x06;
            const ushort OCF = 0x0001;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x00);
            write(lst.ToArray(), "HCI_Read_Loopback_Mode");

            waitResponseOpCode();
            // return_param starts with the status byte, so the mode is at index 1. Fewer than 2
            // bytes throws, but the status value itself is not checked here.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length < 2)
            {
                throw new Exception("HCI_Read_Loopback_Mode return_param fail");
            }
            return HciBleParser._res.return_param[1];
        }

        public void HCI_Write_Loopback_Mode(byte loopback_mode)
        {
            const int OGF = 0x06;
            const ushort OCF = 0x0002;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // One parameter byte, the loopback_mode that follows.
            lst.Add(0x01);
            lst.Add(loopback_mode);
            write(lst.ToArray(), "HCI_Write_Loopback_Mode");

            waitResponseOpCode();
            // The first return parameter is the status, and anything non-zero throws with its hex
            // value.
            byte status = HciBleParser._res.return_param[0];
            if (status != 0x00)
            {
                throw new Exception("HCI_Write_Loopback_Mode, status=0x" + status.ToString("X"));
            }
        }

        public void HCI_Enable_Device_Under_Test_Mode()
        {
            const int OGF = 0x06;
            const ushort OCF = 0x0003;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x00);
            write(lst.ToArray(), "HCI_Enable_Device_Under_Test_Mode");
            // Only the arrival of a reply is checked; its status is not inspected.
            waitResponseOpCode();
        }
        public void HCI_Write_Simple_Pairing_Debug_Mode(byte simple_pairing_debug_mode)
        {
            const int OGF = 0x06;
            const ushort OCF = 0x0004;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // One parameter byte, the debug mode that follows; a non-zero status in the reply
            // throws below.
            lst.Add(0x01);
            lst.Add(simple_pairing_debug_mode);
            write(lst.ToArray(), "HCI_Write_Simple_Pairing_Debug_Mode");

            waitResponseOpCode();
            byte status = HciBleParser._res.return_param[0];
            if (status != 0x00)
            {
                throw new Exception("HCI_Write_Simple_Pairing_Debug_Mode, status=0x" + status.ToString("X"));
            }
        }
        #endregion

        #region Controller & Baseband HCI_Write_Scan_Enable-HCI_Read_Buffer_Size

        public void HCI_Write_Scan_Enable(byte scan_enable)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x001A;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // Parameter length 1: the single scan_enable byte that follows.
            lst.Add(0x01);
            lst.Add(scan_enable);
            write(lst.ToArray(), "HCI_Write_Scan_Enable");

            waitResponseOpCode();
            byte status = HciBleParser._res.return_param[0];
            if (status != 0x00)
            {
                throw new Exception("HCI_Write_Scan_Enable, status=0x" + status.ToString("X"));
            }
        }

        /// <summary>
        /// Holder for the four values HCI_Read_Buffer_Size decodes. The synchronous packet length
        /// is one byte; the other three are two bytes.
        /// </summary>
        public class HCI_Buffer_Size
        {
            public ushort ACL_Data_Packet_Length;
            public byte Synchronous_Data_Packet_Length;
            public ushort Total_Num_ACL_Data_Packets;
            public ushort Total_Num_Synchronous_Data_Packets;
        }

        public HCI_Buffer_Size HCI_Read_Buffer_Size()
        {
            const int OGF = 0x04;
            const ushort OCF = 0x0005;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x00);

            byte[] cmds = lst.ToArray();
            cmds[3] = (byte)(cmds.Length - 4);//length
            write(cmds, "HCI_Read_Buffer_Size");

            waitResponseOpCode();
            // Exactly 14 bytes are required: 4 leading bytes and the 2-byte opcode, which are
            // skipped, then the status and 2 + 1 + 2 + 2 bytes of sizes. The reads below follow
            // that order.
            if (HciBleParser._res.buf != null && HciBleParser._res.buf.Length == 0x0E)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(HciBleParser._res.buf);
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                br.ReadByte();
                br.ReadByte();
                br.ReadByte();
                br.ReadByte();
                br.ReadBytes(2);
                byte status = br.ReadByte();

                HCI_Buffer_Size buffSize = new HCI_Buffer_Size();
                buffSize.ACL_Data_Packet_Length = br.ReadUInt16();
                buffSize.Synchronous_Data_Packet_Length = br.ReadByte();
                buffSize.Total_Num_ACL_Data_Packets = br.ReadUInt16();
                buffSize.Total_Num_Synchronous_Data_Packets = br.ReadUInt16();

                // The status is only logged, so a non-zero status still returns the decoded sizes.
                _log.log("Status=" + status);
                _log.log("ACL_Data_Packet_Length=" + buffSize.ACL_Data_Packet_Length);
                _log.log("Synchronous_Data_Packet_Length=" + buffSize.Synchronous_Data_Packet_Length);
                _log.log("Total_Num_ACL_Data_Packets=" + buffSize.Total_Num_ACL_Data_Packets);
                _log.log("Total_Num_Synchronous_Data_Packets=" + buffSize.Total_Num_Synchronous_Data_Packets);

                return buffSize;
            }
            else
            {
                throw new Exception("HCI_Read_Buffer_Size response length not enough");
            }
        }
        #endregion

        #region Controller & Baseband HCI_Set_Event_Filter-HCI_Read_BD_ADDR
        /// <summary>
        /// filter_type=0x00(Clear All Filters) 
        /// filter_type=0x01(Inquiry Result) 
        /// filter_type=0x02(Connection Setup)
        /// </summary>
        /// <param name="filter_type"></param>
        /// <param name="filter_condition_type"></param>
        /// <param name="condition"></param>
        public void HCI_Set_Event_Filter(byte filter_type, byte filter_condition_type, byte condition)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x0005;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));

            // For Clear All Filters only filter_type is sent; the other types add the condition
            // type and condition bytes. The 0x01 and 0x00 added here are placeholders overwritten
            // just below.
            if (filter_type == 0x00)//Clear All Filters
            {
                lst.Add(0x01);
                lst.Add(filter_type);
            }
            else//Inquiry Result / Connection Setup
            {
                lst.Add(0x00);
                lst.Add(filter_type);
                lst.Add(filter_condition_type);
                lst.Add(condition);
            }
            // Recomputed from the finished list: 5 bytes give length 1 for Clear All, and 7 bytes
            // give length 3 otherwise.
            lst[3] = (byte)(lst.Count - 4);//parameter_total_length

            write(lst.ToArray(), "HCI_Set_Event_Filter");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Set_Event_Filter, status=0x" + result.ToString("X"));
            }
        }

        /// <summary>
        /// Authentication_Enable=0 Authentication is disabled. 
        /// Authentication_Enable=1 Authentication Enabled for all connections. 
        /// </summary>
        /// <param name="authentication_enable"></param>
        public void HCI_Write_Authentication_Enable(byte authentication_enable)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x0020;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // Parameter length 1 for the authentication_enable byte; the first return parameter
            // must be status 0.
            lst.Add(0x01);
            lst.Add(authentication_enable);

            write(lst.ToArray(), "HCI_Write_Authentication_Enable");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Write_Authentication_Enable, status=0x" + result.ToString("X"));
            }
        }

        /// <summary>
        /// voice_setting=0x0003, corresponds to Linear Input, 16 Bits Signed Size in 2's complement format, Air coding CVSD and CPU interface
        /// </summary>
        /// <param name="voice_setting"></param>
        public void HCI_Write_Voice_Setting(byte[] voice_setting)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x0026;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // The length is fixed at 2, so voice_setting must hold exactly two bytes, for example
            // 0x0003 sent as 03 00. Any other size makes this byte disagree with the packet.
            lst.Add(0x02);
            lst.AddRange(voice_setting);

            write(lst.ToArray(), "HCI_Write_Voice_Setting");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Write_Voice_Setting, status=0x" + result.ToString("X"));
            }
        }

        /// <summary>
        /// range 0x0001-0xB540
        /// </summary>
        /// <param name="connection_accept_timeout"></param>
        public void HCI_Write_Connection_Accept_Timeout(UInt16 connection_accept_timeout = 8096)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x0016;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x02);
            // The default 8096 is 0x1FA0 and goes out as A0 1F.
            lst.AddRange(BitConverter.GetBytes(connection_accept_timeout));

            write(lst.ToArray(), "HCI_Write_Connection_Accept_Timeout");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Write_Connection_Accept_Timeout, status=0x" + result.ToString("X"));
            }
        }

        /// <summary>
        /// default:0x2000  -->(0x0001-0xFFFF)
        /// </summary>
        /// <param name="page_timeout"></param>
        public void HCI_Write_Page_Timeout(UInt16 page_timeout = 0x2000)
        {
            const int OGF = 0x03;
            const ushort OCF = 0x0018;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x02);
            // The default 0x2000 goes out as 00 20.
            lst.AddRange(BitConverter.GetBytes(page_timeout));

            write(lst.ToArray(), "HCI_Write_Page_Timeout");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Write_Page_Timeout, status=0x" + result.ToString("X"));
            }
        }

        public byte[] HCI_Read_BD_ADDR()
        {
            const int OGF_InfoPara = 0x04;
            const ushort OCF = 0x0009;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF_InfoPara, OCF);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(0x00);

            write(lst.ToArray(), "HCI_Read_BD_ADDR");
            waitResponseOpCode();
            byte result = HciBleParser._res.return_param[0];
            if (result != 0x00)
            {
                throw new Exception("HCI_Read_BD_ADDR, status=0x" + result.ToString("X"));
            }
            // After the status byte there must be 6 address bytes, copied from index 1 in the
            // order received.
            if (HciBleParser._res.return_param.Length < 1 + 6)
            {
                throw new Exception("HCI_Read_BD_ADDR reply length not enough");
            }
            byte[] bd_addr = new byte[6];
            Array.Copy(HciBleParser._res.return_param, 1, bd_addr, 0, bd_addr.Length);
            return bd_addr;
        }
        #endregion

        #region Vendor Specific HCIs
        public void HCI_MAGNITUDE_MEASURE_ENABLE(bool tone_gen_en, byte mic_init_waiting_time, byte spk_r_tone, byte spk_l_tone, byte spk_r_gain, byte spk_l_gain)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0380;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte dsp_cfg_param_version = 0x12;
            byte subcmd = 0x01;
            uint sin_gen_sel = 45;
            byte tone_gen_mode = 0x03;

            byte tone_gen_en_mask = tone_gen_en ? (byte)0x01 : (byte)0x00;
            // Bit 15 carries the enable flag and the low bits the waiting time; for example, 10
            // with tone_gen_en true gives 0x800A.
            uint param1 = mic_init_waiting_time | (uint)tone_gen_en_mask << 15;
            // Left tone in bits 0–7 and right tone in bits 8–15, so left 0x05 and right 0x06 give
            // 0x0605.
            uint param2 = spk_l_tone | (uint)(spk_r_tone << 8);
            // Each gain is cut to 5 bits before packing, so 0x25 becomes 0x05.
            uint param3 = (uint)(spk_l_gain & 0x1F) | (uint)((spk_r_gain & 0x1F) << 8);

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            // This byte sits where the HCI parameter-length byte goes. Its value 0x12 = 18 equals
            // the bytes that follow: subcmd 1, sin_gen_sel 4, tone_gen_mode 1 and three 4-byte
            // params.
            lst.Add(dsp_cfg_param_version);
            lst.Add(subcmd);
            lst.AddRange(BitConverter.GetBytes(sin_gen_sel));
            lst.Add(tone_gen_mode);
            lst.AddRange(BitConverter.GetBytes(param1));
            lst.AddRange(BitConverter.GetBytes(param2));
            lst.AddRange(BitConverter.GetBytes(param3));

            write(lst.ToArray(), "HCI_MAGNITUDE_MEASURE_ENABLE");

            waitResponseOpCode();
            // Success is exactly two return bytes, starting with status 0.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 2 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_MAGNITUDE_MEASURE_DISABLE response error");
            }
        }

        public void HCI_MAGNITUDE_MEASURE_DISABLE()
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0380;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Here the byte in the length position is 0x01, matching the single subcmd byte after
            // it.
            byte dsp_cfg_param_version = 0x01;
            byte subcmd = 0x00;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(dsp_cfg_param_version);
            lst.Add(subcmd);

            write(lst.ToArray(), "HCI_MAGNITUDE_MEASURE_DISABLE");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 2 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_MAGNITUDE_MEASURE_DISABLE response error");
            }
        }

        /// <summary>
        /// 0-39
        /// eg:TX_Channel=0x00;Test_Data_Length=0x37;Packet_Payload=0x02;
        /// </summary>
        /// <param name="TX_Channel"></param>
        /// <param name="Test_Data_Length"></param>
        /// <param name="Packet_Payload"></param>
        public void HCI_CMD_LE_TRANSMITTER_TEST_v1(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x001E;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Three parameter bytes follow in order: channel, data length and payload type.
            byte param_len = 0x03;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            lst.Add(TX_Channel);
            lst.Add(Test_Data_Length);
            lst.Add(Packet_Payload);

            write(lst.ToArray(), "HCI_CMD_LE_TRANSMITTER_TEST_v1");

            waitResponseOpCode();
            // Success is a single return byte equal to 0; any other size or value throws.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_LE_TRANSMITTER_TEST_v1 response error");
            }
        }

        /// <summary>
        /// eg:TX_Channel=0x01f;Test_Data_Length=0x37;Packet_Payload=0x02;PHY=0x01;
        /// </summary>
        /// <param name="TX_Channel"></param>
        /// <param name="Test_Data_Length"></param>
        /// <param name="Packet_Payload"></param>
        /// <param name="PHY"></param>
        public void HCI_CMD_LE_TRANSMITTER_TEST_v2(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload, byte PHY)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x0034;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Four parameters: the three from v1 plus PHY.
            byte param_len = 0x04;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            lst.Add(TX_Channel);
            lst.Add(Test_Data_Length);
            lst.Add(Packet_Payload);
            lst.Add(PHY);

            write(lst.ToArray(), "HCI_CMD_LE_TRANSMITTER_TEST_v2");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_LE_TRANSMITTER_TEST_v2 response error");
            }
        }

        public void HCI_CMD_LE_RECEIVER_TEST_v1(byte RX_Channel)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x001D;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // A single parameter, the RX channel.
            byte param_len = 0x01;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            lst.Add(RX_Channel);

            write(lst.ToArray(), "HCI_CMD_LE_RECEIVER_TEST_v1");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_LE_RECEIVER_TEST_v1 response error");
            }
        }

        public void HCI_CMD_LE_RECEIVER_TEST_v2(byte RX_Channel, byte PHY, byte Modulation_Index)
        {
            const int OGF = 0x08;
            const ushort OCF = 0x0033;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Three parameters: channel, PHY and modulation index.
            byte param_len = 0x03;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            lst.Add(RX_Channel);
            lst.Add(PHY);
            lst.Add(Modulation_Index);

            write(lst.ToArray(), "HCI_CMD_LE_RECEIVER_TEST_v2");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_LE_RECEIVER_TEST_v2 response error");
            }
        }

        public UInt16 HCI_CMD_LE_TEST_END()
        {
            const int OGF = 0x08;
            const ushort OCF = 0x001F;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte param_len = 0x00;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            write(lst.ToArray(), "HCI_CMD_LE_TEST_END");

            waitResponseOpCode();
            // Success needs exactly 3 return bytes: status 0, then a little-endian ushort that is
            // returned. For example, 00 10 27 returns 0x2710 = 10000.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 3 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_LE_TEST_END response error");
            }
            return BitConverter.ToUInt16(HciBleParser._res.return_param, 1);
        }


        public void HCI_VS_TRX_Test(byte test_Sceno, byte hoppingMode, byte freq, byte pkt_type, UInt16 payloadsize, byte[] addr, byte Interval)
        {
            //Vendor Specific
            const int OGF_Vendor_Specific = 0x3F;
            const ushort OCF = 0x00F4;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF_Vendor_Specific, OCF);

            byte CLOCK_OFFSET_VALID = 0x80;
            byte TRIM_AMP_GAIN_EN = 0x80;
            byte TRIM_AMP_IBIAS_EN = 0x80;
            byte RF_BIAS_TRIM_EN = 0x80;
            byte LL_EN = 0x01;
            // 0x1C = 28 parameter bytes: four 0x80 flags, five single-byte settings, the 2-byte
            // payload size, addr, LL_EN and the 10 trailing bytes. The sum is 28 only when addr
            // holds 6 bytes.
            byte PARAM_LEN = 0x1C;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(PARAM_LEN);
            lst.Add(CLOCK_OFFSET_VALID);
            lst.Add(TRIM_AMP_GAIN_EN);
            lst.Add(TRIM_AMP_IBIAS_EN);
            lst.Add(RF_BIAS_TRIM_EN);
            lst.Add(test_Sceno);//0x00	1	0x00 = HCI_RX_TEST - Continuous RX test 0x01 = LE_RX_TEST 0x02 = HCI_TX_TEST - Continuous TX test 0x03 = LE_TX_TEST
            lst.Add(hoppingMode);//0x00	1	0x00 = Fixed frequency mode 0xFF = Hopping mode
            lst.Add(freq);//0x00	1	RF Channel Tx or Rx, RF_channel = (2402 + freq) MHz
            lst.Add(Interval);//0x00	1	Value for Tpoll in the unit of time slots also used in Tx/Rx hopping mode 
            lst.Add(pkt_type);//0x04	1	Refer header
            lst.AddRange(BitConverter.GetBytes(payloadsize));//0x0015	2	Refer payload length table
            lst.AddRange(addr);//End address
            lst.Add(LL_EN);//0x00	1	Actual Whitening is taking place (for example, the "real" whitening is filling the PACKET RAM with random data)
            lst.AddRange(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x7F });

            write(lst.ToArray(), "HCI_VS_TRX_Test");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_VS_TRX_Test response error");
            }
        }

        public void HCI_VS_TRX_Test_Close(byte test_Sceno, byte hoppingMode, byte freq, byte pkt_type, UInt16 payloadsize, byte[] addr, byte Interval)
        {
            const int OGF_Vendor_Specific = 0x3F;
            const ushort OCF = 0x00F4;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF_Vendor_Specific, OCF);

            byte CLOCK_OFFSET_VALID = 0x80;
            byte TRIM_AMP_GAIN_EN = 0x80;
            byte TRIM_AMP_IBIAS_EN = 0x80;
            byte RF_BIAS_TRIM_EN = 0x80;
            byte LL_EN = 0x01;
            byte PARAM_LEN = 0x1C;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(PARAM_LEN);
            lst.Add(CLOCK_OFFSET_VALID);
            lst.Add(TRIM_AMP_GAIN_EN);
            lst.Add(TRIM_AMP_IBIAS_EN);
            lst.Add(RF_BIAS_TRIM_EN);
            // The scenario byte is forced to 0xFF, so test_Sceno is accepted but not sent. Every
            // other field, and the log label, match HCI_VS_TRX_Test.
            lst.Add(0xFF);//test_Sceno //0x00	1	0x00 = HCI_RX_TEST - Continuous RX test 0x01 = LE_RX_TEST 0x02 = HCI_TX_TEST - Continuous TX test 0x03 = LE_TX_TEST
            lst.Add(hoppingMode);//0x00	1	0x00 = Fixed frequency mode 0xFF = Hopping mode
            lst.Add(freq);//0x00	1	RF Channel Tx or Rx, RF_channel = (2402 + freq) MHz
            lst.Add(Interval);//0x00	1	Value for Tpoll in the unit of time slots also used in Tx/Rx hopping mode 
            lst.Add(pkt_type);//0x04	1	Refer header
            lst.AddRange(BitConverter.GetBytes(payloadsize));//0x0015	2	Refer payload length table
            lst.AddRange(addr);//End address
            lst.Add(LL_EN);//0x00	1	Actual Whitening is taking place (for example, the "real" whitening is filling the PACKET RAM with random data)
            lst.AddRange(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x7F });

            write(lst.ToArray(), "HCI_VS_TRX_Test");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_VS_TRX_Test response error");
            }
        }

        public void HCI_CMD_PXI_AUDIO_LOOP_BACK_TEST(byte on, byte in_path_spk1, byte in_path_spk2, int spk_gain, int amic_gain, int dmic_gain)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x03B1;//945
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // 15 = three single-byte settings plus three 4-byte little-endian ints for the
            // speaker, analog mic and digital mic gains.
            byte param_len = 0x0F;

            List<byte> lst = new List<byte>();
            lst.Add(0x01);
            lst.AddRange(BitConverter.GetBytes(OPCode));
            lst.Add(param_len);

            lst.Add(on);
            lst.Add(in_path_spk1);
            lst.Add(in_path_spk2);
            lst.AddRange(BitConverter.GetBytes(spk_gain));
            lst.AddRange(BitConverter.GetBytes(amic_gain));
            lst.AddRange(BitConverter.GetBytes(dmic_gain));

            write(lst.ToArray(), "HCI_CMD_PXI_AUDIO_LOOP_BACK_TEST");

            waitResponseOpCode();
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_PXI_AUDIO_LOOP_BACK_TEST response error");
            }
        }
        #endregion

        #region flash_otp
        public void HCI_VS_erase_flash_otp(byte block_id, int timeout = 3000)
        {
            //Vendor Specific
            const int OGF = 0x3F;
            const ushort OCF = 0x0393;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte length = 0x01;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);
            cmd.Add(block_id);

            write(cmd.ToArray(), "HCI_CMD_VS_ERASE_FLASH_OTP_COMMAND");

            waitResponseOpCode(timeout);
            // One parameter byte, the block ID. Success is exactly one return byte equal to 0.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_VS_ERASE_FLASH_OTP_COMMAND response error");
            }
        }

        public byte[] HCI_VS_read_flash_otp(byte block_id, ushort offset, ushort read_len, int timeout = 5000)
        {
            //Vendor Specific
            const int OGF = 0x3F;
            const ushort OCF = 0x0391;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // 5 = block ID 1 + offset 2 + read length 2, both multi-byte fields little-endian.
            byte length = 0x05;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);
            cmd.Add(block_id);
            cmd.AddRange(BitConverter.GetBytes(offset));
            cmd.AddRange(BitConverter.GetBytes(read_len));

            write(cmd.ToArray(), "HCI_CMD_VS_READ_FLASH_OTP_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_VS_READ_FLASH_OTP_COMMAND response error");
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;

                // The reply must hold the status plus exactly read_len bytes, so 16 requested
                // needs 17. The status is dropped and the rest returned.
                if (res.Length != read_len + 1)
                {
                    throw new Exception("HCI_VS_read_flash_otp reply_len_not_match=" + read_len.ToString());
                }
                List<byte> lstReadBack = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    lstReadBack.Add(res[i]);
                }
                return lstReadBack.ToArray();
            }
        }


        public void HCI_VS_write_flash_otp(byte block_id, ushort offset, byte[] data, int timeout = 5000)
        {
            //Vendor Specific
            const int OGF = 0x3F;
            const ushort OCF = 0x0392;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort write_len = (ushort)data.Length;
            // The length byte is 5 + data.Length, so it fits only while data has at most 250
            // bytes; write_len sends the same count as a ushort.
            byte length = (byte)(5 + data.Length);

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);
            cmd.Add(block_id);
            cmd.AddRange(BitConverter.GetBytes(offset));
            cmd.AddRange(BitConverter.GetBytes(write_len));
            cmd.AddRange(data);

            write(cmd.ToArray(), "HCI_CMD_VS_WRITE_FLASH_OTP_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_VS_WRITE_FLASH_OTP_COMMAND response error");
            }
        }

        public byte[] HCI_VS_info_flash_otp(int timeout = 5000)
        {
            //Vendor Specific
            const int OGF = 0x3F;
            const ushort OCF = 0x0390;
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte length = 0x00;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);

            write(cmd.ToArray(), "HCI_VS_info_flash_otp");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_VS_info_flash_otp response error");
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;

                // At least 4 return bytes are needed, so the caller gets 3 or more bytes once the
                // status is removed.
                if (res.Length < 2 + 2)
                {
                    throw new Exception("HCI_VS_info_flash_otp reply_len_not_match=" + (2 + 2).ToString());
                }
                List<byte> lstReadBack = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    lstReadBack.Add(res[i]);
                }
                return lstReadBack.ToArray();
            }
        }

        #endregion

        #region NVDS
        public byte[] HCI_CMD_PXI_READ_NVDS_COMMAND(byte nvds_id, int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0398;//920
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte length = 0x01;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);
            cmd.Add(nvds_id);

            write(cmd.ToArray(), "HCI_CMD_PXI_READ_NVDS_COMMAND");

            waitResponseOpCode(timeout);
            // Any reply starting with status 0 is accepted, and its remaining bytes, possibly
            // none, are returned.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_PXI_READ_NVDS_COMMAND response error");
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;
                List<byte> lstReadBack = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    lstReadBack.Add(res[i]);
                }
                return lstReadBack.ToArray();
            }
        }

        public void HCI_CMD_PXI_WRITE_NVDS_COMMAND(byte nvds_id, byte[] data, int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0399;//921
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // Data is capped at 240 bytes, which keeps the length byte (1 + data.Length) at most
            // 241.
            if (data.Length > 240)
            {
                throw new Exception("HCI_CMD_PXI_WRITE_NVDS_COMMAND data len over 240 : " + data.Length);
            }

            byte param_len = (byte)(1 + data.Length);

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(param_len);
            cmd.Add(nvds_id);
            cmd.AddRange(data);

            write(cmd.ToArray(), "HCI_CMD_PXI_WRITE_NVDS_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_PXI_WRITE_NVDS_COMMAND response error");
            }
        }
        #endregion

        #region License
        /// <summary>
        /// 开发人员撞激活码使用,单次的主要是验证bd addr； typ=0 的时候激活码会校验bt addr的
        /// for license=0, read as all '0's; for non-read license at License_IO mode, read as allfs.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public byte[] HCI_CMD_PXI_GET_LIC_INFO_COMMAND(int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0371;//881
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // param_len is a ushort, but only its low byte is sent.
            ushort param_len = 0x00;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add((byte)param_len);

            write(cmd.ToArray(), "HCI_CMD_PXI_GET_LIC_INFO_COMMAND");

            waitResponseOpCode(timeout);
            // On failure, the status byte is appended to the message in hex when return_param has
            // at least one byte.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                string res_str = "";
                if (HciBleParser._res.return_param.Length != 0)
                {
                    res_str = HciBleParser._res.return_param[0].ToString("X");
                }
                throw new Exception("HCI_CMD_PXI_GET_LIC_INFO_COMMAND response error:0x" + res_str);
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;
                List<byte> data = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    data.Add(res[i]);
                }
                return data.ToArray();
            }

        }


        public uint HCI_CMD_PXI_GET_LIC_COUNT_COMMAND(int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0372;//882
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort param_len = 0x00;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add((byte)param_len);

            write(cmd.ToArray(), "HCI_CMD_PXI_GET_LIC_COUNT_COMMAND");

            waitResponseOpCode(timeout);
            // Exactly 5 return bytes are required: status 0, then a little-endian uint at index 1,
            // which is returned.
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 0x05 || HciBleParser._res.return_param[0] != 0x00)
            {
                string res_str = "";
                if (HciBleParser._res.return_param.Length != 0)
                {
                    res_str = HciBleParser._res.return_param[0].ToString("X");
                }
                throw new Exception("HCI_CMD_PXI_GET_LIC_COUNT_COMMAND response error:0x" + res_str);
            }
            else
            {
                return BitConverter.ToUInt32(HciBleParser._res.return_param, 1);
            }
        }


        /// <summary>
        /// 获取ACT KEY
        /// </summary>
        /// <param name="mfid"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public byte[] HCI_CMD_PXI_GEN_LIC_KEY_COMMAND(uint mfid, int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0373;//883
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort param_len = 0x04;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add((byte)param_len);
            // The 4-byte mfid goes out little-endian, matching param_len 4.
            cmd.AddRange(BitConverter.GetBytes(mfid));

            write(cmd.ToArray(), "HCI_CMD_PXI_GEN_LIC_KEY_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                string res_str = "";
                if (HciBleParser._res.return_param.Length != 0)
                {
                    res_str = HciBleParser._res.return_param[0].ToString("X");
                }
                throw new Exception("HCI_CMD_PXI_GEN_LIC_KEY_COMMAND response error:0x" + res_str);
            }
            else
            {
                // Everything after the status byte is returned as the key, with no length check.
                byte[] res = HciBleParser._res.return_param;
                List<byte> data = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    data.Add(res[i]);
                }
                return data.ToArray();
            }
        }

        /// <summary>
        /// 'key' must be generated by the vendor's licence API, and follows certain format requirement
        /// </summary>
        /// <param name="key"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public byte[] HCI_CMD_PXI_ACTIVATE_LIC_COMMAND(uint key, int timeout = 3000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0370;//880
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            ushort param_len = 0x04;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add((byte)param_len);
            // key is sent as a 4-byte little-endian uint, and the reply's bytes after the status
            // are returned unchanged.
            cmd.AddRange(BitConverter.GetBytes(key));

            write(cmd.ToArray(), "HCI_CMD_PXI_ACTIVATE_LIC_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {
                string res_str = "";
                if (HciBleParser._res.return_param.Length != 0)
                {
                    res_str = HciBleParser._res.return_param[0].ToString("X");
                }
                throw new Exception("HCI_CMD_PXI_ACTIVATE_LIC_COMMAND response error:0x" + res_str);
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;
                List<byte> data = new List<byte>();
                for (int i = 0x01; i < res.Length; i++)
                {
                    data.Add(res[i]);
                }
                return data.ToArray();
            }
        }
        #endregion

        #region I2C Master
        public void HCI_CMD_PXI_I2C_MASTER_WRITE(byte slave_addr, byte[] data, int timeout = 5000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0387;//903
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte data_len = (byte)data.Length;
            // Two fixed bytes (slave address and data length) plus the data. Both length bytes are
            // casts of the array size, so they are exact only while data has at most 253 bytes.
            byte parameter_total_length = (byte)(2 + data.Length);

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(parameter_total_length);

            cmd.Add(slave_addr);
            cmd.Add(data_len);
            cmd.AddRange(data);

            write(cmd.ToArray(), "HCI_CMD_PXI_I2C_MASTER_WRITE");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                string msg = "HCI_CMD_PXI_I2C_MASTER_WRITE ERROR:";
                // The first return byte is turned into readable text by Get_I2C_Error_Message.
                byte res = HciBleParser._res.return_param[0];

                throw new Exception(Get_I2C_Error_Message(msg, res));
            }
        }

        public byte[] HCI_CMD_PXI_I2C_MASTER_RANDOM_READ(byte slave_addr, UInt16 addr, byte addr_size, byte read_len, int timeout = 5000)
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x0388;//904
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            // 5 = slave address 1 + register address 2 (little-endian) + addr_size 1 + read_len 1.
            byte parameter_total_length = 5;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(parameter_total_length);

            cmd.Add(slave_addr);
            cmd.AddRange(BitConverter.GetBytes(addr));
            cmd.Add(addr_size);
            cmd.Add(read_len);

            write(cmd.ToArray(), "HCI_CMD_PXI_I2C_MASTER_RANDOM_READ");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length == 0 || HciBleParser._res.return_param[0] != 0x00)
            {

                string msg = "HCI_CMD_PXI_I2C_MASTER_RANDOM_READ ERROR:";
                byte res = HciBleParser._res.return_param[0];

                throw new Exception(Get_I2C_Error_Message(msg, res));
            }
            else
            {
                byte[] res = HciBleParser._res.return_param;

                // The reply must be the status plus exactly read_len bytes, so read_len 4 needs 5;
                // the data after the status is returned.
                if (res.Length != read_len + 1)
                {
                    throw new Exception("HCI_CMD_PXI_I2C_MASTER_RANDOM_READ reply_len_not_match=" + read_len.ToString());
                }
                List<byte> lstReadBack = new List<byte>();
                for (int i = 1; i < res.Length; i++)
                {
                    lstReadBack.Add(res[i]);
                }
                return lstReadBack.ToArray();
            }
        }

        public void HCI_PXI_SET_I2C_SPEED_COMMAND(uint speed, int timeout = 5000)
        {
            //00: 100kHz; 01:400kHz; 02:1MHz; 03:3.2MHz
            const int OGF = 0x3F;
            const ushort OCF = 0x0389;//905
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte param_len = 4;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(param_len);
            // The speed code goes out as a 4-byte little-endian uint, for example 01 as 01 00 00
            // 00.
            cmd.AddRange(BitConverter.GetBytes(speed));

            write(cmd.ToArray(), "HCI_PXI_SET_I2C_SPEED_COMMAND");

            waitResponseOpCode(timeout);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_PXI_SET_I2C_SPEED_COMMAND response error");
            }
        }


        private string Get_I2C_Error_Message(string msg, byte res)
        {
            // Appends the status and, for 0x20, 0x21 and 0x22, a hint. {0} formats the byte in
            // decimal, so 0x21 shows as [33]BUS ERROR.
            string msg_ps = msg;
            if (0x20 == res)
            {
                msg_ps += string.Format("[{0}]I2C Timeout(Check hardware environment)", res);
            }
            else if (0x21 == res)
            {
                msg_ps += string.Format("[{0}]BUS ERROR(Check hardware environment)", res);
            }
            else if (0x22 == res)
            {
                msg_ps += string.Format("[{0}]NO ACK(Check hardware environment)", res);
            }
            else
            {
                msg_ps += string.Format("[{0}]", res);
            }
            return msg_ps;
        }
        #endregion

        public void HCI_CMD_PXI_AUDIO_VP_TEST()
        {
            const int OGF = 0x3F;
            const ushort OCF = 0x03B2;//946
            ushort OPCode = HCI_OPCODES.OGF_OCF_TO_OPCODE(OGF, OCF);

            byte length = 0x00;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01);
            cmd.AddRange(BitConverter.GetBytes(OPCode));
            cmd.Add(length);

            write(cmd.ToArray(), "HCI_CMD_PXI_AUDIO_VP_TEST");

            // This command waits only 1 s for its reply, shorter than the 3 s default the other
            // commands use.
            waitResponseOpCode(1000);
            if (HciBleParser._res.return_param == null || HciBleParser._res.return_param.Length != 1 || HciBleParser._res.return_param[0] != 0x00)
            {
                throw new Exception("HCI_CMD_PXI_AUDIO_VP_TEST response error");
            }
        }
    }
}
