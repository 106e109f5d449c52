using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Transports;
using WeldaRex;
using WeldaRex.enum_struct;
using Xunit;

namespace Tests.Images
{
    /// <summary>Image headers read back from the device stand-in's headset flash (stubs/DeviceStub).</summary>
    public class DeviceImageInfoTests : IDisposable
    {
        private readonly DeviceObj _dev = new DeviceObj();

        public DeviceImageInfoTests()
        {
            _dev.open(Stub.Tty("Headset"), 115200);
        }

        public void Dispose()
        {
            _dev.close();
        }

        [Fact]
        public void SlotListingShowsTheHeadersOfFlashedImages()
        {
            byte[] mcu = FirmwareImageTests.CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, FirmwareImageTests.Body(256, 3), 0x01020304);
            byte[] mp = MpImageTests.MpImage(new byte[] { 1, 2, 3, 4, 5, 6 }, 0x0155);
            var images = new Dictionary<FileSystemTable.ImageName, List<byte>>
            {
                [FileSystemTable.ImageName.MCU_CODE] = mcu.ToList(),
                [FileSystemTable.ImageName.MP_DATA] = mp.ToList(),
            };
            var status = new Dictionary<FileSystemTable.ImageName, string>();
            _dev.writeFlashOTA2(images, status);

            var info = new ReadFSTInfo(_dev.readFileSystemTable(), _dev)._listResult;
            var code = info.Single(r => r.name == FileSystemTable.ImageName.MCU_CODE);
            Assert.Equal("2.2.0.1.0.0", code.image_version);
            Assert.Equal((uint)mcu.Length, code.image_length);
            Assert.Equal("5", code.format_version);
            Assert.Equal(Utils.uintToVersionText(0x01020304), code.customer_version);
            var data = info.Single(r => r.name == FileSystemTable.ImageName.MP_DATA);
            Assert.Equal("1.1", data.image_version);
            Assert.Equal((uint)(16 + BitConverter.ToUInt32(mp, 12)), data.image_length);
        }
    }
}
