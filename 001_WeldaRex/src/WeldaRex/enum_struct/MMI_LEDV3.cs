using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.mmi_mapping;

namespace WeldaRex.enum_struct
{
    /// <summary>
    /// LED table of customer record CUST_IDS_LED_V3_SETTING: a count byte, then per entry the LED
    /// status, its priority and three T_LED_SETTING of 10 bytes. MMI_LEDV3_extend (record
    /// CUST_IDS_LED_EXTERN_SETTING) hangs off it.
    /// </summary>
    public class MMI_LEDV3 : IImage
    {
        public byte total_led_setting_number;
        public T_LED_TABLE_SETTING[] led_setting = new T_LED_TABLE_SETTING[0];
        public MMI_LEDV3_extend _MMI_LEDV3_extend;

        public static MMI_LEDV3 read(byte[] buf)
        {
            MMI_LEDV3 data = new MMI_LEDV3();
            using (MemoryStream ms = new MemoryStream(buf))
            {
                BinaryReader br = new BinaryReader(ms);
                data.total_led_setting_number = br.ReadByte();
                data.led_setting = new T_LED_TABLE_SETTING[data.total_led_setting_number];
                for (int i = 0; i < data.led_setting.Length; i++)
                {
                    data.led_setting[i] = T_LED_TABLE_SETTING.read(br);
                }
            }
            return data;
        }

        public void loadImage(byte[] data)
        {
            MMI_LEDV3 t = read(data);
            total_led_setting_number = t.total_led_setting_number;
            led_setting = t.led_setting;
        }

        public List<byte> toImageData()
        {
            List<byte> data = new List<byte>();
            total_led_setting_number = (byte)led_setting.Length;
            data.Add(total_led_setting_number);
            foreach (T_LED_TABLE_SETTING s in led_setting)
            {
                data.AddRange(s.toBinary());
            }
            return data;
        }

        public int getDataCount()
        {
            return led_setting.Length;
        }

        public CompareData toCompareData(MMI_Mapping mm)
        {
            CompareData data = new CompareData();
            data.key_columns = new string[] { "LEDStatus_Name" };
            List<string> cols = new List<string> { "LEDPriority" };
            for (int n = 1; n <= 3; n++)
            {
                foreach (string c in new string[] { "Mode", "On", "Off", "Idle", "H2L_Shape_H", "H2L_Shape_L", "Breath_On", "L2H_Shape_H", "L2H_Shape_L", "Breath_Off" })
                {
                    cols.Add("LED" + n + c);
                }
            }
            data.value_columns = cols.ToArray();
            foreach (T_LED_TABLE_SETTING s in led_setting)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["LEDStatus"] = "0x" + s.led_status.ToString("X").PadLeft(2, '0');
                dic["LEDStatus_Name"] = mm.LED3_STATUS(s.led_status);
                dic["LEDPriority"] = s.led_priority.ToString();
                T_LED_SETTING[] leds = { s.led1, s.led2, s.led3 };
                for (int n = 0; n < 3; n++)
                {
                    string p = "LED" + (n + 1);
                    T_LED_SETTING l = leds[n];
                    dic[p + "Mode"] = mm.LED3_MODE(l.mode);
                    dic[p + "On"] = mm.LED3_ON(l.on);
                    dic[p + "Off"] = mm.LED3_OFF(l.off);
                    dic[p + "Idle"] = mm.LED3_IDLE(l.idle);
                    dic[p + "H2L_Shape_H"] = mm.LED3_H2L_SHAPE_H(l.h2l_shape_h);
                    dic[p + "H2L_Shape_L"] = mm.LED3_H2L_SHAPE_L(l.h2l_shape_l);
                    dic[p + "Breath_On"] = mm.LED3_BREATH_LED_ON(l.breath_led_on);
                    dic[p + "L2H_Shape_H"] = mm.LED3_L2H_SHAPE_H(l.l2h_shape_h);
                    dic[p + "L2H_Shape_L"] = mm.LED3_L2H_SHAPE_L(l.l2h_shape_l);
                    dic[p + "Breath_Off"] = mm.LED3_BREATH_LED_OFF(l.breath_led_off);
                }
                data._listData.Add(dic);
            }
            return data;
        }

        public class T_LED_TABLE_SETTING
        {
            public byte led_status;
            public byte led_priority;
            public T_LED_SETTING led1 = new T_LED_SETTING();
            public T_LED_SETTING led2 = new T_LED_SETTING();
            public T_LED_SETTING led3 = new T_LED_SETTING();

            public static T_LED_TABLE_SETTING read(BinaryReader br)
            {
                T_LED_TABLE_SETTING ret = new T_LED_TABLE_SETTING();
                ret.led_status = br.ReadByte();
                ret.led_priority = br.ReadByte();
                ret.led1 = T_LED_SETTING.read(br);
                ret.led2 = T_LED_SETTING.read(br);
                ret.led3 = T_LED_SETTING.read(br);
                return ret;
            }

            public byte[] toBinary()
            {
                List<byte> data = new List<byte>();
                data.Add(led_status);
                data.Add(led_priority);
                data.AddRange(led1.toBinary());
                data.AddRange(led2.toBinary());
                data.AddRange(led3.toBinary());
                return data.ToArray();
            }
        }

        /// <summary>One LED's pattern: mode, on/off/idle times, then the two breathing shapes.</summary>
        public class T_LED_SETTING
        {
            public byte mode;
            public byte on;
            public byte off;
            public byte idle;
            public byte h2l_shape_h;
            public byte h2l_shape_l;
            public byte breath_led_on;
            public byte l2h_shape_h;
            public byte l2h_shape_l;
            public byte breath_led_off;

            public static T_LED_SETTING read(BinaryReader br)
            {
                byte[] b = br.ReadBytes(10);
                if (b.Length != 10) throw new EndOfStreamException();
                return new T_LED_SETTING
                {
                    mode = b[0], on = b[1], off = b[2], idle = b[3], h2l_shape_h = b[4], h2l_shape_l = b[5],
                    breath_led_on = b[6], l2h_shape_h = b[7], l2h_shape_l = b[8], breath_led_off = b[9]
                };
            }

            public byte[] toBinary()
            {
                return new byte[] { mode, on, off, idle, h2l_shape_h, h2l_shape_l, breath_led_on, l2h_shape_h, l2h_shape_l, breath_led_off };
            }
        }
    }
}
