namespace BarracudaXCFU
{
    partial class FormAWUpdate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAWUpdate));
            this.labelpoweronheadset = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.labeldongletargetver = new System.Windows.Forms.Label();
            this.labelheadsettargetver = new System.Windows.Forms.Label();
            this.labelDongleVer = new System.Windows.Forms.Label();
            this.labelHeadsetCurFWver = new System.Windows.Forms.Label();
            this.labelUpdateprogress = new System.Windows.Forms.Label();
            this.labelUpdateInfor = new System.Windows.Forms.Label();
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.backgroundWorkerDetectHeadset = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerUpdateFW = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkercheckFWVer = new System.ComponentModel.BackgroundWorker();
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.SuspendLayout();
            // 
            // labelpoweronheadset
            // 
            this.labelpoweronheadset.BackColor = System.Drawing.Color.Transparent;
            this.labelpoweronheadset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelpoweronheadset.Location = new System.Drawing.Point(386, 228);
            this.labelpoweronheadset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelpoweronheadset.Name = "labelpoweronheadset";
            this.labelpoweronheadset.Size = new System.Drawing.Size(567, 34);
            this.labelpoweronheadset.TabIndex = 33;
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(57, 40);
            this.labelHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(0, 30);
            this.labelHeader.TabIndex = 32;
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelPromptMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPromptMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPromptMessage.Location = new System.Drawing.Point(14, 448);
            this.labelPromptMessage.Margin = new System.Windows.Forms.Padding(0);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(1068, 45);
            this.labelPromptMessage.TabIndex = 50;
            this.labelPromptMessage.Text = "Update is required";
            this.labelPromptMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPromptMessage.Visible = false;
            // 
            // labeldongletargetver
            // 
            this.labeldongletargetver.AutoSize = true;
            this.labeldongletargetver.BackColor = System.Drawing.Color.Transparent;
            this.labeldongletargetver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labeldongletargetver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labeldongletargetver.Location = new System.Drawing.Point(58, 771);
            this.labeldongletargetver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labeldongletargetver.Name = "labeldongletargetver";
            this.labeldongletargetver.Size = new System.Drawing.Size(143, 25);
            this.labeldongletargetver.TabIndex = 49;
            this.labeldongletargetver.Text = "Latest Version:";
            this.labeldongletargetver.Visible = false;
            // 
            // labelheadsettargetver
            // 
            this.labelheadsettargetver.AutoSize = true;
            this.labelheadsettargetver.BackColor = System.Drawing.Color.Transparent;
            this.labelheadsettargetver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelheadsettargetver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelheadsettargetver.Location = new System.Drawing.Point(372, 771);
            this.labelheadsettargetver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelheadsettargetver.Name = "labelheadsettargetver";
            this.labelheadsettargetver.Size = new System.Drawing.Size(143, 25);
            this.labelheadsettargetver.TabIndex = 48;
            this.labelheadsettargetver.Text = "Latest Version:";
            this.labelheadsettargetver.Visible = false;
            // 
            // labelDongleVer
            // 
            this.labelDongleVer.AutoSize = true;
            this.labelDongleVer.BackColor = System.Drawing.Color.Transparent;
            this.labelDongleVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDongleVer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelDongleVer.Location = new System.Drawing.Point(58, 735);
            this.labelDongleVer.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelDongleVer.Name = "labelDongleVer";
            this.labelDongleVer.Size = new System.Drawing.Size(152, 25);
            this.labelDongleVer.TabIndex = 47;
            this.labelDongleVer.Text = "Dongle Version:";
            this.labelDongleVer.Visible = false;
            // 
            // labelHeadsetCurFWver
            // 
            this.labelHeadsetCurFWver.AutoSize = true;
            this.labelHeadsetCurFWver.BackColor = System.Drawing.Color.Transparent;
            this.labelHeadsetCurFWver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeadsetCurFWver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeadsetCurFWver.Location = new System.Drawing.Point(372, 735);
            this.labelHeadsetCurFWver.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelHeadsetCurFWver.Name = "labelHeadsetCurFWver";
            this.labelHeadsetCurFWver.Size = new System.Drawing.Size(163, 25);
            this.labelHeadsetCurFWver.TabIndex = 46;
            this.labelHeadsetCurFWver.Text = "Headset Version:";
            this.labelHeadsetCurFWver.Visible = false;
            // 
            // labelUpdateprogress
            // 
            this.labelUpdateprogress.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateprogress.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateprogress.ForeColor = System.Drawing.Color.FromArgb(118, 118, 118);
            this.labelUpdateprogress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateprogress.Location = new System.Drawing.Point(932, 522);
            this.labelUpdateprogress.Margin = new System.Windows.Forms.Padding(18, 0, 18, 0);
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.Size = new System.Drawing.Size(104, 34);
            this.labelUpdateprogress.TabIndex = 45;
            this.labelUpdateprogress.Text = "0%";
            this.labelUpdateprogress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelUpdateprogress.Visible = false;
            // 
            // labelUpdateInfor
            // 
            this.labelUpdateInfor.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateInfor.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateInfor.ForeColor = System.Drawing.Color.FromArgb(118, 118, 118);
            this.labelUpdateInfor.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateInfor.Location = new System.Drawing.Point(52, 530);
            this.labelUpdateInfor.Margin = new System.Windows.Forms.Padding(0);
            this.labelUpdateInfor.Name = "labelUpdateInfor";
            this.labelUpdateInfor.Size = new System.Drawing.Size(442, 27);
            this.labelUpdateInfor.TabIndex = 44;
            this.labelUpdateInfor.Visible = false;
            // 
            // progressBarupdate
            // 
            this.progressBarupdate.BackColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            this.progressBarupdate.Location = new System.Drawing.Point(52, 560);
            this.progressBarupdate.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.ProgressBarColor = System.Drawing.Color.FromArgb(68, 214, 44);
            this.progressBarupdate.ProgressFont = new System.Drawing.Font("Arial", 10F);
            this.progressBarupdate.Size = new System.Drawing.Size(982, 10);
            this.progressBarupdate.TabIndex = 43;
            this.progressBarupdate.Value = 0;
            this.progressBarupdate.Visible = false;
            // 
            // backgroundWorkerDetectHeadset
            // 
            this.backgroundWorkerDetectHeadset.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDetectHeadset_DoWork);
            this.backgroundWorkerDetectHeadset.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDetectHeadset_RunWorkerCompleted);
            // 
            // backgroundWorkerUpdateFW
            // 
            this.backgroundWorkerUpdateFW.WorkerReportsProgress = true;
            this.backgroundWorkerUpdateFW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdateFW_DoWork);
            this.backgroundWorkerUpdateFW.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerUpdateFW_ProgressChanged);
            this.backgroundWorkerUpdateFW.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerUpdateFW_RunWorkerCompleted);
            // 
            // backgroundWorkercheckFWVer
            // 
            this.backgroundWorkercheckFWVer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkercheckFWVer_DoWork);
            this.backgroundWorkercheckFWVer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkercheckFWVer_RunWorkerCompleted);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.BackColor = System.Drawing.Color.White;
            this.buttonUpdate.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_update_disabled;
            this.buttonUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonUpdate.Location = new System.Drawing.Point(896, 762);
            this.buttonUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(135, 40);
            this.buttonUpdate.TabIndex = 35;
            this.buttonUpdate.TabStop = false;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.White;
            this.buttonCancel.BackgroundImage = global::BarracudaXCFU.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(735, 762);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(135, 40);
            this.buttonCancel.TabIndex = 34;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            // 
            // FormAWUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundImage = global::BarracudaXCFU.Properties.Resources.poweron;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1095, 861);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labeldongletargetver);
            this.Controls.Add(this.labelheadsettargetver);
            this.Controls.Add(this.labelDongleVer);
            this.Controls.Add(this.labelHeadsetCurFWver);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.labelUpdateInfor);
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelpoweronheadset);
            this.Controls.Add(this.labelHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FormAWUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormAWUpdate";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAWUpdate_FormClosed);
            this.Load += new System.EventHandler(this.FormAWUpdate_Load);
            this.Shown += new System.EventHandler(this.FormAWUpdate_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormAWUpdate_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormAWUpdate_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private System.Windows.Forms.Label labelpoweronheadset;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.Label labeldongletargetver;
        private System.Windows.Forms.Label labelheadsettargetver;
        private System.Windows.Forms.Label labelDongleVer;
        private System.Windows.Forms.Label labelHeadsetCurFWver;
        private System.Windows.Forms.Label labelUpdateprogress;
        private System.Windows.Forms.Label labelUpdateInfor;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDetectHeadset;
        private System.ComponentModel.BackgroundWorker backgroundWorkerUpdateFW;
        private System.ComponentModel.BackgroundWorker backgroundWorkercheckFWVer;
    }
}
