using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using Xunit;
using static Tests.Mmi.Workbook;

namespace Tests.Mmi
{
    public class MmiExcel2XmlTests
    {
        /// <summary>A design workbook: two customer items (CUST_ID 12, BT main), the DSP table version, one MP item, PA and ECO names.</summary>
        internal static string DesignWorkbook(bool ledV2WithButtons = false)
        {
            string path = Path.Combine(Path.GetTempPath(), "mmi_design_" + Guid.NewGuid().ToString("N") + ".xlsx");
            var sheets = new List<KeyValuePair<string, string[][]>> {
                new KeyValuePair<string, string[][]>("ui_setting", new[] {
                    Row(1, "3", 6, ledV2WithButtons ? "Y" : "N"),
                    Row(1, "PA01", 4, "267"),
                    Row(1, "ECO_A"),
                    Row(1, "CUST_ID", 7, "name", 21, "User Value", 22, "AW_Basic"),
                    Row(2, "1", 4, "Basic"),
                    Row(1, "12", 2, "1.01", 3, "cust_data", 4, "Basic", 5, "U8", 6, "Input", 7, "cust_sub_ver", 9, "1", 10, "0x05", 13, "Y", 22, "0x0C"),
                    Row(2, "1.02", 3, "cust_data", 4, "Basic", 5, "U8", 6, "Input", 7, "volume", 9, "1", 10, "3", 13, "Y", 22, "7") }),
                new KeyValuePair<string, string[][]>("dsp_config", new[] {
                    Row(0, "Supported"),
                    Row(2, "2", 4, "DSP"),
                    Row(0, "Y", 1, "30", 2, "2.01", 3, "dsp", 4, "DSP", 5, "UB", 6, "Input", 7, "TblVer", 9, "8", 10, "32", 13, "Y", 21, "33") }),
                new KeyValuePair<string, string[][]>("MP", new[] {
                    Row(0, "Supported"),
                    Row(0, "Y", 1, "5", 3, "rf", 5, "U8", 7, "BR_Power_0", 9, "1", 10, "4", 12, "low=2;high=4", 13, "Y") }),
                new KeyValuePair<string, string[][]>("PA_ID", new[] { new[] { "PA", "name" }, new[] { "0x21", "PA01" } }),
                new KeyValuePair<string, string[][]>("ECO_version", new[] { new[] { "ECO", "name" }, new[] { "0x02", "ECO_A" } }) };
            if (ledV2WithButtons)
            {
                // One button event (PLAY on BTN_0 at IO_5, SHORT press, state 1) and one v2 LED row (POWER_ON).
                var userEvent = new string[43]; userEvent[1] = "PLAY"; userEvent[2] = "1"; userEvent[10] = "SHORT"; userEvent[11] = "1";
                var pins = new string[12][];
                for (int i = 0; i < 12; i++) pins[i] = new string[2];
                pins[4] = new[] { "BTN_0", "IO_5" };
                sheets.Add(new KeyValuePair<string, string[][]>("typedef_btn_event", new[] { new[] { "Event", "", "Event_v2" }, new[] { "PLAY", "0x05", "" } }));
                sheets.Add(new KeyValuePair<string, string[][]>("typedef_btn_tirggle", new[] { new[] { "Triggle type", "" }, new[] { "SHORT", "0x01" } }));
                sheets.Add(new KeyValuePair<string, string[][]>("led_event", new[] { new[] { "LED_Event", "", "LED_NAME" }, new[] { "EVT_POWER_ON", "0x01", "POWER_ON" } }));
                sheets.Add(new KeyValuePair<string, string[][]>("led_flash_mode", new[] { new[] { "led_flash_mode", "" }, new[] { "STEADY", "0x00" }, new[] { "FLASH", "0x01" } }));
                sheets.Add(new KeyValuePair<string, string[][]>("user_event", new[] { new string[43], userEvent }));
                sheets.Add(new KeyValuePair<string, string[][]>("button_mapping", pins));
                sheets.Add(new KeyValuePair<string, string[][]>("typedef", new[] { new string[10], Row(5, "T100", 6, "I500", 9, "0x04"), Row(5, "T0", 6, "I0", 9, "0x00") }));
                sheets.Add(new KeyValuePair<string, string[][]>("led_table", new[] { new string[18],
                    new[] { "", "1", "POWER_ON", "1", "T100", "T0", "I500", "FLASH", "T0", "T0", "I0", "STEADY", "N", "T0", "T0", "I0", "STEADY", "Y" } }));
            }
            Write(path, sheets.ToArray());
            return path;
        }

        [Fact]
        public void DesignWorkbookBecomesMmiXmlAndImageFileName()
        {
            string path = DesignWorkbook();
            var e2x = new MMI_Excel2XML(path);
            var xml = new XmlDocument();
            xml.LoadXml(e2x.toXML());
            File.Delete(path);

            XmlElement root = xml.DocumentElement;
            Assert.Equal("3.12.33", root.GetAttribute("Version"));
            Assert.Equal("PA01(ECO_A)", root.GetAttribute("IC"));
            Assert.Equal("0x21", root.GetAttribute("PA"));
            Assert.Equal("0x02", root.GetAttribute("ECO"));
            Assert.StartsWith("PA01(ECO_A)@AW_Basic_3.12.33(", e2x._outXmlFileName);

            var cust = (XmlElement)root.SelectSingleNode("DefineData/DefineOut[@ID='12']");
            Assert.Equal("2", cust.GetAttribute("length"));
            Assert.Equal("0x0C", ((XmlElement)cust.SelectSingleNode("OutList[@Name='cust_sub_ver_12']")).GetAttribute("DefValue"));
            Assert.Equal("7", ((XmlElement)cust.SelectSingleNode("OutList[@Name='volume_12']")).GetAttribute("DefValue"));
            Assert.Equal("3", ((XmlElement)root.SelectSingleNode("DefineData/DefineOut[@ID='30']")).GetAttribute("length"));
            Assert.Equal("7", ((XmlElement)root.SelectSingleNode("ConfigItem[@Name='Basic']/ConfigData[@ID='volume_12']")).GetAttribute("DefVal"));
            Assert.Equal("4", ((XmlElement)root.SelectSingleNode("DefineData/MPData/MPItem[@ID='5']/MPList")).GetAttribute("value"));
            Assert.NotNull(root.SelectSingleNode("DefineData/DefineList[@Name='PA']/enum[@key='0x21']"));

            Assert.Equal("P123(ECO_A)31233@AW_Basic_" + DateTime.Now.ToString("yyyyMMdd") + "__3412.img",
                e2x.getFullImageFilename("P123", 0, 0x1234));
        }
    
        [Fact]
        public void SavedXmlIsFoundThroughTheImageMapping()
        {
            string book = DesignWorkbook();
            var e2x = new MMI_Excel2XML(book);
            string xml = e2x.toXML();
            File.Delete(book);
            using (new OutputBase())
            {
                FullImageFindXML.checkFolderExist();
                string rel = "config\\" + e2x._outXmlFileName + ".enc";
                WeldaRex.Utils.zipEntrypt(FullImageFindXML.output_dir + rel, xml);
                var mapping = new ImageXmlMapping(FullImageFindXML.output_dir + FullImageFindXML._mapping_filename_enc);
                mapping.addMappingItem(new ImageXmlMapping.MappingItem
                {
                    project_id = "2", PA = e2x._PA, ECO = e2x._ECO, PA_NAME = e2x._PA_name, ECO_NAME = e2x._ECO_name,
                    mcu_version_info = "1.2.3_20201010", dsp_version_info = "4.5.6_20201010", xml_filename = rel
                });
                mapping.saveToDisk();
                Assert.Equal(xml, FullImageFindXML.findXML(0x21, 0x02, "1.2.3_20201010", "4.5.6_20201010", ""));
                Assert.NotEqual("", FullImageFindXML.get_last_time_stamp());
                Assert.Throws<Exception>(() => FullImageFindXML.findXML(0x21, 0x02, "9.9.9_x", "4.5.6_20201010", ""));
            }
        }
    
        [Fact]
        public void CustomerImageCarriesSettingsButtonsAndLeds()
        {
            string book = DesignWorkbook(true);
            var e2x = new MMI_Excel2XML(book);
            File.Delete(book);

            Cust_Image image = e2x.getCustImage(0);
            Assert.Equal(0xA5, image._button_setting.button_gpio_map[0]);
            event_rom_button_tag button = image._button_setting.button_event_table[0];
            Assert.Equal(new byte[] { 0x05, 0x01, 0x01 }, new[] { button.Event, button.Button, button.Action });
            Assert.Equal(1u, button.StateMask);
            MMI_LEDV2_table_item led = image._MMI_LEDV2.LEDV2_ITEMS[0];
            Assert.Equal(new byte[] { 0x01, 0x04, 0x00, 0x04, 0x01, 0x01 },
                new[] { led.led_event, led.led1_on_time, led.led1_off_time, led.led1_idle_time, led.led1_flash_mode, led.led3_FollowLed });

            // The image body holds the customer block: id 12, length 2, cust_sub_ver 0x0C, volume 7.
            string hex = BitConverter.ToString(image.toImageData().ToArray()).Replace("-", "");
            Assert.Contains("0C02000C07", hex);
        }
    
        static string List(string name, params string[] keyThenValue)
        {
            var sb = new System.Text.StringBuilder("<DefineList Name='" + name + "'>");
            for (int i = 0; i < keyThenValue.Length; i += 2)
                sb.Append("<enum key='" + keyThenValue[i] + "' value='" + keyThenValue[i + 1] + "'/>");
            return sb.Append("</DefineList>").ToString();
        }

        [Fact]
        public void LedV1RowsGoToTheTableTheirPrioritySays()
        {
            const string timing = "$T100$T0$I500$FLASH$T0$T0$I0$STEADY$N$T0$T0$I0$STEADY$N$";
            var led = new ConvertLedXml2Image(
                "<LEDData><ConfigItem Data='1$LED_IDLE$1" + timing + "'/><ConfigItem Data='2$TIP_LOW_BAT$6" + timing + "'/>"
                    + "<ConfigItem Data='3$ST_CONNECTED$3" + timing + "'/></LEDData>",
                List("LED_State", "LED_IDLE", "0x01"), List("LED_Tip", "TIP_LOW_BAT", "0x02"), List("LED_Status", "ST_CONNECTED", "0x03"),
                "<LEDMapping><ConfigItem Data='EVT_CALL$Create$2$ST_OLD'/></LEDMapping>",
                List("LED_Event", "EVT_CALL", "0x07"), List("old_LED_Status", "ST_OLD", "0x09"),
                List("LEDOnff", "T100", "0x04", "T0", "0x00"), List("LEDIdle", "I500", "0x04", "I0", "0x00"),
                List("led_flash_mode", "STEADY", "0x00", "FLASH", "0x01"))._MMI_LED;

            Assert.Equal(3, led.event_table_number);
            Assert.Equal(new byte[] { 4, 0, 4, 1 }, new[] { led.read_event_table[0].led_table_led1_tag.OnTime, led.read_event_table[0].led_table_led1_tag.OffTime,
                led.read_event_table[0].led_table_led1_tag.IdleTime, led.read_event_table[0].led_table_led1_tag.FlashMode });
            Assert.Equal(new byte[] { 1, 1 }, new[] { led.state_map_number, led.read_state_mapping_table[0].LedState });
            Assert.Equal(new byte[] { 1, 2, 2 }, new[] { led.tip_number, led.read_tip_mapping_table[0].LedID, led.read_tip_mapping_table[0].LedEvent });
            Assert.Equal(new byte[] { 1, 3, 3 }, new[] { led.status_number, led.read_status_mapping_table[0].LedID, led.read_status_mapping_table[0].LedStatus.Status });
            var cc = led.read_status_create_cancel_table[0];
            Assert.Equal(new byte[] { 7, 9, 2, 1 }, new[] { cc.LedEvent, cc.LedStatus.Status, cc.LedStatus.Priority, cc.LedStatus.Create });
            Assert.Throws<Exception>(() => new ConvertLedXml2Image("<LEDData><ConfigItem Data='4$LED_IDLE$7" + timing + "'/></LEDData>",
                List("LED_State", "LED_IDLE", "0x01"), List("a"), List("b"), "<LEDMapping/>", List("c"), List("d"),
                List("LEDOnff", "T100", "0x04", "T0", "0x00"), List("LEDIdle", "I500", "0x04", "I0", "0x00"), List("led_flash_mode", "STEADY", "0x00", "FLASH", "0x01")));
        }
    }
}
