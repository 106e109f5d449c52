/*
 * Lists connection kinds, implicitly numbered from UART = 0 to AWSPP2 = 9.
 */
namespace WeldaRex.audio_tuning
{
    public enum ConnectionType
    {
        UART,
        SPP,
        SPP2,
        AWSPP,
        BLE,
        BLE112,
        BLE267,
        AWSPP_BLE112,
        HID,
        AWSPP2
    }
}
