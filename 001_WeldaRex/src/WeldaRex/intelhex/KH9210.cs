/*
 * Computes a 16-bit sum over a 24K image and stores that sum inside the image.
 */
namespace WeldaRex.intelhex
{
    using System;

    public class KH9210
    {
        public const ushort OSC_ADDR = 0xfc21;      // 64545
        public const byte READ_CODE_SPACE = 160;    // 0xA0
        public const byte READ_DATA_SPACE = 0xa1;   // 161
        public const int MAX_HEX_SIZE = 0x6000;     // 24576
        public const byte WRITE_CODE_SPAECE_PARALLEL = 0x25; // 37
        public const byte WRITE_CODE_SPACE_SERIAL = 0x20;    // 32
        public const byte WRITE_DATA_SPACE_SERIAL = 0x21;    // 33

        public static byte[] FillCRC(byte[] bytesLoad)
        {
            if (MAX_HEX_SIZE != bytesLoad.Length)
            {
                throw new Exception("data not 24K");
            }
            // Sums bytes 0 to 0x5FEB, with the last pair starting at 0x5FEA. The result is written
            // low byte first into 0x5FEC and 0x5FED, just past the summed range, so storing it
            // does not change what is summed. The array is changed in place and also returned.
            ushort num = CalculateChecksum(bytesLoad, 0, 0x5feb);
            bytesLoad[0x5fec] = (byte) (num & 0xff);
            bytesLoad[0x5fed] = (byte) (num >> 8);
            return bytesLoad;
        }

        public static ushort CalculateChecksum(byte[] Src, int startIndex = 0, int Length = 0x5feb)
        {
            if ((startIndex + Length) > Src.Length)
            {
                throw new Exception("cal check sum exceed length");
            }
            uint num = 0;
            uint num3 = 0;
            // Each step adds a little-endian 16-bit word, so the bytes 34 12 add 0x1234.
            for (int i = startIndex; i < (startIndex + Length); i += 2)
            {
                uint num5 = Src[i];
                num3 = (uint) ((Src[i + 1] << 8) | num5);
                num += num3;
            }
            // Carries above 16 bits are folded back in until none remain, so 0x12345 becomes
            // 0x2346.
            while (num > 0xffff)
            {
                num = (num >> 0x10) + (num & 0xffff);
            }
            return (ushort) num;
        }
    }
}
