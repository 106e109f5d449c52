using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LantaDex.Definitions;
using Tests.Transports;
using WeldaRex.cbc;
using WeldaRex.Resolver;
using Xunit;

namespace Tests.Screens
{
    public class PanelTests
    {
        /// <summary>
        /// A host as a program would give it: the panel's reads run behind the progress dialog.
        /// </summary>
        private class Host : ICBCParent
        {
            public DevObjCBC Dev;
            public Control Owner;
            public List<string> Msgs = new List<string>();
            public DevObjCBC getDev() { return Dev; }
            public void waiting(Thread t) { ImporterResolver.SetupListener(t, Owner); }
            public void waitCompleted() { ImporterResolver.AddListener(Owner); }
            public void showMsg(string msg, bool isError = false) { if (msg.Length > 0) Msgs.Add(msg); }
            public void appendMsg(string msg) { Msgs.Add(msg); }
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void AddressReadFillsItsBoxesFromTheJig()
        {
            string right = null, left = null;
            var host = new Host { Dev = new DevObjCBC() };
            host.Dev.open(Stub.Tty("CBC"));
            try
            {
                ScreenTests.OnUiThread(() =>
                {
                    var form = new Form { Width = 1100, Height = 700 };
                    var panel = new TemplateVisitorResolver { Dock = DockStyle.Fill };
                    host.Owner = panel;
                    panel.InvokeInstance(host);
                    form.Controls.Add(panel);
                    form.Show();
                    Application.DoEvents();
                    Field<Button>(panel, "interpreterAnnotation").PerformClick();
                    right = Field<TextBox>(panel, "m_ServerAnnotation").Text;
                    left = Field<TextBox>(panel, "merchantAnnotation").Text;
                    form.Dispose();
                });
            }
            finally
            {
                host.Dev.close();
            }
            Assert.Empty(host.Msgs);
            Assert.Equal("11:22:33:44:55:66", right);
            Assert.Equal("11:22:33:44:55:67", left);
        }
    }
}
