using System;
using System.Runtime.InteropServices;

namespace dfu_utility
{
    /// <summary>
    /// Registers a window for the USB device-interface broadcasts, so that WM_DEVICECHANGE with
    /// DBT_DEVICEARRIVAL reaches its WndProc. One registration at a time.
    /// </summary>
    internal static class UsbNotification
    {
        private const int DbtDevtypDeviceinterface = 5;
        private const int DeviceNotifyWindowHandle = 0;
        private static readonly Guid GuidDevinterfaceUsbDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        private static IntPtr notificationHandle;

        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            // user32 exists only on Windows; elsewhere no WM_DEVICECHANGE is broadcast.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            DevBroadcastDeviceinterface dbi = new DevBroadcastDeviceinterface
            {
                DeviceType = DbtDevtypDeviceinterface,
                ClassGuid = GuidDevinterfaceUsbDevice
            };
            dbi.Size = Marshal.SizeOf(dbi);
            IntPtr buffer = Marshal.AllocHGlobal(dbi.Size);
            Marshal.StructureToPtr(dbi, buffer, true);
            notificationHandle = RegisterDeviceNotification(windowHandle, buffer, DeviceNotifyWindowHandle);
            Marshal.FreeHGlobal(buffer);
        }

        public static void UnregisterUsbDeviceNotification()
        {
            if (notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(notificationHandle);
                notificationHandle = IntPtr.Zero;
            }
        }
    }
}
