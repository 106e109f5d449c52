using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace WeldaRex.hid
{
    /// <summary>
    /// A USB HID bridge to the device. The board kind (VendorType) decides how frames travel in
    /// reports: AWTXh (Holtek, command reports with a CRC and an 'O'/'F' status read back), AWTXm
    /// (MXIC, command 0x01 reports), FT260 (UART bridge, reports 0xF0-0xFE) and the enduro dock.
    /// Reads run on a thread of their own; the frame bytes each report carries go to the handlers
    /// added with addDataHandler.
    /// </summary>
    public class HID
    {
        public enum VendorType
        {
            AWTXh,
            RTK,
            FT260,
            AWTXm,
            AWTX_enduro,
            AWTXhm,
            none,
            RenteRa,
            YSTech,
        }

        public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        public delegate bool HIDDataHandler(byte[] data);

        private LogBinMsg _log = LogBinMsg.getLog();

        private ushort _vid = 0;
        private ushort _pid = 0;
        private VendorType _vt = VendorType.none;
        private string _path;
        private IntPtr _h = INVALID_HANDLE_VALUE;
        private bool _isConnected = false;
        private Thread _threadRead;

        private int _outLen = 0;
        private int _inLen = 0;

        private HIDDataHandler _onData;

        public bool _is_logi_dock = false;

        /// <summary>
        /// Set while the device scans for Bluetooth devices.
        /// </summary>
        public bool IsScanning = false;

        /// <summary>
        /// Retry counter for commands answered with 'F' (AWTXh) or not at all (AWTXm).
        /// </summary>
        private int _retry = 0;

        /// <summary>
        /// The AWTXhm kind that last completed a handshake; it is tried first next time.
        /// </summary>
        private VendorType _lastHM = VendorType.AWTXh;

        /// <summary>
        /// APP mode flag from the last MXIC_GetMode_IsAPP; AWTXm data is refused while false.
        /// </summary>
        private bool _isMxicApp = true;

        private MxicReply _mxic = new MxicReply();

        /// <summary>
        /// Bytes of the USB chip image written so far by MXIC_WriteImage.
        /// </summary>
        public int MxicImageProgress = 0;

        private class MxicReply
        {
            public byte cmd;
            public bool ok;
            public bool error;
            public byte[] data;

            public void reset(byte c)
            {
                cmd = c;
                ok = false;
                error = false;
                data = null;
            }

            public bool wait(int timeout = 3000)
            {
                lock (this)
                {
                    if (!ok && !error)
                    {
                        Monitor.Wait(this, timeout);
                    }
                }
                return ok;
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public ushort VID
        {
            get { return _vid; }
        }

        public ushort PID
        {
            get { return _pid; }
        }

        public VendorType getVendorType()
        {
            return _vt;
        }

        public void addDataHandler(HIDDataHandler handler)
        {
            _onData += handler;
        }

        public void removeDataHandler(HIDDataHandler handler)
        {
            _onData -= handler;
        }

        /// <summary>
        /// Opens the first receiver with these ids whose kind is one of AWTXh, AWTXm, AWTXhm or RTK.
        /// </summary>
        public void connect_auto_select(ushort vid, ushort pid)
        {
            Exception last = null;
            foreach (HID_LIST.HID_Info info in HID_LIST.GetHidDeviceAllListInfo(new ushort[] { vid }, new ushort[] { pid }))
            {
                VendorType vt = HID_LIST.getVendorType(info);
                if (vt != VendorType.AWTXm && vt != VendorType.AWTXh && vt != VendorType.AWTXhm && vt != VendorType.RTK)
                {
                    continue;
                }
                try
                {
                    connect(info.Path, vt);
                    return;
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                    last = e;
                }
            }
            if (last != null) throw last;
            throw new Exception("HID device not found VID=0x" + vid.ToString("X4") + " PID=0x" + pid.ToString("X4"));
        }

        public void connect(ushort vid, ushort pid, VendorType vt, string serial_number = null)
        {
            Exception last = null;
            foreach (HID_LIST.HID_Info info in HID_LIST.GetHidDeviceAllListInfo(new ushort[] { vid }, new ushort[] { pid }))
            {
                if (serial_number != null && serial_number.Length > 0 && !serial_number.Equals(info.SerialNumber))
                {
                    continue;
                }
                if (HID_LIST.getVendorType(info) != vt) continue;
                try
                {
                    connect(info.Path, vt);
                    return;
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                    last = e;
                }
            }
            if (last != null) throw last;
            throw new Exception("HID device not found VID=0x" + vid.ToString("X4") + " PID=0x" + pid.ToString("X4"));
        }

        /// <summary>
        /// Opens the device at path. With VendorType.none the kind comes from the device's report
        /// lengths. An AWTXhm device is tried as AWTXm and as AWTXh, the kind that last answered
        /// first.
        /// </summary>
        public void connect(string path, VendorType vt = VendorType.none)
        {
            if (vt == VendorType.none)
            {
                HID_LIST.HID_Info info = HID_LIST.getCaps(path);
                if (info == null) throw new Exception("HID device not found " + path);
                vt = HID_LIST.getVendorType(info);
            }
            _vt = vt;
            _retry = 0;
            if (vt == VendorType.AWTXh || vt == VendorType.YSTech)
            {
                open(path);
                checkHoltekFirmware();
            }
            else if (vt == VendorType.AWTXhm)
            {
                VendorType[] order = _lastHM == VendorType.AWTXm
                    ? new VendorType[] { VendorType.AWTXm, VendorType.AWTXh }
                    : new VendorType[] { VendorType.AWTXh, VendorType.AWTXm };
                foreach (VendorType t in order)
                {
                    _vt = t;
                    open(path);
                    if (handshake())
                    {
                        _lastHM = t;
                        return;
                    }
                    close();
                    Thread.Sleep(1000);
                }
                throw new Exception("Failed to handshake HID device.");
            }
            else if (vt == VendorType.FT260)
            {
                open(path);
                if (_outLen != HID_Const.OutputReportByteLength_FT260 || _inLen != HID_Const.InputReportByteLength_FT260)
                {
                    close();
                    throw new Exception("PacketSize and PacketInSize must be 62.");
                }
            }
            else
            {
                open(path);
            }
        }

        private bool handshake()
        {
            try
            {
                if (_vt == VendorType.AWTXm)
                {
                    MXIC_GetMode_IsAPP();
                }
                else
                {
                    checkHoltekFirmware();
                }
                return true;
            }
            catch (Exception e)
            {
                _log.writeError(e);
            }
            return false;
        }

        /// <summary>
        /// Firmware 1.0.20 or later has power saving, which is switched off right after connecting.
        /// </summary>
        private void checkHoltekFirmware()
        {
            try
            {
                string fw = ystech_read_fw_version();
                _log.log("fw version: " + fw);
                if (versionNumber(fw) >= versionNumber("1.0.20"))
                {
                    sendHoltek(HID_Const.HID_CMD_HOLTEK_POWER_SAVING, new byte[] { 1 });
                }
            }
            catch (Exception)
            {
                close();
                throw;
            }
        }

        /// <summary>
        /// "1.0.20" gives 1*1000 + 0*100 + 20*10 = 1200; one leading non-digit is dropped.
        /// </summary>
        public static uint versionNumber(string v)
        {
            if (!char.IsDigit(v[0]))
            {
                v = v.Substring(1);
            }
            string[] parts = v.Split('.');
            uint total = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                total += (uint)(Convert.ToInt32(parts[i]) * Math.Pow(10, parts.Length - i));
            }
            return total;
        }

        private void open(string path)
        {
            _path = path;
            IntPtr h = HID_WIN.CreateFile(path,
                (uint)(HID_WIN.EFileAccess.GenericRead | HID_WIN.EFileAccess.GenericWrite),
                (uint)(HID_WIN.EFileShare.Read | HID_WIN.EFileShare.Write),
                0, (uint)HID_WIN.ECreationDisposition.OpenExisting, 0, 0);
            if (h == INVALID_HANDLE_VALUE || h == IntPtr.Zero) throw new Exception("Invalid handle.");

            IntPtr pp;
            HID_WIN.HIDP_CAPS caps;
            HID_WIN.HidD_GetPreparsedData(h, out pp);
            HID_WIN.HidP_GetCaps(pp, out caps);
            HID_WIN.HidD_FreePreparsedData(pp);
            _outLen = caps.OutputReportByteLength;
            _inLen = caps.InputReportByteLength;

            HID_WIN.HIDD_ATTRIBUTES attr;
            HID_WIN.HidD_GetAttributes(h, out attr);
            _vid = attr.VendorID;
            _pid = attr.ProductID;
            _is_logi_dock = HID_LIST.isLogiDock(_vid, _pid);
            _log.log("HID open " + path + " type=" + _vt + " in=" + _inLen + " out=" + _outLen);

            _h = h;
            _isConnected = true;
            _threadRead = new Thread(readLoop);
            _threadRead.IsBackground = true;
            _threadRead.Name = "HID_READ";
            _threadRead.Start();
        }

        public void reconnect()
        {
            string path = _path;
            VendorType vt = _vt;
            close();
            connect(path, vt);
        }

        public void close()
        {
            if (_isConnected && (_vt == VendorType.AWTXh || _vt == VendorType.YSTech))
            {
                try
                {
                    sendHoltek(HID_Const.HID_CMD_HOLTEK_POWER_SAVING, new byte[] { 2 });
                }
                catch (Exception ex)
                {
                    _log.writeError(ex);
                }
            }
            else if (_isConnected && _vt == VendorType.FT260)
            {
                try
                {
                    ftdi_keep_MCU_alive(false);
                }
                catch (Exception ex)
                {
                    _log.writeError(ex);
                }
            }
            dropHandle();
        }

        private void dropHandle()
        {
            _isConnected = false;
            IntPtr h = _h;
            _h = INVALID_HANDLE_VALUE;
            if (h != INVALID_HANDLE_VALUE)
            {
                HID_WIN.CloseHandleX(h);
            }
        }

        private void readLoop()
        {
            IntPtr h = _h;
            byte[] buf = new byte[_inLen];
            while (_isConnected && h == _h)
            {
                int n;
                bool ok = HID_WIN.ReadFile(h, buf, buf.Length, out n, IntPtr.Zero);
                if (ok && n == 0)
                {
                    continue;
                }
                if (!ok || n < 0)
                {
                    if (_isConnected && h == _h)
                    {
                        _log.log("HID read failed, closing " + _path);
                        dropHandle();
                    }
                    return;
                }
                byte[] report = new byte[n];
                Array.Copy(buf, report, n);
                try
                {
                    onReport(report);
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                }
            }
        }

        private void onReport(byte[] r)
        {
            if (r.Length < 2) return;
            byte[] data = null;
            if (_vt == VendorType.AWTXh || _vt == VendorType.YSTech)
            {
                // Report id 0x00 or 0x02, then the payload length.
                if (r[0] == 0x00 || r[0] == 0x02)
                {
                    data = new byte[r[1]];
                    Array.Copy(r, 2, data, 0, data.Length);
                }
            }
            else if (_vt == VendorType.AWTXm)
            {
                if (r.Length >= 3 && r[0] == 0x01)
                {
                    if (r[1] == 0x80)
                    {
                        data = new byte[r[2]];
                        Array.Copy(r, 3, data, 0, data.Length);
                    }
                    else if (r[1] == _mxic.cmd || r[1] == HID_Const.HID_CMD_MXIC_Command_Error)
                    {
                        lock (_mxic)
                        {
                            _mxic.ok = r[1] == _mxic.cmd;
                            _mxic.error = !_mxic.ok;
                            _mxic.data = r;
                            Monitor.Pulse(_mxic);
                        }
                    }
                }
            }
            else if (_vt == VendorType.FT260)
            {
                if (r[0] >= 0xF0 && r[0] <= 0xFE)
                {
                    data = new byte[r[1]];
                    Array.Copy(r, 2, data, 0, data.Length);
                }
            }
            else if (_vt == VendorType.AWTX_enduro)
            {
                if (r.Length >= 3 && r[0] == 0x08 && r[1] == 0x80)
                {
                    data = new byte[r[2]];
                    Array.Copy(r, 3, data, 0, data.Length);
                }
            }
            if (data != null && _onData != null)
            {
                _onData(data);
            }
        }

        /// <summary>
        /// Sends frame bytes to the device, split into as many reports as the board kind needs.
        /// </summary>
        public void write(byte[] data)
        {
            if (!_isConnected) throw new Exception("HID is not connected.");
            if (_vt == VendorType.AWTXh || _vt == VendorType.YSTech)
            {
                foreach (byte[] piece in split(data, _outLen - 5))
                {
                    sendHoltek(0x80, piece);
                }
            }
            else if (_vt == VendorType.AWTXm)
            {
                if (!_isMxicApp) throw new Exception("USB chip is not in APP mode.");
                foreach (byte[] piece in split(data, _outLen - 3))
                {
                    List<byte> l = new List<byte>();
                    l.Add((byte)piece.Length);
                    l.AddRange(piece);
                    sendMxic(0x80, l.ToArray());
                }
            }
            else if (_vt == VendorType.FT260)
            {
                foreach (byte[] piece in split(data, 60))
                {
                    byte[] report = new byte[_outLen];
                    report[0] = 0xFE;
                    report[1] = (byte)piece.Length;
                    Array.Copy(piece, 0, report, 2, piece.Length);
                    writeReport(report);
                }
            }
            else if (_vt == VendorType.AWTX_enduro)
            {
                if (data.Length > _outLen - 3)
                {
                    throw new Exception("HID package should not transmit size greater than " + (_outLen - 3) + " or " + data.Length);
                }
                byte[] report = new byte[_outLen];
                report[0] = 0x08;
                report[1] = 0x80;
                report[2] = (byte)data.Length;
                Array.Copy(data, 0, report, 3, data.Length);
                writeReport(report);
            }
        }

        private static List<byte[]> split(byte[] data, int size)
        {
            List<byte[]> list = new List<byte[]>();
            for (int i = 0; i < data.Length; i += size)
            {
                byte[] b = new byte[Math.Min(size, data.Length - i)];
                Array.Copy(data, i, b, 0, b.Length);
                list.Add(b);
            }
            return list;
        }

        private void writeReport(byte[] report)
        {
            int n;
            if (!HID_WIN.WriteFile(_h, report, report.Length, out n, IntPtr.Zero))
            {
                dropHandle();
                throw new Exception("HID write failed.");
            }
        }

        /// <summary>
        /// Holtek command report: report id, command, payload length, CRC-16 (low byte first, taken
        /// with the CRC bytes zero), payload padded to the report length. The status report read
        /// back must carry 'O'; 'F' is retried up to three times.
        /// </summary>
        private byte[] sendHoltek(byte cmd, byte[] payload)
        {
            byte id = (byte)(_inLen == 64 ? 0x02 : 0x00);
            byte[] report = new byte[_inLen];
            report[0] = id;
            report[1] = cmd;
            report[2] = (byte)payload.Length;
            Array.Copy(payload, 0, report, 5, payload.Length);
            byte[] crc = BitConverter.GetBytes(crc16(report));
            report[3] = crc[0];
            report[4] = crc[1];
            while (true)
            {
                writeReport(report);
                byte[] res = new byte[_inLen];
                res[0] = id;
                if (!HID_WIN.HidD_GetInputReport(_h, res, res.Length))
                {
                    dropHandle();
                    throw new Exception("Read from HID failed.");
                }
                if (res[1] == (byte)'O')
                {
                    _retry = 0;
                    return res;
                }
                if (res[1] == (byte)'F' && _retry < 3)
                {
                    _retry++;
                    _log.log("HID retry " + _retry);
                    Thread.Sleep(50);
                    continue;
                }
                throw new Exception("HID result = " + res[1].ToString("X2") + " is not 'O'.");
            }
        }

        /// <summary>
        /// CRC-16, polynomial 0x1021, start 0, no reflection: "123456789" gives 0x31C3.
        /// </summary>
        public static ushort crc16(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// MXIC command report: 0x01, command, arguments padded to the report length. Data (0x80)
        /// waits for an 'O' status report; other commands wait for their answer in the read thread.
        /// </summary>
        private void sendMxic(byte cmd, byte[] args)
        {
            if (args.Length > _outLen - 2)
            {
                throw new Exception("Data Length max " + _outLen);
            }
            _mxic.reset(cmd);
            byte[] report = new byte[_outLen];
            report[0] = 0x01;
            report[1] = cmd;
            Array.Copy(args, 0, report, 2, args.Length);
            writeReport(report);
            if (cmd != 0x80) return;
            DateTime start = DateTime.Now;
            byte[] res = new byte[64];
            while (true)
            {
                res[0] = 0x01;
                if (HID_WIN.HidD_GetInputReport(_h, res, res.Length) && res[0] == (byte)'O')
                {
                    _retry = 0;
                    return;
                }
                if (DateTime.Now.Subtract(start).TotalMilliseconds > 3000)
                {
                    if (_retry < 3)
                    {
                        _retry++;
                        sendMxic(cmd, args);
                        return;
                    }
                    throw new Exception("No response from HID.");
                }
                Thread.Sleep(1);
            }
        }

        private byte[] mxicCommand(byte cmd, byte[] args, int timeout = 3000)
        {
            sendMxic(cmd, args);
            if (!_mxic.wait(timeout) || _mxic.data == null || _mxic.data.Length < 4)
            {
                throw new Exception("No response from HID.");
            }
            byte[] r = new byte[_mxic.data[2]];
            Array.Copy(_mxic.data, 3, r, 0, r.Length);
            return r;
        }

        public string ystech_read_fw_version()
        {
            byte[] result = sendHoltek(HID_Const.HID_CMD_HOLTEK_READ_FW_VERSION, new byte[] { 1 });
            List<byte> data = new List<byte>();
            for (int i = 2; i < result.Length && result[i] != 0; i++)
            {
                data.Add(result[i]);
            }
            return Encoding.UTF8.GetString(data.ToArray());
        }

        public void cynovik_DFU_mode(bool is_enter)
        {
            sendHoltek(HID_Const.HID_CMD_HOLTEK_DFU_MODE, new byte[] { (byte)(is_enter ? 1 : 2) });
        }

        public void ystech_DFU_mode(bool is_enter)
        {
            sendHoltek(HID_Const.HID_CMD_HOLTEK_DFU_MODE, new byte[] { (byte)(is_enter ? 1 : 2) });
        }

        public void TELNELIX_SetDFUmode(bool is_enter)
        {
            MXIC_SetDFUmode(is_enter);
        }

        public bool MXIC_GetMode_IsAPP()
        {
            byte[] r = mxicCommand(HID_Const.HID_CMD_MXIC_Get_Mode, new byte[] { 0x00 }, 1000);
            _isMxicApp = r.Length > 0 && r[0] == 0x01;
            return _isMxicApp;
        }

        public void MXIC_SetMode_APP(bool is_app)
        {
            mxicCommand(HID_Const.HID_CMD_MXIC_Switch_Mode, new byte[] { 0x01, (byte)(is_app ? 0x01 : 0x00) });
        }

        public void MXIC_SetDFUmode(bool is_enter)
        {
            mxicCommand(HID_Const.HID_CMD_MXIC_Set_DFU_mode, new byte[] { 1, (byte)(is_enter ? 0x01 : 0x00) });
        }

        public byte[] MXIC_FW_Version()
        {
            return mxicCommand(HID_Const.HID_CMD_MXIC_FW_Version, new byte[] { 0x00 });
        }

        public byte[] MXIC_ISP_MTP_Read(ushort address, byte read_length)
        {
            List<byte> p = new List<byte>();
            p.Add(3);
            p.AddRange(BitConverter.GetBytes(address));
            p.Add(read_length);
            return mxicCommand(HID_Const.HID_CMD_MXIC_ISP_MTP_Read, p.ToArray());
        }

        public void MXIC_ISP_MTP_Write(ushort address, byte[] data)
        {
            List<byte> p = new List<byte>();
            p.Add((byte)(2 + data.Length));
            p.AddRange(BitConverter.GetBytes(address));
            p.AddRange(data);
            mxicCommand(HID_Const.HID_CMD_MXIC_ISP_MTP_Write, p.ToArray());
        }

        public byte[] MXIC_Register_Read(ushort address)
        {
            List<byte> p = new List<byte>();
            p.Add(2);
            p.AddRange(BitConverter.GetBytes(address));
            return mxicCommand(HID_Const.HID_CMD_MXIC_Register_Read, p.ToArray());
        }

        public void MXIC_Register_Write(ushort address, byte[] data)
        {
            List<byte> p = new List<byte>();
            p.Add((byte)(2 + data.Length));
            p.AddRange(BitConverter.GetBytes(address));
            p.AddRange(data);
            mxicCommand(HID_Const.HID_CMD_MXIC_Register_Write, p.ToArray());
        }

        /// <summary>
        /// Writes a 0x6000-byte USB chip image from 0x1F00 up, 32 bytes a command;
        /// MxicImageProgress counts the bytes written.
        /// </summary>
        public void MXIC_WriteImage(byte[] image)
        {
            MxicImageProgress = 0;
            if (image == null || image.Length != 0x6000) throw new Exception("image length error !!!");
            for (int addr = 0x1F00; addr < image.Length; addr += 32)
            {
                byte[] buf = new byte[Math.Min(32, image.Length - addr)];
                Array.Copy(image, addr, buf, 0, buf.Length);
                MXIC_ISP_MTP_Write((ushort)addr, buf);
                MxicImageProgress = addr + buf.Length - 0x1F00;
            }
        }

        //FT260
        public void ftdi_ConfigureUART(uint baudrate)
        {
            byte[] b = BitConverter.GetBytes(baudrate);
            byte[] report = new byte[64];
            report[0] = 0xA1;
            report[1] = 0x41;
            report[2] = 1; // flow control
            Array.Copy(b, 0, report, 3, 4);
            report[7] = 8; // data bits
            setFeature(report, "ftdi_ConfigureUART");
        }

        public void ftdi_GetUARTSettings()
        {
            byte[] report = new byte[64];
            report[0] = 0xE2;
            if (!HID_WIN.HidD_GetFeature(_h, report, report.Length)) throw new Exception("ftdi_GetUARTSettings failed.");
            _log.log("UART settings: flow=" + report[1] + " baud=" + BitConverter.ToUInt32(report, 2) + " bits=" + report[6] + " parity=" + report[7] + " stop=" + report[8]);
        }

        public void ftdi_Enable_UART_DCD_RI(bool enable)
        {
            byte[] report = new byte[64];
            report[0] = 0xA1;
            report[1] = 0x07;
            report[2] = (byte)(enable ? 1 : 0);
            setFeature(report, "ftdi_Enable_UART_DCD_RI");
        }

        /// <summary>
        /// Drives GPIO 0x10 low (on) or high (off) to keep the MCU behind the bridge awake.
        /// </summary>
        public void ftdi_keep_MCU_alive(bool is_on)
        {
            ftdi_Enable_UART_DCD_RI(false);
            ftdi_SetGPIO(0x10, is_on, !is_on);
            if (is_on) Thread.Sleep(500);
        }

        private void ftdi_SetGPIO(uint mask, bool output, bool high)
        {
            byte[] report = new byte[64];
            report[0] = 0xB0;
            if (!HID_WIN.HidD_GetFeature(_h, report, report.Length)) throw new Exception("READ GPIO failed.");
            uint value = (uint)(report[1] | (report[3] << 8));
            uint dir = (uint)(report[2] | (report[4] << 8));
            value = (value & ~mask) | (high ? mask : 0);
            dir = (dir & ~mask) | (output ? mask : 0);
            byte[] w = new byte[64];
            w[0] = 0xB0;
            w[1] = (byte)(value & 0xFF);
            w[2] = (byte)(dir & 0xFF);
            w[3] = (byte)(value >> 8);
            w[4] = (byte)(dir >> 8);
            setFeature(w, "ftdi_SetGPIO");
        }

        private void setFeature(byte[] report, string name)
        {
            if (!HID_WIN.HidD_SetFeature(_h, report, report.Length)) throw new Exception(name + " failed.");
        }
    }
}
