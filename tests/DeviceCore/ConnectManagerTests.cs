using System.Linq;
using Tests.Transports;
using WeldaRex;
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
            // The joined HID takes the kind from the caller (or from a path of the boards HID_LIST names).
            cm.openPort(ct, port, 115200, ct == ConnectionType.HID ? HID.VendorType.AWTXh : HID.VendorType.none);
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
            if (ct == ConnectionType.AWSPP2)
            {
                // Closing disconnected the receiver from the headset; the link is set up again.
                var dongle = new DeviceObj();
                dongle.open(Stub.Tty("Dongle"), 115200);
                dongle.send_TX_DG_CREATE_CONNECT_EX(0, 0x01, new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 });
                Assert.Equal(0, (int)dongle.send_REMOTE_GET_CONNECT_STATUS()); // Connected
                dongle.close();
            }
        }
    }
}
