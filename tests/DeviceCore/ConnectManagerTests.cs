using System.Linq;
using Tests.Transports;
using WeldaRex.audio_tuning;
using WeldaRex.hid;
using WeldaRex.ota_rd;
using Xunit;

namespace Tests.DeviceCore
{
    public class ConnectManagerTests
    {
        [Theory]
        [InlineData(ConnectionType.UART)]
        [InlineData(ConnectionType.SPP)]
        [InlineData(ConnectionType.HID)]
        public void OpensEachTransportAndReachesTheChip(ConnectionType ct)
        {
            string port = ct == ConnectionType.HID
                ? HID_LIST.GetHidDeviceAllListInfo().Single(i => i.PID == 0x0ACB).Path
                : Stub.Tty("Headset");
            var cm = new ConnectManager();
            cm.IsEnterOTAMode = false;
            cm.openPort(ct, port, 115200, HID.VendorType.none);
            try
            {
                Assert.True(cm.IsConnected);
                Assert.Equal(0x02671222u, cm.Device.readChipID());
            }
            finally
            {
                cm.closePort();
            }
            Assert.False(cm.IsConnected);
        }
    }
}
