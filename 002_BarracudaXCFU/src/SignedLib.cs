/*
 * Declares four enumerations of named integer constants for use elsewhere in the program; there is
 * no logic here, so only the numeric values matter.
 */
using CustomProgressBar;
using System.Windows.Forms;


namespace BarracudaXCFU
{
    public enum eState
    {
        STATE_NULL = 0,
        AWGETVER = 1,
        DongleEnterBL = 2,
        HeadsetEnterBL = 3,
        DongleUPDATE = 4,
        DongleVERIFY = 5,
        DongleRESET = 6,
        HeadsetUPDATE = 7,
        HeadsetVERIFY = 8,
        HeasetRESET = 9,
        Pairing = 10,
        AWUPDATING = 11,
        UPDATEFAIL = 12,
        /// <summary>
        /// Equals the count of states 0 through 12, so it can serve as an upper bound; inserting a
        /// state means renumbering it.
        /// </summary>
        NUM_STATES = 13,

    }
    public enum PageIndex
    {
        FormGuider = 0,
        ConnDongle = 1,
        ConnHeadsetandUpdater = 2,
        FormAWUpdate = 3,
        FormResetDH = 4,
        FormCongratulation = 5,
        Close = 6,
    }



    /// <summary>
    /// Values are implicit, starting at 0 in declaration order, so inserting a member shifts every
    /// later value.
    /// </summary>
    public enum MacCtxtState
    {
        MacCtxtState_Invalid,
        MacCtxtState_Active,
        MacCtxtState_Pair,
        MacCtxtState_Search,
        MacCtxtState_Standby,
        MacCtxtState_ReSync,
        MacCtxtState_IScan,
        MacCtxtState_TestMode,
        MacCtxtState_PairCancel,
        MacCtxtState_ActiveSearch,
        MacCtxtState_Reserved,
        MacCtxtState_ActivePair,
        MacCtxtState_SearchViaSynchro,
        MacCtxtState_PairViaSynchro,
    }

    public enum DeviceSolution
    {
        /// <summary>
        /// 0 is also the default value of an unset DeviceSolution field.
        /// </summary>
        NULL = 0x00,
        Avnera = 0x01,
        AudioWise = 0x02
    }
}
