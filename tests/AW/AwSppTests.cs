using System;
using System.IO;
using System.Linq;
using Tests.Transports;
using VELROVIO;
using WeldaRex;
using Xunit;

namespace Tests.AW
{
    /// <summary>
    /// AW_WIN_SPP on the device stand-in's headset, listed as a paired device whose serial port is
    /// ttyHeadset.
    /// </summary>
    public class AwSppTests
    {
        [Fact]
        public void PairedHeadsetTakesAnImageFileAndReportsItsVersion()
        {
            string dir = Path.Combine(Path.GetTempPath(), "aw_spp_test");
            Directory.CreateDirectory(dir);
            AW_WIN_SPP.PairedDevicesFile = Path.Combine(dir, "paired_devices.txt");
            File.WriteAllText(AW_WIN_SPP.PairedDevicesFile, "Stub Headset=" + Stub.Tty("Headset") + "\nGone=" + Path.Combine(dir, "ttyGone") + "\n");
            var devices = AW_WIN_SPP.GetPairedDevices();
            Assert.Equal(new[] { "Stub Headset", "Gone" }, devices.Select(d => d.DeviceName));
            Assert.Equal(new[] { true, false }, devices.Select(d => d.Connected));

            var spp = new AW_WIN_SPP();
            spp.open(devices[0]);
            try
            {
                Assert.Contains(spp.AW_SPP_GET_GRS_STATUS(), new[] { AW_SPP.GRS_STATUS.GRS_L, AW_SPP.GRS_STATUS.GRS_R });
                string file = Path.Combine(dir, "BTFW.img");
                File.WriteAllBytes(file, AwImages.Code(ImageSignature.DSP2_Code, new byte[] { 2, 0, 0, 7 }));
                spp.setAWHeadsetImage1(file);
                spp.checkImage();
                spp.update();
                Assert.Equal(100, spp.getProgress());
                Assert.Equal("2.0.0.7", spp.AW_GET_CUST_VERSION(AW_SPP.IMAGE_NAME_DHA_CODE));

                spp.setAWHeadsetImage1(null);
                Assert.Equal(AW_ErrorCode.no_image, Assert.Throws<AW_Exception>(() => spp.update()).ErrorCode);
            }
            finally
            {
                spp.close();
            }
            Assert.False(spp.isOpen());
        }
    }
}
