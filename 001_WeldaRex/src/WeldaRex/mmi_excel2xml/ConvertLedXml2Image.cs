/*
 * Converts a set of LED XML tables into one MMI_LED structure. Eight lookup XMLs are first turned
 * into name-to-byte dictionaries with ConverButtonXml2Image.toDic. Each ConfigItem in the LED
 * setting XML yields one event record holding timing and flash settings for three LEDs. It also
 * yields one entry in the state, tip or status table, chosen by its priority field. A second pass
 * over the mapping XML builds the create/cancel table, and finally every list is copied into
 * _MMI_LED with its count; any unknown name or short row throws out of the constructor.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using WeldaRex.enum_struct;
using System.Linq;

namespace WeldaRex.mmi_excel2xml
{
    public class ConvertLedXml2Image
    {

        /// <summary>
        /// Reads the ten inputs from a led_xml folder relative to the working directory and
        /// discards the object, so it only shows whether conversion completes without an exception.
        /// </summary>
        public static void test()
        {
            new ConvertLedXml2Image(
                System.IO.File.ReadAllText("led_xml\\LED_setting.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_State.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_Tip.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_Status.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_mapping.xml"),
                System.IO.File.ReadAllText("led_xml\\LED_Event.xml"),
                System.IO.File.ReadAllText("led_xml\\old_LED_Status.xml"),
                System.IO.File.ReadAllText("led_xml\\LEDOnff.xml"),
                System.IO.File.ReadAllText("led_xml\\LEDIdle.xml"),
                System.IO.File.ReadAllText("led_xml\\led_flash_mode.xml"));
        }

        /// <summary>
        /// Output of the constructor; each table array is stored alongside its element count as a
        /// byte.
        /// </summary>
        public MMI_LED _MMI_LED = new MMI_LED();
        private LogBinMsg _log = LogBinMsg.getLog();
        public ConvertLedXml2Image(string xml_LED_setting, string xml_LED_State, string xml_LED_Tip,
            string xml_LED_Status, string xml_LED_mapping, string xml_LED_Event,
            string xml_old_LED_Status, string xml_LEDOnff, string xml_LEDIdle,
            string xml_led_flash_mode)
        {

            // Every name used below must exist in the matching dictionary, or the lookup throws
            // KeyNotFoundException.
            Dictionary<string, byte> LED_State = ConverButtonXml2Image.toDic(xml_LED_State);
            Dictionary<string, byte> LED_Tip = ConverButtonXml2Image.toDic(xml_LED_Tip);
            Dictionary<string, byte> LED_Status = ConverButtonXml2Image.toDic(xml_LED_Status);
            Dictionary<string, byte> LED_Event = ConverButtonXml2Image.toDic(xml_LED_Event);
            Dictionary<string, byte> old_LED_Status = ConverButtonXml2Image.toDic(xml_old_LED_Status);
            Dictionary<string, byte> LEDOnff = ConverButtonXml2Image.toDic(xml_LEDOnff);
            Dictionary<string, byte> LEDIdle = ConverButtonXml2Image.toDic(xml_LEDIdle);
            Dictionary<string, byte> led_flash_mode = ConverButtonXml2Image.toDic(xml_led_flash_mode);

            List<event_rom_led_tag> listEvent = new List<event_rom_led_tag>();
            List<led_state_id_map_rom_table_tag> listState = new List<led_state_id_map_rom_table_tag>();
            List<led_event_id_map_rom_table_tag> listTip = new List<led_event_id_map_rom_table_tag>();
            List<led_status_id_map_rom_table_tag> listStatus = new List<led_status_id_map_rom_table_tag>();
            List<led_event_status_map_rom_table_tag> listCreateCancel = new List<led_event_status_map_rom_table_tag>();
           

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_LED_setting);
           
            XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName("ConfigItem");
            foreach (XmlNode node in nodeList)
            {
                if (node is XmlElement)
                {
                    XmlElement ele = (XmlElement)node;
                    // Data holds 17 '$'-separated fields, trimmed here: id, event name and
                    // priority. Fields 3–6 are LED1 on/off/idle/flash mode, fields 7–11 are the
                    // same for LED2 plus a sync flag, and fields 12–16 are likewise for LED3.
                    // Fewer fields throw IndexOutOfRangeException.
                    string[] ss = ele.GetAttribute("Data").Split('$');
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

                    event_rom_led_tag ent = new event_rom_led_tag();
                    // The map entries below parse the same id, so an event record and its map
                    // entry share one id.
                    ent.Id = Utils.toByte(ss[0]);

                    // On and off times both resolve through the LEDOnff table; idle times resolve
                    // through LEDIdle.
                    ent.led_table_led1_tag.OnTime = LEDOnff[Ton];
                    ent.led_table_led1_tag.OffTime = LEDOnff[Toff];
                    ent.led_table_led1_tag.IdleTime = LEDIdle[Tidle];
                    ent.led_table_led1_tag.FlashMode = led_flash_mode[FlashMode];

                    ent.led_table_led2_tag.OnTime = LEDOnff[Ton_1];
                    ent.led_table_led2_tag.OffTime = LEDOnff[Toff_1];
                    ent.led_table_led2_tag.IdleTime = LEDIdle[Tidle_1];
                    ent.led_table_led2_tag.FlashMode = led_flash_mode[FlashMode_1];
                    // Only an exact "Y" sets the follow flag; any other text, including "y", gives
                    // 0. LED1 has no such flag.
                    ent.led_table_led2_tag.FollowLed1 = (byte)(Flashsyn.Equals("Y") ? 1 : 0);

                    ent.led_table_led3_tag.OnTime = LEDOnff[Ton_2];
                    ent.led_table_led3_tag.OffTime = LEDOnff[Toff_2];
                    ent.led_table_led3_tag.IdleTime = LEDIdle[Tidle_2];
                    ent.led_table_led3_tag.FlashMode = led_flash_mode[FlashMode_2];
                    ent.led_table_led3_tag.FollowLed1 = (byte)(Flashsyn_1.Equals("Y") ? 1 : 0);
                    // Every row goes into the event table whatever its priority. The branch below
                    // then adds a second entry to exactly one map table, or throws.
                    listEvent.Add(ent);

                    // Priority "1" maps the event name through the state dictionary.
                    if (PRIORITY.Equals("1"))
                    {
                        byte state = LED_State[Event];
                        led_state_id_map_rom_table_tag state_t = new led_state_id_map_rom_table_tag();
                        state_t.LedID = Utils.toByte(id);
                        state_t.LedState = state;
                        listState.Add(state_t);
                    }
                    else if (PRIORITY.Equals("6"))
                    {
                        // Priority "6" rows are tips, looked up by event name in the tip
                        // dictionary.
                        byte tip = LED_Tip[Event];
                        led_event_id_map_rom_table_tag tip_t = new led_event_id_map_rom_table_tag();
                        tip_t.LedID = Utils.toByte(id);
                        tip_t.LedEvent = tip;
                        listTip.Add(tip_t);
                    }
                    else if (PRIORITY.Equals("2") || PRIORITY.Equals("3") || PRIORITY.Equals("4") || PRIORITY.Equals("5"))
                    {
                        // Priorities "2" to "5" all land in the status table. The numeric priority
                        // is not kept here: Priority and Create are set to 0, while the mapping
                        // table built below carries its own priority and create values.
                        byte status = LED_Status[Event];
                        led_status_id_map_rom_table_tag status_t = new led_status_id_map_rom_table_tag();
                        status_t.LedID = Utils.toByte(id);
                        status_t.LedStatus = new led_status_tag();
                        status_t.LedStatus.Status = status;
                        status_t.LedStatus.Priority = 0;
                        status_t.LedStatus.Create = 0;
                        listStatus.Add(status_t);
                    }
                    else
                    {
                        // Any other priority, including an empty field, aborts the whole
                        // conversion.
                        throw new Exception("unknow PRIORITY=" + PRIORITY);
                    }
                }

            }

            XmlDocument docCreateCancel = new XmlDocument();
            docCreateCancel.LoadXml(xml_LED_mapping);
            nodeList = docCreateCancel.DocumentElement.GetElementsByTagName("ConfigItem");
            foreach (XmlNode node in nodeList)
            {
                if (node is XmlElement)
                {
                    XmlElement element = (XmlElement)node;
                    // Mapping Data is "event$Create-or-other$priority$old status". Unlike the
                    // setting rows, these fields are not trimmed, so surrounding spaces make the
                    // dictionary lookups throw.
                    string[] ss = element.GetAttribute("Data").Split('$');
                    string Event = ss[0];
                    string Create_Cancel = ss[1];
                    string Priority = ss[2];
                    string old_Status = ss[3];

                    // Event names resolve through LED_Event and statuses through old_LED_Status,
                    // not through the LED_Status dictionary used by the first pass.
                    byte led_event = LED_Event[Event];
                    byte old_led_status = old_LED_Status[old_Status];

                    led_event_status_map_rom_table_tag tag = new led_event_status_map_rom_table_tag();
                    tag.LedEvent = led_event;
                    tag.LedStatus = new led_status_tag();
                    tag.LedStatus.Status = old_led_status;
                    tag.LedStatus.Priority = Utils.toByte(Priority);
                    // Exactly "Create" gives 1; anything else, such as "Cancel", gives 0.
                    tag.LedStatus.Create = (byte)(Create_Cancel.Equals("Create") ? 1 : 0);
                    listCreateCancel.Add(tag);
                }
            }

            // Each count is assigned next to its array so the two stay equal in length.
            _MMI_LED.event_table_number = (byte)listEvent.Count;
            _MMI_LED.read_event_table = listEvent.ToArray();
            _MMI_LED.state_map_number = (byte)listState.Count;
            _MMI_LED.read_state_mapping_table = listState.ToArray();
            _MMI_LED.status_number = (byte)listStatus.Count;
            _MMI_LED.read_status_mapping_table = listStatus.ToArray();
            _MMI_LED.status_create_cancel_number = (byte)listCreateCancel.Count;
            _MMI_LED.read_status_create_cancel_table = listCreateCancel.ToArray();
            _MMI_LED.tip_number = (byte)listTip.Count;
            _MMI_LED.read_tip_mapping_table = listTip.ToArray();

        }

    }
}
