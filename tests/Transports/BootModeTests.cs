using System;
using System.Linq;
using WeldaRex;
using WeldaRex.boot_mode;
using Xunit;

namespace Tests.Transports
{
    public class BootModeTests
    {
        [Fact]
        public void BootModeSyncsIdentifiesWritesFlashAndSwitchesToHci()
        {
            var dut = new DutObj();
            dut.open(Stub.Tty("BOOT"));
            try
            {
                DevObjBootCmd boot = dut.BootDev;
                Assert.True(boot.enterBootMode(5));
                boot.init(false);
                Assert.Equal(0x02791111u, dut.DevInfo.ChipID);
                Assert.Equal(0x001560C8u, dut.DevInfo.FlashID);

                boot.common_write_register(0x4001CF60, 0x12345678);
                boot.common_write_register(0x4001CF60, 0x0000AB00, 0x0000FF00);
                Assert.Equal(0x1234AB78u, boot.common_read_register(0x4001CF60));

                byte[] data = Enumerable.Range(0, 1200).Select(i => (byte)(i * 7)).ToArray();
                boot.common_flash_erase(0x20000, 0x1000);
                boot.common_write_flash(0x20000, data);
                Assert.Equal(data, boot.common_read_flash(0x20000, (uint)data.Length).ToArray());
                Assert.Equal((uint)Crc16.ComputeCRC16(data), boot.common_flash_get_crc16(0x20000, (uint)data.Length));
                Assert.Equal(Crc32.crc32_mpeg2(data), boot.common_flash_get_crc32(0x20000, (uint)data.Length));
                boot.writeMemory(0x100, 8, data.Take(8).ToList());
                Assert.Equal(data.Take(8), boot.common_read_memory(0x100, 8));

                boot.changeBaudRate(3);
                dut.change2HCI();
                Assert.Equal(0x02791111u, dut.HciDev.readChipID());
                Assert.Equal(data.Take(16), dut.HciDev.common_read_flash(0x20000, 16));
                Assert.Throws<Exception>(() => dut.BootDev);
            }
            finally
            {
                dut.close();
            }
        }
    }
}
