/*
 * Decodes efuse contents into named fields. Efuse data is held as a bit string in which each byte
 * contributes its bits lowest first; getEfuseTable loads the chip's JSON field layout, found by
 * chip id, and fills in each field's value from that string. readEfuse builds the same kind of bit
 * string straight from device registers, and bytes2BitStr and bitStr2Bytes convert between bytes
 * and that form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TinyJson;
using WeldaRex.enum_struct.efuse;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.enum_struct.efuse
{
    public class EfuseTable
    {
        public int version;
        public string protocol;
        public int efuse_bits;
        public string comment;
        public List<RegisterDefinition> register_definitions;
        public List<FieldDefinition> field_definitions;

        public static EfuseTable getEfuseTable(uint chip_id ,byte[] data) {
            return getEfuseTable(chip_id, bytes2BitStr(data));
        }

        public static EfuseTable getEfuseTable(uint chip_id, string bit_str) {
            var table = FullImageFindXML.findJSON_efuse(chip_id).FromJson<EfuseTable>();
            foreach (var f in table.field_definitions)
            {
                // Each field takes size bits starting at ef_pos_lsb; Substring throws if the field
                // runs past the end of the string.
                var _field = bit_str.Substring(f.ef_pos_lsb, f.size);
                var _list = _field.ToArray();
                // Reversing turns the lowest-first slice into normal binary text, e.g. slice 1010
                // becomes 0101, value 5.
                Array.Reverse(_list);
                _field = new string(_list);
                f.value_binary = _field;
                // A signed field with its top bit set is extended with ones to 32 bits, so slice
                // 0111 (text 1110) gives -2 and hex 0xFFFFFFFE.
                if (f.use_two_s_complement && _field[0]=='1')
                {
                    int c = Convert.ToInt32(_field.PadLeft(32, '1'), 2);
                    f.value_dec = c; //dec
                    f.value_hex = "0x" + c.ToString("X");
                }
                else
                {
                    uint c = Convert.ToUInt32(_field, 2);
                    f.value_dec = (int)c; //dec
                    f.value_hex = "0x" + c.ToString("X");
                }

            }
            return table;
        }

        public FieldDefinition getFieldDefinition(string field_name)
        {
            foreach (var f in this.field_definitions)
            {
                // The first field with an exactly matching, case-sensitive name is returned.
                if (f.field_name.Equals(field_name)) { return f; }
            }
            throw new Exception("efuse field_name not found : " + field_name);
        }

        public class RegisterDefinition
        {
            public string register_name;
            public int address;// protected int offset address
        }

        public class FieldDefinition
        {
            public string field_name;
            public bool read_access;
            public bool write_access;
            public bool use_two_s_complement;
            public int reset_value;
            public int default_value;
            public int size;
            public string register_name;
            public int filed_index_lsb;
            public int register_index_lsb;
            public int register_index_msb;
            public int ef_pos_lsb;
            public int ef_pos_msb;
            public string comment;

            internal string value_binary;
            public int value_dec;
            internal string value_hex;
        }
        #region Read Memory tool
        public static string readEfuse(DeviceObj dev) {
            // Sets bit 6 (value 64) of this register by read-modify-write, leaving its other bits
            // as read, before the elements are read.
            uint EF_MOD = 0x4001CE00u + 0x78;
            var FCM_CTRL = System.BitConverter.ToUInt32( dev.readRegister(EF_MOD, 4).ToArray(),0);
            var setbit6 =(uint) Math.Pow(2, 6);
            FCM_CTRL = FCM_CTRL | setbit6;

            dev.writeRegister(EF_MOD, FCM_CTRL);
            return readEfuse16Element(dev);
        }

        private static string readEfuse16Element(DeviceObj dev) {
            var start = 0x4001CE00u ;
            var EF_ADDRESS = start + 0x7c;
            var EF_DATA = start + 0x80;

            // 16 elements of 16 bits give 256 bits, or 8 elements (128 bits) on 281 chips.
            var size = 16;
            if (VersionCheckUtil.is281(dev.getChipID())) {
                size = 8;
            }

            StringBuilder sb = new StringBuilder();
            for (byte e = 0; e < size; e++)
            {
                // Each pass reads the address register, puts element index e into its bits 1 to 4
                // while keeping the others, writes it back, then reads the data register; for e =
                // 5 those bits become 0101.
                var _2bits = BitConverter.ToUInt32(dev.readRegister(EF_ADDRESS, 4).ToArray() ,0);
                var _32bits = Convert.ToString((int)_2bits, 2).PadLeft(32, '0');
                var _4bits = Convert.ToString(e, 2).PadLeft(4, '0');
                var _2bits_list = _32bits.ToArray();

                var _4bits_list = _4bits.ToArray();
                Array.Reverse(_2bits_list);
                Array.Reverse(_4bits_list);

                for (int k = 0; k < 4; k++)
                {
                    _2bits_list[k + 1] = _4bits_list[k];
                }
                Array.Reverse(_2bits_list);

                _2bits = Convert.ToUInt32(new string(_2bits_list), 2);
                dev.writeRegister(EF_ADDRESS, _2bits);
                _2bits = BitConverter.ToUInt32(dev.readRegister(EF_DATA , 4).ToArray(), 0);

                // Only the low 16 bits of the data register are kept, reversed lowest first so the
                // text matches the bytes2BitStr order.
                var last16bits = Convert.ToString((int)_2bits, 2).PadLeft(32, '0').Substring(16).ToArray();
                Array.Reverse(last16bits);
                sb.Append(new string(last16bits));
            }
            return sb.ToString();
        }
        #endregion

        public static string bytes2BitStr(byte[] buf) {
            StringBuilder sb = new StringBuilder();
            foreach (var b in buf)
            {
                // Each byte becomes eight characters, lowest bit first, so 0x01 gives 10000000.
                var t = Convert.ToString(b, 2).PadLeft(8, '0');
                var t_list = t.ToArray();
                Array.Reverse(t_list);
                sb.Append(new string(t_list));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Inverse of bytes2BitStr; the length must be a multiple of 8, since a shorter final chunk
        /// makes Substring throw.
        /// </summary>
        public static byte[] bitStr2Bytes(string efuseBitStr) {
            var bs = new List<byte>();
            for (int i = 0; i < efuseBitStr.Length; i+=8)
            {
                var t = efuseBitStr.Substring(i, 8);
                char[] t_array = t.ToArray();
                Array.Reverse(t_array);
                bs.Add(Convert.ToByte(new string(t_array), 2));
            }
            return bs.ToArray();
        }
    }
}
