/*
 * Gives a child access to its host's device object, thread waiting and message display.
 */
using System.Threading;

namespace WeldaRex.cbc
{
    public interface ICBCParent
    {
        DevObjCBC getDev();

        void waiting(Thread t);
        void waitCompleted();

        void showMsg(string msg, bool isError = false);
        void appendMsg(string msg);
    }
}
