/*
 * Holds command byte codes for the device's MMI interface, plus reflection lookups between command
 * names and bytes. getCmdNames, getCmd and getCmdName read their table from MMI_Commands_267 or
 * its alias, chosen by the static IS_279 flag at call time. They do not read the constants
 * declared here, so a name or byte resolves only if that table has a public field for it.
 * hasRtsDtrTimePeriod is the only method that tests against this class's own constants. IS_279 is
 * process-wide, so setting it once switches every later lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
// No file holds the 279 project's command numbering: its table is the 267 one.
using MMI_Commands_279 = WeldaRex.MMI_Commands_267;

namespace WeldaRex
{
    public class MMI_Commands
    {
        /// <summary>
        /// Shared by all callers and read fresh on each lookup, so changing it between calls
        /// changes which type later lookups reflect over.
        /// </summary>
        public static bool IS_279 = false;

        public const byte USR_USER_POWER_ON = 0x00;
        public const byte USR_USER_POWER_OFF = 0x01;
        public const byte USR_ENT_PAIRING = 0x03; // 3
        public const byte USR_ENT_CONNECTABLE = 0x04;//4
        public const byte USR_LINK_BACK = 0x05;//5
        public const byte USR_DISC_BT_LINK = 0x06;//6
        public const byte USR_SELECT_LINK = 0x07;//7
        public const byte USR_DEL_PAIRED_INFO = 0x08;//8 ⼈机交互删除最后⼀个配对设备 ⻓按⼤于多少秒
        public const byte USR_LAST_NUM_REDIAL = 0x11;//17
        public const byte USR_REJECT_INCOMING = 0x12;//18
        public const byte USR_ANSWER_CALL = 0x13;//19
        public const byte USR_TERMINATE_CALL = 0x14;//20
        public const byte USR_LOCAL_CREATE_SCO = 0x15;//21
        public const byte USR_LOCAL_DISC_SCO = 0x16;//22
        public const byte USR_PLAY_PAUSE = 0x10;  // 16
        public const byte USR_BACKWARD = 0x17;//23
        public const byte USR_FORWARD = 0x18;//24
        public const byte USR_REWIND_START = 0x19;//25
        public const byte USR_REWIND_STOP = 0x1A;//26
        public const byte USR_FASTFWD_START = 0x1B;//27
        public const byte USR_FASTFWD_STOP = 0x1C;//28
        public const byte USR_VOICE_CMD = 0x1D;//29

        public const byte USR_GET_BD_ADDR = 0x40;//64
        public const byte USR_GET_CUR_MMI_STATE = 0x41;//65
        public const byte USR_GET_CUR_VOL_IDX = 0x42;//66
        public const byte USR_GET_CUR_EQ_STATE = 0x43;//67
        public const byte USR_GET_CUR_GR_INFO = 0x70;//112
        public const byte USR_GET_CUR_PTP_STATE = 0x71;//113

        public const byte USR_SET_A2DP_VOLIDX = 0x30; // 48
        public const byte USR_SET_SCO_VOLIDX = 0x31; // 49
        public const byte USR_SET_EQ_ONOFF = 0x32; // 50
        public const byte USR_SET_EQ_IDX = 0x33; // 51

        public const byte USR_PTP_PAIRING = 0x50;  // 80
        public const byte USR_CREATE_PTP_LINK = 0x51;//81
        public const byte USR_CREATE_PTP_BT_LINK = 0x52;//82
        public const byte USR_PTP_HANDOVER = 0x53;//83
        public const byte USR_DISC_PTP_LINK = 0x54;//84
        public const byte USR_DISC_PTP_BT_LINK = 0x55;//85
        public const byte USR_PTP_SCAN_ENABLE = 0x56;//86
        public const byte USR_PTP_SCAN_ACTIVITY = 0x57;//87

        public const byte USR_WRITE_GR_INFO = 0x5B; // 91
        public const byte USR_DELETE_GR_INFO = 0x5C; // 92

        public const byte USR_SPK_MUTE_ONOFF = 0x90;//144
        public const byte USR_MIC_MUTE_ONOFF = 0x92;//146 USR_MUTE_MIC_TOGGLE
        public const byte USR_SET_LANGUAGE = 0x94;// 148
        public const byte USR_PLAY_VOICE_PROMPT = 0x95;//TWS_PLAY_VOICE_PROMPT	149
        public const byte USR_PLAY_TONE = 0x96;//TWS_PLAY_UI_TONE	150
        public const byte USR_ANC_ON_OFF = 0xB0;//176
        public const byte USR_ANC_SET_PROFILE = 0xB1;//177
        public const byte USR_ANC_SET_FF_GAIN = 0xB2;//178
        public const byte USR_HT_ONOFF = 0xB3;//179
        public const byte USR_HT_SET_AUDIO_GAIN = 0xB4;//180
        public const byte USR_HT_SET_MIC_GAIN = 0xB5;//181

        public const byte USR_VAD_ENABLE = 0xB8;//184Disable / Enable the VAD

        public const byte USR_GET_CUR_ANC_STATE = 0xC0;//192
        public const byte USR_GET_CUR_HT_STATE = 0xC1;//193

        /// <summary>
        /// The 0xF1 to 0xFA block is the one hasRtsDtrTimePeriod examines: 0xF1 through 0xF6 count
        /// as taking a time period, while 0xF7 through 0xFA do not.
        /// </summary>
        public const byte USR_USER_POWER_ON_RTS = 0xF1;// 241
        public const byte USR_USER_RESET_DTR = 0xF2; // 242
        public const byte USR_RTS_10 = 0xF3; // 243
        public const byte USR_DTR_10 = 0xF4; // 244
        public const byte USR_RTS_01 = 0xF5; // 245
        public const byte USR_DTR_01 = 0xF6; // 246
        public const byte USR_RTS_1 = 0xF7; // 247
        public const byte USR_DTR_1 = 0xF8; // 248
        public const byte USR_RTS_0 = 0xF9; // 249
        public const byte USR_DTR_0 = 0xFA; // 250

        public const byte USR_SET_A2DP_VOLIDX_UP = 0xFB; // 251
        public const byte USR_SET_A2DP_VOLIDX_DOWN = 0xFC; // 252

        public const byte USR_SET_SCO_VOLIDX_UP = 0xFD; // 253
        public const byte USR_SET_SCO_VOLIDX_DOWN = 0xFE; // 254

        public const byte USR_BLE_ON_OFF = 0x80; //Enable / Disable BLE
        public const byte USR_BLE_ADV_ONOFF = 0x81; // Enable / Disable BLE ADV
        public const byte USR_BLE_ADV_DATA = 0x82; // Set Advertising data
        public const byte USR_BLE_ADV_PARA = 0x83; // Set advertising parameter
        public const byte USR_BLE_RANDOM_ADDR = 0x84; // Set random address
        public const byte USR_BLE_ADV_SCAN_RESPONSE_DATA = 0x85; // Set Scaning data

        /// <summary>
        /// Returns the names of all public fields of the selected table, in the order GetMembers
        /// yields them, which reflection does not promise to be declaration order. Const fields are
        /// reported as fields, so command constants are listed, while methods and constructors are
        /// dropped by the MemberType check.
        /// </summary>
        public static List<string> getCmdNames()
        {
            List<string> list = new List<string>();

            MemberInfo[] ms = null;
            if (IS_279)
            {
                ms = typeof(MMI_Commands_279).GetMembers();
            }
            else
            {
                ms = typeof(MMI_Commands_267).GetMembers();
            }

            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    list.Add(m.Name);
                }
            }
            return list;
        }
        /// <summary>
        /// Looks a command up by exact, case-sensitive field name in the selected table and reads
        /// the static value through GetField and GetValue(null). It echoes the value to the console
        /// as two hex digits, so a field holding 0x1D prints as NAME=1D. A name with no matching
        /// field, null included, reaches the throw with the message cmd_not_found= followed by the
        /// name.
        /// </summary>
        public static Byte getCmd(string name)
        {
            MemberInfo[] ms = null;
            if (IS_279)
            {
                ms = typeof(MMI_Commands_279).GetMembers();
            }
            else
            {
                ms = typeof(MMI_Commands_267).GetMembers();
            }

            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field && m.Name.Equals(name))
                {
                    Byte b = 0;
                    if (IS_279)
                    {
                        b = (byte)typeof(MMI_Commands_279).GetField(m.Name).GetValue(null);
                    }
                    else
                    {
                        b = (byte)typeof(MMI_Commands_267).GetField(m.Name).GetValue(null);
                    }
                    Console.WriteLine(m.Name + "=" + b.ToString("X2"));
                    return b;
                }
            }
            throw new Exception("cmd_not_found=" + name);
        }


        /// <summary>
        /// Reverse lookup: reads each public field's value and returns the first name whose byte
        /// equals cmd, so if two fields share a value, the one reflection lists first wins. A byte
        /// no field holds returns the string UNKNOW instead of throwing, unlike getCmd.
        /// </summary>
        public static string getCmdName(byte cmd)
        {
            MemberInfo[] ms = null;
            if (IS_279)
            {
                ms = typeof(MMI_Commands_279).GetMembers();
            }
            else
            {
                ms = typeof(MMI_Commands_267).GetMembers();
            }

            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    if (IS_279)
                    {

                        Byte b = (byte)typeof(MMI_Commands_279).GetField(m.Name).GetValue(null);
                        if (b == cmd)
                        {
                            return m.Name;
                        }
                    }
                    else
                    {
                        Byte b = (byte)typeof(MMI_Commands_267).GetField(m.Name).GetValue(null);
                        if (b == cmd)
                        {
                            return m.Name;
                        }
                    }
                }
            }
            return "UNKNOW";
        }

        /// <summary>
        /// Compares against this class's constants, not the selected table. It is true for 0xF1,
        /// 0xF2 and 0xF3 to 0xF6, and false for every other byte. For example, 0xF5 (USR_RTS_01)
        /// gives true and 0xF9 (USR_RTS_0) gives false.
        /// </summary>
        public static bool hasRtsDtrTimePeriod(byte cmd)
        {
            if (cmd == USR_USER_POWER_ON_RTS || cmd == USR_USER_RESET_DTR
                || cmd==USR_RTS_01 || cmd==USR_RTS_10 || cmd==USR_DTR_10 || cmd==USR_DTR_01
                )
            {
                return true;
            }
            return false;
        }
    }
}
