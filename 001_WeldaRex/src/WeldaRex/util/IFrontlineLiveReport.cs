/*
 * Declares initialising from a file name, reading INI settings and sending frame bytes.
 */
using System.Windows.Forms;

namespace WeldaRex.util
{
    public interface IFrontlineLiveReport
    {
        void sendFrame(byte[] buf);
        void Init(string fn);
        void readINI(string fn);
    }
}
