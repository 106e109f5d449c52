using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VELROVIO;
using WeldaRex;
using WeldaRex.hid;
using Xunit;
using ZENLEVIO;

namespace Tests.AW
{
    /// <summary>
    /// AW_HID_OTA against the device stand-in's USB receiver and the headset linked to it.
    /// </summary>
    public class AwHidOtaTests
    {
        /// <summary>A USB-chip image whose three block sums the class itself wrote (loaded unchecked, saved).</summary>
        private static byte[] MxicImage()
        {
            return new AW_MXIC_Image(Enumerable.Range(0, 0x6000).Select(i => (byte)(i * 7 + 1)).ToArray(), false).DestroyCallback();
        }

        [Fact]
        public void UsbChipImageWithAWrongBlockSumIsRefused()
        {
            byte[] data = MxicImage();
            data[0x3000] ^= 1;   // the third block no longer matches its sum at 0x5FFE
            string file = Path.Combine(Path.GetTempPath(), "aw-usb-" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(file, data);
            try
            {
                Assert.Throws<Exception>(() => new AW_MXIC_Image(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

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
                aw.AW_MMI_DELETE_PAIRED_INFO(true);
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

        [Fact]
        public void EditionIdOfTheDongleReadsAsHexText()
        {
            var aw = new AW_HID_OTA();
            aw.open(0x046D, 0x0ACB);
            try
            {
                Assert.Equal(0x1A, Convert.ToByte(aw.AW_READ_EDITION_ID(false), 16));
            }
            finally
            {
                aw.close();
            }
        }

        [Fact]
        public void UsbChipImageOfAnMxicReceiverIsWrittenAfterTheUpdateClosed()
        {
            string file = Path.Combine(Path.GetTempPath(), "aw-usb-" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(file, MxicImage());
            var img = new AW_MXIC_Image(file);
            File.Delete(file);
            var aw = new AW_HID_OTA();
            aw.open(0x046D, 0x0AE1);
            aw.close();
            Assert.True(aw.IS_MXIC);
            Assert.False(aw.IS_Holtek);
            aw.update_usb_mxic(img.ImageData);

            var hid = new HID();
            hid.connect_auto_select(0x046D, 0x0AE1);
            try
            {
                Assert.True(hid.MXIC_GetMode_IsAPP());
                Assert.Equal(img.ImageData.Skip(0x1F00).Take(16), hid.MXIC_ISP_MTP_Read(0x1F00, 16));
                Assert.Equal(img.ImageData.Skip(0x5FF0), hid.MXIC_ISP_MTP_Read(0x5FF0, 16));
            }
            finally
            {
                hid.close();
            }
        }
    }
}
