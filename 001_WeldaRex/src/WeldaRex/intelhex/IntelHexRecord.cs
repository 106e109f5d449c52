/*
 * Parses one Intel HEX line into its count, address, type, data and checksum fields. The line is
 * rejected if the stored checksum differs from the one computed from those fields.
 */
namespace WeldaRex.intelhex
{
    using System;

    public class IntelHexRecord
    {
        public ushort Address;
        public byte Byte_count;
        public byte Checksum;
        public byte[] Data;
        public byte Record_type;

        public IntelHexRecord(string line)
        {
            // Surrounding whitespace is dropped first, so a blank line fails the start-code check.
            line = line.Trim();
            if (!line.StartsWith(":"))
            {
                throw new Exception("MISSING_START_CODE");
            }
            line = line.Substring(1);
            if ((line.Length % 2) != 0)
            {
                throw new Exception("INVALID_LINE");
            }
            try
            {
                // The bytes are read by position: count, address high, address low, type,
                // Byte_count data bytes, then the checksum. A line too short for its count throws
                // inside the try and is reported as PARSE_FAIL. Bytes past the checksum are
                // ignored.
                byte[] src = Utils.fromStr(line);
                this.Byte_count = src[0];
                // On a little-endian host this swap makes src[1] the high byte, so the bytes 01 00
                // give 0x0100.
                this.Address = BitConverter.ToUInt16(new byte[] { src[2], src[1] }, 0);
                this.Record_type = src[3];
                this.Data = new byte[this.Byte_count];
                Array.Copy(src, 4, this.Data, 0, this.Data.Length);
                this.Checksum = src[4 + this.Byte_count];
            }
            catch (Exception exception)
            {
                throw new Exception("PARSE_FAIL=" + exception.Message);
            }
            if (this.checkSum() != this.Checksum)
            {
                throw new Exception("INVALID_CHECKSUM");
            }
        }

        private byte checkSum()
        {
            byte num = this.Byte_count;
            num += this.Record_type;
            byte[] bytes = BitConverter.GetBytes(this.Address);
            num += bytes[0];
            num += bytes[1];
            for (int i = 0; i < this.Data.Length; i++)
            {
                num += this.Data[i];
            }
            // This is the two's complement of the byte sum, wrapping at 256. For example, count
            // 02, address 0000, type 00 and data 12 34 sum to 0x48, which gives 0xB8.
            return (byte) (~num + 1);
        }

        /// <summary>
        /// Produces text such as [2][0x0][0][12-34][0xB8], which the parser prints for type 3
        /// records.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("[" + this.Byte_count.ToString() + "]");
            builder.Append("[0x" + this.Address.ToString("X") + "]");
            builder.Append("[" + this.Record_type.ToString() + "]");
            builder.Append(string.Concat(new object[] { "[", BitConverter.ToString(this.Data), "]" }));
            builder.Append("[0x" + this.Checksum.ToString("X") + "]");
            return builder.ToString();
        }
    }
}
