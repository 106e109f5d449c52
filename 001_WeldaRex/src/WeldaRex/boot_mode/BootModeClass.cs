/*
 * Wraps one serial port that is shared by two protocol objects, a boot-mode command object and an
 * HCI object, and tracks which of them currently owns the link. Callers construct DutObj and call
 * open to configure and open the port. From then on, the DataReceived handler routes every
 * received chunk to the parser of the active mode. BootDev and HciDev refuse access in the wrong
 * mode, while CommonRW returns whichever object is active, so shared register writes such as
 * flashLED work in either mode. change2HCI moves the device from boot mode to HCI mode, and close
 * detaches the handler and resets the state. BootMode_Commands is a table of command bytes with a
 * reflection lookup of their names.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using WeldaRex.ble267;
using WeldaRex.enum_struct;

namespace WeldaRex.boot_mode
{
    public class DutObj
    {
        /// <summary>
        /// Single port instance created in the constructor and handed to both protocol objects, so
        /// both write to and are fed from the same link. It is reused across open and close cycles.
        /// </summary>
        SerialPort _port = null;
        protected LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Name used by the no-argument open. The string constructor sets it, and every successful
        /// open overwrites it with the name the port reports.
        /// </summary>
        string _portname = null;
        int _baudrate;

        DevObjBootCmd _devBoot;
        BLE267Obj _devHCI;
        /// <summary>
        /// Selects the active protocol. The receive handler reads it to pick a parser, and BootDev,
        /// HciDev and CommonRW read it too. It is false after open and close, and true after
        /// change2HCI.
        /// </summary>
        public bool _isHCI_Mode;
        private bool _isRun = true;
        public int PortSeq = -1;
        public bool IsRun
        {
            get { return _isRun; }
            set { _isRun = value; }
        }

        public string PortName
        {
            get {
                // Returns an empty string rather than null when no port object exists.
                if (_port == null)
                {
                    return "";
                }
                return _port.PortName; }
        }

        public bool isOpen()
        {
            return ((_port != null) && (_port.IsOpen));
        }
        public DevObjBootCmd.DeviceInfo DevInfo
        {
            get { return _devBoot.DevInfo; }
        }

        /// <summary>
        /// boot
        /// </summary>
        public DevObjBootCmd BootDev
        {
            get
            {
                // Refuses the boot object while in HCI mode, because incoming bytes are then
                // routed to the HCI parser, not the boot parser.
                if (_isHCI_Mode)
                {
                    throw new Exception("HCI Mode, can not execute boot mode command");
                }
                return _devBoot;
            }
        }

        public BLE267Obj HciDev
        {
            get
            {
                // Mirror of BootDev: refuses the HCI object while received bytes still go to the
                // boot parser.
                if (!_isHCI_Mode)
                {
                    throw new Exception("Boot Mode, can not execute HCI mode command");
                }
                return _devHCI;
            }
        }
        public ICommonRW CommonRW
        {
            get {
                if (_isHCI_Mode)
                {
                    return _devHCI;
                }
                else
                {
                    return _devBoot;
                }
            }
        }
        /// <summary>
        /// Both constructors create the port and both protocol objects around it, then give the HCI
        /// object the boot object's DevInfo, and the link starts in boot mode. This one leaves the
        /// port name unset, so the caller has to use the open overload that takes a name.
        /// </summary>
        public DutObj()
        {
            _port = new SerialPort();
            _devHCI = new BLE267Obj(_port);
            _devBoot = new DevObjBootCmd(_port);
            _devHCI.DevInfo = _devBoot.DevInfo;
            _isHCI_Mode = false;
        }
        public DutObj(string portName)
        {
            // Only stores the name for the no-argument open; nothing is opened yet.
            _portname = portName;
            _port = new SerialPort();
            _devHCI = new BLE267Obj(_port);
            _devBoot = new DevObjBootCmd(_port);
            _devHCI.DevInfo = _devBoot.DevInfo;
            _isHCI_Mode = false;
        }

        public void open()
        {
            // Always uses 115200 baud, whatever rate was used before.
            open(_portname, 115200);
        }
        
        public void open(string portname,int baudrate=115200)
        {
            // Configures and opens the port, then resets both protocol objects so no state from an
            // earlier session carries into the new one. The link always starts in boot mode here.
            // On any failure the port is closed, and the error is logged and rethrown.
            try
            {
                _portname = portname;
                _baudrate = baudrate;
                _port.PortName = _portname;
                _port.BaudRate = baudrate;
                _port.Parity = System.IO.Ports.Parity.None;
                _port.StopBits = System.IO.Ports.StopBits.One;

                //必須要放大buffer，要不然連接後，無法回復任何指令，
                //主要該原因是開機一開始就有一組訊息，但我們下指令時會判斷上一個指令是否有取得回覆但此回覆還不存在buffer中，因此會導致找到錯誤的buffer位置
                _port.ReadBufferSize = 409600;
                // Buffer sizes are set before Open because SerialPort does not allow changing them
                // on an open port.
                _log.log("port.ReadBufferSize=" + _port.ReadBufferSize);
                _port.WriteBufferSize = 409600;
                _log.log("port.WriteBufferSize=" + _port.WriteBufferSize);
                _port.Open();
                _log.log("port.Open()");
                _port.WriteTimeout = 3000;
                _port.ReadTimeout = 3000;

                // Drops bytes the driver may already hold, so the parsers start from an empty
                // stream.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();


                //開啟後資訊歸零
                _devBoot.DevInfo.clear();
                _devHCI.DevInfo.clear();

                _devBoot.clearData();//把buffer清空
                _devHCI.HciBleParser.clearBuf();//把buffer清空
                _isHCI_Mode = false;
                //啟用每當有收到訊息，去判斷訊息是否合法
                _port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                util.SerialEvents.watch(_port);
                _port.ErrorReceived += new SerialErrorReceivedEventHandler(_port_ErrorReceived);

                // Reads the name and rate back from the port and copies the name into the boot
                // object's own field.
                _portname = _port.PortName;
                _baudrate = _port.BaudRate;
                _devBoot._portname = _portname;
                _log.log("open [" + portname + "] OK, baudrate=" + baudrate);
            }
            catch(Exception err)
            {
                // Closes the port so a half-configured open is not left behind before the error is
                // logged and rethrown.
                if (_port != null)
                {
                    _port.Close();
                }
                _log.writeError(err);
                throw err;
            }
        }

        private void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Only logs the error type; receiving continues.
            _log.log("_port_ErrorReceived=" + e.EventType);
        }
        public void flashLED(DeviceObj.LED_MODE mode)
        {
            // Each LED mode is a fixed sequence of register writes sent through CommonRW, so it
            // works in boot and HCI mode alike. The writes go out in the order shown, each with
            // the same last argument of 2000. A mode not listed here writes nothing.
            ICommonRW rw = CommonRW;
            if (DeviceObj.LED_MODE.always_on == mode)
            {
                rw.common_write_register(0x4001CF78, 0x00008000, 0XFFFFFFFF, 2000);
                rw.common_write_register(0x4001CF7C, 0x00000200, 0x00000200,2000);
                rw.common_write_register(0x4001CF48, 0x00000F00, 0x00000F00,2000);
                rw.common_write_register(0x4001CF7C, 0x00000400, 0x00000400,2000);
                rw.common_write_register(0x4001CF50, 0x00000F00, 0x00000F00,2000);
                return;
            }
            if (DeviceObj.LED_MODE.flash == mode)
            {
                rw.common_write_register(0x4001CF7C, 0x00000000, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF60, 0x00000004, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF64, 0x00000004, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF68, 0x00008004, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF6C, 0x00000100, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF7C, 0x00000011, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF78, 0x00008000, 0XFFFFFFFF,2000);

                return;
            }
            if (DeviceObj.LED_MODE.off == mode)
            {
                rw.common_write_register(0x4001CF78, 0x00000000, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF7C, 0x00000000, 0x00000200,2000);
                rw.common_write_register(0x4001CF48, 0x00000000, 0x00000F00,2000);
                rw.common_write_register(0x4001CF7C, 0x00000000, 0x00000400,2000);
                rw.common_write_register(0x4001CF50, 0x00000000, 0x00000F00,2000);
                return;
            }
            if (DeviceObj.LED_MODE.flash_fast==mode)
            {
                rw.common_write_register(0x4001CF7C, 0x00000000, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF60, 0x00000002, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF64, 0x00000002, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF68, 0x00008002, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF6C, 0x00000100, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF7C, 0x00000011, 0XFFFFFFFF,2000);
                rw.common_write_register(0x4001CF78, 0x00008000, 0XFFFFFFFF,2000);
                return;
            }
        }
        /// <summary>
        /// 需重新open
        /// </summary>
        public void change2HCI()
        {
            // Only valid from boot mode; a second call throws.
            if (_isHCI_Mode)
            {
                throw new Exception("already HCI mode");
            }
            // Sent while the flag is still false, so any replies are routed to the boot parser.
            _devBoot.CMD_MODE_SWITCH();
            _devBoot.ExitBootAgent();

            // The flag has to be set before the reset loop, because HciDev throws in boot mode.
            // From here on, incoming bytes go to the HCI parser.
            _isHCI_Mode = true;
            //設定寄送速度為115200
            _port.BaudRate = 115200;
            // Both parsers and the port buffers are cleared so that leftover boot-mode bytes are
            // not read as HCI data.
            _devBoot._parser.clearBuf();
            _devHCI.HciBleParser.clearBuf();

            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
            //CMD_RST會切到HCI的模式
            int try_cnt = 3;
            for (int retry = 1; retry <= try_cnt; retry++)
            {
                try
                {
                    Thread.Sleep(200);
                    _log.log("try_reset_" + retry);
                    HciDev.reset(1000);
                    break;
                }catch (Exception err)
                {
                    if (retry == try_cnt)
                    {
                        throw err;
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            
            
        }

        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the thread SerialPort uses for its events, not the caller's thread. It reads
            // whatever is buffered at that moment and passes the chunk to the parser of the
            // current mode, logging it as hex when that parser asks. A chunk can hold part of a
            // message or several messages, so any framing has to happen in the parsers.
            SerialPort sp = (SerialPort)sender;
            int bytesToRead = sp.BytesToRead;
            // Nothing to read, so it returns without touching the parsers.
            if (bytesToRead == 0)
                return;

            byte[] receiveData = new byte[bytesToRead];
            int rc = sp.Read(receiveData, 0, bytesToRead);

            if (rc <= 0)
                return;
            // A short read is logged, and only the bytes that were read are handed to the parser.
            if (rc != bytesToRead)
            {
                _log.writeText("[" + _portname + "][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR][ERROR]" + bytesToRead + " data, but read only " + rc);
                Array.Resize(ref receiveData, rc);
            }
            // Parser exceptions are logged and swallowed so they do not escape the event thread.
            try
            {
                if (_isHCI_Mode)
                {
                    if (_devHCI.HciBleParser._isLogTxRx)
                    {
                        _log.log("[" + _portname + "][RW]" + BitConverter.ToString(receiveData));
                    }
                    _devHCI.HciBleParser.processing(receiveData);
                }
                else
                {
                    if (_devBoot._parser._isLogTxRx)
                    {
                        _log.log("[" + _portname + "][RW]" + BitConverter.ToString(receiveData));
                    }
                    _devBoot._parser.processing(receiveData);
                }
            }
            catch(Exception err)
            {
                _log.writeError(err);
            }

        }
        public void close()
        {
            // Detaches the receive handler, closes the port, and returns to boot mode with cleared
            // device info. The port object itself is kept, so open can be called again.
            if (_port == null)
            {
                return;
            }
                // A new delegate for the same method compares equal, so this removes the handler
                // that open added.
                _port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
            
            _log.log("closing serial port=" + _portname);
            _port.Close();
            _log.log("closed serial port=" + _portname);
            _isHCI_Mode = false;
            _devBoot.DevInfo.clear();
            _devHCI.DevInfo.clear();
        }
    }


    /// <summary>
    /// Command byte values for boot mode, held as public constants so getCmdName can find them by
    /// reflection.
    /// </summary>
    public class BootMode_Commands
    {
        public const byte CMD_SYNC = 0x00;
        public const byte CMD_MEM_WRITE = 0x10;
        public const byte CMD_MEM_READ = 0x11;
        public const byte CMD_TEXT_LOG = 29;
        public const byte CMD_JUMP = 74;
        public const byte CMD_JUMP_FW = 80;
        public const byte CMD_REG_WRITE = 0x20;
        public const byte CMD_REG_READ = 0x21;
        public const byte CMD_STORAGE_WRITE = 0x22;
        public const byte CMD_STORAGE_READ = 0x23;
        public const byte CMD_MORE_FRAME = 0x24;
        public const byte CMD_IOCTL = 0x25;
        public const byte CMD_SPEED_UP = 0xF0;
        public const byte CMD_MORE_FRAME2 = 38;
        public const byte CMD_CRYPTO_TEST_SET = 0xE0;
        public const byte CMD_CHANGE_BAUDRATE = 0xFD;
        public const byte CMD_ECHO = 0xFE;
        public const byte CMD_REBOOT = 0x4F;
        public const byte CMD_QUERY = 0xfc;
        public const byte CMD_ERROR_ACK = 0xFF;



        /// <summary>
        /// Same value as CMD_CHANGE_BAUDRATE.
        /// </summary>
        public const byte CMD_CHANGE_BAUDRATE_NUMERIC = 0xFD;
        public const byte CMD_MODE_SWITCH = 0x30;
        //AGENT 以 00000001 為開頭
        public const byte CMD_AGENT_WRITE = 0x01;
        public const byte CMD_AGENT_READ = 0x02;
        public const byte CMD_FLASH_OTP_INFO = 0x90;
        public const byte CMD_FLASH_OTP_READ = 0x91;
        public const byte CMD_FLASH_OTP_WRITE = 0x92;
        public const byte CMD_FLASH_OTP_ERASE = 0x93;
        public const byte CMD_FLASH_OTP_LOCK = 0x94;
        public const byte CMD_FLASH_MANUAL_W = 0xA0;
        public const byte CMD_FLASH_MANUAL_R = 0xA1;


        public static string getCmdName(byte cmd)
        {
            // Scans the public fields by reflection and returns the name of the first one whose
            // value equals cmd, or "UNKNOW" if none does. Two constants share 0xFD, so the name
            // returned for it depends on the order GetMembers reports them.
            MemberInfo[] mm = (typeof(BootMode_Commands)).GetMembers();
            foreach(MemberInfo m in mm)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    byte v = (byte)(typeof(BootMode_Commands).GetField(m.Name).GetValue(null));
                    if (v == cmd)
                    {
                        return m.Name;
                    }
                }
            }
            return "UNKNOW";
        }
    }
}
