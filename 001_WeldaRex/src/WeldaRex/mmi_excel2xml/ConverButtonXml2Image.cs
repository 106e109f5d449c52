/*
 * Builds a button configuration structure (bss) from four XML strings. The logical-input XML fills
 * an eight-entry GPIO map. The event and trigger-type XMLs become name-to-byte lookups through
 * toDic, which the LED converters in this namespace also use. Each ConfigItem in the button-data
 * XML then becomes one event record: its button list is folded into a bitmask and its state list
 * into a 32-bit mask by toButtonStatus. All the work happens in the constructor, so a malformed
 * input throws out of construction and the result is read only through bss.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using WeldaRex.enum_struct;
using System.Linq;

namespace WeldaRex.mmi_excel2xml
{
    public class ConverButtonXml2Image
    {
        /// <summary>
        /// Filled entirely by the constructor with the GPIO map, the event table and the event
        /// count.
        /// </summary>
        public button_setting_s bss = new button_setting_s();

        public ConverButtonXml2Image(string xml_LogicalInput, string xml_ButtonData, string xml_Event, string xml_triggle_type)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_LogicalInput);
            XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName("enum");
            bss.button_gpio_map = new byte[8];

            // Slots follow the document order of enum elements at any depth. Only the first eight
            // are used, and when there are fewer than eight the remaining slots stay 0.
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (i >= 8) break;

                string value = ((XmlElement)nodeList[i]).GetAttribute("value");
                if (value.Equals("PWON_N"))
                {
                    bss.button_gpio_map[i] = 0xBF;
                    bss.button_gpio_map[i] = 0xBF;
                }
                else if (value.StartsWith("IO_"))
                {
                    // The suffix must parse as a byte or Convert throws. For example, "IO_5" gives
                    // 0xA0 | 0x05 = 0xA5; because & binds before |, only the low five bits of the
                    // index are kept.
                    byte index = Convert.ToByte(value.Replace("IO_", ""));
                    bss.button_gpio_map[i] = (byte)(0xA0 | index & 0x1F);
                }
                else
                {
                    bss.button_gpio_map[i] = 0x00;
                }
            }

            Dictionary<string, byte> Event = toDic(xml_Event);
            Dictionary<string, byte> triggle_type = toDic(xml_triggle_type);

            XmlDocument docButtonData = new XmlDocument();
            docButtonData.LoadXml(xml_ButtonData);
            nodeList = docButtonData.DocumentElement.GetElementsByTagName("ConfigItem");
            List<event_rom_button_tag> lt = new List<event_rom_button_tag>();

            foreach (XmlNode node in nodeList)
            {
                if (node is XmlElement)
                {
                    XmlElement ele = (XmlElement)node;
                    event_rom_button_tag ebt = new event_rom_button_tag();
                    // Data is "event$buttons$trigger$states". Fewer than four fields throws
                    // IndexOutOfRangeException, and an event or trigger name missing from its
                    // dictionary throws KeyNotFoundException below.
                    string[] ss = ele.GetAttribute("Data").Split('$');
                    List<string> buttons = Utils.toListString(ss[1]);

                    byte btn = 0;

                    foreach (string bn in buttons)
                    {
                        if (!bn.StartsWith("BTN_"))
                        {
                            throw new Exception("unknow button : " + bn);
                        }
                        int value = Convert.ToInt32(bn.Replace("BTN_", ""));
                        // Each BTN_n sets bit n, so BTN_0 and BTN_3 give 0x09. Listing the same
                        // button twice leaves the mask unchanged.
                        btn |= (byte)Math.Pow(2, value);
                    }

                    ebt.Event = Event[ss[0]];
                    ebt.Button = btn;
                    ebt.Action = triggle_type[ss[2]];
                    ebt.StateMask = toButtonStatus(ss[3]);
                    lt.Add(ebt);
                }
            }

            bss.button_event_number = (byte)lt.Count;
            bss.button_event_table = lt.ToArray();
        }

        private uint toButtonStatus(string str)
        {
            // Starts from 32 '0' characters. Entries are 1-based, so "1,3" sets c[0] and c[2];
            // after the reverse these become bits 0 and 2, and the method returns 5. An entry
            // outside 1..32 or a non-numeric entry throws.
            char[] c = Convert.ToString(0x00, 2).PadLeft(32, '0').ToCharArray();
            string[] ss = str.Split(',');
            foreach (string s in ss)
            {
                int i = Convert.ToInt32(s) - 1;
                c[i] = '1';
            }
            Array.Reverse(c);
            return Convert.ToUInt32(new string(c), 2);
        }


        public static Dictionary<string, byte> toDic(string xml)
        {
            Dictionary<string, byte> dic = new Dictionary<string, byte>();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName("enum");
            foreach (XmlNode node in nodeList)
            {
                if (node is XmlElement)
                {
                    XmlElement ele = (XmlElement)node;
                    string key = ele.GetAttribute("key");
                    string value = ele.GetAttribute("value");

                    // An element with a missing or empty key or value is skipped, since
                    // GetAttribute returns an empty string for absent attributes. A repeated key
                    // keeps the last value.
                    if ((key.Length != 0) && (value.Length != 0))
                    {
                        dic[key] = Utils.toByte(value);
                    }
                }
            }

            return dic;
        }
    }
}
