/*
 * Drives a device over a serial port with a request/reply protocol. CancelParser opens the port
 * and attaches IncludeParser, which feeds each received chunk into the DispatcherRoleAuth frame
 * parser on the port's event thread. Each command method calls PrepareParser. PrepareParser arms
 * the parser's reply slot, writes the framed request and blocks until the reply, an error frame or
 * the timeout. It then returns the reply payload for the method to check and decode.
 */
using DRABETRA;
using LantaDex.Authentication;
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using WeldaRex.Consumers;
using WeldaRex.Rules;

namespace LantaDex.Wrappers {
    public class GetterThreadWrapper {
        protected SerialPort _AdvisorRole;
        protected WeldaRex.Rules.HelperField observerRole;

        internal string _ListenerRole;
        private int m_DatabaseRole;

        internal DispatcherRoleAuth errorRole;
        public SerialPort ResolveParser() {
            return _AdvisorRole;
        }
        /// <summary>
        /// Opens the port with 8 data bits, no parity and one stop bit at the given baud rate. It
        /// uses 400 KiB buffers and 3-second read and write timeouts.
        /// </summary>
        public void CancelParser(string i, int vis_offset = 115200) {
            try {
                _ListenerRole = i;
                m_DatabaseRole = vis_offset;
                _AdvisorRole = new SerialPort(i, vis_offset, Parity.None, 8, StopBits.One);
                observerRole.log("[" + _ListenerRole + "] initialising port");
                _AdvisorRole.ReadBufferSize = 1024 * 400;
                observerRole.log("[" + _ListenerRole + "] read buffer size = " + _AdvisorRole.ReadBufferSize.ToString());
                _AdvisorRole.WriteBufferSize = 1024 * 400;
                observerRole.log("[" + _ListenerRole + "] write buffer size = " + _AdvisorRole.WriteBufferSize.ToString());
                _AdvisorRole.Open();
                observerRole.log("[" + _ListenerRole + "] initialised");
                _AdvisorRole.WriteTimeout = 3000;
                _AdvisorRole.ReadTimeout = 3000;
                // Stale bytes are cleared before the handler is attached, so parsing starts with
                // traffic received after opening.
                SetParser();
                _AdvisorRole.DataReceived += new SerialDataReceivedEventHandler(IncludeParser);
                _ListenerRole = _AdvisorRole.PortName;
                m_DatabaseRole = _AdvisorRole.BaudRate;
                observerRole.log("Port opened: " + i + ", " + vis_offset.ToString());
            } catch (Exception ex) {
                // A port that was created is closed before the exception is logged and rethrown.
                if (_AdvisorRole != null) _AdvisorRole.Close();
                observerRole.CompareError(ex);
                throw ex;
            }
        }
        public void SetParser() {
            if (_AdvisorRole != null) {
                _AdvisorRole.DiscardInBuffer();
                _AdvisorRole.DiscardOutBuffer();
            }
            errorRole.SetupInstance();
        }
        /// <summary>
        /// Blocks the calling thread for up to dir_Position milliseconds (10 s by default) and
        /// returns the reply with its 4-byte header removed.
        /// </summary>
        public byte[] PrepareParser(byte num_setup, byte[] attr = null, int dir_Position = 10000) {
            // The slot is armed before the frame is written, so a reply that arrives quickly is
            // still matched to this command.
            var posAccessMonitor = errorRole.ConnectInstance(num_setup);
            List<byte> content = new List<byte>();
            content.AddRange(DispatcherAnnotation.m_DescriptorAnnotation);
            content.Add(num_setup);
            content.Add(0);
            if (attr != null && attr.Length > 0) {
                content.AddRange(attr);
            }
            // Byte 3 is set last to the payload length, which is one byte wide. Example: command
            // 0x20 with payload {0x05} is sent as the header, then 0x20, 0x01, 0x05.
            content[3] = (byte)(content.Count - 4);
            GetParser(content.ToArray(), posAccessMonitor.testsAnnotation);
            posAccessMonitor.CountInstance(dir_Position);
            // An 0xFF reply is reported with the command name and the raw frame. No reply within
            // the timeout gives the timed-out exception.
            if (posAccessMonitor.serviceAnnotation) throw new Exception(posAccessMonitor.testsAnnotation + " -> " + (posAccessMonitor.connectionAnnotation == null ? "" : BitConverter.ToString(posAccessMonitor.connectionAnnotation)));
            if (!posAccessMonitor.dicAnnotation) throw new Exception(posAccessMonitor.testsAnnotation + " -> stream timed out");
            List<byte> src = new List<byte>();
            src.AddRange(posAccessMonitor.connectionAnnotation);
            return src.GetRange(4, src.Count - 4).ToArray();
        }
        public void SortParser() {

        }
        /// <summary>
        /// Builds the payload for command 0x61: two 16-bit values in machine byte order,
        /// connection2_counter, a length byte and the def bytes. When isdef3 is true, one byte of
        /// the value from VisitorVisitor.ManageDatabase(def) is appended, and the length byte
        /// counts it too. Example: a 3-byte def with isdef3 gives length 4 and a 10-byte payload.
        /// </summary>
        public CBC2_RX_DATA WriteParser(byte[] def, ushort insertCALLERAt = 500, ushort indexOfstate = 100, byte connection2_counter=1, bool isdef3=true) {
            ushort CRC = VisitorVisitor.ManageDatabase(def);
            // On little-endian machines the first byte from BitConverter.GetBytes is the low-order
            // byte.
            byte crcByte = BitConverter.GetBytes(CRC)[0];
            byte frameLength = (byte)def.Length;
            if (isdef3) frameLength++;
            //prepare parameter array
            List<byte> parameterArray = new List<byte>(); 
            parameterArray.AddRange(BitConverter.GetBytes(insertCALLERAt));
            parameterArray.AddRange(BitConverter.GetBytes(indexOfstate));
            parameterArray.Add(connection2_counter);
            parameterArray.Add(frameLength);
            parameterArray.AddRange(def);
            if(isdef3)parameterArray.Add(crcByte);

            byte[] retVal = PrepareParser(0x61, parameterArray.ToArray());
            // Replies with fewer than 4 payload bytes throw instead of being wrapped in
            // CBC2_RX_DATA.
            if (retVal.Length >= 4) {
                CBC2_RX_DATA cbc2RxData = new CBC2_RX_DATA(retVal);
                return cbc2RxData;
            } else throw new Exception("Invalid reply for write_background: " + BitConverter.ToString(def).ToString() + ", actual reply: " + BitConverter.ToString(retVal));
        }

        /// <summary>
        /// This method and the setters below share one rule: payload byte 0 is a status code, and
        /// only 0 means success. Any other value, or an empty payload, throws.
        /// </summary>
        public void CreateParser(byte[] asset) {
            byte[] retVal = PrepareParser(0xFE, asset);
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for r/w background: " + BitConverter.ToString(asset).Replace("-", ""));
        }
        public void PatchParser(byte param_low) {
            byte[] retVal = PrepareParser(0x20, new byte[] { param_low });
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for write_pin: " + param_low.ToString());
        }
        public void VerifyParser(bool isinit) {
            byte[] retVal = PrepareParser(0x22, new byte[] { (isinit ? (byte)1 : (byte)0) });
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for write_clock");
        }
        /// <summary>
        /// The 32-bit value goes out as 4 bytes in machine byte order, as in PopParser.
        /// </summary>
        public void CustomizeParser(uint no_param) {
            byte[] retVal = PrepareParser(0x11, BitConverter.GetBytes(no_param));
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for write_firmware");
        }
        public void PopParser(uint itemPtr) {
            byte[] retVal = PrepareParser(0x13, BitConverter.GetBytes(itemPtr));
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for write_time_high");
        }
        public void DeleteParser(byte var1Position) {
            byte[] retVal = PrepareParser(0x15, new byte[] { var1Position });
            if (retVal.Length > 0 && retVal[0] == 0) return;
            throw new Exception("Invalid reply for write_time_low");
        }
        /// <summary>
        /// The reply is a status byte followed by a flag byte, and any nonzero flag reads as true.
        /// </summary>
        public bool AwakeParser() {
            //read_pin
            byte[] retVal = PrepareParser(0x14);
            if (retVal.Length < 2) throw new Exception("Invalid reply for read_pin");
            if (retVal[0] != 0) throw new Exception("Invalid retCode: " + retVal[0].ToString());
            return BitConverter.ToBoolean(retVal, 1);
        }
        /// <summary>
        /// The reply is a status byte followed by a 32-bit value in bytes 1 to 4, hence the 5-byte
        /// minimum. ManageParser reads the same layout.
        /// </summary>
        public uint LoginParser() {
            //read_time_high
            byte[] retVal = PrepareParser(0x12);
            if (retVal.Length < 5) throw new Exception("Invalid reply for read_time_high");
            if (retVal[0] != 0) throw new Exception("Invalid retCode: " + retVal[0].ToString());
            return BitConverter.ToUInt32(retVal, 1);
        }
        public uint ManageParser() {
            //read_time_low
            byte[] retVal = PrepareParser(0x10);
            if (retVal.Length < 5) throw new Exception("Invalid reply for read_time_low");
            if (retVal[0] != 0) throw new Exception("Invalid retCode: " + retVal[0].ToString());
            return BitConverter.ToUInt32(retVal, 1);
        }
        /// <summary>
        /// Returns the 16-bit value in reply bytes 1 and 2 as decimal text; byte 0 is not examined.
        /// </summary>
        public string MapParser(bool isparam) {
            byte[] param_Array = new byte[1];
            param_Array[0] = (byte)(isparam ? 1 : 0);
            byte[] retVal = PrepareParser(0x02, param_Array);
            return BitConverter.ToUInt16(retVal, 1).ToString();
        }
        public string ForgotParser() {
            byte[] retVal = PrepareParser(0x01);
            // Byte 1 comes before byte 0, so a reply of {0x03, 0x02} becomes "2.3".
            return retVal[1].ToString() + "." + retVal[0].ToString();
        }
        public byte[] DisableParser() {
            return PrepareParser(0x00);
        }
        /// <summary>
        /// Writes synchronously, within the 3-second write timeout. The map argument only labels
        /// the log line.
        /// </summary>
        public void GetParser(byte[] instance, string map="", bool rejecttemplate=true) {
            _AdvisorRole.Write(instance, 0, instance.Length);
            if (rejecttemplate) observerRole.log("[" + _ListenerRole + "] send datagram, tag: " + BitConverter.ToString(instance) + "[" + map + "]datagram sent");
        }
        /// <summary>
        /// Handles DataReceived on a secondary thread. It reads the waiting bytes, appends them to
        /// the frame buffer and parses them, which wakes a PrepareParser call once its reply is
        /// complete.
        /// </summary>
        private void IncludeParser(object setup, SerialDataReceivedEventArgs cust) {
            SerialPort port = (SerialPort)setup;
            int expected = port.BytesToRead;
            if (expected == 0) return;
            byte[] data = new byte[expected];
            int read = port.Read(data, 0, expected);
            if (read <= 0) return;
            if (read != expected) {
                observerRole.PublishError("[" + _ListenerRole + "] port read: expected at least " + expected.ToString() + " but read " + read.ToString());
                Array.Resize(ref data, read);
            }
            // Naming the thread after the port lets the log lines in
            // DispatcherRoleAuth.FindInstance show where a frame came from.
            if (Thread.CurrentThread.Name == null) {
                Thread.CurrentThread.Name = _ListenerRole;
            }
            observerRole.log("[" + _ListenerRole + "] datagram received: " + BitConverter.ToString(data));
            errorRole.PrintInstance(data);
            errorRole.FindInstance();
        }
        public void CloneParser() {
            if (_AdvisorRole == null) { return; }
            _AdvisorRole.DataReceived -= IncludeParser;
            observerRole.log("[" + _ListenerRole + "] closing port");
            _AdvisorRole.Close();
            _AdvisorRole.Dispose();
            _AdvisorRole = null;
            observerRole.log("[" + _ListenerRole + "] port closed");
        }
        public GetterThreadWrapper() {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            observerRole = WeldaRex.Rules.HelperField.CalculateError();
            errorRole = new DispatcherRoleAuth();
        }
    }
}
