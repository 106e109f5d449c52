using System;
using System.Text;

namespace WeldaRex
{
    /// <summary>
    /// One Bluetooth inquiry result the device reports (event type 14): the found device's address,
    /// class of device, RSSI and name. Data layout after the frame prefix: task, level, status, BD
    /// address (6 bytes, little-endian), class of device (3 bytes), RSSI (signed), name (ASCII).
    /// </summary>
    public class T_GAP_INQUIRY_RESULT_INFO
    {
        public byte[] bd_addr = new byte[6];
        public uint cod;
        public sbyte rssi;
        public string name = "";

        /// <summary>
        /// Returns null when the data is too short to hold address, class and RSSI.
        /// </summary>
        public static T_GAP_INQUIRY_RESULT_INFO read(byte[] data)
        {
            if (data == null || data.Length < 13)
            {
                return null;
            }
            T_GAP_INQUIRY_RESULT_INFO r = new T_GAP_INQUIRY_RESULT_INFO();
            Array.Copy(data, 3, r.bd_addr, 0, 6);
            r.cod = (uint)(data[9] | (data[10] << 8) | (data[11] << 16));
            r.rssi = (sbyte)data[12];
            r.name = Encoding.ASCII.GetString(data, 13, data.Length - 13).TrimEnd('\0');
            return r;
        }

        public string BD_ADDR
        {
            get
            {
                byte[] b = (byte[])bd_addr.Clone();
                Array.Reverse(b);
                return BitConverter.ToString(b).Replace("-", ":");
            }
        }

        public override string ToString()
        {
            return BD_ADDR + " COD=0x" + cod.ToString("X6") + " RSSI=" + rssi + " NAME=" + name;
        }
    }
}
