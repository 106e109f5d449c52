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
        internal static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        // Program.Main as started: localization package for the UI culture, the LantaDex hash check
        // (no build matches it), then MainDlg in Error_Altered; CLOSE ends the program.
        [Fact]
        public void StartOpensErrorAlteredAndCloseEndsIt()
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
            Assert.Null(error);
            Assert.NotNull(dlg);
            Assert.Null(Program.MelroVex);
            dlg.Invoke(new Action(() =>
            {
                Assert.Equal("Update Failed! Unsupported binaries detected!", Field<LinkLabel>(dlg, "descriptionLabel").Text);
                Assert.NotNull(Field<PictureBox>(dlg, "headsetImage").Image);
                Button close = Field<Button>(dlg, "continueButton");
                Assert.Equal("CLOSE", close.Text);
                Assert.True(close.Enabled);
                close.PerformClick();
            }));
            Assert.True(ui.Join(10000));
        }
    }
}
