/*
 * Leads the user through replugging the dongle and powering on the headset, then reads the dongle,
 * headset and USB firmware versions and enables Next only when all three are at or past the target
 * versions. Load registers the dongle VID/PID with deviceListener, and WndProc feeds it window
 * messages so plug events reach HandleDeviceListenerEvent. A plug-in seen while curstate is
 * STATE_NULL starts the detect worker, whose completion either restarts it or starts the version
 * worker. The version worker fills Common.updateInfo, and its completion either enables Next or
 * calls processfail. The page to show after this form closes is passed back through
 * Common.NextPage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using CustomerFirmwareUpdater;
using BarracudaXCFU.Properties;
using ZENLEVIO;
namespace BarracudaXCFU
{
    public partial class FormResetDH : Form
    {
        /// <summary>
        /// Reports arrival and removal of the devices added to it, but only for messages that
        /// WndProc hands to its Process method.
        /// </summary>
        DeviceListener deviceListener = new DeviceListener();
        /// <summary>
        /// One HID connection shared by both workers. Each opens it only when IS_HID_Connected is
        /// false, and only the version worker closes it.
        /// </summary>
        AW_HID_OTA _AW_HID_OTA = new AW_HID_OTA();
        private Common.VidPid AWdongleVidPid;

        /// <summary>
        /// Started by bare file name, with the working directory set to the folder of the USB
        /// firmware script.
        /// </summary>
        private const string YUI_HID_DOWNLOADER = "YST USB Image HID Downloader.exe";


        public FormResetDH()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handles a failed or too-old version check. Retry sets NextPage to ConnDongle and closes
        /// the form so the caller can go back to the connect step. Cancel keeps the form open and
        /// sets the Cancel button enabled with its normal image.
        /// </summary>
        private void processfail()
        {            
            string dispmsg = "";
            
            dispmsg = ResourceStr.updatefail + ResourceStr.retryprompt;

            DialogResult dresult = MessageBox.Show(this,dispmsg, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (dresult == DialogResult.Retry)
            {
                // Pumps pending window messages so the message box is gone before the form closes.
                Application.DoEvents();
                Common.NextPage = PageIndex.ConnDongle;
                this.Close();
            }
            else
            {
                buttonCancel.Enabled = true;
                buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_normal;

            }
        }

        /// <summary>
        /// Must run before any plug event is handled, because it builds AWdongleVidPid, which
        /// HandleDeviceListenerEvent compares against.
        /// </summary>
        private void FormResetDH_Load(object sender, EventArgs e)
        {
            DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            labelreplugdongle.Text = ResourceStr.replugdongle;
            labelpoweronheadset.Text = ResourceStr.powerontofinish;


            labelpoweronheadset.ForeColor = Common.greendarktheme;
            labelreplugdongle.ForeColor = Common.greendarktheme;
            AWdongleVidPid = new Common.VidPid(Common.updateInfo.AWDongleVID, Common.updateInfo.AWDonglePID, false);

            deviceListener.AddDevice(AWdongleVidPid);
            // Reading Handle here creates the window handle if needed. The listener uses it to
            // receive device notifications.
            deviceListener.Start(Handle);
            deviceListener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            
            // In dummy mode "(DUMMY)" is appended to the product name and the name is not
            // upper-cased. In both cases the format string itself is upper-cased.
            if (Common.fordummy)
            {
                labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.ProductName + "(DUMMY)");
            }
            else
            {
                labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.ProductName.ToUpper());
            }
            
            Text = labelHeader.Text;
            labelHeader.ForeColor = Common.greendarktheme;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;
            buttonNext.Text = ResourceStr.Next;            
            buttonCancel.Text = ResourceStr.Cancel;
        }

        /// <summary>
        /// Only an event matching the dongle's VidPid changes Common.dongleconnected. Any event,
        /// even from another device, still runs the UI update below using the current flag.
        /// </summary>
        void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            if (AWdongleVidPid == e.GetVidPid())
            {
                if (!e.IsConnected())
                    // Plug out
                    Common.dongleconnected = false;
                else
                {
                    // Plug in
                    Common.dongleconnected = true;
                    Common.DevSolution = DeviceSolution.AudioWise;
                }
            }


            // First connected dongle before the version check begins: greys the replug hint, shows
            // the power-on picture, blocks this thread for 2 seconds, then starts headset
            // detection unless it is already running.
            if (Common.dongleconnected && curstate == eState.STATE_NULL)
            {
                labelreplugdongle.ForeColor = Common.lightgray;
                BackgroundImage = Resources.poweronheadset;

                Thread.Sleep(2000);
                if (!backgroundWorkerDetectHeadset.IsBusy)
                {
                    backgroundWorkerDetectHeadset.RunWorkerAsync();
                }
                return;
            }
            else if (curstate != eState.AWGETVER)
            {
                // Once curstate is AWGETVER, plug events no longer change the picture. Before
                // that, any event while the dongle is out restores the replug prompt.
                labelreplugdongle.ForeColor = Common.greendarktheme;
                BackgroundImage = Resources.replugdongle;
            }
            
        }


        /// <summary>
        /// Clears dongleconnected so only a plug-in seen after showing counts. NextPage defaults to
        /// Close, so closing without a choice leads there.
        /// </summary>
        private void FormResetDH_Shown(object sender, EventArgs e)
        {
            Common.dongleconnected = false;
            this.BringToFront();
            Common.NextPage = PageIndex.Close;

            float ratio;

            // Scales against a 730-pixel reference width. For example, width 1095 gives ratio 1.5,
            // and with logowidth 100 the header must fit within 1095 - 150 - 50 = 895 pixels.
            ratio = this.Width / 730.0f;

            // AutoSize makes the label's Width follow its font, so each pass shrinks the font by
            // one point until the header fits.
            while (labelHeader.Width > this.Width - Common.logowidth * ratio - 50)
            {
                labelHeader.Font = new System.Drawing.Font(this.labelHeader.Font.FontFamily, this.labelHeader.Font.Size - 1);
            }

            // Pins Next 40 pixels from the right edge and hspacebtnbottom above the bottom. Cancel
            // sits wspacebutton to its left on the same row.
            buttonNext.Location = new Point(this.Size.Width - buttonNext.Width - 40, this.Size.Height - buttonNext.Height - Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonNext.Location.X - Common.wspacebutton - buttonCancel.Width, buttonNext.Location.Y);
        }
        /// <summary>
        /// Stays STATE_NULL until the version worker starts and sets it to AWGETVER. No shown code
        /// sets it back.
        /// </summary>
        private eState curstate = eState.STATE_NULL;
        /// <summary>
        /// Makes up to 100 attempts and returns Result 1 as soon as the headset reports IS_CONNECT.
        /// An exception costs a 1-second pause, while a normal "not connected" reply retries at
        /// once. Result stays 0 after all attempts.
        /// </summary>
        private void backgroundWorkerDetectHeadset_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = 0;

            int trytime = 100;
            while (trytime-- > 0)
            {
                try
                {
                    AW_HID_OTA.HID_Mode recv_mode;
                    AW_HID_OTA.HID_Connection_Status headsetStatus;
                    if (!_AW_HID_OTA.IS_HID_Connected)
                    {
                        // The IDs are parsed as hexadecimal, so "1A2B" becomes 6699.
                        UInt16 aw_vid = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
                        UInt16 aw_pid = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);

                        _AW_HID_OTA.open(aw_vid, aw_pid);
                    }
                    recv_mode = _AW_HID_OTA.AW_GET_REMOTE_MODE();
                    headsetStatus = _AW_HID_OTA.AW_GET_REMOTE_CONNECT_STATUS();
                    
                    if (headsetStatus== AW_HID_OTA.HID_Connection_Status.IS_CONNECT)
                    { 
                        //All is OK, we can get remote. We can start to update
                        e.Result = 1;
                        return;
                    }

                }
                catch
                {
                    Thread.Sleep(1000);
                }
                

            }            
            
        }

        /// <summary>
        /// Success greys the power-on hint and starts the version check. Otherwise it waits 1
        /// second on the UI thread and starts detection again, so detection repeats until the
        /// headset connects.
        /// </summary>
        private void backgroundWorkerDetectHeadset_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result.ToString()=="1")
            {
                labelpoweronheadset.ForeColor = Common.lightgray;
                BackgroundImage = Resources.DHReady;
                Application.DoEvents();
                if (!backgroundWorkercheckFWVer.IsBusy)
                {
                    backgroundWorkercheckFWVer.RunWorkerAsync();
                }
            }
            else
            {
                Thread.Sleep(1000);
                if (!backgroundWorkerDetectHeadset.IsBusy)
                {
                    backgroundWorkerDetectHeadset.RunWorkerAsync();
                }


            }

        }

        /// <summary>
        /// Sets curstate first so later plug events stop resetting the prompt.
        /// </summary>
        private void backgroundWorkercheckFWVer_DoWork(object sender, DoWorkEventArgs e)
        {
            curstate = eState.AWGETVER;
            UInt16 aw_vid = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16);
            UInt16 aw_pid = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);

            try
            {
                string curver;
                if (!_AW_HID_OTA.IS_HID_Connected)
                {

                    _AW_HID_OTA.open(aw_vid, aw_pid);

                }

                //Get dongle and headset versions.
                curver = _AW_HID_OTA.AW_GET_CUST_VERSION(false, "MCU_CODE"); //Dongle Version
                Common.updateInfo.ActAWDongleVer = curver.Substring(0, curver.LastIndexOf('.'));

                curver = _AW_HID_OTA.AW_GET_CUST_VERSION(true, "MCU_CODE"); //Headset Version
                Common.updateInfo.ActAWHeadsetVer = curver.Substring(0, curver.LastIndexOf('.'));
                
                // Closes HID before the downloader process is started against the same VID/PID.
                _AW_HID_OTA.close();
                
                FileInfo fi = new FileInfo(Common.AWUSBFWFile);
                string curUSBcust = "";
                string curUSBFW = "";
                // Reads the downloader's output until the stream ends. From lines starting "AP
                // Device Cust" or "AP Device Firmware" it keeps the last space-separated token, so
                // "AP Device Firmware 1.05" yields "1.05".
                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = YUI_HID_DOWNLOADER;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.WorkingDirectory = fi.DirectoryName;
                    process.StartInfo.Arguments = "/script " + fi.Name + " /c /vd " + Common.updateInfo.AWDongleVID + " /pd " + Common.updateInfo.AWDonglePID;
                    process.Start();
                    while (!process.StandardOutput.EndOfStream)
                    {
                        string outputline = process.StandardOutput.ReadLine();
                        Console.WriteLine(outputline);
                        if (outputline.Trim().StartsWith("AP Device Cust"))
                        {
                            if (outputline.LastIndexOf(" ") != -1)
                                curUSBcust = outputline.Substring(outputline.LastIndexOf(" ") + 1).Trim();
                        }
                        else if (outputline.Trim().StartsWith("AP Device Firmware"))
                        {
                            if (outputline.LastIndexOf(" ") != -1)
                                curUSBFW = outputline.Substring(outputline.LastIndexOf(" ") + 1).Trim();
                        }

                    }
                }

                // Utils.compareVersion gives a negative, zero or positive value. Later code
                // treats zero or more as current being equal to or past the new version.
                Common.updateInfo.AWDongleVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWDongleVer, Common.updateInfo.AWDongleNewVer);
                Common.updateInfo.AWHeadsetVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWHeadsetVer, Common.updateInfo.AWHeadsetNewVer);
                // The cust version is preferred. The firmware version is used when the cust
                // version is empty, and if both are empty the USB version is "".
                if (!string.IsNullOrEmpty(curUSBcust))
                    Common.updateInfo.ActAWUSBVer = curUSBcust;
                else
                    Common.updateInfo.ActAWUSBVer = curUSBFW;
                Common.updateInfo.AWUSBVerSame = WeldaRex.Utils.compareVersion(Common.updateInfo.ActAWUSBVer, Common.updateInfo.AWUSBNewVer);
                // Set only when every step above finishes without an exception.
                e.Result = 1;

            }
            catch (Exception)
            {
                e.Result = 0;
            }

            
        }

        /// <summary>
        /// Next is enabled only when the check succeeded and all three comparisons are zero or
        /// more. Any other outcome goes to processfail.
        /// </summary>
        private void backgroundWorkercheckFWVer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result.ToString() == "1")
            {
                if (Common.updateInfo.AWDongleVerSame >= 0
                    && Common.updateInfo.AWHeadsetVerSame >= 0
                    && Common.updateInfo.AWUSBVerSame >= 0) 
                {
                    labelDongleVer.Visible = true;
                    labelHeadsetCurFWver.Visible = true;


                    labelDongleVer.Text = ResourceStr.donglever + Common.updateInfo.ActAWDongleVer;
                    labelHeadsetCurFWver.Text = ResourceStr.headsetver + Common.updateInfo.ActAWHeadsetVer;

                    labelDongleVer.ForeColor = Common.lightgray;
                    labelHeadsetCurFWver.ForeColor = Common.lightgray;
                    // Lets the version labels repaint before Next is enabled.
                    Application.DoEvents();
                    
                    buttonNext.Enabled = true;
                    buttonNext.BackgroundImage = Resources.button_update_normal;
                    return;
                }
                
            }
            this.processfail();

        }

        /// <summary>
        /// The hover handlers here and below swap the button picture and cursor on enter and
        /// restore them on leave.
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

        private void buttonNext_MouseEnter(object sender, EventArgs e)
        {
            buttonNext.Cursor = Cursors.Hand;
            buttonNext.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_hover;
        }

        private void buttonNext_MouseLeave(object sender, EventArgs e)
        {
            buttonNext.Cursor = Cursors.Arrow;
            buttonNext.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_normal;
        }
       
       
        /// <summary>
        /// Holds the mouse-down position in client coordinates. MouseMove uses it to drag the
        /// borderless form.
        /// </summary>
        private Point lastPoint = Point.Empty;
        /// <summary>
        /// Both branches store the same coordinates. The IsEmpty test only chooses between building
        /// a new Point and updating the existing one.
        /// </summary>
        private void FormResetDH_MouseDown(object sender, MouseEventArgs e)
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
            catch (System.Exception ex)
            {
                MessageBox.Show(this,ex.Message);
            }
        }

        private void FormResetDH_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moves the form by the pointer's offset from the press point. Pressing at
                // (100,20) and moving to (105,18) shifts the form 5 right and 2 up.
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }
        /// <summary>
        /// Every message goes to deviceListener before base handling. This is the only path by
        /// which plug events are raised here.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            deviceListener.Process(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Cancel closes with NextPage Close, while Next below closes with FormCongratulation.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            this.Close();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.FormCongratulation;
            this.Close();

        }

    }
}
