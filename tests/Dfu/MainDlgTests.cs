using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dfu_utility;
using dfu_utility.Resources;
using Tests.AW;
using Xunit;
using ZENLEVIO;

namespace Tests.Dfu
{
    /// <summary>
    /// MainDlg behind the start check (the library as the check would load it), on a UI thread in an
    /// application domain of its own, against the device stand-in's receivers.
    /// </summary>
    public class MainDlgTests
    {
        public class Runner : MarshalByRefObject
        {
            private const BindingFlags Private = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
            private MainDlg dlg;
            private Thread ui;

            private object Field(string name)
            {
                return typeof(MainDlg).GetField(name, Private).GetValue(dlg);
            }

            /// <summary>What Program.Main sets up once the hash check passes, then the window.</summary>
            public string Open()
            {
                Type program = typeof(MainDlg).Assembly.GetType("dfu_utility.Program");
                program.GetField("Localization", Private).SetValue(null, Assembly.Load(Files.en_US));
                Program.MelroVex = typeof(AW_HID_OTA).Assembly;
                AppDomain.CurrentDomain.AssemblyResolve += (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), program.GetMethod("MyResolveEventHandler", Private));
                var shown = new ManualResetEvent(false);
                ui = new Thread(() =>
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);
                    dlg = new MainDlg();
                    dlg.Shown += (s, e) => shown.Set();
                    Application.Run(dlg);
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                shown.WaitOne(20000);
                return Run(() => Field("_deviceState") + " " + ((Button)Field("continueButton")).Enabled);
            }

            /// <summary>Runs f on the UI thread; the culture the call carries there is the program's.</summary>
            public string Run(Func<string> f)
            {
                string r = null;
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);
                try
                {
                    dlg.Invoke(new Action(() => r = f()));
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                return r;
            }

            /// <summary>CONTINUE as the user clicks it: the message and whether it stays enabled.</summary>
            public string Continue()
            {
                return Run(() =>
                {
                    ((Button)Field("continueButton")).PerformClick();
                    return ((LinkLabel)Field("descriptionLabel")).Text + " " + ((Button)Field("continueButton")).Enabled;
                });
            }

            /// <summary>WM_DEVICECHANGE with DBT_DEVICEARRIVAL sent to the window as Windows sends it.</summary>
            public bool Arrival()
            {
                Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
                MethodInfo send = xplat.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                    new[] { typeof(IntPtr), typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);
                Run(() => send.Invoke(null, new object[] { dlg.Handle, 0x0219, (IntPtr)0x8000, IntPtr.Zero }).ToString());
                for (int i = 0; i < 50; i++)
                {
                    Thread.Sleep(100);
                    if (Run(() => ((Button)Field("continueButton")).Enabled.ToString()) == "True") return true;
                }
                return false;
            }

            public bool Close()
            {
                Run(() => { dlg.Close(); return ""; });
                // Unloading the domain finalizes its Console before the Flasher, whose finalizer
                // closes the receiver again, and HID.close logs: Mono's Console then throws.
                WeldaRex.ConsoleX.DisableLog = true;
                return ui.Join(10000);
            }
        }

        private static void InDomain(Action<Runner> test)
        {
            FlasherTests.Flash(null, new byte[] { 3, 1, 1, 14 });
            AppDomain domain = AppDomain.CreateDomain("dfuutility", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                try
                {
                    test(runner);
                }
                finally
                {
                    Assert.True(runner.Close());
                }
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // A Realtek receiver and a Holtek one (046D:0ADF) plugged in: MultipleDevices, and CONTINUE
        // says so and stays enabled.
        [Fact]
        public void SeveralReceiversGiveTheMultipleDevicesMessage()
        {
            string plug = Path.Combine(AwImages.StubDir, "plug-0ADF");
            File.WriteAllText(plug, "");
            try
            {
                InDomain(r =>
                {
                    Assert.Equal("MultipleDevices True", r.Open());
                    Assert.Equal("Only one headset can be connected at a time. Please disconnect all other headsets until only your headset is connected. True", r.Continue());
                });
            }
            finally
            {
                File.Delete(plug);
            }
        }

        /// <summary>Runs f while the stand-in's receivers are out of sight (no receiver plugged).</summary>
        private static string Unplugged(Func<string> f)
        {
            string stubDir = AwImages.StubDir;
            string empty = Path.Combine(Path.GetTempPath(), "no_receiver");
            Directory.CreateDirectory(empty);
            Environment.SetEnvironmentVariable("DEVICE_STUB_DIR", empty);
            try
            {
                return f();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_STUB_DIR", stubDir);
            }
        }

        // Opened with no receiver, CONTINUE is disabled; the receiver's arrival enables it.
        [Fact]
        public void UsbArrivalEnablesContinue()
        {
            InDomain(r =>
            {
                Assert.Equal("NoDevicesFound False", Unplugged(r.Open));
                Assert.True(r.Arrival());
            });
        }

        // Opened with the receiver, which is gone when CONTINUE is clicked: the click finds no
        // device and leaves CONTINUE disabled; the receiver's return enables it again.
        [Fact]
        public void ArrivalAfterAClickFoundNoDeviceEnablesContinue()
        {
            InDomain(r =>
            {
                Assert.EndsWith(" True", r.Open());
                Assert.Equal("NOT FOUND! False", Unplugged(r.Continue));
                Assert.True(r.Arrival());
            });
        }
    }
}
