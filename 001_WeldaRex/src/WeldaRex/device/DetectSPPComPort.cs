/*
 * Probes every given serial port in parallel, one thread per port, by opening it with
 * DeviceObj.openSPP and asking for the MCU image version; a port that answers without an exception
 * is recorded. The constructor starts the threads and then blocks on the _listComPortFound
 * monitor. It wakes when the first port answers, when every probe has ended, or after 61 seconds.
 * The two lists are shared between the constructor and the probe threads.
 */
using System;
using System.Collections.Generic;

namespace WeldaRex.device
{
    public class DetectSPPComPort
    {
        LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Ports that answered, in the order their probes finished; SPPComPort exposes only the
        /// first one.
        /// </summary>
        List<String> _listComPortFound = new List<string>();
        /// <summary>
        /// Ports whose probe has not finished yet; the probe that empties this list pulses the
        /// waiting constructor.
        /// </summary>
        List<String> _listComEnd = new List<string>();

        public String SPPComPort
        {
            get
            {
                // Null when no probe succeeded, including after a timeout or an empty port list.
                if (_listComPortFound.Count == 0)
                    return null;
                return _listComPortFound[0];
            }
        }

        /// <summary>
        /// 這裡會block住，直到所有Port都試完，找到的BT SPP都存在內部的成員變數
        /// </summary>
        /// <param name="listCom"></param>
        /// <param name="baudrate"></param>
        public DetectSPPComPort(List<String> listCom,int baudrate)
        {
            try
            {
                //parallel
                System.Threading.Thread[] ts = new System.Threading.Thread[listCom.Count];
                // Filled before any thread starts, so no probe can remove its port before it was
                // added.
                _listComEnd.AddRange(listCom);

                for (int i = 0; i < listCom.Count; i++)
                {
                    // Copied to a per-iteration local so each lambda captures its own port name
                    // instead of the shared loop counter.
                    String com = listCom[i];
                    ts[i] = new System.Threading.Thread(() =>
                    {
                        detecting(com, baudrate);
                    });
                }
                //start all thread
                foreach (System.Threading.Thread t in ts)
                    t.Start();
                //等待 _listComPortFound 事件,最多61秒自動放棄
                lock (_listComPortFound)
                {
                    // Checked inside the lock because a pulse sent before this thread waits is
                    // lost; a port already found, or an empty port list, skips the wait. The
                    // constructor does not join the threads, so probes still running after it
                    // returns may append more ports.
                    if (_listComPortFound.Count == 0 && _listComEnd.Count > 0)
                        System.Threading.Monitor.Wait(_listComPortFound,61000);//解除lock, 等待pulse
                }
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }

        }
        /// <summary>
        /// A port counts as found only when openSPP and readImageVersion both return without
        /// throwing; any exception is logged and the port is treated as not found.
        /// </summary>
        void detecting(String com, int baudrate)
        {
            DeviceObj dev = null;
            bool is_found = false;
            try
            {
                dev = new DeviceObj();
                dev.openSPP(com, baudrate, true);
                dev.readImageVersion(ImageSignature.MCU_Code); //這個最快,最少的指令就可以判斷是不是tws
                _log.log("found=" + com);
                _listComPortFound.Add(com);
                is_found = true;
            }
            catch (Exception e)
            {
                _log.writeError(e);
            }
            finally
            {
                try
                {
                    // The device is closed on both outcomes before the waiter is pulsed.
                    if (dev != null)
                        dev.close(false);

                    //有通知就先不要管判斷usb removed event
                    if (is_found)
                    {
                        lock (_listComPortFound)
                        {
                            System.Threading.Monitor.Pulse(_listComPortFound);
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                }

                try
                {
                    lock (_listComEnd)
                    {
                        // Every probe removes its port whether or not it succeeded, so the count
                        // reaches zero once all probes have ended.
                        _listComEnd.Remove(com);
                    }
                    
                    //全部結束, 也通知
                    if(_listComEnd.Count == 0)
                    {
                        lock (_listComPortFound)
                        {
                            System.Threading.Monitor.Pulse(_listComPortFound);
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                }
            }
        }
    }
}
