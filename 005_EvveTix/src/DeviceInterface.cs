using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace EvveTix
{
    /// <summary>
    /// Thin wrapper over the native updater DLL: opening the device by VID/PID, its firmware and
    /// audio-chip (CM) versions, the vendor command channel, the CM update and the serial number.
    /// </summary>
    public class DeviceInterface
    {
        /// <summary>
        /// Called by the native CM update for each block: the bytes still to write and the total.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void CMProgress(int remaining, int total);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "OpenDevice", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr OpenDevice(uint vid, uint pid, int index, float delay, int rpttype, int featurerptlen, int inputrptlen, int outputrptlen);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "CloseDevice", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CloseDevice(IntPtr handle);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "SendCmd", CallingConvention = CallingConvention.Cdecl)]
        static extern int SendCmd(IntPtr handle, ushort cmdclass, ushort cmdid, byte subcmd, byte arg1, byte arg2, byte datalen, ushort retry, ushort delay, byte[] data, byte[] response);

        /// <summary>
        /// Fills fwver with the main firmware version as NUL-terminated text.
        /// </summary>
        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "GetFWVersion", CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetFWVersion(IntPtr handle, bool retry, byte[] fwver, int len);

        /// <summary>
        /// 0 when no device with this VID/PID answers.
        /// </summary>
        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "GetCMVersion", CallingConvention = CallingConvention.Cdecl)]
        static extern ushort GetCMVersion(ushort vid, ushort pid);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "UpgradeCMFirmware", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool UpgradeCMFirmware([MarshalAs(UnmanagedType.LPStr)] string fwfilepath, ushort vid, ushort pid, CMProgress progress);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "ReadSerial", CallingConvention = CallingConvention.Cdecl)]
        static extern bool ReadSerial(IntPtr handle, byte[] sn, int len);

        [DllImport("DeviceUpdaterDll.dll", EntryPoint = "WriteSerial", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WriteSerial(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string sn);

        public IntPtr OpenDev(uint vid, uint pid, int index, float delay, int rpttype, int featurerptlen, int inputrptlen, int outputrptlen)
        {
            return OpenDevice(vid, pid, index, delay, rpttype, featurerptlen, inputrptlen, outputrptlen);
        }

        public bool CloseDev(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                return CloseDevice(handle);
            return false;
        }

        /// <summary>
        /// Returns the command status (FWCMDStatus: 2 is CMD_SUCCESS); the reply lands in response.
        /// </summary>
        public int SendCommand(IntPtr handle, ushort cmdclass, ushort cmdid, byte subcmd, byte arg1, byte arg2, byte datalen, ushort retry, ushort delay, byte[] data, byte[] response)
        {
            return SendCmd(handle, cmdclass, cmdid, subcmd, arg1, arg2, datalen, retry, delay, data ?? new byte[80], response);
        }

        /// <summary>
        /// The main firmware version as text, "" when it could not be read.
        /// </summary>
        public string GetDevFWVer(IntPtr handle, bool retry)
        {
            byte[] fwver = new byte[32];
            if (!GetFWVersion(handle, retry, fwver, fwver.Length))
                return "";
            string ver = Encoding.ASCII.GetString(fwver);
            return ver.Substring(0, ver.IndexOf('\0') < 0 ? ver.Length : ver.IndexOf('\0'));
        }

        public ushort GetCMFWVer(ushort vid, ushort pid)
        {
            return GetCMVersion(vid, pid);
        }

        /// <summary>
        /// Flashes the audio chip from fwfilepath. Each progress step reaches the window hwnd as the
        /// message msg with WParam the bytes still to write and LParam the total, on the calling
        /// thread.
        /// </summary>
        public bool UpdateCMFW(string fwfilepath, ushort vid, ushort pid, IntPtr hwnd, uint msg)
        {
            CMProgress progress = (remaining, total) =>
            {
                Control target = Control.FromHandle(hwnd);
                if (target == null)
                    return;
                Message m = Message.Create(hwnd, (int)msg, new IntPtr(remaining), new IntPtr(total));
                target.WindowTarget.OnMessage(ref m);
            };
            bool res = UpgradeCMFirmware(fwfilepath, vid, pid, progress);
            GC.KeepAlive(progress);
            return res;
        }

        public void Delay(float ms)
        {
            Thread.Sleep((int)ms);
        }

        /// <summary>
        /// Reads the serial number of the device named by Common.updateInfo; "" when it can't.
        /// </summary>
        public string GetSN()
        {
            IntPtr handle = OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
            if (handle == IntPtr.Zero)
                return "";
            byte[] sn = new byte[64];
            bool res = ReadSerial(handle, sn, sn.Length);
            CloseDev(handle);
            string str = Encoding.ASCII.GetString(sn);
            return res ? str.Substring(0, str.IndexOf('\0') < 0 ? str.Length : str.IndexOf('\0')) : "";
        }

        /// <summary>
        /// Writes back the serial number saved in Common.sn before the flash.
        /// </summary>
        public bool SetSN()
        {
            IntPtr handle = OpenDev(Convert.ToUInt32(Common.updateInfo.strVID, 16), Convert.ToUInt32(Common.updateInfo.strPID, 16), 0, 0.0f, 4, 91, 0, 0);
            if (handle == IntPtr.Zero)
                return false;
            bool res = WriteSerial(handle, Common.sn);
            CloseDev(handle);
            return res;
        }
    }
}
