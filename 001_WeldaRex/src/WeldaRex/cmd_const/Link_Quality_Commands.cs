/*
 * Byte command codes held as const fields, so callers can use them in constant expressions such as
 * switch labels; they fall in three ranges: 0–5, 0xE0–0xE7 and 0xF0.
 */
namespace WeldaRex.cmd_const
{
	public class Link_Quality_Commands
	{
        public const byte LQ_MONITOR_ENABLE	= 0;
        public const byte LQ_SET_AFH_MAP	= 1;
        public const byte LQ_GET_AFH_MAP	= 2;
        public const byte LQ_GET_QUALTY	    = 3;
        public const byte LQ_GET_LPC		= 4;
        public const byte LQ_GET_DEVM		= 5;
        
        /// <summary>
        /// The 0xE0–0xE3 codes continue with 0xE4 and 0xE5–0xE7 below, so a new code here must
        /// avoid those values.
        /// </summary>
        public const byte REMOTE_GET_MODE            = 0xE0;
        public const byte REMOTE_SET_MODE            = 0xE1;
        public const byte REMOTE_CREATE_CONNET       = 0xE2;
        public const byte REMOTE_GET_CONNECT_STATUS  = 0xE3;

        public const byte BT_INQUIRY_SCAN            = (0xF0);
        public const byte LQ_DFU_REMOTE_DISCONNECT   = (0xE4);
        /// <summary>
        /// Shares 0xF0 with BT_INQUIRY_SCAN, so a received byte alone cannot tell these two apart.
        /// </summary>
        public const byte LQ_DFU_BT_INQUIRY_SCAN     = (0xF0);

        
        public const byte TX_DG_CREATE_CONNECT_EX    = (0xE5);
        public const byte TX_DG_GET_CONNECT_STATUS_EX  = (0xE6);
        public const byte TX_DG_DISCONNECT_EX         = (0xE7);
}
}
