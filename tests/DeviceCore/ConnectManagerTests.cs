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
        [InlineData(ConnectionType.BLE112)]
        [InlineData(ConnectionType.BLE267)]
        [InlineData(ConnectionType.AWSPP2)]
        public void OpensEachTransportAndReachesTheChip(ConnectionType ct)
        {
            string port = ct == ConnectionType.HID
                ? HID_LIST.GetHidDeviceAllListInfo().Single(i => i.PID == 0x0ACB).Path
                : Stub.Tty(ct == ConnectionType.BLE112 || ct == ConnectionType.BLE267 ? ct.ToString() : ct == ConnectionType.AWSPP2 ? "Dongle" : "Headset");
            var cm = new ConnectManager();
            cm.IsEnterOTAMode = false;
            cm.openPort(ct, port, 115200, HID.VendorType.none);
            try
            {
                if (ct == ConnectionType.BLE112 || ct == ConnectionType.BLE267)
                {
                    cm.connecting(new byte[] { 1, 2, 3, 4, 5, 6 }, 0);
                }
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
