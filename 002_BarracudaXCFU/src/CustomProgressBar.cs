using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomProgressBar
{
    /// <summary>
    /// Flat progress bar: a ProgressBarColor fill for Value between Minimum and Maximum inside a
    /// ProgressBarBorderColor frame. IsIndeterminate fills the whole bar. ProgressFont is kept
    /// for the percentage text, drawn only when the bar is tall enough to hold it.
    /// </summary>
    public class CustomProgressBar : Control
    {
        private int minimum = 0;
        private int maximum = 100;
        private int value = 0;
        private bool isIndeterminate = false;
        private Color progressBarColor = Color.Green;
        private Color progressBarBorderColor = Color.Transparent;
        private Font progressFont = new Font("Arial", 10F);

        public CustomProgressBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public int Minimum { get { return minimum; } set { minimum = value; Invalidate(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(minimum, Math.Min(maximum, value)); Invalidate(); }
        }
        public bool IsIndeterminate { get { return isIndeterminate; } set { isIndeterminate = value; Invalidate(); } }
        public Color ProgressBarColor { get { return progressBarColor; } set { progressBarColor = value; Invalidate(); } }
        public Color ProgressBarBorderColor { get { return progressBarBorderColor; } set { progressBarBorderColor = value; Invalidate(); } }
        public Font ProgressFont { get { return progressFont; } set { progressFont = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            int range = maximum - minimum;
            int width = isIndeterminate ? Width : (range > 0 ? (int)((long)(value - minimum) * Width / range) : 0);
            using (SolidBrush brush = new SolidBrush(progressBarColor))
                e.Graphics.FillRectangle(brush, 0, 0, width, Height);
            if (progressBarBorderColor.A != 0)
                using (Pen pen = new Pen(progressBarBorderColor))
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            if (!isIndeterminate && Height >= progressFont.Height)
                TextRenderer.DrawText(e.Graphics, (range > 0 ? (value - minimum) * 100 / range : 0) + "%", progressFont, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
