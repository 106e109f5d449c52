using System;
using System.Windows.Forms;

namespace BarracudaXCFU
{
    static class Program
    {
        /// <summary>
        /// Loads the firmware data file (DeviceUpdater.resources beside the exe), then runs the
        /// wizard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Common.updateInfo = new UpdateInfo();
            Application.Run(new appContextDevice());
        }
    }
}
