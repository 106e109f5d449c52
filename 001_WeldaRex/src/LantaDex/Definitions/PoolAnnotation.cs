/*
 * Slot for one request and its reply: the expected command byte, its name from
 * DispatcherAnnotation.RestartInstance, the reply frame, and flags for a matching reply
 * (dicAnnotation) or an error reply (serviceAnnotation).
 */
using System.Threading;

namespace LantaDex.Definitions {
    public class PoolAnnotation {
        public byte m_CreatorAnnotation;
        public bool dicAnnotation;
        public byte[] connectionAnnotation;
        public string testsAnnotation;
        public bool serviceAnnotation;
        public PoolAnnotation(byte taskcounter) {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            dicAnnotation = false;
            testsAnnotation = "";
            serviceAnnotation = false;
            m_CreatorAnnotation = taskcounter;
            testsAnnotation = WeldaRex.Consumers.DispatcherAnnotation.RestartInstance(taskcounter);
        }
        /// <summary>
        /// Waits at most max_last milliseconds for the Monitor.Pulse sent by
        /// DispatcherRoleAuth.FindInstance, and returns at once if the reply has already arrived.
        /// </summary>
        public void CountInstance(int max_last = 3000) {
            if (!dicAnnotation) {
                lock (this) {
                    Monitor.Wait(this, max_last);
                }
            }
        }
        public void reset() {
            m_CreatorAnnotation = 0;
            dicAnnotation = false;
            serviceAnnotation = false;
            connectionAnnotation = null;
            testsAnnotation = "";
        }
    }
}
