namespace WeldaRex
{
    /// <summary>
    /// Link signal strengths (dBm) the headset reports: to the phone (AP) and between the earbuds (PTP).
    /// </summary>
    public class RSSI
    {
        public sbyte Left_AP_RSSI;
        public sbyte Right_AP_RSSI;
        public sbyte Left_PTP_RSSI;
        public sbyte Right_PTP_RSSI;

        public override string ToString()
        {
            return "L_AP=" + Left_AP_RSSI + " R_AP=" + Right_AP_RSSI + " L_PTP=" + Left_PTP_RSSI + " R_PTP=" + Right_PTP_RSSI;
        }
    }
}
