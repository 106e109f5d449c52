namespace ZENLEVIO
{
    public partial class AW_HID_OTA
    {
        /// <summary>
        /// Remote and Mobile name the same value: the dongle forwards commands to the headset.
        /// </summary>
        public enum HID_Mode : int
        {
            Remote = 0,
            Mobile = 0,
            Local = 1,
        }

        /// <summary>
        /// Connected and IS_CONNECT name the same value, as do Disconnect and HID_STATUS_Disconnected.
        /// </summary>
        public enum HID_Connection_Status : int
        {
            Connected = 0,
            IS_CONNECT = 0,
            Disconnect = 1,
            HID_STATUS_Disconnected = 1,
        }
    }
}
