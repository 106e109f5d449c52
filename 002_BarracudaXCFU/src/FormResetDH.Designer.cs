namespace BarracudaXCFU
{
    partial class FormResetDH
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormResetDH));
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelpoweronheadset = new System.Windows.Forms.Label();
            this.labelreplugdongle = new System.Windows.Forms.Label();
            this.backgroundWorkerDetectHeadset = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkercheckFWVer = new System.ComponentModel.BackgroundWorker();
            this.label1 = new System.Windows.Forms.Label();
            this.labelDongleVer = new System.Windows.Forms.Label();
            this.labelHeadsetCurFWver = new System.Windows.Forms.Label();
            this.buttonNext = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(57, 37);
            this.labelHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(0, 30);
            this.labelHeader.TabIndex = 33;
            // 
            // labelpoweronheadset
            // 
            this.labelpoweronheadset.BackColor = System.Drawing.Color.Transparent;
            this.labelpoweronheadset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelpoweronheadset.Location = new System.Drawing.Point(414, 406);
            this.labelpoweronheadset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelpoweronheadset.Name = "labelpoweronheadset";
            this.labelpoweronheadset.Size = new System.Drawing.Size(597, 81);
            this.labelpoweronheadset.TabIndex = 34;
            this.labelpoweronheadset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelreplugdongle
            // 
            this.labelreplugdongle.BackColor = System.Drawing.Color.Transparent;
            this.labelreplugdongle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelreplugdongle.Location = new System.Drawing.Point(409, 193);
            this.labelreplugdongle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelreplugdongle.Name = "labelreplugdongle";
            this.labelreplugdongle.Size = new System.Drawing.Size(602, 77);
            this.labelreplugdongle.TabIndex = 35;
            this.labelreplugdongle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // backgroundWorkerDetectHeadset
            // 
            this.backgroundWorkerDetectHeadset.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDetectHeadset_DoWork);
            this.backgroundWorkerDetectHeadset.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDetectHeadset_RunWorkerCompleted);
            // 
            // backgroundWorkercheckFWVer
            // 
            this.backgroundWorkercheckFWVer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkercheckFWVer_DoWork);
            this.backgroundWorkercheckFWVer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkercheckFWVer_RunWorkerCompleted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(57, 37);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 30);
            this.label1.TabIndex = 47;
            // 
            // labelDongleVer
            // 
            this.labelDongleVer.AutoSize = true;
            this.labelDongleVer.BackColor = System.Drawing.Color.Transparent;
            this.labelDongleVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDongleVer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelDongleVer.Location = new System.Drawing.Point(58, 728);
            this.labelDongleVer.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelDongleVer.Name = "labelDongleVer";
            this.labelDongleVer.Size = new System.Drawing.Size(152, 25);
            this.labelDongleVer.TabIndex = 49;
            this.labelDongleVer.Text = "Dongle Version:";
            this.labelDongleVer.Visible = false;
            // 
            // labelHeadsetCurFWver
            // 
            this.labelHeadsetCurFWver.AutoSize = true;
            this.labelHeadsetCurFWver.BackColor = System.Drawing.Color.Transparent;
            this.labelHeadsetCurFWver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeadsetCurFWver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeadsetCurFWver.Location = new System.Drawing.Point(372, 728);
            this.labelHeadsetCurFWver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelHeadsetCurFWver.Name = "labelHeadsetCurFWver";
            this.labelHeadsetCurFWver.Size = new System.Drawing.Size(163, 25);
            this.labelHeadsetCurFWver.TabIndex = 48;
            this.labelHeadsetCurFWver.Text = "Headset Version:";
            this.labelHeadsetCurFWver.Visible = false;
            // 
            // buttonNext
            // 
            this.buttonNext.BackColor = System.Drawing.Color.Transparent;
            this.buttonNext.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_disabled;
            this.buttonNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonNext.Enabled = false;
            this.buttonNext.EnabledSet = true;
            this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonNext.ForeColor = System.Drawing.Color.White;
            this.buttonNext.Location = new System.Drawing.Point(893, 720);
            this.buttonNext.Margin = new System.Windows.Forms.Padding(0);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(135, 40);
            this.buttonNext.TabIndex = 50;
            this.buttonNext.Text = "NEXT";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            this.buttonNext.MouseEnter += new System.EventHandler(this.buttonNext_MouseEnter);
            this.buttonNext.MouseLeave += new System.EventHandler(this.buttonNext_MouseLeave);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(738, 720);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(135, 40);
            this.buttonCancel.TabIndex = 51;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            // 
            // FormResetDH
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundImage = global::BarracudaXCFU.Properties.Resources.replugdongle;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1095, 795);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelDongleVer);
            this.Controls.Add(this.labelHeadsetCurFWver);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelreplugdongle);
            this.Controls.Add(this.labelpoweronheadset);
            this.Controls.Add(this.labelHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormResetDH";
            this.Text = "FormResetDH";
            this.Load += new System.EventHandler(this.FormResetDH_Load);
            this.Shown += new System.EventHandler(this.FormResetDH_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormResetDH_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormResetDH_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelpoweronheadset;
        private System.Windows.Forms.Label labelreplugdongle;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDetectHeadset;
        private System.ComponentModel.BackgroundWorker backgroundWorkercheckFWVer;
        private System.Windows.Forms.Label label1;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private CustomerFirmwareUpdater.MyButton buttonNext;
        private System.Windows.Forms.Label labelHeadsetCurFWver;
        private System.Windows.Forms.Label labelDongleVer;
    }
}
