namespace WeldaRex
{
    /// <summary>
    /// MMI command codes for the 279 project, the table MMI_Commands reflects over when IS_279 is
    /// set. No file holds the 279 numbering, so the codes are the 267 table's.
    /// </summary>
    public class MMI_Commands_279
    {
         public const byte USR_USER_POWER_ON = (byte)0;
        public const byte USR_USER_POWER_OFF = (byte)1;
        public const byte USR_ENT_PAIRING = (byte)3;
        public const byte USR_ENT_CONNECTABLE = (byte)4;
        public const byte USR_LINK_BACK = (byte)5;
        public const byte USR_DISC_BT_LINK = (byte)6;
        public const byte USR_SELECT_LINK = (byte)7;
        public const byte USR_DEL_PAIRED_INFO = (byte)8;
        public const byte USR_LAST_NUM_REDIAL = (byte)17;
        public const byte USR_REJECT_INCOMING = (byte)18;
        public const byte USR_ANSWER_CALL = (byte)19;
        public const byte USR_TERMINATE_CALL = (byte)20;
        public const byte USR_LOCAL_CREATE_SCO = (byte)21;
        public const byte USR_LOCAL_DISC_SCO = (byte)22;
        /// <summary>
        /// Play/pause is 16 even though it is listed after 22; 9 to 15 and other gaps have no code
        /// here.
        /// </summary>
        public const byte USR_PLAY_PAUSE = (byte)16;
        public const byte USR_BACKWARD = (byte)23;
        public const byte USR_FORWARD = (byte)24;
        public const byte USR_REWIND_START = (byte)25;
        public const byte USR_REWIND_STOP = (byte)26;
        public const byte USR_FASTFWD_START = (byte)27;
        public const byte USR_FASTFWD_STOP = (byte)28;
        public const byte USR_VOICE_CMD = (byte)29;
        public const byte USR_GET_BD_ADDR = (byte)64;
        public const byte USR_GET_CUR_MMI_STATE = (byte)65;
        public const byte USR_GET_CUR_VOL_IDX = (byte)66;
        public const byte USR_GET_CUR_EQ_STATE = (byte)67;
        public const byte USR_GET_CUR_GR_INFO = (byte)112;
        public const byte USR_GET_CUR_PTP_STATE = (byte)113;
        public const byte USR_SET_A2DP_VOLIDX = (byte)48;
        public const byte USR_SET_SCO_VOLIDX = (byte)49;
        public const byte USR_SET_EQ_ONOFF = (byte)50;
        public const byte USR_SET_EQ_IDX = (byte)51;
        public const byte USR_PTP_PAIRING = (byte)80;
        public const byte USR_CREATE_PTP_LINK = (byte)81;
        public const byte USR_CREATE_PTP_BT_LINK = (byte)82;
        public const byte USR_PTP_HANDOVER = (byte)83;
        public const byte USR_DISC_PTP_LINK = (byte)84;
        public const byte USR_DISC_PTP_BT_LINK = (byte)85;
        public const byte USR_PTP_SCAN_ENABLE = (byte)86;
        public const byte USR_PTP_SCAN_ACTIVITY = (byte)87;
        public const byte USR_WRITE_GR_INFO = (byte)91;
        public const byte USR_DELETE_GR_INFO = (byte)92;
        public const byte USR_BLE_ON_OFF = (byte)128;
        public const byte USR_BLE_ADV_ONOFF = (byte)129;
        public const byte USR_BLE_ADV_DATA = (byte)130;
        public const byte USR_BLE_ADV_PARA = (byte)131;
        public const byte USR_BLE_RANDOM_ADDR = (byte)132;
        public const byte USR_BLE_ADV_SCAN_RESPONSE_DATA = (byte)133;
        public const byte USR_SPK_MUTE_ONOFF = (byte)144;
        public const byte USR_MIC_MUTE_ONOFF = (byte)146;
        public const byte USR_SET_LANGUAGE = (byte)148;
        public const byte USR_PLAY_VOICE_PROMPT = (byte)149;
        public const byte USR_PLAY_TONE = (byte)150;
        public const byte USR_ANC_ON_OFF = (byte)176;
        public const byte USR_ANC_SET_PROFILE = (byte)177;
        public const byte USR_ANC_SET_FF_GAIN = (byte)178;
        public const byte USR_HT_ONOFF = (byte)179;
        public const byte USR_HT_SET_AUDIO_GAIN = (byte)180;
        public const byte USR_HT_SET_MIC_GAIN = (byte)181;
        public const byte USR_VAD_ENABLE = (byte)184;
        public const byte USR_GET_CUR_ANC_STATE = (byte)192;
        public const byte USR_GET_CUR_HT_STATE = (byte)193;
        /// <summary>
        /// Codes 241 to 250 control RTS and DTR lines, in matched pairs such as 243 and 244.
        /// </summary>
        public const byte USR_USER_POWER_ON_RTS = (byte)241;
        public const byte USR_USER_RESET_DTR = (byte)242;
        public const byte USR_RTS_10 = (byte)243;
        public const byte USR_DTR_10 = (byte)244;
        public const byte USR_RTS_01 = (byte)245;
        public const byte USR_DTR_01 = (byte)246;
        public const byte USR_RTS_1 = (byte)247;
        public const byte USR_DTR_1 = (byte)248;
        public const byte USR_RTS_0 = (byte)249;
        public const byte USR_DTR_0 = (byte)250;
        /// <summary>
        /// Volume step codes occupy 251 to 254, and 255 is not assigned.
        /// </summary>
        public const byte USR_SET_A2DP_VOLIDX_UP = (byte)251;
        public const byte USR_SET_A2DP_VOLIDX_DOWN = (byte)252;
        public const byte USR_SET_SCO_VOLIDX_UP = (byte)253;
        public const byte USR_SET_SCO_VOLIDX_DOWN = (byte)254;
    }
}
