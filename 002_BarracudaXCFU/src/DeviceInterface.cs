/*
 * Wraps the native HeadsetDll.dll functions, plus one service-stopping function from
 * FWUpdaterDLL.dll, in public instance methods that open, query, reset, pair, power, reflash and
 * close the headset and dongle. Most methods pass their arguments straight to an extern
 * declaration and return its result unchanged. OpenAVDEV chooses report sizes from the product ID
 * and keeps the opened handle in avheadsethandle or avdonglehandle, and callers pass such handles
 * to the other methods. GetFirmwareVer and GetCXFirmwareVer rework the raw native results,
 * CloseHandle releases a handle, and CloseDLL calls the library's shutdown entry.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BarracudaXCFU
{
    public class DeviceInterface
    {
        /// <summary>
        /// Handle from the last OpenAVDEV call for the headset PID or the headset bootloader PID.
        /// It is set to IntPtr.Zero before OpenDev runs, so if that call throws, the field no
        /// longer holds the previous handle.
        /// </summary>
        public IntPtr avheadsethandle;
        /// <summary>
        /// Dongle counterpart of avheadsethandle. OpenAVDEV fills it for the dongle PID and the
        /// dongle bootloader PID.
        /// </summary>
        public IntPtr avdonglehandle;
        // External DLL function declarations
        [DllImport("HeadsetDll.dll", EntryPoint = "OpenDevice", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr OpenDev(uint vid, uint pid, int rpttyp, int featurerptlen, int inputrptlen, int outputrptlen);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetFWVER(IntPtr handle, int retry, byte[] fwver);

        /// <summary>
        /// Unlike OpenDevice, this entry takes the VID and PID as ushort and returns the version as
        /// a ushort instead of a success flag.
        /// </summary>
        [DllImport("HeadsetDll.dll", EntryPoint = "GetCXVer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern ushort GetCXFWVER(ushort vid, ushort pid, int rpttypr, int featurerptlen, int inputrptlen, int outputrptlen);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool DevExist(uint vid, uint pid);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool ResetDev(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool ShutDownDLL(int handle);

        /// <summary>
        /// The native entry is spelled GETProgress. EntryPoint maps it to this managed name.
        /// </summary>
        [DllImport("HeadsetDll.dll", EntryPoint = "GETProgress", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern byte GetProgress();

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SendPairCmd(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SendCancelPairCmd(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool POWERNCMD(IntPtr handle, bool on);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool EnterBL(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetLinkStatus(IntPtr handle, bool headset, ref byte linkstatus);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool CloseDevHandle(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool ReconnROM(IntPtr handle, bool headset);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool EnterFlashMode(IntPtr handle);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool EraseWrongFW(IntPtr handle, bool headset);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WRSerialMEM(IntPtr handle, ushort ramaddr, ushort internalmem, uint eeprmaddr, ushort size, int delay, byte[] data);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool RDSerialMEM(IntPtr handle, ushort ramaddr, ushort internalmem, uint eeprmaddr, ushort size, int delay, byte[] data);

        [DllImport("HeadsetDll.dll", EntryPoint = "GetFWLine", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern string GetFirmwareLine(bool headset, uint linenum);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetSystemDeviceId(IntPtr handle, ref ulong deviceid);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetsystemPairedArbDeviceID(IntPtr handle, ref ulong deviceid);

        /// <summary>
        /// Unlike the CharSet.Auto declarations, the path is marshalled as a single-byte ANSI
        /// string (LPStr).
        /// </summary>
        [DllImport("HeadsetDll.dll", EntryPoint = "UpgradeFirmware", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool UpgradeCXFirmware([MarshalAs(UnmanagedType.LPStr)]string fwfilepath);

        [DllImport("HeadsetDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetCXFWProgress();

        /// <summary>
        /// Comes from FWUpdaterDLL.dll, not HeadsetDll.dll. With CharSet.Auto the service name is
        /// marshalled as Unicode on Windows NT-based systems.
        /// </summary>
        [DllImport("FWUpdaterDLL.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern bool DoStopSvc(string servicename);        

        // Interface function implementations 
        public bool StopSvc(string servicename)
        {
            return DoStopSvc(servicename);
        }
    
        public bool GetSystemDevID(IntPtr handle, ref ulong devid)
        {
            return GetSystemDeviceId(handle, ref devid);
        }

        public bool GetSystemPaireArbDevID(IntPtr handle, ref ulong devid)
        {
            return GetsystemPairedArbDeviceID(handle, ref devid);
        }

        /// <summary>
        /// The byte array is blittable, so the marshaller pins it and GetFWVER writes straight into
        /// firmwarever.
        /// </summary>
        public string GetFirmwareVer(IntPtr handle)
        {
            // The native call fills a fixed 20-byte buffer, and 5 is passed as the retry count.
            // A failed read returns an empty string.
            byte[] firmwarever = new byte[20];
            bool res = GetFWVER(handle, 5, firmwarever);
            if (!res)
                return string.Empty;
            // Encoding.Default decodes all 20 bytes, trailing zero bytes included. Any such
            // characters after the comma are dropped by the Substring cut.
            string fwver = System.Text.Encoding.Default.GetString(firmwarever);
           // Keeps only the text before the first comma. If the buffer holds no comma, an empty
           // string is returned.
           int comma = fwver.IndexOf(',');
           if (comma < 0)
               return string.Empty;
           return  fwver.Substring(0, comma); 
        }
        
        /// <summary>
        /// strvid and strpid are parsed as hexadecimal text, so "0520" becomes 0x0520.
        /// Convert.ToUInt16 throws FormatException on non-hex text and OverflowException above
        /// FFFF.
        /// </summary>
        public ushort GetCXFirmwareVer(string strvid, string strpid, int rpttype, int featurerptlen, int inputrptlen, int outputrptlen)
        {
            ushort swver = GetCXFWVER(Convert.ToUInt16(strvid, 16), Convert.ToUInt16(strpid, 16),
                                     rpttype, featurerptlen, inputrptlen, outputrptlen);
            // This is an exact string match. For "0520" a native value of 0x1234 becomes 0x34, but
            // a PID written as "520" parses to the same number and keeps all 16 bits.
            if (strpid == "0520") //Only 8 bit fw version for 0520
            {
                swver = (ushort)(swver & 0xFF);
            }

           // Formats the value as hex text and parses it back as hex, which gives the same number,
           // for example 0x34 to "34" to 0x34.
           string fwver = string.Format("{0:X}", swver);

           return Convert.ToUInt16(fwver, 16);
        }

        public bool IsExist(uint vid, uint pid)
        {
            return DevExist(vid, pid);
        }

        /// <summary>
        /// Headset and dongle PIDs open with a 64-byte feature report, the bootloader PIDs with 263
        /// bytes. All use report type 4 and zero input and output lengths. A PID matching none of
        /// the four Common values returns IntPtr.Zero without a native call and leaves both fields
        /// untouched.
        /// </summary>
        public IntPtr OpenAVDEV(uint vid, uint pid)
        {
            if (pid == Common.headsetpid)
            { 
                avheadsethandle = IntPtr.Zero;
                avheadsethandle = OpenDev(vid, pid, 4, 64, 0, 0);
                return avheadsethandle;
            }
            else if (pid == Common.headsetblpid)
            { 
                avheadsethandle = IntPtr.Zero;
                avheadsethandle = OpenDev(vid, pid, 4, 263, 0, 0);
                return avheadsethandle;
            }
            else if (pid == Common.dongleblpid)
            { 
                // The dongle bootloader handle goes into avdonglehandle, the same field as the
                // normal dongle handle.
                avdonglehandle = IntPtr.Zero;
                avdonglehandle = OpenDev(vid, pid, 4, 263, 0, 0);
                return avdonglehandle;
            }
            else if (pid == Common.donglepid)
            { 
                avdonglehandle = IntPtr.Zero;
                avdonglehandle = OpenDev(vid, pid, 4, 64, 0, 0);
                return avdonglehandle;
            }

            return IntPtr.Zero;
        }

        public bool ResetDevice(IntPtr handle)
        {
            return ResetDev(handle);
        }

        /// <summary>
        /// Returns the byte from GETProgress. CX firmware progress is read separately, as an int,
        /// through GetCXFWupdateProgress.
        /// </summary>
        public byte GetUpdateProgress()
        {
            return GetProgress();
        }

        /// <summary>
        /// Takes an int rather than an IntPtr, unlike the other handle-taking methods.
        /// </summary>
        public bool CloseDLL(int avhandle)
        {
            return ShutDownDLL(avhandle);
        }

        public bool SendDevPairCmd(IntPtr handle)
        {
            return SendPairCmd(handle);
        }

        public bool CancelPair(IntPtr handle)
        {
            return SendCancelPairCmd(handle);
        }

        public bool SendPowerCMD(IntPtr handle, bool on)
        {
            return POWERNCMD(handle, on);
        }

        public bool EnterBootloader(IntPtr handle)
        {
            return EnterBL(handle);
        }

        public bool GetDevMacState(IntPtr handle, bool headset, ref byte linkstatus)
        {
            return GetLinkStatus(handle, headset,ref linkstatus);
        }

        /// <summary>
        /// A zero handle returns false without a native call, the same result as a failed
        /// CloseDevHandle.
        /// </summary>
        public bool CloseHandle(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                return CloseDevHandle(handle);

            return false;
        }

        /// <summary>
        /// All arguments go through unchanged. size is a ushort, so one call covers at most 65535
        /// bytes.
        /// </summary>
        public bool WriteSerialMEM(IntPtr handle, ushort ramaddr, ushort internalmem, uint eeprmaddr, ushort size, int delay, byte[] data)
        {
            return WRSerialMEM(handle, ramaddr, internalmem, eeprmaddr, size, delay, data);
        }

        /// <summary>
        /// The byte array is pinned during the call, so bytes the native side writes into data are
        /// visible to the caller afterwards.
        /// </summary>
        public bool ReadSerialMEM(IntPtr handle, ushort ramaddr, ushort internalmem, uint eeprmaddr, ushort size, int delay, byte[] data)
        {
            return RDSerialMEM(handle, ramaddr, internalmem, eeprmaddr, size, delay, data);
        }

        public bool Recover(IntPtr handle, bool headset)
        {
            return ReconnROM(handle, headset);
        }

        /// <summary>
        /// The path reaches the native side as ANSI text, so characters outside the system code
        /// page may not survive. Poll GetCXFWupdateProgress for progress.
        /// </summary>
        public bool UpdateCXFW(string fwfilepath)
        {
            return UpgradeCXFirmware(fwfilepath);
        }

        public int GetCXFWupdateProgress()
        {
            return GetCXFWProgress();
        }
    }
}
