/*
 * Runs a firmware update of a USB HID device through one AW_HID_OTA instance that every method
 * shares. detectDevices first closes any open connection and then counts the attached devices by
 * product ID. init, isHeadsetConnected and isFWUpToDate reopen the connection when they need it.
 * asyncFlashDevice starts a worker thread that pushes the image, and that worker starts a second
 * thread to poll progress; the shared _updateRunning flag stops the poller. term aborts the worker
 * and closes the connection, and it runs from the finalizer as well as from callers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZENLEVIO;
using VELROVIO;

namespace dfu_utility
{
    class Flasher
    {
        /// <summary>
        /// The connection is not opened here; init opens it on first use.
        /// </summary>
        public Flasher()
        {
            _updateRunning = false;
            m_hidOta = new AW_HID_OTA();
        }

        ~Flasher()
        {
            term();
        }

        /// <summary>
        /// Called from the finalizer and by callers, so _updateThread may still be null if no flash
        /// was ever started.
        /// </summary>
        public void term()
        {
            if (_updateThread != null && _updateThread.IsAlive)
            {
                _updateThread.Abort();
            }

            m_hidOta.close();
        }

        /// <summary>
        /// Reuses a connection that is already open. Otherwise it opens only the device with vid
        /// and rtPid, so an htPid device is never opened here. Any exception from open becomes
        /// false.
        /// </summary>
        private bool init()
        {
            if (m_hidOta.IS_HID_Connected)
                return true;

            try
            {
                m_hidOta.open(vid, rtPid);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscribed to update messages in flashDevice; the empty body ignores them.
        /// </summary>
        public void OnMessage(string msg)
        {
        }

        public Devices detectDevices()
        {
            // The first close is followed by up to five more attempts 500 ms apart, so this can
            // block for about 2.5 seconds before throwing. On return the connection is closed, and
            // later init calls reopen it.
            if (m_hidOta.IS_HID_Connected)
            {
                m_hidOta.close();
                for (var i = 0; m_hidOta.IS_HID_Connected && i < 5; ++i)
                {
                    m_hidOta.close();
                    System.Threading.Thread.Sleep(500);
                }
            }
            if (m_hidOta.IS_HID_Connected)
                throw new Exception("ERROR: Unable to close device!");

            Devices devices = new Devices();
            List<AW_HID_Info> hidInfoList = AW_HID_OTA.getHIDInfos();

            // Only entries with the matching VID are counted. For example, one rtPid entry and two
            // htPid entries give realtek 1 and holtek 2; any other PID adds nothing.
            for (var i = 0; i < hidInfoList.Count; ++i)
            {
                AW_HID_Info hidInfo = hidInfoList[i];
                if (hidInfo.VID == vid)
                {
                    ushort pid = hidInfo.PID;
                    devices.holtek += pid == htPid ? 1 : 0;
                    devices.realtek += pid == rtPid ? 1 : 0;
                }
            }

            return devices;
        }

        /// <summary>
        /// Returns true only when init succeeds and the remote connect status reads 0. A non-zero
        /// status or any exception gives false.
        /// </summary>
        public bool isHeadsetConnected()
        {
            if (!init())
                return false;

            try
            {
                //if we are in DTM/UART mode, then GREP will cause detection to fail
                if (m_hidOta.AW_GET_REMOTE_MODE() != 0)
                    m_hidOta.AW_SET_REMOTE_MODE(true);

                if (m_hidOta.AW_GET_REMOTE_CONNECT_STATUS() != 0)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the device reports exactly 0x03000108u. Any other value, and any
        /// exception while reading, yields true. A failed init throws instead.
        /// </summary>
        public bool isFWUpToDate(string dfuVer)
        {
            if (!init())
                throw new Exception("ERROR: Unable to connect to device!");

            try
            {
                uint tmp = m_hidOta.AW_GET_CUST_VERSION_SMALLEST_UINT(true);

                return (tmp != 0x03000108u);
            }
            catch (Exception)
            { /*ignore*/ }

            return true;
        }

        /// <summary>
        /// Runs on its own thread. The do-while reports at least once, then polls every 500 ms
        /// until progress reaches 100 or _updateRunning turns false.
        /// </summary>
        private void ProgBarHandler(Action<int> fProgHandler)
        {
            int progress = 0;
            do
            {
                progress = m_hidOta.getProgress();
                fProgHandler(progress);
                Thread.Sleep(500);
            }
            while (_updateRunning && progress < 100);
        }

        /// <summary>
        /// Runs on the worker thread started by asyncFlashDevice. Exceptions from update are
        /// swallowed, and the outcome is read afterwards from IsUpdateFailHeadset.
        /// </summary>
        private void flashDevice(byte[] data, Action<int> fProgHandler, Action<bool> fDone)
        {
            Thread progressUpateThread = new Thread(() => { ProgBarHandler(fProgHandler); });

            try
            {
                m_hidOta.setAWHeadsetImage1(data);
                m_hidOta.onHIDUpdateMessageEvent += new AW_HID_OTA.HIDUpdateMessageEventHandler(OnMessage);

                progressUpateThread.Start();
                m_hidOta.update(new AW_ImageName[0]);
            }
            catch (Exception)
            {/*nothing to do*/}
            finally
            {
                // Clearing the flag and then waiting one poll interval lets ProgBarHandler leave
                // its loop on its own; Abort is only the fallback. fDone is invoked on this worker
                // thread, so a caller that touches UI must marshal it.
                _updateRunning = false;
                Thread.Sleep(500);

                if (progressUpateThread.IsAlive)
                    progressUpateThread.Abort();

                fDone(!m_hidOta.IsUpdateFailHeadset);
            }
        }

        /// <summary>
        /// Throws before any thread starts if the device cannot be reached. The flag is set before
        /// Start so the poller's loop condition already holds on its first check.
        /// </summary>
        public void asyncFlashDevice(byte[] data, Action<int> fProgHandler, Action<bool> fDone)
        {
            if (!init())
                throw new Exception("ERROR! Can not reach device!");

            _updateRunning = true;
            _updateThread = new Thread(() => { flashDevice(data, fProgHandler, fDone); });
            _updateThread.Start();
        }

        public static ushort vid = 0x046D; //VID = 1133
        public static ushort rtPid = 0x0ACB; //PID = 2763
        public static ushort htPid = 0x0ADF; //PID = 2783

        private AW_HID_OTA m_hidOta;
        /// <summary>
        /// Set true by asyncFlashDevice and false in flashDevice's finally block; read by the
        /// polling thread.
        /// </summary>
        private bool _updateRunning;
        private Thread _updateThread;
    }
}
