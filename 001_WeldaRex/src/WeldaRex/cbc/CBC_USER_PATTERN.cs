using System;
using System.Collections.Generic;
using System.IO;

namespace WeldaRex.cbc
{
	/// <summary>
	/// CBC pattern
	/// </summary>
    public class CBC_USER_PATTERN
    {
        /// <summary>
        /// P_SPEED command option
        /// </summary>
        public const byte CBC_CMD_OPT_1 = 0xA2;
        /// <summary>
        /// Direct tx command option
        /// </summary>
        public const byte CBC_CMD_OPT_2 = 0xC2;
        /// <summary>
        /// Byte[0] Tolal command line
        /// </summary>
        public byte index;
        /// <summary>
        /// Bytes[2:1] start_delay_time,Unit 10 slot->Resolution=6.25ms*10
        /// </summary>
        public UInt16 start_delay_time;
        /// <summary>
        /// Bytes[4:3] end_delay_time,Unit 10 slot->Resolution=6.25ms*10
        /// </summary>
        public UInt16 end_delay_time;
        /// <summary>
        /// Byte[5] 0= disable,other value could do adaptive off , unit is 10 slot =>delay 6.25ms*10
        /// </summary>
        public byte adap_auto_off;
        /// <summary>
        /// Byte[6] cmd_len ( 128 mean need append CRC0)
        /// </summary>
        public byte cmd_len;
        /// <summary>
        /// Byte[7]Description length
        /// </summary>
        public byte cmd_desc_len;
        /// <summary>
        /// Byte[8] Command type
        /// </summary>
        public byte cmd_option;
        /// <summary>
        /// Byte[16:9] command operation option
        /// </summary>
        public byte[] cbc_cmd=new byte[8];
        /// <summary>
        /// Byte[40:17] CBC Description;written padded to the fixed length of 24 bytes
        /// </summary>
        public byte[] cbc_description=new byte[24];
        /// <summary>
        /// PC file this. parameter do not save to Flash memory
        /// </summary>
        /// 
        public bool is_append_crc;
        public byte crc8;

        /// <summary>
        /// Create an item
        /// </summary>
        public CBC_USER_PATTERN()
        {
        }
        /// <summary>
        /// convert bytes to struct
        /// </summary>
        /// <param name="buf"></param>
        public CBC_USER_PATTERN(byte[] buf)
        {
            using (var reader=new BinaryReader(new MemoryStream(buf)))
            {
                // Byte 0 (index) is skipped, so index keeps its default of 0 after parsing.
                reader.ReadByte();
                start_delay_time = reader.ReadUInt16();
                end_delay_time = reader.ReadUInt16();
                adap_auto_off = reader.ReadByte();
                cmd_len = reader.ReadByte();
                cmd_desc_len = reader.ReadByte();
                cmd_option = reader.ReadByte();
                cbc_cmd= reader.ReadBytes(8);
                cbc_description = reader.ReadBytes(24);
                // The field is padded to 24 bytes; the description is its first cmd_desc_len.
                Array.Resize(ref cbc_description, cmd_desc_len);
                // Only the two known options are accepted, matching CBC_CMD_OPT_1 and
                // CBC_CMD_OPT_2. Anything else, such as erased flash, is treated as no record.
                if(cmd_option!=0xA2&&cmd_option!=0xC2) {
                    throw new Exception("no_data"); 
                }

                //apply crc8
                if ((cmd_len & 0x80) > 0) {
                    is_append_crc = true;
                    // Bit 7 of cmd_len only marks the appended CRC, so it is cleared here. The
                    // remaining 0..127 is used as the count of command bytes.
                    this.cmd_len &= 0x7f;
                    // The CRC byte is the last command byte, so with the 0x80 flag set and a
                    // stored length of 5, bytes 0..3 are the command and byte 4 is the CRC.
                    crc8 = cbc_cmd[cmd_len - 1];
                    byte[] buf2 = new byte[cmd_len - 1];
                    Array.Copy(cbc_cmd, buf2, buf2.Length);
                    this.cbc_cmd = buf2;
                } else {
                    byte[] buf2 = new byte[cmd_len];
                    Array.Copy(cbc_cmd, buf2, cmd_len);
                    this.cbc_cmd = buf2;
                }
            }
        }
        /// <summary>
        /// Create to raw Output
        /// </summary>
        /// <returns></returns>
        public byte[] toBytes()
        {
            List<byte> FirstListData = new List<byte>();
            // The CRC and the padding go into local copies, so the fields keep what was set and
            // toBytes can be called again.
            byte[] cbc_cmd = this.cbc_cmd;
            byte[] cbc_description = this.cbc_description;
            //if append crc, please append after this statement
            if(this.is_append_crc)
            {
                // Only the low byte of the CRC16 is kept, taken as the first byte of
                // BitConverter's little-endian output.
                UInt16 ret = Crc16.ComputeCRC16(cbc_cmd);
                crc8 = BitConverter.GetBytes(ret)[0];
                List<byte> lisdata = new List<byte>();
                lisdata.AddRange(cbc_cmd);
                lisdata.Add(crc8);
                cbc_cmd = lisdata.ToArray();
            }
            
            if(cbc_cmd.Length==0)
            {
                throw new Exception("CBC command can not be empty");
            }
            if (cbc_description.Length == 0)
            {
                throw new Exception("CBC Description can not be empty");
            }
            // These checks run after the CRC is appended, so with CRC on, at most 7 command bytes
            // fit in the 8-byte field.
            if (cbc_cmd.Length>8)
            {
                throw new Exception("CBC command exceed length 8");
            }
            // Descriptions are limited to 20 bytes even though the field is padded to 24.
            if (cbc_description.Length > 20)
            {
                throw new Exception("CBC Description exceed length 20");
            }
            /*****Process CBC cmd  ***/
            
            
            cmd_len = (byte)cbc_cmd.Length;
             if(this.is_append_crc) {
                cmd_len |= 0x80;
            }
            cmd_desc_len = (byte)this.cbc_description.Length;
            
            // Pads to the fixed field sizes so the record is always 41 bytes: 1 + 2 + 2 + 1 + 1 +
            // 1 + 1 + 8 + 24.
            cbc_cmd = Utils.fillZero(cbc_cmd,8);
			cbc_description = Utils.fillZero(cbc_description, 24);
            
            FirstListData.Add(this.index);
            // BitConverter follows machine byte order, little-endian on Windows, so the delay
            // times are written low byte first. BinaryReader reads them back in that order.
            FirstListData.AddRange(BitConverter.GetBytes(start_delay_time));
            FirstListData.AddRange(BitConverter.GetBytes(end_delay_time));
            FirstListData.Add(adap_auto_off);
            FirstListData.Add(cmd_len);
            FirstListData.Add(cmd_desc_len);
            FirstListData.Add(cmd_option);
            FirstListData.AddRange(cbc_cmd);
            FirstListData.AddRange(cbc_description);
            
            return FirstListData.ToArray();
        }
    }
}
