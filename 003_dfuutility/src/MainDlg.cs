/*
 * Runs the updater window as a small state machine: SetState picks the setup panel or the DFU
 * panel and fills their texts for each State, and the two button handlers move between states.
 * Device detection goes through GetDeviceState, which maps the Flasher's device counts onto
 * DeviceState. A USB-arrival message re-probes in the background while no device is known. Before
 * flashing, the embedded payload's SHA-256 must match _payloadSha, and Invoke marshals the
 * Flasher's progress and completion callbacks back to the UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using Strings = dfu_utility.Resources.Strings;
using Files = dfu_utility.Resources.Files;

namespace dfu_utility
{
    public class MainDlg : Form
    {
        /// <summary>
        /// Init uses the setup panel; ReadyForDfu, UpToDate and PerformingDfu use the DFU panel;
        /// Success, Error and Error_Altered all end on the setup panel with a Close button.
        /// </summary>
        private enum State
        { Init, ReadyForDfu, PerformingDfu, UpToDate, Success, Error, Error_Altered }
        /// <summary>
        /// Produced by GetDeviceState. SingleRealtekOrMultipleHoltek is returned only for exactly
        /// one rtPid device whose headset reports connected.
        /// </summary>
        private enum DeviceState
        { NoDevicesFound, SingleRealtekOrMultipleHoltek, SingleRealtek_HeadsetNotConnected, MultipleRealtek, HoltekOnly }

        /// <summary>
        /// Expected SHA-256 of Files.FwPayload. PerformingDfu compares the freshly computed hash
        /// byte for byte and does not flash on any difference.
        /// </summary>
        static private byte[] _payloadSha = new byte[32]
        { 0x20, 0x40, 0x51, 0x17, 0x75, 0xd5, 0x75, 0x44, 0x0c, 0x51, 0xb0, 0x7e, 0x8b, 0xc3, 0xa6, 0x6c,
          0x2c, 0x71, 0xd5, 0xe8, 0xc0, 0xe5, 0xf8, 0x88, 0xea, 0xaf, 0xcf, 0x4f, 0x27, 0x12, 0x36, 0xf4 };

        public MainDlg()
        {
            InitializeComponent();
            // Registering with this window's handle is what lets WndProc receive device-arrival
            // messages.
            UsbNotification.RegisterUsbDeviceNotification(Handle);
            Text = Utils.ParseResourceString(Strings.IDS_APP_TITLE);

            State state = State.Init;
            // Without Program.MelroVex no Flasher is made, and the dialog opens straight in
            // Error_Altered. _flasher then stays null, which FormClosing checks.
            if(Program.MelroVex == null)
            {
                state = State.Error_Altered;
            }
            else
            {
                _flasher = new Flasher();
            }

            SetState(state);
        }

        /// <summary>
        /// The base handler runs first so normal message processing is not delayed. A probe starts
        /// only on a device arrival while a Flasher exists and the last known state is
        /// NoDevicesFound. It runs on a new thread, waits 500 ms, and gives up if the mutex is not
        /// free within 500 ms. It only enables the button and leaves _deviceState unchanged, so
        /// later arrivals keep probing until a click updates it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if(m.Msg == UsbNotification.WmDevicechange &&
               m.WParam.ToInt32() == UsbNotification.DbcDevicearrival &&
               _flasher != null &&
               _deviceState == DeviceState.NoDevicesFound)
            {
                new Thread(() =>
                {
                    Thread.Sleep(500);
                    if (_mutex.WaitOne(500))
                    {
                        DeviceState state = GetDeviceState();
                        _mutex.ReleaseMutex();
                        if (state != DeviceState.NoDevicesFound)
                        {
                            Invoke(new Action(() =>
                            {
                                continueButton.Enabled = true;
                            }));
                        }
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Examples of the mapping: realtek 0 and holtek 0 give NoDevicesFound; realtek 0 and
        /// holtek 3 give HoltekOnly; realtek 1 gives one of the two Single cases depending on the
        /// headset check; realtek 2 gives MultipleRealtek whatever the holtek count. An exception
        /// from detectDevices propagates to the caller.
        /// </summary>
        private DeviceState GetDeviceState()
        {
            Devices devs = _flasher.detectDevices();
            if (devs.realtek == 0)
            {
                if (devs.holtek == 0)
                    return DeviceState.NoDevicesFound;
                return DeviceState.HoltekOnly;
            }

            if (devs.realtek == 1)
            {
                if (_flasher.isHeadsetConnected())
                    return DeviceState.SingleRealtekOrMultipleHoltek;

                return DeviceState.SingleRealtek_HeadsetNotConnected;
            }

            return DeviceState.MultipleRealtek;
        }

        private void SetState(State state)
        {
            // _state is stored before the switch so the button handlers see the new state even
            // when a case calls SetState again.
            _state = state;
            switch (state)
            {
                case State.Init:
                    {
                        Utils.UpdateLabel(descriptionLabel, Strings.IDS_NO_DEVICE_FOUND);
                        headsetImage.Image = Files.IMG_HEADSET;
                        continueButton.Text = Strings.IDS_CONTINUE;
                        // With nothing attached the button stays disabled until WndProc sees a
                        // device arrive.
                        _deviceState = GetDeviceState();
                        if (_deviceState == DeviceState.NoDevicesFound)
                            continueButton.Enabled = false;

                        setupPanel.Visible = true; // <!-- must be the last command - otherwise rect-height is not correct
                    }
                    break;
                case State.ReadyForDfu:
                    {
                        // The setup panel is hidden first because both panels share the form.
                        setupPanel.Visible = false;
                        headsetImgSmall.Image = Files.IMG_HEADSET;

                        dfuDescriptionLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_MESSAGE);
                        dfuNoticeLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_WAIT);
                        dfuReleaseNotesLabel.Text = Utils.ParseResourceString(Strings.IDS_RELEASE_NOTES_TITLE);
                        dfuNotesTextBox.Text = Utils.ParseResourceString("*" + Strings.IDS_RELEASE_NOTES_1);
                        dfuInstructionLabel.Text = Strings.IDS_PRESS_START;
                        dfuContinueButton.Text = Utils.ParseResourceString(Strings.IDS_START);

                        dfuPanel.Visible = true; // <!-- must be the last command - otherwise rect-height is not correct
                    }
                    break;
                case State.UpToDate:
                    {
                        // Only the texts change here. Because _state is no longer ReadyForDfu, the
                        // next dfuContinueButton click closes the window.
                        dfuInstructionLabel.Text = Utils.ParseResourceString(Strings.IDS_UP_TO_DATE);
                        dfuContinueButton.Text = Utils.ParseResourceString(Strings.IDS_CLOSE);
                    }
                    break;
                case State.PerformingDfu:
                    {
                        dfuInstructionLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_UPDATING);
                        // The start button is hidden so it cannot be pressed again while the flash
                        // runs.
                        dfuContinueButton.Visible = false;
                        dfuProgressBar.Visible = true;
                        dfuNotesTextBox.Select(0, 0);

                        var payload = Files.FwPayload;
                        var sha = Utils.ComputeSha256Hash(payload);

                        if (_payloadSha.SequenceEqual(sha))
                        {
                            // The progress callback comes from the poller thread and the
                            // completion callback from the worker thread, so both go through
                            // Invoke. Completion re-enters SetState with Success or Error on the
                            // UI thread.
                            _flasher.asyncFlashDevice(
                                payload,
                                progress => Invoke(new Action(() =>
                                {
                                    dfuProgressBar.Value = progress;
                                })),
                                status => Invoke(new Action(() =>
                                {
                                    if (status)
                                        SetState(State.Success);
                                    else
                                        SetState(State.Error);
                                })));
                        } else {
                            SetState(State.Error_Altered);
                        }
                    }
                    break;
                case State.Error:
                    {
                        // Success, Error and Error_Altered share this layout; the enabled
                        // continueButton then closes the window through continueButton_Click.
                        dfuPanel.Visible = false;
                        Utils.UpdateLabel(descriptionLabel, Strings.IDS_ERROR_TEXT);
                        headsetImage.Image = Files.IMG_HEADSET_ERROR;
                        continueButton.Text = Strings.IDS_CLOSE;
                        continueButton.Enabled = true;
                        setupPanel.Visible = true;
                    }
                    break;
                case State.Success:
                    {
                        dfuPanel.Visible = false;
                        Utils.UpdateLabel(descriptionLabel, Strings.IDS_SUCCESS_TEXT);
                        headsetImage.Image = Files.IMG_HEADSET_SUCCESS;
                        continueButton.Text = Strings.IDS_CLOSE;
                        continueButton.Enabled = true;
                        setupPanel.Visible = true;
                    }
                    break;
                case State.Error_Altered:
                    {
                        dfuPanel.Visible = false;
                        Utils.UpdateLabel(descriptionLabel, Strings.IDS_BIN_ALTERED);
                        headsetImage.Image = Files.IMG_HEADSET_ERROR;
                        continueButton.Text = Strings.IDS_CLOSE;
                        continueButton.Enabled = true;
                        setupPanel.Visible = true;
                    }
                    break;
            }
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // The button is disabled first and re-enabled only in the cases that let the user
            // retry. The NoDevicesFound case stores _deviceState so that WndProc's arrival check
            // applies again. HoltekOnly also reaches ReadyForDfu, and dfuContinueButton_Click
            // later routes it to UpToDate.
            continueButton.Enabled = false;
            switch(_state)
            {
                case State.Init:
                    switch (GetDeviceState())
                    {
                        case DeviceState.NoDevicesFound:
                            _deviceState = DeviceState.NoDevicesFound;
                            Utils.UpdateLabel(descriptionLabel, Strings.IDS_NO_DEVICE_FOUND);
                            break;
                        case DeviceState.SingleRealtek_HeadsetNotConnected:
                            Utils.UpdateLabel(descriptionLabel, Strings.IDS_HEADSET_NOT_CONNECTED);
                            continueButton.Enabled = true;
                            break;
                        case DeviceState.MultipleRealtek:
                            Utils.UpdateLabel(descriptionLabel, Strings.IDS_MULTI_DEVICES_FOUND);
                            continueButton.Enabled = true;
                            break;
                        case DeviceState.SingleRealtekOrMultipleHoltek:
                        case DeviceState.HoltekOnly:
                            SetState(State.ReadyForDfu);
                            break;
                        default:
                            break;
                    }
                    break;
                case State.Error:
                case State.Success:
                case State.Error_Altered:
                    Close();
                    break;
            }
        }

        private void dfuContinueButton_Click(object sender, EventArgs e)
        {
            State state = _state;

            // Re-probes before deciding, and any exception from detection or the version check
            // leads to Error. HoltekOnly goes straight to UpToDate without reading a version.
            if(_state == State.ReadyForDfu)
            {
                try
                {
                    _deviceState = GetDeviceState();
                    string dfuVerString = Utils.ParseResourceString("%%DFU_PACKAGE_VERSION%%");

                    if (_deviceState == DeviceState.HoltekOnly || _flasher.isFWUpToDate(dfuVerString))
                        state = State.UpToDate;
                    else
                        state = State.PerformingDfu;

                }
                catch (Exception)
                {
                    state = State.Error;
                }
            }
            else
                Close();

            SetState(state);
        }

        private void descriptionLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // LinkData is handed to Process.Start, which opens it through the shell.
            Process.Start(e.Link.LinkData as string);
        }

        private void MainDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            UsbNotification.UnregisterUsbDeviceNotification();

            // term aborts a running flash thread and closes the HID connection.
            if (_flasher != null)
            {
                _flasher.term();
            }
        }

        #region Private-Vars

        /// <summary>
        /// Taken only by WndProc's background probe with a 500 ms timeout; if it is busy, that
        /// probe is dropped.
        /// </summary>
        private Mutex _mutex = new Mutex();

        private State _state;
        private Flasher _flasher;
        /// <summary>
        /// Last probed device state; WndProc probes only while this is NoDevicesFound.
        /// </summary>
        private DeviceState _deviceState;

        #endregion //!Vars

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions and texts come from the form's resources. Both panels are added here, and
        /// SetState controls which one is visible.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDlg));
            this.setupPanel = new System.Windows.Forms.Panel();
            this.continueButton = new System.Windows.Forms.Button();
            this.descriptionLabel = new System.Windows.Forms.LinkLabel();
            this.headsetImage = new System.Windows.Forms.PictureBox();
            this.dfuPanel = new System.Windows.Forms.Panel();
            this.dfuProgressBar = new System.Windows.Forms.ProgressBar();
            this.dfuContinueButton = new System.Windows.Forms.Button();
            this.dfuNotesTextBox = new System.Windows.Forms.TextBox();
            this.dfuInstructionLabel = new System.Windows.Forms.Label();
            this.dfuReleaseNotesLabel = new System.Windows.Forms.Label();
            this.dfuNoticeLabel = new System.Windows.Forms.Label();
            this.dfuDescriptionLabel = new System.Windows.Forms.Label();
            this.headsetImgSmall = new System.Windows.Forms.PictureBox();
            this.setupPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImage)).BeginInit();
            this.dfuPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImgSmall)).BeginInit();
            this.SuspendLayout();
            // 
            // setupPanel
            // 
            this.setupPanel.Controls.Add(this.continueButton);
            this.setupPanel.Controls.Add(this.descriptionLabel);
            this.setupPanel.Controls.Add(this.headsetImage);
            resources.ApplyResources(this.setupPanel, "setupPanel");
            this.setupPanel.Name = "setupPanel";
            // 
            // continueButton
            // 
            resources.ApplyResources(this.continueButton, "continueButton");
            this.continueButton.Name = "continueButton";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.TabStop = true;
            this.descriptionLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.descriptionLabel_LinkClicked);
            // 
            // headsetImage
            // 
            resources.ApplyResources(this.headsetImage, "headsetImage");
            this.headsetImage.Name = "headsetImage";
            this.headsetImage.TabStop = false;
            // 
            // dfuPanel
            // 
            this.dfuPanel.Controls.Add(this.dfuProgressBar);
            this.dfuPanel.Controls.Add(this.dfuContinueButton);
            this.dfuPanel.Controls.Add(this.dfuNotesTextBox);
            this.dfuPanel.Controls.Add(this.dfuInstructionLabel);
            this.dfuPanel.Controls.Add(this.dfuReleaseNotesLabel);
            this.dfuPanel.Controls.Add(this.dfuNoticeLabel);
            this.dfuPanel.Controls.Add(this.dfuDescriptionLabel);
            this.dfuPanel.Controls.Add(this.headsetImgSmall);
            resources.ApplyResources(this.dfuPanel, "dfuPanel");
            this.dfuPanel.Name = "dfuPanel";
            // 
            // dfuProgressBar
            // 
            resources.ApplyResources(this.dfuProgressBar, "dfuProgressBar");
            this.dfuProgressBar.Name = "dfuProgressBar";
            // 
            // dfuContinueButton
            // 
            resources.ApplyResources(this.dfuContinueButton, "dfuContinueButton");
            this.dfuContinueButton.Name = "dfuContinueButton";
            this.dfuContinueButton.UseVisualStyleBackColor = true;
            this.dfuContinueButton.Click += new System.EventHandler(this.dfuContinueButton_Click);
            // 
            // dfuNotesTextBox
            // 
            resources.ApplyResources(this.dfuNotesTextBox, "dfuNotesTextBox");
            this.dfuNotesTextBox.Name = "dfuNotesTextBox";
            // 
            // dfuInstructionLabel
            // 
            resources.ApplyResources(this.dfuInstructionLabel, "dfuInstructionLabel");
            this.dfuInstructionLabel.Name = "dfuInstructionLabel";
            // 
            // dfuReleaseNotesLabel
            // 
            resources.ApplyResources(this.dfuReleaseNotesLabel, "dfuReleaseNotesLabel");
            this.dfuReleaseNotesLabel.Name = "dfuReleaseNotesLabel";
            // 
            // dfuNoticeLabel
            // 
            resources.ApplyResources(this.dfuNoticeLabel, "dfuNoticeLabel");
            this.dfuNoticeLabel.Name = "dfuNoticeLabel";
            // 
            // dfuDescriptionLabel
            // 
            resources.ApplyResources(this.dfuDescriptionLabel, "dfuDescriptionLabel");
            this.dfuDescriptionLabel.Name = "dfuDescriptionLabel";
            // 
            // headsetImgSmall
            // 
            resources.ApplyResources(this.headsetImgSmall, "headsetImgSmall");
            this.headsetImgSmall.Name = "headsetImgSmall";
            this.headsetImgSmall.TabStop = false;
            // 
            // MainDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dfuPanel);
            this.Controls.Add(this.setupPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainDlg";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainDlg_FormClosing);
            this.setupPanel.ResumeLayout(false);
            this.setupPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImage)).EndInit();
            this.dfuPanel.ResumeLayout(false);
            this.dfuPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImgSmall)).EndInit();
            this.ResumeLayout(false);

        }

        private IContainer components;
        /// <summary>
        /// Created and wired to their handlers in InitializeComponent.
        /// </summary>
        private Panel setupPanel;
        private Button continueButton;
        private LinkLabel descriptionLabel;
        private PictureBox headsetImage;
        private Panel dfuPanel;
        private PictureBox headsetImgSmall;
        private Button dfuContinueButton;
        private TextBox dfuNotesTextBox;
        private Label dfuInstructionLabel;
        private Label dfuReleaseNotesLabel;
        private Label dfuNoticeLabel;
        private Label dfuDescriptionLabel;
        private ProgressBar dfuProgressBar;
    }
}
