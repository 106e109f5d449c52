/*
 * Declares the callback signature that subscribers use for connection status events.
 */
namespace Bluegiga.BLE.Events.Connection
{
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
}
