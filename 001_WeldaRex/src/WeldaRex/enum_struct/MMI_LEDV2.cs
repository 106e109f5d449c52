/*
 * Decodes, edits and re-encodes a table of LED event records held as a byte image: one count byte,
 * then that many 14-byte records. Each record holds an event code and a priority, then for each of
 * three LEDs an on time, an off time, an idle time and a packed flash-mode byte. MMI_LEDV2.read
 * builds the record array. remove_event, toImageData, toCompareData and toDataTable all work on
 * that one array. The last two pass each raw byte through the supplied mapping object to get
 * display text. A separate two-byte event/ID pair reader also lives here.
 */
namespace WeldaRex.enum_struct
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using WeldaRex.mmi_mapping;

    /// <summary>
    /// Pairs an event code with an LED ID, read as two consecutive bytes in that order.
    /// </summary>
    public class led_event_id_map_rom_table_tag
    {
        public byte LedEvent;
        public byte LedID;

        /// <summary>
        /// Consumes exactly two bytes from the reader's current position; if the stream holds
        /// fewer, ReadByte throws.
        /// </summary>
        public static led_event_id_map_rom_table_tag read(BinaryReader br)
        {
            return new led_event_id_map_rom_table_tag { LedEvent = br.ReadByte(), LedID = br.ReadByte() };
        }
    }
    /// <summary>
    /// The decoded records are the only state, and every method below shares them; edits take
    /// effect by replacing LEDV2_ITEMS before re-encoding.
    /// </summary>
    public class MMI_LEDV2 : IImage
    {
        /// <summary>
        /// Starts as an empty array rather than null, so the loops and getDataCount also work on an
        /// instance that was never read.
        /// </summary>
        public MMI_LEDV2_table_item[] LEDV2_ITEMS = new MMI_LEDV2_table_item[0];

        /// <summary>
        /// The first byte is the record count, so there are at most 255 records, each taking 14
        /// bytes; a count of 3 needs 1 + 3 × 14 = 43 bytes. A buffer that is too short makes
        /// ReadByte throw, while extra trailing bytes are only reported below.
        /// </summary>
        public static MMI_LEDV2 read(byte[] buf)
        {
            MMI_LEDV2 mmi = new MMI_LEDV2();

            List<MMI_LEDV2_table_item> itms = new List<MMI_LEDV2_table_item>();
            using (MemoryStream ms = new MemoryStream(buf))
            {
                BinaryReader br = new BinaryReader(ms);

                byte count = br.ReadByte();
                for (Int32 i = 0; i < count; i++)
                {
                    MMI_LEDV2_table_item itm = MMI_LEDV2_table_item.read(br);
                    itms.Add(itm);
                }

                // Trailing bytes after the last record do not fail the parse; the position and
                // length are printed and the records already read are still returned.
                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    Console.WriteLine("[MMI_LEDV2] br.BaseStream.Position=" + br.BaseStream.Position.ToString());
                    Console.WriteLine("[MMI_LEDV2] br.BaseStream.Length=" + br.BaseStream.Length.ToString());
                }
            }

            mmi.LEDV2_ITEMS = itms.ToArray();

            return mmi;
        }

        /// <summary>
        /// Drops every record whose led_event appears in listEvt and keeps the rest in their
        /// original order; duplicate codes in listEvt and codes that match nothing have no extra
        /// effect.
        /// </summary>
        public void remove_event(List<byte> listEvt)
        {
            // An empty list leaves the existing array untouched instead of rebuilding it.
            if (listEvt.Count == 0)
            {
                return;
            }

            List<MMI_LEDV2_table_item> new_ledv2_items = new List<MMI_LEDV2_table_item>();
            foreach (MMI_LEDV2_table_item led in this.LEDV2_ITEMS)
            {
                if (!listEvt.Contains(led.led_event))
                {
                    new_ledv2_items.Add(led);
                }
            }
            this.LEDV2_ITEMS = new_ledv2_items.ToArray();
        }

        /// <summary>
        /// Builds one dictionary per record, keyed by column name, with the event name as the key
        /// column so records can be paired by name rather than by position.
        /// </summary>
        public CompareData toCompareData(MMI_Mapping mm)
        {
            CompareData data = new CompareData();
            data.key_columns = new string[] { "LEDEvent_Name" };
            // These strings, including "LEDPrority", must match the dictionary keys set below
            // character for character, since they name the entries each row dictionary carries.
            data.value_columns = new string[] { "LEDPrority",
                                                  "LED1OnTime",
                                                  "LED1OffTime",
                                                  "LED1IdleTime",
                                                  "LED1Flash",
                                                  "LED2OnTime",
                                                  "LED2OffTime",
                                                  "LED2IdleTime",
                                                  "LED2Flash",
                                                  "LED2Follow",
                                                  "LED3OnTime",
                                                  "LED3OffTime",
                                                  "LED3IdleTime",
                                                  "LED3Flash",
                                                  "LED3Follow" };

            foreach (MMI_LEDV2_table_item led in this.LEDV2_ITEMS)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Formats the event as at least two uppercase hex digits, so 10 becomes "0x0A".
                // This entry is carried in each row although it is neither a key nor a value
                // column.
                dic["LEDEvent"] = "0x" + led.led_event.ToString("X").PadLeft(2, '0');
                dic["LEDEvent_Name"] = mm.LED_NAME_v2(led.led_event);
                dic["LEDPrority"] = led.priority.ToString();
                dic["LED1OnTime"] = mm.LEDOnff(led.led1_on_time);
                dic["LED1OffTime"] = mm.LEDOnff(led.led1_off_time);
                dic["LED1IdleTime"] = mm.LEDIdle(led.led1_idle_time);
                dic["LED1Flash"] = mm.LED_flash_mode(led.led1_flash_mode);
                dic["LED2OnTime"] = mm.LEDOnff(led.led2_on_time);
                dic["LED2OffTime"] = mm.LEDOnff(led.led2_off_time);
                dic["LED2IdleTime"] = mm.LEDIdle(led.led2_idle_time);
                dic["LED2Flash"] = mm.LED_flash_mode(led.led2_flash_mode);
                // Only the exact value 1 shows as "Y". read masks this field to one bit, so values
                // it decodes are 0 or 1.
                dic["LED2Follow"] = led.led2_FollowLed == 1 ? "Y" : "N";
                dic["LED3OnTime"] = mm.LEDOnff(led.led3_on_time);
                dic["LED3OffTime"] = mm.LEDOnff(led.led3_off_time);
                dic["LED3IdleTime"] = mm.LEDIdle(led.led3_idle_time);
                dic["LED3Flash"] = mm.LED_flash_mode(led.led3_flash_mode);
                dic["LED3Follow"] = led.led3_FollowLed == 1 ? "Y" : "N";

                data._listData.Add(dic);
            }

            return data;
        }

        public void loadImage(byte[] data) { }
        /// <summary>
        /// Re-encodes in the layout read expects: one count byte, then each record's 14 bytes from
        /// toBinary.
        /// </summary>
        public List<byte> toImageData()
        {
            List<byte> data = new List<byte>();

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The cast keeps only the low 8 bits of the length, and the loop runs to that same
                // value, so the count byte and the records written agree; with 300 records it
                // writes 44 and the first 44 records.
                byte count = (byte)this.LEDV2_ITEMS.Length;
                bw.Write(count);
                for (Int32 i = 0; i < count; i++)
                {
                    bw.Write(this.LEDV2_ITEMS[i].toBinary());
                }

                data.AddRange(ms.ToArray());
            }

            return data;
        }

        /// <summary>
        /// Builds a display table with the compare columns plus the raw hex event column, one row
        /// per record in array order.
        /// </summary>
        public DataTable toDataTable(MMI_Mapping mm, Dictionary<string, int> dicVcWidth)
        {
            // Writes into the caller's dictionary, setting the event-name column width to 250 and
            // overwriting any earlier entry.
            dicVcWidth[ "LEDEvent_Name" ] = 250;

            DataTable tbl = new DataTable();
            tbl.Columns.Add("LEDEvent");
            tbl.Columns.Add("LEDEvent_Name");
            tbl.Columns.Add("LEDPrority");
            tbl.Columns.Add("LED1OnTime");
            tbl.Columns.Add("LED1OffTime");
            tbl.Columns.Add("LED1IdleTime");
            tbl.Columns.Add("LED1Flash");
            tbl.Columns.Add("LED2OnTime");
            tbl.Columns.Add("LED2OffTime");
            tbl.Columns.Add("LED2IdleTime");
            tbl.Columns.Add("LED2Flash");
            tbl.Columns.Add("LED2Follow");
            tbl.Columns.Add("LED3OnTime");
            tbl.Columns.Add("LED3OffTime");
            tbl.Columns.Add("LED3IdleTime");
            tbl.Columns.Add("LED3Flash");
            tbl.Columns.Add("LED3Follow");


            foreach (MMI_LEDV2_table_item led in this.LEDV2_ITEMS)
            {
                DataRow dr = tbl.NewRow();
                dr["LEDEvent"] = "0x" + led.led_event.ToString("X").PadLeft(2, '0');
                dr["LEDEvent_Name"] = mm.LED_NAME_v2(led.led_event);
                // Unlike toCompareData, the priority goes in as the raw byte value rather than as
                // a string.
                dr["LEDPrority"] = led.priority;
                dr["LED1OnTime"] = mm.LEDOnff(led.led1_on_time);
                dr["LED1OffTime"] = mm.LEDOnff(led.led1_off_time);
                dr["LED1IdleTime"] = mm.LEDIdle(led.led1_idle_time);
                dr["LED1Flash"] = mm.LED_flash_mode(led.led1_flash_mode);
                dr["LED2OnTime"] = mm.LEDOnff(led.led2_on_time);
                dr["LED2OffTime"] = mm.LEDOnff(led.led2_off_time);
                dr["LED2IdleTime"] = mm.LEDIdle(led.led2_idle_time);
                dr["LED2Flash"] = mm.LED_flash_mode(led.led2_flash_mode);
                dr["LED2Follow"] = led.led2_FollowLed == 1 ? "Y" : "N";
                dr["LED3OnTime"] = mm.LEDOnff(led.led3_on_time);
                dr["LED3OffTime"] = mm.LEDOnff(led.led3_off_time);
                dr["LED3IdleTime"] = mm.LEDIdle(led.led3_idle_time);
                dr["LED3Flash"] = mm.LED_flash_mode(led.led3_flash_mode);
                dr["LED3Follow"] = led.led3_FollowLed == 1 ? "Y" : "N";

                tbl.Rows.Add(dr);
            }

            return tbl;
        }

        public int getDataCount()
        {
            return this.LEDV2_ITEMS.Length;
        }
    }

    /// <summary>
    /// Holds one 14-byte record: the event code and priority, then for each of three LEDs the on,
    /// off and idle time bytes and one packed byte of flash mode and extra bits. The LED2 and LED3
    /// packed bytes also carry a follow flag.
    /// </summary>
    public class MMI_LEDV2_table_item
    {
        public byte led_event;
        public byte priority;
        public byte led1_on_time;
        public byte led1_off_time;
        public byte led1_idle_time;
        public byte led1_flash_mode;
        public byte led1_Rev;


        public byte led2_on_time;
        public byte led2_off_time;
        public byte led2_idle_time;
        public byte led2_flash_mode;
        public byte led2_Rev;
        public byte led2_FollowLed;

        public byte led3_on_time;
        public byte led3_off_time;
        public byte led3_idle_time;
        public byte led3_flash_mode;
        public byte led3_Rev;
        public byte led3_FollowLed;

        /// <summary>
        /// Writes the fields in the order read consumes them. Each packed byte is built with masks,
        /// so a field value that is too large cannot spill into neighbouring bits.
        /// </summary>
        public byte[] toBinary()
        {
            List<byte> data = new List<byte>();
            byte temp = 0;
            data.Add(this.led_event);
            data.Add(this.priority);
            data.Add(this.led1_on_time);
            data.Add(this.led1_off_time);
            data.Add(this.led1_idle_time);
            temp = 0;
            // LED1 packs the flash mode into bits 0-4 and led1_Rev into bits 5-7: mode 3 with Rev
            // 5 gives 0x03 | 0xA0 = 0xA3. A mode of 0x25 is cut to 0x05.
            temp |= (byte)(this.led1_flash_mode & 0x1f);
            temp |= (byte)((this.led1_Rev << 5) & 0xE0);
            data.Add(temp);
            data.Add(this.led2_on_time);
            data.Add(this.led2_off_time);
            data.Add(this.led2_idle_time);
            temp = 0;
            // LED2 keeps only bits 5-6 for led2_Rev and uses bit 7 for the follow flag: mode 3,
            // Rev 1 and follow 1 give 0x03 | 0x20 | 0x80 = 0xA3.
            temp |= (byte)(this.led2_flash_mode & 0x1f);
            temp |= (byte)((this.led2_Rev << 5) & 0x60);
            temp |= (byte)((this.led2_FollowLed << 7) & 0x80);
            data.Add(temp);
            data.Add(this.led3_on_time);
            data.Add(this.led3_off_time);
            data.Add(this.led3_idle_time);
            temp = 0;
            // LED3 packs its byte exactly as LED2 does.
            temp |= (byte)(this.led3_flash_mode & 0x1f);
            temp |= (byte)((this.led3_Rev << 5) & 0x60);
            temp |= (byte)((this.led3_FollowLed << 7) & 0x80);
            data.Add(temp);

            return data.ToArray();
        }

        /// <summary>
        /// Consumes exactly 14 bytes in a fixed order and unpacks the three flash bytes; for
        /// in-range field values this is the inverse of toBinary.
        /// </summary>
        public static MMI_LEDV2_table_item read(BinaryReader br)
        {
            MMI_LEDV2_table_item itm = new MMI_LEDV2_table_item();

            itm.led_event = br.ReadByte();
            itm.priority = br.ReadByte();
            itm.led1_on_time = br.ReadByte();
            itm.led1_off_time = br.ReadByte();
            itm.led1_idle_time = br.ReadByte();
            byte temp = br.ReadByte();
            // Here the byte 0xA3 decodes to flash mode 3 and led1_Rev 5, because LED1 keeps all
            // three upper bits.
            itm.led1_flash_mode = (byte)(temp & 0x1f);
            itm.led1_Rev = (byte)((temp >> 5) & 0x7);
            itm.led2_on_time = br.ReadByte();
            itm.led2_off_time = br.ReadByte();
            itm.led2_idle_time = br.ReadByte();
            temp = br.ReadByte();
            // For LED2 the same byte 0xA3 gives flash mode 3, led2_Rev 1 and follow 1, since bit 7
            // is split off as the follow flag.
            itm.led2_flash_mode = (byte)(temp & 0x1f);
            itm.led2_Rev = (byte)((temp >> 5) & 0x3);
            itm.led2_FollowLed = (byte)((temp >> 7) & 0x1);
            itm.led3_on_time = br.ReadByte();
            itm.led3_off_time = br.ReadByte();
            itm.led3_idle_time = br.ReadByte();
            temp = br.ReadByte();
            itm.led3_flash_mode = (byte)(temp & 0x1f);
            itm.led3_Rev = (byte)((temp >> 5) & 0x3);
            itm.led3_FollowLed = (byte)((temp >> 7) & 0x1);

            return itm;
        }

    }
}
