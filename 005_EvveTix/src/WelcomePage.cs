using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using EvveTix.Properties;

namespace EvveTix
{
    /// <summary>
    /// First page: greets the user with the product name; Next goes to PowerOn, Exit ends the wizard.
    /// </summary>
    public class WelcomePage : Form
    {
        private Label labelHeader;
        private Label labelwelcome;
        private MyButton buttonNext;
        private MyButton buttonCancel;

        public WelcomePage()
        {
            InitializeComponent();
        }

        private void WelcomePage_Load(object sender, EventArgs e)
        {
            labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            labelHeader.ForeColor = Common.greendarktheme;
            Text = labelHeader.Text;
            labelwelcome.Text = string.Format(ResourceStr.welcomenote, Common.updateInfo.GetProductName());
            buttonCancel.Text = ResourceStr.exit;
            buttonNext.Text = ResourceStr.next;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;
        }

        private void WelcomePage_Shown(object sender, EventArgs e)
        {
            // Closing the window any other way than with Next ends the wizard.
            Common.NextPage = PageIndex.Close;
            buttonNext.Location = new Point(Size.Width - buttonNext.Width - 40, Size.Height - buttonNext.Height - Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonNext.Location.X - Common.wspacebutton - buttonCancel.Width, buttonNext.Location.Y);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.PowerOn;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }

        private void InitializeComponent()
        {
            this.labelHeader = new Label();
            this.labelwelcome = new Label();
            this.buttonNext = new MyButton();
            this.buttonCancel = new MyButton();
            this.SuspendLayout();
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 14.25F);
            this.labelHeader.Location = new Point(35, 28);
            this.labelHeader.Name = "labelHeader";
            this.labelwelcome.BackColor = Color.Transparent;
            this.labelwelcome.Font = new Font("Microsoft Sans Serif", 18F);
            this.labelwelcome.ForeColor = Color.White;
            this.labelwelcome.Location = new Point(40, 440);
            this.labelwelcome.Name = "labelwelcome";
            this.labelwelcome.Size = new Size(651, 80);
            this.labelwelcome.TextAlign = ContentAlignment.MiddleCenter;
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
            this.BackgroundImage = Resources.Leviathanv2;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(730, 676);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelwelcome);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "WelcomePage";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.WelcomePage_Load);
            this.Shown += new EventHandler(this.WelcomePage_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
