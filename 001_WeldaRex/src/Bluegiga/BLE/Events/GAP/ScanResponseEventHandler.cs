/*
 * Declares the callback signature that subscribers use for scan response events.
 */
namespace Bluegiga.BLE.Events.GAP
{
    public delegate void ScanResponseEventHandler(object sender, ScanResponseEventArgs e);
}
