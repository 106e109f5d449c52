using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Tests.Transports;
using WeldaRex;
using WeldaRex.hc05;
using Xunit;

namespace Tests.Screens
{
    public class ScanHc05Tests
    {
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void ScanDialogListsTheModulesFindsAndReturnsTheChosenOne()
        {
            var dev = new DeviceObj();
            dev.openHC05(Stub.Tty("HC05"), 9600);
            DialogResult result = DialogResult.None;
            HC05ScanResult chosen = null;
            int rows = 0;
            try
            {
                ScreenTests.OnUiThread(() =>
                {
                    var form = new FormScanHC05();
                    form.setDevObj(dev);
                    ScreenTests.WhenShown(() => form, f =>
                    {
                        // Stop the continuous scan it starts when shown, then scan once behind
                        // the progress dialog.
                        Field<CheckBox>(form, "checkBox_scanning").Checked = false;
                        for (int i = 0; i < 200 && Field<Thread>(form, "_thread") != null; i++) { Application.DoEvents(); Thread.Sleep(50); }
                        Field<Panel>(form, "panel_top").Visible = true;
                        Field<Button>(form, "button_start_scan").PerformClick();
                        var grid = Field<DataGridView>(form, "dataGridView1");
                        rows = grid.Rows.Count;
                        grid.Rows[0].Selected = true;
                        Field<Button>(form, "button_ok").PerformClick();
                    });
                    result = form.ShowDialog();
                    chosen = form.ScanResult;
                    form.Dispose();
                }, 60000);
            }
            finally
            {
                dev.close();
            }
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(2, rows);
            Assert.Equal(-40, chosen.RSSI);
        }
    }
}
