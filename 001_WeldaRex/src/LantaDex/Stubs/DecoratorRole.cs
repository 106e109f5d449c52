/*
 * Owns one serial port and forwards everything it receives to an AnnotationRole frame parser.
 * CompareParser opens the port and clears old buffers and parser state through ChangeParser. It
 * then subscribes ReflectParser to DataReceived, and ReflectParser reads whatever bytes are
 * available and hands them to the parser. PublishParser writes frames out, and UpdateParser
 * unsubscribes and releases the port. The parser's m_StateRole flag, exposed through DestroyParser
 * and CallParser, controls both tx/rx logging here and frame logging in the parser.
 */
using System;
using System.IO.Ports;
using WeldaRex.Rules;
using LantaDex.Composer;

namespace LantaDex.Stubs
{
	public class DecoratorRole
	{
        protected SerialPort iteratorRole;
        protected HelperField processRole;

        /// <summary>
        /// After a successful open this holds the port name reported by the SerialPort;
        /// exceptionRole likewise holds its baud rate.
        /// </summary>
        internal string m_InfoRole;
        private int exceptionRole;
        internal AnnotationRole _RulesRole;
        protected bool m_ObjectRole;
        protected bool m_ReaderRole;
        

        public bool DestroyParser()
        {
            return _RulesRole.m_StateRole;
        }
        public void CallParser(bool hasitem)
        {
            _RulesRole.m_StateRole = hasitem;
        }
        
        public void NewParser(bool readconfig)
        {
            m_ReaderRole = readconfig;

        }
        public bool RunParser()
        {
            return m_ObjectRole;
        }

        public SerialPort StopParser()
        {
            return iteratorRole;
        }
        /// <summary>
        /// The default tokenLow of 0x1c200 is 115200 baud; the port is fixed at 8 data bits, no
        /// parity and one stop bit.
        /// </summary>
        public void CompareParser(string spec, int tokenLow = 0x1c200)
        {
            try
            {
                m_InfoRole = spec;
                exceptionRole = tokenLow;

                iteratorRole = new SerialPort(
                    spec, tokenLow, Parity.None, 8, StopBits.One);
                processRole.log("MixedThread, " + m_InfoRole + ", create com port success");

                // The buffer sizes are set before Open, while the port is still closed.
                iteratorRole.ReadBufferSize = 1024 * 400;
                processRole.log("MixedThread, " + m_InfoRole + ", set read buffer 400k, " + iteratorRole.ReadBufferSize.ToString());

                iteratorRole.WriteBufferSize = 1024 * 400;
                processRole.log("MixedThread, " + m_InfoRole + ", set write buffer 400k, " + iteratorRole.WriteBufferSize.ToString());

                iteratorRole.Open();
                processRole.log("MixedThread, " + m_InfoRole + ", open com port success");

                //设置同步读取超时时间
                iteratorRole.WriteTimeout = 3000;
                iteratorRole.ReadTimeout = 3000;

                // Clears bytes left in the driver buffers and any partial frame in the parser, so
                // parsing starts on a clean stream.
                ChangeParser();

                // The handler is attached only after the port is open and cleared, so the first
                // event sees fresh data only.
                iteratorRole.DataReceived += new SerialDataReceivedEventHandler(ReflectParser);
                m_InfoRole = iteratorRole.PortName;
                exceptionRole = iteratorRole.BaudRate;
                processRole.log("MixedThread, connected with [" + spec + "], baud rate 0x" + tokenLow.ToString());

            }
            catch (Exception ex)
            {
                // Closes a port that may have been opened before the failure, then logs and
                // rethrows.
                if (iteratorRole != null)
                    iteratorRole.Close();
                processRole.CompareError(ex);
                throw ex;
            }
        }

        public void ChangeParser()
        {
            if (iteratorRole != null)
            {
                iteratorRole.DiscardInBuffer();
                iteratorRole.DiscardOutBuffer();
            }
            _RulesRole.ExcludeParser();
            m_ObjectRole = false;
            m_ReaderRole = false;

        }

        /// <summary>
        /// Writes the whole array synchronously, which can block up to the 3-second WriteTimeout.
        /// Logging happens only if iscomp and the parser's log flag are both true.
        /// </summary>
        public void PublishParser(byte[] item,string connection="",bool iscomp=true)
        {
            iteratorRole.Write(item, 0, item.Length);
            if (iscomp == true&&_RulesRole.m_StateRole==true)
                processRole.log("MixedThread, " + m_InfoRole + ", tx " + System.BitConverter.ToString(item)+ "MixedThread, " + connection + ", data sent");
        }

        /// <summary>
        /// Runs on a thread raised by SerialPort, not on the caller's thread. It reads only the
        /// bytes available at that moment, and frames split across events are rejoined in the
        /// parser's buffer.
        /// </summary>
        private void ReflectParser(object value, SerialDataReceivedEventArgs pred)
        {
            SerialPort port = (SerialPort)value;

            int available = port.BytesToRead;
            if (available == 0)
                return;
            byte[] buffer = new byte[available];
            int read = port.Read(buffer, 0, available);
            if (read <= 0)
                return;

            if (read != available)
            {
                processRole.PublishError("MixedThread, " + m_InfoRole + ", should be read " + available.ToString() + " bytes, but actual read " + read.ToString() + " bytes");

            }


            // Naming the event thread after the port makes the thread name that PushParser writes
            // into its log lines identify the port.
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = m_InfoRole;
            }

            if (_RulesRole.m_StateRole == true)
                processRole.log("MixedThread, " + m_InfoRole + ", rx " + System.BitConverter.ToString(buffer));
            _RulesRole.QueryParser(buffer);
            _RulesRole.PushParser();
        }

        /// <summary>
        /// Does nothing if no port is open. Afterwards iteratorRole is null, so CompareParser must
        /// be called again before PublishParser or StopParser can be used.
        /// </summary>
        public void UpdateParser()
        {
            if (iteratorRole == null)
                return;

            // Removing a new delegate instance works because delegates compare equal when they
            // have the same target and method.
            iteratorRole.DataReceived -= new SerialDataReceivedEventHandler(ReflectParser);

            iteratorRole.DiscardInBuffer();
            iteratorRole.DiscardOutBuffer();

            iteratorRole.Dispose();
            processRole.log("MixedThread, " + m_InfoRole + ", dispose com port");

            iteratorRole.Close();
            iteratorRole = null;
            processRole.log("MixedThread, " + m_InfoRole + ", close com port");

        }

        public DecoratorRole()
        {
            processRole = HelperField.CalculateError();
            _RulesRole = new AnnotationRole();
            m_ObjectRole = false;
            m_ReaderRole = false;

        }
    }
}
