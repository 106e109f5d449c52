using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BarracudaXCFU;
using WeldaRex;
using ZENLEVIO;
using Xunit;

namespace Tests.Barracuda
{
    /// <summary>
    /// Runs 002's wizard in-process on the stand-ins: the HeadsetDll stand-in (stubs/HeadsetDll)
    /// with its devices on a USB bus folder, and the sample data file of
    /// 002_BarracudaXCFU/tools/sample. Each test clicks through the pages as a user would.
    /// </summary>
    public class WizardTests : IDisposable
    {
        private static readonly string Root = FindRoot();
        private readonly string bus = Path.Combine(Path.GetTempPath(), "b2bus" + Guid.NewGuid().ToString("N"));

        public WizardTests()
        {
            Directory.CreateDirectory(bus);
            // The runner may load 002 from a shadow copy: the stand-in goes beside that copy, once
            // (overwriting a loaded library would change code in use).
            string lib = Path.Combine(Path.GetDirectoryName(typeof(Common).Assembly.Location), "libHeadsetDll.so");
            if (!File.Exists(lib))
                File.Copy(Path.Combine(Root, "stubs/HeadsetDll/libHeadsetDll.so"), lib);
            Environment.SetEnvironmentVariable("USB_DEVICES_DIR", bus);
            string data = bus + ".data";
            Sh(Path.Combine(Root, "002_BarracudaXCFU/tools/sample/make_sample.sh"), data);
            Common.resfile = Path.Combine(data, "DeviceUpdater.resources");
            Common.dongleconnected = Common.headsetconnected = Common.dongleneedupdate = Common.headsetneedupdate = false;
            Common.DevEID = 0xFF;
            Common.DevSolution = DeviceSolution.NULL;
            Common.updateInfo = new UpdateInfo();
        }

        public void Dispose()
        {
            Directory.Delete(bus, true);
            Directory.Delete(bus + ".data", true);
        }

        private static string FindRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        private static void Sh(string script, params string[] args)
        {
            var p = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + string.Join(" ", args)) { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        private void Plug(params string[] args)
        {
            Sh(Path.Combine(Root, "stubs/HeadsetDll/plug.sh"), args);
        }

        private static void Click(Form page, string button)
        {
            var b = (Control)page.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            if (b.Visible && b.Enabled)
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Runs the wizard until it ends or the time is up, on the UI thread the EvveTix tests share
        /// (Mono's Windows Forms keeps to one); drive sees the page on top. Returns the pages in
        /// the order shown.
        /// </summary>
        private static List<string> Run(Action<Form> drive, int seconds)
        {
            return Wizard.Run(() => (ApplicationContext)Activator.CreateInstance(typeof(Common).Assembly.GetType("BarracudaXCFU.appContextDevice"), true),
                page => { drive(page); return false; }, seconds);
        }

        [Fact]
        public void StartsOnGuiderWithTheAvneraDongleFound()
        {
            Plug("dongle", "1532", "0536", "1532", "0A36", "1.05");
            var pages = Run(page => Click(page, "buttonCancel"), 20);
            Assert.Equal(new[] { "FormGuider" }, pages);
            Assert.Equal(DeviceSolution.Avnera, Common.DevSolution);
        }

        [Fact]
        public void AvneraRunUpdatesCxDongleHeadsetThenPairs()
        {
            Plug("dongle", "1532", "0536", "1532", "0A36", "1.05", "200");
            Plug("headset", "1532", "0537", "1532", "0A37", "1.05");
            Plug("cx", "1532", "0A11");
            var pages = Run(page =>
            {
                if (page is FormGuider) Click(page, "buttonNext");
                else if (page is ConnHeadsetandUpdater) { Click(page, "buttonUpdate"); Click(page, "buttonPair"); }
                else if (page is FormCongratulation) Click(page, "buttonClose");
            }, 120);
            Assert.Equal(new[] { "FormGuider", "ConnHeadsetandUpdater", "FormCongratulation" }, pages);
            Assert.Equal("1.10", File.ReadAllText(Path.Combine(bus, "dongle/flash")).Split('\0')[0]);
            Assert.Equal("1.10", File.ReadAllText(Path.Combine(bus, "headset/flash")).Split('\0')[0]);
            Assert.Equal("300", File.ReadAllText(Path.Combine(bus, "dongle/cxver")));
            Assert.Equal("8194", File.ReadAllText(Path.Combine(bus, "dongle/paired")));
        }

        [Fact]
        public void PairingThatNeverConnectsEndsInTheRetryPrompt()
        {
            Plug("dongle", "1532", "0536", "1532", "0A36", "1.10", "300");
            Plug("headset", "1532", "0537", "1532", "0A37", "1.10");
            // The headset takes the pair command but cannot keep its dongle's id, so the link never comes up.
            Directory.CreateDirectory(Path.Combine(bus, "headset/paired"));
            var pages = Run(page =>
            {
                if (page is FormGuider) Click(page, "buttonNext");
                else if (page is ConnHeadsetandUpdater) Click(page, "buttonPair");
            }, 90);
            Assert.Equal(3, pages.Count);
            Assert.Equal("ConnHeadsetandUpdater", pages[1]);
            Assert.StartsWith("MessageBox: ", pages[2]);
        }

        [Fact]
        public void MissingDongleLandsOnConnDongleAndCancelEndsTheWizard()
        {
            Plug("headset", "1532", "0537", "1532", "0A37", "1.05");
            bool plugged = false;
            var pages = Run(page =>
            {
                if (page is FormGuider) Click(page, "buttonNext");
                else if (page is ConnDongle && !plugged) { plugged = true; Plug("dongle", "1532", "0536", "1532", "0A36", "1.05"); }
                else if (page is ConnDongle) Click(page, "buttonNext");
                else if (page is ConnHeadsetandUpdater) Click(page, "buttonCancel");
            }, 30);
            Assert.Equal(new[] { "FormGuider", "ConnDongle", "ConnHeadsetandUpdater" }, pages);
        }


        [Fact]
        public void AudioWiseRunUpdatesReceiverHeadsetAndUsbChipThenResets()
        {
            // The receiver of the device stand-in (.ci/start-devicestub.sh) with 3.1.0.1 on both sides;
            // the sample data file brings 3.1.5.1 and a USB-chip image 1.2.0.
            byte[] old = Tests.Images.FirmwareImageTests.CodeImage(ImageSignature.MCU_Code, new byte[] { 3, 1, 0, 0, 0, 0 },
                Tests.Images.FirmwareImageTests.Body(2000, 0), BitConverter.ToUInt32(new byte[] { 3, 1, 0, 1 }, 0));
            var ota = new AW_HID_OTA();
            ota.open(0x046D, 0x0ACB);
            ota.setAWDongleImage(old);
            ota.setAWHeadsetImage1(old);
            ota.update();
            ota.close();
            Plug("awdongle", "046D", "0ACB", "276D", "F002");
            File.WriteAllText(Path.Combine(bus, "awdongle/usbcust"), "1.1.0");
            File.WriteAllText(Path.Combine(bus, "awdongle/usbfw"), "0101");
            // The program looks for the downloader beside the exe (here the runner) and runs it by
            // name in the folder of its images (all one folder when it runs on its own).
            string images = Path.GetDirectoryName(Common.AWUSBFWFile);
            foreach (string dir in new[] { Path.GetDirectoryName(Application.ExecutablePath), images })
                if (!File.Exists(Path.Combine(dir, "YST USB Image HID Downloader.exe")))
                    File.Copy(Path.Combine(Root, "stubs/YSTDownloader/YST USB Image HID Downloader.exe"), Path.Combine(dir, "YST USB Image HID Downloader.exe"));
            Environment.CurrentDirectory = images;

            int resetTicks = 0;
            var pages = Run(page =>
            {
                if (page is FormGuider) Click(page, "buttonNext");
                else if (page is FormAWUpdate) Click(page, "buttonUpdate");
                else if (page is FormResetDH && ++resetTicks == 2)
                    Directory.Move(Path.Combine(bus, "awdongle"), bus + ".awdongle");   // replug the receiver
                else if (page is FormResetDH && resetTicks == 5)
                    Directory.Move(bus + ".awdongle", Path.Combine(bus, "awdongle"));
                else if (page is FormResetDH) Click(page, "buttonNext");
                else if (page is FormCongratulation) Click(page, "buttonClose");
            }, 240);

            try
            {
                Assert.Equal(new[] { "FormGuider", "FormAWUpdate", "FormResetDH", "FormCongratulation" }, pages);
                ota.open(0x046D, 0x0ACB);
                Assert.Equal("3.1.5.1", ota.AW_GET_CUST_VERSION(false, "MCU_CODE"));
                Assert.Equal("3.1.5.1", ota.AW_GET_CUST_VERSION(true, "MCU_CODE"));
                ota.close();
                Assert.Equal("1.2.0", File.ReadAllText(Path.Combine(bus, "awdongle/usbcust")));
            }
            finally
            {
                // The stand-in is shared: the receiver's MCU image slot is left blank again (in
                // local mode, else the receiver hands the command on to the headset).
                ota.open(0x046D, 0x0ACB);
                ota.AW_SET_REMOTE_MODE(false);
                ota.close();
                var dev = new DeviceObj();
                dev.open(Tests.Transports.Stub.Tty("Dongle"), 115200);
                dev.common_flash_erase(0x010000, 0x1000);
                dev.close();
            }
        }
    }
}
