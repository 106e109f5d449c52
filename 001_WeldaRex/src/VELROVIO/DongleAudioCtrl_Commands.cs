/*
 * Holds byte constants: a set-action code of 0x12 and eight action values numbered 0 to 7.
 */
namespace VELROVIO
{
    public class DongleAudioCtrl_Commands
    {
        public const byte AUDIO_CTRL_SET_ACTION = 0x12;

        /// <summary>
        /// Action values run consecutively with no gaps, starting from the null action.
        /// </summary>
        public const byte USB_ACT_CMD_NULL = 0;
        public const byte USB_ACT_CMD_PAIR = 1;
        public const byte USB_ACT_CMD_EXIT_PAIR = 2;
        public const byte USB_ACT_CMD_CREATE_SERVICE_CONN = 3;
        public const byte USB_ACT_CMD_DISC_ALL_SERVICE_CONN = 4;
        public const byte USB_ACT_CMD_POWER_OFF = 5;
        public const byte USB_ACT_CMD_ENTER_DFU_MODE = 6;
        public const byte USB_ACT_CMD_ENTER_DUT_MODE = 7;
    }
}
