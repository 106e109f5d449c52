using System;
using System.IO;
using System.Linq;
using WeldaRex;
using WeldaRex.ota_rd.compare;
using Xunit;

namespace Tests.Images
{
    public class CompareImageTests
    {
        private static string Save(byte[] data)
        {
            string fn = Path.GetTempFileName();
            File.WriteAllBytes(fn, data);
            return fn;
        }

        [Fact]
        public void TwoImageFilesAreComparedSectionBySection()
        {
            string mcuA = Save(FirmwareImageTests.CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 1, 0, 0 }, FirmwareImageTests.Body(64, 1), 0));
            string mcuB = Save(FirmwareImageTests.CodeImage(ImageSignature.MCU_Code, new byte[] { 2, 2, 0, 2, 0, 0 }, FirmwareImageTests.Body(64, 9), 0));
            string mpA = Save(MpImageTests.MpImage(new byte[] { 1, 2, 3, 4, 5, 6 }, 0x0155));
            string mpB = Save(MpImageTests.MpImage(new byte[] { 1, 2, 3, 4, 5, 6 }, 0x0166));

            var cid = new CompareImageData(File.ReadAllBytes(mcuA), File.ReadAllBytes(mpA));
            cid.compareAll(false, File.ReadAllBytes(mcuB), File.ReadAllBytes(mpB));

            var mp = cid._listSumm.Single(s => s["image_name"] == "MP_DATA");
            Assert.Equal("1", mp["diff_count"]);
            var diff = cid._listComapredResultMp.Single();
            Assert.Equal("0x40_0x00FF", diff.name);
            Assert.Equal("0x0x0155", diff.a_value);
            Assert.Equal("0x0x0166", diff.b_value);

            var mcu = cid._listSumm.Single(s => s["image_name"] == "MCU_CODE");
            Assert.StartsWith("2.2.0.1.0.0", mcu["image_version_a"]);
            Assert.StartsWith("2.2.0.2.0.0", mcu["image_version_b"]);
        }
    }
}
