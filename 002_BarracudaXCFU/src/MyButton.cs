using System.Drawing;
using System.Windows.Forms;

namespace CustomerFirmwareUpdater
{
    /// <summary>
    /// Flat button drawn from its BackgroundImage and Text. With EnabledSet the text keeps
    /// ForeColor while the button is disabled (the pages swap in a "disabled" image instead);
    /// ShowFocusRect draws the dotted focus frame, which the pages turn on after a TAB key.
    /// </summary>
    public class MyButton : Button
    {
        public bool EnabledSet { get; set; }
        public bool ShowFocusRect { get; set; }

        public MyButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (BackgroundImage != null)
                e.Graphics.DrawImage(BackgroundImage, ClientRectangle);
            Color fore = (Enabled || EnabledSet) ? ForeColor : SystemColors.GrayText;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            if (ShowFocusRect && Focused)
                ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -3, -3));
        }
    }
}
