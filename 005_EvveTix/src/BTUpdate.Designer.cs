namespace EvveTix
{
    partial class BTUpdate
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BTUpdate));
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.labelUpdateprogress = new System.Windows.Forms.Label();
            this.labelUpdateInfor = new System.Windows.Forms.Label();
            this.labeltargetver = new System.Windows.Forms.Label();
            this.labelCurFWver = new System.Windows.Forms.Label();
            this.backgroundWorkerCheckDfu = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerUpdate = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerCreate = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerinitpktdatasend = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerexcutecmd = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerSelFWdata = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerCreateFWdata = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerfwdatasend = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerCheckVer = new System.ComponentModel.BackgroundWorker();
            this.timersendsuccessnoresponse = new System.Windows.Forms.Timer(this.components);
            this.timerCheckVer = new System.Windows.Forms.Timer(this.components);
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.labelUpdateSucess = new System.Windows.Forms.Label();
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.labelstatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(35, 28);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(356, 24);
            this.labelHeader.TabIndex = 4;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelPromptMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.labelPromptMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPromptMessage.Location = new System.Drawing.Point(40, 319);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(651, 30);
            this.labelPromptMessage.TabIndex = 20;
            this.labelPromptMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPromptMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelPromptMessage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelUpdateprogress
            // 
            this.labelUpdateprogress.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateprogress.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateprogress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateprogress.Location = new System.Drawing.Point(622, 360);
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.Size = new System.Drawing.Size(69, 18);
            this.labelUpdateprogress.TabIndex = 19;
            this.labelUpdateprogress.Text = "0%";
            this.labelUpdateprogress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelUpdateprogress.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelUpdateprogress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelUpdateInfor
            // 
            this.labelUpdateInfor.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateInfor.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.labelUpdateInfor.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateInfor.Location = new System.Drawing.Point(40, 360);
            this.labelUpdateInfor.Name = "labelUpdateInfor";
            this.labelUpdateInfor.Size = new System.Drawing.Size(295, 18);
            this.labelUpdateInfor.TabIndex = 18;
            this.labelUpdateInfor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelUpdateInfor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labeltargetver
            // 
            this.labeltargetver.AutoSize = true;
            this.labeltargetver.BackColor = System.Drawing.Color.Transparent;
            this.labeltargetver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.labeltargetver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labeltargetver.Location = new System.Drawing.Point(39, 529);
            this.labeltargetver.Name = "labeltargetver";
            this.labeltargetver.Size = new System.Drawing.Size(106, 18);
            this.labeltargetver.TabIndex = 25;
            this.labeltargetver.Text = "Latest Version:";
            this.labeltargetver.Visible = false;
            this.labeltargetver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labeltargetver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelCurFWver
            // 
            this.labelCurFWver.AutoSize = true;
            this.labelCurFWver.BackColor = System.Drawing.Color.Transparent;
            this.labelCurFWver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.labelCurFWver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelCurFWver.Location = new System.Drawing.Point(39, 499);
            this.labelCurFWver.Name = "labelCurFWver";
            this.labelCurFWver.Size = new System.Drawing.Size(111, 18);
            this.labelCurFWver.TabIndex = 24;
            this.labelCurFWver.Text = "Device Version:";
            this.labelCurFWver.Visible = false;
            this.labelCurFWver.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelCurFWver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // backgroundWorkerUpdate
            // 
            this.backgroundWorkerUpdate.WorkerReportsProgress = true;
            this.backgroundWorkerUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdate_DoWork);
            this.backgroundWorkerUpdate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerUpdate_ProgressChanged);
            this.backgroundWorkerUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerUpdate_RunWorkerCompleted);
            // 
            // backgroundWorkerCheckVer
            // 
            this.backgroundWorkerCheckVer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckVer_DoWork);
            this.backgroundWorkerCheckVer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCheckVer_RunWorkerCompleted);
            // 
            // progressBarupdate
            // 
            this.progressBarupdate.BackColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            this.progressBarupdate.Location = new System.Drawing.Point(40, 384);
            this.progressBarupdate.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.ProgressBarColor = System.Drawing.Color.FromArgb(68, 214, 44);
            this.progressBarupdate.ProgressFont = new System.Drawing.Font("Arial", 10F);
            this.progressBarupdate.Size = new System.Drawing.Size(651, 7);
            this.progressBarupdate.TabIndex = 29;
            this.progressBarupdate.TabStop = false;
            this.progressBarupdate.Value = 0;
            this.progressBarupdate.Visible = false;
            this.progressBarupdate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.progressBarupdate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelUpdateSucess
            // 
            this.labelUpdateSucess.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateSucess.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.labelUpdateSucess.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateSucess.Location = new System.Drawing.Point(38, 318);
            this.labelUpdateSucess.Name = "labelUpdateSucess";
            this.labelUpdateSucess.Size = new System.Drawing.Size(653, 42);
            this.labelUpdateSucess.TabIndex = 26;
            this.labelUpdateSucess.Text = "label1";
            this.labelUpdateSucess.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelUpdateSucess.Visible = false;
            this.labelUpdateSucess.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.labelUpdateSucess.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.AutoSize = true;
            this.buttonUpdate.BackColor = System.Drawing.Color.Transparent;
            this.buttonUpdate.BackgroundImage = global::EvveTix.Properties.Resources.button_update_normal;
            this.buttonUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonUpdate.Location = new System.Drawing.Point(601, 521);
            this.buttonUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.ShowFocusRect = false;
            this.buttonUpdate.Size = new System.Drawing.Size(104, 41);
            this.buttonUpdate.TabIndex = 23;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.Enter += new System.EventHandler(this.buttonUpdate_Enter);
            this.buttonUpdate.Leave += new System.EventHandler(this.buttonUpdate_Leave);
            this.buttonUpdate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonUpdate_MouseDown);
            this.buttonUpdate.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            this.buttonUpdate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BackgroundImage = global::EvveTix.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(496, 521);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Size = new System.Drawing.Size(104, 41);
            this.buttonCancel.TabIndex = 22;
            this.buttonCancel.Text = "SKIP";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.Enter += new System.EventHandler(this.buttonCancel_Enter);
            this.buttonCancel.Leave += new System.EventHandler(this.buttonCancel_Leave);
            this.buttonCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonCancel_MouseDown);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            this.buttonCancel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            // 
            // labelstatus
            // 
            this.labelstatus.BackColor = System.Drawing.Color.Transparent;
            this.labelstatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelstatus.ForeColor = System.Drawing.Color.White;
            this.labelstatus.Location = new System.Drawing.Point(38, 366);
            this.labelstatus.Name = "labelstatus";
            this.labelstatus.Size = new System.Drawing.Size(653, 97);
            this.labelstatus.TabIndex = 31;
            this.labelstatus.Text = "label1";
            this.labelstatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labelstatus.Visible = false;
            // 
            // BTUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = global::EvveTix.Properties.Resources.bluetooth;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(730, 574);
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.labelUpdateSucess);
            this.Controls.Add(this.labeltargetver);
            this.Controls.Add(this.labelCurFWver);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.labelUpdateInfor);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.labelstatus);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BTUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MouseUpdate";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MouseUpdate_FormClosed);
            this.Load += new System.EventHandler(this.MouseUpdate_Load);
            this.Shown += new System.EventHandler(this.MouseUpdate_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseUpdate_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.Label labelUpdateprogress;
        private System.Windows.Forms.Label labelUpdateInfor;
        private System.Windows.Forms.Label labeltargetver;
        private System.Windows.Forms.Label labelCurFWver;
        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckDfu;
        private System.ComponentModel.BackgroundWorker backgroundWorkerUpdate;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCreate;
        private System.ComponentModel.BackgroundWorker backgroundWorkerinitpktdatasend;
        private System.ComponentModel.BackgroundWorker backgroundWorkerexcutecmd;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSelFWdata;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCreateFWdata;
        private System.ComponentModel.BackgroundWorker backgroundWorkerfwdatasend;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckVer;
        private System.Windows.Forms.Timer timersendsuccessnoresponse;
        private System.Windows.Forms.Timer timerCheckVer;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private System.Windows.Forms.Label labelUpdateSucess;
        private System.Windows.Forms.Label labelstatus;
    }
}
