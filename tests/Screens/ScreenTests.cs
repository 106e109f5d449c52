using System;
using System.Collections.Concurrent;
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
        /// Mono's Windows Forms keeps to the thread that first ran it, so every forms body here runs
        /// on one UI thread, the wizard tests' one when they are built in; a body that does not end
        /// in time fails the test.
        /// </summary>
        private static readonly BlockingCollection<Action> UiThread =
            (BlockingCollection<Action>)Type.GetType("Tests.Wizard")
                ?.GetField("Queue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null)
            ?? StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var queue = new BlockingCollection<Action>();
            var t = new Thread(() => { foreach (var a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return queue;
        }

        internal static void OnUiThread(Action body, int timeoutMs = 20000)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            UiThread.Add(() => { try { body(); } catch (Exception ex) { error = ex; } done.Set(); });
            Assert.True(done.WaitOne(timeoutMs), "UI thread did not finish");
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

            // The next dialog, closed from its title bar, answers nothing.
            OnUiThread(() =>
            {
                WhenShown(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Caption"), f => f.Close());
                result = WatcherObserver.PushRole(null, "Question text", "Caption",
                    WatcherObserver.DataGridViewColumnSortMode.Question, WatcherObserver.ValidationState.YesNo,
                    WatcherObserver.InternalGCCollectionMode.Text, new[] { "default" });
            });
            Assert.Equal(DialogResult.None, result);
            Assert.Equal("", WatcherObserver.parameterObserver);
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
                owner.Dispose();
            });
            Assert.True(workDone);
            Assert.False(enabledDuringWork);
            Assert.True(enabledAfter);
            Assert.Null(tagAfter);
        }
    }
}
