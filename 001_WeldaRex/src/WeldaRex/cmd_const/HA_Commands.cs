/*
 * Holds one-byte command codes as compile-time constants, grouped by the comments into a version
 * query, program level and mode flow control, and hearing-aid configuration. Because they are
 * const, each value is copied into calling code when it is compiled, so changing a value means
 * recompiling every user.
 */
namespace WeldaRex.cmd_const
{
    public class HA_Commands
    {
        // get version
        public const byte Get_Device_FW_Version = 0x01;
        // program flow config
        public const byte SetGet_Level_Index = 0x01;
        public const byte Level_Up = 0x02;
        public const byte Level_Down = 0x03;
        public const byte SetGet_Level_Sync_Switch = 0x04;
        public const byte SetGet_Mode_Index = 0x05;
        public const byte Mode_Up = 0x06;
        public const byte Mode_Down = 0x07;
        public const byte Get_Level_Mode_Count = 0x08;
        // HA configuration
        public const byte SetGet_Specific_Mode_Table = 0x09;
        public const byte SetGet_AFC_Config = 0x0A;
        public const byte SetGet_INR_Config = 0x0B;
        public const byte SetGet_User_EQ_Switch = 0x0C;
        public const byte SetGet_User_EQ_Table = 0x0D;
        public const byte Get_Hearing_Test_Speaker_Reference = 0x0E;
        public const byte SetGet_Pure_tone_generator = 0x0F;

        /// <summary>
        /// From here on, codes are written as decimal casts and are not in numeric order. For
        /// example, 20 is 0x14, and 18 below is 0x12.
        /// </summary>
        public const byte Set_NRGB_Calibration = (byte)20;

        public const byte SET_HA_RESTORE_SETTING = (byte)19;


        public const byte SETGET_HA_MPTESTMODE_SWITCH = (byte)18;

        public const byte Get_Feedback_Status = (byte)24;

        public const byte SETGET_HA_MIC_CHANNEL = (byte)37;

        public const byte SET_EARZEN_RESTORE_SETTING = (byte)31;


    }
}
