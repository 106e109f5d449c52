/*
 * A borderless WinForms page that guides the user through pairing a Bluetooth device in Windows
 * settings and enables its Next button once a paired device with a fixed name reports as
 * connected. On load it fills its texts from resource strings and starts a background worker. The
 * worker polls the paired-device list until it finds the device or the form closes and clears
 * isruning. When it succeeds, it hands the button change back to the UI thread. Each button sets
 * Common.NextPage before closing, and dragging the form, a label or a button moves the window.
 */
using EvveTix.Properties;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VELROVIO;
using CustomerFirmwareUpdater;

namespace EvveTix
{
    public class ConectBT : Form
    {

        /// <summary>
        /// Pointer position, relative to the pressed control, at mouse-down; MouseMove measures
        /// drag offsets from it.
        /// </summary>
        private Point lastPoint;
        DeviceInterface device;

        /// <summary>
        /// Keeps the worker loop alive; FormClosed sets it false so the next loop check ends the
        /// worker.
        /// </summary>
        bool isruning = true;
        private Process btpair;
        
        /// <summary>
        /// Instance used only to open and close one connection; GetPairedDevices is called
        /// statically on the type.
        /// </summary>
        AW_WIN_SPP _AW_WIN_SPP = new AW_WIN_SPP();
        public ConectBT(DeviceInterface device)
        {
            this.device = device;
            InitializeComponent();
            
        }

        private void ConectDFUMS_Load(object sender, EventArgs e)
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // ResourceStr.Title is a format string whose {0} takes the upper-cased product name,
            // with "(DUMMY)" appended when Common.fordummy is set.
            if (Common.fordummy)
                labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");
            else
                labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            labelHeader.ForeColor = Common.greendarktheme;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;

            buttonCancel.Text = ResourceStr.back;
            buttonNext.Text = ResourceStr.next;
            Text = labelHeader.Text;

            // Next stays disabled until the worker finds the connected device.
            buttonNext.Enabled = false;
            labelenterbt.Text = ResourceStr.enterbt;

            labelpaired.Text = ResourceStr.waitbtconnect;
            rtbremovemouse.Text = ResourceStr.connectbtformbtsetting;
            // Both bold phrases must occur in connectbtformbtsetting, because a missing one gives
            // IndexOf -1, which SelectionStart rejects; each phrase is selected in turn and given
            // a bold copy of the box font.
            rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(ResourceStr.addbtordevice);
            rtbremovemouse.SelectionLength = ResourceStr.addbtordevice.Length;
            rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
            rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(ResourceStr.devicebtname);
            rtbremovemouse.SelectionLength = ResourceStr.devicebtname.Length;
            rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
            rtbremovemouse.SelectAll();

            linkLabelBT.Text = ResourceStr.btsettinganddevices;
            // Only the substring btsettinganddevicesstr is clickable; if it starts at index 5 with
            // length 9, the link covers characters 5 to 13.
            int indexld = ResourceStr.btsettinganddevices.IndexOf(ResourceStr.btsettinganddevicesstr);
            linkLabelBT.LinkArea = new LinkArea(indexld, ResourceStr.btsettinganddevicesstr.Length);

            // RunWorkerAsync throws while the worker is running, so it is started only when idle.
            if (!backgroundWorkerCheckconnectdev.IsBusy)
                backgroundWorkerCheckconnectdev.RunWorkerAsync();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Skip returns the page flow to the PowerOn page.
            Common.NextPage = PageIndex.PowerOn;
            Common.CloseWinForm(this);
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_click;
            // Overrides the Close default set in Shown so the flow continues to BTUpdate.
            Common.NextPage = PageIndex.BTUpdate;
            Close();
        }

        private void buttonCancel_MouseEnter(object sender, EventArgs e) => buttonCancel.BackgroundImage = Resources.button_cancel_hover;

        private void buttonCancel_MouseLeave(object sender, EventArgs e) => buttonCancel.BackgroundImage = Resources.button_cancel_normal;

        private void buttonUpdate_MouseEnter(object sender, EventArgs e) => buttonNext.BackgroundImage = Resources.button_update_hover;

        private void buttonUpdate_MouseLeave(object sender, EventArgs e) => buttonNext.BackgroundImage = Resources.button_update_normal;

        private void labeltargetver_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            this.lastPoint = new Point(e.X, e.Y);
        }

        private void labeltargetver_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Pressing at (10,10) and moving to (15,12) moves the form 5 right and 2 down; the
                // control moves with the pointer, so lastPoint stays valid for the next move.
                this.Left += e.X - this.lastPoint.X;
                this.Top += e.Y - this.lastPoint.Y;
            }
        }

        /// <summary>
        /// Each pass fetches the paired devices and checks for one with this exact name that is
        /// also connected. If found, it waits one second, opens and closes a connection to it,
        /// enables Next and returns, which ends the worker. Exceptions are swallowed and the loop
        /// polls again with no pause until isruning is false.
        /// </summary>
        private void backgroundWorkerCheckconnectdfu_DoWork(object sender, DoWorkEventArgs e)
        {
            while (isruning)
            {
                try
                {
                    
                    List<BluetoothDeviceInfo> bs = AW_WIN_SPP.GetPairedDevices();

                if (bs.Count > 0)
                {
                    foreach (BluetoothDeviceInfo bt in bs)
                    {

                        if (bt.DeviceName == "Ixtelin Leviathan V2" && bt.Connected)
                        {

                                Thread.Sleep(1000);
                                _AW_WIN_SPP.open(bt);
                                _AW_WIN_SPP.close();

                            EnableMyButton(buttonNext, true, Resources.button_update_normal);
                            return;
                        }
                    }
                }
                }
                catch { }
            }

        }

        private void ConectDFUMS_FormClosed(object sender, FormClosedEventArgs e)
        {
            isruning = false;
        }

        private void ConectDFUMS_Shown(object sender, EventArgs e)
        {
            // Any close that does not set another page leads to Close; the two buttons replace
            // this value.
            Common.NextPage = PageIndex.Close;
            // Scale factor against the 730-pixel design width. The header loses one point of font
            // size until its auto-sized width fits beside the scaled logo with 50 pixels to spare.
            float xsp = this.Width / 730f;
            //表头逐个调小试试
            while (labelHeader.Width > Width - Common.logowidth * xsp - 50)
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);
            // Next sits 40 pixels from the right edge. (Height - 27) / 2 shifts it down for taller
            // buttons, so a 41-pixel button moves 7 pixels.
            buttonNext.Location = new Point(Size.Width - buttonNext.Width -40, Size.Height - buttonNext.Height - Common.hspacebtnbottom + (buttonNext.Height - 27) / 2);
            // Cancel sits left of Next, separated by Common.wspacebutton, on the same row.
            buttonCancel.Location = new Point(buttonNext.Location.X - Common.wspacebutton - buttonCancel.Width, buttonNext.Location.Y);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Once Tab is pressed, both buttons show focus rectangles for the rest of the form's
            // life.
            if (keyData == Keys.Tab)
            {
                buttonCancel.ShowFocusRect = true;
                buttonNext.ShowFocusRect = true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        delegate void EnableCtrldelegate(MyButton ctrl, bool enable, Image img);

        /// <summary>
        /// Runs on the UI thread through Invoke and sets both the enabled state and the image.
        /// </summary>
        void EnableMyBTN(MyButton ctrl, bool enable, Image image)
        {
            ctrl.Enabled = enable;
            ctrl.BackgroundImage = image;
        }

        /// <summary>
        /// Called from the worker thread, so it marshals to EnableMyBTN; when already on the UI
        /// thread it sets only Enabled and ignores img.
        /// </summary>
        void EnableMyButton(MyButton ctrl, bool enable, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                EnableCtrldelegate mydelegate = new EnableCtrldelegate(EnableMyBTN);
                ctrl.Invoke(mydelegate, new object[] { ctrl, enable, img });
            }
            else
            {
                ctrl.Enabled = enable;
            }
        }

        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the press point so that dragging from a button also moves the form.
            labeltargetver_MouseDown(sender, e);
            buttonCancel.BackgroundImage = Resources.button_cancel_clicked;
        }

        private void buttonNext_MouseDown(object sender, MouseEventArgs e)
        {
            labeltargetver_MouseDown(sender, e);
            buttonNext.BackgroundImage = Resources.button_update_click;
        }

        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_normal;
        }

        private void buttonNext_Enter(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_hover;
        }

        private void buttonNext_Leave(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_normal;
        }

        private void linkLabelBT_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the Windows Bluetooth settings control panel applet.
            btpair = Process.Start("bthprops.cpl");
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer texts set here are replaced in Load by resource strings; the 730-pixel client
        /// width matches the scale base used in Shown.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConectBT));
            this.labelHeader = new Label();
            this.labelenterbt = new Label();
            this.backgroundWorkerCheckconnectdev = new BackgroundWorker();
            this.labelpaired = new Label();
            this.rtbremovemouse = new TransparentRichTextBox();
            this.linkLabelBT = new UILinkLabel();
            this.buttonNext = new MyButton();
            this.buttonCancel = new MyButton();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 14.25F);
            this.labelHeader.ImeMode = ImeMode.NoControl;
            this.labelHeader.Location = new Point(35, 28);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new Size(356, 24);
            this.labelHeader.TabIndex = 4;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.MouseDown += new MouseEventHandler(this.labeltargetver_MouseDown);
            this.labelHeader.MouseMove += new MouseEventHandler(this.labeltargetver_MouseMove);
            // 
            // labelenterbt
            // 
            this.labelenterbt.BackColor = Color.Transparent;
            this.labelenterbt.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.labelenterbt.ForeColor = Color.White;
            this.labelenterbt.Location = new Point(268, 122);
            this.labelenterbt.Name = "labelenterbt";
            this.labelenterbt.Size = new Size(405, 86);
            this.labelenterbt.TabIndex = 5;
            this.labelenterbt.Text = "Press and hold the Bluetooth button for 2 seconds; the LED will change to blue and blinking.";
            this.labelenterbt.TextAlign = ContentAlignment.MiddleLeft;
            this.labelenterbt.MouseDown += new MouseEventHandler(this.labeltargetver_MouseDown);
            this.labelenterbt.MouseMove += new MouseEventHandler(this.labeltargetver_MouseMove);
            // 
            // backgroundWorkerCheckconnectdev
            // 
            this.backgroundWorkerCheckconnectdev.DoWork += new DoWorkEventHandler(this.backgroundWorkerCheckconnectdfu_DoWork);
            // 
            // labelpaired
            // 
            this.labelpaired.BackColor = Color.Transparent;
            this.labelpaired.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.labelpaired.ForeColor = Color.White;
            this.labelpaired.Location = new Point(268, 427);
            this.labelpaired.Name = "labelpaired";
            this.labelpaired.Size = new Size(405, 90);
            this.labelpaired.TabIndex = 28;
            this.labelpaired.Text = "When pairing is complete, the Source LED is blue.";
            this.labelpaired.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // rtbremovemouse
            // 
            this.rtbremovemouse.BorderStyle = BorderStyle.None;
            this.rtbremovemouse.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rtbremovemouse.ForeColor = Color.White;
            this.rtbremovemouse.Location = new Point(271, 266);
            this.rtbremovemouse.Name = "rtbremovemouse";
            this.rtbremovemouse.ReadOnly = true;
            this.rtbremovemouse.Size = new Size(402, 60);
            this.rtbremovemouse.TabIndex = 40;
            this.rtbremovemouse.TabStop = false;
            this.rtbremovemouse.Text = "On Windows Bluetooth Settings, click on Add Bluetooth or other device, then click Ixtelin Leviathan V2. ";
            // 
            // linkLabelBT
            // 
            this.linkLabelBT.ActiveLinkColor = Color.Gray;
            this.linkLabelBT.BackColor = Color.Transparent;
            this.linkLabelBT.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.linkLabelBT.ForeColor = Color.White;
            this.linkLabelBT.LinkBehavior = LinkBehavior.AlwaysUnderline;
            this.linkLabelBT.LinkColor = Color.White;
            this.linkLabelBT.Location = new Point(270, 342);
            this.linkLabelBT.Name = "linkLabelBT";
            this.linkLabelBT.ShowFocusRect = false;
            this.linkLabelBT.Size = new Size(376, 29);
            this.linkLabelBT.TabIndex = 39;
            this.linkLabelBT.TabStop = true;
            this.linkLabelBT.Text = "Open Bluetooth && other devices";
            this.linkLabelBT.TextAlign = ContentAlignment.MiddleLeft;
            this.linkLabelBT.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelBT_LinkClicked);
            // 
            // buttonNext
            // 
            this.buttonNext.AutoSize = true;
            this.buttonNext.BackColor = Color.Transparent;
            this.buttonNext.BackgroundImage = Resources.button_update_disabled;
            this.buttonNext.BackgroundImageLayout = ImageLayout.Center;
            this.buttonNext.Cursor = Cursors.Hand;
            this.buttonNext.Enabled = false;
            this.buttonNext.EnabledSet = true;
            this.buttonNext.FlatAppearance.BorderSize = 0;
            this.buttonNext.FlatStyle = FlatStyle.Flat;
            this.buttonNext.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.buttonNext.ForeColor = Color.White;
            this.buttonNext.ImeMode = ImeMode.NoControl;
            this.buttonNext.Location = new Point(599, 589);
            this.buttonNext.Margin = new Padding(0);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.ShowFocusRect = false;
            this.buttonNext.Size = new Size(104, 41);
            this.buttonNext.TabIndex = 27;
            this.buttonNext.TabStop = false;
            this.buttonNext.Text = "NEXT";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new EventHandler(this.buttonUpdate_Click);
            this.buttonNext.Enter += new EventHandler(this.buttonNext_Enter);
            this.buttonNext.Leave += new EventHandler(this.buttonNext_Leave);
            this.buttonNext.MouseDown += new MouseEventHandler(this.buttonNext_MouseDown);
            this.buttonNext.MouseEnter += new EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonNext.MouseLeave += new EventHandler(this.buttonUpdate_MouseLeave);
            this.buttonNext.MouseMove += new MouseEventHandler(this.labeltargetver_MouseMove);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.BackColor = Color.Transparent;
            this.buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = ImageLayout.Center;
            this.buttonCancel.Cursor = Cursors.Hand;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = FlatStyle.Flat;
            this.buttonCancel.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.buttonCancel.ForeColor = Color.White;
            this.buttonCancel.ImeMode = ImeMode.NoControl;
            this.buttonCancel.Location = new Point(494, 589);
            this.buttonCancel.Margin = new Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Size = new Size(104, 41);
            this.buttonCancel.TabIndex = 26;
            this.buttonCancel.Text = "SKIP";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.buttonCancel.Enter += new EventHandler(this.buttonCancel_Enter);
            this.buttonCancel.Leave += new EventHandler(this.buttonCancel_Leave);
            this.buttonCancel.MouseDown += new MouseEventHandler(this.buttonCancel_MouseDown);
            this.buttonCancel.MouseEnter += new EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new EventHandler(this.buttonCancel_MouseLeave);
            this.buttonCancel.MouseMove += new MouseEventHandler(this.labeltargetver_MouseMove);
            // 
            // ConectBT
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoValidate = AutoValidate.Disable;
            this.BackgroundImage = Resources.bt_pair;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(730, 676);
            this.Controls.Add(this.rtbremovemouse);
            this.Controls.Add(this.linkLabelBT);
            this.Controls.Add(this.labelpaired);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelenterbt);
            this.Controls.Add(this.labelHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConectBT";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ConectDFUMS";
            this.FormClosed += new FormClosedEventHandler(this.ConectDFUMS_FormClosed);
            this.Load += new EventHandler(this.ConectDFUMS_Load);
            this.Shown += new EventHandler(this.ConectDFUMS_Shown);
            this.MouseDown += new MouseEventHandler(this.labeltargetver_MouseDown);
            this.MouseMove += new MouseEventHandler(this.labeltargetver_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label labelHeader;
        private Label labelenterbt;
        private MyButton buttonNext;
        private MyButton buttonCancel;
        private BackgroundWorker backgroundWorkerCheckconnectdev;
        private Label labelpaired;
        private TransparentRichTextBox rtbremovemouse;
        private UILinkLabel linkLabelBT;
    }
}
