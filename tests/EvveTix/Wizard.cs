using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EvveTix;

namespace Tests
{
    /// <summary>
    /// Runs 005's wizard on its own UI thread with a driver that acts as the user, and plugs in the
    /// native DLL's stand-in device (a folder under USB_DEVICES_DIR).
    /// </summary>
    static class Wizard
    {
        public static readonly string OutDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../005_EvveTix/bin/Debug/net48/"));

        /// <summary>
        /// With rom, the device shows up under the data file's ROM ids until its CM update (plug.sh's rom).
        /// </summary>
        public static string PlugDevice(string fwversion, string cmversion, string serial, bool rom = false)
        {
            string root = Path.Combine(Path.GetTempPath(), "evvetix-usb-" + Guid.NewGuid().ToString("N"));
            string dev = Path.Combine(root, "evvetix-stub");
            Directory.CreateDirectory(dev);
            File.WriteAllText(Path.Combine(dev, "idVendor"), "1209\n");
            File.WriteAllText(Path.Combine(dev, "idProduct"), rom ? "ee06\n" : "ee05\n");
            if (rom)
            {
                File.WriteAllText(Path.Combine(dev, "normalVendor"), "1209\n");
                File.WriteAllText(Path.Combine(dev, "normalProduct"), "ee05\n");
            }
            File.WriteAllText(Path.Combine(dev, "fwversion"), fwversion + "\n");
            File.WriteAllText(Path.Combine(dev, "cmversion"), cmversion + "\n");
            File.WriteAllText(Path.Combine(dev, "serial"), serial + "\n");
            Environment.SetEnvironmentVariable("USB_DEVICES_DIR", root);
            return dev;
        }

        public static void LoadDataFile()
        {
            // xunit runs a shadow copy of EvveTix.exe: its native DLL stand-in must sit beside it.
            string shadow = Path.Combine(Path.GetDirectoryName(typeof(DeviceInterface).Assembly.Location), "libDeviceUpdaterDll.so");
            if (!File.Exists(shadow))
                File.Copy(OutDir + "libDeviceUpdaterDll.so", shadow);
            Common.resfile = OutDir + "DeviceUpdater.resources";
            Common.updateInfo = new UpdateInfo();
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>
        /// Clicks the named button when it is enabled and (if given) shows the text.
        /// </summary>
        public static bool Click(Form form, string name, string text = null)
        {
            Button b = Find<Button>(form, name);
            if (b == null || !b.Enabled || (text != null && b.Text != text))
                return false;
            b.PerformClick();
            return true;
        }

        // One UI thread for every run, the 002 wizard tests' one when they are built in: Mono's
        // WindowsFormsSynchronizationContext posts to the first thread that made one, so a second UI
        // thread in the process never sees its workers finish. Each run also posts through its own
        // control, in case that first thread is yet another test's.
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Queue =
            (System.Collections.Concurrent.BlockingCollection<Action>)Type.GetType("Tests.Barracuda.WizardTests")
                ?.GetField("UiThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null)
            ?? StartUIThread();

        private class ControlContext : SynchronizationContext
        {
            private readonly Control control;
            public ControlContext(Control control) { this.control = control; }
            public override void Post(SendOrPostCallback d, object state) { control.BeginInvoke(d, state); }
            public override void Send(SendOrPostCallback d, object state) { control.Invoke(d, state); }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUIThread()
        {
            var queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            var t = new Thread(() =>
            {
                foreach (Action run in queue.GetConsumingEnumerable())
                    run();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            return queue;
        }

        private static string Name(Form form)
        {
            var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return text == null ? form.GetType().Name : "MessageBox: " + text.GetValue(form);
        }

        /// <summary>
        /// Starts the wizard, then every 200 ms hands the page on top to step until step returns
        /// true, the wizard ends or the time runs out. Returns the pages in the order shown.
        /// </summary>
        public static List<string> Run(Func<ApplicationContext> start, Func<Form, bool> step, int seconds)
        {
            var pages = new List<string>();
            Exception error = null;
            var done = new ManualResetEvent(false);
            Queue.Add(() =>
            {
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                try
                {
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    var poster = new Control();
                    poster.CreateControl();
                    SynchronizationContext.SetSynchronizationContext(new ControlContext(poster));
                    ApplicationContext ctx = start();
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    DateTime end = DateTime.Now.AddSeconds(seconds);
                    bool busy = false, stopping = false;
                    timer.Tick += (s, e) =>
                    {
                        List<Form> open = Application.OpenForms.Cast<Form>().ToList();
                        Form top = open.LastOrDefault(f => f.Visible);
                        if (stopping)
                        {
                            // Ends once the message boxes' loops have unwound.
                            if (open.Any(f => f.GetType().Name == "MessageBoxForm"))
                                return;
                            timer.Stop();
                            foreach (Form f in open)
                                f.Dispose();
                            ctx.ExitThread();
                            return;
                        }
                        if (top != null && (pages.Count == 0 || pages[pages.Count - 1] != Name(top)))
                            pages.Add(Name(top));
                        if (busy)
                            return;
                        busy = true;
                        // Run outside the tick, so that a page's modal loop still gets timer ticks.
                        Action act = () =>
                        {
                            // A message box ends the run: its text is the last page name. So does a
                            // step that throws, and Run throws its exception.
                            bool last = top == null || DateTime.Now > end || top.GetType().Name == "MessageBoxForm";
                            try { last = last || step(top); } catch (Exception ex) { error = ex; last = true; }
                            if (last)
                            {
                                stopping = true;
                                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                                    f.Close();
                            }
                            busy = false;
                        };
                        if (top != null)
                            top.BeginInvoke(act);
                        else
                            act();
                    };
                    timer.Start();
                    Application.Run(ctx);
                    timer.Dispose();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                done.Set();
            });
            done.WaitOne(TimeSpan.FromSeconds(seconds + 30));
            if (error != null)
                throw new Exception("wizard thread", error);
            return pages;
        }
    }
}
