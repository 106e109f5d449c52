using System.Drawing;

namespace WeldaRex.Properties
{
    /// <summary>
    /// Images the dialogs show (logo, timg11, searching, refresh): plain placeholder PNGs embedded
    /// from 001_WeldaRex/Resources under the names WeldaRex.Properties.&lt;name&gt;.png.
    /// </summary>
    internal partial class Resources
    {
        private static Bitmap image(string name)
        {
            using (var s = typeof(Resources).Assembly.GetManifestResourceStream("WeldaRex.Properties." + name + ".png"))
            {
                return new Bitmap(s);
            }
        }

        internal static Bitmap logo { get { return image("logo"); } }
        internal static Bitmap timg11 { get { return image("timg11"); } }
        internal static Bitmap searching { get { return image("searching"); } }
        internal static Bitmap refresh { get { return image("refresh"); } }
    }
}
