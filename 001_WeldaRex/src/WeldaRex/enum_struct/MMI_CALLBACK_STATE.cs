/*
 * Turns the raw byte responses from a device into MMI_P2P_STATE values, and turns those values
 * into display text and filtered lists. toMMIState picks one of two layouts from the static
 * MMI_Commands.IS_279 flag. In the 279 layout a one-byte indicator sits at offset 10 and its value
 * at offset 11 or 12, and the results are TR_ values. In the 267 layout a 16-bit command is read
 * at offset 10 and a state byte at offset 12, and the results are USER_ or PROFILE_ values.
 * getProfileState and toMMIState_279_all decode the extra detail that getStateText later reads
 * back from a ResMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct
{
    public class MMI_CALLBACK_STATE
    {
        /// <summary>
        /// Command codes compared with the 16-bit field at offset 10 in the 267 layout.
        /// PROFILE_UPDATE is also the only command getProfileState accepts.
        /// </summary>
        public const ushort MMI_STATE_UPDATE = 0x01;
        public const ushort PTP_STATE_UPDATE = 0x02;
        public const ushort PROFILE_UPDATE = 0x10;
        public const ushort MMI_CMD_RESPONSE = 0x80;

        /// <summary>
        /// Masks tested against the 16-bit flag word at offset 14 in getProfileState. Each set bit
        /// adds one profile entry, in the order these masks are listed.
        /// </summary>
        public const ushort PRF_A2DP_BIT = 0x01;
        public const ushort RRF_AVRCP_BIT = 0x02;
        public const ushort PRF_HF_BIT = 0x04;
        public const ushort PRF_HS_BIT = 0x08;
        public const ushort PRF_SPP_BIT = 0x10;
        public const ushort PRF_GATT_BIT = 0x20;

        /// <summary>
        /// One-byte indicator codes read from offset 10 in the 279 layout. Codes without a branch
        /// in toMMIState_279, such as A2DP, HF, ANC or HT updates, fall through to UNKONW.
        /// </summary>
        public const byte REMOTE_IND_UPDATE_NULL = 0x00;
        public const byte REMOTE_IND_MMI_STATE_UPDATE = 0x01;
        public const byte REMOTE_IND_BT_CONNECTED_PROFILES = 0x02;
        public const byte REMOTE_IND_PTP_STATE_UPDATE = 0x03;
        public const byte REMOTE_IND_A2DP_STATE_UPDATE = 0x04;
        public const byte REMOTE_IND_HF_STATE_UPDATE = 0x05;
        public const byte REMOTE_IND_ANC_STATE_UPDATE = 0x06;
        public const byte REMOTE_IND_HT_STATE_UPDATE = 0x07;
        public const byte REMOTE_IND_POWER_ADAPTER_UPDATE = 0x08;
        public const byte REMOTE_IND_CHARGER_STATE_UPDATE = 0x09;

        public const byte REMOTE_IND_UPDATE_ALL_STATE = 0x70;
        public const byte REMOTE_IND_MMI_CMD_RESPONSE = 0x80;
        public const byte REMOTE_IND_TOTAL = 0x81;

        /// <summary>
        /// Returns an empty array, never null, when the response is shorter than 13 bytes, when the
        /// command is not PROFILE_UPDATE, or when the length is not exactly 16. For example, a flag
        /// word of 0x0005 yields { PROFILE_UPDATE_A2DP, PROFILE_UPDATE_HF }.
        /// </summary>
        public static MMI_P2P_STATE[] getProfileState(byte[] response)
        {
            List<MMI_P2P_STATE> list = new List<MMI_P2P_STATE>();

            if (response.Length < 13)
            {
                return list.ToArray();
            }

            ushort cmd = BitConverter.ToUInt16(response, 10);
            // Requiring exactly 16 bytes keeps the reads at offsets 12 and 14 in range.
            if (cmd != PROFILE_UPDATE || response.Length != 16)
            {
                return list.ToArray();
            }

            ushort type = BitConverter.ToUInt16(response, 12);
            ushort flag = BitConverter.ToUInt16(response, 14);

            if ((flag & PRF_A2DP_BIT) == PRF_A2DP_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_A2DP);
            }
            if ((flag & RRF_AVRCP_BIT) == RRF_AVRCP_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_AVRCP);
            }
            if ((flag & PRF_HF_BIT) == PRF_HF_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_HF);
            }
            if ((flag & PRF_HS_BIT) == PRF_HS_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_HS);
            }
            if ((flag & PRF_SPP_BIT) == PRF_SPP_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_SPP);
            }
            if ((flag & PRF_GATT_BIT) == PRF_GATT_BIT)
            {
                list.Add(MMI_P2P_STATE.PROFILE_UPDATE_GATT);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Which decoder runs depends only on the static IS_279 flag, so the same bytes give a TR_
        /// value or a USER_ value depending on that flag.
        /// </summary>
        public static MMI_P2P_STATE toMMIState(byte[] response)
        {
            if (MMI_Commands.IS_279)
            {
                return toMMIState_279(response);
            }
            else
            {
                return toMMIState_267(response);
            }
        }

        public static string toStateTxt(MMI_P2P_STATE mps)
        {
            return mps.ToString();
        }

        /// <summary>
        /// Needs at least 12 bytes so that response[11] can be read; shorter input gives NO_DATA.
        /// For example, 0x01 at offset 10 and 0x05 at offset 11 give TR_MMI_STATE_CONNECTED.
        /// </summary>
        public static MMI_P2P_STATE toMMIState_279(byte[] response)
        {
            if (response.Length < 12)
            {
                return MMI_P2P_STATE.NO_DATA;
            }
            byte cmd = response[10];

            if (cmd == REMOTE_IND_UPDATE_NULL)
            {
                return MMI_P2P_STATE.UNKONW;
            }
            else if (cmd == REMOTE_IND_MMI_STATE_UPDATE)
            {
                return to_REMOTE_IND_MMI_STATE_UPDATE(response[11]);
            }
            else if (cmd == REMOTE_IND_PTP_STATE_UPDATE)
            {
                // The PTP value sits one byte later, at offset 12. A 12-byte PTP response skips
                // this block and ends as UNKONW.
                if (response.Length >= 13)
                {
                    byte type = response[11];
                    byte state = response[12];
                    return to_REMOTE_IND_PTP_STATE_UPDATE(state);
                }
            }
            else if (cmd == REMOTE_IND_POWER_ADAPTER_UPDATE)
            {
                return to_REMOTE_IND_POWER_ADAPTER_UPDATE(response[11]);
            }
            else if (cmd == REMOTE_IND_CHARGER_STATE_UPDATE)
            {
                return to_REMOTE_IND_CHARGER_STATE_UPDATE(response[11]);
            }
            else if (cmd == REMOTE_IND_UPDATE_ALL_STATE)
            {
                // Only the marker is returned here. The individual states come from
                // toMMIState_279_all, and getStateText prints them from ResMessage.state_all_279.
                return MMI_P2P_STATE.TR_ALL_STATE;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Returns null, not an empty array, for null input or input shorter than 38 bytes.
        /// Otherwise it returns exactly four entries, decoded from bytes 12, 17, 19 and 21 in that
        /// order: MMI state, role, adapter, charger.
        /// </summary>
        public static MMI_P2P_STATE[] toMMIState_279_all(byte[] response)
        {
            if (response == null)
            {
                return null;
            }
            if (response.Length < 38)
            {
                return null;
            }
            return new List<MMI_P2P_STATE>() {
                to_REMOTE_IND_MMI_STATE_UPDATE(response[12]),
                to_REMOTE_IND_PTP_STATE_UPDATE(response[17]),
                to_REMOTE_IND_POWER_ADAPTER_UPDATE(response[19]),
                to_REMOTE_IND_CHARGER_STATE_UPDATE(response[21]) }.ToArray();
        }

        /// <summary>
        /// Maps charger codes 0 through 11 one to one onto the TR_CHARGER_ values. Any other byte
        /// gives UNKONW.
        /// </summary>
        public static MMI_P2P_STATE to_REMOTE_IND_CHARGER_STATE_UPDATE(byte power_charger_state)
        {
            if (power_charger_state == 0)
            {
                return MMI_P2P_STATE.TR_CHARGER_IDLE;
            }
            else if (power_charger_state == 1)
            {
                return MMI_P2P_STATE.TR_CHARGER_TC;
            }
            else if (power_charger_state == 2)
            {
                return MMI_P2P_STATE.TR_CHARGER_PRECG;
            }
            else if (power_charger_state == 3)
            {
                return MMI_P2P_STATE.TR_CHARGER_CC;
            }
            else if (power_charger_state == 4)
            {
                return MMI_P2P_STATE.TR_CHARGER_CV;
            }
            else if (power_charger_state == 5)
            {
                return MMI_P2P_STATE.TR_CHARGER_COMPLETE;
            }
            else if (power_charger_state == 6)
            {
                return MMI_P2P_STATE.TR_CHARGER_RECAG;
            }
            else if (power_charger_state == 7)
            {
                return MMI_P2P_STATE.TR_CHARGER_BAT_OVER;
            }
            else if (power_charger_state == 8)
            {
                return MMI_P2P_STATE.TR_CHARGER_ADT_MIN_NOT_GD;
            }
            else if (power_charger_state == 9)
            {
                return MMI_P2P_STATE.TR_CHARGER_ADT_MAX_NOT_GD;
            }
            else if (power_charger_state == 10)
            {
                return MMI_P2P_STATE.TR_CHARGER_TO;
            }
            else if (power_charger_state == 11)
            {
                return MMI_P2P_STATE.TR_CHARGER_ERROR;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Code 0 maps to TR_ADAPTER_UNKNOW, which is a different value from the UNKONW returned
        /// for codes above 4.
        /// </summary>
        public static MMI_P2P_STATE to_REMOTE_IND_POWER_ADAPTER_UPDATE(byte power_adapter_state)
        {
            if (power_adapter_state == 0)
            {
                return MMI_P2P_STATE.TR_ADAPTER_UNKNOW;
            }
            else if (power_adapter_state == 1)
            {
                return MMI_P2P_STATE.TR_ADAPTER_PLUG;
            }
            else if (power_adapter_state == 2)
            {
                return MMI_P2P_STATE.TR_ADAPTER_NUPLUG;
            }
            else if (power_adapter_state == 3)
            {
                return MMI_P2P_STATE.TR_ADAPTER_UNPLUG_DETECT;
            }
            else if (power_adapter_state == 4)
            {
                return MMI_P2P_STATE.TR_ADAPTER_APT_MIN_NOT_GOOD;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Codes 0 through 3 map to the four TR_ROLE values, and anything else gives UNKONW. Both
        /// the single PTP update and the all-state decoder use this mapping.
        /// </summary>
        public static MMI_P2P_STATE to_REMOTE_IND_PTP_STATE_UPDATE(byte grs_role)
        {
            if (grs_role == 0)
            {
                return MMI_P2P_STATE.TR_ROLE_STANDALONE;
            }
            else if (grs_role == 1)
            {
                return MMI_P2P_STATE.TR_ROLE_PRIMARY;
            }
            else if (grs_role == 2)
            {
                return MMI_P2P_STATE.TR_ROLE_SECONDARY;
            }
            else if (grs_role == 3)
            {
                return MMI_P2P_STATE.TR_ROLE_AUTO_CONNECTING;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Codes 0x00 through 0x0C map in sequence onto the TR_MMI_STATE values. Any higher byte
        /// gives UNKONW.
        /// </summary>
        public static MMI_P2P_STATE to_REMOTE_IND_MMI_STATE_UPDATE(byte state)
        {
            if (state == 0x00)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_POWER_OFF;
            }
            else if (state == 0x01)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_POWER_ON;
            }
            else if (state == 0x02)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_STANDBY;
            }
            else if (state == 0x03)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_PAIRING;
            }
            else if (state == 0x04)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_LINK_BACK;
            }
            else if (state == 0x05)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_CONNECTED;
            }
            else if (state == 0x06)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_PLAYING;
            }
            else if (state == 0x07)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_INCOMING_CALL;
            }
            else if (state == 0x08)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_OUTGOING_CALL;
            }
            else if (state == 0x09)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_VOICE_RECOGNITION_ONGOING;
            }
            else if (state == 0x0A)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_CALL_ACTIVE;
            }
            else if (state == 0x0B)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_WAITING;
            }
            else if (state == 0x0C)
            {
                return MMI_P2P_STATE.TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_HOLD;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Needs 13 bytes so that the state byte at offset 12 exists. The command is read with
        /// BitConverter in host byte order, so on a little-endian host bytes 05 00 00 at offsets 10
        /// to 12 give command 0x0005 and USER_PTP_CREATE_CONN_OK. For commands 0x03 to 0x06 a state
        /// of 0 means OK and any nonzero value means FAIL.
        /// </summary>
        public static MMI_P2P_STATE toMMIState_267(byte[] response)
        {
            if (response.Length < 13)
            {
                return MMI_P2P_STATE.NO_DATA;
            }
            ushort cmd = BitConverter.ToUInt16(response, 10);
            byte state = response[12];

            if (cmd == MMI_STATE_UPDATE)
            {
                return to_MMI_STATE(state);
            }
            else if (cmd == PTP_STATE_UPDATE)
            {
                return to_PTP_STATE(state);
            }
            else if (cmd == 0x03)
            {
                return state == 0 ? MMI_P2P_STATE.USER_LINKBACK_OK : MMI_P2P_STATE.USER_LINKBACK_FAIL;
            }
            else if (cmd == 0x04)
            {
                return state == 0 ? MMI_P2P_STATE.USER_PTP_PAIRING_OK : MMI_P2P_STATE.USER_PTP_PAIRING_FAIL;
            }
            else if (cmd == 0x05)
            {
                return state == 0 ? MMI_P2P_STATE.USER_PTP_CREATE_CONN_OK : MMI_P2P_STATE.USER_PTP_CREATE_CONN_FAIL;
            }
            else if (cmd == 0x06)
            {
                return state == 0 ? MMI_P2P_STATE.USER_PTP_HANDOVER_OK : MMI_P2P_STATE.USER_PTP_HANDOVER_FAIL;
            }
            else if (cmd == PROFILE_UPDATE)
            {
                return MMI_P2P_STATE.PROFILE_UPDATE;
            }
            else if (cmd == MMI_CMD_RESPONSE)
            {
                // Only a 15-byte response is unpacked. Byte 12 holds the acknowledged command code
                // and byte 14 the state. Code 0x41 is decoded as an MMI state and 0x71 as a PTP
                // state. Any other length or code gives the generic MMI_CMD_RESPONSE.
                if (response.Length == 15)
                {
                    byte cmd_ack = response[12];
                    state = response[14];
                    if (cmd_ack == 0x41)
                    {
                        return to_MMI_STATE(state);
                    }
                    else if (cmd_ack == 0x71)
                    {
                        return to_PTP_STATE(state);
                    }
                }
                return MMI_P2P_STATE.MMI_CMD_RESPONSE;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// Only codes 0 to 2 are mapped. Unlike the 279 role mapping, there is no auto-connecting
        /// value.
        /// </summary>
        public static MMI_P2P_STATE to_PTP_STATE(byte state)
        {
            if (state == 0x00)
            {
                return MMI_P2P_STATE.USER_PTP_STANDALONE;
            }
            else if (state == 0x01)
            {
                return MMI_P2P_STATE.USER_PTP_PRIMARY;
            }
            else if (state == 0x02)
            {
                return MMI_P2P_STATE.USER_PTP_SECONDARY;
            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// The codes are not contiguous. 0x0E maps to POWER_ON, while 0x01, 0x0A to 0x0D and
        /// anything above 0x0E give UNKONW.
        /// </summary>
        public static MMI_P2P_STATE to_MMI_STATE(byte state)
        {
            if (state == 0x00)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_POWER_OFF;

            }
            else if (state == 0x0E)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_POWER_ON;

            }
            else if (state == 0x02)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_CONNECTABLE;

            }
            else if (state == 0x03)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_PAIRING;

            }
            else if (state == 0x04)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_CONNECTED;

            }
            else if (state == 0x05)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_PLAYING;

            }
            else if (state == 0x06)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_HSP_HFP_INCOMING;

            }
            else if (state == 0x07)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_HSP_HFP_OUTGOING;

            }
            else if (state == 0x08)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITH_SCO;

            }
            else if (state == 0x09)
            {
                return MMI_P2P_STATE.USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITHOUT_SCO;

            }
            return MMI_P2P_STATE.UNKONW;
        }

        /// <summary>
        /// A null message gives "UNKONW". Otherwise the text is the enum name, followed by detail
        /// in parentheses for PROFILE_UPDATE or TR_ALL_STATE when the matching array is non-empty.
        /// For example: "PROFILE_UPDATE (A2DP,HF)".
        /// </summary>
        public static string getStateText(ResMessage rm)
        {
            if (rm == null)
            {
                return MMI_P2P_STATE.UNKONW.ToString();
            }

            string text = toStateTxt(rm.state);

            if (rm.state == MMI_P2P_STATE.PROFILE_UPDATE && rm.state_profile != null && rm.state_profile.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (MMI_P2P_STATE item in rm.state_profile)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    // Cuts off the length of "PROFILE_UPDATE" plus one character, so
                    // PROFILE_UPDATE_A2DP becomes A2DP. This depends on every entry's name
                    // carrying that prefix, as the entries from getProfileState do.
                    sb.Append(item.ToString().Substring(MMI_P2P_STATE.PROFILE_UPDATE.ToString().Length + 1));
                }
                text = text + " (" + sb.ToString() + ")";
            }
            else if (rm.state == MMI_P2P_STATE.TR_ALL_STATE && rm.state_all_279 != null && rm.state_all_279.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (MMI_P2P_STATE item in rm.state_all_279)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(toStateTxt(item));
                }
                text = text + " (" + sb.ToString() + ")";
            }
            return text;
        }

        /// <summary>
        /// True for the four TR_ROLE values and the three USER_PTP role values. The USER_PTP OK and
        /// FAIL result values are not counted.
        /// </summary>
        public static bool isPTPState(MMI_P2P_STATE ps)
        {
            return ps == MMI_P2P_STATE.TR_ROLE_STANDALONE
                || ps == MMI_P2P_STATE.TR_ROLE_PRIMARY
                || ps == MMI_P2P_STATE.TR_ROLE_SECONDARY
                || ps == MMI_P2P_STATE.TR_ROLE_AUTO_CONNECTING
                || ps == MMI_P2P_STATE.USER_PTP_STANDALONE
                || ps == MMI_P2P_STATE.USER_PTP_PRIMARY
                || ps == MMI_P2P_STATE.USER_PTP_SECONDARY;
        }

        /// <summary>
        /// Walks the enum in Enum.GetValues order and drops the four bookkeeping values NO_DATA,
        /// MMI_CMD_RESPONSE, UNKONW and PROFILE_UPDATE. It then keeps only names starting with
        /// "TR_" when is_279 is true, and only names without that prefix otherwise, so a new enum
        /// value's family is decided by its name.
        /// </summary>
        public static List<MMI_P2P_STATE> getStateList(bool is_279)
        {
            List<MMI_P2P_STATE> state_list = new List<MMI_P2P_STATE>();
            Array infos = Enum.GetValues(typeof(MMI_P2P_STATE));
            foreach (MMI_P2P_STATE item in infos)
            {
                if (item == MMI_P2P_STATE.NO_DATA
                    || item == MMI_P2P_STATE.MMI_CMD_RESPONSE
                    || item == MMI_P2P_STATE.UNKONW
                    || item == MMI_P2P_STATE.PROFILE_UPDATE
                    )
                {
                    continue;
                }
                if (is_279 && !item.ToString().StartsWith("TR_"))
                {
                    continue;
                }
                else if (!is_279 && item.ToString().StartsWith("TR_"))
                {
                    continue;
                }
                state_list.Add(item);
            }
            return state_list;
        }
    }
}
