/*
 * Byte constants for event types, running from 0x00 and then jumping to 0x10 and 0x20. Several
 * values, such as 0x0A and 0x0E, also appear in CommandType, so a bare byte does not tell which
 * table it belongs to.
 */
namespace WeldaRex
{
    public class EventType
    {
        public const byte ET_00_MCU_log_in_fixed_format = (byte)0x00;
        public const byte ET_01_command_response = (byte)0x01;
        public const byte ET_02_MCU_log_ascii = (byte)0x02;
        public const byte ET_03_MCU_data_raw = (byte)0x03;
        public const byte ET_04_MCU_HCI_log = (byte)0x04;
        public const byte ET_05_MCU_BT_status = (byte)0x05;
        public const byte ET_06_OTA_event_indication = (byte)0x06;
        public const byte ET_07_MMI_event_indication = (byte)0x07;
        public const byte ET_08_customer_data_channel = (byte)0x08;
        public const byte ET_0A_FG_TEST = (byte)0x0A;
        public const byte ET_0B_HA_Control = (byte)0x0B;
        public const byte ET_0E_Link_Quality = (byte)0x0E;
		public const byte ET_10_CF1_message = (byte)0x10;
        public const byte ET_20_ANC_message = (byte)0x20;

        /// <summary>
        /// 0x0C is declared after 0x20, out of numeric order.
        /// </summary>
        public const byte ET_0C_touch = (byte)0x0C;
    }
}
