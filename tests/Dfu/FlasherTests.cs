using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using dfu_utility;
using Tests.AW;
using WeldaRex;
using Xunit;
using ZENLEVIO;

namespace Tests.Dfu
{
    /// <summary>
    /// 004's Flasher as MainDlg drives it behind the start check, against the device stand-in's
    /// receiver (046D:0ACB) and its headset.
    /// </summary>
    public class FlasherTests
    {
        private static byte[] Image(byte[] ver, int length = 3000)
        {
            return AwImages.Code(ImageSignature.DSP2_Code, ver, length);
        }

        /// <summary>
        /// Writes the receiver's (and the headset's) image through AW_HID_OTA, as a earlier release would have.
        /// </summary>
        internal static void Flash(byte[] headset, byte[] dongle)
        {
            var aw = new AW_HID_OTA();
            aw.open(Flasher.vid, Flasher.rtPid);
            try
            {
                if (headset != null) aw.setAWHeadsetImage1(Image(headset));
                if (dongle != null) aw.setAWDongleImage(Image(dongle));
                aw.update();
            }
            finally
            {
                aw.close();
            }
        }

        [Fact]
        public void DetectionCountsTheReceiverByItsMajorVersion()
        {
            var f = new Flasher();
            try
            {
                Flash(null, new byte[] { 3, 1, 1, 14 });
                Devices d = f.detectDevices();
                Assert.Equal(new[] { 1, 0, 0 }, new[] { d.realtek, d.midgar, d.holtek });

                f.term();
                Flash(null, new byte[] { 10, 1, 1, 12 });
                d = f.detectDevices();
                Assert.Equal(new[] { 0, 1, 0 }, new[] { d.realtek, d.midgar, d.holtek });

                f.term();
                Flash(null, new byte[] { 5, 1, 1, 1 });
                d = f.detectDevices();
                Assert.Equal(new[] { 0, 0, 0 }, new[] { d.realtek, d.midgar, d.holtek });
            }
            finally
            {
                f.term();
            }

            string stubDir = AwImages.StubDir;
            string empty = Path.Combine(Path.GetTempPath(), "no_receiver");
            Directory.CreateDirectory(empty);
            Environment.SetEnvironmentVariable("DEVICE_STUB_DIR", empty);
            try
            {
                Devices none = new Flasher().detectDevices();
                Assert.Equal(new[] { 0, 0, 0 }, new[] { none.realtek, none.midgar, none.holtek });
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_STUB_DIR", stubDir);
            }
        }

        [Fact]
        public void VersionCheckFlagsTheOutdatedSideAndTheFlashBringsItUpToDate()
        {
            Flash(new byte[] { 3, 1, 1, 13 }, new byte[] { 10, 1, 1, 12 });
            var f = new Flasher();
            try
            {
                Assert.True(f.isHeadsetConnected());
                Assert.False(f.isFWUpToDate());
                Assert.True(f.IsHeadsetUpdateNeeded);
                Assert.False(f.IsDongleUpdateNeeded);
                Assert.Equal(1, f.getUpdateCount());

                var progress = new List<int>();
                bool? result = null;
                var done = new ManualResetEvent(false);
                f.asyncFlashDevice(Image(new byte[] { 3, 1, 1, 14 }, 60000), Image(new byte[] { 10, 1, 1, 12 }),
                    p => { lock (progress) progress.Add(p); },
                    ok => { result = ok; done.Set(); });
                Assert.True(done.WaitOne(60000));
                Assert.True(result);
                Assert.True(progress.Count > 1);
                var ota = (AW_HID_OTA)typeof(Flasher).GetField("m_hidOta", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                Assert.Equal(100, ota.getProgress());

                Assert.True(f.isFWUpToDate());
                Assert.Equal(0, f.getUpdateCount());
            }
            finally
            {
                f.term();
            }
        }
    }
}
