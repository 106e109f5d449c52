using System;
using WeldaRex;

namespace DRABETRA
{
    /// <summary>
    /// Reply to CMD_SEND_CBC2_RAW_MANUAL: one block for each side, the right side first. A block is
    /// [status][len][data (len)], so a reply with both sides empty is 4 bytes. Methods taking
    /// is_right read the right (true) or the left (false) block.
    /// </summary>
    public class CBC2_RX_DATA
    {
        private byte[] _raw;
        private byte[][] _data = new byte[2][];
        private byte[] _status = new byte[2];

        public CBC2_RX_DATA(byte[] rx)
        {
            _raw = rx;
            int pos = 0;
            for (int side = 0; side < 2; side++)
            {
                if (pos + 2 > rx.Length)
                {
                    throw new Exception("CBC2 reply too short: " + BitConverter.ToString(rx));
                }
                _status[side] = rx[pos];
                int len = Math.Min(rx[pos + 1], rx.Length - pos - 2);
                _data[side] = new byte[len];
                Array.Copy(rx, pos + 2, _data[side], 0, len);
                pos += 2 + len;
            }
        }

        public byte getStatus(bool is_right)
        {
            return _status[is_right ? 0 : 1];
        }

        public byte[] getData(bool is_right)
        {
            return _data[is_right ? 0 : 1];
        }

        /// <summary>
        /// Six address bytes, lowest first, shown as text most significant first.
        /// </summary>
        public string getBdAddr(bool is_right)
        {
            byte[] d = getData(is_right);
            if (d.Length < 6) { return ""; }
            byte[] addr = new byte[6];
            Array.Copy(d, addr, 6);
            return Utils.getBdAddrText(addr);
        }

        /// <summary>
        /// Battery voltage in mV, two bytes little-endian; -1 when the side did not answer.
        /// </summary>
        public int getBatVoltage(bool is_right)
        {
            byte[] d = getData(is_right);
            if (d.Length < 2) { return -1; }
            return BitConverter.ToUInt16(d, 0);
        }

        public string getDeviceName(bool is_right)
        {
            return Utils.getASCII(getData(is_right));
        }

        public string getCustmerVersion(bool is_right)
        {
            return Utils.toVersionText(getData(is_right));
        }

        public string getDataHexStr(bool is_right)
        {
            return BitConverter.ToString(getData(is_right)).Replace("-", "");
        }
    }
}
