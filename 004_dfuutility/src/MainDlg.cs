/*
 * Runs a two-panel WinForms wizard that finds one supported USB device through Flasher, checks the
 * embedded firmware payloads against stored SHA-256 digests, and flashes them while showing
 * progress. SetState is where each State is applied to the UI: Init and the closing states
 * (Success, Error, Error_Altered) use setupPanel, while ReadyForDfu, UpToDate and PerformingDfu
 * use dfuPanel. The two button handlers move the state forward on clicks, and WndProc re-enables
 * the first button when a USB device arrives after none was found. GetDeviceState turns Flasher's
 * device counts into a DeviceState and is called at Init, on clicks, on device arrival and again
 * just before flashing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using dfu_utility.Resources;

namespace dfu_utility
{
    public partial class MainDlg : Form
    {
        /// <summary>
        /// Result of GetDeviceState: no device, more than one device, or exactly one device of a
        /// family, split by whether Flasher reports the headset as connected.
        /// </summary>
        enum DeviceState {
            NoDevicesFound,
            MultipleDevices,
            Realtek,
            Realtek_HeadsetNotConnected,
            Holtek,
            Holtek_HeadsetNotConnected,
            Midgar,
            Midgar_HeadsetNotConnected
        };

        /// <summary>
        /// Wizard step; _state holds the current one and continueButton_Click and
        /// dfuContinueButton_Click branch on it.
        /// </summary>
        enum State
        {
            Init,
            ReadyForDfu,
            PerformingDfu,
            UpToDate,
            Success,
            Error,
            Error_Altered
        };

        // SHA256. Used to verify we are sending the right payload. 
        private static byte[] _payloadShaRealtekHs =  new byte[32] {
            0x46, 0x3D, 0x68, 0x01, 0x4B, 0x17, 0x63, 0xC3, 0xA8, 0xC6, 0xF8, 0x02, 0x5B, 0xBC, 0xD6, 0x29,
            0x09, 0x02, 0xC5, 0xF9, 0x97, 0x91, 0xBE, 0xB5, 0x6A, 0x4D, 0x74, 0xB8, 0x9E, 0x3A, 0x0C, 0x4A
        };
        /// <summary>
        /// The six digests are compared in PerformingDfu against SHA-256 hashes computed at run
        /// time from the matching Files payloads; each family has one Hs and one Dg digest.
        /// </summary>
        private static byte[] _payloadShaRealtekDg = new byte[32] {
            0x49, 0xA4, 0x64, 0x6F, 0x6C, 0x18, 0x30, 0x7A, 0x1B, 0xBE, 0x34, 0x19, 0x9F, 0x86, 0x0B, 0xFA,
            0xAD, 0x1C, 0xCA, 0x28, 0x96, 0x59, 0x77, 0x0D, 0x53, 0x4A, 0x56, 0x86, 0xF0, 0x18, 0x8E, 0x7E
        };

        private static byte[] _payloadShaHoltekHs = new byte[32] {
            0x2A, 0xF9, 0x23, 0xB2, 0x34, 0xDB, 0xC8, 0x68, 0xA9, 0xA4, 0x3B, 0xEF, 0xD0, 0x51, 0x18, 0xF4,
            0xB5, 0xC5, 0x0B, 0x36, 0xB0, 0x2C, 0xB1, 0xFB, 0xEA, 0x8D, 0x00, 0xB5, 0xD3, 0xE2, 0x93, 0xDE
        };
        private static byte[] _payloadShaHoltekDg = new byte[32] {
            0xAA, 0x9D, 0x90, 0x84, 0x7D, 0x27, 0xC6, 0x0B, 0xD9, 0xBC, 0x23, 0x3E, 0xFE, 0x2A, 0x7E, 0x71,
            0x3C, 0xC9, 0x99, 0xE4, 0x01, 0x53, 0x4C, 0xBF, 0xAA, 0x36, 0x1F, 0xF1, 0x16, 0x40, 0x66, 0x60
        };
        private static byte[] _payloadShaMidgarHs = new byte[32] {
            0xB8, 0xB5, 0x65, 0x78, 0x87, 0xD4, 0x19, 0x1F, 0xAB, 0x3C, 0x22, 0x34, 0x0A, 0xF1, 0x91, 0x01,
            0xFC, 0x4A, 0x1A, 0x12, 0x1E, 0x34, 0x45, 0x4F, 0xCA, 0x4D, 0x84, 0x7E, 0xEA, 0x1A, 0x7C, 0x76
        };
        private static byte[] _payloadShaMidgarDg = new byte[32] {
            0x12, 0x2D, 0xC4, 0x15, 0x8D, 0xF0, 0x0A, 0xD6, 0x66, 0x69, 0xF7, 0x23, 0xC1, 0x34, 0x95, 0x2B,
            0x01, 0x55, 0xA8, 0xFC, 0xB0, 0xF6, 0xDE, 0xE8, 0xDF, 0xB1, 0x44, 0x26, 0xC0, 0xB9, 0x92, 0x25
        };

        /// <summary>
        /// Set only by SetState, so it matches the panel most recently shown.
        /// </summary>
        private State _state = State.Init;
        /// <summary>
        /// Stays null when the assembly check in the constructor fails; WndProc and
        /// MainDlg_FormClosing check for that.
        /// </summary>
        private Flasher _flasher;
        /// <summary>
        /// Taken only by the device-arrival threads in WndProc.
        /// </summary>
        Mutex _mutex = new Mutex();
        DeviceState _deviceState;
        int _devicesToUpdateCount;
        /// <summary>
        /// Raw progress value from the previous callback, used to spot a drop back to 0 that marks
        /// the second device's update.
        /// </summary>
        private int _lastProgress = 0;
        /// <summary>
        /// 1 or 2; selects which half of the progress bar the current raw progress fills when two
        /// devices are updated.
        /// </summary>
        private int _updateStage = 1;

        public MainDlg()
        {
            InitializeComponent();
            // Reading Handle forces the window handle to exist so it can be registered for
            // device-change messages that arrive in WndProc.
            UsbNotification.RegisterUsbDeviceNotification(this.Handle);
            Text = Utils.ParseResourceString(Strings.IDS_APP_TITLE);

            var tempState = State.Init;

            // Detect if the AW tool's DLL got replaced
            Assembly melroVex = Program.MelroVex;
            // A null assembly sends the dialog directly to Error_Altered and no Flasher is
            // created, so no device detection runs.
            if (melroVex == null)
            {
                tempState = State.Error_Altered;
            }

            if (tempState != State.Error_Altered)
            {
                _flasher = new Flasher();

            }

            // For Init this also runs the first device detection and may disable continueButton.
            SetState(tempState);
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so default message handling is unchanged.
            base.WndProc(ref m);

            if (m.Msg == 0x0219) // WM_DEVICECHANGE
            {
                // Reacts only while _deviceState, which is set in Init and when a click finds no
                // device, still reads NoDevicesFound.
                if ((int)m.WParam == 0x8000 // DBT_DEVICEARRIVAL
                    && _deviceState == DeviceState.NoDevicesFound && _flasher != null)
                {
                    // Each arrival message starts a new thread; the 500 ms sleep gives the device
                    // time to enumerate before it is queried.
                    new Thread(() =>
                    {
                        Thread.Sleep(500);

                        // The mutex lets only one of these threads run detection at a time; a
                        // thread that cannot get it within 500 ms gives up and does nothing.
                        if (_mutex.WaitOne(500))
                        {
                            DeviceState tempState = GetDeviceState();
                            _mutex.ReleaseMutex();

                            if (tempState != DeviceState.NoDevicesFound)
                            {
                                // The button is changed through Invoke because this code runs on a
                                // worker thread, not the UI thread.
                                Invoke(new Action(delegate ()
                                {
                                    continueButton.Enabled = true;
                                }));
                            }
                        }
                    }).Start();

                }
            }
        }

        /// <summary>
        /// Sums the three counts from Flasher to choose a case, then checks the families in the
        /// order Realtek, Midgar, Holtek. Example: realtek 1, holtek 1, midgar 0 gives a sum of 2
        /// and returns MultipleDevices before any family check.
        /// </summary>
        private DeviceState GetDeviceState()
        {
            Devices devicesFound = _flasher.detectDevices();

            if (devicesFound.realtek == 0
                && devicesFound.holtek == 0 && devicesFound.midgar == 0)
            {
                return DeviceState.NoDevicesFound;
            }

            if ((devicesFound.realtek + devicesFound.holtek
                + devicesFound.midgar) > 1)
            {
                return DeviceState.MultipleDevices;
            }

            if (devicesFound.realtek == 1)
            {
                // The same isHeadsetConnected call decides the headset variant for every family.
                if (_flasher.isHeadsetConnected())
                {
                    return DeviceState.Realtek;
                }
                else
                {
                    return DeviceState.Realtek_HeadsetNotConnected;
                }
            }

            if (devicesFound.midgar == 1)
            {
                if (_flasher.isHeadsetConnected())
                {
                    return DeviceState.Midgar;
                }
                else
                {
                    return DeviceState.Midgar_HeadsetNotConnected;
                }
            }

            if (devicesFound.holtek == 1)
            {
                if (_flasher.isHeadsetConnected())
                {
                    return DeviceState.Holtek;
                }
                else
                {
                    return DeviceState.Holtek_HeadsetNotConnected;
                }
            }

            return DeviceState.NoDevicesFound;
        }

        /// <summary>
        /// Stores the new state first, then updates the controls for it. Some cases call SetState
        /// again (PerformingDfu on failure, and the flashing callbacks), so _state ends up holding
        /// the last state applied.
        /// </summary>
        private void SetState(State state)
        {
            _state = state;

            switch (state)
            {
                case State.Init:
                    {
                        Utils.UpdateLabel(descriptionLabel, Strings.IDS_NO_DEVICE_FOUND);
                        headsetImage.Image = Files.IMG_HEADSET;
                        continueButton.Text = Strings.IDS_CONTINUE;

                        // _deviceState is set here and when a click finds no device; WndProc reads it.
                        _deviceState = GetDeviceState();

                        if (_deviceState == DeviceState.NoDevicesFound)
                        {
                            // With a device present the button keeps its enabled state from the
                            // designer; with none it stays disabled until WndProc sees an arrival.
                            continueButton.Enabled = false;
                        }

                            setupPanel.Visible = true;
                    }
                    break;
                case State.ReadyForDfu:
                    {
                        setupPanel.Visible = false;
                        headsetImgSmall.Image = Files.IMG_HEADSET;
                        dfuDescriptionLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_MESSAGE);
                        dfuNoticeLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_WAIT);
                        dfuReleaseNotesLabel.Text = Utils.ParseResourceString(Strings.IDS_RELEASE_NOTES_TITLE);
                        dfuNotesTextBox.Text = Utils.ParseResourceString("*" + Strings.IDS_RELEASE_NOTES_1);
                        // In WinForms, setting ReadOnly on a TextBox changes its default
                        // background, so the colour is saved before and set again afterwards to
                        // keep the notes box looking the same.
                        Color bc = dfuNotesTextBox.BackColor;
                        dfuNotesTextBox.ReadOnly = true;
                        dfuNotesTextBox.BackColor = bc;
                        dfuInstructionLabel.Text = Strings.IDS_PRESS_START;
                        dfuContinueButton.Text = Utils.ParseResourceString(Strings.IDS_START);
                        dfuPanel.Visible = true;
                    }
                    break;
                case State.UpToDate:
                    {
                        dfuInstructionLabel.Text = Utils.ParseResourceString(Strings.IDS_UP_TO_DATE);
                        dfuContinueButton.Text = Utils.ParseResourceString(Strings.IDS_CLOSE);
                    }
                    break;
                case State.PerformingDfu:
                    {
                        dfuInstructionLabel.Text = Utils.ParseResourceString(Strings.IDS_DFU_UPDATING);
                        dfuContinueButton.Visible = false;
                        dfuProgressBar.Visible = true;
                        // Clears any selection in the notes box.
                        dfuNotesTextBox.Select(0, 0);

                        // We need to recheck the state of the devices. Theoretically, device count can change between calls. 
                        DeviceState devState = GetDeviceState();

                        byte[] payloadMouse = null;
                        byte[] payloadKeyboard = null;
                        byte[] payloadMouseSha = null;
                        byte[] payloadKeyboardSha = null;

                        // Only the three headset-connected states lead to flashing; any other
                        // result, such as a device unplugged since the click, ends in Error
                        // without touching the flasher.
                        switch (devState)
                        {
                            case DeviceState.Realtek:
                                payloadMouse = Files.FwRealtekHsPayload;
                                payloadKeyboard = Files.FwRealtekDgPayload;
                                payloadMouseSha = _payloadShaRealtekHs;
                                payloadKeyboardSha = _payloadShaRealtekDg;
                                break;
                            case DeviceState.Holtek:
                                payloadMouse = Files.FwHoltekHsPayload;
                                payloadKeyboard = Files.FwHoltekDgPayload;
                                payloadMouseSha = _payloadShaHoltekHs;
                                payloadKeyboardSha = _payloadShaHoltekDg;
                                break;
                            case DeviceState.Midgar:
                                payloadMouse = Files.FwMidgarHsPayload;
                                payloadKeyboard = Files.FwMidgarDgPayload;
                                payloadMouseSha = _payloadShaMidgarHs;
                                payloadKeyboardSha = _payloadShaMidgarDg;
                                break;
                            default:
                                SetState(State.Error);
                                return;
                        }

                        // Hashes are computed from the payload bytes that will actually be sent,
                        // so any change to the embedded data fails the comparison below.
                        byte[] payloadMouseLocalSha = Utils.ComputeSha256Hash(payloadMouse);
                        byte[] payloadKeyboardLocalSha = Utils.ComputeSha256Hash(payloadKeyboard);

                        // Progress tracking is reset for every flashing run.
                        _updateStage = 1;
                        _lastProgress = 0;
                        // Read once into a local, which the progress callback captures for the
                        // whole run.
                        int devicesToUpdateCount = _flasher.getUpdateCount();

                        // Both payloads must match their stored digests; if either does not,
                        // nothing is flashed and the dialog goes to Error_Altered.
                        if (payloadMouseSha.SequenceEqual(payloadMouseLocalSha)
                            && payloadKeyboardSha.SequenceEqual(payloadKeyboardLocalSha))
                        {
                            _flasher.asyncFlashDevice(payloadMouse, payloadKeyboard, (progress) =>
                            {
                                int finalProgress = 0;

                                // Progress is capped at 100. If the update count is neither 1 nor
                                // 2, finalProgress stays 0 and the bar does not move.
                                if (devicesToUpdateCount == 1)
                                {
                                    finalProgress = progress > 100 ? 100 : progress;
                                }
                                else if (devicesToUpdateCount == 2)
                                {
                                    // Start the 2nd stage of devices if we detect the progress was reset.
                                    // This means the device changed and it was another device being updated. 
                                    // This during the process, devices can reset the progress. 
                                    if (_lastProgress > 0 && progress == 0 && _updateStage == 1)
                                    {
                                        _updateStage = 2;
                                    }

                                    int localProgress = progress > 100 ? 100 : progress;
                                    if (_updateStage == 1)
                                    {
                                        // Stage 1 fills 0 to 50 and stage 2 fills 50 to 100.
                                        // Example: raw 60 in stage 1 gives 30; after a drop to 0
                                        // switches to stage 2, raw 40 gives 50 + 20 = 70.
                                        // Math.Round rounds halves to even, so raw 45 gives 22.
                                        finalProgress = (int)Math.Round((double)localProgress / 2);
                                    }
                                    else
                                    {
                                        finalProgress = 50 + (int)Math.Round((double)localProgress / 2);
                                    }
                                    
                                }

                                // Invoke runs the bar update on the form's UI thread.
                                Invoke(new Action(delegate ()
                                {
                                    dfuProgressBar.Value = finalProgress;
                                }));

                                // Stored after the bar update so the next callback can compare
                                // against it.
                                _lastProgress = progress;
                            }, (status) =>
                            {
                                // The final result is applied on the UI thread; true leads to
                                // Success and false to Error.
                                Invoke(new Action(delegate ()
                                {
                                    if (status)
                                    {
                                        SetState(State.Success);
                                    }
                                    else
                                    {
                                        SetState(State.Error);
                                    }
                                }));
                            });
                        }
                        else
                        {
                            SetState(State.Error_Altered);
                        }
                        break;
                    }
             
                // Error, Success and Error_Altered differ only in message and image; each hides
                // dfuPanel, shows setupPanel and turns continueButton into a Close button that
                // continueButton_Click handles.
                case State.Error:
                    {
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
                default:
                    break;
            }
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // Disabled at once; only the retry cases below enable it again.
            continueButton.Enabled = false;

            switch (_state)
            {
                case State.Init:
                    {
                        DeviceState tempState = GetDeviceState();

                        switch (tempState)
                        {
                            case DeviceState.NoDevicesFound:
                                // Recording NoDevicesFound lets WndProc enable the button again
                                // once a device is plugged in; the button stays disabled until
                                // then.
                                _deviceState = tempState;
                                Utils.UpdateLabel(descriptionLabel, Strings.IDS_NO_DEVICE_FOUND);
                                break;
                            case DeviceState.Realtek_HeadsetNotConnected:
                            case DeviceState.Holtek_HeadsetNotConnected:
                            case DeviceState.Midgar_HeadsetNotConnected:
                                Utils.UpdateLabel(descriptionLabel, Strings.IDS_HEADSET_NOT_CONNECTED);
                                continueButton.Enabled = true;
                                break;
                            case DeviceState.MultipleDevices:
                                Utils.UpdateLabel(descriptionLabel, Strings.IDS_MULTI_DEVICES_FOUND);
                                continueButton.Enabled = true;
                                break;
                            case DeviceState.Realtek:
                            case DeviceState.Holtek:
                            case DeviceState.Midgar:
                                // Exactly one device with its headset connected is the only way
                                // forward to ReadyForDfu.
                                SetState(State.ReadyForDfu);
                                break;
                        }
                    }
                    break;
                // In these states setupPanel is hidden, so nothing is done.
                case State.ReadyForDfu:
                    break;
                case State.PerformingDfu:
                    break;
                case State.UpToDate:
                    break;
                case State.Success:
                case State.Error:
                case State.Error_Altered:
                    Close();
                    break;
            }
        }

        private void dfuContinueButton_Click(object sender, EventArgs e)
        {
            // Starts as the current state so that the SetState call below applies the same state
            // again when nothing changes.
            State tempState = _state;

            if (_state == State.ReadyForDfu)
            {
                try
                {
                    // Any exception from the version check is turned into the Error state rather
                    // than escaping the handler.
                    if (_flasher.isFWUpToDate())
                    {
                        tempState = State.UpToDate;
                    }
                    else
                    {
                        tempState = State.PerformingDfu;
                    }
                }
                catch (Exception)
                {
                    tempState = State.Error;
                }

            }
            else
            {
                // In UpToDate this button reads Close, so here the form is closed.
                Close();
            }

            SetState(tempState);
        }

        private void descriptionLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The clicked link's LinkData is passed as a string to Process.Start, which opens it
            // with its default handler.
            Process.Start(e.Link.LinkData as string);
        }

        private void MainDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Undoes the registration made in the constructor.
            UsbNotification.UnregisterUsbDeviceNotification();

            if (_flasher != null) // run the fwUpdateLib Dispose function
            {
                // Skipped when the constructor created no Flasher.
                _flasher.term();
            }
        }
    }
}
