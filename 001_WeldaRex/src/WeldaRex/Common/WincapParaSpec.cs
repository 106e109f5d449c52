using System.Windows.Forms;

namespace WeldaRex.Common
{
}
