/*
 * Holds the process-wide static state that the updater's pages share: the next page to show,
 * device IDs and connection flags, memory addresses, firmware image paths, UI colours and layout
 * numbers. GetEID works out the attached device's edition ID. It tries the dongle first and then
 * the headset, and the first read that succeeds supplies the result and leaves that device's
 * connected flag set. GetEID reads the donglevid/donglepid and headsetvid/headsetpid fields
 * directly, so those must hold real IDs before it is called.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace BarracudaXCFU
{
    public class Common
    {
        public const int FIRMWARE_DELAY = 0;

        public static bool fordummy = true;
        /// <summary>
        /// appContextDevice.OnFormClosed casts this to an int index into its form list; any value
        /// below PageIndex.Close selects a page, and Close or above ends the run.
        /// </summary>
        public static PageIndex NextPage = PageIndex.Close;
        /// <summary>
        /// Joined with a literal backslash, so the path uses the Windows separator.
        /// </summary>
        public static string resfile = Path.GetDirectoryName(Application.ExecutablePath) + "\\DeviceUpdater.resources";
        public static bool fExiting = false;
        public static UpdateInfo updateInfo = null;
        public static Int64 filelen = 0;
        public static UInt16 PACKLEN = 16;
        public static UInt16 PAGESIZE = 4096;
        /// <summary>
        /// FromArgb(int) treats the high byte as alpha, so a packed value below 0x1000000 has alpha
        /// zero; the outer call keeps the RGB and forces alpha to 255.
        /// </summary>
        public static Color lightgray = Color.FromArgb(255, Color.FromArgb(7763574));
        public static bool IsExiting = true;

        public static UInt32 StartAddr = 0;
        public static UInt32 EndAddr = 0;

        public static bool LogEnabled = false;

        public static Boolean DevFWNeedUpdate = true;
        public static Boolean FlashFWNeedUpdate = true;
        /// <summary>
        /// Equality compares only the VID and PID strings, and the bconnect flag (read through
        /// GetDevType) is ignored. String == is ordinal and case-sensitive, so "0A1B" and "0a1b"
        /// are not equal.
        /// </summary>
        public struct VidPid
        {
            private string strVID;
            private string strPID;
            private Boolean bconnect;

            public VidPid(string strVID, string strPID, Boolean bconnect)
            {
                this.strVID = strVID;
                this.strPID = strPID;
                this.bconnect = bconnect;
            }
            /// <summary>
            /// The two-argument form sets the flag to true.
            /// </summary>
            public VidPid(string strVID, string strPID)
            {
                this.strVID = strVID;
                this.strPID = strPID;
                this.bconnect = true;
            }
            public string GetVID()
            { 
                return strVID;
            }
            public string GetPID()
            {
                return strPID;
            }
            public Boolean GetDevType()
            {
                return bconnect;
            }
            public void SetDevType(Boolean bconnect)
            {
                this.bconnect = bconnect;
            }
            public static bool operator ==(VidPid vidPid1, VidPid vidPid2)
            {
                return (vidPid1.strVID == vidPid2.strVID) && (vidPid1.strPID == vidPid2.strPID);
            }

            public static bool operator !=(VidPid vidPid1, VidPid vidPid2)
            {
                return !(vidPid1 == vidPid2);
            }

            /// <summary>
            /// A null or a boxed value of any other type gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is VidPid)
                    return (this == (VidPid)obj);
                else return false;
            }

            /// <summary>
            /// Returns the same value for every instance, which keeps it consistent with Equals
            /// whatever the VID/PID.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }
        }



        /// <summary>
        /// These all start at zero; GetEID widens the dongle and headset pairs to UInt32 for
        /// OpenAVDEV.
        /// </summary>
        public static uint donglevid = 0x0000;
        public static uint donglepid = 0x0000;
        public static uint headsetvid = 0x0000;
        public static uint headsetpid = 0x0000;
        public static uint dongleblvid = 0x0000;
        public static uint dongleblpid = 0x0000;
        public static uint headsetblvid = 0x0000;
        public static uint headsetblpid = 0x0000;


        public static int PAIR_RETRY = 3;


        /// <summary>
        /// GetEID passes these to ReadSerialMEM in pairs: DONGLERAMADDR with DONGLEInteralMEMADDR
        /// for the dongle, and the HEADSET pair for the headset.
        /// </summary>
        public static UInt16 DONGLERAMADDR = 0xC060;
        public static UInt16 HEADSETRAMADDR = 0xB0A0;
        public static UInt16 DONGLEInteralMEMADDR = 0xC42E;
        public static UInt16 HEADSETInternalMEMADDR = 0xB53B;

        /// <summary>
        /// GetEID and appContextDevice.InitializeDevice set these to true; nothing here sets them
        /// back to false.
        /// </summary>
        public static Boolean dongleconnected = false;
        public static Boolean dongleblconnected = false;
        public static Boolean headsetconnected = false;
        public static Boolean dongleneedupdate = false;
        public static Boolean headsetneedupdate = false;
        public static Boolean updateawblfirst = false;


        // Opaque: GDI on Windows ignores alpha, Mono draws a zero-alpha colour invisible.
        //color
        public static Color btnfontcolor = Color.FromArgb(255, Color.FromArgb(0x222222));
        public static Color greendarktheme = Color.FromArgb(255, Color.FromArgb(0x44D62C));

        /// <summary>
        /// ApplicationBase normally ends with a separator, so plain concatenation gives a full
        /// path; appContextDevice deletes these three files when the app exits.
        /// </summary>
        public static string AWDongleFWFile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "AWDongleFW.img";
        public static string AWHeadsetFWFile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "AWHeadsetFW.img";
        public static string AWUSBFWFile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "AWUSBFW.img";

        public static DeviceSolution DevSolution = DeviceSolution.NULL;

        public static bool verlocationset = false;
        public static int hspacebtnbottom = 33;
        public static int wspacebutton = 15;
        public static int logowidth = 130;

        //display string
        public static string curdevver = "";

        //Region Information
        public static byte RegionID =0;
        public static byte total = 0;
        public static byte type = 0;
        public static UInt32 regionsize;

        public static int MAX_RETRY = 10;
        /// <summary>
        /// 0xFF matches GetEID's fallback return, so it means no edition ID has been read.
        /// </summary>
        public static byte DevEID = 0xFF;

        /// <summary>
        /// Returns byte 0 of a two-byte ReadSerialMEM result from the first device that opens and
        /// reads successfully, trying the dongle and then the headset, or 0xFF if neither does.
        /// </summary>
        public static byte GetEID(DeviceInterface device)
        {
            Thread.Sleep(50);

            IntPtr DeviceHandle = IntPtr.Zero;

            DeviceHandle = device.OpenAVDEV((UInt32)donglevid, (UInt32)donglepid);

            if (DeviceHandle != IntPtr.Zero)
            {
                dongleconnected = true;

                Byte[] EID2 = new Byte[2];

                UInt32 CC_Code = 0x7F10;
                UInt16 RamAddress = Common.DONGLERAMADDR;
                UInt16 InternalRAMAddress = Common.DONGLEInteralMEMADDR;


                // If the dongle opens but the read fails, control falls through to the headset
                // probe and dongleconnected stays true.
                if (device.ReadSerialMEM(DeviceHandle, RamAddress, InternalRAMAddress, CC_Code, 1, 5, EID2))
                {
                    return EID2[0];
                }
            }

            // Reached when the dongle is absent or its read failed.
            DeviceHandle = device.OpenAVDEV((UInt32)headsetvid, (UInt32)headsetpid);

            if (DeviceHandle != IntPtr.Zero)
            {
                headsetconnected = true;

                Byte[] EID2 = new Byte[2];

                UInt32 CC_Code = 0x7F10;
                UInt16 RamAddress = Common.HEADSETRAMADDR;
                UInt16 InternalRAMAddress = Common.HEADSETInternalMEMADDR;

                if (device.ReadSerialMEM(DeviceHandle, RamAddress, InternalRAMAddress, CC_Code, 1, 5, EID2))
                {
                    return EID2[0];
                }
            }

            // Both probes failed, so the caller gets the same value DevEID starts with.
            return 0xFF; //not Avnera
        }
    }
}
