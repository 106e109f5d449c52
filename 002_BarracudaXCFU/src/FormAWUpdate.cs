/*
 * Drives a borderless firmware-update window for a dongle and headset pair. On load it opens a HID
 * OTA session and checks the remote connection status, then hands off to background workers:
 * backgroundWorkercheckFWVer reads the installed dongle, headset and USB versions (the USB one
 * through an external downloader process), compares them with the bundled versions in
 * Common.updateInfo and loads only the outdated images into the OTA object. The Update button, or
 * a bootloader-mode dongle found at load, runs backgroundWorkerUpdateFW, which pushes the loaded
 * images while a helper thread polls progress onto the UI, then rewrites the USB image when
 * needed. USB plug events reach the form through WndProc and the device listener and set shared
 * flags in Common that steer which path runs. Before each Close, Common.NextPage records which
 * page the caller should show next.
 */
using VELROVIO;
using ZENLEVIO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using CustomerFirmwareUpdater;
using BarracudaXCFU.Properties;

namespace BarracudaXCFU
{
    public partial class FormAWUpdate : Form
    {
        /// <summary>
        /// One OTA session shared by the UI thread, the three workers and the progress thread; each
        /// caller checks IS_HID_Connected before open() so an open session is reused rather than
        /// reopened.
        /// </summary>
        private AW_HID_OTA _AW_HID_OTA = new AW_HID_OTA();
        /// <summary>
        /// Device access handed in by the caller; used only in Load's catch block to test whether
        /// the bootloader-mode dongle is present.
        /// </summary>
        private readonly DeviceInterface device;

        /// <summary>
        /// Launched by file name with the working directory set to the USB firmware file's folder;
        /// Load refuses to go on if it is missing beside the application executable.
        /// </summary>
        private const string YUI_HID_DOWNLOADER = @"YST USB Image HID Downloader.exe";

        /// <summary>
        /// The four VID/PID pairs registered with the listener; HandleDeviceListenerEvent compares
        /// each event's pair against them by equality to decide which flags to change.
        /// </summary>
        private Common.VidPid dongleVidPid;
        private Common.VidPid dongleblVidPid;
        private Common.VidPid AWdongleVidPid;
        private Common.VidPid AWdongleblVidPid;

        /// <summary>
        /// STATE_NULL means no version check or update has started yet; the plug handlers only
        /// start headset detection or flag a bootloader-first update while it holds.
        /// </summary>
        private eState curState = eState.STATE_NULL;
        /// <summary>
        /// Cursor position inside the form at the last mouse press, used as the anchor when
        /// dragging the borderless window.
        /// </summary>
        private Point lastPoint = Point.Empty;
        private DeviceListener deviceListener = new DeviceListener();

        /// <summary>
        /// Connection flag for the first two pairs only; the other two pairs set
        /// Common.dongleconnected and Common.dongleblconnected instead.
        /// </summary>
        private bool dongleconn = false;
        /// <summary>
        /// Loop condition for the progress-polling thread; set true before the OTA update runs and
        /// cleared once update() returns.
        /// </summary>
        private bool getprogress;

        public FormAWUpdate(DeviceInterface device)
        {
            InitializeComponent();

            this.device = device;
        }

        /// <summary>
        /// OTA status messages go to the console only; nothing on screen shows them.
        /// </summary>
        private void _AW_HID_OTA_onHIDUpdateMessageEvent(string msg)
        {
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Runs after Load, once the form is visible, so label and form sizes used in the layout
        /// below are already final.
        /// </summary>
        private void FormAWUpdate_Shown(object sender, EventArgs e)
        {

            _AW_HID_OTA.onHIDUpdateMessageEvent += new AW_HID_OTA.HIDUpdateMessageEventHandler(_AW_HID_OTA_onHIDUpdateMessageEvent);


            // Default exit route; handlers that need another page after this one overwrite it just
            // before calling Close.
            Common.NextPage = PageIndex.Close;
            // product name
            float ratio = this.Width / 730.0f;
            // Shrinks the header font one point at a time until the title fits beside the logo
            // with 50 px to spare; the logo width is scaled by the form width over 730, e.g. a
            // width of 1095 gives a ratio of 1.5. labelHeader is AutoSize, so its width follows
            // each new font.
            while (labelHeader.Width > (this.Width - Common.logowidth * ratio - 50))
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);

            // Puts Update 40 px from the right edge and Common.hspacebtnbottom above the bottom,
            // then Cancel to its left, separated by Common.wspacebutton, on the same row.
            buttonUpdate.Location = new Point(Size.Width - buttonUpdate.Width - 40,
                    Size.Height - buttonUpdate.Height - Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonUpdate.Location.X - Common.wspacebutton - buttonCancel.Width,
                 buttonUpdate.Location.Y);
        }

        void FormAWUpdate_Load(object sender, EventArgs e)
        {
            // User-painted double buffering avoids flicker when the stretched background image and
            // transparent labels repaint.
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // The same formatted title, with the product name upper-cased, serves as both window
            // caption and header text.
            Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper());
            labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper());
            buttonCancel.Text = ResourceStr.Cancel;
            buttonUpdate.Text = ResourceStr.update;
            buttonUpdate.ForeColor = Common.btnfontcolor;
            buttonCancel.ForeColor = Common.btnfontcolor;

            labelpoweronheadset.Text = ResourceStr.poweronheadset;
            labelpoweronheadset.ForeColor = Common.greendarktheme;
            labelHeader.ForeColor = Common.greendarktheme;

            // Without the downloader neither the USB version check nor the USB update can run, so
            // Load returns here before any listener or worker starts; Update then stays disabled
            // from the designer and only Cancel works.
            if (!File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\" + YUI_HID_DOWNLOADER))
            {
                MessageBox.Show("YUI HID DOWNDER File lost!");
                return;
            }
         

            // Three pairs come from the update info, while the bootloader pair is fixed in code.
            dongleVidPid = new Common.VidPid(Common.updateInfo.DongleVID, Common.updateInfo.DonglePID, false);
            dongleblVidPid = new Common.VidPid(Common.updateInfo.DongleBLVID, Common.updateInfo.DongleBLPID, false);
            AWdongleVidPid = new Common.VidPid(Common.updateInfo.AWDongleVID, Common.updateInfo.AWDonglePID, false);
            AWdongleblVidPid = new Common.VidPid("276D", "F002", false);

            // Only pairs registered here can match in HandleDeviceListenerEvent.
            deviceListener.AddDevice(dongleVidPid);
            deviceListener.AddDevice(dongleblVidPid);
            deviceListener.AddDevice(AWdongleVidPid);
            deviceListener.AddDevice(AWdongleblVidPid);

            // The listener is bound to this window's handle; the messages it needs arrive through
            // the WndProc override below.
            deviceListener.Start(Handle);
            deviceListener.RaiseDeviceEvent += new EventHandler<DeviceListenerEvent>(HandleDeviceListenerEvent);

            curState = eState.STATE_NULL;

          
            // If the dongle opens in normal mode, its remote connection status picks the first
            // step: the Disconnected value, which the headset-detection loop also treats as
            // success, goes straight to the version check; any other value starts that loop.
            try
            {

                // Hex strings become ushorts, e.g. "1A2B" gives 6699; a malformed value or a
                // failed open throws and lands in the catch below.
                ushort AW_VID = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
                ushort AW_PID = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);
                if (!_AW_HID_OTA.IS_HID_Connected)
                {
                    _AW_HID_OTA.open(AW_VID, AW_PID);
                }

                // Marked before the status queries so the rest of the flow sees the dongle as
                // present.
                Common.dongleconnected = true;
                AW_HID_OTA.HID_Mode USBMode = _AW_HID_OTA.AW_GET_REMOTE_MODE();
                AW_HID_OTA.HID_Connection_Status msgAdapterConnectStatus = _AW_HID_OTA.AW_GET_REMOTE_CONNECT_STATUS();
                if (msgAdapterConnectStatus == AW_HID_OTA.HID_Connection_Status.HID_STATUS_Disconnected)
                {
                    labelpoweronheadset.ForeColor = Common.lightgray;
                    if (!backgroundWorkercheckFWVer.IsBusy)
                    {
                        // Leaving STATE_NULL here stops a later plug event of the normal dongle
                        // from also starting headset detection.
                        curState = eState.AWGETVER;
                        backgroundWorkercheckFWVer.RunWorkerAsync();
                    }

                }
                else
                {
                    // Any other status means waiting for the headset on a worker; its completion
                    // starts the version check.
                    if (!backgroundWorkerDetectHeadset.IsBusy)
                        backgroundWorkerDetectHeadset.RunWorkerAsync();
                }



            }
            catch (Exception ex)
            {
                
                // Opening failed; if the bootloader-mode dongle is present the update worker
                // starts at once with no click. It takes its bootloader branch only when
                // Common.DevSolution also marks that family, and on success its completion sees
                // updateawblfirst and restarts headset detection.
                if (device.IsExist(0x276D, 0xF002))
                {
                    Common.dongleblconnected = true;
                    Common.updateawblfirst = true;
                    if (!backgroundWorkerUpdateFW.IsBusy)
                        backgroundWorkerUpdateFW.RunWorkerAsync();

                }
                
            }



        }

        /// <summary>
        /// Called for each plug or unplug the listener reports; the first matching pair in the
        /// chain below decides which flags change.
        /// </summary>
        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            // Unplugging this dongle also closes an open OTA session, so later open() calls start
            // a fresh session.
            if (dongleVidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                {
                    if (_AW_HID_OTA.IS_HID_Connected)
                    {
                        _AW_HID_OTA.close();
                    }
                    dongleconn = false;

                }
                else
                {
                    dongleconn = true;
                    Common.DevSolution = DeviceSolution.Avnera;
                }
            }
            else if (dongleblVidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                {
                    dongleconn = false;
                }
                else
                {
                    dongleconn = true;
                    Common.DevSolution = DeviceSolution.Avnera;
                }
            }
            else if (AWdongleVidPid == e.GetVidPid())
            {
                // Unplug only clears the shared flag; a worker already running is not stopped.
                if (!e.IsConnected())
                {

                    Common.dongleconnected = false;

                }
                else
                {
              
                    Common.dongleconnected = true;
                    Common.DevSolution = DeviceSolution.AudioWise;
                    // Only before any check or update has started does the normal dongle's arrival
                    // trigger headset detection, which leads on to the version check.
                    if (curState == eState.STATE_NULL)
                    {

                        if (!backgroundWorkerDetectHeadset.IsBusy)
                            backgroundWorkerDetectHeadset.RunWorkerAsync();
                    }
                }
            }

            else if (AWdongleblVidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                {
                    Common.dongleblconnected = false;

                }
                else
                {
                    Common.dongleblconnected = true;
                    Common.DevSolution = DeviceSolution.AudioWise;
                    // A bootloader dongle arriving before any work is only flagged here; the
                    // update worker's completion reads updateawblfirst to know a headset detection
                    // must follow.
                    if (curState == eState.STATE_NULL)
                    {
                        Common.updateawblfirst = true;
                    }
                }

            }
        }

        /// <summary>
        /// Hover swaps in the hover artwork; MouseLeave restores the normal image and arrow cursor.
        /// </summary>
        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.Cursor = Cursors.Hand;
            buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.Cursor = Cursors.Arrow;
            buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_normal;
        }

        /// <summary>
        /// Cancel ends the flow; FormClosed then releases the OTA session.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            buttonUpdate.Cursor = Cursors.Hand;
            buttonUpdate.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            buttonUpdate.Cursor = Cursors.Arrow;
            buttonUpdate.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_normal;
        }

        
        /// <summary>
        /// Polls up to 100 times for the status the code counts as a linked headset. Each pass
        /// sleeps 500 ms, or 1000 ms after an exception, so it gives up after about 50 to 100
        /// seconds plus the time of the calls themselves.
        /// </summary>
        private void backgroundWorkerDetectHeadset_DoWork(object sender, DoWorkEventArgs e)
        {

            //wait for the headset to connect.
            int i = 100;
            // Default result, so running out of attempts reports failure to the completion
            // handler.
            e.Result = 0;
            ushort AW_VID = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
            ushort AW_PID = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);
            while (i-- > 0)
            {
                try
                {
                    

                    // Opening inside the loop lets a dongle that re-enumerates be picked up on a
                    // later pass.
                    if (!_AW_HID_OTA.IS_HID_Connected)
                    {
                        _AW_HID_OTA.open(AW_VID, AW_PID);
                    }
                    // get usb mode
                    // get 	msgAdapterConnectStatus
                    AW_HID_OTA.HID_Mode msgAdapterOTAMode = _AW_HID_OTA.AW_GET_REMOTE_MODE();
                    AW_HID_OTA.HID_Connection_Status msgAdapterConnectStatus = _AW_HID_OTA.AW_GET_REMOTE_CONNECT_STATUS();
                    // if got headset respond
                    if (msgAdapterConnectStatus == AW_HID_OTA.HID_Connection_Status.HID_STATUS_Disconnected)
                    {
                        e.Result = 1;
                        return;
                    }

                    Thread.Sleep(500);



                }
                catch (Exception ex)
                {

                    Thread.Sleep(1000);

                }

            }


        }

        /// <summary>
        /// Result "1" moves on to the version check; any other result asks the user to reconnect
        /// and sends the flow back to the dongle-connection page.
        /// </summary>
        private void backgroundWorkerDetectHeadset_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            if (e.Result.ToString() == "1")
            {
                labelpoweronheadset.ForeColor = Common.lightgray;
                if (!backgroundWorkercheckFWVer.IsBusy)
                    backgroundWorkercheckFWVer.RunWorkerAsync();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Please reconnect dongle and retry!");
                Common.NextPage = PageIndex.ConnDongle;
                this.Close();
            }


        }

        /// <summary>
        /// Both buttons are disabled so the update cannot be cancelled or started twice while
        /// flashing; the prompt warns against unplugging until the worker finishes.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {

            buttonCancel.Enabled = false;
            buttonCancel.BackgroundImage = Resources.button_cancel_disabled;
            buttonUpdate.Enabled = false;
            buttonUpdate.BackgroundImage = Resources.button_update_disabled;
            progressBarupdate.Visible = true;
            labelPromptMessage.Visible = true;
            labelUpdateInfor.Visible = true;
            labelUpdateprogress.Visible = true;
            labelPromptMessage.Text = ResourceStr.Nounplug;

            if (!backgroundWorkerUpdateFW.IsBusy)
                backgroundWorkerUpdateFW.RunWorkerAsync();
        }


        /// <summary>
        /// Up to 10 attempts, 1 s apart after a failure. Each reads the dongle and headset custom
        /// versions over HID, closes the session, runs the downloader against the dongle's VID/PID
        /// to read the USB version, then compares all three with the bundled versions. The first
        /// full success sets Result 1 and stops; if all fail, Result stays 0.
        /// </summary>
        private void backgroundWorkercheckFWVer_DoWork(object sender, DoWorkEventArgs e)
        {
            ushort AW_VID = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
            ushort AW_PID = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);
            int retry = 10;
            while (retry-- > 0)
            {
                try
                {

                    if (!_AW_HID_OTA.IS_HID_Connected)
                    {
                        _AW_HID_OTA.open(AW_VID, AW_PID);
                    }

                    //  get usb fw ver

                    string curcustver = _AW_HID_OTA.AW_GET_CUST_VERSION(false, "MCU_CODE");
                    Common.updateInfo.ActAWDongleVer = curcustver.Substring(0, curcustver.LastIndexOf('.'));

                    // The true argument reads the headset side, shown by where the result is
                    // stored; the same trimming applies.
                    string curcustverhead = _AW_HID_OTA.AW_GET_CUST_VERSION(true, "MCU_CODE");
                    Common.updateInfo.ActAWHeadsetVer = curcustverhead.Substring(0, curcustverhead.LastIndexOf('.'));
                    _AW_HID_OTA.close();


                    // The session is closed just above, before the downloader is launched against
                    // the same VID/PID.
                    FileInfo f = new FileInfo(Common.AWUSBFWFile);
                    string ver = "";
                    string fw_ver = "";
                    using (Process p = new Process())
                    {
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.FileName = YUI_HID_DOWNLOADER;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.WorkingDirectory = f.DirectoryName;
                        p.StartInfo.Arguments = "/script " + f.Name + " /c /vd " + Common.updateInfo.AWDongleVID+" /pd "+ Common.updateInfo.AWDonglePID;
                        p.Start();
                        while (!p.StandardOutput.EndOfStream)
                        {
                            string line = p.StandardOutput.ReadLine();
                            Console.WriteLine(line);
                            // A line starting "AP Device Cust" gives the USB version as its last
                            // space-separated token minus the final dot field, e.g. "... 2.0.1"
                            // becomes "2.0"; an "AP Device Firmware" line is kept whole in fw_ver.
                            if (line.Trim().StartsWith("AP Device Cust") && line.LastIndexOf(" ") != -1)
                            {
                                ver = line.Substring(line.LastIndexOf(" ") + 1).Trim();
                                ver = ver.Substring(0, ver.LastIndexOf('.'));
                                Common.updateInfo.ActAWUSBVer = ver;
                            }
                            else if (line.Trim().StartsWith("AP Device Firmware") && line.LastIndexOf(" ") != -1)
                            {
                                fw_ver = line.Substring(line.LastIndexOf(" ") + 1).Trim();
                            }


                        }
                    }



                    // Utils.compareVersion compares the versions part by part, as numbers where
                    // both parts are numeric. A negative result means the installed version comes
                    // before the bundled one. Every "Same < 0" test in this form reads as "needs
                    // update", e.g. "1.2" against "1.3" gives a negative value.
                    Common.updateInfo.AWDongleVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWDongleVer, Common.updateInfo.AWDongleNewVer);
                    Common.updateInfo.AWHeadsetVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWHeadsetVer, Common.updateInfo.AWHeadsetNewVer);

                    if (ver != null)
                    {
                        Common.updateInfo.ActAWUSBVer = ver;
                    }
                    else
                        Common.updateInfo.ActAWUSBVer = fw_ver;
                    Common.updateInfo.AWUSBVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWUSBVer, Common.updateInfo.AWUSBNewVer);

                    System.Threading.Thread.Sleep(3000);
                    e.Result = 1;
                    break;



                }
                catch (Exception ex)
                {
                    // A failed attempt leaves Result at 0; a later successful attempt overwrites
                    // it with 1.
                    e.Result = 0;
                    System.Threading.Thread.Sleep(1000);
                }
            }


        }

        /// <summary>
        /// Result 1 shows installed and bundled versions and loads the outdated images; Result 0
        /// offers a retry.
        /// </summary>
        private void backgroundWorkercheckFWVer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int i = Convert.ToInt32(e.Result);
            if (i == 1)
            {
                labelheadsettargetver.Visible = true;
                labeldongletargetver.Visible = true;
                labelHeadsetCurFWver.Visible = true;
                labelDongleVer.Visible = true;
                labelheadsettargetver.ForeColor = Common.lightgray;
                labeldongletargetver.ForeColor = Common.lightgray;
                labelheadsettargetver.Text = ResourceStr.lastestver + Common.updateInfo.AWHeadsetNewVer;
                labeldongletargetver.Text = ResourceStr.lastestver + Common.updateInfo.AWDongleNewVer;
                labelDongleVer.Text = ResourceStr.donglever + Common.updateInfo.ActAWDongleVer;

                // The dongle row turns green when the dongle firmware is behind; if only the USB
                // part is behind, the row shows the USB version instead, also green; otherwise it
                // is gray.
                if (Common.updateInfo.AWDongleVerSame < 0)
                {
                    labelDongleVer.ForeColor = Common.greendarktheme;
                }else if(Common.updateInfo.AWUSBVerSame < 0)
                {
                    labelDongleVer.Text = ResourceStr.donglever + Common.updateInfo.ActAWUSBVer;
                    labelDongleVer.ForeColor = Common.greendarktheme;
                }
                else
                {
                    labelDongleVer.ForeColor = Common.lightgray;
                }

                labelHeadsetCurFWver.Text = ResourceStr.headsetver + Common.updateInfo.ActAWHeadsetVer;



                if (Common.updateInfo.AWHeadsetVerSame < 0)
                {
                    labelHeadsetCurFWver.ForeColor = Common.greendarktheme;
                }
                else
                {
                    labelHeadsetCurFWver.ForeColor = Common.lightgray;
                }

                // add image
                _AW_HID_OTA.clearAWDongleImage();
                _AW_HID_OTA.clearAWHeadsetImage1();
                _AW_HID_OTA.clearAWHeadsetImage2();
                // After the clears above, only outdated dongle and headset images are loaded, so
                // update() later sends just those; the USB image is never loaded here and is
                // handled separately by the update worker.
                if (Common.updateInfo.AWDongleVerSame < 0)
                {
                    byte[] bs = File.ReadAllBytes(Common.AWDongleFWFile);
                    _AW_HID_OTA.setAWDongleImage(bs);
                }

                if (Common.updateInfo.AWHeadsetVerSame < 0)
                {
                    byte[] bs = File.ReadAllBytes(Common.AWHeadsetFWFile);
                    _AW_HID_OTA.setAWHeadsetImage1(bs);
                }

                // Update is enabled when any one of the three comparisons is negative.
                if (Common.updateInfo.AWDongleVerSame < 0 || Common.updateInfo.AWHeadsetVerSame < 0 || Common.updateInfo.AWUSBVerSame < 0)
                {
                    buttonUpdate.Visible = true;
                    buttonUpdate.Enabled = true;
                    buttonUpdate.BackgroundImage = Resources.button_update_normal;

                    labelPromptMessage.Text = ResourceStr.updatereq;
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                }
                else
                {
                    // Nothing is behind: the current-version rows are hidden and their texts
                    // copied onto the target rows, so the visible rows show the installed
                    // versions, and Update stays disabled.
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    labelPromptMessage.Text = ResourceStr.noneedupdate;

                    labelHeadsetCurFWver.Visible = false;
                    labelDongleVer.Visible = false;

                    labeldongletargetver.Text = labelDongleVer.Text;
                    labelheadsettargetver.Text = labelHeadsetCurFWver.Text;
                }


            }
            else if (i == 0)
            {

                // Retry reruns the same check; Cancel marks the failure in red and re-enables the
                // Cancel button.
                DialogResult dialogResult = MessageBox.Show(ResourceStr.checkverfail, "Update Failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                    if (dialogResult == DialogResult.Retry)
                    {
                        backgroundWorkercheckFWVer.RunWorkerAsync();
                    
                    }

                else
                {

                    labelPromptMessage.Text = ResourceStr.getfwverfail;
                    labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.Enabled = true;
                }


            }


        }

        /// <summary>
        /// Runs on the UI thread through Invoke from showProgressBar, and stops once the no-retry
        /// failure text is shown. Readings are capped at 100. When both dongle and headset are
        /// updated, each step's 0–100 is mapped into half the bar: the headset step to 0–50, the
        /// dongle step to 50–100, e.g. a dongle reading of 40 shows 70.
        /// </summary>
        void perFormStep()
        {
            if (ResourceStr.updatefailnoretry == labelUpdateInfor.Text)//has failed
                return;

            int curprogress =  _AW_HID_OTA.getProgress();

            if (curprogress > 100)
                curprogress = 100;
            if (Common.updateInfo.AWDongleVerSame < 0 && Common.updateInfo.AWHeadsetVerSame < 0)
            {
                if (_AW_HID_OTA.getUpdateStepInfo().Contains("Heaset"))
                {
                    curprogress = (int)(curprogress * 0.5);
                }
                else if (_AW_HID_OTA.getUpdateStepInfo().Contains("Dongle"))
                {
                    curprogress = 50 + (int)(curprogress * 0.5);
                }
            }

            // A reading more than 40 above the current bar is skipped, e.g. bar at 10 and reading
            // 55 leaves the bar at 10 and the label unchanged.
            if (curprogress - progressBarupdate.Value > 40) return;

            progressBarupdate.Value = curprogress;
            labelUpdateprogress.Text = curprogress.ToString() + "%";
            labelUpdateInfor.Text = ResourceStr.updatefw;
        }

        /// <summary>
        /// Helper-thread loop: every 500 ms it hands perFormStep to the UI thread while getprogress
        /// is true. Any exception, including the interrupt from the update worker, ends the loop
        /// without surfacing.
        /// </summary>
        void showProgressBar()
        {
            try
            {
                while (getprogress)
                {

                    Action opera = new Action(perFormStep);
                    this.Invoke(opera);//cross domian invoke

                    Thread.Sleep(500);//500 maybe fit to the usb reconnect time


                }
            }
            catch (ThreadInterruptedException e)
            {
                Console.WriteLine("ThreadInterruptedException=" + e.Message);
            }
            catch (Exception ex)
            {

            }



        }

        /// <summary>
        /// Parses the USB firmware file into an image object and sends its data through the OTA
        /// session.
        /// </summary>
        void update_usb_image_mxic()
        {

            AW_MXIC_Image Image = new AW_MXIC_Image(Common.AWUSBFWFile);
            _AW_HID_OTA.update_usb_mxic(Image.ImageData);

        }
        /// <summary>
        /// using YST USB HID Downloader, the USB is setup.
        /// </summary>
        void UpdateUSBImg(bool is_holtek_in_bootloader)
        {

            // With the bootloader flag the downloader gets only the script and /f; otherwise it
            // also gets the OTA object's VID and PID as uppercase hex padded to four digits, e.g.
            // 0x3F becomes "003F".
            FileInfo f = new FileInfo(Common.AWUSBFWFile);
            string vid = _AW_HID_OTA.VID.ToString("X").PadLeft(4, '0');
            string pid = _AW_HID_OTA.PID.ToString("X").PadLeft(4, '0');

            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = YUI_HID_DOWNLOADER;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.WorkingDirectory = f.DirectoryName;

                if (is_holtek_in_bootloader)
                {
                    p.StartInfo.Arguments = "/script " + f.Name + " /f";
                }
                else
                {
                    p.StartInfo.Arguments = "/script " + f.Name + " /f /vd " + vid + " /pd " + pid;
                }
                p.Start();

                bool success = false;
                // Reads output until the process closes its stream; any non-blank line containing
                // "Write Image Success" marks the write as done.
                while (!p.StandardOutput.EndOfStream)
                {
                    string line = p.StandardOutput.ReadLine();
                    if(line.Trim().Length > 0)
                    {
                        Console.WriteLine(line);
                        if (line.IndexOf("Write Image Success") != -1)
                        {
                            success = true;
                        }
                    }
                }


                if (is_holtek_in_bootloader) return; // When update usb, will cause download exception. Need to disable check here.

                // Throwing makes the update worker report Result 0, which leads to processfail.
                if (!success) throw new Exception("Update USB fail");


            }


        }

        /// <summary>
        /// Retry sends the flow back to the dongle-connection page and closes. Cancel shows the
        /// no-retry failure text in red, which also makes perFormStep stop updating, and re-enables
        /// Cancel.
        /// </summary>
        void processfail()
        {
            String info = "";
            info = ResourceStr.updatefail + ResourceStr.retryprompt;
            DialogResult dialogResult = MessageBox.Show(info, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (dialogResult == DialogResult.Retry)
            {


                Common.NextPage = PageIndex.ConnDongle;
                Close();

            }
            else
            {
                labelUpdateInfor.Text = ResourceStr.updatefailnoretry;
                labelUpdateInfor.ForeColor = Color.Red;
                buttonCancel.Enabled = true;
                buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            }


        }

        /// <summary>
        /// Sets AWUPDATING so plug events no longer start work. A bootloader-mode dongle of this
        /// family gets only the downloader USB flash; otherwise the session is opened, update()
        /// sends any loaded images while a thread polls progress, the session is closed, and the
        /// USB image is flashed if its version is behind. Any exception gives Result 0.
        /// </summary>
        private void backgroundWorkerUpdateFW_DoWork(object sender, DoWorkEventArgs e)
        {
            ushort AW_VID = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
            ushort AW_PID = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);

            Thread threadshow = null;
            curState = eState.AWUPDATING;

            try
            {
                if (Common.dongleblconnected && Common.DevSolution == DeviceSolution.AudioWise)
                {
                    UpdateUSBImg(true);
                    e.Result = 1;
                }
                else
                {
                    if (!_AW_HID_OTA.IS_HID_Connected)
                    {
                        _AW_HID_OTA.open(AW_VID, AW_PID);
                    }


                    // Set before the polling thread starts so its loop runs from the first pass.
                    getprogress = true;
                    if (_AW_HID_OTA.hasAWImage()) 
                    {
                        
                        threadshow = new Thread(() => showProgressBar());
                        threadshow.Start();
                        _AW_HID_OTA.update();

                        // 600 ms is longer than one 500 ms poll, so the loop has a chance to see
                        // the cleared flag before the thread is interrupted.
                        getprogress = false;
                        Thread.Sleep(600);

                        threadshow.Interrupt();
                        threadshow.Abort();
                        threadshow = null;
                    }
                    // Closed here on both branches, before any USB image flash.
                    _AW_HID_OTA.close();

                    // The controller flags the OTA object reports choose the downloader or the
                    // direct image path; if neither flag is set the USB flash is skipped.
                    if (Common.updateInfo.AWUSBVerSame < 0 )
                    {
                        if (_AW_HID_OTA.IS_Holtek)
                        {
                            UpdateUSBImg(false);
                        }
                        else if (_AW_HID_OTA.IS_MXIC)
                        {
                            update_usb_image_mxic();
                        }
                        
                    }
                }



                // Raised on the UI thread through ProgressChanged, so the bar ends at 100% on both
                // success paths.
                backgroundWorkerUpdateFW.ReportProgress(100);//tell progress bar 100%
                e.Result = 1;
            }
            catch (Exception ex)
            {

                e.Result = 0;
            }

        }

        /// <summary>
        /// Stores the press position in client coordinates; Point is a struct, so its fields can be
        /// set in place.
        /// </summary>
        private void FormAWUpdate_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (lastPoint.IsEmpty)
                {
                    lastPoint = new Point(e.X, e.Y);
                }
                else
                {
                    lastPoint.X = e.X;
                    lastPoint.Y = e.Y;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// While the left button is held, the window moves by the cursor's offset from the press
        /// point, e.g. press at (100, 20) and move to (130, 25) shifts it 30 right and 5 down.
        /// </summary>
        private void FormAWUpdate_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Left = this.Left + (e.X - lastPoint.X);
                this.Top = this.Top + (e.Y - lastPoint.Y);
            }

        }

        /// <summary>
        /// Shows the reported percentage on the bar and as text, e.g. 100 gives "100%".
        /// </summary>
        private void backgroundWorkerUpdateFW_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            labelUpdateprogress.Text = ResourceStr.updatefw;
            progressBarupdate.Value = e.ProgressPercentage;
            labelUpdateprogress.Text = progressBarupdate.Value.ToString() + "%";
        }

        /// <summary>
        /// Success after a bootloader-first flash clears the flag and restarts headset detection,
        /// which leads back to the version check. Any other success reopens the session, deletes
        /// the paired info and moves on to the reset page; failure goes to processfail.
        /// </summary>
        private void backgroundWorkerUpdateFW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int i = Convert.ToInt32(e.Result);
            try
            {
                if (i == 1)
                {
                    if (Common.updateawblfirst)
                    {
                        Common.updateawblfirst = false;
                        if (!backgroundWorkerDetectHeadset.IsBusy)
                            backgroundWorkerDetectHeadset.RunWorkerAsync();

                    }
                    else
                    {
                        ushort AW_VID = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
                        ushort AW_PID = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);
                        // Gives the dongle time to return after the update: each of up to 3 tries
                        // waits 3 s before attempting to open.
                        int retry = 3;

                        while (retry-- > 0)
                        {
                            try
                            {
                                Thread.Sleep(3000);
                                if (!_AW_HID_OTA.IS_HID_Connected)
                                {
                                    _AW_HID_OTA.open(AW_VID, AW_PID);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        //clear bond device
                        _AW_HID_OTA.AW_MMI_DELETE_PAIRED_INFO(true);//use delete bonded, will lost pairting mac
                        AW_HID_OTA.HID_Mode USBMode = _AW_HID_OTA.AW_GET_REMOTE_MODE();
                        // After a completed update the flow continues on the reset page.
                        Common.NextPage = PageIndex.FormResetDH;
                        this.Close();
                        return;
                    }


                   

                }
                else
                {
                    processfail();

                }


            }
            catch (Exception ex)
            {
                // An exception while reconnecting or clearing pairing still moves on to the reset
                // page.
                Common.NextPage = PageIndex.FormResetDH;
                this.Close();
            }

        }

        /// <summary>
        /// Releases the OTA session on every exit path, whichever handler called Close.
        /// </summary>
        private void FormAWUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_AW_HID_OTA.IS_HID_Connected)
            {
                _AW_HID_OTA.close();
            }
        }

        /// <summary>
        /// Every window message passes through the listener first, which is how plug events reach
        /// HandleDeviceListenerEvent; default handling follows.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            deviceListener.Process(ref m);

            base.WndProc(ref m);
        }
    }
}
