/*
 * Update progress states with explicit values.
 */
namespace EvveTix
{
    public enum eState
    {
        STATE_NULL = 0,
        STATE_LPC_UPDATEING = 1,
        STATE_FLASHFW_AFTER = 2,
        STATE_CM_UPDATEING = 3,
        STATE_CMFW_AFTER = 4,
        STATE_SUCCESS = 5,
        STATE_FAILED = 6,
        STATE_BTFW_BEFORE = 7,
        STATE_BTFW_AFTER = 8,
        /// <summary>
        /// STATE_LAST aliases STATE_FAILED, so NUM_STATES evaluates to 7, the same value as
        /// STATE_BTFW_BEFORE.
        /// </summary>
        STATE_LAST = STATE_FAILED,
        NUM_STATES = (STATE_LAST + 1),
    };
}
