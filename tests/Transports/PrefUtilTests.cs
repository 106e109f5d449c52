using System.IO;
using WeldaRex;
using Xunit;

namespace Tests.Transports
{
    public class PrefUtilTests
    {
        [Fact]
        public void ValuesKeepEarlierKeysAndFoldersStoreTheDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "prefutil-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            PrefUtil._INI_filename = Path.Combine(dir, "dorrilia.ini");
            File.WriteAllLines(PrefUtil._INI_filename, new[] { "com_port_UART= /dev/ttyS1 " });

            PrefUtil.setValue(PrefUtil.baud_rate_UART, "921600");
            PrefUtil.setFolder(PrefUtil.last_folder_xml, Path.Combine(dir, "file.xml"));

            var read = PrefUtil.readINI();
            Assert.Equal("/dev/ttyS1", read[PrefUtil.com_port_UART]);
            Assert.Equal("921600", PrefUtil.getValue(PrefUtil.baud_rate_UART));
            Assert.Equal(dir, PrefUtil.getValue(PrefUtil.last_folder_xml));
            Assert.Equal("", PrefUtil.getValue("missing"));
            Assert.Contains("baud_rate_UART=921600", File.ReadAllLines(PrefUtil._INI_filename));
        }
    }
}
