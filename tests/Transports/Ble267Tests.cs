using System;
using System.Collections.Generic;
using System.Threading;
using WeldaRex.ble267;
using Xunit;

namespace Tests.Transports
{
    public class Ble267Tests
    {
        [Fact]
        public void HciDongleConnectsCarriesPaFramesAndVendorCommands()
        {
            var dev = new BLE267Obj();
            dev.open(Stub.Tty("BLE267"), 921600);
            try
            {
                dev.reset();
                byte[] conn = dev.connect(new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 }, 0);
                Assert.Equal(BLE267Obj.MTU_Size, dev.HciBleParser._MTU_Size);
                Assert.Equal(-60, dev.getRSSI(conn));

                // A PA battery query written to the write handle comes back as a PI notification.
                var notified = new List<byte>();
                dev.HciBleParser.onDataNotification += (c, data) => { lock (notified) { notified.AddRange(data); Monitor.PulseAll(notified); } };
                dev.write_attr_cmd_20(conn, new byte[] { 0x50, 0x41, 0x06, 0x01, 0x01, 0x00, 0x31 });
                lock (notified) { if (notified.Count < 15) Monitor.Wait(notified, 3000); }
                Assert.Equal(85, BitConverter.ToUInt16(notified.ToArray(), 13));

                dev.HCI_CMD_PXI_WRITE_NVDS_COMMAND(0x21, new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, dev.HCI_CMD_PXI_READ_NVDS_COMMAND(0x21));
                dev.HCI_VS_erase_flash_otp(1);
                dev.HCI_VS_write_flash_otp(1, 0x10, new byte[] { 0xA5, 0x5A });
                Assert.Equal(new byte[] { 0xFF, 0xA5, 0x5A }, dev.HCI_VS_read_flash_otp(1, 0x0F, 3));
                dev.HCI_CMD_PXI_I2C_MASTER_WRITE(0x50, new byte[] { 0x08, 0x11, 0x22 });
                Assert.Equal(new byte[] { 0x11, 0x22 }, dev.HCI_CMD_PXI_I2C_MASTER_RANDOM_READ(0x50, 0x08, 1, 2));
                Assert.Throws<Exception>(() => dev.HCI_CMD_PXI_I2C_MASTER_WRITE(0x51, new byte[] { 0x00, 0x01 }));
                dev.HCI_CMD_LE_RECEIVER_TEST_v1(5);
                Thread.Sleep(100);
                Assert.True(dev.HCI_CMD_LE_TEST_END() > 0);

                dev.disconnect(conn);
            }
            finally
            {
                dev.close();
            }
        }

        [Fact]
        public void NotificationOnAHandleWithBit8IsRaised()
        {
            var parser = new HciBleParser();
            parser._listConnectionHandle.Add(0x0101);
            byte[] got = null;
            parser.onDataNotification += (c, data) => got = data;
            // ACL on handle 0x0101 (PB = 10, first fragment), L2CAP length 5 on the ATT channel:
            // a Handle Value Notification on attribute 6.
            parser.processing(new byte[] { 0x02, 0x01, 0x21, 0x09, 0x00, 0x05, 0x00, 0x04, 0x00, 0x1B, 0x06, 0x00, 0xAA, 0xBB });
            Assert.Equal(new byte[] { 0xAA, 0xBB }, got);
        }
    }
}
