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
        /// Connected, IS_CONNECT and HID_STATUS_Disconnected name the same value: 002, the only
        /// user of HID_STATUS_Disconnected, takes it as "the headset answers" (FormAWUpdate goes on
        /// to read the headset's version on it, FormResetDH waits for IS_CONNECT).
        /// </summary>
        public enum HID_Connection_Status : int
        {
            Connected = 0,
            IS_CONNECT = 0,
            HID_STATUS_Disconnected = 0,
            Disconnect = 1,
        }
    }
}
