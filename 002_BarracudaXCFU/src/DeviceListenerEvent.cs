using System;

#if EVVETIX
namespace EvveTix
#else
namespace BarracudaXCFU
#endif
{
    /// <summary>
    /// Event data for a device arrival or removal. It holds the device's Common.VidPid and whether
    /// the device is now connected. Both values are set only in the constructor.
    /// </summary>
    public class DeviceListenerEvent: EventArgs
    {
        private Common.VidPid vidPid;
        private bool fConnected;

        public DeviceListenerEvent(Common.VidPid vidPid, bool fConnected)
        {
            this.vidPid = vidPid;
            this.fConnected = fConnected;
        }

        public Common.VidPid GetVidPid()
        {
            return vidPid;
        }

        public bool IsConnected()
        {
            return fConnected;
        }
    }
}
