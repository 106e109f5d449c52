using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// One copy serves 002 and 005 (linked there with EVVETIX defined): each program has its own
// Common.VidPid and DeviceListenerEvent.
#if EVVETIX
namespace EvveTix
#else
namespace BarracudaXCFU
#endif
{
    /// <summary>
    /// Raises RaiseDeviceEvent when a registered USB device (VID/PID) arrives or leaves.
    /// On Windows the window given to Start receives WM_DEVICECHANGE, which its WndProc hands to
    /// Process. Where no such message exists (Mono on Linux) Start polls the USB devices instead:
    /// each folder of /sys/bus/usb/devices (or of the folder USB_DEVICES_DIR names) with
    /// idVendor and idProduct files is one device.
    /// </summary>
    public class DeviceListener
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags);

        /// <summary>
        /// Registered devices; each one's connect flag holds whether it was last seen present.
        /// </summary>
        private List<Common.VidPid> devices = new List<Common.VidPid>();
        private Timer pollTimer;
        private IntPtr hwnd;

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        public void AddDevice(Common.VidPid vidPid)
        {
            devices.Add(vidPid);
        }

        public void Start(IntPtr handle)
        {
            hwnd = handle;
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                int size = Marshal.SizeOf(typeof(int)) * 3 + 16;
                IntPtr filter = Marshal.AllocHGlobal(size);
                Marshal.WriteInt32(filter, 0, size);
                Marshal.WriteInt32(filter, 4, DBT_DEVTYP_DEVICEINTERFACE);
                Marshal.WriteInt32(filter, 8, 0);
                Marshal.Copy(GUID_DEVINTERFACE_USB_DEVICE.ToByteArray(), 0, filter + 12, 16);
                RegisterDeviceNotification(handle, filter, 0);
                Marshal.FreeHGlobal(filter);
                return;
            }

            List<string> present = PresentDevices();
            for (int i = 0; i < devices.Count; i++)
            {
                Common.VidPid d = devices[i];
                d.SetDevType(present.Contains(Key(d.GetVID(), d.GetPID())));
                devices[i] = d;
            }
            pollTimer = new Timer();
            pollTimer.Interval = 300;
            pollTimer.Tick += PollTick;
            pollTimer.Start();
        }

        /// <summary>
        /// Handles WM_DEVICECHANGE arrival and removal of a device interface whose name holds
        /// VID_xxxx and PID_xxxx.
        /// </summary>
        public void Process(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
                return;
            int ev = m.WParam.ToInt32();
            if (ev != DBT_DEVICEARRIVAL && ev != DBT_DEVICEREMOVECOMPLETE)
                return;
            if (Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
                return;
            string name = Marshal.PtrToStringAuto(m.LParam + 28).ToUpper();
            int v = name.IndexOf("VID_"), p = name.IndexOf("PID_");
            if (v < 0 || p < 0 || name.Length < p + 8)
                return;
            Changed(Key(name.Substring(v + 4, 4), name.Substring(p + 4, 4)), ev == DBT_DEVICEARRIVAL);
        }

        private void PollTick(object sender, EventArgs e)
        {
            Control owner = Control.FromHandle(hwnd);
            if (owner == null || owner.IsDisposed)
            {
                pollTimer.Stop();
                pollTimer.Dispose();
                return;
            }
            // Removals first, as Windows reports a device leaving before one arriving.
            List<string> present = PresentDevices();
            foreach (bool arrived in new bool[] { false, true })
                for (int i = 0; i < devices.Count; i++)
                {
                    string key = Key(devices[i].GetVID(), devices[i].GetPID());
                    if (present.Contains(key) == arrived && devices[i].GetDevType() != arrived)
                        Changed(key, arrived);
                }
        }

        private void Changed(string key, bool connected)
        {
            for (int i = 0; i < devices.Count; i++)
            {
                Common.VidPid d = devices[i];
                if (Key(d.GetVID(), d.GetPID()) != key)
                    continue;
                d.SetDevType(connected);
                devices[i] = d;
                if (RaiseDeviceEvent != null)
                    RaiseDeviceEvent(this, new DeviceListenerEvent(d, connected));
            }
        }

        private static string Key(string vid, string pid)
        {
            return vid.Trim().ToUpper().PadLeft(4, '0') + ":" + pid.Trim().ToUpper().PadLeft(4, '0');
        }

        private static List<string> PresentDevices()
        {
            List<string> present = new List<string>();
            string root = Environment.GetEnvironmentVariable("USB_DEVICES_DIR");
            if (string.IsNullOrEmpty(root))
                root = "/sys/bus/usb/devices";
            if (!Directory.Exists(root))
                return present;
            foreach (string dir in Directory.GetDirectories(root))
            {
                try
                {
                    present.Add(Key(File.ReadAllText(Path.Combine(dir, "idVendor")), File.ReadAllText(Path.Combine(dir, "idProduct"))));
                }
                catch (IOException)
                {
                }
            }
            return present;
        }
    }
}
