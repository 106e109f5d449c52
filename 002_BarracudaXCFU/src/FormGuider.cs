using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using BarracudaXCFU.Properties;

namespace BarracudaXCFU
{
    /// <summary>
    /// First page: what to prepare before the update. Next goes to the page of the dongle found at
    /// start (Avnera: ConnHeadsetandUpdater, AudioWise: FormAWUpdate), or to ConnDongle when
    /// none was found; Cancel ends the wizard.
    /// </summary>
    public class FormGuider : Form
    {
        private DeviceInterface device;
        private Label labelHeader = new Label();
        private Label labelwelcome = new Label();
        private Label labelrequire = new Label();
        private Label labelguide = new Label();
        private MyButton buttonNext = new MyButton();
        private MyButton buttonCancel = new MyButton();
        private Point lastPoint = Point.Empty;

        public FormGuider(DeviceInterface device)
        {
            this.device = device;
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            BackgroundImageLayout = ImageLayout.Stretch;
            BackColor = Color.Black;
            DoubleBuffered = true;
            Font = new Font("Microsoft Sans Serif", 9.75F);
            AddLabel(this, labelHeader, 57, 37, 900, 45);
            labelHeader.Font = new Font("Microsoft Sans Serif", 12.75F);
            AddLabel(this, labelwelcome, 414, 180, 620, 80);
            AddLabel(this, labelrequire, 414, 290, 620, 120);
            AddLabel(this, labelguide, 414, 440, 620, 200);
            AddButton(this, buttonNext, 893, 720, Resources.button_update_normal);
            AddButton(this, buttonCancel, 738, 720, Resources.button_cancel_normal);
            buttonNext.Click += buttonNext_Click;
            buttonCancel.Click += buttonCancel_Click;
            buttonNext.MouseEnter += (s, e) => buttonNext.BackgroundImage = Resources.button_update_hover;
            buttonNext.MouseLeave += (s, e) => buttonNext.BackgroundImage = Resources.button_update_normal;
            buttonCancel.MouseEnter += (s, e) => buttonCancel.BackgroundImage = Resources.button_cancel_hover;
            buttonCancel.MouseLeave += (s, e) => buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            MouseDown += (s, e) => lastPoint = e.Location;
            MouseMove += (s, e) => { if (e.Button == MouseButtons.Left) { Left += e.X - lastPoint.X; Top += e.Y - lastPoint.Y; } };
            AutoScaleDimensions = new SizeF(144F, 144F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1095, 795);
            ResumeLayout(false);
            Load += FormGuider_Load;
            Shown += (s, e) => Common.NextPage = PageIndex.Close;
        }

        internal static void AddLabel(Form form, Label label, int x, int y, int w, int h)
        {
            label.BackColor = Color.Transparent;
            label.ForeColor = Common.greendarktheme;
            label.Location = new Point(x, y);
            label.Size = new Size(w, h);
            form.Controls.Add(label);
        }

        internal static void AddButton(Form form, MyButton button, int x, int y, Image image)
        {
            button.BackColor = Color.Transparent;
            button.BackgroundImage = image;
            button.BackgroundImageLayout = ImageLayout.Stretch;
            button.EnabledSet = true;
            button.FlatStyle = FlatStyle.Flat;
            button.ForeColor = Common.btnfontcolor;
            button.Location = new Point(x, y);
            button.Size = new Size(135, 40);
            form.Controls.Add(button);
        }

        private void FormGuider_Load(object sender, EventArgs e)
        {
            // The product picture follows the edition ID read from the dongle at start.
            if (Common.DevEID == 0x80)
                BackgroundImage = Resources.barracudaX_quartz;
            else if (Common.DevEID == 0x81)
                BackgroundImage = Resources.barracudaX_merc;
            else
                BackgroundImage = Resources.barracudaX;
            labelHeader.Text = String.Format(ResourceStr.Title, Common.updateInfo.ProductName.ToUpper()) + (Common.fordummy ? "(DUMMY)" : "");
            Text = labelHeader.Text;
            labelwelcome.Text = ResourceStr.welcomenote;
            labelrequire.Text = ResourceStr.requireitems + Environment.NewLine + ResourceStr.usbports3;
            labelguide.Text = ResourceStr.closeallapp + Environment.NewLine + ResourceStr.guidemessage;
            buttonNext.Text = ResourceStr.Next;
            buttonCancel.Text = ResourceStr.Cancel;
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (!Common.dongleconnected)
                Common.NextPage = PageIndex.ConnDongle;
            else if (Common.DevSolution == DeviceSolution.AudioWise)
                Common.NextPage = PageIndex.FormAWUpdate;
            else
                Common.NextPage = PageIndex.ConnHeadsetandUpdater;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }
    }
}
