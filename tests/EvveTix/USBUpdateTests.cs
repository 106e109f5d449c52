using System;
using System.IO;
using System.Windows.Forms;
using EvveTix;
using Xunit;

namespace Tests
{
    public class EvveTixUSBUpdateTests
    {
        /// <summary>
        /// Opens USBUpdate through the router, then clicks Update (or Next) whenever it is offered.
        /// Each time USBUpdate is stepped, its target version label is added to targets (if given).
        /// </summary>
        private static System.Collections.Generic.List<string> RunUSBUpdate(System.Collections.Generic.List<string> targets = null)
        {
            Wizard.LoadDataFile();
            return Wizard.Run(() => new appContextDevice(), form =>
            {
                if (form is WelcomePage)
                {
                    Common.NextPage = PageIndex.USBUpdate;
                    form.Close();
                    // Close above ran the router's handler, which opened USBUpdate.
                }
                else if (form is USBUpdate)
                {
                    targets?.Add(Wizard.Find<Label>(form, "labeltargetver").Text);
                    Wizard.Click(form, "buttonUpdate");
                }
                return form is Congratulation || form is FormSummary;
            }, 90);
        }

        [Fact]
        public void OutdatedDeviceIsFlashedAndKeepsItsSerial()
        {
            string dev = Wizard.PlugDevice("1.6.05", "0405", "SN-STANDIN-0001");
            var pages = RunUSBUpdate();
            Assert.Equal(new[] { "WelcomePage", "USBUpdate", "Congratulation" }, pages);
            Assert.Equal("1.7.00", File.ReadAllText(Path.Combine(dev, "fwversion")).Trim());
            Assert.Equal("0410", File.ReadAllText(Path.Combine(dev, "cmversion")).Trim());
            Assert.Equal("SN-STANDIN-0001", File.ReadAllText(Path.Combine(dev, "serial")).Trim());
        }

        /// <summary>
        /// A device in ROM mode shows only the target version; the CM update brings it back under
        /// the normal ids and the main flash follows.
        /// </summary>
        [Fact]
        public void DeviceInROMModeGetsTheCMUpdateThenTheMainFlash()
        {
            string dev = Wizard.PlugDevice("1.6.05", "0405", "SN-STANDIN-0004", rom: true);
            var targets = new System.Collections.Generic.List<string>();
            var pages = RunUSBUpdate(targets);
            Assert.EndsWith("1.7.00.0410", targets[0]);
            Assert.Equal(new[] { "WelcomePage", "USBUpdate", "Congratulation" }, pages);
            Assert.Equal("1.7.00", File.ReadAllText(Path.Combine(dev, "fwversion")).Trim());
            Assert.Equal("0410", File.ReadAllText(Path.Combine(dev, "cmversion")).Trim());
        }

        [Fact]
        public void CurrentDeviceGoesToSummary()
        {
            Wizard.PlugDevice("1.7.00", "0410", "SN-STANDIN-0002");
            var pages = RunUSBUpdate();
            Assert.Equal(new[] { "WelcomePage", "USBUpdate", "FormSummary" }, pages);
        }

        /// <summary>
        /// 1.10.00 is newer than the target 1.7.00, though it sorts before it as text: no flash.
        /// </summary>
        [Fact]
        public void NewerDeviceWithATwoDigitPartIsNotFlashedBack()
        {
            string dev = Wizard.PlugDevice("1.10.00", "0410", "SN-STANDIN-0005");
            var pages = RunUSBUpdate();
            Assert.Equal(new[] { "WelcomePage", "USBUpdate", "FormSummary" }, pages);
            Assert.Equal("1.10.00", File.ReadAllText(Path.Combine(dev, "fwversion")).Trim());
        }
    }
}
