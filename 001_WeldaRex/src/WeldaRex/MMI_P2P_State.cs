namespace WeldaRex
{
    /// <summary>
    /// The order defines the implicit values 0 to 4. Unknow is the last one.
    /// </summary>
    public enum GRS_STATUS
    {
        Standalone_L,
        Standalone_R,
        GRS_L,
        GRS_R,
        Unknow
    }
    /// <summary>
    /// Each Secondary value is its Primary value plus 4 (L: 2 to 6, R: 3 to 7). Unknow is 4, so
    /// there is no "Standalone plus 4" entry.
    /// </summary>
    public enum GRS_STATUS2
    {
        Standalone_L = 0,
        Standalone_R = 1,
        GRS_L_Primary = 2,
        GRS_L_Secondary = 6,
        GRS_R_Primary = 3,
        GRS_R_Secondary = 7,
        Unknow = 4
    }
    /// <summary>
    /// Values are implicit and follow declaration order. The trailing numbers record them, so
    /// inserting an entry shifts every later value and leaves those comments wrong.
    /// </summary>
    public enum MMI_P2P_STATE
    {
        /** Power off. */
        USER_MMI_FSM_STATE_POWER_OFF,                         // 0

        /** Power on. */
        USER_MMI_FSM_STATE_POWER_ON,                          // 1

        /** Connectable. */
        USER_MMI_FSM_STATE_CONNECTABLE,                       // 2

        /** Pairing, and not connected. */
        USER_MMI_FSM_STATE_PAIRING,                           // 3

        /** Connected. */
        USER_MMI_FSM_STATE_CONNECTED,                         // 4

        /** Streaming audio is playing. */
        USER_MMI_FSM_STATE_PLAYING,                           // 5

        /**
         * HSP/HFP (that is, handsfree) incoming phone call is ringing.
         */
        USER_MMI_FSM_STATE_HSP_HFP_INCOMING,                  // 6

        /** HSP/HFP outgoing phone call is ringing */
        USER_MMI_FSM_STATE_HSP_HFP_OUTGOING,                  // 7

        /** HSP/HFP phone call is talking, and headset has a SCO audio connection */
        USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITH_SCO,          // 8

        /** HSP/HFP phone call is talking, but SCO audio connection has not been created yet */
        USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITHOUT_SCO,       // 9

        /** Two earbuds are acting in standalone mode */
        USER_PTP_STANDALONE,                                  // 10

        /** This earbud plays the primary role */
        USER_PTP_PRIMARY,                                     // 11

        /** This earbud plays the secondary role */
        USER_PTP_SECONDARY,                                   // 12

        /** ptp slave has already incomm with ptp master */
        USER_LINKBACK_OK,                                     // 13

        /** ptp slave that incomm with ptp master is fail */
        USER_LINKBACK_FAIL,                                   // 14

        /** ptp pairing is ok */
        USER_PTP_PAIRING_OK,                                  // 15

        /** ptp pairing is fail */
        USER_PTP_PAIRING_FAIL,                                // 16

        /** ptp create connection is ok */
        USER_PTP_CREATE_CONN_OK,                              // 17

        /** ptp create connection is fail */
        USER_PTP_CREATE_CONN_FAIL,                            // 18

        /** ptp handover is ok */
        USER_PTP_HANDOVER_OK,                                 // 19
        /** ptp handover is fail, both EB switch to standalone mode (will re-cnn)*/
        USER_PTP_HANDOVER_FAIL,                               // 20

        /// <summary>
        /// The profile update entries continue the implicit numbering at 21.
        /// </summary>
        PROFILE_UPDATE,// 21
        PROFILE_UPDATE_A2DP,// 22
        PROFILE_UPDATE_AVRCP,// 23
        PROFILE_UPDATE_HF, // 24
        PROFILE_UPDATE_HS,// 25
        PROFILE_UPDATE_SPP, // 26
        PROFILE_UPDATE_GATT,// 27

        /// <summary>
        /// These three entries take 28 to 30 and separate the states above from the TR_ block that
        /// starts at 31.
        /// </summary>
        MMI_CMD_RESPONSE,// 28
        NO_DATA,// 29
        UNKONW,// 30

        /** MMI State Power off. Applies to LINK/TR and TL project */
        TR_MMI_STATE_POWER_OFF,                                                  // 31

        /** MMI State Power ON. Applies to LINK/TR and TL project */
        TR_MMI_STATE_POWER_ON,                                                   // 32

        /** MMI State Standby. Applies to LINK/TR and TL project */
        TR_MMI_STATE_STANDBY,                                                    // 33

        /** MMI State Pairing Start. Applies to LINK/TR and TL project */
        TR_MMI_STATE_PAIRING,                                                    // 34

        /** MMI State Linkback Start. Applies to LINK/TR and TL project */
        TR_MMI_STATE_LINK_BACK,                                                  // 35

        /** MMI State Connected. Applies to LINK/TR and TL project */
        TR_MMI_STATE_CONNECTED,                                                  // 36

        /** MMI State Playing. Applies to LINK/TR project */
        TR_MMI_STATE_PLAYING,                                                    // 37

        /** MMI State Incoming Call. Applies to LINK/TR project */
        TR_MMI_STATE_INCOMING_CALL,                                              // 38

        /** MMI State Outgoing Call. Applies to LINK/TR project */
        TR_MMI_STATE_OUTGOING_CALL,                                              // 39

        /**
         * MMI State Voice Recognition Ongoing.
         * Applies to LINK/TR project, handsfree scenario
         */
        TR_MMI_STATE_VOICE_RECOGNITION_ONGOING,                                  // 40

        /**
         * MMI State Call Active.
         * Applies to LINK/TR project, handsfree scenario
         */
        TR_MMI_STATE_CALL_ACTIVE,                                                // 41

        /**
         * MMI State Call Active with Call Waiting.
         * Applies to LINK/TR project, handsfree scenario
         */
        TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_WAITING,                              // 42

        /**
         * MMI State Call Active with Call Hold.
         * Applies to LINK/TR project, handsfree scenario
         */
        TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_HOLD,                                 // 43

        /** MMI ROLE Standalone. Applies to TL project */
        TR_ROLE_STANDALONE,                                                      // 44

        /** MMI ROLE Primary. Applies to TL project */
        TR_ROLE_PRIMARY,                                                         // 45

        /** MMI ROLE Secondary. Applies to TL project */
        TR_ROLE_SECONDARY,                                                       // 46

        /** MMI ROLE Auto-Connecting. Applies to TL project */
        TR_ROLE_AUTO_CONNECTING,                                                 // 47

        /** MMI ADAPTER Unknow. Applies to TL project */
        TR_ADAPTER_UNKNOW,                                                       // 48

        /** MMI ADAPTER Plug. Applies to TL project */
        TR_ADAPTER_PLUG,                                                         // 49

        /** MMI ADAPTER NonPlug. Applies to TL project */
        TR_ADAPTER_NUPLUG,                                                       // 50

        /** MMI ADAPTER Charger Unplug Detect. Applies to TL project */
        TR_ADAPTER_UNPLUG_DETECT,                                                // 51

        /** MMI ADAPTER BVP Not Good. Applies to TL project */
        TR_ADAPTER_APT_MIN_NOT_GOOD,                                             // 52

        /** MMI CHARGER Idle. Applies to TL project */
        TR_CHARGER_IDLE,                                                         // 53

        /** MMI CHARGER Trickle Charging. Applies to TL project */
        TR_CHARGER_TC,                                                           // 54

        /** MMI CHARGER Pre-Charging. Applies to TL project */
        TR_CHARGER_PRECG,                                                        // 55

        /** MMI CHARGER Constant Current Charging. Applies to TL project */
        TR_CHARGER_CC,                                                           // 56

        /** MMI CHARGER Constant Voltage Charging. Applies to TL project */
        TR_CHARGER_CV,                                                           // 57

        /** MMI CHARGER Complete. Applies to TL project */
        TR_CHARGER_COMPLETE,                                                     // 58

        /** MMI CHARGER Re-Charging. Applies to TL project */
        TR_CHARGER_RECAG,                                                        // 59

        /** MMI CHARGER Battery Over. Applies to TL project */
        TR_CHARGER_BAT_OVER,                                                     // 60

        /** MMI CHARGER BVP Not Good Min Temp. Applies to TL project */
        TR_CHARGER_ADT_MIN_NOT_GD,                                               // 61

        /** MMI CHARGER BVP Not Good Max Temp. Applies to TL project */
        TR_CHARGER_ADT_MAX_NOT_GD,                                               // 62

        /** MMI CHARGER Timeout. Applies to TL project */
        TR_CHARGER_TO,                                                           // 63

        /** MMI CHARGER Error. Applies to TL project */
        TR_CHARGER_ERROR,                                                        // 64

        /// <summary>
        /// This is the last entry and takes 65.
        /// </summary>
        TR_ALL_STATE                                                             // 65
    }
}
