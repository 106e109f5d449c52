
/*
 * Names Bluetooth Low Energy Attribute Protocol opcodes, the first byte of each ATT packet, so
 * packets can be built and matched by name rather than raw value.
 */
namespace WeldaRex.ble267
{
    public class AttributeOpcode
    {
        public const byte ATTR_OPCODE_Error_Response = 0x01;
        public const byte ATTR_OPCODE_Exchange_MTU_Request = 0x02;
        public const byte ATTR_OPCODE_Exchange_MTU_Response = 0x03;
        public const byte ATTR_OPCODE_Find_Information_Request = 0x04;
        public const byte ATTR_OPCODE_Find_Information_Response = 0x05;
        public const byte ATTR_OPCODE_Find_By_Type_Value_Request = 0x06;
        public const byte ATTR_OPCODE_Find_By_Type_Value_Response = 0x07;
        public const byte ATTR_OPCODE_Read_By_Type_Request = 0x08;
        public const byte ATTR_OPCODE_Read_By_Type_Response = 0x09;
        public const byte ATTR_OPCODE_Read_by_Group_Type_Request = 0x10;
        public const byte ATTR_OPCODE_Write_Request = 0x12;
        public const byte ATTR_OPCODE_Write_Response = 0x13;
        /// <summary>
        /// This is the write request value 0x12 with bit 0x40 set; under ATT, no write response
        /// follows.
        /// </summary>
        public const byte ATTR_OPCODE_Write_command = 0x52;
        public const byte ATTR_OPCODE_Handle_Value_Notification = 0x1B;
        /// <summary>
        /// Unlike a notification, an indication expects the confirmation opcode below in reply.
        /// </summary>
        public const byte ATTR_OPCODE_Handle_Value_Indication = 0x1D;
        public const byte ATTR_OPCODE_Handle_Value_Confirmation = 0x1E;
    }
}
