using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LantaDex.Definitions;
using WeldaRex.Pools;
using Xunit;

namespace Tests.Screens
{
    public class ScreenTests
    {
        /// <summary>
        /// Runs a forms body on its own UI thread and fails when it does not end in time.
        /// </summary>
        internal static void OnUiThread(Action body, int timeoutMs = 20000)
        {
            Exception error = null;
            var t = new Thread(() => { try { body(); } catch (Exception ex) { error = ex; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(timeoutMs), "UI thread did not finish");
            if (error != null) throw new Exception("UI thread failed", error);
        }

        /// <summary>
        /// Drives the open dialog from a timer tick inside its modal loop.
        /// </summary>
        internal static void WhenShown(Func<Form> find, Action<Form> drive)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form f = find();
                if (f == null || !f.Visible) return;
                timer.Stop();
                drive(f);
            };
            timer.Start();
        }

        [Fact]
        public void MessageBoxReturnsButtonAndTypedText()
        {
            DialogResult result = DialogResult.None;
            string yesCaption = null;
            OnUiThread(() =>
            {
                WatcherObserver.InterruptRole(WatcherObserver.LicenseStatus.EXEC);
                WhenShown(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Caption"), f =>
                {
                    var panel = f.Controls.OfType<Panel>().First();
                    panel.Controls.OfType<TextBox>().First().Text = "typed text";
                    var yes = f.Controls.OfType<Button>().First(b => b.Name == "btnyes");
                    yesCaption = yes.Text;
                    yes.PerformClick();
                });
                result = WatcherObserver.PushRole(null, "Question text", "Caption",
                    WatcherObserver.DataGridViewColumnSortMode.Question, WatcherObserver.ValidationState.YesNo,
                    WatcherObserver.InternalGCCollectionMode.Text, new[] { "default" });
                WatcherObserver.InterruptRole(WatcherObserver.LicenseStatus.Active);
            });
            Assert.Equal(DialogResult.Yes, result);
            Assert.Equal("typed text", WatcherObserver.parameterObserver);
            Assert.Equal("YES", yesCaption);
        }

        [Fact]
        public void ProgressDialogClosesWhenItsWorkerEnds()
        {
            bool workDone = false, enabledDuringWork = true, enabledAfter = false;
            object tagAfter = "x";
            OnUiThread(() =>
            {
                var owner = new Form();
                var button = new Button { Text = "Run" };
                owner.Controls.Add(button);
                owner.Show();
                Application.DoEvents();
                ImporterResolver.SetupListener(new Thread(() =>
                {
                    Thread.Sleep(500);
                    enabledDuringWork = (bool)button.Invoke(new Func<bool>(() => button.Enabled));
                    workDone = true;
                    ImporterResolver.AddListener(button);
                }), button);
                enabledAfter = button.Enabled;
                tagAfter = button.Tag;
                owner.Close();
            });
            Assert.True(workDone);
            Assert.False(enabledDuringWork);
            Assert.True(enabledAfter);
            Assert.Null(tagAfter);
        }
    }
}
