/*
 * Finds a supported HID device, checks the headset and dongle firmware, and flashes whichever
 * images are out of date on a background thread. init opens the first listed device whose vendor
 * ID and product ID match the static values. Only isFWUpToDate sets the two update-needed flags
 * and the update count, so without calling it first flashDevice loads neither image.
 * asyncFlashDevice sets _updateRunning and starts a worker. The worker runs the update while a
 * second thread polls progress until the worker clears the flag, then reports the result through
 * fDone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZENLEVIO;

namespace dfu_utility
{
    class Flasher
    {
        /// <summary>
        /// Static, so every instance matches devices against the same IDs in init and
        /// detectDevices.
        /// </summary>
        public static ushort vid = 0x046D;
        public static ushort rtPid = 0x0ACB;
        public static ushort mgrPid = 0x0ACB;
        public static ushort htPid = 0x0ADF;
        /// <summary>
        /// Set only by isFWUpToDate; flashDevice hands the headset image to the OTA object only
        /// when this is true.
        /// </summary>
        public bool IsHeadsetUpdateNeeded { get; private set; }
        public bool IsDongleUpdateNeeded { get; private set; }

        private AW_HID_OTA m_hidOta;
        private bool _updateRunning;
        private Thread _updateThread;
        /// <summary>
        /// Holds 0, 1 or 2, one for each component whose version is not in the accepted set; it
        /// keeps its previous value if the version read throws.
        /// </summary>
        private int updateCount;

        public Flasher()
        {
            _updateRunning = false;
            m_hidOta = new AW_HID_OTA();
        }

        /// <summary>
        /// Lets a collected instance stop a running worker and close the connection even if term
        /// was never called.
        /// </summary>
        ~Flasher()
        {
            term();
        }

        public void term()
        {
            if (_updateThread != null && _updateThread.IsAlive)
            {
                _updateThread.Abort();
            }
            m_hidOta.close();
        }

        private bool init()
        {
            // An open connection is reused, so a device opened earlier stays the target even if
            // other matching devices are attached.
            if (m_hidOta.IS_HID_Connected)
            {
                return true;
            }

            try
            {
                List<AW_HID_Info> infos = AW_HID_OTA.getHIDInfos();
                foreach (AW_HID_Info i in infos)
                {
                    if (i.VID == vid)
                    {
                        // The first match in enumeration order wins; any exception during
                        // enumeration or open makes init return false.
                        if (i.PID == rtPid || i.PID == mgrPid || i.PID == htPid)
                        {
                            m_hidOta.open(i.VID, i.PID);
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public void OnMessage(string msg)
        {
        }

        private int GetMajorFirmwareVersion()
        {
            // Always opens by vid and rtPid and reads the dongle version (false); the top byte is
            // the major, so 0x0A010203 gives 10.
            m_hidOta.open(vid, rtPid);
            uint fwVersion = m_hidOta.AW_GET_CUST_VERSION_SMALLEST_UINT(false);
            int muVersion = (int)((fwVersion >> 24) & 0xFF);

            return muVersion;
        }

        public Devices detectDevices()
        {
            if (m_hidOta.IS_HID_Connected)
            {
                // One close, then up to five more 500 ms apart while still connected, so about 2.5
                // s at most before it gives up and throws.
                m_hidOta.close();
                for (int count = 0; m_hidOta.IS_HID_Connected && count < 5; count++)
                {
                    m_hidOta.close();
                    Thread.Sleep(500);
                }
            }
            if (m_hidOta.IS_HID_Connected)
            {
                throw new Exception("ERROR: Unable to close device!");
            }

            Devices devices = new Devices();
            List<AW_HID_Info> infos = AW_HID_OTA.getHIDInfos();
            foreach (AW_HID_Info i in infos)
            {
                ushort detectedPid;
                ushort detectedVid = i.VID;

                if (detectedVid == vid)
                {
                    detectedPid = i.PID;
                    if (detectedPid == rtPid)
                    {
                        // rtPid and mgrPid share one product ID, so the major version of the
                        // receiver, opened by that ID, is what separates the two chip families.
                        // Majors other than 3 and 10 are not counted.
                        int fwVersionNum = GetMajorFirmwareVersion();
                        if (fwVersionNum == 3)
                        { 
                            devices.realtek++;
                        }
                        else if (fwVersionNum == 10)
                        {
                            devices.midgar++;
                        }
                    }
                    else if(detectedPid == htPid)
                    {
                        devices.holtek++;
                    }
                }
            }
            return devices;
        }

        public bool isHeadsetConnected()
        {
            if (!init())
            {
                return false;
            }

            try
            {
                // A non-zero remote mode is switched with true before the status is read; a
                // non-zero status, or any exception, counts as no headset.
                if (m_hidOta.AW_GET_REMOTE_MODE() != 0)
                {
                    m_hidOta.AW_SET_REMOTE_MODE(true);
                }
                if (m_hidOta.AW_GET_REMOTE_CONNECT_STATUS() != 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool isFWUpToDate()
        {
            if (!init())
            {
                // Throwing here, rather than returning false, separates an unreachable device from
                // outdated firmware.
                throw new Exception("ERROR: Unable to connect to device!");
            }

            HashSet<uint> fwVersions = new HashSet<uint>() { 0x0301010E, 0x64010112, 0x0A01010C }; // Known good FW versions

            try
            {
                // A version must equal one of the three listed values exactly; if either read
                // throws, the flags and count keep their earlier values and the method returns
                // false.
                uint headsetFW = m_hidOta.AW_GET_CUST_VERSION_SMALLEST_UINT(true);
                uint dongleFW = m_hidOta.AW_GET_CUST_VERSION_SMALLEST_UINT(false);
                IsHeadsetUpdateNeeded = !fwVersions.Contains(headsetFW);
                IsDongleUpdateNeeded = !fwVersions.Contains(dongleFW);
                updateCount = (IsHeadsetUpdateNeeded ? 1 : 0) + (IsDongleUpdateNeeded ? 1 : 0);
                return !IsHeadsetUpdateNeeded && !IsDongleUpdateNeeded;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public int getUpdateCount()
        {
            return updateCount;
        }

        private void ProgBarHandler(Action<int> fProgHandler)
        {
            int progress = 0;
            // The do-while reports progress at least once and notices a cleared flag within about
            // one 500 ms sleep.
            do
            {
                progress = m_hidOta.getProgress();
                fProgHandler(progress);
                Thread.Sleep(500);
            } while (_updateRunning);
        }

        private void flashDevice(byte[] hsData, byte[] dgData, Action<int> fProgHandler, Action<bool> fDone)
        {
            // The thread is created before the try so finally can test it; a thread that was never
            // started is not alive and is not aborted.
            Thread progBarThread = new Thread(() => ProgBarHandler(fProgHandler));
            bool updateThrew = false;
            try
            {
                if(IsHeadsetUpdateNeeded)
                {
                    m_hidOta.setAWHeadsetImage1(hsData);
                }
                if(IsDongleUpdateNeeded)
                {
                    m_hidOta.setAWDongleImage(dgData);
                }

                m_hidOta.onHIDUpdateMessageEvent += new AW_HID_OTA.HIDUpdateMessageEventHandler(OnMessage);
                progBarThread.Start();
                // Blocks this worker until the update returns while the progress thread polls
                // alongside it.
                m_hidOta.update_diff_only();
            }
            catch (Exception)
            {
                updateThrew = true;
            }
            finally
            {
                // Clearing the flag first lets the polling loop end on its own; the 500 ms sleep
                // gives it one cycle before Abort is tried.
                _updateRunning = false;
                Thread.Sleep(500);
                if (progBarThread.IsAlive)
                {
                    progBarThread.Abort();
                }
                // Success needs no exception during the update and clear OTA failure flags.
                bool success = !updateThrew && !m_hidOta.IsUpdateFailHeadset && !m_hidOta.IsUpdateFailDongle;
                fDone(success);
            }
        }

        public void asyncFlashDevice(byte[] hsData, byte[] dgData, Action<int> fProgHandler, Action<bool> fDone)
        {
            // init runs on the caller's thread, so a missing device throws to the caller rather
            // than inside the worker.
            if (!init())
            {
                throw new Exception("ERROR! Can not reach device!");
            }

            // Set before the worker starts so the progress loop sees true once flashDevice starts
            // it.
            _updateRunning = true;
            _updateThread = new Thread(() => flashDevice(hsData, dgData, fProgHandler, fDone));
            _updateThread.Start();
        }
    }
}
