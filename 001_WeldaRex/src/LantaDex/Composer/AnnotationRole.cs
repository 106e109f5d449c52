/*
 * Turns a raw byte stream from a serial link into whole frames. Incoming bytes are appended to one
 * buffer that persists across calls. PushParser then repeatedly cuts frames from its front; each
 * frame starts with 0x70 0x78, has a command byte at index 2 and a length field starting at index
 * 3. Every frame is logged. When a frame's command equals the one the shared connector was armed
 * with by MoveParser, the frame is stored on the connector and a thread waiting on that
 * connector's monitor is woken. An incomplete tail stays buffered until more bytes arrive.
 */
using LantaDex.Connections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.Maps;
using WeldaRex.Rules;

namespace LantaDex.Composer
{
    public class AnnotationRole
    {
        HelperField _RoleRole;

        // raw data from com port
        List<byte> m_CustomerRole;

        /// <summary>
        /// Receives the matching response frame in PushParser; it is also the lock object used for
        /// Monitor.Pulse.
        /// </summary>
        IndexerPublisherConnector m_ConsumerRole;
        /// <summary>
        /// When true, PushParser counts matched responses to commands 0x24 and 0x26 in
        /// candidateRole.
        /// </summary>
        bool m_HelperRole;

        /// <summary>
        /// Switching counting on or off also resets the counter, so each counting run starts from
        /// zero.
        /// </summary>
        public void ReadParser(bool isitem)
        {
            m_HelperRole = isitem;
            candidateRole = 0;
        }

        public bool FlushParser()
        {
            return m_HelperRole;
        }

        
        int candidateRole;

        public int EnableParser()
        {
            return candidateRole;
        }
        public AnnotationRole()
        {
            _RoleRole = HelperField.CalculateError();
            m_CustomerRole = new List<byte>();
            m_ConsumerRole = new IndexerPublisherConnector(0x00);
            m_HelperRole = false;
            candidateRole = 0x0;
            m_StateRole = true;
        }
        internal bool m_StateRole;
        public static bool m_AdapterRole=false;
        public void ResetParser(IndexerPublisherConnector connector)
        {
            m_ConsumerRole = connector;
        }
        /// <summary>
        /// Call this before sending a request so PushParser knows which command byte marks the
        /// reply; reset() clears the previous response state first.
        /// </summary>
        public IndexerPublisherConnector MoveParser(byte version_i)
        {
            m_ConsumerRole.reset();
            m_ConsumerRole.serializerRole = version_i;
            m_ConsumerRole.m_ThreadRole = AccountListenerMap.ConnectBase(version_i);
            return m_ConsumerRole;
        }
        /// <summary>
        /// Appends the bytes and parses right away; the frames returned by PushParser are discarded
        /// here.
        /// </summary>
        public void RemoveParser(byte[] def)
        {
            QueryParser(def);
            PushParser();
        }
        public void QueryParser(byte[] ident)
        {
            m_CustomerRole.AddRange(ident);
        }
        public void ExcludeParser()
        {
            m_CustomerRole.Clear();
        }
        /// <summary>
        /// Reports how many bytes are still buffered without consuming any of them.
        /// </summary>
        public int ListParser()
        {
            _RoleRole.log("Dual_Thread,BuildDataPack: " + BitConverter.ToString(m_CustomerRole.ToArray()));
            return m_CustomerRole.Count;
        }
        /// <summary>
        /// Replays captured traffic offline: each non-empty line of a text file is converted to
        /// bytes and fed through a new parser, just like a live read.
        /// </summary>
        public static void TestParser()
        {
            AnnotationRole parser = new AnnotationRole();
            string[] lines = System.IO.File.ReadAllLines("C:\\Users\\tester01\\searchdata.txt");
            foreach (string line in lines)
            {
                if (line.Length == 0)
                {
                    continue;
                }
                byte[] frame = WeldaRex.Services.PrototypeObserverService.RemovePublisher(line);
                HelperField.CalculateError().log("dd,TestOffline, data fram:  " + BitConverter.ToString(frame));
                parser.QueryParser(frame);
                parser.PushParser();
            }
        }
        private byte[] InstantiateParser()
        {
            // A header plus a command and a length byte needs at least 4 bytes; returning null
            // tells PushParser to wait for more data.
            if (m_CustomerRole.Count < 4)
                return null;

            // Resynchronises when the buffer does not start with the header: every byte before the
            // first 0x70 0x78 pair is logged and dropped.
            if (!(m_CustomerRole[0] == 0x70 && m_CustomerRole[1] == 0x78))
            {
                int headerIndex = m_CustomerRole.Count;
                for (int index = 0; index < m_CustomerRole.Count - 1; index++)
                {
                    if (m_CustomerRole[index] == 0x70 && m_CustomerRole[index + 1] == 0x78)
                    {
                        headerIndex = index;
                        break;
                    }
                }
                // With no full header anywhere, a trailing 0x70 is kept because it may be the
                // first half of a header split across reads; for example, AA BB CC 70 drops three
                // bytes and keeps 70.
                if (headerIndex == m_CustomerRole.Count)
                {
                    if (m_CustomerRole[m_CustomerRole.Count - 1] == 0x70)
                    {
                        headerIndex = m_CustomerRole.Count - 1;
                    }
                }
                _RoleRole.log("MixedThread,RecordParse, rd_R_val " + BitConverter.ToString(m_CustomerRole.GetRange(0, headerIndex).ToArray()));
                m_CustomerRole.RemoveRange(0, headerIndex);
            }
            // data len little endian
            if (m_CustomerRole.Count < 4)
                return null;

            // For normal frames the byte at index 3 counts payload bytes after the 4-byte head;
            // for example, 70 78 05 03 gives 3 + 4 = 7 bytes in total.
            int length = m_CustomerRole[3];// data0
            byte command = m_CustomerRole[2];//cmd

            // Command 0x26 carries a 16-bit length in bytes 3 and 4, read by BitConverter in the
            // machine's byte order; 70 78 26 10 00 gives 0x0010 + 5 = 21 bytes.
            if (command == 0x26) {// long data
                if (m_CustomerRole.Count < 5)
                    return null;

                length = BitConverter.ToUInt16(m_CustomerRole.ToArray(), 3);
                length += 5;
            }
            else
            {
                length = length + 4;
            }


            // Frames are consumed only when complete, so a partial frame stays at the front of the
            // buffer.
            if (m_CustomerRole.Count < length)
                return null;

            byte[] result = m_CustomerRole.GetRange(0, length).ToArray();
            m_CustomerRole.RemoveRange(0, length);
            return result;
        }

        public List<byte[]> PushParser()
        {
            List<byte[]> result = new List<byte[]>();
            
            // Drains every complete frame now in the buffer; stopping on null leaves any partial
            // frame for the next call.
            while (m_CustomerRole.Count > 0)
            {
                byte[] packet = InstantiateParser();
                if (packet == null)
                {
                    break;
                }
                result.Add(packet);
            }

            try
            {
                foreach (var item in result)
                {
                    string message = "BuildSerialData, " + System.Threading.Thread.CurrentThread.Name + " - " + BitConverter.ToString(item);
                    // Command 0x1d frames carry UTF-8 text in their payload, so the log shows the
                    // decoded text instead of hex.
                    if (item[2] == 0x1d)
                    {
                        int textLength = item[3];
                        byte[] text = new byte[textLength];
                        Array.Copy(item, 4, text, 0, textLength);
                        message = "BuildSerialData, " + System.Threading.Thread.CurrentThread.Name + ", " + Encoding.UTF8.GetString(text);
                    }
                    // Only a frame whose command matches the one armed by MoveParser is treated as
                    // the awaited response.
                    if (item[2] == m_ConsumerRole.serializerRole)
                    {

                        m_ConsumerRole.publisherRole = true;
                        m_ConsumerRole.m_PageRole = item;

                        lock (m_ConsumerRole)
                        {
                            // Pulse must be called while holding the connector's lock; it wakes
                            // one thread waiting on that connector for the response.
                            System.Threading.Monitor.Pulse(m_ConsumerRole);
                            if (m_HelperRole && (m_ConsumerRole.serializerRole == 0x24 || m_ConsumerRole.serializerRole == 0x26))
                            {
                                candidateRole++;
                            }
                        }
                    }
                    if (m_StateRole == true)
                        _RoleRole.log(message);
                }
            }
            catch (Exception ex)
            {
                _RoleRole.CompareError(ex);
                throw ex;
            }

            return result;
        }
    }
}
