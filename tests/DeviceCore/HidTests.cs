using System.Linq;
using WeldaRex;
using WeldaRex.hid;
using Xunit;

namespace Tests.DeviceCore
{
    /// <summary>
    /// The USB receiver of the device stand-in, reached through the native hid/setupapi/Kernel32
    /// stand-ins (stubs/HidDll).
    /// </summary>
    public class HidTests
    {
        [Fact]
        public void ReceiverIsListedAndCarriesCommandsToTheHeadsetInRemoteMode()
        {
            var info = HID_LIST.GetHidDeviceAllListInfo().Single(i => i.PID == 0x0ACB);
            Assert.Equal(0x046D, info.VID);
            Assert.Equal(HID.VendorType.AWTXh, HID_LIST.getVendorType(info));

            var hid = new HID();
            var dev = new DeviceObj();
            hid.connect_auto_select(0x046D, 0x0ACB);
            try
            {
                dev.enableHIDMode(hid);
                Assert.True(dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240u, 1000).IS_OK);
                dev.send_LQ_DFU_REMOTE_DISCONNECT();
                Assert.Equal(1, (int)dev.send_REMOTE_GET_CONNECT_STATUS()); // Disconnect
                dev.send_TX_DG_CREATE_CONNECT_EX(0, 0xFF, new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 });
                Assert.Equal(0, (int)dev.send_REMOTE_GET_CONNECT_STATUS()); // Connected

                dev.send_REMOTE_SET_MODE_imp(false);
                Assert.Equal(1, (int)dev.send_REMOTE_GET_MODE()); // Local
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, dev.send_OTA_CMD_READ_MP_DATA(1));

                dev.send_REMOTE_SET_MODE_imp(true);
                dev.clearCacheData();
                Assert.Equal(0, (int)dev.send_REMOTE_GET_MODE()); // Remote
                Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, dev.send_OTA_CMD_READ_MP_DATA(1));
                Assert.Equal(0x02671222u, dev.getChipID());
            }
            finally
            {
                dev.send_REMOTE_SET_MODE_imp(false);
                dev.close();
                hid.close();
            }
            Assert.False(hid.IsConnected);
        }
    
        [Fact]
        public void MxicReceiverTakesFramesAndAUsbChipImage()
        {
            var hid = new HID();
            hid.connect_auto_select(0x046D, 0x0ADF);
            try
            {
                Assert.Equal(HID.VendorType.AWTXm, hid.getVendorType());
                Assert.True(hid.MXIC_GetMode_IsAPP());
                byte[] image = Enumerable.Range(0, 0x6000).Select(i => (byte)(i * 3)).ToArray();
                hid.MXIC_WriteImage(image);
                Assert.Equal(image.Skip(0x5F00).Take(16), hid.MXIC_ISP_MTP_Read(0x5F00, 16));

                var dev = new DeviceObj();
                dev.enableHIDMode(hid);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, dev.send_OTA_CMD_READ_MP_DATA(1));
            }
            finally
            {
                hid.close();
            }
        }
    }
}
