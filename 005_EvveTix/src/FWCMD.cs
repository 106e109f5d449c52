/*
 * Three enums name firmware commands, the status a command reports, and the step it is in.
 */
namespace EvveTix
{
    public enum FWCMD
    {
        NULL = 0,
        GET_FWVER,
        ENTER_BL,
        GET_MIDCODE
    };

    public enum FWCMDStatus
    {
        /// <summary>
        /// NULL sits at -1 so NEW_CMD starts at zero.
        /// </summary>
        NULL = -1,
        NEW_CMD = 0,
        CMD_BUSY,
        CMD_SUCCESS,
        CMD_FAIL,
        CMD_NORESPONSE,
        CMD_NOTSUPPORT,
        CMD_PROFILENOTSUPPORT,
        CMD_TARGETIDNOTSUPPORT
    };

    public enum FWCMDStep
    {
        NULL = 0,
        GET_STATUS,
        GET_DATA
    }
}
