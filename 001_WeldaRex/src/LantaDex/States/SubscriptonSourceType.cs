 /*
  * Sixty-six states and events whose implicit values count up from zero in declaration order, so
  * inserting or reordering a member renumbers every later one. They fall into blocks: USER_MMI_FSM
  * states, USER_PTP role and result events, profile updates, then TR-prefixed MMI, role, adapter
  * and charger states.
  */
 namespace LantaDex.States
 {
     /// <summary>
    /// Listing various option  for the TWS device (Primary and Secondary) while performing the test.
    /// </summary>
    public enum SubscriptonSourceType
     {
         /// <summary>
         /// Value 0; the ten USER_MMI_FSM states occupy 0 to 9.
         /// </summary>
         USER_MMI_FSM_STATE_POWER_OFF,
         USER_MMI_FSM_STATE_POWER_ON,
         USER_MMI_FSM_STATE_CONNECTABLE,
         USER_MMI_FSM_STATE_PAIRING,
         USER_MMI_FSM_STATE_CONNECTED,
         USER_MMI_FSM_STATE_PLAYING,
         USER_MMI_FSM_STATE_HSP_HFP_INCOMING,
         USER_MMI_FSM_STATE_HSP_HFP_OUTGOING,
         USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITH_SCO,
         USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITHOUT_SCO,
         USER_PTP_STANDALONE,
         USER_PTP_PRIMARY,
         USER_PTP_SECONDARY,
         USER_LINKBACK_OK,
         USER_LINKBACK_FAIL,
         USER_PTP_PAIRING_OK,
         USER_PTP_PAIRING_FAIL,
         USER_PTP_CREATE_CONN_OK,
         USER_PTP_CREATE_CONN_FAIL,
         USER_PTP_HANDOVER_OK,
         USER_PTP_HANDOVER_FAIL,
         /// <summary>
         /// PROFILE_UPDATE is 21, and its six variants take 22 to 27.
         /// </summary>
         PROFILE_UPDATE,
         PROFILE_UPDATE_A2DP,
         PROFILE_UPDATE_AVRCP,
         PROFILE_UPDATE_HF,
         PROFILE_UPDATE_HS,
         PROFILE_UPDATE_SPP,
         PROFILE_UPDATE_GATT,
         /// <summary>
         /// MMI_CMD_RESPONSE is 28, NO_DATA 29 and UNKONW 30, all ahead of the TR block.
         /// </summary>
         MMI_CMD_RESPONSE,
         NO_DATA,
         UNKONW,
         TR_MMI_STATE_POWER_OFF,
         TR_MMI_STATE_POWER_ON,
         TR_MMI_STATE_STANDBY,
         TR_MMI_STATE_PAIRING,
         TR_MMI_STATE_LINK_BACK,
         TR_MMI_STATE_CONNECTED,
         TR_MMI_STATE_PLAYING,
         TR_MMI_STATE_INCOMING_CALL,
         TR_MMI_STATE_OUTGOING_CALL,
         TR_MMI_STATE_VOICE_RECOGNITION_ONGOING,
         TR_MMI_STATE_CALL_ACTIVE,
         TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_WAITING,
         TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_HOLD,
         TR_ROLE_STANDALONE,
         TR_ROLE_PRIMARY,
         TR_ROLE_SECONDARY,
         TR_ROLE_AUTO_CONNECTING,
         TR_ADAPTER_UNKNOW,
         TR_ADAPTER_PLUG,
         TR_ADAPTER_NUPLUG,
         TR_ADAPTER_UNPLUG_DETECT,
         TR_ADAPTER_APT_MIN_NOT_GOOD,
         /// <summary>
         /// Charger states run from TR_CHARGER_IDLE at 53 to TR_CHARGER_ERROR at 64.
         /// </summary>
         TR_CHARGER_IDLE,
         TR_CHARGER_TC,
         TR_CHARGER_PRECG,
         TR_CHARGER_CC,
         TR_CHARGER_CV,
         TR_CHARGER_COMPLETE,
         TR_CHARGER_RECAG,
         TR_CHARGER_BAT_OVER,
         TR_CHARGER_ADT_MIN_NOT_GD,
         TR_CHARGER_ADT_MAX_NOT_GD,
         TR_CHARGER_TO,
         TR_CHARGER_ERROR,
         /// <summary>
         /// Last member, at 65, above every other value.
         /// </summary>
         TR_ALL_STATE
     };
 }
