using System;
using System.Collections.Generic;
using System.IO;

namespace WeldaRex.enum_struct
{
    // The MP_DATA record bodies MP_Struct reads and writes. Each table record is its entries back
    // to back, little-endian, up to the end of the record body.

    /// <summary>Radio register init entry: register byte, 32-bit value (5 bytes).</summary>
    public class TRadioInitEntry
    {
        public byte RegAddress;
        public uint Value;

        public static List<TRadioInitEntry> read(BinaryReader br)
        {
            var list = new List<TRadioInitEntry>();
            while (br.BaseStream.Length - br.BaseStream.Position >= 5)
            {
                list.Add(new TRadioInitEntry { RegAddress = br.ReadByte(), Value = br.ReadUInt32() });
            }
            return list;
        }

        public static byte[] toBinaryData(List<TRadioInitEntry> list)
        {
            if (list == null) return null;
            var l = new List<byte>();
            foreach (var e in list)
            {
                l.Add(e.RegAddress);
                l.AddRange(BitConverter.GetBytes(e.Value));
            }
            return l.ToArray();
        }
    }

    /// <summary>PMU register init entry: reg_index byte, 16-bit value, 16-bit mask (5 bytes).</summary>
    public class TPMUInitEntry
    {
        public byte reg_index;
        public UInt16 value;
        public UInt16 mask;

        public static List<TPMUInitEntry> read(BinaryReader br)
        {
            var list = new List<TPMUInitEntry>();
            while (br.BaseStream.Length - br.BaseStream.Position >= 5)
            {
                list.Add(new TPMUInitEntry { reg_index = br.ReadByte(), value = br.ReadUInt16(), mask = br.ReadUInt16() });
            }
            return list;
        }

        public static byte[] toBinaryData(List<TPMUInitEntry> list)
        {
            if (list == null) return null;
            var l = new List<byte>();
            foreach (var e in list)
            {
                l.Add(e.reg_index);
                l.AddRange(BitConverter.GetBytes(e.value));
                l.AddRange(BitConverter.GetBytes(e.mask));
            }
            return l.ToArray();
        }
    }

    /// <summary>General register init entry: 32-bit address, value and mask (12 bytes).</summary>
    public class gen_reg_init_entry_t
    {
        public uint address;
        public uint value;
        public uint mask;

        public static List<gen_reg_init_entry_t> read(BinaryReader br)
        {
            var list = new List<gen_reg_init_entry_t>();
            while (br.BaseStream.Length - br.BaseStream.Position >= 12)
            {
                list.Add(new gen_reg_init_entry_t { address = br.ReadUInt32(), value = br.ReadUInt32(), mask = br.ReadUInt32() });
            }
            return list;
        }

        public static byte[] toBinaryData(List<gen_reg_init_entry_t> list)
        {
            if (list == null) return null;
            var l = new List<byte>();
            foreach (var e in list)
            {
                l.AddRange(BitConverter.GetBytes(e.address));
                l.AddRange(BitConverter.GetBytes(e.value));
                l.AddRange(BitConverter.GetBytes(e.mask));
            }
            return l.ToArray();
        }
    }

    /// <summary>One power step: signed dBm, raw EBC byte, raw EBC 16-bit value (4 bytes).</summary>
    public class TRadioPowerEntry
    {
        public sbyte dBmValue;
        public byte rawEbcValue2;
        public UInt16 rawEbcValue;
    }

    /// <summary>Power table: default step, step count, then num_of_power_step entries.</summary>
    public class TRadioPowerTable
    {
        public byte default_power_step;
        public byte num_of_power_step;
        public TRadioPowerEntry[] entry = new TRadioPowerEntry[0];

        public static TRadioPowerTable read(BinaryReader br)
        {
            var t = new TRadioPowerTable();
            t.default_power_step = br.ReadByte();
            t.num_of_power_step = br.ReadByte();
            t.entry = new TRadioPowerEntry[t.num_of_power_step];
            for (int i = 0; i < t.entry.Length; i++)
            {
                t.entry[i] = new TRadioPowerEntry { dBmValue = br.ReadSByte(), rawEbcValue2 = br.ReadByte(), rawEbcValue = br.ReadUInt16() };
            }
            return t;
        }

        public byte[] toBinaryData()
        {
            var l = new List<byte>();
            l.Add(default_power_step);
            l.Add(num_of_power_step);
            foreach (var e in entry)
            {
                l.Add((byte)e.dBmValue);
                l.Add(e.rawEbcValue2);
                l.AddRange(BitConverter.GetBytes(e.rawEbcValue));
            }
            return l.ToArray();
        }
    }

    /// <summary>
    /// Auto-calibration settings. The record is kept whole in raw_data and written back as read;
    /// the fields decode it:
    /// <code>
    ///  0 enable bits (bit 0 rx_sdadc_rc, 1 xtal_temp, 2 xtal_current, 3 rxdco_current,
    ///    4 txdco_current, 5 tx_duty_cycle), 4 bytes
    ///  4 normal_dcxo_current_set_limit   5 lp_dcxo_current_set_limit
    ///  6 normal_dcxo_adc_threshold (16)  8 lp_dcxo_adc_threshold (16)
    /// 10 cdac_per_ppm_in_fix4           11 rfsdadc_cset_dac_offset   12 base_shift   13 reserved
    /// 14 coefficient3  16 coefficient2  18 coefficient1  20 constant (16 bits each)
    /// 22 tx_duty_target                 23 set_cur_dpll_dco_low_limit   24 set_cur_dpll_dco_high_limit
    /// </code>
    /// </summary>
    public class AutoCalibrationSetting
    {
        public byte[] raw_data;

        public bool rx_sdadc_rc_calib_en;
        public bool xtal_temp_calib_en;
        public bool xtal_current_calib_en;
        public bool rxdco_current_calib_en;
        public bool txdco_current_calib_en;
        public bool tx_duty_cycle_calib_en;
        public byte normal_dcxo_current_set_limit;
        public byte lp_dcxo_current_set_limit;
        public UInt16 normal_dcxo_adc_threshold;
        public UInt16 lp_dcxo_adc_threshold;
        public byte cdac_per_ppm_in_fix4;
        public sbyte rfsdadc_cset_dac_offset;
        public byte base_shift;
        public UInt16 coefficient3;
        public UInt16 coefficient2;
        public UInt16 coefficient1;
        public UInt16 constant;
        public byte tx_duty_target;
        public byte set_cur_dpll_dco_low_limit;
        public byte set_cur_dpll_dco_high_limit;

        /// <summary>Takes the rest of the record.</summary>
        public static AutoCalibrationSetting read(BinaryReader br)
        {
            var t = new AutoCalibrationSetting();
            t.raw_data = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
            byte[] b = new byte[Math.Max(32, t.raw_data.Length)];
            Array.Copy(t.raw_data, b, t.raw_data.Length);
            uint en = BitConverter.ToUInt32(b, 0);
            t.rx_sdadc_rc_calib_en = (en & 0x01) != 0;
            t.xtal_temp_calib_en = (en & 0x02) != 0;
            t.xtal_current_calib_en = (en & 0x04) != 0;
            t.rxdco_current_calib_en = (en & 0x08) != 0;
            t.txdco_current_calib_en = (en & 0x10) != 0;
            t.tx_duty_cycle_calib_en = (en & 0x20) != 0;
            t.normal_dcxo_current_set_limit = b[4];
            t.lp_dcxo_current_set_limit = b[5];
            t.normal_dcxo_adc_threshold = BitConverter.ToUInt16(b, 6);
            t.lp_dcxo_adc_threshold = BitConverter.ToUInt16(b, 8);
            t.cdac_per_ppm_in_fix4 = b[10];
            t.rfsdadc_cset_dac_offset = (sbyte)b[11];
            t.base_shift = b[12];
            t.coefficient3 = BitConverter.ToUInt16(b, 14);
            t.coefficient2 = BitConverter.ToUInt16(b, 16);
            t.coefficient1 = BitConverter.ToUInt16(b, 18);
            t.constant = BitConverter.ToUInt16(b, 20);
            t.tx_duty_target = b[22];
            t.set_cur_dpll_dco_low_limit = b[23];
            t.set_cur_dpll_dco_high_limit = b[24];
            return t;
        }
    }
}
