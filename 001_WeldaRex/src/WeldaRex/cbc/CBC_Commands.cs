/*
 * Defines the CBC frame headers and the command id bytes, and looks up ids and names by reflecting
 * over this class's public fields. The ids fall into groups that share values: user CBC_CMD
 * commands, CBC2 commands, and internal CMD_ commands. For example, 0x01, 0x03, 0x60 and 0x61 each
 * appear in more than one group, so name lookups depend on field-name prefixes. Reflection finds
 * both the writable static Byte fields and the const ones, reading each with GetValue(null).
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WeldaRex.cbc
{
    /// <summary>
    /// cbc2.0 基本結構，
    /// HEADER | CMD_ID | LEN <= 252 | PARAMETER | 
    /// HEADER: 2 bytes,  TX= 0x43 0x42 , RX=0x63 0x62
    /// CMD_ID: 1 byte
    /// size: 1 byte
    /// </summary>
    public class CBC_Commands
    {
        /// <summary>
        /// TX_H starts frames the host writes, and CBC_Parser only accepts frames that start with
        /// RX_H.
        /// </summary>
        static public readonly Byte[] TX_H = new Byte[] { 0x43, 0x42 };
        static public readonly Byte[] RX_H = new Byte[] { 0x63, 0x62 };

        public static Byte CBC_CMD_FACTORY_RESET = 0x01;
        public static Byte CBC_CMD_CLS_NVDS_KEEP_PTP = 0x02;
        public static Byte CBC_CMD_ENTER_PTP = 0x03;
        public static Byte CBC_CMD_ENTER_PAIRING = 0x04;
        public static Byte CBC_CMD_EDUTM = 0x05;
        public static Byte CBC_CMD_ENTER_PAIRING_BLE_ON = 0x07;
        public static Byte CBC_CMD_FACTORY_RESET_PWR_ON = 0x08;
        public static Byte CBC_CMD_CLS_NVDS_KEEP_PTP_PWR_ON= 0x09;
        public static Byte CBC_CMD_CBB_LEVEL =0x0A;
        public static Byte CBC_CMD_POWER_ON_CREATE_CONN = 12;   //(0x0c)	EC Only Use PM Device Power on and auto create connect
        public static Byte CBC_CMD_DISABLE_UNPLUG = 13;   //        (0x0d)	Custom CMD
        public static Byte CBC_CMD_WRITE_GRS_INFO = 0x0E;   //(0x0E)	寫入GRSInfo
        public static Byte CBC2_GET_BAT_VOLTAGE = 0x52;
        public static Byte CBC2_GET_BAT_CAPABILITY = 0x53;
        public static Byte CBC2_READ_BD_ADDR = 0x54;
        public static Byte CBC2_READ_BD_NAME = 0x55;
        public static Byte CBC2_READ_GRS_ADDR = 0x56;
        public static Byte CBC2_READ_MP_DATA_IDS = 0x57;
        public static Byte CBC2_READ_IMAGE_SUB_VERSION = 0x59;
        public static Byte CBC2_WRITE_MP_DATA_IDS = 0x92;

        #region [MTNPH]
        public static Byte CBC2_CONNECT_TX_DONGLE = 0x93;
        public static Byte CBC2_RF_TX = 0xA0;
        public static Byte CBC2_RF_TX_END = 0xA1;
        #endregion

        #region CBC2.0 Rx框命令

        /// <summary>
        /// These share 0x60 and 0x61 with internal commands further down, so getCmdName returns the
        /// internal names for those values.
        /// </summary>
        public static Byte CBC2_CMD_POWER_ON = 0x60;
        public static Byte CBC2_CMD_POWER_OFF = 0x61;
        public static Byte CBC2_CMD_ENTER_PAIRING = 0x63;
        public static Byte CBC2_CMD_EDUTM = 0x64;
        public static Byte CBC2_CMD_EXIT_PAIRING = 0x65;
        public static Byte CBC2_CMD_FACTORY_RESET = 0x6F;

        #endregion

        #region 由CBC廠商UART命令
        public static Byte CBC_MCU_KEEP_ALIVE_OFF = 0xB0;
        #endregion

        #region 不是用戶命令, 使用者請不要用

        public const Byte CMD_ALIVE = 0x00;
        public const Byte CMD_GET_VERSION = 0x01;
        public const Byte CMD_GET_CURRENT = 0x02;
        public const Byte CMD_SAVE_PARAMETER = 0x03;
        public const Byte CMD_GET_ADAP_ON_DELAY_TIME = 0x10;
        public const Byte CMD_SET_ADAP_ON_DELAY_TIME = 0x11;
        public const Byte CMD_GET_ADAP_OFF_DELAY_TIME = 0x12;
        public const Byte CMD_SET_ADAP_OFF_DELAY_TIME = 0x13;
        public const Byte CMD_GET_ADAP_AUTO_OFF = 0x14;
        public const Byte CMD_SET_ADAP_AUTO_OFF = 0x15;
        public const Byte CMD_SET_USER_DEFINE = 0x16;
        public const Byte CMD_GET_USER_DEFINE = 0x17;
        public const Byte CMD_SEND_CBC_CMD = 0x20;
        public const Byte CMD_SEND_GRS_INFO = 0x21;
        public const Byte CMD_SET_ADAP = 0x22;
        public const Byte CMD_SEND_CBC2_RAW_DEBUG = 0x60;
        public const Byte CMD_SEND_CBC2_RAW_MANUAL = 0x61;
        public const Byte CMD_SEND_CBC_RAW = 0xFE;
        public const Byte CMD_SEND_CBC_RAW_MANUAL = 0x30;

        /// <summary>
        /// The command byte a device sends in place of the awaited one to report an error.
        /// CBC_Parser marks the pending ack as failed when it sees this byte.
        /// </summary>
        public const Byte CMD_ERROR_ACK = 0xFF;
        #endregion

        /// <summary>
        /// Returns the value of the public Byte field whose name exactly equals name,
        /// case-sensitive, in any group. It throws if there is no such field.
        /// </summary>
        public static Byte getCbcCmdId(String name)
        {
            MemberInfo[] ms = typeof(CBC_Commands).GetMembers();
            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    // TX_H and RX_H are Byte arrays, so the is Byte test below skips them.
                    Object v = typeof(CBC_Commands).GetField(m.Name).GetValue(null);
                    if (v is Byte)
                    {
                        Byte cmd = (Byte)v;
                        if (m.Name.Equals(name))
                        {
                            return cmd;
                        }
                        else { continue; }
                    }
                    else { continue; }
                }
                else { continue; }
            }
            throw new Exception("CBC cmd id not found : " + name);
        }

        /// <summary>
        /// Lists only names that start with CBC_CMD; CBC2, CBC_MCU and internal names are left out.
        /// The order follows reflection, which is not guaranteed to match declaration order.
        /// </summary>
        public static List<String> listCbcCmdName()
        {
            MemberInfo[] ms = typeof(CBC_Commands).GetMembers();
            List<String> names = new List<string>();
            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    Object v = typeof(CBC_Commands).GetField(m.Name).GetValue(null);
                    if (v is Byte)
                    {
                        Byte cmd = (Byte)v;
                        if (m.Name.StartsWith("CBC_CMD"))
                        {
                            names.Add(m.Name);
                        }
                        else { continue; }
                    }
                    else { continue; }
                }
                else { continue; }
            }
            return names;
        }

        /// <summary>
        /// Reverse lookup that skips CBC_CMD and CBC2 names, so a shared value resolves to its
        /// other name. For example, 0x01 gives CMD_GET_VERSION, 0xB0 gives CBC_MCU_KEEP_ALIVE_OFF,
        /// and 0x52, which only a CBC2 field has, gives UNKNOW.
        /// </summary>
        public static String getCmdName(Byte cmd)
        {
            MemberInfo[] ms = typeof(CBC_Commands).GetMembers();
            foreach (MemberInfo m in ms)
            {
                if (m.MemberType == MemberTypes.Field)
                {
                    Object v = typeof(CBC_Commands).GetField(m.Name).GetValue(null);
                    if (v is Byte)
                    {
                        Byte cmd2 = (Byte)v;
                        if (cmd2 == cmd)
                        {
                            if (!m.Name.StartsWith("CBC_CMD") && !m.Name.StartsWith("CBC2"))
                            {
                                return m.Name;
                            }
                            else { continue; }
                        }
                        else { continue; }
                    }
                    else { continue; }
                }
                else { continue; }
            }
            return "UNKNOW";
        }
    }
}
