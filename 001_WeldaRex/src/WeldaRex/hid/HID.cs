/*
 * Drives composer devices over USB HID in one of several report protocols chosen by VendorType.
 * Connecting opens the path, sizes every frame from the HID caps' report lengths, wraps the handle
 * in a stream and starts a chain of asynchronous reads whose callback parses each report for the
 * current kind and hands payloads to subscribed handlers. AWTXh commands carry a CRC and read
 * their reply at once, AWTXm commands wait on a reply slot, RTK requests use output and feature
 * reports with a worker thread, and FT260 uses feature reports. A failed transfer drops the
 * connection; close undoes device-side modes before releasing stream and handle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace WeldaRex.hid
{
    /// <summary>
    /// Communicates with composer devices over USB HID.
    /// </summary>
    public class HID
    {
        /// <summary>
        /// Log from LogBinMsg.getLog(), used for every frame written or read, each protocol step
        /// and each caught error.
        /// </summary>
        private LogBinMsg _AuthenticationDatabase = LogBinMsg.getLog();

        /// <summary>
        /// Vendor and product IDs of the current device, exposed as VID and PID; they stay 0 until
        /// a connect overload that takes IDs, or connect(path, vt), sets them.
        /// </summary>
        private ushort interceptorDatabase = 0;
        private ushort _StubDatabase = 0;
        /// <summary>
        /// Protocol of the open device. write, SearchParams, close and the read callback all branch
        /// on it; with none, write sends nothing and SearchParams throws.
        /// </summary>
        private VendorType _RepositoryDatabase = VendorType.none;

        public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Path last opened by connect(string) or connect(path, vt); reconnect opens this path
        /// again.
        /// </summary>
        private string _RegDatabase;
        /// <summary>
        /// Stream over the native handle. Null means no usable connection: EnableParams,
        /// RestartParams and ValidateParams refuse to write, and the read callback drops its
        /// buffer.
        /// </summary>
        private Stream modelDatabase;

        /// <summary>
        /// Native handle used by every HidD_ call; it is IntPtr.Zero after DestroyParams or close.
        /// </summary>
        private IntPtr _MessageDatabase;
        /// <summary>
        /// Connected flag behind IsConnected. The read callback re-arms only while it is true, so
        /// clearing it ends the read chain.
        /// </summary>
        private bool _ProccesorDatabase = false;
        /// <summary>
        /// IsScanning flag; when true the RTK worker wakes every second to poll input even when no
        /// write pulsed it.
        /// </summary>
        private bool facadeDatabase = false;
        /// <summary>
        /// Keeps the RTK worker loop running; SetDecorator sets it and close clears it.
        /// </summary>
        private bool managerDatabase = false;
        /// <summary>
        /// Monitor the RTK worker waits on; SortDecorator and close pulse it.
        /// </summary>
        private object _TokenDatabase = new object();
        private Thread utilsDatabase;
        /// <summary>
        /// Time of the last RTK feature read. SortDecorator drains pending input before sending
        /// when more than one second has passed since.
        /// </summary>
        private DateTime methodDatabase = DateTime.Now;
        /// <summary>
        /// Receives payloads stripped of their protocol headers, from the read callback and from
        /// RTK feature reads; in WriteDecorator a true return ends the read loop.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MethodDatabaseComp _ReponseDatabase;
        /// <summary>
        /// Receives each raw input buffer from the read chain before any parsing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DescriptorResolverFilter registryDatabase;

        /// <summary>
        /// Output report length from the HID caps, returned by AwakeDecorator; it sizes writes and
        /// the piece sizes in write.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_ContextDatabase = 0;
        /// <summary>
        /// Input report length from the HID caps, returned by MapDecorator; it sizes reads and
        /// EnableParams frames.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int classDatabase = 0;
        /// <summary>
        /// While true, frames sent and received are recorded as text lines in m_AlgoDatabase for
        /// ListParams.
        /// </summary>
        private bool m_IndexerDatabase = false;
        private List<string> m_AlgoDatabase = new List<string>();
        /// <summary>
        /// Records whether automatic mode was turned on, so close turns it off again.
        /// </summary>
        private bool requestDatabase = false;
        /// <summary>
        /// Which mode an AWTXhm device answered in last; SearchParams tries that mode first on the
        /// next connect.
        /// </summary>
        private VendorType bridgeDatabase = VendorType.AWTXh;
        /// <summary>
        /// Retry count for no_response in EnableParams and ValidateParams; it returns to 0 after a
        /// successful exchange and in connect(path, vt).
        /// </summary>
        private int m_MapperDatabase = 0;
        /// <summary>
        /// APP mode as last read by MXIC_GetMode_IsAPP; write refuses AWTXm transfers while it is
        /// false.
        /// </summary>
        private bool factoryDatabase = true;
        /// <summary>
        /// Progress of MXIC_WriteImage, in bytes.
        /// </summary>
        public int m_TaskDatabase = 0;
        /// <summary>
        /// Reply slot for AWTXm commands, filled by ConnectParams and waited on by the MXIC_
        /// methods.
        /// </summary>
        private AdvisorRoleModel definitionDatabase = new AdvisorRoleModel();
        /// <summary>
        /// Lock that keeps RTK output reports and RTK feature reads from running at the same time.
        /// </summary>
        private object m_ProcDatabase = new object();
        /// <summary>
        /// Loop flag for WriteDecorator. Clearing it outside m_ProcDatabase makes a running read
        /// loop stop at its next check, so the thread that cleared it can then take the lock.
        /// </summary>
        private bool issuerError = true;
        /// <summary>
        /// Reply slot for RTK requests, filled by the read callback when a report starting with
        /// 0x06 arrives.
        /// </summary>
        private MockCandidate _ResolverError = new MockCandidate();

        /// <summary>
        /// Handler type for payloads; its bool result matters only in WriteDecorator.
        /// </summary>
        public delegate bool MethodDatabaseComp(byte[] data);
        /// <summary>
        /// Handler type for raw input buffers; its result is not used.
        /// </summary>
        public delegate bool DescriptorResolverFilter(byte[] data);

        /// <summary>
        /// Selects the report protocol. AWTXhm has no protocol of its own: SearchParams probes
        /// AWTXm and AWTXh on the path and keeps whichever answers.
        /// </summary>
        public enum VendorType
        {
            AWTXh,
            RTK,
            FT260,
            AWTXm,
            AWTX_enduro,
            AWTXhm,
            none,
            // DeviceObj and ConnectObj name these two kinds; nothing here connects them.
            RenteRa,
            YSTech
        }
        public ushort VID
        {
            get { return interceptorDatabase; }
        }
        public ushort PID
        {
            get { return _StubDatabase; }
        }
        // DeviceObj skips the file system table on the dock (HID_LIST.isLogiDock).
        public bool _is_logi_dock
        {
            get { return HID_LIST.isLogiDock(interceptorDatabase, _StubDatabase); }
        }
        public VendorType getVendorType()
        {
            return _RepositoryDatabase;
        }
        /// <summary>
        /// Adds a payload handler; every subscriber runs, and a multicast delegate returns the last
        /// handler's result to WriteDecorator.
        /// </summary>
        public void addDataHandler(MethodDatabaseComp handler)
        {
            _ReponseDatabase += handler;
        }
        public void removeDataHandler(MethodDatabaseComp handler)
        {
            _ReponseDatabase -= handler;
        }
        /// <summary>
        /// Adds a raw-buffer handler with +=; QueryDecorator below removes one with -=.
        /// </summary>
        public void RemoveDecorator(DescriptorResolverFilter handler)
        {
            registryDatabase += handler;
        }
        public void QueryDecorator(DescriptorResolverFilter handler)
        {
            registryDatabase -= handler;
        }
        /// <summary>
        /// Output report length taken from the caps when the device was opened.
        /// </summary>
        public int AwakeDecorator()
        {
            return m_ContextDatabase;
        }
        private void LoginDecorator(int valuemax)
        {
            m_ContextDatabase = valuemax;
        }
        /// <summary>
        /// Input report length taken from the caps when the device was opened.
        /// </summary>
        public int MapDecorator()
        {
            return classDatabase;
        }
        private void ForgotDecorator(int endv)
        {
            classDatabase = endv;
        }
        public bool IsConnected
        {
            get { return _ProccesorDatabase; }
        }
        public bool IsScanning
        {
            get { return facadeDatabase; }
            set { facadeDatabase = value; }
        }
        /// <summary>
        /// Starts a fresh capture of frame text lines; ListParams ends it.
        /// </summary>
        public void ExcludeParams()
        {
            m_IndexerDatabase = true;
            m_AlgoDatabase.Clear();
        }
        /// <summary>
        /// Returns the captured lines joined with newlines, then stops capture and empties the
        /// list, so each capture can be read only once.
        /// </summary>
        public string ListParams()
        {
            StringBuilder sb = new StringBuilder();
            foreach(string s in m_AlgoDatabase)
            {
                sb.Append(s).Append(Environment.NewLine);
            }
            m_IndexerDatabase = false;
            m_AlgoDatabase.Clear();
            return sb.ToString();
        }
        /// <summary>
        /// Transmit setup through HID channel. It will separate into several pieces send-able.
        /// </summary>
        public void write(byte[] res, string pred = "")
        {
            // Only these five kinds send anything; others fall through silently. After
            // SearchParams an AWTXhm device is held as AWTXm or AWTXh, so its writes take one of
            // those branches.
            if (_RepositoryDatabase == VendorType.AWTXh)
            {
                // Pieces of AwakeDecorator()-5 bytes, since EnableParams adds five header bytes:
                // report ID, command, length and two CRC bytes. Each piece waits for its reply
                // before the next goes out.
                List<List<byte>> algo_collect = Utils.formBatch(res, AwakeDecorator() - 5, false);
                foreach (List<byte> subpack in algo_collect)
                {
                    EnableParams(0x80, subpack.ToArray());
                }
            }
            else if (_RepositoryDatabase == VendorType.AWTXm)
            {
                // AWTXm setup transfers need APP mode as last read by MXIC_GetMode_IsAPP.
                if (factoryDatabase == false) throw new Exception("Arduino package must be done.");
                List<List<byte>> algo_collect = Utils.formBatch(res, AwakeDecorator() - 3, false);
                foreach (List<byte> subpack in algo_collect)
                {
                    // Each piece carries its own length byte. With a 64-byte output report, a
                    // 61-byte piece plus this byte is 62, and ValidateParams adds 0x01 and 0x80 to
                    // make exactly 64.
                    subpack.Insert(0, (byte)subpack.Count);
                    ValidateParams(0x80, subpack.ToArray());
                }
            }
            else if (_RepositoryDatabase == VendorType.RTK)
            {
                // RTK data goes out as one request; pred labels its errors and the capture.
                SortDecorator(res, pred);
            }
            else if (_RepositoryDatabase == VendorType.FT260)
            {
                // 60-byte pieces plus the two header bytes RunParams adds fill the 62-byte report
                // that OrderParams insists on.
                List<List<byte>> algo_collect = Utils.formBatch(res, 60, false);
                foreach (List<byte> subpack in algo_collect)
                {
                    RunParams(subpack.ToArray());
                }
            }
            else if (_RepositoryDatabase == VendorType.AWTX_enduro)
            {
                // An enduro transfer must fit one report after its three header bytes; with a
                // 64-byte output report the limit is 61 bytes.
                if (res.Length > AwakeDecorator() - 3)
                {
                    throw new Exception("Arduino package should not transmit size greater than " + (AwakeDecorator() - 3) + " or " + res.Length);
                }
                List<List<byte>> algo_collect = Utils.formBatch(res, AwakeDecorator() - 3, false);
                foreach (List<byte> subpack in algo_collect)
                {
                    // RestartParams pads this frame with zeros to the output report length and
                    // waits for no reply.
                    List<byte> set = new List<byte>();
                    set.Add(8);
                    set.Add(0x80);
                    set.Add((byte)subpack.Count);
                    set.AddRange(subpack.ToArray());
                    RestartParams(set.ToArray());
                }
            }
        }
        /// <summary>
        /// Sends command 0x86 with exactly two bytes and waits for its reply through EnableParams;
        /// a failure there drops the connection.
        /// </summary>
        public void InstantiateParams(byte[] i)
        {
            if (i == null || i.Length != 2) throw new Exception("enable must be a 2-byte array.");
            _AuthenticationDatabase.log("set_current_pin_value = " + BitConverter.ToString(i));
            EnableParams(0x86, i);
            _AuthenticationDatabase.log("OK");
        }
        /// <summary>
        /// Same exchange as InstantiateParams, with command 0x87.
        /// </summary>
        public void TestParams(byte[] def)
        {
            if (def == null || def.Length != 2) throw new Exception("enable must be a 2-byte array.");
            _AuthenticationDatabase.log("set_previous_pin_value = " + BitConverter.ToString(def));
            EnableParams(0x87, def);
            _AuthenticationDatabase.log("OK");
        }

        /// <summary>
        /// The UTF-8 byte count, not the character count, must be 1 to 60; EnableParams sends that
        /// count as the frame's length byte.
        /// </summary>
        public void ystech_set_usb_name(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            if (bytes.Length < 1 || bytes.Length > 60) throw new Exception("The length of name must be 1~60");
            _AuthenticationDatabase.log("ystech_set_usb_name = " + name);
            EnableParams(0x88, bytes);
            _AuthenticationDatabase.log("OK");
        }
        /// <summary>
        /// Command 0x84 with one byte 1. The reply is the raw input report: byte 0 is the report
        /// ID, byte 1 the 'O' status, and the text runs from byte 2 to the first zero byte or the
        /// end. ChangeParams uses this read as the AWTXh handshake.
        /// </summary>
        public string ystech_read_fw_version()
        {
            _AuthenticationDatabase.log("ystech_read_fw_version");
            byte b = 1;
            byte[] result = EnableParams(0x84, new byte[] { b });
            List<byte> data = new List<byte>();
            for (int i = 2; i < result.Length; i++)
            {
                if (result[i] == 0)
                {
                    break;
                }
                data.Add(result[i]);
            }
            return Encoding.UTF8.GetString(data.ToArray());
        }
        /// <summary>
        /// Command 0x85 with 2 when isreference is true, else 1. close sends true on AWTXh;
        /// PublishParams sends false for firmware 1.0.20 and later.
        /// </summary>
        public void FlushParams(bool isreference)
        {
            _AuthenticationDatabase.log("ystech_switch_to_ISP = " + isreference.ToString());
            byte b = (byte)(isreference ? 2 : 1);
            EnableParams(0x85, new byte[] { b });
            _AuthenticationDatabase.log(isreference ? "OK" : "YES");
        }
        /// <summary>
        /// Command 0x82 with 1 when loadconfig is true, else 2.
        /// </summary>
        public void ReadParams(bool loadconfig)
        {
            byte b = (byte)( loadconfig  ? 1 : 2);
            EnableParams(0x82, new byte[] { b });
            _AuthenticationDatabase.log(loadconfig ? "OKOK" : "OK");
        }

        /// <summary>
        /// Does nothing unless the kind is AWTXh; otherwise sends command 0x81 with 1 for true or 2
        /// for false. requestDatabase is updated only after the exchange succeeds.
        /// </summary>
        internal void ystech_DFU_mode(bool testres)
        {
            if (getVendorType() != VendorType.AWTXh)
                return;
            _AuthenticationDatabase.log("ystech_set_Automatic_Mode = "+testres.ToString());
            byte b = (byte)(testres ? 1 : 2);
            EnableParams(0x81, new byte[] { b });
            _AuthenticationDatabase.log(testres ? "OK" : "YES");
            requestDatabase = testres;
        }
        // The DFU-mode calls DeviceObj.beforeOTA/afterOTA make for AWTXh and RenteRa.
        public void cynovik_DFU_mode(bool is_enter) { ystech_DFU_mode(is_enter); }
        /// <summary>
        /// Forwards to MXIC_SetDFUmode, the AWTXm sub-command 0x42.
        /// </summary>
        public void TELNELIX_SetDFUmode(bool is_enter) { MXIC_SetDFUmode(is_enter); }
        /// <summary>
        /// Sends one AWTXh command frame and returns the reply report. The frame is exactly
        /// MapDecorator() bytes: report ID, command, payload length, two CRC bytes, then the
        /// payload zero-padded. The reply is read synchronously through CalculateParams, so the
        /// caller gets it directly and not through the read callback.
        /// </summary>
        private byte[] EnableParams(byte versionident, byte[] caller)
        {
            // caller must fit in MapDecorator()-5 bytes, 59 with a 64-byte input report; a longer
            // array makes Array.Copy throw.
            byte[] augview = new byte[MapDecorator() - 5];
            Array.Copy(caller, augview, caller.Length);

            byte b = (byte)0;
            // Report ID 0x02 for 64-byte reports and 0 otherwise; CalculateParams reads with the
            // same rule.
            if (MapDecorator() == 64)
            {
                b = (byte)0x02;
            }

            List<byte> algo_insert = new List<byte>();
            algo_insert.Add(b);
            algo_insert.Add(versionident);
            algo_insert.Add((byte)caller.Length);
            // Two zero placeholders, so the CRC is computed over the frame with its CRC field at
            // zero; the result then overwrites them.
            algo_insert.AddRange(new byte[2]);
            algo_insert.AddRange(augview);
            ushort myCRC = InsertParams(algo_insert.ToArray());
            // BitConverter uses the machine's byte order, so on a little-endian host the low CRC
            // byte lands at index 3.
            byte[] ptrs = BitConverter.GetBytes(myCRC);
            algo_insert[3] = ptrs[0];
            algo_insert[4] = ptrs[1];
            byte[] header = algo_insert.ToArray();
            _AuthenticationDatabase.log("WrData : " + BitConverter.ToString(header));

            try
            {
                if (modelDatabase == null) throw new Exception("Composer is not connected.");
                modelDatabase.Write(header, 0, header.Length);
                if (m_IndexerDatabase)
                {
                    if (m_AlgoDatabase.Count > 0) m_AlgoDatabase.Add("");
                    m_AlgoDatabase.Add("setting >>> " + BitConverter.ToString(header).Replace("-", " "));
                }
                // The reply is read right after the write; an 'F' status comes back as the
                // no_response message handled below.
                byte[] result = CalculateParams(false);
                m_MapperDatabase = 0;
                return result;
            }
            catch (Win32Exception mm)
            {
                // Every transfer failure drops the handle and stream through DestroyParams, so the
                // caller must connect again before further commands.
                _AuthenticationDatabase.writeError(mm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (SEHException lf)
            {
                LogBinMsg.getLog().log("Error Code : " + lf.ErrorCode);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + lf.Message);
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);

                // Only the 'F' reply is retried, up to three times 50 ms apart by calling this
                // method again, so a command that never succeeds is written four times. The
                // deepest call's wrapped exception passes back up through every level unchanged.
                if (e.Message != null && e.Message.Equals("no_response") && m_MapperDatabase < 3)
                {
                    Thread.Sleep(50);
                    m_MapperDatabase++;
                    _AuthenticationDatabase.log("setting retry " + m_MapperDatabase);
                    return EnableParams(versionident, caller);
                }
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + e.Message);
            }
        }

        /// <summary>
        /// Polls for an input report about every millisecond until one starts with 'O' or identZ
        /// milliseconds pass. Reports without 'O' are skipped, not failed. On timeout it throws
        /// no_response if no report was ever read, otherwise an error naming byte 0 of the last
        /// report.
        /// </summary>
        public byte[] InterruptParams(int identZ = 3000)
        {
            byte[] currResult = null;

            DateTime outers = DateTime.Now;
            int timethrshold = -1;
            while (true)
            {
                timethrshold++;
                if (DateTime.Now.Subtract(outers).TotalMilliseconds > identZ)
                {
                    if (currResult == null)
                        throw new VELROVIO.AW_Exception(VELROVIO.AW_ErrorCode.no_response);
                    throw new VELROVIO.AW_Exception("Wrong Algo : " + currResult[0].ToString("X2") + " is not AW/AWT protocol.");
                }
                Thread.Sleep(1);
                currResult = CheckParams();
                if (currResult == null)
                {
                    continue;
                }
                if (currResult[0] == (byte)'O')
                {
                    return currResult;
                }
            }
        }

        /// <summary>
        /// Reads input report 0x01 into a 64-byte buffer whatever the caps length; a failed call
        /// returns null, which InterruptParams treats as nothing yet.
        /// </summary>
        public byte[] CheckParams()
        {
            byte[] page = new byte[64];
            page[0] = 0x01;
            bool flag = HID_WIN.HidD_GetInputReport(_MessageDatabase, page, page.Length);
            if (m_IndexerDatabase & flag)
            {
                m_AlgoDatabase.Add("received >>> " + BitConverter.ToString(page).Replace("-", " "));
            }
            if (flag) return page;
            return null;
        }


        /// <summary>
        /// Read a byte array from stream
        /// </summary>
        public byte[] CalculateParams(bool nolast = false)
        {
            // Byte 1 of the reply is the status: 'O' returns the report, 'F' throws no_response
            // for EnableParams to retry, and anything else is read once more with nolast set, so
            // two unexpected replies in a row throw. For example 02 4F ... returns at once, while
            // 02 00 ... followed by 02 4F ... returns the second report.
            byte[] usefile = new byte[MapDecorator()];
            usefile[0] = 0x00;
            if (MapDecorator() == 64)
            {
                usefile[0] = 0x02;
            }
            bool result = HID_WIN.HidD_GetInputReport(_MessageDatabase, usefile, usefile.Length);
            _AuthenticationDatabase.log("readResponse Reault : " + result.ToString());
            _AuthenticationDatabase.log("RdData : " + BitConverter.ToString(usefile));
            if (!result)
                throw new Exception("Read form Composer failed.");
            if (m_IndexerDatabase)
            {
                m_AlgoDatabase.Add("received >>> " + BitConverter.ToString(usefile).Replace("-", " "));
            }
            if (usefile[1] == 0x4F)
            { //'O'
                return usefile;
            }
            else if (usefile[1] == 0x46)
            { //'F'
                throw new Exception("no_response");
            }
            //else if this is the first error code, get another response to see if it's the correct error code
            else
            {
                if (nolast)
                {
                    throw new Exception("Tool result = " + usefile[1].ToString("X2") + " is not AW/AWT protocol.");
                }
                _AuthenticationDatabase.log("usefile[1] = " + usefile[1].ToString("X2") + " is not 'O', 'F'. Get a response again.");
                return CalculateParams(true);
            }
        }

        /// <summary>
        /// MSB-first CRC-16 with polynomial 0x1021 (4129), start value 0 and no final XOR; the
        /// 256-entry table is rebuilt on every call. Worked numbers: an empty array gives 0, and
        /// the single byte 0x01 gives table[1] = 0x1021, because the bit walk shifts 0x0100 until
        /// it reaches 0x8000 and XORs the polynomial once.
        /// </summary>
        private static ushort InsertParams(byte[] data)
        {
            ushort polynomial = 4129;
            ushort[] table = new ushort[256];
            ushort crc = 0;
            for (int n = 0; n < table.Length; ++n)
            {
                ushort value = 0;
                ushort temp = (ushort)(n << 8);

                for (int bit = 0; bit < 8; ++bit)
                {
                    if (((value ^ temp) & 0x8000) != 0)
                        value = (ushort)((value << 1) ^ polynomial);
                    else
                        value <<= 1;

                    temp <<= 1;
                }
                table[n] = value;
            }

            for (int k = 0; k < data.Length; ++k)
            {
                // The high byte of the CRC XOR the next data byte picks the table entry, and the
                // cast to ushort drops bits shifted past 16.
                crc = (ushort)((crc << 8) ^ table[(crc >> 8) ^ (255 & data[k])]);
            }
            return crc;
        }

        /// <summary>
        /// Closes, then reopens _RegDatabase with the kind still held in _RepositoryDatabase, since
        /// close leaves the kind unchanged.
        /// </summary>
        public void reconnect()
        {
            _AuthenticationDatabase.log("ComposerV55.reconnect()");
            close();
            _AuthenticationDatabase.log("ComposerV55.close() DONE.");
            SearchParams(_RegDatabase);
            _AuthenticationDatabase.log("ComposerV55.connect() DONE.");
        }

        /// <summary>
        /// Accepts only a path whose caps map to AWTXm, AWTXh, AWTXhm or RTK; any other kind, or a
        /// path with no caps, throws. VID and PID are left as they were.
        /// </summary>
        public void connect_auto_select(string path)
        {
            HID_LIST.HID_Info pdp = HID_LIST.getCaps(path);
            if (pdp == null) throw new Exception("Composer is not connected.");
            VendorType vt = HID_LIST.getVendorType(pdp);
            if (vt == VendorType.AWTXm || vt == VendorType.AWTXh || vt == VendorType.AWTXhm || vt == VendorType.RTK)
            {
            }
            else
            {
                throw new Exception("Composer is not connected.");
            }
            _RepositoryDatabase = vt;
            SearchParams(pdp.Path);
            _AuthenticationDatabase.log("Composer is connected => " + pdp.Path);
        }
        /// <summary>
        /// Tries each listed device with matching IDs whose kind is AWTXm, AWTXh, AWTXhm or RTK and
        /// stops at the first that connects. If every candidate fails, the last exception is
        /// rethrown; if none matched, it throws only when no connection is currently flagged.
        /// </summary>
        public void connect_auto_select(ushort vid, ushort pid)
        {
            _AuthenticationDatabase.log("ComposerV55.connect_auto_select()");
            this.interceptorDatabase = vid;
            this._StubDatabase = pid;

            List<HID_LIST.HID_Info> items = HID_LIST.GetHidDeviceAllListInfo();
            Exception cx = null;
            foreach (HID_LIST.HID_Info i in items)
            {
                if (i.VID != vid) { continue; }
                if (i.PID != pid) { continue; }
                VendorType vt = HID_LIST.getVendorType(i);
                if (vt == VendorType.AWTXm || vt == VendorType.AWTXh || vt == VendorType.AWTXhm || vt == VendorType.RTK)
                {
                }
                else
                {
                    continue;
                }
                string path = i.Path;
                _AuthenticationDatabase.log("Load Composer => " + path);
                try
                {
                    // The kind must be set before SearchParams, which branches on it.
                    this._RepositoryDatabase = vt;
                    SearchParams(path);
                    _AuthenticationDatabase.log("Composer is connected => " + path);
                    return;
                }
                catch (Exception ar)
                {
                    _AuthenticationDatabase.writeError(ar);
                    cx = ar;
                }
            }
            if (cx != null) throw cx;
            if (!_ProccesorDatabase) throw new Exception("Composer is not connected.");
        }

        /// <summary>
        /// Like connect_auto_select, but the device kind must equal vt and, when serial_number is
        /// non-empty, the serial number must match exactly. The kind is stored before the scan, so
        /// it stays vt even when nothing matches.
        /// </summary>
        public void connect(ushort vid, ushort pid, VendorType vt, string serial_number = null)
        {
            this._RepositoryDatabase = vt;
            this.interceptorDatabase = vid;
            this._StubDatabase = pid;

            List<HID_LIST.HID_Info> items = HID_LIST.GetHidDeviceAllListInfo();
            Exception cx = null;
            foreach (HID_LIST.HID_Info i in items)
            {
                if (i.VID != vid) { continue; }
                if (i.PID != pid) { continue; }
                if (serial_number != null && serial_number.Length > 0)
                {
                    if (!i.SerialNumber.Equals(serial_number))
                    {
                        continue;
                    }
                }
                if (HID_LIST.getVendorType(i) != vt) { continue; }
                string path = i.Path;
                _AuthenticationDatabase.log("Load Composer => " + path);
                try
                {
                    SearchParams(path);
                    _AuthenticationDatabase.log("Composer is connected => " + path);
                    return;
                }
                catch (Exception ar)
                {
                    _AuthenticationDatabase.writeError(ar);
                    cx = ar;
                }
            }
            if (cx != null) throw cx;
            if (!_ProccesorDatabase) throw new Exception("Composer is not connected.");
        }

        public void connect(string path, VendorType vt)
        {
            // With VendorType.none the kind is read from the path.
            if (vt == VendorType.none)
            {
                this._RepositoryDatabase = HID_LIST.getVendorType(path);
            }
            else
            {
                this._RepositoryDatabase = vt;
            }

            this._RegDatabase = path;
            HID_WIN.getVidPidFromPath(path, out this.interceptorDatabase, out this._StubDatabase);
            // The retry counter starts at 0, so this connection gets the full three retries.
            this.m_MapperDatabase = 0;
            SearchParams(path);
        }
        /// <summary>
        /// Opens ident by the rules of the current kind. AWTXh also checks the firmware version,
        /// RTK also sends the 'remove' request but only logs its failure so the connection stays
        /// open, and AWTXhm probes both modes. none, RenteRa and YSTech throw.
        /// </summary>
        private void SearchParams(string ident)
        {
            if (_RepositoryDatabase == VendorType.AWTXh)
            {
                connect(ident);
                PublishParams(ident);
            }
            else if (_RepositoryDatabase == VendorType.RTK)
            {
                SetDecorator(ident);
                try
                {
                    // Cleared before taking the lock so the worker that SetDecorator just started
                    // leaves any read loop and the lock comes free.
                    issuerError = false;

                    lock (m_ProcDatabase)
                    {
                        PrepareDecorator(true);
                    }
                }
                catch (Exception ex)
                {
                    _AuthenticationDatabase.writeError(ex);
                }
            }
            else if (_RepositoryDatabase == VendorType.FT260)
            {
                OrderParams(ident);
            }
            else if (_RepositoryDatabase == VendorType.AWTXm)
            {
                connect(ident);
            }
            else if (_RepositoryDatabase == VendorType.AWTX_enduro)
            {
                connect(ident);
            }
            else if (_RepositoryDatabase == VendorType.AWTXhm)
            {
                // The mode that answered last goes first, with a one-second pause before the
                // other. An exception from connect inside a try passes straight out, so the second
                // mode is tried only when the open works but the probe fails.
                if(bridgeDatabase == VendorType.AWTXm)
                {
                    if (tryConnect_AWTXm(ident)) return;
                    Thread.Sleep(1000);
                    if (tryConnect_AWTXh(ident)) return;
                }
                else if(bridgeDatabase == VendorType.AWTXh)
                {
                    if (tryConnect_AWTXh(ident)) return;
                    Thread.Sleep(1000);
                    if (tryConnect_AWTXm(ident)) return;
                }
                // Both probes failed; _RepositoryDatabase is left at the mode tried last.
                throw new Exception("Failed to handshake Composer.");
            }
            else
            {
                throw new Exception("The connection " + _RepositoryDatabase.ToString() + " is not supported.");
            }
        }
        /// <summary>
        /// Opens the path as AWTXm and probes it with MXIC_GetMode_IsAPP, which also sets
        /// factoryDatabase.
        /// </summary>
        private bool tryConnect_AWTXm(string path)
        {
            _AuthenticationDatabase.log("try2whs AWTXm");
            this._RepositoryDatabase = VendorType.AWTXm;
            connect(path);
            if (CompareParams())
            {
                bridgeDatabase = VendorType.AWTXm;
                return true;
            }
            // The other mode connects anew on the same path, so this handle and its read go.
            DestroyParams(_MessageDatabase);
            return false;
        }
        /// <summary>
        /// Opens the path as AWTXh and probes it by reading the firmware version; on success
        /// PublishParams reads it again and applies the version rule.
        /// </summary>
        private bool tryConnect_AWTXh(string path)
        {
            _AuthenticationDatabase.log("try2whs AWTXh");
            this._RepositoryDatabase = VendorType.AWTXh;
            connect(path);
            if (ChangeParams())
            {
                PublishParams(path);
                bridgeDatabase = VendorType.AWTXh;
                return true;
            }
            DestroyParams(_MessageDatabase);
            return false;
        }
        /// <summary>
        /// AWTXm probe: any exception, a timeout included, is logged and becomes false.
        /// </summary>
        private bool CompareParams()
        {
            try
            {
                MXIC_GetMode_IsAPP();
                return true;
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
            }
            return false;
        }
        /// <summary>
        /// AWTXh probe, with the same exception rule.
        /// </summary>
        private bool ChangeParams()
        {
            try
            {
                ystech_read_fw_version();
                return true;
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
            }
            return false;
        }
        /// <summary>
        /// Firmware at or above 1.0.20 by ReflectParams gets FlushParams(false); older firmware
        /// gets nothing. Any failure, an unparsable version included, closes the device and
        /// rethrows, so SearchParams fails too.
        /// </summary>
        private void PublishParams(string task)
        {
            try
            {
                string algopath = ystech_read_fw_version();
                _AuthenticationDatabase.log("fw version: " + algopath);

                uint req = ReflectParams(algopath);
                if (req >= ReflectParams("1.0.20"))
                {
                    FlushParams(false);
                }
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError("Not compatible with this composere tool. " + e.Message);
                close();
                throw e;
            }
        }

        /// <summary>
        /// Turns a dotted version into one number: one leading non-digit is dropped, and each part
        /// is multiplied by 10 to the power of its distance from the end. For "1.0.20", three parts
        /// give 1*1000 + 0*100 + 20*10 = 1200; "v1.0.21" gives 1210 and "1.1.0" gives 1100. An
        /// empty string throws at first[0], and a non-numeric part throws from Convert.ToInt32.
        /// </summary>
        public static uint ReflectParams(string first)
        {
            if (!char.IsDigit(first[0]))
            {
                first = first.Substring(1);
            }
            string[] parts = first.Split('.');
            uint total = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                total += (uint)(Convert.ToInt32(parts[i]) * Math.Pow(10, parts.Length - i));
            }
            return total;
        }

        /// <summary>
        /// Logs both report lengths from the caps.
        /// </summary>
        private void UpdateParams(HID_WIN.HIDP_CAPS value)
        {
            _AuthenticationDatabase.log("command :: " + value.InputReportByteLength);
            _AuthenticationDatabase.log("Rule(Size) :: " + value.OutputReportByteLength);
        }

        /// <summary>
        /// Opens the path and sets up the stream and read chain shared by the AWTX kinds. Any
        /// failure runs close and rethrows the error wrapped in a new Exception.
        /// </summary>
        public void connect(string path)
        {
            try
            {
                this._RegDatabase = path;
                // OrderParams and SetDecorator open their paths with the same arguments.
                IntPtr test = HID_WIN.CreateFile(path, 0xC0000000u, 0u, 0u, 3u, 0x40000000u, 0u);
                // INVALID_HANDLE_VALUE holds -1, the value the Win32 API returns for a failed open.
                if (HID.INVALID_HANDLE_VALUE == test) throw new Exception("Invalid handle.");
                IntPtr unit1;
                HID_WIN.HIDP_CAPS pacclient;
                // The preparsed data is freed right after the caps are read; only the two lengths
                // are kept.
                HID_WIN.HidD_GetPreparsedData(test, out unit1);
                HID_WIN.HidP_GetCaps(unit1, out pacclient);
                HID_WIN.HidD_FreePreparsedData(unit1);

                // The caps give two lengths. OutputReportByteLength becomes AwakeDecorator(), used
                // for writes and packet splitting. InputReportByteLength becomes MapDecorator(),
                // used for reads and EnableParams frames.
                LoginDecorator(pacclient.OutputReportByteLength);
                ForgotDecorator(pacclient.InputReportByteLength);
                UpdateParams(pacclient);
                // ownsHandle is false, so closing this FileStream does not close the native
                // handle; close and DestroyParams close it through _MessageDatabase. The
                // stream is asynchronous so VisitParams can keep a read pending.
                this.modelDatabase = HidStream.Open(test, MapDecorator());
                // Set before the first read so the callback's finally block keeps re-arming.
                this._ProccesorDatabase = true;
                VisitParams();
                // Stored only after the read chain starts; the HidD_ calls, such as the reply read
                // in EnableParams, need this line to have run.
                this._MessageDatabase = test;
                _AuthenticationDatabase.log("Load Composer => " + _RegDatabase);
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
                close();
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                close();
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (SEHException lf)
            {
                _AuthenticationDatabase.writeError(lf);
                close();
                throw new Exception("Error Code : " + lf.Message);
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
                close();
                throw new Exception("Error Code : " + kk.Message);
            }
        }

        /// <summary>
        /// Drops the connection without the device-side steps of close. It closes the native
        /// handle, clears the flag that keeps the read chain going, and forgets the stream, which
        /// does not own the handle.
        /// </summary>
        private void DestroyParams(IntPtr last)
        {
            HID_WIN.CloseHandleX(last);
            _ProccesorDatabase = false;
            modelDatabase = null;
            // The closed value is forgotten, so close cannot close it again after the system
            // has handed it to another open.
            _MessageDatabase = IntPtr.Zero;
        }

        /// <summary>
        /// Runs the device-side teardown for the current kind, then releases stream and handle.
        /// Each step logs its own error instead of throwing, so later steps still run, and a second
        /// call finds the handle already zeroed.
        /// </summary>
        public void close()
        {
            if (_RepositoryDatabase == VendorType.RTK)
            {
                try
                {
                    // The 'restart' request goes out only while connected, under the same lock as
                    // other RTK output, after clearing the loop flag so the worker yields the
                    // lock.
                    if (_ProccesorDatabase)
                    {
                        issuerError = false;
                        lock (m_ProcDatabase)
                        {
                            PrepareDecorator(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _AuthenticationDatabase.writeError(ex);
                }
                // Stops the worker: the flag is cleared first, then the pulse wakes it from an
                // untimed wait so it sees the flag and exits.
                managerDatabase = false;
                lock (_TokenDatabase)
                {
                    Monitor.Pulse(_TokenDatabase);
                }
            }
            else if (_RepositoryDatabase == VendorType.FT260)
            {
                try
                {
                    // FT260 teardown: puts the keep-alive bits in their off state, then sends the
                    // 0xA1/0x03 feature report.
                    ftdi_keep_MCU_alive(false);
                    InvokeParams();
                }
                catch(Exception ex)
                {
                    _AuthenticationDatabase.writeError(ex);
                }
            }

            // Cleared before the stream closes so the read callback stops re-arming; the AWTXh
            // commands below still work, because EnableParams reads its replies synchronously.
            _ProccesorDatabase = false;
            if (modelDatabase != null)
            {
                try
                {
                    // Only AWTXh sends device commands here: first 0x85 with 2, then automatic
                    // mode off when it was turned on.
                    if (_RepositoryDatabase == VendorType.AWTXh)
                    {
                        FlushParams(true);
                    }
                }
                catch (Exception ex)
                {
                    _AuthenticationDatabase.writeError(ex);
                }
                try
                {
                    if (_RepositoryDatabase == VendorType.AWTXh)
                    {
                        // Automatic mode is switched off only if ystech_DFU_mode(true) turned it on.
                        if (requestDatabase)
                        {
                            ystech_DFU_mode(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _AuthenticationDatabase.writeError(ex);
                }

                try
                {
                    // Checked again because a failed FlushParams or ystech_DFU_mode above runs
                    // DestroyParams, which sets modelDatabase to null.
                    if (modelDatabase != null) modelDatabase.Close();
                    _AuthenticationDatabase.log("Close Composer.");
                }
                catch (Exception kk)
                {
                    _AuthenticationDatabase.writeError(kk);
                }
            }
            // Also clears the stream when the block above was skipped or its Close threw.
            modelDatabase = null;
            try
            {
                HID_WIN.CloseHandleX(_MessageDatabase);
                // Forgotten as in DestroyParams, so a second close does not close the value again.
                _MessageDatabase = IntPtr.Zero;
                _AuthenticationDatabase.log("Release Handle.");
            }
            catch (SEHException lf)
            {
                _AuthenticationDatabase.log("Error Code : " + lf.ErrorCode);
                _AuthenticationDatabase.writeError(lf);
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
            }
        }


        /// <summary>
        /// Starts one asynchronous read of an input-report-sized buffer and passes the buffer as
        /// state so NewParams can parse it; NewParams calls this again after each report, forming a
        /// chain. An ObjectDisposedException means the stream is already closed and is only logged;
        /// other errors close the device.
        /// </summary>
        private void VisitParams()
        {
            try
            {
                byte[] blockmodel = new byte[MapDecorator()];
                modelDatabase.BeginRead(blockmodel, 0, blockmodel.Length, new AsyncCallback(NewParams), blockmodel);
            }
            catch (ObjectDisposedException tt)
            {
                Console.WriteLine(tt.Message);
                _AuthenticationDatabase.writeError(tt);
            }
            catch (IOException oo)
            {
                _AuthenticationDatabase.writeError(oo);
                close();
            }
            catch (SEHException ll)
            {
                _AuthenticationDatabase.log("Error Code : " + ll.ErrorCode);
                _AuthenticationDatabase.writeError(ll);
                close();
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
                close();
            }
        }

        /// <summary>
        /// Completion callback for each read, run on the thread that finishes the read, not the
        /// caller's. It passes the raw buffer on, then parses by kind: a length byte and payload
        /// for AWTXh, FT260 and enduro, ConnectParams for AWTXm, and a reply flag for RTK. Errors
        /// are only logged, and finally starts the next read while still connected.
        /// </summary>
        private void NewParams(IAsyncResult def)
        {
            byte[] param = (byte[])def.AsyncState;
            try
            {
                if (param == null) return;
                // A null stream means close already ran, so the buffer is dropped and finally does
                // not re-arm either.
                if (modelDatabase == null) return;
                // EndRead rethrows any read error; its byte count is not used, so the whole buffer
                // is parsed.
                modelDatabase.EndRead(def);
                registryDatabase?.Invoke(param);
                _AuthenticationDatabase.log("ReadBuffer : " + BitConverter.ToString(param));
                // An empty buffer, from a zero input length, has nothing to parse.
                if (param.Length == 0) return;

                if (_RepositoryDatabase == VendorType.RTK)
                {
                    // 0x06 marks an RTK reply, and byte 1 equal to 0x5A counts as success. The
                    // flags are set before the pulse, so a waiter woken by it sees them.
                    if (param[0] == 0x06)
                    {
                        _ResolverError._ValCandidate = true;
                        _ResolverError._PrinterCandidate = param[1] == 0x5A;
                        lock (_ResolverError)
                        {
                            Monitor.Pulse(_ResolverError);
                        }
                    }
                    
                }
                else if (_RepositoryDatabase == VendorType.AWTXh)
                {
                    if (param[0] == 0x00 || param[0] == 0x02)
                    { // "Standard OT write and read" or "Stacking OT write and read".
                        // If the length byte is larger than the bytes after it, Array.Copy throws,
                        // the report is dropped with a log entry, and the chain continues.
                        int argsize = param[1];
                        byte[] usecontent = new byte[argsize];
                        Array.Copy(param, 2, usecontent, 0, usecontent.Length);
                        _ReponseDatabase?.Invoke(usecontent);
                        if (m_IndexerDatabase)
                        {
                            m_AlgoDatabase.Add("response <<< " + BitConverter.ToString(usecontent).Replace("-", " "));
                        }
                    }
                }
                else if (_RepositoryDatabase == VendorType.AWTXm)
                {
                    ConnectParams(param);
                }
                else if (_RepositoryDatabase == VendorType.FT260)
                {
                    // Report IDs 0xF0 through 0xFE carry FT260 data, with the length at byte 1;
                    // 0xFE is also the header RunParams writes.
                    if (param[0] >= 0xF0 && param[0] <= 0xFE)
                    {
                        byte realcode = param[1];
                        byte[] newaccept = new byte[realcode];
                        Array.Copy(param, 2, newaccept, 0, newaccept.Length);
                        _AuthenticationDatabase.log("FT260 recv :: " + BitConverter.ToString(newaccept));
                        _ReponseDatabase?.Invoke(newaccept);
                    }
                }
                else if (_RepositoryDatabase == VendorType.AWTX_enduro)
                {
                    // Same 08 80 length header that write uses for enduro.
                    if (param[0] == 0x08 && param[1] == 0x80)
                    { // "Standard OT write and read" or "Stacking OT write and read".
                        // The enduro length sits at byte 2 and the payload starts at byte 3.
                        byte orgsize = param[2];
                        byte[] newtypes = new byte[orgsize];
                        Array.Copy(param, 3, newtypes, 0, newtypes.Length);
                        _ReponseDatabase?.Invoke(newtypes);
                    }
                }
                else return;
            }
            catch (Win32Exception mm)
            {
                LogBinMsg.getLog().writeError(mm);
            }
            catch (AccessViolationException xm)
            {
                LogBinMsg.getLog().writeError(xm);
            }
            catch (SEHException lf)
            {
                LogBinMsg.getLog().log("Error Code : " + lf.ErrorCode);
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
            finally
            {
                try
                {
                    // Re-arms only while connected and the stream exists, which is how close and
                    // DestroyParams end the chain.
                    if (_ProccesorDatabase && modelDatabase != null)
                    {
                        VisitParams();
                    }
                }
                catch (Exception ee) // non-cls exceptions are getting wrapped inside RuntimeWrappedException
                {
                    Console.WriteLine(ee.Message);
                    Console.WriteLine(ee.StackTrace);
                }
            }
        }

        /// <summary>
        /// Runs a fixed FT260 exercise on each device with the vendor and product IDs set here
        /// whose path contains MI_01. Each is opened, queried, configured, sent ten 60-byte data
        /// reports, has bit 0x10 toggled and bit 0x20 read back, then closed; an error is logged
        /// and the loop moves to the next path. One HID object serves all paths in turn.
        /// </summary>
        public static void PostParams()
        {
            LogBinMsg log = LogBinMsg.getLog();

            uint vendor_id = 0x0403;
            uint product_id = 0x6030;

            List<string> algoing = HID_WIN.CountProduct(vendor_id, product_id);
            HID tool = new HID();

            foreach (string path in algoing)
            {
                if (path.IndexOf("MI_01") == -1) { continue; }
                try
                {
                    log.log("--------------Test Composer-------------");
                    log.log("Connecting...  " + path);
                    tool.OrderParams(path);
                    log.log("Connecting...  " + path + " Done.");
                    uint att = tool.CalcParams();
                    log.log("Firmware Version = " + att.ToString("X2"));
                    log.log("--------------funcA.Scan All-------------");
                    tool.ftdi_GetSystemStatus();
                    log.log("--------------funcB.Stop General I/O-------------");
                    tool.ftdi_ConfigureUART(3250000);
                    log.log("--------------funcA.Scan All-------------");
                    tool.ftdi_GetSystemStatus();
                    log.log("--------------funcC.Blinking-------------");
                    tool.ftdi_GetUARTSettings();
                    byte[] buf = new byte[60];
                    for (int i = 0; i < buf.Length; i++) buf[i] = (byte)(i);
                    for (int i = 0; i < 10; i++)
                    {
                        // Byte 0 holds the pass number, 1 to 10, so each report differs.
                        buf[0] = (byte)(i + 1);
                        tool.RunParams(buf);
                    }
                    Thread.Sleep(3000);

                    tool.StopParams(16, true);
                    // Ten on/off cycles of bit 16 in the bytes 0/2 value, 10 ms apart.
                    for (int i = 0; i < 10; i++)
                    {
                        tool.ConcatParams(16, true);
                        Thread.Sleep(10);
                        tool.ConcatParams(16, false);
                        Thread.Sleep(10);
                    }
                    tool.ConcatParams(16, true);
                    tool.StopParams(32, false);
                    // Reads bit 32 back through InitParams and logs it as 1 or 0.
                    bool r321 = tool.InitParams(32);
                    log.log("level == " + (r321 ? 1 : 0));
                    tool.close();
                    log.log("-----------End------------   " + path);
                }
                catch (Exception ee)
                {
                    log.writeError(ee);
                }
            }
        }
        /// <summary>
        /// The UART DCD/RI disable always goes out first. With is_on, bit 0x10 is set through
        /// StopParams, cleared through ConcatParams, and then it waits 500 ms. Without is_on it
        /// does the opposite. close calls it with false when an FT260 disconnects.
        /// </summary>
        public void ftdi_keep_MCU_alive(bool is_on)
        {
            _AuthenticationDatabase.log("WDT :: ");
            ftdi_Enable_UART_DCD_RI(false);
            if (is_on)
            {
                StopParams(0x00010, true);
                ConcatParams(0x00010, false);
                Thread.Sleep(500);
            }
            else
            {
                StopParams(0x00010, false);
                ConcatParams(0x00010, true);
            }
        }
        /// <summary>
        /// Sets feature report 0xA1 with sub-code 0x07 and 1 or 0; a failed set throws.
        /// </summary>
        public void ftdi_Enable_UART_DCD_RI(bool enable)
        {
            _AuthenticationDatabase.log("EnByte :: ");
            byte[] algoing = new byte[64];
            algoing[0] = 0xA1;
            algoing[1] = 0x07;
            algoing[2] = enable ? (byte)1 : (byte)0;
            bool flag = HID_WIN.HidD_SetFeature(_MessageDatabase, algoing, algoing.Length);
            _AuthenticationDatabase.log("Result :: " + flag.ToString());
            if (flag)
            {
                _AuthenticationDatabase.log("BufferOut :: " + BitConverter.ToString(algoing));
            }
            else throw new Exception("FT260 ftdi_Enable_UART_DCD_RI failed.");
        }

        public void RunParams(byte[] last)
        {
            // Writes one FT260 data report: 0xFE, the data length, then the data, zero-padded to
            // the output report length. The check counts the two header bytes, so with 62-byte
            // reports at most 60 data bytes fit, matching write's pieces.
            if (last.Length + 2 > AwakeDecorator())
                throw new Exception("Setup must have length <= " + MapDecorator());
            byte[] algo_insert = new byte[AwakeDecorator()];
            algo_insert[0] = 0xFE;
            algo_insert[1] = (byte)last.Length;
            for (int i = 0; i < last.Length; i++)
            {
                algo_insert[i + 2] = last[i];
            }

            // Written straight to the stream with no reply wait; replies arrive through NewParams.
            modelDatabase.Write(algo_insert, 0, algo_insert.Length);

            _AuthenticationDatabase.log("WrData : " + BitConverter.ToString(algo_insert));
        }

        /// <summary>
        /// Reads feature report 0xE0 and logs byte 1, a 32-bit value from bytes 2 to 5, and bytes 6
        /// to 9; a failed read throws.
        /// </summary>
        public void ftdi_GetUARTSettings()
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xE0;
            bool result = HID_WIN.HidD_GetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("SEL_result :: " + result.ToString());
            _AuthenticationDatabase.log("BufferIn :: " + BitConverter.ToString(algo_insert));
            if (result)
            {
                byte dis1 = algo_insert[1];
                UInt32 dii = BitConverter.ToUInt32(algo_insert, 2);
                byte dis2 = algo_insert[6];
                byte dis3 = algo_insert[7];
                byte dis4 = algo_insert[8];
                byte dis5 = algo_insert[9];
                _AuthenticationDatabase.log("Report ID : " + dis1);
                _AuthenticationDatabase.log("GPIO : " + dii);
                _AuthenticationDatabase.log("Dimmer : " + dis2);
                _AuthenticationDatabase.log("CLKI : " + dis3);
                _AuthenticationDatabase.log("DATAI : " + dis4);
                _AuthenticationDatabase.log("INT : " + dis5);
            }
            else throw new Exception("110 failed.");
        }
        /// <summary>
        /// Read-modify-write of a 16-bit value held in bytes 1 (low) and 3 (high) of the 0xB0
        /// state: the bits in endfirst are cleared, then set again when isb is true, and all other
        /// bits keep their read value. For example endfirst 0x10 with isb true on state 00 00 00 00
        /// gives 0x0010, so byte 1 becomes 0x10 and byte 3 stays 0.
        /// </summary>
        public void StopParams(uint endfirst, bool isb)
        {
            _AuthenticationDatabase.log("StopParams :: " + endfirst.ToString("X2") + "  isb :: " + isb);
            byte[] algo_insert = DefineParams();
            UInt32 origin = (UInt32)0;
            origin = (UInt32)((UInt32)algo_insert[1] | ((UInt32)algo_insert[3] << 8));
            origin = (UInt32)((origin & ~endfirst) | (UInt32)(isb ? endfirst : 0));
            algo_insert[1] = (byte)(origin & 0xFF);
            algo_insert[3] = (byte)(origin >> 8 & 0xFF);
            AssetParams(algo_insert);
        }
        /// <summary>
        /// Same read-modify-write as StopParams, on the value formed by bytes 0 (low) and 2 (high).
        /// </summary>
        public void ConcatParams(uint insertSETUPAt, bool polclose)
        {
            _AuthenticationDatabase.log("StopParams :: " + insertSETUPAt.ToString("X2") + "  polclose :: " + polclose);
            byte[] algo_insert = DefineParams();
            UInt32 origin = (UInt32)0;
            origin = (UInt32)((UInt32)algo_insert[0] | ((UInt32)algo_insert[2] << 8));

            origin = (UInt32)((origin & ~insertSETUPAt) | (UInt32)(polclose ? insertSETUPAt : 0));
            algo_insert[0] = (byte)(origin & 0xFF);
            algo_insert[2] = (byte)(origin >> 8 & 0xFF);
            AssetParams(algo_insert);

        }
        /// <summary>
        /// True only when every bit of start_instance is set in the bytes 0/2 value that
        /// ConcatParams writes; for 32 (0x20), a byte 0 of 0x20 or 0x30 gives true and 0x10 gives
        /// false.
        /// </summary>
        public bool InitParams(uint start_instance)
        {
            byte[] algo_insert = DefineParams();

            UInt32 origin = (UInt32)0;
            origin = (UInt32)((UInt32)algo_insert[0] | ((UInt32)algo_insert[2] << 8));
            return (origin & start_instance) == start_instance;
        }
        /// <summary>
        /// Sends the first four bytes of param as feature report 0xB0; bytes past four are ignored
        /// and fewer than four throw.
        /// </summary>
        private void AssetParams(byte[] param)
        {
            _AuthenticationDatabase.log("AsBuffer :: " + BitConverter.ToString(param));

            if (param.Length < 4)
            {
                throw new Exception("Setup must have length >= 4 but " + param.Length.ToString());
            }

            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xB0;

            for (int i = 0; i < 4; i++) algo_insert[i + 1] = param[i];
            bool flag = HID_WIN.HidD_SetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("Result :: " + flag.ToString());
            if (flag)
            {
                _AuthenticationDatabase.log("BufferOut :: " + BitConverter.ToString(algo_insert));
            }
            else
                throw new Exception("ASSET failed.");
        }
        /// <summary>
        /// Reads feature report 0xB0 and returns its bytes 1 to 4, the four-byte state that
        /// StopParams, ConcatParams and InitParams work on; a failed read throws.
        /// </summary>
        private byte[] DefineParams()
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xB0;
            bool result = HID_WIN.HidD_GetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("ReAsError :: " + result.ToString());
            if (result)
            {
                _AuthenticationDatabase.log("BufferIn :: " + BitConverter.ToString(algo_insert));

                byte res0 = algo_insert[1];
                byte res1 = algo_insert[2];
                byte res2 = algo_insert[3];
                byte res3 = algo_insert[4];

                _AuthenticationDatabase.log("CASC_ 12 34 78 : " + res0.ToString("X2"));
                _AuthenticationDatabase.log("CASC_ < 56 78 90 : " + res1.ToString("X2"));
                _AuthenticationDatabase.log("DUNT_ 12 34 78 : " + res2.ToString("X2"));
                _AuthenticationDatabase.log("DUNT_ >> 56 78 90: " + res3.ToString("X2"));
            }
            else throw new Exception("READ CASCADE and INTERRPUT configuration failed.");

            byte[] creator = new byte[4];
            for (int i = 0; i < 4; i++) creator[i] = algo_insert[i + 1];
            return creator;
        }

        /// <summary>
        /// Sets feature report 0xA1 with sub-code 0x03 and value 0; on FT260, close sends it after
        /// the keep-alive bits.
        /// </summary>
        public void InvokeParams()
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xA1;
            algo_insert[1] = 0x03;
            algo_insert[2] = 0x00;
            bool flag = HID_WIN.HidD_SetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("Result :: " + flag.ToString());
            if (flag)
            {
                _AuthenticationDatabase.log("BufferOut :: " + BitConverter.ToString(algo_insert));
            }
            else
                throw new Exception("PIN_OPEN_DRAIN failed.");
        }

        /// <summary>
        /// Specify the length of 254-teminated OTAPP buffer that sends.
        /// </summary>
        public void ftdi_ConfigureUART(uint ressize = 3250000)
        {
            // Sets feature report 0xA1 with sub-code 0x41: byte 2 is 1, bytes 3 to 6 hold ressize
            // in the machine's byte order, and bytes 7 to 10 hold the fixed values 8, 0, 0, 0. The
            // default 3250000 is 0x00319750, which a little-endian host sends as 50 97 31 00.
            _AuthenticationDatabase.log("ftdi_ConfigureUART :: " + ressize);

            byte IsoP = (byte)1;
            _AuthenticationDatabase.log("IMch :: " + IsoP);

            byte[] test = BitConverter.GetBytes(ressize);
            byte clk_div = (byte)8;  //Range: 1~127
            byte pre_divu = (byte)0;
            byte Int_endn = (byte)0;   //0: Falling edge sample, 1: Falling edge timeout
            byte Int_stif = (byte)0;   //Specify if interrupt function(s) should be enabled.

            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xA1;
            algo_insert[1] = 0x41;
            algo_insert[2] = IsoP;

            //Update FrameSize
            algo_insert[3] = test[0];
            algo_insert[4] = test[1];
            algo_insert[5] = test[2];
            algo_insert[6] = test[3];

            algo_insert[7] = clk_div;
            algo_insert[8] = pre_divu;
            algo_insert[9] = Int_endn;
            algo_insert[10] = Int_stif;
            bool flag = HID_WIN.HidD_SetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("Result :: " + flag.ToString());
            if (flag)
            {
                _AuthenticationDatabase.log("BufferOut :: " + BitConverter.ToString(algo_insert));
            }
            else
                throw new Exception("system_register_special_port failed.");
        }

        /// <summary>
        /// Sets feature report 0xA1 with sub-code 0x01 and the given byte; a failed set throws.
        /// </summary>
        public void CountParams(byte initX)
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xA1;
            algo_insert[1] = 0x01;
            algo_insert[2] = initX; //UART_IO
            bool flag = HID_WIN.HidD_SetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("Result :: " + flag.ToString());
            if (flag)
            {
                _AuthenticationDatabase.log("BufferOut :: " + BitConverter.ToString(algo_insert));
            }
            else
                throw new Exception("system_register_special_port failed.");
        }
        /// <summary>
        /// Reads feature report 0xA1 and logs bytes 1 to 14 one per line; a failed read throws.
        /// </summary>
        public void ftdi_GetSystemStatus()
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xA1;//get_msg_specifier_rsp
            bool result = HID_WIN.HidD_GetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("BtSt :: " + result.ToString());
            if (result)
            {
                _AuthenticationDatabase.log("BufferIn :: " + BitConverter.ToString(algo_insert));

                byte Report = algo_insert[1];
                byte Clock = algo_insert[2];
                byte IOLS = algo_insert[3];
                byte GPIO = algo_insert[4];
                byte baskIO = algo_insert[5];
                byte IOEN = algo_insert[6];
                byte Parameter = algo_insert[7];
                byte Dimmer = algo_insert[8];
                byte cliSet = algo_insert[9];
                byte Dout = algo_insert[10];
                byte bash_DOUT = algo_insert[11];
                byte min_DOUT = algo_insert[12];
                byte ErrorMessage = algo_insert[13];
                byte _Success = algo_insert[14];
                _AuthenticationDatabase.log("Report ID : " + Report);
                _AuthenticationDatabase.log("Clock : " + Clock);
                _AuthenticationDatabase.log("IOLS : " + IOLS);
                _AuthenticationDatabase.log("GPIO : " + GPIO);
                _AuthenticationDatabase.log("baskIO : " + baskIO);
                _AuthenticationDatabase.log("IOEN : " + IOEN);
                _AuthenticationDatabase.log("Parameter : " + Parameter);
                _AuthenticationDatabase.log("Dimmer : " + Dimmer);
                _AuthenticationDatabase.log("cliSet : " + cliSet);
                _AuthenticationDatabase.log("Dout : " + Dout);
                _AuthenticationDatabase.log("bash_DOUT : " + bash_DOUT);
                _AuthenticationDatabase.log("bash_DOUT : " + bash_DOUT);
                _AuthenticationDatabase.log("min_DOUT : " + min_DOUT);
                _AuthenticationDatabase.log("ErrorMessage : " + ErrorMessage);
                _AuthenticationDatabase.log("Success : " + _Success);
            }
            else
                throw new Exception("GetSystemStatus failed.");
        }
        /// <summary>
        /// Reads feature report 0xA0 and returns bytes 1 to 4 as a 32-bit value in the machine's
        /// byte order.
        /// </summary>
        public uint CalcParams()
        {
            byte[] algo_insert = new byte[64];
            algo_insert[0] = 0xA0;
            bool result = HID_WIN.HidD_GetFeature(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("ChipAlgo :: " + result.ToString());
            if (result)
            {
                _AuthenticationDatabase.log("BufferIn :: " + BitConverter.ToString(algo_insert));
                return BitConverter.ToUInt32(algo_insert, 1);
            }
            else
                throw new Exception("ChipVendorID failed.");
        }

        /// <summary>
        /// Opens an FT260 path in the same order as connect(string), but refuses any device whose
        /// report lengths are not both 62 and leaves _RegDatabase unchanged.
        /// </summary>
        public void OrderParams(string def)
        {
            try
            {
                // The kind is set first, so a failure below runs the FT260 branch of close.
                this._RepositoryDatabase = VendorType.FT260;
                IntPtr test = HID_WIN.CreateFile(def, 0xC0000000u, 0u, 0u, 3u, 0x40000000u, 0u);
                if (HID.INVALID_HANDLE_VALUE == test) throw new Exception("Invalid handle.");
                IntPtr unit1;
                HID_WIN.HIDP_CAPS pacclient;
                HID_WIN.HidD_GetPreparsedData(test, out unit1);
                HID_WIN.HidP_GetCaps(unit1, out pacclient);
                HID_WIN.HidD_FreePreparsedData(unit1);

                LoginDecorator(pacclient.OutputReportByteLength);
                ForgotDecorator(pacclient.InputReportByteLength);
                UpdateParams(pacclient);
                // Both report lengths must be 62. The 60-byte pieces in write and the size
                // check in RunParams depend on this.
                if (AwakeDecorator() != 62 || MapDecorator() != 62)
                {
                    throw new Exception("PacketSize and PacketInSize must be 62.");
                }

                this.modelDatabase = HidStream.Open(test, MapDecorator());
                _AuthenticationDatabase.log("FileStream ready.");
                this._ProccesorDatabase = true;
                VisitParams();
                this._MessageDatabase = test;

                _AuthenticationDatabase.log("Load Composer.");
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
                close();
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                close();
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
                close();
                throw new Exception("Error Code : " + kk.Message);
            }
        }

        /// <summary>
        /// Send a packet through HID channel.
        /// Send no error message.
        /// </summary>
        /// <param name="setup">A HID packet.</param>
        public void RestartParams(byte[] setup)
        {
            try
            {
                // Shorter packets are zero-padded to the output report length and longer ones
                // throw. Nothing waits for a reply, and any failure, a null stream included, drops
                // the connection through DestroyParams.
                if (modelDatabase == null) throw new Exception("Composer is not connected.");
                if (setup == null) throw new Exception("Pass a null pointer.");
                if (setup.Length > AwakeDecorator())
                    throw new Exception("Setup must have length <= " + AwakeDecorator());
                byte[] newQue = setup;
                if (setup.Length < AwakeDecorator())
                {
                    newQue = new byte[AwakeDecorator()];
                    Array.Copy(setup, newQue, setup.Length);
                }

                _AuthenticationDatabase.log("WrData : " + BitConverter.ToString(newQue));
                modelDatabase.Write(newQue, 0, newQue.Length);
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (SEHException lf)
            {
                _AuthenticationDatabase.log("Error Code : " + lf.ErrorCode);
                _AuthenticationDatabase.writeError(lf);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + lf.Message);
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + e.Message);
            }
        }

        /// <summary>
        /// Write a command to the OT channel. For sub-command 0x80 it waits for the response.
        /// </summary>
        private void ValidateParams(byte maxtask, byte[] token)
        {
            // Builds an AWTXm frame of exactly AwakeDecorator() bytes: 0x01, the sub-command, then
            // the token zero-padded to AwakeDecorator()-2. Sub-command 0x80 waits here through
            // InterruptParams; every other caller waits afterwards with RestartProduct.
            if (token.Length > AwakeDecorator() - 2)
            {
                throw new Exception("Data Length max " + AwakeDecorator());
            }
            // Reset before the write so a reply arriving at once is matched, and a late reply to
            // the previous command no longer matches the awaited sub-command.
            definitionDatabase.reset(maxtask);
            byte[] newQue = new byte[AwakeDecorator() - 2];
            Array.Copy(token, newQue, token.Length);

            List<byte> colle = new List<byte>();
            colle.Add(0x01); //cmd
            colle.Add(maxtask); //sub-commnad.
            colle.AddRange(newQue);
            byte[] header = colle.ToArray(); 
            _AuthenticationDatabase.log("WrData : " + BitConverter.ToString(header));

            try
            {
                if (modelDatabase == null) throw new Exception("Composer is not connected.");
                modelDatabase.Write(header, 0, header.Length);
                if (m_IndexerDatabase)
                {
                    if (m_AlgoDatabase.Count > 0) m_AlgoDatabase.Add("");
                    m_AlgoDatabase.Add("setting >>> " + BitConverter.ToString(header).Replace("-", " "));
                }
                // 0x80 replies are data reports that ConnectParams routes to the payload handler
                // and never to the slot, so this wait polls for an 'O' report instead.
                if (maxtask == 0x80)
                {
                    InterruptParams(3000);
                    m_MapperDatabase = 0;
                }
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (SEHException lf)
            {
                LogBinMsg.getLog().log("Error Code : " + lf.ErrorCode);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + lf.Message);
            }
            catch (VELROVIO.AW_Exception e)
            {
                // Only a timeout is retried: up to three more sends 500 ms apart, through a
                // recursive call that resets the slot and resends the whole frame. This catch must
                // stay above the general one, since C# rejects a catch for a derived type placed
                // after its base.
                if (e.ErrorCode == VELROVIO.AW_ErrorCode.no_response && m_MapperDatabase < 3)
                {
                    Thread.Sleep(500);
                    m_MapperDatabase++;
                    _AuthenticationDatabase.log("setting retry " + m_MapperDatabase);
                    ValidateParams(maxtask, token);
                    return;
                }

                _AuthenticationDatabase.writeError(e);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + e.Message);
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
                DestroyParams(_MessageDatabase);
                throw new Exception("Error Code : " + e.Message);
            }
        }

        private void ConnectParams(byte[] i)
        {
            // Routes AWTXm reports that start with 0x01. Sub-command 0x80 is data, with the length
            // at byte 2 and the payload from byte 3. A report whose sub-command equals the awaited
            // one fills the slot as a success; 0xFE fills it as an error that RestartProduct turns
            // into an exception. Anything else is ignored.
            if (i.Length >= 3 && i[0] == 0x01)
            { // "Standard OT write and read" or "Stacking OT write and read".
                if (i[1] == 0x80)
                {
                    int argsize = i[2];
                    byte[] usecontent = new byte[argsize];
                    Array.Copy(i, 3, usecontent, 0, usecontent.Length);
                    _ReponseDatabase?.Invoke(usecontent);
                    if (m_IndexerDatabase)
                    {
                        m_AlgoDatabase.Add("response <<< " + BitConverter.ToString(usecontent).Replace("-", " "));
                    }
                }
                else
                {
                    if (i[1] == definitionDatabase._FilterCandidate)
                    {
                        definitionDatabase.m_GetterCandidate = true;
                        definitionDatabase.strategyCandidate = i;
                        lock (definitionDatabase) { Monitor.Pulse(definitionDatabase); }
                    }
                    else if (i[1] == 0xFE)
                    {
                        definitionDatabase.m_GetterCandidate = false;
                        definitionDatabase.callbackCandidate = true;
                        definitionDatabase.strategyCandidate = i;
                        lock (definitionDatabase) { Monitor.Pulse(definitionDatabase); }
                    }
                }
            }
        }

        /// <summary>
        /// If is APP mode, ret = true
        /// </summary>
        public bool MXIC_GetMode_IsAPP()
        {
            // Sends sub-command 0x40 and waits up to 1000 ms. Across the MXIC_ methods the first
            // token byte counts the bytes after it, here none. A timeout or a reply shorter than
            // four bytes throws the no_response text.
            _AuthenticationDatabase.log("ComposerV55::MXIC_GetMode_IsAPP");
            ValidateParams(0x40, new byte[] { 0x00 });
            if (!definitionDatabase.RestartProduct(1000)) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }

            if (definitionDatabase.strategyCandidate == null || definitionDatabase.strategyCandidate.Length < 4)
            {
                throw new Exception(ERROR1.ERR_NO_RESPONSE);
            }
            // Byte 3 is the first data byte after 0x01, the subcommand and the length. 0x01 means
            // APP mode. The result also gates AWTXm setup transfers in write.
            factoryDatabase = (definitionDatabase.strategyCandidate[3] == 0x01);
            return factoryDatabase;
        }
        public void MXIC_SetMode_APP(bool isinstance)
        {
            // Sub-command 0x41 with count 1 and the flag byte; waits up to 3000 ms.
            _AuthenticationDatabase.log("ComposerV55::MXIC_SetMode_APP " + (isinstance ? "TURN ON" : "TURN OFF"));
            byte[] header = new byte[] { 0x01, (byte)(isinstance ? 0x01 : 0x00) };
            ValidateParams(0x41, header);
            if (!definitionDatabase.RestartProduct(3000)) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }
        }
        public void FindParams(ushort ident_count, byte[] selection)
        {
            // Writes selection at ident_count with sub-command 0xC1: a count of 2 plus the data
            // length, the address in the machine's byte order, then the data. With 32-byte blocks
            // the token is 35 bytes, inside the 62 allowed for a 64-byte report.
            _AuthenticationDatabase.log("ComposerV55::MXIC_ERASE_SECTOR address = " + ident_count.ToString("X2"));
            byte[] caconvert = BitConverter.GetBytes(ident_count);
            List<byte> col = new List<byte>();
            col.Add((byte)(2 + selection.Length));
            col.AddRange(caconvert);
            col.AddRange(selection);

            ValidateParams(0xC1, col.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }
        }
        public byte[] RegisterParams()
        {
            // Reads 0x1F00 up to 0x6000 in 16-byte reads; the last starts at 0x5FF0, so that is
            // 1040 reads and 16640 bytes, each with its own command and wait.
            ushort earthbase = 0x1F00;
            byte erath_read_length = 0x10;
            List<byte> earthCol = new List<byte>();
            while (true)
            {
                if (earthbase + erath_read_length > 0x6000) { break; }
                byte[] earth = MXIC_ISP_MTP_Read(earthbase, erath_read_length);
                earthCol.AddRange(earth);
                earthbase = (ushort)(earthbase + erath_read_length);
            }
            return earthCol.ToArray();
        }
        public byte[] PrintParams()
        {
            // Reads 0x1F00 to 0x2000 in 16 reads of 16 bytes, the 256-byte range SetupParams
            // writes.
            ushort earthstart = 0x1F00;
            ushort earthend = 0x2000;
            byte erath_read_length = 0x10;
            List<byte> earthCol = new List<byte>();
            while (true)
            {
                if (earthstart + erath_read_length > earthend) { break; }
                byte[] earth = MXIC_ISP_MTP_Read(earthstart, erath_read_length);
                earthCol.AddRange(earth);
                earthstart = (ushort)(earthstart + erath_read_length);
            }
            return earthCol.ToArray();
        }

        public byte[] MXIC_ISP_MTP_Read(ushort address, byte read_length)
        {
            // Sub-command 0xC2 with count 3, the address and the read length. The result length
            // comes from reply byte 2, not from read_length, and the data starts at byte 3.
            _AuthenticationDatabase.log("MXIC_ISP_MTP_Read");
            byte[] cc = BitConverter.GetBytes(address);
            List<byte> param = new List<byte>();
            param.Add((byte)3);
            param.AddRange(cc);
            param.Add(read_length);
            
            ValidateParams(0xC2, param.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }

            if (definitionDatabase.strategyCandidate == null || definitionDatabase.strategyCandidate.Length < 4)
            {
                throw new Exception(ERROR1.ERR_NO_RESPONSE);
            }
            int i = definitionDatabase.strategyCandidate[2];
            byte[] results = new byte[i];
            Array.Copy(definitionDatabase.strategyCandidate, 3, results, 0, results.Length);
            return results;
        }

        public byte[] MXIC_Register_Read(ushort address)
        {
            // Sub-command 0xD2 with count 2 and the address; the result is taken from the reply as
            // in MXIC_ISP_MTP_Read.
            _AuthenticationDatabase.log("ComposerV55::MXIC_Register_Read");
            byte[] cc = BitConverter.GetBytes(address);
            List<byte> param = new List<byte>();
            param.Add((byte)2);
            param.AddRange(cc);
            ValidateParams(0xD2, param.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }

            if (definitionDatabase.strategyCandidate == null || definitionDatabase.strategyCandidate.Length < 4)
            {
                throw new Exception(ERROR1.ERR_NO_RESPONSE);
            }
            int i = definitionDatabase.strategyCandidate[2];
            byte[] results = new byte[i];
            Array.Copy(definitionDatabase.strategyCandidate, 3, results, 0, results.Length);
            return results;
        }

        public void MXIC_Register_Write(ushort address, byte[] DATA)
        {
            // Sub-command 0xD1 with count 2 plus the data length, the address, then the data; only
            // success is checked and no reply data is used.
            _AuthenticationDatabase.log("ComposerV55::MXIC_Register_Write");

            byte[] cc = BitConverter.GetBytes(address);
            List<byte> param = new List<byte>();
            param.Add((byte)(2 + DATA.Length));
            param.AddRange(cc);
            param.AddRange(DATA);

            ValidateParams(0xD1, param.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }
        }
        public void MXIC_SetDFUmode(bool is_enter)
        {
            // Sub-command 0x42 with count 1 and 1 to enter or 0 to leave.
            _AuthenticationDatabase.log("ComposerV55::MXIC_SetDFUmode");
            List<byte> param = new List<byte>();
            param.Add((byte)1);
            param.Add((byte)(is_enter ? 0x01 : 0x00));

            ValidateParams(0x42, param.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }
        }

        //Get MXIC firmware version.
        public byte[] MXIC_FW_Version()
        {
            // Sub-command 0x01 with a zero count; returns the reply's data bytes as sized by its
            // length byte.
            _AuthenticationDatabase.log("ComposerV55::MXIC_FW_Version");
            List<byte> param = new List<byte>();
            param.Add(0x00);
            ValidateParams(0x01, param.ToArray());
            if (!definitionDatabase.RestartProduct()) { throw new Exception(ERROR1.ERR_NO_RESPONSE); }

            if (definitionDatabase.strategyCandidate == null || definitionDatabase.strategyCandidate.Length < 4)
            {
                throw new Exception(ERROR1.ERR_NO_RESPONSE);
            }
            int i = definitionDatabase.strategyCandidate[2];
            byte[] results = new byte[i];
            Array.Copy(definitionDatabase.strategyCandidate, 3, results, 0, results.Length);
            return results;

        }

        public void SetupParams(byte[] ident)
        {
            // Takes exactly 256 bytes and writes them as eight 32-byte blocks at 0x1F00, 0x1F20
            // and so on up to 0x1FE0, each address being the stream offset plus 0x1F00.
            if (ident == null || ident.Length != 0x100) throw new Exception("setup length error !!!");
            int pack = 32;
            using (BinaryReader memory = new BinaryReader(new MemoryStream(ident)))
            {
                while (memory.BaseStream.Position < memory.BaseStream.Length)
                {
                    ushort addr = (ushort)(memory.BaseStream.Position + 0x1F00);
                    byte[] buf = memory.ReadBytes(pack);
                    FindParams(addr, buf);
                }
            }
        }

        public void MXIC_WriteImage(byte[] asset)
        {
            // Takes a full 0x6000-byte image but sends only the part from 0x1F00 to the end, where
            // the image offset is the address: 520 blocks of 32 bytes. m_TaskDatabase is 0 during
            // the first block and climbs to 16640, so after a failure it holds the bytes written
            // before it.
            m_TaskDatabase = 0;
            if (asset == null || asset.Length != 0x6000) throw new Exception("asset length error !!!");
            int pack = 32;
            using (BinaryReader memory = new BinaryReader(new MemoryStream(asset)))
            {
                memory.BaseStream.Position = 0x1f00;
                while (memory.BaseStream.Position < memory.BaseStream.Length)
                {
                    ushort addr = (ushort)memory.BaseStream.Position;
                    byte[] buf = memory.ReadBytes(pack);
                    FindParams(addr, buf);
                    m_TaskDatabase = (int)(memory.BaseStream.Position - 0x1f00);
                }
            }
        }

        /// <summary>
        /// Brings the chip into the wanted mode and returns at once if it is already there. The
        /// switch request's own error is only logged; the outcome is judged by the mode read after
        /// RevertParams reconnects, and a mismatch throws.
        /// </summary>
        public void FillParams(bool updatefirst) //check if in APP mode or DFU mode
        {
            bool m = MXIC_GetMode_IsAPP();
            if(updatefirst == m)
            {
                return;
            }
            try
            {
                MXIC_SetMode_APP(updatefirst); //go to SetDFUmode Command
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
            }

            RevertParams();

            m = MXIC_GetMode_IsAPP();
            if (updatefirst != m)
            {
                throw new Exception("DFUmode is failed. isAPP = " + (updatefirst ? "true" : "false") + ". Reset recovery mode of this chipset and begin again !!!");
            }
        }

        /// <summary>
        /// Retries CancelDecorator every 500 ms until it reconnects, throwing after 30 seconds, so
        /// about sixty tries at most.
        /// </summary>
        private void RevertParams() //get USB device enumerated
        {
            DateTime date = DateTime.Now;
            while (true)
            {
                if(CancelDecorator())
                {
                    break;
                }
                Thread.Sleep(500);
                if (DateTime.Now.Subtract(date).TotalSeconds > 30)
                {
                    throw new Exception("Not found AWTXm after long-term scanning.");
                }
            }
        }

        /// <summary>
        /// Returns false while the current connection is still flagged, so RevertParams first waits
        /// for it to drop through close or DestroyParams. Then it connects each AWTXhm-typed device
        /// path as AWTXm and returns true for the first that answers the mode probe; open errors
        /// are logged and the next path is tried.
        /// </summary>
        private bool CancelDecorator()
        {
            _AuthenticationDatabase.log("GetFlagA ::" + IsConnected);
            if (IsConnected) return false;
            Dictionary<string, string> probe = HID_LIST.GetHidDeviceByType(VendorType.AWTXhm);
            _AuthenticationDatabase.log("SETUP COUNT ::" +probe.Count);
            if (probe.Count == 0)return false;
            foreach (KeyValuePair<string, string> item in probe)
            {
                try
                {
                    string path = item.Key;
                    connect(path, VendorType.AWTXm);
                    if(CompareParams())
                    {
                        return true;
                    }
                }
                catch (Exception cs)
                {
                    _AuthenticationDatabase.writeError(cs);
                }
            }
            return false;
        }

        /// <summary>
        /// Opens an RTK path: the output report length must be 515, the handle is stored before the
        /// read chain starts, the kind is forced to RTK, and a worker thread running
        /// CreateDecorator is started. Any failure runs close and rethrows wrapped.
        /// </summary>
        public void SetDecorator(string info)
        {
            try
            {
                _AuthenticationDatabase.log("SAM :: " + info);
                IntPtr test = HID_WIN.CreateFile(info, 0xC0000000u, 0u, 0u, 3u, 0x40000000u, 0u);
                if (HID.INVALID_HANDLE_VALUE == test) throw new Exception("Invalid handle.");
                _AuthenticationDatabase.log("OPEN :: " + test.ToString());
                IntPtr unit1;
                HID_WIN.HIDP_CAPS pacclient;
                bool r = HID_WIN.HidD_GetPreparsedData(test, out unit1);
                uint i = HID_WIN.HidP_GetCaps(unit1, out pacclient);
                _AuthenticationDatabase.log("1 :: " + i.ToString());
                HID_WIN.HidD_FreePreparsedData(unit1);

                LoginDecorator(pacclient.OutputReportByteLength);
                ForgotDecorator(pacclient.InputReportByteLength);
                UpdateParams(pacclient);
                if (!(AwakeDecorator() == 515)) throw new Exception("Cannot detect RTK888 HID interface.");

                this.modelDatabase = HidStream.Open(test, MapDecorator());
                _AuthenticationDatabase.log("Open Composer.");
                this._MessageDatabase = test;

                this._ProccesorDatabase = true;
                this._RepositoryDatabase = VendorType.RTK;

                VisitParams();
                managerDatabase = true;
                // This is a foreground thread. It keeps the process alive until close clears
                // managerDatabase and wakes it.
                utilsDatabase = new Thread(new ThreadStart(this.PatchDecorator));
                utilsDatabase.Start();
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
                close();
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                close();
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
                close();
                throw new Exception("Error Code : " + kk.Message);
            }
        }
        

        /// <summary>
        /// Sends one RTK control request and waits up to 2000 ms for the 0x06 reply. removetask
        /// picks the request with byte 1 of 0x01, logged as 'remove', over the one with 0x08,
        /// 'restart'. A zero or -1 handle throws first; a 0x5A reply returns, any other reply
        /// throws 'Receive failed', and no reply throws 'Send failed'.
        /// </summary>
        public void PrepareDecorator(bool removetask)
        {
            if (_MessageDatabase == new IntPtr(0)) throw new Exception("Invalid handle.");
            if (_MessageDatabase == INVALID_HANDLE_VALUE) throw new Exception("Invalid handle.");

            byte[] removebuffer = new byte[] { 0x06, 0x01, 0x03, //report id + cmd len + packet type
                0x00, 0x00, 0x00, 0x00, //prevent recv packet size, LSB first
                0x00, 0x00//length of request header structure, LSB first
            };
            byte[] restartbuffer = new byte[] { 0x06, 0x08, 0x03, //report id + cmd len + packet type
                0x00, 0x00, 0x00, 0x00, //prevent recv packet size, LSB first
                0x00, 0x00//length of request header structure, LSB first
            };

            string cmd = (removetask ? "remove" : "restart") + " ";
            // Cleared before sending so only the reply to this request counts.
            _ResolverError.reset();
            byte[] algo_insert = removetask ? removebuffer : restartbuffer;
            // Utils.fillData is given the output report length and 0 before HidD_SetOutputReport
            // sends the request.
            algo_insert = Utils.fillData(algo_insert, AwakeDecorator(), 0);
            bool flag = HID_WIN.HidD_SetOutputReport(_MessageDatabase, algo_insert, algo_insert.Length);
            _AuthenticationDatabase.log("request begin " + cmd + " :: " + flag.ToString());
            if (!flag) throw new Exception("Sending request failed.");

            _ResolverError.ValidateProduct(2000);

            if(_ResolverError._PrinterCandidate) return;
            if (_ResolverError._ValCandidate) throw new Exception(cmd + "Receive failed " + (_ResolverError.m_StructCandidate == null ? "" : BitConverter.ToString(_ResolverError.m_StructCandidate)));
            throw new Exception(cmd + "Send failed.");
        }

        /// <summary>
        /// Reply slot for RTK requests: _ValCandidate means a reply arrived and _PrinterCandidate
        /// that it carried 0x5A.
        /// </summary>
        public class MockCandidate
        {
            public bool _PrinterCandidate = false;
            public bool _ValCandidate = false;
            public byte[] m_StructCandidate;

            public void reset()
            {
                _ValCandidate = false;
                _PrinterCandidate = false;
                m_StructCandidate = new byte[0];
            }
            /// <summary>
            /// Waits only when no reply has arrived yet. If the pulse fires between that check and
            /// the Wait, the wait runs to its timeout and the flags still give the answer
            /// afterwards.
            /// </summary>
            public void ValidateProduct(int sizeconfig = 3000)
            {
                if (!_ValCandidate)
                {
                    lock (this)
                    {
                        Monitor.Wait(this, sizeconfig);
                    }
                }
            }
        }
        /// <summary>
        /// Sends RTK data as one output report: 06 04 03, the data length as two bytes in the
        /// machine's byte order, then the data, handed to Utils.fillData with the output report
        /// length. For 3 data bytes on a little-endian host the header is 06 04 03 03 00. It then
        /// waits up to 2000 ms for the 0x06 reply and, on success, wakes the worker to read the
        /// answer.
        /// </summary>
        private void SortDecorator(byte[] i, string ord = "")
        {
            try
            {
                if (_MessageDatabase == new IntPtr(0)) throw new Exception("Invalid handle.");
                if (_MessageDatabase == INVALID_HANDLE_VALUE) throw new Exception("Invalid handle.");

                byte[] artpackbuffer = new byte[] { 0x06, 0x04, 0x03 };
                UInt16 packsize = (UInt16)i.Length;
                List<byte> dc = new List<byte>();
                dc.AddRange(artpackbuffer);
                dc.AddRange(BitConverter.GetBytes(packsize));
                dc.AddRange(i);

                _ResolverError.reset();
                byte[] algo_insert = dc.ToArray();

                // Stops any read loop the worker holds so the lock below comes free.
                issuerError = false;
                lock (m_ProcDatabase)
                {
                    // After more than a second without a feature read, input still queued is
                    // drained first; WriteDecorator(true) returns at the first empty read.
                    if (DateTime.Now.Subtract(methodDatabase).TotalSeconds > 1)
                    {
                        _AuthenticationDatabase.log("WQ Stay");
                        issuerError = true;
                        WriteDecorator(true);
                    }
                    algo_insert = Utils.fillData(algo_insert, AwakeDecorator(), 0);
                    _AuthenticationDatabase.log("WrData : " + BitConverter.ToString(algo_insert));
                    bool flag = HID_WIN.HidD_SetOutputReport(_MessageDatabase, algo_insert, algo_insert.Length);
                    // One immediate retry when the first send fails.
                    if (!flag) flag = HID_WIN.HidD_SetOutputReport(_MessageDatabase, algo_insert, algo_insert.Length);
                    _AuthenticationDatabase.log("SendOK :: " + flag.ToString());
                    if (!flag) throw new Exception("Sending request failed.");

                    _ResolverError.ValidateProduct(2000);

                    if (!_ResolverError._PrinterCandidate)
                    {
                        if (_ResolverError._ValCandidate) throw new Exception(ord + "Receive failed " + (_ResolverError.m_StructCandidate == null ? "" : BitConverter.ToString(_ResolverError.m_StructCandidate)));
                        throw new Exception(ord + "Send failed.");
                    }
                }

                if (m_IndexerDatabase)
                {
                    if (m_AlgoDatabase.Count > 0) m_AlgoDatabase.Add("");
                    m_AlgoDatabase.Add(ord);
                    m_AlgoDatabase.Add("setting >>> " + BitConverter.ToString(algo_insert).Replace("-", " "));
                }

                // The worker wakes and reads the device's answer into the payload handlers.
                lock (_TokenDatabase)
                {
                    Monitor.Pulse(_TokenDatabase);
                }

            }
            catch (Win32Exception mm)
            {
                // Any failure disconnects fully through close before rethrowing.
                _AuthenticationDatabase.writeError(mm);
                close();
                throw new Exception("Error Code : Win32Exception, " + mm.Message);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                close();
                throw new Exception("Error Code : AccessViolationException, " + xm.Message);
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
                close();
                throw new Exception("Error Code : " + kk.Message);
            }
        }

        /// <summary>
        /// Polls RTK input through feature report 0x06: the last of the 64 bytes holds the payload
        /// count and the payload starts at byte 1. Each read stamps methodDatabase. With
        /// evaluateitem set it returns at the first empty read; otherwise it reads until a handler
        /// returns true, issuerError is cleared, or 10 seconds pass. Errors are logged, and only an
        /// access violation also closes the device.
        /// </summary>
        private void WriteDecorator(bool evaluateitem)
        {
            try
            {
                byte[] convert = null;
                DateTime start = DateTime.Now;
                while (issuerError)
                {
                    convert = new byte[64];
                    convert[0] = 0x06;

                    bool flag = HID_WIN.HidD_GetFeature(_MessageDatabase, convert, convert.Length);
                    if (!flag) flag = HID_WIN.HidD_GetFeature(_MessageDatabase, convert, convert.Length);

                    int put = convert[convert.Length - 1];
                    if (!flag) throw new Exception("Read form RTK888 failed.");

                    methodDatabase = DateTime.Now;
                    if (evaluateitem && put == 0) return;
                    if (put > 0)
                    {
                        _AuthenticationDatabase.log("REC( " + flag.ToString() + " ) ::" + put.ToString());
                        _AuthenticationDatabase.log("rdrtk :: right : " + BitConverter.ToString(convert));
                        if (m_IndexerDatabase)
                        {
                            m_AlgoDatabase.Add("received >>> " + BitConverter.ToString(convert).Replace("-", " "));
                        }
                        byte[] newQue = new byte[put];
                        Array.Copy(convert, 1, newQue, 0, put);

                        if (_ReponseDatabase != null)
                        {
                            if (_ReponseDatabase(newQue))
                            {
                                break;
                            }
                        }
                    }
                    if (DateTime.Now.Subtract(start).TotalSeconds > 10) throw new Exception("HidRead no response");
                }
            }
            catch (Win32Exception mm)
            {
                _AuthenticationDatabase.writeError(mm);
            }
            catch (AccessViolationException xm)
            {
                _AuthenticationDatabase.writeError(xm);
                close();
            }
            catch (Exception kk)
            {
                _AuthenticationDatabase.writeError(kk);
            }
        }

        /// <summary>
        /// RTK worker loop: waits on _TokenDatabase, then drains input under m_ProcDatabase, until
        /// close clears managerDatabase; an exception ends the thread after being logged.
        /// </summary>
        private void CreateDecorator()
        {
            try
            {
                _AuthenticationDatabase.log("hid_thread_run");
                DateTime datetime = DateTime.Now;
                while (managerDatabase)
                {
                    // Logs at most once a second while the loop runs.
                    if (DateTime.Now.Subtract(datetime).TotalSeconds >= 1)
                    {
                        _AuthenticationDatabase.log("no write event.");
                        datetime = DateTime.Now;
                    }

                    lock (_TokenDatabase)
                    {
                        // With facadeDatabase true, the wait also ends after 1000 ms, so input is
                        // polled even without a pulse. Otherwise only SortDecorator or close
                        // wakes it. A pulse sent while this thread is not waiting is not kept, so
                        // the flag is checked again here, under the lock that close pulses with.
                        if (facadeDatabase) Monitor.Wait(_TokenDatabase, 1000);
                        else if (managerDatabase) Monitor.Wait(_TokenDatabase);
                    }
                    // Checked again after the wait, because close clears the flag and then pulses.
                    if (managerDatabase)
                    {
                        lock (m_ProcDatabase)
                        {
                            // Set under the lock, so the drain runs until a handler finishes, 10
                            // seconds pass, or another thread clears it to take the lock.
                            issuerError = true;
                            WriteDecorator(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _AuthenticationDatabase.writeError(e);
            }
            finally
            {
                _AuthenticationDatabase.log("hid_thread_event_set");
            }
        }

        /// <summary>
        /// Thread entry point that SetDecorator starts.
        /// </summary>
        private void PatchDecorator()
        {
            CreateDecorator();
        }

        /// <summary>
        /// Reply slot for AWTXm commands: _FilterCandidate is the awaited sub-command,
        /// m_GetterCandidate marks a matching reply, callbackCandidate an 0xFE error reply, and
        /// strategyCandidate holds the whole reply report.
        /// </summary>
        public class AdvisorRoleModel
        {
            public byte _FilterCandidate;
            public bool m_GetterCandidate = false;
            public byte[] strategyCandidate;
            public bool callbackCandidate = false;

            /// <summary>
            /// Called by ValidateParams before each send, so state from an earlier command cannot
            /// satisfy this one.
            /// </summary>
            public void reset(byte cmd)
            {
                _FilterCandidate = cmd;
                m_GetterCandidate = false;
                strategyCandidate = new byte[0];
                callbackCandidate = false;
            }
            /// <summary>
            /// Waits up to indexOfsetup ms unless the reply is already in; a pulse missed between
            /// check and Wait only lengthens the wait. An error reply throws with the awaited
            /// sub-command in hex; otherwise the result says whether a matching reply came in time.
            /// </summary>
            public bool RestartProduct(int indexOfsetup = 3000)
            {
                if (!m_GetterCandidate)
                {
                    lock (this)
                    {
                        Monitor.Wait(this, indexOfsetup);
                    }
                }
                if (callbackCandidate) throw new Exception("Error Code = " + _FilterCandidate.ToString("X2"));
                return m_GetterCandidate;
            }
        }

        /// <summary>
        /// ERROR1 is in no file; its one message here is the no-response code's name.
        /// </summary>
        private static class ERROR1
        {
            public static readonly string ERR_NO_RESPONSE = VELROVIO.AW_ErrorCode.no_response.ToString();
        }

        /// <summary>
        /// On Mono, whose FileStream takes only its own handles, reports go through Kernel32
        /// ReadFile/WriteFile on the native handle; BeginRead runs Read on a thread of its own, and
        /// Read waits until a report comes (the ReadFile stand-in answers "none" after 250 ms).
        /// Closing it does not close the handle. Offsets are 0 in every call here.
        /// </summary>
        private class HidStream : Stream
        {
            private IntPtr _h;
            private bool _closed;
            private HidStream(IntPtr h) { _h = h; }

            public static Stream Open(IntPtr h, int bufferSize)
            {
                // On every platform but Unix the handle goes into an asynchronous FileStream whose
                // SafeFileHandle does not own it, buffered by the input report length; on Unix
                // bufferSize is not used.
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                    return new FileStream(new SafeFileHandle(h, false), FileAccess.ReadWrite, bufferSize, true);
                return new HidStream(h);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Loops until ReadFile yields at least one byte, so a zero-byte result is retried
                // and never returned; closing the stream ends the loop at its next round.
                int n = 0;
                while (n == 0)
                {
                    if (_closed) throw new ObjectDisposedException("HidStream");
                    if (!HID_WIN.ReadFile(_h, buffer, count, out n, IntPtr.Zero)) throw new IOException("ReadFile failed.");
                }
                return n;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Writes count bytes from the start of buffer in one WriteFile call and throws
                // IOException when that call fails.
                int n;
                if (!HID_WIN.WriteFile(_h, buffer, count, out n, IntPtr.Zero)) throw new IOException("WriteFile failed.");
            }

            /// <summary>
            /// Marks the stream closed so a pending Read stops; the handle stays open for close or
            /// DestroyParams to release.
            /// </summary>
            protected override void Dispose(bool disposing) { _closed = true; base.Dispose(disposing); }
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }
    }
}
