using WeldaRex.ble112;
using WeldaRex.ble267;
using WeldaRex.hid;
using WeldaRex.util.bth;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace WeldaRex
{
    /// <summary>
    /// The device object's core: opening a transport (serial port, SPP, Bluetooth socket, HID, or
    /// a BLE dongle connection), handing HID and BLE input to the receive path
    /// (DeviceObj.Receive.cs), and the OTA, DSP, HA and tracer command builders the other pieces
    /// call.
    /// </summary>
    public partial class DeviceObj : enum_struct.ICommonRW
    {
        /// <summary>
        /// Command types and command ids of the frames the pieces build.
        /// </summary>
        public class Command
        {
            public const byte FG_DEBUG_CMD = CommandType.CT_03_DEBUG;
            public const byte FG_TEST_CMD = CommandType.CT_0A_FG_TEST;

            public const byte DEBUG_01_Tracer_clock_control = Debug_CMD_ID.DEBUG_01_DSP_clock_control;
            public const byte DEBUG_02_Tracer_switch = Debug_CMD_ID.DEBUG_02_Tracer_switch;
            public const byte DEBUG_03_Tracer_filter = Debug_CMD_ID.DEBUG_03_Tracer_filter;
            public const byte DEBUG_04_Tracer_filter_query = Debug_CMD_ID.DEBUG_04_Tracer_filter_query;
            public const byte DEBUG_05_Set_Tracer_LOG_Path = Debug_CMD_ID.DEBUG_05_Tracer_Log_Path;
            public const byte DEBUG_08_MIC_CALIBRATION = Debug_CMD_ID.DEBUG_08_Mic_Calibration;
            public const byte DEBUG_0A_Read_Reg = Debug_CMD_ID.DEBUG_0A_Read_Reg;
            public const byte DEBUG_0B_Write_Reg = Debug_CMD_ID.DEBUG_0B_Write_Reg;

            public const byte LQ_SET_MONITOR_EN = cmd_const.Link_Quality_Commands.LQ_MONITOR_ENABLE;
            public const byte LQ_SET_IS_AFH_MAP_EN = cmd_const.Link_Quality_Commands.LQ_SET_AFH_MAP;
            public const byte LQ_GET_AFH_MAP = cmd_const.Link_Quality_Commands.LQ_GET_AFH_MAP;
            public const byte LQ_GET_QUALTY = cmd_const.Link_Quality_Commands.LQ_GET_QUALTY;
            public const byte LQ_GET_LPC = cmd_const.Link_Quality_Commands.LQ_GET_LPC;
            public const byte LQ_GET_DEVM = cmd_const.Link_Quality_Commands.LQ_GET_DEVM;
            public const byte LQ_GET_REMOTE_GET_MODE = cmd_const.Link_Quality_Commands.REMOTE_GET_MODE;
            public const byte LQ_SET_REMOTE_SET_MODE = cmd_const.Link_Quality_Commands.REMOTE_SET_MODE;
            public const byte LQ_SET_REMOTE_CREATE_CONNET = cmd_const.Link_Quality_Commands.REMOTE_CREATE_CONNET;
            public const byte LQ_DFU_REMOTE_DISCONNECT = cmd_const.Link_Quality_Commands.LQ_DFU_REMOTE_DISCONNECT;
            public const byte LQ_SET_TX_DG_CREATE_CONNECT_EX = cmd_const.Link_Quality_Commands.TX_DG_CREATE_CONNECT_EX;
            public const byte LQ_GET_TX_DG_GET_CONNECT_STATUS_EX = cmd_const.Link_Quality_Commands.TX_DG_GET_CONNECT_STATUS_EX;
            public const byte LQ_TX_DG_DISCONNECT_EX = cmd_const.Link_Quality_Commands.TX_DG_DISCONNECT_EX;
            public const byte LQ_DFU_BT_INQUIRY_SCAN = cmd_const.Link_Quality_Commands.LQ_DFU_BT_INQUIRY_SCAN;
        }

        /// <summary>
        /// ANC test commands that answer with an event only while ANC is on.
        /// </summary>
        public class Command2
        {
            public const byte FFA_RUN = 0x40;
            public const byte FB_CMD_CUSTOM_ANC_TRAINING = 0x41;
            public const byte FFA_CMD_CUSTOM_ANC_TRAINING = 0x42;
        }

        /// <summary>
        /// Opcodes of the OTA command type (CT_06). Storage, more-frame, IOCTL and mode switch share
        /// the boot-mode values; the IOCTL codes 0xFACC/0xFACF are the flash CRC ones.
        /// </summary>
        public class OTA_Command
        {
            public const byte STORAGE_WRITE = 0x22;
            public const byte STORAGE_READ = 0x23;
            public const byte MORE_FRAME = 0x24;
            public const byte IOCTL = 0x25;
            public const byte MODE = 0x30;
            public const byte GET_BATTERY = 0x31;
            public const byte GET_RSSI = 0x32;
            public const byte GRS_STATUS = 0x33;
            public const byte GET_IMAGE_VERSION = 0x34;
            public const byte ERASE_LOAD_REGION = 0x35;
            public const byte SET_LOAD_INFO = 0x36;
            public const byte LOAD_MORE = 0x37;
            public const byte CALC_LOAD_REGION_CRC = 0x38;
            public const byte UPDATE = 0x39;
            public const byte HANDOVER = 0x3A;
            public const byte GET_FILESYSTEM_TABLE = 0x3B;
            public const byte GET_FILESYSTEM_INDEX = 0x3C;
            public const byte CALC_LOAD_REGION_CRC32 = 0x3D;
            public const byte READ_CUST_INFO = 0x40;
            public const byte READ_MP_DATA = 0x43;
            public const byte WRITE_MP_DATA = 0x44;
            public const byte ECHO = 0xFE;

            public const uint IOCTL_FLASH = 0x00FA;
            public const uint IOCTL_FLASH_ERASE_4K = 1;
            public const uint IOCTL_FLASH_CRC16 = 0xFACC;
            public const uint IOCTL_FLASH_CRC32 = 0xFACF;
            public const uint IOCTL_READ_MAX_LEN = 0xFAD0;

            public const byte STORAGE_memory = boot_mode.DevObjBootCmd.CMD_STORAGE_memory;
            public const byte STORAGE_flash = boot_mode.DevObjBootCmd.CMD_STORAGE_flash;
        }

        /// <summary>
        /// Durations of the RTS/DTR pulses of the tool-defined MMI commands, in ms.
        /// </summary>
        public static int RTS_ENABLE_TIME = 100;
        public static int DTR_ENABLE_TIME = 100;

        public ResBinParser rbParser = new ResBinParser();

        /// <summary>
        /// Values read from the device and kept until clearCacheData (chip id and file system
        /// table are cached in their own fields).
        /// </summary>
        public Dictionary<string, object> CacheData = new Dictionary<string, object>();

        public event HAMessageHandler onHAMessageNotify;
        public event AllDataEventHandler AllDataEvent;
        public event ReadWriteFlashLengthEventHandler OnReadWriteFlashLength;

        /// <summary>
        /// Largest frame the device takes and gives, from send_OTA_CMD_IOCTL_READ_MAX_LEN (0: not asked).
        /// </summary>
        private int _TxMaxLength = 0;
        internal int _RxMaxLength = 0;

        /// <summary>
        /// How many load frames loadMore_imp keeps in flight before waiting for acknowledgements.
        /// 0 sends one frame a time.
        /// </summary>
        private int _pre_sent_count = 0;

        public GRS_STATUS _grs_status = GRS_STATUS.Unknow;
        public GRS_STATUS2 _grs_status2 = GRS_STATUS2.Unknow;

        public double _anc_base_magnitude_ff = double.NaN;
        public double _anc_base_magnitude_fb = double.NaN;
        public bool _is_anc_path_ff = true;

        private List<ResMessage> _listLastState = new List<ResMessage>();

        /// <summary>
        /// Declared with the scrambled copy's other fields (Filters/Interpreter.cs), used by the
        /// receive handler and dispatch (DeviceObj.Receive.cs): events no caller names, the time of
        /// the last bytes received, and flags that only that copy sets.
        /// </summary>
        public event MMIStateEventHandler onMMIStateNotify;
        public event CF1MessageHandler onCF1MessageNotify;
        public event TouchLiveReportHandler onTouchLiveReport;
        public event HIDScanResultHandler onHIDScanResult;
        public DateTime lastReceiveTime;
        private bool algo = false;
        private bool _isTracerNvdswStarted = false;
        private bool _Mapper = false;
        private bool _isCaptureMode;
        private List<string> _captureLines;

        /// <summary>
        /// What retryRegisterMMI and close hand to their threads: the attempt whose follow-up
        /// runs, and whether closing releases the logger.
        /// </summary>
        private class RegisterMMIStep
        {
            public DeviceObj device;
            public int attempt;

            public void run()
            {
                device.afterRegisterMMI(attempt);
            }
        }

        private class PortClose
        {
            public DeviceObj device;
            public bool releaseLog;

            public void run()
            {
                device.closePort(releaseLog);
            }
        }

        //HC-05
        private hc05.HC05Reply _HC05Reply = new hc05.HC05Reply();
        private StringBuilder _sbINQReply = new StringBuilder();
        private List<hc05.HC05ScanResult> _listScanBuffer = new List<hc05.HC05ScanResult>();
        private int[] _hc05_baudrates = new int[] { 9600, 28800, 19200, 38400, 57600, 115200 };
        private bool is_change_baudrate = false;
        private string _HC05ADDR = "";
        private string _bd_addr_display = "";
        private int _HC05retryCount = 3;
        private int _INQM_param_time = 30;
        public int HC05_offon_sleep1 = 300;
        public int HC05_offon_sleep2 = 500;

        public DeviceObj()
        {
            _log = LogBinMsg.getLog();
            rbParser.setLog(_log);
        }

        public WeldaRex.audio_tuning.ConnectionType ConnectType
        {
            get { return _ct; }
            set { _ct = value; }
        }

        public HID HIDObj
        {
            get { return _hid; }
        }

        //open / close

        /// <summary>
        /// Opens the serial port (UART). isAutoRegMMI registers MMI before the first MMI command
        /// (and then writes the tracer nvdsw when isAutoWriteTracerNvdsw).
        /// </summary>
        public bool open(string portname, int baudrate, bool isAutoRegMMI = false, bool isAutoWriteTracerNvdsw = true, bool isLogTxRx = false, int readBufferSize = 4096 * 100)
        {
            try
            {
                close(false);
                _portname = portname;
                _baudrate = baudrate;
                _isAutoRegMMI = isAutoRegMMI;
                _isAutoWriteTracerNvdsw = isAutoWriteTracerNvdsw;
                _islogTxRx = isLogTxRx;
                _is_reg_MMI = false;
                _isHC05_AT_mode = false;
                _isAbort = false;
                clearCacheData();
                openDevice();
                if (readBufferSize > _port.ReadBufferSize) _port.ReadBufferSize = readBufferSize;
                log("open [" + portname + "] OK, baudrate=" + baudrate);
                return true;
            }
            catch (Exception e)
            {
                error(e);
                if (_port != null) _port.Close();
                _port = null;
                throw;
            }
        }

        /// <summary>
        /// Opens the virtual serial port of a paired SPP device; with is_wait_connect the port must
        /// answer an echo first.
        /// </summary>
        public bool openSPP(string portname, int baudrate, bool is_wait_connect)
        {
            open(portname, baudrate, false, false);
            if (is_wait_connect)
            {
                if (!send_OTA_CMD_ECHOimp(new byte[] { 0x55 }))
                {
                    close(false);
                    throw new Exception("SPP connect fail : " + portname);
                }
            }
            return true;
        }

        /// <summary>
        /// Connects to the serial port profile of the device with this Bluetooth address through a
        /// Bluetooth socket.
        /// </summary>
        public bool openSPP2(string bd_addr)
        {
            close(false);
            _portname = bd_addr;
            clearCacheData();
            _bc = new BluetoothClient();
            _bc.Connect(bd_addr, BluetoothClient.SerialPort);
            _network_stream = _bc.GetStream();
            _bleMode = BLEMode.NETWORK_STREAM;
            _isNetworkStreamRunning = true;
            _threadNetworkStream = new Thread(() =>
            {
                byte[] buf = new byte[4096];
                try
                {
                    while (_isNetworkStreamRunning)
                    {
                        int n = _network_stream.Read(buf, 0, buf.Length);
                        if (n <= 0) break;
                        byte[] data = new byte[n];
                        Array.Copy(buf, data, n);
                        parseData(data);
                    }
                }
                catch (Exception e)
                {
                    if (_isNetworkStreamRunning) error(e);
                }
            });
            _threadNetworkStream.IsBackground = true;
            _threadNetworkStream.Start();
            log("openSPP2 [" + bd_addr + "] OK");
            return true;
        }

        public bool isOpen()
        {
            if (_bleMode == BLEMode.HID) return _hid != null && _hid.IsConnected;
            if (_bleMode == BLEMode.NETWORK_STREAM) return _network_stream != null;
            if (_bleMode == BLEMode.BLE112 || _bleMode == BLEMode.BLE267) return true;
            return _port != null && _port.IsOpen;
        }

        public void clearCacheData()
        {
            _chip_id = 0;
            _fst = null;
            _grs_status = GRS_STATUS.Unknow;
            _grs_status2 = GRS_STATUS2.Unknow;
            CacheData.Clear();
            rbParser.clearBuf();
        }

        public void enableHIDMode(HID hid)
        {
            disableBLEMode();
            _hid = hid;
            _hid.addDataHandler(onHIDData);
            _bleMode = BLEMode.HID;
        }

        public void enableBLEMode(BLE112DevObj ble112)
        {
            disableBLEMode();
            _ble112 = ble112;
            _ble112.tagObserver += onBLE112Data;
            _bleMode = BLEMode.BLE112;
        }

        public void enableBLEMode(BLE267Obj ble267)
        {
            disableBLEMode();
            _ble267 = ble267;
            _ble267.HciBleParser.onDataNotification += onBLE267Data;
            _bleMode = BLEMode.BLE267;
        }

        public void disableBLEMode()
        {
            if (_hid != null) _hid.removeDataHandler(onHIDData);
            if (_ble112 != null) _ble112.tagObserver -= onBLE112Data;
            if (_ble267 != null) _ble267.HciBleParser.onDataNotification -= onBLE267Data;
            if (_bleMode != BLEMode.NETWORK_STREAM) _bleMode = BLEMode.NONE;
        }

        private byte _ble112connection;

        public void setBLE112Connection(byte connection)
        {
            _ble112connection = connection;
        }

        public byte getBLE112Connection()
        {
            return _ble112connection;
        }

        public void setBLE267Connection(byte[] connection)
        {
            _ble267connection = connection;
        }

        public byte[] getBLE267Connection()
        {
            return _ble267connection;
        }

        //receive

        private bool onHIDData(byte[] data)
        {
            parseData(data);
            return false;
        }

        private void onBLE112Data(byte connection, byte[] data)
        {
            if (connection == _ble112connection) parseData(data);
        }

        private void onBLE267Data(byte[] connection, byte[] data)
        {
            if (_ble267connection == null || Utils.isSame(connection, _ble267connection)) parseData(data);
        }

        //write

        /// <summary>
        /// The sequence number the next frame written with byte 3 still 0 gets (1..127, then 0).
        /// </summary>
        public byte nextTransmission()
        {
            return (byte)((_transmission + 1) % 128);
        }

        //chip

        public uint getChipID()
        {
            if (_chip_id == 0)
            {
                readChipID();
            }
            return _chip_id;
        }

        //OTA commands

        /// <summary>
        /// Sends OTA opcode with its arguments and waits for the reply carrying the frame's sequence
        /// number. The reply comes back whatever its status; callers test IS_OK and RES_OK.
        /// </summary>
        private object _otaLock = new object();

        private ResReadInfo send_OTA_frame(byte opcode, byte[] args, string name, int timeout = 3000)
        {
            List<byte> l = new List<byte>();
            l.AddRange(new byte[] { 0x50, 0x41, CommandType.CT_06_OTA, 0x00 });
            l.AddRange(BitConverter.GetBytes((UInt16)(1 + (args == null ? 0 : args.Length))));
            l.Add(opcode);
            if (args != null) l.AddRange(args);
            byte[] buf = l.ToArray();
            lock (_otaLock)
            {
                byte trx = nextTransmission();
                ResReadInfo rri = rbParser.addRRI_OTA_transmission(trx);
                if (!write(buf, "[" + name + "]"))
                {
                    return rri;
                }
                rri.isOTACmdOK(timeout);
                return rri;
            }
        }

        private static byte[] concat(params byte[][] parts)
        {
            List<byte> l = new List<byte>();
            foreach (byte[] p in parts) l.AddRange(p);
            return l.ToArray();
        }

        private ResReadInfo send_OTA_IOCTL(uint code, uint p1, uint p2, string name, int timeout = 3000)
        {
            return send_OTA_frame(OTA_Command.IOCTL, concat(BitConverter.GetBytes(code), BitConverter.GetBytes(p1), BitConverter.GetBytes(p2)), name, timeout);
        }

        /// <summary>
        /// Asks the device for its frame lengths, offering max_len; the reply holds the largest
        /// frame it takes (UInt16 at 13) and the largest it sends (UInt16 at 15).
        /// </summary>
        public ResReadInfo send_OTA_CMD_IOCTL_READ_MAX_LEN(uint max_len, int timeout = 3000)
        {
            ResReadInfo rri = send_OTA_IOCTL(OTA_Command.IOCTL_READ_MAX_LEN, max_len, 0, "OTA_CMD_IOCTL_READ_MAX_LEN", timeout);
            if (rri.RES_OK && rri.result.Length >= 17)
            {
                _TxMaxLength = BitConverter.ToUInt16(rri.result, 13);
                _RxMaxLength = BitConverter.ToUInt16(rri.result, 15);
                log("TxMaxLength=" + _TxMaxLength + ",RxMaxLength=" + _RxMaxLength);
            }
            return rri;
        }

        public bool send_OTA_MODE(bool is_enable)
        {
            return send_OTA_frame(OTA_Command.MODE, new byte[] { (byte)(is_enable ? 1 : 0) }, "OTA_MODE=" + is_enable).RES_OK;
        }

        /// <summary>
        /// Register storage: is_write selects the storage write (data follows in a more-frame) or
        /// the storage read (data comes back in more-frames); is_book_cmd addresses flash instead of
        /// memory.
        /// </summary>
        public bool send_OTA_CMD_STORAGE(uint addr, uint len, bool is_write, bool is_book_cmd)
        {
            byte type = is_book_cmd ? OTA_Command.STORAGE_flash : OTA_Command.STORAGE_memory;
            byte op = is_write ? OTA_Command.STORAGE_WRITE : OTA_Command.STORAGE_READ;
            return send_OTA_frame(op, concat(new byte[] { type }, BitConverter.GetBytes(addr), BitConverter.GetBytes(len)), is_write ? "OTA_CMD_STORAGE_WRITE" : "OTA_CMD_STORAGE_READ").RES_OK;
        }

        public bool send_OTA_CMD_STORAGE_READ(uint addr, uint len)
        {
            return send_OTA_frame(OTA_Command.STORAGE_READ, concat(new byte[] { OTA_Command.STORAGE_flash }, BitConverter.GetBytes(addr), BitConverter.GetBytes(len)), "OTA_CMD_STORAGE_READ").RES_OK;
        }

        private bool send_OTA_CMD_STORAGE_WRITE(uint addr, uint len)
        {
            return send_OTA_frame(OTA_Command.STORAGE_WRITE, concat(new byte[] { OTA_Command.STORAGE_flash }, BitConverter.GetBytes(addr), BitConverter.GetBytes(len)), "OTA_CMD_STORAGE_WRITE").RES_OK;
        }

        public bool send_OTA_CMD_MORE_FRAME(byte[] data)
        {
            return send_OTA_frame(OTA_Command.MORE_FRAME, data, "OTA_CMD_MORE_FRAME", 3000).RES_OK;
        }

        /// <summary>
        /// Fetches the next frame of a storage read: its data, or nothing when no reply came.
        /// </summary>
        public byte[] send_OTA_CMD_MORE_FRAME()
        {
            ResReadInfo rri = send_OTA_frame(OTA_Command.MORE_FRAME, null, "OTA_CMD_MORE_FRAME", 3000);
            if (!rri.RES_OK || rri.result.Length <= 13) return new byte[0];
            byte[] d = new byte[rri.result.Length - 13];
            Array.Copy(rri.result, 13, d, 0, d.Length);
            return d;
        }

        public ResReadInfo send_OTA_CMD_GET_IMAGE_VERSION(OPCODE type, byte[] sign)
        {
            return send_OTA_frame(OTA_Command.GET_IMAGE_VERSION, concat(new byte[] { (byte)type }, sign), "OTA_CMD_GET_IMAGE_VERSION_" + type);
        }

        public FileSystemTable.FileElement send_OTA_CMD_GET_FILESYSTEM_INDEX(byte index)
        {
            ResReadInfo rri = send_OTA_frame(OTA_Command.GET_FILESYSTEM_INDEX, new byte[] { index }, "OTA_CMD_GET_FILESYSTEM_INDEX");
            if (!rri.RES_OK || rri.result.Length < 21) throw new Exception("OTA_CMD_GET_FILESYSTEM_INDEX fail");
            FileSystemTable.FileElement fe = new FileSystemTable.FileElement();
            fe.seq = index;
            fe.offset = BitConverter.ToUInt32(rri.result, 13);
            fe.size = BitConverter.ToUInt32(rri.result, 17);
            return fe;
        }

        public bool send_OTA_CMD_ERASE_LOAD_REGION(int timeout = 3000)
        {
            return send_OTA_frame(OTA_Command.ERASE_LOAD_REGION, null, "OTA_CMD_ERASE_LOAD_REGION", timeout).RES_OK;
        }

        /// <summary>
        /// Announces the load: type 0 an image, 1 a file system table, then the byte count.
        /// </summary>
        public bool send_OTA_CMD_SET_LOAD_INFO(byte type, uint length)
        {
            return send_OTA_frame(OTA_Command.SET_LOAD_INFO, concat(new byte[] { type }, BitConverter.GetBytes(length)), "OTA_CMD_SET_LOAD_INFO").RES_OK;
        }

        public ushort send_OTA_CMD_CALC_LOAD_REGION_CRC(uint length)
        {
            ResReadInfo rri = send_OTA_frame(OTA_Command.CALC_LOAD_REGION_CRC, BitConverter.GetBytes(length), "OTA_CMD_CALC_LOAD_REGION_CRC", 10000);
            if (!rri.RES_OK || rri.result.Length < 15) throw new Exception("OTA_CMD_CALC_LOAD_REGION_CRC fail");
            return BitConverter.ToUInt16(rri.result, 13);
        }

        public uint send_OTA_CMD_CALC_LOAD_REGION_CRC32(uint length)
        {
            ResReadInfo rri = send_OTA_frame(OTA_Command.CALC_LOAD_REGION_CRC32, BitConverter.GetBytes(length), "OTA_CMD_CALC_LOAD_REGION_CRC32", 10000);
            if (!rri.RES_OK || rri.result.Length < 17) throw new Exception("OTA_CMD_CALC_LOAD_REGION_CRC32 fail");
            return BitConverter.ToUInt32(rri.result, 13);
        }

        /// <summary>
        /// Makes the loaded region the image of its kind (or the file system table).
        /// </summary>
        public bool send_OTA_CMD_UPDATE(byte bank_no, int timeout = 30000)
        {
            return send_OTA_frame(OTA_Command.UPDATE, new byte[] { bank_no }, "OTA_CMD_UPDATE", timeout).RES_OK;
        }

        /// <summary>
        /// Hands the link role over to the other earbud.
        /// </summary>
        public bool send_OTA_CMD_HANDOVER(int timeout = 5000)
        {
            return send_OTA_frame(OTA_Command.HANDOVER, null, "OTA_CMD_HANDOVER", timeout).RES_OK;
        }

        public void send_OTA_CMD_WRITE_MP_DATA(byte mp_id, byte[] data)
        {
            if (!send_OTA_frame(OTA_Command.WRITE_MP_DATA, concat(new byte[] { mp_id }, data), "CMD_WRITE_MP_DATA_BY_ID").RES_OK)
            {
                throw new Exception("OTA_CMD_WRITE_MP_DATA fail");
            }
        }

        private FileSystemTable getFileSystemTable()
        {
            if (_fst == null)
            {
                _fst = send_OTA_CMD_GET_FILESYSTEM_TABLE();
            }
            return _fst;
        }

        /// <summary>
        /// Writes data to flash at addr in more-frames of at most 240 bytes.
        /// </summary>
        private void writeFlash_imp(uint addr, List<byte> data)
        {
            if (!send_OTA_CMD_STORAGE_WRITE(addr, (uint)data.Count))
            {
                throw new Exception("OTA_CMD_STORAGE_WRITE fail");
            }
            int block = 240;
            for (int i = 0; i < data.Count; i += block)
            {
                if (!send_OTA_CMD_MORE_FRAME(data.GetRange(i, Math.Min(block, data.Count - i)).ToArray()))
                {
                    throw new Exception("OTA_CMD_MORE_FRAME fail");
                }
                _loadMoreCount += Math.Min(block, data.Count - i);
            }
        }

        /// <summary>
        /// Erases the 4 KB sectors from addr on, len bytes.
        /// </summary>
        private void OTA_ERASE(uint addr, uint len, int timeout)
        {
            for (uint a = addr; a < addr + len; a += 0x1000)
            {
                ResReadInfo rri = send_OTA_IOCTL(OTA_Command.IOCTL_FLASH, OTA_Command.IOCTL_FLASH_ERASE_4K, a, "OTA_CMD_IOCTL_Flash_Erase_4K", timeout);
                if (!rri.RES_OK) throw new Exception("OTA_CMD_IOCTL_Flash_Erase_4K fail : 0x" + a.ToString("X"));
            }
        }

        /// <summary>
        /// Loads the image in frames of block_size bytes (the last one padded with 0xFF), waiting
        /// for each frame's acknowledgement.
        /// </summary>
        private void loadMore_imp_old(List<byte> listBuffAll, int block_size)
        {
            for (int i = 0; i < listBuffAll.Count; i += block_size)
            {
                List<byte> block = listBuffAll.GetRange(i, Math.Min(block_size, listBuffAll.Count - i));
                while (block.Count < block_size) block.Add(0xFF);
                if (!send_OTA_frame(OTA_Command.LOAD_MORE, block.ToArray(), "OTA_CMD_LOAD_MORE", 3000).RES_OK)
                {
                    throw new Exception("OTA_CMD_LOAD_MORE fail");
                }
                _loadMoreCount += block_size;
                if (OnReadWriteFlashLength != null) OnReadWriteFlashLength(_loadMoreCount);
            }
        }

        /// <summary>
        /// Loads the image keeping up to _pre_sent_count frames unacknowledged; the parser strikes
        /// a frame off when its reply comes in.
        /// </summary>
        private void loadMore_imp(List<byte> listBuffAll, int block_size)
        {
            rbParser.IsCountResponseOTA = true;
            try
            {
                int sent = 0;
                for (int i = 0; i < listBuffAll.Count; i += block_size)
                {
                    List<byte> block = listBuffAll.GetRange(i, Math.Min(block_size, listBuffAll.Count - i));
                    while (block.Count < block_size) block.Add(0xFF);
                    List<byte> frame = new List<byte> { 0x50, 0x41, CommandType.CT_06_OTA, 0x00 };
                    frame.AddRange(BitConverter.GetBytes((UInt16)(block.Count + 1)));
                    frame.Add(OTA_Command.LOAD_MORE);
                    frame.AddRange(block);
                    write(frame.ToArray(), "[OTA_CMD_LOAD_MORE]", HAS_LOG_MORE_FRAME);
                    sent++;
                    _loadMoreCount += block_size;
                    DateTime start = DateTime.Now;
                    while (rbParser._listFrameTrx.Count > _pre_sent_count)
                    {
                        if (DateTime.Now.Subtract(start).TotalMilliseconds > 3000)
                        {
                            throw new Exception("more_frame_ack_not_enough " + rbParser.CountResponesOTA + "/" + sent);
                        }
                        Thread.Sleep(1);
                    }
                }
                DateTime end = DateTime.Now;
                while (rbParser.CountResponesOTA < sent)
                {
                    if (DateTime.Now.Subtract(end).TotalMilliseconds > 3000)
                    {
                        throw new Exception("more_frame_ack_not_enough " + rbParser.CountResponesOTA + "/" + sent);
                    }
                    Thread.Sleep(1);
                }
            }
            finally
            {
                rbParser.IsCountResponseOTA = false;
            }
        }

        //DSP (CT_04_CF1)

        public bool send_DSP_Command(string cmd_name, byte dsp_cmd, params uint[] dsp_params)
        {
            return send_DSP_Command(null, cmd_name, dsp_cmd, dsp_params);
        }

        /// <summary>
        /// Sends DSP command dsp_cmd with its 32-bit parameters; the reply's 32-bit status must be 0.
        /// ctr, when given, gets the frames sent and received.
        /// </summary>
        public bool send_DSP_Command(CmdTXRX ctr, string cmd_name, byte dsp_cmd, params uint[] dsp_params)
        {
            List<byte> l = new List<byte> { 0x50, 0x41, CommandType.CT_04_CF1, 0x00, 0x00, dsp_cmd };
            if (dsp_params != null)
            {
                foreach (uint p in dsp_params) l.AddRange(BitConverter.GetBytes(p));
            }
            byte[] tx = l.ToArray();
            tx[4] = (byte)(tx.Length - 5);
            ResReadInfo rri = rbParser.addRRI_DSP();
            write(tx, "[" + cmd_name + "]", true);
            bool ok = rri.isDSPCmdOK();
            if (ctr != null)
            {
                ctr.CMD_NAME = cmd_name;
                ctr.TX = tx;
                ctr.RX = rri.result;
                ctr.rri = rri;
            }
            return ok;
        }

        public bool send_DSP_CMD_CONFIG_WRITE_TBL(byte table_id)
        {
            return send_DSP_Command("CMD_CONFIG_WRITE_TBL", DSP_Commands.CMD_CONFIG_WRITE_TBL, table_id);
        }

        /// <summary>
        /// Writes table entries (each a little-endian 32-bit word or shorter) to the table chosen
        /// by send_DSP_CMD_CONFIG_WRITE_TBL.
        /// </summary>
        public bool send_DSP_CMD_WRITE_TBL(List<byte[]> list)
        {
            List<uint> values = new List<uint>();
            foreach (byte[] b in list)
            {
                byte[] w = new byte[4];
                Array.Copy(b, w, Math.Min(4, b.Length));
                values.Add(BitConverter.ToUInt32(w, 0));
            }
            return send_DSP_CMD_WRITE_TBL(values);
        }

        public bool send_DSP_CMD_WRITE_TBL(List<uint> list)
        {
            const int per_frame = 60;
            for (int i = 0; i < list.Count; i += per_frame)
            {
                if (!send_DSP_Command("CMD_WRITE_TBL", DSP_Commands.CMD_WRITE_TBL, list.GetRange(i, Math.Min(per_frame, list.Count - i)).ToArray()))
                {
                    return false;
                }
            }
            return true;
        }

        public bool send_DSP_CMD_UPDATE_IIR_EQ()
        {
            return send_DSP_Command("CMD_UPDATE_IIR_EQ", DSP_Commands.CMD_UPDATE_IIR_EQ);
        }

        public bool send_DSP_CMD_SPEECH_TEST(uint[] dsp_params)
        {
            return send_DSP_Command("CMD_SPEECH_TEST", DSP_Commands.CMD_SPEECH_TEST, dsp_params);
        }

        /// <summary>
        /// Reads the DSP's 32-bit values at address: the words after the 4-byte status.
        /// </summary>
        public List<uint> send_DSP_Data_Query(uint address)
        {
            List<byte> l = new List<byte> { 0x50, 0x41, CommandType.CT_04_CF1, 0x00, 0x00, DSP_Commands.CMD_QUERY };
            l.AddRange(BitConverter.GetBytes(address));
            byte[] tx = l.ToArray();
            tx[4] = (byte)(tx.Length - 5);
            ResReadInfo rri = rbParser.addRRI_DSP();
            write(tx, "[CMD_QUERY]", true);
            if (!rri.isDSPQueryOK()) throw new Exception("No Response (CMD_QUERY)");
            List<uint> values = new List<uint>();
            for (int i = 16; i + 4 <= rri.result.Length; i += 4)
            {
                values.Add(BitConverter.ToUInt32(rri.result, i));
            }
            return values;
        }

        public void HT_ON_OFF(bool isON)
        {
            send_ANC_TEST_Command("HT_ON", ANC_TEST_Commands.HT_ON, isON ? 1 : 0);
        }

        //HA DSP commands: the sub id's high byte is the DSP command, the rest its first parameter

        public bool send_HA_Command(string cmd_name, uint sub_ID, params uint[] dsp_params)
        {
            List<uint> p = new List<uint> { sub_ID };
            if (dsp_params != null) p.AddRange(dsp_params);
            return send_DSP_Command(cmd_name, 0x69, p.ToArray());
        }

        /// <summary>
        /// Writes a table of 24-bit words: frames of the sub id, the index of the first word and up
        /// to 56 words.
        /// </summary>
        public bool send_HA_Table(string cmd_name, uint sub_ID, params uint[] dsp_params)
        {
            const int per_frame = 56;
            byte dsp_cmd = (byte)(sub_ID >> 16);
            uint sub = sub_ID & 0xFFFF;
            for (int i = 0; i == 0 || i < dsp_params.Length; i += per_frame)
            {
                List<uint> p = new List<uint> { sub, (uint)i };
                for (int j = i; j < dsp_params.Length && j < i + per_frame; j++) p.Add(dsp_params[j]);
                if (!send_DSP_Command(cmd_name, dsp_cmd, p.ToArray())) return false;
            }
            return true;
        }

        //tracer (CT_02_CLI)

        public bool write_tracer(string cmd, int timeout = 3000)
        {
            List<byte> l = new List<byte> { 0x50, 0x41, CommandType.CT_02_CLI, 0x00, 0x00 };
            l.AddRange(Encoding.ASCII.GetBytes(cmd));
            byte[] tx = l.ToArray();
            tx[4] = (byte)(tx.Length - 5);
            return write(tx, "[TRACER]" + cmd, true);
        }

        /// <summary>
        /// Sends a tracer command and returns the text the device answers within timeout ms.
        /// </summary>
        public string write_tracer_res(string cmd, int timeout = 1000)
        {
            rbParser.IsTracerCmd = true;
            try
            {
                write_tracer(cmd);
                DateTime start = DateTime.Now;
                string last = "";
                while (DateTime.Now.Subtract(start).TotalMilliseconds < timeout)
                {
                    Thread.Sleep(50);
                    string now = rbParser.TracerResponse;
                    if (now.Length > 0 && now.Equals(last)) break;
                    last = now;
                }
                return rbParser.TracerResponse;
            }
            finally
            {
                rbParser.IsTracerCmd = false;
            }
        }
    }
}
