using System;
using System.Runtime.InteropServices;

namespace WeldaRex.hid
{
    /// <summary>
    /// The Windows calls the HID code makes (hid.dll, setupapi.dll, Kernel32.dll) and helpers that
    /// read the vendor and product id out of a device path.
    /// </summary>
    public class HID_WIN
    {
        [Flags]
        public enum DIGCF : uint
        {
            DIGCF_DEFAULT = 0x00000001,
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010,
        }

        [Flags]
        public enum EFileAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
        }

        [Flags]
        public enum EFileShare : uint
        {
            None = 0x00000000,
            Read = 0x00000001,
            Write = 0x00000002,
        }

        public enum ECreationDisposition : uint
        {
            OpenExisting = 3,
        }

        [Flags]
        public enum EFileAttributes : uint
        {
            Normal = 0x00000080,
            Overlapped = 0x40000000,
        }

        public struct HIDD_ATTRIBUTES
        {
            public Int32 Size;
            public UInt16 VendorID;
            public UInt16 ProductID;
            public UInt16 VersionNumber;
        }

        public struct HIDP_CAPS
        {
            public UInt16 Usage;
            public UInt16 UsagePage;
            public UInt16 InputReportByteLength;
            public UInt16 OutputReportByteLength;
            public UInt16 FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public UInt16[] Reserved;
            public UInt16 NumberLinkCollectionNodes;
            public UInt16 NumberInputButtonCaps;
            public UInt16 NumberInputValueCaps;
            public UInt16 NumberInputDataIndices;
            public UInt16 NumberOutputButtonCaps;
            public UInt16 NumberOutputValueCaps;
            public UInt16 NumberOutputDataIndices;
            public UInt16 NumberFeatureButtonCaps;
            public UInt16 NumberFeatureValueCaps;
            public UInt16 NumberFeatureDataIndices;
        }

        public struct SP_DEVICE_INTERFACE_DATA
        {
            public int cbSize;
            public Guid InterfaceClassGuid;
            public int Flags;
            public int Reserved;
        }

        /// <summary>
        /// The fixed head of SP_DEVICE_INTERFACE_DETAIL_DATA; the path follows cbSize in the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            public Int32 cbSize;
            public Int16 DevicePath;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class SP_DEVINFO_DATA
        {
            public int cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
            public Guid classGuid = Guid.Empty;
            public int devInst = 0;
            public int reserved = 0;
        }

        [DllImport("hid.dll", EntryPoint = "HidD_GetInputReport")]
        public static extern bool HidD_GetInputReport(IntPtr HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_SetOutputReport")]
        public static extern bool HidD_SetOutputReport(IntPtr HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetFeature")]
        public static extern bool HidD_GetFeature(IntPtr HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_SetFeature")]
        public static extern bool HidD_SetFeature(IntPtr HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetPreparsedData")]
        public static extern bool HidD_GetPreparsedData(IntPtr hObject, out IntPtr PreparsedData);

        [DllImport("hid.dll", EntryPoint = "HidD_FreePreparsedData")]
        public static extern bool HidD_FreePreparsedData(IntPtr pPHIDP_PREPARSED_DATA);

        [DllImport("hid.dll", EntryPoint = "HidP_GetCaps")]
        public static extern UInt32 HidP_GetCaps(IntPtr pPHIDP_PREPARSED_DATA, out HIDP_CAPS myPHIDP_CAPS);

        [DllImport("hid.dll", EntryPoint = "HidD_GetSerialNumberString")]
        public static extern bool HidD_GetSerialNumberString(IntPtr hDevice, IntPtr Buffer, int BufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetManufacturerString")]
        public static extern bool HidD_GetManufacturerString(IntPtr hDevice, IntPtr Buffer, int BufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetProductString")]
        public static extern bool HidD_GetProductString(IntPtr hDevice, IntPtr Buffer, int BufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetAttributes")]
        public static extern bool HidD_GetAttributes(IntPtr hObject, out HIDD_ATTRIBUTES Attributes);

        [DllImport("hid.dll", EntryPoint = "HidD_GetHidGuid")]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("Kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, uint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, uint hTemplateFile);

        [DllImport("Kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, out int lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("Kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("Kernel32.dll", EntryPoint = "CancelIoEx", ExactSpelling = true, SetLastError = true)]
        public static extern bool CancelIoEx(IntPtr hFile, IntPtr lpOverlapped);

        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, uint Enumerator, IntPtr hwndParent, DIGCF Flags);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInterfaces(IntPtr hDevInfo, IntPtr devInfo, ref Guid interfaceClassGuid, UInt32 memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetail", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr hDevInfo, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr deviceInterfaceDetailData, Int32 deviceInterfaceDetailDataSize, ref int requiredSize, SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Reads the ids out of a path such as \\?\HID#VID_0403&amp;PID_6965&amp;...; both stay 0 when
        /// the path has another form or the digits are not hex.
        /// </summary>
        public static void getVidPidFromPath(string path, out ushort vid, out ushort pid)
        {
            vid = 0; pid = 0;
            if (!path.StartsWith("\\\\?\\HID#VID_"))
                return;
            string temp = path.Substring(12);
            int index = temp.IndexOf("&PID_");
            if (index == -1)
                return;
            string mVID = temp.Substring(0, index);
            temp = temp.Substring(index + 5);
            if (temp.Length < 4)
                return;
            string mPID = temp.Substring(0, 4);
            try
            {
                vid = Convert.ToUInt16(mVID, 16);
                pid = Convert.ToUInt16(mPID, 16);
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
        }

        /// <summary>
        /// Returns "VID=xxxx&amp;PID=xxxx" for a path of the form getVidPidFromPath reads, else null.
        /// </summary>
        public static string getShortID(string path)
        {
            if (!path.StartsWith("\\\\?\\HID#VID_"))
                return null;
            string temp = path.Substring(12);
            int index = temp.IndexOf("&PID_");
            if (index == -1)
                return null;
            string mVID = temp.Substring(0, index);
            temp = temp.Substring(index + 5);
            if (temp.Length < 4)
                return null;
            string mPID = temp.Substring(0, 4);
            return "VID=" + mVID.ToUpper() + "&PID=" + mPID.ToUpper();
        }

        /// <summary>
        /// Closes a handle from CreateFile; failures are logged, not thrown.
        /// </summary>
        public static void CloseHandleX(IntPtr hObject)
        {
            try
            {
                CloseHandle(hObject);
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
        }
    }
}
