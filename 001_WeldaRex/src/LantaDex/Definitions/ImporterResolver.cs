/*
 * Shows a borderless modal wait dialog over a control while a worker thread runs. SetupListener
 * disables the control, stores a new dialog in its Tag, gives it the thread and shows it modally,
 * blocking until the dialog closes. The dialog's Load handler starts the thread. AddListener,
 * callable from any thread, moves to the UI thread, re-enables the control and closes the dialog
 * found in its Tag, so the control's Tag is the state the two calls share.
 */
using System.Windows.Forms;

namespace LantaDex.Definitions
{
    public class ImporterResolver : Form
    {
        private System.Threading.Thread m_WorkThread;
        private System.ComponentModel.IContainer components;
        private Panel _BorderPanel;
        private Label m_PictureLabel;

        public ImporterResolver()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();

            this.m_WorkThread = null;
            this.components = null;

            InitializeComponent();

            this.Icon = System.Drawing.Icon.FromHandle(WeldaRex.Properties.Resources.logo.GetHicon());
        }

        public static void SetupListener(System.Threading.Thread first,System.Windows.Forms.Control pol)
        {
            pol.Enabled = false;
            // With a null thread the control stays disabled and no dialog is shown; only a later
            // AddListener re-enables it.
            if(first!=null)
            {
                pol.Tag = new ImporterResolver();
                var c = (ImporterResolver)pol.Tag;
                c.FillListener(first);
                c.ShowDialog(pol);
            }
        }

        public static void AddListener(System.Windows.Forms.Control key)
        {
            if(key.InvokeRequired)
            {
                var a = new System.Action<System.Windows.Forms.Control>(AddListener);
                key.Invoke(a,key);//do on main thread, and wait here
            }
            else
            {
                key.Enabled = true;
                // If Tag holds anything else, the control is re-enabled and Tag is left untouched.
                if(key.Tag!=null && key.Tag is ImporterResolver)
                {
                    var p = (ImporterResolver)key.Tag;
                    p.Close();
                    p = null;
                    key.Tag = null;
                }
            }
        }

        public System.Windows.Forms.Label m_ItemResolver;

        public void FillListener(System.Threading.Thread key)
        {
            this.m_WorkThread = key;
        }

        private void OnMessageLabelClick(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Load fires inside ShowDialog, so the worker cannot reach AddListener before the dialog
        /// is showing.
        /// </summary>
        private void OnFormLoad(object sender,System.EventArgs e)
        {
            //when form is loaded, begin the execution of our code.
            if(this.m_WorkThread!=null)
                this.m_WorkThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_PictureLabel = new System.Windows.Forms.Label();
            this.m_ItemResolver = new System.Windows.Forms.Label();
            this._BorderPanel = new System.Windows.Forms.Panel();
            this._BorderPanel.SuspendLayout();
            this.SuspendLayout();
            this.m_PictureLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_PictureLabel.Image = WeldaRex.Properties.Resources.timg11;
            this.m_PictureLabel.Location = new System.Drawing.Point(0, 0);
            this.m_PictureLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_PictureLabel.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(98);
            this.m_PictureLabel.Size = new System.Drawing.Size(133, 134);
            this.m_PictureLabel.TabIndex = 1;
            this.m_ItemResolver.AutoSize = true;
            this.m_ItemResolver.Font = new System.Drawing.Font(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_ItemResolver.Location = new System.Drawing.Point(160, 55);
            this.m_ItemResolver.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_ItemResolver.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(32944);
            this.m_ItemResolver.Size = new System.Drawing.Size(135, 27);
            this.m_ItemResolver.TabIndex = 2;
            this.m_ItemResolver.Text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(66);
            this.m_ItemResolver.Click += new System.EventHandler(this.OnMessageLabelClick);
            this._BorderPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._BorderPanel.Controls.Add(this.m_PictureLabel);
            this._BorderPanel.Controls.Add(this.m_ItemResolver);
            this._BorderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._BorderPanel.Location = new System.Drawing.Point(0, 0);
            this._BorderPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._BorderPanel.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(0);
            this._BorderPanel.Size = new System.Drawing.Size(359, 136);
            this._BorderPanel.TabIndex = 3;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 136);
            this.Controls.Add(this._BorderPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(32968);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(32990);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this._BorderPanel.ResumeLayout(false);
            this._BorderPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
