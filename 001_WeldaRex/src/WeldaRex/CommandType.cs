/*
 * Byte constants for command types, covering 0x01–0x0F and 0x11, with 0x10 unassigned. Entries are
 * not in numeric order (0x0E and 0x0F come before 0x0C and 0x0D), so check by value before adding
 * one.
 */
namespace WeldaRex
{
    public class CommandType
    {
        public const byte CT_01_AT_CMD = (byte)0x01;
        public const byte CT_02_CLI = (byte)0x02;
        public const byte CT_03_DEBUG = (byte)0x03;
        public const byte CT_04_CF1 = (byte)0x04;
        public const byte CT_05_ANC = (byte)0x05;
        public const byte CT_06_OTA = (byte)0x06;
        public const byte CT_07_MMI = (byte)0x07;
        public const byte CT_08_CUST = (byte)0x08;
        public const byte CT_09_CF_QUERY = (byte)0x09;
        public const byte CT_0A_FG_TEST = (byte)0x0A;
        public const byte CT_0B_HA = (byte)0x0B;
        public const byte CT_0E_Link_Quality = (byte)0x0E;
        public const byte CT_0F_RF_TEST = (byte)0x0F;
        public const byte CT_0C_TOUCH = (byte)0x0C;
        public const byte CT_External_Sensor_Control = (byte)0x0D;
        public const byte CT_11_DONGLE_AUDIO_CTRL = (byte)0x11;
    }
}
