/*
 * Declares host callbacks to wait on a thread, finish waiting and show messages.
 */
using System.Threading;

namespace WeldaRex.ota_rd
{
    public interface OpenConnectionParent
    {
        void waiting(Thread t);
        void waitCompleted();

        void showMsg(string msg, bool isError = false);
    }
}
