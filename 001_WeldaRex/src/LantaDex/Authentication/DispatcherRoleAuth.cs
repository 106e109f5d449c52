/*
 * Reassembles reply frames from received serial bytes and hands matching replies to one pending
 * request slot. PrintInstance appends bytes to bufferRole, and FindInstance cuts complete frames
 * out of it through RegisterInstance. A frame whose byte 2 equals the slot's command, or equals
 * 0xFF, is stored in the slot, and its waiter is woken with Monitor.Pulse. ConnectInstance must
 * run before a request is sent, because it resets and re-arms that shared slot.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WeldaRex.Consumers;

namespace LantaDex.Authentication {
    public class DispatcherRoleAuth {
        private WeldaRex.Rules.HelperField m_VisitorRole;
        private List<byte> bufferRole;
        /// <summary>
        /// The single shared slot. ConnectInstance reuses it rather than creating a new one, so
        /// only one request can be awaited at a time.
        /// </summary>
        private LantaDex.Definitions.PoolAnnotation currentRole;
        public void ValidateInstance(LantaDex.Definitions.PoolAnnotation last) {
            currentRole = last;
        }
        public LantaDex.Definitions.PoolAnnotation ConnectInstance(byte mean_first) {
            currentRole.reset();
            currentRole.m_CreatorAnnotation = mean_first;
            currentRole.testsAnnotation = DispatcherAnnotation.RestartInstance(mean_first);
            return currentRole;
        }
        public void ComputeInstance(byte[] reference) {
            PrintInstance(reference);
            FindInstance();
        }
        public List<byte[]> FindInstance() {
            List<byte[]> expressions = new List<byte[]>();
            while (bufferRole.Count > 0) {
                byte[] result = RegisterInstance();
                if (result == null) { break; }
                expressions.Add(result);
            }
            try {
                foreach (byte[] expr in expressions) {
                    string indicatorServer = "[" + Thread.CurrentThread.Name + "] datagram read: " + BitConverter.ToString(expr);
                    // A reply to the armed command sets dicAnnotation, and an 0xFF frame sets
                    // serviceAnnotation. Both wake the thread waiting in CountInstance; other
                    // frames are only logged.
                    if (expr[2] == currentRole.m_CreatorAnnotation) {
                        currentRole.dicAnnotation = true;
                        currentRole.connectionAnnotation = expr;
                        lock (currentRole) { Monitor.Pulse(currentRole); }
                    } else if (expr[2] == 0xFF) {
                        currentRole.serviceAnnotation = true;
                        currentRole.connectionAnnotation = expr;
                        lock (currentRole) { Monitor.Pulse(currentRole); }
                    }
                    m_VisitorRole.log(indicatorServer);
                }
            } catch (Exception ex) {
                m_VisitorRole.CompareError(ex);
                throw ex;
            }
            return expressions;
        }
        private byte[] RegisterInstance() {
            // A frame is two header bytes, a command byte, a payload length byte and then the
            // payload, so fewer than 4 bytes cannot be parsed yet.
            if (bufferRole.Count < 4) { return null; }
            if (!(bufferRole[0] == DispatcherAnnotation.initializerAnnotation[0] && bufferRole[1] == DispatcherAnnotation.initializerAnnotation[1])) {
                // Bytes before the first header pair are dropped. If no pair is found, startIndex
                // stays at Count and the whole buffer is discarded.
                int startIndex = bufferRole.Count;
                for (int i = 0; i < bufferRole.Count - 1; i++) {
                    if (bufferRole[i] == DispatcherAnnotation.initializerAnnotation[0] && bufferRole[i + 1] == DispatcherAnnotation.initializerAnnotation[1]) {
                        startIndex = i;
                        break;
                    }
                }
                m_VisitorRole.log("junk datagram: " + BitConverter.ToString(bufferRole.GetRange(0, startIndex).ToArray()));
                bufferRole.RemoveRange(0, startIndex);
            }
            if (bufferRole.Count < 4) { return null; }
            int expressionLength = bufferRole[3];
            // Example: header, 0x61, 0x02 gives 2 + 4 = 6, so a 6-byte frame is returned once all
            // six bytes are buffered. Until then, null leaves the partial frame in place.
            expressionLength += 4;
            if (bufferRole.Count >= expressionLength) {
                byte[] serviceregistry = bufferRole.GetRange(0, expressionLength).ToArray();
                bufferRole.RemoveRange(0, expressionLength);
                return serviceregistry;
            }
            return null;
        }
        public void PrintInstance(byte[] config) {
            bufferRole.AddRange(config);
        }
        public void SetupInstance() {
            bufferRole.Clear();
        }
        public int AddInstance() {
            m_VisitorRole.log("current buffer content: " + BitConverter.ToString(bufferRole.ToArray()));
            return bufferRole.Count;
        }
        public DispatcherRoleAuth() {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_VisitorRole = WeldaRex.Rules.HelperField.CalculateError();
            bufferRole = new List<byte>();
            currentRole = new LantaDex.Definitions.PoolAnnotation(0);
        }
    }
}
