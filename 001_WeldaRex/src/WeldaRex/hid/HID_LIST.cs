/*
 * Finds HID device interfaces on Windows through the SetupDi and HidD APIs and sorts them into
 * vendor types. GetHidDeviceAllList walks the present device interfaces and yields their paths,
 * optionally filtered by VID/PID pairs. getCaps opens one path and rejects it unless its usage
 * page fits the IS_Gardavex mode. It then reads attributes, strings and report lengths into an
 * HID_Info that it also stores in the static HID_Infos. GetHidDeviceAllListInfo and
 * GetHidDeviceByType chain these two steps, and the latter then classifies each device by report
 * lengths with getVendorType. getCaps reads IS_Gardavex on each call, so set that flag before
 * enumerating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WeldaRex.hid
{
    public class HID_LIST
    {

        /// <summary>
        /// Holds each device that getCaps accepted, keyed by device path. getCaps overwrites the
        /// entry for a path it reads again. GetHidDeviceByType clears the cache before each scan,
        /// while GetHidDeviceAllListInfo adds to it without clearing.
        /// </summary>
        public static Dictionary<string, HID_Info> HID_Infos = new Dictionary<string, HID_Info>();
        /// <summary>
        /// This is a mode switch. When it is true, getCaps accepts only the Gardavex usage page;
        /// otherwise it accepts only the dock, RTK and 0xFF00 pages.
        /// </summary>
        public static bool IS_Gardavex = false;

        /// <summary>
        /// Holds what getCaps read while it had the device open. The handle is closed before this
        /// object is returned, so a caller must reopen the device through Path.
        /// </summary>
        public class HID_Info
        {
            public string Path;
            public UInt16 VID;
            public UInt16 PID;
            public int VersionNumber;
            public string SerialNumber;
            public string Manufacturer;
            public string Product;

            /// <summary>
            /// Report lengths in bytes from HidP_GetCaps; getVendorType tells the device types
            /// apart only by this pair.
            /// </summary>
            public UInt16 InputReportByteLength;
            public UInt16 OutputReportByteLength;

            /// <summary>
            /// Copies only the identity fields into a new AW_HID_Info; VersionNumber and both
            /// report lengths are not carried over.
            /// </summary>
            public ZENLEVIO.AW_HID_Info to_AW_HID_Info()
            {
                return new ZENLEVIO.AW_HID_Info
                {
                    Path = Path,
                    VID = VID,
                    PID = PID,
                    SerialNumber = SerialNumber,
                    Manufacturer = Manufacturer,
                    Product = Product,
                };
            }
        }



        //D0C37375 - 1141 - D911 - 8E56 - 0002A5D6FC51.hid#vid_276d&pid_1001&mi_00#8&33058d60&0&0000#{ 
        public static HID.VendorType getVendorType(string path)
        {
            // Classifies a path by substrings alone, without opening the device. Checks run in
            // order, and the first whose three tokens all appear wins. IndexOf here is
            // case-sensitive, so a path whose tokens are in upper case matches nothing and yields
            // none.
            if (path.IndexOf("vid_276d") != -1 &&
                path.IndexOf("pid_1001") != -1 &&
                path.IndexOf("mi_00") != -1
                )
            {
                return HID.VendorType.AWTXh;

            }

            if (path.IndexOf("vid_046d") != -1 &&
                path.IndexOf("pid_0acb") != -1 &&
                path.IndexOf("col03") != -1
                )
            {
                return HID.VendorType.RTK;
            }

            if (path.IndexOf("vid_0403") != -1 &&
                path.IndexOf("pid_6030") != -1 &&
                path.IndexOf("mi_01") != -1
                )
            {
                return HID.VendorType.FT260;
            }

            return HID.VendorType.none;
        }

        /// <summary>
        /// True only for VID 0x46D with PID 0x0ACC. getVendorType(HID_Info) tests this before any
        /// report length, so that device is AWTX_enduro whatever its lengths.
        /// </summary>
        public static bool isLogiDock(UInt16 vid, UInt16 pid)
        {

            if (vid == 0x46D && pid == 0x0ACC)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Classifies an opened device by its input/output report lengths, checked in order, where
        /// the first exact match wins. For example 65/65 gives AWTXh, 8/515 gives RTK, 62/62 gives
        /// FT260, 64/64 gives AWTXhm and 64/127 gives AWTX_enduro. Two types share input length 64,
        /// so only the output length splits them, and any other pair gives none.
        /// </summary>
        public static HID.VendorType getVendorType(HID_Info caps)
        {
            if (isLogiDock(caps.VID, caps.PID))
            {
                return HID.VendorType.AWTX_enduro;
            }


            //AWTXh 65 65
            if (caps.InputReportByteLength == HID_Const.InputReportByteLength_AWTXh &&
                caps.OutputReportByteLength == HID_Const.OutputReportByteLength_AWTXh
                )
            {
                return HID.VendorType.AWTXh;

            }

            if (caps.InputReportByteLength == HID_Const.InputReportByteLength_RTK &&
                caps.OutputReportByteLength == HID_Const.OutputReportByteLength_RTK)
            {
                return HID.VendorType.RTK;
            }

            if (caps.InputReportByteLength == HID_Const.InputReportByteLength_FT260 &&
                caps.OutputReportByteLength == HID_Const.OutputReportByteLength_FT260)
            {
                return HID.VendorType.FT260;
            }
            if (caps.InputReportByteLength == HID_Const.InputReportByteLength_AWTXm &&
                caps.OutputReportByteLength == HID_Const.OutputReportByteLength_AWTXm)
            {
                return HID.VendorType.AWTXhm;
            }

            if (caps.InputReportByteLength == HID_Const.InputReportByteLength_AWTX_enduro &&
                caps.OutputReportByteLength == HID_Const.OutputReportByteLength_AWTX_enduro)
            {
                return HID.VendorType.AWTX_enduro;
            }

            return HID.VendorType.none;
        }

        /// <summary>
        /// Returns the paths from an unfiltered scan whose lowercased text contains both the vid_
        /// and pid_ tokens. Matching is by substring, so the tokens may appear anywhere in the
        /// path.
        /// </summary>
        public static List<string> GetHidDeviceList(UInt16 vid, UInt16 pid)
        {
            List<string> lis = GetHidDeviceAllList();
            
            // Formats the id as four lowercase hex digits. For example, 0x46D gives "46D", which
            // is padded to "046D" and becomes "vid_046d", matching the lowercased path it is
            // compared with.
            string VID = "vid_" + ((int)vid).ToString("X").PadLeft(4, '0').ToLower();
            string PID = "pid_" + ((int)pid).ToString("X").PadLeft(4, '0').ToLower();
            List<string> device = new List<string>();

            foreach (string str in lis)
            {
                if (str.ToLower().IndexOf(VID) != -1 &&
                    str.ToLower().IndexOf(PID) != -1
                    )
                {
                    device.Add(str);
                }
            }

            return device;
        }


        /// <summary>
        /// Returns paths in enumeration order. When either array is null, every path is kept.
        /// Otherwise a path is kept once for each index j, up to the shorter array's length, where
        /// vids[j] and pids[j] both equal the ids taken from the path, so a pair listed twice adds
        /// the path twice. Errors are logged, and the paths gathered so far are returned.
        /// </summary>
        public static List<string> GetHidDeviceAllList(UInt16[] vids = null, UInt16[] pids = null)
        {
            List<string> device = new List<string>();
            try
            {
                Guid Hid_guid = Guid.Empty;
                UInt32 index = 0;
                // The HID class GUID drives both the class-device query and the interface
                // enumeration below.
                HID_WIN.HidD_GetHidGuid(ref Hid_guid);
                IntPtr hardwareDeviceInfo = HID_WIN.SetupDiGetClassDevs(
                    ref Hid_guid,
                    0,
                    IntPtr.Zero,
                    HID_WIN.DIGCF.DIGCF_PRESENT | HID_WIN.DIGCF.DIGCF_DEVICEINTERFACE);

                // A zero handle ends the scan at once with an empty list.
                if (hardwareDeviceInfo == IntPtr.Zero)
                {
                    HID_WIN.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
                    return device;
                }

                HID_WIN.SP_DEVICE_INTERFACE_DATA interfaceInfo = new HID_WIN.SP_DEVICE_INTERFACE_DATA
                {

                    cbSize = Marshal.SizeOf(new HID_WIN.SP_DEVICE_INTERFACE_DATA())
                };

                // Asks for one interface per index, starting at 0, until the call returns false
                // past the last one.
                while (HID_WIN.SetupDiEnumDeviceInterfaces(
                    hardwareDeviceInfo,
                   IntPtr.Zero,  // DeviceInfoData,
                   ref Hid_guid,           // HidClassGuid
                    index,
                   ref interfaceInfo)      // ref interfaceInfo
                        )
                {
                    index++;
                    int detailDataBufferSize = 0;

                    // This first call passes no buffer; it only learns the required detail size
                    // through detailDataBufferSize, and its return value is ignored.
                    HID_WIN.SetupDiGetDeviceInterfaceDetail(hardwareDeviceInfo,
                                    ref interfaceInfo, IntPtr.Zero,
                                    0,
                                    ref detailDataBufferSize,
                                    null);

                    // allocating memory based on the size returned in detailDataBufferSize
                    IntPtr detailDataBuffer = Marshal.AllocHGlobal(detailDataBufferSize);

                    // cbSize is the size of the managed struct, not of the allocated buffer.
                    // StructureToPtr places it at the start of the buffer, where the second call
                    // reads it.
                    HID_WIN.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new HID_WIN.SP_DEVICE_INTERFACE_DETAIL_DATA
                    {

                        cbSize = Marshal.SizeOf(typeof(HID_WIN.SP_DEVICE_INTERFACE_DETAIL_DATA))
                    };

                    Marshal.StructureToPtr(detailData, detailDataBuffer, false);
                    if (HID_WIN.SetupDiGetDeviceInterfaceDetail(
                       hardwareDeviceInfo,       // IntPtr DeviceInfoSet,
                        ref interfaceInfo,        // ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
                        detailDataBuffer,        // out SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData,
                        detailDataBufferSize,     // UInt32  DeviceInterfaceDetailDataSize,
                        ref detailDataBufferSize,     //  out UInt32 RequiredSize,
                        null))

                    {
                        // The path text begins right after the 4-byte cbSize field at the start of
                        // the detail data, hence the offset of 4.
                        string devicePath = Marshal.PtrToStringAuto(detailDataBuffer + 4);

                        if (vids == null || pids == null)
                        {
                            device.Add(devicePath);
                            LogBinMsg.getLog().log(devicePath);
                        }
                        else
                        {
                            UInt16 vid, pid;
                            HID_WIN.getVidPidFromPath(devicePath, out vid, out pid);
                            for (int j = 0; j < vids.Length && j < pids.Length; j++)
                            {
                                if (vids[j] == vid && pids[j] == pid)
                                {
                                    device.Add(devicePath);
                                    LogBinMsg.getLog().log(devicePath);
                                }
                            }

                        }

                    }

                    // Freed on each pass, whether or not the detail call succeeded.
                    Marshal.FreeHGlobal(detailDataBuffer);

                }

                // Releases the device info set once enumeration has run out of interfaces.
                HID_WIN.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
            }
            catch (System.ComponentModel.Win32Exception exception2)
            {
                LogBinMsg.getLog().writeError(exception2);
            }
            catch (AccessViolationException access2)
            {
                LogBinMsg.getLog().writeError(access2);
            }
            catch (System.Runtime.InteropServices.SEHException se2)
            {
                LogBinMsg.getLog().log("SEHException.ErrorCode=" + se2.ErrorCode);
            }
            catch (Exception exception1)
            {
                LogBinMsg.getLog().writeError(exception1);
            }

            return device;
        }


        /// <summary>
        /// Opens the path for shared read and write and reads its HID capabilities. It returns null
        /// unless the usage page fits the current IS_Gardavex mode, and only then reads attributes
        /// and strings. Any failure is logged and also yields null. The finally block passes the
        /// handle to CloseHandleX on every path, including the early returns.
        /// </summary>
        public static HID_Info getCaps(string path)
        {
            IntPtr _h = new IntPtr(0);

            try
            {
                _h = HID_WIN.CreateFile(path,
                                                     (uint)(HID_WIN.EFileAccess.GenericRead | HID_WIN.EFileAccess.GenericWrite),
                                                     (uint)(HID_WIN.EFileShare.Read | HID_WIN.EFileShare.Write),
                                                    0,
                                                    (uint)HID_WIN.ECreationDisposition.OpenExisting,
                                                    (uint)HID_WIN.EFileAttributes.Overlapped,
                                                     0);

                if (HID.INVALID_HANDLE_VALUE == _h)
                {
                    LogBinMsg.getLog().log("\tgetCaps=null");
                    return null;
                }

                HID_WIN.HIDP_CAPS caps;
                IntPtr pp;
                // Capabilities come from the preparsed data, which is freed right after
                // HidP_GetCaps fills caps; the return values of these three calls are not checked.
                HID_WIN.HidD_GetPreparsedData(_h, out pp);
                HID_WIN.HidP_GetCaps(pp, out caps);
                HID_WIN.HidD_FreePreparsedData(pp);

                LogBinMsg.getLog().log("\tcaps.Usage=0x" + caps.Usage.ToString("X"));
                LogBinMsg.getLog().log("\tcaps.UsagePage=0x" + caps.UsagePage.ToString("X"));

                // Because this check comes before the entry is stored, a device outside the mode's
                // usage pages never reaches HID_Infos.
                if (IS_Gardavex)
                {
                    if (caps.UsagePage != HID_Const.UsagePage_GARDAVEX)
                    {
                        return null;
                    }
                }
                else
                {
                    if (caps.UsagePage != HID_Const.UsagePage_Enduro_DOCK &&
                        caps.UsagePage != HID_Const.UsagePage_RTK &&
                        caps.UsagePage != HID_Const.UsagePage_HOLTECK)
                    {
                        return null;
                    }
                }

                LogBinMsg.getLog().log("\tcaps.InputReportByteLength=" + caps.InputReportByteLength);
                LogBinMsg.getLog().log("\tcaps.OutputReportByteLength=" + caps.OutputReportByteLength);

                HID_WIN.HIDD_ATTRIBUTES HIDD;
                HID_WIN.HidD_GetAttributes(_h, out HIDD);

                LogBinMsg.getLog().log("\tattributes.VendorID=0x" + HIDD.VendorID.ToString("X"));
                LogBinMsg.getLog().log("\tattributes.ProductID=0x" + HIDD.ProductID.ToString("X"));


                // Each string is read into a 4093-byte buffer and decoded as UTF-16; when the call
                // fails, the field stays an empty string rather than null.
                IntPtr HidSerial = Marshal.AllocHGlobal(4093);
                String SerialNumber = "";
                if (HID_WIN.HidD_GetSerialNumberString(_h, HidSerial, 4093))
                {
                    SerialNumber = Marshal.PtrToStringUni(HidSerial);
                }
                Marshal.FreeHGlobal(HidSerial);
                LogBinMsg.getLog().log("\tSerialNumberString=" + SerialNumber);

                IntPtr HidManufacturer = Marshal.AllocHGlobal(4093);
                String Manufacturer = "";
                if (HID_WIN.HidD_GetManufacturerString(_h, HidManufacturer, 4093))
                {
                    Manufacturer = Marshal.PtrToStringUni(HidManufacturer);
                }
                Marshal.FreeHGlobal(HidManufacturer);
                LogBinMsg.getLog().log("\tManufacturerString=" + Manufacturer);

                IntPtr HidProduct = Marshal.AllocHGlobal(4093);
                String Product = "";
                if (HID_WIN.HidD_GetProductString(_h, HidProduct, 4093))
                {
                    Product = Marshal.PtrToStringUni(HidProduct);
                }
                Marshal.FreeHGlobal(HidProduct);
                LogBinMsg.getLog().log("\tProductString=" + Product);


                // The entry is stored in HID_Infos before its fields are set; it is the same
                // object, so the cached entry ends up with the same values.
                HID_Info info = new HID_Info();
                HID_Infos[path] = info;
                info.Path = path;
                info.VID = HIDD.VendorID;
                info.PID = HIDD.ProductID;
                info.VersionNumber = HIDD.VersionNumber;
                info.Manufacturer = Manufacturer;
                info.Product = Product;
                info.SerialNumber = SerialNumber;


                // The report lengths are narrowed to UInt16 to fit HID_Info.
                info.InputReportByteLength = (UInt16)caps.InputReportByteLength;
                info.OutputReportByteLength = (UInt16)caps.OutputReportByteLength;


                return info;


            }
            catch (System.ComponentModel.Win32Exception exception2)
            {
                LogBinMsg.getLog().writeError(exception2);

            }
            catch (AccessViolationException access2)
            {
                LogBinMsg.getLog().writeError(access2);

            }
            catch (System.Runtime.InteropServices.SEHException se2)
            {
                LogBinMsg.getLog().log("SEHException.ErrorCode=" + se2.ErrorCode);

            }
            catch (Exception exception1)
            {
                LogBinMsg.getLog().writeError(exception1);


            }
            finally
            {
                HID_WIN.CloseHandleX(_h);
            }

            return null;
        }


        /// <summary>
        /// Runs the same scan as GetHidDeviceByType but without the keyboard and vendor-type
        /// checks. Each path whose short id is not null, does not start with VID=8087 and is
        /// accepted by getCaps becomes one HID_Info. HID_Infos is not cleared here.
        /// </summary>
        public static List<HID_Info> GetHidDeviceAllListInfo(UInt16[] vids = null, UInt16[] pids = null)
        {
            List<HID_Info> device = new List<HID_Info>();
            List<string> alls = GetHidDeviceAllList(vids, pids);
            foreach (string dev in alls)
            {
                string id = HID_WIN.getShortID(dev);

                if (id == null)
                {
                    continue;
                }

                LogBinMsg.getLog().log("id=" + id);
                // Ids beginning with VID=8087 are dropped before getCaps opens them.
                if (id.StartsWith("VID=8087"))
                {
                    LogBinMsg.getLog().log("\tskip");
                    continue;
                }

                HID_Info info = getCaps(dev);

                if (info == null)
                {
                    continue;
                }
                device.Add(info);



            }
            return device;
        }




        // key=id   ,value=Manufacturer
        public static Dictionary<string, string> GetHidDeviceByType(HID.VendorType vt_filter = HID.VendorType.none, 
            UInt16[] vids = null, UInt16[] pids = null)
        {

            // The result is keyed by device path, and each value is the type name, a space and the
            // short id; for example, a device typed RTK with id X gives "RTK X". HID_Infos is
            // cleared first, so afterwards it holds every device getCaps accepted in this scan,
            // including those the keyboard or type checks later drop. Exceptions reach the caller.
            try
            {
                HID_Infos.Clear();
                Dictionary<string, string> result = new Dictionary<string, string>();
                List<string> alls = GetHidDeviceAllList(vids, pids);
                List<string> Productstring = new List<string>();
                foreach (string devicePath in alls)
                {
                    string id = HID_WIN.getShortID(devicePath);

                    if (id == null)
                    {
                        continue;
                    }

                    LogBinMsg.getLog().log("id=" + id);
                    if (id.StartsWith("VID=8087"))
                    {
                        LogBinMsg.getLog().log("\tskip");
                        continue;
                    }

                    HID_Info info = getCaps(devicePath);

                    if (info == null)
                    {
                        continue;
                    }

                    // Devices whose product string contains "keyboard" in any casing are dropped.
                    if (info.Product != null)
                    {
                        if (info.Product.ToLower().IndexOf("keyboard") != -1)
                        {
                            continue;
                        }
                    }

                    LogBinMsg.getLog().log("\tInputReportByteLength=" + info.InputReportByteLength);
                    LogBinMsg.getLog().log("\tOutputReportByteLength=" + info.OutputReportByteLength);

                    HID.VendorType vt_get = getVendorType(info);

                    // Devices of no known type are dropped; a vt_filter of none then accepts every
                    // known type, while any other value keeps only that type.
                    if (vt_get == HID.VendorType.none)
                    {
                        continue;
                    }

                    if (vt_filter != HID.VendorType.none && vt_filter != vt_get)
                    {
                        continue;
                    }

                    LogBinMsg.getLog().log("\ttype=" + vt_get.ToString());
                    LogBinMsg.getLog().log("\tpath=" + devicePath);

                    string dis = vt_get.ToString();
                    result[devicePath] = dis + " " + id;
                    Productstring.Add(id);

                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }

        }


    }
}
