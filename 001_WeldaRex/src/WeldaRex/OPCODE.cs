/*
 * Enumerates three opcodes with explicit values 0, 1 and 2.
 */
namespace WeldaRex
{
    public enum OPCODE
    {
        Image_version = 0,
        Customer_Defined_Version = 1,
        CRC16_Length = 2,
    };
}
