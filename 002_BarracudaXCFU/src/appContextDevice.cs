/*
 * Runs the updater as a series of wizard forms shown one at a time. The constructor detects which
 * dongle family is attached, checking the Avnera IDs before the AudioWise IDs, and records the
 * solution and edition ID in Common. It then builds one form per page and shows FormGuider.
 * Whenever the current form closes, OnFormClosed reads Common.NextPage to choose the next form,
 * builds a new instance if the stored one is disposed, and opens it where the old one was. Once no
 * page remains, it deletes the AudioWise firmware images and ends the message loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing;
using CustomProgressBar;
using Microsoft.Win32;

namespace BarracudaXCFU
{
    class appContextDevice : ApplicationContext
    {
        /// <summary>
        /// One DeviceInterface instance is handed to every form that takes one, so they all share
        /// it.
        /// </summary>
        protected DeviceInterface device;

        /// <summary>
        /// List order must match the PageIndex values, because NextPage is cast to int and used as
        /// the list index.
        /// </summary>
        protected List<System.Windows.Forms.Form> deviceForms;
        protected System.Windows.Forms.Form currForm;

        public appContextDevice() : base()
        {
            InitializeDevice();
        }

        /// <summary>
        /// Common.updateInfo must already be set and hold hex ID strings; Convert.ToUInt32(s, 16)
        /// turns "1234" into 0x1234 and throws FormatException on a non-hex string.
        /// </summary>
        public virtual void InitializeDevice()
        {
            CLocalize cl = CLocalize.getInstance();
            // Set before any form is built so that their resources load in the chosen UI culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();

            device = new DeviceInterface();

            deviceForms = new List<System.Windows.Forms.Form>();
            deviceForms.Add(new FormGuider(device));  //PageIndex.FormGuider = 0
            Common.NextPage = PageIndex.FormGuider;

            // The Avnera IDs are checked first, so if both dongles are present the AudioWise
            // branch never runs.
            if (device.IsExist(Convert.ToUInt32(Common.updateInfo.DongleVID, 16), Convert.ToUInt32(Common.updateInfo.DonglePID, 16)))
            {
                Common.dongleconnected = true;
                Common.DevSolution = DeviceSolution.Avnera;

                // GetEID opens the device with the Common.donglevid/headsetvid fields, not with
                // the updateInfo strings checked here.
                Common.DevEID = Common.GetEID(device);
            }
            else if(device.IsExist(Convert.ToUInt32(Common.updateInfo.AWDongleVID, 16), Convert.ToUInt32(Common.updateInfo.AWDonglePID, 16)))
            {
                Common.dongleconnected = true;
                Common.DevSolution = DeviceSolution.AudioWise;

                var awwh = new ZENLEVIO.AW_HID_OTA();
                ushort VID4AW = Convert.ToUInt16(Common.updateInfo.AWDongleVID, 16), PID4AW = Convert.ToUInt16(Common.updateInfo.AWDonglePID, 16);

                // Any exception from open, read or parse lands in the empty catch; DevEID then
                // keeps its earlier value (0xFF unless already set) and close is not reached.
                try
                {
                    if (!awwh.IS_HID_Connected)
                    {
                        awwh.open(VID4AW, PID4AW);
                    }

                    string strReadEID = awwh.AW_READ_EDITION_ID(false);
                    // Parsed as hex, so "1A" becomes 26; a string above FF throws
                    // OverflowException, which the catch swallows.
                    Common.DevEID = Convert.ToByte(strReadEID, 16);

                    awwh.close();
                }
                catch(Exception)
                {
                }
            }

            deviceForms.Add(new ConnDongle()); //PageIndex.ConnDongle = 1
            deviceForms.Add(new ConnHeadsetandUpdater(device)); //PageIndex.ConnHeadsetandUpdater = 2
            deviceForms.Add(new FormAWUpdate(device)); //PageIndex.FormAWUpdate = 3
            deviceForms.Add(new FormResetDH());  //PageIndex.FormResetDH = 4
            deviceForms.Add(new FormCongratulation(device)); //PageIndex.FormCongratulation = 5

            // NextPage was set to FormGuider above, so the first page shown is index 0.
            currForm = deviceForms.ElementAt<System.Windows.Forms.Form>((int)Common.NextPage);
            currForm.Closed += OnFormClosed;
            currForm.Show();
        }

        /// <summary>
        /// Runs on every close of the current form and chains the next page, because each new form
        /// is subscribed to this handler again.
        /// </summary>
        protected void OnFormClosed(object sender, EventArgs e)
        {
            // The location is captured before Dispose so the next page can open at the same screen
            // position.
            Point pt = currForm.Location;
        
            currForm.Dispose();

            bool fExiting = false;
            // This relies on PageIndex.Close being larger than every page value.
            if ((int)Common.NextPage < (int)PageIndex.Close)
            {
                currForm = deviceForms.ElementAt<System.Windows.Forms.Form>((int)Common.NextPage);

                // A revisited page has already been disposed. The new instance replaces currForm
                // but is not stored back into deviceForms, so each later visit builds another one.
                if (currForm.IsDisposed)
                {
                    switch (Common.NextPage)
                    {
                        case PageIndex.FormGuider:
                            currForm = new FormGuider(device);
                            break;
                        case PageIndex.ConnDongle:
                            currForm = new ConnDongle();
                            break;
                        case PageIndex.ConnHeadsetandUpdater:
                            currForm = new ConnHeadsetandUpdater(device);
                            break;
                        case PageIndex.FormCongratulation:
                            currForm = new FormCongratulation(device);
                            break;
                        case PageIndex.FormAWUpdate:
                            currForm = new FormAWUpdate(device);
                            break;
                        case PageIndex.FormResetDH:
                            currForm = new FormResetDH();  
                            break;
                            
                    }
                }
                if (currForm != null)
                {
                    currForm.Closed += OnFormClosed;
                    // Manual start position is needed for the Location set next to take effect.
                    currForm.StartPosition = FormStartPosition.Manual;
                    currForm.Location = pt;
                    currForm.Show();
                    currForm.BringToFront();
                }
                else 
                {
                    fExiting = true;
                }
            }
            else
            {
                fExiting = true;
            }

            // Each image is deleted only if present, and ExitThread then ends this context's
            // message loop.
            if (fExiting == true)
            {
                if (File.Exists(Common.AWDongleFWFile)) { File.Delete(Common.AWDongleFWFile); }
                if (File.Exists(Common.AWHeadsetFWFile)) { File.Delete(Common.AWHeadsetFWFile); }
                if (File.Exists(Common.AWUSBFWFile)) { File.Delete(Common.AWUSBFWFile); }

                ExitThread();
            }
        }
    }
}
