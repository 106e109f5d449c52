using System;
using System.IO;
using System.Linq;
using WeldaRex.intelhex;
using Xunit;

namespace Tests.Images
{
    public class IntelHexTests
    {
        private static string Record(int address, int type, params byte[] data)
        {
            byte[] raw = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type }.Concat(data).ToArray();
            byte sum = (byte)(0x100 - raw.Sum(b => b) % 0x100);
            return ":" + BitConverter.ToString(raw.Concat(new[] { sum }).ToArray()).Replace("-", "");
        }

        private static string WriteHex(params string[] lines)
        {
            string fn = Path.GetTempFileName();
            File.WriteAllLines(fn, lines);
            return fn;
        }

        [Fact]
        public void HexFileBecomesKH9210ImageWithChecksum()
        {
            string fn = WriteHex(Record(0, 4, 0, 0), Record(0x0000, 0, 0x01, 0x02, 0x03, 0x04), Record(0x5FE0, 0, 0xAA, 0xBB), Record(0, 1));
            byte[] image = new IntelHexParser(fn, KH9210.MAX_HEX_SIZE).toImageData();

            Assert.Equal(0x6000, image.Length);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF }, image.Take(5).ToArray());
            Assert.Equal(new byte[] { 0xAA, 0xBB }, image.Skip(0x5FE0).Take(2).ToArray());

            KH9210.FillCRC(image);
            ushort sum = KH9210.CalculateChecksum(image, 0, 0x5feb);
            Assert.Equal(sum, BitConverter.ToUInt16(image, 0x5fec));
        }

        [Fact]
        public void BadLinesAndMissingEndAreRejected()
        {
            string good = Record(0x10, 0, 0x55);
            string bad = good.Substring(0, good.Length - 2) + "00";
            Assert.Equal("INVALID_CHECKSUM", Assert.Throws<Exception>(() => new IntelHexParser(WriteHex(bad), 16)).Message);
            Assert.Equal("EndOfFile not found", Assert.Throws<Exception>(() => new IntelHexParser(WriteHex(good), 32).toImageData()).Message);
            Assert.StartsWith("unconfirm_base_addr", Assert.Throws<Exception>(() => new IntelHexParser(WriteHex(Record(0, 4, 0, 1), Record(0, 1)), 32).toImageData()).Message);
        }
    }
}
