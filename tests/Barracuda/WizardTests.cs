using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BarracudaXCFU;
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
        /// Runs the wizard until it ends or the time is up; drive sees the page on screen every
        /// 300 ms. Returns the pages in the order shown, then "timeout" if the time ran out.
        /// </summary>
        private static List<string> Run(Action<Form> drive, int seconds)
        {
            var pages = new List<string>();
            var done = new ManualResetEvent(false);
            UiThread.Add(() =>
            {
                var ctx = (ApplicationContext)Activator.CreateInstance(typeof(Common).Assembly.GetType("BarracudaXCFU.appContextDevice"), true);
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                var end = DateTime.Now.AddSeconds(seconds);
                timer.Tick += (s, e) =>
                {
                    if (DateTime.Now > end)
                    {
                        timer.Stop();
                        pages.Add("timeout");
                        Common.NextPage = PageIndex.Close;
                        foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>())) f.Close();
                        return;
                    }
                    foreach (Form f in Application.OpenForms)
                    {
                        if (!f.Visible || f.IsDisposed) continue;
                        if (pages.Count == 0 || pages[pages.Count - 1] != f.GetType().Name) pages.Add(f.GetType().Name);
                        drive(f);
                        break;
                    }
                };
                timer.Start();
                Application.Run(ctx);
                timer.Dispose();
                done.Set();
            });
            done.WaitOne();
            return pages;
        }

        /// <summary>
        /// Mono's Windows Forms keeps to the thread that first ran it, so every run uses this one.
        /// </summary>
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> UiThread = StartUiThread();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            var queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            var t = new Thread(() => { foreach (var a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return queue;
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
    }
}
