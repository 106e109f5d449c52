using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvveTix;
using VELROVIO;
using WeldaRex;
using WeldaRex.enum_struct;
using Xunit;

namespace Tests
{
    public class EvveTixWizardTests
    {
        private static readonly string PairedFile = Path.Combine(Path.GetTempPath(), "evvetix_paired_" + Guid.NewGuid().ToString("N") + ".txt");

        /// <summary>
        /// Lists the headset of the device stand-in (.ci/start-devicestub.sh) as the paired speaker,
        /// connected or not. Each state has a file of its own: the page's worker reads the list all
        /// the time, and Mono refuses a write to a file that another thread has open.
        /// </summary>
        private static void Pair(bool connected)
        {
            AW_WIN_SPP.PairedDevicesFile = PairedFile + (connected ? ".on" : ".off");
            File.WriteAllText(AW_WIN_SPP.PairedDevicesFile, "Ixtelin Leviathan V2=" + (connected ? Path.Combine(Environment.GetEnvironmentVariable("DEVICE_STUB_DIR") ?? "/tmp/devicestub", "ttyHeadset") : "/nonexistent/ttyGone") + "\n");
        }

        /// <summary>
        /// Writes one code image per signature, with its customer version, into the headset.
        /// </summary>
        private static void LoadHeadset(string mcuVersion)
        {
            var versions = new Dictionary<byte[], string>
            {
                { ImageSignature.MCU_Code, mcuVersion }, { ImageSignature.DSP_Code, "2.1.0.1" }, { ImageSignature.Audio_Data, "2.1.0.1" },
                { ImageSignature.DSP2_Code, "2.1.0.1" }, { ImageSignature.CUST_DATA, "2.1.0.1" }, { ImageSignature.DSP_Parameter, "2.1.0.1" },
            };
            var spp = new AW_WIN_SPP();
            spp.open(AW_WIN_SPP.GetPairedDevices()[0]);
            try
            {
                string file = PairedFile + ".img";
                foreach (var v in versions)
                {
                    var h = fs_code_image_header_t.toDefault("IMGDATA");
                    h._image_signature = BitConverter.ToUInt16(v.Key, 0);
                    h._image_offset = 16;
                    h._optional_data = new byte[] { 7, 4 }.Concat(v.Value.Split('.').Select(byte.Parse)).ToArray();
                    // The customer image is read as records: TWS setting (stereo) and the device name.
                    var body = new List<byte> { 15, 1, 0, 0, 0x0C, 52, 0 };
                    body.AddRange(new byte[52]);
                    while (body.Count % 4 != 0)
                        body.Add(0xFF);
                    if (v.Key != ImageSignature.CUST_DATA)
                        body = Enumerable.Repeat((byte)0, 64).ToList();
                    h._image_length = (uint)body.Count;
                    var l = new List<byte>(h.toBytes());
                    l.AddRange(body);
                    File.WriteAllBytes(file, ImageStruct.computeCRC_IMG_CODE(l, true).ToArray());
                    spp.setAWHeadsetImage1(file);
                    spp.update();
                }
            }
            finally
            {
                spp.close();
            }
        }

        [Fact]
        public void StartShowsWelcomeAndExitEndsTheWizard()
        {
            Wizard.LoadDataFile();
            Assert.Equal("2.1.0", Common.updateInfo.strTarBTFWVer);
            Assert.Equal(0x0410, Common.updateInfo.uTarCMFWVer);
            var pages = Wizard.Run(() => new appContextDevice(), form =>
            {
                Wizard.Click(form, "buttonCancel");
                return false;
            }, 20);
            Assert.Equal(new[] { "WelcomePage" }, pages);
            Assert.Equal(PageIndex.Close, Common.NextPage);
        }

        [Fact]
        public void ConnectBTWaitsForThePairedSpeaker()
        {
            Wizard.LoadDataFile();
            Pair(false);
            DateTime? connectedAt = null;
            bool enabledEarly = false;
            var pages = Wizard.Run(() => new appContextDevice(), form =>
            {
                if (form is WelcomePage || form is PowerOn)
                    Wizard.Click(form, "buttonNext");
                else if (form is ConectBT)
                {
                    if (connectedAt == null)
                    {
                        connectedAt = DateTime.Now;
                        return false;
                    }
                    if (DateTime.Now - connectedAt < TimeSpan.FromSeconds(2))
                        enabledEarly |= Wizard.Find<Button>(form, "buttonNext").Enabled;
                    else
                    {
                        Pair(true);
                        Wizard.Click(form, "buttonNext");
                    }
                }
                return form is BTUpdate;
            }, 40);
            Assert.False(enabledEarly);
            Assert.Equal(new[] { "WelcomePage", "PowerOn", "ConectBT", "BTUpdate" }, pages);
        }

        /// <summary>
        /// The whole wizard as a user runs it: Bluetooth update of the outdated speaker (BTUpdate offers
        /// Next only once its re-check reads the new version), then the USB update of an outdated
        /// device, ending on Congratulation.
        /// </summary>
        [Fact]
        public void RunThroughThePagesReachesCongratulation()
        {
            Wizard.LoadDataFile();
            Pair(true);
            LoadHeadset("2.0.0.1");
            string dev = Wizard.PlugDevice("1.6.05", "0405", "SN-STANDIN-0003");
            var pages = Wizard.Run(() => new appContextDevice(), form =>
            {
                if (form is WelcomePage || form is PowerOn || form is ConectBT)
                    Wizard.Click(form, "buttonNext");
                else if (form is BTUpdate || form is USBUpdate)
                    Wizard.Click(form, "buttonUpdate");
                return form is Congratulation;
            }, 180);
            Assert.Equal(new[] { "WelcomePage", "PowerOn", "ConectBT", "BTUpdate", "USBUpdate", "Congratulation" }, pages);
            Assert.Equal("1.7.00", File.ReadAllText(Path.Combine(dev, "fwversion")).Trim());
        }
    }
}
