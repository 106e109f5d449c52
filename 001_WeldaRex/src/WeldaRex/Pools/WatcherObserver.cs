/*
 * Shows a reusable modal message box built on one shared static form, with an icon, a message, up
 * to three buttons and an optional text or drop-down input. PushRole clears and rebuilds the form
 * on each call and then shows it modally. Button clicks and the Enter key in the text box store
 * the answer in m_ComposerObserver and close the form. PushRole then returns that answer and
 * copies the input into parameterObserver only on OK or Yes. Button captions come from
 * _PredicateObserver; InterruptRole swaps in another caption set, and it stays in place for every
 * later dialog.
 */
using System;
using System.Windows.Forms;
using System.Media;
using System.Drawing;
namespace WeldaRex.Pools
{
    public static partial class WatcherObserver
    {
        private static Form workerObserver = new Form();
        public static string parameterObserver;
        private static DialogResult m_ComposerObserver = DialogResult.None;
        /// <summary>
        /// The caption order is fixed by index: 0 OK, 1 Cancel, 2 Yes, 3 No. StartRole and every
        /// set in InterruptRole rely on this order.
        /// </summary>
        private static string[] _PredicateObserver = "OK,キャンセル,はい,いいえ".Split(',');
        public static DialogResult PushRole(IWin32Window var1, string ivk, string comp = "",
            DataGridViewColumnSortMode connection2 = WatcherObserver.DataGridViewColumnSortMode.Information, ValidationState x3 = ValidationState.OK,
            InternalGCCollectionMode param4 = InternalGCCollectionMode.None,
            string[] asset5=null,bool iscaller6=false, Font pol7 = null)
        {
            // The form is reused, so the panel and buttons from the previous call are removed
            // before the new ones are built.
            workerObserver.Controls.Clear();
            // Cleared first so that a dialog with no input, or one answered with No or Cancel,
            // leaves an empty string.
            parameterObserver = "";
            // A dialog closed from its title bar answers None, not the previous dialog's button.
            m_ComposerObserver = DialogResult.None;
            workerObserver.MaximizeBox = false;
            workerObserver.MinimizeBox = false;
            workerObserver.FormBorderStyle = FormBorderStyle.FixedDialog;
            workerObserver.Size = new Size(350, 170);
            workerObserver.Text = comp;
            workerObserver.ShowIcon = false;
            workerObserver.ShowInTaskbar = iscaller6;
            workerObserver.FormClosing += new FormClosingEventHandler(FlushRole);
            workerObserver.StartPosition = FormStartPosition.CenterParent;
            //===ウインドウ内部===================================


            Panel panel = new Panel();
            panel.Location = new Point(0, 0);
            // The panel is 97 pixels tall, and the buttons at y 101 sit on the form just below its
            // white area.
            panel.Size = new Size(340, 97);
            panel.BackColor = Color.White;
            workerObserver.Controls.Add(panel);

            // The icon takes x 10 to 70, so the label and the input start at x 90, to its right.
            panel.Controls.Add(ReadRole(connection2));

            Label label = new Label();
            label.Text = ivk;
            label.Size = new Size(245,60);
            label.Location = new Point(90, 10);
            label.TextAlign = ContentAlignment.MiddleLeft;
            panel.Controls.Add(label);

            //===ボタン追加===================================
            foreach (Button button in StartRole(x3, LicenseStatus.Active)) workerObserver.Controls.Add(button);     //===入力===================================
            // Only the text box is named "txtimput", so only it takes focus, and Enter then
            // answers OK through TestRole.
            Control c_ = EnableRole(param4, asset5);
            panel.Controls.Add(c_);
            if(c_.Name == "txtimput") workerObserver.ActiveControl = c_;
            if(pol7!=null) label.Font = pol7;
            workerObserver.ShowDialog(var1);
            // With no input mode, parameterObserver stays empty. Otherwise it gets the control's
            // text only on OK or Yes: a text dialog answered Cancel gives "".
            if (param4 != WatcherObserver.InternalGCCollectionMode.None)
            {
                parameterObserver = m_ComposerObserver == DialogResult.OK || m_ComposerObserver == DialogResult.Yes ? c_.Text : "";
            }


            return m_ComposerObserver;
        }
        /// <summary>
        /// ===ボタンイベント===================================
        /// </summary>
        static void InstantiateRole(object task, EventArgs connection)
        {
            // Any button name other than the three listed, which in practice is btnok, counts as
            // OK.
            Button button = (Button)task;
            switch (button.Name)
            {
                case "btnyes": m_ComposerObserver = DialogResult.Yes; break;
                case "btnno": m_ComposerObserver = DialogResult.No; break;
                case "btncancel": m_ComposerObserver = DialogResult.Cancel; break;
                default: m_ComposerObserver = DialogResult.OK; break;
            }
            workerObserver.Close();
        }
        /// <summary>
        /// キーイベント
        /// </summary>
        static void TestRole(object value, KeyEventArgs caller)
        {
            //リターンキー
            if (caller.KeyCode == Keys.Return)
            {
                // Enter answers OK whatever buttons are shown, so even in a Yes/No dialog PushRole
                // treats it as accepted and copies the text.
                m_ComposerObserver = DialogResult.OK;
                workerObserver.Close();
            }
        }
        private static void FlushRole(object first, FormClosingEventArgs cfg) { }
        /// <summary>
        /// ===インフォーメーション追加===================================
        /// </summary>
        static PictureBox ReadRole(DataGridViewColumnSortMode key)
        {
            PictureBox pictureBox = new PictureBox();
            var assm = System.Reflection.Assembly.GetExecutingAssembly();


            // A value with no case here leaves the picture box empty, but it is still placed and
            // sized.
            switch (key)
            {
                case DataGridViewColumnSortMode.Error:
                    pictureBox.Image = System.Drawing.SystemIcons.Error.ToBitmap();
                    break;
                case DataGridViewColumnSortMode.Alert:
                    pictureBox.Image = System.Drawing.SystemIcons.Exclamation.ToBitmap();
                    break;
                case DataGridViewColumnSortMode.Information:
                    pictureBox.Image = System.Drawing.SystemIcons.Information.ToBitmap();
                    break;
                case DataGridViewColumnSortMode.Question:
                    pictureBox.Image = System.Drawing.SystemIcons.Question.ToBitmap();
                    break;
                case DataGridViewColumnSortMode.Windows:
                    pictureBox.Image = System.Drawing.SystemIcons.Application.ToBitmap();
                    break;
            }
            pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox.Size = new Size(60, 60);
            pictureBox.Location = new Point(10, 10);
            return pictureBox;
        }
        /// <summary>
        /// ===ボタンイベント
        /// </summary>
        static Button[] StartRole(ValidationState info, LicenseStatus cont = LicenseStatus.Active)
        {
            // The array always has three slots, and slots not filled by the chosen layout stay
            // null. That is why the loop below skips nulls.
            Button[] val = new Button[3];
            Button btnok = new Button();
            Button btncancel = new Button();
            Button btnyes = new Button();
            Button btnno = new Button();

            btnok.Text = _PredicateObserver[0];
            btnok.Name = "btnok";

            btnyes.Text = _PredicateObserver[2];
            btnyes.Name = "btnyes";
            btnno.Text = _PredicateObserver[3];
            btnno.Name = "btnno";
            btncancel.Text = _PredicateObserver[1];
            btncancel.Name = "btncancel";
            // Buttons are right-aligned: the last one is always at x 250 and each earlier one sits
            // 80 pixels further left. A ValidationState with no case here shows no buttons.
            switch (info)
            {
                case ValidationState.OK:
                    btnok.Location = new Point(250, 101);
                    val[0] = btnok;
                    break;

                case ValidationState.OKCancel:
                    btnok.Location = new Point(170, 101);
                    val[0] = btnok;
                    btncancel.Location = new Point(250, 101);
                    val[1] = btncancel;
                    break;

                case ValidationState.YesNo:
                    btnyes.Location = new Point(170, 101);
                    val[0] = btnyes;

                    btnno.Location = new Point(250, 101);
                    val[1] = btnno;
                    break;

                case ValidationState.YesNoCancel:
                    btnyes.Location = new Point(90, 101);
                    val[0] = btnyes;

                    btnno.Location = new Point(170, 101);
                    val[1] = btnno;

                    btncancel.Location = new Point(250, 101);
                    val[2] = btncancel;
                    break;
            }

            //イベント追加
            foreach (Button button in val)
            {
                if (button != null)
                {
                    button.Size = new Size(75, 23);
                    button.Click += new EventHandler(InstantiateRole);
                }
            }

            return val;

        }
        /// <summary>
        /// ===入力欄=======================================
        /// </summary>
        static Control EnableRole(InternalGCCollectionMode first, string[] reg)
        {
            // Both candidate controls are built at the same spot and only one is returned. The
            // combo box uses DropDownList so the user can only pick an item, and it preselects the
            // first one when the list is not empty.
            ComboBox cb = new ComboBox();
            cb.Size = new Size(180, 22);
            cb.Location = new Point(90,70);
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Name = "cbinput";
            if (reg != null)
            {
                foreach (string str in reg) cb.Items.Add(str);
                if (reg.Length != 0) cb.SelectedIndex = 0;
            }

            TextBox tbox = new TextBox();
            tbox.Size = new Size(180, 23);
            tbox.Location = new Point(90, 70);
            tbox.KeyDown += new KeyEventHandler(TestRole);
            tbox.Name = "txtimput";

            // Any mode other than Combo or Text returns this blank control. It has no name, so it
            // gets no focus and adds nothing visible.
            Control c_ = new Control();
            switch (first)
            {
                case InternalGCCollectionMode.Combo:
                    c_ = cb;
                break;
                case InternalGCCollectionMode.Text:
                    if (reg != null&& reg.Length !=0)
                    {
                        // The text box is prefilled with the first entry, if there is one, as the
                        // default answer.
                        tbox.Text = reg[0];
                    }
                    c_ = tbox;
                break;
            }
            return c_;
        }
        /// <summary>
        /// Replaces the caption set used by all later dialogs, keeping the OK, Cancel, Yes, No
        /// index order. Any value without a case, including one chosen to reset, restores the
        /// starting Japanese captions.
        /// </summary>
        public static void InterruptRole(LicenseStatus item)
        {
            switch (item)
            {
                case LicenseStatus.ALL:
                    _PredicateObserver = "すべてOK,すべてキャンセル,すべてはい,すべていいえ".Split(',');
                    break;
                case LicenseStatus.DEAL:
                    _PredicateObserver = "すべてリトライ,すべて無視,すべて無効,すべて中止".Split(',');
                    break;
                case LicenseStatus.EXEC:
                    _PredicateObserver = "OKAY,CANCEL,YES,NO".Split(',');
                    break;
                case LicenseStatus.ENABLE:
                    _PredicateObserver = "OK,中止,リトライ,無視".Split(',');
                    break;
                default:
                    _PredicateObserver = "OK,キャンセル,はい,いいえ".Split(',');
                    break;
            }
        }
    }
}
