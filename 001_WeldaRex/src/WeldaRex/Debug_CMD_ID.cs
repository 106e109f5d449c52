/*
 * Byte constants for debug command IDs, running from 0x01 through 0x0B in order with no gaps.
 */
namespace WeldaRex
{
    public class Debug_CMD_ID
    {
        public const byte DEBUG_01_DSP_clock_control = (byte)0x01;
        public const byte DEBUG_02_Tracer_switch = (byte)0x02;
        public const byte DEBUG_03_Tracer_filter = (byte)0x03;
        public const byte DEBUG_04_Tracer_filter_query = (byte)0x04;
        public const byte DEBUG_05_Tracer_Log_Path = (byte)0x05;
        public const byte DEBUG_06_HWADbg_Flash = (byte)0x06;
        public const byte DEBUG_07_HWADbg_flash_query = (byte)0x07;
        public const byte DEBUG_08_Mic_Calibration = (byte)0x08;
        public const byte DEBUG_09_HWADbg_UART = (byte)0x09;
        public const byte DEBUG_0A_Read_Reg = (byte)0x0A;
        public const byte DEBUG_0B_Write_Reg = (byte)0x0B;
        /// <summary>
        /// 0xFD stands apart from the 0x01–0x0B run; codes 0x0C to 0xFC have no name in this class.
        /// </summary>
        public const byte DEBUG_FD_Remote_test_control = (byte)0xFD;
    }
}
