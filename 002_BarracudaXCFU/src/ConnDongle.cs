using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using BarracudaXCFU.Properties;

namespace BarracudaXCFU
{
    /// <summary>
    /// Asks for the dongle. When an Avnera or AudioWise dongle arrives, Next goes to that
    /// solution's page (ConnHeadsetandUpdater or FormAWUpdate); Cancel ends the wizard.
    /// </summary>
    public class ConnDongle : Form
    {
        private Label labelHeader = new Label();
        private Label labelplugdongle = new Label();
        private MyButton buttonNext = new MyButton();
        private MyButton buttonCancel = new MyButton();
        private DeviceListener deviceListener = new DeviceListener();
        private Common.VidPid dongleVidPid;
        private Common.VidPid AWdongleVidPid;
        private Point lastPoint = Point.Empty;

        public ConnDongle()
        {
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            BackgroundImageLayout = ImageLayout.Stretch;
            BackColor = Color.Black;
            DoubleBuffered = true;
            Font = new Font("Microsoft Sans Serif", 9.75F);
            FormGuider.AddLabel(this, labelHeader, 57, 37, 900, 45);
            labelHeader.Font = new Font("Microsoft Sans Serif", 12.75F);
            FormGuider.AddLabel(this, labelplugdongle, 414, 300, 620, 100);
            FormGuider.AddButton(this, buttonNext, 893, 720, Resources.button_update_disabled);
            FormGuider.AddButton(this, buttonCancel, 738, 720, Resources.button_cancel_normal);
            buttonNext.Enabled = false;
            buttonNext.Click += buttonNext_Click;
            buttonCancel.Click += buttonCancel_Click;
            buttonCancel.MouseEnter += (s, e) => buttonCancel.BackgroundImage = Resources.button_cancel_hover;
            buttonCancel.MouseLeave += (s, e) => buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            MouseDown += (s, e) => lastPoint = e.Location;
            MouseMove += (s, e) => { if (e.Button == MouseButtons.Left) { Left += e.X - lastPoint.X; Top += e.Y - lastPoint.Y; } };
            AutoScaleDimensions = new SizeF(144F, 144F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1095, 795);
            ResumeLayout(false);
            Load += ConnDongle_Load;
            Shown += (s, e) => Common.NextPage = PageIndex.Close;
        }

        private void ConnDongle_Load(object sender, EventArgs e)
        {
            BackgroundImage = Resources.plugdongle;
            labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper()) + (Common.fordummy ? "(DUMMY)" : "");
            Text = labelHeader.Text;
            labelplugdongle.Text = ResourceStr.Plugdongle;
            buttonNext.Text = ResourceStr.Next;
            buttonCancel.Text = ResourceStr.Cancel;

            dongleVidPid = new Common.VidPid(Common.updateInfo.DongleVID, Common.updateInfo.DonglePID, false);
            AWdongleVidPid = new Common.VidPid(Common.updateInfo.AWDongleVID, Common.updateInfo.AWDonglePID, false);
            deviceListener.AddDevice(dongleVidPid);
            deviceListener.AddDevice(AWdongleVidPid);
            deviceListener.Start(Handle);
            deviceListener.RaiseDeviceEvent += HandleDeviceListenerEvent;
        }

        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            Common.dongleconnected = e.IsConnected();
            if (e.IsConnected())
            {
                Common.DevSolution = (dongleVidPid == e.GetVidPid()) ? DeviceSolution.Avnera : DeviceSolution.AudioWise;
                BackgroundImage = Resources.conndongle;
                labelplugdongle.ForeColor = Common.lightgray;
            }
            else
            {
                BackgroundImage = Resources.plugdongle;
                labelplugdongle.ForeColor = Common.greendarktheme;
            }
            buttonNext.Enabled = e.IsConnected();
            buttonNext.BackgroundImage = e.IsConnected() ? Resources.button_update_normal : Resources.button_update_disabled;
        }

        protected override void WndProc(ref Message m)
        {
            deviceListener.Process(ref m);
            base.WndProc(ref m);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            Common.NextPage = Common.DevSolution == DeviceSolution.AudioWise ? PageIndex.FormAWUpdate : PageIndex.ConnHeadsetandUpdater;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }
    }
}
