/*
 * Gives one device object three jobs: register and flash access over a command channel, a one-shot
 * efuse write sequence, and control of an HC05 serial Bluetooth module through AT commands.
 * Register helpers for the PMU, RF, BB and AUDIO blocks turn a word index into a byte address and
 * all go through common_read_register and common_write_register. The OTA1 flash path writes the
 * file system table at offset 0 and then each image at its table offset, keeping
 * _isMoreFrameRunning raised while it runs. On the HC05 side, openHC05 opens the port, finds a
 * baud rate that answers, initialises the module and checks its version. Replies reach
 * processingAT, which fills the shared _HC05Reply and pulses its monitor for sendAT. Because
 * scanning, connecting and disconnecting all share that one reply object, only one AT exchange may
 * be in flight at a time.
 */
using WeldaRex.boot_mode;
using WeldaRex.ble112;
using WeldaRex.ble267;
using WeldaRex.enum_struct;
using WeldaRex.hc05;
using WeldaRex.hid;
using WeldaRex.ota_rd;
using WeldaRex.util;
using WeldaRex.util.bth;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;


namespace WeldaRex
{
    public partial class DeviceObj : ICommonRW
    {
        /// <summary>
        /// True while the serial link talks to the module's AT interpreter; openHC05 and
        /// sendAT_DisConnect set it, and sendAT_Connect clears it once the link comes up.
        /// </summary>
        private bool _isHC05_AT_mode = false;

        private bool _is_not_sleep_sent;
        private uint _chip_id;
        private FileSystemTable _fst;

        /// <summary>
        /// Created by openDevice, replaced on reOpen and set to null by closeDevice; HC05_34pin
        /// checks for that null before touching the control lines.
        /// </summary>
        public SerialPort _port;
        private LogBinMsg _log;
        /// <summary>
        /// openDevice reads the port name and baud rate from here, and reOpen overwrites _baudrate
        /// before reopening.
        /// </summary>
        private string _portname;
        private int _baudrate;

        public bool _is_reg_MMI;
        private bool _isAutoRegMMI;
        private bool _isAutoWriteTracerNvdsw;

        public BLEMode _bleMode;
        public BLE112DevObj _ble112;
        public BLE267Obj _ble267;
        private byte[] _ble267connection;
        private HID _hid;
        private BluetoothClient _bc;
        private NetworkStream _network_stream;
        private bool _isNetworkStreamRunning;
        private Thread _threadNetworkStream;
        private byte _transmission;
        private bool _is_279_mmmi_cmd;
        private bool _isLogFixedLogRawData;
        private IFrontlineLiveReport _frontlineLiveReport;
        private ICommandMsg _autoTestCmdMsg;
        private WeldaRex.audio_tuning.ConnectionType _ct;
        private bool _islogTxRx;

        public bool IsAbortReadFlash;
        /// <summary>
        /// Raised during writeFlash_OTA1 and common_flash_erase and lowered again in their finally
        /// blocks, so an exception cannot leave it set.
        /// </summary>
        bool _isMoreFrameRunning = false;

        //PMU
        public void common_write_register_PMU(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            // The PMU argument is a 32-bit word index, so it is scaled by 4; for example, index 3
            // becomes BASE_ADDR_PMU + 0x0C.
            addr = DevObjBootCmd.BASE_ADDR_PMU + addr * (uint)4;
            common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_PMU(uint addr, int timeout = 2000)
        {
            addr = DevObjBootCmd.BASE_ADDR_PMU + addr * (uint)4;
            return common_read_register(addr, timeout);
        }


        //FS Table

        public FileSystemTable readFileSystemTable()
        {
            return getFileSystemTable();
        }

        public void writeFlash(FileSystemTable.FileElement fe, ReadImageFile.ImageInfo ii, bool is_erase = true)
        {
            // Copies the image bytes into a list and hands them to writeFlashOTA2 with its flag
            // set to true.
            List<byte> lib = new List<byte>();
            lib.AddRange(ii.data);
            writeFlashOTA2(lib, true);
        }

        /// <summary>
        /// Both counters are reset at the start of writeFlash_OTA1, which adds each written image's
        /// byte length to _loadedCount.
        /// </summary>
        int _loadedCount = 0;
        int _loadMoreCount = 0;

        /// <summary>
        /// Writes a whole image file: first the file system table taken from the file, then every
        /// image that has a matching table element, each at that element's offset; ac, when given,
        /// receives a progress text before each step.
        /// </summary>
        public void writeFlash_OTA1(ReadImageFile rif,Action<string> ac = null)
        {
            _loadedCount = 0;
            _loadMoreCount = 0;
            _isMoreFrameRunning = true;

            // When HAS_LOG_MORE_FRAME is set, the flag raised just above is lowered again before
            // any writing starts.
            if (HAS_LOG_MORE_FRAME)
            {
                _isMoreFrameRunning = false;
            }

            try
            {
                FileSystemTable fst = rif.getFileSystemTable();
                if(ac != null)
                {
                    ac("FileSystemTable Updating...");
                }
                // The table goes in first, at flash offset 0, and the image writes that follow use
                // the offsets from this same table object.
                writeFileSystemTable_OTA1(fst);
                foreach (ReadImageFile.ImageInfo ii in rif._listImageInfo)
                {
                    FileSystemTable.FileElement fe = fst.getFileElement(ii.name);
                    // An image whose name has no element in the table is skipped, with no progress
                    // message and no count.
                    if (fe != null)
                    {
                        if (ac != null)
                        {
                            ac(fe.name.ToString() + " Updating...");
                        }
                        common_write_flash(fe.offset, ii.data);
                        _loadedCount += ii.data.Length;
                    }
                }
            }
            finally
            {
                _isMoreFrameRunning = false;
            }
        }
        
        public void writeFileSystemTable_OTA1(FileSystemTable fst)
        {
            // The header is two 0xFF bytes followed by ufs_len in the host byte order (FF 00 on a
            // little-endian machine), then the table's binary form, padded by
            // Utils.fourBytesAlignment with 0xFF fill.
            ushort ufs_len = 0xFF;
            List<byte> lib = new List<byte>();
            lib.AddRange(new byte[] { 0xFF, 0xFF });
            lib.AddRange(BitConverter.GetBytes(ufs_len));
            lib.AddRange(fst.toBinary());
            Utils.fourBytesAlignment(lib, 4, 0xFF);
            common_write_flash(0, lib.ToArray());
        }

        public void common_write_flash(uint addr, byte[] data, int timeout = 10000)
        {
            // Copies the array into a list so writeFlash_imp can take it.
            List<byte> lib = new List<byte>();
            lib.AddRange(data);
            writeFlash_imp(addr, lib);
        }

        public void common_flash_erase(uint addr, uint len, int timeout = 3000)
        {
            // Erase works in 4 KB (0x1000) units: addr 0x2000 with len 0x1000 passes, but addr
            // 0x2100 fails because 0x2100 % 0x1000 = 0x100, and len 0x1800 fails the same way.
            uint erase_len = 0x1000;
            if (addr % erase_len != 0) throw new Exception("Offset not 4k aligment : 0x" + addr.ToString("X"));
            if (len % erase_len != 0) throw new Exception("Len not 4k aligment : 0x" + addr.ToString("X"));
            try
            {
                _isMoreFrameRunning = true;
                OTA_ERASE(addr, len, timeout);
            }
            finally
            {
                _isMoreFrameRunning = false;
            }
        }

        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            // The response matcher is registered before the command is written, so a fast reply is
            // not lost; the command is the fixed prefix followed by addr and len as 4-byte values.
            ResReadInfo rri = rbParser.addRRI_OTA();
            byte[] cmd = { 0x50, 0x41, 0x06, 0x00, 0x0D, 0x00, 0x25, 0xCC, 0xFA, 0x00, 0x00 };
            List<byte> lib = new List<byte>();
            lib.AddRange(cmd);
            lib.AddRange(BitConverter.GetBytes(addr));
            lib.AddRange(BitConverter.GetBytes(len));
            cmd = lib.ToArray();
            write(cmd, "[OTA_CMD_IOCTL][Flash_Get_CRC16]", true);
            // Success is judged after the wait from rri.IS_OK and the reply length: the 16-bit CRC
            // is read at offset 13, so at least 13 + 2 = 15 bytes are needed.
            rri.isOTACmdOK(timeout, false);
            if (!rri.IS_OK || rri.result.Length < 15) throw new Exception("OTA_CMD_IOCTL_Flash_Get_CRC16_FAIL");
            return BitConverter.ToUInt16(rri.result, 13);
        }

        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            // Same exchange as the CRC16 variant with a different prefix; the 32-bit CRC at offset
            // 13 needs 13 + 4 = 17 reply bytes.
            ResReadInfo rri = rbParser.addRRI_OTA();
            byte[] cmd = { 0x50, 0x41, 0x06, 0x00, 0x0D, 0x00, 0x25, 0xCF, 0xFA, 0x00, 0x00 };
            List<byte> lib = new List<byte>();
            lib.AddRange(cmd);
            lib.AddRange(BitConverter.GetBytes(addr));
            lib.AddRange(BitConverter.GetBytes(len));
            cmd = lib.ToArray();
            write(cmd, "[OTA_CMD_IOCTL][Flash_Get_CRC32]", true);
            rri.isOTACmdOK(timeout, false);
            if (!rri.IS_OK || rri.result.Length < 17) throw new Exception("OTA_CMD_IOCTL_Flash_Get_CRC32_FAIL");
            return BitConverter.ToUInt32(rri.result, 13);
        }

        public List<byte> common_read_flash(uint addr, uint len, int timeout = 10000)
        {
            return readFlash(addr, len, timeout);
        }

        public void common_write_register(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            // A full mask writes data directly. Any other mask does a read-modify-write: with a
            // current value of 0x12345678, data 0x000000AB and mask 0x000000FF, the write is 0xAB
            // | 0x12345600 = 0x123456AB. The read and the write are separate calls, so the bits
            // kept outside the mask are those seen at the time of the read.
            if (mask == 0xFFFFFFFF)
            {
                writeRegister(addr, data, timeout);
            }
            else
            {
                uint isp_value = common_read_register(addr, timeout);
                uint value_to_write = (data & mask) | (isp_value & (~mask));
                writeRegister(addr, value_to_write, timeout);
            }
        }

        public uint common_read_register(uint addr, int timeout = 2000)
        {
            uint size = 4;
            // The chip ID is fetched on every read and picks the transport: 279, 281 and 327 chips
            // use send_ReadReg with its own 3000 ms timeout, while the rest read 4 bytes and
            // convert the first four into a uint in host byte order.
            uint chip_id = getChipID();
            if (VersionCheckUtil.is279(chip_id) || VersionCheckUtil.is281(chip_id) || VersionCheckUtil.is327(chip_id))
            {
                return send_ReadReg(addr, 3000);
            }
            else
            {
                return BitConverter.ToUInt32(readRegister(addr, size, timeout).ToArray(), 0);
            }
        }

        //RF
        public void common_write_register_RF(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            // Same word-to-byte scaling as the PMU helpers, here from BASE_ADDR_RF.
            addr = DevObjBootCmd.BASE_ADDR_RF + addr * (uint)4;
            common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_RF(uint addr, int timeout = 2000)
        {
            addr = DevObjBootCmd.BASE_ADDR_RF + addr * (uint)4;
            return common_read_register(addr, timeout);
        }
        //BB
        public void common_write_register_BB(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            // Word index times 4, offset from BASE_ADDR_BB.
            addr = DevObjBootCmd.BASE_ADDR_BB + addr * (uint)4;
            common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_BB(uint addr, int timeout = 2000)
        {
            addr = DevObjBootCmd.BASE_ADDR_BB + addr * (uint)4;
            return common_read_register(addr, timeout);
        }
        //AUDIO CODEC
        public void common_write_register_AUDIO(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            // Word index times 4, offset from BASE_ADDR_CODEC.
            addr = DevObjBootCmd.BASE_ADDR_CODEC + addr * (uint)4;
            common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_AUDIO(uint addr, int timeout = 2000)
        {
            addr = DevObjBootCmd.BASE_ADDR_CODEC + addr * (uint)4;
            return common_read_register(addr, timeout);
        }


        /// <summary>
        /// Static, so it works through any ICommonRW. It refuses to run if bit 13 of 0x4001CEBC is
        /// already set, records the 8-bit field in bits 5..12 of 0x4001CEE0, and runs a fixed
        /// sequence of register writes. It then starts the operation through 0x4001CE14, polls
        /// until bit 15 clears, and finally checks that the bit-13 flag now reads 1 and that the
        /// field still equals the recorded value. Any failure throws.
        /// </summary>
        public static void write_efuse_IO3(ICommonRW crw)
        {
            LogBinMsg l = LogBinMsg.getLog();

            uint efuse_protect_sts = 0;
            uint ori_vo_io3v = 0;
            uint new_vo_io3v = 0;

            crw.common_write_register(0x4001CE98, 0x00000000, 0x0000000F);
            uint re_write_check = (crw.common_read_register(0x4001CEBC) & 0x00002000);
            l.log("[efuse] re_write_check=0x" + re_write_check.ToString("X"));
            if (re_write_check == 0x00002000) throw new Exception("efuse io3v already write");

            crw.common_read_register(0x4001CEBC);
            // Mask and shift take bits 5..12; for example, 0xA60 & 0x1FE0 = 0xA60, and shifted
            // right by 5 gives 0x53.
            ori_vo_io3v = ((crw.common_read_register(0x4001CEE0) & 0x00001FE0) >> 5);
            efuse_protect_sts = (crw.common_read_register(0x4001CEBC) & 0x00004000);
            l.log("[efuse] efuse_protect=0x" + efuse_protect_sts.ToString("X"));
            // A non-zero protect status is turned into 0x8000 so that it lines up with the 0x8000
            // mask of the write to 0x4001CE78 just below.
            if (efuse_protect_sts > 0) efuse_protect_sts = 0x00008000;

            uint efuse_protect_sts2 = (crw.common_read_register(0x4001CE78) & 0x00008000);
            l.log("[efuse] pro1=0x" + efuse_protect_sts2.ToString("X"));
            crw.common_write_register(0x4001CE78, efuse_protect_sts ,0x00008000);
            efuse_protect_sts2 = (crw.common_read_register(0x4001CE78) & 0x00008000);
            l.log("[efuse] pro2=0x" + efuse_protect_sts2.ToString("X"));

            crw.common_write_register(0x4001CEB0, 0x00000000, 0x00000020);
            crw.common_write_register(0x4001CE78, 0x00000020, 0x00000020);
            crw.common_write_register(0x4001CE78, 0x00003000, 0x00003000);
            // These whole-word writes use the default full mask, so common_write_register writes
            // them directly with no read-back.
            crw.common_write_register(0x4001CEBC, 0x00002000);
            crw.common_write_register(0x4001CEC0, 0x00000000);
            crw.common_write_register(0x4001CEC4, 0x00000000);
            crw.common_write_register(0x4001CEC8, 0x00000000);
            crw.common_write_register(0x4001CECC, 0x00000000);
            crw.common_write_register(0x4001CED0, 0x00000000);
            crw.common_write_register(0x4001CED4, 0x00000000);
            crw.common_write_register(0x4001CED8, 0x00000000);
            crw.common_write_register(0x4001CEDC, 0x00000000);
            crw.common_write_register(0x4001CEE0, 0x00000000);
            crw.common_write_register(0x4001CEE4, 0x00000000);
            crw.common_write_register(0x4001CEE8, 0x00000000);
            crw.common_write_register(0x4001CEEC, 0x00000000);
            crw.common_write_register(0x4001CEF0, 0x00000000);
            crw.common_write_register(0x4001CEF4, 0x00000000);
            crw.common_write_register(0x4001CEF8, 0x00000000);
            crw.common_write_register(0x4001CEFC, 0x00000000);
            crw.common_write_register(0x4001CE1C, 0x00000000, 0x00000800);
            crw.common_write_register(0x4001CE1C, 0x00001000, 0x00001000);
            crw.common_write_register(0x4001CE28, 0x0000D000, 0x0000F000);
            crw.common_write_register(0x4001CE78, 0x00000000, 0x00000040);
            // Bit 14 is set first, then after 30 ms bits 14 and 15 together; the polling loop
            // below waits for bit 15 to drop.
            crw.common_write_register(0x4001CE14, 0x00004000, 0x00004000);
            System.Threading.Thread.Sleep(30);
            crw.common_write_register(0x4001CE14, 0x0000C000, 0x0000C000);
            uint re = (crw.common_read_register(0x4001CE14) &0x00008000);
            l.log("[efuse] result=0x" + re.ToString("X"));
            DateTime now = DateTime.Now;
            // The loop reads at least once, sleeps about 1 ms between reads, and throws once 3
            // seconds have passed since the start time taken just above.
            do
            {
                re = (crw.common_read_register(0x4001CE14) & 0x00008000);
                System.Threading.Thread.Sleep(1);
                if(DateTime.Now.Subtract(now).TotalSeconds >= 3)
                {
                    throw new Exception("write efuse io3v wait result timeout");
                }
            } while (re == 0x00008000);

            crw.common_write_register(0x4001CEBC, 0x00000000);
            crw.common_write_register(0x4001CEE0, 0x00000000);
            crw.common_write_register(0x4001CE78, 0x00000040, 0x00000040);
            System.Threading.Thread.Sleep(1);
            // Shifting right by 13 turns the masked bit into 0 or 1, so a zero here means the flag
            // did not set.
            uint read_rere_write_check = (crw.common_read_register(0x4001CEBC)& 0x00002000) >> 13;
            new_vo_io3v = (crw.common_read_register(0x4001CEE0)& 0x00001FE0) >> 5;
            crw.common_write_register(0x4001CE78, 0x00000000, 0x00000040);
            if(read_rere_write_check == 0 || new_vo_io3v != ori_vo_io3v)
            {
                throw new Exception("efuse write io3v fail");
            }
        }

        public string HC05ADDR
        {
            // Formatted address of the local module, cached by addHC05Addr2Manager; empty until
            // that succeeds.
            get { return _HC05ADDR; }
        }

        public string BD_ADDR
        {
            // Address passed to the last sendAT_Connect; sendAT_DisConnect resets it to an empty
            // string.
            get { return _bd_addr_display; }
        }

        public int HC05_RetryCount { get => _HC05retryCount; set => _HC05retryCount = value; }

        public bool IsHC05_AT_mode { get => _isHC05_AT_mode; }

        private void processingAT(byte[] buf)
        {
            // Each received chunk is appended to the shared reply and also fed to the inquiry
            // parser. Once IsOKorError reports an ending, IS_REPLY is set and the monitor is
            // pulsed; Monitor.Pulse must be called while holding the lock, hence the lock block.
            string str = Encoding.UTF8.GetString(buf);
            _log.log("[RX]" + str);
            _HC05Reply.Reply.Append(str);
            checkINQReply(str);
            if (_HC05Reply.IsOKorError())
            {
                _HC05Reply.IS_REPLY = true;
                lock (_HC05Reply)
                {
                    System.Threading.Monitor.Pulse(_HC05Reply);
                }
            }
        }


        private void checkINQReply(string str)
        {
            // Leftover text from the previous chunk comes first, then the buffer is split on LF.
            // Every piece that starts with "+INQ:" and ends with CR is parsed and handed to
            // Hc05Manager one result at a time.
            _sbINQReply.Append(str);
            string[] ss = _sbINQReply.ToString().Split((char)0x0a);
            for (int i = 0; i < ss.Length; i++)
            {
                string s = ss[i];
                if (s.StartsWith("+INQ:") && s.EndsWith("\r"))
                {
                    HC05ScanResult hsr = HC05ScanResult.parse(s);
                    if (hsr != null)
                    {
                        List<HC05ScanResult> ls = new List<HC05ScanResult>();
                        ls.Add(hsr);
                        Hc05Manager.appendBdAddr(ls);
                    }
                }
            }

            // Only an unfinished last piece is carried over. For example, "+INQ:A\r\n+INQ:B"
            // splits into "+INQ:A\r", which is parsed, and "+INQ:B", which is kept until its CR
            // arrives in a later chunk.
            _sbINQReply = new StringBuilder();
            string last = ss[ss.Length - 1];
            if (!last.EndsWith("\r"))
            {
                _sbINQReply.Append(last);
            }
        }

        public bool openHC05(string portname, int baudrate
            , string INQM_param = "5,24", string PSWD = "0000"
            , int retryCount = 3)
        {
            try
            {
                _portname = portname;
                _baudrate = baudrate;

                _HC05retryCount = retryCount;
                _HC05ADDR = "";
                _ct = WeldaRex.audio_tuning.ConnectionType.AWSPP;

                _isAutoWriteTracerNvdsw = false;
                _isAutoRegMMI = false;
                _isAbort = false;

                _log = LogBinMsg.getLog();
                rbParser.setLog(_log);

                // Takes the second field of INQM_param times 1.28, truncated: "5,24" gives 30.72,
                // stored as 30, and sendAT_INQ uses it as seconds. A value with no comma or a
                // non-numeric second field throws here and ends up in the catch below.
                _INQM_param_time = (int)(Convert.ToInt32(INQM_param.Split(',')[1]) * 1.28);
                _log.log("_INQM_param_time=" + _INQM_param_time.ToString());

                // The order matters: open the port, enter AT mode, settle the baud rate,
                // initialise the module, and only then query the version and address.
                openDevice();
                log("open [" + portname + "] OK, baudrate=" + baudrate);
                _isHC05_AT_mode = true;
                check_baudrate();
                initHC05(INQM_param, PSWD);
                // The version query is tried twice, and the open fails only if neither reply
                // contains the expected version text.
                sendAT("AT+VERSION?", 3000, "+VERSION:hc01.comV2.1");
                if(_HC05Reply.Reply.ToString().IndexOf("hc01.comV2.1") == -1)
                {
                    sendAT("AT+VERSION?", 3000, "+VERSION:hc01.comV2.1");
                    if (_HC05Reply.Reply.ToString().IndexOf("hc01.comV2.1") == -1)
                    {
                        throw new Exception("HC05 version error : " + _HC05Reply.Reply.ToString());
                    }
                }
                addHC05Addr2Manager();
                return true;
            }
            catch (Exception e)
            {
                // On any failure the error is logged, the port is closed if it was created, and
                // the exception is rethrown to the caller.
                error(e);
                if (_port != null)
                {
                    _port.Close();
                }
                throw e;
            }
        }

        public void addHC05Addr2Manager()
        {
            try
            {
                // Runs at most once per successful lookup, because a cached address returns early;
                // any failure here is logged and swallowed so it cannot fail the open.
                if (_HC05ADDR.Length > 0) return;
                string sAddr = getHC05ADDR();
                if (sAddr.Length > 0)
                {
                    _HC05ADDR = HC05ScanResult.formatAddr(sAddr);
                    Hc05Manager.addHC05Addr(_HC05ADDR);
                }
            }
            catch(Exception e)
            {
                _log.writeError(e);
            }
        }

        private void closeDevice()
        {
            // The handler is detached before the port closes, so no DataReceived event fires on a
            // disposed port.
            _port.DataReceived -= port_DataReceived;
            _log.log("closing serial port=" + _portname);
            _port.Close();
            _port.Dispose();
            _port = null;
            _log.log("closed serial port=" + _portname);
        }

        private void openDevice()
        {
            // 8N1 framing, 409600-byte buffers (4096 * 100) and 3-second timeouts; stale bytes are
            // discarded before the receive handler is attached.
            _port = new SerialPort(_portname, _baudrate, Parity.None, 8, StopBits.One);
            log("SerialPort created, _portname" + _portname + ",_baudrate=" + _baudrate);
            _port.ReadBufferSize = 4096 * 100;
            log("port.ReadBufferSize=" + _port.ReadBufferSize);
            _port.WriteBufferSize = 4096 * 100;
            log("port.WriteBufferSize=" + _port.WriteBufferSize);
            _port.WriteTimeout = 3000;
            _port.ReadTimeout = 3000;
            _port.Open();
            log("port.Open()");
            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
            _port.DataReceived += port_DataReceived;
            util.SerialEvents.watch(_port);
        }

        public void hc05_offon()
        {
            // Drives RTS low and DTR high, waits HC05_offon_sleep1 ms, raises RTS, then waits
            // HC05_offon_sleep2 ms; the log text labels these as power off, key low and power on.
            _log.log("HC05_offon_sleep1=" + HC05_offon_sleep1.ToString()
                + ",HC05_offon_sleep2=" + HC05_offon_sleep2.ToString());
            _port.RtsEnable = false;
            _port.DtrEnable = true;
            _log.log("port.RtsEnable=" + _port.RtsEnable.ToString());
            _log.log("port.DtrEnable=" + _port.DtrEnable.ToString());

            _log.log("port.powner_off");
            _log.log("port.key_low");

            Thread.Sleep(HC05_offon_sleep1);
            _port.RtsEnable = true;
            _log.log("port.RtsEnable=" + _port.RtsEnable.ToString());
            _log.log("port.powner_on");
            Thread.Sleep(HC05_offon_sleep2);
            _log.log("hc05_offon");
        }

        private void check_baudrate()
        {
            // After a power cycle and a DTR pulse, the current rate is tried first. If it answers
            // at the first entry of _hc05_baudrates, nothing changes. If it answers at another
            // rate and is_change_baudrate is set, AT+UART switches the module to the first entry
            // and the port is reopened. Otherwise each listed rate is tried in order, with the
            // same switch applied to the first one that answers; if none answers, the open fails.
            hc05_offon();
            toggle();
            if (sendAT("AT", 500, ""))
            {
                if (_port.BaudRate == _hc05_baudrates[0])
                {
                    _log.log("baud_rate_OK_found=" + _port.BaudRate);
                    return;
                }
                else
                {
                    //change to default baudrate
                    if (is_change_baudrate)
                    {
                        sendAT("AT+UART=" + _hc05_baudrates[0].ToString() + ",0,0", 3000, "");
                        reOpen(_hc05_baudrates[0]);
                    }
                }
            }
            else
            {
                bool found = false;
                foreach (int br in _hc05_baudrates)
                {
                    _port.BaudRate = br;
                    _log.log("try_baudrate=" + br.ToString());
                    if (sendAT("AT", 500, ""))
                    {
                        _log.log("baud_rate_OK_found=" + _port.BaudRate);
                        if (_hc05_baudrates[0] == br)
                            return;
                        else
                        {
                            if (is_change_baudrate)
                            {
                                //change to default baudrate
                                sendAT("AT+UART=" + _hc05_baudrates[0].ToString() + ",0,0", 3000, "");
                            }
                            found = true;
                            break;
                        }
                    }
                }

                if (found)
                {
                    //reset port param
                    if (is_change_baudrate)
                    {
                        reOpen(_hc05_baudrates[0]);
                    }
                }
                else
                {
                    throw new Exception("open port fail");
                }
            }
        }

        private void reOpen(int baudrate)
        {
            _log.log("reOpen,baudrate=" + baudrate);
            // Stores the new rate before closeDevice and openDevice, so the port is rebuilt at
            // that rate. The probe below can still leave the port at whichever listed rate answers
            // first, and it throws if none answers.
            _baudrate = baudrate;
            closeDevice();
            openDevice();
            hc05_offon();
            toggle();
            foreach (int br in _hc05_baudrates)
            {
                _port.BaudRate = br;
                _log.log("reOpen_try_baudrate=" + br.ToString());
                if (sendAT("AT", 500, ""))
                {
                    _log.log("reOpen_baud_rate_OK_found=" + _port.BaudRate);
                    return;
                }
            }
            throw new Exception("reOpen port fail");
        }

        public void setHC05Param(HC05_SPP_Param param)
        {
            _log.log("setHC05Param");
            if (!sendAT("AT+PSWD=" + param.PSWD, 3000, ""))
                throw new Exception("SET PSWD fail");
            if (!sendAT("AT+CLASS=" + param.CLASS, 3000, ""))
                throw new Exception("SET CLASS fail");
            // The inquiry command is built from the scan number and scan time, in that order, and
            // its result is not checked, unlike PSWD and CLASS.
            string INQM_param = param.INQM_param_scan_number.ToString() + "," + param.INQM_param_scan_time.ToString();
            sendAT("AT+INQM=1," + INQM_param, 1000, "");
        }

        public void initHC05(string INQM_param = "5,24", string PSWD = "0000")
        {
            _log.log("initHC05");
            // Only the ROLE, PSWD, CLASS and CMODE steps abort initialisation on failure; INIT,
            // DISC and the INQM query and set are sent without checking their results.
            if (!sendAT("AT+ROLE=1", 3000, ""))
                throw new Exception("Change ROLE fail");

            sendAT("AT+INIT", 3000, "");
            if (!sendAT("AT+PSWD=" + PSWD, 3000, ""))
                throw new Exception("SET PSWD fail");
            if (!sendAT("AT+CLASS=0", 3000, ""))
                throw new Exception("SET CLASS fail");
            if (!sendAT("AT+CMODE=1", 3000, ""))
                throw new Exception("AT+CMODE fail");
            sendAT("AT+DISC", 3000, "");
            sendAT("AT+INQM?", 3000, "");
            sendAT("AT+INQM=1," + INQM_param, 1000, "");
        }

        public void cancelHC05Scan()
        {
            // Only acts while an AT+INQ is pending; it pulses the reply monitor without setting
            // IS_REPLY.
            if (_HC05Reply.cmd.Equals("AT+INQ"))
            {
                lock (_HC05Reply)
                {
                    System.Threading.Monitor.Pulse(_HC05Reply);
                }
            }
        }

        public bool sendAT(string at_cmd, int timeout = 3000, string wait_keyword = "")
        {
            // The shared reply state is reset and tagged with the command before the bytes go out,
            // so any reply that arrives is collected for this command. Since that state is shared,
            // callers must not overlap AT commands.
            _HC05Reply.reset();
            _HC05Reply.cmd = at_cmd;
            _HC05Reply.wait_keyword = wait_keyword;
            byte[] buf = Encoding.ASCII.GetBytes(at_cmd + "\r\n");
            _port.Write(buf, 0, buf.Length);
            _log.writeText("[TX]" + at_cmd);
            return _HC05Reply.IsReply(timeout);
        }

        private List<HC05ScanResult> mergeBuffer(List<HC05ScanResult> list)
        {
            // Adds buffered scan results whose BD_ADDR is not already in list, adding to list
            // itself rather than a copy, then clears the buffer under its lock; an empty buffer
            // returns list untouched and takes no lock.
            if (_listScanBuffer.Count == 0) return list;
            List<string> bdaddr = new List<string>();
            foreach (HC05ScanResult hr in list)
            {
                bdaddr.Add(hr.BD_ADDR);
            }
            lock (_listScanBuffer)
            {
                foreach (HC05ScanResult hr in _listScanBuffer)
                {
                    if (!bdaddr.Contains(hr.BD_ADDR))
                    {
                        list.Add(hr);
                        bdaddr.Add(hr.BD_ADDR);
                        _log.log("merge_bd_addr=" + hr.ToString());
                    }
                }
                _listScanBuffer.Clear();
            }
            return list;
        }

        /// <summary>
        /// Counts consecutive failed AT probes in sendAT_INQ and resets to 0 on any success.
        /// </summary>
        private int _HC05currentRetryCount = 0;
        /// <summary>
        /// Set when sendAT_INQ hands out addresses; sendAT_DisConnect sends AT+DISC and AT+RMAAD
        /// only when this is set or the disconnect is forced.
        /// </summary>
        bool _isNeedDisConnectHC05 = false;

        public List<HC05ScanResult> sendAT_INQ()
        {
            bool isINQ = false;
            try
            {
                _log.log("INQint");

                // A failed probe returns an empty list; after _HC05retryCount consecutive failures
                // (the third, with the default 3) the port is reopened at _baudrate and the count
                // restarts.
                if (sendAT("AT", 3000, "")) _HC05currentRetryCount = 0;
                else
                {
                    _HC05currentRetryCount++;
                    if (_HC05currentRetryCount >= _HC05retryCount)
                    {
                        reOpen(_baudrate);
                        _HC05currentRetryCount = 0;
                    }
                    _isNeedDisConnectHC05 = false;
                    return new List<HC05ScanResult>();
                }

                // Addresses already queued in Hc05Manager are returned before any new inquiry is
                // run.
                List<HC05ScanResult> bdAddr = Hc05Manager.nextBdAddr();

                if (bdAddr.Count > 0)
                {
                    _isNeedDisConnectHC05 = true;
                    return bdAddr;
                }

                // The timeout is _INQM_param_time seconds in milliseconds, so 30000 ms with the
                // default "5,24"; new results go into Hc05Manager and the next batch is taken from
                // there.
                if (sendAT("AT+INQ", _INQM_param_time * 1000, ""))
                {
                    isINQ = true;
                    _HC05currentRetryCount = 0;
                    List<HC05ScanResult> bdAddr1 = HC05ScanResult.toList(_HC05Reply.Reply.ToString());
                    Hc05Manager.appendBdAddr(bdAddr1);
                    bdAddr = Hc05Manager.nextBdAddr();

                    if (bdAddr.Count > 0)
                    {
                        _isNeedDisConnectHC05 = true;
                    }
                    return bdAddr;
                }
                else
                {
                    _isNeedDisConnectHC05 = false;
                    return new List<HC05ScanResult>();
                }
            }
            finally
            {
                // AT+INQC is sent only after an inquiry that succeeded, even when the return above
                // has already been chosen.
                if (isINQ)
                {
                    //cancel inquiry
                    sendAT("AT+INQC", 3000, "");
                }
            }
        }

        public string getHC05ADDR()
        {
            // Takes the text after "+ADDR:" up to "OK", or failing that up to the first LF, and
            // trims it; a missing marker or an exception gives an empty string.
            sendAT("AT+ADDR?", 3000, "+ADDR");
            _log.log("getHC05ADDR1=[" + _HC05Reply.Reply.ToString() + "]");
            try
            {
                string str = _HC05Reply.Reply.ToString();
                int i = str.IndexOf("+ADDR:");
                if (i == -1) return "";
                str = str.Substring(i + "+ADDR:".Length);
                i = str.IndexOf("OK");
                if (i != -1) str = str.Substring(0, i);
                else
                {
                    i = str.IndexOf((char)0x0a);
                    if (i != -1) str = str.Substring(0, i);
                }

                _log.log("getHC05ADDR2=[" + str.Trim() + "]");
                return str.Trim();
            }
            catch (Exception e)
            {
                _log.writeError(e);
                return "";
            }
        }

        public string getHC05RemoteName(HC05ScanResult sr)
        {
            // A name already set on sr is returned without any AT traffic; otherwise parseName
            // fills sr.NAME from the AT+RNAME? reply.
            if (sr.NAME.Length > 0) return sr.NAME;
            sendAT("AT+RNAME? " + HC05ScanResult.toConnFormat(sr.BD_ADDR), 3000, "+RNAME");
            sr.parseName(_HC05Reply.Reply.ToString());
            _log.writeText("getHC05RemoteName=[" + sr.NAME + "]");
            return sr.NAME;
        }

        /// <summary>
        /// Does not use sendAT: it writes AT+LINK directly and then polls DsrHolding every 50 ms.
        /// DSR going low is treated as connected, which leaves AT mode. After 10 seconds it calls
        /// Hc05Manager.removeBlackList for the address and throws.
        /// </summary>
        public void sendAT_Connect(string bd_addr_display)
        {
            _bd_addr_display = bd_addr_display;
            string bd_addr_conn_format = HC05ScanResult.toConnFormat(bd_addr_display);
            string cmd = "AT+LINK=" + bd_addr_conn_format;
            _HC05Reply.cmd = cmd;
            _HC05Reply.reset();
            _log.log("port.DsrHolding1_before,connection=" + !_port.DsrHolding);
            byte[] buf = Encoding.ASCII.GetBytes(cmd + "\r\n");
            _port.Write(buf, 0, buf.Length);
            _log.writeText("[TX]" + cmd);
            DateTime dtStart = DateTime.Now;
            while (true)
            {
                if (!_port.DsrHolding)
                {
                    _isHC05_AT_mode = false;
                    _log.log("port.DsrHolding1_after,connection=" + !_port.DsrHolding + ", bd_addr=" + _bd_addr_display);
                    return;
                }
                Thread.Sleep(50);
                DateTime dtNow = DateTime.Now;
                TimeSpan ts = dtNow.Subtract(dtStart);
                if (ts.TotalMilliseconds > 10000)
                {
                    Hc05Manager.removeBlackList(_bd_addr_display);
                    throw new Exception("connect_fail : " + _bd_addr_display);
                }
            }
        }

        private void toggle()
        {
            // Pulses DTR low, high, low with Thread.Sleep(1) gaps, which wait at least 1 ms each.
            HC05_34pin(false);
            Thread.Sleep(1);
            HC05_34pin(true);
            Thread.Sleep(1);
            HC05_34pin(false);
        }

        public void sendAT_DisConnect(bool isForceDisConnect = false)
        {
            // The DTR pulse and the 1-second wait come first, then the address is dropped from
            // Hc05Manager and AT mode is assumed again. A failed AT+DISC throws, while the
            // AT+RMAAD result is not checked.
            toggle();
            Thread.Sleep(1000);
            Hc05Manager.removeBdAddr(_bd_addr_display);
            _bd_addr_display = "";
            _isHC05_AT_mode = true;
            if (_isNeedDisConnectHC05 | isForceDisConnect)
            {
                _isNeedDisConnectHC05 = false;
                if (!sendAT("AT+DISC", 3000, ""))
                    throw new Exception("disconnect fail");
                sendAT("AT+RMAAD", 3000, "");
            }
        }

        public void HC05_34pin(bool isHigh)
        {
            // Requires an open port; calling this after closeDevice throws "port_not_open".
            if (_port == null) throw new Exception("port_not_open");
            _port.DtrEnable = isHigh;
            log("port.DtrEnable=" + _port.DtrEnable);
        }


        private bool _isEnableLowPowerMode;

        bool _isWriteTracerNvdswDone = false;


        bool _isAutoEnableDSPLog = false;

        bool _hasRegisteredMMI = false;

        public void send_CT_11_DONGLE_AUDIO_CTRL(byte cmd_id, int timeout = 3000)
        {
            ResReadInfo rri = new ResReadInfo();
            // The reply must match the listed bytes at positions 0, 1, 2, 10 and 12; the matcher
            // is registered before the write, and cmd_id is the last byte of the command.
            rri.match_seq = new int[] { 0, 1, 2, 10, 12 };
            rri.match_data = new byte[] { 0x50, 0x49, (byte)0x01, (byte)0x11, (byte)0x12 };
            rbParser.addRRI(rri);
            byte[] cmd = { 0x50, 0x41, (byte)0x11, 0x00, 0x02, 0x12, cmd_id };
            write(cmd, "[CT_11_DONGLE_AUDIO_CTRL_SET_ACTION]", true);
            if (!rri.isOK(timeout)) throw new Exception("No response");
        }

        public ZENLEVIO.AW_HID_OTA.HID_Connection_Status send_TX_DG_GET_CONNECT_STATUS_EX_IS_SPP_Connected(int timeout = 3000)
        {
            string str = "TX_DG_GET_CONNECT_STATUS_EX";
            // Sends query 230 and needs at least one reply byte. Any of the low five bits in the
            // first byte gives Connected: 0x03 is Connected, while 0x20 or 0x00 is Disconnect.
            byte[] rbs = send_LQ_GET(230, str, timeout, false);
            _log.log(str + "=" + BitConverter.ToString(rbs));
            if (rbs.Length < 1) throw new Exception(str + " reply_data_length_not_enough");
            byte status_mask = rbs[0];
            ZENLEVIO.AW_HID_OTA.HID_Connection_Status ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Disconnect;
            if ((status_mask & 0x01) > 0)
            {
                ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
            }
            if ((status_mask & 0x02) > 0)
            {
                ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
            }
            if ((status_mask & 0x04) > 0)
            {
                ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
            }
            if ((status_mask & 0x08) > 0)
            {
                ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
            }
            if ((status_mask & 0x10) > 0)
            {
                ans = ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
            }
            return ans;
        }
    }
}
