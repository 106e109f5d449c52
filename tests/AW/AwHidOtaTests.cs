using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VELROVIO;
using WeldaRex;
using Xunit;
using ZENLEVIO;

namespace Tests.AW
{
    /// <summary>
    /// AW_HID_OTA against the device stand-in's USB receiver and the headset linked to it.
    /// </summary>
    public class AwHidOtaTests
    {
        [Fact]
        public void UpdateWritesHeadsetThenDongleAndTheVersionsReadBack()
        {
            AW_HID_Info info = AW_HID_OTA.getHIDInfos().First(i => i.VID == 0x046D && i.PID == 0x0ACB);
            var aw = new AW_HID_OTA();
            aw.open(info.VID, info.PID);
            try
            {
                Assert.True(aw.IS_HID_Connected);
                Assert.True(aw.IS_Holtek);
                aw.setAWHeadsetImage1(AwImages.Code(ImageSignature.DSP2_Code, new byte[] { 3, 1, 1, 14 }));
                aw.setAWDongleImage(AwImages.Code(ImageSignature.DSP2_Code, new byte[] { 10, 1, 1, 12 }));
                var steps = new List<string>();
                aw.onHIDUpdateMessageEvent += steps.Add;
                aw.update();

                Assert.False(aw.IsUpdateFailHeadset || aw.IsUpdateFailDongle);
                Assert.Equal(new[] { "Heaset updating", "Heaset update done", "Dongle updating", "Dongle update done" }, steps);
                Assert.Equal(100, aw.getProgress());
                Assert.Equal("3.1.1.14", aw.AW_GET_CUST_VERSION(true, AW_SPP.IMAGE_NAME_DHA_CODE));
                Assert.Equal(AW_HID_OTA.HID_Mode.Remote, aw.AW_GET_REMOTE_MODE());
                Assert.Equal(0x0A01010Cu, aw.AW_GET_CUST_VERSION_SMALLEST_UINT(false));
                Assert.Equal(AW_HID_OTA.HID_Mode.Local, aw.AW_GET_REMOTE_MODE());
            }
            finally
            {
                aw.close();
            }
            Assert.False(aw.IS_HID_Connected);
        }

        [Fact]
        public void AFileWithoutImagesFailsItsSideAndStopsTheUpdate()
        {
            var aw = new AW_HID_OTA();
            aw.open(0x046D, 0x0ACB);
            try
            {
                aw.setAWHeadsetImage1(new byte[64]);
                aw.setAWDongleImage(AwImages.Code(ImageSignature.DSP2_Code, new byte[] { 10, 1, 1, 12 }));
                var e = Assert.Throws<AW_Exception>(() => aw.update_diff_only());
                Assert.Equal(AW_ErrorCode.no_image, e.ErrorCode);
                Assert.True(aw.IsUpdateFailHeadset);
                Assert.False(aw.IsUpdateFailDongle);
                Assert.Equal("Heaset updating", aw.getUpdateStepInfo());
            }
            finally
            {
                aw.close();
            }
        }
    }
}
