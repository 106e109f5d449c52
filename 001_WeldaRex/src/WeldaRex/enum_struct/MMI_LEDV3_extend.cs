/*
 * Reads and writes an extended LED settings table: a one-byte record count followed by that many
 * fixed-layout records. Each record holds a 16-bit device status/role mask, status and priority
 * bytes, and three LED settings handled by MMI_LEDV3.T_LED_SETTING. read walks a byte buffer
 * record by record, and toImageData writes the same layout back. Two static helpers convert the
 * role mask to and from a comma-separated list of names, using a caller-supplied code-to-name
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct
{
    public class MMI_LEDV3_extend : IImage
    {
        public byte total_led_setting_number;

        public T_LED_EXTEND_SETTING[] led_setting;

        public static MMI_LEDV3_extend read(byte[] buf)
        {
            MMI_LEDV3_extend data = new MMI_LEDV3_extend();
            using (MemoryStream ms = new MemoryStream(buf))
            {
                BinaryReader br = new BinaryReader(ms);

                data.total_led_setting_number = br.ReadByte();
                // The count is a byte, so a table holds at most 255 records; a buffer shorter than
                // the count requires makes BinaryReader throw EndOfStreamException.
                data.led_setting = new T_LED_EXTEND_SETTING[data.total_led_setting_number];
                for (int i = 0; i < data.led_setting.Length; i++)
                {
                    data.led_setting[i] = T_LED_EXTEND_SETTING.read(br);
                }

                // Leftover bytes are not treated as an error; they are only logged.
                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    Console.WriteLine("[MMI_LEDV3_extend] br.BaseStream.Position=" + br.BaseStream.Position.ToString());
                    Console.WriteLine("[MMI_LEDV3_extend] br.BaseStream.Length=" + br.BaseStream.Length.ToString());
                }

            }
            return data;
        }


        public void loadImage(byte[] data)
        {
            throw new NotSupportedException();
        }

        public List<byte> toImageData()
        {
            List<byte> data = new List<byte>();

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The count is recomputed from the array length so the written header always
                // matches the records that follow.
                total_led_setting_number = (byte)led_setting.Length;
                bw.Write(total_led_setting_number);
                for (int i = 0; i < total_led_setting_number; i++)
                {
                    bw.Write(led_setting[i].toBinary());
                }
                data.AddRange(ms.ToArray());
            }

            return data;
        }

        public class T_LED_EXTEND_SETTING : MMI_LEDV3.T_LED_TABLE_SETTING
        {
            public ushort device_status_and_role;

            public static T_LED_EXTEND_SETTING read(BinaryReader br)
            {
                T_LED_EXTEND_SETTING ret = new T_LED_EXTEND_SETTING();
                // Fields are read in the same order that toBinary writes them. The ushort is read
                // little-endian, while BitConverter writes it in the host's byte order.
                ret.device_status_and_role = br.ReadUInt16();
                ret.led_status = br.ReadByte();
                ret.led_priority = br.ReadByte();
                ret.led1 = MMI_LEDV3.T_LED_SETTING.read(br);
                ret.led2 = MMI_LEDV3.T_LED_SETTING.read(br);
                ret.led3 = MMI_LEDV3.T_LED_SETTING.read(br);

                return ret;

            }

            public byte[] toBinary()
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes(this.device_status_and_role));
                data.Add(this.led_status);
                data.Add(this.led_priority);
                data.AddRange(this.led1.toBinary());
                data.AddRange(this.led2.toBinary());
                data.AddRange(this.led3.toBinary());
                return data.ToArray();
            }

        }

        /// <summary>
        /// Each trimmed name is looked up, and the codes are ORed together; names for 0x0001 and
        /// 0x0004 give 0x0005. A null or blank string returns 0, and an unknown name throws.
        /// </summary>
        public static ushort fromDeviceStatusRole(string status_role_str, Dictionary<UInt16, string> dic_LED3_DEVICE_STATUS_AND_ROLE)
        {
            if (status_role_str == null || status_role_str.Trim().Length == 0) return 0;

            var arry = status_role_str.Split(',');

            var dic = Utils.reverseKV(dic_LED3_DEVICE_STATUS_AND_ROLE);

            UInt16 ret = 0;
            foreach (var _s in arry)
            {
                var s = _s.Trim();

                if (!dic.ContainsKey(s)) throw new Exception("define not found : " + s);

                var data = dic[s];

                ret |= (UInt16)data;
            }

            return ret;
        }

        public static string toDeviceStatusRole(ushort status_role, Dictionary<UInt16, string> dic_LED3_DEVICE_STATUS_AND_ROLE)
        {
            StringBuilder str = new StringBuilder();

            // With no names defined, the raw mask is shown as padded hex; for example, 0x2A
            // becomes "0x002A".
            if (dic_LED3_DEVICE_STATUS_AND_ROLE.Count == 0)
            {
                return "0x" + status_role.ToString("X").PadLeft(4, '0');
            }

            foreach (var kp in dic_LED3_DEVICE_STATUS_AND_ROLE)
            {
                // A key is listed if any of its bits is set in the mask, in dictionary enumeration
                // order. A mask of 0 yields an empty string.
                if ((kp.Key & status_role) > 0)
                {
                    if (str.Length > 0) str.Append(",");
                    str.Append(kp.Value);
                }
            }

            return str.ToString();
        }


        /// <summary>
        /// Returns the stored count from the last read or toImageData, which may differ from the
        /// current array length.
        /// </summary>
        public int getDataCount()
        {
            return this.total_led_setting_number;
        }

    }
}
