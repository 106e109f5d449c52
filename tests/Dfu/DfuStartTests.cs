using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dfu_utility;
using Xunit;

namespace Tests.Dfu
{
    public class DfuStartTests
    {
        /// <summary>
        /// Runs Program.Main in its own application domain (the end of its message loop leaves the
        /// other tests' windows alone there) and reports what the window showed.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            private static T Field<T>(object o, string name)
            {
                return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
            }

            public string[] Run()
            {
                MethodInfo main = typeof(MainDlg).Assembly.GetType("dfu_utility.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                Exception error = null;
                Thread ui = new Thread(() => { try { main.Invoke(null, null); } catch (Exception ex) { error = ex; } });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();

                MainDlg dlg = null;
                for (int i = 0; i < 200 && dlg == null && ui.IsAlive; i++)
                {
                    Thread.Sleep(100);
                    dlg = Application.OpenForms.OfType<MainDlg>().FirstOrDefault(f => f.IsHandleCreated);
                }
                if (dlg == null) return new[] { "no window: " + error };
                string[] seen = null;
                dlg.Invoke(new Action(() =>
                {
                    Button close = Field<Button>(dlg, "continueButton");
                    seen = new[] { (Program.MelroVex == null).ToString(), Field<LinkLabel>(dlg, "descriptionLabel").Text,
                        (Field<PictureBox>(dlg, "headsetImage").Image != null).ToString(), close.Text, close.Enabled.ToString() };
                    close.PerformClick();
                }));
                return seen.Concat(new[] { ui.Join(10000).ToString() }).ToArray();
            }
        }

        // Program.Main as started: localization package for the UI culture, the LantaDex hash check
        // (no build matches it), then MainDlg in Error_Altered; CLOSE ends the program.
        [Fact]
        public void StartOpensErrorAlteredAndCloseEndsIt()
        {
            AppDomain domain = AppDomain.CreateDomain("dfuutility", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                Assert.Equal(new[] { "True", "Update Failed! Unsupported binaries detected!", "True", "CLOSE", "True", "True" }, runner.Run());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
