namespace WeldaRex.hc05
{
    partial class FormScanHC05
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_top = new System.Windows.Forms.Panel();
            this.checkBox_get_name = new System.Windows.Forms.CheckBox();
            this.button_start_scan = new System.Windows.Forms.Button();
            this.panel_bottom = new System.Windows.Forms.Panel();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_bd_addr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnClass = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_rssi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkBox_scanning = new System.Windows.Forms.CheckBox();
            this.panel_gif = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel_top.SuspendLayout();
            this.panel_bottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel_gif.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_top
            // 
            this.panel_top.Controls.Add(this.checkBox_scanning);
            this.panel_top.Controls.Add(this.checkBox_get_name);
            this.panel_top.Controls.Add(this.button_start_scan);
            this.panel_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_top.Location = new System.Drawing.Point(0, 0);
            this.panel_top.Name = "panel_top";
            this.panel_top.Size = new System.Drawing.Size(639, 47);
            this.panel_top.TabIndex = 1;
            // 
            // checkBox_get_name
            // 
            this.checkBox_get_name.AutoSize = true;
            this.checkBox_get_name.Checked = true;
            this.checkBox_get_name.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_get_name.Location = new System.Drawing.Point(108, 19);
            this.checkBox_get_name.Name = "checkBox_get_name";
            this.checkBox_get_name.Size = new System.Drawing.Size(105, 16);
            this.checkBox_get_name.TabIndex = 1;
            this.checkBox_get_name.Text = "Get Device Name";
            this.checkBox_get_name.UseVisualStyleBackColor = true;
            // 
            // button_start_scan
            // 
            this.button_start_scan.Location = new System.Drawing.Point(12, 12);
            this.button_start_scan.Name = "button_start_scan";
            this.button_start_scan.Size = new System.Drawing.Size(73, 28);
            this.button_start_scan.TabIndex = 0;
            this.button_start_scan.Text = "Start Scan";
            this.button_start_scan.UseVisualStyleBackColor = true;
            this.button_start_scan.Click += new System.EventHandler(this.button_start_scan_Click);
            // 
            // panel_bottom
            // 
            this.panel_bottom.Controls.Add(this.button_cancel);
            this.panel_bottom.Controls.Add(this.button_ok);
            this.panel_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_bottom.Location = new System.Drawing.Point(0, 547);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new System.Drawing.Size(639, 53);
            this.panel_bottom.TabIndex = 2;
            // 
            // button_cancel
            // 
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(322, 12);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(73, 28);
            this.button_cancel.TabIndex = 3;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(243, 12);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(73, 28);
            this.button_ok.TabIndex = 2;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_bd_addr,
            this.ColumnName,
            this.ColumnClass,
            this.Column_rssi});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 133);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(639, 414);
            this.dataGridView1.TabIndex = 5;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // Column_bd_addr
            // 
            this.Column_bd_addr.DataPropertyName = "bd_addr";
            this.Column_bd_addr.HeaderText = "BD ADDR";
            this.Column_bd_addr.Name = "Column_bd_addr";
            this.Column_bd_addr.ReadOnly = true;
            this.Column_bd_addr.Width = 200;
            // 
            // ColumnName
            // 
            this.ColumnName.DataPropertyName = "name";
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            this.ColumnName.Width = 220;
            // 
            // ColumnClass
            // 
            this.ColumnClass.DataPropertyName = "class";
            this.ColumnClass.HeaderText = "Class";
            this.ColumnClass.Name = "ColumnClass";
            this.ColumnClass.ReadOnly = true;
            // 
            // Column_rssi
            // 
            this.Column_rssi.DataPropertyName = "rssi";
            this.Column_rssi.HeaderText = "RSSI";
            this.Column_rssi.Name = "Column_rssi";
            this.Column_rssi.ReadOnly = true;
            // 
            // checkBox_scanning
            // 
            this.checkBox_scanning.AutoSize = true;
            this.checkBox_scanning.Location = new System.Drawing.Point(286, 19);
            this.checkBox_scanning.Name = "checkBox_scanning";
            this.checkBox_scanning.Size = new System.Drawing.Size(67, 16);
            this.checkBox_scanning.TabIndex = 2;
            this.checkBox_scanning.Text = "Scanning";
            this.checkBox_scanning.UseVisualStyleBackColor = true;
            this.checkBox_scanning.CheckedChanged += new System.EventHandler(this.checkBox_scanning_CheckedChanged);
            // 
            // panel_gif
            // 
            this.panel_gif.BackColor = System.Drawing.Color.White;
            this.panel_gif.Controls.Add(this.pictureBox1);
            this.panel_gif.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_gif.Location = new System.Drawing.Point(0, 47);
            this.panel_gif.Name = "panel_gif";
            this.panel_gif.Size = new System.Drawing.Size(639, 86);
            this.panel_gif.TabIndex = 6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::WeldaRex.Properties.Resources.searching;
            this.pictureBox1.Location = new System.Drawing.Point(94, -15);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(450, 150);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // FormScanHC05
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(639, 600);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel_gif);
            this.Controls.Add(this.panel_bottom);
            this.Controls.Add(this.panel_top);
            this.MaximizeBox = false;
            this.Name = "FormScanHC05";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scan Device (SPP)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormScanHC05_FormClosing);
            this.Shown += new System.EventHandler(this.FormScanHC05_Shown);
            this.panel_top.ResumeLayout(false);
            this.panel_top.PerformLayout();
            this.panel_bottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel_gif.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel_top;
        private System.Windows.Forms.Button button_start_scan;
        private System.Windows.Forms.Panel panel_bottom;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox checkBox_get_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_bd_addr;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnClass;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_rssi;
        private System.Windows.Forms.CheckBox checkBox_scanning;
        private System.Windows.Forms.Panel panel_gif;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
