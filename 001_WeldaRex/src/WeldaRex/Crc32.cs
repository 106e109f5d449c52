using System;

namespace WeldaRex
{
    /// <summary>
    /// CRC-32 as the STM32 CRC unit computes it: polynomial 0x04C11DB7, no reflection, no final
    /// XOR; with start value 0xFFFFFFFF this is CRC-32/MPEG-2 ("123456789" gives 0x0376E6E7).
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] TABLE = makeTable();

        private static uint[] makeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint value = n << 24;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x80000000) != 0 ? (value << 1) ^ 0x04C11DB7 : value << 1;
                }
                table[n] = value;
            }
            return table;
        }

        public static uint crc32_mpeg2(byte[] data, uint crc = 0xFFFFFFFF)
        {
            foreach (byte b in data)
            {
                crc = (crc << 8) ^ TABLE[(crc >> 24) ^ b];
            }
            return crc;
        }

        /// <summary>The low 16 bits of crc32_mpeg2, for the 16-bit checksum fields of image headers.</summary>
        public static ushort crc32_LSB16(byte[] data, uint crc = 0xFFFFFFFF)
        {
            return (ushort)(crc32_mpeg2(data, crc) & 0xFFFF);
        }
    }
}
