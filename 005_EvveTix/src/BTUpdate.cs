/*
 * Checks and updates the Bluetooth firmware of a paired headset over an SPP link, as one
 * borderless page of a multi-page updater. Load starts a background version check. It compares
 * each image version on the device with the target in Common.updateInfo, then sets the buttons to
 * either UPDATE or NEXT. UPDATE rebuilds the firmware image file from resource sectors and runs
 * the transfer on a second worker, while a polling thread mirrors its progress into the bar. When
 * the transfer succeeds, the version check runs again, and the shared curstate field picks the
 * "after update" layout. The buttons write Common.NextPage before closing, so the caller knows
 * which page comes next.
 */
using VELROVIO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace EvveTix
{
    
    public partial class BTUpdate : Form
    {
        /// <summary>
        /// Cursor position, in the pressed control's own coordinates, captured on mouse down;
        /// MouseMove moves the window by the offset from this point.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// Keeps the progress polling thread looping while true; the update worker's finally block
        /// and FormClosed both clear it.
        /// </summary>
        private bool _isShowProgressBar;

        /// <summary>
        /// Delegate shapes used to marshal button changes onto the UI thread through
        /// Control.Invoke.
        /// </summary>
        private delegate void CtrlTxtdelegate(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img);
        private delegate void EnableCtrldelegate(CustomerFirmwareUpdater.MyButton ctrl, bool enable, Image img);

        /// <summary>
        /// Runs on the UI thread when EnableMyButton marshals here, so this path applies both the
        /// enabled state and the image.
        /// </summary>
        private void EnableMyBTN(CustomerFirmwareUpdater.MyButton ctrl, bool enable, Image image)
        {
            ctrl.Enabled = enable;
            ctrl.BackgroundImage = image;
        }

        /// <summary>
        /// From a worker thread this marshals to EnableMyBTN and returns; on the UI thread it sets
        /// only Enabled and leaves the image as it is.
        /// </summary>
        private void EnableMyButton(CustomerFirmwareUpdater.MyButton ctrl, bool enable, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                EnableCtrldelegate handler = new EnableCtrldelegate(EnableMyBTN);
                ctrl.Invoke(handler, new object[] { ctrl, enable, img });
                return;
            }
            ctrl.Enabled = enable;
        }

        /// <summary>
        /// UI-thread target for SetMyButtonTxt; the image argument exists only to match the
        /// delegate signature.
        /// </summary>
        private void MyBTNTxt(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img)
        {
            ctrl.Text = txt;
        }

        /// <summary>
        /// Same marshalling pattern as EnableMyButton: Invoke is synchronous, so the caller waits
        /// until the text has been set.
        /// </summary>
        private void SetMyButtonTxt(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                CtrlTxtdelegate handler = new CtrlTxtdelegate(MyBTNTxt);
                ctrl.Invoke(handler, new object[] { ctrl, txt, img });
                return;
            }
            ctrl.Text = txt;
        }

        /// <summary>
        /// A single SPP connection object shared by both workers. Each worker opens it and closes
        /// it again. They do not overlap, because the update worker starts the check only after it
        /// has finished, and UPDATE stays disabled until a check completes.
        /// </summary>
        private AW_WIN_SPP _AW_WIN_SPP = new AW_WIN_SPP();       
        
        /// <summary>
        /// Only builds the controls; the device work begins later, in Load.
        /// </summary>
        public BTUpdate(DeviceInterface device)
        {
            InitializeComponent();            
        }

        // register message TAB for change focus when ohter button focused
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            //if message key is TAB
            if (keyData == Keys.Tab)
            {
                //set focused button show dotted line border
                buttonCancel.ShowFocusRect = true;
                // Focus rectangles stay hidden during mouse use and appear only once the keyboard
                // is used to move between buttons.
                buttonUpdate.ShowFocusRect = true;
            }
            // Passing the key to the base keeps Tab's normal focus movement.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        
        //load  data
        private void MouseUpdate_Load(object sender, EventArgs e)
        {
            //remove blink
            DoubleBuffered = true;
            // These styles, together with DoubleBuffered, have the form paint itself through a
            // buffer, which cuts flicker over the stretched background image.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            //show title by product name
            if(Common.fordummy)
            {
                // The Title resource is a format string whose {0} gets the product name; the dummy
                // build adds a "(DUMMY)" suffix.
                labelHeader.Text = String.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");
            }
            else
            {
                labelHeader.Text = String.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            }
            
            // The window caption copies the header so that message boxes, which use Text as their
            // title, show the same name.
            Text = labelHeader.Text;
            //setup color
            labelHeader.ForeColor = Common.greendarktheme;
            labelUpdateInfor.ForeColor = Common.lightgray;
            labelUpdateprogress.ForeColor = Common.lightgray;
            labelUpdateprogress.Visible = false;
           
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonUpdate.ForeColor = Common.btnfontcolor;

            buttonCancel.Text = ResourceStr.cancel;            
            buttonUpdate.Text = ResourceStr.update;
            // UPDATE stays disabled until backgroundWorkerCheckVer_RunWorkerCompleted decides
            // whether an update is needed.
            buttonUpdate.Enabled = false;
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;

            //begin check bt fw version
            backgroundWorkerCheckVer.RunWorkerAsync();
        }

       
         
        //update BT by button update action
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            //if update btn is next , show next form
            if(buttonUpdate.Text == ResourceStr.next)
            {
                // After a version check, the button label is NEXT when the device is current or
                // has just been updated; in that case it moves on to the USB page rather than
                // flashing.
                Common.NextPage = PageIndex.USBUpdate;
                Close();
                return;
            }
            //show update progress
            Thread.Sleep(1000);
            // Both buttons are locked for the whole transfer. They are unlocked only by the result
            // handlers: the re-run version check, or the failure path.
            buttonCancel.Enabled = false;
            buttonUpdate.Enabled = false;
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
            progressBarupdate.Visible = true;
            labelPromptMessage.ForeColor = Common.greendarktheme;
            labelUpdateprogress.Visible = true;
           

            labelUpdateInfor.ForeColor = Common.lightgray;
            labelUpdateInfor.Text = ResourceStr.updatefw;
            labelUpdateInfor.Visible = true;

            // processupdatefail also calls this method when the user retries, so the progress
            // display is reset here as well.
            Common.SetProgressValue(progressBarupdate, 0);
            labelUpdateprogress.Text = "0%";
 

            // The IsBusy guard stops a second transfer from starting while one is still running.
            if ( !backgroundWorkerUpdate.IsBusy)
            {
                backgroundWorkerUpdate.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Every label, the progress bar and both buttons route here, so the borderless window can
        /// be dragged from almost anywhere.
        /// </summary>
        private void MouseUpdate_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(String.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            // e.X and e.Y are relative to the control that raised the event; MouseMove arrives
            // from that same control, so the difference is still a correct offset.
            lastPoint = new Point(e.X, e.Y);
        }

        private void MouseUpdate_MouseMove(object sender, MouseEventArgs e)
        {
            // Example: a press at (10,10) followed by a move to (15,12) with the left button held
            // shifts the window 5 right and 2 down.
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }

        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
        }

       

        /// <summary>
        /// Closing with NextPage set to Close ends the page sequence; this is the SKIP button.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();

        }


        /// <summary>
        /// Tries up to 10 rounds, one second apart. A successful read returns without setting
        /// e.Result, and the completed handler treats that null Result as success. Setting e.Result
        /// to 0 is how this method signals failure.
        /// </summary>
        private void backgroundWorkerCheckVer_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            
            for(int i=0;i<10;i++)
            {
                // Each round fetches the paired list again, so a headset that shows up during the
                // wait is picked up.
                List <BluetoothDeviceInfo> Devicelist = AW_WIN_SPP.GetPairedDevices();
                if (Devicelist.Count == 0)
                   
                {
                    if (i==9)
                    {
                        e.Result = 0;
                        return;
                    }
                    else
                    {
                        
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                }
                else
                {
                    foreach (BluetoothDeviceInfo device in Devicelist)
                    {
                        // Only a connected device with this exact name is queried; other paired
                        // devices are skipped.
                        if (device.DeviceName == "Ixtelin Leviathan V2" && device.Connected == true)
                        {
                            try
                            {
                                _AW_WIN_SPP.open(device);
                                // The returned status is not used; the call is made on the open
                                // link before the version reads.
                                AW_SPP.GRS_STATUS state = _AW_WIN_SPP.AW_SPP_GET_GRS_STATUS();
                                // CheckFWVersion writes its findings into Common.updateInfo, which
                                // the completed handler reads on the UI thread.
                                CheckFWVersion();
                                _AW_WIN_SPP.close();
                                return;

                            }
                            catch
                            {
                                // A failed read closes the link and goes on to the next device in
                                // the same list. It does not start a new round.
                                _AW_WIN_SPP.close();
                                continue;
                            }
                        }
                    }
                    // This is reached when no device matched or every attempt failed; the tenth
                    // round gives up and reports failure.
                    if (i == 9)
                    {
                       e.Result = 0;
                       return;
                    }
                    else System.Threading.Thread.Sleep(1000);
                    continue;
                }
            } 
            return;
        } 


        /// <summary>
        /// Set to STATE_BTFW_AFTER once a transfer succeeds, so the next version check shows the
        /// success layout instead of "no update needed".
        /// </summary>
        private eState curstate;
        /// <summary>
        /// Images are checked in this order, and the first one older than the target stops the
        /// scan. DSP_PARAM is last and always records its result, so if no image is older, the
        /// values stored are from that image, with a non-negative comparison.
        /// </summary>
        private void CheckFWVersion()
        {

            
            if (GetFWVersion(AW_SPP.IMAGE_NAME_MCU_CODE)) return;
            if (GetFWVersion(AW_SPP.IMAGE_NAME_DSP_CODE)) return;
            if (GetFWVersion(AW_SPP.IMAGE_NAME_AUDIO_DATA)) return;
            if (GetFWVersion(AW_SPP.IMAGE_NAME_DHA_CODE)) return;
            if (GetFWVersion(AW_SPP.IMAGE_NAME_CUST_DEFAULT)) return;
            if (GetFWVersion(AW_SPP.IMAGE_NAME_DSP_PARAM)) return;
        }
        /// <summary>
        /// return true, stop checking other images
        /// </summary>
        private bool GetFWVersion(string name)
        {
            string version = _AW_WIN_SPP.AW_GET_CUST_VERSION(name);
            int last = version.LastIndexOf(".");
            version = version.Substring(0, last);
            // Dot-separated components are compared numerically where possible. A negative result
            // means the device version is before the target.
            int i = WeldaRex.Utils.compareVersion(version, Common.updateInfo.strTarBTFWVer);
            // A negative result means this image is older than the target. The version is stored
            // and the scan stops, so the device is marked for an update.
            if (i < 0)
            {
                Common.updateInfo.strActBTFWVer = version;
                Common.updateInfo.iSameBTVer = i;
                return true;
            }
            else if (name == AW_SPP.IMAGE_NAME_DSP_PARAM)
            {
                Common.updateInfo.strActBTFWVer = version;
                Common.updateInfo.iSameBTVer = i; 
                return true;
            }
            else return false;
        }

        private void backgroundWorkerCheckVer_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

            // A non-null Result always means the DoWork method gave up, because success leaves
            // Result unset. Retry starts the whole check again; Cancel leaves SKIP as the only way
            // forward.
            if (e.Error != null || e.Result != null)
            {

                DialogResult result = MessageBox.Show(ResourceStr.checkverfail, Text,
                                                      MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning,
                                                      MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Retry)
                {
                    backgroundWorkerCheckVer.RunWorkerAsync();
                }
                else
                {
                    labelUpdateInfor.Text =  ResourceStr.checkverfail;
                    labelUpdateInfor.ForeColor = Color.Red;
                    buttonCancel.Enabled = true;
                }

                return;
            }

            // iSameBTVer and the version strings were written by GetFWVersion on the worker thread
            // and are read here after it has finished.
            int iresult = Common.updateInfo.iSameBTVer;
            labeltargetver.Text = ResourceStr.newver +  Common.updateInfo.strTarBTFWVer;
            labeltargetver.Visible = true;
            labelCurFWver.ForeColor = Common.lightgray;

            // An older image was found: UPDATE is enabled and both the device version and the
            // target version are shown.
            if (iresult < 0)
            {
                labelCurFWver.Text =ResourceStr.btver + Common.updateInfo.strActBTFWVer;
                labelCurFWver.Visible = true;
                labeltargetver.ForeColor = Common.greendarktheme;
                labelPromptMessage.Visible = true;
                labelUpdateInfor.Visible = false;
                labelUpdateprogress.Visible = false;
                progressBarupdate.Visible = false;
                buttonUpdate.Text = ResourceStr.update;
                buttonUpdate.Enabled = true;
                buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                labelPromptMessage.ForeColor = Common.greendarktheme;
                labelPromptMessage.Text = ResourceStr.anupdaterequired;
            }
            else
            {
                //after update
                if(curstate== eState.STATE_BTFW_AFTER)
                {
                    // Second check after a successful transfer. The device now reports the target,
                    // so the target string is shown as the device version, NEXT leads on, and SKIP
                    // is disabled.
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.Text = ResourceStr.updatesuccessful;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    labelCurFWver.Visible = false;
                    labelCurFWver.ForeColor = Common.lightgray;
                    labeltargetver.Text = ResourceStr.devicever + Common.updateInfo.strTarBTFWVer;
                    labeltargetver.Visible = true;
                    labeltargetver.ForeColor = Common.lightgray;
                    progressBarupdate.Visible = false;
                    labelUpdateInfor.Visible = false;
                    labelUpdateprogress.Visible = false;
                    buttonUpdate.Text = ResourceStr.next;
                    buttonUpdate.Enabled = true;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                    // Records in shared state that this stage passed.
                    Common.DonglePass = true;
                    buttonCancel.Enabled = false;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
                    labelstatus.Visible = true;
                    labelstatus.Text = ResourceStr.checkmainfwafterupdate;
                }
                else
                {
                    // The device is already current: it goes straight to NEXT, SKIP is disabled,
                    // and the status label points to the main firmware check.
                    labelCurFWver.Visible = false;
                    labelPromptMessage.Visible = false;
                    labelUpdateInfor.Visible = false;
                    labelUpdateprogress.Visible = false;
                    progressBarupdate.Visible = false;
                    buttonUpdate.Text = ResourceStr.next;
                    buttonUpdate.Enabled = true;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;

                    labelPromptMessage.Visible = true;
                    labelPromptMessage.ForeColor = Common.greendarktheme;
                    labelPromptMessage.Text = ResourceStr.noneedupdate;
                    labeltargetver.ForeColor = Common.lightgray;
                    labeltargetver.Text = ResourceStr.devicever + Common.updateInfo.strActBTFWVer;
                    buttonCancel.Enabled = false;
                    buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
                    labelstatus.Visible = true;
                    labelstatus.Text = ResourceStr.checkmainfw;
                   
                }
            }
        }

        /// <summary>
        /// Clearing the flag lets a progress polling thread that is still running leave its loop.
        /// </summary>
        private void MouseUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            _isShowProgressBar = false;
        }

        private void MouseUpdate_Shown(object sender, EventArgs e)
        {
            // This default means that closing the window any other way ends the sequence; only
            // UPDATE in its NEXT state changes it.
            Common.NextPage = PageIndex.Close;
            //Calculate the default width
            float scale = Width / 730f;
            while (labelHeader.Width > this.Width - Common.logowidth * scale - 50)
            {
                this.labelHeader.Font = new Font(labelHeader.Font.FontFamily,
                    labelHeader.Font.Size - 1);
            }
            // The buttons are positioned from the form's actual size. UPDATE sits 40px from the
            // right edge, and SKIP sits to its left with a gap of wspacebutton.
            buttonUpdate.Location = new Point(Size.Width - buttonUpdate.Width - 40, Size.Height - buttonUpdate.Height - Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonUpdate.Location.X - Common.wspacebutton - buttonCancel.Width, buttonUpdate.Location.Y);
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();
        }

        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            // The press is also passed to the drag handler, so the window can be dragged from a
            // button too.
            MouseUpdate_MouseDown(sender, e);
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_clicked;
        }

        private void buttonUpdate_MouseDown(object sender, MouseEventArgs e)
        {
            MouseUpdate_MouseDown(sender, e);
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_click;
        }

        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_Enter(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_Leave(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
        }

        #region untilheadset
        /// <summary>
        /// Runs the transfer off the UI thread. It first writes the firmware image to disk, then
        /// flashes the first matching connected headset. Result is 1 only if update() returned for
        /// a matched device; no match, no devices, or any exception leaves it at 0.
        /// </summary>
        private void backgroundWorkerUpdate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The ProgressChanged handler does nothing, so the visible progress comes from the
            // polling thread instead.
            backgroundWorkerUpdate.ReportProgress(0);

            // The image path is cleared before the file is rewritten, then set again once the file
            // is complete.
            _AW_WIN_SPP.setAWHeadsetImage1(null);

            string strCutPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "BTFW.img";

            System.IO.FileStream strCut = new System.IO.FileStream(strCutPath, System.IO.FileMode.Create);
            System.IO.BinaryWriter wrt = new System.IO.BinaryWriter(strCut);
            System.Resources.ResourceSet reset = new System.Resources.ResourceSet(Common.resfile);

            long size = 0;
            // BTFileSize is the total number of bytes expected, and sectors are stored as
            // BTFWSector0, BTFWSector1, and so on.
            size = Convert.ToInt64(reset.GetObject("BTFileSize"));
            long filesize = 0;
            int index = 0;
            // Whole sectors are appended until the running total reaches the size. For example, a
            // size of 2500 with 1000-byte sectors reads sectors 0 to 2 and writes 3000 bytes.
            while (filesize < size)
            {
                byte[] SectorData;
                SectorData = (byte[])reset.GetObject("BTFWSector" + (index++).ToString()) ;
                filesize += SectorData.Length;
                wrt.Write(SectorData);                
            }
            // The writer and the stream are closed before the path is handed to the updater, so
            // the file is complete on disk when checkImage and update read it.
            wrt.Close();
            strCut.Close();
            reset.Close();

            _AW_WIN_SPP.setAWHeadsetImage1(strCutPath);

            Thread msgWorkThread = null;

            try
            {
                e.Result = 0;

                List<BluetoothDeviceInfo> Devicelist = AW_WIN_SPP.GetPairedDevices();
                if (Devicelist.Count == 0)
                    throw new Exception("SPP Com Port Not Found");
                
                foreach (BluetoothDeviceInfo device in Devicelist)
                {
                    if (device.DeviceName == "Ixtelin Leviathan V2" && device.Connected == true)
                    {
                        _AW_WIN_SPP.open(device);
                        AW_SPP.GRS_STATUS state = _AW_WIN_SPP.AW_SPP_GET_GRS_STATUS();
                        _AW_WIN_SPP.AW_GET_CUST_VERSION(AW_SPP.IMAGE_NAME_MCU_CODE);
                      
                        _AW_WIN_SPP.checkImage();
                        // The flag is set before the thread starts, so its loop condition is
                        // already true when it first runs.
                        _isShowProgressBar = true;

                        msgWorkThread = new Thread(() => {
                            showProgressBar();
                        });
                        msgWorkThread.Start();

                        // update() blocks this worker until the transfer ends, while the polling
                        // thread reads getProgress() alongside it.
                        _AW_WIN_SPP.update();
                        e.Result = 1;
                    }
                }
            }
            catch (Exception)
            {
                e.Result = 0;
                return;
            }
            finally
            {
                // The link is always closed, even on failure, so the version check that follows
                // can open it again.
                _AW_WIN_SPP.close();

                try
                {
                    _isShowProgressBar = false;

                    if (msgWorkThread != null)
                    {
                        // Interrupt wakes the polling thread if it is in Sleep; otherwise the
                        // cleared flag stops it at the next loop check.
                        msgWorkThread.Interrupt();
                        msgWorkThread = null;
                    }
                }catch(Exception)
                {
                   
                }
            }
        }

        /// <summary>
        /// Every 500 ms it runs perFormStep on the UI thread through a synchronous Invoke. An
        /// interrupt during Sleep ends the loop through the catch.
        /// </summary>
        private void showProgressBar()
        {
            try
            {
                while (_isShowProgressBar)
                {
                    Action updateFormControls = new Action(perFormStep); 
                    this.Invoke(updateFormControls); 
                    Thread.Sleep(500);
                }
                
            } catch (ThreadInterruptedException e)
            {
                System.Console.WriteLine("ThreadInterruptedException=" + e.Message);
            }
        }

        private void perFormStep()
        {
            // Values above 100 are clamped so the bar stays within its 0 to 100 range; for
            // example, 104 is shown as 100%.
            int progress = _AW_WIN_SPP.getProgress();
            if(progress > 100)
            {
                progress = 100;
            }
            
            Common.SetProgressValue(progressBarupdate, progress);
            // The label text is taken from the bar's value after SetProgressValue, so the two
            // always agree.
            Common.SetCtrText(labelUpdateprogress, progressBarupdate.Value.ToString() + "%",
                                Common.lightgray);
            Common.SetCtrText(labelPromptMessage, ResourceStr.Nounplug, Common.greendarktheme);

        }

        /// <summary>
        /// Retry calls the click handler directly with null arguments. The button label is still
        /// UPDATE at this point, so the transfer is restarted rather than moving to the next page.
        /// </summary>
        private void processupdatefail()
        {
            curstate = eState.STATE_FAILED;
            DialogResult result = MessageBox.Show(ResourceStr.updatefail, labelHeader.Text,
                                                  MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning,
                                                  MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Retry)
            {
                buttonUpdate_Click(null, null);
                return;
            }
            else
            {
                labelUpdateInfor.Text = ResourceStr.updatefailnoretry;
                labelUpdateInfor.ForeColor = Color.Red;
                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
                buttonCancel.Visible = true;
                buttonCancel.Enabled = true;
            }
        }

        /// <summary>
        /// Error is checked first, so Result is cast only when the worker finished normally;
        /// reading Result after a worker exception would throw. Success re-runs the version check,
        /// which then shows the success layout.
        /// </summary>
        private void backgroundWorkerUpdate_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && (int)e.Result == 1)
            {
                curstate = eState.STATE_BTFW_AFTER;
                if ( !backgroundWorkerCheckVer.IsBusy)
                {
                    backgroundWorkerCheckVer.RunWorkerAsync();
                }
            }
            else
            {
                curstate = eState.STATE_FAILED;
                processupdatefail();
            }
        }

        /// <summary>
        /// Left empty; progress display is handled by showProgressBar and perFormStep.
        /// </summary>
        private void backgroundWorkerUpdate_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }
        #endregion

    }
}
