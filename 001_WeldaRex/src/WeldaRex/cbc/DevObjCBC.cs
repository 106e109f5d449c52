/*
 * Drives a CBC adapter over a serial port as a request/reply client. open sets up and opens the
 * port and hooks DataReceived, whose handler feeds each chunk to the shared CBC_Parser.
 * send_cbc_cmd builds a TX_H frame, re-targets the parser's ack, writes the frame, and blocks
 * until the parser pulses the ack or the timeout runs out, then returns the reply bytes after the
 * 4-byte prefix. Most CMD_ wrappers encode their parameters with BitConverter and treat a first
 * reply byte of 0x00 as success. Because the parser holds one ack, every call waits on the same
 * object.
 */
using DRABETRA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace WeldaRex.cbc
{
    public class DevObjCBC
    {
        protected SerialPort _port;
        protected LogBinMsg _log = LogBinMsg.getLog();

        // only used in CBC
        internal CBC_Parser _parser = new CBC_Parser();
        internal string _portname;
        private int _baudrate;

        public SerialPort Port
        {
            get { return _port; }
        }
        /// <summary>
        /// On any failure the port is closed, and the exception is logged and rethrown. The name
        /// and baud fields keep the values given here.
        /// </summary>
        public void open(String portname, int baudrate =115200)
        {
            try
            {
                _portname = portname;
                _baudrate = baudrate;

                _port = new SerialPort(portname, baudrate, Parity.None, 8, StopBits.One);
                _log.log("[" + _portname + "]SerialPort created");

                // Buffer sizes are set before Open because SerialPort rejects changing them on an
                // open port.
                _port.ReadBufferSize = 409600;
                _log.log("[" + _portname + "]port.ReadBufferSize=" + _port.ReadBufferSize);

                _port.WriteBufferSize = 409600;
                _log.log("[" + _portname + "]port.WriteBufferSize=" + _port.WriteBufferSize);

                _port.Open();
                _log.log("[" + _portname + "]port.Open()");


                _port.WriteTimeout = 3000;
                _port.ReadTimeout = 3000;

                // Discards bytes queued before the handler is attached and empties the parser, so
                // old partial frames cannot merge with new replies.
                clearData();//clear read/write buffer

                // The handler is attached after the flush, and SerialPort raises it on a worker
                // thread, not the caller's.
                _port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                util.SerialEvents.watch(_port);

                // Keeps the values the opened port reports.
                _portname = _port.PortName;
                _baudrate = _port.BaudRate;

                _log.log("open [" + portname + "] OK, baudrate=" + baudrate);
            }
            catch (Exception exp)
            {
                if (_port != null) { _port.Close(); }
                _log.writeError(exp);
                throw exp;
            }  
        }
        public void clearData()
        {
            if (_port != null)
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
            }
            _parser.clearBuf();
        }
        
        /// <summary>
        /// The frame is TX_H, cmd, length, param, with the length byte filled in after the
        /// parameters are added. Example: cmd 0x11 with 4 parameter bytes gives 43-42-11-04
        /// followed by those 4 bytes. timeout is in milliseconds.
        /// </summary>
        public Byte[] send_cbc_cmd(byte cmd, Byte[] param=null, int timeout=10000)
        {
            // The ack is re-targeted before the write, so a reply that arrives during the write is
            // already matched.
            CBC_Ack ack = _parser.setWaitCmd(cmd);
            List<Byte> list = new List<byte>();
            list.AddRange(CBC_Commands.TX_H);
            list.Add(cmd);
            list.Add(0);
            if (param != null && param.Length > 0)
            {
                list.AddRange(param);
            }
            list[3] = (Byte)(list.Count - 4);
            this.write( list.ToArray(), ack.cmd_name);
            // wait returns on a pulse or on timeout without saying which; the flags below decide
            // the result.
            ack.wait(timeout);
            // Failure is checked first, because an error frame sets IS_ACK_FAIL and never IS_ACK.
            if (ack.IS_ACK_FAIL)
            {
                throw new Exception(ack.cmd_name + " ack fail : " + (ack.data==null?"":BitConverter.ToString(ack.data)));
            }
            if (!ack.IS_ACK) { throw new Exception(ack.cmd_name + " no response"); }
            List<Byte> list2 = new List<byte>();
            list2.AddRange(ack.data);
            // Strips header, command and length; for example, a reply of 63-62-11-01-00 returns
            // {00}.
            return list2.GetRange(4, list2.Count-4).ToArray();
        }

        public void CBC2_WRITE_MP_DATA_IDS()
        {
        }     
        /// <summary>
        /// Payload: on time (2 bytes), off time (2 bytes), auto-off flag, tx_len, the command
        /// bytes, and an optional CRC byte, with tx_len counting that CRC byte. Example: a 3-byte
        /// command with CRC gives tx_len 4 and a 10-byte payload.
        /// </summary>
        public CBC2_RX_DATA CMD_SEND_CBC2_RAW_MANUAL(Byte[] cbc_cmd,
            UInt16 adap_on_time= 500,
            UInt16 adap_off_time=100,
            Byte adap_auto_off_en=1,
            bool is_append_crc =true)
        {
            //[offset_uS (2B)][auto_off_en (1B)][tx_len (1B)][TX_DATA (tx_len)]
            UInt16 crc16 = Crc16.ComputeCRC16(cbc_cmd);
            // The CRC byte is the first byte BitConverter gives for the CRC-16, which is the low
            // byte on little-endian hosts.
            Byte crc8 = System.BitConverter.GetBytes(crc16)[0];
            byte tx_len = (byte)cbc_cmd.Length;
            if (is_append_crc) { tx_len++; } 
            List<Byte> list = new List<Byte>();
            list.AddRange(System.BitConverter.GetBytes(adap_on_time));
            list.AddRange(System.BitConverter.GetBytes(adap_off_time));
            list.Add(adap_auto_off_en);
            list.Add(tx_len);
            list.AddRange(cbc_cmd);
            if (is_append_crc) { list.Add(crc8); }


            Byte[] rx=this.send_cbc_cmd(CBC_Commands.CMD_SEND_CBC2_RAW_MANUAL , list.ToArray());
            // Replies shorter than 4 bytes are rejected before a CBC2_RX_DATA is built.
            if (rx.Length >= 4)
            {
                return new CBC2_RX_DATA(rx);
            }
            else
            {
                throw new Exception("CMD_SEND_CBC2_RAW_MANUAL fail, cbc_cmd=0x"
                    + BitConverter.ToString(cbc_cmd) + ",RX=" + BitConverter.ToString(rx));
            }
          

        }

        public void CMD_SEND_CBC_RAW(Byte[] data)
        {
            Byte[] rx = this.send_cbc_cmd(CBC_Commands.CMD_SEND_CBC_RAW, data);
            // The first reply byte is a status; 0x00 returns, and an empty reply or any other
            // value throws.
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SEND_CBC_RAW fail, data=" + BitConverter.ToString(data).Replace("-", ""));
            }
        }
        public void CMD_SEND_CBC_CMD(byte cmd_id)
        {
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_SEND_CBC_CMD, new Byte[] { cmd_id });
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SEND_CBC_CMD fail, cmd_id=" + cmd_id);
            }
        }
        public void CMD_SET_ADAP(bool is_high)
        {
            Byte[] rx=this.send_cbc_cmd(CBC_Commands.CMD_SET_ADAP, new Byte[] { (Byte)(is_high ? 1 : 0) });
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SET_ADAP fail");
            }

        }

        public void CMD_SET_ADAP_ON_DELAY_TIME(uint time)
        {
            // The delay is sent as 4 bytes from BitConverter, in host byte order.
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_SET_ADAP_ON_DELAY_TIME, BitConverter.GetBytes(time));
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SET_ADAP_ON_DELAY_TIME fail");
            }

        }
        public void CMD_SET_ADAP_OFF_DELAY_TIME(uint time)
        {
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_SET_ADAP_OFF_DELAY_TIME, BitConverter.GetBytes(time));
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SET_ADAP_OFF_DELAY_TIME fail");
            }
        }
        public void CMD_SET_ADAP_AUTO_OFF(Byte onoff)
        {
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_SET_ADAP_AUTO_OFF, new byte[] { onoff });
            if (rx.Length > 0 && rx[0] == 0x00) { return; }
            else
            {
                throw new Exception("CMD_SET_ADAP_AUTO_OFF fail");
            }
        }
        /// <summary>
        /// The reply is a status byte and then a flag byte; any nonzero flag reads as true, and
        /// fewer than 2 bytes throws.
        /// </summary>
        public Boolean CMD_GET_ADAP_AUTO_OFF()
        {
            Byte[] rx = this.send_cbc_cmd(CBC_Commands.CMD_GET_ADAP_AUTO_OFF);
            if (rx.Length < 2) { throw new Exception("CMD_GET_ADAP_AUTO_OFF response_not_enough"); }
            if (rx[0] != 0x00) { throw new Exception("CMD_GET_ADAP_AUTO_OFF response_fail"); }
            return BitConverter.ToBoolean(rx, 1);
        }
        public uint CMD_GET_ADAP_OFF_DELAY_TIME()
        {
            // The reply is a status byte and then a 4-byte value, so at least 5 bytes are
            // required.
            Byte[] rx = this.send_cbc_cmd(CBC_Commands.CMD_GET_ADAP_OFF_DELAY_TIME);
            if (rx.Length < 5) { throw new Exception("CMD_GET_ADAP_OFF_DELAY_TIME response_not_enough"); }
            if (rx[0] != 0x00) { throw new Exception("CMD_GET_ADAP_OFF_DELAY_TIME response_fail"); }
            return BitConverter.ToUInt32(rx, 1);
        }
        public uint CMD_GET_ADAP_ON_DELAY_TIME()
        {
            Byte[] rx = this.send_cbc_cmd(CBC_Commands.CMD_GET_ADAP_ON_DELAY_TIME);
            if (rx.Length < 5) { throw new Exception("CMD_GET_ADAP_ON_DELAY_TIME response_not_enough"); }
            if (rx[0] != 0x00) { throw new Exception("CMD_GET_ADAP_ON_DELAY_TIME response_fail"); }
            return BitConverter.ToUInt32(rx, 1);
        }
        /// <summary>
        /// Bytes 1-2 of the reply are read as the current; rx[0] is not examined here.
        /// </summary>
        public String CMD_GET_CURRENT(Boolean is_right)
        {
            Byte[] param = new byte[] { (Byte)(is_right?1:0) };
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_GET_CURRENT, param);
            UInt16 current = BitConverter.ToUInt16(rx, 1);
            return current.ToString();
        }

        /// <summary>
        /// Reply bytes are printed as byte1.byte0; for example, {03, 02} gives "2.3".
        /// </summary>
        public String CMD_GET_VERSION()
        {
            Byte[] rx= this.send_cbc_cmd(CBC_Commands.CMD_GET_VERSION);
            return rx[1] + "." + rx[0];
        }

        public Byte[] CMD_ALIVE()
        {
            return send_cbc_cmd(CBC_Commands.CMD_ALIVE);
        }

        /// <summary>
        /// Waits up to the 3000 ms write timeout set in open, then logs the frame after it is
        /// written.
        /// </summary>
        public void write(byte[] command, String cmd_name="", bool is_log=true)
        {
            _port.Write(command, 0, command.Length);
            if(is_log)
            {
                _log.log("[" + _portname + "][TX]" + BitConverter.ToString(command)+"["+cmd_name+"]");
            }

        }

        /// <summary>
        /// Reads everything available in one go and passes it to the parser on this event thread.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;

            int len = port.BytesToRead;
            if (len == 0) { return; }

            Byte[] buf = new Byte[len];
            int rcv_len = port.Read(buf, 0, len);
            if (rcv_len <= 0) { return; }
            // A short read is logged and the buffer is trimmed, so only bytes actually read reach
            // the parser.
            if (rcv_len != len)
            {
                _log.writeText("[" + _portname + "][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR]"
                    + len + " data, but read only " + rcv_len);
                Array.Resize(ref buf, rcv_len);
            }

            // Named only when it has no name, because a thread's name can be set just once. Parser
            // log lines print this name.
            if(Thread.CurrentThread.Name==null)
            {
                Thread.CurrentThread.Name = _portname;
            }

            _log.log("[" + _portname + "][RW]" + BitConverter.ToString(buf));

            _parser.addBuf(buf);
            // The parser's pulse wakes the sender blocked in send_cbc_cmd.
            _parser.readNext();
        }

        public void close()
        {
            if (_port == null) { return; }
            // Removing with a new delegate instance works because delegates compare equal by
            // target and method.
            _port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
            _log.log("[" + _portname + "] closing serial");
            _port.Close();
            _port.Dispose();
            // Setting the port to null makes a second close return early.
            _port = null;
            _log.log("[" + _portname + "] closed serial");

        }

    }
}
