// TEMPORARY, removed when branch i3aw (ZENLEVIO.AW_HID_OTA, VELROVIO.AW_MXIC_Image) is merged:
// only the members 002 calls, so the program builds; every call fails as with no receiver.
using System;

namespace ZENLEVIO
{
    public class AW_HID_OTA
    {
        public enum HID_Mode { Remote = 0, Local = 1 }
        public enum HID_Connection_Status { Connected = 0, IS_CONNECT = 0, Disconnect = 1, HID_STATUS_Disconnected = 1 }
        public delegate void HIDUpdateMessageEventHandler(string msg);
        public event HIDUpdateMessageEventHandler onHIDUpdateMessageEvent;
        public bool IS_HID_Connected { get { return false; } }
        public bool IS_Holtek { get { return false; } }
        public bool IS_MXIC { get { return false; } }
        public ushort VID { get { return 0; } }
        public ushort PID { get { return 0; } }
        public void open(ushort vid, ushort pid) { throw new Exception("no receiver"); }
        public void close() { }
        public HID_Mode AW_GET_REMOTE_MODE() { throw new Exception("no receiver"); }
        public HID_Connection_Status AW_GET_REMOTE_CONNECT_STATUS() { throw new Exception("no receiver"); }
        public string AW_GET_CUST_VERSION(bool headset, string image) { throw new Exception("no receiver"); }
        public string AW_READ_EDITION_ID(bool b) { throw new Exception("no receiver"); }
        public void AW_MMI_DELETE_PAIRED_INFO(bool b) { throw new Exception("no receiver"); }
        public void clearAWDongleImage() { }
        public void clearAWHeadsetImage1() { }
        public void clearAWHeadsetImage2() { }
        public void setAWDongleImage(byte[] b) { }
        public void setAWHeadsetImage1(byte[] b) { }
        public bool hasAWImage() { return false; }
        public void update() { throw new Exception("no receiver"); }
        public void update_usb_mxic(byte[] b) { throw new Exception("no receiver"); }
        public int getProgress() { return 0; }
        public string getUpdateStepInfo() { return ""; }
    }
}

namespace VELROVIO
{
    public class AW_MXIC_Image
    {
        public byte[] ImageData;
        public AW_MXIC_Image(string path) { throw new Exception("no image"); }
    }
}
