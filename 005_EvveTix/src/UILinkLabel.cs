using System.Windows.Forms;

namespace EvveTix
{
    /// <summary>
    /// A link label that draws its focus frame only when ShowFocusRect is set (after a TAB key).
    /// </summary>
    public class UILinkLabel : LinkLabel
    {
        public bool ShowFocusRect { get; set; }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect; }
        }
    }
}
