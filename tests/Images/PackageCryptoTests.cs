using System;
using System.IO;
using System.Text;
using WeldaRex;
using WeldaRex.tool;
using Xunit;

namespace Tests.Images
{
    public class PackageCryptoTests
    {
        [Fact]
        public void EncryptedZipFileReadsBack()
        {
            string fn = Path.GetTempFileName();
            string xml = "<root><item id=\"1\">设置</item></root>";
            Utils.zipEntrypt(fn, xml);

            byte[] onDisk = File.ReadAllBytes(fn);
            Assert.DoesNotContain("<root>", Encoding.UTF8.GetString(onDisk));
            Assert.ThrowsAny<IOException>(() => Utils.unzipBytes(onDisk));
            Assert.Equal(xml, Utils.unzipDecrypt(fn));

            byte[] payload = { 0, 1, 2, 0xFF, 0x80 };
            Assert.Equal(payload, Utils.unzipDecryptBytes(Utils.zipEntryptBytes(payload)));
        }

        [Fact]
        public void MissingFileIsNamed()
        {
            var e = Assert.Throws<Exception>(() => Utils.unzipDecrypt(Path.Combine(Path.GetTempPath(), "no_such_pkg.bin")));
            Assert.StartsWith("file not found : ", e.Message);
        }

        [Fact]
        public void ReportPackageReadsBackAndForeignDataIsRefused()
        {
            var report = new DorriLiaData { _efuseBitStr = "0101100", _chip_id = 0x02791111 };
            byte[] packed = report.toBinaryData();

            var back = new DorriLiaData(packed);
            Assert.Equal("0101100", back._efuseBitStr);
            Assert.Equal(0x02791111u, back._chip_id);
            Assert.Null(back._cid);

            Assert.Equal("not_VELROVIO_data", Assert.Throws<Exception>(() => new DorriLiaData(Utils.zipEntryptBytes(new byte[16]))).Message);
        }
    }
}
