/*
 * Parses a BLE advertising payload into a T_ADV_POP_DATA_S record. read first hands the raw bytes
 * to getAdvDataManufacturerSpecificData, which walks the length-type-value structures and returns
 * the content of the first one of type 0xff. read then checks the two-byte 0x4c/0x00 prefix and
 * decodes the remaining fixed fields in order, returning null whenever a step fails. ToString
 * formats the decoded battery, status and address fields for display.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex.ble112
{
    public class T_ADV_POP_DATA_S
    {
        public byte manu_id_L;
        public byte manu_id_H;

        public byte aix_w;
        public byte aix_x;
        public byte aix_y;
        public byte aix_z;
        public byte aix_n;
        /// <summary>
        /// Holds the six address bytes after read has passed them through Utils.getReverseCopy.
        /// </summary>
        public byte[] grs_addr;// Big-Endian
        public byte reserved_1;
        public byte reserved_2;
        public byte BAT_h;
        public byte BAT_b;
        /// <summary>
        /// ToString names 0xaf as Open and 0x09 as Close, and prints nothing for any other value.
        /// </summary>
        public byte status;
        public byte crc;


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Device (" + BAT_h + "%), ");
            sb.Append("ChargingBox (" + BAT_b + "%), ");
            sb.Append(status == 0xaf ? "Open" : "");
            sb.Append(status == 0x09 ? "Close" : "");
            // grs_addr must be set, as read does, because BitConverter.ToString throws on null.
            sb.Append("grs_addr=" + BitConverter.ToString(grs_addr));
            return sb.ToString();
        }


        public static T_ADV_POP_DATA_S read(byte[] data)
        {
            data = getAdvDataManufacturerSpecificData(data);
            // 19 bytes cover every field: 2 id + 5 aix + 6 address + 2 reserved + 2 battery +
            // status + crc. Any bytes past that are ignored.
            if (data == null || data.Length < 19)
            {
                return null;
            }

            T_ADV_POP_DATA_S popData = new T_ADV_POP_DATA_S();
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                popData.manu_id_L = reader.ReadByte();
                popData.manu_id_H = reader.ReadByte();

                // The company id is stored low byte first, so the accepted pair is 0x4c then 0x00.
                // Any other value returns null.
                if (popData.manu_id_L != 0x4c || popData.manu_id_H != 0x00)
                {
                    return null;
                }

                popData.aix_w = reader.ReadByte();
                popData.aix_x = reader.ReadByte();
                popData.aix_y = reader.ReadByte();
                popData.aix_z = reader.ReadByte();
                popData.aix_n = reader.ReadByte();
                popData.grs_addr = reader.ReadBytes(6);
                popData.grs_addr = Utils.getReverseCopy(popData.grs_addr);
                popData.reserved_1 = reader.ReadByte();
                popData.reserved_2 = reader.ReadByte();
                // The top bit is dropped and the rest is clamped below, so 0xE4 gives 0x64 = 100,
                // and 0x7F (127) becomes 100.
                popData.BAT_h = (byte)(reader.ReadByte() & 0x7F);//0~100%
                popData.BAT_b = (byte)(reader.ReadByte() & 0x7F);//0~100%
                popData.status = reader.ReadByte();
                popData.crc = reader.ReadByte();

                if (popData.BAT_h > 100)
                {
                    popData.BAT_h = 100;
                }

                if (popData.BAT_b > 100)
                {
                    popData.BAT_b = 100;
                }
            }
            return popData;
        }

        public static byte[] getAdvDataManufacturerSpecificData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                while (true)
                {
                    // Each structure starts with a length byte that counts the type byte plus the
                    // content. A zero length is skipped as padding.
                    byte dataLen = reader.ReadByte();
                    if (dataLen == 0)
                    {
                        if (reader.BaseStream.Position == reader.BaseStream.Length)
                        {
                            break;
                        }
                        continue;
                    }
                    // An end check comes before every read, so input that ends after any structure
                    // stops the loop instead of throwing.
                    if (reader.BaseStream.Position == reader.BaseStream.Length)
                    {
                        break;
                    }
                    byte dataType = reader.ReadByte();
                    // ReadBytes returns fewer bytes when the declared length runs past the end.
                    // read's length check then rejects a short result.
                    byte[] dataContent = reader.ReadBytes(dataLen - 1);
                    // Example: 02 01 06 05 FF 4C 00 AA BB skips the type 0x01 structure and
                    // returns 4C 00 AA BB.
                    if (dataType == 0xff)
                    {
                        return dataContent;
                    }
                    if (reader.BaseStream.Position == reader.BaseStream.Length)
                    {
                        break;
                    }
                }
            }
            return null;
        }


    }
}
