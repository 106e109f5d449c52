using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvveTix
{
    /// <summary>
    /// Owns the wizard: one page is shown at a time, and closing it opens the page named by
    /// Common.NextPage, or ends the application.
    /// </summary>
    class appContextDevice : ApplicationContext
    {
        protected DeviceInterface device = new DeviceInterface();
        protected Form currForm;

        public appContextDevice() : base()
        {
            Common.NextPage = PageIndex.WelcomePage;
            currForm = CreatePage(Common.NextPage);
            currForm.Closed += OnFormClosed;
            currForm.Show();
        }

        protected Form CreatePage(PageIndex page)
        {
            switch (page)
            {
                case PageIndex.WelcomePage: return new WelcomePage();
                case PageIndex.PowerOn: return new PowerOn();
                case PageIndex.ConnectBT: return new ConectBT(device);
                case PageIndex.BTUpdate: return new BTUpdate(device);
                case PageIndex.USBUpdate: return new USBUpdate(device);
                case PageIndex.Congratulation: return new Congratulation();
                case PageIndex.FormSummary: return new FormSummary();
            }
            return null;
        }

        /// <summary>
        /// Location is read before Dispose so the next page opens where the previous one was.
        /// </summary>
        protected void OnFormClosed(object sender, EventArgs e)
        {
            Point pt = currForm.Location;
            currForm.Dispose();
            currForm = CreatePage(Common.NextPage);
            if (currForm == null)
            {
                ExitThread();
                return;
            }
            currForm.Closed += OnFormClosed;
            currForm.StartPosition = FormStartPosition.Manual;
            currForm.Location = pt;
            currForm.Show();
            currForm.BringToFront();
        }
    }
}
