/*
 * Runs a borderless WinForms page that finds a headset and its dongle, reads their firmware
 * versions, rewrites whichever firmware is older than the packaged target, and then pairs the two
 * devices. Load opens both devices once to set the shared Common connection flags, then starts the
 * version-check worker, whose completion handler decides whether to offer an update, offer
 * pairing, or start the next step by itself. An update runs as a chain of background workers: the
 * optional CX image first, then the dongle image, then the headset image, each unpacked from the
 * resource file to disk and written in bootloader mode. After each flash the device is reset, and
 * the curstate field together with device arrival events, which reach the listener through
 * WndProc, restarts the version check that moves the chain on. The Common statics carry connection
 * flags, need-update flags, version strings and the page the caller should show once this form
 * closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Resources;

namespace BarracudaXCFU
{
    public class ConnHeadsetandUpdater : System.Windows.Forms.Form
    {
        /// <summary>
        /// ID pairs registered with the listener in Load; HandleDeviceListenerEvent compares every
        /// event against them to decide which connection flag to change. The headsetbl and donglebl
        /// pairs are the IDs that ProgramFW opens after EnterBootloader, so one physical device can
        /// arrive under either pair.
        /// </summary>
        private Common.VidPid headsetVidPid;
        private Common.VidPid headsetblVidPid;
        private Common.VidPid dongleVidPid;
        /// <summary>
        /// Assigned only in Load and only when UpdateCX is set, from one of two fixed ID pairs
        /// chosen by product name. Each use in the arrival handler is guarded by UpdateCX, so it is
        /// not read while unassigned.
        /// </summary>
        private Common.VidPid dongleCXVidPid;
        private Common.VidPid dongleblVidPid;

        /// <summary>
        /// Mouse position inside the pressed control at the last MouseDown; MouseMove moves the
        /// window by how far the cursor has drifted from it.
        /// </summary>
        private System.Drawing.Point lastPoint = System.Drawing.Point.Empty;
        /// <summary>
        /// Device wrapper handed in by the constructor; every open, version read, memory read or
        /// write, reset and pairing call goes through it. After opendev succeeds, the code works
        /// with the wrapper's avheadsethandle and avdonglehandle rather than a returned handle.
        /// </summary>
        private DeviceInterface device = null;
        /// <summary>
        /// Watches for the registered ID pairs arriving or leaving. WndProc passes it every window
        /// message, and its RaiseDeviceEvent is what drives HandleDeviceListenerEvent.
        /// </summary>
        DeviceListener deviceListener = new DeviceListener();
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelplugheadset1;
        private System.Windows.Forms.Label labelplugheadset;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.Label labeldongletargetver;
        private System.Windows.Forms.Label labelheadsettargetver;
        private System.Windows.Forms.Label labelDongleVer; 
        private System.Windows.Forms.Label labelHeadsetCurFWver;
        private System.Windows.Forms.Label labelUpdateprogress;
        private System.Windows.Forms.Label labelUpdateInfor;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        /// <summary>
        /// One worker per stage. Each completion handler starts the next stage, and most starts
        /// test IsBusy first, because RunWorkerAsync on a busy worker throws and a device event may
        /// try to start a check that is already running.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorkerInitDLL;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckVer;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProcessFW;
        private System.ComponentModel.BackgroundWorker backgroundWorkerVerifyFW;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProramFW;
        private System.ComponentModel.BackgroundWorker backgroundWorkerpair;
        private CustomerFirmwareUpdater.MyButton buttonPair;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProcessCXFW;
        private System.ComponentModel.BackgroundWorker backgroundWorkerUpdateCXFW;
        /// <summary>
        /// Where the update or pairing sequence stands. Workers write it from background threads
        /// and UI handlers read it: STATE_NULL and UPDATEFAIL let GetDevVer recompute the
        /// need-update flags, the RESET values tell the arrival handlers and the check's completion
        /// that a flash just ended, and Pairing is set while the pair worker runs.
        /// </summary>
        private eState curstate = eState.STATE_NULL;
        private bool updateresult = false;
        /// <summary>
        /// Outcome of the CX flash, written by ProgramCXFW on its own thread and read by the
        /// UpdateCXFW completion handler after the polling loop has ended.
        /// </summary>
        private bool result = false;

        /// <summary>
        /// 获取音频设备版本
        /// </summary>
        /// <returns></returns>
        private bool GetDevVer(bool headset)
        {
            // Reads one device's firmware version into Common.updateInfo and sets its need-update
            // and VerSame flags. Returns false when the device is not marked connected or its
            // version comes back empty; returns true otherwise, including when no handle could be
            // obtained, in which case the device is treated as needing an update.
            IntPtr device = IntPtr.Zero;
            int retry = 0;

            // The bl IDs are tried first. If that open succeeds, the polling branch below is
            // skipped and the else branch clears device, so the method ends in the last branch: a
            // device found under its bl IDs is reported with an empty version and as needing an
            // update.
            if (headset && Common.headsetconnected)
            {
                device = this.device.OpenAVDEV(Common.headsetblvid, Common.headsetblpid);
            }
            else if (!headset && Common.dongleconnected)
            {
                device = this.device.OpenAVDEV(Common.dongleblvid, Common.dongleblpid);
            }

            // 如果有设备存在，但是让读版本的，就需要轮询
            if (device == IntPtr.Zero && ((headset && Common.headsetconnected) || (!headset && Common.dongleconnected)))
            {
                do
                {
                    if (retry > 0)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    if (headset)
                    {
                        device = this.device.OpenAVDEV(Common.headsetvid, Common.headsetpid);
                    }
                    else
                    {
                        device = this.device.OpenAVDEV(Common.donglevid, Common.donglepid);                        
                    }
                    
                    retry++;
                } while (device == IntPtr.Zero && retry < 10);
            }
            else
            {
                device = IntPtr.Zero;
            }

            if (device != IntPtr.Zero)
            {
                // An empty string counts as a failed read. Up to 5 reads are made, one second
                // apart after the first; e.g. two empty reads followed by a real version return it
                // after about 2 s.
                string fwver = "";
                int retry1 = 0;
                do
                {
                    if (retry1 > 0)
                        System.Threading.Thread.Sleep(1000);
                    fwver = this.device.GetFirmwareVer(device);
                    retry1++;
                } while (fwver == "" && retry1 < 5);

                // Returning false makes the version check report 0, and its completion handler
                // then offers a retry dialog.
                if (fwver == "")
                {
                    return false;
                }
                else
                {
                    if (headset)
                    {
                        // Both devices are compared with the same TargetFWVer; ActHeadsetVer is
                        // the text the completion handler later shows.
                        Common.updateInfo.ActHeadsetVer = fwver;

                        // The device is outdated only when the target comes after fwver, compared
                        // part by part; an equal or later version counts as current.
                        if(WeldaRex.Utils.compareVersion(Common.updateInfo.TargetFWVer, fwver) > 0)                            
                        {
                            // Need-update flags are recomputed only before an update or after a
                            // failed one. During the chain (the RESET states) they keep the plan
                            // chosen at the start, which the progress mapping and the completion
                            // handlers rely on to split the bar and choose the next step.
                            if (curstate == eState.STATE_NULL || curstate == eState.UPDATEFAIL)
                            {
                                Common.headsetneedupdate = true;
                            }
                            Common.updateInfo.HeadsetVerSame = false;
                        }
                        else
                        {
                            Common.updateInfo.HeadsetVerSame = true;
                            if (curstate == eState.STATE_NULL || curstate == eState.UPDATEFAIL)
                            {
                                Common.headsetneedupdate = false;
                            }
                        }
                    }
                    else
                    {
                        Common.updateInfo.ActDongleVer = fwver;
                        
                        if(WeldaRex.Utils.compareVersion(Common.updateInfo.TargetFWVer, fwver) > 0)
                        {
                            if (curstate == eState.STATE_NULL || curstate == eState.UPDATEFAIL)
                            {
                                Common.dongleneedupdate = true;
                            }
                            Common.updateInfo.DongleVerSame = false;
                        }
                        else
                        {
                            
                            // The main dongle firmware is current here, but the dongle still
                            // counts as needing an update when CX firmware is enabled and older.
                            // DongleCXVerSame was set by the check worker just before this call,
                            // which is why the CX read comes first there.
                            if (curstate == eState.STATE_NULL || curstate == eState.UPDATEFAIL)
                            {
                                if (!Common.updateInfo.UpdateCX || (Common.updateInfo.UpdateCX && Common.updateInfo.DongleCXVerSame))
                                {
                                    Common.dongleneedupdate = false;
                                }
                                else
                                {
                                    Common.dongleneedupdate = true;
                                }
                            }
                            Common.updateInfo.DongleVerSame = true;
                        }

                    }

                    this.device.CloseHandle(device);
                    return true;
                }   
            }
            else
            {
                // Reached when no handle was obtained, either because the bl IDs opened or because
                // the normal IDs never did. A connected device is flagged for update with an empty
                // version, which the completion handler shows as the bare label text with nothing
                // appended.
                if (headset && Common.headsetconnected)
                {
                    Common.headsetneedupdate = true;
                    Common.updateInfo.ActHeadsetVer = "";
                    Common.updateInfo.HeadsetVerSame = false;
                    return true;
                }
                else if (!headset && Common.dongleconnected)
                {
                    Common.dongleneedupdate = true;
                    Common.updateInfo.ActDongleVer = "";
                    Common.updateInfo.DongleVerSame = false;
                    return true;
                }
                else
                { return false; }
            }

        }

        public ConnHeadsetandUpdater(DeviceInterface device)
        {
            InitializeComponent();
            this.device = device;
        }

        /// <summary>
        /// Runs once when the form loads: picks the CX ID pair, sets texts and colours, registers
        /// all ID pairs with the listener, opens both devices once to set the Common connection
        /// flags, and starts the version check when both are present.
        /// </summary>
        private void ConnHeadsetandUpdater_Load(object sender, EventArgs e)
        {
            //开启双缓冲来最大限度的解决闪烁问题     
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // The CX ID pair is only needed when CX firmware is part of this update; the product
            // name picks one of the two fixed pairs.
            if (Common.updateInfo.UpdateCX)
            {
                if (Common.updateInfo.ProductName.ToUpper().Contains("PS4"))
                {
                    dongleCXVidPid = new Common.VidPid("1532", "1002");
                }
                else
                {
                    dongleCXVidPid = new Common.VidPid("1532", "0A11");
                }
            }
            
            buttonPair.Text = ResourceStr.pair;
            buttonCancel.Text = ResourceStr.Cancel;
            buttonUpdate.Text = ResourceStr.update;
            // The pairing-tool build shows a pairing title; otherwise the update title is used,
            // marked (DUMMY) when Common.fordummy is set. The caption is then copied from the
            // header, so both end up with the same text in every case.
            if (Common.updateInfo.bparingtool)
            {
                this.Text = String.Format(ResourceStr.TitleParing, Common.updateInfo.ProductName.ToUpper());
                labelHeader.Text = String.Format(ResourceStr.TitleParing, Common.updateInfo.ProductName.ToUpper());
            }
            else
            {
                if (Common.fordummy)
                {
                    labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper() + "(DUMMY)");
                }
                else
                {
                    labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper());
                }
            }
            this.BackgroundImage = Properties.Resources.fwupdaterBackground;
            this.Text = labelHeader.Text;
            labelHeader.ForeColor = Common.greendarktheme;

            labelplugheadset.Text = ResourceStr.ConnHeadsetbychargingcable;
            labelplugheadset1.Text = ResourceStr.chargingcableprompt;

            labelplugheadset.ForeColor = Common.greendarktheme;
            labelplugheadset1.ForeColor = Common.greendarktheme;

            // The ID strings come from updateInfo. These four pairs pass false as a third
            // argument, while the CX pair is built with the two-argument form.
            headsetVidPid = new Common.VidPid(Common.updateInfo.HeadsetVID, Common.updateInfo.HeadsetPID, false);
            headsetblVidPid = new Common.VidPid(Common.updateInfo.HeadsetBLVID, Common.updateInfo.HeadsetBLPID, false);
            dongleVidPid = new Common.VidPid(Common.updateInfo.DongleVID, Common.updateInfo.DonglePID, false);
            dongleblVidPid = new Common.VidPid(Common.updateInfo.DongleBLVID, Common.updateInfo.DongleBLPID, false);

            deviceListener.AddDevice(headsetVidPid);
            deviceListener.AddDevice(headsetblVidPid);
            deviceListener.AddDevice(dongleVidPid);
            deviceListener.AddDevice(dongleblVidPid);
            if (Common.updateInfo.UpdateCX)
            {
                deviceListener.AddDevice(dongleCXVidPid);
            }
            // The listener is tied to this form's handle, and WndProc feeds it every message. The
            // handler is attached within this same Load call, before the version check is started.
            deviceListener.Start(this.Handle);
            deviceListener.RaiseDeviceEvent += new EventHandler<DeviceListenerEvent>(HandleDeviceListenerEvent);

            int movelen = 40;
            
            // For these four dongle PIDs the prompt, info text, percentage and bar are moved 40 px
            // down, leaving room for the plug-headset prompt that RefreshUI shows for them.
            if (Common.updateInfo.DonglePID == "051C" || Common.updateInfo.DonglePID == "051A" || Common.updateInfo.DonglePID == "051E" || Common.updateInfo.DonglePID == "0528")
            {
                labelPromptMessage.Location = new Point(labelPromptMessage.Location.X, labelPromptMessage.Location.Y + movelen);
                labelUpdateInfor.Location = new Point(labelUpdateInfor.Location.X, labelUpdateInfor.Location.Y + movelen);
                labelUpdateprogress.Location = new Point(labelUpdateprogress.Location.X, labelUpdateprogress.Location.Y + movelen);
                progressBarupdate.Location = new Point(progressBarupdate.Location.X, progressBarupdate.Location.Y + movelen);
            }

            buttonCancel.Enabled = true;
            buttonUpdate.Enabled = false;
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
            
            // Mode 2 tries the normal IDs and then the bl IDs, three rounds with 100 ms waits.
            // Only the connection flag is kept; the wrapper handle is closed at once. Both flags
            // are set before RefreshUI reads them.
            Common.dongleconnected = opendev(false, 2);
            if (Common.dongleconnected)
            {
                device.CloseHandle(device.avdonglehandle);
            }

            Common.headsetconnected = opendev(true, 2);
            if (Common.headsetconnected)
            {
                labelplugheadset.ForeColor = Common.lightgray;
                labelplugheadset1.ForeColor = Common.lightgray;
                
                device.CloseHandle(device.avheadsethandle);
            }

            //初始化窗口位置跟随状态改变
            RefreshUI();

            // With both devices present the version check starts now; otherwise it waits until
            // HandleDeviceListenerEvent sees the missing device arrive. Meanwhile the pairing-tool
            // build swaps the update button for a disabled pair button.
            if (Common.dongleconnected && Common.headsetconnected)
            {
                if (!backgroundWorkerCheckVer.IsBusy)
                {
                    backgroundWorkerCheckVer.RunWorkerAsync();
                }
            }
            else
            {
                if (Common.updateInfo.bparingtool)
                {
                    buttonUpdate.Visible = false;
                    buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                    buttonPair.Visible = true;
                }
                
            }
        }

        private bool IsRightEditionID()
        {
            // Only an edition ID of 0x80 passes. It is consulted for dongle PID 0529, where an
            // arriving device with any other edition ID stays marked as not connected.
            if (Common.DevEID == 0x80) { return true; }
            else return false;
        }
        /// <summary>
        /// 取消更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            this.Close();
        }
        /// <summary>
        /// 取消更新鼠标悬停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_MouseEnter(object sender, System.EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }
        /// <summary>
        /// 取消更新鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_MouseLeave(object sender, System.EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }
        /// <summary>
        /// 更新鼠标进入按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonUpdate_MouseEnter(object sender, System.EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = Properties.Resources.button_update_hover;
        }
        /// <summary>
        /// 更新鼠标离开按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonUpdate_MouseLeave(object sender, System.EventArgs e)
        {
            this.buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
        }

        protected override void WndProc(ref Message m)
        {
            // Every message reaches the listener before default handling, so device notifications
            // sent to this window are seen without a handler of their own on the form.
            deviceListener.Process(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Brings the page in line with the Common connection flags. For the five listed dongle
        /// PIDs, a missing dongle sends the caller back to the dongle page; a dongle without
        /// headset disables update and resets the progress widgets to 0%; with both present the
        /// plug prompt turns grey. Other PIDs only recolour the plug prompt.
        /// </summary>
        private void RefreshUI()
        {
            if (Common.dongleconnected || Common.headsetconnected)
            {
                // 0xFF marks the edition ID as not yet read, so GetEID is called once a device is
                // present and then skipped while DevEID holds any other value. The title is
                // rebuilt afterwards.
                if (Common.DevEID == 0xFF)
                {
                    Common.DevEID = Common.GetEID(this.device);
                    if (Common.fordummy)
                    {
                        labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper() + "(DUMMY)");
                    }
                    else
                    {
                        labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper());
                    }

                    this.Text = labelHeader.Text;
                }
            }

            if (!Common.dongleconnected)
            {
                if (Common.updateInfo.DonglePID == "051C" ||
                    Common.updateInfo.DonglePID == "051A" ||
                    Common.updateInfo.DonglePID == "051E" ||
                    Common.updateInfo.DonglePID == "0528" ||
                    Common.updateInfo.DonglePID == "0536")
                {
                    // Closing here ends this page; NextPage tells the caller to show the dongle
                    // page instead.
                    Common.NextPage = PageIndex.ConnDongle;
                    this.Close();
                }
                else
                {
                    this.labelplugheadset.ForeColor = Common.greendarktheme;
                }   
            }
            else
            {
                if (Common.dongleconnected && !Common.headsetconnected)
                {
                    if (Common.updateInfo.DonglePID == "051C" ||
                        Common.updateInfo.DonglePID == "051A" ||
                        Common.updateInfo.DonglePID == "051E" ||
                        Common.updateInfo.DonglePID == "0528" ||
                        Common.updateInfo.DonglePID == "0536")
                    {
                        labelplugheadset.Visible = true;
                        labelplugheadset1.Visible = true;
                        this.labelplugheadset.ForeColor = Common.greendarktheme;
                        labelplugheadset1.ForeColor = Common.greendarktheme;
                        buttonUpdate.Enabled = false;
                        buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                        labelPromptMessage.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        progressBarupdate.Visible = false;
                        progressBarupdate.Value = 0;
                        labelUpdateprogress.Text = "0%";
                    }
                    else
                    {
                        this.labelplugheadset.ForeColor = Common.greendarktheme;
                    }
                }
                else
                {
                    if (Common.updateInfo.DonglePID == "051C" ||
                        Common.updateInfo.DonglePID == "051A" ||
                        Common.updateInfo.DonglePID == "051E" ||
                        Common.updateInfo.DonglePID == "0528" ||
                        Common.updateInfo.DonglePID == "0536")
                    {
                        labelplugheadset.Visible = true;
                        labelplugheadset1.Visible = true;
                        this.labelplugheadset.ForeColor = Common.lightgray;
                        labelplugheadset1.ForeColor = Common.lightgray;
                        labelPromptMessage.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        progressBarupdate.Visible = false;
                        progressBarupdate.Value = 0;
                        labelUpdateprogress.Text = "0%";
                    }
                    else
                    {
                        this.labelplugheadset.ForeColor = Common.greendarktheme;
                    }
                }
                       
            }
            
        }

        /// <summary>
        /// Handles each arrival or removal of a registered ID pair. It updates the Common
        /// connection flags, and while the page waits for a device to come back after a reset or a
        /// failed update it restarts the version check, which moves the chain on. At the end,
        /// before any update has started, it refreshes the page and starts or disables the check
        /// depending on whether both devices are present.
        /// </summary>
        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            if (headsetVidPid == e.GetVidPid())
            {
                if (e.IsConnected() == false)
                {
                    Common.headsetconnected = false;
                }
                else
                {
                    Common.headsetconnected = true;
                   
                    // For dongle PID 0529 an arriving headset counts as connected only when the
                    // last edition ID read is 0x80.
                    if (Common.updateInfo.DonglePID == "0529")
                    {
                        Common.headsetconnected = IsRightEditionID();
                    }
                    // After a flash the device is reset, so its arrival is the signal to check
                    // versions again. The one-second wait runs on the UI thread, before the check
                    // is started.
                    if (curstate == eState.DongleRESET || curstate == eState.HeasetRESET || curstate == eState.UPDATEFAIL)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (!backgroundWorkerCheckVer.IsBusy)
                        {
                            backgroundWorkerCheckVer.RunWorkerAsync();
                        }
                    }
                }
            }
            else if (headsetblVidPid == e.GetVidPid())
            {
                if (e.IsConnected() == false)
                {
                    Common.headsetconnected = false;
                }
                else
                {
                    Common.headsetconnected = true;
                    
                    // A headset arriving under its bl IDs restarts the check only after a failed
                    // update; the check then reports it as needing an update and the update button
                    // is offered again.
                    if (curstate == eState.UPDATEFAIL)
                    {
                        RefreshUI();
                        if (!backgroundWorkerCheckVer.IsBusy)
                        {
                            backgroundWorkerCheckVer.RunWorkerAsync();
                        }
                    }
                }
            }
            else if (dongleVidPid == e.GetVidPid())
            {
                if (e.IsConnected() == false)
                {
                    Common.dongleconnected = false;
                }

                else
                {
                    Common.dongleconnected = true;

                    // With CX firmware enabled, the main dongle ID is acted on only when the CX ID
                    // is already present. If the CX ID arrives second, the CX branch below sees
                    // the main ID and does the work itself. The connection flag is set either way.
                    if (!Common.updateInfo.UpdateCX || (Common.updateInfo.UpdateCX && device.IsExist(Convert.ToUInt32(dongleCXVidPid.GetVID(), 16), Convert.ToUInt32(dongleCXVidPid.GetPID(), 16))))
                    {
                        System.Threading.Thread.Sleep(1000);

                        if (Common.updateInfo.DonglePID == "0529")
                        {
                            // Same edition rule as for the headset: for PID 0529 the dongle stays
                            // marked as not connected unless the edition ID is 0x80.
                            Common.dongleconnected = IsRightEditionID();
                        }

                        if (curstate == eState.DongleRESET || curstate == eState.HeasetRESET || curstate == eState.UPDATEFAIL)
                        {
                            if (!backgroundWorkerCheckVer.IsBusy)
                            {
                                backgroundWorkerCheckVer.RunWorkerAsync();
                            }
                        }

                    }
                }
            }
            else if (dongleblVidPid == e.GetVidPid())
            {
                if (e.IsConnected() == false)
                {
                    Common.dongleconnected = false;
                }

                else
                {
                    Common.dongleconnected = true;


                    // As for the headset, a dongle arriving under its bl IDs restarts the check
                    // only after a failed update.
                    if (curstate == eState.UPDATEFAIL)
                    {
                        RefreshUI();
                        if (!backgroundWorkerCheckVer.IsBusy)
                        {
                            backgroundWorkerCheckVer.RunWorkerAsync();
                        }
                    }

                }
            }
            else if (Common.updateInfo.UpdateCX && dongleCXVidPid == e.GetVidPid())
            {
                if (e.IsConnected() == false)
                {
                    Common.dongleconnected = false;

                }

                else
                {
                    // The CX arrival only counts when the main dongle ID is also present; it then
                    // sets the connection flag after a one-second wait.
                    if (device.IsExist(Convert.ToUInt32(dongleVidPid.GetVID(), 16), Convert.ToUInt32(dongleVidPid.GetPID(), 16)))
                    {
                        System.Threading.Thread.Sleep(1000);
                        Common.dongleconnected = true;

                        // The CX arrival restarts the check after a CX-only dongle update that
                        // leaves the headset current (DongleRESET), or after a headset flash in an
                        // update where both devices needed flashing (HeasetRESET).
                        if ((curstate == eState.DongleRESET && !Common.headsetneedupdate) || (curstate == eState.HeasetRESET && Common.dongleneedupdate && Common.headsetneedupdate))
                        {
                            if (!backgroundWorkerCheckVer.IsBusy)
                            {
                                backgroundWorkerCheckVer.RunWorkerAsync();
                            }
                        }

                    }
                }
            }


            //有变化就刷新UI
            if (curstate == eState.STATE_NULL &&
                (Common.updateInfo.DonglePID == "051C" ||
                 Common.updateInfo.DonglePID == "051A" ||
                 Common.updateInfo.DonglePID == "051E" ||
                 Common.updateInfo.DonglePID == "0528" ||
                 Common.updateInfo.DonglePID == "0536"))
            {
                // Before any update starts, every event refreshes the page for the five listed
                // PIDs, which may close it and return to the dongle page if the dongle is gone.
                RefreshUI();
            }


            //ConnHeadsetandDongle
            if (curstate == eState.STATE_NULL && Common.dongleconnected
                && Common.headsetconnected)
            {
                // Both devices present and nothing started yet: the check runs after a one-second
                // wait that blocks this handler. IsBusy keeps a second event from starting another
                // check while one is running.
                System.Threading.Thread.Sleep(1000);
                if (!backgroundWorkerCheckVer.IsBusy)
                {
                    backgroundWorkerCheckVer.RunWorkerAsync();
                }
            }
            else if (curstate == eState.STATE_NULL && (!Common.headsetconnected
                || !Common.dongleconnected))
            {
                // One device is missing before any update: both action buttons are disabled and
                // the version and prompt labels hidden until both are present again.
                buttonUpdate.Enabled = false;
                buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                buttonPair.Enabled = false;
                buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                labelDongleVer.Visible = false;
                labelHeadsetCurFWver.Visible = false;
                labelheadsettargetver.Visible = false;
                labelPromptMessage.Visible = false;
                labeldongletargetver.Visible = false;
            }
        }

        /// <summary>
        /// Opens the headset (true) or dongle (false) and reports whether it worked. The value
        /// OpenAVDEV returns is not kept; callers use and close the wrapper's avheadsethandle or
        /// avdonglehandle. devdetect chooses the IDs: 0 normal IDs with 100 ms waits, 1 bl IDs with
        /// 1 s waits, 2 normal then bl IDs with 100 ms waits. Each mode makes 3 rounds, so mode 1
        /// can wait 3 s; any other value returns false after 3 empty rounds.
        /// </summary>
        private bool opendev(bool headset, int devdetect)
        {
            bool result = false;
            int trytimes = 3;
            UInt32 vid = 0;
            UInt32 pid = 0;
            UInt32 blvid = 0;
            UInt32 blpid = 0;
            if (headset)
            {
                vid = Common.headsetvid;
                pid = Common.headsetpid;
                blvid = Common.headsetblvid;
                blpid = Common.headsetblpid;
            }
            else
            {
                vid = Common.donglevid;
                pid = Common.donglepid;
                blvid = Common.dongleblvid;
                blpid = Common.dongleblpid;
            }

            while (trytimes > 0)
            {
                if (devdetect == 0)
                {
                    System.Threading.Thread.Sleep(100);
                    if (device.OpenAVDEV(vid, pid) != IntPtr.Zero)
                    {
                        result = true;
                        break;
                    }
                }
                else if (devdetect == 1)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (device.OpenAVDEV(blvid, blpid) != IntPtr.Zero)
                    {
                        result = true;
                        break;
                    }
                }
                else if (devdetect == 2)
                {
                    System.Threading.Thread.Sleep(100);
                    if (device.OpenAVDEV(vid, pid) != IntPtr.Zero)
                    {
                        result = true;
                        break;
                    }
                    if (device.OpenAVDEV(blvid, blpid) != IntPtr.Zero)
                    {
                        result = true;
                        break;
                    }
                }

                trytimes--;
            }

            return result;
        }
       


        /// <summary>
        /// Runs off the UI thread: reads the CX version when enabled, then the dongle and headset
        /// versions through GetDevVer, and sets e.Result to 1 only when both reads succeed and both
        /// devices are marked connected.
        /// </summary>
        private void backgroundWorkerCheckVer_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int trytimes = 0;
            if (Common.updateInfo.UpdateCX)
            {
                // Up to 5 immediate reads, with 0 taken as a failed read. A nonzero value is
                // compared numerically with CXTargetFWVer; e.g. target 12 and actual 10 sets
                // DongleCXVerSame false. If all five reads return 0 the flag keeps its previous
                // value.
                while (trytimes < 5)
                {
                    trytimes++;
                    Common.updateInfo.ActCXVer = device.GetCXFirmwareVer(Common.updateInfo.DongleVID, Common.updateInfo.DonglePID,0x3,0,0x21,0x25);
                    if (Common.updateInfo.ActCXVer != 0)
                    {
                        if (Common.updateInfo.CXTargetFWVer > Common.updateInfo.ActCXVer)
                        {
                            Common.updateInfo.DongleCXVerSame = false;
                        }
                        else
                        {
                            Common.updateInfo.DongleCXVerSame = true;
                        }
                        break;
                    }
                }

            }
            if (Common.headsetconnected && Common.dongleconnected)
            {
                // && stops after the dongle: if the dongle read fails, the headset is not read and
                // its version fields keep their earlier values.
                if (GetDevVer(false) && GetDevVer(true))
                {
                    e.Result = 1;
                }
                else
                {
                    e.Result = 0;
                }

            }
            else
            {
                e.Result = 0;
            }
        }

        /// <summary>
        /// Runs on the UI thread with the worker's 1 or 0. On 1 it shows the version labels, then
        /// chooses among pairing only, nothing to update (with pairing started or offered),
        /// starting the headset flash after a dongle flash, or offering the update. On 0 it names
        /// the missing device or the failed read and offers a retry.
        /// </summary>
        private void backgroundWorkerCheckVer_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            int result = Convert.ToInt32(e.Result);
            if (result == 1)
            {
                this.labeldongletargetver.Visible = true;
                labelDongleVer.Visible = true;
                labelHeadsetCurFWver.Visible = true;
                labelheadsettargetver.Visible = true;

                labelHeadsetCurFWver.ForeColor = Common.lightgray;
                labelDongleVer.ForeColor = Common.lightgray;
               
                // After a failed update the label texts and colours set here are kept as they
                // were; only the visibility and grey colours above change.
                if (curstate != eState.UPDATEFAIL)
                {
                    //显示版本信息
                    if (Common.updateInfo.ActDongleVer != "")
                    {
                        if (Common.updateInfo.UpdateCX)
                        {
                            labelDongleVer.Text = ResourceStr.donglever + Common.updateInfo.ActDongleVer + "." + Common.updateInfo.ActCXVer.ToString();
                        }
                        else
                        {
                            labelDongleVer.Text = ResourceStr.donglever + Common.updateInfo.ActDongleVer;
                        }
                    }
                    else
                    {
                        labelDongleVer.Text = ResourceStr.donglever;
                    }

                    if (Common.updateInfo.ActHeadsetVer != "")
                    {
                        labelHeadsetCurFWver.Text = ResourceStr.headsetver + Common.updateInfo.ActHeadsetVer;
                    }
                    else
                    {
                        labelHeadsetCurFWver.Text = ResourceStr.headsetver;
                    }
                    labelheadsettargetver.Text = ResourceStr.lastestver + Common.updateInfo.TargetFWVer;
                    if (Common.updateInfo.UpdateCX)
                    {
                        labeldongletargetver.Text = ResourceStr.lastestver + Common.updateInfo.TargetFWVer + "." + Common.updateInfo.CXTargetFWVer.ToString();
                    }
                    else
                    {
                        labeldongletargetver.Text = ResourceStr.lastestver + Common.updateInfo.TargetFWVer;
                    }
                    // A grey target means that device needs nothing; green marks the one that will
                    // be flashed.
                    if (Common.updateInfo.HeadsetVerSame)
                    {
                        labelheadsettargetver.ForeColor = Common.lightgray;
                    }
                    else
                    {
                        labelheadsettargetver.ForeColor = Common.greendarktheme;
                    }
                    // The dongle target turns grey when nothing on the dongle is older: the main
                    // firmware when CX is off, or the CX firmware when CX is on. In the CX case
                    // the main dongle version is not consulted for this colour.
                    if ((!Common.updateInfo.UpdateCX && Common.updateInfo.DongleVerSame) || (Common.updateInfo.UpdateCX && Common.updateInfo.DongleCXVerSame))
                    {
                        labeldongletargetver.ForeColor = Common.lightgray;
                    }
                    else
                    {
                        labeldongletargetver.ForeColor = Common.greendarktheme;
                    }

                }

                //配对工具，如果头戴和适配器版本一致，直接提示可以配对，按钮改为可用，同时隐藏更新按钮，之后需要同时插入
                if (Common.updateInfo.bparingtool && Common.updateInfo.ActHeadsetVer == Common.updateInfo.ActDongleVer && curstate != eState.DongleRESET && curstate != eState.HeasetRESET)
                {
                    labeldongletargetver.Visible = false;
                    labelheadsettargetver.Visible = false;
                    this.labelPromptMessage.Text = ResourceStr.pairreq;
                    this.labelPromptMessage.Visible = true;
                    this.labelPromptMessage.ForeColor = Common.greendarktheme;
                    buttonUpdate.Visible = false;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                    buttonPair.Enabled = true;
                    buttonPair.BackgroundImage = Properties.Resources.button_update_normal;
                    buttonPair.Visible = true;
                    this.Refresh();
                }
                //无需更新的处理：配对状态
                else if (Common.updateInfo.HeadsetVerSame && Common.updateInfo.DongleVerSame &&
                    (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame))
                {
                    this.buttonUpdate.Enabled = false;

                    // A flash just finished and everything is now current. When the dongle was
                    // part of the update and its PID is not one of the five listed, the user
                    // starts pairing with the button; otherwise pairing starts by itself.
                    if (curstate == eState.DongleRESET || curstate == eState.HeasetRESET)
                    {
                        if (Common.dongleneedupdate && (Common.updateInfo.DonglePID != "051C" &&
                                 Common.updateInfo.DonglePID != "051A" &&
                                 Common.updateInfo.DonglePID != "051E" &&
                                 Common.updateInfo.DonglePID != "0528" &&
                                 Common.updateInfo.DonglePID != "0536"))
                        {
                            this.labelPromptMessage.Text = ResourceStr.pairreq;
                            buttonUpdate.Visible = false;
                            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                            buttonPair.Enabled = true;
                            buttonPair.BackgroundImage = Properties.Resources.button_update_normal;
                            buttonPair.Visible = true;

                            this.Refresh();
                        }
                        else
                        {
                            this.labelPromptMessage.Visible = true;
                            this.labelUpdateInfor.Visible = true;
                            this.labelUpdateprogress.Visible = true;
                            this.progressBarupdate.Visible = true;

                            if (!backgroundWorkerpair.IsBusy)
                            {
                                backgroundWorkerpair.RunWorkerAsync();
                            }
                        }
                    }
                    else
                    {

                        labelPromptMessage.Visible = true;
                        labelPromptMessage.ForeColor = Common.greendarktheme;
                        labelPromptMessage.Text = ResourceStr.noneedupdate;
                        labeldongletargetver.Visible = false;
                        labelheadsettargetver.Visible = false;

                        // Common.verlocationset is static, so the 10 px shift of the two version
                        // labels happens only once while the flag stays set, even if the check
                        // runs again or the page is reopened.
                        if (!Common.verlocationset)
                        {
                            Common.verlocationset = true; //ver location need to remained.
                            labelDongleVer.Location = new Point(labelDongleVer.Location.X, labelDongleVer.Location.Y + 10);
                            labelHeadsetCurFWver.Location = new Point(labelHeadsetCurFWver.Location.X, labelHeadsetCurFWver.Location.Y + 10);
                        }
                        //pair
                        IntPtr deviceP = IntPtr.Zero;
                        UInt64 serial_dongle = 0;
                        UInt64 serial_headset = 0;

                        deviceP = device.OpenAVDEV(Common.donglevid, Common.donglepid);
                        if (deviceP != IntPtr.Zero)
                        {
                            bool idresult = device.GetSystemDevID(deviceP, ref serial_dongle);
                            device.CloseHandle(deviceP);
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show(this, ResourceStr.checkdongle,
                            ResourceStr.updatefailedtitle, MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                            if (dr == DialogResult.Retry)
                            {
                                Common.NextPage = PageIndex.ConnDongle;
                                this.Close();
                            }
                            else
                            {
                                this.labelPromptMessage.Text = ResourceStr.getfwverfail;
                                this.labelPromptMessage.ForeColor = Color.Red;
                                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                                buttonCancel.Visible = true;
                                buttonCancel.Enabled = true;
                            }
                            return;
                        }

                        deviceP = IntPtr.Zero;
                        deviceP = device.OpenAVDEV(Common.headsetvid, Common.headsetpid);
                        if (deviceP != IntPtr.Zero)
                        {
                            bool idresult = device.GetSystemPaireArbDevID(deviceP, ref serial_headset);
                            device.CloseHandle(deviceP);
                        }
                        else
                        {
                            DialogResult dr2 = MessageBox.Show(this, ResourceStr.checkheadset,
                            ResourceStr.updatefailedtitle, MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                            if (dr2 == DialogResult.Retry)
                            {
                                Common.NextPage = PageIndex.ConnHeadsetandUpdater;
                                this.Close();
                            }
                            else
                            {
                                this.labelPromptMessage.Text = ResourceStr.getfwverfail;
                                this.labelPromptMessage.ForeColor = Color.Red;
                                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                                buttonCancel.Visible = true;
                                buttonCancel.Enabled = true;
                            }
                            return;
                        }

                        // Both values start at 0, and a read that fills nothing in leaves 0
                        // behind. Equal values leave the page on the no-update message; different
                        // values swap the update button for an enabled pair button.
                        if (serial_headset != serial_dongle)
                        {
                            this.labelPromptMessage.Text = ResourceStr.pairreq;
                            buttonUpdate.Visible = false;
                            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                            buttonPair.Enabled = true;
                            buttonPair.BackgroundImage = Properties.Resources.button_update_normal;
                            buttonPair.Visible = true;
                            this.Refresh();
                        }
                    }
                }
                else
                {
                    // Some firmware is still older. In DongleRESET the dongle flash has just
                    // ended, so the headset image is unpacked and flashed without asking; in any
                    // other state the update button is offered.
                    if (curstate == eState.DongleRESET)
                    {
                        if (!backgroundWorkerProcessFW.IsBusy)
                        {
                            backgroundWorkerProcessFW.RunWorkerAsync("Headset");
                        }
                    }
                    else
                    {
                        this.buttonUpdate.Visible = true;
                        this.buttonUpdate.Enabled = true;
                        this.buttonPair.Visible = false;
                        this.buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                        this.labelPromptMessage.Text = ResourceStr.updatereq;
                        this.labelPromptMessage.Visible = true;
                        this.labelPromptMessage.ForeColor = Common.greendarktheme;
                        this.Refresh();
                    }
                }

            }
            else
            {
                // Both devices present but a version read failed: Retry runs the check again
                // straight from this handler; Cancel shows the failure in red and re-enables
                // Cancel.
                if (Common.dongleconnected && Common.headsetconnected)
                {
                    DialogResult dr = MessageBox.Show(this, ResourceStr.checkverfail,
                        ResourceStr.updatefailedtitle, MessageBoxButtons.RetryCancel,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                    if (dr == DialogResult.Retry)
                    {
                        backgroundWorkerCheckVer.RunWorkerAsync();
                    }
                    else
                    {
                        this.labelPromptMessage.Text = ResourceStr.getfwverfail;
                        this.labelPromptMessage.ForeColor = Color.Red;
                        this.buttonCancel.Enabled = true;
                    }
                    return;
                }

                // Otherwise a device is missing. The dongle is tested first, so with both gone the
                // dongle page is offered. Retry closes this page with NextPage set for the caller.
                string prompt = "";
                PageIndex nextpage = PageIndex.Close;
                if (!Common.dongleconnected)
                {
                    prompt = ResourceStr.checkdongle;
                    nextpage = PageIndex.ConnDongle;
                }
                else
                {
                    prompt = ResourceStr.checkheadset;
                    nextpage = PageIndex.ConnHeadsetandUpdater;
                }

                DialogResult dr2 = MessageBox.Show(this, prompt,
                ResourceStr.updatefailedtitle, MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                if (dr2 == DialogResult.Retry)
                {
                    Common.NextPage = nextpage;
                    this.Close();
                }
                else
                {
                    if (nextpage == PageIndex.ConnHeadsetandUpdater)
                    {
                        this.labelPromptMessage.Text = ResourceStr.headsetupdatefail;
                    }
                    else
                    {
                        this.labelPromptMessage.Text = ResourceStr.getfwverfail;
                    }
                    this.labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the dongle or headset image as FW.bin in the application folder, replacing any
        /// earlier file. The resource file holds a line count and one string per line; only the
        /// first two characters of each line are used, read as a hex byte, e.g. a line starting
        /// "3F" writes 0x3F. e.Result carries the device name to the completion handler.
        /// </summary>
        private void backgroundWorkerProcessFW_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            FileStream fs = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            // Both images and their line counts are read from the same resource file named by
            // Common.resfile.
            ResourceSet rs = new ResourceSet(Common.resfile);
            int fwlinenum = 0;
            // An argument other than Headset or Dongle leaves the count at 0, producing an empty
            // FW.bin and no e.Result.
            if (e.Argument.ToString() == "Headset")
            {
                fwlinenum = Convert.ToInt32(rs.GetObject("HeadsetFWLineNum"));
                e.Result = "Headset";
            }
            else if (e.Argument.ToString() == "Dongle")
            {
                fwlinenum = Convert.ToInt32(rs.GetObject("DongleFWLineNum"));
                e.Result = "Dongle";
            }

            string strline = "";
            byte bfw = 0;
            for (int i = 0; i < fwlinenum; i++)
            {
                if (e.Argument.ToString() == "Headset")
                {
                    strline = rs.GetObject("HeadsetFWLine" + i.ToString()).ToString();
                }
                else if (e.Argument.ToString() == "Dongle")
                {
                    strline = rs.GetObject("DongleFWLine" + i.ToString()).ToString();
                }

                // Substring(0, 2) needs at least two characters per line; anything after the first
                // two is ignored.
                strline = strline.Substring(0, 2);
                bfw = (byte)Convert.ToInt16(strline, 16);
                bw.Write(bfw);
            }

            // The writer and file are closed before this method returns, and the programming
            // worker that opens FW.bin is started only from the completion handler.
            bw.Close();
            fs.Close();

            rs.Close();
        }

        private void backgroundWorkerProcessFW_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Hands the new FW.bin to the programming worker for the same device; any result other
            // than Headset is flashed as the dongle.
            if (e.Result.ToString() == "Headset")
            {
                if (!backgroundWorkerProramFW.IsBusy)
                {
                    backgroundWorkerProramFW.RunWorkerAsync("Headset");
                }
            }
            else
            {
                if (!backgroundWorkerProramFW.IsBusy)
                {
                    backgroundWorkerProramFW.RunWorkerAsync("Dongle");
                }
            }
        }

        /// <summary>
        /// Reads the device memory back pack by pack and compares it with FW.bin, reporting
        /// progress tagged HeadsetVERIFY or DongleVERIFY. e.Result is the device name, a space and
        /// 1 or 0, split apart by the completion handler. On success the matching RESET state is
        /// set before the device is reset.
        /// </summary>
        private void backgroundWorkerVerifyFW_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The result starts as success; each failure path overwrites it with 0 before
            // returning.
            e.Result = e.Argument + " " + 1;//success
            try
            {

                IntPtr dev = IntPtr.Zero;
                UInt16 ramaddr = 0;
                UInt16 internalmemaddr = 0;

                if (e.Argument.ToString() == "Headset")
                {
                    dev = device.avheadsethandle;
                    ramaddr = Common.HEADSETRAMADDR;
                    internalmemaddr = Common.HEADSETInternalMEMADDR;
                    // Progress 0 with the state tag lets the UI switch its info text before any
                    // memory is read.
                    backgroundWorkerVerifyFW.ReportProgress(0, eState.HeadsetVERIFY);
                }
                else if (e.Argument.ToString() == "Dongle")
                {
                    dev = device.avdonglehandle;
                    ramaddr = Common.DONGLERAMADDR;
                    internalmemaddr = Common.DONGLEInteralMEMADDR;
                    backgroundWorkerVerifyFW.ReportProgress(0, eState.DongleVERIFY);
                }

                long i = 0;
                long fmax = 100;
                byte progress = 0;

                // Opening a missing FW.bin throws, which the catch below turns into result 0.
                FileStream fs = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
                BinaryReader br = new BinaryReader(fs);

                fs.Position = 0;//set begin

                byte[] readbackarray = new byte[Common.PACKLEN];
                byte[] bfw = new byte[Common.PACKLEN];//원본 데이터

                i = 0;
                fmax = fs.Length;

                // step spreads the file over 100 percent: with a 1001-byte file, step is 1/1000
                // and pack j maps to j*PACKLEN/1000*100, e.g. j = 10 with 16-byte packs gives 16%.
                float step = 1f / (float)(fmax - 1 - i);

                bool verifyresult = false;
                byte retrycount = 5;
                bool verifypackresult = false;

                // The pack count is Common.filelen rounded up to whole packs, e.g. 1000 bytes in
                // 16-byte packs is 62 full packs plus one for the last 8 bytes, 63 in all.
                // Common.filelen is set by the programming worker, so this count depends on a
                // programming run having happened first.
                int packcount = (int)(Common.filelen / Common.PACKLEN);
                if (Common.filelen % Common.PACKLEN > 0)
                {
                    packcount = packcount + 1;
                }
                for(int j=0;j< packcount;j++)
                {
                    // The last ReadBytes can return fewer than PACKLEN bytes; the comparison below
                    // only covers bfw.Length, so the rest of the read-back buffer is ignored.
                    bfw = br.ReadBytes((int)Common.PACKLEN);

                    verifyresult = false;
                    retrycount = 5;
                    // Up to 5 reads per pack; the buffer is cleared before each read so bytes left
                    // from an earlier pack cannot produce a match.
                    while ((!verifyresult || !verifypackresult) && retrycount-- > 0)
                    {
                        System.Array.Clear(readbackarray, 0, (int)Common.PACKLEN);
                        verifyresult = device.ReadSerialMEM(dev, ramaddr, internalmemaddr, (uint)(j * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, readbackarray);
                        if (verifyresult)
                        {
                            verifypackresult = true;
                            for(int k=0 ;k< bfw.Length; k++)
                            {
                                if (bfw[k] != readbackarray[k])
                                {
                                    verifypackresult = false;
                                    break;
                                }
                            }
                            
                        }
                    }

                    // A pack that still fails after its retries resets and closes the device and
                    // ends the run with result 0.
                    if (!verifyresult || !verifypackresult)
                    {
                        fs.Close();
                        br.Close();
                        if (e.Argument.ToString() == "Headset")
                        {
                            device.ResetDevice(device.avheadsethandle);
                            device.CloseHandle(device.avheadsethandle);
                        }
                        else
                        {
                            device.ResetDevice(device.avdonglehandle);
                            device.CloseHandle(device.avdonglehandle);
                        }

                        e.Result = e.Argument + " " + 0;//fail
                        return;
                    }
                    else
                    {

                        progress = (byte)(((j * Common.PACKLEN - i)) * step * 100);

                        if (e.Argument.ToString() == "Headset")
                        {
                            backgroundWorkerVerifyFW.ReportProgress(progress, eState.HeadsetVERIFY); 
                        }
                        else if (e.Argument.ToString() == "Dongle")
                        {
                            backgroundWorkerVerifyFW.ReportProgress(progress, eState.DongleVERIFY); 
                        }
                    }
                }

                fs.Close();
                br.Close();

                progress = 100;
                if (e.Argument.ToString() == "Headset")
                {
                    backgroundWorkerVerifyFW.ReportProgress(progress, eState.HeadsetVERIFY);
                }
                else if (e.Argument.ToString() == "Dongle")
                {
                    backgroundWorkerVerifyFW.ReportProgress(progress, eState.DongleVERIFY);
                }

                if (e.Argument.ToString() == "Headset")
                {
                    // Set before the reset so that the arrival events handled afterwards already
                    // see a RESET state and restart the version check.
                    curstate = eState.HeasetRESET;
                }
                else
                {
                    curstate = eState.DongleRESET;
                }
                if (e.Argument.ToString() == "Headset")
                {
                    device.ResetDevice(device.avheadsethandle);
                    device.CloseHandle(device.avheadsethandle);
                }
                else
                {
                    device.ResetDevice(device.avdonglehandle);
                    device.CloseHandle(device.avdonglehandle);
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing FW.bin, ends as result 0 for the completion
                // handler.
                e.Result = e.Argument + " " + 0;//fail
                return;
            }

        }

        private void backgroundWorkerVerifyFW_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Maps one device's 0–100 verify progress onto the overall bar, which covers all
            // firmware in the update. Dongle verify takes 25–50 when the headset also needs an
            // update and no CX step ran, e.g. 60% maps to 25 + 15 = 40, and 50–100 when alone; a
            // CX step moves these to 40–60 and 70–100. Headset verify takes 75–100, 70–100 or
            // 80–100 after a dongle update, and 50–100 otherwise.
            int progress = 0;
            eState state = eState.STATE_NULL;
            if (e.UserState != null)
            {

                state = (eState)e.UserState;
                labelUpdateInfor.Text = ResourceStr.updatefw;
                

                if (state == eState.DongleVERIFY)
                {
                    if (Common.headsetneedupdate)
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = 25 + (e.ProgressPercentage / 4);
                        }
                        else
                        {
                            progress = 40 + (int)(e.ProgressPercentage * 0.2);
                        }
                    }
                    else
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = 50 + (e.ProgressPercentage / 2);
                        }
                        else
                        {
                            progress = 70 + (int)(e.ProgressPercentage * 0.3);
                        }
                    }
                }
                else if (state == eState.HeadsetVERIFY)
                {
                    if (Common.dongleneedupdate)
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = 75 + (e.ProgressPercentage / 4);
                        }
                        else if (Common.updateInfo.DongleVerSame)
                        {
                            progress = 70 + (int)(e.ProgressPercentage * 0.3);
                        }
                        else
                        {
                            progress = 80 + (int)(e.ProgressPercentage * 0.2);
                        }
                    }
                    else
                    {
                        progress = 50 + (e.ProgressPercentage / 2);
                    }
                }
            }    

            // A report without a state leaves progress at 0.
            labelUpdateprogress.Text = progress.ToString() + "%";
            progressBarupdate.Value = progress;

            // DoEvents lets the bar repaint at once; it also lets other queued messages, device
            // events included, run inside this handler.
            Application.DoEvents();
        }

        private void backgroundWorkerVerifyFW_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The result string is split on the space: the device name first, then 1 for success
            // or 0 for failure.
            string[] devres = e.Result.ToString().Split(new char[] { ' ' });
            int resvalue = Convert.ToInt32(devres[1]);
            if (resvalue == 1)
            {
                

                if (devres[0] == "Headset")
                {
                    // A headset that passed verification while the dongle was also being updated:
                    // progress is hidden and, with the dongle present, the version check reruns
                    // after a second so its completion can move on to pairing.
                    if (Common.dongleneedupdate)
                    {
                        if (Common.updateInfo.DonglePID != "051C" &&
                                   Common.updateInfo.DonglePID != "051A" &&
                                   Common.updateInfo.DonglePID != "051E" &&
                                   Common.updateInfo.DonglePID != "0528" &&
                                   Common.updateInfo.DonglePID != "0536")
                        {
                        labelplugheadset.Visible = false;
                        labelplugheadset1.Visible = false;
                        }
                        progressBarupdate.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;

                        if (Common.dongleconnected)
                        {
                            buttonUpdate.Visible = false;
                            buttonPair.Visible = true;
                            System.Threading.Thread.Sleep(1000);
                            if (!backgroundWorkerCheckVer.IsBusy)
                            {
                                backgroundWorkerCheckVer.RunWorkerAsync();
                            }
                        }
                        else
                        {
                            buttonUpdate.Visible = false;
                            buttonPair.Enabled = false;
                            buttonPair.Visible = true;
                            this.buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                            progressBarupdate.Visible = false;
                            labelUpdateInfor.Visible = false;
                            labelUpdateprogress.Visible = false;
                        }


                    }
                    else
                    {
                        progressBarupdate.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                    }
                }
                else if (devres[0] == "Dongle")
                {
                    // A verified dongle with the headset already current ends the update with a
                    // disabled pair button; otherwise the headset image is unpacked and flashed
                    // next.
                    if (Common.updateInfo.HeadsetVerSame)
                    {
                        progressBarupdate.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        buttonUpdate.Visible = false;
                        buttonPair.Enabled = false;
                        buttonPair.Visible = true;
                        this.buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                    }
                    else
                    {
                        if (!backgroundWorkerProcessFW.IsBusy)
                        {
                            backgroundWorkerProcessFW.RunWorkerAsync("Headset");
                        }
                    }
                }
            }
            else
            {
                // A failure returns curstate to STATE_NULL before the dialog, so the next check
                // may recompute the need-update flags.
                curstate = eState.STATE_NULL;
                string strprompt = "";
                if (devres[0] == "Headset")
                {
                    strprompt = ResourceStr.headsetupdatefail + ResourceStr.retryprompt;
                }
                else
                {
                    strprompt = ResourceStr.donglefail + ResourceStr.retryprompt;
                }

                DialogResult dr2 = MessageBox.Show(this, strprompt,
                labelHeader.Text, MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                if (dr2 == DialogResult.Retry)
                {
                    progressBarupdate.Value = 0;
                    labelUpdateprogress.Text = "0%";
                    Application.DoEvents();
                    //重试
                    if (devres[0] == "Headset")
                    {
                        // Retry reflashes only when the device is still connected and still
                        // counted as outdated, after a one-second wait on the UI thread. A
                        // disconnected device switches to UPDATEFAIL, so its return through the
                        // listener restarts the version check.
                        if (Common.headsetconnected && !backgroundWorkerProcessFW.IsBusy && !Common.updateInfo.HeadsetVerSame)
                        {
                            buttonUpdate.Enabled = false;
                            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                            System.Threading.Thread.Sleep(1000);
                            backgroundWorkerProcessFW.RunWorkerAsync("Headset");
                        }
                        else
                        {
                            if (!Common.headsetconnected)
                            {
                                this.curstate = eState.UPDATEFAIL;
                                RefreshUI();
                                labelUpdateInfor.Text = "";
                                progressBarupdate.Visible = false;
                                labelUpdateprogress.Visible = false;
                                labelPromptMessage.Visible = false;
                            }
                        }
                    }
                    else
                    {
                        if (Common.dongleconnected && !backgroundWorkerProcessFW.IsBusy && !Common.updateInfo.DongleVerSame)
                        {
                            buttonUpdate.Enabled = false;
                            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                            System.Threading.Thread.Sleep(1000);
                            backgroundWorkerProcessFW.RunWorkerAsync("Dongle");
                        }
                        else
                        {
                            if (!Common.dongleconnected)
                            {
                                this.curstate = eState.UPDATEFAIL;
                                RefreshUI();
                                labelUpdateInfor.Text = "";
                                progressBarupdate.Visible = false;
                                labelUpdateprogress.Visible = false;
                                labelPromptMessage.Visible = false;
                            }
                        }
                    }
                }
                else
                {
                    if (devres[0] == "Headset")
                    {
                        this.labelPromptMessage.Text = ResourceStr.headsetupdatefail;
                    }
                    else
                    {
                        this.labelPromptMessage.Text = ResourceStr.donglefail;
                    }

                    // Cancel leaves the failure text in red and re-enables Cancel, which was
                    // disabled when the update began.
                    this.labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Puts one device into its bootloader and writes FW.bin in packs of Common.PACKLEN,
        /// reading back and comparing most packs. e.Result is the device name followed by 1 on
        /// success, 0 on a write or read-back failure, or 2 when the device is found under neither
        /// ID pair. The connection flag is tested before each attempt, so unplugging during
        /// flashing ends the retries and the run fails.
        /// </summary>
        private void backgroundWorkerProgramFW_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The result starts as success and each failure path overwrites it before returning.
            e.Result = e.Argument + " " + 1;//success
            if (e.Argument.ToString() == "Headset")
            {
                curstate = eState.HeadsetEnterBL;
                // A device found under its normal IDs is sent into the bootloader and closed; one
                // that already answers under its bl IDs is used as it is, and only that case
                // reports progress 0 here.
                if (opendev(true, 0))//headset
                {
                    device.EnterBootloader(device.avheadsethandle);
                    device.CloseHandle(device.avheadsethandle);
                }
                else if (opendev(true, 1))//headsetbl
                {
                    backgroundWorkerProramFW.ReportProgress(0, eState.HeadsetUPDATE);
                }
                else
                {
                    e.Result = e.Argument + " " + 2;//details: can not find dev/can not enter bl/open dev failed after reset
                    return;
                }
            }
            else if (e.Argument.ToString() == "Dongle")
            {
                curstate = eState.DongleEnterBL;
                if (opendev(false, 0))//dongle
                {
                    device.EnterBootloader(device.avdonglehandle);
                    device.CloseHandle(device.avdonglehandle);
                }
                else if (opendev(false, 1))//donglebl
                {
                    backgroundWorkerProramFW.ReportProgress(0, eState.DongleUPDATE);
                }
                else
                {
                    e.Result = e.Argument + " " + 2;//details: can not find dev/can not enter bl/open dev failed after reset
                    return;
                }
            }

            // Waits 2 s for the device to come back, then opens it again with mode 2, trying the
            // normal and then the bl IDs; the writes below use the wrapper handle from this open.
            System.Threading.Thread.Sleep(2000);
            if (e.Argument.ToString() == "Headset")
            {
                opendev(true, 2);
            }
            else
            {
                opendev(false, 2);
            }
            bool result = false;
            if (e.Argument.ToString() == "Headset")
            {
                result = device.Recover(device.avheadsethandle, true);
            }
            else if (e.Argument.ToString() == "Dongle")
            {
                result = device.Recover(device.avdonglehandle, false);
            }
            IntPtr dev = IntPtr.Zero;
            UInt16 ramaddr = 0;
            UInt16 internalmemaddr = 0;
            if (e.Argument.ToString() == "Headset")
            {
                dev = device.avheadsethandle;
                ramaddr = Common.HEADSETRAMADDR;
                internalmemaddr = Common.HEADSETInternalMEMADDR;
            }
            else if (e.Argument.ToString() == "Dongle")
            {
                dev = device.avdonglehandle;
                ramaddr = Common.DONGLERAMADDR;
                internalmemaddr = Common.DONGLEInteralMEMADDR;

            }

            long i = 0;
            long fmax = 100;

            FileStream fs = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "FW.bin", FileMode.Open);
            BinaryReader br = new BinaryReader(fs);
            fs.Position = 0;//set begin

            byte[] writedata = new byte[Common.PACKLEN];
            byte[] readbackdata = new byte[Common.PACKLEN];

            i = 0;
            fmax = fs.Length;
            byte progress = 0;
            // Progress scale: step is 1/(file length − 1), e.g. a 0x1001-byte file gives 1/0x1000.
            float step = 1f / (float)(fmax - 1 - i);
            int writecount; 
            int retrycount = 5;
            // Common.filelen is stored here for the verify worker. writecount is the length
            // rounded up to whole packs.
            Common.filelen = br.BaseStream.Length;
            writecount = (int)(Common.filelen/Common.PACKLEN);
            if (Common.filelen % Common.PACKLEN > 0)
            {
                writecount = writecount + 1;
            }
            byte[] writearray = new byte[Common.PACKLEN];
            System.Array.Clear(writearray, 0, (int)Common.PACKLEN);
            bool verifypackresult = false;
            // The first 0x100 bytes are handled apart from the rest: offset/0x10 gives 16 packs.
            // Pack x goes to device address x*PACKLEN while the file is read from 0x100 onward, so
            // file and device addresses line up when PACKLEN is 0x10.
            int offset = 0x100;
            int writecount1 = offset / 0x10;
            int x=0;
            // Step 1: the 16 leading packs are filled with zeros from the cleared writearray.
            // These writes are retried up to 5 times each but not read back.
            for(x=0;x < writecount1;x++)
            {
                result = false;
                retrycount = 5;
                while (!result && retrycount-- > 0)
                {
                    if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                        (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                    {
                        result = device.WriteSerialMEM(dev, ramaddr, internalmemaddr, (uint)(x * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, writearray);
                    }
                    else
                    {
                        break;
                    }
                    
                }
                if (!result)
                {
                    fs.Close();
                    br.Close();
                    device.ResetDevice(dev);
                    device.CloseHandle(dev);
                    e.Result = e.Argument + " " + 0;//details: write error
                    return;
                }
            }
            // Step 2: the rest of the file, from pack 16 to the last, is written and each pack is
            // read back and compared byte by byte, with up to 5 attempts for the write and 5 for
            // the read.
            fs.Position = offset;
            for (x=writecount1;x < writecount; x++)
            {
                writedata = br.ReadBytes((int)Common.PACKLEN);

                result = false;
                retrycount = 5;
                while (!result && retrycount-- > 0)
                {
                    if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                        (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                    {
                        result = device.WriteSerialMEM(dev, ramaddr, internalmemaddr, (uint)(x * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, writedata);
                    }
                    else
                    {
                        break;
                    }
                }
                if (!result)
                {
                    fs.Close();
                    br.Close();
                    device.ResetDevice(dev);
                    device.CloseHandle(dev);
                    e.Result = e.Argument + " " + 0;//details: write error
                    return;
                }

                result = false;
                retrycount = 5;
                while ((!result || !verifypackresult) && retrycount-- > 0)
                {
                    System.Array.Clear(readbackdata, 0, (int)Common.PACKLEN);
                    if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                        (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                    {
                        result = device.ReadSerialMEM(dev, ramaddr, internalmemaddr, (uint)(x * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, readbackdata);
                    }
                    else
                    {
                        break;
                    }
                    if (result)
                    {
                        verifypackresult = true;
                        for (int k = 0; k < writedata.Length; k++)
                        {
                            if (readbackdata[k] != writedata[k])
                            {
                                verifypackresult = false;
                                break;
                            }
                        }

                    }
                }
                if (!result || !verifypackresult)
                {
                    fs.Close();
                    br.Close();
                    if (e.Argument.ToString() == "Headset")
                    {
                        device.ResetDevice(device.avheadsethandle);
                        device.CloseHandle(device.avheadsethandle);
                    }
                    else
                    {
                        device.ResetDevice(device.avdonglehandle);
                        device.CloseHandle(device.avdonglehandle);
                    }

                    e.Result = e.Argument + " " + 0;//details: write error
                    return;
                }
                else
                {
                    // Step 2 progress counts from 0x100: with PACKLEN 0x10 and a 0x1001-byte file,
                    // pack 16 gives 0% and pack 256 gives (0x1000 − 0x100)/0x1000 = 93.75, shown
                    // as 93 after the byte cast.
                    progress = (byte)(((x * Common.PACKLEN - offset - i)) * step * 100);
                    if (e.Argument.ToString() == "Headset")
                    {
                        backgroundWorkerProramFW.ReportProgress(progress, eState.HeadsetUPDATE);
                    }
                    else if (e.Argument.ToString() == "Dongle")
                    {
                        backgroundWorkerProramFW.ReportProgress(progress, eState.DongleUPDATE);
                    }

                }
            }
                //write back the beginning of the flash
            {
                // Step 3: packs 1 to 15 are written from file offset 0x10 over the zeros from step
                // 1, each read back and compared. Pack 0 is still zero at this point.
                fs.Position = 0x10;
                for (x = 1; x < writecount1; x++)
                {
                    writedata = br.ReadBytes((int)Common.PACKLEN);

                    result = false;
                    retrycount = 5;
                    while (!result && retrycount-- > 0)
                    {
                        if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                            (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                        {
                            result = device.WriteSerialMEM(dev, ramaddr, internalmemaddr, (uint)(x * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, writedata);
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (!result)
                    {
                        fs.Close();
                        br.Close();
                        device.ResetDevice(dev);
                        device.CloseHandle(dev);
                        e.Result = e.Argument + " " + 0;//details: write error
                        return;
                    }

                    result = false;
                    retrycount = 5;
                    while ((!result || !verifypackresult) && retrycount-- > 0)
                    {
                        System.Array.Clear(readbackdata, 0, (int)Common.PACKLEN);

                        if (((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                            (e.Argument.ToString() == "Dongle" && Common.dongleconnected)))
                        {
                            result = device.ReadSerialMEM(dev, ramaddr, internalmemaddr, (uint)(x * Common.PACKLEN), (UInt16)Common.PACKLEN, 10, readbackdata);
                            if (result)
                            {
                                verifypackresult = true;
                                for (int k = 0; k < writedata.Length; k++)
                                {
                                    if (readbackdata[k] != writedata[k])
                                    {
                                        verifypackresult = false;
                                        break;
                                    }
                                }

                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (!result || !verifypackresult)
                    {
                        fs.Close();
                        br.Close();
                        if (e.Argument.ToString() == "Headset")
                        {
                            device.ResetDevice(device.avheadsethandle);
                            device.CloseHandle(device.avheadsethandle);
                        }
                        else
                        {
                            device.ResetDevice(device.avdonglehandle);
                            device.CloseHandle(device.avdonglehandle);
                        }

                        e.Result = e.Argument + " " + 0;//details: read error
                        return;
                    }
                    else
                    {
                        // Step 3 progress continues where step 2 ended: with the same numbers, x =
                        // 1 gives (0x1001 − 0x110 + 0x10)/0x1000 ≈ 93.8 and x = 15 gives about
                        // 99.2, shown as 93 and 99.
                        progress = (byte)(((Common.filelen - offset - 0x10 + x * Common.PACKLEN)) * step * 100);
                        if (e.Argument.ToString() == "Headset")
                        {
                            backgroundWorkerProramFW.ReportProgress(progress, eState.HeadsetUPDATE);
                        }
                        else if (e.Argument.ToString() == "Dongle")
                        {
                            backgroundWorkerProramFW.ReportProgress(progress, eState.DongleUPDATE);
                        }
                    }
                }
            }
            //write first pack at the end for sure
            fs.Position = 0x0;
            // Step 4: pack 0 is written only after every other pack has been written and checked,
            // so the start of the image is the last part of the flash to change.
            writedata = br.ReadBytes((int)Common.PACKLEN);

            result = false;
            retrycount = 5;
            while (!result && retrycount-- > 0)
            {
                if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                    (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                {
                    result = device.WriteSerialMEM(dev, ramaddr, internalmemaddr, (uint)(0), (UInt16)Common.PACKLEN, 10, writedata);
                }
                else
                {
                    break;
                }
            }

            if (!result)
            {
                fs.Close();
                br.Close();
                device.ResetDevice(dev);
                device.CloseHandle(dev);
                e.Result = e.Argument + " " + 0;//details: write error
                return;
            }
            else
            {
                result = false;
                retrycount = 5;
                while ((!result || !verifypackresult) && retrycount-- > 0)
                {

                    System.Array.Clear(readbackdata, 0, (int)Common.PACKLEN);
                    if ((e.Argument.ToString() == "Headset" && Common.headsetconnected) ||
                           (e.Argument.ToString() == "Dongle" && Common.dongleconnected))
                    {
                        result = device.ReadSerialMEM(dev, ramaddr, internalmemaddr, (uint)(0), (UInt16)Common.PACKLEN, 10, readbackdata);
                    }
                    else
                    {
                        break;
                    }
                    if (result)
                    {
                        verifypackresult = true;
                        for (int k = 0; k < writedata.Length; k++)
                        {
                            if (readbackdata[k] != writedata[k])
                            {
                                verifypackresult = false;
                                break;
                            }
                        }

                    }
                }

                if (!result || !verifypackresult)
                {
                    fs.Close();
                    br.Close();
                    if (e.Argument.ToString() == "Headset")
                    {
                        device.ResetDevice(device.avheadsethandle);
                        device.CloseHandle(device.avheadsethandle);
                    }
                    else
                    {
                        device.ResetDevice(device.avdonglehandle);
                        device.CloseHandle(device.avdonglehandle);
                    }

                    e.Result = e.Argument + " " + 0;//details: read error
                }
                else
                {
                    fs.Close();
                    br.Close();

                    progress = 100;
                    if (e.Argument.ToString() == "Headset")
                    {
                        backgroundWorkerProramFW.ReportProgress(progress, eState.HeadsetUPDATE);

                    }
                    else if (e.Argument.ToString() == "Dongle")
                    {
                        backgroundWorkerProramFW.ReportProgress(progress, eState.DongleUPDATE);
                    }

                    if (e.Argument.ToString() == "Headset")
                    {
                        // As in verification, the RESET state is set before the reset so the
                        // arrival events that follow see it.
                        curstate = eState.HeasetRESET;
                    }
                    else
                    {
                        curstate = eState.DongleRESET;
                    }

                    if (e.Argument.ToString() == "Headset")
                    {
                        device.ResetDevice(device.avheadsethandle);
                        device.CloseHandle(device.avheadsethandle);
                    }
                    else
                    {
                        device.ResetDevice(device.avdonglehandle);
                        device.CloseHandle(device.avdonglehandle);
                    }
                }
            }

        }

        /// <summary>
        /// Maps programming progress onto the overall bar. The dongle takes 0–50 when the headset
        /// also needs flashing and no CX step ran, 20–60 after a CX step, or the whole bar (40–100
        /// after a CX step) alone. The headset takes 50–100 after a dongle flash, 40–100 after a
        /// CX-only dongle update, 60–100 after both, and the whole bar alone; e.g. headset at 30%
        /// after a dongle flash shows 50 + 15 = 65.
        /// </summary>
        private void backgroundWorkerProgramFW_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            int progress = 0;
            eState state = eState.STATE_NULL;
            if (e.UserState != null)
            {
                labelUpdateInfor.Text = ResourceStr.updatefw;
                state = (eState)e.UserState;
                if (state == eState.DongleUPDATE)
                {
                    if (Common.headsetneedupdate)
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = e.ProgressPercentage / 2;
                        }
                        else
                        {
                            progress = 20 + (int)(e.ProgressPercentage * 0.4);
                        }
                    }
                    else
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = e.ProgressPercentage;
                        }
                        else
                        {
                            progress = 40 + (int)(e.ProgressPercentage * 0.6);
                        }
                    }
                }
                else if (state == eState.HeadsetUPDATE)
                {
                    if (Common.dongleneedupdate)
                    {
                        if (!Common.updateInfo.UpdateCX || Common.updateInfo.DongleCXVerSame)
                        {
                            progress = 50 + (e.ProgressPercentage / 2);
                        }
                        else if (Common.updateInfo.DongleVerSame)
                        {
                            progress = 40 + (int)(e.ProgressPercentage * 0.6);
                        }
                        else
                        {
                            progress = 60 + (int)(e.ProgressPercentage * 0.4);
                        }
                    }
                    else
                    {
                        progress = e.ProgressPercentage;
                    }
                }
                labelUpdateprogress.Text = progress.ToString() + "%";
                progressBarupdate.Value = progress;
                Application.DoEvents();
            }
        }

        private void backgroundWorkerProgramFW_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string[] devres = e.Result.ToString().Split(new char[] { ' ' });
            int resvalue = Convert.ToInt32(devres[1]);
            // Code 2 means the device was not found. The dialog names the dongle when it is
            // missing, otherwise the headset, and Retry closes the page so the caller can open the
            // matching one.
            if (resvalue == 2)
            {
                string prompt = "";
                PageIndex page = PageIndex.Close;
                if (!Common.dongleconnected)
                {
                    prompt = ResourceStr.checkdongle;
                    page = PageIndex.ConnDongle;
                }
                else
                {
                    prompt = ResourceStr.checkheadset;
                    page = PageIndex.ConnHeadsetandUpdater;
                }

                DialogResult dr = MessageBox.Show(this, prompt,
                ResourceStr.updatefailedtitle, MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (dr == DialogResult.Retry)
                {
                    Common.NextPage = page;
                    this.Close();
                }
                else
                {
                    if (page == PageIndex.ConnHeadsetandUpdater)
                    {
                        this.labelPromptMessage.Text = ResourceStr.headsetupdatefail;
                    }
                    else
                    {
                        this.labelPromptMessage.Text = ResourceStr.getfwverfail;
                    }
                    this.labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
            else if (resvalue == 1)
            {
                // A headset success needs nothing here: the reset leads to arrival events that
                // rerun the check in HeasetRESET, and its completion then handles pairing.
                if (devres[0] == "Headset")
                {
                }
                else if (devres[0] == "Dongle")
                {
                    // A dongle success with the headset already current ends the update with a
                    // disabled pair button. When the headset is still outdated nothing starts
                    // here; the arrival handlers react to the dongle's return in DongleRESET.
                    if (Common.updateInfo.HeadsetVerSame)
                    {
                        progressBarupdate.Visible = false;
                        labelUpdateInfor.Visible = false;
                        labelUpdateprogress.Visible = false;
                        buttonUpdate.Visible = false;
                        buttonPair.Enabled = false;
                        buttonPair.Visible = true;
                        this.buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                    }
                }
            }
            else
            {
                // Code 0 goes to the shared failure prompt with a retry.
                processfail(devres[0]);

            }
        }

        /// <summary>
        /// Failure prompt for a programming run. For the headset it first sets UPDATEFAIL, so
        /// GetDevVer recomputes the need-update flags and the arrival handlers restart the check;
        /// for the dongle curstate is left as it was. Retry reflashes when the device is connected,
        /// the worker idle and the device still outdated; when the device is gone it closes the
        /// page towards the matching connect page.
        /// </summary>
        private void processfail(string strdevice)
        {
            string strprompt = "";
            if (strdevice == "Headset")
            {
                strprompt = ResourceStr.headsetupdatefail + ResourceStr.retryprompt;
            }
            else
            {
                strprompt = ResourceStr.donglefail + ResourceStr.retryprompt;
            }

            DialogResult dr2 = MessageBox.Show(this, strprompt,
            labelHeader.Text, MessageBoxButtons.RetryCancel,
            MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

            if (dr2 == DialogResult.Retry)
            {
                progressBarupdate.Value = 0;
                labelUpdateprogress.Text = "0%";
                Application.DoEvents();
                //重试
                if (strdevice == "Headset")
                {
                    
                    curstate = eState.UPDATEFAIL;

                    if (Common.headsetconnected && !backgroundWorkerProcessFW.IsBusy && !Common.updateInfo.HeadsetVerSame)
                    {
                        buttonUpdate.Enabled = false;
                        buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                        System.Threading.Thread.Sleep(1000);
                        backgroundWorkerProcessFW.RunWorkerAsync("Headset");
                    }
                    else
                    {
                        if (!Common.headsetconnected)
                        {
                            Common.NextPage = PageIndex.ConnHeadsetandUpdater;
                            this.Close();
                        }
                    }
                }
                else
                {
                    if (Common.dongleconnected && !backgroundWorkerProcessFW.IsBusy && !Common.updateInfo.DongleVerSame)
                    {
                        buttonUpdate.Enabled = false;
                        buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                        System.Threading.Thread.Sleep(1000);
                        backgroundWorkerProcessFW.RunWorkerAsync("Dongle");
                    }
                    else
                    {
                        if (!Common.dongleconnected)
                        {
                            Common.NextPage = PageIndex.ConnDongle;
                            this.Close();
                        }
                    }
                }
            }
            else
            {
                if (strdevice == "Headset")
                {
                    this.labelPromptMessage.Text = ResourceStr.headsetupdatefail;
                }
                else
                {
                    this.labelPromptMessage.Text = ResourceStr.donglefail;
                }

                this.labelPromptMessage.ForeColor = Color.Red;
                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                buttonCancel.Visible = true;
                buttonCancel.Enabled = true;
            }
        }
        /// <summary>
        /// Pairs dongle and headset in up to Common.PAIR_RETRY rounds while both stay connected. A
        /// round clears the dongle's pairing state and sends it the pair command, powers the
        /// headset on, clears its state and sends it the pair command, then polls both for up to 10
        /// s. A failed round cancels pairing on both before the next. e.Result is 1 only when the
        /// poll succeeds, 2 or 3 when the dongle or headset cannot be opened, and 0 otherwise.
        /// </summary>
        private void backgroundWorkerpair_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            bool issued = false;

            byte devmac = 0;
            byte headsetmac = 0;

            int pair_retry = 0;
            

            bool MacStateqValid = false;

            // Set for the whole run, so the STATE_NULL branches of the arrival handler stay off
            // while pairing is in progress.
            curstate = eState.Pairing;

            while (pair_retry < Common.PAIR_RETRY && Common.dongleconnected && Common.headsetconnected)
            {
                pair_retry++;
                if (opendev(false, 0))
                {

                    backgroundWorkerpair.ReportProgress(10);

                    int i = 0;
                    // Up to 5 reads of the dongle's state: on 6 it waits 2 s, on 2 it cancels
                    // pairing and waits 500 ms, and any other state read successfully ends the
                    // loop at once. A failed read just uses up one attempt.
                    while (i < 5 && Common.dongleconnected && Common.headsetconnected &&
                     ((!MacStateqValid || (devmac == 255 || devmac == 6)) || devmac == 2))
                    {
                        i++;
                        MacStateqValid = device.GetDevMacState( device.avdonglehandle, false, ref devmac);
                        if (MacStateqValid)
                        {
                            if (devmac == 6)
                            {
                                Thread.Sleep(2000);
                            }
                            else if (devmac == 2)
                            {
                                device.CancelPair(device.avdonglehandle);
                                Thread.Sleep(500);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    int j = 0;
                    issued = false;
                    // Up to 3 pair commands, 50 ms apart, stopping at the first one accepted. If
                    // none is accepted, continue skips the rest of the round, the cancel step at
                    // its end included.
                    while (j < 3 && Common.dongleconnected && Common.headsetconnected && ((!issued) || (issued && devmac != 2)))
                    {
                        System.Threading.Thread.Sleep(50);
                        j++;
                        issued = device.SendDevPairCmd(device.avdonglehandle);
                        if (issued)
                        {
                            break;
                        }
                    }

                    device.CloseHandle(device.avdonglehandle);
                    if (!issued)
                    {
                        continue;

                    }
                    backgroundWorkerpair.ReportProgress(20);
                }
                else
                {
                    e.Result = 2;
                    return;
                }

                {
                    // Headset side: powered on and given 1 s before its state is read. If it
                    // cannot be opened the run ends with 3 at once, without the power-off at the
                    // end.
                    if (opendev(true, 0)) //headset
                    {
                        backgroundWorkerpair.ReportProgress(30);
                        int k = 0;

                        device.SendPowerCMD(device.avheadsethandle, true);
                        System.Threading.Thread.Sleep(1000);
                        MacStateqValid = false;
                        // Up to 5 state reads: states 0 and 4 get another power command and a 1 s
                        // wait, 2 gets a cancel and 500 ms, and any other state read successfully
                        // ends the loop. A failed power command closes the headset handle.
                        while (k < 5 && Common.dongleconnected && Common.headsetconnected && ((!MacStateqValid || (headsetmac == 255 || headsetmac == 6)) || headsetmac == 2))
                        {
                            k++;
                            MacStateqValid = device.GetDevMacState( device.avheadsethandle, true, ref headsetmac);
                            if (MacStateqValid)
                            {
                                if (headsetmac == 0 || headsetmac == 4)//stage 0: power on: 重新上电（power on），
                                {
                                    MacStateqValid = device.SendPowerCMD(device.avheadsethandle, true);
                                    if (!MacStateqValid)
                                    {
                                        device.CloseHandle(device.avheadsethandle);
                                    }
                                    else
                                        System.Threading.Thread.Sleep(1000);
                                }
                                else if (headsetmac == 2)
                                {
                                    device.CancelPair(device.avheadsethandle);
                                    System.Threading.Thread.Sleep(500);
                                }
                                else
                                {
                                    break;//should be 1 here
                                }
                            }
                        }

                        int n = 0;
                        issued = false;
                        // Up to 4 pair commands to the headset, 50 ms apart. Unlike the dongle
                        // side, a refused command does not skip the round; the poll below decides
                        // the outcome.
                        while (n < 4 && Common.dongleconnected && Common.headsetconnected && !issued)
                        {
                            System.Threading.Thread.Sleep(50);
                            n++;
                            issued = device.SendDevPairCmd(device.avheadsethandle);
                            if (issued)
                            {
                                break;
                            }
                        }

                        device.CloseHandle(device.avheadsethandle);
                        backgroundWorkerpair.ReportProgress(40);
                        
                    }
                    else
                    {
                        e.Result = 3;
                        return;
                    }
                }
               
                // Polls once a second, up to 10 tries. A device that cannot be opened or read just
                // uses up one try. Only the connected state counts as paired, not an accepted
                // command.
                issued = false;
                for (int n = 0; n < 10 && Common.dongleconnected && Common.headsetconnected; n++)
                {
                    Thread.Sleep(1000);
                    if (opendev(false, 0))
                    {
                        // Both devices are opened and closed anew on every poll, and the 50 to 90
                        // milestones are reported again each time, so the bar steps through them
                        // once per second while waiting.
                        backgroundWorkerpair.ReportProgress(50);
                        bool res = device.GetDevMacState(device.avdonglehandle, false, ref devmac);
                        device.CloseHandle(device.avdonglehandle);
                        if (!res) continue;
                        backgroundWorkerpair.ReportProgress(60);
                    }
                    else
                    {
                        continue;
                    }

                    if (opendev(true, 0))
                    {
                        backgroundWorkerpair.ReportProgress(70);
                        bool res = device.GetDevMacState(device.avheadsethandle, true, ref headsetmac);
                        if (!res)
                        {
                            device.CloseHandle(device.avheadsethandle);
                            continue;
                        }
                        backgroundWorkerpair.ReportProgress(80);
                        device.CloseHandle(device.avheadsethandle);
                        if (!res) continue;

                        backgroundWorkerpair.ReportProgress(90);
                    }
                    else
                    {
                        continue;
                    }


                    if (headsetmac == 1 && devmac == 1)//connected
                    {
                        issued = true;
                        break;

                    }

                }
                if (issued == true)
                {
                    break;  //配对成功
                }
                //配对失败，取消配对
                if (opendev(true, 0))
                {
                    device.CancelPair(device.avheadsethandle);
                    System.Threading.Thread.Sleep(200);
                    device.CloseHandle(device.avheadsethandle);
                }
                if (opendev(false, 0))
                {
                    device.CancelPair(device.avdonglehandle);
                    System.Threading.Thread.Sleep(200);
                    device.CloseHandle(device.avdonglehandle);
                }
            }

            // After the rounds end, the headset gets a power-off command whether pairing worked or
            // not, if it can be opened.
            if (opendev(true, 0))
            {
                device.SendPowerCMD(device.avheadsethandle, false);
                System.Threading.Thread.Sleep(1000);
                device.CloseHandle(device.avheadsethandle);
            }


            if (issued == true)
            {
                e.Result = 1;
                // Reports 100 and holds for a second before the completion handler closes the
                // page.
                backgroundWorkerpair.ReportProgress(100);
                System.Threading.Thread.Sleep(1000);
            }
            else
            {
                e.Result = 0;
            }
        }
        private void backgroundWorkerpair_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Shows the worker's fixed milestone percentages directly, without any mapping.
            labelUpdateInfor.Visible = true;
            labelUpdateInfor.Text = ResourceStr.pairing;
            labelUpdateprogress.Text = e.ProgressPercentage.ToString() + "%";
            progressBarupdate.Value = e.ProgressPercentage;
            Application.DoEvents();
        }

        private void backgroundWorkerpair_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Any result other than 1, including the 2 and 3 codes for a device that would not
            // open, is handled as a failed pairing with a retry prompt. Success sends the caller
            // to the congratulation page and clears Common.IsExiting before closing.
            int result = Convert.ToInt32(e.Result);
            if (result == 1)
            {
                Common.NextPage = PageIndex.FormCongratulation;
                Common.IsExiting = false;
                this.Close();
            }
            else
            {
                string strprompt = "";
                strprompt = ResourceStr.pairingfailaddretry + ResourceStr.retryprompt;
                DialogResult dr2 = MessageBox.Show(this, strprompt,
                    labelHeader.Text, MessageBoxButtons.RetryCancel,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (dr2 == DialogResult.Retry)
                {
                    progressBarupdate.Value = 0;
                    labelUpdateprogress.Text = "0%";
                    Application.DoEvents();
                    //重试
                    if (Common.dongleconnected && Common.headsetconnected)
                    {
                        if (!backgroundWorkerpair.IsBusy)
                        {
                            backgroundWorkerpair.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        if (!Common.dongleconnected)
                        {
                            buttonCancel.Visible = true;
                            buttonCancel.Enabled = true;
                            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                            curstate = eState.STATE_NULL;
                            RefreshUI();
                            labelPromptMessage.Visible = true;
                            labelPromptMessage.ForeColor = Color.Red;
                            labelPromptMessage.Text = ResourceStr.Plugdongle;
                        }
                        else if (!Common.headsetconnected)
                        {
                            buttonCancel.Visible = true;
                            buttonCancel.Enabled = true;
                            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                            curstate = eState.STATE_NULL;
                            RefreshUI();
                            labelPromptMessage.Text = ResourceStr.checkheadset;
                            labelPromptMessage.Visible = true;
                            labelPromptMessage.ForeColor = Color.Red;
                        }
                    }
                }
                else
                {
                    labelUpdateInfor.Visible = false;
                    labelUpdateInfor.Text = "";
                    labelUpdateprogress.Visible = false;
                    progressBarupdate.Visible = false;
                    labelPromptMessage.Text = ResourceStr.pairingfailaddretry;
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// 更新按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonUpdate_Click(object sender, System.EventArgs e)
        {
            // Locks the page for the update: Cancel stays disabled until a failure path enables it
            // again, and the prompt asks the user not to unplug.
            buttonCancel.Enabled = false;
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
            this.labelPromptMessage.Text = ResourceStr.Nounplug;
            this.labelPromptMessage.ForeColor = Common.greendarktheme;
            this.labelUpdateInfor.Visible = true;
            this.labelUpdateInfor.Text = "";
            this.labelUpdateprogress.Visible = true;
            this.progressBarupdate.Visible = true;
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
            this.Refresh();

            // Only the first step of the chain is chosen here: the CX firmware when enabled and
            // older, else the dongle image, else the headset image. Later steps are started by the
            // completion handlers. If nothing is outdated, nothing starts.
            if (Common.updateInfo.UpdateCX && !Common.updateInfo.DongleCXVerSame)
            {
                if (!backgroundWorkerProcessCXFW.IsBusy)
                {
                    backgroundWorkerProcessCXFW.RunWorkerAsync();
                }
            }
            else if (!Common.updateInfo.DongleVerSame)
            {
                if (!backgroundWorkerProcessFW.IsBusy)
                {
                    backgroundWorkerProcessFW.RunWorkerAsync("Dongle");
                }
            }
            else if (!Common.updateInfo.HeadsetVerSame)
            {
                backgroundWorkerProcessFW.RunWorkerAsync("Headset");
            }
        }

        /// <summary>
        /// 配对按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPair_Click(object sender, System.EventArgs e)
        {
            // Disables Cancel and Pair and shows the progress widgets before starting the pair
            // worker; IsBusy keeps a second click from starting another run.
            buttonCancel.Enabled = false;
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
            buttonPair.Enabled = false;
            buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
            this.labelPromptMessage.Text = ResourceStr.Nounplug;
            this.labelPromptMessage.ForeColor = Common.greendarktheme;
            this.labelUpdateInfor.Visible = true;
            this.labelUpdateInfor.Text = "";
            this.labelUpdateprogress.Visible = true;
            this.progressBarupdate.Visible = true;
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.BackgroundImage = Properties.Resources.button_update_click;
            this.Refresh();

            if (!backgroundWorkerpair.IsBusy)
            {
                backgroundWorkerpair.RunWorkerAsync();
            }
        }
        /// <summary>
        /// 配对按钮移近
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPair_MouseEnter(object sender, System.EventArgs e)
        {
            this.buttonPair.BackgroundImage = Properties.Resources.button_update_hover;
        }

        /// <summary>
        /// 配对按钮离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPair_MouseLeave(object sender, System.EventArgs e)
        {
            this.buttonPair.BackgroundImage = Properties.Resources.button_update_normal;
        }

        #region 窗口拖动
        private void ConnHeadsetandUpdater_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Stores where the press happened, in the coordinates of the control that received
                // it. The designer wires every label, button and the progress bar to these
                // handlers, so the window can be dragged from any of them.
                if (lastPoint.IsEmpty)
                {
                    lastPoint = new System.Drawing.Point(e.X, e.Y);
                }
                else
                {
                    lastPoint.X = e.X;
                    lastPoint.Y = e.Y;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        private void ConnHeadsetandUpdater_MouseMove(object sender, MouseEventArgs e)
        {
            // While the left button is held the window moves by the cursor's offset from the press
            // point; since the pressed control moves with it, the window follows the cursor. E.g.
            // pressing at (10, 10) and moving to (15, 12) shifts the window 5 px right and 2 px
            // down.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }

        #endregion

        /// <summary>
        /// Writes the CX image to CXFW.sfs in the application folder by appending the resource
        /// sectors CXFWSector0, CXFWSector1 and so on until at least CXFileSize bytes are written;
        /// e.g. a size of 10000 with 4096-byte sectors takes three sectors and writes 12288 bytes.
        /// </summary>
        private void backgroundWorkerProcessCXFW_DoWork(object sender, DoWorkEventArgs e)
        {
            FileStream fs = new FileStream(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CXFW.sfs", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            ResourceSet rs = new ResourceSet(Common.resfile);
            Int64 lenResource = 0;
            lenResource = Convert.ToInt64(rs.GetObject("CXFileSize"));
            Int64 lenWrite = 0;
            int indexCXsector = 0;
            for (int i = 0; lenWrite < lenResource; i++)
            {
                byte[] bfw = (byte[])rs.GetObject("CXFWSector" + indexCXsector++);
              
                lenWrite = lenWrite + bfw.Length;
                bw.Write(bfw);
            }

            bw.Close();
            fs.Close();

            rs.Close();
        }

        private void backgroundWorkerProcessCXFW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This handler runs only after DoWork has closed CXFW.sfs, so the flash always reads a
            // complete file.
            if (!backgroundWorkerUpdateCXFW.IsBusy)
            {
                backgroundWorkerUpdateCXFW.RunWorkerAsync();
            }
        }

        public void ProgramCXFW()
        {
            // Runs on its own thread started by the UpdateCXFW worker and stores the wrapper's
            // outcome in the result field for the completion handler.
            result = device.UpdateCXFW(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CXFW.sfs");
        }

        private void backgroundWorkerUpdateCXFW_DoWork(object sender, DoWorkEventArgs e)
        {
            // Flashing runs on a separate thread so this worker can poll the wrapper's progress
            // every 10 ms and report it. The loop ends as soon as the thread is no longer in the
            // Running state; the completion handler then reads result.
            Thread t = new Thread(new ThreadStart(ProgramCXFW));
            t.Start();

            while (t.ThreadState == System.Threading.ThreadState.Running)
            {
                System.Threading.Thread.Sleep(10);
                int progress = device.GetCXFWupdateProgress();
                backgroundWorkerUpdateCXFW.ReportProgress(progress);
            }

        }

        private void backgroundWorkerUpdateCXFW_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Maps CX progress onto the start of the bar: the whole bar when both main images are
            // current, 0–40 when one needs flashing, 0–20 when both do; e.g. 50% with both
            // outdated shows 10. These ranges end where the dongle and headset mappings begin.
            int progress = 0;
            
            if (e.ProgressPercentage == 0)
            {
                this.labelUpdateInfor.Text = ResourceStr.updatefw;
            }
            
            if (Common.updateInfo.HeadsetVerSame && Common.updateInfo.DongleVerSame)
            {
                progress = e.ProgressPercentage;
            }
            else if (Common.updateInfo.DongleVerSame && !Common.updateInfo.HeadsetVerSame || (!Common.updateInfo.DongleVerSame && Common.updateInfo.HeadsetVerSame))
            {
                
                progress = (int)(e.ProgressPercentage*0.4);

            }
            else //最大20
            {
                progress = (int)(e.ProgressPercentage * 0.2);
            }

            labelUpdateprogress.Text = progress.ToString() + "%";
            progressBarupdate.Value = progress;
        }

        private void backgroundWorkerUpdateCXFW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           

            if (result)
            {
                // On success the chain continues: the dongle main image if it is older, otherwise
                // the headset image after resetting the dongle, otherwise the update is complete
                // and the pair button is shown disabled. In the last two cases DongleRESET is set
                // before the dongle reset, so the arrival handlers treat its return as the end of
                // a flash.
                if (!Common.updateInfo.DongleVerSame)
                {
                    if (!backgroundWorkerProcessFW.IsBusy)
                    {
                        backgroundWorkerProcessFW.RunWorkerAsync("Dongle");
                    }
                }
                else if (!Common.updateInfo.HeadsetVerSame)
                {
                    curstate = eState.DongleRESET;  //成功
                    // The dongle is opened again with mode 2 to refresh its connection flag and
                    // get a handle for the reset; the headset image is unpacked right after,
                    // without waiting for the dongle to return.
                    Common.dongleconnected = opendev(false, 2);
                    device.ResetDevice(device.avdonglehandle);
                    device.CloseHandle(device.avdonglehandle);
                  

                    if (!backgroundWorkerProcessFW.IsBusy)
                    {
                        backgroundWorkerProcessFW.RunWorkerAsync("Headset");
                    }
                }
                else
                {

                    curstate = eState.DongleRESET;  //成功
                    labelplugheadset.Visible = false;
                    labelplugheadset1.Visible = false;
                    progressBarupdate.Visible = false;
                    labelUpdateInfor.Visible = false;
                    labelUpdateprogress.Visible = false;
                    buttonUpdate.Visible = false;
                    buttonPair.Enabled = false;
                    buttonPair.Visible = true;
                    this.buttonPair.BackgroundImage = Properties.Resources.button_update_disabled;
                    progressBarupdate.Visible = false;
                    labelUpdateInfor.Visible = false;
                    labelUpdateprogress.Visible = false;
                    Common.dongleconnected = opendev(false, 2);
                    device.ResetDevice(device.avdonglehandle);
                    device.CloseHandle(device.avdonglehandle);
                }
            }
            else
            {
                string strprompt = "";
                strprompt = ResourceStr.donglefail + ResourceStr.retryprompt;
                // A failed CX flash offers Retry, which unpacks the CX image again and repeats the
                // flash; Cancel shows the failure in red and re-enables Cancel.
                DialogResult dr2 = MessageBox.Show(this, strprompt,
                                       "Update Failed", MessageBoxButtons.RetryCancel,
                                       MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (dr2 == DialogResult.Retry)
                {
                   
                        if (!backgroundWorkerProcessCXFW.IsBusy)
                        {
                            backgroundWorkerProcessCXFW.RunWorkerAsync();
                        }
                }
                else
                {
                    this.labelPromptMessage.Text = ResourceStr.donglefail;
                    this.labelPromptMessage.ForeColor = Color.Red;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                    buttonCancel.Visible = true;
                    buttonCancel.Enabled = true;
                }
            }
          
        }

        /// <summary>
        /// 确保窗口展示后完全关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnHeadsetandUpdater_Shown(object sender, EventArgs e)
        {
            // Once the form is on screen NextPage is reset to Close; handlers that close the page
            // for another reason set it again just before closing.
            Common.NextPage = PageIndex.Close;
        }

        private void labelPromptMessage_Click(object sender, EventArgs e)
        {

        }

        private void ConnHeadsetandUpdater_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        #region Designer
        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer components before the base form disposes its own controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnHeadsetandUpdater));
            this.labelplugheadset1 = new System.Windows.Forms.Label();
            this.labelplugheadset = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.labeldongletargetver = new System.Windows.Forms.Label();
            this.labelheadsettargetver = new System.Windows.Forms.Label();
            this.labelDongleVer = new System.Windows.Forms.Label();
            this.labelHeadsetCurFWver = new System.Windows.Forms.Label();
            this.labelUpdateprogress = new System.Windows.Forms.Label();
            this.labelUpdateInfor = new System.Windows.Forms.Label();
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.backgroundWorkerInitDLL = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerCheckVer = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerProcessFW = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerVerifyFW = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerProramFW = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerpair = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerProcessCXFW = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerUpdateCXFW = new System.ComponentModel.BackgroundWorker();
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.buttonPair = new CustomerFirmwareUpdater.MyButton();
            this.SuspendLayout();
            // 
            // labelplugheadset1
            // 
            this.labelplugheadset1.BackColor = System.Drawing.Color.Transparent;
            this.labelplugheadset1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelplugheadset1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelplugheadset1.Location = new System.Drawing.Point(430, 261);
            this.labelplugheadset1.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelplugheadset1.Name = "labelplugheadset1";
            this.labelplugheadset1.Size = new System.Drawing.Size(585, 30);
            this.labelplugheadset1.TabIndex = 19;
            this.labelplugheadset1.Text = "(cable provided in the box).";
            this.labelplugheadset1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelplugheadset1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelplugheadset
            // 
            this.labelplugheadset.BackColor = System.Drawing.Color.Transparent;
            this.labelplugheadset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelplugheadset.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelplugheadset.Location = new System.Drawing.Point(430, 224);
            this.labelplugheadset.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelplugheadset.Name = "labelplugheadset";
            this.labelplugheadset.Size = new System.Drawing.Size(585, 30);
            this.labelplugheadset.TabIndex = 18;
            this.labelplugheadset.Text = "Connect the headset to the PC using the charging cable";
            this.labelplugheadset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelplugheadset.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelplugheadset.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(57, 40);
            this.labelHeader.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(0, 30);
            this.labelHeader.TabIndex = 25;
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelPromptMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPromptMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPromptMessage.Location = new System.Drawing.Point(14, 546);
            this.labelPromptMessage.Margin = new System.Windows.Forms.Padding(0);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(1068, 45);
            this.labelPromptMessage.TabIndex = 39;
            this.labelPromptMessage.Text = "Update is required";
            this.labelPromptMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPromptMessage.Visible = false;
            this.labelPromptMessage.Click += new System.EventHandler(this.labelPromptMessage_Click);
            this.labelPromptMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelPromptMessage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labeldongletargetver
            // 
            this.labeldongletargetver.AutoSize = true;
            this.labeldongletargetver.BackColor = System.Drawing.Color.Transparent;
            this.labeldongletargetver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labeldongletargetver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labeldongletargetver.Location = new System.Drawing.Point(58, 786);
            this.labeldongletargetver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labeldongletargetver.Name = "labeldongletargetver";
            this.labeldongletargetver.Size = new System.Drawing.Size(143, 25);
            this.labeldongletargetver.TabIndex = 38;
            this.labeldongletargetver.Text = "Latest Version:";
            this.labeldongletargetver.Visible = false;
            this.labeldongletargetver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labeldongletargetver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelheadsettargetver
            // 
            this.labelheadsettargetver.AutoSize = true;
            this.labelheadsettargetver.BackColor = System.Drawing.Color.Transparent;
            this.labelheadsettargetver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelheadsettargetver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelheadsettargetver.Location = new System.Drawing.Point(372, 786);
            this.labelheadsettargetver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelheadsettargetver.Name = "labelheadsettargetver";
            this.labelheadsettargetver.Size = new System.Drawing.Size(143, 25);
            this.labelheadsettargetver.TabIndex = 37;
            this.labelheadsettargetver.Text = "Latest Version:";
            this.labelheadsettargetver.Visible = false;
            this.labelheadsettargetver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelheadsettargetver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelDongleVer
            // 
            this.labelDongleVer.AutoSize = true;
            this.labelDongleVer.BackColor = System.Drawing.Color.Transparent;
            this.labelDongleVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDongleVer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelDongleVer.Location = new System.Drawing.Point(58, 750);
            this.labelDongleVer.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelDongleVer.Name = "labelDongleVer";
            this.labelDongleVer.Size = new System.Drawing.Size(152, 25);
            this.labelDongleVer.TabIndex = 36;
            this.labelDongleVer.Text = "Dongle Version:";
            this.labelDongleVer.Visible = false;
            this.labelDongleVer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelDongleVer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelHeadsetCurFWver
            // 
            this.labelHeadsetCurFWver.AutoSize = true;
            this.labelHeadsetCurFWver.BackColor = System.Drawing.Color.Transparent;
            this.labelHeadsetCurFWver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeadsetCurFWver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeadsetCurFWver.Location = new System.Drawing.Point(372, 750);
            this.labelHeadsetCurFWver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelHeadsetCurFWver.Name = "labelHeadsetCurFWver";
            this.labelHeadsetCurFWver.Size = new System.Drawing.Size(163, 25);
            this.labelHeadsetCurFWver.TabIndex = 35;
            this.labelHeadsetCurFWver.Text = "Headset Version:";
            this.labelHeadsetCurFWver.Visible = false;
            this.labelHeadsetCurFWver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelHeadsetCurFWver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelUpdateprogress
            // 
            this.labelUpdateprogress.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateprogress.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateprogress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.labelUpdateprogress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateprogress.Location = new System.Drawing.Point(928, 608);
            this.labelUpdateprogress.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.Size = new System.Drawing.Size(104, 34);
            this.labelUpdateprogress.TabIndex = 34;
            this.labelUpdateprogress.Text = "0%";
            this.labelUpdateprogress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelUpdateprogress.Visible = false;
            this.labelUpdateprogress.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelUpdateprogress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // labelUpdateInfor
            // 
            this.labelUpdateInfor.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateInfor.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateInfor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.labelUpdateInfor.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateInfor.Location = new System.Drawing.Point(57, 615);
            this.labelUpdateInfor.Margin = new System.Windows.Forms.Padding(0);
            this.labelUpdateInfor.Name = "labelUpdateInfor";
            this.labelUpdateInfor.Size = new System.Drawing.Size(442, 27);
            this.labelUpdateInfor.TabIndex = 33;
            this.labelUpdateInfor.Visible = false;
            this.labelUpdateInfor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.labelUpdateInfor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // progressBarupdate
            // 
            this.progressBarupdate.BackColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            this.progressBarupdate.Location = new System.Drawing.Point(63, 642);
            this.progressBarupdate.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.ProgressBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(214)))), ((int)(((byte)(44)))));
            this.progressBarupdate.ProgressFont = new System.Drawing.Font("Arial", 10F);
            this.progressBarupdate.Size = new System.Drawing.Size(972, 10);
            this.progressBarupdate.TabIndex = 32;
            this.progressBarupdate.Value = 0;
            this.progressBarupdate.Visible = false;
            this.progressBarupdate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.progressBarupdate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // backgroundWorkerCheckVer
            // 
            this.backgroundWorkerCheckVer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckVer_DoWork);
            this.backgroundWorkerCheckVer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCheckVer_RunWorkerCompleted);
            // 
            // backgroundWorkerProcessFW
            // 
            this.backgroundWorkerProcessFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerProcessFW_DoWork);
            this.backgroundWorkerProcessFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerProcessFW_RunWorkerCompleted);
            // 
            // backgroundWorkerVerifyFW
            // 
            this.backgroundWorkerVerifyFW.WorkerReportsProgress = true;
            this.backgroundWorkerVerifyFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerVerifyFW_DoWork);
            this.backgroundWorkerVerifyFW.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerVerifyFW_ProgressChanged);
            this.backgroundWorkerVerifyFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerVerifyFW_RunWorkerCompleted);
            // 
            // backgroundWorkerProramFW
            // 
            this.backgroundWorkerProramFW.WorkerReportsProgress = true;
            this.backgroundWorkerProramFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerProgramFW_DoWork);
            this.backgroundWorkerProramFW.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerProgramFW_ProgressChanged);
            this.backgroundWorkerProramFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerProgramFW_RunWorkerCompleted);
            // 
            // backgroundWorkerpair
            // 
            this.backgroundWorkerpair.WorkerReportsProgress = true;
            this.backgroundWorkerpair.WorkerSupportsCancellation = true;
            this.backgroundWorkerpair.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerpair_DoWork);
            this.backgroundWorkerpair.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerpair_ProgressChanged);
            this.backgroundWorkerpair.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerpair_RunWorkerCompleted);
            // 
            // backgroundWorkerProcessCXFW
            // 
            this.backgroundWorkerProcessCXFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerProcessCXFW_DoWork);
            this.backgroundWorkerProcessCXFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerProcessCXFW_RunWorkerCompleted);
            // 
            // backgroundWorkerUpdateCXFW
            // 
            this.backgroundWorkerUpdateCXFW.WorkerReportsProgress = true;
            this.backgroundWorkerUpdateCXFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdateCXFW_DoWork);
            this.backgroundWorkerUpdateCXFW.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerUpdateCXFW_ProgressChanged);
            this.backgroundWorkerUpdateCXFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerUpdateCXFW_RunWorkerCompleted);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.BackColor = System.Drawing.Color.Transparent;
            this.buttonUpdate.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_disabled;
            this.buttonUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.Location = new System.Drawing.Point(897, 760);
            this.buttonUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(135, 40);
            this.buttonUpdate.TabIndex = 40;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.buttonUpdate.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            this.buttonUpdate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(742, 760);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(135, 40);
            this.buttonCancel.TabIndex = 41;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            this.buttonCancel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // buttonPair
            // 
            this.buttonPair.BackColor = System.Drawing.Color.Transparent;
            this.buttonPair.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonPair.BackgroundImage")));
            this.buttonPair.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPair.Enabled = false;
            this.buttonPair.EnabledSet = true;
            this.buttonPair.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonPair.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonPair.ForeColor = System.Drawing.Color.White;
            this.buttonPair.Location = new System.Drawing.Point(897, 760);
            this.buttonPair.Margin = new System.Windows.Forms.Padding(0);
            this.buttonPair.Name = "buttonPair";
            this.buttonPair.Size = new System.Drawing.Size(135, 40);
            this.buttonPair.TabIndex = 42;
            this.buttonPair.Text = "PAIR";
            this.buttonPair.UseVisualStyleBackColor = false;
            this.buttonPair.Visible = false;
            this.buttonPair.Click += new System.EventHandler(this.buttonPair_Click);
            this.buttonPair.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.buttonPair.MouseEnter += new System.EventHandler(this.buttonPair_MouseEnter);
            this.buttonPair.MouseLeave += new System.EventHandler(this.buttonPair_MouseLeave);
            this.buttonPair.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            // 
            // ConnHeadsetandUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundImage = global::BarracudaXCFU.Properties.Resources.fwupdaterBackground;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1095, 861);
            this.Controls.Add(this.labelplugheadset1);
            this.Controls.Add(this.labelplugheadset);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labeldongletargetver);
            this.Controls.Add(this.labelheadsettargetver);
            this.Controls.Add(this.labelDongleVer);
            this.Controls.Add(this.labelHeadsetCurFWver);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.labelUpdateInfor);
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonPair);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(18);
            this.Name = "ConnHeadsetandUpdater";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ConnHeadsetandUpdater";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnHeadsetandUpdater_FormClosed);
            this.Load += new System.EventHandler(this.ConnHeadsetandUpdater_Load);
            this.Shown += new System.EventHandler(this.ConnHeadsetandUpdater_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnHeadsetandUpdater_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        #endregion

       
    }
}
