/*
 * Byte constants for ANC test command codes, grouped by value range. 0x01–0x0E hold on/off, HT and
 * the BURN_* entries, 0x11–0x1A the TWS single settings, 0x31–0x3E the TWS pair settings and
 * 0x51–0x58 the stereo settings. Fit detection sits at 0x70–0x72, speaker gain offsets at
 * 0xA0–0xA3 and mic test at 0xE0–0xE1. The class has no state or methods, so each value is a
 * compile-time constant built into the code that uses it.
 */
namespace WeldaRex
{
    public class ANC_TEST_Commands
    {
         public const byte ANC_ON_OFF = (byte)0x01;

        public const byte BURN_ANC_CALIBRATION = (byte)0x02;
        public const byte BURN_ANC_CALIBRATION_TWS = (byte)0x03;

        public const byte ANC_HYBIRD_MP = (byte)0x04;

        public const byte HT_ON = (byte)0x05;

        public const byte BURN_FIT_DETECT_CALIBRATION = (byte)0x06;
        public const byte BURN_ENC_MIC_GAIN_OFFSET = (byte)0x07;
        public const byte BURN_HT_GAIN_OFFSET = (byte)0x08;

        public const byte BURN_ANC_MP_FILTER_INDEX = (byte)0x09;
        public const byte BURN_ANC_MP_FILTER_INDEX_TWS = (byte)0x0A;

        public const byte BURN_TWS_SINGLE_SPK_GAIN_OFFSET = (byte)0x0B;
        public const byte BURN_STEREO_SPK_GAIN_OFFSET = (byte)0x0C;

        public const byte BURN_ANC_FBC_GAIN_OFFSET = (byte)0x0D;
        public const byte BURN_ANC_FBC_GAIN_OFFSET_TWS = (byte)0x0E;


        /// <summary>
        /// In the single, pair and stereo blocks, each GET sits three above its SET for the same
        /// item, e.g. SET_TWS_SINGLE_FF_GAIN_OFFSET is 0x11 and its GET is 0x14. The FBC gain
        /// offset does not follow this: its SET is 0x19 and its GET is 0x1A.
        /// </summary>
        public const byte SET_TWS_SINGLE_FF_GAIN_OFFSET = (byte)0x11;
        public const byte SET_TWS_SINGLE_FB_GAIN_OFFSET = (byte)0x12;
        public const byte SET_TWS_SINGLE_FILTER_INDEX = (byte)0x13;
        public const byte GET_TWS_SINGLE_FF_GAIN_OFFSET = (byte)0x14;
        public const byte GET_TWS_SINGLE_FB_GAIN_OFFSET = (byte)0x15;
        public const byte GET_TWS_SINGLE_FILTER_INDEX = (byte)0x16;
        public const byte GET_TWS_SINGLE_MP_MAX_FILTER = (byte)0x17;
        public const byte GET_TWS_SINGLE_ANC_MP_MODE = (byte)0x18;

        public const byte SET_TWS_SINGLE_ANC_FBC_GAIN_OFFSET = (byte)0x19;
        public const byte GET_TWS_SINGLE_ANC_FBC_GAIN_OFFSET = (byte)0x1A;

        /// <summary>
        /// Here the GET code (0xA0) comes one below its SET (0xA1), the reverse of the order used
        /// in the 0x1x, 0x3x and 0x5x blocks.
        /// </summary>
        public const byte GET_TWS_SINGLE_SPK_GAIN_OFFSET = (byte)0xA0;
        public const byte SET_TWS_SINGLE_SPK_GAIN_OFFSET = (byte)0xA1;




        /// <summary>
        /// The pair block repeats the single block's layout shifted by 0x20, so 0x31–0x38 mirror
        /// 0x11–0x18. No constant is named for 0x39 or 0x3A.
        /// </summary>
        public const byte SET_TWS_PAIR_FF_GAIN_OFFSET = (byte)0x31;
        public const byte SET_TWS_PAIR_FB_GAIN_OFFSET = (byte)0x32;
        public const byte SET_TWS_PAIR_FILTER_INDEX = (byte)0x33;
        public const byte GET_TWS_PAIR_FF_GAIN_OFFSET = (byte)0x34;
        public const byte GET_TWS_PAIR_FB_GAIN_OFFSET = (byte)0x35;
        public const byte GET_TWS_PAIR_FILTER_INDEX = (byte)0x36;
        public const byte GET_TWS_PAIR_MP_MAX_FILTER = (byte)0x37;
        public const byte GET_TWS_PAIR_ANC_MP_MODE = (byte)0x38;

        public const byte SET_TWS_PAIR_ANC_FF_FILTER_TABLE = (byte)0x3B;
        public const byte SET_TWS_PAIR_ANC_FB_FILTER_TABLE = (byte)0x3C;


        public const byte SET_TWS_PAIR_ANC_FBC_GAIN_OFFSET = (byte)0x3D;
        public const byte GET_TWS_PAIR_ANC_FBC_GAIN_OFFSET = (byte)0x3E;




        /// <summary>
        /// The stereo block keeps the same layout at 0x5x but names nothing at 0x52 or 0x55.
        /// </summary>
        public const byte SET_STEREO_GAIN_OFFSET = (byte)0x51;
        public const byte SET_STEREO_FILTER_INDEX = (byte)0x53;
        public const byte GET_STEREO_GAIN_OFFSET = (byte)0x54;
        public const byte GET_STEREO_FILTER_INDEX = (byte)0x56;
        public const byte GET_STEREO_MP_MAX_FILTER = (byte)0x57;
        public const byte GET_STEREO_ANC_MP_MODE = (byte)0x58;

        public const byte GET_STEREO_SPK_GAIN_OFFSET = (byte)0xA2;
        public const byte SET_STEREO_SPK_GAIN_OFFSET = (byte)0xA3;



        public const byte FIT_DETECTION = (byte)0x70;
        public const byte GET_FIT_DETECTION_RESULT = (byte)0x71;
        public const byte GET_FIT_SYSTEM_OFFSET_RESULT = (byte)0x72;

        //Mic Test 
        public const byte SET_MIC_TEST_MODE = (byte)0xE0;
        public const byte SET_MIC_PATH = (byte)0xE1;
    }
}
