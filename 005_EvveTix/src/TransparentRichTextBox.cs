/*
 * A read-only rich text box that behaves like a label: no border, no tab stop or focus, right
 * clicks ignored, an arrow cursor, and a transparent extended window style.
 */
using System.Windows.Forms;

namespace EvveTix
{
    public class TransparentRichTextBox : System.Windows.Forms.RichTextBox
    {
        private System.ComponentModel.IContainer components;

        public TransparentRichTextBox()
        {
            InitializeComponent();

            this.ReadOnly = true;
            this.BorderStyle = BorderStyle.None;
            this.TabStop = false;

            // With Selectable off, clicks do not move focus here; UserMouse lets the control
            // handle mouse input itself.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.UserMouse, true);

            // The cursor is reset on enter and on every move because a text box otherwise shows
            // its I-beam over text.
            this.MouseEnter += (s, e) =>
            {
                this.Cursor = Cursors.Arrow;
            };
            this.MouseMove += (s, e) =>
            {
                this.Cursor = Cursors.Arrow;
            };

            return;
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_RBUTTONDOWN = 0x0204;
            const int WM_RBUTTONUP = 0x0205;
            const int WM_SETFOCUS = 0x0007;

            // Returning without calling base.WndProc discards these messages, so the control never
            // gains focus and right clicks have no effect.
            switch (m.Msg)
            {
                case WM_RBUTTONDOWN:
                case WM_RBUTTONUP:
                case WM_SETFOCUS:
                    return;
            }

            base.WndProc(ref m);

            return;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x20 is WS_EX_TRANSPARENT, so sibling windows beneath are painted first and show
                // through.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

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
            components = new System.ComponentModel.Container();
        }
    }
}
