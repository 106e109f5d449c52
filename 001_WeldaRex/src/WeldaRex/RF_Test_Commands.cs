/*
 * Byte codes 0x01 to 0x03 for the three RF test commands.
 */
namespace WeldaRex
{
    public class RF_Test_Commands
    {
        public const byte CMD_RF_FCC_TX_Test = (byte)0x01;
        public const byte CMD_RF_TX_TEST_START = (byte)0x02;
        public const byte CMD_RF_TX_TEST_END = (byte)0x03;
    }
}
