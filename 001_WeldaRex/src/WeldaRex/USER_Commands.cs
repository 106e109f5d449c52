/*
 * Byte codes for user commands, with a reflection lookup from a code back to its constant's name.
 */
using System.Reflection;

namespace WeldaRex
{
    public class USER_Commands
    {
        public const byte get_bd_addr = 1;
        public const byte get_tws_info = 2;
        public const byte set_tws_info = 3;
        public const byte enter_pairing = 4;
        public const byte exec_tws_pair = 5;
        public const byte start_bt = 6;
        public const byte stop_bt = 7;
        public const byte send_mmi_event = 8;
        public const byte get_bt_status = 9;
        public const byte reset = 10;
        public const byte restore_defaults = 11;

        public const byte enter_dut_in_hid_mode = 12;
        public const byte send_vad_cmd = 0x20;

        public const byte send_d25_cmd = 0x30;
        public const byte send_gs_headtrack_cmd = 0x40;
       


        /// <summary>
        /// Returns the name of the first public field whose value equals cmd, so 0x20 gives
        /// send_vad_cmd, while a code no field holds, such as 13, returns UNKNOW. Every field here
        /// is a byte constant, so the unboxing cast succeeds.
        /// </summary>
        public static string getCmdName(byte cmd)
        {

            MemberInfo[] ms = typeof(USER_Commands).GetMembers();

            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    byte b = (byte)typeof(USER_Commands).GetField(m.Name).GetValue(null);
                    if (b == cmd)
                    {
                        return m.Name;
                    }
                }
            }
            return "UNKNOW";
        }
    }
}
