namespace dfu_utility
{
    partial class MainDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDlg));
            this.setupPanel = new System.Windows.Forms.Panel();
            this.continueButton = new System.Windows.Forms.Button();
            this.descriptionLabel = new System.Windows.Forms.LinkLabel();
            this.headsetImage = new System.Windows.Forms.PictureBox();
            this.dfuPanel = new System.Windows.Forms.Panel();
            this.dfuProgressBar = new System.Windows.Forms.ProgressBar();
            this.dfuContinueButton = new System.Windows.Forms.Button();
            this.dfuNotesTextBox = new System.Windows.Forms.TextBox();
            this.dfuInstructionLabel = new System.Windows.Forms.Label();
            this.dfuReleaseNotesLabel = new System.Windows.Forms.Label();
            this.dfuNoticeLabel = new System.Windows.Forms.Label();
            this.dfuDescriptionLabel = new System.Windows.Forms.Label();
            this.headsetImgSmall = new System.Windows.Forms.PictureBox();
            this.setupPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImage)).BeginInit();
            this.dfuPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImgSmall)).BeginInit();
            this.SuspendLayout();
            // 
            // setupPanel
            // 
            resources.ApplyResources(this.setupPanel, "setupPanel");
            this.setupPanel.Controls.Add(this.continueButton);
            this.setupPanel.Controls.Add(this.descriptionLabel);
            this.setupPanel.Controls.Add(this.headsetImage);
            this.setupPanel.Name = "setupPanel";
            // 
            // continueButton
            // 
            resources.ApplyResources(this.continueButton, "continueButton");
            this.continueButton.Name = "continueButton";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.TabStop = true;
            this.descriptionLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.descriptionLabel_LinkClicked);
            // 
            // headsetImage
            // 
            resources.ApplyResources(this.headsetImage, "headsetImage");
            this.headsetImage.Name = "headsetImage";
            this.headsetImage.TabStop = false;
            // 
            // dfuPanel
            // 
            resources.ApplyResources(this.dfuPanel, "dfuPanel");
            this.dfuPanel.Controls.Add(this.dfuProgressBar);
            this.dfuPanel.Controls.Add(this.dfuContinueButton);
            this.dfuPanel.Controls.Add(this.dfuNotesTextBox);
            this.dfuPanel.Controls.Add(this.dfuInstructionLabel);
            this.dfuPanel.Controls.Add(this.dfuReleaseNotesLabel);
            this.dfuPanel.Controls.Add(this.dfuNoticeLabel);
            this.dfuPanel.Controls.Add(this.dfuDescriptionLabel);
            this.dfuPanel.Controls.Add(this.headsetImgSmall);
            this.dfuPanel.Name = "dfuPanel";
            // 
            // dfuProgressBar
            // 
            resources.ApplyResources(this.dfuProgressBar, "dfuProgressBar");
            this.dfuProgressBar.Name = "dfuProgressBar";
            // 
            // dfuContinueButton
            // 
            resources.ApplyResources(this.dfuContinueButton, "dfuContinueButton");
            this.dfuContinueButton.Name = "dfuContinueButton";
            this.dfuContinueButton.UseVisualStyleBackColor = true;
            this.dfuContinueButton.Click += new System.EventHandler(this.dfuContinueButton_Click);
            // 
            // dfuNotesTextBox
            // 
            resources.ApplyResources(this.dfuNotesTextBox, "dfuNotesTextBox");
            this.dfuNotesTextBox.Name = "dfuNotesTextBox";
            // 
            // dfuInstructionLabel
            // 
            resources.ApplyResources(this.dfuInstructionLabel, "dfuInstructionLabel");
            this.dfuInstructionLabel.Name = "dfuInstructionLabel";
            // 
            // dfuReleaseNotesLabel
            // 
            resources.ApplyResources(this.dfuReleaseNotesLabel, "dfuReleaseNotesLabel");
            this.dfuReleaseNotesLabel.Name = "dfuReleaseNotesLabel";
            // 
            // dfuNoticeLabel
            // 
            resources.ApplyResources(this.dfuNoticeLabel, "dfuNoticeLabel");
            this.dfuNoticeLabel.Name = "dfuNoticeLabel";
            // 
            // dfuDescriptionLabel
            // 
            resources.ApplyResources(this.dfuDescriptionLabel, "dfuDescriptionLabel");
            this.dfuDescriptionLabel.Name = "dfuDescriptionLabel";
            // 
            // headsetImgSmall
            // 
            resources.ApplyResources(this.headsetImgSmall, "headsetImgSmall");
            this.headsetImgSmall.Name = "headsetImgSmall";
            this.headsetImgSmall.TabStop = false;
            // 
            // MainDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dfuPanel);
            this.Controls.Add(this.setupPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainDlg";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainDlg_FormClosing);
            this.setupPanel.ResumeLayout(false);
            this.setupPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImage)).EndInit();
            this.dfuPanel.ResumeLayout(false);
            this.dfuPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headsetImgSmall)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel setupPanel;
        private System.Windows.Forms.Button continueButton;
        private System.Windows.Forms.LinkLabel descriptionLabel;
        private System.Windows.Forms.PictureBox headsetImage;
        private System.Windows.Forms.Panel dfuPanel;
        private System.Windows.Forms.PictureBox headsetImgSmall;
        private System.Windows.Forms.Button dfuContinueButton;
        private System.Windows.Forms.TextBox dfuNotesTextBox;
        private System.Windows.Forms.Label dfuInstructionLabel;
        private System.Windows.Forms.Label dfuReleaseNotesLabel;
        private System.Windows.Forms.Label dfuNoticeLabel;
        private System.Windows.Forms.Label dfuDescriptionLabel;
        private System.Windows.Forms.ProgressBar dfuProgressBar;
    }
}
