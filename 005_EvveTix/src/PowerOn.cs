using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using EvveTix.Properties;

namespace EvveTix
{
    /// <summary>
    /// Asks for the speaker to be powered on in Bluetooth mode; Next goes to ConnectBT (pairing),
    /// Back to WelcomePage.
    /// </summary>
    public class PowerOn : Form
    {
        private Label labelHeader;
        private Label labelpoweron;
        private MyButton buttonNext;
        private MyButton buttonCancel;

        public PowerOn()
        {
            InitializeComponent();
        }

        private void PowerOn_Load(object sender, EventArgs e)
        {
            labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            labelHeader.ForeColor = Common.greendarktheme;
            Text = labelHeader.Text;
            labelpoweron.Text = ResourceStr.powerondevice + "\n" + ResourceStr.switchtobt;
            buttonCancel.Text = ResourceStr.back;
            buttonNext.Text = ResourceStr.next;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;
        }

        private void PowerOn_Shown(object sender, EventArgs e)
        {
            // Closing the window any other way than with the buttons ends the wizard.
            Common.NextPage = PageIndex.Close;
            buttonNext.Location = new Point(Size.Width - buttonNext.Width - 40, Size.Height - buttonNext.Height - Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonNext.Location.X - Common.wspacebutton - buttonCancel.Width, buttonNext.Location.Y);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.ConnectBT;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.WelcomePage;
            Close();
        }

        private void InitializeComponent()
        {
            this.labelHeader = new Label();
            this.labelpoweron = new Label();
            this.buttonNext = new MyButton();
            this.buttonCancel = new MyButton();
            this.SuspendLayout();
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 14.25F);
            this.labelHeader.Location = new Point(35, 28);
            this.labelHeader.Name = "labelHeader";
            this.labelpoweron.BackColor = Color.Transparent;
            this.labelpoweron.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.labelpoweron.ForeColor = Color.White;
            this.labelpoweron.Location = new Point(268, 122);
            this.labelpoweron.Name = "labelpoweron";
            this.labelpoweron.Size = new Size(405, 200);
            this.labelpoweron.TextAlign = ContentAlignment.MiddleLeft;
            this.buttonNext.BackColor = Color.Transparent;
            this.buttonNext.BackgroundImage = Resources.button_update_normal;
            this.buttonNext.BackgroundImageLayout = ImageLayout.Stretch;
            this.buttonNext.EnabledSet = true;
            this.buttonNext.FlatAppearance.BorderSize = 0;
            this.buttonNext.FlatStyle = FlatStyle.Flat;
            this.buttonNext.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(104, 41);
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            this.buttonCancel.BackColor = Color.Transparent;
            this.buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = ImageLayout.Stretch;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = FlatStyle.Flat;
            this.buttonCancel.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(104, 41);
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackgroundImage = Resources.DormevoT2_BTMode;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(730, 676);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelpoweron);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "PowerOn";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.PowerOn_Load);
            this.Shown += new EventHandler(this.PowerOn_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
