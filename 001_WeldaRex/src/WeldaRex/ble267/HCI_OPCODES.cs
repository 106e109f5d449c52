/*
 * Collects HCI command group codes (OGF), per-group command codes (OCF) and UART packet indicator
 * bytes, and provides OGF_OCF_TO_OPCODE to pack a group and a command into the 16-bit opcode. The
 * OCF constants are plain numbers reused across groups, so a value such as 0x0001 names different
 * commands in the link control, informational, status, LE, baseband and testing sets. A caller
 * must pair each OCF with the group constant it belongs to before building an opcode, because the
 * OCF alone is ambiguous. The packet-type bytes are separate from opcodes and mark which kind of
 * packet follows on a UART link.
 */
using System;

namespace WeldaRex.ble267
{
    /// <summary>
    /// Holds only constants and one static helper, and keeps no state.
    /// </summary>
    public class HCI_OPCODES
    {
        /// <summary>
        /// Group codes fill the top six bits of an opcode, so valid values run from 0x00 to 0x3f,
        /// and 0x3f is the highest.
        /// </summary>
        public const byte HCI_CMD_GROUP_LINK_CONTROL = 0x01;
        public const byte HCI_CMD_GROUP_LINK_POLICY = 0x02;
        public const byte HCI_CMD_GROUP_HC_BASEBAND = 0x03;
        public const byte HCI_CMD_GROUP_INFORMATIONAL = 0x04;
        public const byte HCI_CMD_GROUP_STATUS = 0x05;
        public const byte HCI_CMD_GROUP_TESTING = 0x06;
        public const byte HCI_CMD_GROUP_LE = 0x08;
        public const byte HCI_CMD_GROUP_VENDOR_SPECIFIC = 0x3f;

        /// <summary>
        /// Link control commands, used with HCI_CMD_GROUP_LINK_CONTROL.
        /// </summary>
        public const UInt16 HCI_CMD_LC_INQUIRY = 0x0001;
        public const UInt16 HCI_CMD_LC_INQUIRY_CANCEL = 0x0002;
        public const UInt16 HCI_CMD_LC_PERIODIC_INQ_MODE = 0x0003;
        public const UInt16 HCI_CMD_LC_EXIT_PERIODIC_INQ_MODE = 0x0004;
        public const UInt16 HCI_CMD_LC_CREATE_CONNECTION = 0x0005;
        public const UInt16 HCI_CMD_LC_DISCONNECT = 0x0006;

        /// <summary>
        /// Informational parameter commands, paired with HCI_CMD_GROUP_INFORMATIONAL. They reuse
        /// the values 0x0001 to 0x0005 from the link control set, so only the group tells them
        /// apart.
        /// </summary>
        public const UInt16 HCI_Read_Local_Version_Information = 0x0001;
        public const UInt16 HCI_Read_Local_Supported_Commands = 0x0002;
        public const UInt16 HCI_Read_Local_Supported_Features = 0x0003;
        public const UInt16 HCI_Read_Local_Extended_Features = 0x0004;
        public const UInt16 HCI_Read_Buffer_Size = 0x0005;
        public const UInt16 HCI_Read_BD_ADDR = 0x0009;


        /// <summary>
        /// Status parameter commands, paired with HCI_CMD_GROUP_STATUS.
        /// </summary>
        public const UInt16 HCI_CMD_ST_READ_FAILED_CONTACT_COUNTER = 0x0001;
        public const UInt16 HCI_CMD_ST_RESET_FAILED_CONTACT_COUNTER = 0x0002;
        public const UInt16 HCI_CMD_ST_GET_LINK_QUALITY = 0x0003;
        public const UInt16 HCI_CMD_ST_READ_RSSI = 0x0005;
        public const UInt16 HCI_CMD_ST_READ_AFH_CHANNEL_MAP = 0x0006;
        public const UInt16 HCI_CMD_ST_READ_CLOCK = 0x0007;
        public const UInt16 HCI_CMD_READ_ENCRYPTION_KEY_SIZE = 0x0008;

        //HCI_CMD_GROUP_LE
        public const UInt16 HCI_CMD_LE_SET_EVENT_MASK = 0x0001;
        public const UInt16 HCI_CMD_LE_READ_BUFFER_SIZE = 0x0002;
        public const UInt16 HCI_CMD_LE_READ_LOCAL_SUPPORTED_FEATURES = 0x0003;
        public const UInt16 HCI_CMD_LE_SET_RANDOM_ADDRESS = 0x0005;
        public const UInt16 HCI_CMD_LE_SET_ADVERTISING_PARAMETERS = 0x0006;
        public const UInt16 HCI_CMD_LE_READ_ADVERTISING_CHANNEL_TX_POWER = 0x0007;
        public const UInt16 HCI_CMD_LE_SET_ADVERTISING_DATA = 0x0008;
        public const UInt16 HCI_CMD_LE_SET_SCAN_RESPONSE_DATA = 0x0009;
        public const UInt16 HCI_CMD_LE_SET_ADVERTISING_ENABLE = 0x000a;
        public const UInt16 HCI_CMD_LE_SET_SCAN_PARAMETERS = 0x000b;
        public const UInt16 HCI_CMD_LE_SET_SCAN_ENABLE = 0x000c;
        public const UInt16 HCI_CMD_LE_CREATE_CONNECTION = 0x000d;
        public const UInt16 HCI_CMD_LE_CREATE_CONNECTION_CANCEL = 0x000e;
        public const UInt16 HCI_CMD_LE_READ_WHITE_LIST_SIZE = 0x000f;
        public const UInt16 HCI_CMD_LE_CLEAR_WHITE_LIST = 0x0010;
        public const UInt16 HCI_CMD_LE_ADD_DEVICE_TO_WHITE_LIST = 0x0011;
        public const UInt16 HCI_CMD_LE_REMOVE_DEVICE_FROM_WHITE_LIST = 0x0012;
        public const UInt16 HCI_CMD_LE_CONNECTION_UPDATE = 0x0013;
        public const UInt16 HCI_CMD_LE_SET_HOST_CHANNEL_CLASSIFICATION = 0x0014;
        public const UInt16 HCI_CMD_LE_READ_CHANNEL_MAP = 0x0015;
        public const UInt16 HCI_CMD_LE_READ_REMOTE_FEATURES = 0x0016;
        public const UInt16 HCI_CMD_LE_ENCRYPT = 0x0017;
        public const UInt16 HCI_CMD_LE_RAND = 0x0018;
        public const UInt16 HCI_CMD_LE_START_ENCRYPTION = 0x0019;
        public const UInt16 HCI_CMD_LE_LONG_TERM_KEY_REQUEST_REPLY = 0x001A;
        public const UInt16 HCI_CMD_LE_LONG_TERM_KEY_REQUEST_NEGATIVE_REPLY = 0x001B;
        public const UInt16 HCI_CMD_LE_READ_SUPPORTED_STATES = 0x001C;
        /// <summary>
        /// Receiver and transmitter tests each have a v1 and a v2 code. The v2 codes sit at 0x0033
        /// and 0x0034, outside the run of the other LE commands, so they cannot be derived from v1
        /// by adding one.
        /// </summary>
        public const UInt16 HCI_CMD_LE_RECEIVER_TEST_v1 = 0x001D;
        public const UInt16 HCI_CMD_LE_RECEIVER_TEST_v2 = 0x0033;
        public const UInt16 HCI_CMD_LE_TRANSMITTER_TEST_v1 = 0x001E;
        public const UInt16 HCI_CMD_LE_TRANSMITTER_TEST_v2 = 0x0034;
        public const UInt16 HCI_CMD_LE_TEST_END = 0x001F;
        public const UInt16 HCI_CMD_LE_REMOTE_CONNECTION_PARAMETER_REQUEST_REPLY = 0x0020;
        public const UInt16 HCI_CMD_LE_REMOTE_CONNECTION_PARAMETER_REQUEST_NEGATIVE_REPLY = 0x0021;
        public const UInt16 HCI_CMD_LE_SET_DATA_LENGTH = 0x0022;
        public const UInt16 HCI_CMD_LE_READ_SUGGESTED_DEFAULT_DATA_LENGTH = 0x0023;
        public const UInt16 HCI_CMD_LE_WRITE_SUGGESTED_DEFAULT_DATA_LENGTH = 0x0024;

        /// <summary>
        /// 0x0382 stays within the ten-bit command field (at most 0x3ff), so it packs without
        /// spilling into the group bits.
        /// </summary>
        public const UInt16 HCI_PXI_Read_File_System_Command = 0x0382;


        /// <summary>
        /// Host controller and baseband commands for HCI_CMD_GROUP_HC_BASEBAND. For example,
        /// HCI_Reset packs to (0x03 &lt;&lt; 10) | 0x0003 = 0x0C03.
        /// </summary>
        public const UInt16 HCI_Set_Event_Mask = 0x0001;
        public const UInt16 HCI_Reset = 0x0003;
        public const UInt16 HCI_Set_Event_Filter = 0x0005;
        public const UInt16 HCI_Flush = 0x0008;
        public const UInt16 HCI_Read_PIN_Type = 0x0009;
        public const UInt16 HCI_Write_PIN_Type = 0x000a;
        public const UInt16 HCI_Write_Local_Name = 0x0013;
        public const UInt16 HCI_Read_Local_Name = 0x0014;
        public const UInt16 HCI_Read_Connection_Accept_Timeout = 0x0015;
        public const UInt16 HCI_Write_Connection_Accept_Timeout = 0x0016;
        public const UInt16 HCI_Read_Page_Timeout = 0x0017;
        public const UInt16 HCI_Write_Page_Timeout = 0x0018;
        public const UInt16 HCI_Read_Scan_Enable = 0x0019;
        public const UInt16 HCI_Write_Scan_Enable = 0x001a;
        public const UInt16 HCI_Read_Page_Scan_Activity = 0x001b;
        public const UInt16 HCI_Write_Page_Scan_Activity = 0x001c;
        public const UInt16 HCI_Read_Inquiry_Scan_Activity = 0x001d;
        public const UInt16 HCI_Write_Inquiry_Scan_Activity = 0x001e;
        public const UInt16 HCI_Read_Authentication_Enable = 0x001f;
        public const UInt16 HCI_Write_Authentication_Enable = 0x0020;
        public const UInt16 HCI_Read_Class_Of_Device = 0x0023;
        public const UInt16 HCI_Write_Class_Of_Device = 0x0024;
        public const UInt16 HCI_Read_Voice_Setting = 0x0025;
        public const UInt16 HCI_Write_Voice_Setting = 0x0026;

        /// <summary>
        /// Testing commands for HCI_CMD_GROUP_TESTING. These again reuse the low values 0x0001 to
        /// 0x000a.
        /// </summary>
        public const UInt16 HCI_Read_Loopback_Mode = 0x0001;
        public const UInt16 HCI_Write_Loopback_Mode = 0x0002;
        public const UInt16 HCI_Enable_Device_Under_Test_Mode = 0x0003;
        public const UInt16 HCI_Write_Simple_Pairing_Debug_Mode = 0x0004;
        public const UInt16 HCI_Enable_AMP_Receiver_Reports = 0x0007;
        public const UInt16 HCI_AMP_Test_End = 0x0008;
        public const UInt16 HCI_AMP_Test = 0x0009;
        public const UInt16 HCI_Write_Secure_Connections_Test_Mode = 0x000a;



        /// <summary>
        /// Packet indicator bytes sent ahead of each packet on a UART transport, telling the
        /// receiver how to parse what follows. They are not opcodes and do not go through
        /// OGF_OCF_TO_OPCODE.
        /// </summary>
        public const byte UART_HCI_Command_packet = 0x01;
        public const byte UART_HCI_ACL_Data_packet = 0x02;
        public const byte UART_HCI_Synchronous_Data_packet = 0x03;
        public const byte UART_HCI_Event_packet = 0x04;
        public const byte UART_HCI_ISO = 0x05;
        public const byte UART_HCI_Event_packet_AW = 0x0B;

        /// <summary>
        /// Packs group g into bits 10-15 and command c into bits 0-9. For HCI_CMD_GROUP_LE (0x08)
        /// and HCI_CMD_LE_SET_SCAN_ENABLE (0x000c), 0x08 &lt;&lt; 10 = 0x2000, and the OR gives
        /// 0x200C.
        /// </summary>
        public static UInt16 OGF_OCF_TO_OPCODE(byte g, UInt16 c)
        {
            // c is not masked, so it must stay below 0x400 or its upper bits merge into the group
            // field. The cast to UInt16 drops any group bits above the sixth, so g must not exceed
            // 0x3f.
            return (UInt16)(((UInt16)(g<<10) )| c);
        }
    }
}
