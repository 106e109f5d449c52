using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using BarracudaXCFU.Properties;

namespace BarracudaXCFU
{
    /// <summary>
    /// Last page after a finished update and pairing: says the update is complete; Close ends
    /// the wizard.
    /// </summary>
    public class FormCongratulation : Form
    {
        private DeviceInterface device;
        private Label labelHeader = new Label();
        private Label labelcongratulations = new Label();
        private Label labelnewpair = new Label();
        private MyButton buttonClose = new MyButton();
        private Point lastPoint = Point.Empty;

        public FormCongratulation(DeviceInterface device)
        {
            this.device = device;
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            BackgroundImageLayout = ImageLayout.Stretch;
            BackColor = Color.Black;
            DoubleBuffered = true;
            Font = new Font("Microsoft Sans Serif", 9.75F);
            FormGuider.AddLabel(this, labelHeader, 57, 37, 900, 45);
            labelHeader.Font = new Font("Microsoft Sans Serif", 12.75F);
            FormGuider.AddLabel(this, labelcongratulations, 414, 260, 620, 60);
            labelcongratulations.Font = new Font("Microsoft Sans Serif", 12.75F);
            FormGuider.AddLabel(this, labelnewpair, 414, 340, 620, 80);
            FormGuider.AddButton(this, buttonClose, 893, 720, Resources.button_update_normal);
            buttonClose.Click += buttonClose_Click;
            buttonClose.MouseEnter += (s, e) => buttonClose.BackgroundImage = Resources.button_update_hover;
            buttonClose.MouseLeave += (s, e) => buttonClose.BackgroundImage = Resources.button_update_normal;
            MouseDown += (s, e) => lastPoint = e.Location;
            MouseMove += (s, e) => { if (e.Button == MouseButtons.Left) { Left += e.X - lastPoint.X; Top += e.Y - lastPoint.Y; } };
            AutoScaleDimensions = new SizeF(144F, 144F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1095, 795);
            ResumeLayout(false);
            Load += FormCongratulation_Load;
            Shown += (s, e) => Common.NextPage = PageIndex.Close;
        }

        private void FormCongratulation_Load(object sender, EventArgs e)
        {
            BackgroundImage = Resources.fwupdaterBackground;
            labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper()) + (Common.fordummy ? "(DUMMY)" : "");
            Text = labelHeader.Text;
            labelcongratulations.Text = ResourceStr.congratulations;
            labelnewpair.Text = ResourceStr.devicewithnewpair;
            buttonClose.Text = ResourceStr.close;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }
    }
}
