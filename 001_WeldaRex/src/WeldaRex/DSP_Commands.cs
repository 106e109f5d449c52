/*
 * Holds the one-byte opcodes for DSP commands as public constants in a single class, which is
 * never instantiated. Values from 0x01 to 0x2D follow one another without gaps. Later values skip
 * numbers and are not declared in numeric order.
 */
namespace WeldaRex
{
    /// <summary>
    /// C# const values are copied into the code that uses them at compile time. If a value here
    /// changes, every assembly that reads it must be rebuilt. The compiler does not stop two
    /// constants from sharing a value, so check new opcodes against the whole list, including the
    /// out-of-order block further down.
    /// </summary>
    public class DSP_Commands
    {
        public const byte CMD_RESET = 0x01;

        public const byte XXX = 0x02;

        public const byte CMD_SBC_DEC_START = 0x03;

        public const byte CMD_SBC_DEC_STOP = 0x04;

        public const byte CMD_TONE_START = 0x05;

        public const byte CMD_TONE_STOP = 0x06;

        public const byte CMD_TEST_INDICATION = 0x07;

        public const byte CMD_SET_PARAMETER = 0x08;

        public const byte CMD_MIC_NR = 0x09;

        public const byte CMD_SURROUND_SOUND = 0x0A;

        public const byte CMD_AAC_DEC_START = 0x0B;

        public const byte CMD_AAC_DEC_STOP = 0x0C;

        public const byte CMD_SET_ADUIO_STATE = 0x0D;

        public const byte CMD_INIT_VOICE_PROCESSING = 0x0E;

        public const byte CMD_VOICE_START = 0x0F;

        public const byte CMD_VOICE_STOP = 0x10;

        public const byte CMD_SET_VOLUME = 0x11;

        public const byte CMD_FFT_EQ = 0x12;

        public const byte CMD_VOICE_PROMPT_START = 0x13;

        public const byte CMD_VOICE_PROMPT_STOP = 0x14;

        public const byte CMD_VP_TONE_REPLACE_MODE = 0x15;

        public const byte CMD_VOICE_PARAM_CHNG = 0x16;

        public const byte CMD_LINEIN_START = 0x17;

        public const byte CMD_LINEIN_STOP = 0x18;

        public const byte CMD_CAPTURE_CONFIG = 0x19;

        public const byte CMD_CAPTURE_QUERY_FULL = 0x1A;

        public const byte CMD_LOG_TX_AVAILABLE = 0x1B;

        public const byte CMD_VOLUME_PRESCALE = 0x1C;

        public const byte CMD_IIR_EQ = 0x1D;

        public const byte CMD_IIR_EQ_MASK = 0x1E;

        public const byte CMD_MONITOR_START = 0x1F;

        public const byte CMD_MONITOR_STOP = 0x20;

        public const byte CMD_CONFIG_WRITE_TBL = 0x21;

        public const byte CMD_WRITE_TBL = 0x22;

        public const byte CMD_UPDATE_IIR_EQ = 0x23;

        public const byte CMD_UPDATE_USER_CONFIG = 0x24;

        public const byte CMD_QUERY = 0x25;

        public const byte CMD_SPEECH_TEST = 0x26;

        public const byte CMD_SPK_NR = 0x27;

        public const byte CMD_ANC = 0x28;

        public const byte CMD_AEC = 0x29;

        public const byte CMD_HT_MIC_VOL = 0x2A;

        public const byte CMD_HT_AUDIO_VOL = 0x2B;

        public const byte CMD_VOL_SMOOTH = 0x2C;

        public const byte CMD_MAGNITUDE_MEASURE = 0x2D;

        /// <summary>
        /// 0x2E is skipped, so this breaks the run of consecutive opcodes that ends at
        /// CMD_MAGNITUDE_MEASURE.
        /// </summary>
        public const byte CMD_Scenario_index = 0x2F;

        public const byte CMD_SPK_MUTE = 0x36;

        public const byte CMD_MIC_MUTE = 0x37;

        public const byte CMD_STREAM_MUTE = 0x38;

        public const byte CMD_VAD = 0x39;

        public const byte CMD_SURROUND_CONFIG = 0x3C;

        public const byte CMD_IIR_EQ2 = 0x3E;

        public const byte CMD_CAPTURE_CONFIG2 = 0x3F;

        public const byte CMD_MP_ANC = 0x44;

        /// <summary>
        /// 0x30 to 0x33 are declared after 0x44 but fill the gap between 0x2F and 0x36. Look here
        /// before taking a value in that range.
        /// </summary>
        public const byte CMD_DSP_playback_whitenoise = 0x30;

        public const byte CMD_ANC_RECORD = 0x31;
        public const byte CMD_Adjust_IIR_Gain_Left_FF = 0x32;
        public const byte CMD_Adjust_IIR_Gain_Side_FB = 0x33;

        /// <summary>
        /// After 0x44 the opcodes jump to 0x4A, then to 0x5D through 0x5F. The values in between
        /// are not used in this class.
        /// </summary>
        public const byte CMD_ANC_TUNING = 0x4A;

        public const byte CMD_Adjust_Delay = 0x5D;
        public const byte CMD_Adjust_Magnitude_FF = 0x5E;
        public const byte CMD_Adjust_Magnitude_FB = 0x5F;

        public const byte CMD_ENC_MIC_GAIN_OFFSET = 0x62;
        /// <summary>
        /// The name repeats its own value, so the name alone shows the opcode but not what the
        /// command does.
        /// </summary>
        public const byte CMD_0x63 = 0x63;
        public const byte CMD_HA_0x69 = 0x69;
    }
}
