using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tests.Transports;
using WeldaRex;
using WeldaRex.enum_struct;
using Xunit;

namespace Tests.DeviceCore
{
    /// <summary>
    /// DeviceObj against the device stand-in's headset on its serial port (stubs/DeviceStub).
    /// </summary>
    public class DeviceObjTests : IDisposable
    {
        private readonly DeviceObj _dev = new DeviceObj();

        public DeviceObjTests()
        {
            _dev.open(Stub.Tty("Headset"), 115200);
        }

        public void Dispose()
        {
            _dev.close();
        }

        /// <summary>
        /// A code image (signature 'MC') whose optional data holds customer version ver.
        /// </summary>
        internal static byte[] McuImage(byte[] ver, int bodyLength)
        {
            var h = fs_code_image_header_t.toDefault("IMGDATA");
            h._image_signature = BitConverter.ToUInt16(ImageSignature.MCU_Code, 0);
            h._image_offset = 16;
            h._optional_data = new byte[] { 7, 4, ver[0], ver[1], ver[2], ver[3] };
            h._image_length = (uint)bodyLength;
            h._image_version_PRJ = 1;
            h._image_version_MAIN = 2;
            h._image_version_SUB = 3;
            var l = new List<byte>(h.toBytes());
            l.AddRange(Enumerable.Range(0, bodyLength).Select(i => (byte)i));
            return l.ToArray();
        }

        [Fact]
        public void ChipRegistersAndFlashWithCrc()
        {
            Assert.Equal(0x02671222u, _dev.getChipID());

            _dev.common_write_register(0x40010000, 0x0000ABCD);
            _dev.common_write_register(0x40010000, 0x00000012, 0x000000FF);
            Assert.Equal(0x0000AB12u, _dev.common_read_register(0x40010000));

            byte[] data = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
            _dev.common_flash_erase(0x0F1000, 0x1000);
            _dev.common_write_flash(0x0F1000, data);
            Assert.Equal(data, _dev.common_read_flash(0x0F1000, (uint)data.Length).Take(data.Length).ToArray());
            Assert.Equal(Crc16.ComputeCRC16(data), _dev.common_flash_get_crc16(0x0F1000, (uint)data.Length));
            Assert.Equal(Crc32.crc32_mpeg2(data), _dev.common_flash_get_crc32(0x0F1000, (uint)data.Length));
        }

        [Fact]
        public void StatusLedGpioMmiTracerCommands()
        {
            Assert.Equal(85, _dev.send_OTA_CMD_GET_BATTERY());
            Assert.Equal(-40, _dev.send_OTA_CMD_GET_RSSI().Left_AP_RSSI);
            Assert.Equal(GRS_STATUS.GRS_L, _dev.send_OTA_CMD_GRS_STATUS());
            _dev.send_OTA_CMD_SET_LED(2);
            _dev.send_OTA_CMD_SET_IO_LEVEL(3, 1);
            Assert.Equal(1, _dev.send_OTA_CMD_GET_IO_LEVEL()[3]);
            Assert.True(_dev.send_MMI_command(MMI_Commands.USR_DEL_PAIRED_INFO));
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, _dev.get_MMI_BD_ADDR());
            Assert.Contains("tracer sleeptest 0", _dev.write_tracer_res("tracer sleeptest 0"));
            Assert.True(_dev.send_DSP_Command("EQ_ON_OFF", 62, 2, 1));
        }

        [Fact]
        public void FlashedImageVersionIsReadBack()
        {
            byte[] image = McuImage(new byte[] { 3, 1, 1, 14 }, 3000);
            var images = new Dictionary<FileSystemTable.ImageName, List<byte>>();
            images[FileSystemTable.ImageName.MCU_CODE] = image.ToList();
            var status = new Dictionary<FileSystemTable.ImageName, string>();

            _dev.writeFlashOTA2(images, status);

            Assert.Equal("update_successfully", status[FileSystemTable.ImageName.MCU_CODE]);
            Assert.True(_dev.LoadedCount >= image.Length);
            Assert.Equal("3.1.1.14", _dev.readCustomer_Defined_Version(ImageSignature.MCU_Code));
            Assert.Equal("1.2.3.0.0.0", _dev.readImageVersion(ImageSignature.MCU_Code));
        }
    }
}
