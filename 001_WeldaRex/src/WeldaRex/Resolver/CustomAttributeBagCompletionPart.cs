/*
 * Ten members numbered implicitly from zero, UART being 0 and AWSPP2 9.
 */
namespace WeldaRex.Resolver
{
    public enum CustomAttributeBagCompletionPart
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
        AWSPP2,
    }
}
