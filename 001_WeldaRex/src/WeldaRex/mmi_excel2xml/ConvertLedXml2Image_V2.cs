/*
 * Converts the version-2 LED setting XML into a flat MMI_LEDV2 item array. Four XMLs become
 * name-to-byte lookups through ConverButtonXml2Image.toDic. Each ConfigItem child then becomes one
 * item carrying an event code, a priority, and the timing, flash-mode and follow settings for
 * three LEDs. Unlike ConvertLedXml2Image, the priority is stored as a number rather than used to
 * route rows into separate tables, and there is no event/status mapping pass. Output is only
 * through _MMI_LEDV2, assigned at the end of the constructor.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using WeldaRex.enum_struct;
using System.Linq;

namespace WeldaRex.mmi_excel2xml
{
    public class ConvertLedXml2Image_V2
    {

        /// <summary>
        /// Reads the five inputs from led_xml under the working directory and discards the object,
        /// so it only shows whether conversion throws.
        /// </summary>
        public static void test()
        {
            new ConvertLedXml2Image_V2(
                System.IO.File.ReadAllText("led_xml\\LED_setting_v2.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_NAME_v2.xml"),
                System.IO.File.ReadAllText("led_xml\\LEDOnff.xml"),
                System.IO.File.ReadAllText("led_xml\\LEDIdle.xml"),
                System.IO.File.ReadAllText("led_xml\\led_flash_mode.xml")
                );
        }
        public MMI_LEDV2 _MMI_LEDV2 = new MMI_LEDV2();
        private LogBinMsg _log = LogBinMsg.getLog();
        public ConvertLedXml2Image_V2(string xml_LED_setting_v2, string xml_LED_NAME_v2, string xml_LEDOnff,
        string xml_LEDIdle, string xml_led_flash_mode)
        {
            Dictionary<string, byte> LED_NAME = ConverButtonXml2Image.toDic(xml_LED_NAME_v2);
            Dictionary<string, byte> LEDOnff = ConverButtonXml2Image.toDic(xml_LEDOnff);
            Dictionary<string, byte> LEDIdle = ConverButtonXml2Image.toDic(xml_LEDIdle);
            Dictionary<string, byte> led_flash_mode = ConverButtonXml2Image.toDic(xml_led_flash_mode);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_LED_setting_v2);


            // The order of these ConfigItem elements becomes the item order in the output array.
            List<XmlElement> childList = Utils.getChildren(doc.DocumentElement, "ConfigItem");
            List<MMI_LEDV2_table_item> ledv2_list = new List<MMI_LEDV2_table_item>();

            foreach (XmlElement _ele in childList)
            {
                // Uses the same 17-field trimmed layout as the version-1 setting rows. Sync flags
                // sit at fields 11 and 16, and a short row throws IndexOutOfRangeException.
                string[] ss = _ele.GetAttribute("Data").Split('$');
                for (int i = 0; i < ss.Length; i++)
                {
                    ss[i] = ss[i].Trim();
                }

                string id = ss[0];
                string Event = ss[1];

                string PRIORITY = ss[2];
                string Ton = ss[3];
                string Toff = ss[4];
                string Tidle = ss[5];
                string FlashMode = ss[6];

                string Ton_1 = ss[7];
                string Toff_1 = ss[8];
                string Tidle_1 = ss[9];
                string FlashMode_1 = ss[10];
                string Flashsyn = ss[11];

                string Ton_2 = ss[12];
                string Toff_2 = ss[13];
                string Tidle_2 = ss[14];
                string FlashMode_2 = ss[15];
                string Flashsyn_1 = ss[16];

                MMI_LEDV2_table_item led_item = new MMI_LEDV2_table_item();

                try
                {
                    // An event name absent from the name dictionary throws KeyNotFoundException,
                    // and the catch passes it on, so one bad row stops the conversion.
                    led_item.led_event = LED_NAME[Event];
                    led_item.priority = Utils.toByte(PRIORITY); 
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // On and off times share the LEDOnff lookup and idle times use LEDIdle; an unknown
                // name throws.
                led_item.led1_on_time = LEDOnff[Ton];
                led_item.led1_off_time = LEDOnff[Toff];
                led_item.led1_idle_time = LEDIdle[Tidle];
                led_item.led1_flash_mode = led_flash_mode[FlashMode];

                led_item.led2_on_time = LEDOnff[Ton_1];
                led_item.led2_off_time = LEDOnff[Toff_1];
                led_item.led2_idle_time = LEDIdle[Tidle_1];
                led_item.led2_flash_mode = led_flash_mode[FlashMode_1];
                // Only an exact "Y" sets a follow flag to 1; LED1 has no follow flag.
                led_item.led2_FollowLed = (byte)(Flashsyn.Equals("Y") ? 1 : 0);

                led_item.led3_on_time = LEDOnff[Ton_2];
                led_item.led3_off_time = LEDOnff[Toff_2];
                led_item.led3_idle_time = LEDIdle[Tidle_2];
                led_item.led3_flash_mode = led_flash_mode[FlashMode_2];
                led_item.led3_FollowLed = (byte)(Flashsyn_1.Equals("Y") ? 1 : 0);

                ledv2_list.Add(led_item);

            }

            // Only the item array is set here; no separate count field is assigned.
            _MMI_LEDV2.LEDV2_ITEMS = ledv2_list.ToArray();
        }
    }
}
