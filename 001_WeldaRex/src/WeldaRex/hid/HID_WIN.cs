using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;

namespace WeldaRex.hid
{
    public partial class HID_WIN
    {
        /// <summary>
        /// Pack = 2 makes this 6 bytes, the header size the interface-detail call expects in cbSize
        /// for this build. It is written over the detail buffer before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            internal Int32 cbSize;
            internal Int16 serializerRequest;
        }

        public HID_WIN()
        {
        }

        #region def

        /// <summary>
        /// questo struct viene usao per adattare il prodotto Hid selezionato ai parametri della classe proccesoritem
        /// </summary>
        public struct HIDD_ATTRIBUTES
        {

            /// <summary>
            /// Used in very limited situations where it is necessary to specify the size of the structure. 
            /// Generally, this variable can be ignored as it is used primarily by the operating system in it's internal workings. 
            /// If you were using this in a C++ application, it's typical usage would be sizeof(HIDD_ATTRIBUTES) so that Windows knows 
            /// how large a structure to pass
            /// </summary>
            public Int32 specificationRequest;
            public UInt16 VendorID;//'VendorID	The unique vendor identity of the device (vend-or ID number). 
            public UInt16 ProductID; //ProductID	The unique product identity of the product released by the vendor.
            public UInt16 VersionNumber; //VersionNumber	Used mainly in developing purposes, it traditionally identifies the release number of the device.




        };

        /// <summary>
        /// questo struct viene usao per adattare il prodotto Hid selezionato ai parametri specifici dello strict proccesoritem
        /// </summary>
        public struct HIDP_CAPS
        {
            public UInt16 Usage;  //'Usage specifies the numeric identity of the specific function required for the end application. 
            public UInt16 UsagePage; //The usage page specifies a group of similar functions categorised for easier navigation.
            public UInt16 InputReportByteLength; //'InputReportByteLength	The size in bytes required for Input Reports.
            public UInt16 OutputReportByteLength; //'OutputReportByteLength	The size in bytes required for Output Reports.
            //C# does not automatically know how large to make a literal array within a C-style structure. 
            //This can present problems when an API specifically requires a CHAR array of a given size.
            //In this instance, setting SizeConst to the required quantity(defined by API) gets the job done.
            //UnmanagedType.ByValArray=An embedded array in an unmanaged structure or a function argument.
            //USING IT WITH SizeConst=17
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public UInt16[] _SetterRequest;//'Reserved space.
            public UInt16 _ContextRequest;
            public UInt16 dicRequest;
            public UInt16 m_EventRequest;
            public UInt16 m_PolicyRequest;
            public UInt16 m_HelperRequest;
            public UInt16 m_StrategyRequest;
            public UInt16 m_TemplateRequest;
            public UInt16 _ProxyRequest;
            public UInt16 m_TaskRequest;
            public UInt16 m_TokenizerRequest;

        }
        #region dichiarazioni

        /// <summary>
        /// Sequential layout with the size stored in the constructor, so the struct is ready to
        /// pass without setting cbSize by hand.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FacadeStubObject
        {
            public int threadRequest;
            public Guid m_StateRequest;
            public int m_ClassRequest;
            public int _FieldRequest;


            public FacadeStubObject()
            {
                this.threadRequest = Marshal.SizeOf(typeof(FacadeStubObject));
                this.m_StateRequest = Guid.Empty;
                this.m_ClassRequest = 0;
                this._FieldRequest = 0;
            }
        }

        /// <summary>
        /// Layout of SP_DEVICE_INTERFACE_DATA. cbSize must be set before
        /// enumeration.
        /// </summary>
        public struct SP_DEVICE_INTERFACE_DATA
        {
            public int cbSize;
            public Guid _PropertyRequest;
            public int expressionRequest;
            public int poolRequest;
        }

        // The flags and modes HID_LIST names; the first commit's own calls pass the numbers.
        [Flags] public enum DIGCF : uint { DIGCF_PRESENT = 0x02, DIGCF_DEVICEINTERFACE = 0x10 }
        [Flags] public enum EFileAccess : uint { GenericRead = 0x80000000, GenericWrite = 0x40000000 }
        [Flags] public enum EFileShare : uint { Read = 0x01, Write = 0x02 }
        public enum ECreationDisposition : uint { OpenExisting = 3 }
        [Flags] public enum EFileAttributes : uint { Overlapped = 0x40000000 }

        #region

        //HidD_GetInputReport function retrieves an input report from a top-level collection of a HID device.
        //Hid function can return Ture or False.
        //HidD_XXX functions are implemented in Hid.dll.
        [DllImport("hid.dll", EntryPoint = "HidD_GetInputReport")]
        internal static extern bool HidD_GetInputReport(IntPtr param, byte[] cont, int sum_pool);





        //HidD_GetPreparsedData returns the preparsed data of the top-level collection of a HID device.
        [DllImport("hid.dll", EntryPoint = "HidD_GetPreparsedData")]
        public static extern bool HidD_GetPreparsedData(IntPtr config, out IntPtr cfg);

        //free the memory that HidD_GetPreparsedData() allocates.
        [DllImport("hid.dll", EntryPoint = "HidD_FreePreparsedData")]
        public static extern bool HidD_FreePreparsedData(IntPtr init);

        //Given an Hidinterface reference, it gathers information about a device’s top level collection. 
        [DllImport("hid.dll", EntryPoint = "HidP_GetCaps")]
        public static extern UInt32 HidP_GetCaps(IntPtr task, out HIDP_CAPS b);

        //'******************************STRING CALLING***
        //'HidD_GetSerialNumberString returns serial number of HID device
        //'WARNING: Sometimes a device reads its Serial Number Strings from a file on its hard drive rather than from silicon. 
        //'These readings may return blank as the software might not be pulling from the desired location. 
        //In those cases a re-write on the Serial Number will be required.
        //' the size of the buffer pointed to by the HidD_GetSerialNumberString's second parameter
        [DllImport("hid.dll", EntryPoint = "HidD_GetSerialNumberString")]
        public static extern bool HidD_GetSerialNumberString(IntPtr item, IntPtr pol, int lengthdic);


        //HidD_GetManufacturerString returns  Manufacturer Name String
        //' HidD_GetProductString returns Product String of HID device
        //' HidD_GetPhysicalDescriptor 
        //Accesses the HID device's physical descriptor
        //Parameters
        //HidDeviceObject 
        //Handle to a device object.
        //Buffer 
        //Pointer to a buffer to see the information. 
        //The first four bytes of this buffer indicate the length of the descriptor as a UINT value. 
        //The remainder of this buffer contains the physical descriptor.
        //BufferLength 
        //Buffer length, in bytes.
        [DllImport("hid.dll", EntryPoint = "HidD_GetManufacturerString")]
        public static extern bool HidD_GetManufacturerString(IntPtr value, IntPtr selection, int maxtag);

        [DllImport("hid.dll", EntryPoint = "HidD_GetProductString")]
        public static extern bool HidD_GetProductString(IntPtr ident, IntPtr ivk, int no__pool);
        [DllImport("hid.dll", EntryPoint = "HidD_GetPhysicalDescriptor")]
        public static extern bool DestroyParameter(IntPtr param, IntPtr pred, int third);

        //'*************************************************
        //Based on a device’s path, the device’s Vendor ID, Product ID, and Version Number will be retrieved.
        [DllImport("hid.dll", EntryPoint = "HidD_GetAttributes")]
        public static extern bool HidD_GetAttributes(IntPtr key, out HIDD_ATTRIBUTES caller);



        //Opening connections and retrieving object handles to interface with devices directly is possible with CreateFile. 
        //The usage of this API method differs widely depending on the target device, but for USB HIDClass devices, 
        //this method along with several others is used to retrieve the USB device Handle. 

        //Paramters
        //1) This is the device path, or deviceProperties.DevicePath , which is the return of DeviceDetails Device parameter
        //2) This is the access (read-write) Mode.
        //   GENERIC_READ = 0x80000000;
        //   GENERIC_WRITE = 0x40000000;
        //3) This parameter, share value, will be 0 as this parameter is not used in this method of IUsb communication. One might want to use this parameter as this method also allows for file sharing.
        //4) Security attributes about how the HANDLE is inherited by processes. See MSDN: CreateFile function.
        //5) Action to take on files that exist, and which action to take when files do not exist. See MSDN: CreateFile function.
        //Values  which could be set to 5:
        //   CREATE_ALWAYS = 2
        //   CREATE_NEW = 1
        //   OPEN_ALWAYS = 4
        //   OPEN_EXISTING = 3
        //   TRUNCATE_EXISTING = 5
        //If the function succeeds, the return value is an open handle to the specified device, directory, or file
        //Possibe access modes:
        //  GENERIC_READ = 0x80000000;
        //  GENERIC_WRITE = 0x40000000;
        //  FILE_ATTRIBUTE_ARCHIVE = 0x20;
        //  FILE_ATTRIBUTE_COMPRESSED = 0x800;
        //  FILE_ATTRIBUTE_DIRECTORY = 0x10;
        //  FILE_ATTRIBUTE_HIDDEN = 0x2;
        //  FILE_ATTRIBUTE_NORMAL = 0x80;
        //  FILE_ATTRIBUTE_OFFLINE = 0x1000;
        //  FILE_ATTRIBUTE_READONLY = 0x1;
        //  FILE_ATTRIBUTE_REPARSE_POINT = 0x400;
        //  FILE_ATTRIBUTE_SPARSE_FILE = 0x200;
        //  FILE_ATTRIBUTE_SYSTEM = 0x4;
        //  FILE_ATTRIBUTE_TEMPORARY = 0x100;
        [DllImport("Kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        public static extern IntPtr CreateFile(string def, uint b_Ptr, uint dicPtr, uint num_col2, uint maxivk3, uint sum_key4, uint param5end);

        // Reports are read and written through these on Mono, whose FileStream takes only its own handles (HID.HidStream).
        [DllImport("Kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        internal static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, out int lpNumberOfBytesRead, IntPtr lpOverlapped);
        [DllImport("Kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        internal static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, IntPtr lpOverlapped);

        //HidD_GetHidGuid returns the GUID of the HID device interface class
        [DllImport("hid.dll", EntryPoint = "HidD_GetHidGuid")]
        internal static extern void HidD_GetHidGuid(ref Guid config);



        //'This routine retrieves all Device Interface Details (including device paths) for all USB devices that match a specified GUID, 
        //in this case the input GUID retrieved by HidD_GetHidGuid. Dev_InfoPTR MUST BE SetupDiDestroyDeviceInfoList to device
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid ident, uint pol_size, IntPtr temp, DIGCF selection2);

        //'SetupDi calls retrieve all the information about a device’s top level collection. Attributes (VID/PID/Ver) are retrieved through the HidD_GetAttributes call.
        //'In order to achieve this success the API call of SetupDiEnumDeviceInterfaces utilizes a device InfoPTR to enumerate all the IUsb interfaces for the USB HIDClass we requested in the Module file,
        //'which Module declares the InfoPTR call description is used in a different call (SetupDiGetDeviceInterfaceDetail) to obtain the device path and the DeviceDetails are stored as type DeviceProperties in the tuClass.
        //Since there is only one classGuid enumerated per the parameters for SetupDiGetClassDevs, we start with creating this Dev_InfoPTR and then enumerating against the interfaces contained in it. 
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr i, IntPtr token, ref Guid role, uint column_reference2, ref SP_DEVICE_INTERFACE_DATA instance3);

        //After getting the interface we can then retrieve the device path with a call to SetupDiGetDeviceInterfaceDetail
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetail", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr param, ref HID_WIN.SP_DEVICE_INTERFACE_DATA token, IntPtr dir, Int32 counter2amount, ref int instance3, HID_WIN.FacadeStubObject cfg4);

        //SetupDiDestroyDeviceInfoList destroys a device Dev_Infolist and frees all associated memory.


        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr item);


        //**********************************CLOSING**************
        //CancelIoEx cancels the pending I/O operations on the handle.
        [DllImport("Kernel32.dll", EntryPoint = "CancelIoEx", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool PushParameter(IntPtr param, IntPtr result);


        //CloseHandle closes the handle of the device.
        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ResolveParameter(IntPtr def);

        #endregion


        #region

        //HidD_GetFeature retrieves a feature report from a HID device.
        //HidD_SetFeature sends a feature report to a HID device.
        //parameter 1 ->  Pointer that identifies ;the device
        //parameter 2 ->  Address of the buffer pointed to by the pointer

        [DllImport("hid.dll", EntryPoint = "HidD_GetFeature")]
        internal static extern bool HidD_GetFeature(IntPtr def, byte[] result, int size_res);

        [DllImport("hid.dll", EntryPoint = "HidD_SetFeature")]
        internal static extern bool HidD_SetFeature(IntPtr spec, byte[] ord, int helper_High);

        //HidD_SetOutputReport sends an output report to a top-level collection of a HID device.
        [DllImport("hid.dll", EntryPoint = "HidD_SetOutputReport")]
        internal static extern bool HidD_SetOutputReport(IntPtr asset, byte[] token, int mean_serv);





        #endregion

        #endregion
        #endregion
        /// <summary>
        /// Parses VID and PID from a device path. Both outputs stay 0 if the prefix, "&amp;PID_" or
        /// four PID characters are missing.
        /// </summary>
        public static void getVidPidFromPath(string task, out ushort attr, out ushort comp)
        {
            attr = 0; comp = 0;
            // The prefix check is case-sensitive, so a path in lowercase returns 0/0.
            if (!task.StartsWith("\\\\?\\HID#VID_"))
                return;

            // 12 is the length of the "\\?\HID#VID_" prefix.
            string temp = task.Substring(12);
            int index = temp.IndexOf("&PID_");
            if (index == -1)
                return;
            // The VID is everything up to "&PID_", not a fixed four characters. The PID is exactly
            // four characters, e.g. "0403&PID_6965&..." gives 0x0403 and 0x6965.
            string mVID = temp.Substring(0, index);
            temp = temp.Substring(index + 5);
            if (temp.Length < (4))
                return;
            string mPID = temp.Substring(0, 4);


            try
            {
                // Non-hex text throws and is logged. If only the PID conversion fails, attr keeps
                // its parsed value and comp stays 0.
                attr = Convert.ToUInt16(mVID, 16);
                comp = Convert.ToUInt16(mPID, 16);
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
        }

        /// <summary>
        /// Uses the same prefix and PID rules as getVidPidFromPath, but returns a normalized id
        /// such as "#VID_0403&amp;PID_6965" instead of numbers, or null when the path does not
        /// match.
        /// </summary>
        public static string getShortID(string param)
        {
            if (!param.StartsWith("\\\\?\\HID#VID_"))
                return null;

            string temp = param.Substring(12);
            int index = temp.IndexOf("&PID_");
            if (index == -1)
                return null;
            string mVID = temp.Substring(0, index);
            temp = temp.Substring(index + 5);
            if (temp.Length < (4))
                return null;
            string mPID = temp.Substring(0, 4);


            // Uppercasing makes the id independent of the path's case after the prefix.
            string check = "#VID_" + mVID.ToUpper() + "&PID_" + mPID.ToUpper();
            return check;
        }
        /// <summary>
        /// Lists device paths containing both tokens. The match is case-sensitive against lowercase
        /// "vid_"/"pid_" tokens, and values above 0xFFFF produce tokens longer than four digits.
        /// </summary>
        public static List<String> CountProduct(uint position_asset, uint col_high)
        {
            List<String> plist = new List<String>();
            Guid guid = Guid.Empty;
            String MVID = "vid_" + position_asset.ToString("x").PadLeft(4, '0');
            String PID = "pid_" + col_high.ToString("x").PadLeft(4, '0');
            LogBinMsg.getLog().log("#pidToolsearch-->" + MVID);
            LogBinMsg.getLog().log("#pidToolsearch-->" + PID);
            HidD_GetHidGuid(ref guid);
            IntPtr devInfo = SetupDiGetClassDevs(ref guid, 0, IntPtr.Zero, (HID_WIN.DIGCF)18);


            // A zero handle from SetupDiGetClassDevs returns an empty list.
            if (devInfo == (IntPtr)0)
            {
                SetupDiDestroyDeviceInfoList(devInfo);
                return plist;
            }
            HID_WIN.SP_DEVICE_INTERFACE_DATA deviceInfoData;
            deviceInfoData = new HID_WIN.SP_DEVICE_INTERFACE_DATA();
            deviceInfoData.cbSize = Marshal.SizeOf(
                deviceInfoData);
            uint tempDevInd = 0;
            // Uses the same 64-index scan and two-call size query as ConcatProduct, but it has no
            // exception handling, so failures propagate to the caller.
            while (tempDevInd < 64)//64 è il numero massimo degli IUSB
            {
                if (!SetupDiEnumDeviceInterfaces(devInfo, IntPtr.Zero, ref guid, tempDevInd, ref deviceInfoData))
                {
                    tempDevInd++;
                    continue;
                }

                int pdevInf = 0;
                SetupDiGetDeviceInterfaceDetail(devInfo, ref deviceInfoData, IntPtr.Zero, 0, ref pdevInf, null);
                IntPtr pdevInfIntPtr = Marshal.AllocHGlobal(pdevInf);
                Marshal.StructureToPtr(new HID_WIN.SP_DEVICE_INTERFACE_DETAIL_DATA
                {
                    cbSize = Marshal
                   .SizeOf(typeof(
                       HID_WIN.SP_DEVICE_INTERFACE_DETAIL_DATA))
                }, pdevInfIntPtr, false);
                if (SetupDiGetDeviceInterfaceDetail(devInfo, ref deviceInfoData, pdevInfIntPtr, pdevInf, ref pdevInf, null))
                {
                    // The path begins after the 4-byte cbSize field at the head of the detail
                    // buffer.
                    string temp = Marshal.PtrToStringAuto(pdevInfIntPtr + 4);

                    if (temp.IndexOf(MVID) != -1 && temp.IndexOf(PID) != -1)
                    {

                        plist.Add(temp);

                    }
                }
                Marshal.FreeHGlobal(pdevInfIntPtr);
                tempDevInd++;
            }

            SetupDiDestroyDeviceInfoList(devInfo);
            return plist;
        }


        /// <summary>
        /// Closes a handle from CreateFile. The CloseHandle result is ignored, and the message is
        /// logged even when the close fails.
        /// </summary>
        public static void CloseHandleX(IntPtr hObject)
        {

            try
            {

                ResolveParameter(hObject);
                LogBinMsg.getLog().log("#chiusuraportacalendario  calendar");
            }
            catch (Win32Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
            catch (AccessViolationException e)
            {
                LogBinMsg.getLog().writeError(e);
            }
            catch (System.Runtime.InteropServices.SEHException e)
            {
                LogBinMsg.getLog().log("#SEH-ERROR:" + e.ErrorCode);
                LogBinMsg.getLog().writeError(e);
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
            }
        }



    }
}
