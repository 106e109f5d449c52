using System;

namespace WeldaRex
{
    /// <summary>
    /// One frame from the device as ResBinParser decodes it: header fields, text and raw bytes.
    /// </summary>
    public class ResMessage
    {
        public string header = "";
        public string msg = "";
        public string msg_fixed_log = "";
        public byte[] raw_data = new byte[0];
        public byte event_type;
        public byte task;
        public byte task_level;
        public byte sequence_number;
        public FrameFlag ffalg = FrameFlag.none;
        public MMI_P2P_STATE state;
        public MMI_P2P_STATE[] state_profile;
        public MMI_P2P_STATE[] state_all_279;
        public string threadField; // status text DeviceObj.reportMsg raises (DeviceObj.Receive.cs)

        /// <summary>
        /// The frame after its 10-byte prefix (task, level, then data), or null when nothing follows it.
        /// </summary>
        public byte[] getData()
        {
            if (raw_data == null || raw_data.Length <= 10)
            {
                return null;
            }
            byte[] data = new byte[raw_data.Length - 10];
            Array.Copy(raw_data, 10, data, 0, data.Length);
            return data;
        }

        public ResMessage copy()
        {
            return (ResMessage)MemberwiseClone();
        }
    }
}
