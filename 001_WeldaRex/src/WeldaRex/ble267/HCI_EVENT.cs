/*
 * Holds the HCI event codes as byte constants. HciBleParser compares each of them with the second
 * byte of an event packet, the one right after the 0x04 packet indicator. The parser here branches
 * on five of these constants: Command Complete, Command Status, Disconnection Complete, Number Of
 * Completed Packets and LE meta. It tests the hardware error code as the literal 0x10 rather than
 * through this class.
 */
using System.IO.Ports;

namespace WeldaRex.ble267
{
    public class HCI_EVENT
    {
        public const byte HCI_EVENT_INQUIRY_COMPLETE = 0x01;
        public const byte HCI_EVENT_INQUIRY_RESULT = 0x02;
        public const byte HCI_EVENT_CONN_COMPLETE = 0x03;
        public const byte HCI_EVENT_CONN_REQUEST = 0x04;
        /// <summary>
        /// On this code the parser removes the connection handle from its accepted list, so ACL
        /// packets that arrive later for that handle are discarded.
        /// </summary>
        public const byte HCI_EVENT_DISCONNECTION_COMPLETE = 0x05;
        public const byte HCI_EVENT_AUTHENTICATION_COMPLETE = 0x06;
        public const byte HCI_EVENT_REMOTE_NAME_REQ_COMPLETE = 0x07;
        public const byte HCI_EVENT_ENCRYPTION_CHANGE = 0x08;
        public const byte HCI_EVENT_CHANGE_CONN_LINK_KEY_COMPLETE = 0x09;
        public const byte HCI_EVENT_MASTER_LINK_KEY_COMPLETE = 0x0A;
        public const byte HCI_EVENT_READ_REMOTE_FEATURES_COMPLETE = 0x0B;
        public const byte HCI_EVENT_READ_REMOTE_VERSION_INFO_COMPLETE = 0x0C;
        public const byte HCI_EVENT_QOS_SETUP_COMPLETE = 0x0D;
        /// <summary>
        /// For this event the parser reads a packet-count byte and a two-byte opcode, and treats
        /// the rest of the parameters as return parameters.
        /// </summary>
        public const byte HCI_EVENT_CMD_COMPLETE = 0x0E;
        /// <summary>
        /// Here the status byte comes first, before the packet count and the opcode, which is the
        /// reverse of Command Complete.
        /// </summary>
        public const byte HCI_EVENT_CMD_STATUS = 0x0F;
        public const byte HCI_EVENT_HW_ERROR = 0x10;
        public const byte HCI_EVENT_FLUSH_OCCURRED = 0x11;
        public const byte HCI_EVENT_ROLE_CHANGE = 0x12;
        /// <summary>
        /// The parser reads a handle count, then one two-byte handle and one two-byte count per
        /// entry.
        /// </summary>
        public const byte HCI_EVENT_NUMBER_OF_COMPLETED_PACKETS = 0x13;
        public const byte HCI_EVENT_MODE_CHANGE = 0x14;
        public const byte HCI_EVENT_RETURN_LINK_KEYS = 0x15;
        public const byte HCI_EVENT_PIN_CODE_REQUEST = 0x16;
        public const byte HCI_EVENT_LINK_KEY_REQUEST = 0x17;
        public const byte HCI_EVENT_LINK_KEY_NOTIFICATION = 0x18;
        public const byte HCI_EVENT_LOOPBACK_COMMAND = 0x19;
        public const byte HCI_EVENT_DATA_BUFFER_OVERFLOW = 0x1A;
        public const byte HCI_EVENT_MAX_SLOTS_CHANGE = 0x1B;
        public const byte HCI_EVENT_READ_CLOCK_OFFSET_COMPLETE = 0x1C;
        public const byte HCI_EVENT_CONN_PACKET_TYPE_CHANGED = 0x1D;
        public const byte HCI_EVENT_QOS_VIOLATION = 0x1E;
        public const byte HCI_EVENT_PAGE_SCAN_REPETITION_MODE_CHANGE = 0x20;
        public const byte HCI_EVENT_FLOW_SPECIFICATION_COMPLETE = 0x21;
        public const byte HCI_EVENT_INQUIRY_RESULT_WITH_RSSI = 0x22;
        public const byte HCI_EVENT_READ_REMOTE_EXTENDED_FEATURES_COMPLETE = 0x23;
        public const byte HCI_EVENT_SYNCHRONOUS_CONNECTION_COMPLETE = 0x2C;
        public const byte HCI_EVENT_SYNCHRONOUS_CONNECTION_CHANGED = 0x2D;
        public const byte HCI_EVENT_SNIFF_SUBRATING = 0x2E;
        public const byte HCI_EVENT_EXTENDED_INQUIRY_RESULT = 0x2F;
        public const byte HCI_EVENT_ADVANCED_PIN_CODE_REQUEST = 0x30;
        public const byte HCI_EVENT_REFRESH_ENCRYPTION_KEY_COMPLETE = 0x30;
        public const byte HCI_EVENT_IO_CAPABILITY_REQUEST = 0x31;
        public const byte HCI_EVENT_IO_CAPABILITY_RESPONSE = 0x32;
        public const byte HCI_EVENT_CONFIRM_REQUEST = 0x33;
        public const byte HCI_EVENT_USER_PASSKEY_REQUEST = 0x34;
        public const byte HCI_EVENT_REMOTE_OOB_DATA_REQUEST = 0x35;
        public const byte HCI_EVENT_SIMPLE_PAIRING_COMPLETE = 0x36;
        public const byte HCI_EVENT_LINK_SUPERVISION_TO_CHANGED = 0x38;
        public const byte HCI_EVENT_ENHANCED_FLUSH_COMPLETE = 0x39;
        public const byte HCI_EVENT_USER_PASSKEY_NOTIFICATION = 0x3B;
        public const byte HCI_EVENT_KEYPRESS_NOTIFICATION = 0x3C;
        /// <summary>
        /// An LE meta event carries a subevent code as its first parameter byte, and the parser
        /// chooses how to decode the rest from that code.
        /// </summary>
        public const byte HCI_EVENT_LE = 0x3E;
    }
}
