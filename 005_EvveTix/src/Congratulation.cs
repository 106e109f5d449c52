using System;
using System.Drawing;
using System.Windows.Forms;
using CustomerFirmwareUpdater;
using EvveTix.Properties;

namespace EvveTix
{
    /// <summary>
    /// Last page after a successful update; Close ends the wizard.
    /// </summary>
    public class Congratulation : Form
    {
        private Label labelHeader;
        private Label labelmessage;
        private MyButton buttonClose;

        public Congratulation()
        {
            InitializeComponent();
        }

        private void Congratulation_Load(object sender, EventArgs e)
        {
            labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            labelHeader.ForeColor = Common.greendarktheme;
            Text = labelHeader.Text;
            labelmessage.Text = ResourceStr.congratulations + "\n" + ResourceStr.updatefinish;
            buttonClose.Text = ResourceStr.close;
            buttonClose.ForeColor = Common.btnfontcolor;
        }

        private void Congratulation_Shown(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            buttonClose.Location = new Point(Size.Width - buttonClose.Width - 40, Size.Height - buttonClose.Height - Common.hspacebtnbottom);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }

        private void InitializeComponent()
        {
            this.labelHeader = new Label();
            this.labelmessage = new Label();
            this.buttonClose = new MyButton();
            this.SuspendLayout();
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 14.25F);
            this.labelHeader.Location = new Point(35, 28);
            this.labelHeader.Name = "labelHeader";
            this.labelmessage.BackColor = Color.Transparent;
            this.labelmessage.Font = new Font("Microsoft Sans Serif", 18F);
            this.labelmessage.ForeColor = Color.White;
            this.labelmessage.Location = new Point(40, 440);
            this.labelmessage.Name = "labelmessage";
            this.labelmessage.Size = new Size(651, 80);
            this.labelmessage.TextAlign = ContentAlignment.MiddleCenter;
            this.buttonClose.BackColor = Color.Transparent;
            this.buttonClose.BackgroundImage = Resources.button_update_normal;
            this.buttonClose.BackgroundImageLayout = ImageLayout.Stretch;
            this.buttonClose.EnabledSet = true;
            this.buttonClose.FlatAppearance.BorderSize = 0;
            this.buttonClose.FlatStyle = FlatStyle.Flat;
            this.buttonClose.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(104, 41);
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackgroundImage = Resources.blank;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(730, 676);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelmessage);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Congratulation";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.Congratulation_Load);
            this.Shown += new EventHandler(this.Congratulation_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
