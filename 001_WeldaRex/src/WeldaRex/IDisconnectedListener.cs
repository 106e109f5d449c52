/*
 * Declares a callback that reports a device disconnection with a message.
 */
namespace WeldaRex
{
    public interface IDisconnectedListener
    {
        void onDeviceDisconnected(string msg);
    }
}
