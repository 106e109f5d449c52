using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvveTix
{
    /// <summary>
    /// Static state shared by all wizard pages and the application context. Pages set NextPage
    /// before closing themselves.
    /// </summary>
    public class Common
    {
        public static bool fordummy = false;
        /// <summary>
        /// Left at Close so that a page closing without choosing a successor ends the wizard.
        /// </summary>
        public static PageIndex NextPage = PageIndex.Close;
        /// <summary>
        /// The firmware data file: ids, target versions and the images, read with ResourceSet.
        /// </summary>
        public static string resfile = Path.GetDirectoryName(Application.ExecutablePath) + "\\DeviceUpdater.resources";
        public static UpdateInfo updateInfo = null;
        public static Int64 filelen = 0;
        public static UInt16 PACKLEN = 16;
        public static Color lightgray = Color.FromArgb(255, Color.FromArgb(7763574));

        public static UInt32 StartAddr = 0;
        public static UInt32 EndAddr = 0;

        public static Boolean FlashFWNeedUpdate = true;
        public static Boolean CMFWNeedUpdate = true;
        /// <summary>
        /// The serial number read before flashing, written back by DeviceInterface.SetSN.
        /// </summary>
        public static Boolean SNNeedWrite = false;
        public static string sn = "";

        public static Boolean DonglePass = false;
        public static Boolean MousePass = false;

        /// <summary>
        /// Equality uses VID and PID only. The connect flag is ignored, so two entries differing
        /// only in that flag compare equal.
        /// </summary>
        public struct VidPid
        {
            private string strVID;
            private string strPID;
            private Boolean bconnect;

            public VidPid(string strVID, string strPID, Boolean bconnect)
            {
                this.strVID = strVID;
                this.strPID = strPID;
                this.bconnect = bconnect;
            }
            public string GetVID()
            {
                return strVID;
            }
            public string GetPID()
            {
                return strPID;
            }
            public Boolean GetDevType()
            {
                return bconnect;
            }
            public void SetDevType(Boolean bconnect)
            {
                this.bconnect = bconnect;
            }
            public static bool operator ==(VidPid vidPid1, VidPid vidPid2)
            {
                return (vidPid1.strVID == vidPid2.strVID) && (vidPid1.strPID == vidPid2.strPID);
            }

            public static bool operator !=(VidPid vidPid1, VidPid vidPid2)
            {
                return !(vidPid1 == vidPid2);
            }

            public override bool Equals(object obj)
            {
                if (obj is VidPid)
                    return (this == (VidPid)obj);
                else return false;
            }

            public override int GetHashCode()
            {
                return 0;
            }
        }

        // Opaque: text drawn in a colour whose alpha is 0 is invisible under Mono.
        public static Color btnfontcolor = Color.FromArgb(255, Color.FromArgb(0x222222));
        public static Color greendarktheme = Color.FromArgb(255, Color.FromArgb(0x44D62C));

        public static int hspacebtnbottom = 33;
        public static int wspacebutton = 15;
        public static int logowidth = 130;

        //Region Information
        public static byte RegionID = 0;
        public static uint total = 0;
        public static byte type = 0;
        public static byte packetsize = 0;
        public static UInt32 regionsize;

        /// <summary>
        /// Sets a progress bar's value from any thread.
        /// </summary>
        public static void SetProgressValue(CustomProgressBar.CustomProgressBar bar, int value)
        {
            if (bar.InvokeRequired)
                bar.Invoke(new Action(() => bar.Value = value));
            else
                bar.Value = value;
        }

        /// <summary>
        /// Sets a control's text and colour from any thread.
        /// </summary>
        public static void SetCtrText(Control ctrl, string text, Color color)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new Action(() => SetCtrText(ctrl, text, color)));
                return;
            }
            ctrl.Text = text;
            ctrl.ForeColor = color;
        }

        public static void CloseWinForm(Form form)
        {
            form.Close();
        }
    }
}
