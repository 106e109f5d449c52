/*
 * Runs a borderless WinForms page that brings a USB device's CM firmware and flash firmware up to
 * the target versions stored in a resource file. The Load probe and DeviceListener plug events,
 * which arrive through WndProc, decide whether the device is on its normal or its ROM VID/PID, and
 * then start backgroundWorkerCheckVer. The completion handler of that worker compares versions and
 * then enables Update, finishes the page, or starts the next step. An update does CM firmware
 * first when it is needed, waits for the device to come back, then builds FW.bin and streams it
 * through the region-info, program and verify workers. curstate, devconnect, romconnect and static
 * fields on Common carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace EvveTix
{
    /// <summary>
    /// Load and every worker call methods on the device field, and only the DeviceInterface
    /// constructor sets that field.
    /// </summary>
    public class USBUpdate : Form
    {
        /// <summary>
        /// Private window message number, above WM_USER (1024). It is passed with this form's
        /// Handle to device.UpdateCMFW, and WndProc turns its WParam/LParam pair into the CM
        /// progress percentage.
        /// </summary>
        private const uint WM_UPDATINGSTATUS = 1124u;

        public bool checkbattery = false;

        private ushort m_uPageSize;
        private ushort m_uDataPacketSize;
        private uint m_uAddressBegin;
        private uint m_uAddressEnd;
        private bool m_fAddressBeginSet;
        private const byte COMMAND_WRITE = 129;
        private const byte COMMAND_ERASE = 130;
        private const byte COMMAND_CHECKSUM = 131;
        private const byte COMMAND_EXITBL = 132;
        private const byte COMMAND_VERIFY = 135;
        private const byte COMMAND_STATUS = 143;
        private const byte COMMAND_BOOTLOADER_DOWNLOAD = 128;
        private const int MAX_RETRY_GET = 50;
        private const int MAX_RETRY_SET = 50;
        private List<string> B5SKU = new List<string>();
        private string m_strFormattedData = "";
        private string m_LastError = string.Empty;
        /// <summary>
        /// Cursor position at the last mouse press, in the coordinates of the control that was
        /// pressed. The drag handlers use it to move the borderless form.
        /// </summary>
        private Point lastPoint = Point.Empty;
        private bool stopclosethread;
        /// <summary>
        /// Phase of the update flow. Plug events, CheckVer completion and the progress handlers
        /// branch on it. It moves through CM_UPDATEING, CMFW_AFTER, LPC_UPDATEING and
        /// FLASHFW_AFTER, and FAILED stops automatic version re-checks.
        /// </summary>
        private eState curstate;
        /// <summary>
        /// Hardware wrapper supplied by the caller. Each worker opens its own handle through it and
        /// closes that handle before returning.
        /// </summary>
        private DeviceInterface device;
        /// <summary>
        /// True while the device answers on the normal VID/PID. The Load probe and plug events set
        /// it, and CheckVer and the 50-second reconnect timers read it.
        /// </summary>
        private bool devconnect;
        /// <summary>
        /// True while the device answers on the ROM VID/PID. In that case the CM version is treated
        /// as unknown (0) and a CM update is offered.
        /// </summary>
        private bool romconnect;
        /// <summary>
        /// Watches for the two registered VID/PID pairs. WndProc hands it every message except
        /// WM_UPDATINGSTATUS, and it raises RaiseDeviceEvent, which is handled by
        /// HandleDeviceListenerEvent.
        /// </summary>
        private DeviceListener devlistener = new DeviceListener();
        /// <summary>
        /// Normal and ROM identities, both built from hex strings in Common.updateInfo. Load
        /// registers both with devlistener.
        /// </summary>
        private Common.VidPid VidPid = new Common.VidPid(Common.updateInfo.strVID, Common.updateInfo.strPID, false);
        private Common.VidPid ROMVidPid = new Common.VidPid(Common.updateInfo.strCMROMVID, Common.updateInfo.strCMROMPID, false);

        private IContainer components;
        private Label labelHeader;
        private Label labelpluginDevice;
        private Label labelPromptMessage;
        private Label labelUpdateprogress;
        private Label labelUpdateInfor;
        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private Label labeltargetver;
        private Label labelCurFWver;
        private BackgroundWorker backgroundWorkerProcessFWData;
        private BackgroundWorker backgroundWorkerCheckVer;
        private BackgroundWorker backgroundWorkerGetRegionInfor;
        private BackgroundWorker backgroundWorkerNordicProgram;
        private BackgroundWorker backgroundWorkerVerifyNordicFW;
        private Label labeldevstatus2;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private FontDialog fontDialog1;
        private BackgroundWorker backgroundWorkerProcessCXFW;
        private System.Windows.Forms.Timer timercmexitbldetect;
        private System.Windows.Forms.Timer timerexitbldetect;

        /// <summary>
        /// Builds the controls only, and leaves the device field unset.
        /// </summary>
        public USBUpdate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Logs the page entry and keeps the device wrapper that every probe, worker and command
        /// below goes through.
        /// </summary>
        public USBUpdate(DeviceInterface device)
        {
            Logger.getInstance().writeLog("FormFWUStep1", 1);
            this.device = device;
            InitializeComponent();
        }

        /// <summary>
        /// Reacts to plug and unplug of either identity. An unplug in the idle phase resets the
        /// page to its waiting look. A reconnect of the normal device stops a pending reconnect
        /// timer and re-runs the version check. A ROM reconnect while idle offers a CM update
        /// straight away.
        /// </summary>
        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            if (VidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                {
                    labelpluginDevice.ForeColor = Common.greendarktheme;
                    devconnect = false;
                    // Only the idle phase hides the version labels and disables Update. During an
                    // update the labels stay as they are, because the flow waits for the device to
                    // return.
                    if (curstate == eState.STATE_NULL)
                    {
                        labelCurFWver.Visible = false;
                        labeltargetver.Visible = false;
                        labelPromptMessage.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        buttonUpdate.Enabled = false;
                        labeldevstatus2.Visible = false;
                        buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
                    }
                    return;
                }
                else
                {
                    devconnect = true;
                    // The device returned before the 50 s timer fired, so the timer is stopped to
                    // keep the "reconnect" message from appearing.
                    if (curstate == eState.STATE_FLASHFW_AFTER)
                    {
                        timerexitbldetect.Enabled = false;
                        timerexitbldetect.Stop();
                    }
                    if (curstate == eState.STATE_CMFW_AFTER || curstate == eState.STATE_CM_UPDATEING)
                    {
                        timercmexitbldetect.Enabled = false;
                        timercmexitbldetect.Stop();
                    }
                    labelpluginDevice.ForeColor = Color.White;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    // Waits 2 s on the calling thread before the device is queried again.
                    Thread.Sleep(2000);
                    // After a failure the version check is not restarted here; a retry goes
                    // through processupdatefail instead. The IsBusy guard is needed because
                    // RunWorkerAsync throws when the worker is still running.
                    if (curstate != eState.STATE_FAILED)
                    {
                        if (!backgroundWorkerCheckVer.IsBusy)
                        {
                            backgroundWorkerCheckVer.RunWorkerAsync();
                            return;
                        }
                    }
                }
            }
            else if (ROMVidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                {
                    romconnect = false;
                    labelpluginDevice.ForeColor = Common.greendarktheme;
                    if (curstate == eState.STATE_NULL)
                    {
                        labelCurFWver.Visible = false;
                        labeltargetver.Visible = false;
                        labelPromptMessage.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        buttonUpdate.Enabled = false;
                        buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
                        labeldevstatus2.Visible = false;
                    }
                    else
                    {
                        // If the ROM device disappears while the CM update is running, the CM step
                        // is taken as done. The next connect of the normal device then runs
                        // CheckVer in the CMFW_AFTER phase, which goes on with the flash step.
                        if (curstate == eState.STATE_CM_UPDATEING)
                        {
                            curstate = eState.STATE_CMFW_AFTER;
                        }
                    }
                }
                else
                {
                    romconnect = true;
                    labelpluginDevice.ForeColor = Color.White;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    // In ROM mode the current version cannot be read, so only the target is shown.
                    // uActCMFWVer is forced to 0 and iSameCMVer to false, so that Update takes the
                    // CM path first.
                    if (curstate == eState.STATE_NULL)
                    {
                        Thread.Sleep(2000);
                        labelCurFWver.Visible = true;
                        labelCurFWver.Text = ResourceStr.fwver;
                        labeltargetver.Visible = true;
                        // The target is shown as flash version plus the CM version as four hex
                        // digits. For example, "1.6.12" with uTarCMFWVer 1033 shows "1.6.12.0409".
                        labeltargetver.Text = ResourceStr.newver + Common.updateInfo.strTarFlashFWVer + "." + Common.updateInfo.uTarCMFWVer.ToString("X4");
                        labeltargetver.ForeColor = Common.greendarktheme;
                        buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
                        buttonUpdate.Enabled = true;
                        labelPromptMessage.Visible = true;
                        labelPromptMessage.Text = ResourceStr.anupdaterequired;
                        labelPromptMessage.ForeColor = Common.greendarktheme;
                        Common.updateInfo.iSameCMVer = false;
                        Common.updateInfo.uActCMFWVer = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Turns WM_UPDATINGSTATUS into progress while the CM update runs. Every other message
        /// first goes to devlistener so plug events are detected, and every message still reaches
        /// base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 1124L)
            {
                if (curstate == eState.STATE_CM_UPDATEING)
                {
                    int progress = 0;
                    int total = m.LParam.ToInt32();
                    // LParam is the total and WParam is the amount still left. For example, total
                    // 1000 with 250 left gives (750*100)/1000 = 75%.
                    int percent = (m.LParam.ToInt32() - m.WParam.ToInt32()) * 100 / total;
                    // When the flash firmware also needs updating, the CM step only fills 0–20% of
                    // the bar: 75% becomes 15. The program worker then fills 20–60% and the verify
                    // worker fills 60–100%.
                    if (Common.FlashFWNeedUpdate)
                        progress = (int)((double)percent * 0.2);
                    else
                        progress = percent;
                    labelUpdateprogress.Text = progress.ToString() + "%";
                    progressBarupdate.Value = progress;
                    // Pumps pending messages so the new percentage is painted while the CM update
                    // is still in progress.
                    Application.DoEvents();
                }
            }
            else
            {
                this.devlistener.Process(ref m);
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Lays out the buttons, starts device listening on this window's handle, sets the title,
        /// then probes once for either identity to pick the first screen. If neither identity
        /// answers, the page keeps showing the plug-in prompt until a listener event arrives.
        /// </summary>
        private void FormFWUStep1_Load(object sender, EventArgs e)
        {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.labelUpdateprogress.ForeColor = Common.lightgray;
            this.labelCurFWver.ForeColor = Common.lightgray;
            try
            {
                buttonCancel.Text = ResourceStr.cancel;
                buttonUpdate.Text = ResourceStr.update;
                buttonCancel.ForeColor = Common.btnfontcolor;
                buttonUpdate.ForeColor = Common.btnfontcolor;
                // Update is right-aligned with the progress bar and Cancel sits 20 px to its left.
                // Shown later places them again relative to the form size.
                buttonUpdate.Location = new Point(progressBarupdate.Location.X + progressBarupdate.Width - buttonUpdate.Width, buttonUpdate.Location.Y);
                buttonCancel.Location = new Point(buttonUpdate.Location.X - 20 - buttonCancel.Width, buttonCancel.Location.Y);

                // Both identities are registered before Start. The handler is attached only after
                // Start, so events raised earlier than that are not handled.
                devlistener.AddDevice(VidPid);
                devlistener.AddDevice(ROMVidPid);
                devlistener.Start(this.Handle);
                devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;

                buttonCancel.Enabled = true;
                labelCurFWver.Text = ResourceStr.fwver;
                labeltargetver.Text = ResourceStr.newver;

                // Title is a format string from resources, filled with the product name in upper
                // case. A "(DUMMY)" suffix is added when Common.fordummy is set.
                if (Common.fordummy)
                {
                    labelHeader.Text = String.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");
                }
                else
                {
                    labelHeader.Text = String.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
                }
                this.Text = labelHeader.Text;
                labelHeader.ForeColor = Common.greendarktheme;
                labelpluginDevice.Visible = true;
                labelpluginDevice.Text = ResourceStr.switchtousb;
                labelpluginDevice.ForeColor = Common.greendarktheme;
                // A nonzero CM version from GetCMFWVer is used as the sign that the device is
                // present on that VID/PID. The VID and PID strings are parsed as base-16 numbers.
                if (device.GetCMFWVer(Convert.ToUInt16(Common.updateInfo.strVID, 16), Convert.ToUInt16(Common.updateInfo.strPID, 16)) != 0)
                {
                    devconnect = true;
                }
                else
                {
                    devconnect = false;
                    if (device.GetCMFWVer(Convert.ToUInt16(Common.updateInfo.strCMROMVID, 16), Convert.ToUInt16(Common.updateInfo.strCMROMPID, 16)) != 0)
                    {
                        romconnect = true;
                    }
                    else
                    {
                        romconnect = false;
                    }
                }

                // The normal device goes straight into a version check. The ROM device shows the
                // target version and enables Update without a check, because no current version
                // can be read.
                if (devconnect)
                {
                    labelpluginDevice.ForeColor = Color.White;
                    if (!backgroundWorkerCheckVer.IsBusy)
                    {
                        backgroundWorkerCheckVer.RunWorkerAsync();
                    }
                }
                else if (romconnect)
                {
                    labelpluginDevice.ForeColor = Color.White;
                    labelCurFWver.Visible = true;
                    labelCurFWver.Text = ResourceStr.fwver;
                    labeltargetver.Visible = true;
                    labeltargetver.Text = ResourceStr.newver + Common.updateInfo.strTarFlashFWVer + "." + Common.updateInfo.uTarCMFWVer.ToString("X4");
                    labeltargetver.ForeColor = Common.greendarktheme;
                    buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
                    buttonUpdate.Enabled = true;
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.Text = ResourceStr.anupdaterequired;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().writeLog("FormFWUStep1 Load Exception:" + ex.Message, 1);
                MessageBox.Show("FormFWUStep1_Load: " + ex.Message);
            }
        }

        /// <summary>
        /// Substring with clamping. The start is capped at the string length and the length is cut
        /// to what remains. For example, Mid("ABCDEF", 4, 5) gives "EF" and Mid("ABC", 5, 2) gives
        /// "".
        /// </summary>
        private static string Mid(string strSource, int iStart, int iLength)
        {
            int start = iStart > strSource.Length ? strSource.Length : iStart;
            return strSource.Substring(start, start + iLength > strSource.Length ? strSource.Length - start : iLength);
        }

        /// <summary>
        /// Fills a buffer with 0xFF. This is the value written into gaps between hex records and
        /// into the unused tail of a block.
        /// </summary>
        private static void DataDefault(byte[] data)
        {
            for (int index = 0; index < data.Length; ++index)
                data[index] = byte.MaxValue;
        }

        /// <summary>
        /// Turns the Intel HEX lines stored in the resource file into a flat binary FW.bin. It sets
        /// Common.StartAddr, Common.EndAddr and Common.filelen, which the program and verify
        /// workers use later.
        /// </summary>
        private void backgroundWorkerProcessFWData_DoWork(object sender, DoWorkEventArgs e)
        {
            // Starts at -1. The completion handler treats every value except STATE_FAILED as
            // success, so a normal run leaves -1 in place.
            e.Result = -1;
            int flashtype = 2;
            float flashpercent = 2f;
            // The resource file holds the line count under FlashFWLineNum and each line under
            // FlashFWLine0, FlashFWLine1 and so on.
            ResourceSet resourceSet = new ResourceSet(Common.resfile);
            // Cleared so that the first data record of this run, and not one from an earlier run,
            // sets Common.StartAddr.
            m_fAddressBeginSet = false;
            uint lineCount = Convert.ToUInt32(resourceSet.GetObject("FlashFWLineNum"));
            if (flashpercent != 1f)
            {
                if (flashtype == 2)
                {
                    // FileMode.Create overwrites any FW.bin left from an earlier attempt. The file
                    // sits in the application folder and is deleted when the form closes.
                    FileStream fileStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Create);
                    BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                    // Output is built in 512-byte blocks, pre-filled with 0xFF, and flushed
                    // whenever a block fills.
                    byte[] data = new byte[512];
                    DataDefault(data);
                    string line = "";
                    string pattern;
                    int recordType;
                    int byteCount = 0;
                    ushort lineAddress = 0;
                    uint lastAddress = 0;
                    ushort upperAddress = 0;
                    uint address;
                    int bufferPos = 0;
                    long lineIndex;
                    for (lineIndex = 0L; lineIndex < lineCount; lineIndex = lineIndex + 1L)
                    {
                        line = resourceSet.GetObject("FlashFWLine" + lineIndex.ToString()).ToString();
                        // The percentage is based on lines processed. The ProgressChanged handler
                        // for this worker does nothing with it.
                        backgroundWorkerProcessFWData.ReportProgress((int)(lineIndex * 100L / lineCount));
                        // Every record must start with ':'. A bad line shows a message and ends
                        // the conversion with STATE_FAILED, leaving FW.bin incomplete.
                        if (line.ElementAt<char>(0) != ':')
                        {
                            MessageBox.Show("Hex File was corrupt!");
                            e.Result = eState.STATE_FAILED;
                            return;
                        }
                        // Intel HEX layout: byte count at characters 1–2, 16-bit address at 3–6,
                        // record type at 7–8, and data from character 9 on.
                        lineAddress = Convert.ToUInt16(line.Substring(3, 4), 16);
                        recordType = Convert.ToInt32(line.Substring(7, 2), 16);
                        // Type 04 sets the upper 16 address bits for the data records that follow.
                        // Other record types apart from 00 are ignored.
                        if (recordType == 4)
                        {
                            pattern = line.Substring(1, 2);
                            upperAddress = Convert.ToUInt16(line.Substring(9, Convert.ToInt32(pattern, 16) * 2), 16);
                        }
                        else if (recordType == 0)
                        {
                            // Full address is upper*65536 + offset. For example, upper 0x0001 and
                            // offset 0x0100 give 0x10100.
                            address = upperAddress * 64U * 1024U + lineAddress;
                            // Common.StartAddr is the address of the first data byte. Program and
                            // verify add file offsets to it, so byte 0 of FW.bin always maps to
                            // this address.
                            if (!this.m_fAddressBeginSet)
                            {
                                this.m_fAddressBeginSet = true;
                                Common.StartAddr = address;
                            }
                            // A lastAddress of 0 means no data record has been seen yet, so no gap
                            // is measured for the first record.
                            if (lastAddress == 0U)
                                lastAddress = address;
                            else if (address - lastAddress > 0U)
                            {
                                // A gap that reaches past the current block is padded with 0xFF.
                                // For example, bufferPos 100 and a gap of 1024: the block is
                                // written, lastAddress moves on by 412, and bufferPos becomes 612.
                                // One full 0xFF block is written and bufferPos ends at 100, giving
                                // 100+412+512+100 = 1124 bytes in total, which matches the 100
                                // data bytes plus the 1024 gap.
                                if (bufferPos + (long)address - lastAddress >= 512L)
                                {
                                    binaryWriter.Write(data);
                                    DataDefault(data);
                                    lastAddress = (uint)(lastAddress + 512U - bufferPos);
                                    bufferPos = (int)(address - lastAddress);
                                    for (int index = 0; index < bufferPos / 512; ++index)
                                        binaryWriter.Write(data);
                                    bufferPos %= 512;
                                }
                                else
                                    bufferPos = (int)(bufferPos + (long)address - lastAddress);
                            }
                            pattern = line.Substring(1, 2);
                            byteCount = Convert.ToInt32(pattern, 16);
                            // Copies each data byte pair into the block. When the block is full it
                            // is flushed and refilled with 0xFF before the byte is stored at
                            // position 0.
                            for (int index = 0; index < byteCount; ++index)
                            {
                                if (bufferPos == 512)
                                {
                                    binaryWriter.Write(data);
                                    DataDefault(data);
                                    bufferPos = 0;
                                    data[bufferPos] = Convert.ToByte(line.Substring(9 + index * 2, 2), 16);
                                    ++bufferPos;
                                    ++address;
                                }
                                else
                                {
                                    ++address;
                                    data[bufferPos] = Convert.ToByte(line.Substring(9 + index * 2, 2), 16);
                                    ++bufferPos;
                                }
                            }
                            // After the loop, address is one past the last byte of this record.
                            // That value becomes both the gap reference for the next record and
                            // Common.EndAddr.
                            lastAddress = address;
                            Common.EndAddr = address;
                        }
                    }
                    // Only the used part of the last block is written, so FW.bin ends at the last
                    // data byte and not at a 512-byte boundary.
                    if (bufferPos > 0)
                    {
                        binaryWriter.Write(data, 0, bufferPos);
                        DataDefault(data);
                    }
                    // File length is read before the writer is closed, and the BinaryWriter has no
                    // buffering of its own, so every written block is counted.
                    Common.filelen = fileStream.Length;
                    backgroundWorkerProcessFWData.ReportProgress(100);
                    binaryWriter.Close();
                    fileStream.Close();
                    return;
                }
            }
            else
            {
                if (lineCount == 0)
                {
                    e.Result = eState.STATE_FAILED;
                    return;
                }
                uint addrHigh = 0;
                uint addrLow = 0;
                uint endHigh = 0;
                uint endLow = 0;
                string line = "";
                m_strFormattedData = "";
                m_uAddressBegin = 0U;
                m_uAddressEnd = 0U;

                try
                {
                    for (int index = 0; index < lineCount; ++index)
                    {
                        backgroundWorkerProcessFWData.ReportProgress((int)((index + 1) * 100 / lineCount));
                        line = "";
                        line = resourceSet.GetObject("NXPFWLine" + index.ToString()).ToString();
                        uint startAddress = 0;
                        uint curAddress = 0;
                        string lineData = "";
                        int newLineCount = 0;
                        if ('\n' == line[line.Length - 1])
                            ++newLineCount;
                        if (flashtype == 1)
                        {
                            if ('S' == line[0])
                            {
                                if ('1' != line[1])
                                    continue;
                                addrHigh = Convert.ToUInt32(Mid(line, 4, 2), 16);
                                addrLow = Convert.ToUInt32(Mid(line, 6, 2), 16);
                                lineData = Mid(line, 8, line.Length - (10 + newLineCount));
                            }
                            else
                                MessageBox.Show("S19 FW corrupt!");
                        }
                        else if (flashtype == 2)
                        {
                            if (line.ElementAt<char>(0) != ':')
                            {
                                MessageBox.Show("Hex File was corrupt!");
                                return;
                            }
                            if ('0' != line[7] || '0' != line[8])
                                continue;

                            addrHigh = Convert.ToUInt32(Mid(line, 3, 2), 16);
                            addrLow = Convert.ToUInt32(Mid(line, 5, 2), 16);
                            lineData = Mid(line, 9, line.Length - (11 + newLineCount));
                        }

                        startAddress = addrHigh * 256U + addrLow;
                        curAddress = startAddress;
                        if (!this.m_fAddressBeginSet)
                        {
                            this.m_uAddressBegin = startAddress;
                            this.m_fAddressBeginSet = true;
                        }
                        uint packetCount = 0;
                        string str = "";
                        while (lineData.Length > 0)
                        {
                            str = str + Mid(lineData, 0, 2);
                            lineData = Mid(lineData, 2, lineData.Length);
                            ++curAddress;
                            ++packetCount;
                            if (packetCount >= m_uDataPacketSize)
                            {
                                addrHigh = startAddress / 256U;
                                addrLow = startAddress % 256U;
                                endHigh = (curAddress - 1U) / 256U;
                                endLow = (curAddress - 1U) % 256U;
                                m_strFormattedData += string.Format("{0:X2}", (object)packetCount);
                                m_strFormattedData += string.Format("{0:X2}", (object)addrHigh);
                                m_strFormattedData += string.Format("{0:X2}", (object)addrLow);
                                m_strFormattedData += string.Format("{0:X2}", (object)endHigh);
                                m_strFormattedData += string.Format("{0:X2}", (object)endLow);
                                m_strFormattedData = m_strFormattedData.ToUpper();
                                m_strFormattedData = m_strFormattedData + str + " ";
                                startAddress = curAddress;
                                m_uAddressEnd = curAddress - 1U;
                                packetCount = 0U;
                                str = "";
                            }
                        }
                        if (packetCount > 0U)
                        {
                            addrHigh = startAddress / 256U;
                            addrLow = startAddress % 256U;
                            endHigh = (curAddress - 1U) / 256U;
                            endLow = (curAddress - 1U) % 256U;
                            m_strFormattedData += string.Format("{0:X2}", (object)packetCount);
                            m_strFormattedData += string.Format("{0:X2}", (object)addrHigh);
                            m_strFormattedData += string.Format("{0:X2}", (object)addrLow);
                            m_strFormattedData += string.Format("{0:X2}", (object)endHigh);
                            m_strFormattedData += string.Format("{0:X2}", (object)endLow);
                            m_strFormattedData = m_strFormattedData.ToUpper();
                            m_strFormattedData = m_strFormattedData + str + " ";
                            startAddress = curAddress;
                            m_uAddressEnd = curAddress - 1U;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    e.Result = (object)eState.STATE_FAILED;
                }
            }
        }

        private void backgroundWorkerProcessFWData_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// On failure it re-enables Cancel only. On success it locks both buttons, sends the device
        /// one command with no payload, and after 1 s starts the region-info query that begins the
        /// flash programming chain.
        /// </summary>
        private void backgroundWorkerProcessFWData_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            // e.Result is unboxed as eState. The -1 left by a successful conversion does not match
            // STATE_FAILED, so it takes the success branch.
            if ((eState)e.Result == eState.STATE_FAILED)
            {
                MessageBox.Show("FW Data Corrupt!");
                buttonCancel.Enabled = true;
                buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
            }
            else
            {
                buttonCancel.Enabled = false;
                buttonUpdate.Enabled = false;
                buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
                buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_disabled;
                IntPtr handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
                // If the device cannot be opened, the failure prompt is shown after a 1 s wait.
                if (handle == IntPtr.Zero)
                {
                    Thread.Sleep(1000);
                    processupdatefail();
                }
                else
                {
                    byte[] buffdata = new byte[80];
                    device.SendCommand(handle, 7, (ushort)10, (byte)0, (byte)0, (byte)0, (byte)0, (ushort)300, (byte)5, (byte[])null, buffdata);
                    device.CloseDev(handle);
                    Thread.Sleep(1000);
                    // The phase is set before the region query starts, so that plug events seen
                    // during programming do not count as idle.
                    curstate = eState.STATE_LPC_UPDATEING;
                    if (!backgroundWorkerGetRegionInfor.IsBusy)
                        backgroundWorkerGetRegionInfor.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Closes without changing Common.NextPage, so the caller sees the Close value that Shown
        /// set.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                buttonCancel.Enabled = false;
                buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_clicked;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("FWUStep1_ButtonCancel: " + ex.Message);
            }
        }

        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
        }

        /// <summary>
        /// Stores the press position for dragging. The Update and Cancel MouseDown handlers also
        /// call this, so the form can be dragged from any control.
        /// </summary>
        private void labelpluginDevice_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.lastPoint.IsEmpty)
                {
                    this.lastPoint = new Point(e.X, e.Y);
                }
                else
                {
                    this.lastPoint.X = e.X;
                    this.lastPoint.Y = e.Y;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Moves the form by how far the cursor has moved since the press. Because both positions
        /// are relative to the same control, the difference equals the on-screen mouse movement.
        /// </summary>
        private void labelpluginDevice_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            Left += e.X - lastPoint.X;
            Top += e.Y - lastPoint.Y;
        }

        /// <summary>
        /// Reads the flash version and then the CM version, sets the need-update flags and
        /// same-version flags, and in the idle phase decides whether the serial number must be
        /// saved. e.Result is set to 1 only when a nonzero CM version is read.
        /// </summary>
        private void backgroundWorkerCheckVer_DoWork(object sender, DoWorkEventArgs e)
        {
            int attempt = 0;
            IntPtr handle = IntPtr.Zero;
            // Tries to open the device up to 10 times, 1 s apart. After the tenth failure it
            // returns with e.Result unset; Convert.ToInt32(null) is 0, so the completion handler
            // shows the check-failed prompt.
            while (true)
            {
                ++attempt;
                handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
                if (handle != IntPtr.Zero)
                    break;
                if (attempt == 10)
                    return;
                device.Delay(1000f);
            }
            int retry = 0;
            string strVal = "";
            if (handle != IntPtr.Zero)
            {
                retry = 0;
                // "", "0.00.00" and "0" count as not ready yet. The read is repeated up to 15
                // times with a 1 s delay, and after that strVal may still be one of these values.
                while ((strVal == "" || strVal == "0.00.00" || strVal == "0") && retry < 15)
                {
                    strVal = device.GetDevFWVer(handle, true);
                    if (strVal != "" && strVal != "0.00.00" && strVal != "0")
                    {
                        Common.updateInfo.strActFlashFWVer = strVal;
                        // Versions are compared component by component. The main firmware needs an
                        // update only when the device's version sorts before the target version.
                        if (WeldaRex.Utils.compareVersion(strVal, Common.updateInfo.strTarFlashFWVer) < 0)
                        {
                            Common.FlashFWNeedUpdate = true;
                            Common.updateInfo.iSameFlashVer = false;
                        }
                        else
                        {
                            Common.FlashFWNeedUpdate = false;
                            Common.updateInfo.iSameFlashVer = true;
                        }
                    }
                    if (strVal == "" || strVal == "0.00.00" || strVal == "0")
                    {
                        device.Delay(1000f);
                        ++retry;
                    }
                }
                device.CloseDev(handle);
            }

            // Polls the CM version up to 50 times, 1 s apart. A zero version leaves e.Result
            // unset, which the completion handler treats as failure.
            if (this.devconnect)
            {
                retry = 0;
                while (retry < 50)
                {
                    ++retry;
                    Common.updateInfo.uActCMFWVer = device.GetCMFWVer(Convert.ToUInt16(Common.updateInfo.strVID, 16), Convert.ToUInt16(Common.updateInfo.strPID, 16));
                    if ((int)Common.updateInfo.uActCMFWVer != 0)
                    {
                        e.Result = (object)1;
                        // The comparison is numeric: for example, target 1040 against actual 1033
                        // means the CM firmware needs an update.
                        if ((int)Common.updateInfo.uTarCMFWVer > (int)Common.updateInfo.uActCMFWVer)
                        {
                            Common.CMFWNeedUpdate = true;
                            Common.updateInfo.iSameCMVer = false;
                        }
                        else
                        {
                            // After a CM update CMFWNeedUpdate stays true, so the flash progress
                            // still uses the 20–60 and 60–100 ranges that follow the CM step's
                            // 0–20.
                            if (curstate != eState.STATE_CMFW_AFTER)
                                Common.CMFWNeedUpdate = false;
                            Common.updateInfo.iSameCMVer = true;
                        }
                        break;
                    }
                    Thread.Sleep(1000);
                }
            }
            else if (this.romconnect)
            {
                Common.CMFWNeedUpdate = true;
                Common.updateInfo.iSameCMVer = false;
                Common.updateInfo.uActCMFWVer = 0;
            }
            // Runs only before an update has started. After flashing, Common.sn keeps the serial
            // read before the update, so DoWriteSN can write it back.
            if (curstate != eState.STATE_CMFW_AFTER && curstate != eState.STATE_FLASHFW_AFTER)
            {
                // The serial number is skipped only when the main firmware is above "1.6.10"
                // (compared component by component) and the audio-chip version is at least 1033.
                // In every other case the current serial is read now so it can be written back
                // after flashing.
                if (WeldaRex.Utils.compareVersion(strVal, "1.6.10") > 0 && Common.updateInfo.uActCMFWVer >= 1033)
                {
                    Common.SNNeedWrite = false;
                    Common.sn = "";
                }
                else
                {
                    Common.SNNeedWrite = true;
                    Common.sn = device.GetSN();
                }
            }
        }

        /// <summary>
        /// Writes the saved serial through device.SetSN. On success it sets Congratulation as the
        /// next page and closes after 1 s. On failure it asks the user, and each Retry calls this
        /// method again. Cancel leaves the page open with a red message and Cancel enabled.
        /// </summary>
        private void DoWriteSN()
        {
            if (device.SetSN())
            {
                labeltargetver.ForeColor = Common.lightgray;
                labelCurFWver.Visible = true;
                labeltargetver.Visible = true;
                Common.NextPage = PageIndex.Congratulation;
                Common.MousePass = true;
                Application.DoEvents();
                Thread.Sleep(1000);
                Close();
            }
            else
            {
                if (MessageBox.Show(ResourceStr.updatefail, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Retry)
                {
                    this.DoWriteSN();
                }
                else
                {
                    labelUpdateInfor.Text = ResourceStr.updatefailnoretry;
                    labelUpdateInfor.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Updates the version labels and chooses the next action. If CM needs updating, Update is
        /// enabled. If both versions match, the page either offers Next while idle or finishes
        /// after an update. If only flash differs, the flash step starts automatically after a CM
        /// update; otherwise Update is enabled.
        /// </summary>
        private void backgroundWorkerCheckVer_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Any result other than 1, including the null left by a failed open or by a zero CM
            // version, goes to the retry prompt.
            if (Convert.ToInt32(e.Result) == 1)
            {
                labeltargetver.Text = ResourceStr.newver + Common.updateInfo.strTarFlashFWVer + "." + Common.updateInfo.uTarCMFWVer.ToString("X4");
                string str = "";
                // The current version is built from the flash version and the CM version in four
                // hex digits. For example, "1.6.12" and 1033 show "1.6.12.0409". A zero CM version
                // shows the flash version followed by ".0".
                if (Common.updateInfo.strActFlashFWVer != "")
                    str = Common.updateInfo.strActFlashFWVer + ".";
                else
                    str = "0.";
                if (Common.updateInfo.uActCMFWVer != 0)
                    labelCurFWver.Text = ResourceStr.fwver + str + Common.updateInfo.uActCMFWVer.ToString("X4");
                else if (Common.updateInfo.strActFlashFWVer != "")
                    labelCurFWver.Text = ResourceStr.fwver + str + ".0";
                else
                    labelCurFWver.Text = ResourceStr.fwver + Common.updateInfo.uActCMFWVer.ToString("X4");
                labeldevstatus2.Visible = false;
                // The CM version differs, so Update is offered. buttonUpdate_Click sends this case
                // down the CM path first.
                if (!Common.updateInfo.iSameCMVer)
                {
                    labeltargetver.Visible = true;
                    labeltargetver.ForeColor = Common.greendarktheme;
                    labelCurFWver.Visible = true;
                    labelPromptMessage.Visible = true;
                    labelUpdateInfor.Visible = false;
                    labelUpdateprogress.Visible = false;
                    progressBarupdate.Visible = false;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    labelPromptMessage.Text = ResourceStr.anupdaterequired;
                    buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
                    buttonUpdate.Enabled = true;
                }
                else
                {
                    if (Common.updateInfo.iSameFlashVer)
                    {
                        labelCurFWver.Visible = false;
                        labeltargetver.Visible = true;
                        buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
                        buttonUpdate.Enabled = false;
                        // Idle with both versions current: the button becomes Next.
                        // buttonUpdate_Click checks the button text against ResourceStr.next to
                        // tell this mode apart.
                        if (curstate == eState.STATE_NULL)
                        {
                            labeltargetver.ForeColor = Common.lightgray;
                            labelPromptMessage.Visible = true;
                            labelPromptMessage.Text = ResourceStr.noneedupdate;
                            labelPromptMessage.ForeColor = Common.greendarktheme;
                            labeldevstatus2.Text = ResourceStr.soundbarwithnewfw;
                            labeldevstatus2.Visible = true;
                            labeldevstatus2.ForeColor = Color.White;
                            this.buttonUpdate.Text = ResourceStr.next;
                            buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
                            buttonUpdate.Enabled = true;
                        }
                        else if (curstate == eState.STATE_FLASHFW_AFTER || curstate == eState.STATE_CMFW_AFTER)
                        {
                            if (Common.SNNeedWrite)
                                this.DoWriteSN();
                            else
                            {
                                labeltargetver.ForeColor = Common.lightgray;
                                labelCurFWver.Visible = true;
                                labeltargetver.Visible = true;
                                Common.NextPage = PageIndex.Congratulation;
                                Common.MousePass = true;
                                Application.DoEvents();
                                Thread.Sleep(1000);
                                Close();
                            }
                        }
                    }
                    else
                    {
                        labelCurFWver.Visible = true;
                        labeltargetver.Visible = true;
                        // The CM step has finished and only flash remains. The FW.bin conversion
                        // starts here without a second click.
                        if (curstate == eState.STATE_CMFW_AFTER)
                        {
                            labelPromptMessage.Text = ResourceStr.Nounplug;
                            labelPromptMessage.ForeColor = Common.greendarktheme;
                            if (!backgroundWorkerProcessFWData.IsBusy)
                                backgroundWorkerProcessFWData.RunWorkerAsync();
                        }
                        else
                        {
                            labeltargetver.ForeColor = Common.greendarktheme;
                            labelCurFWver.Visible = true;
                            labelPromptMessage.Visible = true;
                            labelUpdateInfor.Visible = false;
                            labelUpdateprogress.Visible = false;
                            progressBarupdate.Visible = false;
                            labelPromptMessage.ForeColor = Common.greendarktheme;
                            labelPromptMessage.Text = ResourceStr.anupdaterequired;
                            buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
                            buttonUpdate.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                // Retry restarts the same worker. Calling it here is allowed because the
                // completion handler runs after the worker has stopped being busy.
                if (MessageBox.Show(ResourceStr.checkverfail, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Retry)
                {
                    backgroundWorkerCheckVer.RunWorkerAsync();
                }
                else
                {
                    labelUpdateInfor.Text = ResourceStr.checkverfail;
                    labelUpdateInfor.ForeColor = Color.Red;
                    buttonCancel.Enabled = true;
                }
            }
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
        }

        /// <summary>
        /// In Next mode it routes to the summary page. Otherwise it locks the buttons, resets the
        /// progress display, and starts either the CM step or the flash step. processupdatefail
        /// also calls it with null arguments to retry.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (this.buttonUpdate.Text == ResourceStr.next)
            {
                Common.NextPage = PageIndex.FormSummary;
                Close();
            }
            else
            {
                buttonCancel.Enabled = false;
                buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_disabled;
                buttonUpdate.Enabled = false;
                buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
                labeldevstatus2.Visible = false;
                labelUpdateInfor.Visible = true;
                labelUpdateInfor.Text = ResourceStr.updatefw;
                labelUpdateInfor.ForeColor = Common.lightgray;
                labelUpdateprogress.Visible = true;
                progressBarupdate.Visible = true;
                progressBarupdate.Value = 0;
                labelUpdateprogress.Text = "0%";
                // CM firmware always goes first. Flash-only conversion starts only when the CM
                // version already matches and the device is not in ROM mode.
                if (!Common.updateInfo.iSameCMVer)
                {
                    labelPromptMessage.Text = ResourceStr.Nounplug;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    if (!this.backgroundWorkerProcessCXFW.IsBusy)
                        this.backgroundWorkerProcessCXFW.RunWorkerAsync();
                }
                else if (!Common.updateInfo.iSameFlashVer && !romconnect)
                {
                    labelPromptMessage.Text = ResourceStr.Nounplug;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    if (!backgroundWorkerProcessFWData.IsBusy)
                        backgroundWorkerProcessFWData.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Places Update 40 px from the right edge, with Cancel to its left, and sets Close as the
        /// default result page. It then shrinks the header font until the title fits beside the
        /// logo.
        /// </summary>
        private void FormFWUStep1_Shown(object sender, EventArgs e)
        {
            buttonUpdate.Location = new Point(Size.Width - this.buttonUpdate.Width - 40, Size.Height - this.buttonUpdate.Height - Common.hspacebtnbottom + (buttonUpdate.Height - 27) / 2);
            buttonCancel.Location = new Point(buttonUpdate.Location.X - Common.wspacebutton - buttonCancel.Width, buttonUpdate.Location.Y);
            Common.NextPage = PageIndex.Close;
            // The logo width is scaled against a 730 px design width. For example, a 1095 px wide
            // form gives a scale of 1.5.
            float scale = Width / 730f;
            // Each pass removes 1 pt from the font size. The loop stops once the header width is
            // at most the form width minus the scaled logo width minus 50.
            while (labelHeader.Width > Width - Common.logowidth * scale - 50.0f)
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1f);
        }

        /// <summary>
        /// Removes the temporary FW.bin, ignoring any error such as a locked file.
        /// </summary>
        private void FormFWUStep1_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                System.IO.File.Delete(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the device for the description of its target region and stores it in static fields
        /// on Common. RegionID is later put into every program and verify packet. e.Result carries
        /// the SendCommand result, and 2 counts as success here and in the completion handler.
        /// </summary>
        private void backgroundWorkerGetRegionInfor_DoWork(object sender, DoWorkEventArgs e)
        {
            IntPtr handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
            if (handle != IntPtr.Zero)
            {
                byte[] response = new byte[80];
                byte[] request = new byte[80];
                Array.Clear(request, 0, 80);
                int result = device.SendCommand(handle, (ushort)7, (ushort)10, (byte)128, (byte)0, (byte)0, (byte)80, (ushort)5, (byte)200, request, response);
                if (result != 2)
                {
                    e.Result = (object)0;
                }
                else
                {
                    Common.total = (uint)response[0];
                    Common.RegionID = response[1];
                    Common.type = response[2];
                    Common.packetsize = response[3];
                    // Region size is read big-endian from response bytes 4–7. For example, 00 01
                    // 00 00 gives 65536.
                    Common.regionsize = response[4] * 256U * 256U * 256U + response[5] * 256U * 256U + response[6] * 256U + response[7];
                }
                e.Result = (object)result;
                device.CloseDev(handle);
            }
            else
                e.Result = (object)0;
        }

        /// <summary>
        /// The result is converted through a string because it is boxed as either int 0 or the
        /// SendCommand result. Only 2 goes on to programming; anything else shows the failure
        /// prompt.
        /// </summary>
        private void backgroundWorkerGetRegionInfor_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result.ToString()) == 2)
            {
                if (!this.backgroundWorkerNordicProgram.IsBusy)
                    this.backgroundWorkerNordicProgram.RunWorkerAsync();
            }
            else
                processupdatefail();
        }

        /// <summary>
        /// Streams FW.bin to the device in chunks of Common.PACKLEN bytes, each addressed from
        /// Common.StartAddr. It stops at the first send that does not return 2, closing the handle
        /// and the file before returning 0.
        /// </summary>
        private void backgroundWorkerNordicProgram_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = (object)1;
            IntPtr handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
            if (handle != IntPtr.Zero)
            {
                FileStream fileStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                this.backgroundWorkerNordicProgram.ReportProgress(0);
                fileStream.Position = 0L;
                long startOffset = 0L;
                long length = fileStream.Length;
                // Progress fraction is offset / (length − 1). For example, 512 bytes into a
                // 1025-byte file gives 0.5, which is reported as 50.
                float progressStep = 1f / (float)(length - 1L - startOffset);
                byte[] buffwritedata = new byte[80];
                byte[] buff = new byte[80];
                uint offset = 0;
                while ((long)offset < fileStream.Length)
                {
                    float progress = ((float)offset - (float)startOffset) * progressStep;
                    this.backgroundWorkerNordicProgram.ReportProgress((int)(progress * 100f));
                    // Each chunk holds PACKLEN bytes except the last, which holds whatever remains
                    // of the file.
                    byte[] chunk = binaryReader.ReadBytes((int)Common.PACKLEN);
                    // BitConverter uses host byte order, which is little-endian on usual Windows
                    // machines, so reversing it puts the address in big-endian order. For example,
                    // StartAddr 0x00010000 plus offset 0x40 gives 00 01 00 40.
                    byte[] addressBytes = BitConverter.GetBytes(Common.StartAddr + offset).Reverse<byte>().ToArray<byte>();
                    byte count = (byte)chunk.Length;
                    // Packet layout: [0] RegionID, [1–4] address, [5] zero, [6] data length, then
                    // the data from index 7. The 80-byte buffer limits PACKLEN to 73; a larger
                    // value makes Array.Copy throw.
                    buffwritedata[0] = Common.RegionID;
                    Array.Copy(addressBytes, 0, buffwritedata, 1, 4);
                    buffwritedata[5] = (byte)0;
                    buffwritedata[6] = count;
                    Array.Copy(chunk, 0, buffwritedata, 7, (int)count);
                    // Every packet except the last is sent with the two flag bytes set to 0xFF,
                    // and the last packet with them set to 0. The packet length passed is the data
                    // length plus the 7-byte header.
                    int result = (long)offset + (long)chunk.Length >= fileStream.Length ? device.SendCommand(handle, (ushort)7, (ushort)10, (byte)2, (byte)0, (byte)0, (byte)((uint)count + 7U), (ushort)5, (byte)200, buffwritedata, buff) : device.SendCommand(handle, (ushort)7, (ushort)10, (byte)2, byte.MaxValue, byte.MaxValue, (byte)((uint)count + 7U), (ushort)5, (byte)200, buffwritedata, buff);
                    if (result != 2)
                    {
                        e.Result = (object)0;
                        device.CloseDev(handle);
                        fileStream.Close();
                        binaryReader.Close();
                        return;
                    }
                    // The offset advances by the bytes actually read, so the address of each chunk
                    // follows on directly from the previous one.
                    offset += (uint)chunk.Length;
                }
                this.backgroundWorkerNordicProgram.ReportProgress(100);
                e.Result = (object)1;
                device.CloseDev(handle);
                fileStream.Close();
                binaryReader.Close();
            }
            else
                e.Result = (object)0;
        }

        /// <summary>
        /// With a CM update in the same run, programming fills 20–60%: 50 maps to 40. Otherwise it
        /// fills 0–50%: 50 maps to 25.
        /// </summary>
        private void backgroundWorkerNordicProgram_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
            if (Common.CMFWNeedUpdate)
                this.progressBarupdate.Value = (int)((double)e.ProgressPercentage * 0.4) + 20;
            else
                this.progressBarupdate.Value = (int)((double)e.ProgressPercentage * 0.5);
            this.labelUpdateprogress.Text = this.progressBarupdate.Value.ToString() + "%";
        }

        /// <summary>
        /// A result of 0 shows the failure prompt. Any other result starts the read-back
        /// verification.
        /// </summary>
        private void backgroundWorkerNordicProgram_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result) == 0)
                processupdatefail();
            else if (!this.backgroundWorkerVerifyNordicFW.IsBusy)
                this.backgroundWorkerVerifyNordicFW.RunWorkerAsync();
        }

        /// <summary>
        /// Reads back each chunk with command 129, using the same header layout as programming, and
        /// compares the returned bytes against FW.bin. The first mismatch ends the worker with
        /// result 0.
        /// </summary>
        private void backgroundWorkerVerifyNordicFW_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = (object)1;
            IntPtr handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
            if (handle != IntPtr.Zero)
            {
                FileStream fileStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                this.backgroundWorkerVerifyNordicFW.ReportProgress(0);
                fileStream.Position = 0L;
                long startOffset = 0L;
                long length = fileStream.Length;
                float progressStep = 1f / (float)(length - 1L - startOffset);
                byte[] buffwritedata = new byte[80];
                byte[] buff = new byte[80];
                uint offset = 0;
                while ((long)offset < fileStream.Length)
                {
                    float progress = ((float)offset - (float)startOffset) * progressStep;
                    this.backgroundWorkerVerifyNordicFW.ReportProgress((int)(progress * 100f));
                    byte[] chunk = binaryReader.ReadBytes((int)Common.PACKLEN);
                    byte[] addressBytes = BitConverter.GetBytes(Common.StartAddr + offset).Reverse<byte>().ToArray<byte>();
                    byte count = (byte)chunk.Length;
                    buffwritedata[0] = Common.RegionID;
                    Array.Copy(addressBytes, 0, buffwritedata, 1, 4);
                    buffwritedata[5] = (byte)0;
                    buffwritedata[6] = count;
                    // The send result is not checked here; a failed read is caught by the byte
                    // comparison that follows.
                    if ((long)offset + (long)chunk.Length >= fileStream.Length)
                        device.SendCommand(handle, (ushort)7, (ushort)10, (byte)129, (byte)0, (byte)0, (byte)((int)count + 7), (ushort)5, (byte)200, buffwritedata, buff);
                    else
                        device.SendCommand(handle, (ushort)7, (ushort)10, (byte)129, byte.MaxValue, byte.MaxValue, (byte)((int)count + 7), (ushort)5, (byte)200, buffwritedata, buff);
                    // The returned data starts at index 7 of the response, after the same 7-byte
                    // header that was sent.
                    for (int index = 0; index < chunk.Length; ++index)
                    {
                        if ((int)chunk[index] != (int)buff[index + 7])
                        {
                            e.Result = (object)0;
                            device.CloseDev(handle);
                            fileStream.Close();
                            binaryReader.Close();
                            return;
                        }
                    }
                    offset += (uint)chunk.Length;
                }
                this.backgroundWorkerVerifyNordicFW.ReportProgress(100);
                e.Result = (object)1;
                device.CloseDev(handle);
                fileStream.Close();
                binaryReader.Close();
            }
            else
                e.Result = (object)0;
        }

        /// <summary>
        /// Verification fills 60–100% when a CM update happened in the same run (50 maps to 80),
        /// and 50–100% otherwise (50 maps to 75).
        /// </summary>
        private void backgroundWorkerVerifyNordicFW_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
            if (Common.CMFWNeedUpdate)
                this.progressBarupdate.Value = (int)((double)e.ProgressPercentage * 0.4) + 60;
            else
                this.progressBarupdate.Value = (int)((double)e.ProgressPercentage * 0.5) + 50;
            this.labelUpdateprogress.Text = this.progressBarupdate.Value.ToString() + "%";
        }

        /// <summary>
        /// After a successful verify it starts the 50 s reconnect timer, asks the user to press
        /// power, and sets the FLASHFW_AFTER phase before sending one final command. A reconnect
        /// then runs CheckVer, whose completion either writes the serial or closes the page.
        /// </summary>
        private void backgroundWorkerVerifyNordicFW_RunWorkerCompleted(
       object sender,
       RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result) == 0)
                this.processupdatefail();
            else
            {
                Thread.Sleep(1000);
                timerexitbldetect.Enabled = true;
                timerexitbldetect.Start();
                labelpluginDevice.ForeColor = Color.White;
                labelPromptMessage.ForeColor = Common.greendarktheme;
                labelUpdateInfor.Visible = false;
                labelUpdateprogress.Visible = false;
                progressBarupdate.Visible = false;
                labelpluginDevice.Text = ResourceStr.presspower;
                this.BackgroundImage = global::EvveTix.Properties.Resources.DormevoT2_PowerOn;
                // The phase must be set before the device re-enumerates. HandleDeviceListenerEvent
                // stops timerexitbldetect only when it sees FLASHFW_AFTER.
                curstate = eState.STATE_FLASHFW_AFTER;
                IntPtr handle = device.OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
                if (handle != IntPtr.Zero)
                {
                    byte[] buffdata = new byte[80];
                    device.SendCommand(handle, (ushort)7, (ushort)0, (byte)11, (byte)0, (byte)0, (byte)1, (ushort)5, 300, buffdata, buffdata);
                }
            }
        }

        /// <summary>
        /// Tab turns on focus rectangles for both buttons, and they stay on from then on.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                this.buttonCancel.ShowFocusRect = true;
                this.buttonUpdate.ShowFocusRect = true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Keeps the form draggable from the button and shows the pressed image.
        /// </summary>
        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            labelpluginDevice_MouseDown(sender, e);
            buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_clicked;
        }

        private void buttonUpdate_MouseDown(object sender, MouseEventArgs e)
        {
            labelpluginDevice_MouseDown(sender, e);
            buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_click;
        }

        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_Enter(object sender, EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_Leave(object sender, EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
        }

        /// <summary>
        /// Sets FAILED so plug events do not restart the version check, then asks the user. Retry
        /// re-runs buttonUpdate_Click with the current flags. Cancel shows the red no-retry message
        /// and re-enables Cancel.
        /// </summary>
        private void processupdatefail()
        {
            curstate = eState.STATE_FAILED;
            if (MessageBox.Show(ResourceStr.updatefail, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Retry)
            {
                // When the CM firmware is already current, CMFWNeedUpdate is cleared so the
                // retried flash step uses the 0–50 and 50–100 progress ranges.
                if (Common.updateInfo.iSameCMVer)
                    Common.CMFWNeedUpdate = false;
                buttonUpdate_Click(null, null);
            }
            else
            {
                labelUpdateInfor.Text = ResourceStr.updatefailnoretry;
                labelUpdateInfor.ForeColor = Color.Red;
                labelUpdateInfor.Visible = true;
                this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
                this.buttonCancel.Visible = true;
                buttonCancel.Enabled = true;
                labelPromptMessage.Visible = true;
                labelUpdateprogress.Visible = true;
                progressBarupdate.Visible = true;
            }
        }

        /// <summary>
        /// Concatenates the resource byte arrays CXFWSector0, CXFWSector1 and so on into CMFW.bin,
        /// stopping once the bytes written reach CXFileSize. For example, a size of 10000 with
        /// 4096-byte sectors reads three sectors and writes 12288 bytes.
        /// </summary>
        private void backgroundWorkerProcessCXFW_DoWork(object sender, DoWorkEventArgs e)
        {
            FileStream outputStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CMFW.bin", FileMode.Create);
            BinaryWriter binaryWriter = new BinaryWriter(outputStream);
            ResourceSet resourceSet = new ResourceSet(Common.resfile);
            long sectorCount = 0;
            long fileSize = Convert.ToInt64(resourceSet.GetObject("CXFileSize"));
            long written = 0;
            int sectorIndex = 0;
            while (written < fileSize)
            {
                byte[] buffer = (byte[])resourceSet.GetObject("CXFWSector" + sectorIndex++.ToString());
                written += (long)buffer.Length;
                binaryWriter.Write(buffer);
                ++sectorCount;
            }
            binaryWriter.Close();
            outputStream.Close();
            resourceSet.Close();
        }

        /// <summary>
        /// Runs on the UI thread after the CM file is built. It sends CMFW.bin to whichever
        /// identity answers, and progress arrives back through WndProc. On success it starts the 50
        /// s reconnect timer and enters CMFW_AFTER; otherwise it shows the failure prompt.
        /// </summary>
        private void UpdateCMFW()
        {
            curstate = eState.STATE_CM_UPDATEING;
            string binfile = "";
            binfile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CMFW.bin";
            // An existing CMFW.bin is reused. The file is rebuilt from the resource sectors only
            // when it is missing.
            if (!File.Exists(binfile))
            {
                FileStream fileStream = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CMFW.bin", FileMode.Create);
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                ResourceSet resourceSet = new ResourceSet(Common.resfile);
                long sectorCount = 0;
                long fileSize = Convert.ToInt64(resourceSet.GetObject("CXFileSize"));
                long written = 0;
                int sectorIndex = 0;
                while (written < fileSize)
                {
                    byte[] buffer = (byte[])resourceSet.GetObject("CXFWSector" + sectorIndex++.ToString());
                    written += (long)buffer.Length;
                    binaryWriter.Write(buffer);
                    ++sectorCount;
                }
                binaryWriter.Close();
                fileStream.Close();
                resourceSet.Close();
            }
            bool success = false;
            // The normal VID/PID is tried first and the ROM pair second. If neither answers,
            // success stays false and the failure prompt is shown.
            if (device.GetCMFWVer(Convert.ToUInt16(Common.updateInfo.strVID, 16), Convert.ToUInt16(Common.updateInfo.strPID, 16)) != 0)
                success = device.UpdateCMFW(binfile, Convert.ToUInt16(Common.updateInfo.strVID, 16), Convert.ToUInt16(Common.updateInfo.strPID, 16), Handle, WM_UPDATINGSTATUS);
            else if (device.GetCMFWVer(Convert.ToUInt16(Common.updateInfo.strCMROMVID, 16), Convert.ToUInt16(Common.updateInfo.strCMROMPID, 16)) != 0)
                success = device.UpdateCMFW(binfile, Convert.ToUInt16(Common.updateInfo.strCMROMVID, 16), Convert.ToUInt16(Common.updateInfo.strCMROMPID, 16), Handle, WM_UPDATINGSTATUS);
            if (success)
            {
                timercmexitbldetect.Enabled = true;
                timercmexitbldetect.Start();
                curstate = eState.STATE_CMFW_AFTER;
                labelpluginDevice.ForeColor = Common.greendarktheme;
                labelPromptMessage.ForeColor = Common.greendarktheme;
            }
            else
                processupdatefail();
        }

        /// <summary>
        /// Starts the CM update once the worker has written CMFW.bin, so the file is complete
        /// before UpdateCMFW opens it.
        /// </summary>
        private void backgroundWorkerProcessCXFW_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            UpdateCMFW();
        }

        /// <summary>
        /// One-shot check 50 s after a CM update. If neither identity has reappeared by then, the
        /// user is asked to reconnect the device.
        /// </summary>
        private void timercmexitbldetect_Tick(object sender, EventArgs e)
        {
            timercmexitbldetect.Stop();
            timercmexitbldetect.Enabled = false;
            if (!romconnect && !devconnect)
            {
                MessageBox.Show(ResourceStr.reconnectdev);
            }
        }

        /// <summary>
        /// One-shot check 50 s after flash verification. Only the normal identity counts as back.
        /// </summary>
        private void timerexitbldetect_Tick(object sender, EventArgs e)
        {
            timerexitbldetect.Stop();
            timerexitbldetect.Enabled = false;
            if (!devconnect)
            {
                MessageBox.Show(ResourceStr.reconnectdev);
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the two timers, then the rest of the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, wires every event handler used above, and sets both reconnect
        /// timers to 50000 ms. Every label, the form itself and both buttons share the drag
        /// handlers, and the three workers used for FW.bin conversion, programming and verification
        /// report progress.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(USBUpdate));
            this.labelHeader = new Label();
            this.labelpluginDevice = new Label();
            this.labelPromptMessage = new Label();
            this.labelUpdateprogress = new Label();
            this.labelUpdateInfor = new Label();
            this.labeltargetver = new Label();
            this.labelCurFWver = new Label();
            this.backgroundWorkerProcessFWData = new BackgroundWorker();
            this.backgroundWorkerCheckVer = new BackgroundWorker();
            this.backgroundWorkerGetRegionInfor = new BackgroundWorker();
            this.backgroundWorkerNordicProgram = new BackgroundWorker();
            this.backgroundWorkerVerifyNordicFW = new BackgroundWorker();
            this.labeldevstatus2 = new Label();
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.fontDialog1 = new FontDialog();
            this.backgroundWorkerProcessCXFW = new BackgroundWorker();
            this.timercmexitbldetect = new System.Windows.Forms.Timer(this.components);
            this.timerexitbldetect = new System.Windows.Forms.Timer(this.components);
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.SuspendLayout();
            //
            // labelHeader
            //
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelHeader.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labelpluginDevice
            //
            this.labelpluginDevice.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelpluginDevice, "labelpluginDevice");
            this.labelpluginDevice.ForeColor = Color.Black;
            this.labelpluginDevice.Name = "labelpluginDevice";
            this.labelpluginDevice.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelpluginDevice.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labelPromptMessage
            //
            this.labelPromptMessage.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelPromptMessage, "labelPromptMessage");
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelPromptMessage.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labelUpdateprogress
            //
            this.labelUpdateprogress.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelUpdateprogress, "labelUpdateprogress");
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelUpdateprogress.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labelUpdateInfor
            //
            this.labelUpdateInfor.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelUpdateInfor, "labelUpdateInfor");
            this.labelUpdateInfor.Name = "labelUpdateInfor";
            this.labelUpdateInfor.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelUpdateInfor.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labeltargetver
            //
            resources.ApplyResources(this.labeltargetver, "labeltargetver");
            this.labeltargetver.BackColor = Color.Transparent;
            this.labeltargetver.Name = "labeltargetver";
            this.labeltargetver.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labeltargetver.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // labelCurFWver
            //
            resources.ApplyResources(this.labelCurFWver, "labelCurFWver");
            this.labelCurFWver.BackColor = Color.Transparent;
            this.labelCurFWver.Name = "labelCurFWver";
            this.labelCurFWver.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labelCurFWver.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // backgroundWorkerProcessFWData
            //
            this.backgroundWorkerProcessFWData.WorkerReportsProgress = true;
            this.backgroundWorkerProcessFWData.WorkerSupportsCancellation = true;
            this.backgroundWorkerProcessFWData.DoWork += new DoWorkEventHandler(this.backgroundWorkerProcessFWData_DoWork);
            this.backgroundWorkerProcessFWData.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerProcessFWData_ProgressChanged);
            this.backgroundWorkerProcessFWData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerProcessFWData_RunWorkerCompleted);
            //
            // backgroundWorkerCheckVer
            //
            this.backgroundWorkerCheckVer.DoWork += new DoWorkEventHandler(this.backgroundWorkerCheckVer_DoWork);
            this.backgroundWorkerCheckVer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerCheckVer_RunWorkerCompleted);
            //
            // backgroundWorkerGetRegionInfor
            //
            this.backgroundWorkerGetRegionInfor.DoWork += new DoWorkEventHandler(this.backgroundWorkerGetRegionInfor_DoWork);
            this.backgroundWorkerGetRegionInfor.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerGetRegionInfor_RunWorkerCompleted);
            //
            // backgroundWorkerNordicProgram
            //
            this.backgroundWorkerNordicProgram.WorkerReportsProgress = true;
            this.backgroundWorkerNordicProgram.DoWork += new DoWorkEventHandler(this.backgroundWorkerNordicProgram_DoWork);
            this.backgroundWorkerNordicProgram.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerNordicProgram_ProgressChanged);
            this.backgroundWorkerNordicProgram.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerNordicProgram_RunWorkerCompleted);
            //
            // backgroundWorkerVerifyNordicFW
            //
            this.backgroundWorkerVerifyNordicFW.WorkerReportsProgress = true;
            this.backgroundWorkerVerifyNordicFW.DoWork += new DoWorkEventHandler(this.backgroundWorkerVerifyNordicFW_DoWork);
            this.backgroundWorkerVerifyNordicFW.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerVerifyNordicFW_ProgressChanged);
            this.backgroundWorkerVerifyNordicFW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerVerifyNordicFW_RunWorkerCompleted);
            //
            // labeldevstatus2
            //
            this.labeldevstatus2.BackColor = Color.Transparent;
            resources.ApplyResources(this.labeldevstatus2, "labeldevstatus2");
            this.labeldevstatus2.Name = "labeldevstatus2";
            this.labeldevstatus2.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.labeldevstatus2.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // progressBarupdate
            //
            this.progressBarupdate.BackColor = Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            resources.ApplyResources(this.progressBarupdate, "progressBarupdate");
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = Color.Transparent;
            this.progressBarupdate.ProgressBarColor = Color.FromArgb(68, 214, 44);
            this.progressBarupdate.ProgressFont = new Font("Arial", 10f);
            this.progressBarupdate.TabStop = false;
            this.progressBarupdate.Value = 0;
            //
            // backgroundWorkerProcessCXFW
            //
            this.backgroundWorkerProcessCXFW.DoWork += new DoWorkEventHandler(this.backgroundWorkerProcessCXFW_DoWork);
            this.backgroundWorkerProcessCXFW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerProcessCXFW_RunWorkerCompleted);
            //
            // timercmexitbldetect
            //
            this.timercmexitbldetect.Interval = 50000;
            this.timercmexitbldetect.Tick += new EventHandler(this.timercmexitbldetect_Tick);
            //
            // timerexitbldetect
            //
            this.timerexitbldetect.Interval = 50000;
            this.timerexitbldetect.Tick += new EventHandler(this.timerexitbldetect_Tick);
            //
            // buttonUpdate
            //
            resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
            this.buttonUpdate.BackColor = Color.Transparent;
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_disabled;
            this.buttonUpdate.Cursor = Cursors.Default;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.ForeColor = Color.White;
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.ShowFocusRect = false;
            this.buttonUpdate.TabStop = false;
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.Enter += new EventHandler(this.buttonUpdate_Enter);
            this.buttonUpdate.Leave += new EventHandler(this.buttonUpdate_Leave);
            this.buttonUpdate.MouseDown += new MouseEventHandler(this.buttonUpdate_MouseDown);
            this.buttonUpdate.MouseEnter += new EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new EventHandler(this.buttonUpdate_MouseLeave);
            this.buttonUpdate.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackColor = Color.Transparent;
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
            this.buttonCancel.Cursor = Cursors.Default;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.ForeColor = Color.White;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.buttonCancel.Enter += new EventHandler(this.buttonCancel_Enter);
            this.buttonCancel.Leave += new EventHandler(this.buttonCancel_Leave);
            this.buttonCancel.MouseDown += new MouseEventHandler(this.buttonCancel_MouseDown);
            this.buttonCancel.MouseEnter += new EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new EventHandler(this.buttonCancel_MouseLeave);
            this.buttonCancel.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            //
            // USBUpdate
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoValidate = AutoValidate.Disable;
            this.BackgroundImage = global::EvveTix.Properties.Resources.updating;
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.labeldevstatus2);
            this.Controls.Add(this.labeltargetver);
            this.Controls.Add(this.labelCurFWver);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.labelUpdateInfor);
            this.Controls.Add(this.labelpluginDevice);
            this.Controls.Add(this.labelHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "USBUpdate";
            this.FormClosed += new FormClosedEventHandler(this.FormFWUStep1_FormClosed);
            this.Load += new EventHandler(this.FormFWUStep1_Load);
            this.Shown += new EventHandler(this.FormFWUStep1_Shown);
            this.MouseDown += new MouseEventHandler(this.labelpluginDevice_MouseDown);
            this.MouseMove += new MouseEventHandler(this.labelpluginDevice_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
