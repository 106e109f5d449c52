using System;

namespace WeldaRex
{
    /// <summary>
    /// CRC-16 with polynomial 0x1021, start value 0, no reflection and no final XOR
    /// ("123456789" gives 0x31C3).
    /// </summary>
    public class Crc16
    {
        private static readonly ushort[] TABLE = makeTable();

        private static ushort[] makeTable()
        {
            ushort[] table = new ushort[256];
            for (int n = 0; n < 256; n++)
            {
                ushort value = (ushort)(n << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x8000) != 0 ? (ushort)((value << 1) ^ 0x1021) : (ushort)(value << 1);
                }
                table[n] = value;
            }
            return table;
        }

        public static ushort ComputeCRC16(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc = (ushort)((crc << 8) ^ TABLE[(crc >> 8) ^ b]);
            }
            return crc;
        }
    }
}
