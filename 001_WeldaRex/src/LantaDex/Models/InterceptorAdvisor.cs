/*
 * Drives a device over a serial port with a request/reply framing. SortAnnotation opens the port
 * and attaches CreateAnnotation to DataReceived. Incoming bytes collect in a shared buffer and are
 * cut into frames that start with 'p','i' and carry a length in byte 3. A frame whose byte 2
 * equals the command being awaited wakes the caller. PopAnnotation, DeleteAnnotation and
 * AwakeAnnotation each record that command in SpecificationHelper, write a request starting 0x50
 * 0x49 and block up to 3000 ms; they need SortAnnotation to have run and WriteAnnotation not yet.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using WeldaRex.Rules;
using System;
namespace LantaDex.Models
{
    public class InterceptorAdvisor
    {
        private string stubAdvisor;
        private int m_RepositoryAdvisor;
        /// <summary>
        /// Null before SortAnnotation and after WriteAnnotation; the request methods write to it
        /// without a null check, so calling them then throws NullReferenceException.
        /// </summary>
        private SerialPort m_ExpressionAdvisor;
        /// <summary>
        /// Assigned only in SortAnnotation, so CreateAnnotation and the request methods depend on
        /// that call having run.
        /// </summary>
        private HelperField regAdvisor;
        /// <summary>
        /// Received bytes not yet cut into frames; only the DataReceived handler touches it.
        /// </summary>
        private List<byte> m_ModelAdvisor;
        /// <summary>
        /// State of the single outstanding request, shared between the caller's thread and the
        /// DataReceived thread.
        /// </summary>
        private SpecificationHelper m_MessageAdvisor;
        public InterceptorAdvisor()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_ExpressionAdvisor = null;
            regAdvisor = null;
            m_ModelAdvisor = new List<byte>();
            m_MessageAdvisor = new SpecificationHelper();
        }
        public void SortAnnotation(string def, int polamount)
        {
            try
            {
                stubAdvisor = def;
                m_RepositoryAdvisor = polamount;
                regAdvisor = HelperField.CalculateError();
                m_ExpressionAdvisor = new SerialPort(def, polamount, Parity.None, 8, StopBits.One);
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(28302));
                m_ExpressionAdvisor.ReadBufferSize = 40 * 1024;
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14526) + m_ExpressionAdvisor.ReadBufferSize.ToString());
                m_ExpressionAdvisor.WriteBufferSize = 40 * 1024;
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14570) + m_ExpressionAdvisor.WriteBufferSize.ToString());
                m_ExpressionAdvisor.WriteTimeout = 3000;
                m_ExpressionAdvisor.ReadTimeout = 3000;
                m_ExpressionAdvisor.Open();
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14616));
                // Stale bytes are dropped before the handler is attached, so parsing starts from
                // fresh data.
                m_ExpressionAdvisor.DiscardInBuffer();
                m_ExpressionAdvisor.DiscardOutBuffer();

                m_ExpressionAdvisor.DataReceived += CreateAnnotation;
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14156) + def + AnnotationAdvisorRule.AwakeSingleton(14172) + polamount.ToString());
            }
            catch (Exception ex)
            {
                // The half-configured port is closed before rethrowing, but the field still holds
                // the closed object.
                if (m_ExpressionAdvisor != null) m_ExpressionAdvisor.Close();
                throw ex;
            }
        }
        public void WriteAnnotation()
        {
            if (m_ExpressionAdvisor != null)
            {
                m_ExpressionAdvisor.DataReceived -= CreateAnnotation;
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14352) + stubAdvisor);
                m_ExpressionAdvisor.Close();
                m_ExpressionAdvisor.Dispose();
                m_ExpressionAdvisor = null;
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14396) + stubAdvisor);
            }
        }
        /// <summary>
        /// Runs on the thread SerialPort uses for DataReceived; reads the bytes reported available,
        /// logs them and passes them on. An empty notification or a read returning nothing is
        /// ignored.
        /// </summary>
        private void CreateAnnotation(object port, SerialDataReceivedEventArgs args)
        {
            SerialPort p = (SerialPort)port;
            int b = p.BytesToRead;
            if (b == 0) return;
            byte[] d = new byte[b];
            int rb = p.Read(d, 0, b);
            if (rb <= 0) return;
            if (rb != b)
            {
                regAdvisor.PublishError(AnnotationAdvisorRule.AwakeSingleton(28468) + b.ToString() + AnnotationAdvisorRule.AwakeSingleton(28612) + rb.ToString());
            }
            regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(51372) + BitConverter.ToString(d));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(51372) + BitConverter.ToString(d));
            PatchAnnotation(d);
        }
        /// <summary>
        /// Frames shorter than 4 bytes or whose byte 2 differs from CloneProduct are skipped, so
        /// late replies to earlier requests are dropped. On a match the bytes after the 4-byte
        /// header become the payload and the waiter is pulsed; e.g. 'p' 'i' 06 04 11 22 33 44 with
        /// 0x06 awaited gives payload 11 22 33 44.
        /// </summary>
        private void PatchAnnotation(byte[] first)
        {
            m_ModelAdvisor.AddRange(first);
            List<byte[]> mlist = VerifyAnnotation();
            if (mlist.Count == 0) return;
            foreach (var item in mlist)
            {
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(item));
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(item));

                if (item.Length < 4)
                {
                    continue;
                }
                if (item[2] != m_MessageAdvisor.CloneProduct())
                {
                    continue;
                }
                m_MessageAdvisor.GetProduct();
                m_MessageAdvisor._StrategyHelper = new byte[item.Length - 4];
                Array.Copy(item, 4, m_MessageAdvisor._StrategyHelper, 0, m_MessageAdvisor._StrategyHelper.Length);
                lock (m_MessageAdvisor)
                {
                    Monitor.Pulse(m_MessageAdvisor);
                }
            }
        }
        /// <summary>
        /// A null result with a shorter buffer means junk was removed, so it tries again; null with
        /// an unchanged buffer means the next frame is incomplete and parsing stops until more
        /// bytes arrive. Example: 00 'p' 'i' 01 01 AA drops 00, then yields a 5-byte frame.
        /// </summary>
        private List<byte[]> VerifyAnnotation()
        {
            List<byte[]> a = new List<byte[]>();
            while (m_ModelAdvisor.Count > 0)
            {
                int n = m_ModelAdvisor.Count;
                byte[] x = CustomizeAnnotation();
                if (x == null)
                {
                    if (m_ModelAdvisor.Count != n) continue;
                    break;
                }
                a.Add(x);
            }
            return a;
        }
        /// <summary>
        /// With fewer than 4 bytes it returns null and leaves the buffer alone. If the front is not
        /// 'p','i', everything before the first such pair is logged and removed (the whole buffer
        /// if none exists) and null is returned. Otherwise the frame spans byte 3 plus 4 header
        /// bytes and is removed only once fully buffered.
        /// </summary>
        private byte[] CustomizeAnnotation()
        {
            if (m_ModelAdvisor.Count < 4) return null;
            if (m_ModelAdvisor[0] != 'p' || m_ModelAdvisor[1] != 'i')
            {
                int x = m_ModelAdvisor.Count;
                for (int i = 0; i < m_ModelAdvisor.Count - 1; i++)
                {
                    if (m_ModelAdvisor[i] == 'p' && m_ModelAdvisor[i + 1] == 'i')
                    {
                        x = i;
                        break;
                    }
                }
                regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(41790) + BitConverter.ToString(m_ModelAdvisor.GetRange(0, x).ToArray()));
                m_ModelAdvisor.RemoveRange(0, x);
                return null;
            }
            if (m_ModelAdvisor.Count < 4) return null;
            byte qLen = m_ModelAdvisor[3];
            qLen += 4;
            if (m_ModelAdvisor.Count >= qLen)
            {
                byte[] d = m_ModelAdvisor.GetRange(0, qLen).ToArray();
                m_ModelAdvisor.RemoveRange(0, qLen);
                return d;
            }
            return null;
        }
        public bool PopAnnotation()
        {
            // The awaited command is set before writing so an immediate reply is not discarded as
            // a mismatch.
            m_MessageAdvisor.ResolveProduct(0);
            byte[] l = {
                0x50,
                0x49,
                0x00,
                0x00
            };
            m_ExpressionAdvisor.Write(l, 0, l.Length);
            regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51384));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51384));
            return m_MessageAdvisor.IncludeProduct();
        }
        /// <summary>
        /// Sends command 0x06 and converts the reply payload with BitConverter in machine byte
        /// order; throws when no reply arrives in time or the payload is not exactly 4 bytes.
        /// </summary>
        public uint DeleteAnnotation()
        {
            m_MessageAdvisor.ResolveProduct(0x06);
            byte[] l = {
                0x50,
                0x49,
                0x06,
                0x00
            };
            m_ExpressionAdvisor.Write(l, 0, l.Length);
            regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51384));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51384));
            if (m_MessageAdvisor.IncludeProduct())
            {
                if (m_MessageAdvisor._StrategyHelper != null && m_MessageAdvisor._StrategyHelper.Length == 4)
                {
                    return BitConverter.ToUInt32(m_MessageAdvisor._StrategyHelper, 0);
                }
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18314));
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18706));
        }
        /// <summary>
        /// Payload is offset_i followed by 1 for isvis true or 0 for false.
        /// </summary>
        public bool AwakeAnnotation(byte offset_i, bool isvis)
        {
            m_MessageAdvisor.ResolveProduct(0x0a);
            byte[] l = {
                0x50,
                0x49,
                0x0a,
                0x02,
                0x00,
                0x00
            };
            l[4] = offset_i;
            l[5] = isvis ? (byte)0x01 : (byte)0x00;
            m_ExpressionAdvisor.Write(l, 0, l.Length);
            regAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51414));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(l) + AnnotationAdvisorRule.AwakeSingleton(51414));
            return m_MessageAdvisor.IncludeProduct();
        }
        /// <summary>
        /// ResolveProduct resets it for a new command, GetProduct marks the reply seen, and
        /// IncludeProduct waits on this instance for the pulse from PatchAnnotation.
        /// </summary>
        private class SpecificationHelper
        {
            private byte m_FilterHelper;
            private bool m_GetterHelper;
            public byte[] _StrategyHelper;
            public SpecificationHelper()
            {
                WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            }
            public void ResolveProduct(byte column_res)
            {
                m_FilterHelper = column_res;
                m_GetterHelper = false;
                _StrategyHelper = null;
            }
            public byte CloneProduct()
            {
                return m_FilterHelper;
            }
            public bool RateProduct()
            {
                return m_GetterHelper;
            }
            public void GetProduct()
            {
                m_GetterHelper = true;
            }
            /// <summary>
            /// Waits only if no reply has been seen yet, for up to task milliseconds; on timeout
            /// the flag stays false.
            /// </summary>
            public bool IncludeProduct(int task = 3000)
            {
                if (!m_GetterHelper)
                {
                    lock (this)
                    {
                        Monitor.Wait(this, task);
                    }
                }
                return m_GetterHelper;
            }
        }
    }
}
