/*
 * Declares the callback signature that subscribers use for disconnect responses.
 */
namespace Bluegiga.BLE.Responses.Connection
{
    public delegate void DisconnectEventHandler(object sender, DisconnectEventArgs e);
}
