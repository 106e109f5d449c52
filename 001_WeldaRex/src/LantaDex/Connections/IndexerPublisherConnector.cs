/*
 * Holds a byte code, a flag, a byte array and a name looked up through
 * AccountListenerMap.ConnectBase, and lets a thread wait on the object until it is pulsed or a
 * timeout passes. RateParser does not wait once publisherRole is already true, and reset returns
 * every field to its cleared value.
 */
using System.Threading;
using WeldaRex.Maps;

namespace LantaDex.Connections {
    public class IndexerPublisherConnector {
        public byte serializerRole;
        public bool publisherRole;
        public byte[] m_PageRole;
        public string m_ThreadRole;
        public IndexerPublisherConnector(byte reference_max) {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            publisherRole = false;
            m_ThreadRole = "";
            serializerRole = reference_max;
            m_ThreadRole = WeldaRex.Maps.AccountListenerMap.ConnectBase(reference_max);
        }
        public void RateParser(int positionasset = 3000) {
            if (!publisherRole) {
                lock (this) {
                    Monitor.Wait(this, positionasset);
                }
            }
        }
        public void reset() {
            serializerRole = 0;
            publisherRole = false;
            m_PageRole = null;
            m_ThreadRole = "";
        }
    }
}
