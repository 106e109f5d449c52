/*
 * Sends framed commands over a serial port and blocks until the matching reply arrives or 3000 ms
 * pass. openUIC opens the port and attaches the DataReceived handler. Each command method sets
 * _response.CMD, which also clears any old reply, writes its frame and waits in Response.isCmdOK.
 * On the receive side, bytes pile up in _listBuf, fetchNext cuts them into packets, and processing
 * acks and pulses _response when a packet's command byte matches. A single Response instance is
 * shared, so only one command can be pending at a time.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
namespace WeldaRex.device
{
    public class UICCB
    {
        /// <summary>
        /// Command codes sent in byte 2 of each request frame; replies are matched on the same
        /// byte.
        /// </summary>
        const byte CMD_check_alive = 0;
        const byte CMD_get_version = 6;
        const byte CMD_set_CBIT_pin = 10;

        String _portname;
        int _baudrate;
        SerialPort _port;
        LogBinMsg _log;
        /// <summary>
        /// Bytes received but not yet framed; they persist between DataReceived events, so a packet
        /// split across two reads is completed by the later one.
        /// </summary>
        List<byte> _listBuf = new List<byte>();
        //ACK marker
        Response _response = new Response();
        public UICCB()
        {
        }

        /// <summary>
        /// Must succeed before any command method is called, because those write to _port directly.
        /// On failure, a port already created is closed and the exception is rethrown.
        /// </summary>
        public void openUIC(String portname, int baudrate)
        {
            try
            {
                _portname = portname;
                _baudrate = baudrate;
                _log = LogBinMsg.getLog();
                _port = new SerialPort(portname, baudrate, Parity.None, 8, StopBits.One);
                _log.log("SerialPort created");
                _port.ReadBufferSize = 40960;
                _log.log("port.ReadBufferSize=" + _port.ReadBufferSize);
                _port.WriteBufferSize = 40960;
                _log.log("port.WriteBufferSize=" + _port.WriteBufferSize);
                _port.WriteTimeout = 3000;
                _port.ReadTimeout = 3000;

                _port.Open();
                _log.log("port.Open()");
                // Stale bytes are discarded before the handler is attached, so only data arriving
                // after opening reaches _listBuf.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
                _port.DataReceived += _port_DataReceived;
                util.SerialEvents.watch(_port);
                _log.log("open [" + portname + "] OK, baudrate=" + baudrate);
            }
            catch (Exception e)
            {
                if (_port != null)
                    _port.Close();
                throw e;
            }
        }

        public void close()
        {
            if (_port != null)
            {
                // The handler is detached before closing so no read runs against the disposed
                // port; nulling _port makes a second close do nothing.
                _port.DataReceived -= _port_DataReceived;
                _log.log("closing serial port=" + _portname);
                _port.Close();
                _port.Dispose();
                _port = null;
                _log.log("closed serial port=" + _portname);
            }

        }

        /// <summary>
        /// Runs on the thread SerialPort uses for its events. Reads the bytes reported as
        /// available; if fewer arrive, the buffer is shrunk to the count actually read before
        /// parsing.
        /// </summary>
        private void _port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            int len0 = sp.BytesToRead;
            if (len0 == 0)
            {
                return;
            }
            byte[] buf = new byte[len0];
            int len1 = sp.Read(buf, 0, len0);
            if (len1 <= 0)
            {
                return;
            }
            if (len1 != len0)
            {
                _log.writeText("[ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR]" + len0 + " data, but read only " + len1);
                Array.Resize(ref buf, len1);
            }
            _log.log("[RW]" + BitConverter.ToString(buf));
            Console.WriteLine("[RW]" + BitConverter.ToString(buf));
            processing(buf);
        }
        /// <summary>
        /// A packet acknowledges the pending command when it has at least 4 bytes and its byte 2
        /// equals Response.CMD; its payload is everything after the four-byte head. Example:
        /// 70-69-06-04-01-02-03-04 while CMD is 6 gives _data 01-02-03-04 and wakes get_version.
        /// Packets for other commands are only logged.
        /// </summary>
        void processing(byte[] buf)
        {
            _listBuf.AddRange(buf);
            List<byte[]> rcv_packets = readNext();
            if (rcv_packets.Count == 0)
            {
                return;
            }
            foreach (byte[] rp in rcv_packets)
            {
                _log.log("[RX]" + BitConverter.ToString(rp));
                Console.WriteLine("[RX]" + BitConverter.ToString(rp));
                if (rp.Length >= 4 && rp[2] == _response.CMD)
                {
                    _response.ack();
                    _response._data = new byte[rp.Length - 4];
                    Array.Copy(rp, 4, _response._data, 0, _response._data.Length);
                    lock (_response)
                    {
                        Monitor.Pulse(_response);
                    }
                }
            }
        }
        /// <summary>
        /// Extracts as many whole packets as the buffer holds; a partial tail stays in _listBuf for
        /// the next event.
        /// </summary>
        List<byte[]> readNext()
        {
            List<byte[]> rt = new List<byte[]>();
            while (_listBuf.Count > 0)
            {
                byte[] one = fetchNext();
                if (one == null)
                {
                    break;
                }
                rt.Add(one);
            }
            return rt;
        }
        /// <summary>
        /// Frame layout: header bytes 0x70 0x69, command in byte 2, payload length in byte 3, then
        /// the payload. Bytes before the first header are dropped, and with no header anywhere the
        /// whole buffer is dropped. Example: a length byte of 2 needs 6 bytes, so with 5 buffered
        /// it returns null and leaves them in place.
        /// </summary>
        byte[] fetchNext()
        {
            if (_listBuf.Count < 4)
            {
                return null;
            }
            if (_listBuf[0] != 0x70 || _listBuf[1] != 0x69)
            {
                int i = _listBuf.Count;
                for (int x = 0; x < _listBuf.Count - 1; x++)
                {
                    if (_listBuf[x] == 0x70 && _listBuf[x + 1] == 0x69)
                    {
                        i = x;
                        break;
                    }
                }
                _log.log("[ERROR1]" + BitConverter.ToString((_listBuf.GetRange(0, i).ToArray())));
                _listBuf.RemoveRange(0, i);
                // After a resync the rest of the buffer is parsed straight away.
                return fetchNext();
            }
            if (_listBuf.Count < 4)
            {
                return null;
            }
            // Total length is the payload length plus the four head bytes, so a length byte of 255
            // needs 259 bytes.
            uint len = _listBuf[3];
            len += 4;
            if (_listBuf.Count >= len)
            {
                byte[] rt = _listBuf.GetRange(0, (int)len).ToArray();
                _listBuf.RemoveRange(0, (int)len);
                return rt;
            }
            return null;
        }
        /// <summary>
        /// Sends a frame with no payload; a missing reply returns false rather than throwing.
        /// </summary>
        public bool check_alive()
        {
            // Setting CMD before the write clears the previous ack and data, so a reply to an
            // earlier command cannot satisfy this one.
            _response.CMD = CMD_check_alive;
            byte[] w = new byte[] { 0x50, 0x49, 0x00, 0x00 };
            _port.Write(w, 0, w.Length);
            _log.log("[TX]" + BitConverter.ToString(w) + "[check_alive]");
            Console.WriteLine("[TX]" + BitConverter.ToString(w) + "[check_alive]");
            return _response.isCmdOK();
        }
        /// <summary>
        /// Expects a four-byte payload, read as a UInt32 in the machine's byte order. Throws
        /// "no_response" on timeout and "response data error" on any other payload length.
        /// </summary>
        public uint get_version()
        {
            _response.CMD = CMD_get_version;
            byte[] w = new byte[] { 0x50, 0x49, 0x06, 0x00 };
            _port.Write(w, 0, w.Length);
            _log.log("[TX]" + BitConverter.ToString(w) + "[get_version]");
            Console.WriteLine("[TX]" + BitConverter.ToString(w) + "[get_version]");

            if (_response.isCmdOK())
            {
                if (_response._data != null && _response._data.Length == 4)
                {
                    return BitConverter.ToUInt32(_response._data, 0);
                }
                throw new Exception("response data error");
            }
            else
            {
                throw new Exception("no_response");
            }
        }

        public bool set_CBIT_pin(byte CBIT_n, bool enable)
        {
            _response.CMD = CMD_set_CBIT_pin;
            // Byte 3 says two payload bytes follow: the pin number in byte 4, then 1 or 0 for
            // enable in byte 5.
            byte[] w = new byte[] { 0x50, 0x49, 0x0A, 0x02, 0x00, 0x00 };
            w[4] = CBIT_n;
            w[5] = (byte)(enable ? 1 : 0);
            _port.Write(w, 0, w.Length);
            _log.log("[TX]" + BitConverter.ToString(w) + "[set_CBIT_pin]");
            Console.WriteLine("[TX]" + BitConverter.ToString(w) + "[set_CBIT_pin]");
            return _response.isCmdOK();
        }

        /// <summary>
        /// Handshake shared between a command method, which sets CMD and waits, and the receive
        /// handler, which acks, stores the payload and pulses.
        /// </summary>
        class Response
        {
            byte _cmd;
            bool _is_ack = false;
            public byte[] _data;

            public byte CMD
            {
                get
                {
                    return _cmd;
                }
                set
                {
                    _cmd = value;
                    _is_ack = false;
                    _data = null;
                }
            }
            public bool IS_ACK { get { return _is_ack; } }

            public void ack()
            {
                _is_ack = true;
            }
            /// <summary>
            /// Waits only if the ack has not already arrived; Monitor.Wait returns on the handler's
            /// pulse or after timeout milliseconds, and the ack flag decides the result either way.
            /// </summary>
            public bool isCmdOK(int timeout = 3000)
            {
                if (!_is_ack)
                {
                    lock (this)
                    {
                        Monitor.Wait(this, timeout);
                    }
                }
                return _is_ack;
            }
        }
    }
}
