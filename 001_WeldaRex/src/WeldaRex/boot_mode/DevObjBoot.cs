/*
 * Wraps one serial port for boot-mode traffic. `open` configures and opens the port, then attaches
 * `port_DataReceived`. From then on, every chunk of received bytes is appended to `_parser` and
 * parsed with `readNext`. `clearData` empties the port buffers and the parser buffer and resets
 * both flags. `close` detaches the handler before disposing. TX and RX logging are both gated by
 * the parser's `_isLogTxRx` flag, exposed as `IsLogTxRx`.
 */
using System;
using System.IO.Ports;
using System.Threading;
using WeldaRex.ota_rd;

namespace WeldaRex.boot_mode
{
    public class DevObjBoot
    {
        protected LogBinMsg _log = LogBinMsg.getLog();
        protected SerialPort _port;
        internal string _portname;
        private int _baudrate;
        /// <summary>
        /// Shared with the receive handler: each byte read from the port goes into this parser, and
        /// its log flag also controls TX logging in `write`.
        /// </summary>
        internal BootMode_Parser _parser = new BootMode_Parser();

        public bool IsLogTxRx
        {
            get { return _parser._isLogTxRx; }
            set { _parser._isLogTxRx = value; }
        }
        /// <summary>
        /// Both flags are reset to false by `clearData`; `IsBootModeEntering` can only be set from
        /// outside, not read.
        /// </summary>
        protected Boolean _isPatternStarted;
        protected bool _isBootModeEntering;

        public bool IsBootModeEntering
        {
            set { _isBootModeEntering = value; }
        }
        public bool IsPatternStarted
        {
            get { return _isPatternStarted; }
        }

        public SerialPort Port
        {
            get { return _port; }
        }

        public void open(String portname, int baudrate = 115200)
        {
            try
            {
                _portname = portname;
                _baudrate = baudrate;
                _port = new SerialPort(portname, baudrate, Parity.None, 8, StopBits.One);
                _log.log("[" + _portname + "]SerialPort created");

                // Both buffers are 1024 * 400 = 409600 bytes.
                _port.ReadBufferSize = 1024 * 400;
                _log.log("[" + _portname + "]port.ReadBufferSize=" + _port.ReadBufferSize);
                _port.WriteBufferSize = 1024 * 400;
                _log.log("[" + _portname + "]port.WriteBufferSize=" + _port.WriteBufferSize);



                _port.Open();
                _log.log("[" + _portname + "]port.Open()");

                _port.WriteTimeout = 3000;
                _port.ReadTimeout = 3000;
                // Runs before the handler is attached, so bytes left over from before opening
                // never reach the parser.
                clearData();

                _port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                util.SerialEvents.watch(_port);
                // Stores the name and baud rate as reported by the opened port, replacing the
                // argument values saved above.
                _portname = _port.PortName;
                _baudrate = _port.BaudRate;



                _log.log("open [" + portname + "] OK, baudrate=" + baudrate);
            }
            catch (Exception ex)
            {
                // A port that was created but failed to open or configure is closed before the
                // error is logged and rethrown.
                if (_port != null)
                {
                    _port.Close();
                }
                _log.writeError(ex);
                throw ex;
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
            _isPatternStarted = false;
            _isBootModeEntering = false;
        }

        public void write(Byte[] command, String cmd_name = "" , bool is_log = true)
        {
            _port.Write(command, 0, command.Length);
            if (is_log && _parser._isLogTxRx)
            {
                _log.log("[" + _portname + "][TX]" + BitConverter.ToString(command) + "[" + cmd_name + "]");
            }
        }

        /// <summary>
        /// Runs on the port's event thread; it reads exactly the bytes available when the event
        /// fires.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            int count = port.BytesToRead;
            if (count == 0)
            {
                return;
            }
            byte[] readbuf = new byte[count];
            Int32 readcount = port.Read(readbuf, 0, count);
            // A short read is logged and only the bytes received are parsed. readbuf is trimmed
            // to the bytes read, so no unfilled bytes reach the log or the parser.
            if (readcount <= 0)
            {
                return;
            }
            else if (readcount != count)
            {
                _log.writeText("[" + _portname + "][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR]" + count + " data, but read only " + readcount);
                Array.Resize(ref readbuf, readcount);
            }
            // Names the event thread once after the port, so that thread's log lines can be told
            // apart per port.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = _portname;
            if (_parser._isLogTxRx)
            {
                _log.log("[" + _portname + "][RW]" + BitConverter.ToString(readbuf));
            }
            _parser.addBuf(readbuf);
            _parser.readNext();
        }

        public void close()
        {
            if (_port == null)
            {
                return;
            }
            // The handler is detached first, so no receive event runs against a disposed port.
            _port.DataReceived -= port_DataReceived;
            if (_port.IsOpen)
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
            }

            _port.Dispose();
            _log.log("[" + _portname + "] closing serial");
            _port.Close();
            // Clearing the field makes a later `close` return at the null check.
            _port = null;
            _log.log("[" + _portname + "] closed serial");
        }




    }
}
